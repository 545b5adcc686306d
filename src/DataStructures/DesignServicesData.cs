/*
 * Holds one design-services request as mutable fields behind get/set properties: identifiers and
 * status strings, date and time strings, project specification strings, boolean deliverable flags,
 * budgets and notes, nested collections, rep and company contact details, and separate delivery
 * and install address blocks. Most properties simply read and write their backing field. Four do
 * more: BidSubmissionDateTime parses the stored bid date string on every read, the two
 * CityStateZip properties build a line from three fields and discard writes, and
 * InstallSameAsShipping copies the delivery block into the install block when set. Because that
 * copy happens once, the delivery fields must be filled before InstallSameAsShipping is assigned.
 */
using System;
using System.Collections.Generic;

namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// No constructor is declared, so every new instance starts from the field initializers below,
    /// and each collection starts as an empty, non-null instance.
    /// </summary>
    public class DesignServicesData
    {
        #region Property Variables
        /// <summary>
        /// Identifiers are kept as strings and start empty rather than null, so callers can read
        /// them without a null check until something assigns null.
        /// </summary>
        private string _ID = string.Empty;
        private string _OID = string.Empty;
        private string _ProposalID = string.Empty;
        private string _PDVersions = string.Empty;
        private string _ProposalNum = string.Empty;
        private string _UserName = string.Empty;
        private string _ProposalStatus = string.Empty;
        private string _GraphicsStatus = string.Empty;
        private string _DesignService = string.Empty;
        /// <summary>
        /// Dates start empty while the matching time fields start at "00:00:00", so a fresh record
        /// has a time of day but no date.
        /// </summary>
        private string _Date = string.Empty;
        private string _Time = "00:00:00";
        private string _ModifiedDate = string.Empty;
        private string _ModifiedTime = "00:00:00";
        /// <summary>
        /// Backs PosterModDate and PosterModTime, whose property names are shorter than this
        /// field's name.
        /// </summary>
        private string _PosterModifiedDate = string.Empty; 
        private string _PosterModifiedTime = "00:00:00";
        private string _ProjectName = string.Empty;
        private string _ProjectNumber = string.Empty;
        private string _RequestType = string.Empty;
        private string _Option = string.Empty;
        private string _Phase = string.Empty;
        private string _PostMaterial = string.Empty;
        private string _ProjectStandard = string.Empty;
        private string _ProjectType = string.Empty;
        private string _SurfacingType = string.Empty;
        /// <summary>
        /// Use-zone dimensions are stored as text; nothing in this class converts or range-checks
        /// them.
        /// </summary>
        private string _UseZoneWidth = string.Empty;
        private string _UseZoneLength = string.Empty;
        /// <summary>
        /// Kept as raw text and parsed on demand by BidSubmissionDateTime; the text is never
        /// validated on assignment.
        /// </summary>
        private string _BidSubmissionDate = string.Empty;
        private string _SystemType = string.Empty;
        private string _InstallationType = string.Empty;
        private string _AgeRange = string.Empty;
        private string _PurchaseContract = string.Empty;
        /// <summary>
        /// ADACompliance is the only boolean flag that defaults to true; every other flag in the
        /// class starts false.
        /// </summary>
        private bool _ADACompliance = true;
        private bool _ACAD2D = false;
        private bool _ACAD3D = false;
        private bool _Graphics = false;
        private bool _ChildCap = false;
        private bool _FallHeight = false;
        private bool _SQFT = false;
        private bool _PlayAdv = false;
        /// <summary>
        /// Unlike the boolean deliverable flags around it, this option is a string with a non-empty
        /// default of "TopView".
        /// </summary>
        private string _TextingOption = "TopView";
        private bool _StructureFootings = false;
        private bool _SiteFootings = false;
        private bool _Site3D = false;
        private bool _FrontElevation = false;
        private bool _BackElevation = false;
        private bool _LeftElevation = false;
        private bool _RightElevation = false;
        private bool _QuadElevation = false;
        private bool _ValueEng = false;
        private bool _FlyThru = false;
        private bool _DigiDeck = false;
        private bool _CustomSite = false;
        private bool _CustomReq = false;
        private bool _KCD = false;
        /// <summary>
        /// These counts are separate integers; nothing here updates them when AttachedFiles or
        /// KCDFiles change, so callers must keep them in step with the dictionaries.
        /// </summary>
        private int _AttachedFilesCount = 0;
        private int _KCDFilesCount = 0;
        private bool _MultipleStructures = false;
        /// <summary>
        /// Budgets are free text, while TotalPrice below is a double; no conversion between them
        /// happens in this class.
        /// </summary>
        private string _ExpectedRetailBudget = string.Empty;
        private string _StructureBudget = string.Empty;
        private string _ColorScheme = string.Empty;
        private string _ColorNotes = string.Empty;
        private string _ProposalOptions = string.Empty;
        private string _FreestandingItems = string.Empty;
        private string _SwingItems = string.Empty;
        private string _OtherItems = string.Empty;
        private string _GeneralNotes = string.Empty;
        private string _InternalNotes = string.Empty;
        private string _DistributorNotes = string.Empty;
        private string _IntProposalNotes = string.Empty;
        /// <summary>
        /// Time entries are keyed by int, so a second Add with the same key throws and indexer
        /// assignment replaces the earlier entry.
        /// </summary>
        private Dictionary<int, ProposalsTimeData> _TimeData = new Dictionary<int, ProposalsTimeData>();
        private List<SQLTables.Revisions> _RevisionsList = new List<SQLTables.Revisions>();
        /// <summary>
        /// Both structure collections map a string key to a DesignTabData, so each key holds at
        /// most one entry.
        /// </summary>
        private Dictionary<string, DesignTabData> _ManualStructuresList = new Dictionary<string, DesignTabData>();
        private Dictionary<string, DesignTabData> _DesignTabDataList = new Dictionary<string, DesignTabData>();
        /// <summary>
        /// Starts at 0 and is only stored; it is not derived from the structure or design-tab
        /// collections.
        /// </summary>
        private double _TotalPrice = 0;
        private string _GraphicsType = string.Empty;
        private string _PerimeterEquipment = string.Empty;
        private string _GraphicsFormat = string.Empty;
        private string _GraphicsNotes = string.Empty;
        private string _CompanyName = string.Empty;
        private string _CompanyAbbrev = string.Empty;
        private string _RepFirstName = string.Empty;
        private string _RepLastName = string.Empty;
        private string _RepPhone = string.Empty;
        private string _RepFax = string.Empty;
        private string _RepEmail = string.Empty;
        private string _SalesResponsibleFirstName = string.Empty;
        private string _SalesResponsibleLastName = string.Empty;
        private string _deliveryLocationName = string.Empty;
        private string _deliveryStreetAddress = string.Empty;
        private string _deliveryStreetAddress2 = string.Empty;
        private string _deliveryCity = string.Empty;
        private string _deliveryState = string.Empty;
        private string _deliveryZip = string.Empty;
        private string _deliveryCountry = string.Empty;
        private string _deliveryContact = string.Empty;
        private string _deliveryContactPhone = string.Empty;
        /// <summary>
        /// The two install flags are independent; setting one never changes the other.
        /// </summary>
        private bool _installSameAsShipping = false;
        private bool _installToBeDetermined = false;
        private string _installLocationName = string.Empty;
        private string _installStreetAddress = string.Empty;
        private string _installStreetAddress2 = string.Empty;
        private string _installCity = string.Empty;
        private string _installState = string.Empty;
        private string _installZip = string.Empty;
        private string _installCountry = string.Empty;
        private string _installContact = string.Empty;
        private string _installContactPhone = string.Empty;
        /// <summary>
        /// Attachment dictionaries are keyed by string, giving one FileAttachmentInfoExt per key.
        /// </summary>
        private Dictionary<string, FileAttachmentInfoExt> _AttachedFiles = new Dictionary<string, FileAttachmentInfoExt>();
        private Dictionary<string, FileAttachmentInfoExt> _KCDFiles = new Dictionary<string, FileAttachmentInfoExt>();
        /// <summary>
        /// -1 is the starting sort position before any value is assigned.
        /// </summary>
        private int _SortOrder = -1;
        /// <summary>
        /// Active is a string that starts as "1", not a boolean.
        /// </summary>
        private string _Active = "1";
        #endregion

        #region Public Properties
        public string ID { get { return _ID; } set { _ID = value; } }
        public string OID { get { return _OID; } set { _OID = value; } }
        public string ProposalID { get { return _ProposalID; } set { _ProposalID = value; } }
        public string PDVersions { get { return _PDVersions; } set { _PDVersions = value; } }
        public string ProposalNum { get { return _ProposalNum; } set { _ProposalNum = value; } }
        public string UserName { get { return _UserName; } set { _UserName = value; } }
        public string ProposalStatus { get { return _ProposalStatus; } set { _ProposalStatus = value; } }
        public string GraphicsStatus { get { return _GraphicsStatus; } set { _GraphicsStatus = value; } }
        public string DesignService { get { return _DesignService; } set { _DesignService = value; } }
        public string Date { get { return _Date; } set { _Date = value; } }
        public string Time { get { return _Time; } set { _Time = value; } }
        public string ModifiedDate { get { return _ModifiedDate; } set { _ModifiedDate = value; } }
        public string ModifiedTime { get { return _ModifiedTime; } set { _ModifiedTime = value; } }
        public string PosterModDate { get { return _PosterModifiedDate; } set { _PosterModifiedDate = value; } }
        public string PosterModTime { get { return _PosterModifiedTime; } set { _PosterModifiedTime = value; } }
        public string ProjectName { get { return _ProjectName; } set { _ProjectName = value; } }
        public string ProjectNumber { get { return _ProjectNumber; } set { _ProjectNumber = value; } }
        public string RequestType { get { return _RequestType; } set { _RequestType = value; } }
        public string Option { get { return _Option; } set { _Option = value; } }
        public string Phase { get { return _Phase; } set { _Phase = value; } }
        public string PostMaterial { get { return _PostMaterial; } set { _PostMaterial = value; } }
        public string ProjectStandard { get { return _ProjectStandard; } set { _ProjectStandard = value; } }
        public string ProjectType { get { return _ProjectType; } set { _ProjectType = value; } }
        public string SurfacingType { get { return _SurfacingType; } set { _SurfacingType = value; } }
        public string UseZoneWidth { get { return _UseZoneWidth; } set { _UseZoneWidth = value; } }
        public string UseZoneLength { get { return _UseZoneLength; } set { _UseZoneLength = value; } }
        public string BidSubmissionDate { get { return _BidSubmissionDate; } set { _BidSubmissionDate = value; } }
        /// <summary>
        /// Read-only and recomputed on each access with Convert.ToDateTime, which parses using the
        /// current culture. On a fresh record the backing string is empty, and Convert.ToDateTime
        /// throws FormatException for empty or unparseable text, so check BidSubmissionDate before
        /// reading this. A null backing value gives DateTime.MinValue instead.
        /// </summary>
        public DateTime BidSubmissionDateTime { get { return Convert.ToDateTime(_BidSubmissionDate); } }
        public string SystemType { get { return _SystemType; } set { _SystemType = value; } }
        public string InstallationType { get { return _InstallationType; } set { _InstallationType = value; } }
        public string AgeRange { get { return _AgeRange; } set { _AgeRange = value; } }
        public string PurchaseContract { get { return _PurchaseContract; } set { _PurchaseContract = value; } }
        public bool ADACompliance { get { return _ADACompliance; } set { _ADACompliance = value; } }
        public bool ACAD2D { get { return _ACAD2D; } set { _ACAD2D = value; } }
        public bool ACAD3D { get { return _ACAD3D; } set { _ACAD3D = value; } }
        public bool Graphics { get { return _Graphics; } set { _Graphics = value; } }
        public bool ChildCap { get { return _ChildCap; } set { _ChildCap = value; } }
        public bool FallHeight { get { return _FallHeight; } set { _FallHeight = value; } }
        public bool SQFT { get { return _SQFT; } set { _SQFT = value; } }
        public bool PlayAdv { get { return _PlayAdv; } set { _PlayAdv = value; } }
        public string TextingOption { get { return _TextingOption; } set { _TextingOption = value; } }
        public bool StructureFootings { get { return _StructureFootings; } set { _StructureFootings = value; } }
        public bool SiteFootings { get { return _SiteFootings; } set { _SiteFootings = value; } }
        public bool Site3D { get { return _Site3D; } set { _Site3D = value; } }
        public bool FrontElevation { get { return _FrontElevation; } set { _FrontElevation = value; } }
        public bool BackElevation { get { return _BackElevation; } set { _BackElevation = value; } }
        public bool LeftElevation { get { return _LeftElevation; } set { _LeftElevation = value; } }
        public bool RightElevation { get { return _RightElevation; } set { _RightElevation = value; } }
        public bool QuadElevation { get { return _QuadElevation; } set { _QuadElevation = value; } }
        public bool ValueEng { get { return _ValueEng; } set { _ValueEng = value; } }
        public bool FlyThru { get { return _FlyThru; } set { _FlyThru = value; } }
        public bool DigiDeck { get { return _DigiDeck; } set { _DigiDeck = value; } }
        public bool CustomSite { get { return _CustomSite; } set { _CustomSite = value; } }
        public bool CustomReq { get { return _CustomReq; } set { _CustomReq = value; } }
        public bool KCD { get { return _KCD; } set { _KCD = value; } }
        public int AttachedFilesCount { get { return _AttachedFilesCount; } set { _AttachedFilesCount = value; } }
        public int KCDFilesCount { get { return _KCDFilesCount; } set { _KCDFilesCount = value; } }
        public bool MultipleStructures { get { return _MultipleStructures; } set { _MultipleStructures = value; } }
        public string ExpectedRetailBudget { get { return _ExpectedRetailBudget; } set { _ExpectedRetailBudget = value; } }
        public string StructureBudget { get { return _StructureBudget; } set { _StructureBudget = value; } }
        public string ColorScheme { get { return _ColorScheme; } set { _ColorScheme = value; } }
        public string ColorNotes { get { return _ColorNotes; } set { _ColorNotes = value; } }
        public string ProposalOptions { get { return _ProposalOptions; } set { _ProposalOptions = value; } }
        public string FreestandingItems { get { return _FreestandingItems; } set { _FreestandingItems = value; } }
        public string SwingItems { get { return _SwingItems; } set { _SwingItems = value; } }
        public string OtherItems { get { return _OtherItems; } set { _OtherItems = value; } }
        public string GeneralNotes { get { return _GeneralNotes; } set { _GeneralNotes = value; } }
        public string InternalNotes { get { return _InternalNotes; } set { _InternalNotes = value; } }
        public string DistributorNotes { get { return _DistributorNotes; } set { _DistributorNotes = value; } }
        public string IntProposalNotes { get { return _IntProposalNotes; } set { _IntProposalNotes = value; } }
        /// <summary>
        /// Collection setters store the caller's reference as-is, so the record and the caller
        /// share one object afterwards, and assigning null makes later reads return null.
        /// </summary>
        public Dictionary<int, ProposalsTimeData> TimeData { get { return _TimeData; } set { _TimeData = value; } }
        public List<SQLTables.Revisions> RevisionsList { get { return _RevisionsList; } set { _RevisionsList = value; } }
        public Dictionary<string, DesignTabData> ManualStructuresList { get { return _ManualStructuresList; } set { _ManualStructuresList = value; } }
        public Dictionary<string, DesignTabData> DesignTabDataList { get { return _DesignTabDataList; } set { _DesignTabDataList = value; } }
        public double TotalPrice { get { return _TotalPrice; } set { _TotalPrice = value; } }
        public string GraphicsType { get { return _GraphicsType; } set { _GraphicsType = value; } }
        public string PerimeterEquipment { get { return _PerimeterEquipment; } set { _PerimeterEquipment = value; } }
        public string GraphicsFormat { get { return _GraphicsFormat; } set { _GraphicsFormat = value; } }
        public string GraphicsNotes { get { return _GraphicsNotes; } set { _GraphicsNotes = value; } }
        public string CompanyName { get { return _CompanyName; } set { _CompanyName = value; } }
        public string CompanyAbbrev { get { return _CompanyAbbrev; } set { _CompanyAbbrev = value; } }
        public string RepFirstName { get { return _RepFirstName; } set { _RepFirstName = value; } }
        public string RepLastName { get { return _RepLastName; } set { _RepLastName= value; } }
        public string RepPhone { get { return _RepPhone; } set { _RepPhone = value; } }
        public string RepFax { get { return _RepFax; } set { _RepFax = value; } }
        public string RepEmail { get { return _RepEmail; } set { _RepEmail = value; } }
        public string SalesResponsibleFirstName { get { return _SalesResponsibleFirstName; } set { _SalesResponsibleFirstName = value; } }
        public string SalesResponsibleLastName { get { return _SalesResponsibleLastName; } set { _SalesResponsibleLastName = value; } }
        public string DeliveryLocationName { get { return _deliveryLocationName; } set { _deliveryLocationName = value; } }
        public string DeliveryStreetAddress { get { return _deliveryStreetAddress; } set { _deliveryStreetAddress = value; } }
        public string DeliveryStreetAddress2 { get { return _deliveryStreetAddress2; } set { _deliveryStreetAddress2 = value; } }
        public string DeliveryCity { get { return _deliveryCity; } set { _deliveryCity = value; } }
        public string DeliveryState { get { return _deliveryState; } set { _deliveryState = value; } }
        public string DeliveryZip { get { return _deliveryZip; } set { _deliveryZip = value; } }
        public string DeliveryCountry { get { return _deliveryCountry; } set { _deliveryCountry = value; } }
        public string DeliveryContact { get { return _deliveryContact; } set { _deliveryContact = value; } }
        public string DeliveryContactPhone { get { return _deliveryContactPhone; } set { _deliveryContactPhone = value; } }
        /// <summary>
        /// Built from the three delivery properties on every read; for example city "A", state "B"
        /// and zip "1" give "A, B 1". With all three empty, the result is a comma followed by two
        /// spaces, never an empty string. The setter body is empty, so assigned values are
        /// discarded.
        /// </summary>
        public string DeliveryCityStateZip { get { return string.Format("{0}, {1} {2}", DeliveryCity, DeliveryState, DeliveryZip); } set { } }

        /// <summary>
        /// Assigning this property, whether true or false, copies the delivery name, both street
        /// lines, city, state, zip, country, contact and phone into the install fields at that moment. Any install values
        /// entered before the assignment are overwritten. Later edits to the delivery fields are
        /// not carried over unless this property is assigned again.
        /// </summary>
        public bool InstallSameAsShipping 
        {  
            // Returns only the stored flag; it does not check whether the install fields still
            // match the delivery fields.
            get => _installSameAsShipping; 
            set 
            { 
                // The flag is stored before the copy, and its value does not gate the copy, so
                // assigning false also overwrites the install block.
                _installSameAsShipping = value;

                // The copy goes through the public Install* setters rather than the backing
                // fields, so any logic later added to those setters also runs here. Strings are
                // immutable, so the two blocks share values only until either side is reassigned.
                InstallLocationName = DeliveryLocationName;
                InstallStreetAddress = DeliveryStreetAddress;
                InstallStreetAddress2 = DeliveryStreetAddress2;
                InstallCity = DeliveryCity;
                InstallState = DeliveryState;
                InstallZip = DeliveryZip;
                InstallCountry = DeliveryCountry;
                InstallContact = DeliveryContact;
                InstallContactPhone = DeliveryContactPhone;
            }
        }
        /// <summary>
        /// Setting this flag leaves every install field unchanged; it neither clears nor copies
        /// address data.
        /// </summary>
        public bool InstallToBeDetermined 
        {
            get => _installToBeDetermined;
            set => _installToBeDetermined = value;}
        
        /// <summary>
        /// The install fields are plain storage written either directly or by the
        /// InstallSameAsShipping copy; whichever write happens last wins.
        /// </summary>
        public string InstallLocationName { get => _installLocationName; 
            set => _installLocationName = value; }
        public string InstallStreetAddress { get => _installStreetAddress; 
            set => _installStreetAddress = value; }
        public string InstallStreetAddress2 { get => _installStreetAddress2;
            set => _installStreetAddress2 = value; }
        /// <summary>
        /// Uses the same "{0}, {1} {2}" format as DeliveryCityStateZip, but reads InstallCity,
        /// InstallState and InstallZip. Right after InstallSameAsShipping is assigned, the two
        /// lines are equal until either block changes. Writes are discarded.
        /// </summary>
        public string InstallCityStateZip { get { return string.Format("{0}, {1} {2}", InstallCity, InstallState, InstallZip); } set { } }
        /// <summary>
        /// City, state and zip feed InstallCityStateZip, so changing any of them changes that
        /// composed line on its next read.
        /// </summary>
        public string InstallCity { get => _installCity; 
            set => _installCity = value; }
        public string InstallState { get => _installState; 
            set => _installState = value; }
        public string InstallZip { get => _installZip; 
            set => _installZip = value; }
        public string InstallCountry { get => _installCountry; 
            set => _installCountry = value; }
        public string InstallContact { get => _installContact; 
            set => _installContact = value; }
        public string InstallContactPhone { get => _installContactPhone; 
            set => _installContactPhone = value; }
        /// <summary>
        /// Replacing either attachment dictionary does not update AttachedFilesCount or
        /// KCDFilesCount.
        /// </summary>
        public Dictionary<string, FileAttachmentInfoExt> AttachedFiles { get { return _AttachedFiles; } set { _AttachedFiles = value; } }
        public Dictionary<string, FileAttachmentInfoExt> KCDFiles { get { return _KCDFiles; } set { _KCDFiles = value; } }
        /// <summary>
        /// Returns -1 until a sort position is assigned.
        /// </summary>
        public int SortOrder { get { return _SortOrder; } set { _SortOrder = value; } }
        /// <summary>
        /// Holds the same string form as its default "1"; no other value is interpreted in this
        /// class.
        /// </summary>
        public string Active { get {  return _Active; } set { _Active = value; } }
        #endregion

    }
}
