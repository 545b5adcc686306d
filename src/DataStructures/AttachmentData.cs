/*
 * Carries one attachment record: identifying strings, two timestamps kept as text, the file name
 * and path, a size and the file's bytes. Strings start empty, ID and FileSize start at zero and
 * ByteArray starts at null, so a record can exist before any content is loaded.
 */
namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// A file attached to an e-mail or report, held with its bytes.
    /// </summary>
    public class AttachmentData
    {
        private int _ID = 0;
        public int ID { get { return _ID; } set { _ID = value; } }

        private string _ATTID = string.Empty;
        public string ATTID { get { return _ATTID; } set { _ATTID = value; } }

        private string _EmailID = string.Empty;
        public string EmailID { get { return _EmailID; } set { _EmailID = value; } }

        private string _Username = string.Empty;
        public string Username { get { return _Username; } set { _Username = value; } }

        private string _AppName = string.Empty;
        public string AppName { get { return _AppName; } set { _AppName = value; } }

        private string _Subject = string.Empty;
        public string Subject { get { return _Subject; } set { _Subject = value; } }

        /// <summary>
        /// Both timestamps are strings, so ordering by them compares text, not time.
        /// </summary>
        private string _CueTimestamp = string.Empty;
        public string CueTimestamp { get { return _CueTimestamp; } set { _CueTimestamp = value; } }

        private string _SMTPTimestamp = string.Empty;
        public string SMTPTimestamp { get { return _SMTPTimestamp; } set { _SMTPTimestamp = value; } }

        private string _Filename = string.Empty;
        public string Filename { get { return _Filename; } set { _Filename = value; } }

        private string _FullPath = string.Empty;
        public string FullPath { get { return _FullPath; } set { _FullPath = value; } }

        /// <summary>
        /// FileSize is not derived from ByteArray. The two are set separately, and nothing here
        /// keeps them equal.
        /// </summary>
        private double _FileSize = 0;
        public double FileSize { get { return _FileSize; } set { _FileSize = value; } }

        /// <summary>
        /// ByteArray defaults to null, not to an empty array, so code reading it must handle null
        /// before taking its length.
        /// </summary>
        private byte[] _ByteArray = null;
        public byte[] ByteArray { get { return _ByteArray; } set { _ByteArray = value; } }
    }
}
