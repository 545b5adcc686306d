/*
 * Holds one purchase's end-customer record as mutable string properties over backing fields. Every
 * field starts as the empty string, so a record filled from only some columns reads as empty
 * rather than null for the rest. PurchaseID links the record to its purchase, and Date is kept as
 * text with no parsing or format check.
 */
namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// The end customer of a purchase (the purchase's customer row).
    /// </summary>
    public class CustomerInformation
    {
        private string _PurchaseID = string.Empty;
        public string PurchaseID { get { return _PurchaseID; } set { _PurchaseID = value; } }

        private string _Date = string.Empty;
        public string Date { get { return _Date; } set { _Date = value; } }

        private string _Organization = string.Empty;
        public string Organization { get { return _Organization; } set { _Organization = value; } }

        private string _CustomerName = string.Empty;
        public string CustomerName { get { return _CustomerName; } set { _CustomerName = value; } }

        private string _Address1 = string.Empty;
        public string Address1 { get { return _Address1; } set { _Address1 = value; } }

        private string _Address2 = string.Empty;
        public string Address2 { get { return _Address2; } set { _Address2 = value; } }

        private string _City = string.Empty;
        public string City { get { return _City; } set { _City = value; } }

        private string _State = string.Empty;
        public string State { get { return _State; } set { _State = value; } }

        /// <summary>
        /// Zip is text, so leading zeros and postal codes with letters or hyphens are kept exactly
        /// as entered.
        /// </summary>
        private string _Zip = string.Empty;
        public string Zip { get { return _Zip; } set { _Zip = value; } }

        private string _Country = string.Empty;
        public string Country { get { return _Country; } set { _Country = value; } }

        /// <summary>
        /// Phone and Fax are free text, and nothing here checks their format.
        /// </summary>
        private string _Phone = string.Empty;
        public string Phone { get { return _Phone; } set { _Phone = value; } }

        private string _Fax = string.Empty;
        public string Fax { get { return _Fax; } set { _Fax = value; } }

        private string _Email = string.Empty;
        public string Email { get { return _Email; } set { _Email = value; } }
    }
}
