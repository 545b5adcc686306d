using System;

namespace GraphicsHelper
{
    /// <summary>
    /// The data point of a graph that was clicked: its date, series type, count and amount.
    /// </summary>
    public class DataPointClickEventArgs : EventArgs
    {
        public DateTime Date { get; set; }
        public string Type { get; set; }
        public int Count { get; set; }
        public double Amount { get; set; }
    }
}
