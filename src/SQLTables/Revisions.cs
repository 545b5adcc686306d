/*
 * Holds one revision entry as plain properties: the purchase and file keys, an int revision number
 * starting at 0, and the author, date and notes as strings.
 */
namespace SQLTables
{
    /// <summary>
    /// One revision row of a purchase or proposal file.
    /// </summary>
    public class Revisions
    {
        #region Private Members

        private string _PurchaseID = string.Empty;
        private string _Filename = string.Empty;
        /// <summary>
        /// Revision is not computed here, and this class does not prevent two rows with the same
        /// PurchaseID, Filename and Revision.
        /// </summary>
        private int _Revision = 0;
        private string _RevBy = string.Empty;
        /// <summary>
        /// RevDate is text and never parsed, so this class cannot order entries by date.
        /// </summary>
        private string _RevDate = string.Empty;
        private string _RevNotes = string.Empty;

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

        public string RevBy
        {
            get { return _RevBy; }
            set { _RevBy = value; }
        }

        public string RevDate
        {
            get { return _RevDate; }
            set { _RevDate = value; }
        }

        public string RevNotes
        {
            get { return _RevNotes; }
            set { _RevNotes = value; }
        }

        #endregion
    }
}
