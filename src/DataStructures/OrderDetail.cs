/*
 * Holds one order line: product, quantity, unit price, discount, weight, notes and a list of
 * component names. Most properties wrap a backing field, while the price, weight and discount text
 * properties are recomputed from UnitPrice, Discount, Qty and UnitWeight on each read, so they
 * always follow the latest inputs. ModelNumber shares its field with ProductNum, and Description
 * shares its field with ProductDesc, so setting either name of a pair changes both.
 */
using PurchaseManager.Utilities;

using System;
using System.Collections.Generic;
using System.Linq;

namespace PurchaseManager.DataStructures
{
    public class OrderDetail
    {
        private string _ID = string.Empty;
        private int _SortOrder = 0;
        private string _OrderID = string.Empty;
        private string _Filename = string.Empty;
        private string _ProductNum = string.Empty;
        private string _ProductDesc = string.Empty;
        private double _Qty = 0.0;
        private double _UnitPrice = 0.0;
        private string _ListPrice = string.Empty;
        private double _UnitWeight = 0.0;
        private double _ExtendedWeight = 0.0;
        private string _ExtendedWeightTxt = string.Empty;
        private double _Discount = 0.0;
        private string _DiscountPercent = string.Empty;
        private string _DiscountPrice = string.Empty;
        private string _ExtendedPrice = string.Empty;
        private string _Notes = string.Empty;
        private string _BasePrice = string.Empty;
        private double _PriceOverride = 0.0;
        private bool _FactorPrice = true;
        private bool _NonPDItem = false;
        /// <summary>
        /// Starts empty, so Components is 0 and ComponentsListString is empty until names are
        /// added.
        /// </summary>
        private List<String> _ComponentsList = new List<string>();


        #region Constructors and Destructor

        public OrderDetail()
        {
        }

        #endregion

        #region Public Properties

        public string ID { get { return _ID; } set { _ID = value; } }
        public int SortOrder { get { return _SortOrder; } set { _SortOrder = value; } }
        public string OrderID { get { return _OrderID; } set { _OrderID = value; } }
        public string Filename { get { return _Filename; } set { _Filename = value; } }
        public string ProductNum { get { return _ProductNum; } set { _ProductNum = value; } }
        public string ModelNumber { get { return _ProductNum; } set { _ProductNum = value; } }
        public string ProductDesc { get { return _ProductDesc; } set { _ProductDesc = value; } }
        public string Description { get { return _ProductDesc; } set { _ProductDesc = value; } }
        public double Qty { get { return _Qty; } set { _Qty = value; } }
        public double UnitPrice { get { return _UnitPrice; } set { _UnitPrice = value; } }
        public string ListPrice { get { return StringUtilities.ConvertToCurrencyText(UnitPrice); } set { _ListPrice = value; } }
        public double UnitWeight { get { return _UnitWeight; } set { _UnitWeight = value; } }
        public double ExtendedWeight
        {
            // Recomputed on each read: a UnitWeight of 12.5 and a Qty of 4 give 50.
            get { return _UnitWeight * Qty; }
            set { _ExtendedWeight = value; }
        }
        /// <summary>
        /// Builds its text from the computed weight, so the example above reads "50 lbs.".
        /// </summary>
        public string ExtendedWeightTxt { get { return $"{ExtendedWeight} lbs."; } set { _ExtendedWeightTxt = value; } }
        public double Discount { get { return _Discount; } set { _Discount = value; } }
        /// <summary>
        /// Discount is a percent figure, so a Discount of 15 shows as "15%".
        /// </summary>
        public string DiscountPercent { get { return $"{Discount}%"; } set { _DiscountPercent = value; } }
        /// <summary>
        /// Discount is taken as a percent: a UnitPrice of 200 with a Discount of 15 gives 200 × (1
        /// − 0.15) = 170 before currency formatting.
        /// </summary>
        public string DiscountPrice { get { return StringUtilities.ConvertToCurrencyText(_UnitPrice * (1.0 - _Discount / 100.0)); } set { _DiscountPrice = value; } }
        /// <summary>
        /// The discounted unit price times Qty, so the example above with a Qty of 3 gives 510.
        /// </summary>
        public string ExtendedPrice { get { return StringUtilities.ConvertToCurrencyText(_UnitPrice * (1.0 - _Discount / 100.0) * Qty); } set { _ExtendedPrice = value; } }
        public string Notes { get { return _Notes; } set { _Notes = value; } }
        public string BasePrice { get { return _BasePrice; } set { _BasePrice = value; } }
        public double PriceOverride { get { return _PriceOverride; } set { _PriceOverride = value; } }
        public bool FactorPrice { get { return _FactorPrice; } set { _FactorPrice = value; } }
        public bool NonPDItem { get { return _NonPDItem; } set { _NonPDItem = value; } }

        /// <summary>
        /// Counts whatever list is current, including one assigned through ComponentsList.
        /// </summary>
        public int Components { get { return _ComponentsList.Count(); } }

        public List<string> ComponentsList
        {
            get { return _ComponentsList; }
            set { _ComponentsList = value; }
        }

        /// <summary>
        /// Joins the component names with tabs, with none before the first name or after the last;
        /// an empty list gives an empty string.
        /// </summary>
        public string ComponentsListString
        {
            get {
                string retVal = string.Empty;

                if (Components > 0)
                {
                    int i = 0;

                    foreach (string item in ComponentsList)
                    {
                        retVal += $"{item}";
                        // i tracks the position so that a tab follows every item but the last:
                        // three items A, B and C give A, tab, B, tab, C.
                        if (i < (Components - 1))
                            retVal += "\t";
                        i++;
                    }
                }

                return retVal;
            }
        }

        #endregion
    }
}
