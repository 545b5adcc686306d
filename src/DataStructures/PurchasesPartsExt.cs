/*
 * Holds one part line as public fields with pass-through properties. IDs, prices and quantity are
 * kept as strings, and only Surcharge is a double. SubPartsExt carries the line's sub-parts as a
 * list of PurchasesPartsDetailExt that starts empty. Nothing here sets a sub-part's PurchaseID or
 * ParentPartID from this line's fields. Whoever adds to SubPartsExt must fill those in, and must
 * convert between the text quantities and prices here and the int and double ones on the
 * sub-parts.
 */
using System.Collections.Generic;

namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// One part line of a purchase (or of a part request or freight quote), with its sub-parts.
    /// Prices and quantities are kept as the text the tables hold.
    /// </summary>
    public class PurchasesPartsExt
    {
        public string _ID = string.Empty;
        public string ID
        {
            get { return _ID; }
            set { _ID = value; }
        }
        public string _PurchaseID = string.Empty;
        public string PurchaseID
        {
            get { return _PurchaseID; }
            set { _PurchaseID = value; }
        }
        /// <summary>
        /// PartID, PartGUID and PartNumber are three separate texts, and no setter derives one from
        /// another.
        /// </summary>
        public string _PartID = string.Empty;
        public string PartID
        {
            get { return _PartID; }
            set { _PartID = value; }
        }
        /// <summary>
        /// PartGUID is text; the sub-part's GUID is a typed Guid, so comparing them needs a
        /// conversion.
        /// </summary>
        public string _PartGUID = string.Empty;
        public string PartGUID
        {
            get { return _PartGUID; }
            set { _PartGUID = value; }
        }
        /// <summary>
        /// ParentID and ParentPN record the parent by ID and by part number, and nothing checks
        /// that they agree.
        /// </summary>
        public string _ParentID = string.Empty;
        public string ParentID
        {
            get { return _ParentID; }
            set { _ParentID = value; }
        }
        public string _ParentPN = string.Empty;
        public string ParentPN
        {
            get { return _ParentPN; }
            set { _ParentPN = value; }
        }
        public string _PartNumber = string.Empty;
        public string PartNumber
        {
            get { return _PartNumber; }
            set { _PartNumber = value; }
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
        public string _Manufacturer = string.Empty;
        public string Manufacturer
        {
            get { return _Manufacturer; }
            set { _Manufacturer = value; }
        }
        public string _Material = string.Empty;
        public string Material
        {
            get { return _Material; }
            set { _Material = value; }
        }
        public string _Color = string.Empty;
        public string Color
        {
            get { return _Color; }
            set { _Color = value; }
        }
        /// <summary>
        /// Qty and the price fields below are text, never parsed here. Unlike PurchasesDetailExt,
        /// MSRP and Discount start empty rather than "---".
        /// </summary>
        public string _Qty = string.Empty;
        public string Qty
        {
            get { return _Qty; }
            set { _Qty = value; }
        }
        public string _MSRP = string.Empty;
        public string MSRP
        {
            get { return _MSRP; }
            set { _MSRP = value; }
        }
        public string _Discount = string.Empty;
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
        /// <summary>
        /// TotalCost is stored as given and is not recomputed from Qty or DistributorCost.
        /// </summary>
        public string _TotalCost = string.Empty;
        public string TotalCost
        {
            get { return _TotalCost; }
            set { _TotalCost = value; }
        }
        /// <summary>
        /// Surcharge is the only numeric field, starting at 0.
        /// </summary>
        public double _Surcharge = 0;
        public double Surcharge
        {
            get { return _Surcharge; }
            set { _Surcharge = value; }
        }
        /// <summary>
        /// All four flags start false and are independent of each other.
        /// </summary>
        public bool _Active = false;
        public bool Active
        {
            get { return _Active; }
            set { _Active = value; }
        }
        public bool _Custom = false;
        public bool Custom
        {
            get { return _Custom; }
            set { _Custom = value; }
        }
        public bool _ThirdParty = false;
        public bool ThirdParty
        {
            get { return _ThirdParty; }
            set { _ThirdParty = value; }
        }
        public bool _Backordered = false;
        public bool Backordered
        {
            get { return _Backordered; }
            set { _Backordered = value; }
        }
        /// <summary>
        /// The list starts empty rather than null, and its setter replaces the whole list.
        /// </summary>
        public List<PurchasesPartsDetailExt> _SubPartsExt = new List<PurchasesPartsDetailExt>();
        public List<PurchasesPartsDetailExt> SubPartsExt
        {
            get { return _SubPartsExt; }
            set { _SubPartsExt = value; }
        }
    }
}
