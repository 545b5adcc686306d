/*
 * Plain data holders for purchasing. PurchasesExt carries one whole purchase with its nested lists
 * and objects. PurchasingDashData and PurchasingDashDetail carry a smaller summary of a purchase
 * and its lines, and QuoteNote and QuoteReminderType are small records. Most properties simply get
 * and set a backing field, with no validation or change notification, so values stay exactly as
 * given. The logic is in PurchasesExt: DateTime parses Date on each read, and points pass from
 * JSON text in PointItemString into PointsDictionary and back out as JSON through
 * PointItemsListString.
 */
using System.Collections.Generic;
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using SQLTables;
using StringHelper;
using System.Linq;
using Newtonsoft.Json.Linq;
using PlayDesignerData;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// Carries one purchase as a whole: header and contact text, money totals as doubles, status
    /// flags, and nested collections and objects for detail lines, parts, delivery, install,
    /// attachments, revisions and points. Many values are reachable both through a public field and
    /// through a property over it. Writing either one is seen through the other, because the
    /// property holds no copy.
    /// </summary>
    public class PurchasesExt
    {
        /// <summary>
        /// ID is text here, while the summary and note classes below use int IDs that default to
        /// -1. Moving an ID between them needs a parse or format step.
        /// </summary>
        public string _ID = string.Empty;
        public string ID
        {
            get { return _ID; }
            set { _ID = value; }
        }
        public string _PDUserName = string.Empty;
        public string PDUserName
        {
            get { return _PDUserName; }
            set { _PDUserName = value; }
        }
        public string _ReferencePurchaseID = string.Empty;
        public string ReferencePurchaseID
        {
            get { return _ReferencePurchaseID; }
            set { _ReferencePurchaseID = value; }
        }
        public string _PurchaseID = string.Empty;
        public string PurchaseID
        {
            get { return _PurchaseID; }
            set { _PurchaseID = value; }
        }
        /// <summary>
        /// Date keeps the text form. DateTime below holds nothing of its own and is derived from
        /// this on every read, so changing Date is the only way to change DateTime.
        /// </summary>
        public string _Date = string.Empty;
        public string Date
        {
            get { return _Date; }
            set { _Date = value; }
        }
        public DateTime DateTime
        {
            get
            {
                // Only the exact empty string counts as no date, and it yields new DateTime(),
                // which is DateTime.MinValue (0001-01-01 00:00:00). A null Date is not equal to
                // string.Empty, so null goes on to the converter instead of taking this branch.
                if (Date != string.Empty)
                    return StringHelper.Strings.ConvertStringToDateTime(Date);
                else
                    return new DateTime();
            }
        }
        public string _SubmitDate = string.Empty;
        public string SubmitDate
        {
            get { return _SubmitDate; }
            set { _SubmitDate = value; }
        }
        public string _TrackingNumber = string.Empty;
        public string TrackingNumber
        {
            get { return _TrackingNumber; }
            set { _TrackingNumber = value; }
        }
        public string _CompanyAbbrev = string.Empty;
        public string CompanyAbbrev
        {
            get { return _CompanyAbbrev; }
            set { _CompanyAbbrev = value; }
        }
        public bool _GalvoVex = false;
        public bool GalvoVex
        {
            get { return _GalvoVex; }
            set { _GalvoVex = value; }
        }
        public string _CompanyName = string.Empty;
        public string CompanyName
        {
            get { return _CompanyName; }
            set { _CompanyName = value; }
        }
        /// <summary>
        /// Phone, fax, cell and email are separate free-text fields, and nothing here checks their
        /// format.
        /// </summary>
        public string _ContactName = string.Empty;
        public string ContactName
        {
            get { return _ContactName; }
            set { _ContactName = value; }
        }
        public string _ContactPhone = string.Empty;
        public string ContactPhone
        {
            get { return _ContactPhone; }
            set { _ContactPhone = value; }
        }
        public string _ContactFax = string.Empty;
        public string ContactFax
        {
            get { return _ContactFax; }
            set { _ContactFax = value; }
        }
        public string _ContactCell = string.Empty;
        public string ContactCell
        {
            get { return _ContactCell; }
            set { _ContactCell = value; }
        }
        public string _ContactEmail = string.Empty;
        public string ContactEmail
        {
            get { return _ContactEmail; }
            set { _ContactEmail = value; }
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
        /// <summary>
        /// OrderHold is an int here but a bool in PurchasingDashData. Copying between the two
        /// classes has to map the number to true or false.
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
        public string _CustomerType = string.Empty;
        public string CustomerType
        {
            get { return _CustomerType; }
            set { _CustomerType = value; }
        }
        public string _ProjectContract = string.Empty;
        public string ProjectContract
        {
            get { return _ProjectContract; }
            set { _ProjectContract = value; }
        }
        public string _ProjectPONum = string.Empty;
        public string ProjectPONum
        {
            get { return _ProjectPONum; }
            set { _ProjectPONum = value; }
        }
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
        public string _ProjectEstShipDate = string.Empty;
        public string ProjectEstShipDate
        {
            get { return _ProjectEstShipDate; }
            set { _ProjectEstShipDate = value; }
        }
        public string _HoldToDate = string.Empty;
        public string HoldToDate
        {
            get { return _HoldToDate; }
            set { _HoldToDate = value; }
        }
        public string _ProjectNotes = string.Empty;
        public string ProjectNotes
        {
            get { return _ProjectNotes; }
            set { _ProjectNotes = value; }
        }
        /// <summary>
        /// These totals are plain stored doubles, and nothing in this class adds them up. For
        /// example, Subtotal is not recomputed when PartsTotal or DesignTabsTotal changes. Any
        /// relation between them is kept only by the code that sets them.
        /// </summary>
        public double _LockTotal = 0;
        public double LockTotal
        {
            get { return _LockTotal; }
            set { _LockTotal = value; }
        }
        public double _DesignTabsTotal = 0;
        public double DesignTabsTotal
        {
            get { return _DesignTabsTotal; }
            set { _DesignTabsTotal = value; }
        }
        public double _DesignTabsDPTotal = 0;
        public double DesignTabsDPTotal
        {
            get { return _DesignTabsDPTotal; }
            set { _DesignTabsDPTotal = value; }
        }
        public double _PartsTotal = 0;
        public double PartsTotal
        {
            get { return _PartsTotal; }
            set { _PartsTotal = value; }
        }
        public double _PartsDPTotal = 0;
        public double PartsDPTotal
        {
            get { return _PartsDPTotal; }
            set { _PartsDPTotal = value; }
        }
        public double _Subtotal = 0;
        public double Subtotal
        {
            get { return _Subtotal; }
            set { _Subtotal = value; }
        }
        public double _FreightEstimate = 0;
        public double FreightEstimate
        {
            get { return _FreightEstimate; }
            set { _FreightEstimate = value; }
        }
        public double _FreightFinal = 0;
        public double FreightFinal
        {
            get { return _FreightFinal; }
            set { _FreightFinal = value; }
        }
        public double _PurchaseTotal = 0;
        public double PurchaseTotal
        {
            get { return _PurchaseTotal; }
            set { _PurchaseTotal = value; }
        }
        public double _PurchaseDPTotal = 0;
        public double PurchaseDPTotal
        {
            get { return _PurchaseDPTotal; }
            set { _PurchaseDPTotal = value; }
        }
        public string _KCDFilename = string.Empty;
        public string KCDFilename
        {
            get { return _KCDFilename; }
            set { _KCDFilename = value; }
        }        
        /// <summary>
        /// This is the only reference-typed member of the class with no initializer. It stays null
        /// until assigned, unlike the strings and collections, which start empty. Nothing here ties
        /// these bytes to KCDFilename.
        /// </summary>
        public byte[] KCDByteArray { get; set; }

        /// <summary>
        /// This flag and the ones below start false and are independent of each other. Nothing here
        /// stops a purchase from being, for example, both a goodwill and a warranty order.
        /// </summary>
        public bool _IsGoodwillOrder = false;
        public bool IsGoodwillOrder
        {
            get { return _IsGoodwillOrder; }
            set { _IsGoodwillOrder = value; }
        }
        public bool _IsWarrantyOrder = false;
        public bool IsWarrantyOrder
        {
            get { return _IsWarrantyOrder; }
            set { _IsWarrantyOrder = value; }
        }
        public bool _PlaygroundAdventures = false;
        public bool PlaygroundAdventures
        {
            get { return _PlaygroundAdventures; }
            set { _PlaygroundAdventures = value; }
        }
        public bool _HasCustom = false;
        public bool HasCustom
        {
            get { return _HasCustom; }
            set { _HasCustom = value; }
        }
        public bool _HasThirdParty = false;
        public bool HasThirdParty
        {
            get { return _HasThirdParty; }
            set { _HasThirdParty = value; }
        }
        public bool _HasPromoCodes = false;
        public bool HasPromoCodes
        {
            get { return _HasPromoCodes; }
            set { _HasPromoCodes = value; }
        }
        /// <summary>
        /// This flag is stored apart from AwaitingPartsList. The flag can be true with an empty
        /// list, or false with entries, unless the code setting them keeps them in step.
        /// </summary>
        public bool _AwaitingParts = false;
        public bool AwaitingParts
        {
            get { return _AwaitingParts; }
            set { _AwaitingParts = value; }
        }
        /// <summary>
        /// IsBackorder is likewise independent of the BackorderItems dictionary below.
        /// </summary>
        public bool _IsBackorder = false;
        public bool IsBackorder
        {
            get { return _IsBackorder; }
            set { _IsBackorder = value; }
        }
        public string _InternalNotes = string.Empty;
        public string InternalNotes
        {
            get { return _InternalNotes; }
            set { _InternalNotes = value; }
        }
        public string _CustomerNotes = string.Empty;
        public string CustomerNotes
        {
            get { return _CustomerNotes; }
            set { _CustomerNotes = value; }
        }
        public string _Status = string.Empty;
        public string Status
        {
            get { return _Status; }
            set { _Status = value; }
        }

        /// <summary>
        /// Collections start empty, so callers can Add straight away without a null check. The
        /// setters store whatever they receive, null included, and replace the instance rather than
        /// copying into it.
        /// </summary>
        public List<PromoCodeData> _PromoCodes = new List<PromoCodeData>(); 
        public List<PromoCodeData> PromoCodes
        {
            get { return _PromoCodes; }
            set { _PromoCodes = value; }
        }
        public List<string> _AwaitingPartsList = new List<string>(); 
        public List<string> AwaitingPartsList
        {
            get { return _AwaitingPartsList; }
            set { _AwaitingPartsList = value; }
        }
        public List<PurchasesDetailExt> _Details = new List<PurchasesDetailExt>();
        /// <summary>
        /// The property is named Detail while its field is _Details, and both reach the same list.
        /// </summary>
        public List<PurchasesDetailExt> Detail
        {
            get { return _Details; }
            set { _Details = value; }
        }

        //This is a list of backordered items in this PurchaseID. The claim is that an item has already been shipped
        //Key: The part number of the parent, if there is one, else use the PartNumber
        //Value: The component data as shown on the form to be claimed as received on a previous shipment
        public Dictionary<string, List<BasicCompData>> _BackorderItems = new Dictionary<string, List<BasicCompData>>();
        /// <summary>
        /// Each key maps to a list, so several components can be grouped under one parent part
        /// number. Assigning this property swaps in the whole dictionary rather than merging.
        /// </summary>
        public Dictionary<string, List<BasicCompData>> BackorderItems
        {
            get { return _BackorderItems; }
            set { _BackorderItems = value; }
        }

        public List<PurchasesPartsExt> _Parts = new List<PurchasesPartsExt>();
        public List<PurchasesPartsExt> Parts
        {
            get { return _Parts; }
            set { _Parts = value; }
        }

        /// <summary>
        /// Delivery, install and installer data each start as a fresh default object rather than
        /// null. On a new purchase their members can be read without a null check.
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

        public PurchaseInstaller _InstallerData = new PurchaseInstaller();
        public PurchaseInstaller InstallerData
        {
            get { return _InstallerData; }
            set { _InstallerData = value; }
        }

        /// <summary>
        /// This field has no access modifier, so it is private, unlike the public fields above, and
        /// can be reached only through RevisionsList.
        /// </summary>
        List<Revisions> _RevisionsList = new List<Revisions>();
        public List<Revisions> RevisionsList
        {
            get { return _RevisionsList; }
            set { _RevisionsList = value; }
        }

        /// <summary>
        /// Keys are strings whose meaning is set by the code that fills the dictionary.
        /// Dictionary.Add throws on a repeated key while the indexer overwrites, so the filler's
        /// choice decides what a duplicate does.
        /// </summary>
        public Dictionary<string, FileAttachmentInfoExt> _FileAttachments = new Dictionary<string, FileAttachmentInfoExt>();
        public Dictionary<string, FileAttachmentInfoExt> FileAttachments
        {
            get { return _FileAttachments; }
            set { _FileAttachments = value; }
        }

        /// <summary>
        /// Starts as a default object, so a new purchase never has a null CustomerInformation
        /// unless one is assigned.
        /// </summary>
        public CustomerInformation _CustomerInformation = new CustomerInformation();
        public CustomerInformation CustomerInformation
        {
            get { return _CustomerInformation; }
            set { _CustomerInformation = value; }
        }

        //The code follower email
        public string _CCEmailName = string.Empty;
        /// <summary>
        /// CCEmailName and CCEmailAddress hold a single pair as two separate strings. CCList below
        /// can hold any number of two-string entries.
        /// </summary>
        public string CCEmailName
        {
            get { return _CCEmailName; }
            set { _CCEmailName = value; }
        }
        public string _CCEmailAddress = string.Empty;
        public string CCEmailAddress
        {
            get { return _CCEmailAddress; }
            set { _CCEmailAddress = value; }
        }

        /// <summary>
        /// The tuple elements have no names, so callers read them as Item1 and Item2. The list
        /// starts empty.
        /// </summary>
        private List<(string, string)> _CCList = new List<(string, string)>();
        public List<(string, string)> CCList
        {
            get { return _CCList; }
            set { _CCList = value; }
        }

        /// <summary>
        /// From here most backing fields are private, with _SurchargeAmount the exception. These
        /// values are reached only through their properties.
        /// </summary>
        private string _AcceptedDate = string.Empty;
        public string AcceptedDate
        {
            get { return _AcceptedDate; }
            set { _AcceptedDate = value; }
        }
        private string _AdjShipDate = string.Empty;
        public string AdjShipDate
        {
            get { return _AdjShipDate; }
            set { _AdjShipDate = value; }
        }
        /// <summary>
        /// ShipDateTime is text, not a DateTime. Unlike Date it has no parsed counterpart, and
        /// ShipDateCount is a separate stored number that nothing here increments.
        /// </summary>
        private string _ShipDateTime = string.Empty;
        public string ShipDateTime
        {
            get { return _ShipDateTime; }
            set { _ShipDateTime = value; }
        }
        private int _ShipDateCount = 0;
        public int ShipDateCount
        {
            get { return _ShipDateCount; }
            set { _ShipDateCount = value; }
        }
        private string _ShippingCompany = string.Empty;
        public string ShippingCompany
        {
            get { return _ShippingCompany; }
            set { _ShippingCompany = value; }
        }
        private string _SONumber = string.Empty;
        public string SONumber
        {
            get { return _SONumber; }
            set { _SONumber = value; }
        }

        private string _BONumber = string.Empty;
        public string BONumber
        {
            get { return _BONumber; }
            set { _BONumber = value; }
        }
        /// <summary>
        /// SurchargePercent is kept as text while SurchargeAmount is a double. Neither is computed
        /// from the other or from any total in this class.
        /// </summary>
        private string _SurchargePercent = string.Empty;
        public string SurchargePercent
        {
            get { return _SurchargePercent; }
            set { _SurchargePercent = value; }
        }
        public double _SurchargeAmount = 0;
        public double SurchargeAmount
        {
            get { return _SurchargeAmount; }
            set { _SurchargeAmount = value; }
        }
        private string _Flag = string.Empty;
        public string Flag
        {
            get { return _Flag; }
            set { _Flag = value; }
        }
        private bool _PromoBoxChecked = false;
        public bool PromoBoxChecked
        {
            get { return _PromoBoxChecked; }
            set { _PromoBoxChecked = value; }
        }
        private string _PromoBoxSelection = string.Empty;
        public string PromoBoxSelection
        {
            get { return _PromoBoxSelection; }
            set { _PromoBoxSelection = value; }
        }
        private string _FQNumber = string.Empty;
        public string FQNumber
        {
            get { return _FQNumber; }
            set { _FQNumber = value; }
        }
        /// <summary>
        /// TotalPoints, PointsAvailable, SpentPoints and PointSavings are stored independently. The
        /// class derives none of them from another and does not check, for example, that
        /// SpentPoints stays within PointsAvailable.
        /// </summary>
        private int _TotalPoints = 0;
        public int TotalPoints
        {
            get { return _TotalPoints; }
            set { _TotalPoints = value; }
        }
        private int _PointsAvailable = 0;
        public int PointsAvailable
        {
            get { return _PointsAvailable; }
            set { _PointsAvailable = value; }
        }
        private int _SpentPoints = 0;
        public int SpentPoints
        {
            get { return _SpentPoints; }
            set { _SpentPoints = value; }
        }
        private double _PointSavings = 0;
        public double PointSavings
        {
            get { return _PointSavings; }
            set { _PointSavings = value; }
        }
        /// <summary>
        /// Holds one PointsData per component Guid. It is filled by the PointItemString setter and
        /// read back by PointItemsListString, so it is the state the two share.
        /// </summary>
        private Dictionary<Guid, PointsData> _PointsDictionary = new Dictionary<Guid, PointsData>();
        public Dictionary<Guid, PointsData> PointsDictionary
        {
            get { return _PointsDictionary; }
            set { _PointsDictionary = value; }
        }
        /// <summary>
        /// Keeps the last text assigned, exactly as given. It is not regenerated when
        /// PointsDictionary is changed later.
        /// </summary>
        private string _PointItemString = string.Empty;
        public string PointItemString
        {
            get { return _PointItemString; }
            set
            {
                // Clearing first makes each assignment replace the points rather than merge with
                // them. It clears whatever dictionary PointsDictionary currently refers to,
                // including one assigned from outside.
                PointsDictionary.Clear();
                // Null or empty text skips parsing and leaves the dictionary empty, and the JSON
                // literal null also yields no list. Otherwise the text must be a JSON array of
                // PointsData. Json.NET throws on malformed JSON; by then the dictionary is already
                // cleared, while _PointItemString keeps its previous value.
                var Items = string.IsNullOrEmpty(value) ? null : Newtonsoft.Json.JsonConvert.DeserializeObject<List<PointsData>>(value);
                if (Items != null)
                {
                    foreach (var item in Items)
                    {
                        // A repeated ComponentID keeps the first item and drops later ones. For
                        // example, an array of three items where the first and third share a Guid
                        // gives a dictionary of two, while the stored text still lists all three.
                        if(!PointsDictionary.ContainsKey(item.ComponentID))
                        {
                            PointsDictionary.Add(item.ComponentID, item);
                        }
                    }
                }

                // This is reached only after parsing succeeds. The getter then returns the raw
                // text, duplicates included, not the deduplicated dictionary.
                _PointItemString = value; 
            }
        }

        /// <summary>
        /// Serializes the current dictionary values back to a JSON array. In the example above it
        /// gives two items where PointItemString gives three, and item order follows dictionary
        /// enumeration.
        /// </summary>
        public string PointItemsListString
        {
            get
            {
                // An empty dictionary gives string.Empty, not an empty JSON array. The
                // PointItemString setter also reads string.Empty as no points, so the two
                // round-trip.
                if (PointsDictionary.Count > 0)
                {
                    return Newtonsoft.Json.JsonConvert.SerializeObject(PointsDictionary.Values.ToList<PointsData>());
                }
                else
                    return string.Empty;
            }
        }        
        /// <summary>
        /// GoodwillWarranty is a single string next to the separate IsGoodwillOrder and
        /// IsWarrantyOrder flags, and nothing here keeps the three consistent.
        /// </summary>
        private string _GoodwillWarranty = string.Empty;
        public string GoodwillWarranty
        {
            get { return _GoodwillWarranty; }
            set { _GoodwillWarranty = value; }
        }
        /// <summary>
        /// Starts as a default object rather than null, like the delivery and install data above.
        /// </summary>
        private PurchasesCABData _CABData = new PurchasesCABData();
        public PurchasesCABData CABData
        {
            get { return _CABData; }
            set { _CABData = value; }
        }
    }

    
    /// <summary>
    /// A lighter summary of a purchase, with its own line records in Details and Completed, Active
    /// and Expanded flags. Many members share names with PurchasesExt, but some differ:
    /// PurchaseStatus rather than Status, GeneralNotes with no same-named member there, and
    /// OrderHold as a bool.
    /// </summary>
    public class PurchasingDashData
    {
        /// <summary>
        /// An int defaulting to -1 until set, unlike the string ID of PurchasesExt.
        /// </summary>
        private int _ID = -1;
        public int ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        private int _SortOrder = 0;
        public int SortOrder
        {
            get { return _SortOrder; }
            set { _SortOrder = value; }
        }

        private string _PDUserName = string.Empty;
        public string PDUserName
        {
            get { return _PDUserName; }
            set { _PDUserName = value; }
        }

        private string _Date = string.Empty;
        public string Date
        {
            get { return _Date; }
            set { _Date = value; }
        }

        /// <summary>
        /// Both ship dates are text. EstShipDate has no same-named member in PurchasesExt, which
        /// uses ProjectEstShipDate.
        /// </summary>
        private string _EstShipDate = string.Empty;
        public string EstShipDate
        {
            get { return _EstShipDate; }
            set { _EstShipDate = value; }
        }

        private string _AdjShipDate = string.Empty;
        public string AdjShipDate
        {
            get { return _AdjShipDate; }
            set { _AdjShipDate = value; }
        }

        private string _ProjectName = string.Empty;
        public string ProjectName
        {
            get { return _ProjectName; }
            set { _ProjectName = value; }
        }

        private string _PurchaseID = string.Empty;
        public string PurchaseID
        {
            get { return _PurchaseID; }
            set { _PurchaseID = value; }
        }

        private string _ReferencePurchaseID = string.Empty;
        public string ReferencePurchaseID
        {
            get { return _ReferencePurchaseID; }
            set { _ReferencePurchaseID = value; }
        }

        private string _SONumber = string.Empty;
        public string SONumber
        {
            get { return _SONumber; }
            set { _SONumber = value; }
        }

        private string _BONumber = string.Empty;
        public string BONumber
        {
            get { return _BONumber; }
            set { _BONumber = value; }
        }

        private string _ProjectPONum = string.Empty;
        public string ProjectPONum
        {
            get { return _ProjectPONum; }
            set { _ProjectPONum = value; }
        }

        private string _ProjectNumber = string.Empty;
        public string ProjectNumber
        {
            get { return _ProjectNumber; }
            set { _ProjectNumber = value; }
        }

        private string _CompanyName = string.Empty;
        public string CompanyName
        {
            get { return _CompanyName; }
            set { _CompanyName = value; }
        }

        private string _CompanyAbbrev = string.Empty;
        public string CompanyAbbrev
        {
            get { return _CompanyAbbrev; }
            set { _CompanyAbbrev = value; }
        }

        private string _ContactName = string.Empty;
        public string ContactName
        {
            get { return _ContactName; }
            set { _ContactName = value; }
        }

        private string _ContactPhone = string.Empty;
        public string ContactPhone
        {
            get { return _ContactPhone; }
            set { _ContactPhone = value; }
        }

        private string _ContactFax = string.Empty;
        public string ContactFax
        {
            get { return _ContactFax; }
            set { _ContactFax = value; }
        }

        private string _ContactCell = string.Empty;
        public string ContactCell
        {
            get { return _ContactCell; }
            set { _ContactCell = value; }
        }

        private string _ContactEmail = string.Empty;
        public string ContactEmail
        {
            get { return _ContactEmail; }
            set { _ContactEmail = value; }
        }

        /// <summary>
        /// These are stored counts, not computed from Details. They can differ from the Custom and
        /// ThirdParty flags on the detail records unless the filling code keeps them in step.
        /// </summary>
        private int _CustomCount = 0;
        public int CustomCount
        {
            get { return _CustomCount; }
            set { _CustomCount = value; }
        }

        private int _ThirdPartyCount = 0;
        public int ThirdPartyCount
        {
            get { return _ThirdPartyCount; }
            set { _ThirdPartyCount = value; }
        }

        private string _PurchaseStatus = string.Empty;
        public string PurchaseStatus
        {
            get { return _PurchaseStatus; }
            set { _PurchaseStatus = value; }
        }

        private string _InternalNotes = string.Empty;
        public string InternalNotes
        {
            get { return _InternalNotes; }
            set { _InternalNotes = value; }
        }

        private string _GeneralNotes = string.Empty;
        public string GeneralNotes
        {
            get { return _GeneralNotes; }
            set { _GeneralNotes = value; }
        }

        private bool _AwaitingParts = false;
        public bool AwaitingParts
        {
            get { return _AwaitingParts; }
            set { _AwaitingParts = value; }
        }

        private bool _IsBackorder = false;
        public bool IsBackorder
        {
            get { return _IsBackorder; }
            set { _IsBackorder = value; }
        }

        /// <summary>
        /// The field is _OrderHolds while the property is OrderHold. It holds a bool, where
        /// PurchasesExt uses an int.
        /// </summary>
        private bool _OrderHolds = false;
        public bool OrderHold
        {
            get { return _OrderHolds; }
            set { _OrderHolds = value; }
        }

        private string _Flag = string.Empty;
        public string Flag
        {
            get { return _Flag; }
            set { _Flag = value; }
        }
        /// <summary>
        /// Starts empty. Replacing it through the setter swaps the whole list.
        /// </summary>
        private List<PurchasingDashDetail> _Details = new List<PurchasingDashDetail>();
        public List<PurchasingDashDetail> Details
        {
            get { return _Details; }
            set { _Details = value; }
        }

        /// <summary>
        /// These three fields have no modifier, so they are private. All three start false.
        /// </summary>
        bool _Completed = false;
        public bool Completed
        {
            get { return _Completed; }
            set { _Completed = value; }
        }

        bool _Active = false;
        public bool Active
        {
            get { return _Active; }
            set { _Active = value; }
        }

        bool _Expanded = false;
        public bool Expanded
        {
            get { return _Expanded; }
            set { _Expanded = value; }
        }
    }

    /// <summary>
    /// One line of a summary record: part identity, pricing as text, and purchase, shipping and
    /// delivery state.
    /// </summary>
    public class PurchasingDashDetail
    {
        private int _ID = -1;
        public int ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        private string _PurchaseID = string.Empty;
        public string PurchaseID
        {
            get { return _PurchaseID; }
            set { _PurchaseID = value; }
        }

        private string _ParentPartID = string.Empty;
        public string ParentPartID
        {
            get { return _ParentPartID; }
            set { _ParentPartID = value; }
        }

        private string _ParentPartNum = string.Empty;
        public string ParentPartNum
        {
            get { return _ParentPartNum; }
            set { _ParentPartNum = value; }
        }

        /// <summary>
        /// The only auto-property here. Being a Guid, it starts as Guid.Empty rather than an empty
        /// string.
        /// </summary>
        public Guid CompID { get; set; }
        private string _Manufacturer = string.Empty;
        public string Manufacturer
        {
            get { return _Manufacturer; }
            set { _Manufacturer = value; }
        }

        private string _PartNumber = string.Empty;
        public string PartNumber
        {
            get { return _PartNumber; }
            set { _PartNumber = value; }
        }

        private string _CompanyAbbrev = string.Empty;
        public string CompanyAbbrev
        {
            get { return _CompanyAbbrev; }
            set { _CompanyAbbrev = value; }
        }

        private string _Description = string.Empty;
        public string Description
        {
            get { return _Description; }
            set { _Description = value; }
        }

        private List<Comp3DLookup> _ColorList = new List<Comp3DLookup>();
        public List<Comp3DLookup> ColorList
        {
            get { return _ColorList; }
            set { _ColorList = value; }
        }

        /// <summary>
        /// Qty and the price fields below are all strings, so any sum or comparison needs parsing
        /// first. For example, TotalCost is not derived from Qty and DistributorCost by this class.
        /// </summary>
        private string _Qty = string.Empty;
        public string Qty
        {
            get { return _Qty; }
            set { _Qty = value; }
        }

        private string _MSRP = string.Empty;
        public string MSRP
        {
            get { return _MSRP; }
            set { _MSRP = value; }
        }

        private string _Discount = string.Empty;
        public string Discount
        {
            get { return _Discount; }
            set { _Discount = value; }
        }

        private string _DistributorCost = string.Empty;
        public string DistributorCost
        {
            get { return _DistributorCost; }
            set { _DistributorCost = value; }
        }

        private string _TotalCost = string.Empty;
        public string TotalCost
        {
            get { return _TotalCost; }
            set { _TotalCost = value; }
        }

        private bool _ThirdParty = false;
        public bool ThirdParty
        {
            get { return _ThirdParty; }
            set { _ThirdParty = value; }
        }

        private bool _Custom = false;
        public bool Custom
        {
            get { return _Custom; }
            set { _Custom = value; }
        }

        private bool _Backordered = false;
        public bool Backordered
        {
            get { return _Backordered; }
            set { _Backordered = value; }
        }

        private string _Flag = string.Empty;
        public string Flag
        {
            get { return _Flag; }
            set { _Flag = value; }
        }

        /// <summary>
        /// Purchased, PCPONum, ShipDate, ShipsToSite and DeliveryDate are stored independently, and
        /// setting one does not change the others.
        /// </summary>
        private bool _Purchased = false;
        public bool Purchased
        {
            get { return _Purchased; }
            set { _Purchased = value; }
        }

        private string _PCPONum = string.Empty;
        public string PCPONum
        {
            get { return _PCPONum; }
            set { _PCPONum = value; }
        }

        /// <summary>
        /// ShipDate and DeliveryDate are text. Nothing here orders them or checks one against the
        /// other.
        /// </summary>
        private string _ShipDate = string.Empty;
        public string ShipDate
        {
            get { return _ShipDate; }
            set { _ShipDate = value; }
        }

        private bool _ShipsToSite = false;
        public bool ShipsToSite
        {
            get { return _ShipsToSite; }
            set { _ShipsToSite = value; }
        }

        private string _DeliveryDate = string.Empty;
        public string DeliveryDate
        {
            get { return _DeliveryDate; }
            set { _DeliveryDate = value; }
        }
    }

    //A note to add to a quote such as discount disclaimers, payment terms, etc.  User configurable from within the app
    public class QuoteNote
    {
        /// <summary>
        /// Defaults to -1 until assigned.
        /// </summary>
        private int _ID = -1;
        public int ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        private int _SortOrder = 0;
        public int SortOrder
        {
            get { return _SortOrder; }
            set { _SortOrder = value; }
        }

        private string _Note = string.Empty;
        public string Note
        {
            get { return _Note; }
            set { _Note = value; }
        }
        /// <summary>
        /// Starts true, while the Active flags of PurchasingDashData and QuoteReminderType start
        /// false, so a new note is active by default.
        /// </summary>
        private bool _Active = true;
        public bool Active
        {
            get { return _Active; }
            set { _Active = value; }
        }
    }

    /// <summary>
    /// A structure for keeping track of reminder details to notify the proper party about important information
    /// from the practice kit
    /// </summary>
    public class QuoteReminderType
    {
        /// <summary>
        /// Every member of this class is a string except Active. The ID is text here, while
        /// QuoteNote uses an int.
        /// </summary>
        private string _ID = string.Empty;
        public string ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        private string _Date = string.Empty;
        public string Date
        {
            get { return _Date; }
            set { _Date = value; }
        }

        private string _CompanyName = string.Empty;
        public string CompanyName
        {
            get { return _CompanyName; }
            set { _CompanyName = value; }
        }

        private string _AccountNum = string.Empty;
        public string AccountNum
        {
            get { return _AccountNum; }
            set { _AccountNum = value; }
        }

        private string _RepAbbrev = string.Empty;
        public string RepAbbrev
        {
            get { return _RepAbbrev; }
            set { _RepAbbrev = value; }
        }

        private string _Title = string.Empty;
        public string Title
        {
            get { return _Title; }
            set { _Title = value; }
        }

        private string _Reminder = string.Empty;
        public string Reminder
        {
            get { return _Reminder; }
            set { _Reminder = value; }
        }

        private string _Notes = string.Empty;
        public string Notes
        {
            get { return _Notes; }
            set { _Notes = value; }
        }

        /// <summary>
        /// Stored as text, not as the WPF MessageBoxImage enum, so showing it requires a conversion
        /// first.
        /// </summary>
        private string _MessageBoxImage = string.Empty;
        public string MessageBoxImage
        {
            get { return _MessageBoxImage; }
            set { _MessageBoxImage = value; }
        }

        /// <summary>
        /// Starts false, so a new reminder is inactive until set.
        /// </summary>
        private bool _Active = false;
        public bool Active
        {
            get { return _Active; }
            set { _Active = value; }
        }
    }

}
