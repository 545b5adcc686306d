/*
 * Holds one item record as strings only. The prices, line number and generation date are text that
 * a reader has to parse, and each property starts as string.Empty, so an unset field never reads
 * as null.
 */
namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// One item of the AX items file.
    /// </summary>
    public class AXItems
    {
        public string ItemName { get; set; } = string.Empty;
        public string LineNumber { get; set; } = string.Empty;
        public string ItemId { get; set; } = string.Empty;
        public string SalesPrice { get; set; } = string.Empty;
        public string CostPrice { get; set; } = string.Empty;
        public string DateFileGenerated { get; set; } = string.Empty;
        public string ProductDimensionGroup { get; set; } = string.Empty;
        public string ConfigurationTechnology { get; set; } = string.Empty;
    }
}
