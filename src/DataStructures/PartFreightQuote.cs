/*
 * Holds one freight quote as private fields behind plain get/set properties. Nothing validates or
 * converts the values, so the amount and date stay as whatever text is assigned. The PQNumber text
 * is the only tie to a parts quote that the class holds.
 */
namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// A freight quote given for a parts quote (PQNumber).
    /// </summary>
    public class PartFreightQuote
    {
        private int _ID = 0;
        public int ID { get { return _ID; } set { _ID = value; } }

        private string _FQNumber = string.Empty;
        public string FQNumber { get { return _FQNumber; } set { _FQNumber = value; } }

        private string _PQNumber = string.Empty;
        public string PQNumber { get { return _PQNumber; } set { _PQNumber = value; } }

        private string _Key = string.Empty;
        public string Key { get { return _Key; } set { _Key = value; } }

        private string _Date = string.Empty;
        public string Date { get { return _Date; } set { _Date = value; } }

        private string _Carrier = string.Empty;
        public string Carrier { get { return _Carrier; } set { _Carrier = value; } }

        /// <summary>
        /// FQAmount is text, not a number, so callers must parse it before any sum or comparison.
        /// </summary>
        private string _FQAmount = string.Empty;
        public string FQAmount { get { return _FQAmount; } set { _FQAmount = value; } }

        private string _Notes = string.Empty;
        public string Notes { get { return _Notes; } set { _Notes = value; } }
    }
}
