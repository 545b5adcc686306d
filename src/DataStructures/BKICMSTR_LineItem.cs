/*
 * Holds one row of a component master table. Most columns are strings kept as given.
 * BKIC_PROD_LSTC and BKIC_PROD_AVGC are doubles and ID is an int, so these three default to 0
 * rather than string.Empty, and an unset value looks the same as a real zero. ProductSubData is
 * the only nested object. Each row creates its own Products_SubData when constructed, so the
 * property is non-null until something assigns otherwise.
 */
namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// One row of the BKICMSTR component master table.
    /// </summary>
    public class BKICMSTR_LineItem
    {
        public string BKIC_PROD_TYPE { get; set; } = string.Empty;
        public int ID { get; set; }
        public string BKIC_PROD_CODE { get; set; } = string.Empty;
        public string BKIC_PROD_DESC { get; set; } = string.Empty;
        public string BKIC_PROD_UM { get; set; } = string.Empty;
        public string BKIC_PROD_CAT { get; set; } = string.Empty;
        public string BKIC_PROD_CLASS { get; set; } = string.Empty;
        public string BKIC_CURRENT_REV { get; set; } = string.Empty;
        /// <summary>
        /// PD_KEY and BKIC_PROD_CODE are separate strings. Neither is worked out from the other
        /// here.
        /// </summary>
        public string PD_KEY { get; set; } = string.Empty;
        public string FAMILY { get; set; } = string.Empty;
        public string MATERIAL { get; set; } = string.Empty;
        /// <summary>
        /// PREFIX and MATERIAL have the same names and the same string type as the matching columns
        /// on BKBMMSTR_LineItem. Any match between the two tables is a plain text comparison.
        /// </summary>
        public string PREFIX { get; set; } = string.Empty;
        public string DEPARTMENT { get; set; } = string.Empty;
        public string UNIT { get; set; } = string.Empty;
        public string WEIGHT { get; set; } = string.Empty;
        /// <summary>
        /// PRICE and BKIC_PROD_PRICE are independent strings, while the last and average cost
        /// columns below are doubles. Setting one price does not change the other.
        /// </summary>
        public string PRICE { get; set; } = string.Empty;
        /// <summary>
        /// Each row gets a new Products_SubData instance. Two rows share one only if the same
        /// object is assigned to both.
        /// </summary>
        public Products_SubData ProductSubData { get; set; } = new Products_SubData();
        public double BKIC_PROD_LSTC { get; set; }
        public double BKIC_PROD_AVGC { get; set; }
        public string BKIC_PROD_NOTE { get; set; } = string.Empty;
        public string BKIC_PROD_TXBLE { get; set; } = string.Empty;
        public string BKIC_PROD_RLVL { get; set; } = string.Empty;
        public string BKIC_PROD_RAMT { get; set; } = string.Empty;
        public string BKIC_PROD_LSALE { get; set; } = string.Empty;
        public string BKIC_PROD_LORD { get; set; } = string.Empty;
        public string BKIC_PROD_LRCPT { get; set; } = string.Empty;
        public string BKIC_PROD_ADTR { get; set; } = string.Empty;
        public string BKIC_PROD_TO { get; set; } = string.Empty;
        public string BKIC_PROD_UOH { get; set; } = string.Empty;
        public string BKIC_PROD_UOSO { get; set; } = string.Empty;
        public string BKIC_PROD_TOTVL { get; set; } = string.Empty;
        public string BKIC_PROD_UOO { get; set; } = string.Empty;
        /// <summary>
        /// The columns from USMTD through NGVAR come in groups that share a suffix: MTD, YTD, LYR
        /// and VAR. Each column is its own string, and none is computed from the others here.
        /// </summary>
        public string BKIC_PROD_USMTD { get; set; } = string.Empty;
        public string BKIC_PROD_GSMTD { get; set; } = string.Empty;
        public string BKIC_PROD_CMTD { get; set; } = string.Empty;
        public string BKIC_PROD_NSMTD { get; set; } = string.Empty;
        public string BKIC_PROD_NGMTD { get; set; } = string.Empty;
        public string BKIC_PROD_USYTD { get; set; } = string.Empty;
        public string BKIC_PROD_GSYTD { get; set; } = string.Empty;
        public string BKIC_PROD_CYTD { get; set; } = string.Empty;
        public string BKIC_PROD_NSYTD { get; set; } = string.Empty;
        public string BKIC_PROD_NGYTD { get; set; } = string.Empty;
        public string BKIC_PROD_USLYR { get; set; } = string.Empty;
        public string BKIC_PROD_GSLYR { get; set; } = string.Empty;
        public string BKIC_PROD_CLYR { get; set; } = string.Empty;
        public string BKIC_PROD_NSLYR { get; set; } = string.Empty;
        public string BKIC_PROD_NGLYR { get; set; } = string.Empty;
        public string BKIC_PROD_USVAR { get; set; } = string.Empty;
        public string BKIC_PROD_GSVAR { get; set; } = string.Empty;
        public string BKIC_PROD_CVAR { get; set; } = string.Empty;
        public string BKIC_PROD_NSVAR { get; set; } = string.Empty;
        public string BKIC_PROD_NGVAR { get; set; } = string.Empty;
        /// <summary>
        /// The GL and DPT columns come in pairs, each pair sharing a final letter. Every one is an
        /// independent string with no check that the two halves of a pair agree.
        /// </summary>
        public string BKIC_PROD_GLA { get; set; } = string.Empty;
        public string BKIC_PROD_DPTA { get; set; } = string.Empty;
        public string BKIC_PROD_GLC { get; set; } = string.Empty;
        public string BKIC_PROD_DPTC { get; set; } = string.Empty;
        public string BKIC_PROD_GLS { get; set; } = string.Empty;
        public string BKIC_PROD_DPTS { get; set; } = string.Empty;
        public string BKIC_PROD_PRICE { get; set; } = string.Empty;
        public string BKIC_PROD_GLSNT { get; set; } = string.Empty;
        public string BKIC_PROD_DPTNT { get; set; } = string.Empty;
        public string BKIC_PROD_UBO { get; set; } = string.Empty;
        public string BKIC_PROD_PMAT { get; set; } = string.Empty;
        public string BKIC_PROD_MANUF { get; set; } = string.Empty;
        public string BKIC_PROD_AVLAB { get; set; } = string.Empty;
        public string BKIC_PROD_AVSET { get; set; } = string.Empty;
        public string BKIC_PROD_AVOP { get; set; } = string.Empty;
        public string BKIC_PROD_AVMAT { get; set; } = string.Empty;
        public string BKIC_PROD_AVFO { get; set; } = string.Empty;
        public string BKIC_PROD_AVVO { get; set; } = string.Empty;
        public string BKIC_PROD_EXTRA { get; set; } = string.Empty;
        public string BKIC_PROD_TAXIN { get; set; } = string.Empty;
        public string BKIC_PROD_ISUPC { get; set; } = string.Empty;
        public string BKIC_IS_DCODE { get; set; } = string.Empty;
        /// <summary>
        /// BKIC_PROD_LONGP is the last column and, like the others, starts as string.Empty.
        /// </summary>
        public string BKIC_PROD_LONGP { get; set; } = string.Empty;
    }
}
