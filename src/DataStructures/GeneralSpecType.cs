namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// A general specification text, with its sort order and time stamp.
    /// </summary>
    public class GeneralSpecType
    {
        public int SortOrder { get; set; }
        public string Name { get; set; } = string.Empty;
        public string Specification { get; set; } = string.Empty;
        public string TimeStamp { get; set; } = string.Empty;
        public string ID { get; set; } = string.Empty;
    }
}
