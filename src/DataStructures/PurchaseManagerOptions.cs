namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// The Purchase Manager options row (ID 1 of the options table): the BOM file name, the
    /// graphics message, and the notice window with the users it applies to. The user lists are
    /// comma-separated names.
    /// </summary>
    public class PurchaseManagerOptions
    {
        public string BOMFilename { get; set; } = string.Empty;
        public string GraphicsMsgLine1 { get; set; } = string.Empty;
        public string GraphicsMsgLine2 { get; set; } = string.Empty;
        public bool ShowGraphicsMsg { get; set; }
        public string Start_Date { get; set; } = string.Empty;
        public string Start_Time { get; set; } = string.Empty;
        public string End_Date { get; set; } = string.Empty;
        public string End_Time { get; set; } = string.Empty;
        public string AffectedUsers { get; set; } = string.Empty;
        public string UserBlackList { get; set; } = string.Empty;
        public string UserWhiteList { get; set; } = string.Empty;
    }
}
