namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// One change-log entry of a purchase or proposal.
    /// </summary>
    public class ChangeLogData
    {
        public int ID { get; set; }
        public string PurchaseID { get; set; } = string.Empty;
        public string UserName { get; set; } = string.Empty;
        public string LogEntry { get; set; } = string.Empty;
        public string Date { get; set; } = string.Empty;
        public string Time { get; set; } = string.Empty;
    }
}
