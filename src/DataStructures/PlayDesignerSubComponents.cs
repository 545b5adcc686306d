using System;
using System.Collections.Generic;

namespace PurchaseManager.DataStructures
{
    public class PlayDesignerSubComponents
    {
        public string AX_PartNumber { get; set; } = string.Empty;
        public string PartNumber { get; set; } = string.Empty;
        public double Qty { get; set; }
        public int ID { get; set; }
        public double Price { get; set; }
        public string Description { get; set; } = string.Empty;
        public string SystemType { get; set; } = string.Empty;
        public string PrefixList { get; set; } = string.Empty;
        public string Category { get; set; } = string.Empty;
        public string PD_PartNumber { get; set; } = string.Empty;
        public int Active { get; set; }
    }
}
