/*
 * Holds one detail line of a purchase, mostly as public string fields with pass-through
 * properties. It also carries flags, lists of custom and third-party item names, an XElement, and
 * a dictionary of BasicCompData keyed by file name. Components come in through the
 * ComponentsString setter, which clears and refills ComponentsDictionary. They go out through
 * ComponentsListString, which writes the dictionary's values as JSON with Newtonsoft.Json. Price
 * is worked out from MSRP on each read, so it always follows whatever text MSRP holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Newtonsoft.Json;

namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// One design-tab line of a purchase (PurchasesDetail). Prices and quantities are kept as the
    /// text the table holds; ComponentsString is the stored form of ComponentsDictionary.
    /// </summary>
    public class PurchasesDetailExt
    {
        public string _ID = string.Empty;
        public string ID
        {
            get { return _ID; }
            set { _ID = value; }
        }
        public string _DetailID = string.Empty;
        public string DetailID
        {
            get { return _DetailID; }
            set { _DetailID = value; }
        }
        public string _PurchaseID = string.Empty;
        public string PurchaseID
        {
            get { return _PurchaseID; }
            set { _PurchaseID = value; }
        }
        public string _RepAbbrev = string.Empty;
        public string RepAbbrev
        {
            get { return _RepAbbrev; }
            set { _RepAbbrev = value; }
        }
        public string _PartNumber = string.Empty;
        public string PartNumber
        {
            get { return _PartNumber; }
            set { _PartNumber = value; }
        }
        public string _Header = string.Empty;
        public string Header
        {
            get { return _Header; }
            set { _Header = value; }
        }
        public string _PromoCode = string.Empty;
        public string PromoCode
        {
            get { return _PromoCode; }
            set { _PromoCode = value; }
        }
        public string _PromoDiscount = string.Empty;
        public string PromoDiscount
        {
            get { return _PromoDiscount; }
            set { _PromoDiscount = value; }
        }
        public string _Description = string.Empty;
        public string Description
        {
            get { return _Description; }
            set { _Description = value; }
        }
        public string _Note = string.Empty;
        public string Note
        {
            get { return _Note; }
            set { _Note = value; }
        }
        /// <summary>
        /// Qty is text, so nothing here checks that it is a number.
        /// </summary>
        public string _Qty = string.Empty;
        public string Qty
        {
            get { return _Qty; }
            set { _Qty = value; }
        }
        /// <summary>
        /// "---" until a price is set: the documents and back-orders read "---" as no price.
        /// </summary>
        public string _MSRP = "---";
        public string MSRP
        {
            get { return _MSRP; }
            set { _MSRP = value; }
        }
        /// <summary>
        /// Discount starts as "---" like MSRP, while DistributorCost and TotalCost start as empty
        /// strings.
        /// </summary>
        public string _Discount = "---";
        public string Discount
        {
            get { return _Discount; }
            set { _Discount = value; }
        }
        public string _DistributorCost = string.Empty;
        public string DistributorCost
        {
            get { return _DistributorCost; }
            set { _DistributorCost = value; }
        }
        public string _TotalCost = string.Empty;
        public string TotalCost
        {
            get { return _TotalCost; }
            set { _TotalCost = value; }
        }
        /// <summary>
        /// MSRP as a number ("$1,234.50" gives 1234.5), read from MSRP on every read.
        /// </summary>
        public double Price
        {
            get { return StringHelper.Numbers.GetDoubleFromCurrency(MSRP); }
        }
        /// <summary>
        /// Surcharge is a double starting at 0, unlike the text price fields around it.
        /// </summary>
        public double _Surcharge = 0;
        public double Surcharge
        {
            get { return _Surcharge; }
            set { _Surcharge = value; }
        }
        /// <summary>
        /// The Has flags are set on their own: nothing here keeps HasCustomItems in step with
        /// CustomItemsList, or HasThirdPartyItems with ThirdPartyList.
        /// </summary>
        public bool _HasCustomItems = false;
        public bool HasCustomItems
        {
            get { return _HasCustomItems; }
            set { _HasCustomItems = value; }
        }
        public bool _HasThirdPartyItems = false;
        public bool HasThirdPartyItems
        {
            get { return _HasThirdPartyItems; }
            set { _HasThirdPartyItems = value; }
        }
        /// <summary>
        /// HasBackorder and Backordered are two independent flags, and neither setter changes the
        /// other.
        /// </summary>
        public bool _HasBackorder = false;
        public bool HasBackorder
        {
            get { return _HasBackorder; }
            set { _HasBackorder = value; }
        }
        public bool _Backordered = false;
        public bool Backordered
        {
            get { return _Backordered; }
            set { _Backordered = value; }
        }
        public string _ProductType = string.Empty;
        public string ProductType
        {
            get { return _ProductType; }
            set { _ProductType = value; }
        }
        public string _MountingType = string.Empty;
        public string MountingType
        {
            get { return _MountingType; }
            set { _MountingType = value; }
        }
        public string _SMInfo = string.Empty;
        public string SMInfo
        {
            get { return _SMInfo; }
            set { _SMInfo = value; }
        }
        public string _AgeRange = string.Empty;
        public string AgeRange
        {
            get { return _AgeRange; }
            set { _AgeRange = value; }
        }
        public string _PostMaterial = string.Empty;
        public string PostMaterial
        {
            get { return _PostMaterial; }
            set { _PostMaterial = value; }
        }
        public string _UseZone = string.Empty;
        public string UseZone
        {
            get { return _UseZone; }
            set { _UseZone = value; }
        }
        public string _Image = string.Empty;
        public string Image
        {
            get { return _Image; }
            set { _Image = value; }
        }
        /// <summary>
        /// Unlike the lists and the dictionary, xElement starts as null, so readers must check it
        /// before use.
        /// </summary>
        public XElement _xElement = null;
        public XElement xElement
        {
            get { return _xElement; }
            set { _xElement = value; }
        }
        /// <summary>
        /// The lists and the dictionary start empty, not null. Their setters replace the whole
        /// object rather than copying into it.
        /// </summary>
        public List<string> _CustomItemsList = new List<string>();
        public List<string> CustomItemsList
        {
            get { return _CustomItemsList; }
            set { _CustomItemsList = value; }
        }
        public List<string> _ThirdPartyList = new List<string>();
        public List<string> ThirdPartyList
        {
            get { return _ThirdPartyList; }
            set { _ThirdPartyList = value; }
        }
        public Dictionary<string, BasicCompData> _ComponentsDictionary = new Dictionary<string, BasicCompData>();
        public Dictionary<string, BasicCompData> ComponentsDictionary
        {
            get { return _ComponentsDictionary; }
            set { _ComponentsDictionary = value; }
        }
        /// <summary>
        /// The Components column as last assigned. Assigning it rebuilds ComponentsDictionary:
        /// text holding both '^' and '#' is the old "file#qty^retail|..." form, anything else is
        /// the JSON list of BasicCompData. Empty text leaves the dictionary empty.
        /// </summary>
        public string _ComponentsString = string.Empty;
        public string ComponentsString
        {
            get { return _ComponentsString; }
            set
            {
                // Clearing comes first, so an assignment replaces every component instead of
                // adding to the existing ones. Because it clears whatever dictionary
                // ComponentsDictionary currently refers to, a dictionary handed in through that
                // setter is emptied too.
                ComponentsDictionary.Clear();
                if (!string.IsNullOrEmpty(value))
                {
                    if (value.Contains("^") && value.Contains("#")) // old style
                    {
                        // For "a.skp#2^150.5|b.skp#1^30", each '|' piece splits at '#' into a file
                        // name and "qty^retail", then splits at '^'. That gives a.skp with Qty 2
                        // and Retail 150.5, and b.skp with Qty 1 and Retail 30.
                        foreach (string item in value.Split('|'))
                        {
                            List<string> fileAndValues = item.Split('#').ToList();
                            // Any piece without a '#', or whose second part has no '^', makes the
                            // [1] index throw. An empty piece, such as the one after a trailing
                            // '|', fails the same way.
                            List<string> qtyAndRetail = fileAndValues[1].Split('^').ToList();

                            BasicCompData bcd = new BasicCompData()
                            {
                                Filename = fileAndValues[0].Trim(),
                                Qty = Convert.ToDouble(qtyAndRetail[0].Trim()),
                                Retail = Convert.ToDouble(qtyAndRetail[1].Trim())
                            };
                            // When a file name repeats, the first entry is kept and later ones are
                            // dropped, not summed.
                            if (!ComponentsDictionary.ContainsKey(bcd.Filename))
                                ComponentsDictionary.Add(bcd.Filename, bcd);
                        }
                    }
                    else // new style
                    {
                        // Each object in the JSON array maps onto a BasicCompData. If the text is
                        // "null", the result is null and the dictionary stays empty.
                        var items = JsonConvert.DeserializeObject<List<BasicCompData>>(value);
                        if (items != null)
                        {
                            foreach (BasicCompData bcd in items)
                            {
                                // Each item needs a Filename, because a null key makes ContainsKey
                                // throw. Repeated names keep the first item.
                                if (!ComponentsDictionary.ContainsKey(bcd.Filename))
                                    ComponentsDictionary.Add(bcd.Filename, bcd);
                            }
                        }
                    }
                }
                // The text is stored only after parsing succeeds. If parsing throws, the old
                // string remains while the dictionary holds only the items added before the
                // failure.
                _ComponentsString = value;
            }
        }

        /// <summary>
        /// ComponentsDictionary written in the JSON style on every read; empty when there are no
        /// components.
        /// </summary>
        public string ComponentsListString
        {
            get
            {
                // Only the values are written, as a JSON array, so this output reads back through
                // the JSON branch of ComponentsString. Old-style input therefore comes back out as
                // JSON.
                if (ComponentsDictionary.Count > 0)
                    return JsonConvert.SerializeObject(ComponentsDictionary.Values.ToList());
                else
                    return string.Empty;
            }
        }
    }
}
