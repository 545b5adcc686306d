namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// One price row of a freight group: an order amount from Min to Max and the freight quoted for
    /// it. ID stays -1 until the row is read from or written to the table.
    /// </summary>
    public class FreightGroupData
    {
        private int _ID = -1;
        public int ID { get { return _ID; } set { _ID = value; } }

        private string _FreightGroup = string.Empty;
        public string FreightGroup { get { return _FreightGroup; } set { _FreightGroup = value; } }

        private double _Min = 0;
        public double Min { get { return _Min; } set { _Min = value; } }

        private double _Max = 0;
        public double Max { get { return _Max; } set { _Max = value; } }

        private string _FreightQuote = string.Empty;
        public string FreightQuote { get { return _FreightQuote; } set { _FreightQuote = value; } }
    }
}
