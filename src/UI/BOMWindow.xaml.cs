/*
 * Shows a bill of materials as one tab per BOMData entry, each listing merged part rows with
 * quantity, prices, discount, points, lead time and spec-link count, above window-wide tab and
 * project totals. PopulateTabControl_BOM builds every tab, first from the constructor and again
 * from WindowState_Click with other pricing and points flags. Each row's panel keeps its
 * components and structure number in its Tag, from which a right-click builds a menu of flags,
 * SFTP-fetched spec drawings and a quantity reset. Quantity changes edit component QtyOverride
 * values and recompute totals through GetTabPrice; ExportBtn_Click writes all tabs to a
 * tab-delimited file.
 */
using PlayDesignerData;
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;
using Renci.SshNet;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace PurchaseManager.UI
{
    /// <summary>
    /// Interaction logic for BOMWindow.xaml
    /// </summary>
    public partial class BOMWindow : Window
    {
        #region Properties
        /// <summary>
        /// Tabs in display order. The constructor replaces this list with the caller's list. Index
        /// i here must match tab i of TabControl_BOM, because GetTabPrice, the selection handler
        /// and WindowState_Click all index this list by the control's SelectedIndex.
        /// </summary>
        List<BOMData> _BOMdataList = new List<BOMData>();
        /// <summary>
        /// Read during row building for its lead-time table and in LockDateNotExpired for the lock
        /// duration in days.
        /// </summary>
        MainWindow _MainWindow;
        /// <summary>
        /// Set once in the constructor and never changed afterwards. It decides the points column's
        /// visibility in each row and header, and whether tab points are accumulated.
        /// WindowState_Click passes its own points flag as a parameter but leaves this field as it
        /// is.
        /// </summary>
        bool _ShowPoints = false;
        bool _ShowPricing = false;
        /// <summary>
        /// Copied from the constructor argument. When it is false, PriceWarning is collapsed after
        /// the tabs are built, and the project points then show as a number instead of "N/A".
        /// </summary>
        bool _ShowWarning = false;
        /// <summary>
        /// The field is not reassigned in this class, so the first build selects the first tab.
        /// Later rebuilds pass the tab that is current at that moment instead.
        /// </summary>
        int userIndex = 0;
        /// <summary>
        /// Consulted for every row when its lead time is chosen. A non-default distributor value
        /// replaces the table value for rows without their own lead time.
        /// </summary>
        DistributorCompanyExt _Distributor;
        /// <summary>
        /// PopulateTabControl_BOM assigns new boxes to the part number, description, quantity,
        /// price, adjusted price, discount and points header fields for every tab. After a build
        /// they refer to the last tab's header cells. Visibility changes made to them later in the
        /// same loop pass affect only the header of the tab being built.
        /// </summary>
        TextBox PartNumberHeaderTb = new TextBox();
        TextBox DescriptionHeaderTb = new TextBox();
        TextBox QtyHeaderTb = new TextBox();
        TextBox PriceHeaderTb = new TextBox();
        TextBox AdjPriceHeaderTb = new TextBox();
        TextBox DiscountHeaderTb = new TextBox();
        TextBox PointsHeaderTb = new TextBox();
        TextBox SpecLinksHeaderTb = new TextBox();
        double _TotalStructurePrice = 0;
        /// <summary>
        /// Sum of the structure tabs' prices after the excluded families and items are subtracted.
        /// PopulateTabControl_BOM and the tab selection handler show it in the TabPoints text as
        /// currency.
        /// </summary>
        double _TotalQualifyingPrice = 0;
        /// <summary>
        /// Each spec file that is requested from a row's context menu is appended here under its
        /// downloaded file name, including the ".pdf" suffix.
        /// </summary>
        List<string> _FilesToDelete = new List<string>();
        /// <summary>
        /// Column widths in device-independent units. They are shared by the header cells and the
        /// row cells so that the columns line up. The quantity header is 11 units wider than
        /// QtyWidth, and each row's quantity cell is widened by the same amount after it is
        /// created.
        /// </summary>
        private double PartNumWidth = 168;
        private double DescWidth = 290;
        private double QtyWidth = 61;
        private double PriceWidth = 86;
        private double DiscountWidth = 60;
        private double PointsWidth = 50;
        private double LTWidth = 75;
        private double LinksWidth = 50;

        /// <summary>
        /// Used only by the export. A part whose Family is in this list gets "N/A" in the exported
        /// points column. It is not used for on-screen totals.
        /// </summary>
        public List<string> DisqualifiedFamiliesFromPoints { get { return _DisqualifiedFamiliesFromPoints; } set { _DisqualifiedFamiliesFromPoints = value; } }
        List<string> _DisqualifiedFamiliesFromPoints = new List<string>()
        {
            "Freenotes Harmony Park - IG",
            "Freenotes Harmony Park - SM",
            "Freestanding Net Effects",
            "ID Sculpture",
            "ActionFit"
        };

        /// <summary>
        /// Matched by exact string against a part's Filename, not its Item, and only when a file is
        /// exported. A match there prints "N/A" for the points.
        /// </summary>
        public List<string> DisqualifiedItemsFromPoints { get { return _DisqualifiedItemsFromPoints; } set { _DisqualifiedItemsFromPoints = value; } }
        List<string> _DisqualifiedItemsFromPoints = new List<string>()
        {
            "Transition_Boulder",
            "Transition_Boulder_Small",
            "ShroomStepper_LargeMG", 
            "ShroomStepper_MediumMG", 
            "ShroomStepper_SmallMG", 
        };

        /// <summary>
        /// Used in two places. Structure tabs subtract matching parts from the qualifying total,
        /// and the export marks them "N/A". The comparison is against Family with case-sensitive
        /// equality.
        /// </summary>
        public List<string> FamiliesThatDoNotAccumilatePoints { get { return _FamiliesThatDoNotAccumilatePoints; } set { _FamiliesThatDoNotAccumilatePoints = value; } }
        List<string> _FamiliesThatDoNotAccumilatePoints = new List<string> { "Net Effects" };

        /// <summary>
        /// Compared with each part's Filename. Like the family list above, it reduces a structure
        /// tab's qualifying price and marks the exported points as "N/A".
        /// </summary>
        public List<string> ItemsThatDoNotAccumilatePoints { get { return _ItemsThatDoNotAccumilatePoints; } set { _ItemsThatDoNotAccumilatePoints = value; } }
        List<string> _ItemsThatDoNotAccumilatePoints = new List<string>()
        {
            "Transition_Boulder_Climber_Small_R5",
            "Transition_Boulder_Climber_R5",
            "Transition_Boulder_Component",
            "ShroomStepper_Small", 
            "ShroomStepper_Medium", 
            "ShroomStepper_Large", 
        };

        #endregion

        #region Constructor
        /// <summary>
        /// Both flags are fixed here: pricing on and points off. The showWarning argument only
        /// controls the price warning banner. The title argument becomes the window caption, and
        /// the data list is displayed as given.
        /// </summary>
        public BOMWindow(MainWindow mw, DistributorCompanyExt distributor, string title, List<BOMData> BOMdataList, bool showWarning)
        {
            // This must run first. The named XAML elements used below, such as ObsoleteMsg,
            // TabControl_BOM and TabTotalsStack, exist only after it returns.
            InitializeComponent();
            _MainWindow = mw;
            _Distributor = distributor;
            _BOMdataList = BOMdataList;
            _ShowPricing = true;
            _ShowPoints = false;
            _ShowWarning = showWarning;
            // Starts hidden. It is made visible during the build as soon as any row's part has
            // Obsolete equal to "YES", compared case-insensitively.
            ObsoleteMsg.Visibility = Visibility.Collapsed;
            Title = title;
            if (_ShowPricing == false)
            {
                Width -= 163;
                TabControl_BOM.Width -= 163;
                TabTotalsStack.Margin = new Thickness(TabTotalsStack.Margin.Left - 163, TabTotalsStack.Margin.Top, TabTotalsStack.Margin.Right, TabTotalsStack.Margin.Bottom);
                TabTotalsStack.Visibility = Visibility.Hidden;
            }
            // With points hidden, the window, the tab control and the totals stack all shift left
            // by the same 20 units, so the totals stay aligned with the narrower grid.
            if (_ShowPoints == false)
            {
                Width -= 20;
                TabControl_BOM.Width -= 20;
                TabTotalsStack.Margin = new Thickness(TabTotalsStack.Margin.Left - 20, TabTotalsStack.Margin.Top, TabTotalsStack.Margin.Right, TabTotalsStack.Margin.Bottom);
            }
            // Builds every tab once, selecting the tab at userIndex.
            PopulateTabControl_BOM(_ShowPricing, _ShowPoints, userIndex);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Gets a tab's price from the component data rather than from TotalPrice. It starts from
        /// PriceOverrides and adds Price × number of components for each part, plus Price ×
        /// QtyOverride when the part has exactly one component with a positive override. Example:
        /// overrides 10, a part priced 25 with 2 components adds 50, and a part priced 5 with one
        /// component overridden by 3 adds 5 + 15, giving 80.
        /// </summary>
        private double GetTabPrice(int position)
        {
            double _TabPrice = 0;
            BOMData data = _BOMdataList[position];
            _TabPrice += data.PriceOverrides;
            double _GlobalPriceChange = 0;
            #region Calculate Global Price Changes
            foreach (BOMPart part in data.BOMPartsList)
            {
                // Here the component count stands in for the quantity, not the part's Count field.
                _GlobalPriceChange += (part.Price * part.component2Ds.Count);
                // An override counts only when the part has a single component. Overrides on parts
                // with several components do not change this price.
                if (part.component2Ds.Count == 1 && part.component2Ds.First().QtyOverride > 0)
                {
                    _GlobalPriceChange += part.Price * part.component2Ds.First().QtyOverride;
                }
            }
            #endregion
            _TabPrice += _GlobalPriceChange;
            return _TabPrice;
        }
        /// <summary>
        /// Clears and rebuilds all tabs. ShowPricing hides or shows the price, adjusted price and
        /// discount columns. Row points cells follow the _ShowPoints field, while the header and
        /// the point totals panels end up following the ShowPoints parameter. TabPrice, TotalPrice,
        /// TabPoints and TotalPoints are single window-wide controls. Each pass overwrites them, so
        /// after the loop they reflect the last tab or the running totals.
        /// </summary>
        private void PopulateTabControl_BOM(bool ShowPricing, bool ShowPoints, int userIndex)
        {
            TabControl_BOM.Items.Clear();
            _TotalQualifyingPrice = 0;
            // True only while the first tab is being built. Quantity overrides are added to the
            // displayed quantity on that tab only.
            bool first = true;
            double _TotalProjectPrice = 0;
            double _TotalPoints = 0;
            // Counts tabs from 1. It is used only in the fallback header text.
            int defaultEntry = 1;
            foreach (BOMData data in _BOMdataList)
            {
                // The project total takes this value before any structure exclusions are
                // subtracted. Excluded parts therefore still count toward the project price.
                double tabPrice = data.TotalPrice + data.PriceOverrides;
                _TotalProjectPrice += tabPrice;

                // On structure tabs, excluded families and items stay listed on the BOM but are
                // taken out of the qualifying total. Each excluded part removes Price × Count. For
                // example, a tab of 1000 with an excluded part priced 50 and count 3 adds 850.
                if (data.ProductType == "Structure")
                {
                    #region Remove Some Families or Items from Total Price
                    //DO NOT REMOVE THESE FAMILIES/ITEMS FROM THE PRICE LIST ON THE BOM BUT REDUCE IT FROM THE TAB AND PROJECT TOTAL
                    List<BOMPart> partsToRemove = new List<BOMPart>();
                    foreach (BOMPart part in data.BOMPartsList)
                    {
                        // Case-sensitive exact matches: Family is checked against the family list
                        // and Filename against the item list.
                        if (FamiliesThatDoNotAccumilatePoints.Contains(part.Family) || ItemsThatDoNotAccumilatePoints.Contains(part.Filename))
                        {
                            partsToRemove.Add(part);
                        }
                    }
                    foreach (BOMPart part in partsToRemove)
                    {
                        tabPrice -= part.Price * part.Count;
                    }
                    // _TotalQualifyingPrice is reset at the start of this method, so each call
                    // sums its tabs afresh.
                    _TotalQualifyingPrice += tabPrice;
                    #endregion
                }
                // Points are gathered only when the _ShowPoints field is set. Only structure tabs
                // contribute, and they are converted from the reduced tabPrice, not the full tab
                // price.
                if (_ShowPoints)
                {
                    if (data.ProductType == "Structure")
                        _TotalPoints += Utilities.Utilities.GetPointFromAmount(tabPrice);
                    _TotalStructurePrice += tabPrice;
                }
                else
                {
                    _TotalPoints += 0;
                }
                FontWeight currentfontWeight = FontWeights.Normal;
                TabItem tabItem = new TabItem();
                // If building the header text throws, a message box reports the structure number
                // and the tab is labelled by its position, for example "DesignTab 3" for the third
                // tab.
                try
                {
                    tabItem.Header = data.StructureNumber + " (" + data.SystemType + ")";
                }
                catch
                {
                    MessageBox.Show("Cannot create the header for " + data.StructureNumber);
                    tabItem.Header = "DesignTab " + defaultEntry.ToString();
                }
                StackPanel MainStackPanel = new StackPanel() { Orientation = Orientation.Vertical, HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Top };
                // Every header cell after the first has a left margin of -1, so it overlaps the
                // previous cell's 1-unit border and the two borders draw as a single grid line.
                // The row cells use the same trick.
                StackPanel HeaderStackPanel = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Left, Margin = new Thickness(5, 5, 0, 0) };
                #region Initialize HEADER constants
                //widths for: PartName... Desc... Qty... Price... ... Points...                
                PartNumberHeaderTb = new TextBox()
                {
                    Text = "Part Number",
                    Margin = new Thickness(0, 0, 0, 0),
                    BorderThickness = new Thickness(1),
                    Background = new SolidColorBrush(Colors.Transparent),
                    IsHitTestVisible = false,
                    IsReadOnly = true,
                    IsTabStop = false,
                    BorderBrush = new SolidColorBrush(Colors.LightGray),
                    Height = 25,
                    Width = PartNumWidth,
                    FontWeight = FontWeights.Bold,
                    HorizontalContentAlignment = HorizontalAlignment.Left,
                    VerticalContentAlignment = VerticalAlignment.Center                    
                };
                HeaderStackPanel.Children.Add(PartNumberHeaderTb);
                DescriptionHeaderTb = new TextBox()
                {
                    Text = "Description",
                    Margin = new Thickness(-1, 0, 0, 0),
                    BorderThickness = new Thickness(1),
                    Background = new SolidColorBrush(Colors.Transparent),
                    IsHitTestVisible = false,
                    IsReadOnly = true,
                    IsTabStop = false,
                    BorderBrush = new SolidColorBrush(Colors.LightGray),
                    Height = 25,
                    Width = DescWidth,
                    FontWeight = FontWeights.Bold,
                    HorizontalContentAlignment = HorizontalAlignment.Left,
                    VerticalContentAlignment = VerticalAlignment.Center,
                };
                HeaderStackPanel.Children.Add(DescriptionHeaderTb);
                QtyHeaderTb = new TextBox()
                {
                    Text = "Qty",
                    Margin = new Thickness(-1, 0, 0, 0),
                    BorderThickness = new Thickness(1),
                    Background = new SolidColorBrush(Colors.Transparent),
                    IsHitTestVisible = false,
                    IsReadOnly = true,
                    IsTabStop = false,
                    BorderBrush = new SolidColorBrush(Colors.LightGray),
                    Height = 25,
                    Width = QtyWidth + 11,
                    FontWeight = FontWeights.Bold,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                };
                HeaderStackPanel.Children.Add(QtyHeaderTb);
                PriceHeaderTb = new TextBox()
                {
                    Text = "Price Ea.",
                    Margin = new Thickness(-1, 0, 0, 0),
                    BorderThickness = new Thickness(1),
                    Background = new SolidColorBrush(Colors.Transparent),
                    IsHitTestVisible = false,
                    IsReadOnly = true,
                    IsTabStop = false,
                    BorderBrush = new SolidColorBrush(Colors.LightGray),
                    Height = 25,
                    Width = PriceWidth,
                    FontWeight = FontWeights.Bold,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    HorizontalContentAlignment = HorizontalAlignment.Right
                };
                // When pricing is hidden, this column and the two after it collapse, so the
                // columns to their right move left.
                if (!ShowPricing)
                    PriceHeaderTb.Visibility = Visibility.Collapsed;
                HeaderStackPanel.Children.Add(PriceHeaderTb);
                AdjPriceHeaderTb = new TextBox()
                {
                    Text = "Adj. Price",
                    Margin = new Thickness(-1, 0, 0, 0),
                    BorderThickness = new Thickness(1),
                    Background = new SolidColorBrush(Colors.Transparent),
                    IsHitTestVisible = false,
                    IsReadOnly = true,
                    IsTabStop = false,
                    BorderBrush = new SolidColorBrush(Colors.LightGray),
                    Height = 25,
                    Width = PriceWidth,
                    FontWeight = FontWeights.Bold,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    HorizontalContentAlignment = HorizontalAlignment.Right
                };
                if (!ShowPricing)
                    AdjPriceHeaderTb.Visibility = Visibility.Collapsed;
                HeaderStackPanel.Children.Add(AdjPriceHeaderTb);
                DiscountHeaderTb = new TextBox()
                {
                    Text = "Discount",
                    Margin = new Thickness(-1, 0, 0, 0),
                    BorderThickness = new Thickness(1),
                    Background = new SolidColorBrush(Colors.Transparent),
                    IsHitTestVisible = false,
                    IsReadOnly = true,
                    IsTabStop = false,
                    BorderBrush = new SolidColorBrush(Colors.LightGray),
                    Height = 25,
                    Width = DiscountWidth,
                    FontWeight = FontWeights.Bold,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    HorizontalContentAlignment = HorizontalAlignment.Center
                };
                if (!ShowPricing)
                    DiscountHeaderTb.Visibility = Visibility.Collapsed;
                HeaderStackPanel.Children.Add(DiscountHeaderTb);
                PointsHeaderTb = new TextBox()
                {
                    Text = "Points",
                    Margin = new Thickness(-1, 0, 0, 0),
                    BorderThickness = new Thickness(1),
                    Background = new SolidColorBrush(Colors.Transparent),
                    IsHitTestVisible = false,
                    IsReadOnly = true,
                    IsTabStop = false,
                    BorderBrush = new SolidColorBrush(Colors.LightGray),
                    Height = 25,
                    Width = PointsWidth,
                    FontWeight = FontWeights.Bold,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    HorizontalContentAlignment = HorizontalAlignment.Right
                };
                // Set here from the field. The ShowPoints parameter sets it again further down in
                // the same pass, and that later setting decides its final state.
                if (!_ShowPoints)
                    PointsHeaderTb.Visibility = Visibility.Collapsed;
                else
                    PointsHeaderTb.Visibility = Visibility.Visible;
                HeaderStackPanel.Children.Add(PointsHeaderTb);
                TextBox LeadTimeHeaderTb = new TextBox()
                {
                    Text = "LeadTime",
                    Margin = new Thickness(-1, 0, 0, 0),
                    BorderThickness = new Thickness(1),
                    Background = new SolidColorBrush(Colors.Transparent),
                    IsHitTestVisible = false,
                    IsReadOnly = true,
                    IsTabStop = false,
                    BorderBrush = new SolidColorBrush(Colors.LightGray),
                    Height = 25,
                    Width = LTWidth,
                    FontWeight = FontWeights.Bold,
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center
                };
                HeaderStackPanel.Children.Add(LeadTimeHeaderTb);
                // The tooltip is built from a format string with no placeholders, so the extra
                // argument leaves the text unchanged.
                TextBox SpecLinksHeaderTb = new TextBox()
                {
                    Text = "Links",
                    Margin = new Thickness(-1, 0, 0, 0),
                    BorderThickness = new Thickness(1),
                    Background = new SolidColorBrush(Colors.Transparent),
                    IsHitTestVisible = false,
                    IsReadOnly = true,
                    IsTabStop = false,
                    BorderBrush = new SolidColorBrush(Colors.LightGray),
                    Height = 25,
                    Width = 50,
                    FontWeight = FontWeights.Bold,
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    ToolTip = string.Format("Right-click on the numbered links\nbelow to download specification\ndrawings corresponding to the\nselected item (PDF).", "")
                };
                HeaderStackPanel.Children.Add(SpecLinksHeaderTb);
                #endregion
                // Fixed-size viewport: 396 units tall, with one 26-unit row per merged part. When
                // points are hidden it is 50 units narrower, matching the collapsed points column.
                ScrollViewer DataScrollViewer = new ScrollViewer()
                {
                    VerticalAlignment = VerticalAlignment.Top,
                    VerticalScrollBarVisibility = ScrollBarVisibility.Visible,
                    Margin = new Thickness(0, 1, 0, 0),
                    Height = 396,
                    Width = 967,
                    CanContentScroll = true
                };
                if (!_ShowPoints)
                    DataScrollViewer.Width -= 50;
                #region DataStackPanel.Children.Add(
                StackPanel DataContainerStackPanel = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(5, 0, 0, 0), HorizontalAlignment = HorizontalAlignment.Left };
                StackPanel DataStackPanel = new StackPanel() { Orientation = Orientation.Vertical, HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Top, Margin = new Thickness(0, 1, 0, 0) };

                // One unit taller than the 25-unit header cells. Each row's top margin of -1
                // overlaps the row above so the borders merge.
                double itemrowheight = 26;

                // Merges the parts of one tab into rows keyed by file name. Parts that share a key
                // and an Item collapse into a single row.
                Dictionary<string, BOMPart> FlatParts = new Dictionary<string, BOMPart>();

                foreach (BOMPart part in data.BOMPartsList)
                {
                    // Uses Filename as the key, or Item when Filename is null or empty.
                    string key = part.Filename != null ? part.Filename : string.Empty;
                    if (key == string.Empty)
                        key = part.Item;
                    #region catch pinger rail pins and use the flip array information
                    // For the family "POST INSERTABLE" (any case), a key beginning with 'P' has
                    // that letter changed to 'S'. For example, "P12" and "S12" then share the key
                    // "S12" and merge if their Items match.
                    if (part.Family != null && part.Family.ToUpper() == "POST INSERTABLE" && key.Substring(0, 1) == "P")
                    {
                        key = "S" + key.Substring(1, key.Length - 1);
                    }
                    #endregion
                    if (FlatParts.ContainsKey(key) == false)
                    {
                        // The copy carries only the fields listed here and gets its own component
                        // list. Other BOMPart members keep their defaults on the row.
                        FlatParts.Add(key, new BOMPart() { Item = part.Item, SpecificationLinks = part.SpecificationLinks, component2Ds = new List<Component2D>(part.component2Ds), Description = part.Description, Count = part.Count, Price = part.Price, Points = part.Points, Family = part.Family, Filename = part.Filename, Obsolete = part.Obsolete, Discount = part.Discount, LeadTime = part.LeadTime, Flag = part.Flag, FlagColor = part.FlagColor });
                    }
                    else
                    {
                        // Two parts with the same key and the same Item are merged. The count and
                        // the component list are added onto the row's copy of the part stored
                        // first, so the parts in BOMPartsList keep their own values and a rebuild
                        // of the tabs merges from them afresh.
                        if (FlatParts[key].Item == part.Item)
                        {
                            FlatParts[key].Count += part.Count;
                            foreach (Component2D comp in part.component2Ds)
                                FlatParts[key].component2Ds.Add(comp);
                        }
                        else
                        {
                            // A different Item under an existing key gets a separate row under the
                            // key plus a random number. Unlike the first entry, it stores the
                            // original part object rather than a copy.
                            FlatParts.Add(key + Utilities.Utilities.GenerateRandomNumber(), part);
                        }

                    }
                }
                // The item "A2-1313-SUB" gets sort key -1 and every other part gets -9999. Since
                // OrderBy is stable, all other rows keep their dictionary order and that item
                // moves to the end.
                IOrderedEnumerable<BOMPart> SortedBOMParts = FlatParts.Values.Cast<BOMPart>().OrderBy(bp => bp.Item == "A2-1313-SUB" ? -1 : -9999);
                foreach(BOMPart bomPart in SortedBOMParts)
                {
                    // A row is drawn in bold when any of its components has a Flag other than the
                    // empty string.
                    currentfontWeight = FontWeights.Normal;
                    foreach (Component2D c in bomPart.component2Ds)
                    {
                        if (c.Flag != string.Empty)
                        {
                            currentfontWeight = FontWeights.Bold;
                            break;
                        }
                    }

                    StackPanel BOMRowStack = new StackPanel()
                    {
                        Orientation = Orientation.Horizontal,
                        HorizontalAlignment = HorizontalAlignment.Left,
                        Margin = new Thickness(0, -1, 0, 0),
                        Background = Brushes.White,
                        Height = itemrowheight
                    };
                    // The right-click handler reads this Tag by position and type: index 0 is the
                    // component list, index 1 the structure number, and index 2 the row panel
                    // itself.
                    BOMRowStack.Tag = new List<object>()
                    {
                        bomPart.component2Ds,
                        data.StructureNumber,
                        BOMRowStack
                    };
                    BOMRowStack.MouseRightButtonDown += BOMRowStack_MouseRightButtonDown;
                    BOMRowStack.MouseEnter += BOMRowStack_MouseEnter;
                    BOMRowStack.MouseLeave += BOMRowStack_MouseLeave;

                    TextBox PartNum = new TextBox()
                    {
                        Text = bomPart.Item,
                        BorderThickness = new Thickness(1),
                        Background = new SolidColorBrush(Colors.Transparent),
                        IsHitTestVisible = false,
                        IsReadOnly = true,
                        IsTabStop = false,
                        TextWrapping = TextWrapping.Wrap,
                        BorderBrush = new SolidColorBrush(Colors.LightGray),
                        Height = itemrowheight,
                        Width = PartNumWidth,
                        FontWeight = currentfontWeight,
                        VerticalContentAlignment = VerticalAlignment.Center,
                        HorizontalAlignment = HorizontalAlignment.Left,
                        HorizontalContentAlignment = HorizontalAlignment.Left
                    };
                    // This check runs for every cell. An obsolete part turns each of its text
                    // cells red and reveals the window-level obsolete notice.
                    if (bomPart.Obsolete != null && bomPart.Obsolete.ToUpper() == "YES")
                    {
                        ObsoleteMsg.Visibility = Visibility.Visible;
                        PartNum.Foreground = Brushes.Red;
                    }
                    TextBox Desc = new TextBox()
                    {
                        Text = bomPart.Description,
                        Margin = new Thickness(-1, 0, 0, 0),
                        BorderThickness = new Thickness(1),
                        Background = new SolidColorBrush(Colors.Transparent),
                        IsHitTestVisible = false,
                        IsReadOnly = true,
                        IsTabStop = false,
                        TextWrapping = TextWrapping.Wrap,
                        BorderBrush = new SolidColorBrush(Colors.LightGray),
                        Height = itemrowheight,
                        Width = DescWidth,
                        FontWeight = currentfontWeight,
                        VerticalContentAlignment = VerticalAlignment.Center,
                        HorizontalAlignment = HorizontalAlignment.Left,
                        HorizontalContentAlignment = HorizontalAlignment.Left
                    };
                    if (bomPart.Obsolete != null && bomPart.Obsolete.ToUpper() == "YES")
                        Desc.Foreground = Brushes.Red;

                    // The override shown in the quantity and adjusted price cells. It stays 0 on
                    // every tab after the first.
                    int QtyOverride = 0;

                    // On the first tab, a single-component row adds its override. For example,
                    // Count 4 with an override of 2 displays 6. A row with several components
                    // instead has its first component's positive override set back to 0, which
                    // changes the component itself.
                    if (first == true)
                    {
                        if (bomPart.component2Ds.Count == 1)
                        {
                            QtyOverride += bomPart.component2Ds[0].QtyOverride;
                        }
                        else if (bomPart.component2Ds.Count > 1 && bomPart.component2Ds[0].QtyOverride > 0)
                            bomPart.component2Ds[0].QtyOverride = 0;
                    }
                    // The Tag holds the row's part so the quantity reset handler can recover Count
                    // and Price from this cell.
                    TextBox Qty = new TextBox()
                    {
                        Text = (bomPart.Count + QtyOverride).ToString(),
                        Tag = bomPart,
                        Margin = new Thickness(-1, 0, 0, 0),
                        BorderThickness = new Thickness(1, 1, 0, 1),
                        Background = new SolidColorBrush(Colors.Transparent),
                        IsHitTestVisible = false,
                        IsReadOnly = true,
                        IsTabStop = false,
                        TextWrapping = TextWrapping.Wrap,
                        BorderBrush = new SolidColorBrush(Colors.LightGray),
                        Height = itemrowheight,
                        Width = QtyWidth,
                        FontWeight = currentfontWeight,
                        VerticalContentAlignment = VerticalAlignment.Center,
                        HorizontalAlignment = HorizontalAlignment.Left,
                        HorizontalContentAlignment = HorizontalAlignment.Center
                    };
                    if (bomPart.Obsolete != null && bomPart.Obsolete.ToUpper() == "YES")
                        Qty.Foreground = Brushes.Red;
                    TextBox Price = new TextBox()
                    {
                        Text = StringUtilities.FormatCurrency(bomPart.Price, false),
                        Margin = new Thickness(-1, 0, 0, 0),
                        BorderThickness = new Thickness(1),
                        Background = new SolidColorBrush(Colors.Transparent),
                        IsHitTestVisible = false,
                        IsReadOnly = true,
                        IsTabStop = false,
                        TextWrapping = TextWrapping.Wrap,
                        BorderBrush = new SolidColorBrush(Colors.LightGray),
                        Height = itemrowheight,
                        Width = PriceWidth,
                        FontWeight = currentfontWeight,
                        VerticalContentAlignment = VerticalAlignment.Center,
                        HorizontalAlignment = HorizontalAlignment.Left,
                        HorizontalContentAlignment = HorizontalAlignment.Right
                    };
                    if (bomPart.Obsolete != null && bomPart.Obsolete.ToUpper() == "YES")
                        Price.Foreground = Brushes.Red;
                    if (!ShowPricing)
                        Price.Visibility = Visibility.Collapsed;
                    // Price × displayed quantity. For example, 12.50 × (4 + 2) gives 75.00.
                    TextBox AdjPrice = new TextBox()
                    {
                        Text = StringUtilities.FormatCurrency(bomPart.Price * (bomPart.Count + QtyOverride), false),
                        Margin = new Thickness(-1, 0, 0, 0),
                        BorderThickness = new Thickness(1),
                        Background = new SolidColorBrush(Colors.Transparent),
                        IsHitTestVisible = false,
                        IsReadOnly = true,
                        IsTabStop = false,
                        TextWrapping = TextWrapping.Wrap,
                        BorderBrush = new SolidColorBrush(Colors.LightGray),
                        Height = itemrowheight,
                        Width = PriceWidth,
                        FontWeight = currentfontWeight,
                        VerticalContentAlignment = VerticalAlignment.Center,
                        HorizontalAlignment = HorizontalAlignment.Left,
                        HorizontalContentAlignment = HorizontalAlignment.Right
                    };
                    if (bomPart.Obsolete != null && bomPart.Obsolete.ToUpper() == "YES")
                        AdjPrice.Foreground = Brushes.Red;
                    if (!ShowPricing)
                        AdjPrice.Visibility = Visibility.Collapsed;
                    // Shown as the raw number followed by "%". The discount takes no part in any
                    // price calculation in this class.
                    TextBox Disc = new TextBox()
                    {
                        Text = bomPart.Discount.ToString() + "%",
                        Margin = new Thickness(-1, 0, 0, 0),
                        BorderThickness = new Thickness(1),
                        Background = new SolidColorBrush(Colors.Transparent),
                        IsHitTestVisible = false,
                        IsReadOnly = true,
                        IsTabStop = false,
                        TextWrapping = TextWrapping.Wrap,
                        BorderBrush = new SolidColorBrush(Colors.LightGray),
                        Height = itemrowheight,
                        Width = DiscountWidth,
                        FontWeight = currentfontWeight,
                        VerticalContentAlignment = VerticalAlignment.Center,
                        HorizontalAlignment = HorizontalAlignment.Left,
                        HorizontalContentAlignment = HorizontalAlignment.Center
                    };
                    if (bomPart.Obsolete != null && bomPart.Obsolete.ToUpper() == "YES")
                        Disc.Foreground = Brushes.Red;
                    if (!ShowPricing)
                        Disc.Visibility = Visibility.Collapsed;
                    TextBox Points = new TextBox()
                    {
                        Text = bomPart.Points.ToString(),
                        Margin = new Thickness(-1, 0, 0, 0),
                        BorderThickness = new Thickness(1),
                        Background = new SolidColorBrush(Colors.Transparent),
                        IsHitTestVisible = false,
                        IsReadOnly = true,
                        IsTabStop = false,
                        TextWrapping = TextWrapping.Wrap,
                        BorderBrush = new SolidColorBrush(Colors.LightGray),
                        Height = itemrowheight,
                        Width = PointsWidth,
                        FontWeight = currentfontWeight,
                        Foreground = Brushes.Blue,
                        VerticalContentAlignment = VerticalAlignment.Center,
                        HorizontalAlignment = HorizontalAlignment.Left,
                        HorizontalContentAlignment = HorizontalAlignment.Right
                    };
                    if (!_ShowPoints)
                        Points.Visibility = Visibility.Collapsed;
                    // A null part lead time falls back to the default weeks. A positive value
                    // shows the part's own weeks, for example 1 gives "1 week" and 3 gives "3
                    // weeks". Zero or negative values leave the cell empty.
                    string LeadTime = string.Empty;
                    // The default lead time comes from the "Quavivan" entry of the main window's
                    // lead-time table. A distributor value of -1 means "no distributor-specific
                    // value".
                    int plLt = Convert.ToInt32(_MainWindow.LeadTimesDictionary["Quavivan"].LeadTime);
                    // if distributor has specific lead time, use that
                    if (_Distributor.QuavivanLeadtime != -1)
                        plLt = _Distributor.QuavivanLeadtime;
                    if (bomPart.LeadTime == null)
                        LeadTime = string.Format("{0} week{1}", plLt, plLt > 1 ? "s" : string.Empty);
                    else if (Convert.ToInt32(bomPart.LeadTime) > 0)
                    {
                        int partLt = Convert.ToInt32(bomPart.LeadTime);
                        LeadTime = string.Format("{0} week{1}", partLt, partLt > 1 ? "s" : string.Empty);
                    }
                    TextBox LeadTimeTb = new TextBox()
                    {
                        Text = LeadTime,
                        Margin = new Thickness(-1, 0, 0, 0),
                        BorderThickness = new Thickness(1),
                        Background = new SolidColorBrush(Colors.Transparent),
                        IsHitTestVisible = false,
                        IsReadOnly = true,
                        IsTabStop = false,
                        BorderBrush = new SolidColorBrush(Colors.LightGray),
                        Height = itemrowheight,
                        Width = LTWidth,
                        FontWeight = currentfontWeight,
                        VerticalContentAlignment = VerticalAlignment.Center,
                        HorizontalContentAlignment = HorizontalAlignment.Center
                    };
                    // The count comes from the tab's BOMColumnLinksDictionary, keyed by Item, and
                    // is 0 when the Item is missing. The right-click menu instead reads the part's
                    // SpecificationLinks.
                    int numLinks = 0;
                    if (data.BOMColumnLinksDictionary.ContainsKey(bomPart.Item))
                    {
                        numLinks = data.BOMColumnLinksDictionary[bomPart.Item].Count;
                    }

                    TextBox SpecLinksTb = new TextBox()
                    {
                        Text = string.Format("{0}", numLinks),
                        Margin = new Thickness(-1, 0, 0, 0),
                        BorderThickness = new Thickness(1),
                        Background = new SolidColorBrush(Colors.Transparent),
                        IsHitTestVisible = false,
                        IsReadOnly = true,
                        IsTabStop = false,
                        TextWrapping = TextWrapping.Wrap,
                        BorderBrush = new SolidColorBrush(Colors.LightGray),
                        Height = itemrowheight,
                        Width = LinksWidth,
                        FontWeight = currentfontWeight,
                        VerticalContentAlignment = VerticalAlignment.Center,
                        HorizontalAlignment = HorizontalAlignment.Left,
                        HorizontalContentAlignment = HorizontalAlignment.Center
                    };
                    if (bomPart.Obsolete != null && bomPart.Obsolete.ToUpper() == "YES")
                        SpecLinksTb.Foreground = Brushes.Red;

                    #region Quavivan Minus/Plus Buttons
                    // The order here is the order the plus and minus handlers read from a button's
                    // Tag: the part, then the quantity cell, then the adjusted price cell.
                    List<object> MinusPlusTag = new List<object>();
                    MinusPlusTag.Add(bomPart);
                    MinusPlusTag.Add(Qty);
                    MinusPlusTag.Add(AdjPrice);
                    #endregion
                    // Child order matters. The quantity reset reads the row's part from the Tag of
                    // Children[2] (Qty) and rewrites Children[2] (Qty) and Children[4] (AdjPrice).
                    // The right-click handler reads the item text from Children[0].
                    BOMRowStack.Children.Add(PartNum);
                    BOMRowStack.Children.Add(Desc);
                    BOMRowStack.Children.Add(Qty);
                    // Widened by 11 units to match the quantity header's width.
                    Qty.Width = QtyWidth + 11;
                    BOMRowStack.Children.Add(Price);
                    BOMRowStack.Children.Add(AdjPrice);
                    BOMRowStack.Children.Add(Disc);
                    BOMRowStack.Children.Add(Points);
                    BOMRowStack.Children.Add(LeadTimeTb);
                    BOMRowStack.Children.Add(SpecLinksTb);
                    DataStackPanel.Children.Add(BOMRowStack);
                }

                // An active price lock replaces TotalPrice with LockPrice. Overrides are added
                // either way. With a lock, the label shows the part of LockDate before its first
                // space.
                double dataTabTotal = 0;
                if (data.LockPrice != 0 && LockDateNotExpired(data.LockDate))
                {
                    dataTabTotal = data.LockPrice + data.PriceOverrides;
                    TabPrice.Text = StringUtilities.FormatCurrency(dataTabTotal, false);
                    TabPriceName.Text = string.Format("Tab Total ({0}):", data.LockDate.Split(' ')[0]);
                }
                else
                {
                    dataTabTotal = data.TotalPrice + data.PriceOverrides;
                    TabPrice.Text = StringUtilities.FormatCurrency(dataTabTotal, false);
                    TabPriceName.Text = "Tab Total:";
                }

                // Written on every pass. After the loop it holds the sum of TotalPrice +
                // PriceOverrides over all tabs.
                TotalPrice.Text = StringUtilities.FormatCurrency(_TotalProjectPrice, false);
                if (_ShowPoints)
                {
                    // Overwritten by the qualifying price text at the end of this method.
                    TabPoints.Text = (Utilities.Utilities.GetPointFromAmount(dataTabTotal).ToString());
                }
                string totalPoints = _TotalPoints.ToString();
                // A visible price warning replaces the points total with "N/A".
                if (PriceWarning.Visibility == Visibility.Visible)
                    totalPoints = "N/A";
                TotalPoints.Text = totalPoints;
                // The points header and both point totals panels follow the parameter, even though
                // the row cells above follow the field.
                if (ShowPoints)
                {
                    PointsHeaderTb.Visibility = Visibility.Visible;
                    TabPointTotalStack.Visibility = Visibility.Visible;
                    ProjectPointTotalStack.Visibility = Visibility.Visible;
                }
                else
                {
                    PointsHeaderTb.Visibility = Visibility.Collapsed;
                    TabPointTotalStack.Visibility = Visibility.Hidden;
                    ProjectPointTotalStack.Visibility = Visibility.Hidden;

                }
                #region ShowPricing
                if (ShowPricing)
                {
                    PriceHeaderTb.Visibility = Visibility.Visible;
                }
                else
                {
                    PriceHeaderTb.Visibility = Visibility.Collapsed;
                }
                #endregion
                // From the second tab onward, rows no longer add overrides to their displayed
                // quantity.
                first = false;
                DataContainerStackPanel.Children.Add(DataStackPanel);
                DataScrollViewer.Content = DataContainerStackPanel;
                #endregion
                DataScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
                DataScrollViewer.Margin = new Thickness(0, -1, 0, 0);
                MainStackPanel.Children.Add(HeaderStackPanel);
                MainStackPanel.Children.Add(DataScrollViewer);
                tabItem.Content = MainStackPanel;
                TabControl_BOM.Items.Add(tabItem);
                defaultEntry++;
            }
            // The index must exist among the rebuilt tabs. WindowState_Click passes the index that
            // was selected before the rebuild.
            TabControl_BOM.SelectedIndex = userIndex;
            // The warning's final visibility is known only here. TotalPoints is therefore written
            // again after the loop, using the same "N/A" rule.
            if (!_ShowWarning)
                PriceWarning.Visibility = Visibility.Collapsed;
            string dTotalPoints = _TotalPoints.ToString();
            if (PriceWarning.Visibility == Visibility.Visible)
                TotalPoints.Text = "N/A";
            else
                TotalPoints.Text = dTotalPoints;
            // TabPoints ends up showing the qualifying price as currency rather than a point
            // count.
            TabPoints.Text = StringUtilities.FormatCurrency(_TotalQualifyingPrice, false);
            ProjectTotalStack.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// Takes the row's part, quantity cell and adjusted price cell from the button's Tag. In
        /// every tab, each part whose components include one with the row part's Filename has the
        /// first such component's override lowered by 1, but never below 0. Example: Count 4 and
        /// override 2 become override 1, quantity 5 and adjusted price 5 × Price. Afterwards the
        /// selected tab's price and the project total are recomputed.
        /// </summary>
        private void MinusBtn_Click(object sender, RoutedEventArgs e)
        {
            // This field is set to true when declared and is not changed in this class.
            if (active)
            {
                if (sender is RepeatButton)
                {
                    RepeatButton rb = sender as RepeatButton;
                    BOMPart bompart = new BOMPart();
                    TextBox qtyTb = new TextBox();
                    TextBox adjPriceTb = new TextBox();
                    if (rb.Tag is List<object>)
                    {
                        List<object> objs = rb.Tag as List<object>;
                        if (objs[0] is BOMPart)
                            bompart = objs[0] as BOMPart;
                        if (objs[1] is TextBox)
                            qtyTb = objs[1] as TextBox;
                        if (objs[2] is TextBox)
                            adjPriceTb = objs[2] as TextBox;
                    }
                    foreach (BOMData data in _BOMdataList)
                    {
                        foreach (BOMPart part in data.BOMPartsList)
                        {
                            IEnumerable<Component2D> matchingParts = part.component2Ds.Where(Part => Part != null && Part.FileName == bompart.Filename);

                            if (matchingParts.Count() > 0)
                            {
                                if (matchingParts.Count() > 0)
                                {
                                    Component2D c2d = matchingParts.First();
                                    if (c2d.QtyOverride - 1 >= 0)
                                    {
                                        c2d.QtyOverride -= 1;
                                        // The row part's merged Count plus this component's new
                                        // override.
                                        double newqty = bompart.Count + c2d.QtyOverride;
                                        qtyTb.Text = newqty.ToString();
                                        adjPriceTb.Text = StringUtilities.ConvertToCurrencyText(newqty * bompart.Price);
                                    }
                                }
                            }
                        }
                    }

                    // The selected tab's price is recomputed from components. For the project
                    // total, non-structure tabs use GetTabPrice and structure tabs keep their
                    // stored TotalPrice.
                    TabPrice.Text = StringUtilities.ConvertToCurrencyText(GetTabPrice(TabControl_BOM.SelectedIndex));
                    double totalPrice = 0;
                    int i = 0;
                    foreach (BOMData data in _BOMdataList)
                    {
                        if (data.ProductType != "Structure")
                        {
                            totalPrice += GetTabPrice(i);
                        }
                        else
                        { totalPrice += data.TotalPrice; }
                        i++;
                    }
                    TotalPrice.Text = StringUtilities.ConvertToCurrencyText(totalPrice);                    
                }
            }
        }
        /// <summary>
        /// Same lookup as the minus handler, but it adds 1 to the first matching component of every
        /// matching part with no upper limit. With matches in several parts, the cells show the
        /// result of the last match.
        /// </summary>
        private void PlusBtn_Click(object sender, RoutedEventArgs e)
        {
            if (active)
            {
                if (sender is RepeatButton)
                {
                    RepeatButton rb = sender as RepeatButton;
                    BOMPart bompart = new BOMPart();
                    TextBox qtyTb = new TextBox();
                    TextBox adjPriceTb = new TextBox();
                    if (rb.Tag is List<object>)
                    {
                        List<object> objs = rb.Tag as List<object>;
                        if (objs[0] is BOMPart)
                            bompart = objs[0] as BOMPart;
                        if (objs[1] is TextBox)
                            qtyTb = objs[1] as TextBox;
                        if (objs[2] is TextBox)
                            adjPriceTb = objs[2] as TextBox;
                    }
                    foreach (BOMData data in _BOMdataList)
                    {
                        foreach (BOMPart part in data.BOMPartsList)
                        {
                            IEnumerable<Component2D> matchingParts = part.component2Ds.Where(Part => Part != null && Part.FileName == bompart.Filename);
                            if (matchingParts.Count() > 0)
                            {
                                Component2D c2d = matchingParts.First();
                                c2d.QtyOverride += 1;
                                double newqty = bompart.Count + c2d.QtyOverride;
                                qtyTb.Text = newqty.ToString();
                                adjPriceTb.Text = StringUtilities.ConvertToCurrencyText(newqty * bompart.Price);
                            }
                        }
                    }
                    TabPrice.Text = StringUtilities.ConvertToCurrencyText(GetTabPrice(TabControl_BOM.SelectedIndex));
                    double totalPrice = 0;
                    int i = 0;
                    foreach (BOMData data in _BOMdataList)
                    {
                        if (data.ProductType != "Structure")
                        {
                            totalPrice += GetTabPrice(i);
                        }
                        else
                        { totalPrice += data.TotalPrice; }
                        i++;
                    }
                    TotalPrice.Text = StringUtilities.ConvertToCurrencyText(totalPrice);                    
                }
            }
        }
        /// <summary>
        /// Caches spec drawings under a fixed folder in local application data, named after the
        /// requested file. A missing file is downloaded over SFTP and then opened if it is a PDF
        /// and Open is true. A cached file of zero length is deleted and downloaded again. A
        /// non-empty cached file is opened directly. Exceptions inside the try block are written to
        /// the console.
        /// </summary>
        private void FTPLinkDownload(string url, bool Open)
        {

            string appData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            // The format string has no placeholders and ends in a backslash, so appending the file
            // name gives the full destination path.
            string destinationDir = appData + string.Format("\\PlayDesigner\\DRAWINGS\\", "");
            string destinationPath = destinationDir + url;
            try
            {
                if (!Directory.Exists(destinationDir))
                {
                    Directory.CreateDirectory(destinationDir);
                }

                // The host and the specification account's user name and password are decrypted
                // from the configuration with its salt. The port is fixed at 22.
                PlayDesignerConfig pd = new PlayDesignerConfig();
                SFTPCredentials credentials = new SFTPCredentials
                {
                    Host = Security.Decrypt(pd.SFTP_Host, pd.Salt),
                    Port = 22,
                    UserName = Security.Decrypt(pd.SPECS_SFTP_Username, pd.Salt),
                    Password = Security.Decrypt(pd.SPECS_SFTP_Password, pd.Salt)
                };

                if (Directory.Exists(destinationDir) && File.Exists(destinationPath) == false)
                {
                    // The download is queued on the UI dispatcher at Render priority and this
                    // method returns first. Anything thrown inside the queued action is outside
                    // this method's try block.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        GTPWEBSRV1.SFTPDownloadFile(credentials, url, @"/", destinationDir);
                        // The file is opened only when the download produced it, the name ends in
                        // ".pdf" in any case, and Open was requested.
                        if (File.Exists(destinationPath) && url.Substring(url.Length - 4, 4).ToUpper() == ".PDF" && Open == true)
                            Run(destinationPath);
                    }), DispatcherPriority.Render);
                }
                else if (Directory.Exists(destinationDir) && File.Exists(destinationPath))
                {
                    bool zerolen = false;
                    // The file is opened read-only with FileShare.ReadWrite, so the length can be
                    // read even while another handle has the file open for writing.
                    using (FileStream fs = File.Open(destinationPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        int fileLength = (int)fs.Length;
                        if (fileLength == 0)
                            zerolen = true;
                    }
                    if (zerolen == true)
                    {
                        // zero length file, re-download it
                        try
                        {
                            // A failed delete is ignored and the download still runs.
                            File.Delete(destinationPath);
                        }
                        catch { }
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            GTPWEBSRV1.SFTPDownloadFile(credentials, url, @"/", destinationDir);
                            if (File.Exists(destinationPath) && url.Substring(url.Length - 4, 4).ToUpper() == ".PDF" && Open == true)
                                Run(destinationPath);
                        }), DispatcherPriority.Render);
                    }
                    else if (File.Exists(destinationPath) && url.Substring(url.Length - 4, 4).ToUpper() == ".PDF" && Open == true)
                        Run(destinationPath);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Opens the file with the shell's associated application. It returns false on a
        /// Win32Exception, for example when no program is registered for the file type. Any other
        /// exception propagates to the caller.
        /// </summary>
        private static bool Run(string fileName)
        {
            var info = new ProcessStartInfo { UseShellExecute = true };
            info.FileName = fileName;

            try
            {
                Process.Start(info);
                return true;
            }
            catch (System.ComponentModel.Win32Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Expects a lock date with a space between a slash-separated date and a colon-separated
        /// time, each of three numbers. DateTime receives the first date field as the month, the
        /// second as the day and the third as the year. A lock is unexpired while the server time
        /// is at or before the lock time plus the main window's LockDuration in days.
        /// </summary>
        private bool LockDateNotExpired(string lockDate)
        {
            bool IsNotExpired = false;
            DateTime serverTime = GALMELIN_Operations.GetSQLServerTime();
            string[] lockDateParse = lockDate.Split(' ');
            string[] YearParse = lockDateParse[0].Split('/');
            int Day = Convert.ToInt32(YearParse[0]);
            int Month = Convert.ToInt32(YearParse[1]);
            int Year = Convert.ToInt32(YearParse[2]);
            string[] TimeParse = lockDateParse[1].Split(':');
            int Hr = Convert.ToInt32(TimeParse[0]);
            int Min = Convert.ToInt32(TimeParse[1]);
            int Sec = Convert.ToInt32(TimeParse[2]);
            // For example, a date part of "3/15/…" becomes month 3, day 15.
            DateTime dtLocked = new DateTime(Year, Day, Month, Hr, Min, Sec);
            DateTime dtExpires = dtLocked.AddDays(_MainWindow.LockDuration);
            if (serverTime <= dtExpires)
            {
                Console.Write(string.Format("The current Date/Time is    > {0}\nThe expiration Date/Time is > {1}\nThe 30 day lock period has not expired.\n", serverTime.ToString(), dtExpires.ToString()));
                IsNotExpired = true;
            }
            return IsNotExpired;
        }
        #endregion
        #region Window Events
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// The button name picks the flags: names ending "_Rep" rebuild without pricing, and names
        /// ending "_Internal" rebuild with pricing. After the rebuild, TabPoints and TabPrice are
        /// set from the current tab's TotalPrice alone, without its overrides, replacing what the
        /// rebuild wrote.
        /// </summary>
        private void WindowState_Click(object sender, RoutedEventArgs e)
        {
            int tabIndex = TabControl_BOM.SelectedIndex;
            switch ((sender as Button).Name)
            {
                case "PointsOn_Rep":
                    PopulateTabControl_BOM(false, true, tabIndex);
                    break;
                case "PointsOff_Rep":
                    PopulateTabControl_BOM(false, false, tabIndex);
                    break;
                case "PointsOn_Internal":
                    PopulateTabControl_BOM(true, true, tabIndex);
                    break;
                case "PointsOff_Internal":
                    PopulateTabControl_BOM(true, false, tabIndex);
                    break;
                default:
                    break;
            }
            TabPoints.Text = Utilities.Utilities.GetPointFromAmount(_BOMdataList[tabIndex].TotalPrice).ToString();
            TabPrice.Text = StringUtilities.FormatCurrency(_BOMdataList[tabIndex].TotalPrice, false);
        }
        private void TabControl_BOM_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The index is -1 while the tab control has no selection, for example right after its
            // items are cleared.
            if ((sender as TabControl).SelectedIndex != -1)
            {
                int index = (sender as TabControl).SelectedIndex;
                // A tab total that includes a non-zero override is shown in blue.
                double itcTabTotal = _BOMdataList[index].TotalPrice + _BOMdataList[index].PriceOverrides;
                TabPrice.Text = StringUtilities.FormatCurrency(itcTabTotal, false);
                if (_BOMdataList[index].PriceOverrides != 0)
                    TabPrice.Foreground = Brushes.Blue;
                else
                    TabPrice.Foreground = Brushes.Black;
                // The same qualifying price the build writes at its end, so switching tabs does
                // not change this text.
                TabPoints.Text = StringUtilities.FormatCurrency(_TotalQualifyingPrice, false);
            }
        }
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                // Closes the window just as the OK button does.
                case Key.Oem3: //tilde
                    this.Close();
                    break;
            }
        }
        #endregion
        #region Minus Plus Buttons Events
        /// <summary>
        /// Rebuilds the row's context menu on each right button press from the row's Tag and the
        /// first child's item text. Links come from a matching part's SpecificationLinks. When
        /// there are neither flags nor links, the row's existing menu is left unchanged.
        /// </summary>
        private void BOMRowStack_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is StackPanel)
            {
                StackPanel sRow = sender as StackPanel;
                string structNum = string.Empty;
                string Item = (sRow.Children[0] as TextBox).Text;
                StackPanel sPanel = new StackPanel();
                List<Component2D> components = new List<Component2D>();
                if (sRow.Tag is List<object>)
                {
                    List<object> objs = sRow.Tag as List<object>;
                    if (objs.Count > 0 && objs[0] is List<Component2D>)
                        components = objs[0] as List<Component2D>;
                    if (objs.Count > 1 && objs[1] is string)
                        structNum = objs[1].ToString();
                    if (objs.Count > 2 && objs[2] is StackPanel)
                        sPanel = objs[2] as StackPanel;
                }
                List<string> Links = new List<string>();
                #region Hook up spec link from page that contains the spec links
                // Looks at parts in tabs whose StructureNumber matches, and uses the first part
                // with the same Item that has links. The break leaves only the inner loop, so a
                // later tab with the same structure number can replace the links.
                foreach (BOMData data in _BOMdataList)
                {
                    if (structNum == data.StructureNumber)
                    {
                        foreach (BOMPart part in data.BOMPartsList)
                        {
                            if (part.Item == Item && part.SpecificationLinks != null && part.SpecificationLinks.Count > 0)
                            {
                                Links = part.SpecificationLinks;
                                break;
                            }
                        }
                    }
                }
                #endregion
                StackPanel FlagStackPanel = new StackPanel() { Orientation = Orientation.Vertical, Margin = new Thickness(0) };
                // Every component adds one numbered line starting at 1, even when its Flag is
                // empty. Any row with components therefore has flags for the cases below.
                int flag = 1;
                foreach (Component2D component in components)
                {
                    TextBlock tb = new TextBlock() { Text = string.Format("[{0}] {1}", flag, component.Flag), Margin = new Thickness(0), Foreground = component.FlagColor };
                    FlagStackPanel.Children.Add(tb);
                    flag++;
                }
                // There are three menu shapes: flags only as one disabled item; links only, with
                // an optional reset; or links and an optional reset followed by the disabled flags
                // item.
                if (FlagStackPanel.Children.Count > 0 && Links.Count == 0)
                {
                    //just flags
                    ContextMenu cmFlags = new ContextMenu();
                    MenuItem miItem = new MenuItem() { Header = FlagStackPanel, HorizontalAlignment = HorizontalAlignment.Left, FontWeight = FontWeights.Normal, IsEnabled = false };
                    cmFlags.Items.Add(miItem);
                    sRow.ContextMenu = cmFlags;
                }
                else if (FlagStackPanel.Children.Count == 0 && Links.Count > 0)
                {
                    //just links
                    ContextMenu cmLinks = new ContextMenu();
                    foreach (string link in Links)
                    {
                        #region Show Menu
                        MenuItem miItem = new MenuItem();
                        // The header is the link text up to its first '.', and the Tag gets ".pdf"
                        // appended as the download name. For example, "AB.1" shows "AB" and
                        // fetches "AB.1.pdf".
                        miItem.Header = link.Split('.')[0];
                        miItem.Tag = link + ".pdf";
                        miItem.HorizontalAlignment = HorizontalAlignment.Left;
                        miItem.FontWeight = FontWeights.Normal;
                        // The icon path is relative to the application's pack location.
                        Uri uri = new Uri("../Images/PDF.png", UriKind.Relative);
                        BitmapImage bitmap = new BitmapImage(uri);
                        miItem.Icon = new Image()
                        {
                            Source = bitmap,
                            Width = 20,
                            Height = 20
                        };
                        miItem.Click += NewMenuItem_Click;
                        cmLinks.Items.Add(miItem);
                        #endregion
                    }
                    // The reset entry appears only in menus that have links, and only while the
                    // first component has a positive override.
                    if (components.Count > 0 && components[0].QtyOverride > 0)
                    {
                        MenuItem miItem1 = new MenuItem();
                        miItem1.Header = "Reset Qty";
                        miItem1.HorizontalAlignment = HorizontalAlignment.Left;
                        miItem1.FontWeight = FontWeights.Normal;
                        miItem1.Tag = new List<object>() { components, sPanel };
                        miItem1.Click += QtyResetMenuItem_Click;
                        cmLinks.Items.Add(miItem1);
                    }
                    sRow.ContextMenu = cmLinks;
                }
                else if (FlagStackPanel.Children.Count > 0 && Links.Count > 0)
                {
                    //both flags and links
                    ContextMenu cmFlagsAndLinks = new ContextMenu();
                    foreach (string link in Links)
                    {
                        #region Show Menu
                        MenuItem miItem = new MenuItem();
                        miItem.Header = link.Split('.')[0];
                        miItem.Tag = link + ".pdf";
                        miItem.HorizontalAlignment = HorizontalAlignment.Left;
                        miItem.FontWeight = FontWeights.Normal;
                        Uri uri = new Uri("../Images/PDF.png", UriKind.Relative);
                        BitmapImage bitmap = new BitmapImage(uri);
                        miItem.Icon = new Image()
                        {
                            Source = bitmap,
                            Width = 20,
                            Height = 20
                        };
                        miItem.Click += NewMenuItem_Click;
                        cmFlagsAndLinks.Items.Add(miItem);
                        #endregion
                    }
                    if (components.Count > 0 && components[0].QtyOverride > 0)
                    {
                        MenuItem miItem1 = new MenuItem();
                        miItem1.Header = "Reset Qty";
                        miItem1.HorizontalAlignment = HorizontalAlignment.Left;
                        miItem1.FontWeight = FontWeights.Normal;
                        miItem1.Tag = new List<object>() { components, sPanel };
                        miItem1.Click += QtyResetMenuItem_Click;
                        cmFlagsAndLinks.Items.Add(miItem1);
                    }
                    // This item is disabled, so the flag list stays visible but cannot be clicked.
                    MenuItem miItem2 = new MenuItem() { Header = FlagStackPanel, HorizontalAlignment = HorizontalAlignment.Left, FontWeight = FontWeights.Normal, IsEnabled = false };
                    cmFlagsAndLinks.Items.Add(miItem2);
                    sRow.ContextMenu = cmFlagsAndLinks;
                }
            }
        }
        /// <summary>
        /// Resets the first component's override to 0 after confirmation. The row's Qty cell then
        /// shows the part's Count and the AdjPrice cell shows Price × Count, using the child indexes
        /// set when the row was built. The Disc cell is left as it is.
        /// </summary>
        private void QtyResetMenuItem_Click(object sender, RoutedEventArgs e)
        {
            List<Component2D> components = new List<Component2D>();
            StackPanel sPanel = new StackPanel();
            // The Tag is expected to hold exactly two entries: the row's component list, then the
            // row panel.
            if (sender is MenuItem && (sender as MenuItem).Tag is List<object>)
            {
                List<object> objs = (sender as MenuItem).Tag as List<object>;
                if (objs.Count == 2)
                {
                    if (objs[0] is List<Component2D>)
                        components = objs[0] as List<Component2D>;
                    if (objs[1] is StackPanel)
                        sPanel = objs[1] as StackPanel;
                }
                string Item = string.Empty;
                // The confirmation prompt names the first component's ComponentName.
                if (components.Count > 0)
                    Item = components[0].ComponentName;

                MessageBoxResult mbr = MessageBox.Show(string.Format("Are you sure you want to reset the quantity for {0}?", Item), "Reset Quantity", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (mbr == MessageBoxResult.Yes)
                {
                    components[0].QtyOverride = 0;
                    BOMPart bompart = (sPanel.Children[2] as TextBox).Tag as BOMPart;
                    (sPanel.Children[2] as TextBox).Text = bompart.Count.ToString();
                    (sPanel.Children[4] as TextBox).Text = StringUtilities.FormatCurrency(bompart.Price * bompart.Count, false);

                    // Totals are recomputed the same way as in the plus and minus handlers.
                    TabPrice.Text = StringUtilities.ConvertToCurrencyText(GetTabPrice(TabControl_BOM.SelectedIndex));
                    double totalPrice = 0;
                    int i = 0;
                    foreach (BOMData data in _BOMdataList)
                    {
                        if (data.ProductType != "Structure")
                        {
                            totalPrice += GetTabPrice(i);
                        }
                        else
                        { totalPrice += data.TotalPrice; }
                        i++;
                    }
                    TotalPrice.Text = StringUtilities.ConvertToCurrencyText(totalPrice);
                }
            }
        }
        private void BOMRowStack_MouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is StackPanel)
            {
                StackPanel sRow = sender as StackPanel;
                // Hover colour; leaving the row restores white.
                sRow.Background = new SolidColorBrush(Color.FromRgb(216, 244, 255));
            }
        }
        private void BOMRowStack_MouseLeave(object sender, MouseEventArgs e)
        {
            if (sender is StackPanel)
            {
                StackPanel sRow = sender as StackPanel;
                sRow.Background = Brushes.White;
            }
        }
        /// <summary>
        /// Records the requested file name for deletion, then downloads and opens it. Any exception
        /// here is swallowed.
        /// </summary>
        private void NewMenuItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MenuItem Item = sender as MenuItem;
                _FilesToDelete.Add(Item.Tag.ToString());
                FTPLinkDownload(Item.Tag.ToString(), true);
            }
            catch { }
        }

        bool active = true;
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        /// <summary>
        /// Builds one block per tab: a header line with the structure number and system type, then
        /// one tab-separated line per part taken from BOMPartsList. These lines are unmerged and
        /// use Count without overrides. The points column is written only when _ShowPoints is set.
        /// Each block ends with a totals line, and the text is written to a file chosen in a save
        /// dialog.
        /// </summary>
        private void ExportBtn_Click(object sender, RoutedEventArgs e)
        {
            string fileContents = string.Empty;
            foreach (BOMData data in _BOMdataList)
            {
                string fileheader = string.Format("{0} ({1})\nPart#\tDescription\tQty\tPrice (ea.)\tPrice Total\tPoints\n", data.StructureNumber, data.SystemType);

                if (!_ShowPoints)
                    fileheader = string.Format("{0} ({1})\nPart#\tDescription\tQty\tPrice (ea.)\tPrice Total\n", data.StructureNumber, data.SystemType);

                double totalPrice = 0;
                string fileContent = string.Empty;

                foreach (BOMPart part in data.BOMPartsList)
                {
                    double weight = part.component2Ds.Count > 0 ? part.component2Ds[0].Weight : 0;
                    string fileLine = string.Format("{0}\t{1}\t{2}\t{3}\t{4}\t{5}", part.Item, part.Description, part.Count, part.Price, part.Price * part.Count, part.Points);
                    if (!_ShowPoints)
                        fileLine = string.Format("{0}\t{1}\t{2}\t{3}\t{4}", part.Item, part.Description, part.Count, part.Price, part.Price * part.Count);

                    // A part on any of the four exclusion lists, checked by Family or Filename,
                    // gets "N/A" as its points value.
                    if ((DisqualifiedFamiliesFromPoints.Contains(part.Family) == true ||
                        DisqualifiedItemsFromPoints.Contains(part.Filename) == true ||
                        ItemsThatDoNotAccumilatePoints.Contains(part.Filename) == true) ||
                        FamiliesThatDoNotAccumilatePoints.Contains(part.Family))
                    {
                        fileLine = string.Format("{0}\t{1}\t{2}\t{3}\t{4}\t{5}", part.Item, part.Description, part.Count, part.Price, part.Price * part.Count, "N/A");
                        if (!_ShowPoints)
                            fileLine = string.Format("{0}\t{1}\t{2}\t{3}\t{4}", part.Item, part.Description, part.Count, part.Price, part.Price * part.Count);
                    }

                    // Every line but the last is followed by a newline. The last part is found by
                    // reference, so the totals text that follows begins right after it.
                    if (part != data.BOMPartsList[data.BOMPartsList.Count - 1])
                        fileContent += string.Format("{0}\n", fileLine);
                    else
                        fileContent += string.Format("{0}", fileLine);
                    // The tab total is the sum of Price × Count. For example, parts at 10 × 2 and
                    // 5 × 1 give 25.
                    totalPrice += part.Price * part.Count;
                }
                // The four tabs before the number place the total in the fifth column, under Price
                // Total.
                fileContent += string.Format("\n\nTotals:\t\t\t\t{0}", totalPrice);
                fileContents += string.Format("{0}\n{1}\n", fileheader, fileContent);
            }

            Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog() { Filter = "Tab-Delimited Text File|*.txt", DefaultExt = ".txt" };
            bool? dialogResult = saveFileDialog.ShowDialog();
            if (dialogResult == true)
            {
                // Save document
                if (saveFileDialog.FileName != null && saveFileDialog.FileName != string.Empty)
                {
                    System.IO.FileInfo fi = new FileInfo(saveFileDialog.FileName);
                    // Deleting the old file lets the append-mode writer start from an empty file.
                    // If the delete fails, the new text is added after the old content.
                    if (File.Exists(saveFileDialog.FileName))
                    {
                        try
                        {
                            File.Delete(saveFileDialog.FileName);
                        }
                        catch { }
                    }
                    System.IO.StreamWriter file = new System.IO.StreamWriter(string.Format("{0}", saveFileDialog.FileName), true);
                    // WriteLine adds one more newline after all the blocks.
                    file.WriteLine(fileContents);
                    file.Close();
                }
            }
        }
        #endregion
    }
}
