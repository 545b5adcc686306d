/*
 * Holds the values entered for one design tab as a mutable record, plus a DesignTabDataCounts
 * object that extends DesignTabCounts with pricing, surcharge, bill-of-materials and surface-mount
 * data. Every backing field starts at a non-null default (empty strings, ID -1, Price 0, fresh
 * empty collections), except ThumbnailByteArray and the key property, which start null. No setter
 * validates or copies its value, so callers share any list or dictionary they assign. Clone builds
 * a new tab record from the descriptive text fields only.
 */
using PlayDesignerData;
using System;
using System.Collections.Generic;
using System.Windows;

namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// This object is used to store all of the data that is pertinent to the design of each design tab.
    /// </summary>
    public class DesignTabData
    {
        #region Properties
        /// <summary>
        /// Starts at -1, and a Clone result also carries -1 because Clone does not copy it.
        /// </summary>
        public int ID
        {
            get { return _ID; }
            set { _ID = value; }
        }
        public String DictionaryKey
        {
            get { return _DictionaryKey; }
            set { _DictionaryKey = value; }
        }
        public String ProposalNum
        {
            get { return _ProposalNum; }
            set { _ProposalNum = value; }
        }
        public String PDVersion
        {
            get { return _PDVersion; }
            set { _PDVersion = value; }
        }
        public String KCDFilename
        {
            get { return _KCDFilename; }
            set { _KCDFilename = value; }
        }
        public String StructureNumber
        {
            get { return _StructureNumber; }
            set { _StructureNumber = value; }
        }
        public String StructureName
        {
            get { return _StructureName; }
            set { _StructureName = value; }
        }
        public String SystemType
        {
            get { return _SystemType; }
            set { _SystemType = value; }
        }
        public String PostMaterial
        {
            get { return _PostMaterial; }
            set { _PostMaterial = value; }
        }
        public String AgeRange
        {
            get { return _AgeRange; }
            set { _AgeRange = value; }
        }
        public String ColorScheme
        {
            get { return _ColorScheme; }
            set { _ColorScheme = value; }
        }
        public String InstallationType
        {
            get { return _InstallationType; }
            set { _InstallationType = value; }
        }
        public String UseZoneWidth
        {
            get { return _UseZoneWidth; }
            set { _UseZoneWidth = value; }
        }
        public String UseZoneLength
        {
            get { return _UseZoneLength; }
            set { _UseZoneLength = value; }
        }
        public String Budget
        {
            get { return _Budget; }
            set { _Budget = value; }
        }
        public String SurfacingType
        {
            get { return _SurfacingType; }
            set { _SurfacingType = value; }
        }
        public String SurfacingDepth
        {
            get { return _SurfacingDepth; }
            set { _SurfacingDepth = value; }
        }
        /// <summary>
        /// Stored as a double, unlike Budget and the use-zone sizes, which are kept as text; it
        /// starts at 0.
        /// </summary>
        public double Price
        {
            get { return _Price; }
            set { _Price = value; }
        }
        /// <summary>
        /// The setter stores the given reference as is, so assigning null replaces the instance
        /// created by the field initializer, and later reads then return null.
        /// </summary>
        public DesignTabDataCounts DT_Counts
        {
            get { return _DT_Counts; }
            set { _DT_Counts = value; }
        }
        /// <summary>
        /// Auto-property with no initializer, so it is null until set, unlike the string properties
        /// that default to String.Empty.
        /// </summary>
        public byte[] ThumbnailByteArray { get; set; }
        public String Image
        {
            get { return _Image; }
            set { _Image = value; }
        }
        public String Notes
        {
            get { return _Notes; }
            set { _Notes = value; }
        }
        #endregion

        #region Fields
        private int _ID = -1;
        private String _DictionaryKey = String.Empty;
        private String _ProposalNum = String.Empty;
        private String _PDVersion = String.Empty;
        private String _KCDFilename = String.Empty;
        private String _StructureNumber = String.Empty;
        private String _StructureName = String.Empty;
        private String _SystemType = String.Empty;
        private String _PostMaterial = String.Empty;
        private String _AgeRange = String.Empty;
        private String _ColorScheme = String.Empty;
        private String _InstallationType = String.Empty;
        private String _UseZoneWidth = String.Empty;
        private String _UseZoneLength = String.Empty;
        private String _Budget = String.Empty;
        private String _SurfacingType = String.Empty;
        private String _SurfacingDepth = String.Empty;
        private double _Price = 0D;
        /// <summary>
        /// Created with the object so that DT_Counts can be used on a freshly constructed record
        /// without a null check.
        /// </summary>
        private DesignTabDataCounts _DT_Counts = new DesignTabDataCounts();
        private string _Image = String.Empty;
        private string _Notes = String.Empty;
        #endregion

        #region Constructors
        public DesignTabData()
        {
        }
        #endregion

        #region Methods
        /// <summary>
        /// Builds a new record through an object initializer, copying the proposal number, version,
        /// file name, structure, option, size, budget, surfacing and notes text. ID, DictionaryKey,
        /// Price, DT_Counts, ThumbnailByteArray and Image keep the new object's defaults, so the
        /// copy has ID -1, an empty key, Price 0, a null thumbnail and its own empty counts object.
        /// Because strings are immutable, sharing the copied string references keeps the two
        /// records independent.
        /// </summary>
        public DesignTabData Clone()
        {
            return new DesignTabData()
            {
                ProposalNum = this._ProposalNum,
                PDVersion = this._PDVersion,
                KCDFilename = this._KCDFilename,
                StructureNumber = this._StructureNumber,
                StructureName = this._StructureName,
                SystemType = this._SystemType,
                PostMaterial = this._PostMaterial,
                AgeRange = this._AgeRange,
                ColorScheme = this._ColorScheme,
                InstallationType = this._InstallationType,
                UseZoneWidth = this._UseZoneWidth,
                UseZoneLength = this._UseZoneLength,
                Budget = this._Budget,
                SurfacingType = this._SurfacingType,
                SurfacingDepth = this._SurfacingDepth,
                Notes = this._Notes
            };
        }
        #endregion
    }

    /// <summary>
    /// Extends DesignTabCounts with pricing totals, surcharges, the component list and per-key
    /// mount settings for one tab; all of its collection fields start empty rather than null.
    /// </summary>
    public class DesignTabDataCounts : DesignTabCounts
    {
        #region Properties
        public List<PricingOverride> PricingOverrides
        {
            get { return _PricingOverrides; }
            set { _PricingOverrides = value; }
        }
        /// <summary>
        /// Kept as display text rather than a number, starting as "$ 0.00".
        /// </summary>
        public String CurrentRetailPrice
        {
            get { return _CurrentRetailPrice; }
            set { _CurrentRetailPrice = value; }
        }
        public Double PowdercoatFinishUpcharge
        {
            get { return _PowdercoatFinishUpcharge; }
            set { _PowdercoatFinishUpcharge = value; }
        }
        public Double PowdercoatSurcharge
        {
            get { return _PowdercoatSurcharge; }
            set { _PowdercoatSurcharge = value; }
        }
        public Double PlayTuffSurcharge
        {
            get { return _PlayTuffSurcharge; }
            set { _PlayTuffSurcharge = value; }
        }
        public List<Component2D> BOM
        {
            get { return _BOM; }
            set { _BOM = value; }
        }
        /// <summary>
        /// Keyed by string with no comparer supplied, so lookups use the default ordinal,
        /// case-sensitive string comparison.
        /// </summary>
        public Dictionary<String, SurfaceMountType> SurfaceMountDictionary
        {
            get { return _SurfaceMountDictionary; }
            set { _SurfaceMountDictionary = value; }
        }
        /// <summary>
        /// Auto-property with no initializer, so it starts null, unlike the other members of this
        /// class.
        /// </summary>
        public String key { get; set; }
        public Int32 CollarCountR35
        {
            get { return _CollarCountR35; }
            set { _CollarCountR35 = value; }
        }
        public Int32 Points
        {
            get { return _Points; }
            set { _Points = value; }
        }
        /// <summary>
        /// Maps each Guid to a price held as text, one entry per Guid; Add throws on a Guid already
        /// present, while the indexer overwrites it.
        /// </summary>
        public Dictionary<Guid, String> LineByLinePricing
        {
            get { return _LineByLinePricing; }
            set { _LineByLinePricing = value; }
        }
        #endregion

        #region Fields
        private List<PricingOverride> _PricingOverrides = new List<PricingOverride>();
        private String _CurrentRetailPrice = "$ 0.00";
        private Double _PowdercoatFinishUpcharge = 0D;
        private Double _PowdercoatSurcharge = 0D;
        private Double _PlayTuffSurcharge = 0D;
        private List<Component2D> _BOM = new List<Component2D>();
        private Dictionary<String, SurfaceMountType> _SurfaceMountDictionary = new Dictionary<String, SurfaceMountType>();
        private Int32 _CollarCountR35 = 0;
        private Int32 _Points = 0;
        private Dictionary<Guid, String> _LineByLinePricing = new Dictionary<Guid, string>();
        #endregion
    }
}
