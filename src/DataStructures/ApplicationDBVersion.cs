/*
 * Holds one application version record as plain strings: user, description, version and alpha
 * labels, update time, previous and current filenames, and update size. Each property reads and
 * writes its own backing field with no checks. Every field starts as an empty string, so a new
 * instance returns no null text unless a caller assigns null.
 */
namespace PurchaseManager.DataStructures
{
    public class ApplicationDBVersion
    {
        #region private string
        private string _User = string.Empty;
        private string _Description = string.Empty;
        private string _Application_Version = string.Empty;
        private string _Alpha = string.Empty;
        /// <summary>
        /// Application_Updated and Application_Update_Size are kept as text, so any parsing of a
        /// time or a size is left to the code that reads them.
        /// </summary>
        private string _Application_Updated = string.Empty;
        private string _Previous_Filename = string.Empty;
        private string _Application_Filename = string.Empty;
        private string _Application_Update_Size = string.Empty;
        #endregion private string
        #region public string
        /// <summary>
        /// ID has no backing field and stays 0 until something assigns it.
        /// </summary>
        public int ID { get; set; } // Automatically Incremented ID - made by SQLTables.
        public string User
        {
            get { return _User; }
            set { _User = value; }
        }
        public string Description
        {
            get { return _Description; }
            set { _Description = value; }
        }
        public string Application_Version
        {
            get { return _Application_Version; }
            set { _Application_Version = value; }
        }
        public string Alpha
        {
            get { return _Alpha; }
            set { _Alpha = value; }
        }
        public string Application_Updated
        {
            get { return _Application_Updated; }
            set { _Application_Updated = value; }
        }
        public string Previous_Filename
        {
            get { return _Previous_Filename; }
            set { _Previous_Filename = value; }
        }
        public string Application_Filename
        {
            get { return _Application_Filename; }
            set { _Application_Filename = value; }
        }
        public string Application_Update_Size
        {
            get { return _Application_Update_Size; }
            set { _Application_Update_Size = value; }
        }
        #endregion public string
    }
}
