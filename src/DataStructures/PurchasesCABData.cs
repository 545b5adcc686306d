/*
 * Holds the customer name, address and contact details of one purchase as string properties, each
 * backed by a private field that starts empty. Values pass through the setters unchanged, with no
 * trimming or checks, and the record is tied to its purchase only by the PurchaseID text.
 */
namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// The customer name and address kept with a purchase (Purchases.PurchasesCABData).
    /// </summary>
    public class PurchasesCABData
    {
        private string _PurchaseID = string.Empty;
        public string PurchaseID { get { return _PurchaseID; } set { _PurchaseID = value; } }

        private string _CustomerOrgName = string.Empty;
        public string CustomerOrgName { get { return _CustomerOrgName; } set { _CustomerOrgName = value; } }

        private string _AddressLine1 = string.Empty;
        public string AddressLine1 { get { return _AddressLine1; } set { _AddressLine1 = value; } }

        private string _AddressLine2 = string.Empty;
        public string AddressLine2 { get { return _AddressLine2; } set { _AddressLine2 = value; } }

        private string _City = string.Empty;
        public string City { get { return _City; } set { _City = value; } }

        private string _State = string.Empty;
        public string State { get { return _State; } set { _State = value; } }

        private string _Zip = string.Empty;
        public string Zip { get { return _Zip; } set { _Zip = value; } }

        private string _Country = string.Empty;
        public string Country { get { return _Country; } set { _Country = value; } }

        /// <summary>
        /// CustomerName, CustomerPhone and CustomerEmail describe one contact person alongside
        /// CustomerOrgName, and nothing here links or validates them.
        /// </summary>
        private string _CustomerName = string.Empty;
        public string CustomerName { get { return _CustomerName; } set { _CustomerName = value; } }

        private string _CustomerPhone = string.Empty;
        public string CustomerPhone { get { return _CustomerPhone; } set { _CustomerPhone = value; } }

        private string _CustomerEmail = string.Empty;
        public string CustomerEmail { get { return _CustomerEmail; } set { _CustomerEmail = value; } }
    }
}
