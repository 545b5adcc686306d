/*
 * Holds one sub-part of a part line as public fields with pass-through properties. Unlike the part
 * line in PurchasesPartsExt, quantity is an int, weight and prices are doubles starting at 0, and
 * the identifier is a Guid. The parent is recorded twice, by ParentPartID and by ParentPartNum,
 * and nothing here checks that the two agree or that they match a parent's own fields.
 */
using System;

namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// One sub-part of a purchased part (PurchasesPartsDetail), tied to its parent by ParentPartID.
    /// </summary>
    public class PurchasesPartsDetailExt
    {
        public string _ID = string.Empty;
        public string ID
        {
            get { return _ID; }
            set { _ID = value; }
        }
        /// <summary>
        /// GUID is a typed Guid here, while PurchasesPartsExt keeps PartGUID as text, so moving
        /// between the two needs a parse or ToString.
        /// </summary>
        public Guid _GUID = Guid.Empty;
        public Guid GUID
        {
            get { return _GUID; }
            set { _GUID = value; }
        }
        public string _PurchaseID = string.Empty;
        public string PurchaseID
        {
            get { return _PurchaseID; }
            set { _PurchaseID = value; }
        }
        /// <summary>
        /// These parent fields are set independently, so changing one leaves the other as it was.
        /// </summary>
        public string _ParentPartID = string.Empty;
        public string ParentPartID
        {
            get { return _ParentPartID; }
            set { _ParentPartID = value; }
        }
        public string _ParentPartNum = string.Empty;
        public string ParentPartNum
        {
            get { return _ParentPartNum; }
            set { _ParentPartNum = value; }
        }
        public string _PartNumber = string.Empty;
        public string PartNumber
        {
            get { return _PartNumber; }
            set { _PartNumber = value; }
        }
        public string _Name = string.Empty;
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        public string _Description = string.Empty;
        public string Description
        {
            get { return _Description; }
            set { _Description = value; }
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
        /// Qty is a whole number and cannot hold fractional quantities.
        /// </summary>
        public int _Qty = 0;
        public int Qty
        {
            get { return _Qty; }
            set { _Qty = value; }
        }
        public double _Weight = 0;
        public double Weight
        {
            get { return _Weight; }
            set { _Weight = value; }
        }
        /// <summary>
        /// MSRP, Discount and DistributorCost are plain numbers, and no relation between them is
        /// enforced here.
        /// </summary>
        public double _MSRP = 0;
        public double MSRP
        {
            get { return _MSRP; }
            set { _MSRP = value; }
        }
        public double _Discount = 0;
        public double Discount
        {
            get { return _Discount; }
            set { _Discount = value; }
        }
        public double _DistributorCost = 0;
        public double DistributorCost
        {
            get { return _DistributorCost; }
            set { _DistributorCost = value; }
        }
        /// <summary>
        /// TotalCost is stored rather than worked out from Qty and DistributorCost, so it changes
        /// only when it is set.
        /// </summary>
        public double _TotalCost = 0;
        public double TotalCost
        {
            get { return _TotalCost; }
            set { _TotalCost = value; }
        }
        public bool _ThirdParty = false;
        public bool ThirdParty
        {
            get { return _ThirdParty; }
            set { _ThirdParty = value; }
        }
        /// <summary>
        /// Active and ThirdParty both start false until a caller sets them.
        /// </summary>
        public bool _Active = false;
        public bool Active
        {
            get { return _Active; }
            set { _Active = value; }
        }
    }
}
