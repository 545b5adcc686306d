/*
 * Runs a window that lists bill-of-materials components held in the owner window's
 * BOMDataDictionary, filtered by part number and description and split into pages. The constructor
 * reloads colour data, downloads and parses the BOM text file, fills the static AXItemsDictionary
 * from an ItemsSyncs.csv file, and then draws page 1 through SearchFunction and PopulateBOMsList.
 * PopulateBOMsList applies the search boxes and builds one row StackPanel per component key. The
 * navigation, reset and refresh handlers move _PageNumber or reload the data and redraw through
 * the same method. Clicking a row locks the list and opens a sub-items panel; CancelBtn_Click
 * restores it. Descriptions throughout are looked up by item id in AXItemsDictionary and are blank
 * when an id has no entry.
 */
using PlayDesignerData.COLOR;
using PurchaseManager.DataStructures;
using System;
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;
using System.IO;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using GraphicsHelper;
using System.Windows.Shapes;
using System.Threading;

namespace PurchaseManager.UI.Forms
{
    /// <summary>
    /// Interaction logic for ManageBOMs.xaml
    /// </summary>
    public partial class ManageBOMs : Window
    {
        /// <summary>
        /// Owner window that holds BOMDataDictionary, PM_Options, UserPermissions and the BOM file
        /// reader. This window both reads that dictionary and replaces it whenever it reloads the
        /// file.
        /// </summary>
        private MainWindow _MainWindow;
        private bool _AdministratorRights = false;
        private BOMDataType _ActiveItem = new BOMDataType() { Component = "N/A" };
        /// <summary>
        /// Paging state. _PageNumber is 1-based. _PageSize is the number of rows per page and is
        /// replaced from LinesCb. _RecordCount is the number of keys left after the search filter
        /// in the last PopulateBOMsList call, and the navigation handlers use it to find the last
        /// page.
        /// </summary>
        private int _PageNumber = 1;
        private int _PageSize = 100;
        private int _RecordCount = 0;
        private bool _ShowInactive = false;
        private bool _AffectMain = false;
        /// <summary>
        /// Static, so every instance of this window shares one timer and its Interval. As a Windows
        /// Forms timer, its Tick runs on the thread that owns it.
        /// </summary>
        private static System.Windows.Forms.Timer DelayTimer = new System.Windows.Forms.Timer();
        // Arrow Button Height Settings
        private double SubItemsOpenHeight = 248;
        /// <summary>
        /// Sub-items row heights in pixels. The arrow buttons grow the row from SubItemsOpenHeight
        /// up to SubItemsOpenMAXHeight in steps of 100. SubItemsClosedHeight is the height used
        /// when no component is open.
        /// </summary>
        private double SubItemsOpenMAXHeight = 648;
        private double SubItemsClosedHeight = 30;
        /// <summary>
        /// Chooses the source of ItemsSyncs.csv in the constructor. True reads the local cache
        /// under LocalAXPath; false reads PDU.Instance.ZalviRiaItemsSyncPath.
        /// </summary>
        private bool ReadFromLocal = true;

        private static string AXFolderPath = "PlayDesigner\\SUPPORT\\AX\\";
        private static string LocalAppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        /// <summary>
        /// Resolves to LocalApplicationData\PlayDesigner\SUPPORT\AX\ with a trailing separator, so
        /// a file name can be appended directly. It is the same folder that
        /// ReadDataIntoAXItemsDictionary copies its cached CSV into.
        /// </summary>
        private static string LocalAXPath = string.Format("{0}\\{1}", LocalAppDataPath, AXFolderPath);

        public string ErrorMessage { get; set; }

        /// <summary>
        /// Item records keyed by ItemId and shared by all instances, because the field is static.
        /// ReadDataIntoAXItemsDictionary clears and refills it. Rows, sub-items and the description
        /// search read ItemName from it.
        /// </summary>
        private static Dictionary<string, AXItems> _AXItemsDictionary = new Dictionary<string, AXItems>();
        public static Dictionary<string, AXItems> AXItemsDictionary
        {
            get { return _AXItemsDictionary; }
            set { _AXItemsDictionary = value; }
        }

        /// <summary>
        /// Set in the constructor to the local BINARIES folder, with a trailing separator. The
        /// constructor, ResetSearch and RefreshSearchResults join it with PM_Options.BOMFilename to
        /// find the BOM text file.
        /// </summary>
        private string _BinariesPath = string.Empty;


        /// <summary>
        /// Order matters here. The BOM file is downloaded before the local copy is parsed, and
        /// AXItemsDictionary is filled before SearchFunction draws rows, because row descriptions
        /// are looked up in it.
        /// </summary>
        public ManageBOMs(MainWindow mw)
        {
            InitializeComponent();
            _MainWindow = mw;

            // The command buttons stay hidden until a row is clicked; LineItemStack_MouseDown
            // shows them and CancelBtn_Click hides them again.
            CommandButtonsStack.Visibility = Visibility.Hidden;

            string colorpath = _MainWindow.SupportPath + "ColorData.xml";
            ColorManager.Instance.ReadListFromXML(colorpath, false);
            // Fetches the BOM file named in the options. If the file is then not present locally,
            // the owner's existing BOMDataDictionary is kept.
            mw.DownloadPCMBOMDataXML(_MainWindow.PM_Options.BOMFilename);

            _BinariesPath = PDU.Instance.LocalApplicationDataPath + "\\PlayDesigner\\BINARIES\\";
            string localfpath = _BinariesPath + _MainWindow.PM_Options.BOMFilename;
            if (File.Exists(localfpath)) mw.BOMDataDictionary = _MainWindow.ReadPCMBOMDataTextFile(localfpath, '\t');

            // With ReadFromLocal set, this reads the cache that an earlier read copied into
            // LocalAXPath.
            bool synched = ReadFromLocal ? ReadDataIntoAXItemsDictionary(LocalAXPath, "All") : ReadDataIntoAXItemsDictionary(PDU.Instance.ZalviRiaItemsSyncPath, "All");

            UpdateHeaders();

            // Resets to page 1 and builds the first page from the owner's dictionary.
            SearchFunction(true);
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Handlers are attached once the content has rendered, so events raised while the
            // window is being built do not reach them.
            LinesCb.SelectionChanged += LinesCb_SelectionChanged;

            // Minimizes the owner only when _AffectMain is set and the user has some
            // ManagePurchaseParts permission; Window_Closed restores it under the same condition.
            if (_AffectMain && _MainWindow.UserPermissions.ManagePurchaseParts != (int)PermissionLevel.None)
                _MainWindow.WindowState = WindowState.Minimized;

            PartNumberSearchTb.KeyDown += SearchTb_KeyDown;
            DescripitionSearchTb.KeyDown += SearchTb_KeyDown;
        }

        /// <summary>
        /// Pressing Return in either search box runs the same search as the search button and
        /// starts again at page 1.
        /// </summary>
        private void SearchTb_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                SearchFunction(false);
            }
        }

        /// <summary>
        /// Changes the page size to the number shown in the selected ComboBoxItem and redraws page
        /// 1. Selecting 50, for example, gives _PageSize 50 and _PageNumber 1. While no records
        /// have been counted, the selection is forced back to index 0.
        /// </summary>
        private void LinesCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ComboBox && _RecordCount > 0)
            {
                ComboBox cb = sender as ComboBox;
                // The items are expected to be ComboBoxItems whose Content is a number.
                ComboBoxItem cbi = cb.Items[cb.SelectedIndex] as ComboBoxItem;
                string item = cbi.Content.ToString();
                int size = 0;
                // If the content does not parse, size stays 0 and that value becomes the page
                // size.
                Int32.TryParse(item, out size);
                _PageSize = size;
                _PageNumber = 1;

                // Page 1 is redrawn because the old page number may lie past the end at the new
                // size.
                PopulateBOMsList(_MainWindow.BOMDataDictionary, "", _PageNumber);
            }
            else
                LinesCb.SelectedIndex = 0;
        }

        /// <summary>
        /// Undoes the minimizing done in Window_ContentRendered, under the same permission check.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            if (_AffectMain && _MainWindow.UserPermissions.ManagePurchaseParts != (int)PermissionLevel.None)
                _MainWindow.WindowState = WindowState.Normal;
        }

        // Creates TextBoxes to contain the Header Texts matching the Buttons above
        private void CreateTextBoxInStackPanel(string text, string tagText, Brush foreground, Button header, StackPanel destinationStack)
        {
            // Each cell copies its width, margin and horizontal alignment from the matching header
            // button so that the columns line up. Hit-testing is off, so mouse events fall through
            // to the row StackPanel that carries the handlers.
            TextBox txb = new TextBox()
            {
                Text = text,
                Width = header.Width,
                FontWeight = FontWeights.Normal,
                FontSize = 11,
                IsReadOnly = true,
                Margin = header.Margin,
                BorderThickness = new Thickness(0.0),
                HorizontalContentAlignment = header.HorizontalContentAlignment,
                VerticalContentAlignment = VerticalAlignment.Center,
                Background = Brushes.Transparent,
                Foreground = foreground,
                IsHitTestVisible = false,
                Tag = tagText
            };
            destinationStack.Children.Add(txb);
        }

        /// <summary>
        /// Sub-item variant. Callers set the colours, read-only state and visibility, and the
        /// returned TextBox stays hit-testable.
        /// </summary>
        private TextBox CreateTextBoxInStackPanel(string text, string tagText, Brush background, Brush foreground, bool isreadonly,
            Button button, StackPanel destinationStack, Visibility vis)
        {
            TextBox txb = new TextBox()
            {
                Text = text,
                Width = button.Width,
                FontWeight = FontWeights.Normal,
                IsReadOnly = isreadonly,
                Margin = button.Margin,
                BorderThickness = new Thickness(0.0),
                HorizontalContentAlignment = button.HorizontalContentAlignment,
                VerticalContentAlignment = VerticalAlignment.Center,
                Background = background,
                Foreground = foreground,
                Visibility = vis,
                Tag = tagText
            };
            destinationStack.Children.Add(txb);

            return txb;
        }

        private void UpdateHeaderButtons()
        {
        }

        /// <summary>
        /// Rebuilds the visible page from scratch. It clears the rows, filters the keys by the
        /// search boxes, counts what is left into _RecordCount, and takes the slice for pageNumber.
        /// Each remaining key gets a row of Number, Component, Description and line count cells.
        /// OrderBy is not read in this method.
        /// </summary>
        private void PopulateBOMsList(Dictionary<string, List<BOMDataType>> SortedBOMs, string OrderBy, int pageNumber)
        {
            BOMLineItemsStack.Children.Clear();

            UpdateHeaderButtons();

            // PAGING
            _RecordCount = SortedBOMs.Keys.Count();

            int num = 1;
            if (pageNumber > 1) num = ((_PageSize * (pageNumber - 1)) + 1);

            // Search Box filter component list
            Dictionary<string, List<BOMDataType>> searchListDictionary = SortedBOMs;
            // Part number matching is a case-sensitive substring test on the component key.
            // Description matching needs an AXItemsDictionary entry for the key, so keys without
            // one are dropped whenever the description box has text. When both boxes have text, a
            // key must match both tests.
            if (PartNumberSearchTb.Text.Trim() != string.Empty || DescripitionSearchTb.Text.Trim() != string.Empty)
            {
                if (PartNumberSearchTb.Text.Trim() != string.Empty && DescripitionSearchTb.Text.Trim() == string.Empty)
                    searchListDictionary = SortedBOMs.Where(b => b.Key.Contains(PartNumberSearchTb.Text.Trim())).ToDictionary(kvp => kvp.Key, kvp => kvp.Value.ToList());
                else if (PartNumberSearchTb.Text.Trim() == string.Empty && DescripitionSearchTb.Text.Trim() != string.Empty)
                    searchListDictionary = SortedBOMs.Where(b => AXItemsDictionary.ContainsKey(b.Key) ? AXItemsDictionary[b.Key].ItemName.Contains(DescripitionSearchTb.Text.Trim()) : false).ToDictionary(kvp => kvp.Key, kvp => kvp.Value.ToList());
                else if (PartNumberSearchTb.Text.Trim() != string.Empty && DescripitionSearchTb.Text.Trim() != string.Empty)
                    searchListDictionary = SortedBOMs.Where(b => b.Key.Contains(PartNumberSearchTb.Text.Trim()) ? AXItemsDictionary.ContainsKey(b.Key) ? AXItemsDictionary[b.Key].ItemName.Contains(DescripitionSearchTb.Text.Trim()) : false : false).ToDictionary(kvp => kvp.Key, kvp => kvp.Value.ToList());
            }
            // This count drives Next and Last, so paging follows the filtered set and not the full
            // dictionary.
            _RecordCount = searchListDictionary.Keys.Count();

            // Worked example: pageNumber 3 with _PageSize 100 skips 200 keys and takes up to 100,
            // so it shows keys 201 to 300 in dictionary enumeration order.
            var data = searchListDictionary.Keys.Skip((pageNumber - 1) * _PageSize).Take(_PageSize);

            List<string> dataSlice = data.ToList();
            double ppCount = 0;
            int number = 1;

            // Invoke runs at ContextIdle, so pending work of higher priority, such as layout, is
            // processed first, and the call returns only after every row has been added.
            Dispatcher.Invoke(() =>
            {
                foreach (string key in dataSlice)
                {
                    StackPanel sp = new StackPanel() { Orientation = Orientation.Horizontal, Background = Brushes.White, Margin = new Thickness(0.0, 0.0, 0, 3.0), VerticalAlignment = VerticalAlignment.Top, Tag = key };
                    Brush Foreground = Brushes.Black;
                    // The Number column starts at 1 on every page, because number is reset for
                    // each call.
                    CreateTextBoxInStackPanel(number.ToString(), "Number", Foreground, NumberBtn, sp);
                    number++;
                    CreateTextBoxInStackPanel(key, "Component", Foreground, ComponentBtn, sp);
                    string description = AXItemsDictionary.ContainsKey(key) ? AXItemsDictionary[key].ItemName : string.Empty;
                    CreateTextBoxInStackPanel(description, "Description", Foreground, DescriptionBtn, sp);
                    // Line count for the component, taken from the unfiltered SortedBOMs list for
                    // the key.
                    string count = SortedBOMs[key].Count().ToString();
                    CreateTextBoxInStackPanel(count, "SubItemsCount", Foreground, SubItemsCountBtn, sp);

                    // The handlers read the key from Tag to find the component in
                    // BOMDataDictionary.
                    sp.MouseEnter += LineItemStack_MouseEnter;
                    sp.MouseLeave += LineItemStack_MouseLeave;
                    sp.MouseDown += LineItemStack_MouseDown;

                    BOMLineItemsStack.Children.Add(sp);

                    ppCount++;
                }
            }, System.Windows.Threading.DispatcherPriority.ContextIdle);

            // Shows rows on this page followed by the total keys before filtering, for example
            // "100 [2500]".
            BOM_CountTb.Text = string.Format("{0} [{1}]", ppCount.ToString(), SortedBOMs.Keys.Count());
        }

        /// <summary>
        /// Replaces the contents of the sub-items panel with one row per BOM line, in list order.
        /// </summary>
        private void PopulateSubItemsStack(List<BOMDataType> SubItems, StackPanel SubItemsStack)
        {
            SubItemsStack.Children.Clear();
            foreach (BOMDataType item in SubItems)
            {
                SubItemsStack.Children.Add(CreateSubItem(item));
            }
        }

        /// <summary>
        /// Builds one sub-item row. The Tag holds the BOMDataType itself rather than a key.
        /// </summary>
        private StackPanel CreateSubItem(BOMDataType subitem)
        {
            StackPanel sp = new StackPanel() { Orientation = Orientation.Horizontal, Background = Brushes.Transparent, Margin = new Thickness(0.0, 0.0, 0, 3.0), VerticalAlignment = VerticalAlignment.Top, IsHitTestVisible = true, Tag = subitem };
            // A Button that is never displayed and only serves as a template for width, margin and
            // alignment. Its Width is reset before each cell to the matching header's width.
            Button button = new Button() { Width = 90, Margin = new Thickness(5, 0, 0, 0), HorizontalContentAlignment = HorizontalAlignment.Left };

            button.Width = PCM_ITEMID_Header.Width;
            // An empty PCM_ITEMID is shown as "---" on a transparent background.
            if (subitem.PCM_ITEMID != string.Empty)
                CreateTextBoxInStackPanel(subitem.PCM_ITEMID, "PCM_ITEMID", Brushes.White, Brushes.Black, true, button, sp, Visibility.Visible);
            else
                CreateTextBoxInStackPanel("---", "PCM_ITEMID", Brushes.Transparent, Brushes.Black, true, button, sp, Visibility.Visible);

            button.Width = ItemId_Header.Width;
            CreateTextBoxInStackPanel(subitem.ItemId, "ItemId", Brushes.White, Brushes.Black, true, button, sp, Visibility.Visible);

            button.Width = Description_Header.Width;
            // The description comes from AXItemsDictionary by ItemId and is blank when the id has
            // no entry.
            string Description = AXItemsDictionary.ContainsKey(subitem.ItemId) ? AXItemsDictionary[subitem.ItemId].ItemName : string.Empty;
            CreateTextBoxInStackPanel(Description, "Description", Brushes.White, Brushes.Black, true, button, sp, Visibility.Visible);

            button.Width = ColorAttribute_Header.Width;
            // The colour attribute is shown through its ToString text.
            CreateTextBoxInStackPanel(subitem.ColorAttribute.ToString(), "ColorAttribute", Brushes.White, Brushes.Black, true, button, sp, Visibility.Visible);

            button.Width = BOMQty_Header.Width;
            button.HorizontalContentAlignment = HorizontalAlignment.Center;
            double qty = 0.0;
            // BOMQty is a string. A value that does not parse shows as "0", and parsing normalizes
            // the text, so "2.50" shows as "2.5".
            double.TryParse(subitem.BOMQty, out qty);
            string tqty = qty.ToString();
            CreateTextBoxInStackPanel(tqty, "BOMQty", Brushes.White, Brushes.Black, true, button, sp, Visibility.Visible);

            return sp;
        }

        private void UpdateSubComponentsList(Dictionary<string, List<ComponentData>> QuoteItemsDictionary, string OrderBy, double moreAmount)
        {
        }

        private void UpdateLineItemDetailStack(BOMDataType item, bool updateSubItemsCount)
        {
        }

        /// <summary>
        /// On leaving a row that is in the dictionary, the background changes to WhiteSmoke rather
        /// than White. CancelBtn_Click later resets every row that is not White.
        /// </summary>
        private void LineItemStack_MouseLeave(object sender, MouseEventArgs e)
        {
            StackPanel sp = sender as StackPanel;
            if (_MainWindow.BOMDataDictionary.ContainsKey(sp.Tag.ToString()))
            {
                List<BOMDataType> list = _MainWindow.BOMDataDictionary[sp.Tag.ToString()];
                BOMDataType selectedBOMData = list.First();
                UpdateLineItemDetailStack(selectedBOMData, true);
                sp.Background = Brushes.WhiteSmoke;
            }
        }

        private void LineItemStack_MouseEnter(object sender, MouseEventArgs e)
        {
            StackPanel sp = sender as StackPanel;
            if (_MainWindow.BOMDataDictionary.ContainsKey(sp.Tag.ToString()))
            {
                List<BOMDataType> list = _MainWindow.BOMDataDictionary[sp.Tag.ToString()];
                BOMDataType selectedBOMData = list.First();
                UpdateLineItemDetailStack(selectedBOMData, true);
                // Hover highlight for rows whose key is in BOMDataDictionary.
                sp.Background = Converter.GetBrushFromHexString("#FF9FE6FF");
            }
        }

        /// <summary>
        /// A left click, with the right button up, locks the search bar, header and list against
        /// further clicks and opens the sub-items panel for the clicked component. CancelBtn_Click
        /// reverses each of these changes.
        /// </summary>
        private void LineItemStack_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is StackPanel)
            {
                StackPanel sp = sender as StackPanel;
                if (e.LeftButton == MouseButtonState.Pressed && e.RightButton == MouseButtonState.Released)
                {
                    BOMSearchStack.IsHitTestVisible = false;
                    BOMSearchStack.Opacity = 1.0;

                    HeaderStack.IsHitTestVisible = false;
                    HeaderStack.Opacity = 1.0;

                    BOMLineItemsStack.IsHitTestVisible = false;
                    ResultsScroller.IsHitTestVisible = false;
                    // NaN lets the results scroller size itself while a component is open;
                    // CancelBtn_Click sets it back to 660.
                    ResultsScroller.Height = double.NaN;

                    if (_MainWindow.BOMDataDictionary.ContainsKey(sp.Tag.ToString()))
                    {
                        List<BOMDataType> list = _MainWindow.BOMDataDictionary[sp.Tag.ToString()];
                        // The first BOM line supplies the component id used for the header text
                        // boxes.
                        BOMDataType selectedBOMData = list.First();
                        TopLevelPNTb.Text = selectedBOMData.Component;
                        string desc = AXItemsDictionary.ContainsKey(selectedBOMData.Component) ? AXItemsDictionary[selectedBOMData.Component].ItemName : string.Empty;
                        TopLevelDescTb.Text = desc;
                        // Growing the panel is offered only when the component has more than 10
                        // lines.
                        if (list.Count > 10)
                        {
                            UpArrowBtn.IsEnabled = true;
                            UpArrowBtn.Opacity = 1;
                        }
                        CancelBtn.IsEnabled = true;
                        CancelBtn.Opacity = 1;

                        if (list.Count() > 0)
                        {
                            // Opens at SubItemsOpenHeight with a 184-pixel scroller. The arrow
                            // handlers treat 184 as the base height when deciding whether
                            // shrinking is possible.
                            SubItems.Height = new GridLength(SubItemsOpenHeight);
                            SubItemsScroller.Height = 184;
                            SubItemDetailStack.Visibility = Visibility.Visible;
                            PopulateSubItemsStack(list, SubItemsStack);
                            SubItemsScroller.ScrollToTop();
                            this.UpdateLayout();
                        }
                        else
                        {
                            SubItems.Height = new GridLength(SubItemsClosedHeight);
                            SubItemDetailStack.Visibility = Visibility.Collapsed;
                            this.UpdateLayout();
                        }

                        CommandButtonsStack.Visibility = Visibility.Visible;
                    }
                }
            }
        }

        /// <summary>
        /// Grows the sub-items row and its scroller by 100 each, up to SubItemsOpenMAXHeight.
        /// Starting at 248, four clicks reach 648 and a fifth does nothing.
        /// </summary>
        private void UpArrowBtn_Click(object sender, RoutedEventArgs e)
        {
            double amount = 100;
            // The current row height is read back through the GridLength's text and converted to a
            // number.
            double currHeight = Convert.ToDouble(SubItems.Height.ToString());
            if ((currHeight + amount) <= SubItemsOpenMAXHeight)
            {
                currHeight = currHeight + amount;
                SubItems.Height = new GridLength(currHeight);
                SubItemsScroller.Height = SubItemsScroller.Height + amount;
                SubItemsScroller.ScrollToTop();

                // Once the scroller is taller than its 184 base, shrinking is enabled. The first
                // click takes it from 184 to 284.
                if (SubItemsScroller.Height > 184)
                {
                    DownArrowBtn.IsEnabled = true;
                    DownArrowBtn.Opacity = 1;
                }
                else
                {
                    DownArrowBtn.IsEnabled = false;
                    DownArrowBtn.Opacity = 0.5;
                }
                this.UpdateLayout();
            }
        }

        /// <summary>
        /// Reverses UpArrowBtn_Click by 100, but never below SubItemsOpenHeight. At 348 the row
        /// drops to 248, the scroller drops from 284 to 184, and DownArrowBtn is disabled again.
        /// </summary>
        private void DownArrowBtn_Click(object sender, RoutedEventArgs e)
        {
            double amount = 100;
            double currHeight = Convert.ToDouble(SubItems.Height.ToString());
            if ((currHeight - amount) >= SubItemsOpenHeight)
            {
                currHeight = currHeight - amount;
                SubItems.Height = new GridLength(currHeight);
                SubItemsScroller.Height = SubItemsScroller.Height - amount;
                SubItemsScroller.ScrollToTop();

                if (SubItemsScroller.Height > 184)
                {
                    DownArrowBtn.IsEnabled = true;
                    DownArrowBtn.Opacity = 1;
                }
                else
                {
                    DownArrowBtn.IsEnabled = false;
                    DownArrowBtn.Opacity = 0.5;
                }
                this.UpdateLayout();
            }
        }

        /// <summary>
        /// Clears both search boxes, reparses the BOM file when it exists, and redraws page 1 with
        /// no filter.
        /// </summary>
        private void ResetSearch()
        {
            PartNumberSearchTb.Text = string.Empty;
            DescripitionSearchTb.Text = string.Empty;
            string localfpath = _BinariesPath + _MainWindow.PM_Options.BOMFilename;
            if (File.Exists(localfpath)) _MainWindow.BOMDataDictionary = _MainWindow.ReadPCMBOMDataTextFile(localfpath, '\t');
            _PageNumber = 1;
            PopulateBOMsList(_MainWindow.BOMDataDictionary, "", _PageNumber);
        }

        private void ResetBtn_Click(object sender, RoutedEventArgs e)
        {
            ResetSearch();
        }

        /// <summary>
        /// Restores the list view after a row was opened. It turns hit-testing back on, resets the
        /// scroller to 660 and returns every highlighted row to White. It then clears the header
        /// texts, disables the arrow and cancel buttons and closes the sub-items panel.
        /// </summary>
        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            BOMSearchStack.IsHitTestVisible = true;
            BOMSearchStack.Opacity = 1.0;

            HeaderStack.IsHitTestVisible = true;
            HeaderStack.Opacity = 1.0;

            ResultsScroller.IsHitTestVisible = true;
            ResultsScroller.Height = 660;

            foreach (object o in BOMLineItemsStack.Children)
            {
                if (o is StackPanel)
                {
                    // Rows change background through hover (blue) and mouse leave (WhiteSmoke), so
                    // any row that is not White is reset.
                    if ((o as StackPanel).Background != Brushes.White)
                    {
                        StackPanel sp = o as StackPanel;
                        sp.Background = Brushes.White;
                    }
                }
            }

            TopLevelPNTb.Text = string.Empty;
            TopLevelDescTb.Text = string.Empty;
            UpArrowBtn.IsEnabled = false;
            UpArrowBtn.Opacity = 0.5;
            DownArrowBtn.IsEnabled = false;
            DownArrowBtn.Opacity = 0.5;
            CancelBtn.IsEnabled = false;
            CancelBtn.Opacity = 0.5;
            CommandButtonsStack.Visibility = Visibility.Hidden;
            // The layout is updated at the closed height before the detail stack is collapsed and
            // its rows are removed.
            SubItems.Height = new GridLength(SubItemsClosedHeight);
            this.UpdateLayout();
            SubItemDetailStack.Visibility = Visibility.Collapsed;
            SubItemsStack.Children.Clear();

            // The list accepts clicks again only after the panel has been reset.
            BOMLineItemsStack.IsHitTestVisible = true;
        }

        /// <summary>
        /// Shows the wait overlay, then reparses the BOM file and reruns the search, hiding the
        /// overlay when done. The overlay is shown before the work is queued.
        /// </summary>
        private void RefreshSearchResults(bool ReParseData, bool silent)
        {
            WaitTb.Text = "Please Wait...";
            WaitBorder.Visibility = Visibility.Visible;

            if (ReParseData)
            {
                // Queued at ContextIdle, so higher-priority work such as rendering the wait text
                // can run before the reload.
                Dispatcher.Invoke(() =>
                {
                    string localfpath = _BinariesPath + _MainWindow.PM_Options.BOMFilename;
                    if (File.Exists(localfpath)) _MainWindow.BOMDataDictionary = _MainWindow.ReadPCMBOMDataTextFile(localfpath, '\t');

                    SearchFunction(silent);

                    WaitBorder.Visibility = Visibility.Collapsed;

                }, System.Windows.Threading.DispatcherPriority.ContextIdle);
            }
        }

        private void RefreshBtn_Click(object sender, RoutedEventArgs e)
        {
            RefreshSearchResults(true, false);
        }

        /// <summary>
        /// Ends a status message. It stops the shared timer and clears the status text.
        /// </summary>
        private void DelayTimer_Tick(Object myObject, EventArgs myEventArgs)
        {
            DelayTimer.Stop();
            StatusTb.Foreground = Brushes.Black;
            StatusTb.Text = string.Empty;
        }

        /// <summary>
        /// Shows a status message that DelayTimer_Tick clears later. With command "+" the delay is
        /// added to the current interval and the text is appended after a space. Any other command
        /// replaces both the interval and the text.
        /// </summary>
        private void DelayTimer_Write(string text, string command, Brush colorBrush, int delay)
        {
            StatusTb.Foreground = colorBrush;
            DelayTimer.Enabled = true;
            if (command == "+")
                DelayTimer.Interval += delay;
            else
                DelayTimer.Interval = delay;
            DelayTimer.Start();
            // Tick is attached on each call to this method.
            DelayTimer.Tick += DelayTimer_Tick;
            if (command == "+")
            {
                if (StatusTb.Text != string.Empty) StatusTb.Text += " " + text;
                else StatusTb.Text += text;
            }
            else StatusTb.Text = text;
        }

        private void UpdateHeaders()
        {
        }

        private void SortBtn_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Every search starts again at page 1; PopulateBOMsList reads the search boxes itself. The
        /// silent flag is not read here.
        /// </summary>
        private void SearchFunction(bool silent)
        {
            _PageNumber = 1;
            PopulateBOMsList(_MainWindow.BOMDataDictionary, "", _PageNumber);
        }

        private void BOM_SearchBtn_Click(object sender, RoutedEventArgs e)
        {
            SearchFunction(false);
        }

        /// <summary>
        /// Moves forward only while a next page exists. With 250 records and a page size of 100,
        /// Ceiling(2.5) gives 3 pages, so page 3 is the last.
        /// </summary>
        private void NextBtn_Click(object sender, RoutedEventArgs e)
        {
            double pages = Math.Ceiling(Convert.ToDouble(_RecordCount) / _PageSize);
            if (_PageNumber + 1 <= Convert.ToInt32(pages))
            {
                _PageNumber = _PageNumber + 1;

                PopulateBOMsList(_MainWindow.BOMDataDictionary, "", _PageNumber);
            }
        }

        /// <summary>
        /// Moves back until page 1 is reached.
        /// </summary>
        private void PrevBtn_Click(object sender, RoutedEventArgs e)
        {
            if (_PageNumber - 1 >= 1)
            {
                _PageNumber = _PageNumber - 1;

                PopulateBOMsList(_MainWindow.BOMDataDictionary, "", _PageNumber);
            }
        }

        private void FirstBtn_Click(object sender, RoutedEventArgs e)
        {
            if (_PageNumber != 1)
            {
                _PageNumber = 1;

                PopulateBOMsList(_MainWindow.BOMDataDictionary, "", _PageNumber);
            }
        }

        /// <summary>
        /// Finds the last page as Ceiling(records / page size) and redraws only if that is not
        /// already the current page. For 250 records at 100 per page, that page is 3.
        /// </summary>
        private void LastBtn_Click(object sender, RoutedEventArgs e)
        {
            double records = Convert.ToDouble(_RecordCount);
            double pagesize = Convert.ToDouble(_PageSize);
            double pages = records / pagesize;
            double checkPages = Math.Ceiling(pages);
            if (checkPages < pages) checkPages = checkPages + 1;

            if (_PageNumber != Convert.ToInt32(checkPages))
            {
                _PageNumber = Convert.ToInt32(checkPages);

                PopulateBOMsList(_MainWindow.BOMDataDictionary, "", _PageNumber);
            }
        }

        /// <summary>
        /// One handler for all four navigation buttons, chosen by the button's Tag. Unknown or
        /// missing tags do nothing.
        /// </summary>
        private void NavigationBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                if ((sender as Button).Tag != null)
                {
                    string tag = (sender as Button).Tag.ToString();
                    switch (tag)
                    {
                        case "First":
                            if (_PageNumber != 1)
                            {
                                _PageNumber = 1;

                                PopulateBOMsList(_MainWindow.BOMDataDictionary, "", _PageNumber);
                            }
                            break;
                        case "Previous":
                            if (_PageNumber - 1 >= 1)
                            {
                                _PageNumber = _PageNumber - 1;

                                PopulateBOMsList(_MainWindow.BOMDataDictionary, "", _PageNumber);
                            }
                            break;
                        // Same test as NextBtn_Click, but when no next page exists it moves to the
                        // last page through LastEntry.
                        case "Next":
                            double pages = Math.Ceiling(Convert.ToDouble(_RecordCount) / _PageSize);
                            if (_PageNumber + 1 <= Convert.ToInt32(pages))
                            {
                                _PageNumber = _PageNumber + 1;

                                PopulateBOMsList(_MainWindow.BOMDataDictionary, "", _PageNumber);
                            }
                            else
                            {
                                LastEntry();
                            }
                            break;
                        case "Last":
                            LastEntry();
                            break;
                        default:
                            // Do nothing
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Shared by the Next and Last navigation cases. It goes to the last page of the filtered
        /// records, worked out as in LastBtn_Click.
        /// </summary>
        private void LastEntry()
        {
            double records = Convert.ToDouble(_RecordCount);
            double pagesize = Convert.ToDouble(_PageSize);
            double pages = records / pagesize;
            double checkPages = Math.Ceiling(pages);
            if (checkPages < pages) checkPages = checkPages + 1;

            if (_PageNumber != Convert.ToInt32(checkPages))
            {
                _PageNumber = Convert.ToInt32(checkPages);

                PopulateBOMsList(_MainWindow.BOMDataDictionary, "", _PageNumber);
            }
        }

        /// <summary>
        /// Refills the static AXItemsDictionary from supportpath + "ItemsSyncs.csv". The file is
        /// copied to a temporary file under LocalApplicationData\PlayDesigner\SUPPORT, parsed
        /// there, and then copied to SUPPORT\AX\ItemsSyncs.csv as the local cache before the
        /// temporary file is deleted. The result is false when the read is switched off, the source
        /// file is missing, or an exception escapes.
        /// </summary>
        public static bool ReadDataIntoAXItemsDictionary(string supportpath, string filter)
        {
            // Reading is switched off, and false is returned, only when PDU.Dev is set and the
            // user library is "Local".
            bool success = PDU.Dev && (PDU.Dev && PDU.Instance.UserLibrary == "Local") ? false : true;

            if (success)
            {
                try
                {
                    // The dictionary is emptied before the source file is checked, so a failed
                    // read leaves it empty or partly filled.
                    AXItemsDictionary.Clear();

                    string AXFN = "ItemsSyncs.csv";
                    string fpath = supportpath + AXFN;
                    if (File.Exists(fpath))
                    {
                        // The copy, parse and cache steps run as one action on the current
                        // thread's dispatcher. Invoke returns only once the action has finished,
                        // and exceptions from it reach the catch below.
                        Action action = new Action(() =>
                        {
                            string localAppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                            string pathFolder = @"PlayDesigner";
                            if (!Directory.Exists(localAppDataPath + string.Format(@"\{0}\SUPPORT\", pathFolder))) Directory.CreateDirectory(localAppDataPath + string.Format(@"\{0}\SUPPORT\", pathFolder));
                            // Temporary name: "ItemsSyncs" + "_temp.csv", built by dropping the
                            // four-character ".csv" extension and adding the suffix.
                            string localdlpath = string.Format(@"\{0}\SUPPORT\{1}", pathFolder, (AXFN.Substring(0, AXFN.Length - 4) + string.Format("_{0}.csv", "temp")));
                            string localfpath = localAppDataPath + localdlpath;
                            if (!Directory.Exists(localAppDataPath + string.Format(@"\{0}\SUPPORT\AX", pathFolder))) Directory.CreateDirectory(localAppDataPath + string.Format(@"\{0}\SUPPORT\AX", pathFolder));
                            string localcsvpath = string.Format(@"\{0}\SUPPORT\AX\{1}", pathFolder, AXFN);
                            string localcopypath = localAppDataPath + localcsvpath;

                            // A stale temporary file from an earlier run is removed first, so
                            // File.Copy, which does not overwrite, can succeed. A failed delete is
                            // ignored.
                            if (File.Exists(localfpath))
                            {
                                try
                                {
                                    File.Delete(localfpath);
                                }
                                catch
                                {
                                }
                            }

                            // Parsing works on the copy. When the source is the local cache
                            // itself, the cache can then be deleted and replaced below.
                            if (File.Exists(fpath)) File.Copy(fpath, localfpath);

                            if (File.Exists(localfpath))
                            {
                                using (TextReader tr = File.OpenText(localfpath))
                                {
                                    string line = string.Empty;
                                    int lineNum = 1;
                                    while ((line = tr.ReadLine()) != null)
                                    {
                                        // The first line is a header and is skipped.
                                        if (lineNum == 1)
                                        {
                                            lineNum++;
                                            continue;
                                        }
                                        // Double quotes are stripped and fields are split on '|'.
                                        // Every row needs at least seven fields, because the
                                        // initializer reads indexes 0 to 6.
                                        line = line.Replace("\"", "");
                                        List<string> items = line.Split(new[] { '|' }).ToList();

                                        // Product Dimension Group Line Items
                                        if (filter.ToUpper() == "PRODUCT")
                                        {
                                            // The filters compare the product dimension group
                                            // (field 5) and the configuration technology (field
                                            // 6). The constructor passes "All", which matches none
                                            // of the filter tests, so every row is kept.
                                            if (items[5].ToUpper() != string.Empty && items[6].ToUpper() != string.Empty) continue;
                                        }

                                        // Color Line Items
                                        if (filter.ToUpper() == "COLOR")
                                        {
                                            if (items[5].ToUpper() != "COLOR" && items[6].ToUpper() != "PREDEFINED VARIANT") continue;
                                        }

                                        // Configuration Manager (PCM) Line Items
                                        if (filter.ToUpper() == "PCM")
                                        {
                                            if (items[5].ToUpper() != "CONFIG" && items[6].ToUpper() != "CONTRAINT-BASED CONFIGURATION") continue;
                                        }

                                        // lineNum starts at 1 for the header and goes up only for
                                        // rows that are kept, so the first kept row is numbered
                                        // "2".
                                        AXItems axitem = new AXItems()
                                        {
                                            LineNumber = (lineNum).ToString(),
                                            ItemId = items[0],
                                            ItemName = items[1],
                                            SalesPrice = items[2],
                                            CostPrice = items[3],
                                            DateFileGenerated = items[4],
                                            ProductDimensionGroup = items[5],
                                            ConfigurationTechnology = items[6],
                                        };

                                        // If an ItemId appears more than once, the first row wins
                                        // and later duplicates are ignored.
                                        if (!AXItemsDictionary.ContainsKey(axitem.ItemId)) AXItemsDictionary.Add(axitem.ItemId, axitem);

                                        lineNum++;
                                    }
                                }

                                try
                                {
                                    // This holds whenever the temporary file exists. The cache
                                    // copy is then replaced: an existing cache file is deleted
                                    // first, because File.Copy does not overwrite.
                                    if ((File.Exists(localfpath) && File.Exists(localcopypath)) || (File.Exists(localfpath) && !File.Exists(localcopypath)))
                                    {
                                        if (File.Exists(localcopypath))
                                        {
                                            try
                                            {
                                                File.Delete(localcopypath);
                                            }
                                            catch
                                            {
                                            }
                                        }
                                        File.Copy(localfpath, localcopypath);
                                    }
                                }
                                catch
                                {
                                }

                                try
                                {
                                    // The temporary file is removed once it has been parsed and
                                    // cached; failures here are ignored.
                                    if (File.Exists(localfpath))
                                    {
                                        try
                                        {
                                            File.Delete(localfpath);
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }
                                catch
                                {
                                }
                            }
                            else
                            {
                                // Reached when the temporary copy is missing. A message box names
                                // the expected file and folder, but the method still returns true.
                                string supportpathdir = new FileInfo(localfpath).DirectoryName.ToString();
                                MessageBox.Show(string.Format("Cannot find the file {0} in the path:\n{1}",AXFN, supportpathdir),"CSV File Error", MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                        });

                        Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
                        dispatcher.Invoke(action, DispatcherPriority.Normal);

                        // True here means the source file existed and the action threw nothing.
                        return true;
                    }
                    else
                    {
                        // A missing or inaccessible source file is reported and gives false, with
                        // the dictionary left empty.
                        MessageBox.Show(string.Format("Cannot find or access the path:{0}",fpath), "CSV File Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        return false;
                    }
                }
                catch (Exception e)
                {
                    // Any exception, including one from a row with too few fields, is reported
                    // with its inner exception and gives false.
                    MessageBox.Show(string.Format("Message:\n{0}\n\nInner Exception:\n{1}", e.Message, e.InnerException), "CSV Read Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
            }
            return success;
        }

        private void ExportBtn_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
