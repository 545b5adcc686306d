/*
 * Carries one file attachment's identifiers, location, size and visibility as strings. Each
 * property wraps a public backing field of the same name with a leading underscore, so code that
 * reads or writes either one sees the same value. All of them start as the empty string.
 */
namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// A file attached to a purchase, proposal or part request. FileSize is the length in bytes as text.
    /// </summary>
    public class FileAttachmentInfoExt
    {
        public string _ID = string.Empty;
        public string ID
        {
            get { return _ID; }
            set { _ID = value; }
        }
        public string _ATTID = string.Empty;
        public string ATTID
        {
            get { return _ATTID; }
            set { _ATTID = value; }
        }
        public string _PurchaseID = string.Empty;
        public string PurchaseID
        {
            get { return _PurchaseID; }
            set { _PurchaseID = value; }
        }
        public string _Filename = string.Empty;
        public string Filename
        {
            get { return _Filename; }
            set { _Filename = value; }
        }
        public string _DirectoryName = string.Empty;
        public string DirectoryName
        {
            get { return _DirectoryName; }
            set { _DirectoryName = value; }
        }
        public string _FullPath = string.Empty;
        public string FullPath
        {
            get { return _FullPath; }
            set { _FullPath = value; }
        }
        /// <summary>
        /// The size is stored as text; for example, a 2048-byte file holds "2048". It must be
        /// parsed before any arithmetic.
        /// </summary>
        public string _FileSize = string.Empty;
        public string FileSize
        {
            get { return _FileSize; }
            set { _FileSize = value; }
        }
        /// <summary>
        /// VisibleTo is stored as given, and nothing here interprets it.
        /// </summary>
        public string _VisibleTo = string.Empty;
        public string VisibleTo
        {
            get { return _VisibleTo; }
            set { _VisibleTo = value; }
        }
    }
}
