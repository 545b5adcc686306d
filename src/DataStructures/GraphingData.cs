using System;
using System.Collections.Generic;

namespace PurchaseManager.DataStructures
{
    public class GraphingData
    {
        public int Count { get; set; }
        public double Amount { get; set; }
    }
}
