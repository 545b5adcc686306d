/*
 * Holds one row of a bill-of-materials table, almost entirely as strings. The quantity, scrap,
 * price and both date columns are text that a reader has to parse. Only ID and SORT are ints, and
 * they default to 0 when a row is built without them.
 */
namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// One row of the BKBMMSTR bill-of-materials table.
    /// </summary>
    public class BKBMMSTR_LineItem
    {
        public string BKBM_COMPONENT { get; set; } = string.Empty;
        /// <summary>
        /// The required quantity is text. For example, "2" and "2.0" are different strings even
        /// though they are equal as numbers.
        /// </summary>
        public string BKBM_QTY_REQD { get; set; } = string.Empty;
        public string PREFIX { get; set; } = string.Empty;
        public string MATERIAL { get; set; } = string.Empty;
        public string BKBM_REFERENCE { get; set; } = string.Empty;
        public string BKBM_PROD_TYPE { get; set; } = string.Empty;
        public string BKBM_PROD_SCRAP { get; set; } = string.Empty;
        public string BKBM_PROD_OP { get; set; } = string.Empty;
        /// <summary>
        /// The six OPYN columns are independent strings. Nothing here combines them or checks them
        /// against each other.
        /// </summary>
        public string BKBM_PROD_OPYN1 { get; set; } = string.Empty;
        public string BKBM_PROD_OPYN2 { get; set; } = string.Empty;
        public string BKBM_PROD_OPYN3 { get; set; } = string.Empty;
        public string BKBM_PROD_OPYN4 { get; set; } = string.Empty;
        public string BKBM_PROD_OPYN5 { get; set; } = string.Empty;
        public string BKBM_PROD_OPYN6 { get; set; } = string.Empty;
        public string BKBM_PROD_PRICE { get; set; } = string.Empty;
        public string BKBM_PROD_RTNUM { get; set; } = string.Empty;
        public string BKBM_PROD_DUPOP { get; set; } = string.Empty;
        public string BKBM_PROD_OPDSC { get; set; } = string.Empty;
        public string BKBM_PROD_VEND { get; set; } = string.Empty;
        public string BKBM_DATE1 { get; set; } = string.Empty;
        public string BKBM_DATE2 { get; set; } = string.Empty;
        public string BKBM_EXTRA { get; set; } = string.Empty;
        /// <summary>
        /// BKBM_REV, PD_REV and BOM_REV are separate strings, and nothing in the class ties them
        /// together.
        /// </summary>
        public string BKBM_REV { get; set; } = string.Empty;
        public string PD_REV { get; set; } = string.Empty;
        public string BOM_REV { get; set; } = string.Empty;
        public int ID { get; set; }
        public string BKBM_KEY { get; set; } = string.Empty;
        public string BKBM_PARENT { get; set; } = string.Empty;
        public string BKBM_PROD_LINE { get; set; } = string.Empty;
        /// <summary>
        /// SORT is an int, so ordering by it is numeric, unlike the text columns. Rows where it was
        /// never set all share 0.
        /// </summary>
        public int SORT { get; set; }
    }
}
