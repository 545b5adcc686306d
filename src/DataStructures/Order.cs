/*
 * Holds one order or quote as plain mutable state. Most properties keep their own backing field,
 * but several forward to shared objects: the distributor, city/state/zip, ship-to and freight
 * properties read and write through the current Distributor and ShippingData instances.
 * QuoteNumber shares a field with OrderID, and Memo shares one with Notes. ProductList is rebuilt
 * from the OrderDetails dictionary on every read. The totals and subtotals are stored values that
 * callers assign; nothing in the class sums them from the line items. The *Text properties format
 * those stored numbers for display.
 */
using System.Collections.Generic;
using PurchaseManager.Utilities;

namespace PurchaseManager.DataStructures
{
    public class Order
    {
        private string _ID = string.Empty;
        public string ID { 
            get { return _ID; } 
            set { _ID = value; }
        }

        private string _OrderID = string.Empty;
        public string OrderID { 
            get { return _OrderID; }
            set { _OrderID = value; }
        }

        /// <summary>
        /// QuoteNumber is a second name for the _OrderID field, so setting either QuoteNumber or
        /// OrderID changes what both return.
        /// </summary>
        public string QuoteNumber
        {
            get { return _OrderID; }
            set { _OrderID = value; }
        }

        private bool _Loaded = false;
        public bool Loaded
        {
            get { return _Loaded; }
            set { _Loaded = value; }
        }

        private string _ProjectNumber = string.Empty;
        public string ProjectNumber
        {
            get { return _ProjectNumber; }
            set { _ProjectNumber = value; }
        }

        private string _PromoCode = string.Empty;
        public string PromoCode
        {
            get { return _PromoCode; }
            set { _PromoCode = value; }
        }

        /// <summary>
        /// The public field and the OrderHold property read and write the same int, so code may
        /// reach this value either way.
        /// </summary>
        public int _OrderHold = 0;
        public int OrderHold
        {
            get { return _OrderHold; }
            set { _OrderHold = value; }
        }

        public int _ShipPref = 0;
        public int ShipPref
        {
            get { return _ShipPref; }
            set { _ShipPref = value; }
        }

        private string _CustomerID = string.Empty;
        public string CustomerID { 
            get { return _CustomerID; } 
            set { _CustomerID = value; }
        }

        /// <summary>
        /// Starts as a new Distributor so the forwarding properties below have an object to work
        /// with; assigning a different Distributor changes what they read and write.
        /// </summary>
        private Distributor _Distributor = new Distributor();
        public Distributor Distributor
        {
            get { return _Distributor; }
            set { _Distributor = value; }
        }
        public string DistCompanyName { 
            get { return _Distributor.CompanyName; }
            set { _Distributor.CompanyName = value; }
        }
        public string DistAddress {
            get { return _Distributor.Address1; } 
            set { _Distributor.Address1 = value; }
        }

        private string _DistCityStateZip = string.Empty;
        public string DistCityStateZip {
            // Built from the distributor's fields on each read, e.g. City "A", State "B",
            // PostalCode "C" gives "A, B C"; with all three empty it still returns the comma and
            // spaces. The value passed to the setter goes into _DistCityStateZip, which this
            // getter does not read.
            get{ return $"{_Distributor.City}, {_Distributor.State} {_Distributor.PostalCode}"; }
            set { _DistCityStateZip = value; }
        }

        private string _QuoteDate = string.Empty;
        public string QuoteDate { 
            get{ return _QuoteDate; }
            set { _QuoteDate = value; }
        }

        private string _QuoteType = string.Empty;
        public string QuoteType { 
            get{ return _QuoteType; }
            set { _QuoteType = value; }
        }

        /// <summary>
        /// Default payment terms text for a new order, kept until a caller replaces it.
        /// </summary>
        private string _Terms = "50% / Net 30";
        public string Terms { 
            get{ return _Terms; }
            set { _Terms = value; }
        }

        private string _PONumber = string.Empty;
        public string PONumber { 
            get{ return _PONumber; }
            set { _PONumber = value; }
        }

        private string _ProjectName = string.Empty;
        public string ProjectName { 
            get{ return _ProjectName; }
            set { _ProjectName = value; }
        }

        /// <summary>
        /// Shared by ShipToName, ShipToAddress, ShipToCityStateZip, ShipDate, ShipVia and
        /// ShippingEstimate, which keep no fields of their own; replacing ShippingData swaps the
        /// source of all of them at once.
        /// </summary>
        private SQLTables.Shipping _ShippingData = new SQLTables.Shipping();
        public SQLTables.Shipping ShippingData { 
            get { return _ShippingData; }
            set { _ShippingData = value; }
        }

        public string ShipToName { 
            get { return _ShippingData.ShipName; }
            set { _ShippingData.ShipName = value; }
        }

        public string ShipToAddress { 
            get { return _ShippingData.ShipAddress1; }
            set { _ShippingData.ShipAddress1 = value; }
        }
        
        private string _ShipToCityStateZip = string.Empty;
        public string ShipToCityStateZip {                 
            get{ return $"{_ShippingData.ShipCity}, {_ShippingData.ShipState} {_ShippingData.ShipPostalCode}"; }
            set { _ShipToCityStateZip = value; }
        }

        public string ShipDate { 
            get{ return _ShippingData.ShipDate; }
            set { _ShippingData.ShipDate = value; }
        }

        public string ShipVia { 
            get { return _ShippingData.ShipMethod; }
            set { _ShippingData.ShipMethod = value; }
        }

        /// <summary>
        /// Line items keyed by a string; the dictionary holds at most one OrderDetail per key.
        /// </summary>
        private Dictionary<string, OrderDetail> _OrderDetails = new Dictionary<string, OrderDetail>();
        public Dictionary<string, OrderDetail> OrderDetails { 
            get { return _OrderDetails; } 
            set { _OrderDetails = value; }
        }

        private List<OrderDetail> _productList = new List<OrderDetail>();
        public List<OrderDetail> ProductList {
            get {
                // A new list is built from the dictionary values on every read, in the
                // dictionary's enumeration order. Adding to or removing from the returned list
                // leaves OrderDetails unchanged, and a list assigned through the setter is
                // replaced by the next read.
                _productList = new List<OrderDetail>();
                foreach (var item in OrderDetails)
                {
                    _productList.Add(item.Value);
                }
                return _productList;
            }
            set { 
                _productList = value; 
            }
        }

        private double _RetailCost = 0.0;
        public double RetailCost { 
            get { return _RetailCost; } 
            set { _RetailCost = value; }
        }

        private double _DistCost = 0.0;
        public double DistCost { 
            get { return _DistCost; } 
            set { _DistCost = value; }
        }
        
        private string _Contract = string.Empty;
        public string Contract { 
            get{ return _Contract; }
            set { _Contract = value; }
        }

        private string _ContactName = string.Empty;
        public string ContactName { 
            get{ return _ContactName; }
            set { _ContactName = value; }
        }

        private string _Designer = string.Empty;
        public string Designer { 
            get{ return _Designer; }
            set { _Designer = value; }
        }

        private string _Notes = string.Empty;
        public string Notes { 
            get{ return _Notes; }
            set { _Notes = value; }
        }

        /// <summary>
        /// Memo is a second name for the _Notes field, so Memo and Notes always return the same
        /// text.
        /// </summary>
        public string Memo{ 
            get{ return _Notes; }
            set { _Notes = value; }
        }

        private double _DiscountedSubtotal = 0;
        public double DiscountedSubtotal { 
            get{ 
                    return _DiscountedSubtotal; 
                }
            set { _DiscountedSubtotal = value; }
        }
        /// <summary>
        /// The setter discards its value, so this text always follows _DiscountedSubtotal through
        /// StringUtilities.ConvertToCurrencyText.
        /// </summary>
        public string DiscountedSubtotalText {
            get { return StringUtilities.ConvertToCurrencyText(_DiscountedSubtotal); }
            set { }
        }

        private double _RetailSubtotal = 0;
        public double RetailSubtotal { 
            get{ 
                return _RetailSubtotal; 
            }
            set { _RetailSubtotal = value; }
        }
        public string RetailSubtotalText {
            get { return StringUtilities.ConvertToCurrencyText(_RetailSubtotal); }
            set { }
        }

        /// <summary>
        /// Stored in ShippingData.FreightCharge rather than in Order, so it changes whenever
        /// ShippingData is replaced.
        /// </summary>
        public double ShippingEstimate {
            get { return _ShippingData.FreightCharge ; }
            set { _ShippingData.FreightCharge = value; } 
        }
        public string ShippingEstimateText {
            get { return StringUtilities.ConvertToCurrencyText(_ShippingData.FreightCharge); }
            set { }
        }

        private double _TotalWeight = 0.0;
        public double TotalWeight {
            get { return _TotalWeight; }
            set { _TotalWeight = value; }
        }
        private string _TotalWeightLbs = string.Empty;
        public string TotalWeightLbs {
            // Built from TotalWeight on each read, e.g. 12.5 gives "12.5 lbs."; the setter's value
            // is stored in _TotalWeightLbs, which this getter does not read.
            get { return $"{TotalWeight} lbs."; }
            set { _TotalWeightLbs = value; } }

        /// <summary>
        /// Like the subtotals, this total stays 0 until a caller sets it; nothing in the class
        /// updates it from OrderDetails.
        /// </summary>
        private double _RetailQuoteTotal = 0;
        public double RetailQuoteTotal { 
            get{ 
                    return _RetailQuoteTotal; 
                }
            set { _RetailQuoteTotal = value; }
        }
        public string RetailQuoteTotalText {
            get { return StringUtilities.ConvertToCurrencyText(_RetailQuoteTotal); }
            set { }
        }

        private double _CostQuoteTotal = 0;
        public double CostQuoteTotal { 
            get{ 
                    return _CostQuoteTotal; 
                }
            set { _CostQuoteTotal = value; }
        }
        public string CostQuoteTotalText {
            get { return StringUtilities.ConvertToCurrencyText(_CostQuoteTotal); }
            set { }
        }

    }
}
