/*
 * A plain mutable record for one ship-to entry. Each property reads and writes its own backing
 * field with no checks, trimming or conversion, so whatever a caller assigns, null included, is
 * what it reads back. Nothing in the class ties the fields to each other, and ID, Key and OrderID
 * are all kept as text.
 */
namespace SQLTables
{
    /// <summary>
    /// Ship-to record of an order, quote or part request. FreightCharge is the freight amount.
    /// </summary>
    public class Shipping
    {
        #region Private Members

        /// <summary>
        /// Every text field starts as string.Empty, so a new record reads back empty strings rather
        /// than null until a caller assigns null.
        /// </summary>
        private string _ID = string.Empty;
        private string _Key = string.Empty;
        private string _OrderID = string.Empty;
        private string _ShipName = string.Empty;
        private string _ShipAddress1 = string.Empty;
        private string _ShipAddress2 = string.Empty;
        private string _ShipCity = string.Empty;
        private string _ShipState = string.Empty;
        private string _ShipPostalCode = string.Empty;
        private string _ShipCountry = string.Empty;
        private string _ContactName = string.Empty;
        private string _ContactPhone = string.Empty;
        private string _ShipDate = string.Empty;
        private string _ShipMethod = string.Empty;
        /// <summary>
        /// Starts at 0. As a double it has no fixed number of decimals until it is shown, e.g.
        /// Numbers.ConvertToCurrencyText(1234.5) gives "$1,234.50".
        /// </summary>
        private double _FreightCharge = 0;

        #endregion

        #region Public Properties

        public string ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        public string Key
        {
            get { return _Key; }
            set { _Key = value; }
        }

        public string OrderID
        {
            get { return _OrderID; }
            set { _OrderID = value; }
        }

        public string ShipName
        {
            get { return _ShipName; }
            set { _ShipName = value; }
        }

        public string ShipAddress1
        {
            get { return _ShipAddress1; }
            set { _ShipAddress1 = value; }
        }

        public string ShipAddress2
        {
            get { return _ShipAddress2; }
            set { _ShipAddress2 = value; }
        }

        public string ShipCity
        {
            get { return _ShipCity; }
            set { _ShipCity = value; }
        }

        public string ShipState
        {
            get { return _ShipState; }
            set { _ShipState = value; }
        }

        public string ShipPostalCode
        {
            get { return _ShipPostalCode; }
            set { _ShipPostalCode = value; }
        }

        public string ShipCountry
        {
            get { return _ShipCountry; }
            set { _ShipCountry = value; }
        }

        public string ContactName
        {
            get { return _ContactName; }
            set { _ContactName = value; }
        }

        public string ContactPhone
        {
            get { return _ContactPhone; }
            set { _ContactPhone = value; }
        }

        /// <summary>
        /// Kept as text exactly as assigned, and reading it as a date is left to the caller. For
        /// example, Strings.ConvertStringToDateTime reads "3/31/2020" and gives DateTime.MinValue
        /// for an empty text.
        /// </summary>
        public string ShipDate
        {
            get { return _ShipDate; }
            set { _ShipDate = value; }
        }

        public string ShipMethod
        {
            get { return _ShipMethod; }
            set { _ShipMethod = value; }
        }

        public double FreightCharge
        {
            get { return _FreightCharge; }
            set { _FreightCharge = value; }
        }

        #endregion
    }
}
