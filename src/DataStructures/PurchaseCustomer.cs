/*
 * Holds one customer record as a flat set of string properties. Each property is backed by a
 * private field that starts as an empty string, so a new object reads as blank text rather than
 * null. The setters store whatever they are given, with no trimming, checks or change
 * notification. Any formatting or validation has to happen where the values are filled in or read.
 */
namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// A customer in a distributor's customer list (Distributor.Customers).
    /// </summary>
    public class PurchaseCustomer
    {
        /// <summary>
        /// ID is kept as text, so IDs compare as strings: "07" and "7" are different IDs, and
        /// sorting puts "10" before "9".
        /// </summary>
        private string _ID = string.Empty;
        public string ID { get { return _ID; } set { _ID = value; } }

        private string _CustomerCompanyName = string.Empty;
        public string CustomerCompanyName { get { return _CustomerCompanyName; } set { _CustomerCompanyName = value; } }

        /// <summary>
        /// The two address lines stay separate and nothing here joins them, so a blank second line
        /// stays an empty string.
        /// </summary>
        private string _CustomerAddress1 = string.Empty;
        public string CustomerAddress1 { get { return _CustomerAddress1; } set { _CustomerAddress1 = value; } }

        private string _CustomerAddress2 = string.Empty;
        public string CustomerAddress2 { get { return _CustomerAddress2; } set { _CustomerAddress2 = value; } }

        private string _CustomerCity = string.Empty;
        public string CustomerCity { get { return _CustomerCity; } set { _CustomerCity = value; } }

        private string _CustomerState = string.Empty;
        public string CustomerState { get { return _CustomerState; } set { _CustomerState = value; } }

        private string _CustomerZip = string.Empty;
        public string CustomerZip { get { return _CustomerZip; } set { _CustomerZip = value; } }

        private string _CustomerCountry = string.Empty;
        public string CustomerCountry { get { return _CustomerCountry; } set { _CustomerCountry = value; } }

        private string _CustomerContactName = string.Empty;
        public string CustomerContactName { get { return _CustomerContactName; } set { _CustomerContactName = value; } }

        /// <summary>
        /// Phone, cell and fax numbers are stored exactly as entered, so any punctuation or spacing
        /// is whatever the caller supplied.
        /// </summary>
        private string _CustomerContactPhone = string.Empty;
        public string CustomerContactPhone { get { return _CustomerContactPhone; } set { _CustomerContactPhone = value; } }

        private string _CustomerContactCell = string.Empty;
        public string CustomerContactCell { get { return _CustomerContactCell; } set { _CustomerContactCell = value; } }

        private string _CustomerContactFax = string.Empty;
        public string CustomerContactFax { get { return _CustomerContactFax; } set { _CustomerContactFax = value; } }

        private string _CustomerContactEmail = string.Empty;
        public string CustomerContactEmail { get { return _CustomerContactEmail; } set { _CustomerContactEmail = value; } }
    }
}
