namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// Application control settings of Purchase Manager: the BOM file, and a time window in which
    /// the users named are held (AffectedUsers: NONE, ALL, QUAVIVAN or REPS; white and black lists
    /// of user names, comma separated), and the graphics message DesignServicesForm2 shows.
    /// </summary>
    public class PurchaseManagerOptions
    {
        private string _BOMFilename = string.Empty;
        public string BOMFilename { get { return _BOMFilename; } set { _BOMFilename = value; } }

        private string _Start_Date = string.Empty;
        public string Start_Date { get { return _Start_Date; } set { _Start_Date = value; } }

        private string _Start_Time = string.Empty;
        public string Start_Time { get { return _Start_Time; } set { _Start_Time = value; } }

        private string _End_Date = string.Empty;
        public string End_Date { get { return _End_Date; } set { _End_Date = value; } }

        private string _End_Time = string.Empty;
        public string End_Time { get { return _End_Time; } set { _End_Time = value; } }

        private string _AffectedUsers = string.Empty;
        public string AffectedUsers { get { return _AffectedUsers; } set { _AffectedUsers = value; } }

        private string _UserWhiteList = string.Empty;
        public string UserWhiteList { get { return _UserWhiteList; } set { _UserWhiteList = value; } }

        private string _UserBlackList = string.Empty;
        public string UserBlackList { get { return _UserBlackList; } set { _UserBlackList = value; } }

        private string _GraphicsMsgLine1 = string.Empty;
        public string GraphicsMsgLine1 { get { return _GraphicsMsgLine1; } set { _GraphicsMsgLine1 = value; } }

        private string _GraphicsMsgLine2 = string.Empty;
        public string GraphicsMsgLine2 { get { return _GraphicsMsgLine2; } set { _GraphicsMsgLine2 = value; } }

        private bool _ShowGraphicsMsg = false;
        public bool ShowGraphicsMsg { get { return _ShowGraphicsMsg; } set { _ShowGraphicsMsg = value; } }
    }
}
