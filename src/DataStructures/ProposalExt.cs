/*
 * Gathers one proposal's header, project and contact text, its detail and part lines, delivery and
 * install objects, file attachments and a long run of option fields into one object. Every value
 * sits in a public field that its property reads and writes directly, so either path changes the
 * same storage. No member computes, parses or checks anything: dates, budgets, counts and choices
 * are all kept as the text assigned. The collections and the delivery and install objects are
 * created with the instance, so a new proposal does not hand out null for them until a setter puts
 * null in.
 */
using System.Collections.Generic;
using SQLTables;

namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// A design-services proposal laid out as a purchase, for the legacy DC PDF. The yes/no options
    /// are held as "Yes"/"No" text.
    /// </summary>
    public class ProposalExt
    {
        /// <summary>
        /// PurchaseID is text, unlike the int IDs of PartRequestRecordExt, so it can hold any key
        /// form and starts empty rather than at a number.
        /// </summary>
        public string _PurchaseID = string.Empty;
        public string PurchaseID
        {
            get { return _PurchaseID; }
            set { _PurchaseID = value; }
        }
        public string _PDUserName = string.Empty;
        public string PDUserName
        {
            get { return _PDUserName; }
            set { _PDUserName = value; }
        }
        /// <summary>
        /// Date is kept as text and never parsed here, so its format is whatever the caller
        /// assigns.
        /// </summary>
        public string _Date = string.Empty;
        public string Date
        {
            get { return _Date; }
            set { _Date = value; }
        }
        /// <summary>
        /// KCDFilename holds the name text only; this class does not open or check the file.
        /// </summary>
        public string _KCDFilename = string.Empty;
        public string KCDFilename
        {
            get { return _KCDFilename; }
            set { _KCDFilename = value; }
        }
        public string _ProjectName = string.Empty;
        public string ProjectName
        {
            get { return _ProjectName; }
            set { _ProjectName = value; }
        }
        public string _ProjectNumber = string.Empty;
        public string ProjectNumber
        {
            get { return _ProjectNumber; }
            set { _ProjectNumber = value; }
        }
        public string _CompanyName = string.Empty;
        public string CompanyName
        {
            get { return _CompanyName; }
            set { _CompanyName = value; }
        }
        /// <summary>
        /// ProjectStandard, ProjectType and ProjectContract are free text; no fixed set of values
        /// is enforced here.
        /// </summary>
        public string _ProjectStandard = string.Empty;
        public string ProjectStandard
        {
            get { return _ProjectStandard; }
            set { _ProjectStandard = value; }
        }
        public string _ProjectType = string.Empty;
        public string ProjectType
        {
            get { return _ProjectType; }
            set { _ProjectType = value; }
        }
        public string _ProjectContract = string.Empty;
        public string ProjectContract
        {
            get { return _ProjectContract; }
            set { _ProjectContract = value; }
        }
        /// <summary>
        /// ProjectEstShipDate is text like Date, so an unset value stays empty rather than becoming
        /// a default date.
        /// </summary>
        public string _ProjectEstShipDate = string.Empty;
        public string ProjectEstShipDate
        {
            get { return _ProjectEstShipDate; }
            set { _ProjectEstShipDate = value; }
        }
        /// <summary>
        /// The contact fields hold text as given; phone, cell, fax and email are not formatted or
        /// validated.
        /// </summary>
        public string _ContactName = string.Empty;
        public string ContactName
        {
            get { return _ContactName; }
            set { _ContactName = value; }
        }
        /// <summary>
        /// Sales responsible first and last names are stored apart, so any full name must be joined
        /// by the caller.
        /// </summary>
        public string _SalesResponsibleFirstName = string.Empty;
        public string SalesResponsibleFirstName
        {
            get { return _SalesResponsibleFirstName; }
            set { _SalesResponsibleFirstName = value; }
        }
        public string _SalesResponsibleLastName = string.Empty;
        public string SalesResponsibleLastName
        {
            get { return _SalesResponsibleLastName; }
            set { _SalesResponsibleLastName = value; }
        }
        public string _ContactPhone = string.Empty;
        public string ContactPhone
        {
            get { return _ContactPhone; }
            set { _ContactPhone = value; }
        }
        public string _ContactCell = string.Empty;
        public string ContactCell
        {
            get { return _ContactCell; }
            set { _ContactCell = value; }
        }
        public string _ContactFax = string.Empty;
        public string ContactFax
        {
            get { return _ContactFax; }
            set { _ContactFax = value; }
        }
        public string _ContactEmail = string.Empty;
        public string ContactEmail
        {
            get { return _ContactEmail; }
            set { _ContactEmail = value; }
        }
        /// <summary>
        /// CustomerNotes and ProjectNotes are two separate notes; filling one never touches the
        /// other.
        /// </summary>
        public string _CustomerNotes = string.Empty;
        public string CustomerNotes
        {
            get { return _CustomerNotes; }
            set { _CustomerNotes = value; }
        }
        public string _ProjectNotes = string.Empty;
        public string ProjectNotes
        {
            get { return _ProjectNotes; }
            set { _ProjectNotes = value; }
        }
        /// <summary>
        /// Detail starts as an empty list; its setter replaces the whole list, so a caller holding
        /// the old list no longer sees the proposal's lines.
        /// </summary>
        public List<PurchasesDetailExt> _Detail = new List<PurchasesDetailExt>();
        public List<PurchasesDetailExt> Detail
        {
            get { return _Detail; }
            set { _Detail = value; }
        }
        /// <summary>
        /// Parts is a separate list from Detail, also empty at start, and this class does not link
        /// the two.
        /// </summary>
        public List<PurchasesPartsExt> _Parts = new List<PurchasesPartsExt>();
        public List<PurchasesPartsExt> Parts
        {
            get { return _Parts; }
            set { _Parts = value; }
        }
        /// <summary>
        /// DeliveryData and InstallData are created new for each proposal, so each instance owns
        /// its own objects unless a setter shares one.
        /// </summary>
        public PurchasesDeliveryExt _DeliveryData = new PurchasesDeliveryExt();
        public PurchasesDeliveryExt DeliveryData
        {
            get { return _DeliveryData; }
            set { _DeliveryData = value; }
        }
        public PurchasesInstall _InstallData = new PurchasesInstall();
        public PurchasesInstall InstallData
        {
            get { return _InstallData; }
            set { _InstallData = value; }
        }
        /// <summary>
        /// FileAttachments starts empty and uses the default, case-sensitive string comparer; Add
        /// with a key already present throws, while the indexer replaces the earlier entry.
        /// </summary>
        public Dictionary<string, FileAttachmentInfoExt> _FileAttachments = new Dictionary<string, FileAttachmentInfoExt>();
        public Dictionary<string, FileAttachmentInfoExt> FileAttachments
        {
            get { return _FileAttachments; }
            set { _FileAttachments = value; }
        }
        /// <summary>
        /// AgeRange and ExpectedRetailBudget are free text, so a range or amount is not checked or
        /// converted here.
        /// </summary>
        public string _AgeRange = string.Empty;
        public string AgeRange
        {
            get { return _AgeRange; }
            set { _AgeRange = value; }
        }
        public string _ExpectedRetailBudget = string.Empty;
        public string ExpectedRetailBudget
        {
            get { return _ExpectedRetailBudget; }
            set { _ExpectedRetailBudget = value; }
        }
        /// <summary>
        /// The option fields from here on start as empty text, which is neither "Yes" nor "No", so
        /// an option never set can be told apart from one answered.
        /// </summary>
        public string _ADACompliance = string.Empty;
        public string ADACompliance
        {
            get { return _ADACompliance; }
            set { _ADACompliance = value; }
        }
        public string _ACAD2D = string.Empty;
        public string ACAD2D
        {
            get { return _ACAD2D; }
            set { _ACAD2D = value; }
        }
        public string _ACAD3D = string.Empty;
        public string ACAD3D
        {
            get { return _ACAD3D; }
            set { _ACAD3D = value; }
        }
        public string _Graphics = string.Empty;
        public string Graphics
        {
            get { return _Graphics; }
            set { _Graphics = value; }
        }
        /// <summary>
        /// ChildCap, FallHeight and SQFT hold numbers as text; any arithmetic needs parsing first,
        /// and an empty value must be handled before that.
        /// </summary>
        public string _ChildCap = string.Empty;
        public string ChildCap
        {
            get { return _ChildCap; }
            set { _ChildCap = value; }
        }
        public string _FallHeight = string.Empty;
        public string FallHeight
        {
            get { return _FallHeight; }
            set { _FallHeight = value; }
        }
        public string _ValueEng = string.Empty;
        public string ValueEng
        {
            get { return _ValueEng; }
            set { _ValueEng = value; }
        }
        public string _SQFT = string.Empty;
        public string SQFT
        {
            get { return _SQFT; }
            set { _SQFT = value; }
        }
        public string _PlayAdv = string.Empty;
        public string PlayAdv
        {
            get { return _PlayAdv; }
            set { _PlayAdv = value; }
        }
        /// <summary>
        /// Option and Phase are text, so a phase number such as 2 is stored as the string "2".
        /// </summary>
        public string _Option = string.Empty;
        public string Option
        {
            get { return _Option; }
            set { _Option = value; }
        }
        public string _Phase = string.Empty;
        public string Phase
        {
            get { return _Phase; }
            set { _Phase = value; }
        }
        /// <summary>
        /// RequestType and DesignService are free text; no list of allowed values is enforced here.
        /// </summary>
        public string _RequestType = string.Empty;
        public string RequestType
        {
            get { return _RequestType; }
            set { _RequestType = value; }
        }
        public string _DesignService = string.Empty;
        public string DesignService
        {
            get { return _DesignService; }
            set { _DesignService = value; }
        }
        /// <summary>
        /// GraphicsType and GraphicsFormat are separate text values, with no check that the format
        /// suits the type.
        /// </summary>
        public string _GraphicsType = string.Empty;
        public string GraphicsType
        {
            get { return _GraphicsType; }
            set { _GraphicsType = value; }
        }
        public string _GraphicsFormat = string.Empty;
        public string GraphicsFormat
        {
            get { return _GraphicsFormat; }
            set { _GraphicsFormat = value; }
        }
        public string _FlyThrough = string.Empty;
        public string FlyThrough
        {
            get { return _FlyThrough; }
            set { _FlyThrough = value; }
        }
        /// <summary>
        /// FlyThrough, DigiDeck and PerimeterEquipment follow the same text form and start empty.
        /// </summary>
        public string _DigiDeck = string.Empty;
        public string DigiDeck
        {
            get { return _DigiDeck; }
            set { _DigiDeck = value; }
        }
        public string _PerimeterEquipment = string.Empty;
        public string PerimeterEquipment
        {
            get { return _PerimeterEquipment; }
            set { _PerimeterEquipment = value; }
        }
        public string _GraphicsNotes = string.Empty;
        public string GraphicsNotes
        {
            get { return _GraphicsNotes; }
            set { _GraphicsNotes = value; }
        }
        /// <summary>
        /// FreestandingItems, SwingItems and OtherItems each hold one text value, so several items
        /// must be packed into it by the caller.
        /// </summary>
        public string _FreestandingItems = string.Empty;
        public string FreestandingItems
        {
            get { return _FreestandingItems; }
            set { _FreestandingItems = value; }
        }
        public string _SwingItems = string.Empty;
        public string SwingItems
        {
            get { return _SwingItems; }
            set { _SwingItems = value; }
        }
        public string _OtherItems = string.Empty;
        public string OtherItems
        {
            get { return _OtherItems; }
            set { _OtherItems = value; }
        }
        /// <summary>
        /// TextingOption is one text value like the other options; nothing here ties it to another
        /// field.
        /// </summary>
        public string _TextingOption = string.Empty;
        public string TextingOption
        {
            get { return _TextingOption; }
            set { _TextingOption = value; }
        }
        /// <summary>
        /// The footing, site and elevation fields through QuadElevation each hold one text answer
        /// per drawing, and all start empty.
        /// </summary>
        public string _StructureFootings = string.Empty;
        public string StructureFootings
        {
            get { return _StructureFootings; }
            set { _StructureFootings = value; }
        }
        public string _SiteFootings = string.Empty;
        public string SiteFootings
        {
            get { return _SiteFootings; }
            set { _SiteFootings = value; }
        }
        public string _Site3D = string.Empty;
        public string Site3D
        {
            get { return _Site3D; }
            set { _Site3D = value; }
        }
        public string _FrontElevation = string.Empty;
        public string FrontElevation
        {
            get { return _FrontElevation; }
            set { _FrontElevation = value; }
        }
        public string _BackElevation = string.Empty;
        public string BackElevation
        {
            get { return _BackElevation; }
            set { _BackElevation = value; }
        }
        public string _LeftElevation = string.Empty;
        public string LeftElevation
        {
            get { return _LeftElevation; }
            set { _LeftElevation = value; }
        }
        public string _RightElevation = string.Empty;
        public string RightElevation
        {
            get { return _RightElevation; }
            set { _RightElevation = value; }
        }
        public string _QuadElevation = string.Empty;
        public string QuadElevation
        {
            get { return _QuadElevation; }
            set { _QuadElevation = value; }
        }
    }
}
