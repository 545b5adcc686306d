namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// The project details shown for a KCD file, with the project price.
    /// </summary>
    public class ProjectData
    {
        public string ProjectName { get; set; } = string.Empty;
        public string ProjectNumber { get; set; } = string.Empty;
        public string CompanyName { get; set; } = string.Empty;
        public string SalesContactName { get; set; } = string.Empty;
        public double ProjectPrice { get; set; }
        public bool PlaygroundAdventure { get; set; }
    }
}
