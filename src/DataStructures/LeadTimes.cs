namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// A lead-time setting: its name, manufacturer, lead time and who changed it last.
    /// </summary>
    public class LeadTimes
    {
        public string LeadTime { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public int ID { get; set; }
        public string Manufacturer { get; set; } = string.Empty;
        public string DateModified { get; set; } = string.Empty;
        public string ModifiedBy { get; set; } = string.Empty;
        public int LeadTimeValue { get; set; }
        public bool Updated { get; set; }
    }
}
