namespace PurchaseManager.UI
{
    /// <summary>
    /// One line of the PCM bill-of-materials text file: the top-level component and one of its
    /// items, each field kept as the text read.
    /// </summary>
    public class BOMDataType
    {
        public string Component { get; set; } = string.Empty;
        public string PCM_ITEMID { get; set; } = string.Empty;
        public string ItemId { get; set; } = string.Empty;
        public string ColorAttribute { get; set; } = string.Empty;
        public string BOMQty { get; set; } = string.Empty;
    }
}
