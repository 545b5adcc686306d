/*
 * Plain data holder that pairs a part number and file name with a Component2D and tracks a count,
 * quantity, discount and three money values. Each money value is stored as a double and also
 * exposed as a read-only string. Nothing here derives one value from another, so callers must keep
 * quantity, discount and prices consistent themselves.
 */
using Renci.SshNet;
using System.Data.SqlClient;

namespace PurchaseManager.DataStructures
{
    public class Component2DCount
    {
        private string _AXPartNumber = string.Empty;
        public string AXPartNumber
        {
            get { return _AXPartNumber; }
            set { _AXPartNumber = value; }
        }

        private string _Filename = string.Empty;
        public string Filename
        {
            get { return _Filename; }
            set { _Filename = value; }
        }

        /// <summary>
        /// Starts as a fresh Component2D rather than null, so member access right after
        /// construction does not throw unless a caller assigns null.
        /// </summary>
        private Component2D _Component2D = new Component2D();
        public Component2D Component2D
        {
            get { return _Component2D; }
            set { _Component2D = value; }
        }

        /// <summary>
        /// Defaults to 1, so a new entry already counts as one occurrence, while Qty is a separate
        /// double that starts at 0.
        /// </summary>
        private int _Count = 1;
        public int Count
        {
            get { return _Count; }
            set { _Count = value; }
        }

        private double _Qty = 0;
        public double Qty
        {
            get { return _Qty; }
            set { _Qty = value; }
        }

        private double _Discount = 0;
        public double Discount
        {
            get { return _Discount; }
            set { _Discount = value; }
        }

        private double _SalesCostValue = 0;
        public double SalesCostValue
        {
            get { return _SalesCostValue; }
            set { _SalesCostValue = value; }
        }
        /// <summary>
        /// Uses double.ToString(), which formats with the current culture, so 1234.5 can come out
        /// as "1234,5". There is no setter; change SalesCostValue instead.
        /// </summary>
        public string SalesCost
        {
            get { return SalesCostValue.ToString(); }
        }

        private double _SalesPriceValue = 0;
        public double SalesPriceValue
        { 
            get { return _SalesPriceValue; } 
            set { _SalesPriceValue = value; }
        }
        public string SalesPrice
        { 
            get { return SalesPriceValue.ToString(); }
        }
        private double _CostPriceValue = 0;
        public double CostPriceValue
        { 
            get { return _CostPriceValue; }
            set { _CostPriceValue = value; }
        }
        /// <summary>
        /// Same read-only, culture-formatted view as SalesCost and SalesPrice, here over
        /// CostPriceValue.
        /// </summary>
        public string CostPrice
        {
            get { return CostPriceValue.ToString();}
        }
    }
}
