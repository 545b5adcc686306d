/*
 * Holds one change-log entry as mutable properties over backing fields. Every string starts as the
 * empty string and ID starts at 0, so an entry filled from only some columns reads as empty rather
 * than null for the rest.
 */
namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// One change-log entry of a purchase or proposal.
    /// </summary>
    public class ChangeLogData
    {
        private int _ID = 0;
        public int ID { get { return _ID; } set { _ID = value; } }

        private string _PurchaseID = string.Empty;
        public string PurchaseID { get { return _PurchaseID; } set { _PurchaseID = value; } }

        private string _UserName = string.Empty;
        public string UserName { get { return _UserName; } set { _UserName = value; } }

        private string _LogEntry = string.Empty;
        public string LogEntry { get { return _LogEntry; } set { _LogEntry = value; } }

        /// <summary>
        /// Date and Time are kept as separate text values, and nothing here parses or checks their
        /// format.
        /// </summary>
        private string _Date = string.Empty;
        public string Date { get { return _Date; } set { _Date = value; } }

        private string _Time = string.Empty;
        public string Time { get { return _Time; } set { _Time = value; } }
    }
}
