using PurchaseManager.DataStructures;
using System;
using System.Collections.Generic;

namespace PlayDesignerData
{
    /// <summary>
    /// The bill of materials of one design tab: its parts, the specification links of each part
    /// number, the tab's total, its price overrides and a locked price with its date.
    /// </summary>
    public class BOMData
    {
        #region Properties
        public String StructureNumber
        {
            get { return _StructureNumber; }
            set { _StructureNumber = value; }
        }
        public String SystemType
        {
            get { return _SystemType; }
            set { _SystemType = value; }
        }
        public String ProductType
        {
            get { return _ProductType; }
            set { _ProductType = value; }
        }
        /// <summary>
        /// Whether points are counted for the tab (structures only).
        /// </summary>
        public Boolean CalcPoints
        {
            get { return _CalcPoints; }
            set { _CalcPoints = value; }
        }
        public List<BOMPart> BOMPartsList
        {
            get { return _BOMPartsList; }
            set { _BOMPartsList = value; }
        }
        /// <summary>
        /// Part number -> the specification assembly numbers linked to it.
        /// </summary>
        public Dictionary<String, List<String>> BOMColumnLinksDictionary
        {
            get { return _BOMColumnLinksDictionary; }
            set { _BOMColumnLinksDictionary = value; }
        }
        public Double TotalPrice
        {
            get { return _TotalPrice; }
            set { _TotalPrice = value; }
        }
        public Double PriceOverrides
        {
            get { return _PriceOverrides; }
            set { _PriceOverrides = value; }
        }
        public Double LockPrice
        {
            get { return _LockPrice; }
            set { _LockPrice = value; }
        }
        /// <summary>
        /// The date and time the price was locked, as text (date, a space, then the time).
        /// </summary>
        public String LockDate
        {
            get { return _LockDate; }
            set { _LockDate = value; }
        }
        #endregion

        #region Fields
        private String _StructureNumber = string.Empty;
        private String _SystemType = string.Empty;
        private String _ProductType = string.Empty;
        private Boolean _CalcPoints = false;
        private List<BOMPart> _BOMPartsList = new List<BOMPart>();
        private Dictionary<String, List<String>> _BOMColumnLinksDictionary = new Dictionary<String, List<String>>();
        private Double _TotalPrice = 0D;
        private Double _PriceOverrides = 0D;
        private Double _LockPrice = 0D;
        private String _LockDate = string.Empty;
        #endregion
    }
}
