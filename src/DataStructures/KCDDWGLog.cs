namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// One entry of the KCD/DWG upload log.
    /// </summary>
    public class KCDDWGLog
    {
        public int ID { get; set; }
        public string Date { get; set; } = string.Empty;
        public string UserName { get; set; } = string.Empty;
        public string CompanyAbbrev { get; set; } = string.Empty;
        public string FileName { get; set; } = string.Empty;
        public string SourceDirectory { get; set; } = string.Empty;
        public string FileSize { get; set; } = string.Empty;
    }
}
