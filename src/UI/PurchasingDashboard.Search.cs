/*
 * Shows a paged, sorted list of purchasing dashboard lines that match the search fields, and
 * handles the buttons on each line and on its detail rows. The constructor sets the date range to
 * the SQL server's current year and fills the status combo box. It then calls RequestSearch,
 * which, like every search, paging and edit handler, ends in PopulatePurchasingDataScroller. That
 * method reads lines, detail lines and time stamps, retrying each read until it returns data, then
 * filters, sorts and builds one page of rows. _PageNumber and _RecordCount tie the paging buttons
 * to the last build, and _DashboardMonitor lets expanded lines reopen after each rebuild. Edits to
 * detail rows write single fields through GALMELIN_Operations.UpdateTableField and then rebuild
 * the current page.
 */
#region Using directives
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using PdfSharp.Pdf;
using PlayDesignerData.COLOR;
using PurchaseManager.DataStructures;
using PurchaseManager.UI.Helpers;
using PurchaseManager.Utilities;
using ComboBox = System.Windows.Controls.ComboBox;
using Line = System.Windows.Shapes.Line;
using MessageBox = System.Windows.MessageBox;
#endregion

namespace PurchaseManager.UI
{
    public partial class PurchasingDashboard : Window
    {
        #region Class-Level Declarations
        /// <summary>
        /// Owner window. It is passed to PurchaseManagerWindow and to
        /// PopulatePurchasingDataScroller, and its GetData is called before the first review.
        /// </summary>
        private MainWindow _MainWindow;
        /// <summary>
        /// Set from the constructor's isPurchaser flag. When true, each line gets an extra Delete
        /// button.
        /// </summary>
        private bool _AdminRights = false;
        private string _PurchasingDataTable = "Purchasing.Dashboard";
        private string _PurchasingDetailTable = "Purchasing.Dashboard.Detail";
        private string _PODataTempPath = System.IO.Path.GetTempPath();
        private string _LineItemFont = "Segoe UI";
        /// <summary>
        /// Compared case-insensitively against PURCHASEID, COMPANY, PROJECTNAME, DESIGNER and
        /// SORTORDER. Any other value sorts by the line's Date.
        /// </summary>
        private string _SortBy = "Date";
        /// <summary>
        /// Only the exact string "ascending" sorts upward. Any other value, including "Ascending",
        /// sorts descending.
        /// </summary>
        private string _SortOrder = "descending";
        /// <summary>
        /// One-based page shown in PurchasingLineItemStack. Paging handlers change it before
        /// calling RequestSearch.
        /// </summary>
        private int _PageNumber = 1;
        private int _PageSize = 20;
        /// <summary>
        /// Count of lines left after the active filter in the last build, before paging.
        /// NextBtn_Click and LastEntry derive the last page from it.
        /// </summary>
        private int _RecordCount = 0;
        /// <summary>
        /// While true, LineItemStack_MouseLeave leaves every row's background as it is, not only
        /// the selected row's.
        /// </summary>
        private bool _Selected = false;
        /// <summary>
        /// Set at the end of the constructor. A ShowActiveCb Checked event raised while the window
        /// is still being built therefore does not start a search.
        /// </summary>
        private bool _open = false;
        /// <summary>
        /// When true, only lines whose Active flag is set are listed.
        /// </summary>
        private bool _ShowActive = true;
        /// <summary>
        /// Makes ReviewPurchBtn_Click call _MainWindow.GetData only on the first review from this
        /// window.
        /// </summary>
        private bool _GetDataComplete = false;
        private StackPanel _SelectedLineItem = new StackPanel();
        private List<SQLTables.ListType> PurchasingStatusList = new List<SQLTables.ListType>();
        /// <summary>
        /// Replaced on every build with the lines returned for the current criteria.
        /// </summary>
        private Dictionary<string, PurchasingDashData> _DashboardLines = new Dictionary<string, PurchasingDashData>();
        /// <summary>
        /// Keyed by PurchaseID. An entry whose Expanded flag is set causes that line to be expanded
        /// again each time the page is rebuilt.
        /// </summary>
        private Dictionary<string, PurchasingDashData> _DashboardMonitor = new Dictionary<string, PurchasingDashData>();
        private Dictionary<string, List<PurchasingDashDetail>> _DetailDictionary = new Dictionary<string, List<PurchasingDashDetail>>();
        /// <summary>
        /// Keyed by PurchaseID. Its EstShipDate and AdjShipDate are copied onto the matching line
        /// during a build.
        /// </summary>
        private Dictionary<string, PurchasesTimeStamps> _TimestampDictionary = new Dictionary<string, PurchasesTimeStamps>();
        private Dictionary<string, string> _PurchasesProjectNamesDictionary = new Dictionary<string, string>();
        private Dictionary<string, System.Windows.Point> _PurchasingDetailsDictionary = new Dictionary<string, System.Windows.Point>();
        private Dictionary<string, string> _POHeaderData = new Dictionary<string, string>();
        private Dictionary<string, List<POLineData>> _POLineData = new Dictionary<string, List<POLineData>>();
        /// <summary>
        /// Used as the dialog title and, with "?" added, as the question when the proposal number
        /// is cleared.
        /// </summary>
        private const string ConfirmMessage = "Refresh the search";
        public PurchasingDashData SelectedPurchase { get; set; }
        public string ErrorMessage { get; set; }
        #endregion

        #region Public Declarations
        #endregion

        #region Constructors
        public PurchasingDashboard(MainWindow mw, bool isPurchaser)
        {
            InitializeComponent();
            _MainWindow = mw;
            _AdminRights = isPurchaser;

            // The default range spans the whole calendar year of the SQL server's clock rather
            // than the local clock, for example 01/01/Y to 12/31/Y for year Y.
            string year = GALMELIN_Operations.GetSQLServerTime().Year.ToString();
            FromDateTb.Text = string.Format("01/01/{0}", year);
            ToDateTb.Text = string.Format("12/31/{0}", year);

            PopulateListTypeComboBoxes();
            // The selection handler is attached only after index 0 is set, so setting the initial
            // value does not reach PurchasingStatusCb_SelectionChanged.
            PopulateStatusComboBox(PurchasingStatusCb, PurchasingStatusList);
            PurchasingStatusCb.SelectedIndex = 0;
            PurchasingStatusCb.SelectionChanged += PurchasingStatusCb_SelectionChanged;
            _open = true;
            // The first page is built right away, so the window opens with results for the default
            // (empty) criteria.
            RequestSearch(_PageNumber);
        }
        #endregion

        #region Properties
        #endregion

        #region Event Handlers
        private void ColorsBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button) {
                // The Tag is expected to be a two-item list: the detail line first, then a part
                // description used in the dialog title.
                if ((sender as Button).Tag != null && (sender as Button).Tag is List<object>) {
                    Button btn       = sender as Button;
                    List<object> tag = btn.Tag as List<object>;
                    PurchasingDashDetail detail   = tag[0] as PurchasingDashDetail;
                    string partDes                = tag[1].ToString();
                    // Detail lines with an empty PurchaseID, or with no color entries, show
                    // nothing.
                    if (detail != null && detail.PurchaseID != string.Empty) {
                        if (detail.ColorList.Count > 0) {
                            bool sphereColors = false;
                            if (sphereColors) {
                                string message = string.Format("[{0}] {1} Prefix Colors\n" +
                                                               "Manufacturer: {2}\n\n", detail.PartNumber, detail.Description, detail.Manufacturer);
                                foreach (Comp3DLookup colors in detail.ColorList) {
                                    if (colors.Value != string.Empty) {
                                        message += string.Format("Prefix: {0}   [{1}]\n", colors.Prefix,
                                            colors.Value != string.Empty ? colors.Value : "?");
                                    }
                                }
                                string title = string.Format("{0} - {1}", partDes, detail.ParentPartNum);
                                ScrollerMsgBox messageBox = new ScrollerMsgBox(title, message, "Courier New", 12, System.Windows.Media.Brushes.White, 500, 200);
                                messageBox.ShowDialog();
                            } else {
                                string title = string.Format("{0} - {1}", partDes, detail.ParentPartNum);
                                // Builds a fixed-size modal window with a heading row of Prefix,
                                // Color and Swatch, then one row per color entry.
                                Window win = new Window() {
                                    WindowStartupLocation = WindowStartupLocation.CenterScreen,
                                    Width = 500,
                                    Height = 240,
                                    Title = title,
                                    Background = System.Windows.Media.Brushes.White
                                };
                                StackPanel stackPanel = new StackPanel() {
                                    Margin = new Thickness(10)
                                };
                                ScrollViewer scrollViewer = new ScrollViewer();

                                StackPanel detailsStackHeading = new StackPanel() {
                                    Orientation = System.Windows.Controls.Orientation.Horizontal,
                                    Margin = new Thickness(5, 0, 0, 5),
                                    VerticalAlignment = VerticalAlignment.Top,
                                    HorizontalAlignment = HorizontalAlignment.Left
                                };
                                // The heading boxes are read-only and borderless, so they look
                                // like labels. Their widths (300, 90, 50) set the column widths
                                // used below.
                                TextBox txtHeadPrefix = new TextBox() {
                                    Text = "Prefix",
                                    Margin = new Thickness(0, 0, 0, 0),
                                    FontWeight = FontWeights.DemiBold,
                                    FontSize = 12,
                                    Width = 300,
                                    Height = 26,
                                    BorderThickness = new Thickness(0),
                                    Background = System.Windows.Media.Brushes.Transparent,
                                    IsReadOnly = true,
                                    HorizontalAlignment = HorizontalAlignment.Left,
                                    VerticalContentAlignment = VerticalAlignment.Center,
                                };
                                detailsStackHeading.Children.Add(txtHeadPrefix);
                                TextBox txtHeadColor = new TextBox() {
                                    Text = "Color",
                                    Margin = new Thickness(5, 0, 0, 0),
                                    FontWeight = FontWeights.DemiBold,
                                    FontSize = 12,
                                    Width = 90,
                                    Height = 26,
                                    BorderThickness = new Thickness(0),
                                    Background = System.Windows.Media.Brushes.Transparent,
                                    IsReadOnly = true,
                                    HorizontalAlignment = HorizontalAlignment.Left,
                                    VerticalContentAlignment = VerticalAlignment.Center,
                                };
                                detailsStackHeading.Children.Add(txtHeadColor);
                                TextBox txtHeadSwatch = new TextBox() {
                                    Text = "Swatch",
                                    Margin = new Thickness(5, 0, 0, 0),
                                    FontWeight = FontWeights.DemiBold,
                                    FontSize = 12,
                                    Width = 50,
                                    Height = 26,
                                    BorderThickness = new Thickness(0),
                                    Background = System.Windows.Media.Brushes.Transparent,
                                    IsReadOnly = true,
                                    HorizontalAlignment = HorizontalAlignment.Left,
                                    VerticalContentAlignment = VerticalAlignment.Center,
                                };
                                detailsStackHeading.Children.Add(txtHeadSwatch);
                                stackPanel.Children.Add(detailsStackHeading);

                                foreach (Comp3DLookup colors in detail.ColorList) {
                                    StackPanel detailsStack = new StackPanel() {
                                        Orientation = System.Windows.Controls.Orientation.Horizontal,
                                        Margin = new Thickness(5, 0, 0, 5),
                                        VerticalAlignment = VerticalAlignment.Top,
                                        HorizontalAlignment = HorizontalAlignment.Left
                                    };
                                    // Only entries with a non-empty Value get a row, so a detail
                                    // whose entries are all empty shows only the heading.
                                    if (colors.Value != string.Empty) {
                                        TextBox txtPrefix = new TextBox() {
                                            Text = colors.Prefix,
                                            Margin = new Thickness(0, 0, 0, 0),
                                            FontWeight = FontWeights.Normal,
                                            FontSize = 12,
                                            Width = txtHeadPrefix.Width,
                                            Height = 26,
                                            BorderThickness = new Thickness(0),
                                            Background = System.Windows.Media.Brushes.Transparent,
                                            IsReadOnly = true,
                                            HorizontalAlignment = HorizontalAlignment.Left,
                                            VerticalContentAlignment = VerticalAlignment.Center,
                                        };
                                        detailsStack.Children.Add(txtPrefix);
                                        TextBox txtColor = new TextBox() {
                                            Text = colors.Value != string.Empty ? colors.Value : "?",
                                            Margin = new Thickness(5, 0, 0, 0),
                                            FontWeight = FontWeights.Normal,
                                            FontSize = 12,
                                            Width = 90,
                                            Height = 26,
                                            BorderThickness = new Thickness(0),
                                            Background = System.Windows.Media.Brushes.Transparent,
                                            IsReadOnly = true,
                                            HorizontalAlignment = HorizontalAlignment.Left,
                                            VerticalContentAlignment = VerticalAlignment.Center,
                                        };
                                        detailsStack.Children.Add(txtColor);
                                        System.Windows.Shapes.Rectangle rect = new System.Windows.Shapes.Rectangle() {
                                            Margin = new Thickness(5, 0, 0, 0),
                                            Height = 20,
                                            Width = 20,
                                            HorizontalAlignment = HorizontalAlignment.Left,
                                        };
                                        if (colors.Value != string.Empty) {
                                            // The swatch color is looked up by both prefix and
                                            // color name through ColorManager, then converted to a
                                            // brush. The tooltip shows the color name.
                                            System.Windows.Media.Color color = ColorManager.Instance.GetColorFromColorName(colors.Prefix, colors.Value);
                                            rect.Fill = Utilities.Utilities.Convert_Color_To_SolidColorBrush(color);
                                            rect.ToolTip = colors.Value;
                                        } else {
                                            rect.Fill = System.Windows.Media.Brushes.Transparent;
                                        }

                                        detailsStack.Children.Add(rect);
                                        stackPanel.Children.Add(detailsStack);
                                    }
                                }

                                win.Content = stackPanel;
                                // ShowDialog blocks until the color window is closed.
                                win.ShowDialog();
                            }
                        }
                    }
                }
            }
        }

        private void ReviewPurchBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button) {
                // Review buttons are created by AddLineButton with the line itself as Tag.
                if ((sender as Button).Tag != null && (sender as Button).Tag is PurchasingDashData) {
                    Button btn      = sender as Button;
                    PurchasingDashData     entry    = btn.Tag as PurchasingDashData;
                    if (entry != null && entry.PurchaseID != string.Empty) {
                        string purchaseID = entry.PurchaseID;
                        // The purchase is re-read with a short delay between tries, and the click
                        // only moves on once a record comes back.
                        PurchasesExt purc = GALMELIN_Operations.GetPurchases("Purchases", purchaseID, false);
                        while (purc == null) {
                            Utilities.Utilities.ThreadDelay();

                            purc = GALMELIN_Operations.GetPurchases("Purchases", purchaseID, false);
                        }

                        // Main window data is loaded once per dashboard, before the first
                        // PurchaseManagerWindow is opened.
                        if (!_GetDataComplete) {
                            _MainWindow.GetData(false, true, true);
                            _GetDataComplete  = true;
                        }
                        // Opened modally, so the dashboard waits until the review window closes.
                        PurchaseManagerWindow win       = new PurchaseManagerWindow(_MainWindow, purc, false);
                        win.ShowDialog();
                    }
                }
            }
        }

        private void ShippingBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button) {
                // The Tag holds the detail line at index 0 and its panel at index 1.
                if ((sender as Button).Tag != null && (sender as Button).Tag is List<object>) {
                    List<object> tag                = (sender as Button).Tag as List<object>;
                    PurchasingDashDetail detail     = tag[0] as PurchasingDashDetail;
                    StackPanel panel                = tag[1] as StackPanel;

                    string pcPONum = string.Empty;

                    // A detail whose ID is -1 is not edited.
                    if (detail.ID != -1) {
                        // The prompt is pre-filled with the current ship date, site flag (shown as
                        // Y or N) and delivery date.
                        UserPromptWindow dlg = new UserPromptWindow("Shipping/Delivery Date", new List<FieldType>() { new FieldType() { Name = "ShippingDate",      Description = "Shipping Date",               FieldWidth = 100, Value = detail.ShipDate,                  ReadOnly = false },
                                                                                                                      new FieldType() { Name = "ShipsDirectToSite", Description = "Ships direct to site (Y or N)?", FieldWidth = 30,  Value = detail.ShipsToSite == true ? "Y" : "N", ReadOnly = false },
                                                                                                                      new FieldType() { Name = "DeliveryDate",      Description = "Exp. Delivery Date",          FieldWidth = 100, Value = detail.DeliveryDate,              ReadOnly = false } },
                                                                                                                      addReset: true, multiLine: true);
                        dlg.Topmost = true;
                        dlg.ShowDialog();

                        if (!dlg.Cancel) {
                            detail.ShipDate       = dlg.Fields["ShippingDate"].Value;
                            detail.DeliveryDate   = dlg.Fields["DeliveryDate"].Value;
                            // Only the exact text "Y" or "Yes" sets the flag. Any other answer,
                            // including lower-case "y", clears it.
                            detail.ShipsToSite    = dlg.Fields["ShipsDirectToSite"].Value == "Y" || dlg.Fields["ShipsDirectToSite"].Value == "Yes" ? true : false;

                            // Each field is written on its own, matched on both PurchaseID and the
                            // detail's ID. The boolean is stored as "1" or "0".
                            GALMELIN_Operations.UpdateTableField("Purchasing.Dashboard.Detail", "ShipDate",      detail.ShipDate, "PurchaseID", detail.PurchaseID, "ID", detail.ID.ToString());
                            GALMELIN_Operations.UpdateTableField("Purchasing.Dashboard.Detail", "DeliveryDate",  detail.DeliveryDate, "PurchaseID", detail.PurchaseID, "ID", detail.ID.ToString());
                            GALMELIN_Operations.UpdateTableField("Purchasing.Dashboard.Detail", "ShipsToSite",   detail.ShipsToSite ? "1" : "0", "PurchaseID", detail.PurchaseID, "ID", detail.ID.ToString());

                            // Rebuilds the current page so the row shows the saved values.
                            // Expanded lines are reopened through _DashboardMonitor.
                            PopulatePurchasingDataScroller(_MainWindow, _PageNumber);
                        }
                    }
                }
            }
        }

        private void PurchaseBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button) {
                if ((sender as Button).Tag != null && (sender as Button).Tag is List<object>) {
                    List<object> tag                = (sender as Button).Tag as List<object>;
                    PurchasingDashDetail detail     = tag[0] as PurchasingDashDetail;
                    StackPanel panel                = tag[1] as StackPanel;

                    string pcPONum = string.Empty;
                    // Acts as a toggle. An unpurchased detail with a real ID asks for a PO number;
                    // every other case, including an unpurchased detail with ID -1, takes the else
                    // branch and clears the purchase.
                    if (!detail.Purchased && detail.ID != -1) {
                        UserPromptWindow dlg = new UserPromptWindow("Enter PO Number", new List<FieldType>() { new FieldType() { Name = "PONum", Description = "PO #", FieldWidth = 150, Value = "", ReadOnly = false } },
                                                                                                                addReset: true, multiLine: true);
                        dlg.Topmost = true;
                        dlg.ShowDialog();
                            
                        // Cancelling the prompt leaves both the detail and the table unchanged.
                        if (!dlg.Cancel) {
                            // The PO number is stored exactly as typed, even if it is empty, and
                            // Purchased is still set.
                            pcPONum                = dlg.Fields["PONum"].Value;
                            detail.Purchased       = true;
                            detail.PCPONum         = pcPONum;

                            GALMELIN_Operations.UpdateTableField("Purchasing.Dashboard.Detail", "Purchased", "1", "PurchaseID", detail.PurchaseID, "ID", detail.ID.ToString());
                            GALMELIN_Operations.UpdateTableField("Purchasing.Dashboard.Detail", "PCPONum", pcPONum, "PurchaseID", detail.PurchaseID, "ID", detail.ID.ToString());

                            PopulatePurchasingDataScroller(_MainWindow, _PageNumber);
                        }
                    } else {
                        // Clears the purchased flag and PO number both in memory and in the detail
                        // table, then rebuilds the page.
                        detail.Purchased       = false;
                        detail.PCPONum         = "";

                        GALMELIN_Operations.UpdateTableField("Purchasing.Dashboard.Detail", "Purchased", "0", "PurchaseID", detail.PurchaseID, "ID", detail.ID.ToString());
                        GALMELIN_Operations.UpdateTableField("Purchasing.Dashboard.Detail", "PCPONum", "", "PurchaseID", detail.PurchaseID, "ID", detail.ID.ToString());
                        PopulatePurchasingDataScroller(_MainWindow, _PageNumber);
                    }
                }
            }
        }

        private void CloseSubBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button) {
                if ((sender as Button).Tag != null && (sender as Button).Tag is StackPanel) {
                    // The Tag is the detail block to close.
                    StackPanel subPanel = (sender as Button).Tag as StackPanel;
                    if (subPanel.Parent is StackPanel) {
                        StackPanel mainPanel = (StackPanel)subPanel.Parent;
                        // When the parent holds exactly the line row and one other panel, the
                        // second child is removed, leaving only the line row.
                        if (mainPanel.Children.Count == 2) {
                            StackPanel firstPanel = mainPanel.Children[0] as StackPanel;
                            StackPanel lastPanel  = mainPanel.Children[1] as StackPanel;

                            mainPanel.Children.Remove(lastPanel);
                        }
                    }

                    // The block's children are cleared whether or not it was removed from its
                    // parent.
                    subPanel.Children.Clear();
                }
            }
        }

        private void SetField_Click(object sender, RoutedEventArgs e)
        {
        }

        private void TrashBtn_Click(object sender, RoutedEventArgs e)
        {
        }

        private void LineItemStack_MouseLeave(object sender, MouseEventArgs e)
        {
            if (sender is StackPanel) {
                // While _Selected is set, the hover color stays after the pointer leaves.
                if (!_Selected) {
                    StackPanel stackPanel = sender as StackPanel;
                    stackPanel.Background = System.Windows.Media.Brushes.Transparent;
                }
            }
        }

        private void LineItemStack_MouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is StackPanel) {
                StackPanel stackPanel                        = sender as StackPanel;
                // The row's Tag is the PurchasingDashData set in PopulatePurchasingDataScroller.
                // Any other Tag keeps the plain SkyBlue highlight.
                PurchasingDashData data = stackPanel.Tag != null && stackPanel.Tag is PurchasingDashData ? stackPanel.Tag as PurchasingDashData : null;
                stackPanel.Background                        = System.Windows.Media.Brushes.SkyBlue;

                if (data != null) {
                    // Projects whose name contains the test marker are highlighted in yellow
                    // instead of blue.
                    stackPanel.Background                    = data.ProjectName.Contains("TEST - DO NOT PROCESS") ? System.Windows.Media.Brushes.Yellow : System.Windows.Media.Brushes.SkyBlue;
                }
            }
        }

        private void LineItemStack_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is StackPanel) {
                StackPanel stackPanel                        = sender as StackPanel;
                // Selection is handed to SelectLineItem with the clicked row panel.
                SelectLineItem(stackPanel);
            }
        }

        private void LineItemStack_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void ComponentsBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button) {
                // The Tag must be a list of strings, each in the form key|rest. Only the part
                // before the first '|' is used.
                if ((sender as Button).Tag is List<string>) {
                    Button btn           = sender as Button;
                    List<string> comps   = btn.Tag as List<string>;
                    string message       = string.Empty;
                    Dictionary<string, int> counter   = new Dictionary<string, int>();
                    // Counts how often each trimmed key occurs. For example, "A|x", "A |y" and
                    // "B|z" give A=2 and B=1.
                    foreach (string comp in comps) {
                        List<string> bits    = comp.Split('|').ToList();
                        string key           = bits[0].Trim();
                        if (!counter.ContainsKey(key))
                            counter.Add(key, 1);
                        else if (counter.ContainsKey(key))
                            counter[key]     += 1;
                    }

                    foreach (KeyValuePair<string, int> entry in counter) {
                        // Each output line is the count in parentheses followed by the component
                        // name looked up by key, for example "(2) " plus the name stored under A.
                        message          += string.Format("({0}) {1}\n", entry.Value, ComponentDataDictionary.Instance[entry.Key].Name);
                    }
                    // The report is shown in a modal, topmost scrolling box using a fixed-width
                    // font.
                    ScrollerMsgBox dlg = new ScrollerMsgBox("Components", message, "Courier New", System.Windows.Media.Brushes.WhiteSmoke, 500, 250);
                    dlg.Topmost = true;
                    dlg.ShowDialog();
                }
            }
        }

        private void ResetView()
        {
            // Re-applies the window layout before the selection is cleared.
            WindowSizeChanged();

            _Selected        = false;
            // The highlighted row goes back to transparent and the field is replaced with a fresh
            // empty panel that no row uses.
            if (_SelectedLineItem != new StackPanel()) {
                _SelectedLineItem.Background   = System.Windows.Media.Brushes.Transparent;

                _SelectedLineItem                = new StackPanel();
            }
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            ResetView();
        }

        /// <summary>
        /// Single entry point for all searches. pageNumber is one-based and is passed straight
        /// through to the page build.
        /// </summary>
        private void RequestSearch(int pageNumber)
        {
            PopulatePurchasingDataScroller(_MainWindow, pageNumber);
        }

        private void Project_SearchBtn_Click(object sender, RoutedEventArgs e)
        {
            // A new search always starts again from the first page.
            _PageNumber = 1;
            RequestSearch(_PageNumber);
        }

        private void Refresh_SearchBtn_Click(object sender, RoutedEventArgs e)
        {
            // Refresh re-runs the current criteria and stays on the current page.
            RequestSearch(_PageNumber);
        }

        private void FromDateCalendarBtn_Click(object sender, RoutedEventArgs e)
        {
            // Toggles the calendar between Visible and Collapsed. A calendar that is Hidden is
            // left as it is.
            if (this.Req_From_Calendar.Visibility == Visibility.Collapsed)
                this.Req_From_Calendar.Visibility = Visibility.Visible;
            else if (this.Req_From_Calendar.Visibility == Visibility.Visible)
                this.Req_From_Calendar.Visibility = Visibility.Collapsed;
        }

        private void ToDateCalendarBtn_Click(object sender, RoutedEventArgs e)
        {
            if (this.Req_To_Calendar.Visibility == Visibility.Collapsed)
                this.Req_To_Calendar.Visibility = Visibility.Visible;
            else if (this.Req_To_Calendar.Visibility == Visibility.Visible)
                this.Req_To_Calendar.Visibility = Visibility.Collapsed;
        }

        private void Sold_From_Calendar_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is Calendar) {
                System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.CurrentCulture;
                Calendar cal      = sender as Calendar;
                // Under en-US the short date string is used directly. Other cultures build
                // month/day/year by hand, so the text is always in US order; for example, the
                // fifth of March becomes "3/5/" followed by the year.
                if (ci.ToString().ToUpper() == "EN-US") {
                    // SelectedDate is read with .Value, so this handler expects a date to be
                    // selected. The calendar closes once the text is set.
                    FromDateTb.Text   = cal.SelectedDate.Value.ToShortDateString();
                    cal.Visibility    = Visibility.Collapsed;
                } else {
                    DateTime selDate  = cal.SelectedDate.Value;
                    FromDateTb.Text   = string.Format("{0}/{1}/{2}", selDate.Month, selDate.Day, selDate.Year);
                    cal.Visibility    = Visibility.Collapsed;
                }
            }
        }

        private void Sold_To_Calendar_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is Calendar) {
                System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.CurrentCulture;
                Calendar cal      = sender as Calendar;
                // Same handling as the From calendar, writing to ToDateTb.
                if (ci.ToString().ToUpper() == "EN-US") {
                    ToDateTb.Text     = cal.SelectedDate.Value.ToShortDateString();
                    cal.Visibility    = Visibility.Collapsed;
                } else {
                    DateTime selDate  = cal.SelectedDate.Value;
                    ToDateTb.Text     = string.Format("{0}/{1}/{2}", selDate.Month, selDate.Day, selDate.Year);
                    cal.Visibility    = Visibility.Collapsed;
                }
            }
        }

        private void DateSearchCb_Checked(object sender, RoutedEventArgs e)
        {
            // The date range is only sent with the search while DateSearchCb is checked.
            DateStack.Opacity = 1;
            DateStack.IsHitTestVisible = true;
        }

        private void DateSearchCb_Unchecked(object sender, RoutedEventArgs e)
        {
            // Dims the date controls, blocks clicks on them and closes both calendars.
            DateStack.Opacity = 0.5;
            DateStack.IsHitTestVisible = false;
            Req_To_Calendar.Visibility = Visibility.Collapsed;
            Req_From_Calendar.Visibility = Visibility.Collapsed;
        }

        private void ResetSearch()
        {
            // Unchecking the box also runs DateSearchCb_Unchecked, which dims the date controls
            // again.
            DateSearchCb.IsChecked                      = false;

            string year                                 = GALMELIN_Operations.GetSQLServerTime().Year.ToString();
            FromDateTb.Text                             = string.Format("01/01/{0}", year);
            ToDateTb.Text                               = string.Format("12/31/{0}", year);

            SearchProposalNumTb.Text                    = string.Empty;
            // The handler is detached while the index is set, so the reset does not reach
            // CompanyNameCb_SelectionChanged. Only the single search below runs.
            CompanyNameCb.SelectionChanged             -= new System.Windows.Controls.SelectionChangedEventHandler(CompanyNameCb_SelectionChanged);
            CompanyNameCb.SelectedIndex                 = 0;
            CompanyNameCb.SelectionChanged             += new System.Windows.Controls.SelectionChangedEventHandler(CompanyNameCb_SelectionChanged);
            SearchProjectNameTb.Text                    = string.Empty;

            // The designer text and the status selection are not reset here.
            _PageNumber                                 = 1;
            RequestSearch(_PageNumber);
        }

        private void ResetBtn_Click(object sender, RoutedEventArgs e)
        {
            ResetSearch();
        }

        private void FirstBtn_Click(object sender, RoutedEventArgs e)
        {
            // No search is run when already on page 1.
            if (_PageNumber != 1) {
                _PageNumber = 1;
                RequestSearch(_PageNumber);
            }
        }

        private void PrevBtn_Click(object sender, RoutedEventArgs e)
        {
            // Stops at page 1; on page 1 a click does nothing.
            if (_PageNumber - 1 >= 1) {
                _PageNumber -= 1;
                RequestSearch(_PageNumber);
            }
        }

        private void NextBtn_Click(object sender, RoutedEventArgs e)
        {
            // The last page is the record count divided by the page size, rounded up; for example,
            // 41 lines with 20 per page gives page 3.
            int lastPageNumber = Convert.ToInt32(Math.Ceiling((Convert.ToDouble(_RecordCount)) / _PageSize));
            if (_PageNumber + 1 <= lastPageNumber) {
                _PageNumber += 1;
                RequestSearch(_PageNumber);
            } else
                LastEntry();
        }

        private void LastEntry()
        {
            // Jumps to the page that holds the final records; for example, 41 lines with 20 per
            // page gives page 3.
            double iTotalRecords      = Convert.ToDouble(_RecordCount);
            double iRecordsPerPage    = Convert.ToDouble(_PageSize);
            double dblPageCount       = (iTotalRecords / iRecordsPerPage);
            double lastPageNumber     = Math.Ceiling((Convert.ToDouble(_RecordCount)) / _PageSize);
            if (lastPageNumber < dblPageCount)
                lastPageNumber++;

            // Skips the search when already on that page.
            if (_PageNumber != Convert.ToInt32(lastPageNumber)) {
                _PageNumber = Convert.ToInt32(lastPageNumber);
                RequestSearch(_PageNumber);
            }
        }

        private void LastBtn_Click(object sender, RoutedEventArgs e)
        {
            LastEntry();
        }

        private void LinesCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void ProjectSearchTb_KeyDown(object sender, KeyEventArgs e)
        {
            // Pressing Return in a search box runs a new search from page 1. The four handlers
            // below do the same.
            if (e.Key == Key.Return) {
                _PageNumber = 1;
                RequestSearch(_PageNumber);
            }
        }

        private void SearchTb_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return) {
                _PageNumber = 1;
                RequestSearch(_PageNumber);
            }
        }

        private void SearchCompanyNameTb_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return) {
                _PageNumber = 1;
                RequestSearch(_PageNumber);
            }
        }

        private void SearchProjectNameTb_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return) {
                _PageNumber = 1;
                RequestSearch(_PageNumber);
            }
        }

        private void SearchDesignerTb_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return) {
                _PageNumber = 1;
                RequestSearch(_PageNumber);
            }
        }

        private void CloseDetailsRow()
        {
        }

        private void CloseDetailsBtn_Click(object sender, RoutedEventArgs e)
        {
            CloseDetailsRow();
        }

        public PurchaseManager.DataStructures.Distributor
            GetDistributorFromCompanyName(string companyName, System.Collections.Generic.Dictionary<string,
                PurchaseManager.DataStructures.Distributor> DistributorDictionary)
        {
            try
            {
                // Matches CompanyName without regard to case by comparing upper-case forms. The
                // first match is returned.
                var outDist = DistributorDictionary
                    .Cast<KeyValuePair<string, PurchaseManager.DataStructures.Distributor>>()
                    .Where(dist => dist.Value.CompanyName.ToUpper() == companyName.ToUpper())
                    .Select(dist => dist.Value);
                // When nothing matches, an empty Distributor is returned instead of null.
                if (outDist.Count() > 0)
                    return outDist.First();
                else
                    return new PurchaseManager.DataStructures.Distributor();
            }
            catch (Exception e)
            {
                // Any exception in the lookup, for example from a null company name, is written to
                // the console, and an empty Distributor is returned.
                Console.WriteLine(e.Message);
                return new PurchaseManager.DataStructures.Distributor();
            }
        }

        private void SearchQuotesBtn_Click(object sender, RoutedEventArgs e)
        {
            // Toggles the search panels: it opens them when TopSearchStack is collapsed and closes
            // them in every other case.
            bool open = false;

            if (TopSearchStack != null)
                if (TopSearchStack.Visibility == Visibility.Collapsed)
                    open = true;

            ToggleInterface(open);
        }

        private void CloseSearchBtn_Click(object sender, RoutedEventArgs e)
        {
            ToggleInterface(false);
        }

        private void ToggleInterface(bool open)
        {
            // Opening centers the window and runs a fresh search from page 1 before the search,
            // header and count panels are shown.
            if (open) {
                CenterWindow();

                _PageNumber = 1;
                RequestSearch(_PageNumber);

                TopSearchStack.Visibility = Visibility.Visible;
                TopHeaderStack.Visibility = Visibility.Visible;
                CountStack.Visibility = Visibility.Visible;
            } else {
                // Closing only hides the three panels; the listed lines stay as they are.
                TopSearchStack.Visibility = Visibility.Collapsed;
                TopHeaderStack.Visibility = Visibility.Collapsed;
                CountStack.Visibility = Visibility.Collapsed;
            }

        }

        private void ShowActiveCb_Checked(object sender, RoutedEventArgs e)
        {
            _ShowActive = true;

            // Searches only after construction has finished.
            if (_open) {
                _PageNumber                  = 1;
                RequestSearch(_PageNumber);
            }
        }

        private void ShowActiveCb_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        private void ShowInActiveCb_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void ShowInActiveCb_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        private void ClearQuoteNumbereBtn_Click(object sender, RoutedEventArgs e)
        {
            // The box is cleared whatever the answer. Choosing No keeps the listed results from
            // the old proposal number while the box is empty.
            SearchProposalNumTb.Text = string.Empty;

            MessageBoxResult msgRes = MessageBox.Show(ConfirmMessage                     + "?", ConfirmMessage, MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (msgRes == MessageBoxResult.Yes) {
                _PageNumber             = 1;
                RequestSearch(_PageNumber);
            }
        }

        private void ClearCompanynameBtn_Click(object sender, RoutedEventArgs e)
        {
            // Resets the company filter to "All" without reaching its selection handler. No search
            // runs until one is requested.
            CompanyNameCb.SelectionChanged -= new System.Windows.Controls.SelectionChangedEventHandler(CompanyNameCb_SelectionChanged);
            CompanyNameCb.SelectedIndex     = 0;
            CompanyNameCb.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(CompanyNameCb_SelectionChanged);
        }
        #endregion

        #region Public Methods
        #endregion

        #region Private Methods
        /// <summary>
        /// Reads the purchasing lines that match the search fields, with their detail lines and
        /// time stamps, sorts them by the chosen column and order, and shows the requested page
        /// in PurchasingLineItemStack. Lines that were expanded before stay expanded.
        /// </summary>
        private void PopulatePurchasingDataScroller(MainWindow mw, int pageNumber)
        {
            // Only non-empty trimmed text fields become criteria. Index 0 of either combo box
            // means no filter.
            List<SearchCriteria> criteria = new List<SearchCriteria>();
            if (SearchProposalNumTb.Text.Trim() != string.Empty) criteria.Add(new SearchCriteria() { Name = "PurchaseID", Value = SearchProposalNumTb.Text.Trim() });
            if (SearchProjectNameTb.Text.Trim() != string.Empty) criteria.Add(new SearchCriteria() { Name = "ProjectName", Value = SearchProjectNameTb.Text.Trim() });
            if (SearchDesignerTb.Text.Trim() != string.Empty) criteria.Add(new SearchCriteria() { Name = "PDUserName", Value = SearchDesignerTb.Text.Trim() });
            // The criterion value is the text of the selected ComboBoxItem, so the items must be
            // ComboBoxItem instances.
            if (CompanyNameCb.SelectedIndex > 0) criteria.Add(new SearchCriteria() { Name = "CompanyAbbrev", Value = (CompanyNameCb.Items[CompanyNameCb.SelectedIndex] as ComboBoxItem).Content.ToString() });
            if (PurchasingStatusCb.SelectedIndex > 0) criteria.Add(new SearchCriteria() { Name = "PurchaseStatus", Value = (PurchasingStatusCb.Items[PurchasingStatusCb.SelectedIndex] as ComboBoxItem).Content.ToString() });
            // The date range is passed as "from|to" only while DateSearchCb is checked. Otherwise
            // an empty string is sent.
            string date = (DateSearchCb.IsChecked == true) ? string.Format("{0}|{1}", FromDateTb.Text.Trim(), ToDateTb.Text.Trim()) : string.Empty;

            // Each of the three reads is retried with a delay until it returns non-null. This runs
            // on the UI thread, so the window waits for it.
            _DashboardLines = GALMELIN_Operations.GetAllPurchasingDashboardData(_PurchasingDataTable, criteria, date, false);
            while (_DashboardLines == null)
            {
                Utilities.Utilities.ThreadDelay();
                _DashboardLines = GALMELIN_Operations.GetAllPurchasingDashboardData(_PurchasingDataTable, criteria, date, false);
            }
            // Detail lines are read with an empty filter, so the detail table is read in full on
            // every build.
            _DetailDictionary = GALMELIN_Operations.GetAllPurchasingDashboardDetail(_PurchasingDetailTable, string.Empty);
            while (_DetailDictionary == null)
            {
                Utilities.Utilities.ThreadDelay();
                _DetailDictionary = GALMELIN_Operations.GetAllPurchasingDashboardDetail(_PurchasingDetailTable, string.Empty);
            }
            _TimestampDictionary = GALMELIN_Operations.GetAllPurchaseTimeStamps("Purchases");
            while (_TimestampDictionary == null)
            {
                Utilities.Utilities.ThreadDelay();
                _TimestampDictionary = GALMELIN_Operations.GetAllPurchaseTimeStamps("Purchases");
            }

            // The company list is filled once, from the lines of the first unfiltered read.
            if (CompanyNameCb.Items.Count == 0)
            {
                CompanyNameCb.SelectionChanged -= new SelectionChangedEventHandler(CompanyNameCb_SelectionChanged);
                CompanyNameCb.Items.Add(new ComboBoxItem() { Content = "All" });
                // The abbreviations are de-duplicated and sorted with the default string comparer.
                // The handler is detached so filling the list does not reach it.
                foreach (string abbrev in _DashboardLines.Values.Select(l => l.CompanyAbbrev).Distinct().OrderBy(a => a))
                    CompanyNameCb.Items.Add(new ComboBoxItem() { Content = abbrev });
                CompanyNameCb.SelectedIndex = 0;
                CompanyNameCb.SelectionChanged += new SelectionChangedEventHandler(CompanyNameCb_SelectionChanged);
            }

            // When _ShowActive is set, inactive lines are dropped here. This is before counting
            // and paging, so they never appear in the page totals.
            IEnumerable<PurchasingDashData> lines = _DashboardLines.Values.Where(l => !_ShowActive || l.Active);
            Func<PurchasingDashData, object> key;
            switch (_SortBy.ToUpper())
            {
                case "PURCHASEID": key = l => l.PurchaseID; break;
                case "COMPANY": key = l => l.CompanyAbbrev; break;
                case "PROJECTNAME": key = l => l.ProjectName; break;
                case "DESIGNER": key = l => l.PDUserName; break;
                case "SORTORDER": key = l => l.SortOrder; break;
                // The date is parsed as en-US, so for example "3/5/2024" sorts as the fifth of
                // March. A Date the parser cannot read throws here.
                default: key = l => DateTime.Parse(l.Date, System.Globalization.CultureInfo.GetCultureInfo("en-us")); break;
            }
            List<PurchasingDashData> sorted = (_SortOrder == "ascending" ? lines.OrderBy(key) : lines.OrderByDescending(key)).ToList();
            // Later read by NextBtn_Click and LastEntry to find the last page.
            _RecordCount = sorted.Count;

            // All rows of the previous page are removed before the new page is built.
            PurchasingLineItemStack.Children.Clear();
            Thickness NoMargin = new Thickness(0, 0, 0, 0);
            Thickness ThreeMargin = new Thickness(3, 0, 0, 0);
            // Row numbers continue across pages; for example, page 3 with 20 per page starts at
            // 41.
            int number = (pageNumber - 1) * _PageSize;
            foreach (PurchasingDashData line in sorted.Skip((pageNumber - 1) * _PageSize).Take(_PageSize))
            {
                number++;
                // Lines with no time stamp entry keep whatever ship dates they already had.
                if (_TimestampDictionary.ContainsKey(line.PurchaseID))
                {
                    line.EstShipDate = _TimestampDictionary[line.PurchaseID].EstShipDate;
                    line.AdjShipDate = _TimestampDictionary[line.PurchaseID].AdjShipDate;
                }

                // The outer panel holds the line and, when expanded, its detail block.
                StackPanel verticalStack = new StackPanel() { Tag = line };
                // The row's Tag is the line, which LineItemStack_MouseEnter reads to choose the
                // highlight color.
                StackPanel itemDataStack = new StackPanel() { Orientation = Orientation.Horizontal, Height = 26, Background = System.Windows.Media.Brushes.Transparent, Tag = line };
                itemDataStack.MouseEnter += LineItemStack_MouseEnter;
                itemDataStack.MouseLeave += LineItemStack_MouseLeave;
                itemDataStack.MouseLeftButtonDown += LineItemStack_MouseLeftButtonDown;
                itemDataStack.MouseRightButtonDown += LineItemStack_MouseRightButtonDown;

                // Completed lines are drawn in gray, all others in black.
                System.Windows.Media.Brush fg = line.Completed ? System.Windows.Media.Brushes.Gray : System.Windows.Media.Brushes.Black;
                CreateTextBoxInStackPanel(number.ToString(), false, FontWeights.Normal, fg, System.Windows.Media.Brushes.Transparent, "", NoMargin, 0, NumberBtn, itemDataStack, Visibility.Visible);
                CreateTextBoxInStackPanel(line.Date, false, FontWeights.Normal, fg, System.Windows.Media.Brushes.Transparent, "", ThreeMargin, 90, PurchaseIDBtn, itemDataStack, Visibility.Visible);
                CreateTextBoxInStackPanel(line.PurchaseID, false, FontWeights.Normal, fg, System.Windows.Media.Brushes.Transparent, "", ThreeMargin, 0, PurchaseIDBtn, itemDataStack, Visibility.Visible);
                CreateTextBoxInStackPanel(line.CompanyAbbrev, false, FontWeights.Normal, fg, System.Windows.Media.Brushes.Transparent, "", ThreeMargin, 90, PurchaseIDBtn, itemDataStack, Visibility.Visible);
                CreateTextBoxInStackPanel(line.PDUserName, false, FontWeights.Normal, fg, System.Windows.Media.Brushes.Transparent, "", ThreeMargin, 120, PurchaseIDBtn, itemDataStack, Visibility.Visible);
                CreateTextBoxInStackPanel(line.ProjectName, false, FontWeights.Normal, fg, System.Windows.Media.Brushes.Transparent, "", ThreeMargin, 260, PurchaseIDBtn, itemDataStack, Visibility.Visible);
                CreateTextBoxInStackPanel(line.SONumber, false, FontWeights.Normal, fg, System.Windows.Media.Brushes.Transparent, "", ThreeMargin, 80, PurchaseIDBtn, itemDataStack, Visibility.Visible);
                CreateTextBoxInStackPanel(line.PurchaseStatus, false, FontWeights.Normal, fg, System.Windows.Media.Brushes.Transparent, "", ThreeMargin, 120, PurchaseIDBtn, itemDataStack, Visibility.Visible);

                // Each button's Tag is the line, which its click handler reads back.
                AddLineButton("Review", "Review the purchase", line, ReviewPurchBtn_Click, itemDataStack);
                AddLineButton("Rebuild", "Rebuild the purchasing data from the purchase", line, RebuildBtn_Click, itemDataStack);
                AddLineButton("Components", "Components report", line, ComponentsReportBtn_Click, itemDataStack);
                AddLineButton("Check PO", "Check the lines against the PO data files", line, CheckBtn_Click, itemDataStack);
                // The label flips to match the line's current state.
                AddLineButton(line.Completed ? "Incomplete" : "Complete", "Mark as completed / incomplete", line, CompleteBtn_Click, itemDataStack);
                // The Delete button exists only for users with admin rights.
                if (_AdminRights) AddLineButton("Delete", "Delete the purchasing data", line, DeleteBtn_Click, itemDataStack);

                verticalStack.Children.Add(itemDataStack);
                PurchasingLineItemStack.Children.Add(verticalStack);

                // The monitor entry is replaced with the freshly read line before the line is
                // expanded again. Lines not in the monitor start collapsed.
                if (_DashboardMonitor.ContainsKey(line.PurchaseID) && _DashboardMonitor[line.PurchaseID].Expanded)
                {
                    _DashboardMonitor[line.PurchaseID] = line;
                    ExpandLineItem(line, verticalStack);
                }
            }

            // The page count is at least 1, so an empty result shows "0 Lines   Page 1 of 1". 45
            // lines with 20 per page shows "of 3".
            int lastPage = Math.Max(1, Convert.ToInt32(Math.Ceiling(Convert.ToDouble(_RecordCount) / _PageSize)));
            Purchasing_CountTb.Text = string.Format("{0} Lines   Page {1} of {2}", _RecordCount, pageNumber, lastPage);
        }

        private Button AddLineButton(string content, string tooltip, PurchasingDashData line, RoutedEventHandler handler, StackPanel destinationStack)
        {
            // The line is stored as Tag so the handler can find which line was clicked. The button
            // is appended to the row before it is returned.
            Button btn = new Button() { Content = content, ToolTip = tooltip, Tag = line, Margin = new Thickness(3, 0, 0, 0), Padding = new Thickness(4, 0, 4, 0), VerticalAlignment = VerticalAlignment.Center };
            btn.Click += handler;
            destinationStack.Children.Add(btn);
            return btn;
        }
        #endregion

        #region Private Data Members
        #endregion
    }
}
