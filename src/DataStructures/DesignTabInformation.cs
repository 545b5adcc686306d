/*
 * Holds the data for one design tab as settable properties: structure identity, pricing, counts,
 * colour data, the preview image and several component collections. Most members only store what
 * other code assigns. A few derive values: the PlayDesignerVer getter splits the stored version
 * text into a numeric part and a letter part and writes both to companion properties,
 * ConvertedAgeRange maps an age code to a display range, and CurrentPriceValue parses the price
 * text. The ComponentsString setter parses either a delimited or a JSON component list into
 * ComponentsDictionary, and ComponentsListString serializes that dictionary back as JSON.
 * Collection members start as empty instances rather than null.
 */
using PlayDesignerData.COLOR;
using PurchaseManager.UI;
using PurchaseManager.Utilities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Xml.Linq;
using PlayDesignerData;

namespace PurchaseManager.DataStructures
{
    public class DesignTabInformation
    {
        #region Private Class Variables  

        /// <summary>
        /// Each instance creates its own viewport when it is constructed, and keeps it unless the
        /// property setter replaces it.
        /// </summary>
        private UI.QuavivanViewport3D _QuavivanViewport3D = new UI.QuavivanViewport3D();
        private bool _EHW_Adjusted = false;

        /// <summary>
        /// Reading the default "Unknown" through the PlayDesignerVer getter gives no digits.
        /// PlayDesignerVerInt therefore becomes 0 and PlayDesignerVerAlpha becomes "Unknown".
        /// </summary>
        private string _PlayDesignerVer = "Unknown";

        private string _Header = string.Empty;

        private string _StructureName = string.Empty;
        private string _StructureNumber = string.Empty;
        private double _PlaygroundAdvPrice = 0;
        private string _PartNumber = string.Empty;
        private string _SystemType = string.Empty;
        private string _ProductType = string.Empty;
        private string _MountingType = string.Empty;

        private string _SMInfo = string.Empty;
        private string _SurfacingType = string.Empty;
        private string _SurfacingDepth = string.Empty;
        private string _AgeRange = string.Empty;
        private string _ColorScheme = string.Empty;

        /// <summary>
        /// A structured colour scheme object, held apart from the ColorScheme string property.
        /// Nothing in this class keeps the two in step.
        /// </summary>
        private PlayDesignerData.COLOR.ColorScheme _TabColorScheme = new ColorScheme();

        private string _UseZone = string.Empty;
        private string _DrawnBy = string.Empty;
        /// <summary>
        /// The image control comes pre-sized: centred, 340 wide, between 100 and 255 high, with a
        /// 5-unit bottom margin. An image assigned through the setter replaces these settings with
        /// its own.
        /// </summary>
        private System.Windows.Controls.Image _StructureImage = new System.Windows.Controls.Image()
        {
            HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
            Width = 340,
            MinHeight = 100,
            MaxHeight = 255,
            Margin = new Thickness(0, 0, 0, 5)
        };
        private bool _DesignLock = false;

        private string _LibraryPath = string.Empty;

        private XElement _DesignLockElement = null;

        private DesignTabDataCounts _DT_Counts = new DesignTabDataCounts();
        /// <summary>
        /// Starts as the text "None" rather than empty, unlike most other string fields here.
        /// </summary>
        private string _BaseColorScheme = "None";

        private Dictionary<string, ColorableItem> _ColorableItem_Powdercoat = new Dictionary<string, ColorableItem>();
        private Dictionary<string, ColorableItem> _ColorableItem_PlayTuff = new Dictionary<string, ColorableItem>();

        private int _ComponentCount = 0;

        private Dictionary<string, Component2D> _DesignTabComponentList = new Dictionary<string, Component2D>();

        private Dictionary<string, ColorableItem> _DesignTabColorScheme = new Dictionary<string, ColorableItem>();
        private Dictionary<string, SurfaceMountType> _SurfaceMountDictionary = new Dictionary<string, SurfaceMountType>();
        /// <summary>
        /// Unnamed pairs of a string and an int. Nothing in this class links this list to
        /// SurfaceMountDictionary.
        /// </summary>
        private List<(string, int)> _SurfaceMountList = new List<(string, int)>();

        private double _SavedCurrentPriceValue = 0;

        #endregion

        #region Public Properties

        public MainWindow MainWindow { get; set; }
        public UI.QuavivanViewport3D QuavivanViewport3D
        {
            get { return _QuavivanViewport3D; }
            set { _QuavivanViewport3D = value; }
        }
        public bool EHW_Adjusted
        {
            get { return _EHW_Adjusted; }
            set { _EHW_Adjusted = value; }
        }
        /// <summary>
        /// These three properties are filled as a side effect of reading PlayDesignerVer. They keep
        /// their defaults (0, null, 0) until that getter runs, unless a caller sets them directly.
        /// </summary>
        public int PlayDesignerVerInt { get; set; }
        public string PlayDesignerVerAlpha { get; set; }
        public int PlayDesignerVerAlphaInt { get; set; }
        public string PlayDesignerVer
        {
            get
            {
                // Each match is a run of digits or a run of letters, and any other characters act
                // as separators and are dropped. For "2.10b", the matches are "2", "10" and "b",
                // which give ints "210" and alpha "b".
                MatchCollection mc = Regex.Matches(_PlayDesignerVer, @"(\d+)|([a-zA-Z]+)");

                string ints = string.Empty;
                string alpha = string.Empty;

                foreach (Match m in mc)
                {
                    if (m.Groups[1].Success) // numeric
                    {
                        ints += m.Value;
                    }
                    else if (m.Groups[2].Success) // alpha
                    {
                        alpha += m.Value;
                    }
                }

                // If the digit text is empty, or too long for an int, TryParse fails and leaves 0.
                // For "2.10b", the result is 210.
                int.TryParse(ints, out int _ints);
                this.PlayDesignerVerInt = _ints;
                this.PlayDesignerVerAlpha = alpha;
                this.PlayDesignerVerAlphaInt = Utilities.Utilities.GetLetterOrder(alpha);
                return _PlayDesignerVer;
            }
            // The setter stores the text only. The three companion properties stay stale until the
            // getter is read again.
            set { _PlayDesignerVer = value; }
        }
        public string Header
        {
            get { return _Header; }
            set { _Header = value; }
        }
        public string StructureName
        {
            get { return _StructureName; }
            set { _StructureName = value; }
        }
        public string StructureNumber
        {
            get { return _StructureNumber; }
            set { _StructureNumber = value; }
        }
        public double PlaygroundAdvPrice
        {
            get { return _PlaygroundAdvPrice; }
            set { _PlaygroundAdvPrice = value; }
        }
        public string PartNumber
        {
            get { return _PartNumber; }
            set { _PartNumber = value; }
        }
        public string SystemType
        {
            get { return _SystemType; }
            set { _SystemType = value; }
        }
        public string ProductType
        {
            get { return _ProductType; }
            set { _ProductType = value; }
        }
        public string MountingType
        {
            get { return _MountingType; }
            set { _MountingType = value; }
        }
        public string SMInfo
        {
            get { return _SMInfo; }
            set { _SMInfo = value; }
        }
        public string SurfacingType
        {
            get { return _SurfacingType; }
            set { _SurfacingType = value; }
        }
        public string SurfacingDepth
        {
            get { return _SurfacingDepth; }
            set { _SurfacingDepth = value; }
        }
        public string AgeRange
        {
            get { return _AgeRange; }
            set { _AgeRange = value; }
        }
        public string ColorScheme
        {
            get { return _ColorScheme; }
            set { _ColorScheme = value; }
        }
        public PlayDesignerData.COLOR.ColorScheme TabColorScheme
        {
            get { return _TabColorScheme; }
            set { _TabColorScheme = value; }
        }
        public string UseZone
        {
            get { return _UseZone; }
            set { _UseZone = value; }
        }
        public string DrawnBy
        {
            get { return _DrawnBy; }
            set { _DrawnBy = value; }
        }
        public System.Windows.Controls.Image StructureImage
        {
            get { return _StructureImage; }
            set { _StructureImage = value; }
        }
        public byte[] ByteArray { get; set; } // StructureImage_ByteArray
        public bool DesignLock
        {
            get { return _DesignLock; }
            set { _DesignLock = value; }
        }

        public string LibraryPath
        {
            get { return _LibraryPath; }
            set { _LibraryPath = value; }
        }
        public XElement DesignTabXElement { get; set; }
        public XElement DesignLockElement
        {
            get { return _DesignLockElement; }
            set { _DesignLockElement = value; }
        }
        public DesignTabDataCounts DT_Counts
        {
            get { return _DT_Counts; }
            set { _DT_Counts = value; }
        }
        public string BaseColorScheme
        {
            get { return _BaseColorScheme; }
            set { _BaseColorScheme = value; }
        }
        public Dictionary<string, ColorableItem> ColorableItem_Powdercoat
        {
            get { return _ColorableItem_Powdercoat; }
            set { _ColorableItem_Powdercoat = value; }
        }
        public Dictionary<string, ColorableItem> ColorableItem_PlayTuff
        {
            get { return _ColorableItem_PlayTuff; }
            set { _ColorableItem_PlayTuff = value; }
        }
        public int ComponentCount
        {
            get { return _ComponentCount; }
            set { _ComponentCount = value; }
        }
        public Dictionary<string, Component2D> DesignTabComponentList
        {
            get { return _DesignTabComponentList; }
            set { _DesignTabComponentList = value; }
        }
        public Dictionary<string, ColorableItem> DesignTabColorScheme
        {
            get { return _DesignTabColorScheme; }
            set { _DesignTabColorScheme = value; }
        }
        public Dictionary<string, SurfaceMountType> SurfaceMountDictionary
        {
            get { return _SurfaceMountDictionary; }
            set { _SurfaceMountDictionary = value; }
        }
        public List<(string, int)> SurfaceMountList
        {
            get { return _SurfaceMountList; }
            set { _SurfaceMountList = value; }
        }
        public string UseZoneLength { get; set; }
        public string UseZoneWidth { get; set; }
        public string ElevatedCount { get; set; }
        public string AccessibleCount { get; set; }
        public string RampAccessibleCount { get; set; }
        public string GroundCount { get; set; }
        public string TypeCount { get; set; }
        public string LockState { get; set; }
        public string LockPrice { get; set; }
        public string LockDate { get; set; }
        public string CurrentPrice { get; set; }
        /// <summary>
        /// Recomputed from the CurrentPrice text on every read. It is not cached and is independent
        /// of SavedCurrentPriceValue.
        /// </summary>
        public double CurrentPriceValue { get { return PurchaseManager.Utilities.StringUtilities.GetDoubleFromCurrency(this.CurrentPrice); } }
        public double SavedCurrentPriceValue
        {
            get { return _SavedCurrentPriceValue; }
            set { _SavedCurrentPriceValue = value; }
        }
        public string DTD_HW2_Count { get; set; }
        public string DTD_HW3_Count { get; set; }
        public string ETE_HW_Count { get; set; }
        public string EHW { get; set; }
        public string EHW_Override { get; set; }

        /// <summary>
        /// Maps the stored age code to its display range. The match ignores case, so "age13plus"
        /// returns "13+", and any code not listed returns an empty string.
        /// </summary>
        public string ConvertedAgeRange()
        {
            switch (AgeRange.ToUpper())
            {
                case "AGE6_23":
                    return "6-23";
                case "AGE2_5":
                    return "2-5";
                case "AGE5_12":
                    return "5-12";
                case "AGE2_12":
                    return "2-12";
                case "AGE9_14":
                    return "9-14";
                case "AGE13PLUS":
                    return "13+";
                case "AGE14PLUS":
                    return "14+";
                default:
                    return string.Empty;
            }
        }

        public double Price { get; set; }
        public double Discount { get; set; }
        public double Weight { get; set; }
        public double Capacity { get; set; }
        public int CollarCount { get; set; }
        public int CollarCountR35 { get; set; }
        public int DTD_HW2 { get; set; }
        public int DTD_HW3 { get; set; }
        public int EHW_Count { get; set; }
        public int EHW_Count_Override { get; set; }
        public int HeightModifier = 0;

        private int _Points = 0;
        public int Points
        {
            get { return _Points; }
            set { _Points = value; }
        }

        private ADACountsType _ADA_Counts = new ADACountsType();
        public ADACountsType ADA_Counts
        {
            get { return _ADA_Counts; }
            set { _ADA_Counts = value; }
        }
        public string PostMaterial { get; set; }
        public byte[] ThumbnailByteArray { get; set; }

        private List<Component2D> _BOM = new List<Component2D>();
        public List<Component2D> BOM
        {
            get { return _BOM; }
            set { _BOM = value; }
        }

        private List<PartsTableExt> _Parts = new List<PartsTableExt>();
        public List<PartsTableExt> Parts
        {
            get { return _Parts; }
            set { _Parts = value; }
        }
        private int _SortOrder = 0;
        public int SortOrder
        {
            get { return _SortOrder; }
            set { _SortOrder = value; }
        }

        private string _Tag = string.Empty;
        public string Tag
        {
            get { return _Tag; }
            set { _Tag = value; }
        }

        private string _PromoCode = string.Empty;
        public string PromoCode
        {
            get { return _PromoCode; }
            set { _PromoCode = value; }
        }

        private string _PurchaseID = string.Empty;
        public string PurchaseID
        {
            get { return _PurchaseID; }
            set { _PurchaseID = value; }
        }
        public string Qty { get; set; }

        private Dictionary<Guid, Component2D> _Component2DDictionary = new Dictionary<Guid, Component2D>();
        public Dictionary<Guid, Component2D> Component2DDictionary
        {
            get { return _Component2DDictionary; }
            set { _Component2DDictionary = value; }
        }


        private Dictionary<string, BasicCompData> _ComponentsDictionary = new Dictionary<string, BasicCompData>();
        public Dictionary<string, BasicCompData> ComponentsDictionary
        {
            get { return _ComponentsDictionary; }
            set { _ComponentsDictionary = value; }
        }

        /// <summary>
        /// Holds the last string whose parse completed. Writing this field directly bypasses
        /// parsing and leaves ComponentsDictionary unchanged.
        /// </summary>
        public string _ComponentsString = string.Empty;
        public string ComponentsString
        {
            get { return _ComponentsString; }
            set
            {
                // The format is chosen by content: a value holding both '^' and '#' takes the
                // delimited branch, and anything else is treated as JSON.
                if (value.Contains("^") && value.Contains("#")) // old style
                {
                    // The dictionary is cleared first, so afterwards it holds only the entries
                    // from the new string.
                    ComponentsDictionary.Clear();

                    // Entries are separated by '|', and each entry has the form
                    // "filename#qty^retail". For example, "A1#2^45.5|B2#1^10" yields A1 with Qty 2
                    // and Retail 45.5, and B2 with Qty 1 and Retail 10.
                    List<string> entries = value.Split('|').ToList();
                    foreach (string item in entries)
                    {
                        List<string> fileAndValues = item.Split('#').ToList();
                        List<string> qtyAndRetail = fileAndValues[1].Split('^').ToList();

                        BasicCompData bcd = new BasicCompData()
                        {
                            Filename = fileAndValues[0].Trim(),
                            Qty = Convert.ToDouble(qtyAndRetail[0].Trim()),
                            Retail = Convert.ToDouble(qtyAndRetail[1].Trim())
                        };
                        // When a filename repeats, the first entry is kept and later ones are
                        // ignored.
                        if (!this.ComponentsDictionary.ContainsKey(bcd.Filename))
                        {
                            ComponentsDictionary.Add(bcd.Filename, bcd);
                        }
                    }
                }
                else // new style
                {
                    // An empty string deserializes to null, which is treated as an empty list.
                    ComponentsDictionary.Clear();
                    // [{"Filename":"H29328","Qty":1.0,"Retail":45.0},{"Filename":"E34900","Qty":18.0,"Retail":396.0},{"Filename":"C34503","Qty":1.0,"Retail":6020.0},{"Filename":"F34622R","Qty":1.0,"Retail":6995.0},{"Filename":"C39131","Qty":1.0,"Retail":1374.0},{"Filename":"F36025","Qty":1.0,"Retail":7700.0},{"Filename":"A30641","Qty":1.0,"Retail":0.01},{"Filename":"B30808","Qty":1.0,"Retail":400.02},{"Filename":"E35001","Qty":7.0,"Retail":1190.0},{"Filename":"F34000","Qty":1.0,"Retail":35520.0},{"Filename":"H25044","Qty":2.0,"Retail":39.6},{"Filename":"H25045","Qty":1.0,"Retail":22.2},{"Filename":"H25079","Qty":1.0,"Retail":53.4},{"Filename":"H27013","Qty":1.0,"Retail":15.0},{"Filename":"H27024","Qty":2.0,"Retail":23.0}]
                    var items = JsonConvert.DeserializeObject<List<BasicCompData>>(value) ?? new List<BasicCompData>();
                    foreach (BasicCompData bcd in items)
                    {
                        // Duplicate filenames follow the same rule as the delimited format: the
                        // first entry wins.
                        if (!this.ComponentsDictionary.ContainsKey(bcd.Filename))
                        {
                            ComponentsDictionary.Add(bcd.Filename, bcd);
                        }
                    }
                }
                // The raw text is stored only after parsing finishes. If parsing throws, this
                // field keeps the previous string, while the dictionary has already been cleared
                // and possibly partly refilled.
                _ComponentsString = value;
            }
        }

        /// <summary>
        /// Always emits the JSON form, whichever format was assigned to ComponentsString. An empty
        /// dictionary gives an empty string, and assigning that back to ComponentsString clears the
        /// dictionary.
        /// </summary>
        public string ComponentsListString
        {
            get
            {
                if (ComponentsDictionary.Count > 0)
                    return JsonConvert.SerializeObject(ComponentsDictionary.Values.ToList());
                else return string.Empty;
            }
        }
        public XElement XElement { get; set; }

        #endregion

        /// <summary>
        /// All defaults come from the field initializers above.
        /// </summary>
        public DesignTabInformation()
        { }
    }
}
