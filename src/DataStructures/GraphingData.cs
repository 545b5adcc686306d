namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// Count and total amount of the purchases of one period, for the graphs.
    /// </summary>
    public class GraphingData
    {
        private int _Count = 0;
        public int Count { get { return _Count; } set { _Count = value; } }

        private double _Amount = 0;
        public double Amount { get { return _Amount; } set { _Amount = value; } }
    }
}
