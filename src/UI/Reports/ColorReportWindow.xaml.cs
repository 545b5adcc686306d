/*
 * Builds an on-screen color report for the components of one design tab, and can turn it into a
 * text list or a multi-page PDF. The constructor loads the color list and the purchasing parts.
 * PopulateColorListStack then fills ColorListStack with one vertical block for each Component2D
 * that has an entry in the main window's Component3DDictionary: a header row, then one row per
 * colorable mesh. The PDF path reads those rows back out of ColorListStack by child position, so
 * the row layout built there and the indexes read in CreateColorReportPDF must change together.
 * Both Generate_ColorListText methods rebuild the same data straight from the design tab rather
 * than from the controls.
 */
namespace PurchaseManager.UI.Reports
{
    using global::PlayDesignerData.COLOR;
    using global::PurchaseManager.DataStructures;
    using global::PurchaseManager.UI.Helpers;
    using global::PurchaseManager.Utilities;
    using GraphicsHelper;
    using Microsoft.Win32;
    using PdfSharp.Drawing;
    using PdfSharp.Drawing.Layout;
    using PdfSharp.Pdf;
    using PurchaseManager;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Media3D;
    using System.Windows.Shapes;
    using TextBox = System.Windows.Controls.TextBox;

    public partial class ColorReportWindow : Window
    {
        /// <summary>
        /// Static, so one Windows Forms timer is shared by every open instance of this window, and
        /// setting its interval in one window changes it for all. DelayTimer_Write arms it and
        /// DelayTimer_Tick stops it.
        /// </summary>
        private static System.Windows.Forms.Timer DelayTimer = new System.Windows.Forms.Timer();
        /// <summary>
        /// Set once by the constructor. It supplies SupportPath, the purchasing parts dictionary
        /// and Component3DDictionary, which maps a Component2D ID string to the 3D component whose
        /// Geometry holds the mesh names.
        /// </summary>
        private MainWindow _MainWindow = null;
        public string ErrorMessage { get; set; }

        private bool _AdministratorRights = false;
        private PartsTableExt _ActiveItem = new PartsTableExt() { Name = "N/A" };
        private PartsTableExt _ClipboardItem = new PartsTableExt();
        private bool _AddItemMode = false;
        private int _PageNumber = 1;
        /// <summary>
        /// Lines per page. LinesCb_SelectionChanged overwrites it with the parsed combo box text,
        /// which becomes 0 when that text is not a number.
        /// </summary>
        private int _PageSize = 24;
        /// <summary>
        /// LinesCb_SelectionChanged reacts only while this is above zero.
        /// </summary>
        private int _RecordCount = 0;
        /// <summary>
        /// Passed with _PageNumber to PopulateColorListStack by every caller in this class.
        /// </summary>
        private string _ActiveSearch = "Category";
        /// <summary>
        /// Passed to the purchasing parts query in the constructor.
        /// </summary>
        private bool _ShowInactive = false;
        private bool _AffectMain = false;
        private string _SelectedCategory = "All";
        private string _SelectedManufacturer = "All";
        /// <summary>
        /// The design tab whose components, color scheme and header the report reads.
        /// PopulateColorListStack and the instance Generate_ColorListText dereference it without a
        /// null check.
        /// </summary>
        private DesignTabInformation _DesignTab = null;

        // font and color resources

        private static XFont _BodyFont = new XFont("Arial", 10, XFontStyleEx.Regular);
        /// <summary>
        /// These fonts are static, so they are created once and shared by every instance. The PDF
        /// footer in CreateColorReportPage draws with the regular body font declared just above.
        /// </summary>
        private static XFont _BodyFontBold = new XFont("Arial", 10, XFontStyleEx.Bold);
        private static XFont _TitleFont = new XFont("Arial", 18, XFontStyleEx.Bold);
        private static XFont _HeadingFont = new XFont("Arial", 16, XFontStyleEx.Bold);
        /// <summary>
        /// Folder the PDF logo is loaded from, built from the per-user local application data
        /// folder. The trailing backslash lets a file name be appended directly, which is what
        /// CreateColorReportPage does.
        /// </summary>
        private static string _ImageSourcePath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\PlayDesigner\\SUPPORT\\IMAGES\\";
        private static string _PDFDestinationPath = (Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
        /// <summary>
        /// PDF rules: the gray pen draws the line under the column headings, and the light gray pen
        /// draws the line under each row.
        /// </summary>
        private static XPen _BreakLineColor = XPens.Gray;
        private static XPen _BreakLightLineColor = XPens.LightGray;

        /// <summary>
        /// Alpha is 160 out of 255, so the brush built from this color is partly transparent.
        /// </summary>
        private static XColor XLightGray = new XColor { R = 234, G = 234, B = 234, A = 160 };
        private static XBrush _ContentBackColor = new XSolidBrush(XLightGray);
        private static XBrush _FieldBackColor = XBrushes.Transparent;

        /// <summary>
        /// Order matters here. The color list must be in the ColorManager singleton before
        /// SearchFunction builds the list, because mesh rows are matched against ColorableItemsList
        /// and swatches are filled through GetColorFromColorName. mw and dt are dereferenced
        /// without a check.
        /// </summary>
        public ColorReportWindow(MainWindow mw, DesignTabInformation dt, bool TextOnlyReport)
        {
            // Use "InitializeComponent()" method to have the form and all controls load into memory.
            this.InitializeComponent();
            this._MainWindow = mw;
            this._DesignTab = dt;

            // The file name is appended with no separator, so SupportPath is expected to end with
            // one.
            var colorPath = this._MainWindow.SupportPath + "ColorData.xml";
            // Fills the shared ColorManager instance that PopulateColorListStack,
            // GetPrefixFromMeshName and the PDF code all query.
            PlayDesignerData.COLOR.ColorManager.Instance.ReadListFromXML(colorPath, false);

            // A null dictionary is retried once after a delay, on the UI thread. If the source is
            // still unreachable, the window opens with an empty parts dictionary.
            this._MainWindow.PurchasingPartsDictionary = GALMELIN_Operations.GetPurchasingPartsFromDatabase("PurchasingParts", this._ShowInactive);
            if (this._MainWindow.PurchasingPartsDictionary == null)
            {
                Utilities.ThreadDelay();
                this._MainWindow.PurchasingPartsDictionary = GALMELIN_Operations.GetPurchasingPartsFromDatabase("PurchasingParts", this._ShowInactive) ?? new Dictionary<string, PartsTableExt>();
            }

            // Builds the list once at open with both search boxes empty, so every component with a
            // 3D entry is shown.
            this.SearchFunction(true);

        }

        /// <summary>
        /// Attaching the Return-key handler to both search boxes routes them into the same search
        /// path as the search button.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Use Key Down trigger to call Search if the TextBox has the focus.
            PartNumberTb.KeyDown += new KeyEventHandler(SearchTb_KeyDown);
            NameSearchTb.KeyDown += new KeyEventHandler(SearchTb_KeyDown);
        }

        /// <summary>
        /// Only Return triggers a search, and other keys go on to normal text editing. The search
        /// rebuilds the whole list from the current text of both boxes.
        /// </summary>
        private void SearchTb_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                SearchFunction(false);
            }
        }

        /// <summary>
        /// The selected item's text becomes the page size, and the page resets to 1 before the list
        /// is rebuilt. Nothing happens while _RecordCount is zero or less, or when the sender is
        /// not a ComboBox.
        /// </summary>
        private void LinesCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // This control is the PageSize so we change the pagination and reset Page to 1
            // before we search.
            if (sender is ComboBox && _RecordCount > 0)
            {
                ComboBox senderCb = sender as ComboBox;
                // Reads the Content of a ComboBoxItem, so each item must be a ComboBoxItem and one
                // must be selected; a SelectedIndex of -1 would throw at the indexer.
                string item = (senderCb.Items[senderCb.SelectedIndex] as ComboBoxItem).Content.ToString();
                int lines = 0;
                // When parsing fails, lines stays at 0. For example, an item reading "All" gives a
                // page size of 0.
                _ = int.TryParse(item, out lines);
                _PageSize = lines;
                _PageNumber = 1;

                PopulateColorListStack(_ActiveSearch, _PageNumber);
            }

        }

        private void Window_Closed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Adds a read-only text box that ignores the mouse and copies width, margin and horizontal
        /// content alignment from the given button, so the text lines up under that button's
        /// column. The tag text is stored in Tag.
        /// </summary>
        private void CreateTextBoxInStackPanel(string text, string tagText, Brush foreground, Button button, StackPanel destinationStack)
        {
            TextBox tb = new TextBox()
            {
                Text = text,
                Width = button.Width,
                FontWeight = FontWeights.Normal,
                FontSize = 11,
                IsReadOnly = true,
                Margin = button.Margin,
                BorderThickness = new Thickness(0),
                HorizontalContentAlignment = button.HorizontalContentAlignment,
                VerticalContentAlignment = VerticalAlignment.Center,
                Background = Brushes.Transparent,
                Foreground = foreground,
                IsHitTestVisible = false,
                Tag = tagText
            };
            destinationStack.Children.Add(tb);
        }

        /// <summary>
        /// Variant where the caller chooses the background, the read-only state and the visibility,
        /// and gets the box back to change later. Unlike the other overload, it keeps the default
        /// font size and stays hit-testable.
        /// </summary>
        private TextBox CreateTextBoxInStackPanel(string text, string tagText, Brush background, Brush foreground,
            bool isreadonly, Button button, StackPanel destinationStack, Visibility vis)
        {
            TextBox tb = new TextBox()
            {
                Text = text,
                Width = button.Width,
                FontWeight = FontWeights.Normal,
                IsReadOnly = isreadonly,
                Margin = button.Margin,
                BorderThickness = new Thickness(0),
                HorizontalContentAlignment = button.HorizontalContentAlignment,
                VerticalContentAlignment = VerticalAlignment.Center,
                Background = background,
                Foreground = foreground,
                Visibility = vis,
                Tag = tagText
            };
            destinationStack.Children.Add(tb);
            return tb;
        }

        /// <summary>
        /// Rebuilds ColorListStack from scratch. Each Component2D that has a 3D entry and passes
        /// the search boxes gets a vertical block: a light blue header with name, part number and
        /// file name, then one row per mesh whose name starts with a known colorable prefix and
        /// whose prefix has an entry in the design tab's color scheme.
        /// </summary>
        private void PopulateColorListStack(string OrderBy, int pageNumber)
        {
            // Clearing first means each call fully replaces the previous list instead of adding to
            // it.
            this.ColorListStack.Children.Clear();
            int parts = 0;
            // Row height shared by every label and text box in the header and mesh rows.
            double height = 26;

            // Only Component2D elements are reported; any other UIElement in the tab's component
            // list is filtered out here.
            var cnvelems = from UIElement elem in this._DesignTab.DesignTabComponentList.Values
                           where elem is Component2D
                           select elem;
            foreach(var elem in cnvelems)
            {
                StackPanel stack = new StackPanel()
                {
                    Orientation = Orientation.Vertical,
                    Margin = new Thickness(0, 0, 0, 5),
                };
                var comp = elem as Component2D;
                // A component whose ID has no 3D entry gets no block and is not counted.
                if (this._MainWindow.Component3DDictionary.ContainsKey(comp.ID.ToString()))
                {
                    var component = this._MainWindow.Component3DDictionary[comp.ID.ToString()];

                    // Search matches substrings without regard to case by upper-casing both sides.
                    // With both boxes empty, no component is filtered out.
                    if (this.PartNumberTb.Text != string.Empty || this.NameSearchTb.Text != string.Empty)
                    {
                        // Part Number and Name
                        if (this.PartNumberTb.Text != string.Empty && this.NameSearchTb.Text != string.Empty)
                        {
                            // With both boxes filled, a component stays when either its part
                            // number or its name matches, and is skipped only when both miss. For
                            // example, part number text "12" keeps a component whose part number
                            // contains 12 even if its name does not match.
                            if (!comp.PartNumber.ToUpper().Contains(this.PartNumberTb.Text.ToUpper()) &&
                                !comp.Name.ToUpper().Contains(this.NameSearchTb.Text.ToUpper()))
                            {
                                continue;
                            }
                        }
                        // Part Number Only
                        else if (this.PartNumberTb.Text != string.Empty && this.NameSearchTb.Text == string.Empty)
                        {
                            // Part number box only: the part number must contain that text.
                            if (!comp.PartNumber.ToUpper().Contains(this.PartNumberTb.Text.ToUpper()))
                            {
                                continue;
                            }
                        }
                        // Name Only
                        else if (this.PartNumberTb.Text == string.Empty && this.NameSearchTb.Text != string.Empty)
                        {
                            // Name box only: the text is matched against ComponentName.
                            if (!comp.ComponentName.ToUpper().Contains(this.NameSearchTb.Text.ToUpper()))
                            {
                                continue;
                            }
                        }
                    }
                    // Header row of three label and text box pairs. It has six children, fewer
                    // than eight, which is how CreateColorReportPDF recognizes it as a component
                    // name line and reads the name from child index 1.
                    StackPanel stackname = new StackPanel()
                    {
                        Orientation = Orientation.Horizontal,
                        Background = Brushes.LightBlue,
                    };

                    // 3D Component Name
                    Label lblnamelabel = new Label()
                    {   
                        Content = string.Format("Component Name: "),
                        Height = height,
                        FontWeight = FontWeights.Bold,
                        Foreground = Brushes.Black,
                        HorizontalAlignment = HorizontalAlignment.Left,
                        HorizontalContentAlignment = HorizontalAlignment.Left,
                        VerticalContentAlignment = VerticalAlignment.Center,
                        Margin = new Thickness(0, 0, 0, 0),
                    };
                    stackname.Children.Add(lblnamelabel);
                    TextBox nametb = new TextBox()
                    {
                        Text = comp.ComponentName,
                        Height = height,
                        FontWeight = FontWeights.Normal,
                        Foreground = Brushes.Black,
                        Background = Brushes.Transparent,
                        BorderThickness = new Thickness(0),
                        HorizontalAlignment = HorizontalAlignment.Left,
                        HorizontalContentAlignment = HorizontalAlignment.Left,
                        VerticalContentAlignment = VerticalAlignment.Center,
                        IsReadOnly = true,
                    };
                    stackname.Children.Add(nametb);

                    // 3D Component Part Number
                    Label lblpnlabel = new Label()
                    {
                        Content = string.Format("Part Number: "),
                        Height = height,
                        FontWeight = FontWeights.Bold,
                        Foreground = Brushes.Black,
                        HorizontalAlignment = HorizontalAlignment.Left,
                        HorizontalContentAlignment = HorizontalAlignment.Left,
                        VerticalContentAlignment = VerticalAlignment.Center,
                        Margin = new Thickness(0, 0, 0, 0),
                    };
                    stackname.Children.Add(lblpnlabel);
                    TextBox pntb = new TextBox()
                    {
                        Text = comp.PartNumber,
                        Height = height,
                        FontWeight = FontWeights.Normal,
                        Foreground = Brushes.Black,
                        Background = Brushes.Transparent,
                        BorderThickness = new Thickness(0),
                        HorizontalAlignment = HorizontalAlignment.Left,
                        HorizontalContentAlignment = HorizontalAlignment.Left,
                        VerticalContentAlignment = VerticalAlignment.Center,
                        IsReadOnly = true,
                    };
                    stackname.Children.Add(pntb);

                    // 3D Component Filename
                    Label lblfilelabel = new Label()
                    {
                        Content = string.Format("Filename: "),
                        Height = height,
                        FontWeight = FontWeights.Bold,
                        Foreground = Brushes.Black,
                        HorizontalAlignment = HorizontalAlignment.Left,
                        HorizontalContentAlignment = HorizontalAlignment.Left,
                        VerticalContentAlignment = VerticalAlignment.Center,
                        Margin = new Thickness(0, 0, 0, 0),
                    };
                    stackname.Children.Add(lblfilelabel);
                    TextBox filetb = new TextBox()
                    {
                        Text = comp.FileName,
                        Height = height,
                        FontWeight = FontWeights.Normal,
                        Foreground = Brushes.Black,
                        Background = Brushes.Transparent,
                        BorderThickness = new Thickness(0),
                        HorizontalAlignment = HorizontalAlignment.Left,
                        HorizontalContentAlignment = HorizontalAlignment.Left,
                        VerticalContentAlignment = VerticalAlignment.Center,
                        IsReadOnly = true,
                    };
                    stackname.Children.Add(filetb);
                    // The header goes into the block before any mesh row, so it is always the
                    // block's first child.
                    stack.Children.Add(stackname);

                    // Tracks whether this component already has a Collar row; only the first
                    // Collar mesh in sort order gets one.
                    bool first = true;
                    // Geometry entries are cast to mesh and name pairs and sorted by mesh name.
                    // Rows therefore appear in mesh name order, and the first Collar kept is the
                    // lowest name in that order.
                    var query = from geo in component.Geometry.Cast<KeyValuePair<MeshGeometry3D, string>>()
                                orderby geo.Value select geo;
                    foreach (var kvp in query)
                    {
                        String meshname = kvp.Value.ToString();
                        // Same prefix rule as GetPrefixFromMeshName: the first colorable item
                        // whose Prefix begins the mesh name, compared with case. A mesh with no
                        // matching prefix gets no row.
                        var query2 = from mn in ColorManager.Instance.ColorableItemsList
                                     where meshname.Length >= mn.Prefix.Length && meshname.Substring(0, mn.Prefix.Length) == mn.Prefix
                                     select mn;

                        if (query2.Count() > 0)
                        {
                            string meshPrefix = query2.First().Prefix;
                            // The scheme lookup ignores case, so a scheme entry with prefix
                            // "collar" matches the mesh prefix "Collar". When several entries
                            // match, the first one's ColorValue is used; when none matches, the
                            // mesh gets no row.
                            var query3 = from cs in this._DesignTab.DesignTabColorScheme.Values
                                         where cs.Prefix.ToUpper() == meshPrefix.ToUpper()
                                         select cs.ColorValue;
                            if (query3.Count() > 0)
                            {
                                string prefixColorValue = query3.First();
                                // Row layout by child index: 0 mesh label, 1 mesh name, 2 prefix
                                // label, 3 prefix, 4 color label, 5 scheme color name. Without an
                                // override, the two swatches follow at 6 and 7. With an override,
                                // the override label and text take 6 and 7 and the swatches move
                                // to 8 and 9. CreateColorReportPDF reads these exact indexes.
                                StackPanel mainstack = new StackPanel()
                                {
                                    Orientation = Orientation.Horizontal,
                                };

                                // Defines MeshName Box
                                int meshnameWidth = 80;
                                // Defines Prefix Box
                                int prefixWidth = 50;
                                // Default Label Color
                                int colorinfoWidth = 50;
                                // Default Textbox
                                int colorwidth = 80;

                                // Later Collar meshes are skipped before any control is added to
                                // the row. The flag is cleared further below, only once the first
                                // Collar row is complete.
                                if (meshPrefix == "Collar" && !first)
                                    continue;

                                // Meshname Stack
                                Label lblmeshname = new Label()
                                {
                                    Content = string.Format("MeshName: "),
                                    Height = height,
                                    Width = meshnameWidth,
                                    FontWeight = FontWeights.Bold,
                                    Foreground = Brushes.Black,
                                    HorizontalAlignment = HorizontalAlignment.Left,
                                    HorizontalContentAlignment = HorizontalAlignment.Left,
                                    VerticalContentAlignment = VerticalAlignment.Center,
                                    Margin = new Thickness(0, 0, 0, 0),
                                };
                                mainstack.Children.Add(lblmeshname);
                                TextBox tbmeshname = new TextBox()
                                {
                                    Text = kvp.Value.ToString(),
                                    Height = height,
                                    Width = 200,
                                    FontWeight = FontWeights.Normal,
                                    Foreground = Brushes.Black,
                                    Background = Brushes.Transparent,
                                    BorderThickness = new Thickness(0),
                                    HorizontalAlignment = HorizontalAlignment.Left,
                                    HorizontalContentAlignment = HorizontalAlignment.Left,
                                    VerticalContentAlignment = VerticalAlignment.Center,
                                    IsReadOnly = true,
                                };
                                mainstack.Children.Add(tbmeshname);

                                // Prefix Stack
                                Label lblprefix = new Label()
                                {
                                    Content = string.Format("Prefix: "),
                                    Height = height,
                                    Width = prefixWidth,
                                    FontWeight = FontWeights.Bold,
                                    Foreground = Brushes.Black,
                                    HorizontalAlignment = HorizontalAlignment.Left,
                                    HorizontalContentAlignment = HorizontalAlignment.Left,
                                    VerticalContentAlignment = VerticalAlignment.Center,
                                    Margin = new Thickness(0, 0, 0, 0),
                                };
                                mainstack.Children.Add(lblprefix);
                                TextBox tbprefix = new TextBox()
                                {
                                    Text = meshPrefix,
                                    Height = height,
                                    Width = 150,
                                    FontWeight = FontWeights.Normal,
                                    Foreground = Brushes.Black,
                                    Background = Brushes.Transparent,
                                    BorderThickness = new Thickness(0),
                                    HorizontalAlignment = HorizontalAlignment.Left,
                                    HorizontalContentAlignment = HorizontalAlignment.Left,
                                    VerticalContentAlignment = VerticalAlignment.Center,
                                    IsReadOnly = true,
                                };
                                mainstack.Children.Add(tbprefix);

                                // Color Name Stack
                                Label lblcolor = new Label()
                                {
                                    Content = string.Format("Color: "),
                                    Height = height,
                                    Width = colorinfoWidth,
                                    FontWeight = FontWeights.Bold,
                                    Foreground = Brushes.Black,
                                    HorizontalAlignment = HorizontalAlignment.Left,
                                    HorizontalContentAlignment = HorizontalAlignment.Left,
                                    VerticalContentAlignment = VerticalAlignment.Center,
                                    Margin = new Thickness(0, 0, 0, 0),
                                };
                                mainstack.Children.Add(lblcolor);
                                TextBox tbColorName = new TextBox()
                                {
                                    Text = prefixColorValue,
                                    Height = height,
                                    Width = colorwidth,
                                    FontWeight = FontWeights.Normal,
                                    Foreground = Brushes.Black,
                                    Background = Brushes.Transparent,
                                    BorderThickness = new Thickness(0),
                                    HorizontalAlignment = HorizontalAlignment.Left,
                                    HorizontalContentAlignment = HorizontalAlignment.Left,
                                    VerticalContentAlignment = VerticalAlignment.Center,
                                    IsReadOnly = true,
                                };
                                mainstack.Children.Add(tbColorName);

                                // Override Name Stack
                                if ((elem as Component2D).ColorOverrides.ContainsKey(meshPrefix))
                                {
                                    Label lblOverride = new Label()
                                    {
                                        Content = string.Format("Override Color: "),
                                        Height = height,
                                        Width = colorinfoWidth * 2,
                                        FontWeight = FontWeights.Bold,
                                        Foreground = Brushes.Black,
                                        HorizontalAlignment = HorizontalAlignment.Left,
                                        HorizontalContentAlignment = HorizontalAlignment.Left,
                                        VerticalContentAlignment = VerticalAlignment.Center,
                                        Margin = new Thickness(0, 0, 0, 0),
                                    };
                                    mainstack.Children.Add(lblOverride);
                                    // Shows the override color name only when the scheme color is
                                    // non-empty and differs from the override; otherwise it shows
                                    // "---". For example, scheme "Red" with override "Blue" shows
                                    // Blue, and scheme "Red" with override "Red" shows ---.
                                    var colorValue = "---";
                                    if (prefixColorValue != string.Empty)
                                    {
                                        if ((elem as Component2D).ColorOverrides.ContainsKey(meshPrefix))
                                        {
                                            if (prefixColorValue != (elem as Component2D).ColorOverrides[meshPrefix])
                                            {
                                                if ((elem as Component2D).ColorOverrides.ContainsKey(meshPrefix))
                                                {
                                                    colorValue = (elem as Component2D).ColorOverrides[meshPrefix];
                                                }
                                            }
                                            else
                                            {
                                                colorValue = "---";
                                            }
                                        }
                                    }
                                    TextBox tbOverrideColorName = new TextBox()
                                    {
                                        Text = colorValue,
                                        Height = height,
                                        Width = colorwidth + 50,
                                        FontWeight = FontWeights.Normal,
                                        Foreground = Brushes.Black,
                                        Background = Brushes.Transparent,
                                        BorderThickness = new Thickness(0),
                                        HorizontalAlignment = HorizontalAlignment.Left,
                                        HorizontalContentAlignment = HorizontalAlignment.Left,
                                        VerticalContentAlignment = VerticalAlignment.Center,
                                        IsReadOnly = true,
                                    };
                                    mainstack.Children.Add(tbOverrideColorName);
                                }
                                // Color Squares Showing
                                Rectangle rectcolor = new Rectangle();
                                // Without an override, the swatch is pushed right by 50*2 + 80 +
                                // 53 = 233. That is where it sits after the 100-wide override
                                // label, the 130-wide override text and a 3 margin (100 + 130 + 3
                                // = 233), so swatches line up across rows with and without
                                // overrides.
                                rectcolor.Margin = (elem as Component2D).ColorOverrides.ContainsKey(meshPrefix) ? new Thickness(3, 0, 0, 0) : new Thickness(prefixWidth * 2 + colorwidth + 53, 0, 0, 0);
                                rectcolor.Height = 20;
                                rectcolor.Width = 20;
                                rectcolor.HorizontalAlignment = HorizontalAlignment.Left;

                                if (prefixColorValue != string.Empty)
                                {
                                    // The color name is resolved through the ColorManager together
                                    // with the prefix, and the tooltip repeats the name. An empty
                                    // scheme color leaves the swatch transparent.
                                    var convertedColor = ColorManager.Instance.GetColorFromColorName(meshPrefix, prefixColorValue);
                                    rectcolor.Fill = Utilities.Convert_Color_To_SolidColorBrush(convertedColor);
                                    rectcolor.ToolTip = prefixColorValue;
                                }
                                else
                                    rectcolor.Fill = Brushes.Transparent;
                                mainstack.Children.Add(rectcolor);

                                // Second swatch, for the override. It is filled only when an
                                // override exists and differs from a non-empty scheme color, and
                                // is transparent in every other case. CreateColorReportPDF turns
                                // its Fill back into an override color name.
                                Rectangle rectoverridecolor = new Rectangle()
                                {
                                    Margin = new Thickness(3, 0, 0, 0),
                                    Height = 20,
                                    Width = 20,
                                    HorizontalAlignment = HorizontalAlignment.Left,
                                };
                                if (prefixColorValue != string.Empty)
                                {
                                    if ((elem as Component2D).ColorOverrides.ContainsKey(meshPrefix))
                                    {
                                        if (prefixColorValue != (elem as Component2D).ColorOverrides[meshPrefix])
                                        {
                                            if ((elem as Component2D).ColorOverrides.ContainsKey(meshPrefix))
                                            {
                                                var overrideColorName = (elem as Component2D).ColorOverrides[meshPrefix];
                                                var convertedColor = ColorManager.Instance.GetColorFromColorName(meshPrefix, overrideColorName);
                                                rectoverridecolor.Fill = Utilities.Convert_Color_To_SolidColorBrush(convertedColor);
                                                rectoverridecolor.ToolTip = overrideColorName;
                                            }
                                        }
                                        else
                                            rectoverridecolor.Fill = Brushes.Transparent;
                                    }
                                    else
                                        rectoverridecolor.Fill = Brushes.Transparent;
                                }
                                else
                                    rectoverridecolor.Fill = Brushes.Transparent;
                                mainstack.Children.Add(rectoverridecolor);

                                // Cleared only once a Collar row has been built, so the skip above
                                // catches the second and later Collar meshes.
                                if (meshPrefix == "Collar")
                                    first = false;

                                stack.Children.Add(mainstack);
                            }
                        }
                    }
                    // Counted even when none of its meshes produced a row, so a block can be a
                    // header with no color rows.
                    parts++;
                    this.ColorListStack.Children.Add(stack);
                }
                // Written on every pass through the loop, so after the last element it holds the
                // number of blocks added by this rebuild.
                this.PP_CountTb.Text = $"{parts.ToString()}";
            }
        }

        /// <summary>
        /// Returns the Prefix of the first item in ColorableItemsList that the mesh name starts
        /// with, or null when none does. The length check keeps Substring from throwing on names
        /// shorter than a prefix. List order breaks ties: if "AB" comes before "ABC", the mesh name
        /// "ABCD" yields "AB". Matching is case-sensitive.
        /// </summary>
        public static string GetPrefixFromMeshName(string meshname)
        {
            var query2 = from mn in ColorManager.Instance.ColorableItemsList
                         where meshname.Length >= mn.Prefix.Length && meshname.Substring(0, mn.Prefix.Length) == mn.Prefix
                         select mn;
            if (query2.Count() > 0)
            {
                return query2.First().Prefix;
            }
            else
                return null;
        }

        /// <summary>
        /// Leaving a line item stack resets its background to white, unless _AddItemMode is set.
        /// </summary>
        private void LineItemStack_MouseLeave(object sender, MouseEventArgs e)
        {
            if (!this._AddItemMode)
            {
                if (sender is StackPanel)
                {
                    StackPanel stack = sender as StackPanel;
                    stack.Background = Brushes.White;
                }
            }
        }

        /// <summary>
        /// Entering a line item stack sets the hover brush from the hex string below, unless
        /// _AddItemMode is set.
        /// </summary>
        private void LineItemStack_MouseEnter(object sender, MouseEventArgs e)
        {
            if (!this._AddItemMode)
            {
                if (sender is StackPanel)
                {
                    StackPanel stack = sender as StackPanel;
                    stack.Background = GraphicsHelper.Converter.GetBrushFromHexString("#FF9FE6FF");
                }
            }
        }

        private void LineItemStack_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Clears both search boxes and returns to page 1, so the rebuild shows every component
        /// that has a 3D entry.
        /// </summary>
        private void ResetSearch()
        {
            this.PartNumberTb.Text = string.Empty;
            this.NameSearchTb.Text = string.Empty;
            this._PageNumber = 1;
            PopulateColorListStack(this._ActiveSearch, this._PageNumber);
        }

        private void ResetBtn_Click(object sender, RoutedEventArgs e)
        {
            this.ResetSearch();
        }

        /// <summary>
        /// Stops the shared timer, then clears the status text and restores its black foreground,
        /// so a status message stays visible for one interval.
        /// </summary>
        private void DelayTimer_Tick(object myObject, EventArgs myEventArgs)
        {
            DelayTimer.Stop();
            this.StatusTb.Foreground = Brushes.Black;
            this.StatusTb.Text = string.Empty;
        }



        /// <summary>
        /// Shows a status message that the shared timer clears after the interval. With command
        /// "+", the delay is added to whatever interval is already set and the text is appended
        /// after a space; any other command replaces both. A fresh Windows Forms timer starts at
        /// 100 ms, so a first "+" call with 2000 gives 2100 ms. That timer throws on an interval
        /// below 1.
        /// </summary>
        private void DelayTimer_Write(string text, string command, Brush colorBrush, int delay)
        {
            this.StatusTb.Foreground = colorBrush;
            DelayTimer.Enabled = true;
            if (command == "+")
                DelayTimer.Interval += delay;
            else DelayTimer.Interval = delay;
            DelayTimer.Start();
            DelayTimer.Tick += DelayTimer_Tick;

            if (command == "+")
            {
                if (StatusTb.Text != string.Empty)
                    StatusTb.Text += " " + text;
                else StatusTb.Text += text;
            }
            else StatusTb.Text = text;
        }


        /// <summary>
        /// Every search entry point ends here, rebuilding the list from the current text of both
        /// search boxes.
        /// </summary>
        private void SearchFunction(bool silent)
        {
            this.PopulateColorListStack(this._ActiveSearch, this._PageNumber);
        }

        private void Color_SearchBtn_Click(object sender, RoutedEventArgs e)
        {
            this.SearchFunction(false);
        }

        /// <summary>
        /// Exports through the instance Generate_ColorListText, which reads the design tab directly
        /// and so ignores the search boxes.
        /// </summary>
        private void ExportBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Generate_ColorListText();
        }

        /// <summary>
        /// Builds two texts from the design tab. One is a readable list with dashed separators and
        /// " | " columns, shown in a scrolling dialog; the other is tab-separated and copied to the
        /// clipboard. Unlike the on-screen list, it walks Geometry unsorted, gives every Collar
        /// mesh a line and applies no search filter.
        /// </summary>
        public void Generate_ColorListText()
        {
            string listText = string.Empty;
            string clipboardText = string.Empty;
            var cnvelems = from UIElement elem in this._DesignTab.DesignTabComponentList.Values
                           where elem is Component2D
                           select elem;
            foreach (var elem in cnvelems)
            {
                var comp = elem as Component2D;
                // Components without an entry in Component3DDictionary are skipped, as in the
                // on-screen list.
                if (!this._MainWindow.Component3DDictionary.ContainsKey(comp.ID.ToString()))
                    continue;
                var component = this._MainWindow.Component3DDictionary[comp.ID.ToString()];
                listText += string.Format("- - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - \n");
                listText += string.Format("Component Name: {0}\n", comp.ComponentName);
                clipboardText += string.Format("{0}\n", comp.ComponentName);
                // Each mesh gets a prefix and a scheme color exactly as in PopulateColorListStack;
                // a mesh with no prefix or no scheme entry writes nothing.
                foreach (var kvp in component.Geometry)
                {
                    String meshname = kvp.Value.ToString();
                    var query2 = from mn in ColorManager.Instance.ColorableItemsList
                                 where meshname.Length >= mn.Prefix.Length && meshname.Substring(0, mn.Prefix.Length) == mn.Prefix
                                 select mn;

                    if (query2.Count() > 0)
                    {
                        string meshPrefix = query2.First().Prefix;
                        var query3 = from cs in this._DesignTab.DesignTabColorScheme.Values
                                     where cs.Prefix.ToUpper() == meshPrefix.ToUpper()
                                     select cs.ColorValue;
                        if (query3.Count() > 0)
                        {
                            string prefixColorValue = query3.First();
                            // Worked line: mesh M1, prefix P, scheme color Red and override Blue
                            // give "M1 | P | Red | Blue*" in the list. The clipboard gets M1, tab,
                            // P, tab, Red, a space, tab, Blue*. Without a differing override, both
                            // lines end right after "Red ".
                            listText += string.Format("{0} | {1} | {2} ", kvp.Value.ToString(), meshPrefix, prefixColorValue);
                            clipboardText += string.Format("{0}\t{1}\t{2} ", kvp.Value.ToString(), meshPrefix, prefixColorValue);
                            // The override column is written only when the scheme color is
                            // non-empty and the override differs from it. The asterisk matches the
                            // footnote added after the loop.
                            if (prefixColorValue != string.Empty && comp.ColorOverrides.ContainsKey(meshPrefix) && prefixColorValue != comp.ColorOverrides[meshPrefix])
                            {
                                if ((elem as Component2D).ColorOverrides.ContainsKey(meshPrefix))
                                {
                                    listText += string.Format("| {0}*\n", (elem as Component2D).ColorOverrides[meshPrefix]);
                                    clipboardText += string.Format("\t{0}*\n", (elem as Component2D).ColorOverrides[meshPrefix]);
                                }
                                else
                                {
                                    listText += string.Format("\n");
                                    clipboardText += string.Format("\n");
                                }    
                            }
                            else
                            {
                                listText += string.Format("\n");
                                clipboardText += string.Format("\n");
                            }
                        }
                    }
                }
                // A blank line separates components in the clipboard text.
                clipboardText += string.Format("\n");
            }
            listText += string.Format("- - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - \n");
            listText += string.Format("* Color Override");
            var stack = new StackPanel() { Orientation = Orientation.Vertical, Margin = new Thickness(0, 0, 0, 5) };

            TextBox txt = new TextBox()
            {
                Text = listText,
                FontWeight = FontWeights.Normal,
                Foreground = Brushes.Black,
                Background = Brushes.Transparent,
                BorderThickness = new Thickness(0),
                HorizontalAlignment = HorizontalAlignment.Left,
                HorizontalContentAlignment = HorizontalAlignment.Left,
                VerticalContentAlignment = VerticalAlignment.Center,
                IsReadOnly = true,
            };
            stack.Children.Add(txt);
            string messagetitle = $"Color List - {this._DesignTab.Header}";
            // ShowDialog blocks until the user closes the 650 by 500 dialog, so the clipboard is
            // written only after that.
            ScrollerMsgBox dlg = new ScrollerMsgBox(messagetitle, "Component Prefix/Colors", stack, string.Empty, false, 650, 500, MessageBoxButton.OK);
            dlg.ShowDialog();
            // Any exception from the clipboard, for example while another process holds it open,
            // is swallowed with no message.
            try
            {
                Clipboard.SetData(DataFormats.Text, clipboardText);
            }
            catch
            {
            }
        }

        /// <summary>
        /// The PDF is built from the controls now in ColorListStack, so it follows the active
        /// search filter and the single-Collar rule of the on-screen list.
        /// </summary>
        private void PrintToPDFBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                CreateColorReportPDF("Color Report", this.ColorListStack);
            }
        }

        /// <summary>
        /// Static form of the list export for callers without an open window. It gives the same
        /// output, taking the main window and design tab as arguments instead of the fields.
        /// Neither argument is checked for null.
        /// </summary>
        public static void Generate_ColorListText(MainWindow mw, DesignTabInformation dt)
        {
            string listText = string.Empty;
            string clipboardText = string.Empty;
            var cnvelems = from UIElement elem in dt.DesignTabComponentList.Values
                           where elem is Component2D
                           select elem;
            foreach (var elem in cnvelems)
            {
                var comp = elem as Component2D;
                if (!mw.Component3DDictionary.ContainsKey(comp.ID.ToString()))
                    continue;
                var component = mw.Component3DDictionary[comp.ID.ToString()];
                listText += string.Format("- - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - \n");
                listText += string.Format("Component Name: {0}\n", comp.ComponentName);
                clipboardText += string.Format("{0}\n", comp.ComponentName);
                foreach (var kvp in component.Geometry)
                {
                    String meshname = kvp.Value.ToString();
                    var query2 = from mn in ColorManager.Instance.ColorableItemsList
                                 where meshname.Length >= mn.Prefix.Length && meshname.Substring(0, mn.Prefix.Length) == mn.Prefix
                                 select mn;

                    if (query2.Count() > 0)
                    {
                        string meshPrefix = query2.First().Prefix;
                        var query3 = from cs in dt.DesignTabColorScheme.Values
                                     where cs.Prefix.ToUpper() == meshPrefix.ToUpper()
                                     select cs.ColorValue;
                        if (query3.Count() > 0)
                        {
                            string prefixColorValue = query3.First();
                            listText += string.Format("{0} | {1} | {2} ", kvp.Value.ToString(), meshPrefix, prefixColorValue);
                            clipboardText += string.Format("{0}\t{1}\t{2} ", kvp.Value.ToString(), meshPrefix, prefixColorValue);
                            if (prefixColorValue != string.Empty && comp.ColorOverrides.ContainsKey(meshPrefix) && prefixColorValue != comp.ColorOverrides[meshPrefix])
                            {
                                if ((elem as Component2D).ColorOverrides.ContainsKey(meshPrefix))
                                {
                                    listText += string.Format("| {0}*\n", (elem as Component2D).ColorOverrides[meshPrefix]);
                                    clipboardText += string.Format("\t{0}*\n", (elem as Component2D).ColorOverrides[meshPrefix]);
                                }
                                else
                                {
                                    listText += string.Format("\n");
                                    clipboardText += string.Format("\n");
                                }    
                            }
                            else
                            {
                                listText += string.Format("\n");
                                clipboardText += string.Format("\n");
                            }
                        }
                    }
                }
                clipboardText += string.Format("\n");
            }
            listText += string.Format("- - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - \n");
            listText += string.Format("* Color Override");
            var stack = new StackPanel() { Orientation = Orientation.Vertical, Margin = new Thickness(0, 0, 0, 5) };

            TextBox txt = new TextBox()
            {
                Text = listText,
                FontWeight = FontWeights.Normal,
                Foreground = Brushes.Black,
                Background = Brushes.Transparent,
                BorderThickness = new Thickness(0),
                HorizontalAlignment = HorizontalAlignment.Left,
                HorizontalContentAlignment = HorizontalAlignment.Left,
                VerticalContentAlignment = VerticalAlignment.Center,
                IsReadOnly = true,
            };
            stack.Children.Add(txt);
            string messagetitle = $"Color List - {dt.Header}";
            ScrollerMsgBox dlg = new ScrollerMsgBox(messagetitle, "Component Prefix/Colors", stack, string.Empty, false, 650, 500, MessageBoxButton.OK);
            dlg.ShowDialog();
            try
            {
                Clipboard.SetData(DataFormats.Text, clipboardText);
            }
            catch
            {
            }
        }

        

        /// <summary>
        /// Flattens ColorListStack into page-sized lists of strings, draws them with
        /// CreateColorReportPage, then asks where to save. Each string is either a component name
        /// with no '|', or five fields: prefix|scheme name|override name|scheme hex|override hex.
        /// </summary>
        private static void CreateColorReportPDF(string title, StackPanel ColorListStack)
        {
            // First, create a new PDF document.
            PdfDocument document = new PdfDocument();

            // Set the title of the PDF.
            document.Info.Title = title;
            // Rows per PDF page; a header and a mesh row each count as one row.
            int lines = 25;
            
            Dictionary<int, StackPanel> testStacks = new Dictionary<int, StackPanel>();
            var stacks = from UIElement elem in ColorListStack.Children
                        where elem is StackPanel
                        select elem as StackPanel;
            int pagecount = System.Convert.ToInt32(Math.Ceiling(System.Convert.ToDouble(stacks.Count() / lines)));
            if (pagecount == 0)
                pagecount = 1;

            int pageno = 1;
            // Key is the 1-based page number; the value holds that page's row strings in the order
            // they were read.
            Dictionary<int, List<string>> pages = new Dictionary<int, List<string>>();
            int page = 1;
            int pageline = 1;
            foreach (var cont in stacks)
            {
                foreach (var cp in cont.Children)
                {
                    string itemline = string.Empty;
                    // Child count tells row types apart: the header has six children, a mesh row
                    // without an override eight, and one with an override ten.
                    if ((cp as StackPanel).Children.Count < 8)
                    {
                        // Header row: child 1 is the component name text box.
                        itemline = ((cp as StackPanel).Children[1] as TextBox).Text;
                    }
                    else if ((cp as StackPanel).Children.Count == 8)
                    {
                        // Eight-child mesh row: prefix at 3, scheme name at 5, swatches at 6 and
                        // 7.
                        string prefix = ((cp as StackPanel).Children[3] as TextBox).Text;
                        string schemeColorName = ((cp as StackPanel).Children[5] as TextBox).Text;
                        // ToString on a SolidColorBrush gives #AARRGGBB hex, which travels as text
                        // and is parsed back when the page is drawn.
                        string rectColorHex = ((cp as StackPanel).Children[6] as Rectangle).Fill.ToString();
                        // A null override fill falls back to a transparent hex value. The override
                        // name is not read from a text box; it is recovered from the swatch color
                        // through GetColorNameFromColor for this prefix.
                        string ovrColorHex = ((cp as StackPanel).Children[7] as Rectangle).Fill != null ? ((cp as StackPanel).Children[7] as Rectangle).Fill.ToString() : "#00FFFFFF";
                        var colorMedia = Converter.GetColorFromHexString(ovrColorHex);
                        var overrideColorName = ColorManager.Instance.GetColorNameFromColor(prefix, colorMedia);
                        itemline = string.Format("{0}|{1}|{2}|{3}|{4}",
                            prefix, schemeColorName, overrideColorName, rectColorHex, ovrColorHex);
                    }
                    else if ((cp as StackPanel).Children.Count > 8)
                    {
                        // Ten-child row: the override label and text sit at 6 and 7, which pushes
                        // the swatches to 8 and 9.
                        string prefix = ((cp as StackPanel).Children[3] as TextBox).Text;
                        string schemeColorName = ((cp as StackPanel).Children[5] as TextBox).Text;
                        string rectColorHex = ((cp as StackPanel).Children[8] as Rectangle).Fill.ToString();
                        string ovrColorHex = ((cp as StackPanel).Children[9] as Rectangle).Fill != null ? ((cp as StackPanel).Children[9] as Rectangle).Fill.ToString() : "#00FFFFFF";
                        var colorMedia = Converter.GetColorFromHexString(ovrColorHex);
                        var overrideColorName = ColorManager.Instance.GetColorNameFromColor(prefix, colorMedia);
                        itemline = string.Format("{0}|{1}|{2}|{3}|{4}",
                            prefix, schemeColorName, overrideColorName, rectColorHex, ovrColorHex);
                    }

                    // Each page takes 25 rows. Rows 1 to 25 fill page 1 and leave pageline at 26.
                    // Row 26 resets pageline to 1, starts page 2 and is added there, leaving
                    // pageline at 2, so page 2 also holds 25 rows, 26 to 50.
                    if (pageline <= lines)
                    {
                        if (!pages.ContainsKey(page))
                        {
                            pages.Add(page, new List<string>() { $"{itemline}" });
                            pageline++;
                        }
                        else
                        {
                            pages[page].Add($"{itemline}");
                            pageline++;
                        }
                    }
                    else
                    {
                        pageline = 1;
                        page++;
                        if (!pages.ContainsKey(page))
                        {
                            pages.Add(page, new List<string>() { $"{itemline}" });
                            pageline++;
                        }
                        else
                        {
                            pages[page].Add($"{itemline}");
                            pageline++;
                        }
                    }
                }
            }

            // Called before the try below, so an exception while drawing, such as a missing logo
            // file, does not produce the PDF error message.
            var p = CreateColorReportPage(document, title, pages, pageno);

            XFont _BodyFont = new XFont("Verdana", 10, XFontStyleEx.Regular);
            XStringFormat _BodyXStringFormat = new XStringFormat();
            _BodyXStringFormat.Alignment = XStringAlignment.Center;
            _BodyXStringFormat.LineAlignment = XLineAlignment.Far;


            // The document is fully drawn before the save dialog opens, and cancelling discards
            // it. Saving and opening the file through the shell share one catch, so a failure in
            // either shows the same error.
            try
            {
                SaveFileDialog dlg = new SaveFileDialog()
                {
                    Filter = "PDF Files |*.pdf",
                    RestoreDirectory = true,
                    FileName = $"{title}.pdf"
                };
                if (dlg.ShowDialog() == true)
                    if (dlg != null)
                        if (dlg.FileName != null)
                        {
                            // Save the document...
                            document.Save(@dlg.FileName);

                            // ...and start a viewer.
                            Process.Start(new ProcessStartInfo(@dlg.FileName) { UseShellExecute = true });
                        }
            }
            catch
            {
                MessageBox.Show("Error writing PDF", "PDF Output Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Adds one 8.5 by 11 inch page for each entry in data, then draws the logo, title, column
        /// headings and rows on it. Coordinates are in points from the top-left corner, on a page
        /// of 612 by 792 points at 72 points per inch.
        /// </summary>
        private static List<PdfPage> CreateColorReportPage(PdfDocument document, string title, Dictionary<int, List<string>> data, int pagenum)
        {
            List< PdfPage> pages = new List<PdfPage>();
            foreach (var page in data)
            {
                // Rows start below the heading rule at 85, and each row advances 27. With 25 rows,
                // the last row's top is 95 + 24 * 27 = 743, above the footer band that ends 10
                // points from the bottom edge.
                int itemYpos = 85;
                PdfPage chpage = document.AddPage();
                chpage.Width = XUnit.FromInch(8.5);
                chpage.Height = XUnit.FromInch(11);

                XGraphics pdfpagegfx = XGraphics.FromPdfPage(chpage);
                var formatter = new PdfSharp.Drawing.Layout.XTextFormatter(pdfpagegfx);

                var lines = page.Value;

                string image1 = $"{ _ImageSourcePath}QuavivanBWLogo320x76.png";
                // The logo is loaded from the local application data folder for each page; if the
                // file is missing, the exception leaves this method.
                XImage img = XImage.FromFile(image1);
                pdfpagegfx.DrawImage(img, 40, 10, 160, 38);

                XColor headingCellColor = new XColor { A = 255, R = 255, G = 255, B = 255 };
                XColor black = new XColor { A = 255, R = 0, G = 0, B = 0 };
                XFont labelfont = new XFont("Arial", 18, XFontStyleEx.Bold);
                // The report title goes at the top right, across from the logo at the top left.
                XRect rect2a = new XRect(475, 10, 120, 26);
                pdfpagegfx.DrawRectangle(new XSolidBrush(headingCellColor), rect2a);
                formatter.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                formatter.DrawString("Color Report", labelfont, new XSolidBrush(black), rect2a, XStringFormats.TopLeft);

                XColor white = new XColor { A = 255, R = 255, G = 255, B = 255 };
                XFont lbl = new XFont("Arial", 14, XFontStyleEx.Bold);
                // Heading cells at x 40, 250 and 415 line up with the row cells drawn at 40, 250
                // and 416.
                XRect rpg2 = new XRect(40, 65, 200, 26);
                pdfpagegfx.DrawRectangle(new XSolidBrush(headingCellColor), rpg2);
                formatter.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                formatter.DrawString("Component / Prefix", lbl, new XSolidBrush(black), rpg2, XStringFormats.TopLeft);

                XRect rpg3 = new XRect(250, 65, 120, 26);
                pdfpagegfx.DrawRectangle(new XSolidBrush(headingCellColor), rpg3);
                formatter.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                formatter.DrawString("Color", lbl, new XSolidBrush(black), rpg3, XStringFormats.TopLeft);

                XRect rpg4 = new XRect(415, 65, 120, 26);
                pdfpagegfx.DrawRectangle(new XSolidBrush(headingCellColor), rpg4);
                formatter.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                formatter.DrawString("Override Color", lbl, new XSolidBrush(black), rpg4, XStringFormats.TopLeft);

                // Heading rule from x 40 to 600; itemYpos then moves down 10, to 95, for the first
                // row.
                pdfpagegfx.DrawLine(_BreakLineColor, 40, itemYpos, 600, itemYpos);
                itemYpos += 10;
                foreach (var line in lines)
                {
                    if (line.ToString().Contains("|"))
                    {
                        // Expects the five fields in the order CreateColorReportPDF builds them.
                        // An empty name shows as ---, and a --- name makes its swatch transparent
                        // instead of parsing the hex.
                        var lineItems = line.ToString().Split('|').ToList();
                        string prefix = lineItems[0].Trim();
                        string schemeColorName = lineItems[1].Trim() != string.Empty ? lineItems[1].Trim() : "---";
                        string overrideColorName = lineItems[2].Trim() != string.Empty ? lineItems[2].Trim() : "---";
                        var colorMedia = schemeColorName != "---" ? Converter.GetColorFromHexString(lineItems[3].Trim()) : Colors.Transparent;
                        var ovrcolorMedia = overrideColorName != "---" ? Converter.GetColorFromHexString(lineItems[4].Trim()) : Colors.Transparent;

                        XColor prefixCellColor = new XColor { A = 255, R = 255, G = 255, B = 255 };
                        XColor black1 = new XColor { A = 255, R = 0, G = 0, B = 0 };
                        labelfont = new XFont("Arial", 10, XFontStyleEx.Regular);
                        XRect rect2f21 = new XRect(40, itemYpos, 200, 23);
                        pdfpagegfx.DrawRectangle(new XSolidBrush(prefixCellColor), rect2f21);
                        formatter.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                        formatter.DrawString(prefix, labelfont, new XSolidBrush(black1), rect2f21, XStringFormats.TopLeft);

                        XColor colorNameCellColor = new XColor { A = 255, R = 255, G = 255, B = 255 };
                        XColor black2 = new XColor { A = 255, R = 0, G = 0, B = 0 };
                        labelfont = new XFont("Arial", 10, XFontStyleEx.Regular);
                        XRect rect2f22 = new XRect(250, itemYpos, 120, 23);
                        pdfpagegfx.DrawRectangle(new XSolidBrush(colorNameCellColor), rect2f22);
                        formatter.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                        formatter.DrawString(schemeColorName, labelfont, new XSolidBrush(black2), rect2f22, XStringFormats.TopLeft);

                        // Swatches are 23 by 18, drawn 5 points above the row text: at x 375 for
                        // the scheme color and x 542 for the override.
                        XColor schemeSwatchColor = new XColor { A = colorMedia.A, R = colorMedia.R, G = colorMedia.G, B = colorMedia.B };
                        XRect rect2f23 = new XRect(375, itemYpos - 5, 23, 18);
                        pdfpagegfx.DrawRectangle(new XSolidBrush(schemeSwatchColor), rect2f23);

                        XColor overrideNameCellColor = new XColor { A = 255, R = 255, G = 255, B = 255 };
                        XColor black3 = new XColor { A = 255, R = 0, G = 0, B = 0 };
                        labelfont = new XFont("Arial", 10, XFontStyleEx.Regular);
                        XRect rect2f24 = new XRect(416, itemYpos, 120, 18);
                        pdfpagegfx.DrawRectangle(new XSolidBrush(overrideNameCellColor), rect2f24);
                        formatter.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                        formatter.DrawString(overrideColorName, labelfont, new XSolidBrush(black3), rect2f24, XStringFormats.TopLeft);

                        XColor overrideSwatchColor = new XColor { A = ovrcolorMedia.A, R = ovrcolorMedia.R, G = ovrcolorMedia.G, B = ovrcolorMedia.B };
                        XColor gray4 = new XColor { A = 255, R = 235, G = 235, B = 235 };
                        XRect rect2f25 = new XRect(542, itemYpos - 5, 23, 18);
                        pdfpagegfx.DrawRectangle(new XSolidBrush(overrideSwatchColor), rect2f25);
                        // Light rule 18 below the row top, then a 27-point step to the next row.
                        pdfpagegfx.DrawLine(_BreakLightLineColor, 40, itemYpos + 18, 600, itemYpos + 18);
                        itemYpos += 27;

                        // draw header
                        XRect rect = chpage.MediaBox.ToXRect();
                        // The footer rectangle is the full page shrunk by 10 points at top and
                        // bottom. With far line alignment and centered text, the footer sits
                        // centered just above the bottom margin.
                        rect.Inflate(0, -10);

                        XFont headerFont = new XFont("Verdana", 10, XFontStyleEx.Regular);

                        // Draw Footer
                        XStringFormat _HeaderFooterXStringFormat = new XStringFormat();
                        _HeaderFooterXStringFormat.Alignment = XStringAlignment.Center;
                        _HeaderFooterXStringFormat.LineAlignment = XLineAlignment.Far;
                        // The page number comes from the dictionary key and the total from the
                        // number of entries, for example "Color Report - Page 2 of 3". _BodyFont
                        // here is the static Arial font.
                        pdfpagegfx.DrawString($"{title} - Page {page.Key} of {data.Count}", _BodyFont, XBrushes.Black, rect,
                            _HeaderFooterXStringFormat);
                        pagenum++;
                    }
                    else
                    {
                        // Component name line
                        XColor nameBack = new XColor { A = 255, R = 255, G = 255, B = 255 };
                        // Component name line: bold text across a 450-wide cell, a light rule 16
                        // below its top, then the same 27-point step as a color row.
                        XColor nameFore = new XColor { A = 255, R = 0, G = 0, B = 0 };
                        XFont nameFont = new XFont("Arial", 10, XFontStyleEx.Bold);
                        XRect nameRect = new XRect(40, itemYpos, 450, 23);
                        pdfpagegfx.DrawRectangle(new XSolidBrush(nameBack), nameRect);
                        formatter.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                        formatter.DrawString(line, nameFont, new XSolidBrush(nameFore), nameRect, XStringFormats.TopLeft);
                        pdfpagegfx.DrawLine(_BreakLightLineColor, 40, itemYpos + 16, 600, itemYpos + 16);
                        itemYpos += 27;
                    }
                }
            }
            return pages;
        }
    }
}
