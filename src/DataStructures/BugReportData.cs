/*
 * Holds one bug report or feedback entry with an optional attached file. Feedback and
 * OriginalFeedback are independent strings, so setting one leaves the other unchanged. Date starts
 * as the default DateTime, which equals DateTime.MinValue.
 */
using System;

namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// A bug report or feedback sent from an application, with its optional attached file.
    /// </summary>
    public class BugReportData
    {
        private string _BRNumber = string.Empty;
        public string BRNumber { get { return _BRNumber; } set { _BRNumber = value; } }

        private string _Username = string.Empty;
        public string Username { get { return _Username; } set { _Username = value; } }

        private string _Application = string.Empty;
        public string Application { get { return _Application; } set { _Application = value; } }

        private DateTime _Date = new DateTime();
        public DateTime Date { get { return _Date; } set { _Date = value; } }

        private string _Subject = string.Empty;
        public string Subject { get { return _Subject; } set { _Subject = value; } }

        private string _Feedback = string.Empty;
        public string Feedback { get { return _Feedback; } set { _Feedback = value; } }

        private string _OriginalFeedback = string.Empty;
        public string OriginalFeedback { get { return _OriginalFeedback; } set { _OriginalFeedback = value; } }

        private string _Filename = string.Empty;
        public string Filename { get { return _Filename; } set { _Filename = value; } }

        /// <summary>
        /// FileSize is not derived from AttachedFile. It may differ from the FileSize held on the
        /// attachment.
        /// </summary>
        private double _FileSize = 0;
        public double FileSize { get { return _FileSize; } set { _FileSize = value; } }

        /// <summary>
        /// AttachedFile is null when no file is attached. Its own Filename and FileSize are
        /// separate from the report's Filename and FileSize above.
        /// </summary>
        private AttachmentData _AttachedFile = null;
        public AttachmentData AttachedFile { get { return _AttachedFile; } set { _AttachedFile = value; } }
    }
}
