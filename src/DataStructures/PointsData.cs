using System;

namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// A component's points: its point value and how much of it was applied.
    /// </summary>
    public class PointsData
    {
        public Guid ComponentID { get; set; }
        public int PointValue { get; set; }
        public double PointsApplied { get; set; }
        public double TotalDiscountedValue { get; set; }
        public string ComponentName { get; set; } = string.Empty;
    }
}
