/*
 * Holds one customer record as plain text. Every value is a string, including ones that read as
 * flags, codes or amounts, and nothing in the class parses, trims or validates it. Each property
 * wraps a private field that starts as string.Empty, so a new instance reads as empty rather than
 * null. There is no constructor logic and no method: the code that fills a record sets the
 * properties one at a time, and the code that reads it must interpret the text itself.
 */
namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// One customer row of the AX customer sync file, field for field as the file gives it.
    /// </summary>
    public class AXCustomer
    {
        /// <summary>
        /// LineNumber is text, so ordering records by it compares characters. For example, "10"
        /// sorts before "9" unless the value is parsed to a number first.
        /// </summary>
        private string _LineNumber = string.Empty;
        /// <summary>
        /// Like every property in this class, the setter stores whatever it is given without
        /// checks. Assigning null replaces the empty default, and the getter then returns null.
        /// </summary>
        public string LineNumber { get { return _LineNumber; } set { _LineNumber = value; } }

        /// <summary>
        /// Nothing here makes AccountNum unique. Two instances may carry the same account number,
        /// and a collection keyed on it would hold only one of them.
        /// </summary>
        private string _AccountNum = string.Empty;
        public string AccountNum { get { return _AccountNum; } set { _AccountNum = value; } }

        private string _Name = string.Empty;
        public string Name { get { return _Name; } set { _Name = value; } }

        /// <summary>
        /// Address is a separate field from Street, City, ZipCode, State and County further down.
        /// Setting any one of them leaves the others untouched, so the combined text and the parts
        /// can disagree.
        /// </summary>
        private string _Address = string.Empty;
        public string Address { get { return _Address; } set { _Address = value; } }

        private string _TeleFax = string.Empty;
        public string TeleFax { get { return _TeleFax; } set { _TeleFax = value; } }

        /// <summary>
        /// InvoiceAccount is not compared with AccountNum. It may be empty, equal to AccountNum or
        /// hold any other text.
        /// </summary>
        private string _InvoiceAccount = string.Empty;
        public string InvoiceAccount { get { return _InvoiceAccount; } set { _InvoiceAccount = value; } }

        private string _CustGroup = string.Empty;
        public string CustGroup { get { return _CustGroup; } set { _CustGroup = value; } }

        /// <summary>
        /// LineDisc, MultiLineDisc and EndDisc are three independent strings. None is worked out
        /// from another, and nothing here converts them to numbers.
        /// </summary>
        private string _LineDisc = string.Empty;
        public string LineDisc { get { return _LineDisc; } set { _LineDisc = value; } }

        private string _PaymTermId = string.Empty;
        public string PaymTermId { get { return _PaymTermId; } set { _PaymTermId = value; } }

        /// <summary>
        /// Currency is kept exactly as given. An empty value is allowed, and nothing checks it
        /// against a list of codes.
        /// </summary>
        private string _Currency = string.Empty;
        public string Currency { get { return _Currency; } set { _Currency = value; } }

        private string _SalesGroup = string.Empty;
        public string SalesGroup { get { return _SalesGroup; } set { _SalesGroup = value; } }

        /// <summary>
        /// Blocked is a string, not a bool, so any test on it is a string comparison. Its exact
        /// spelling and case decide the result.
        /// </summary>
        private string _Blocked = string.Empty;
        public string Blocked { get { return _Blocked; } set { _Blocked = value; } }

        /// <summary>
        /// OneTimeCustomer is also text rather than a bool, so the same exact-text rule applies to
        /// it as to Blocked.
        /// </summary>
        private string _OneTimeCustomer = string.Empty;
        public string OneTimeCustomer { get { return _OneTimeCustomer; } set { _OneTimeCustomer = value; } }

        private string _VendAccount = string.Empty;
        public string VendAccount { get { return _VendAccount; } set { _VendAccount = value; } }

        private string _PriceGroup = string.Empty;
        public string PriceGroup { get { return _PriceGroup; } set { _PriceGroup = value; } }

        private string _MultiLineDisc = string.Empty;
        public string MultiLineDisc { get { return _MultiLineDisc; } set { _MultiLineDisc = value; } }

        private string _EndDisc = string.Empty;
        public string EndDisc { get { return _EndDisc; } set { _EndDisc = value; } }

        /// <summary>
        /// VATNum is stored verbatim, including any spaces, separators or leading zeros in the
        /// value that is set.
        /// </summary>
        private string _VATNum = string.Empty;
        public string VATNum { get { return _VATNum; } set { _VATNum = value; } }

        private string _ClearingPeriod = string.Empty;
        public string ClearingPeriod { get { return _ClearingPeriod; } set { _ClearingPeriod = value; } }

        private string _InventLocation = string.Empty;
        public string InventLocation { get { return _InventLocation; } set { _InventLocation = value; } }

        private string _DlvTerm = string.Empty;
        public string DlvTerm { get { return _DlvTerm; } set { _DlvTerm = value; } }

        private string _DlvMode = string.Empty;
        public string DlvMode { get { return _DlvMode; } set { _DlvMode = value; } }

        private string _MarkupGroup = string.Empty;
        public string MarkupGroup { get { return _MarkupGroup; } set { _MarkupGroup = value; } }

        /// <summary>
        /// CountryRegionId and State here are not linked to PartyCountry and PartyState further
        /// down. The two pairs are set and read independently.
        /// </summary>
        private string _CountryRegionId = string.Empty;
        public string CountryRegionId { get { return _CountryRegionId; } set { _CountryRegionId = value; } }

        private string _ZipCode = string.Empty;
        public string ZipCode { get { return _ZipCode; } set { _ZipCode = value; } }

        private string _State = string.Empty;
        public string State { get { return _State; } set { _State = value; } }

        private string _County = string.Empty;
        public string County { get { return _County; } set { _County = value; } }

        private string _URL = string.Empty;
        public string URL { get { return _URL; } set { _URL = value; } }

        /// <summary>
        /// Email, URL and PhoneLocal accept any text, including empty text. Nothing here checks
        /// their format.
        /// </summary>
        private string _Email = string.Empty;
        public string Email { get { return _Email; } set { _Email = value; } }

        private string _PhoneLocal = string.Empty;
        public string PhoneLocal { get { return _PhoneLocal; } set { _PhoneLocal = value; } }

        private string _FreightZone = string.Empty;
        public string FreightZone { get { return _FreightZone; } set { _FreightZone = value; } }

        /// <summary>
        /// CreditRating is a string, so comparing two ratings compares text, not magnitude.
        /// </summary>
        private string _CreditRating = string.Empty;
        public string CreditRating { get { return _CreditRating; } set { _CreditRating = value; } }

        private string _TaxGroup = string.Empty;
        public string TaxGroup { get { return _TaxGroup; } set { _TaxGroup = value; } }

        private string _StatisticsGroup = string.Empty;
        public string StatisticsGroup { get { return _StatisticsGroup; } set { _StatisticsGroup = value; } }

        private string _PaymMode = string.Empty;
        public string PaymMode { get { return _PaymMode; } set { _PaymMode = value; } }

        private string _CommissionGroup = string.Empty;
        public string CommissionGroup { get { return _CommissionGroup; } set { _CommissionGroup = value; } }

        /// <summary>
        /// BankAccount is held as plain text, like every other field. Nothing in this class masks
        /// or encodes it.
        /// </summary>
        private string _BankAccount = string.Empty;
        public string BankAccount { get { return _BankAccount; } set { _BankAccount = value; } }

        private string _ContactPersonId = string.Empty;
        public string ContactPersonId { get { return _ContactPersonId; } set { _ContactPersonId = value; } }

        private string _InvoiceAddress = string.Empty;
        public string InvoiceAddress { get { return _InvoiceAddress; } set { _InvoiceAddress = value; } }

        private string _OurAccountNum = string.Empty;
        public string OurAccountNum { get { return _OurAccountNum; } set { _OurAccountNum = value; } }

        private string _SalesPoolId = string.Empty;
        public string SalesPoolId { get { return _SalesPoolId; } set { _SalesPoolId = value; } }

        private string _InclTax = string.Empty;
        public string InclTax { get { return _InclTax; } set { _InclTax = value; } }

        private string _CustItemGroupId = string.Empty;
        public string CustItemGroupId { get { return _CustItemGroupId; } set { _CustItemGroupId = value; } }

        private string _PaymDayId = string.Empty;
        public string PaymDayId { get { return _PaymDayId; } set { _PaymDayId = value; } }

        private string _LineOfBusinessId = string.Empty;
        public string LineOfBusinessId { get { return _LineOfBusinessId; } set { _LineOfBusinessId = value; } }

        private string _DestinationCodeId = string.Empty;
        public string DestinationCodeId { get { return _DestinationCodeId; } set { _DestinationCodeId = value; } }

        private string _TaxLicenseNum = string.Empty;
        public string TaxLicenseNum { get { return _TaxLicenseNum; } set { _TaxLicenseNum = value; } }

        private string _PaymSpec = string.Empty;
        public string PaymSpec { get { return _PaymSpec; } set { _PaymSpec = value; } }

        /// <summary>
        /// City and Street repeat parts that may also appear inside Address. Updating one does not
        /// update the other.
        /// </summary>
        private string _City = string.Empty;
        public string City { get { return _City; } set { _City = value; } }

        private string _Street = string.Empty;
        public string Street { get { return _Street; } set { _Street = value; } }

        private string _InterCompanyAllowIndirectCreation = string.Empty;
        public string InterCompanyAllowIndirectCreation { get { return _InterCompanyAllowIndirectCreation; } set { _InterCompanyAllowIndirectCreation = value; } }

        private string _PackMaterialFeeLicenseNum = string.Empty;
        public string PackMaterialFeeLicenseNum { get { return _PackMaterialFeeLicenseNum; } set { _PackMaterialFeeLicenseNum = value; } }

        /// <summary>
        /// The property name TaxBorderNumber_FI is used exactly as it stands. It is a string like
        /// the rest of the fields.
        /// </summary>
        private string _TaxBorderNumber_FI = string.Empty;
        public string TaxBorderNumber_FI { get { return _TaxBorderNumber_FI; } set { _TaxBorderNumber_FI = value; } }

        private string _EinvoiceEANNum = string.Empty;
        public string EinvoiceEANNum { get { return _EinvoiceEANNum; } set { _EinvoiceEANNum = value; } }

        private string _FiscalCode = string.Empty;
        public string FiscalCode { get { return _FiscalCode; } set { _FiscalCode = value; } }

        private string _DlvReason = string.Empty;
        public string DlvReason { get { return _DlvReason; } set { _DlvReason = value; } }

        private string _ForecastDMPInclude = string.Empty;
        public string ForecastDMPInclude { get { return _ForecastDMPInclude; } set { _ForecastDMPInclude = value; } }

        private string _GiroTypeCollectionletter = string.Empty;
        public string GiroTypeCollectionletter { get { return _GiroTypeCollectionletter; } set { _GiroTypeCollectionletter = value; } }

        /// <summary>
        /// SalesCalenderId is used as spelled. Any code that maps file columns to these properties
        /// by name has to match this exact spelling.
        /// </summary>
        private string _SalesCalenderId = string.Empty;
        public string SalesCalenderId { get { return _SalesCalenderId; } set { _SalesCalenderId = value; } }

        private string _CustClassificationId = string.Empty;
        public string CustClassificationId { get { return _CustClassificationId; } set { _CustClassificationId = value; } }

        private string _InterCompanyDirectDelivery = string.Empty;
        public string InterCompanyDirectDelivery { get { return _InterCompanyDirectDelivery; } set { _InterCompanyDirectDelivery = value; } }

        private string _EnterpriseNumber = string.Empty;
        public string EnterpriseNumber { get { return _EnterpriseNumber; } set { _EnterpriseNumber = value; } }

        private string _ShipCarrierAccount = string.Empty;
        public string ShipCarrierAccount { get { return _ShipCarrierAccount; } set { _ShipCarrierAccount = value; } }

        private string _GiroTypeProjInvoice = string.Empty;
        public string GiroTypeProjInvoice { get { return _GiroTypeProjInvoice; } set { _GiroTypeProjInvoice = value; } }

        private string _InventSiteId = string.Empty;
        public string InventSiteId { get { return _InventSiteId; } set { _InventSiteId = value; } }

        private string _OrderEntryDeadlineGroupId = string.Empty;
        public string OrderEntryDeadlineGroupId { get { return _OrderEntryDeadlineGroupId; } set { _OrderEntryDeadlineGroupId = value; } }

        private string _ShipCarrierId = string.Empty;
        public string ShipCarrierId { get { return _ShipCarrierId; } set { _ShipCarrierId = value; } }

        private string _ShipCarrierFuelSurcharge = string.Empty;
        public string ShipCarrierFuelSurcharge { get { return _ShipCarrierFuelSurcharge; } set { _ShipCarrierFuelSurcharge = value; } }

        private string _ShipCarrierBlindShipment = string.Empty;
        public string ShipCarrierBlindShipment { get { return _ShipCarrierBlindShipment; } set { _ShipCarrierBlindShipment = value; } }

        /// <summary>
        /// No length limit is applied to Memo, so it may hold multi-line or empty text.
        /// </summary>
        private string _Memo = string.Empty;
        public string Memo { get { return _Memo; } set { _Memo = value; } }

        private string _SalesDistrictId = string.Empty;
        public string SalesDistrictId { get { return _SalesDistrictId; } set { _SalesDistrictId = value; } }

        private string _SegmentId = string.Empty;
        public string SegmentId { get { return _SegmentId; } set { _SegmentId = value; } }

        private string _SubsegmentId = string.Empty;
        public string SubsegmentId { get { return _SubsegmentId; } set { _SubsegmentId = value; } }

        private string _IdentificationNumber = string.Empty;
        public string IdentificationNumber { get { return _IdentificationNumber; } set { _IdentificationNumber = value; } }

        /// <summary>
        /// PartyCountry and PartyState are independent of CountryRegionId and State above. A record
        /// can carry different values in each pair.
        /// </summary>
        private string _PartyCountry = string.Empty;
        public string PartyCountry { get { return _PartyCountry; } set { _PartyCountry = value; } }

        private string _PartyState = string.Empty;
        public string PartyState { get { return _PartyState; } set { _PartyState = value; } }

        private string _OrgId = string.Empty;
        public string OrgId { get { return _OrgId; } set { _OrgId = value; } }

        private string _PaymIdType = string.Empty;
        public string PaymIdType { get { return _PaymIdType; } set { _PaymIdType = value; } }

        private string _ReferenceSite = string.Empty;
        /// <summary>
        /// ReferenceSite, the last field, follows the same pattern: it starts empty, and a null
        /// assigned to it is returned as null.
        /// </summary>
        public string ReferenceSite { get { return _ReferenceSite; } set { _ReferenceSite = value; } }
    }
}
