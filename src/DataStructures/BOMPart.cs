/*
 * Describes one bill-of-materials line together with the Component2D objects it covers. Count is a
 * separate int, not derived from component2Ds, so the two can differ unless the code that fills
 * them keeps them equal. FlagColor is a WPF Brush with no initialiser, so it is null until set.
 */
using System.Collections.Generic;
using System.Windows.Media;

namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// One line of a design tab's bill of materials, with the placed components it counts.
    /// </summary>
    public class BOMPart
    {
        public string Item { get; set; } = string.Empty;
        public List<string> SpecificationLinks { get; set; } = new List<string>();
        public List<Component2D> component2Ds { get; set; } = new List<Component2D>();
        public string Description { get; set; } = string.Empty;
        public int Count { get; set; }
        public double Price { get; set; }
        public double Points { get; set; }
        public string Family { get; set; } = string.Empty;
        public string Filename { get; set; } = string.Empty;
        public string Obsolete { get; set; } = string.Empty;
        /// <summary>
        /// Discount is stored on its own and is not applied to Price anywhere in this class.
        /// </summary>
        public double Discount { get; set; }
        public string LeadTime { get; set; } = string.Empty;
        public string Flag { get; set; } = string.Empty;
        public Brush FlagColor { get; set; }
    }
}
