using System;
using System.Collections.Generic;

namespace PurchaseManager.DataStructures
{
    public class Comp3DLookup
    {
        public string Prefix { get; set; } = string.Empty;
        public string Value { get; set; } = string.Empty;
        public string PartNumber { get; set; } = string.Empty;
    }
}
