/*
 * Holds one pricing item as plain properties. The numeric values (Price, LegacyPrice, Weight and
 * Discount) are doubles starting at 0, and the text values start empty, except FreightOverride. No
 * setter validates or rounds a value, or relates one field to another.
 */
namespace SQLTables
{
    /// <summary>
    /// One item of the PlayDesigner pricing table. A FreightOverride of "0" means no override.
    /// </summary>
    public class PlayDesignerPricing
    {
        #region Private Members

        private int _ID = 0;
        private string _Part_Number = string.Empty;
        private string _Name = string.Empty;
        private string _ItemCategory = string.Empty;
        /// <summary>
        /// Price and LegacyPrice are two independent doubles; nothing here picks one over the other
        /// or applies Discount to either.
        /// </summary>
        private double _Price = 0;
        private double _LegacyPrice = 0;
        private double _Weight = 0;
        /// <summary>
        /// Discount and DiscountType are stored side by side and never combined here; DiscountType
        /// is free text with no check against a set of values.
        /// </summary>
        private double _Discount = 0;
        private string _DiscountType = string.Empty;
        private string _Manufacturer = string.Empty;
        private string _LeadTime = string.Empty;
        /// <summary>
        /// Starts as "0" rather than empty, so a new object already carries the no-override value;
        /// it is text and this class does no parsing, so "0.0" and "0" are different strings here.
        /// </summary>
        private string _FreightOverride = "0";
        /// <summary>
        /// TimeStamp is kept as text and never parsed, so its format is whatever the source wrote.
        /// </summary>
        private string _TimeStamp = string.Empty;

        #endregion

        #region Public Properties

        public int ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        public string Part_Number
        {
            get { return _Part_Number; }
            set { _Part_Number = value; }
        }

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public string ItemCategory
        {
            get { return _ItemCategory; }
            set { _ItemCategory = value; }
        }

        public double Price
        {
            get { return _Price; }
            set { _Price = value; }
        }

        public double LegacyPrice
        {
            get { return _LegacyPrice; }
            set { _LegacyPrice = value; }
        }

        public double Weight
        {
            get { return _Weight; }
            set { _Weight = value; }
        }

        public double Discount
        {
            get { return _Discount; }
            set { _Discount = value; }
        }

        public string DiscountType
        {
            get { return _DiscountType; }
            set { _DiscountType = value; }
        }

        public string Manufacturer
        {
            get { return _Manufacturer; }
            set { _Manufacturer = value; }
        }

        public string LeadTime
        {
            get { return _LeadTime; }
            set { _LeadTime = value; }
        }

        public string FreightOverride
        {
            get { return _FreightOverride; }
            set { _FreightOverride = value; }
        }

        public string TimeStamp
        {
            get { return _TimeStamp; }
            set { _TimeStamp = value; }
        }

        #endregion
    }
}
