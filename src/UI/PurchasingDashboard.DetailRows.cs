/*
 * Builds and manages the expandable detail rows of the purchasing dashboard, and handles the
 * filter, sort and status combo boxes that trigger a new search. Each purchase row is a StackPanel
 * whose Tag is its PurchasingDashData. The row holds one child when collapsed and two when
 * expanded, the second child being the detail panel built by ExpandLineItem. Expand and collapse
 * handlers test that child count to decide what to do, and record the state in _DashboardMonitor
 * keyed by PurchaseID. Detail data must already be cached in _DetailDictionary; a row with no
 * cached entry is never expanded. TextBox and button factory helpers keep the detail columns lined
 * up with the header buttons by borrowing their widths and alignment.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;

using PurchaseManager.Utilities;
using PurchaseManager.DataStructures;

using SQLTables;


namespace PurchaseManager.UI
{
    /// <summary>
    /// Interaction logic for PurchasingDashboard.xaml
    /// </summary>
    public partial class PurchasingDashboard : Window
    {
		/// <summary>
		/// Clears the combo box and adds one ComboBoxItem per list entry, showing the entry's Type.
		/// An entry whose Type reads "Completed" gets a light green background and all others
		/// white. The same combo box is returned, so the call can be used inline.
		/// </summary>
		private ComboBox PopulateStatusComboBox(ComboBox cb, List<ListType> data)
        {
            cb.Items.Clear();

            foreach (ListType item in data)
            { 
                ComboBoxItem cbi = new ComboBoxItem() { Content = item.Type, Background = (item.Type.ToString() == "Completed") ? Brushes.LightGreen : Brushes.White };
                cb.Items.Add(cbi);
            }

            return cb;
        }

        /// <summary>
        /// A new status filter changes the result set, so paging restarts at page 1 before the
        /// search is requested.
        /// </summary>
        private void PurchasingStatusCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _PageNumber = 1;
            RequestSearch(_PageNumber);
        }

        /// <summary>
        /// Creates a borderless, read-only-looking TextBox cell and appends it to destinationStack
        /// when that panel is given; the box is returned either way. A width of 0 means "use the
        /// button's width", so a cell lines up with its header button, as the "#" column does with
        /// NumberBtn. Wrapping cells are centred and left to size their own height, while
        /// non-wrapping cells take their horizontal alignment from the button and are fixed at 23
        /// high. IsHitTestVisible is false, so mouse input reaches the row beneath instead of the
        /// text box.
        /// </summary>
        private TextBox CreateTextBoxInStackPanel(string text, bool wrap, FontWeight fontweight, Brush fontColor, Brush backgroundColor, string tagText, Thickness marginOverride, double width, Button button, StackPanel destinationStack, Visibility visibility)
        {
            Double opacity = 1.0;
            Brush background = backgroundColor;
            Brush foreground = Brushes.Black;

            TextBox tb = new TextBox()
            {
                Text = text,
                Width = (width != 0) ? width : button.Width,
                FontSize = 12,
                FontWeight = fontweight,
                FontFamily = new FontFamily(_LineItemFont),
                Margin = marginOverride,
                BorderThickness = new Thickness(0),
                HorizontalContentAlignment = wrap ? HorizontalAlignment.Center : button.HorizontalContentAlignment,
                VerticalContentAlignment = VerticalAlignment.Center,
                Foreground = foreground,
                Background = background,
                Visibility = visibility,
                IsHitTestVisible = false,
                Opacity = opacity,
                TextWrapping = wrap ? TextWrapping.Wrap : TextWrapping.NoWrap,
                Tag = tagText
            };

            // Only non-wrapping cells get a fixed height; a wrapping cell such as "Ships To Site"
            // needs room for two lines inside the 36-high header row.
            if (!wrap) tb.Height = 23;

            if (destinationStack != null) destinationStack.Children.Add(tb);

            return tb;
        }

        /// <summary>
        /// Creates a borderless ComboBox, adds it to destinationStack when one is given, and
        /// returns it. The line item is stored in Tag so selection handlers can find the data the
        /// combo belongs to. The 3-unit left margin matches the spacing used between detail cells.
        /// </summary>
        private ComboBox CreateComboBoxInStackPanel(string txt, double width, double height, FontWeight fontweight, bool HitTestVis, HorizontalAlignment halign, StackPanel destinationStack, PurchasingDashData lineitem, Visibility visibility)
        {
            var cb = new ComboBox()
            {
                Width = width,
                Height = height,
                FontWeight = fontweight,
                IsHitTestVisible = HitTestVis,
                Margin = new Thickness(3, 0, 0, 0),
                BorderThickness = new Thickness(0),
                HorizontalContentAlignment = halign,
                VerticalContentAlignment = VerticalAlignment.Center,
                Visibility = visibility,
                Tag = lineitem,
            };

            if (destinationStack != null) destinationStack.Children.Add(cb);

            return cb;
        }

        /// <summary>
        /// Loads the purchasing status list, seeding it with an "All" entry that is marked active
        /// and neither deletable nor modifiable by the user. The seeded list is passed to
        /// GetListTypesFromDatabase together with the "ProposalStatus" category.
        /// </summary>
        private void PopulateListTypeComboBoxes()
        {
            PurchasingStatusList = new List<ListType>() { new ListType(){ Type = "All", Active = 1, UserDeletable = 0, UserModifiable = 0} };
            PurchasingStatusList = GALMELIN_Operations.GetListTypesFromDatabase(PurchasingStatusList, "ProposalStatus");

            // A null result is retried after Utilities.ThreadDelay, and the loop keeps going until
            // a non-null list comes back, blocking the calling thread meanwhile.
            while (PurchasingStatusList == null)
            {
                Utilities.Utilities.ThreadDelay();
                PurchasingStatusList = GALMELIN_Operations.GetListTypesFromDatabase(PurchasingStatusList, "ProposalStatus");
            }

            if (PurchasingStatusList == null)
            {
                ErrorMessage = "GetListTypesFromDatabase Error. Unable to connect to the Quavivan database server.";
            }
         
        }

        /// <summary>
        /// When the selected item's Tag is a List&lt;object&gt;, its first element is a TextBox
        /// that shows the first letter of the chosen order type in upper case; for example,
        /// choosing "standard" puts "S" in the box. The second element is read as a string but not
        /// otherwise used here.
        /// </summary>
        private void Cb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ComboBox)
            {
                ComboBox cb = sender as ComboBox;
                ComboBoxItem cbi = cb.Items[cb.SelectedIndex] as ComboBoxItem;

                if (cbi.Tag is List<object>)
                {
                    List<object> iobjs = cbi.Tag as List<object>;
                    TextBox tb = iobjs[0] as TextBox;
                    string orderType = cbi.Content.ToString();
                    string type = iobjs[1] as string;   // retrieve here for future reference

                    tb.Text = orderType.Substring(0, 1).ToUpper();
                }
            }
        }

        /// <summary>
        /// Checking the sort box switches to ascending order, and unchecking it switches back to
        /// descending. Both reset to page 1, because the order of the whole result set changes.
        /// </summary>
        private void SortOrderCb_Checked(object sender, RoutedEventArgs e)
        {
            _SortOrder = "ascending";
            _PageNumber = 1;
            RequestSearch(_PageNumber);
        }

        private void SortOrderCb_Unchecked(object sender, RoutedEventArgs e)
        {
            _SortOrder = "descending";
            _PageNumber = 1;
            RequestSearch(_PageNumber);
        }

        /// <summary>
        /// The clicked button's Tag names the field to sort by. Unlike the other handlers, this one
        /// keeps the current page number instead of returning to page 1.
        /// </summary>
        private void SortButton_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button && (sender as Button).Tag != null)
            {
                Button button = sender as Button;

                _SortBy = button.Tag.ToString();

                RequestSearch(_PageNumber);
            }
        }

        /// <summary>
        /// Expands one purchase row by appending a detail panel as the row's second child. Nothing
        /// happens unless details for the PurchaseID are cached in _DetailDictionary. The purchase
        /// is recorded as expanded in _DashboardMonitor, adding it if absent, and becomes
        /// SelectedPurchase. The wait border is shown, and the row-building work is queued through
        /// the Dispatcher at ContextIdle priority, so higher-priority dispatcher work can run
        /// before it. The delegate hides the wait border again when it finishes. If Details is
        /// empty, no panel is added but the purchase still counts as expanded.
        /// </summary>
        private void ExpandLineItem(PurchasingDashData purchasedata, StackPanel VerticalStack)
        {
                if (_DetailDictionary.ContainsKey(purchasedata.PurchaseID))
                {
                    purchasedata.Details = _DetailDictionary[purchasedata.PurchaseID];

                    if (!_DashboardMonitor.ContainsKey(purchasedata.PurchaseID))
                    {
                        purchasedata.Expanded = true;
                        _DashboardMonitor.Add(purchasedata.PurchaseID, purchasedata);
                    }
                    else
                    {
                        _DashboardMonitor[purchasedata.PurchaseID].Expanded = true;
                    }
                    SelectedPurchase = purchasedata;

                    WaitBorder.Visibility = Visibility.Visible;
                    Thread.Sleep(60);
                    this.Dispatcher.Invoke(new Action(() =>
                {
                    // The detail panel is built only when there is at least one detail; otherwise
                    // the row keeps a single child, and the collapse logic treats it as collapsed.
                    if (purchasedata.Details.Count > 0)
                    {
                        Thickness NoMargin = new Thickness(0, 0, 0, 0);
                        Thickness ThreeMargin = new Thickness(3, 0, 0, 0);

                        // itemLineBorderStack is the panel that becomes the row's second child; it
                        // holds the header line and then one line per shown detail.
                        StackPanel itemLineBorderStack = new StackPanel() { Width = 1400, Background = Brushes.WhiteSmoke, HorizontalAlignment = HorizontalAlignment.Left };

                        StackPanel itemLineStack = new StackPanel() { Orientation = Orientation.Horizontal, Height = 36, Background = Brushes.Transparent, Margin = new Thickness(0, 0, 0, 3) };

                        // Header cells use the same widths, margins and wrap settings as the data
                        // cells built below, so each column's header sits over its values. The "#"
                        // column uses width 0 and so takes NumberBtn's width.
                        CreateTextBoxInStackPanel("#", false, FontWeights.Bold, Brushes.Black, Brushes.Transparent, "", NoMargin, 0, NumberBtn, itemLineStack, Visibility.Visible);
                        CreateTextBoxInStackPanel("Part #", false, FontWeights.Bold, Brushes.Black, Brushes.Transparent, "", ThreeMargin, 150, PurchaseIDBtn, itemLineStack, Visibility.Visible);
                        CreateTextBoxInStackPanel("Description", false, FontWeights.Bold, Brushes.Black, Brushes.Transparent, "", ThreeMargin, 220, PurchaseIDBtn, itemLineStack, Visibility.Visible);
                        CreateTextBoxInStackPanel("Manufacturer", false, FontWeights.Bold, Brushes.Black, Brushes.Transparent, "", ThreeMargin, 130, PurchaseIDBtn, itemLineStack, Visibility.Visible);
                        CreateTextBoxInStackPanel("Qty", false, FontWeights.Bold, Brushes.Black, Brushes.Transparent, "", ThreeMargin, 50, PurchaseIDBtn, itemLineStack, Visibility.Visible);
                        CreateTextBoxInStackPanel("VP #", false, FontWeights.Bold, Brushes.Black, Brushes.Transparent, "", ThreeMargin, 200, PurchaseIDBtn, itemLineStack, Visibility.Visible);
                        CreateTextBoxInStackPanel("Structure #", false, FontWeights.Bold, Brushes.Black, Brushes.Transparent, "", ThreeMargin, 100, PurchaseIDBtn, itemLineStack, Visibility.Visible);
                        CreateTextBoxInStackPanel("Type", false, FontWeights.Bold, Brushes.Black, Brushes.Transparent, "", ThreeMargin, 40, PurchaseIDBtn, itemLineStack, Visibility.Visible);
                        CreateTextBoxInStackPanel("Purchased", false, FontWeights.Bold, Brushes.Black, Brushes.Transparent, "", ThreeMargin, 70, PurchaseIDBtn, itemLineStack, Visibility.Visible);
                        CreateTextBoxInStackPanel("PO #", false, FontWeights.Bold, Brushes.Black, Brushes.Transparent, "", ThreeMargin, 80, PurchaseIDBtn, itemLineStack, Visibility.Visible);
                        CreateTextBoxInStackPanel("Ship Date", false, FontWeights.Bold, Brushes.Black, Brushes.Transparent, "", ThreeMargin, 70, PurchaseIDBtn, itemLineStack, Visibility.Visible);
                        CreateTextBoxInStackPanel("Ships To Site", true, FontWeights.Bold, Brushes.Black, Brushes.Transparent, "", ThreeMargin, 50, PurchaseIDBtn, itemLineStack, Visibility.Visible);
                        CreateTextBoxInStackPanel("Delivery Date", false, FontWeights.Bold, Brushes.Black, Brushes.Transparent, "", ThreeMargin, 70, PurchaseIDBtn, itemLineStack, Visibility.Visible);

                        // The collapse button copies its look from CancelBtnTemplate1 and its
                        // content alignment from ReviewPurchaseBtn. Its Tag carries the purchase
                        // and the row panel, which CollapseBtn_Click uses to find the detail panel
                        // to remove.
                        Button CollapseButton = new Button()
                        {
                            Content = CancelBtnTemplate1.Content,
                            FontFamily = CancelBtnTemplate1.FontFamily,
                            FontWeight = CancelBtnTemplate1.FontWeight,
                            FontSize = CancelBtnTemplate1.FontSize,
                            BorderThickness = new Thickness(0),
                            Margin = new Thickness(5, 0, 0, 0),
                            HorizontalContentAlignment = ReviewPurchaseBtn.HorizontalContentAlignment,
                            VerticalContentAlignment = ReviewPurchaseBtn.VerticalContentAlignment,
                            VerticalAlignment = VerticalAlignment.Center,
                            Width = CancelBtnTemplate1.Width,
                            Height = CancelBtnTemplate1.Height,
                            ToolTip = "Collapse Detail(s)",
                            Style = CancelBtnTemplate1.Style,
                            Tag = new List<object>() { purchasedata, VerticalStack }
                        };
                        CollapseButton.Click += CollapseBtn_Click;
                        itemLineStack.Children.Add(CollapseButton);

                        itemLineBorderStack.Children.Add(itemLineStack);

                        // iter counts only the rows that are shown. Because skipped details do not
                        // advance it, numbering has no gaps: with three details where the second
                        // is skipped, the rows read 1 and 2.
                        int iter = 1;
                        foreach (var item in purchasedata.Details)
                        {
                            // A detail that is custom but not third-party gets no row at all.
                            if ((item.Custom == true) && (item.ThirdParty == false)){
                                continue; // skip this part
                            }

                            StackPanel itemDataStack = new StackPanel() { Orientation = Orientation.Horizontal, Height = 23, Background = Brushes.Transparent, Margin = new Thickness(0, 0, 0, 3) };

                            FontWeight FW = FontWeights.Normal;
                            Brush FG = Brushes.Black;

                            CreateTextBoxInStackPanel(iter.ToString(), false, FW, FG, Brushes.Transparent, "#", NoMargin, 0, NumberBtn, itemDataStack, Visibility.Visible);
                            CreateTextBoxInStackPanel(item.PartNumber, false, FW, FG, Brushes.Transparent, "PartNumber", ThreeMargin, 150, PurchaseIDBtn, itemDataStack, Visibility.Visible);

                            // The detail's own description is replaced by the pricing entry's Name
                            // whenever _MainWindow.PD_Pricing has an entry for the part number.
                            string info = item.Description;

                            if (_MainWindow.PD_Pricing.ContainsKey(item.PartNumber))
                                info = _MainWindow.PD_Pricing[item.PartNumber].Name;

                            CreateTextBoxInStackPanel(info, false, FW, FG, Brushes.Transparent, "Description", ThreeMargin, 220, PurchaseIDBtn, itemDataStack, Visibility.Visible);
                            CreateTextBoxInStackPanel(item.Manufacturer, false, FW, FG, Brushes.Transparent, "Manufacturer", ThreeMargin, 130, PurchaseIDBtn, itemDataStack, Visibility.Visible);
                            CreateTextBoxInStackPanel(item.Qty, false, FW, FG, Brushes.Transparent, "Qty", ThreeMargin, 50, PurchaseIDBtn, itemDataStack, Visibility.Visible);

							// Vendor part numbers come from the part's SubItemsExt, listed as
							// "number (qty)" and joined by commas. For sub-items A with qty 2 and
							// B with qty 1, the text builds to "A (2), B (1), " and the trailing
							// separator is then cut to give "A (2), B (1)". A part with no
							// dictionary entry shows an empty cell.
							string vpnList = string.Empty;
							if (_MainWindow.PurchasingPartsDictionary.ContainsKey(item.PartNumber))
                            {
								foreach (var subItem in _MainWindow.PurchasingPartsDictionary[item.PartNumber].SubItemsExt)
								{
									vpnList += $"{subItem.PartNumber} ({subItem.Qty}), ";
								}
                                if (vpnList.EndsWith(", "))
                                    vpnList = vpnList.Substring(0, vpnList.Length - 2);
							}

							CreateTextBoxInStackPanel(vpnList, false, FW, FG, Brushes.Transparent, "VendorPartNumbers", ThreeMargin, 200, PurchaseIDBtn, itemDataStack, Visibility.Visible);

                            // string.Format turns the parent part number into text, whatever its
                            // type.
                            string spn = string.Format("{0}", item.ParentPartNum);

                            CreateTextBoxInStackPanel(spn, false, FW, FG, Brushes.Transparent, "StructureNumber", ThreeMargin, 100, PurchaseIDBtn, itemDataStack, Visibility.Visible);
							
                            // The type code is "3" for third-party, "C" for custom, "3C" for both,
                            // and empty for neither. Custom items reaching this point are always
                            // third-party, because of the skip above.
                            string type = string.Empty;
							if (item.ThirdParty) type += "3";
							if (item.Custom) type += "C";
							CreateTextBoxInStackPanel(type, false, FW, FG, Brushes.Transparent, "Type", ThreeMargin, 40, PurchaseIDBtn, itemDataStack, Visibility.Visible);
							CreateTextBoxInStackPanel(item.Purchased ? "Yes" : "No", false, FW, FG, Brushes.Transparent, "Custom", ThreeMargin, 70, PurchaseIDBtn, itemDataStack, Visibility.Visible);

							// Empty PO number, ship date and delivery date values are shown as
							// "---" so the column is visibly blank rather than empty.
							CreateTextBoxInStackPanel(item.PCPONum == string.Empty ? "---" : item.PCPONum, false, FW, FG, Brushes.Transparent, "PCPONum", ThreeMargin, 80, PurchaseIDBtn, itemDataStack, Visibility.Visible);
							CreateTextBoxInStackPanel(item.ShipDate == string.Empty ? "---" : item.ShipDate, false, FW, FG, Brushes.Transparent, "ShipDate", ThreeMargin, 70, PurchaseIDBtn, itemDataStack, Visibility.Visible);
							CreateTextBoxInStackPanel(item.ShipsToSite ? "Yes" : "No", true, FW, FG, Brushes.Transparent, "ShipsToSite", ThreeMargin, 50, PurchaseIDBtn, itemDataStack, Visibility.Visible);
							CreateTextBoxInStackPanel(item.DeliveryDate == string.Empty ? "---" : item.DeliveryDate, false, FW, FG, Brushes.Transparent, "DeliveryDate", ThreeMargin, 70, PurchaseIDBtn, itemDataStack, Visibility.Visible);

							// The purchase-toggle and shipping buttons appear only with admin
							// rights. Both carry the detail item and the whole detail panel in
							// Tag, so their handlers can update the item and work on the panel.
							if (_AdminRights)
							{
								// Style and tooltip follow the current purchased flag: a purchased
								// item offers "Mark as not purchased" with PurchaseBtn1's style,
								// and an unpurchased one offers the reverse with PurchaseBtn2's
								// style.
								Button PurchaseButton = new Button()
								{
									Content = "\xE7BF",
									FontFamily = new FontFamily("Segoe MDL2 Assets"),
									FontWeight = FontWeights.Normal,
									BorderThickness = new Thickness(0),
									Margin = new Thickness(5, 0, 0, 0),
									HorizontalContentAlignment = HorizontalAlignment.Center,
									VerticalContentAlignment = VerticalAlignment.Center,
									VerticalAlignment = VerticalAlignment.Center,
									Width = 20,
									Height = 22,
									Style = (item.Purchased) ? PurchaseBtn1.Style : PurchaseBtn2.Style,
									ToolTip = (item.Purchased) ? "Mark as not purchased" : "Mark as purchased",
									Tag = new List<object>() { item, itemLineBorderStack }
								};
								PurchaseButton.Click += PurchaseBtn_Click;
								itemDataStack.Children.Add(PurchaseButton);
							}

							if (_AdminRights)
							{
								Button ShippingButton = new Button()
								{
									Content = "\xE806",
									FontFamily = new FontFamily("Segoe MDL2 Assets"),
									FontWeight = FontWeights.Normal,
									BorderThickness = new Thickness(0),
									Margin = new Thickness(5, 0, 0, 0),
									HorizontalContentAlignment = HorizontalAlignment.Center,
									VerticalContentAlignment = VerticalAlignment.Center,
									VerticalAlignment = VerticalAlignment.Center,
									Width = 20,
									Height = 22,
                                    Style = CancelBtnTemplate1.Style,
									ToolTip = "Set Ship and/or Delivery Date",
									Tag = new List<object>() { item, itemLineBorderStack }
								};
								ShippingButton.Click += ShippingBtn_Click;
								itemDataStack.Children.Add(ShippingButton);
							}

							// Part colour details are fetched from the database once per shown
							// row, inside this dispatcher delegate. A null result is retried after
							// Utilities.ThreadDelay until a list comes back.
							List<PurchasesPartsDetailExt> partColors = GALMELIN_Operations.GetPurchasesPartsDetail("PurchasesPartsDetail", item.PurchaseID, item.PartNumber);
							while (partColors == null)
							{
								Utilities.Utilities.ThreadDelay();
								partColors = GALMELIN_Operations.GetPurchasesPartsDetail("PurchasesPartsDetail", item.PurchaseID, item.PartNumber);
							}
							if (partColors.Count > 0)
							{
								string partColorsV = string.Empty;
								// Only entries with a non-empty Color contribute, each as "[part]
								// description > colour", added one after another to a single
								// string. If none qualifies, the string stays empty and no colours
								// button is created.
								foreach (var color in partColors)
								{
									if (color.Color != string.Empty) partColorsV += $"[{color.PartNumber}] {color.Description} > {color.Color}";
								}

								if (partColorsV != string.Empty)
								{
									// The Tag holds exactly three elements (detail, fetched list,
									// formatted text), which is the shape PartColorsBtn_Click
									// checks for before showing anything.
									Button PartColorsButton = new Button()
									{
										Content = "\xE2B1",
										FontFamily = new FontFamily("Segoe MDL2 Assets"),
										FontWeight = FontWeights.Normal,
										BorderThickness = new Thickness(0),
										Margin = new Thickness(5, 0, 0, 0),
										HorizontalContentAlignment = HorizontalAlignment.Center,
										VerticalContentAlignment = VerticalAlignment.Center,
										VerticalAlignment = VerticalAlignment.Center,
										Width = 50,
										Height = 22,
										Style = CancelBtnTemplate2.Style,
										ToolTip = "Display Part Colors",
										Tag = new List<object>() { item, partColors, partColorsV }
									};
									PartColorsButton.Click += PartColorsBtn_Click;
									itemDataStack.Children.Add(PartColorsButton);
								}
							}

							// A second colours button appears whenever the detail carries a colour
							// list. Its Tag pairs the detail with the purchase's project name for
							// ColorsBtn_Click.
							if (item.ColorList.Count > 0)
							{
								Button ColorsButton = new Button()
								{
									Content = "\xE2B1",
									FontFamily = new FontFamily("Segoe MDL2 Assets"),
									FontWeight = FontWeights.Normal,
									BorderThickness = new Thickness(0),
									Margin = new Thickness(5, 0, 0, 0),
									HorizontalContentAlignment = HorizontalAlignment.Center,
									VerticalContentAlignment = VerticalAlignment.Center,
									VerticalAlignment = VerticalAlignment.Center,
									Width = 50,
									Height = 22,
									Style = CancelBtnTemplate1.Style,
									ToolTip = "Display Prefix Colors",
									Tag = new List<object>() { item, purchasedata.ProjectName }
								};
								ColorsButton.Click += ColorsBtn_Click;
								itemDataStack.Children.Add(ColorsButton);
							}

							
							itemLineBorderStack.Children.Add(itemDataStack);
                            
                            iter++;
                        }

                        // Adding the detail panel as the row's second child is what marks the row
                        // as expanded for the child-count tests in the collapse, expand-all and
                        // select handlers.
                        VerticalStack.Children.Add(itemLineBorderStack);
                    }

                    WaitBorder.Visibility = Visibility.Hidden;

                }), System.Windows.Threading.DispatcherPriority.ContextIdle);
            }
             
        }

        /// <summary>
        /// The monitor is cleared first, so it ends up holding only the rows this pass expands.
        /// Only rows with a single child, meaning currently collapsed, and a PurchasingDashData Tag
        /// are passed to ExpandLineItem. Rows without cached details stay collapsed and are left
        /// out of the monitor.
        /// </summary>
        private void ExpandAllBtn_Click(object sender, RoutedEventArgs e)
        {
            _DashboardMonitor.Clear();

            foreach (var obj in PurchasingLineItemStack.Children)
            {
                if (obj is StackPanel)
                {
                    StackPanel targetRow = obj as StackPanel;

                    if (targetRow.Children.Count == 1)  // line item (no details)
                    {
                        if (targetRow.Tag != null && (targetRow.Tag is PurchasingDashData))
                        {
                            ExpandLineItem((targetRow.Tag as PurchasingDashData), targetRow);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes the detail panel (second child) from every expanded row. The monitor is emptied
        /// as a whole rather than each entry's Expanded flag being set to false.
        /// </summary>
        private void CollapseAllBtn_Click(object sender, RoutedEventArgs e)
        {
            _DashboardMonitor.Clear();

            foreach (var obj in PurchasingLineItemStack.Children)
            {
                if (obj is StackPanel)
                {
                    StackPanel targetRow = obj as StackPanel;

                    if (targetRow.Children.Count == 2)  // line item WITH details
                    {
                        StackPanel child = targetRow.Children[0] as StackPanel;
                        StackPanel viewArea = targetRow.Children[1] as StackPanel;

                        targetRow.Children.Remove(viewArea);
                    }
                }
            }
        }

        /// <summary>
        /// The Tag set in ExpandLineItem gives the purchase and the row panel. The panel is
        /// collapsed only if it still has its detail child, and the monitor entry, when present, is
        /// marked not expanded.
        /// </summary>
        private void CollapseBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button && (sender as Button).Tag is List<object>)
            {
                List<object> lobjs = (sender as Button).Tag as List<object>;
                PurchasingDashData data = lobjs[0] as PurchasingDashData;
                StackPanel parentStack = lobjs[1] as StackPanel;

                if (parentStack.Children.Count == 2)  // line item WITH details
                {
                    if (_DashboardMonitor.ContainsKey(data.PurchaseID)) _DashboardMonitor[data.PurchaseID].Expanded = false;
                    StackPanel child = parentStack.Children[0] as StackPanel;
                    StackPanel viewArea = parentStack.Children[1] as StackPanel;

                    parentStack.Children.Remove(viewArea);
                }
            }
        }

        /// <summary>
        /// Toggles the row that contains targetRow, whose parent panel carries the
        /// PurchasingDashData in Tag. A parent with one child is expanded and one with two is
        /// collapsed, and both happen only when details are cached for the purchase. Collapsing
        /// here updates the monitor entry's Expanded flag in the same way as CollapseBtn_Click.
        /// </summary>
        private void SelectLineItem(StackPanel targetRow)
        {
            if (targetRow.Parent is StackPanel && (targetRow.Parent as StackPanel).Tag is PurchasingDashData)
            {
                Thread.Yield(); // Gives all threads chance to run, including Spinner.

                StackPanel parentStack = targetRow.Parent as StackPanel;
                PurchasingDashData data = (targetRow.Parent as StackPanel).Tag as PurchasingDashData;

                if ((parentStack.Children.Count == 1) && _DetailDictionary.ContainsKey(data.PurchaseID))
                {
                    ExpandLineItem(data, parentStack);
                }
                else if ((parentStack.Children.Count > 1) && _DetailDictionary.ContainsKey(data.PurchaseID))
                {
                    if (parentStack.Children.Count == 2)  // line item WITH details
                    {
                        if (_DashboardMonitor.ContainsKey(data.PurchaseID)) _DashboardMonitor[data.PurchaseID].Expanded = false;
                        StackPanel child = parentStack.Children[0] as StackPanel;
                        StackPanel viewArea = parentStack.Children[1] as StackPanel;

                        parentStack.Children.Remove(viewArea);
                    }
                }
            }
        }

        /// <summary>
        /// Shows the colour summary that ExpandLineItem put in the third Tag element, in a plain
        /// message box. The Tag must be a three-element List&lt;object&gt; before anything is
        /// shown.
        /// </summary>
        private void PartColorsBtn_Click(object sender, RoutedEventArgs e)
        {
			if (sender is System.Windows.Controls.Button && (sender as System.Windows.Controls.Button).Tag != null
			   && sender is System.Windows.Controls.Button && (sender as System.Windows.Controls.Button).Tag is List<object>
			   && ((sender as System.Windows.Controls.Button).Tag as List<object>).Count == 3)
			{
                var lobjs = (sender as System.Windows.Controls.Button).Tag as List<object>;
                PurchasingDashDetail detailItem = lobjs[0] as PurchasingDashDetail;
                List<PurchasesPartsDetailExt> ext = lobjs[1] as List<PurchasesPartsDetailExt>;
                string partsString = lobjs[2] as string;

                MessageBox.Show(partsString, $"Part Colors", MessageBoxButton.OK, MessageBoxImage.None);
            }
        }
    }
}
