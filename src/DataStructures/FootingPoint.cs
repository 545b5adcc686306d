using System;
using System.Collections.Generic;

namespace PurchaseManager.DataStructures
{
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
