/*
 * Holds the catalog attributes of one component as a plain mutable object: identity and file
 * strings, pricing and physical measures, flags, age settings and a dictionary of mating rules.
 * Nothing here computes or validates, and every setter stores its value as given, including null.
 * Fields with explicit backing start with non-null defaults such as empty strings, zeros, "None",
 * "1" and "Yes". The auto-properties start as null strings, false or zero, so code reading a new
 * instance has to handle both kinds of default.
 */
using System;
using System.Collections.Generic;

namespace PurchaseManager.DataStructures
{
    public class ComponentData
    {
        private string _ID = string.Empty;
        private string _Filter = string.Empty;
        private string _FileName = string.Empty;
        /// <summary>
        /// The getter hands out this same list, so a caller that adds to it changes this component
        /// directly. The setter replaces the list wholesale and will store null.
        /// </summary>
        private List<string> _AllowedAttachments = new List<string>();
        private string _AttachmentFilename = string.Empty;
        private string _LeadTime = string.Empty;
        /// <summary>
        /// Theme starts as "None" and Revision as "1" rather than as empty strings, so a component
        /// that is never configured still carries these values.
        /// </summary>
        private string _Theme = "None";
        private string _Revision = "1";
        private string _Manufacturer = string.Empty;
        private string _EventType = string.Empty;
        private string _GroundType = string.Empty;
        private AgeAppropriateData _AgeSettings = new AgeAppropriateData();
        /// <summary>
        /// Keys use the default string comparer, so lookups are ordinal and case-sensitive. Calling
        /// Add with an existing key throws, while the indexer overwrites the earlier rule.
        /// </summary>
        private Dictionary<string, MatingRule> _MatesWith = new Dictionary<string, MatingRule>();
        private bool _Discontinue = false;
        private double _Price = 0.0;
        private double _Discount = 0.0;
        private double _Freight = 0.0;
        private double _Weight = 0.0;
        private double _ChildCapacity = 0.0;
        private double _FallHeight = 0.0;
        private bool _CanModify = false;
        private bool _CanBeModified = false;
        private int _DefaultHeight = 0;
        private double _Surcharge = 0.0;
        /// <summary>
        /// Active is held as text starting at "Yes" rather than as a bool, so any string can be
        /// stored in it.
        /// </summary>
        private string _Active = "Yes";
        /// <summary>
        /// Gives each new component its own empty mating dictionary and age settings object, so no
        /// two instances share these mutable members.
        /// </summary>
        public ComponentData()
        {
            MatesWith = new Dictionary<string, MatingRule>();
            AgeSettings = new AgeAppropriateData();
        }

        public string ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        /// <summary>
        /// Name, like the other auto-implemented string properties, starts as null rather than
        /// empty.
        /// </summary>
        public string Name { get; set; }

        public string Filter
        {
            get { return _Filter; }
            set { _Filter = value; }
        }

        public string FileName
        {
            get { return _FileName; }
            set { _FileName = value; }
        }

        public string Partnumber { get; set; }

        public string Family { get; set; }

        public string Category { get; set; }

        public List<string> AllowedAttachments
        {
            get { return _AllowedAttachments; }
            set { _AllowedAttachments = value; }
        }

        public string AttachmentFilename
        {
            get { return _AttachmentFilename; }
            set { _AttachmentFilename = value; }
        }

        public string Description { get; set; }

        public string LeadTime
        {
            get { return _LeadTime; }
            set { _LeadTime = value; }
        }

        public string Theme
        {
            get { return _Theme; }
            set { _Theme = value; }
        }

        public string Revision
        {
            get { return _Revision; }
            set { _Revision = value; }
        }

        public string Manufacturer
        {
            get { return _Manufacturer; }
            set { _Manufacturer = value; }
        }

        public string RevDescription { get; set; }

        public string TopViewText { get; set; }

        public string EventType
        {
            get { return _EventType; }
            set { _EventType = value; }
        }

        public string GroundType
        {
            get { return _GroundType; }
            set { _GroundType = value; }
        }

        public AgeAppropriateData AgeSettings
        {
            get { return _AgeSettings; }
            set { _AgeSettings = value; }
        }

        public Dictionary<string, MatingRule> MatesWith
        {
            get { return _MatesWith; }
            set { _MatesWith = value; }
        }

        public string Obsolete { get; set; }

        public string Development { get; set; }

        public string Pending { get; set; }

        public string PendingTop { get; set; }

        /// <summary>
        /// Discontinue is a bool, while Obsolete, Development and Pending are strings. None of them
        /// is checked against another here.
        /// </summary>
        public bool Discontinue
        {
            get { return _Discontinue; }
            set { _Discontinue = value; }
        }

        /// <summary>
        /// Increment starts at 0 as an auto-property and accepts any int, negatives included.
        /// </summary>
        public int Increment { get; set; }

        public string Size { get; set; }

        /// <summary>
        /// Price, Discount, Freight, Weight and Surcharge are doubles starting at 0.0, with no
        /// rounding or range check. Negative values are accepted, and sums carry binary
        /// floating-point error; for example, 0.1 + 0.2 gives 0.30000000000000004.
        /// </summary>
        public double Price
        {
            get { return _Price; }
            set { _Price = value; }
        }

        public double Discount
        {
            get { return _Discount; }
            set { _Discount = value; }
        }

        public double Freight
        {
            get { return _Freight; }
            set { _Freight = value; }
        }

        public double Weight
        {
            get { return _Weight; }
            set { _Weight = value; }
        }

        public double ChildCapacity
        {
            get { return _ChildCapacity; }
            set { _ChildCapacity = value; }
        }

        public double FallHeight
        {
            get { return _FallHeight; }
            set { _FallHeight = value; }
        }

        /// <summary>
        /// RequiredPostHeight is a double, while DefaultHeight is an int, so whole-number heights
        /// and fractional heights are kept in different types.
        /// </summary>
        public double RequiredPostHeight { get; set; }

        public bool CanModify
        {
            get { return _CanModify; }
            set { _CanModify = value; }
        }

        public bool CanBeModified
        {
            get { return _CanBeModified; }
            set { _CanBeModified = value; }
        }

        public int DefaultHeight
        {
            get { return _DefaultHeight; }
            set { _DefaultHeight = value; }
        }

        public string SystemType { get; set; }

        public string ZoneStandard { get; set; }

        public string CompOrg { get; set; }

        public string CompStd { get; set; }

        /// <summary>
        /// CompDate is stored as free text, not as a DateTime, so no parsing or format check
        /// happens when it is set.
        /// </summary>
        public string CompDate { get; set; }

        public bool OmitFromTreeView { get; set; }

        public bool PostCap { get; set; }

        public string MountingType { get; set; }

        public bool PostCapsRequired { get; set; }

        public double Surcharge
        {
            get { return _Surcharge; }
            set { _Surcharge = value; }
        }

        public string Active
        {
            get { return _Active; }
            set { _Active = value; }
        }
    }
}
