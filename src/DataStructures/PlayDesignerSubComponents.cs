/*
 * Holds one sub-component row as auto-properties; text starts empty and Qty, Price, ID and Active
 * start at 0.
 */
namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// A sub-component row: part numbers, description, price, category and prefixes.
    /// </summary>
    public class PlayDesignerSubComponents
    {
        public string AX_PartNumber { get; set; } = string.Empty;
        public string PartNumber { get; set; } = string.Empty;
        public double Qty { get; set; }
        public int ID { get; set; }
        public double Price { get; set; }
        public string Description { get; set; } = string.Empty;
        public string SystemType { get; set; } = string.Empty;
        /// <summary>
        /// PrefixList is a single text value, not a collection, so any separate prefixes in it must
        /// be split by the caller.
        /// </summary>
        public string PrefixList { get; set; } = string.Empty;
        public string Category { get; set; } = string.Empty;
        public string PD_PartNumber { get; set; } = string.Empty;
        public int Active { get; set; }
    }
}
