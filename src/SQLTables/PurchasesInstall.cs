/*
 * Holds one installation address and contact as plain string properties, each starting empty and
 * set without checks. PurchaseID links the row to a purchase, and this class ties no field to it
 * or to any other field.
 */
namespace SQLTables
{
    /// <summary>
    /// Installation address of a purchase (PurchasesInstall table).
    /// </summary>
    public class PurchasesInstall
    {
        #region Private Members

        private string _PurchaseID = string.Empty;
        /// <summary>
        /// Date is text and never parsed here, so its format is whatever the source wrote.
        /// </summary>
        private string _Date = string.Empty;
        private string _InstallName = string.Empty;
        /// <summary>
        /// InstallAddress2 is a second line alongside InstallAddress1; either may be left empty,
        /// and nothing here joins them into one address.
        /// </summary>
        private string _InstallAddress1 = string.Empty;
        private string _InstallAddress2 = string.Empty;
        private string _InstallCity = string.Empty;
        /// <summary>
        /// State, zip and country are free text with no format or country-specific check, so a
        /// postal code of any shape is stored.
        /// </summary>
        private string _InstallState = string.Empty;
        private string _InstallZip = string.Empty;
        private string _InstallCountry = string.Empty;
        private string _InstallContactName = string.Empty;
        /// <summary>
        /// InstallContactPhone is text, so leading zeros and symbols stay as written.
        /// </summary>
        private string _InstallContactPhone = string.Empty;
        /// <summary>
        /// InstallType is free text rather than an enum, and its values are not checked against any
        /// list.
        /// </summary>
        private string _InstallType = string.Empty;

        #endregion

        #region Public Properties

        public string PurchaseID
        {
            get { return _PurchaseID; }
            set { _PurchaseID = value; }
        }

        public string Date
        {
            get { return _Date; }
            set { _Date = value; }
        }

        public string InstallName
        {
            get { return _InstallName; }
            set { _InstallName = value; }
        }

        public string InstallAddress1
        {
            get { return _InstallAddress1; }
            set { _InstallAddress1 = value; }
        }

        public string InstallAddress2
        {
            get { return _InstallAddress2; }
            set { _InstallAddress2 = value; }
        }

        public string InstallCity
        {
            get { return _InstallCity; }
            set { _InstallCity = value; }
        }

        public string InstallState
        {
            get { return _InstallState; }
            set { _InstallState = value; }
        }

        public string InstallZip
        {
            get { return _InstallZip; }
            set { _InstallZip = value; }
        }

        public string InstallCountry
        {
            get { return _InstallCountry; }
            set { _InstallCountry = value; }
        }

        public string InstallContactName
        {
            get { return _InstallContactName; }
            set { _InstallContactName = value; }
        }

        public string InstallContactPhone
        {
            get { return _InstallContactPhone; }
            set { _InstallContactPhone = value; }
        }

        public string InstallType
        {
            get { return _InstallType; }
            set { _InstallType = value; }
        }

        #endregion
    }
}
