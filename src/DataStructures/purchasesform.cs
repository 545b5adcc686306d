namespace PurchaseManager.DataStructures {
	/// <summary>
	/// Mutable record of one purchase form: each private backing field is paired with a public
	/// property whose getter and setter do nothing beyond reading and storing it. No setter
	/// validates, trims, parses or converts. Assigning null to a string property replaces its ""
	/// default, so readers cannot assume non-null strings unless every writer avoids null.
	/// </summary>
	public class purchasesform {
		/// <summary>
		/// Strings start as "" so a freshly constructed form reads empty rather than null until a
		/// value is assigned. ID is held as text, while ContactID further down is an int.
		/// </summary>
		private string _ID = "";

		/// <summary>
		/// Get and set go straight to the backing field, so this behaves the same as an
		/// auto-property. New members can follow the same field-plus-property pattern, with an
		/// explicit default chosen for the field.
		/// </summary>
		public string ID {
			get => _ID;
			set => _ID = value;
		}

		private string _ProjectName = "";

		public string ProjectName {
			get => _ProjectName;
			set => _ProjectName = value;
		}

		private string _ProjectQuoteNumber = "";

		public string ProjectQuoteNumber {
			get => _ProjectQuoteNumber;
			set => _ProjectQuoteNumber = value;
		}

		private string _ProjectQuoteDate = "";

		/// <summary>
		/// Dates are kept as plain strings with no parsing or format check, so any text is accepted
		/// and comparisons on them are ordinal string comparisons unless a caller converts them
		/// first.
		/// </summary>
		public string ProjectQuoteDate { 
			get => _ProjectQuoteDate;
			set => _ProjectQuoteDate = value;
		}

		/// <summary>
		/// Numeric amounts default to 0, so an untouched form reports zero rather than an unset
		/// value; the class cannot tell "never entered" from "entered as 0".
		/// </summary>
		private double _ProjectQuoteAmount = 0;

		public double ProjectQuoteAmount {
			get => _ProjectQuoteAmount;
			set => _ProjectQuoteAmount = value;
		}

		private double _ProjectQuotedFreight = 0;

		public double ProjectQuotedFreight {
			get => _ProjectQuotedFreight;
			set => _ProjectQuotedFreight = value;
		}

		private string _ProjectSurfaceMount = "";

		public string ProjectSurfaceMount {
			get => _ProjectSurfaceMount;
			set => _ProjectSurfaceMount = value;
		}

		/// <summary>
		/// Held as a double, so fractional values such as 2.5 are stored as given. No range is
		/// enforced, and negative values pass through unchanged.
		/// </summary>
		private double _ProjectSurfaceMountInches = 0;

		public double ProjectSurfaceMountInches {
			get => _ProjectSurfaceMountInches;
			set => _ProjectSurfaceMountInches = value;
		}

		private string _ProjectPostMaterial = "";

		public string ProjectPostMaterial {
			get => _ProjectPostMaterial;
			set => _ProjectPostMaterial = value;
		}

		private string _PurchaseOrderDate = "";

		public string PurchaseOrderDate {
			get => _PurchaseOrderDate;
			set => _PurchaseOrderDate = value;
		}

		private string _PurchaseOrderAuthorization = "";

		public string PurchaseOrderAuthorization {
			get => _PurchaseOrderAuthorization;
			set => _PurchaseOrderAuthorization = value;
		}

		private string _PurchaseOrderNumber = "";

		public string PurchaseOrderNumber {
			get => _PurchaseOrderNumber;
			set => _PurchaseOrderNumber = value;
		}

		/// <summary>
		/// Distributor contact details are stored as independent strings. Nothing links the company
		/// name to the person's name, phone, fax or email.
		/// </summary>
		private string _DistributorCompanyName = "";

		public string DistributorCompanyName {
			get => _DistributorCompanyName;
			set => _DistributorCompanyName = value;
		}

		private string _DistributorFirstName = "";

		public string DistributorFirstName {
			get => _DistributorFirstName;
			set => _DistributorFirstName = value;
		}

		private string _DistributorLastName = "";

		public string DistributorLastName {
			get => _DistributorLastName;
			set => _DistributorLastName = value;
		}

		private string _DistributorPhone = "";

		public string DistributorPhone {
			get => _DistributorPhone;
			set => _DistributorPhone = value;
		}

		private string _DistributorFax = "";

		public string DistributorFax {
			get => _DistributorFax;
			set => _DistributorFax = value;
		}

		/// <summary>
		/// The ship-to address block is a set of separate fields. Filling or clearing one field
		/// leaves the others untouched, so partial addresses are possible.
		/// </summary>
		private string _ShipToFirstName = "";

		public string ShipToFirstName {
			get => _ShipToFirstName;
			set => _ShipToFirstName = value;
		}

		private string _ShipToLastName = "";

		public string ShipToLastName {
			get => _ShipToLastName;
			set => _ShipToLastName = value;
		}

		private string _ShipToAddress = "";

		public string ShipToAddress {
			get => _ShipToAddress;
			set => _ShipToAddress = value;
		}

		private string _ShipToAddressLine2 = "";

		public string ShipToAddressLine2 {
			get => _ShipToAddressLine2;
			set => _ShipToAddressLine2 = value;
		}

		private string _ShipToCity = "";

		public string ShipToCity {
			get => _ShipToCity;
			set => _ShipToCity = value;
		}

		private string _ShipToState = "";

		public string ShipToState {
			get => _ShipToState;
			set => _ShipToState = value;
		}

		private string _ShipToZip = "";

		public string ShipToZip {
			get => _ShipToZip;
			set => _ShipToZip = value;
		}

		private string _ShipToCountry = "";

		public string ShipToCountry {
			get => _ShipToCountry;
			set => _ShipToCountry = value;
		}

		/// <summary>
		/// The install address block mirrors the ship-to block field for field. Neither block is
		/// derived from the other, so any copying between them has to be done by the caller.
		/// </summary>
		private string _InstallLocationName = "";

		public string InstallLocationName {
			get => _InstallLocationName;
			set => _InstallLocationName = value;
		}

		private string _InstallAddress = "";

		public string InstallAddress {
			get => _InstallAddress;
			set => _InstallAddress = value;
		}

		private string _InstallAddressLine2 = "";

		public string InstallAddressLine2 {
			get => _InstallAddressLine2;
			set => _InstallAddressLine2 = value;
		}

		private string _InstallCity = "";

		public string InstallCity {
			get => _InstallCity;
			set => _InstallCity = value;
		}

		private string _InstallState = "";

		public string InstallState {
			get => _InstallState;
			set => _InstallState = value;
		}

		private string _InstallZip = "";

		public string InstallZip {
			get => _InstallZip;
			set => _InstallZip = value;
		}

		private string _InstallCountry = "";

		public string InstallCountry {
			get => _InstallCountry;
			set => _InstallCountry = value;
		}

		private string _InstallType = "";

		public string InstallType {
			get => _InstallType;
			set => _InstallType = value;
		}

		/// <summary>
		/// Belongs with the ship-to block but is stored like every other field, independently of
		/// it.
		/// </summary>
		private string _ShipToPhone = "";

		public string ShipToPhone {
			get => _ShipToPhone;
			set => _ShipToPhone = value;
		}

		private string _ElectronicSignature = "";

		public string ElectronicSignature {
			get => _ElectronicSignature;
			set => _ElectronicSignature = value;
		}

		/// <summary>
		/// Typed as int rather than bool, so any integer is accepted. Its default is 0.
		/// </summary>
		private int _InstalToBeDetermined = 0;

		public int InstalToBeDetermined {
			get => _InstalToBeDetermined;
			set => _InstalToBeDetermined = value;
		}

		/// <summary>
		/// Defaults to 0 like the other ints. A form that never had this set therefore carries 0
		/// here.
		/// </summary>
		private int _ContactID = 0;

		public int ContactID {
			get => _ContactID;
			set => _ContactID = value;
		}

		private string _DistributorEmail = "";

		public string DistributorEmail {
			get => _DistributorEmail;
			set => _DistributorEmail = value;
		}

		private string _ProjectUpchargeSpecial = "";

		public string ProjectUpchargeSpecial {
			get => _ProjectUpchargeSpecial;
			set => _ProjectUpchargeSpecial = value;
		}

		private string _InstallTypeDescription = "";

		public string InstallTypeDescription {
			get => _InstallTypeDescription;
			set => _InstallTypeDescription = value;
		}

		private string _InstallFirstName = "";

		public string InstallFirstName {
			get => _InstallFirstName;
			set => _InstallFirstName = value;
		}

		private string _InstallLastName = "";

		public string InstallLastName {
			get => _InstallLastName;
			set => _InstallLastName = value;
		}

		private string _InstallPhone = "";

		public string InstallPhone {
			get => _InstallPhone;
			set => _InstallPhone = value;
		}

		private string _InstallCustomerTitle = "";

		public string InstallCustomerTitle {
			get => _InstallCustomerTitle;
			set => _InstallCustomerTitle = value;
		}

		/// <summary>
		/// Unlike AcceptedTimestamp, RejectTimestamp and FreightEstimateTimestamp, which are ints,
		/// this timestamp is a string and accepts any text.
		/// </summary>
		private string _SubmitTimestamp = "";

		public string SubmitTimestamp {
			get => _SubmitTimestamp;
			set => _SubmitTimestamp = value;
		}

		private string _ProjectContractType = "";

		public string ProjectContractType {
			get => _ProjectContractType;
			set => _ProjectContractType = value;
		}

		private string _ShipToNotes = "";

		public string ShipToNotes {
			get => _ShipToNotes;
			set => _ShipToNotes = value;
		}

		private string _AuthCode = "";

		public string AuthCode {
			get => _AuthCode;
			set => _AuthCode = value;
		}

		/// <summary>
		/// A third address group. It is held apart from the ship-to and install blocks and is not
		/// filled from them here.
		/// </summary>
		private string _MaintenanceKitAddress = "";

		public string MaintenanceKitAddress {
			get => _MaintenanceKitAddress;
			set => _MaintenanceKitAddress = value;
		}

		/// <summary>
		/// Stored as a string, not a bool. Whatever text is assigned is kept exactly, so callers
		/// must agree on the values they compare against.
		/// </summary>
		private string _MaintenanceKitInclude = "";

		public string MaintenanceKitInclude {
			get => _MaintenanceKitInclude;
			set => _MaintenanceKitInclude = value;
		}

		private string _MaintenanceKitAddressLine2 = "";

		public string MaintenanceKitAddressLine2 {
			get => _MaintenanceKitAddressLine2;
			set => _MaintenanceKitAddressLine2 = value;
		}

		private string _MaintenanceKitCity = "";

		public string MaintenanceKitCity {
			get => _MaintenanceKitCity;
			set => _MaintenanceKitCity = value;
		}

		private string _MaintenanceKitState = "";

		public string MaintenanceKitState {
			get => _MaintenanceKitState;
			set => _MaintenanceKitState = value;
		}

		private string _MaintenanceKitZip = "";

		public string MaintenanceKitZip {
			get => _MaintenanceKitZip;
			set => _MaintenanceKitZip = value;
		}

		private string _ProjectRequestedShipDate = "";

		public string ProjectRequestedShipDate {
			get => _ProjectRequestedShipDate;
			set => _ProjectRequestedShipDate = value;
		}

		private string _ShipToSaved = "";

		public string ShipToSaved {
			get => _ShipToSaved;
			set => _ShipToSaved = value;
		}

		private string _GeneralNotes = "";

		public string GeneralNotes {
			get => _GeneralNotes;
			set => _GeneralNotes = value;
		}

		/// <summary>
		/// Kept as a single opaque string. The class imposes no structure on it, so any encoding of
		/// multiple entries is up to its readers and writers.
		/// </summary>
		private string _KCDTabs = "";

		public string KCDTabs {
			get => _KCDTabs;
			set => _KCDTabs = value;
		}

		private string _ShipToLocationName = "";

		public string ShipToLocationName {
			get => _ShipToLocationName;
			set => _ShipToLocationName = value;
		}

		private string _MaintenanceKitContactName = "";

		public string MaintenanceKitContactName {
			get => _MaintenanceKitContactName;
			set => _MaintenanceKitContactName = value;
		}

		private string _TabSave = "";

		public string TabSave {
			get => _TabSave;
			set => _TabSave = value;
		}

		private string _ProjectSurfaceType = "";

		public string ProjectSurfaceType {
			get => _ProjectSurfaceType;
			set => _ProjectSurfaceType = value;
		}

		private string _ProjectSurfaceTypeOther = "";

		public string ProjectSurfaceTypeOther {
			get => _ProjectSurfaceTypeOther;
			set => _ProjectSurfaceTypeOther = value;
		}

		/// <summary>
		/// Held as a string, like ID, and not checked against any other field.
		/// </summary>
		private string _MasterKCDID = "";

		public string MasterKCDID {
			get => _MasterKCDID;
			set => _MasterKCDID = value;
		}

		/// <summary>
		/// A single string, even though the name is plural. Any list structure inside it is not
		/// parsed or checked here.
		/// </summary>
		private string _PartQuoteNums = "";

		public string PartQuoteNums {
			get => _PartQuoteNums;
			set => _PartQuoteNums = value;
		}

		/// <summary>
		/// Also a single string with no structure enforced here. It is not kept consistent with
		/// PartQuoteNums or PartsTotal by this class.
		/// </summary>
		private string _Parts = "";

		public string Parts {
			get => _Parts;
			set => _Parts = value;
		}

		/// <summary>
		/// Stored independently of Parts. Changing Parts does not recompute this value.
		/// </summary>
		private double _PartsTotal = 0;

		public double PartsTotal {
			get => _PartsTotal;
			set => _PartsTotal = value;
		}

		private double _LockTotal = 0;

		public double LockTotal {
			get => _LockTotal;
			set => _LockTotal = value;
		}

		/// <summary>
		/// Lowercase name with an underscore, unlike its neighbours. Code that serializes or
		/// reflects by property name sees it spelled exactly this way.
		/// </summary>
		private double _tabs_cost = 0;

		public double tabs_cost {
			get => _tabs_cost;
			set => _tabs_cost = value;
		}

		private string _AllowSteps = "";

		public string AllowSteps {
			get => _AllowSteps;
			set => _AllowSteps = value;
		}

		/// <summary>
		/// A 32-bit int, so it holds values up to 2,147,483,647. A larger value has to be narrowed
		/// by the caller before assignment.
		/// </summary>
		private int _AcceptedTimestamp = 0;

		public int AcceptedTimestamp {
			get => _AcceptedTimestamp;
			set => _AcceptedTimestamp = value;
		}

		/// <summary>
		/// Defaults to false. Nothing here ties it to RejectReason, RejectBy or RejectTimestamp, so
		/// Reject can be true while they are still "" or 0, or the reverse.
		/// </summary>
		private bool _Reject = false;

		public bool Reject {
			get => _Reject;
			set => _Reject = value;
		}

		private string _RejectReason = "";

		public string RejectReason {
			get => _RejectReason;
			set => _RejectReason = value;
		}

		private string _RejectBy = "";

		public string RejectBy {
			get => _RejectBy;
			set => _RejectBy = value;
		}

		/// <summary>
		/// Same int range as AcceptedTimestamp. Both the accepted and the rejected fields can be
		/// filled on the same form, because no setter clears the other set.
		/// </summary>
		private int _RejectTimestamp = 0;

		public int RejectTimestamp {
			get => _RejectTimestamp;
			set => _RejectTimestamp = value;
		}

		private string _AcceptedBy = "";

		public string AcceptedBy {
			get => _AcceptedBy;
			set => _AcceptedBy = value;
		}

		/// <summary>
		/// Not computed from PartsTotal, LockTotal, tabs_cost or the freight figures. For example,
		/// setting PartsTotal to 100 and LockTotal to 20 leaves this at its previous value, 0 on a
		/// new form, until it is assigned.
		/// </summary>
		private double _PurchaseTotal = 0;

		public double PurchaseTotal {
			get => _PurchaseTotal;
			set => _PurchaseTotal = value;
		}

		private string _FreightShipVia = "";

		public string FreightShipVia {
			get => _FreightShipVia;
			set => _FreightShipVia = value;
		}

		private string _FreightQuoteDate = "";

		public string FreightQuoteDate {
			get => _FreightQuoteDate;
			set => _FreightQuoteDate = value;
		}

		/// <summary>
		/// Separate from ProjectQuotedFreight. Setting one does not update the other.
		/// </summary>
		private double _FreightEstimate = 0;

		public double FreightEstimate {
			get => _FreightEstimate;
			set => _FreightEstimate = value;
		}

		/// <summary>
		/// Another int timestamp. Updating FreightEstimate does not change it, so keeping the two
		/// in step is up to the caller.
		/// </summary>
		private int _FreightEstimateTimestamp = 0;

		public int FreightEstimateTimestamp {
			get => _FreightEstimateTimestamp;
			set => _FreightEstimateTimestamp = value;
		}

		private string _FreightNotes = "";

		public string FreightNotes {
			get => _FreightNotes;
			set => _FreightNotes = value;
		}

		/// <summary>
		/// The only numeric fields that start at 1.0 are this one and SFDiscountAdjustment; every
		/// other double and int here starts at 0. A new form therefore reads 1.0 here before
		/// anything is assigned.
		/// </summary>
		private double _DiscountAdjustment = 1.0;

		public double DiscountAdjustment {
			get => _DiscountAdjustment;
			set => _DiscountAdjustment = value;
		}

		/// <summary>
		/// Independent of DiscountAdjustment. Each starts at 1.0 and is changed only through its
		/// own setter.
		/// </summary>
		private double _SFDiscountAdjustment = 1.0;

		public double SFDiscountAdjustment {
			get => _SFDiscountAdjustment;
			set => _SFDiscountAdjustment = value;
		}
	}
}
