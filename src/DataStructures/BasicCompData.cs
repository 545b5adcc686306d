/*
 * Summarises one component line of a purchase. Quantity, prices and discount are doubles, the date
 * is text, and PartID is a Guid that defaults to Guid.Empty. RepAbbrevs and RepAbbrev are kept
 * separately, and nothing here keeps the single value in step with the list.
 */
using System;
using System.Collections.Generic;

namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// A component line of a purchase in short: part, quantity, price and the purchase it came from.
    /// </summary>
    public class BasicCompData
    {
        public string Filename { get; set; } = string.Empty;
        public double Qty { get; set; }
        public double Retail { get; set; }
        public string PartNumber { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
        public List<string> RepAbbrevs { get; set; } = new List<string>();
        public string PurchaseID { get; set; } = string.Empty;
        public string Family { get; set; } = string.Empty;
        public string RepAbbrev { get; set; } = string.Empty;
        public string Date { get; set; } = string.Empty;
        public bool Backordered { get; set; }
        public string DictionaryKey { get; set; } = string.Empty;
        public string ID { get; set; } = string.Empty;
        public string Revision { get; set; } = string.Empty;
        public double Discount { get; set; }
        /// <summary>
        /// AdjRetail is stored, not computed from Retail and Discount, so the three can disagree.
        /// </summary>
        public double AdjRetail { get; set; }
        public Guid PartID { get; set; }
        public string ReferencePurchaseID { get; set; } = string.Empty;
    }
}
