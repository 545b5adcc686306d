/*
 * Holds one part as plain auto-properties: text columns start empty, numbers at 0, ItemID at
 * Guid.Empty and Tag at null, and nothing here checks ranges or relations between them.
 */
using System;
using System.Collections.Generic;

namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// One part of the parts table, with its sub-items and the values a purchase line adds (quantity, colour, promo code).
    /// </summary>
    public class PartsTableExt
    {
        public string ID { get; set; } = string.Empty;
        public string PartNumber { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
        public double Price { get; set; }
        public double Weight { get; set; }
        public double Discount { get; set; }
        public string Manufacturer { get; set; } = string.Empty;
        /// <summary>
        /// Qty and MaxQty are separate values; the class does not cap Qty at MaxQty, so any limit
        /// must be applied by the caller.
        /// </summary>
        public double Qty { get; set; }
        public string Color { get; set; } = string.Empty;
        public double Surcharge { get; set; }
        public string LeadTime { get; set; } = string.Empty;
        public int LeadTimeDays { get; set; }
        public string Category { get; set; } = string.Empty;
        /// <summary>
        /// SubItemsExt starts as an empty list, so it is not null on a new object, but the setter
        /// accepts any list.
        /// </summary>
        public List<PurchasesPartsDetailExt> SubItemsExt { get; set; } = new List<PurchasesPartsDetailExt>();
        public string Thumbnail { get; set; } = string.Empty;
        public Guid ItemID { get; set; }
        public double MaxQty { get; set; }
        public string Material { get; set; } = string.Empty;
        public string Selectable { get; set; } = string.Empty;
        public string FullImage { get; set; } = string.Empty;
        /// <summary>
        /// ParentPN, ParentID and TopLevelPN are plain text links to other parts; none is looked up
        /// or checked here.
        /// </summary>
        public string ParentPN { get; set; } = string.Empty;
        public string ParentID { get; set; } = string.Empty;
        public string TopLevelPN { get; set; } = string.Empty;
        public string Active { get; set; } = string.Empty;
        public string PromoCode { get; set; } = string.Empty;
        public object Tag { get; set; }
        public double RegDiscount { get; set; }
    }
}
