namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// A footing of a component: its size and type, and the surface-mount part used instead.
    /// </summary>
    public class FootingPoint
    {
        public double FootingLength { get; set; }
        public double FootingDepth { get; set; }
        public string FootingType { get; set; } = string.Empty;
        public double FootingWidth { get; set; }
        public double Qty { get; set; }
        public string SM_PartNumber { get; set; } = string.Empty;
        public string SM_Qty { get; set; } = string.Empty;
        public string SupportLength { get; set; } = string.Empty;
        public string SM_Description { get; set; } = string.Empty;
    }
}
