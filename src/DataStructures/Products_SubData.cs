namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// The product columns read with a component master row (note, type, hardware, pack, page
    /// and sort order), each as the text read.
    /// </summary>
    public class Products_SubData
    {
        public string NOTE { get; set; } = string.Empty;
        public string TYPE { get; set; } = string.Empty;
        public string HDWR { get; set; } = string.Empty;
        public string PACK { get; set; } = string.Empty;
        public string PAGE { get; set; } = string.Empty;
        public string SORTORDER { get; set; } = string.Empty;
    }
}
