/*
 * Holds one timed entry: who worked, on which proposal and project, when it started and ended, and
 * how long it took. Start and end are each split into seven text parts, while the length is kept
 * both as a seconds count and as formatted text. No member computes one value from another, so
 * whoever fills the entry must keep the parts, TimeSeconds and TimeFormatted in step.
 */
namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// One timed work entry on a proposal (the proposals time table). The start and end parts are
    /// kept as the text entered; ID stays -1 until the entry is saved.
    /// </summary>
    public class ProposalsTimeData
    {
        private int _ID = -1;
        public int ID { get { return _ID; } set { _ID = value; } }

        /// <summary>
        /// UserName and MemberName are separate values; both start empty and neither is derived
        /// from the other.
        /// </summary>
        private string _UserName = string.Empty;
        public string UserName { get { return _UserName; } set { _UserName = value; } }

        private string _MemberName = string.Empty;
        public string MemberName { get { return _MemberName; } set { _MemberName = value; } }

        private string _Department = string.Empty;
        public string Department { get { return _Department; } set { _Department = value; } }

        private string _ProposalNum = string.Empty;
        public string ProposalNum { get { return _ProposalNum; } set { _ProposalNum = value; } }

        private string _ProjectNumber = string.Empty;
        public string ProjectNumber { get { return _ProjectNumber; } set { _ProjectNumber = value; } }

        private string _ProjectName = string.Empty;
        public string ProjectName { get { return _ProjectName; } set { _ProjectName = value; } }

        /// <summary>
        /// Start month, day, year, hour, minute and second are kept apart as text, so building a
        /// time means parsing and joining all six.
        /// </summary>
        private string _StartMonth = string.Empty;
        public string StartMonth { get { return _StartMonth; } set { _StartMonth = value; } }

        private string _StartDay = string.Empty;
        public string StartDay { get { return _StartDay; } set { _StartDay = value; } }

        private string _StartYear = string.Empty;
        public string StartYear { get { return _StartYear; } set { _StartYear = value; } }

        private string _StartHour = string.Empty;
        public string StartHour { get { return _StartHour; } set { _StartHour = value; } }

        private string _StartMinute = string.Empty;
        public string StartMinute { get { return _StartMinute; } set { _StartMinute = value; } }

        private string _StartSecond = string.Empty;
        public string StartSecond { get { return _StartSecond; } set { _StartSecond = value; } }

        /// <summary>
        /// StartAMPM is a separate text part stored next to StartHour; nothing here combines them.
        /// </summary>
        private string _StartAMPM = string.Empty;
        public string StartAMPM { get { return _StartAMPM; } set { _StartAMPM = value; } }

        /// <summary>
        /// The end parts mirror the start parts field for field, so any parsing written for one
        /// side fits the other.
        /// </summary>
        private string _EndMonth = string.Empty;
        public string EndMonth { get { return _EndMonth; } set { _EndMonth = value; } }

        private string _EndDay = string.Empty;
        public string EndDay { get { return _EndDay; } set { _EndDay = value; } }

        private string _EndYear = string.Empty;
        public string EndYear { get { return _EndYear; } set { _EndYear = value; } }

        private string _EndHour = string.Empty;
        public string EndHour { get { return _EndHour; } set { _EndHour = value; } }

        private string _EndMinute = string.Empty;
        public string EndMinute { get { return _EndMinute; } set { _EndMinute = value; } }

        private string _EndSecond = string.Empty;
        public string EndSecond { get { return _EndSecond; } set { _EndSecond = value; } }

        private string _EndAMPM = string.Empty;
        public string EndAMPM { get { return _EndAMPM; } set { _EndAMPM = value; } }

        /// <summary>
        /// TimeSeconds is a double starting at 0, so an entry not yet timed reads 0 seconds; a
        /// 90-minute entry would hold 5400 once set.
        /// </summary>
        private double _TimeSeconds = 0;
        public double TimeSeconds { get { return _TimeSeconds; } set { _TimeSeconds = value; } }

        private string _TimeFormatted = string.Empty;
        public string TimeFormatted { get { return _TimeFormatted; } set { _TimeFormatted = value; } }

        /// <summary>
        /// TimeStamp is text, kept separate from the start and end parts.
        /// </summary>
        private string _TimeStamp = string.Empty;
        public string TimeStamp { get { return _TimeStamp; } set { _TimeStamp = value; } }

        /// <summary>
        /// Valid starts false, so a new entry reads as not valid until a caller sets it.
        /// </summary>
        private bool _Valid = false;
        public bool Valid { get { return _Valid; } set { _Valid = value; } }
    }
}
