using System;
using System.Collections.Generic;

namespace PurchaseManager.DataStructures
{
    public class PointsData
    {
        public Guid ComponentID { get; set; }
        public int PointValue { get; set; }
        public double PointsApplied { get; set; }
        public double TotalDiscountedValue { get; set; }
        public string ComponentName { get; set; } = string.Empty;
    }
}
