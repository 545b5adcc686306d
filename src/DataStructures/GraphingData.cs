namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// A count and an amount for one point of a graph.
    /// </summary>
    public class GraphingData
    {
        public int Count { get; set; }
        public double Amount { get; set; }
    }
}
