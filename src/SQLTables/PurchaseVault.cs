/*
 * Holds one file's vault record as plain properties: the purchase and file it belongs to, its
 * revision number, status and notes, and separate check-in and check-out dates, users and notes.
 * Revision, UserDeletable and UserModifiable are ints starting at 0; the rest are strings starting
 * empty. Nothing here parses the dates or checks the status.
 */
namespace SQLTables
{
    /// <summary>
    /// Check-in / check-out record of a purchase or proposal file in the vault.
    /// </summary>
    public class PurchaseVault
    {
        #region Private Members

        private string _PurchaseID = string.Empty;
        private string _Filename = string.Empty;
        /// <summary>
        /// Revision starts at 0 and nothing here increments it, so the next number is set by the
        /// caller.
        /// </summary>
        private int _Revision = 0;
        /// <summary>
        /// Status is free text and is not matched against the check-in and check-out fields, so
        /// both sets can be filled at once.
        /// </summary>
        private string _Status = string.Empty;
        private string _Notes = string.Empty;
        /// <summary>
        /// CheckInDate and CheckOutDate are text, so their order is never compared.
        /// </summary>
        private string _CheckInDate = string.Empty;
        private string _CheckIn_User = string.Empty;
        private string _CheckIn_Notes = string.Empty;
        private string _CheckOutDate = string.Empty;
        private string _CheckOut_User = string.Empty;
        private string _CheckOut_Notes = string.Empty;
        /// <summary>
        /// UserDeletable and UserModifiable are plain ints with no enforcement here; the setters
        /// and every other property work whatever their values.
        /// </summary>
        private int _UserDeletable = 0;
        private int _UserModifiable = 0;

        #endregion

        #region Public Properties

        public string PurchaseID
        {
            get { return _PurchaseID; }
            set { _PurchaseID = value; }
        }

        public string Filename
        {
            get { return _Filename; }
            set { _Filename = value; }
        }

        public int Revision
        {
            get { return _Revision; }
            set { _Revision = value; }
        }

        public string Status
        {
            get { return _Status; }
            set { _Status = value; }
        }

        public string Notes
        {
            get { return _Notes; }
            set { _Notes = value; }
        }

        public string CheckInDate
        {
            get { return _CheckInDate; }
            set { _CheckInDate = value; }
        }

        public string CheckIn_User
        {
            get { return _CheckIn_User; }
            set { _CheckIn_User = value; }
        }

        public string CheckIn_Notes
        {
            get { return _CheckIn_Notes; }
            set { _CheckIn_Notes = value; }
        }

        public string CheckOutDate
        {
            get { return _CheckOutDate; }
            set { _CheckOutDate = value; }
        }

        public string CheckOut_User
        {
            get { return _CheckOut_User; }
            set { _CheckOut_User = value; }
        }

        public string CheckOut_Notes
        {
            get { return _CheckOut_Notes; }
            set { _CheckOut_Notes = value; }
        }

        public int UserDeletable
        {
            get { return _UserDeletable; }
            set { _UserDeletable = value; }
        }

        public int UserModifiable
        {
            get { return _UserModifiable; }
            set { _UserModifiable = value; }
        }

        #endregion
    }
}
