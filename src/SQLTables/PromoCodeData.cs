/*
 * Holds a promo code record as plain properties: its identifiers, dates, amounts and date range
 * are all strings, and only Active is a bool. Nothing here parses the dates, checks FromDate
 * against ToDate or compares either with the current date, so this class does not decide whether a
 * code is usable. Each instance creates its own DistributorCompany, so Distributor is not null on
 * a new object.
 */
namespace SQLTables
{
    /// <summary>
    /// Stored fields of a promo code (PromoCodes table). Dates and amounts are kept as the stored
    /// text. Distributor is the company the code was made for.
    /// </summary>
    public class PromoCodeData
    {
        #region Private Members

        /// <summary>
        /// ID is a string here, unlike the int IDs of the pricing and user records, so it compares
        /// as text.
        /// </summary>
        private string _ID = string.Empty;
        private string _PromoCode = string.Empty;
        /// <summary>
        /// The four Date* fields are independent text; setting DateUsed does not fill UsedBy or
        /// PurchaseID, and setting those does not fill DateUsed.
        /// </summary>
        private string _DateCreated = string.Empty;
        private string _DateModified = string.Empty;
        private string _DateQuoted = string.Empty;
        private string _DateUsed = string.Empty;
        private string _PurchaseID = string.Empty;
        private string _CreatedBy = string.Empty;
        private string _UsedBy = string.Empty;
        /// <summary>
        /// CompanyAbbrev is held apart from Distributor, and this class does not keep the two in
        /// step.
        /// </summary>
        private string _CompanyAbbrev = string.Empty;
        /// <summary>
        /// The getter returns this instance's own object, so edits made through Distributor change
        /// this record; the setter swaps the object out and accepts null.
        /// </summary>
        private DistributorCompany _Distributor = new DistributorCompany();
        private string _ProjectName = string.Empty;
        private string _ProjectNum = string.Empty;
        private string _StructureNum = string.Empty;
        /// <summary>
        /// Qty and PromoDiscount are text, so neither is range-checked, and an empty quantity or
        /// discount is stored as is.
        /// </summary>
        private string _Qty = string.Empty;
        private string _ProductType = string.Empty;
        private string _PromoDiscount = string.Empty;
        /// <summary>
        /// FromDate and ToDate are stored without parsing, so an end date earlier than the start
        /// date is kept unchanged.
        /// </summary>
        private string _FromDate = string.Empty;
        private string _ToDate = string.Empty;
        /// <summary>
        /// Active is the only bool; it starts false, so a new code is inactive until a caller sets
        /// it.
        /// </summary>
        private bool _Active = false;

        #endregion

        #region Public Properties

        public string ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        public string PromoCode
        {
            get { return _PromoCode; }
            set { _PromoCode = value; }
        }

        public string DateCreated
        {
            get { return _DateCreated; }
            set { _DateCreated = value; }
        }

        public string DateModified
        {
            get { return _DateModified; }
            set { _DateModified = value; }
        }

        public string DateQuoted
        {
            get { return _DateQuoted; }
            set { _DateQuoted = value; }
        }

        public string DateUsed
        {
            get { return _DateUsed; }
            set { _DateUsed = value; }
        }

        public string PurchaseID
        {
            get { return _PurchaseID; }
            set { _PurchaseID = value; }
        }

        public string CreatedBy
        {
            get { return _CreatedBy; }
            set { _CreatedBy = value; }
        }

        public string UsedBy
        {
            get { return _UsedBy; }
            set { _UsedBy = value; }
        }

        public string CompanyAbbrev
        {
            get { return _CompanyAbbrev; }
            set { _CompanyAbbrev = value; }
        }

        public DistributorCompany Distributor
        {
            get { return _Distributor; }
            set { _Distributor = value; }
        }

        public string ProjectName
        {
            get { return _ProjectName; }
            set { _ProjectName = value; }
        }

        public string ProjectNum
        {
            get { return _ProjectNum; }
            set { _ProjectNum = value; }
        }

        public string StructureNum
        {
            get { return _StructureNum; }
            set { _StructureNum = value; }
        }

        public string Qty
        {
            get { return _Qty; }
            set { _Qty = value; }
        }

        public string ProductType
        {
            get { return _ProductType; }
            set { _ProductType = value; }
        }

        public string PromoDiscount
        {
            get { return _PromoDiscount; }
            set { _PromoDiscount = value; }
        }

        public string FromDate
        {
            get { return _FromDate; }
            set { _FromDate = value; }
        }

        public string ToDate
        {
            get { return _ToDate; }
            set { _ToDate = value; }
        }

        public bool Active
        {
            get { return _Active; }
            set { _Active = value; }
        }

        #endregion
    }
}
