/*
 * Holds one row of the conversion log as plain values: who converted which file, from which
 * folder, for which company and when.
 */
namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// One entry of the KCD-to-DWG conversion log.
    /// </summary>
    public class KCDDWGLog
    {
        /// <summary>
        /// ID starts at 0, and Date and FileSize are kept as text, so a reader wanting a number or
        /// a date has to parse them itself.
        /// </summary>
        private int _ID = 0;
        public int ID { get { return _ID; } set { _ID = value; } }

        private string _Date = string.Empty;
        public string Date { get { return _Date; } set { _Date = value; } }

        private string _UserName = string.Empty;
        public string UserName { get { return _UserName; } set { _UserName = value; } }

        private string _CompanyAbbrev = string.Empty;
        public string CompanyAbbrev { get { return _CompanyAbbrev; } set { _CompanyAbbrev = value; } }

        private string _FileName = string.Empty;
        public string FileName { get { return _FileName; } set { _FileName = value; } }

        private string _SourceDirectory = string.Empty;
        public string SourceDirectory { get { return _SourceDirectory; } set { _SourceDirectory = value; } }

        private string _FileSize = string.Empty;
        public string FileSize { get { return _FileSize; } set { _FileSize = value; } }
    }
}
