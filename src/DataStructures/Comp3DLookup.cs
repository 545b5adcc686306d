namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// A colour prefix of a 3D component and the colour value it takes.
    /// </summary>
    public class Comp3DLookup
    {
        public string Prefix { get; set; } = string.Empty;
        public string Value { get; set; } = string.Empty;
        public string PartNumber { get; set; } = string.Empty;
    }
}
