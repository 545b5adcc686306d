/*
 * Carries one parts request: its request and quote numbers, customer and sales fields, its part
 * lines, two shipping objects and two attachment dictionaries. Each value sits in a public field
 * that its property reads and writes directly, so writing the field or the property changes the
 * same storage. The only computed member is DateTime, which converts the Date text each time it is
 * read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SQLTables;

namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// One parts request/quote (PartRequests) with its parts, site and ship-to data and files.
    /// DateTime is read from Date on every read.
    /// </summary>
    public class PartRequestRecordExt
    {
        /// <summary>
        /// ID starts at -1 rather than 0, so a fresh record holds -1 until something assigns an ID.
        /// </summary>
        public int _ID = -1;
        public int ID
        {
            get { return _ID; }
            set { _ID = value; }
        }
        public string _PRNumber = string.Empty;
        public string PRNumber
        {
            get { return _PRNumber; }
            set { _PRNumber = value; }
        }
        public string _PQNumber = string.Empty;
        public string PQNumber
        {
            get { return _PQNumber; }
            set { _PQNumber = value; }
        }
        public string _Status = string.Empty;
        public string Status
        {
            get { return _Status; }
            set { _Status = value; }
        }
        public string _ProjectName = string.Empty;
        public string ProjectName
        {
            get { return _ProjectName; }
            set { _ProjectName = value; }
        }
        /// <summary>
        /// Date is stored as text; the DateTime property below is the only place it is turned into
        /// a DateTime value.
        /// </summary>
        public string _Date = string.Empty;
        public string Date
        {
            get { return _Date; }
            set { _Date = value; }
        }
        /// <summary>
        /// Date parsed on every read and never stored; an empty Date gives default(DateTime).
        /// </summary>
        public DateTime DateTime
        {
            get
            {
                // Only the exact empty string takes the default branch; any other text, including
                // whitespace, is handed to the converter as it is. For example, Date "" returns
                // new DateTime(), which equals DateTime.MinValue.
                if (Date != string.Empty)
                    return StringHelper.Strings.ConvertStringToDateTime(Date);
                else
                    return new DateTime();
            }
        }
        public string _CompanyName = string.Empty;
        public string CompanyName
        {
            get { return _CompanyName; }
            set { _CompanyName = value; }
        }
        public string _CompanyAbbrev = string.Empty;
        public string CompanyAbbrev
        {
            get { return _CompanyAbbrev; }
            set { _CompanyAbbrev = value; }
        }
        public string _CompanyAccountNum = string.Empty;
        public string CompanyAccountNum
        {
            get { return _CompanyAccountNum; }
            set { _CompanyAccountNum = value; }
        }
        public string _ContactID = string.Empty;
        public string ContactID
        {
            get { return _ContactID; }
            set { _ContactID = value; }
        }
        public string _StateTerritory = string.Empty;
        public string StateTerritory
        {
            get { return _StateTerritory; }
            set { _StateTerritory = value; }
        }
        /// <summary>
        /// ExistingPG starts false, so a record that never sets it reads as false.
        /// </summary>
        public bool _ExistingPG = false;
        public bool ExistingPG
        {
            get { return _ExistingPG; }
            set { _ExistingPG = value; }
        }
        public string _YearOrdered = string.Empty;
        public string YearOrdered
        {
            get { return _YearOrdered; }
            set { _YearOrdered = value; }
        }
        public string _SystemType = string.Empty;
        public string SystemType
        {
            get { return _SystemType; }
            set { _SystemType = value; }
        }
        public string _ReqReason = string.Empty;
        public string ReqReason
        {
            get { return _ReqReason; }
            set { _ReqReason = value; }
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
        public string _Notes = string.Empty;
        public string Notes
        {
            get { return _Notes; }
            set { _Notes = value; }
        }
        /// <summary>
        /// Starts as an empty list, so parts can be added to a fresh record at once; the setter
        /// replaces the whole list and accepts any value, null included.
        /// </summary>
        public List<PurchasesPartsExt> _PurchasesPartsList = new List<PurchasesPartsExt>();
        public List<PurchasesPartsExt> PurchasesPartsList
        {
            get { return _PurchasesPartsList; }
            set { _PurchasesPartsList = value; }
        }
        /// <summary>
        /// SiteData and ShippingDataExt are two separate objects, each created new with the record;
        /// this class does not copy values between them.
        /// </summary>
        public Shipping _SiteData = new Shipping();
        public Shipping SiteData
        {
            get { return _SiteData; }
            set { _SiteData = value; }
        }
        public ShippingExt _ShippingDataExt = new ShippingExt();
        public ShippingExt ShippingDataExt
        {
            get { return _ShippingDataExt; }
            set { _ShippingDataExt = value; }
        }
        /// <summary>
        /// Both attachment maps start empty and use the default string comparer, so keys are
        /// case-sensitive; Add with a key already present throws, while the indexer replaces the
        /// earlier entry.
        /// </summary>
        public Dictionary<string, FileInfo> _AttachedFilesList = new Dictionary<string, FileInfo>();
        public Dictionary<string, FileInfo> AttachedFilesList
        {
            get { return _AttachedFilesList; }
            set { _AttachedFilesList = value; }
        }
        /// <summary>
        /// Holds attachment info objects under their own string keys; nothing here keeps these keys
        /// in step with AttachedFilesList.
        /// </summary>
        public Dictionary<string, FileAttachmentInfoExt> _FileAttachmentsDictionary = new Dictionary<string, FileAttachmentInfoExt>();
        public Dictionary<string, FileAttachmentInfoExt> FileAttachmentsDictionary
        {
            get { return _FileAttachmentsDictionary; }
            set { _FileAttachmentsDictionary = value; }
        }
    }
}
