/*
 * Carries one freight request and its quote as a mutable record: identifying numbers, the ordering
 * company and contact, carrier and destination territory, three money amounts, notes and status,
 * plus the parts, freight items, shipping data and design tabs attached to it. Every value sits in
 * a public field with a matching public property that only reads or writes that field, so code may
 * use either and nothing is validated on the way. Text fields start empty, numbers start at zero,
 * ID starts at -1, and each collection and the Shipping object start as a fresh empty instance, so
 * a new record holds no null until a caller assigns one. The one computed member, DateTime, is
 * rebuilt from the Date text each time it is read.
 */
using System;
using System.Collections.Generic;
using SQLTables;

namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// One freight request/quote (FreightQuotes) with its parts, ship-to data and design tabs.
    /// DateTime is read from Date on every read.
    /// </summary>
    public class FreightQuoteRecordExt
    {
        /// <summary>
        /// Starts at -1 rather than 0; nothing in this class changes it until a caller sets ID.
        /// </summary>
        public int _ID = -1;
        public int ID
        {
            get { return _ID; }
            set { _ID = value; }
        }
        public string _FRNumber = string.Empty;
        public string FRNumber
        {
            get { return _FRNumber; }
            set { _FRNumber = value; }
        }
        public string _FQNumber = string.Empty;
        public string FQNumber
        {
            get { return _FQNumber; }
            set { _FQNumber = value; }
        }
        public string _PurchaseID = string.Empty;
        public string PurchaseID
        {
            get { return _PurchaseID; }
            set { _PurchaseID = value; }
        }
        public string _OrderID = string.Empty;
        public string OrderID
        {
            get { return _OrderID; }
            set { _OrderID = value; }
        }
        public string _ProjectName = string.Empty;
        public string ProjectName
        {
            get { return _ProjectName; }
            set { _ProjectName = value; }
        }
        /// <summary>
        /// Held as text; DateTime parses it on demand, so changing Date changes what DateTime
        /// returns on the next read.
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
                // Only the exact empty string takes the default branch; text of spaces or any
                // other content goes to the converter, so the result for unreadable text depends
                // on ConvertStringToDateTime.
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
        public string _ContactFirstName = string.Empty;
        public string ContactFirstName
        {
            get { return _ContactFirstName; }
            set { _ContactFirstName = value; }
        }
        public string _ContactLastName = string.Empty;
        public string ContactLastName
        {
            get { return _ContactLastName; }
            set { _ContactLastName = value; }
        }
        public string _ContactEmail = string.Empty;
        public string ContactEmail
        {
            get { return _ContactEmail; }
            set { _ContactEmail = value; }
        }
        public string _Carrier = string.Empty;
        public string Carrier
        {
            get { return _Carrier; }
            set { _Carrier = value; }
        }
        public string _StateTerritory = string.Empty;
        public string StateTerritory
        {
            get { return _StateTerritory; }
            set { _StateTerritory = value; }
        }
        /// <summary>
        /// The three amounts are separate values and none is derived from another here, so setting
        /// FQAmount leaves OrderAmount and FinalFreight as they were.
        /// </summary>
        public double _OrderAmount = 0;
        public double OrderAmount
        {
            get { return _OrderAmount; }
            set { _OrderAmount = value; }
        }
        public double _FQAmount = 0;
        public double FQAmount
        {
            get { return _FQAmount; }
            set { _FQAmount = value; }
        }
        public double _FinalFreight = 0;
        public double FinalFreight
        {
            get { return _FinalFreight; }
            set { _FinalFreight = value; }
        }
        public string _Notes = string.Empty;
        public string Notes
        {
            get { return _Notes; }
            set { _Notes = value; }
        }
        public string _FQNotes = string.Empty;
        public string FQNotes
        {
            get { return _FQNotes; }
            set { _FQNotes = value; }
        }
        public string _FQStatus = string.Empty;
        public string FQStatus
        {
            get { return _FQStatus; }
            set { _FQStatus = value; }
        }
        /// <summary>
        /// The property setter swaps the whole list and accepts null, after which reading the list
        /// gives null.
        /// </summary>
        public List<PurchasesPartsExt> _PurchasesPartsList = new List<PurchasesPartsExt>();
        public List<PurchasesPartsExt> PurchasesPartsList
        {
            get { return _PurchasesPartsList; }
            set { _PurchasesPartsList = value; }
        }
        public List<ListItemDetail> _FreightItems = new List<ListItemDetail>();
        public List<ListItemDetail> FreightItems
        {
            get { return _FreightItems; }
            set { _FreightItems = value; }
        }
        /// <summary>
        /// Starts as a new Shipping object, so ShippingData can be read and its members set on a
        /// fresh record without a null check.
        /// </summary>
        public Shipping _ShippingData = new Shipping();
        public Shipping ShippingData
        {
            get { return _ShippingData; }
            set { _ShippingData = value; }
        }
        /// <summary>
        /// DesignTabInfoList and DesignTabDictionary are filled independently; adding to one does
        /// not add to the other, so code that relies on both has to update both.
        /// </summary>
        public List<DesignTabInformation> _DesignTabInfoList = new List<DesignTabInformation>();
        public List<DesignTabInformation> DesignTabInfoList
        {
            get { return _DesignTabInfoList; }
            set { _DesignTabInfoList = value; }
        }
        public Dictionary<string, DesignTabInformation> _DesignTabDictionary = new Dictionary<string, DesignTabInformation>();
        public Dictionary<string, DesignTabInformation> DesignTabDictionary
        {
            get { return _DesignTabDictionary; }
            set { _DesignTabDictionary = value; }
        }
    }
}
