using System;
using System.Collections.Generic;

namespace PurchaseManager.DataStructures
{
    public class AXSubCompCorrection
    {
        public string NewItemType { get; set; } = string.Empty;
        public List<string> PrefixList { get; set; } = new List<string>();
        public string NewPartNumber { get; set; } = string.Empty;
    }
}
