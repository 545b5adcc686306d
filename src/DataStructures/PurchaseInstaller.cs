/*
 * Holds one installer record as string properties, each backed by a private field that starts as
 * an empty string, so a new object never reads null. Next to the company and contact details, it
 * carries its own ID, a PurchaseID and a Date, all as text. The setters pass values straight
 * through without trimming or validation, so nothing here links the IDs to each other or checks
 * that Date is a real date.
 */
namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// The installer of a purchase, or an installer in a distributor's installer list.
    /// </summary>
    public class PurchaseInstaller
    {
        /// <summary>
        /// ID and PurchaseID are two independent text fields, and nothing here keeps them
        /// consistent with each other.
        /// </summary>
        private string _ID = string.Empty;
        public string ID { get { return _ID; } set { _ID = value; } }

        private string _PurchaseID = string.Empty;
        public string PurchaseID { get { return _PurchaseID; } set { _PurchaseID = value; } }

        /// <summary>
        /// Date is plain text, not a DateTime, so it is never parsed here. Sorting by it sorts by
        /// characters, which puts "10/2" before "9/1".
        /// </summary>
        private string _Date = string.Empty;
        public string Date { get { return _Date; } set { _Date = value; } }

        private string _InstallerCompanyName = string.Empty;
        public string InstallerCompanyName { get { return _InstallerCompanyName; } set { _InstallerCompanyName = value; } }

        private string _InstallerAddress1 = string.Empty;
        public string InstallerAddress1 { get { return _InstallerAddress1; } set { _InstallerAddress1 = value; } }

        private string _InstallerAddress2 = string.Empty;
        public string InstallerAddress2 { get { return _InstallerAddress2; } set { _InstallerAddress2 = value; } }

        private string _InstallerCity = string.Empty;
        public string InstallerCity { get { return _InstallerCity; } set { _InstallerCity = value; } }

        private string _InstallerState = string.Empty;
        public string InstallerState { get { return _InstallerState; } set { _InstallerState = value; } }

        private string _InstallerZip = string.Empty;
        public string InstallerZip { get { return _InstallerZip; } set { _InstallerZip = value; } }

        private string _InstallerCountry = string.Empty;
        public string InstallerCountry { get { return _InstallerCountry; } set { _InstallerCountry = value; } }

        private string _InstallerContactName = string.Empty;
        public string InstallerContactName { get { return _InstallerContactName; } set { _InstallerContactName = value; } }

        /// <summary>
        /// Phone, cell, fax and email are kept exactly as typed, with no format checks.
        /// </summary>
        private string _InstallerContactPhone = string.Empty;
        public string InstallerContactPhone { get { return _InstallerContactPhone; } set { _InstallerContactPhone = value; } }

        private string _InstallerContactCell = string.Empty;
        public string InstallerContactCell { get { return _InstallerContactCell; } set { _InstallerContactCell = value; } }

        private string _InstallerContactFax = string.Empty;
        public string InstallerContactFax { get { return _InstallerContactFax; } set { _InstallerContactFax = value; } }

        private string _InstallerContactEmail = string.Empty;
        public string InstallerContactEmail { get { return _InstallerContactEmail; } set { _InstallerContactEmail = value; } }
    }
}
