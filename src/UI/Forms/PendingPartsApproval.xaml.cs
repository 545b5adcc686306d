/*
 * Shows a window listing one distributor's purchases that are waiting on a parts update, on a
 * freight quote, or on both. The user can open a purchase to review its parts, totals and freight,
 * then accept it, accept and hold it, or reject it. The constructor stores the main window and the
 * distributor, and PopulatePendingPartsScroller queries the purchase lists and builds one
 * clickable row per purchase. Clicking a row (LineItemStack_MouseDown) reloads that purchase's
 * parts, computes totals and freight, fills the detail pane through PopulatePartReqStack and
 * PopulatePartsLineItemStack, and puts the purchase in the Tag of the accept, hold and reject
 * buttons. Each action handler saves through the data-access calls and then calls RefreshListing,
 * which runs the queries again. Part rows register their controls in shared dictionaries keyed by
 * a generated item ID.
 */
using PlayDesignerData.COLOR;
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;
using StringHelper;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Mail;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace PurchaseManager.UI.Forms
{
    /// <summary>
    /// Interaction logic for PendingPartsApproval.xaml
    /// </summary>
    public partial class PendingPartsApproval : Window
    {
        /// <summary>
        /// Public so the caller can read it after construction; the load and accept paths set it to
        /// a connection-failure text before returning early.
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// The owning main window supplies the user information, distributor companies, design-tab
        /// and parts dictionaries, pricing table and mail settings used below, so it must be
        /// non-null for every path in this window.
        /// </summary>
        private MainWindow _MainWindow;
        /// <summary>
        /// The distributor whose purchases are listed. Its Company_Name filters the queries,
        /// PriceAdjustment scales part prices, and the abbreviation, account number and state feed
        /// the freight calculation.
        /// </summary>
        private DistributorCompanyExt _Distributor = null;
        /// <summary>
        /// Filled by PopulatePendingPartsScroller. PopulatePartsLineItemStack searches this list by
        /// PurchaseID, so the list must contain the purchase being opened.
        /// </summary>
        private List<PurchasesExt> _PendingPartsPurchases = null;
        /// <summary>
        /// Filled only when freight rows are requested. Its entries appear as rows with accept and
        /// reject glyph buttons.
        /// </summary>
        private List<PurchasesExt> _PendingFreightPurchases = null;
        private List<PurchasesPartsExt> _UpdatedPurchasesParts = new List<PurchasesPartsExt>();
        /// <summary>
        /// Maps a fresh Guid string to each numbered part row built in the detail pane. Every call
        /// generates new keys, so Add cannot collide with an earlier entry.
        /// </summary>
        private Dictionary<string, PartsTableExt> _UpdatedPartsTable = new Dictionary<string, PartsTableExt>();
        /// <summary>
        /// Maps a part row's ItemID string to a fixed-order list of its controls: the row panel,
        /// part number, color combobox, no-color box, retail price, discount, discounted price,
        /// extended price and quantity. Code that reads an entry relies on these positions.
        /// </summary>
        private Dictionary<string, List<object>> _StackDictionary = new Dictionary<string, List<object>>();
        /// <summary>
        /// Maps a parent part's ItemID string to the sub-part row panels built under it, in the
        /// order they were created.
        /// </summary>
        private Dictionary<string, List<StackPanel>> _SubItemStackDictionary = new Dictionary<string, List<StackPanel>>();
        /// <summary>
        /// Collects one "Description (Qty)" line per requested and updated part shown. It is
        /// appended to and not reset in this file.
        /// </summary>
        private string _RequestedPartsText = string.Empty;
        /// <summary>
        /// Read once from the virtual screen width when the window is created.
        /// CenterWindowOnRightScreen compares it with 1920 to decide whether to move the window.
        /// </summary>
        double Full_Screen_Width = SystemParameters.VirtualScreenWidth;
        /// <summary>
        /// The constructor overwrites both flags with its arguments. The defaults only matter
        /// before that assignment.
        /// </summary>
        private bool _ShowPendindParts = true;
        private bool _ShowPendindFreight = false;
        /// <summary>
        /// Passed to every purchase query; it becomes true only for the user named by
        /// PDU.Instance.DevUser, so test purchases are listed only for that user.
        /// </summary>
        bool showTestPurchases = false;

        public PendingPartsApproval(MainWindow mw, DistributorCompanyExt distributor, bool pendingFreight, bool pendingParts)
        {
            // Must run before anything else because every step below reads or changes named XAML
            // elements such as PendingItemsScroller and the detail stacks.
            InitializeComponent();

            _MainWindow = mw;
            _Distributor = distributor;

            // The two flags decide which queries run and which row builders
            // PopulatePendingPartsScroller uses.
            _ShowPendindFreight = pendingFreight;
            _ShowPendindParts = pendingParts;

            // A user-name match with the developer user adds test purchases to the listings.
            if (_MainWindow.UserInformation.User_Name == PDU.Instance.DevUser) showTestPurchases = true;

            // The detail pane starts hidden and becomes visible only when a row is clicked.
            PurchaseInformationStack.Visibility = Visibility.Collapsed;
            // Runs the queries and builds the rows. When no pending-parts purchases come back,
            // this call closes the window while it is still being constructed.
            PopulatePendingPartsScroller();

            // The header and totals stay collapsed until LineItemStack_MouseDown fills them for a
            // chosen purchase.
            PurchaseHeaderStack.Visibility = Visibility.Collapsed;
            PurchaseTotalsGrid.Visibility = Visibility.Collapsed;
        } //END PendingPartsApproval

        private void PopulatePendingPartsScroller()
        {
            // Clears the old rows first, so a refresh that ends early or closes the window leaves
            // no stale rows on screen.
            PendingItemsScroller.Content = null;

            if (_ShowPendindParts)
            {
                // Requests the distributor's purchases ordered by the "Date" argument. Most filter
                // arguments are empty, the literal "Pending Parts" is passed among them, and
                // DateTime.MinValue is passed for both date arguments.
                _PendingPartsPurchases = GALMELIN_Operations.GetPurchaseByCompanyName("Purchases", "Date", _Distributor.Company_Name, showTestPurchases, "", "", "", "", "", "", "", "Pending Parts", DateTime.MinValue, DateTime.MinValue).ToList();

                // Retries after Utilities.ThreadDelay until the query yields a list, so the UI
                // thread waits here for as long as the lookup keeps returning nothing.
                while (_PendingPartsPurchases == null)
                {
                    Utilities.Utilities.ThreadDelay();
                    _PendingPartsPurchases = GALMELIN_Operations.GetPurchaseByCompanyName("Purchases", "Date", _Distributor.Company_Name, showTestPurchases, "", "", "", "", "", "", "", "Pending Parts", DateTime.MinValue, DateTime.MinValue).ToList();
                }

                if (_PendingPartsPurchases == null)
                {
                    ErrorMessage = "GetPurchaseByCompanyName Error. Unable to connect to the Quavivan database server.";

                    return;
                } //END if
            } //END if

            if (_ShowPendindFreight)
            {
                // The freight query passes an empty status argument instead of "Pending Parts",
                // plus two extra trailing arguments, an empty string and true. It retries the same
                // way as the parts query.
                _PendingFreightPurchases = GALMELIN_Operations.GetPurchaseByCompanyName("Purchases", "Date", _Distributor.Company_Name, showTestPurchases , "", "", "", "", "", "", "", "", DateTime.MinValue, DateTime.MinValue, "", true).ToList();

                while (_PendingFreightPurchases == null)
                {
                    Utilities.Utilities.ThreadDelay();
                    _PendingFreightPurchases = GALMELIN_Operations.GetPurchaseByCompanyName("Purchases", "Date", _Distributor.Company_Name, showTestPurchases, "", "", "", "", "", "", "", "", DateTime.MinValue, DateTime.MinValue, "", true).ToList();
                }

                if (_PendingFreightPurchases == null)
                {
                    ErrorMessage = "GetPurchaseByCompanyName Error. Unable to connect to the Quavivan database server.";

                    return;
                } //END if
            } //END if

            // Only the pending-parts count is checked. When it is zero the window closes instead
            // of showing an empty list; otherwise every row is built into one vertical stack.
            if (_PendingPartsPurchases.Count == 0)
            {
                Close();

            } else
            {
                // A single vertical stack holds every row. Parts rows come first, then freight
                // rows, each in the order the query returned them.
                StackPanel lineitems = new StackPanel()
                {
                    Orientation = System.Windows.Controls.Orientation.Vertical
                };

                // Each pending-parts purchase becomes one read-only row with date, project name,
                // estimated ship date and status.
                if (_ShowPendindParts)
                {
                    foreach (PurchasesExt ext in _PendingPartsPurchases)
                    {
                        CreatePendingPartsLineItem(ext, lineitems);
                    } //END foreach
                } //END if

                // Freight rows are appended after the parts rows in the same stack and carry extra
                // accept and reject buttons.
                if (_ShowPendindFreight)
                {
                    foreach (PurchasesExt ext in _PendingFreightPurchases)
                    {
                        CreatePendingFreightLineItem(ext, lineitems);
                    } //END foreach
                } //END if

                // The stack becomes the scroller's content only after it is fully built, so rows
                // appear together.
                PendingItemsScroller.Content = lineitems;
            } //END if
        } //END PopulatePendingPartsScroller

        private void CreatePendingPartsLineItem(PurchasesExt purchase, StackPanel ContentStack)
        {
            // A Transparent brush, unlike a null background, makes the whole row hit-testable,
            // including the gaps between boxes. This lets the hover and click handlers fire
            // anywhere on the row.
            StackPanel lineitem = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
                Background = Brushes.Transparent
            };

            // Each column copies its width and margin from the matching header button so rows line
            // up with the headers. IsHitTestVisible is false so clicks fall through to the row
            // panel, and IsReadOnly keeps the text fixed.
            TextBox tb0 = new TextBox()
            {
                Text = purchase.Date,
                BorderThickness = new Thickness(0),
                FontWeight = FontWeights.Normal,
                Width = DateBtn.Width,
                Height = 26,
                Margin = DateBtn.Margin,
                Background = Brushes.Transparent,
                VerticalContentAlignment = VerticalAlignment.Center,
                IsHitTestVisible = false,
                IsReadOnly = true
            };
            // The boxes are added in header order: date, project name, estimated ship date,
            // status.
            lineitem.Children.Add(tb0);

            // Width and margin come from ProjectNameBtn so the column lines up with its header.
            TextBox tb1 = new TextBox()
            {
                Text = purchase.ProjectName,
                BorderThickness = new Thickness(0),
                FontWeight = FontWeights.Normal,
                Width = ProjectNameBtn.Width,
                Height = 26,
                Margin = ProjectNameBtn.Margin,
                Background = Brushes.Transparent,
                VerticalContentAlignment = VerticalAlignment.Center,
                IsHitTestVisible = false,
                IsReadOnly = true
            };
            lineitem.Children.Add(tb1);

            // Copies the estimated-ship-date header button's width and margin.
            TextBox tb2 = new TextBox()
            {
                Text = purchase.ProjectEstShipDate,
                BorderThickness = new Thickness(0),
                FontWeight = FontWeights.Normal,
                Width = EstShipDatetBtn.Width,
                Height = 26,
                Margin = EstShipDatetBtn.Margin,
                Background = Brushes.Transparent,
                VerticalContentAlignment = VerticalAlignment.Center,
                IsHitTestVisible = false,
                IsReadOnly = true
            };
            lineitem.Children.Add(tb2);

            // Copies the status header button's width and margin.
            TextBox tb3 = new TextBox()
            {
                Text = purchase.Status,
                BorderThickness = new Thickness(0),
                FontWeight = FontWeights.Normal,
                Width = StatustBtn.Width,
                Height = 26,
                Margin = StatustBtn.Margin,
                Background = Brushes.Transparent,
                VerticalContentAlignment = VerticalAlignment.Center,
                IsHitTestVisible = false,
                IsReadOnly = true
            };
            lineitem.Children.Add(tb3);

            // The purchase object itself is stored in Tag. LineItemStack_MouseDown checks for a
            // PurchasesExt here, and later changes it makes to the object are visible through this
            // same reference.
            lineitem.Tag = purchase;
            // Enter and leave swap the row background between LightBlue and Transparent.
            // Mouse-down opens the detail pane.
            lineitem.MouseEnter += LineItemStack_MouseEnter;
            lineitem.MouseLeave += LineItemStack_MouseLeave;
            lineitem.MouseDown += LineItemStack_MouseDown;

            // Appends the row to the shared stack, so rows appear in the order this method is
            // called.
            ContentStack.Children.Add(lineitem);
        } //END CreatePendingPartsLineItem

        /// <summary>
        /// A glyph character drawn with the Segoe MDL2 Assets font on the accept-freight button.
        /// </summary>
        private const string ACCEPT_FREIGHT = "\uE209";

        /// <summary>
        /// Builds the same four read-only columns as CreatePendingPartsLineItem, then adds a small
        /// stack holding the accept and reject freight buttons. The row keeps the same Tag and
        /// mouse handlers, so clicking the row also opens the detail pane.
        /// </summary>
        private void CreatePendingFreightLineItem(PurchasesExt purchase, StackPanel ContentStack)
        {
            StackPanel lineitem = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
                Background = Brushes.Transparent
            };

            TextBox tb0 = new TextBox()
            {
                Text = purchase.Date,
                BorderThickness = new Thickness(0),
                FontWeight = FontWeights.Normal,
                Width = DateBtn.Width,
                Height = 26,
                Margin = DateBtn.Margin,
                Background = Brushes.Transparent,
                VerticalContentAlignment = VerticalAlignment.Center,
                IsHitTestVisible = false,
                IsReadOnly = true
            };
            lineitem.Children.Add(tb0);

            TextBox tb1 = new TextBox()
            {
                Text = purchase.ProjectName,
                BorderThickness = new Thickness(0),
                FontWeight = FontWeights.Normal,
                Width = ProjectNameBtn.Width,
                Height = 26,
                Margin = ProjectNameBtn.Margin,
                Background = Brushes.Transparent,
                VerticalContentAlignment = VerticalAlignment.Center,
                IsHitTestVisible = false,
                IsReadOnly = true
            };
            lineitem.Children.Add(tb1);

            TextBox tb2 = new TextBox()
            {
                Text = purchase.ProjectEstShipDate,
                BorderThickness = new Thickness(0),
                FontWeight = FontWeights.Normal,
                Width = EstShipDatetBtn.Width,
                Height = 26,
                Margin = EstShipDatetBtn.Margin,
                Background = Brushes.Transparent,
                VerticalContentAlignment = VerticalAlignment.Center,
                IsHitTestVisible = false,
                IsReadOnly = true
            };
            lineitem.Children.Add(tb2);

            TextBox tb3 = new TextBox()
            {
                Text = purchase.Status,
                BorderThickness = new Thickness(0),
                FontWeight = FontWeights.Normal,
                Width = StatustBtn.Width,
                Height = 26,
                Margin = StatustBtn.Margin,
                Background = Brushes.Transparent,
                VerticalContentAlignment = VerticalAlignment.Center,
                IsHitTestVisible = false,
                IsReadOnly = true
            };
            lineitem.Children.Add(tb3);

            // The accept button carries the purchase in its Tag. AcceptFreightBtn_Click reads it
            // back from there rather than from the row.
            Button AcceptFreightBtn = new Button()
            {
                Content = ACCEPT_FREIGHT,
                FontWeight = FontWeights.Normal,
                FontFamily = new FontFamily("Segoe MDL2 Assets"),

                Background = Brushes.Transparent,
                BorderThickness = new Thickness(0),
                Margin = new Thickness(0, 0, 0, 0),
                HorizontalAlignment = HorizontalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                Width = 20,
                Height = 22,
                ToolTip = "Accept Freight Quote",
                Tag = purchase
            };
            // Clicking the glyph runs the freight-acceptance flow for this row's purchase.
            AcceptFreightBtn.Click += AcceptFreightBtn_Click;

            // A glyph character drawn with the same icon font for the reject button.
            const string REJECT_FREIGHT = "\uE19E";

            StackPanel btnStack = new StackPanel();

            // Mirrors the accept button, with a 3-pixel left margin to space the two glyphs apart.
            // Its Tag also holds the purchase.
            Button RejectFreightBtn = new Button()
            {
                Content = REJECT_FREIGHT,
                FontWeight = FontWeights.Normal,
                FontFamily = new FontFamily("Segoe MDL2 Assets"),

                Background = Brushes.Transparent,
                BorderThickness = new Thickness(0),
                Margin = new Thickness(3, 0, 0, 0),
                HorizontalAlignment = HorizontalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                Width = 20,
                Height = 22,
                ToolTip = "Reject Freight Quote",
                Tag = purchase
            };
            // Clicking the glyph opens the freight-rejection email flow for this row's purchase.
            RejectFreightBtn.Click += RejectFreightBtn_Click;

            // The two buttons sit side by side, 5 pixels after the status column.
            StackPanel stack = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
                Margin = new Thickness(5, 0, 0, 0)
            };
            stack.Children.Add(AcceptFreightBtn);
            stack.Children.Add(RejectFreightBtn);

            lineitem.Children.Add(stack);

            // The Tag and handlers match the parts rows, so the same hover and detail behaviour
            // applies to freight rows.
            lineitem.Tag = purchase;
            lineitem.MouseEnter += LineItemStack_MouseEnter;
            lineitem.MouseLeave += LineItemStack_MouseLeave;
            lineitem.MouseDown += LineItemStack_MouseDown;

            ContentStack.Children.Add(lineitem);
        } //END CreatePendingFreightLineItem

        /// <summary>
        /// Fills only the project name, purchase ID and part lists of the detail pane. Unlike
        /// LineItemStack_MouseDown, it leaves the header, totals and action-button tags untouched.
        /// </summary>
        private void InformationBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button && (sender as Button).Tag != null && (sender as Button).Tag is PurchasesExt)
            {
                Button btn = sender as Button;
                PurchasesExt purchase = btn.Tag as PurchasesExt;

                // Parts must be loaded onto the purchase object before PopulatePartsLineItemStack
                // runs, because that method reads Parts from the matching list entry.
                purchase.Parts = GALMELIN_Operations.GetPurchasesParts("PurchasesParts", (purchase.PurchaseID));
                // Part requests come from the "PartRequests" source and are only displayed. They
                // are not stored on the purchase.
                List<PurchasesPartsExt> partrequests = GALMELIN_Operations.GetPurchasesParts("PartRequests", purchase.PurchaseID);

                PurchaseInformationStack.Visibility = Visibility.Visible;
                ProjectNameTb.Text = purchase.ProjectName;
                PurchaseIDTb.Text = purchase.PurchaseID;

                // Requests are listed before the updated parts. Both calls append to
                // _RequestedPartsText in that order.
                PopulatePartReqStack(partrequests, purchase.PurchaseID);
                PopulatePartsLineItemStack(purchase.PurchaseID);
            } //END if

        } //END InformationBtn_Click

        /// <summary>
        /// Turns each requested part into a display row in PartReqStack. Text quantities, discounts
        /// and prices are parsed to numbers with double.TryParse, so a value that fails to parse
        /// shows as 0.
        /// </summary>
        private void PopulatePartReqStack(List<PurchasesPartsExt> partrequests, string PurchaseID)
        {
            // Clears the previous purchase's request rows before new ones are added.
            PartReqStack.Children.Clear();

            foreach (PurchasesPartsExt part in partrequests)
            {
                // TryParse uses the current culture and leaves 0 on failure. An empty Qty, for
                // example, becomes 0.
                double Qty = 0.0;
                double.TryParse(part.Qty, out Qty);
                double Discount = 0.0d;
                double.TryParse(part.Discount, out Discount);
                double MSRP = 0.0d;
                double.TryParse(part.MSRP, out MSRP);

                // MSRP becomes the row's base Price, which CreatePartsLineItem scales by the
                // distributor's price adjustment.
                PartsTableExt lineitem = new PartsTableExt()
                {
                    PartNumber = part.PartNumber,
                    Description = part.Description,
                    Qty = Qty,
                    Price = MSRP,
                    Discount = Discount,
                    PromoCode = part.PromoCode,
                    Color = part.Color,
                    Material = part.Material,
                    SubItemsExt = part.SubPartsExt
                };

                // Rows whose part number is "---" get no generated ID and are not registered. They
                // are drawn highlighted without price columns.
                if (lineitem.PartNumber != "---")
                {
                    lineitem.ItemID = Guid.NewGuid();
                    _UpdatedPartsTable.Add(lineitem.ItemID.ToString(), lineitem);
                } //END if

                // The row is drawn even when it was not registered, so "---" rows still appear.
                CreatePartsLineItem(lineitem, PartReqStack);

                // For example, a part "Slide" with Qty "2" appends "Slide (2)" and a newline.
                _RequestedPartsText += $"{part.Description} ({Qty})\n";
            } //END if
        } //END PopulatePartReqStack

        /// <summary>
        /// Builds the updated-parts rows, with their sub-part rows, into PartUpdateStack for the
        /// purchase whose ID matches the argument.
        /// </summary>
        private void PopulatePartsLineItemStack(string PurchaseID)
        {
            PartUpdateStack.Children.Clear();

            // The match ignores case and surrounding spaces on both sides, so " ab12 " matches
            // "AB12".
            var purchases = _PendingPartsPurchases.Where(p => p.PurchaseID.ToUpper().Trim() == PurchaseID.ToUpper().Trim());
            // First throws InvalidOperationException when no pending-parts purchase has this ID.
            // Callers must only pass IDs taken from that list.
            PurchasesExt purch = purchases.First();

            // Reads the Parts that the caller has just loaded onto the same object.
            foreach (PurchasesPartsExt part in purch.Parts)
            {
                double Qty = 0.0;
                double.TryParse(part.Qty, out Qty);
                double Discount = 0.0d;
                double.TryParse(part.Discount, out Discount);
                double MSRP = 0.0d;
                double.TryParse(part.MSRP, out MSRP);

                PartsTableExt lineitem = new PartsTableExt()
                {
                    PartNumber = part.PartNumber,
                    Description = part.Description,
                    Qty = Qty,
                    Price = MSRP,
                    Discount = Discount,
                    PromoCode = part.PromoCode,
                    Color = part.Color,
                    Material = part.Material,
                    SubItemsExt = part.SubPartsExt
                };

                // As with requests, only numbered rows get a fresh Guid and an entry in
                // _UpdatedPartsTable.
                if (lineitem.PartNumber != "---")
                {
                    lineitem.ItemID = Guid.NewGuid();
                    _UpdatedPartsTable.Add(lineitem.ItemID.ToString(), lineitem);


                } //END if

                // The parent row goes in before its sub-parts, so sub-rows appear directly beneath
                // it.
                CreatePartsLineItem(lineitem, PartUpdateStack);

                // SubItemsExt must be non-null here, since Count is read directly.
                if (lineitem.SubItemsExt.Count > 0)
                {
                    foreach(PurchasesPartsDetailExt sub in lineitem.SubItemsExt)
                    {
                        // Passes a parent quantity of 1.0, so each sub-row shows the sub-part's
                        // own quantity unchanged. All sub-rows are keyed to the parent's ItemID.
                        CreateSubPartsLineItem(1.0d, sub, lineitem.ItemID, PartUpdateStack);
                    } //END foreach
                } //END if

                // Adds the updated part to the same running text used for requests.
                _RequestedPartsText += $"{part.Description} ({Qty})\n";
            } //END if
        } //END PopulatePartsLineItemStack

        /// <summary>
        /// Builds one read-only parts row: part number, description, color, quantity and, for
        /// numbered rows, four price columns. Each column copies its layout from the template
        /// controls in the XAML. Numbered rows are registered in _StackDictionary. The row is
        /// appended to the given stack and the item's ID is returned.
        /// </summary>
        private Guid CreatePartsLineItem(PartsTableExt item, StackPanel PartsLineItemStack)
        {
            // Any row with a non-empty part number reveals the column header.
            if (item.PartNumber != string.Empty && PartsOrderHeaderStack.Visibility != Visibility.Visible)
            {
                PartsOrderHeaderStack.Visibility = Visibility.Visible;
            } //END if

            // The initial 1.0 is replaced by the item's discount before any of the price text is
            // built.
            var discount = 1.0d;
            // Rows numbered "---" get this yellow background on their part number, description,
            // color text, retail price and quantity.
            Brush color = Brushes.Yellow;
            // Kept as text because it fills the quantity box and is parsed again for the extended
            // price.
            string qtytext = item.Qty.ToString();
            string pricetext = StringUtilities.ConvertToCurrencyText(item.Price);
            //---------------------------------------------------------------------------------

            StackPanel linestack = new StackPanel()
            {
                Orientation = PartsOrderTemplateStack.Orientation,
                Margin = PartsOrderTemplateStack.Margin
            };

            // The discount is a percentage, for example 15 for 15 percent off.
            discount = item.Discount;
            // Scales the list price by the distributor's adjustment; for example a price of 200
            // with an adjustment of 1.1 gives 220.
            var AdjDistPrice = item.Price * _Distributor.PriceAdjustment;

            // Applies the percentage discount to the adjusted price; for example 220 with a
            // discount of 15 gives 220 × 85 / 100 = 187.
            var MSRPPrice = AdjDistPrice * ((100 - discount) / 100);

            // Padding of 3 pixels on the left indents the text. The other layout values come from
            // the first template part-number box.
            TextBox PartNumber = new TextBox()
            {
                Text = item.PartNumber,
                BorderThickness = Parts_PartNumTb1.BorderThickness,
                FontWeight = Parts_PartNumTb1.FontWeight,
                Width = Parts_PartNumTb1.Width,
                Height = Parts_PartNumTb1.Height,
                Margin = Parts_PartNumTb1.Margin,
                Background = (item.PartNumber == "---") ? color : Parts_PartNumTb1.Background,
                Padding = new Thickness(3, 0, 0, 0),
                VerticalContentAlignment = Parts_PartNumTb1.VerticalContentAlignment,
                IsHitTestVisible = Parts_PartNumTb1.IsHitTestVisible,
                IsReadOnly = true
            };

            // Descriptions are DemiBold on main rows. Sub-rows use the template's weight instead.
            TextBox Description = new TextBox()
            {
                Text = item.Description,
                BorderThickness = Parts_DescTb1.BorderThickness,
                FontWeight = FontWeights.DemiBold,
                Width = Parts_DescTb1.Width,
                Height = Parts_DescTb1.Height,
                Margin = Parts_DescTb1.Margin,
                Background = (item.PartNumber == "---") ? color : Parts_DescTb1.Background,
                Padding = new Thickness(3, 0, 0, 0),
                VerticalContentAlignment = Parts_DescTb1.VerticalContentAlignment,
                IsHitTestVisible = Parts_DescTb1.IsHitTestVisible,
                IsReadOnly = true,
                IsTabStop = false
            };

            // The color combobox on main rows is disabled and not hit-testable, so it only
            // displays the selected color. Its Tag holds the item.
            ComboBox Color = new ComboBox()
            {
                BorderThickness = Parts_ColorTb1.BorderThickness,
                FontWeight = Parts_ColorTb1.FontWeight,
                Width = Parts_ColorTb1.Width,
                Height = Parts_ColorTb1.Height,
                Margin = Parts_ColorTb1.Margin,
                Background = Parts_ColorTb1.Background,
                VerticalContentAlignment = Parts_ColorTb1.VerticalContentAlignment,
                IsHitTestVisible = false,
                IsEnabled = false,
                IsTabStop = false,
                Tag = item
            };

            // Maps each color's full name to its position in the combobox so the item's color can
            // be selected by index.
            Dictionary<string, int> colorNames = new Dictionary<string, int>();

            // Colors are only loaded when the row names a material other than "---".
            if (item.Material != string.Empty && item.Material != "---")
            {
                string prefix = item.Material;
                // The material text is used as a prefix to find a colorable item. That item's
                // material then picks the set of colors from the color manager.
                ColorableItem ColorIt = ColorManager.Instance.GetColorableItemByPrefix(prefix);
                List<PlayDesignerData.MaterialColor> matcolors = ColorManager.Instance.MaterialColorDictionary[ColorIt.Material].Values.ToList();

                //populate the DropDownList with the material colors and create a dictionary to store the string and index of the list
                int i = 0;
                // Duplicate full names are skipped, and the counter advances only when an item is
                // added. For example, Red, Blue, Red, Green yields three items with indices 0, 1
                // and 2, and the map holds Red 0, Blue 1, Green 2.
                foreach (PlayDesignerData.MaterialColor matcolor in matcolors)
                {
                    ComboBoxItem cboi = new ComboBoxItem()
                    {
                        Content = matcolor.FullName
                    };

                    if(!colorNames.ContainsKey(matcolor.FullName))
                    {
                        colorNames.Add(matcolor.FullName, i);
                        Color.Items.Add(cboi);

                        i++;
                    } //END if
                } //END foreach
            } //END if

            //if item color is not empty set the selected index.
            if (item.Color != string.Empty && colorNames.ContainsKey(item.Color))
            {
                // A color missing from the map leaves the combobox with no selection.
                Color.SelectedIndex = colorNames[item.Color];
            } //END if

            //create the textbox that will show if the item has no color.
            TextBox NoneColor = new TextBox()
            {
                Text = (item.PartNumber == "---") ? item.Color : "---",
                BorderThickness = Parts_ColorTb1.BorderThickness,
                FontWeight = Parts_ColorTb1.FontWeight,
                Width = Parts_ColorTb1.Width,
                Height = Parts_ColorTb1.Height,
                Margin = Parts_ColorTb1.Margin,
                Background = (item.PartNumber == "---") ? color : Parts_ColorTb1.Background,
                Padding = new Thickness(3, 0, 0, 0),
                VerticalContentAlignment = Parts_ColorTb1.VerticalContentAlignment,
                IsHitTestVisible = Parts_ColorTb1.IsHitTestVisible,
                IsReadOnly = true,
                IsTabStop = false

            };

            // Shows the adjusted price before the discount; with the example above this is 220.
            TextBox RetailPrice = new TextBox()
            {
                Text = StringUtilities.ConvertToCurrencyText(AdjDistPrice),
                BorderThickness = Parts_RetailPriceTb1.BorderThickness,
                FontWeight = Parts_RetailPriceTb1.FontWeight,
                Width = Parts_RetailPriceTb1.Width,
                Height = Parts_RetailPriceTb1.Height,
                Margin = Parts_RetailPriceTb1.Margin,

                Background = (item.PartNumber == "---") ? color : Parts_RetailPriceTb1.Background,
                Padding = new Thickness(3, 0, 0, 0),
                VerticalContentAlignment = Parts_RetailPriceTb1.VerticalContentAlignment,
                HorizontalContentAlignment = Parts_RetailPriceTb1.HorizontalContentAlignment,
                IsHitTestVisible = Parts_RetailPriceTb1.IsHitTestVisible,
                IsReadOnly = true,
                IsTabStop = false

            };

            TextBox DiscountLabel = new TextBox();
            TextBox OvrdLabel = new TextBox();

            // Shows the discount as a percentage, for example "15%". A discount of exactly 1 shows
            // "---" instead.
            TextBox Discount = new TextBox()
            {
                Text = (discount != 1) ? $"{discount}%" : "---",
                BorderThickness = Parts_DiscountTb1.BorderThickness,
                FontWeight = Parts_DiscountTb1.FontWeight,
                Width = Parts_DiscountTb1.Width,
                Height = Parts_DiscountTb1.Height,
                Margin = Parts_DiscountTb1.Margin,
                Background = Parts_DiscountTb1.Background,
                Padding = new Thickness(3, 0, 0, 0),
                VerticalContentAlignment = Parts_DiscountTb1.VerticalContentAlignment,
                HorizontalContentAlignment = Parts_DiscountTb1.HorizontalContentAlignment,
                IsHitTestVisible = Parts_DiscountTb1.IsHitTestVisible,
                IsReadOnly = true,
                IsTabStop = false

            };

            // Repeats the discounted-price formula; the example gives 187. It follows the same
            // discount-of-1 rule as the discount column.
            TextBox DistAdvPrice = new TextBox()
            {
                Text = (discount != 1) ? StringUtilities.ConvertToCurrencyText(AdjDistPrice * (((100 - discount) / 100))) : "---",
                BorderThickness = Parts_DistPriceTb1.BorderThickness,
                FontWeight = Parts_DistPriceTb1.FontWeight,
                Width = Parts_DistPriceTb1.Width,
                Height = Parts_DistPriceTb1.Height,
                Margin = Parts_DistPriceTb1.Margin,
                Background = Parts_DistPriceTb1.Background,
                Padding = new Thickness(3, 0, 0, 0),
                VerticalContentAlignment = Parts_DistPriceTb1.VerticalContentAlignment,
                HorizontalContentAlignment = Parts_DistPriceTb1.HorizontalContentAlignment,
                IsHitTestVisible = Parts_DistPriceTb1.IsHitTestVisible,
                IsReadOnly = true,
                IsTabStop = false

            };

            // Multiplies the discounted unit price by the quantity; for example 187 × 3 gives 561.
            // A discounted price of zero shows "---". The quantity text is converted back to a
            // number here.
            TextBox OverrideDistAdvPrice = new TextBox()
            {
                Text = (MSRPPrice != 0) ? StringUtilities.ConvertToCurrencyText(MSRPPrice * System.Convert.ToDouble(qtytext)) : "---",
                BorderThickness = Parts_AdjDistPriceTb1.BorderThickness,
                FontWeight = Parts_AdjDistPriceTb1.FontWeight,
                Width = Parts_AdjDistPriceTb1.Width,
                Height = Parts_AdjDistPriceTb1.Height,
                Margin = Parts_AdjDistPriceTb1.Margin,
                Background = Parts_AdjDistPriceTb1.Background,
                Padding = new Thickness(3, 0, 0, 0),
                VerticalContentAlignment = Parts_AdjDistPriceTb1.VerticalContentAlignment,
                HorizontalContentAlignment = Parts_AdjDistPriceTb1.HorizontalContentAlignment,
                IsHitTestVisible = Parts_AdjDistPriceTb1.IsHitTestVisible,
                IsReadOnly = true,
                IsTabStop = false

            };

            // The quantity box is wrapped in its own horizontal stack, and that stack is what the
            // row holds.
            StackPanel QtyStack = new StackPanel()
            {
                Orientation = Orientation.Horizontal
            };

            // The box is created 13 pixels narrower than the template and widened again below, so
            // its final width equals the template's.
            TextBox Qty = new TextBox()
            {
                Text = qtytext,
                BorderThickness = Parts_QtyTb1.BorderThickness,
                FontWeight = Parts_QtyTb1.FontWeight,
                Width = Parts_QtyTb1.Width - 13,
                Height = Parts_QtyTb1.Height,
                Margin = Parts_QtyTb1.Margin,
                Background = (item.PartNumber == "---") ? color : Parts_QtyTb1.Background,
                VerticalContentAlignment = Parts_QtyTb1.VerticalContentAlignment,
                HorizontalContentAlignment = Parts_QtyTb1.HorizontalContentAlignment,
                IsHitTestVisible = Parts_QtyTb1.IsHitTestVisible,
                IsReadOnly = true,
                Tag = item,
                IsTabStop = false
            };
            QtyStack.Children.Add(Qty);

            // Restores the 13 pixels subtracted above.
            Qty.Width += 13;

            // The part number and description always come first, so the columns stay aligned
            // whatever follows.
            linestack.Children.Add(PartNumber);
            linestack.Children.Add(Description);

            // A numbered row with a material gets the color combobox. Otherwise the no-color text
            // box is used, which shows "---" or, on "---" rows, the item's Color text. A material
            // of "---" on a numbered row still gets the combobox, which the fill step left empty.
            if (item.Material != string.Empty && item.PartNumber != "---")
                linestack.Children.Add(Color);
            else
                linestack.Children.Add(NoneColor);

            // Quantity is the last column on "---" rows, because their price columns are omitted.
            linestack.Children.Add(QtyStack);
    
            // Only numbered rows show retail price, discount, discounted price and extended price.
            if(item.PartNumber != "---")
            {
                linestack.Children.Add(RetailPrice);
                linestack.Children.Add(Discount);
                linestack.Children.Add(DistAdvPrice);
                linestack.Children.Add(OverrideDistAdvPrice);
            } //END if

            // The Tag holds the ID string, which links the row panel to its entries in the
            // dictionaries.
            linestack.Tag = item.ItemID.ToString();

            // Both the combobox and the no-color box are stored, even though only one was added to
            // the row. The ContainsKey check keeps a repeated ID from throwing.
            if (item.PartNumber != "---" && !_StackDictionary.ContainsKey(item.ItemID.ToString()))
            {
                _StackDictionary.Add(item.ItemID.ToString(),new List<object>()
                {
                    linestack,
                    PartNumber,
                    Color,
                    NoneColor,
                    RetailPrice,
                    Discount,
                    DistAdvPrice,
                    OverrideDistAdvPrice,
                    Qty
                });
            } //END if

            // Rows appear in the order this method is called.
            PartsLineItemStack.Children.Add(linestack);

            // For "---" rows this is whatever ID the item already held, since none was assigned to
            // it.
            return item.ItemID;
        } //END CreatePartsLineItem

        /// <summary>
        /// Builds an indented, read-only sub-part row beneath a parent part. The quantity shown is
        /// the sub-part quantity times the parent quantity. The row panel is registered under the
        /// parent's ItemID.
        /// </summary>
        private void CreateSubPartsLineItem(double ParentPartQty, PurchasesPartsDetailExt item, Guid ItemID, StackPanel PartsLineItemStack)
        {
            // Sub-part rows can also reveal the column header.
            if (item.PartNumber != string.Empty && PartsOrderHeaderStack.Visibility != Visibility.Visible)
            {
                PartsOrderHeaderStack.Visibility = Visibility.Visible;
            } //END if

            // For example, a sub-part quantity of 4 with a parent quantity of 1.0 shows "4".
            string qtytext = (item.Qty * ParentPartQty).ToString();

            StackPanel linestack = new StackPanel()
            {
                Orientation = PartsOrderTemplateStack.Orientation,
                Margin = PartsOrderTemplateStack.Margin
            };

            // A 10-pixel left margin, with the width reduced by 10, indents the part number and
            // keeps the following columns aligned.
            TextBox PartNumber = new TextBox()
            {
                Text = $"{item.PartNumber}",
                BorderThickness = Parts_PartNumTb1.BorderThickness,
                FontWeight = FontWeights.Normal,
                Width = Parts_PartNumTb1.Width - 10,
                Height = Parts_PartNumTb1.Height,
                Margin = new Thickness(10,0,0,0),
                Background = Parts_PartNumTb1.Background,
                VerticalContentAlignment = Parts_PartNumTb1.VerticalContentAlignment,
                IsHitTestVisible = Parts_PartNumTb1.IsHitTestVisible,
                IsReadOnly = true,
                IsTabStop = false
            };
            linestack.Children.Add(PartNumber);

            // Uses the template's font weight, unlike the DemiBold descriptions on main rows.
            TextBox Description = new TextBox()
            {
                Text = item.Description,
                BorderThickness = Parts_DescTb1.BorderThickness,
                FontWeight = Parts_DescTb1.FontWeight,
                Width = Parts_DescTb1.Width,
                Height = Parts_DescTb1.Height,
                Margin = Parts_DescTb1.Margin,
                Background = Parts_DescTb1.Background,
                VerticalContentAlignment = Parts_DescTb1.VerticalContentAlignment,
                IsHitTestVisible = Parts_DescTb1.IsHitTestVisible,
                IsReadOnly = true,
                IsTabStop = false

            };
            linestack.Children.Add(Description);

            // Unlike the main-row combobox, this one stays enabled and hit-testable, so the user
            // can open it.
            ComboBox Color = new ComboBox()
            {
                BorderThickness = Parts_ColorTb1.BorderThickness,
                FontWeight = Parts_ColorTb1.FontWeight,
                Width = Parts_ColorTb1.Width,
                Height = Parts_ColorTb1.Height,
                Margin = Parts_ColorTb1.Margin,
                Background = Parts_ColorTb1.Background,
                VerticalContentAlignment = Parts_ColorTb1.VerticalContentAlignment,
                IsHitTestVisible = true,
                Tag = item
            };

            Dictionary<string, int> colorNames = new Dictionary<string, int>();

            // Only an empty material is checked here, so any non-empty material, including "---",
            // goes through the color lookup.
            if (item.Material != string.Empty)
            {
                string prefix = item.Material;
                ColorableItem ColorIt = ColorManager.Instance.GetColorableItemByPrefix(prefix);
                List<PlayDesignerData.MaterialColor> matcolors = ColorManager.Instance.MaterialColorDictionary[ColorIt.Material].Values.ToList();

                //populate the DropDownList with the material colors and create a dictionary to store the string and index of the list
                int i = 0;
                foreach (PlayDesignerData.MaterialColor matcolor in matcolors)
                {
                    ComboBoxItem cboi = new ComboBoxItem()
                    {
                        Content = matcolor.FullName
                    };

                    if (!colorNames.ContainsKey(matcolor.FullName))
                    {
                        colorNames.Add(matcolor.FullName, i);
                        Color.Items.Add(cboi);

                        i++;
                    } //END if
                } //END foreach

                //if item color is not empty set the selected index.
                if (item.Color != string.Empty && colorNames.ContainsKey(item.Color))
                {
                    // Selects the item's color by its position in the de-duplicated list, as on
                    // main rows.
                    Color.SelectedIndex = colorNames[item.Color];
                } //END if

                // The combobox is added only when a material exists; the else branch adds a "---"
                // text box in its place.
                linestack.Children.Add(Color);
            } else
            {
                // A plain "---" box keeps the column filled when the sub-part has no material.
                TextBox NoneColor = new TextBox()
                {
                    Text = "---",
                    BorderThickness = Parts_ColorTb1.BorderThickness,
                    FontWeight = Parts_ColorTb1.FontWeight,
                    Width = Parts_ColorTb1.Width,
                    Height = Parts_ColorTb1.Height,
                    Margin = Parts_ColorTb1.Margin,
                    Background = Parts_ColorTb1.Background,
                    VerticalContentAlignment = Parts_ColorTb1.VerticalContentAlignment,
                    IsHitTestVisible = Parts_ColorTb1.IsHitTestVisible,
                    IsReadOnly = true,
                    IsTabStop = false
                };

                linestack.Children.Add(NoneColor);
            } //END if

            // A fixed margin of 5 left and 12 right replaces the template's quantity margin for
            // sub-rows.
            Thickness Margin = new Thickness(5, 0, 12, 0);

            // The box is 13 pixels narrower than the template, and unlike main rows it is not
            // widened afterwards.
            TextBox Qty = new TextBox()
            {
                Text = qtytext,
                BorderThickness = Parts_QtyTb1.BorderThickness,
                FontWeight = Parts_QtyTb1.FontWeight,
                Width = Parts_QtyTb1.Width - 13,
                Height = Parts_QtyTb1.Height,
                Margin = Margin,
                Background = Parts_QtyTb1.Background,
                VerticalContentAlignment = Parts_QtyTb1.VerticalContentAlignment,
                HorizontalContentAlignment = Parts_QtyTb1.HorizontalContentAlignment,
                IsHitTestVisible = Parts_QtyTb1.IsHitTestVisible,
                IsReadOnly = true,
                IsTabStop = false
            };

            linestack.Children.Add(Qty);

            // The sub-row's Tag holds the parent's ID string, not an ID of its own.
            linestack.Tag = ItemID.ToString();

            // The first sub-row for a parent creates the list; later ones are appended in creation
            // order.
            if(!_SubItemStackDictionary.ContainsKey(ItemID.ToString()))
                _SubItemStackDictionary.Add(ItemID.ToString(), new List<StackPanel>()
                { linestack });
            else
                _SubItemStackDictionary[ItemID.ToString()].Add(linestack); 

            // Appended right after the parent row or after earlier sub-rows, so the sub-rows sit
            // grouped beneath their parent.
            PartsLineItemStack.Children.Add(linestack);
        } //END CreateSubPartLineItem

        /// <summary>
        /// Restores the transparent background when the pointer leaves. Transparent rather than
        /// null keeps the row hit-testable.
        /// </summary>
        private void LineItemStack_MouseLeave(object sender, MouseEventArgs e)
        {
            if (sender is StackPanel)
            {
                StackPanel lineitem = sender as StackPanel;

                lineitem.Background = Brushes.Transparent;
            } //END if
        } //END LineItemStack_MouseLeave

        /// <summary>
        /// Highlights the row under the pointer in LightBlue.
        /// </summary>
        private void LineItemStack_MouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is StackPanel)
            {
                StackPanel lineitem = sender as StackPanel;

                lineitem.Background = Brushes.LightBlue;
            } //END if
        } //END LineItemStack_MouseEnter

        /// <summary>
        /// Opens the full detail view for the clicked purchase. It reloads parts, totals them,
        /// rebases the dates on the server's current time, works out freight, draws the part lists
        /// and hands the purchase to the three action buttons. Only panels whose Tag holds a
        /// PurchasesExt respond.
        /// </summary>
        private void LineItemStack_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is StackPanel && (sender as StackPanel).Tag != null && (sender as StackPanel).Tag is PurchasesExt)
            {
                // The database server's clock, not the local one, supplies the new purchase date.
                DateTime newdate = GALMELIN_Operations.GetSQLServerTime();

                StackPanel lineitem = sender as StackPanel;
                PurchasesExt purchase = lineitem.Tag as PurchasesExt;
                double MSRPTotal = 0.0d;
                double DistTotal = 0.0d;

                // Reloads the parts onto the shared purchase object. PopulatePartsLineItemStack
                // reads them from there later in this handler.
                purchase.Parts = GALMELIN_Operations.GetPurchasesParts("PurchasesParts", (purchase.PurchaseID));

                // MSRP and distributor cost are summed directly from each part's currency text;
                // for example "$100.00" and "$50.00" give 150.
                foreach (PurchasesPartsExt part in purchase.Parts)
                {
                    double MSRP = StringHelper.Numbers.GetDoubleFromCurrency(part.MSRP);
                    double Discount = StringHelper.Numbers.GetDoubleFromCurrency(part.Discount);
                    double DistributorCost = StringHelper.Numbers.GetDoubleFromCurrency(part.DistributorCost);

                    MSRPTotal += MSRP;
                    DistTotal += DistributorCost;
                } //END foreach

                // The requests are fetched here and drawn only near the end, after the totals and
                // freight are set.
                List<PurchasesPartsExt> partrequests = GALMELIN_Operations.GetPurchasesParts("PartRequests", purchase.PurchaseID);

                // The detail pane, header and totals all become visible before they are filled.
                PurchaseInformationStack.Visibility = Visibility.Visible;
                PurchaseHeaderStack.Visibility = Visibility.Visible;
                PurchaseTotalsGrid.Visibility = Visibility.Visible;

                ProjectNameTb.Text = purchase.ProjectName;
                PurchaseIDTb.Text = purchase.PurchaseID;
                // The date is written as month/day/year without zero padding, for example 7/4
                // style rather than 07/04. The accept handlers save this text as it is.
                NewDateTb.Text = $"{newdate.Month}/{newdate.Day}/{newdate.Year}";

                // Without an estimated ship date the new estimate box keeps its previous text.
                if (purchase.ProjectEstShipDate != string.Empty)
                {
                    // Both dates are parsed as en-US text. DateTime.Parse throws FormatException
                    // when either cannot be read.
                    DateTime currDate = DateTime.Parse(purchase.Date, CultureInfo.GetCultureInfo("en-us"));
                    DateTime estDate = DateTime.Parse(purchase.ProjectEstShipDate, CultureInfo.GetCultureInfo("en-us"));

                    // The day count between the old purchase date and old ship date keeps the same
                    // lead time. For example, a 30-day gap gives a new estimate 30 days after the
                    // server's current date.
                    int numDays = Utilities.Utilities.GetDateDiff(currDate, estDate);

                    DateTime newEstDate = newdate.AddDays(numDays);

                    NewEstShipDateTb.Text = $"{newEstDate.Month}/{newEstDate.Day}/{newEstDate.Year}";
                } //END if

                // Design-tab totals come from the purchase record as stored; only the parts totals
                // are recomputed here.
                DesignTabsTotalTb.Text = StringHelper.Numbers.ConvertToCurrencyText(purchase.DesignTabsTotal);
                DesignTabsCostTotalTb.Text = StringHelper.Numbers.ConvertToCurrencyText(purchase.DesignTabsDPTotal);

                // Shows the summed MSRP and distributor cost of the reloaded parts.
                PartsTotalTb.Text = StringHelper.Numbers.ConvertToCurrencyText(MSRPTotal);
                PartsCostTotalTb.Text = StringHelper.Numbers.ConvertToCurrencyText(DistTotal);

                // The retail total must be stored on the purchase before FreightCalculation runs,
                // because that method returns "Call" when PurchaseTotal is not above 0. For
                // example, 1000 in design tabs plus 150 in parts gives 1150.
                double total = purchase.DesignTabsTotal + MSRPTotal;
                RetailPriceTotalTb.Text = StringHelper.Numbers.ConvertToCurrencyText(total);
                purchase.PurchaseTotal = total;

                // The cost total is stored the same way, from design-tab cost plus parts cost.
                purchase.PurchaseDPTotal = purchase.DesignTabsDPTotal + DistTotal;

                //Freight Calculations
                purchase.DeliveryData = GALMELIN_Operations.GetDeliveryDataByPurchaseID("PurchasesDelivery", purchase.PurchaseID);

                // Delivery data has just been loaded onto the purchase, because FreightCalculation
                // reads its delivery state. The estimate is the fallback freight unless a final
                // freight amount exists.
                double FreightFinalValue = purchase.FreightEstimate;

                // A non-zero final freight replaces the estimate in the cost-plus-freight total
                // below.
                if (purchase.FreightFinal != 0)
                    FreightFinalValue = purchase.FreightFinal;

                // A stored final freight is shown as it is, and no quote is calculated.
                if (purchase.FreightFinal != 0)
                {
                    FreightTotalTb.Text = StringHelper.Numbers.ConvertToCurrencyText(purchase.FreightFinal);
                } else
                {
                    // Without a final freight, a calculated quote containing "$" wins. Failing
                    // that, a positive estimate is shown. Otherwise the box shows "Call".
                    string result = FreightCalculation(purchase);
                    if (result.Contains("$"))
                        FreightTotalTb.Text = result;
                    else if (FreightFinalValue > 0)
                        FreightTotalTb.Text = StringHelper.Numbers.ConvertToCurrencyText(FreightFinalValue);
                    else
                        if (FreightTotalTb != null)
                        FreightTotalTb.Text = "Call";
                } //END if

                // The cost totals add design-tab cost and parts cost. The second box also adds the
                // final freight, or the estimate when no final freight exists.
                CostPriceTotalTb.Text = StringHelper.Numbers.ConvertToCurrencyText(purchase.DesignTabsDPTotal + DistTotal);
                CostPriceFreightTotalTb.Text = StringHelper.Numbers.ConvertToCurrencyText(purchase.DesignTabsDPTotal + DistTotal + FreightFinalValue);

                // The lists are drawn after the totals; both calls append to _RequestedPartsText.
                PopulatePartReqStack(partrequests, purchase.PurchaseID);
                PopulatePartsLineItemStack(purchase.PurchaseID);

                // The three action buttons read the purchase back from their Tag when clicked, so
                // they act on the last purchase opened.
                AcceptBtn.Tag = purchase;
                AcceptHoldBtn.Tag = purchase;
                RejectBtn.Tag = purchase;

                // Re-centres the window, since the detail pane changes its size.
                CenterWindow();
            } //END if
        } //END LineItemStack_MouseDown

        /// <summary>
        /// Builds a freight quote for the purchase's delivery state and returns either currency
        /// text or "Call". It first gets the mound total from GetItemsWithFreightOverrides, then
        /// passes the total, adjustments, mound total, distributor identifiers and state to
        /// FreightQuote and parses its Result and Amount.
        /// </summary>
        private string FreightCalculation(PurchasesExt purchase)
        {
            // The subtract and add amounts stay 0 here and are passed to the quote as zeros.
            double SubtractAmt = 0.0d;
            double AddAmount = 0.0d;
            double MoundTotal = 0.0d;                           //Only goes to manual quote if there are mounds      

            string DistAbbrev = _Distributor.Company_Name_Abbrev;
            string DistAccountnum = _Distributor.AccountNum;
            string result = string.Empty;

            // DeliveryData must already be loaded on the purchase; the caller sets it just before
            // this call.
            var deliverystate = purchase.DeliveryData.DeliveryState;

            // Uses the delivery state, or the distributor's own state when the delivery state is
            // empty. Empty in both gives an empty state.
            var state = (deliverystate == string.Empty) ? _Distributor.Company_State != string.Empty ? _Distributor.Company_State : string.Empty : deliverystate;


            // Without a state no quote is attempted, and the method returns "Call".
            if (state != string.Empty)  //If the state is blank, don't do the calculation
            {
                string freight = string.Empty;

                // A quote also needs a positive purchase total and at least one of the
                // distributor's abbreviation or account number.
                if (purchase.PurchaseTotal > 0 && (DistAbbrev != string.Empty || DistAccountnum != string.Empty )) //If the total amount is less than 0 then don't quote it
                {
                    //Temp
                    (_, _, MoundTotal) = GetItemsWithFreightOverrides(0.0d, 0.0d, MoundTotal, "", DistAbbrev, DistAccountnum, state);

                    // The tuple call before this line keeps only the mound total and discards the
                    // subtract and add amounts. The quote gets the purchase total with zero
                    // adjustments.
                    FreightQuote quote = new FreightQuote(_MainWindow, purchase.PurchaseTotal, SubtractAmt, AddAmount, MoundTotal, DistAbbrev, DistAccountnum, state);

                    // A plain result without "$" or "Call" is kept as it is. A currency result is
                    // stripped of "$" and commas, so "$1,250.00" becomes "1250.00". Anything else
                    // becomes empty.
                    freight = (!quote.Result.Contains("$") && !quote.Result.Contains("Call") && quote.Result != string.Empty) ? quote.Result : ((quote.Result.Contains("$")) ? quote.Result.Replace("$", "").Trim().Replace(",", "").Trim() : "");
                    // An empty freight value falls back to "Call".
                    if (freight == string.Empty) freight = "Call";

                    if (quote.Group != string.Empty && freight != string.Empty && freight != "Call")
                    {
                        result = (!quote.Amount.Contains("$") && !quote.Amount.Contains("---")) ? StringUtilities.ConvertToCurrencyText((Convert.ToDouble(quote.Amount))) : quote.Amount;
                    }  //END if           

                    // A plain numeric Amount becomes currency text. An empty Amount, or one
                    // containing "$" or "---", is kept as it is.
                    result = (quote.Amount != string.Empty && !quote.Amount.Contains("$") && !quote.Amount.Contains("---")) ? StringUtilities.ConvertToCurrencyText((Convert.ToDouble(quote.Amount))) : quote.Amount;

                    // An Amount of "---", or a freight value of empty, "0" or "Call", gives
                    // "Call". Otherwise the numeric freight text is reformatted, so "1250.00"
                    // returns as currency text for 1250.
                    freight = (result != "---" && freight != string.Empty && freight != "0" && freight != "Call") ? StringUtilities.ConvertToCurrencyText(Convert.ToDouble(freight)) : "Call";

                    // Callers treat a result containing "$" as a real quote.
                    return freight;

                } //END if
            } //END if

            // Reached when the state is blank, the purchase total is not positive, or the
            // distributor has neither an abbreviation nor an account number.
            return "Call";

        } //END FreightCalculation

        /// <summary>
        /// Scans the bill of materials of the main window's design tabs for parts with a freight
        /// override in the pricing table. It returns a price total to subtract, a net override
        /// amount to add, and the updated mound total. An empty key scans every tab; any other key
        /// scans only the tab with that key.
        /// </summary>
        private (double, double, double) GetItemsWithFreightOverrides(double SubtractAmount, double AddAmount, double moundsTotal, string key, string DistAbbrev, string DistAccountNum, string state)
        {
            List<DesignTabInformation> tabitems = new List<DesignTabInformation>();

            // Takes every design tab from the main window's dictionary.
            if (key == string.Empty) //If the Key empty it's a refresh
            {
                // When building the list throws, the catch runs the same enumeration once more. A
                // second failure propagates to the caller.
                try
                {
                    IEnumerable<DesignTabInformation> designitems = _MainWindow.PurchasesDesignTabDictionary.Values.Select(lineitem => lineitem);

                    tabitems = designitems.ToList();
                }
                catch
                {
                    IEnumerable<DesignTabInformation> designitems = _MainWindow.PurchasesDesignTabDictionary.Values.Select(lineitem => lineitem);

                    tabitems = designitems.ToList();
                }

                IEnumerable<PartsTableExt> allitems = _MainWindow.PurchasesPartsDictionary.Values.Select(lineitem => lineitem);
            }
            else //Otherwise, we are temporantly changing the item freight amounts so filter the list on the item we are changing.
            {
                // A key limits the scan to the matching tab. If building the list throws, the list
                // stays empty and the totals come back unchanged.
                try
                {
                    IEnumerable<DesignTabInformation> designitems = _MainWindow.PurchasesDesignTabDictionary.Where(lineitem => lineitem.Key == key).Select(lineitem => lineitem.Value);

                    tabitems = designitems.ToList();

                }
                catch
                {
                }

                IEnumerable<PartsTableExt> allitems = _MainWindow.PurchasesPartsDictionary.Values.Select(lineitem => lineitem);
            }

            // Count sums the prices of the overridden items; OverideAmt sums their signed override
            // amounts.
            double count = 0;
            double OverideAmt = 0;
            string FreightOverrideString = string.Empty;

            //First we need to loop through all of the Build Items and get the items that have a freight override
            foreach (DesignTabInformation info in tabitems)
            {
                // Tabs whose Tag is no longer a key in the dictionary are skipped.
                if(_MainWindow.PurchasesDesignTabDictionary.ContainsKey(info.Tag))
                {
                    List<Component2D> bom = _MainWindow.PurchasesDesignTabDictionary[info.Tag].BOM;

                    foreach (Component2D item in bom)
                    {
                        // Components whose part number has no pricing entry are ignored. An
                        // override of "0" is ignored too, while an override containing "M" adds
                        // the part's price to both the mound and price totals.
                        if(_MainWindow.PD_Pricing.ContainsKey(item.PartNumber))
                        {
                            PlayDesignerPricingExt part = _MainWindow.PD_Pricing[item.PartNumber];

                            //If the freightoverride is not 0 or the mound freight amount and case the product, put the amount aside and subtract it from the total amount
                            if (part.FreightOverride != "0" && !part.FreightOverride.Contains("M"))
                            {
                                // A "+" override adds its number, for example "+50" adds 50, and
                                // does not add the part's price to count.
                                if (part.FreightOverride.Contains("+"))
                                {
                                    double Amt;
                                    double.TryParse(part.FreightOverride.Replace("+", ""), out Amt);
                                    OverideAmt += Amt;
                                    FreightOverrideString += $"[{item.PartNumber}] {part.Name}\n";
                                }
                                else if (part.FreightOverride.Contains("-"))
                                {
                                    // A "-" override subtracts its number, for example "-20"
                                    // subtracts 20.
                                    double Amt;
                                    double.TryParse(part.FreightOverride.Replace("-", ""), out Amt);
                                    OverideAmt -= Amt;
                                    FreightOverrideString += $"[{item.PartNumber}] {part.Name}\n";
                                }
                                else
                                {
                                    // A plain number adds both the amount and the part's price.
                                    // For example, "75" on a part priced 400 adds 75 to the
                                    // overrides and 400 to count.
                                    double Amt;
                                    double.TryParse(part.FreightOverride, out Amt);
                                    OverideAmt += Amt;
                                    count += part.Price;
                                    FreightOverrideString += $"[{item.PartNumber}] {part.Name}\n";
                                } //END if 
                            }
                            else if (part.FreightOverride.Contains("M"))
                            {
                                //It's a manual entry item so we want to put it with the other items that are items we are only quoting the price on
                                moundsTotal += part.Price;
                                // With the examples above plus an "M" part priced 900, the method
                                // returns count 1300, overrides 105, and moundsTotal increased by
                                // 900.
                                count += part.Price;
                                FreightOverrideString += $"[{item.PartNumber}] {part.Name}\n";
                            } //END if
                        } //END if
                    } //END foreach
                }

                
            } //END foreach

            if (count != 0 && OverideAmt != 0)
            {
                SubtractAmount = count;
                AddAmount = OverideAmt;
            }

            // The returned amounts are count and OverideAmt whatever the condition above found,
            // including when both are zero.
            SubtractAmount = count;
            AddAmount = OverideAmt;

            // Callers can discard any element with a tuple deconstruction, as FreightCalculation
            // does for the first two.
            return (SubtractAmount, AddAmount, moundsTotal);
        } //END GetItemsWithFreightOverrides

        /// <summary>
        /// Hides the detail pane and rebuilds the purchase list with fresh queries, so purchases
        /// whose status changed drop out.
        /// </summary>
        private void RefreshListing()
        {
            PurchaseInformationStack.Visibility = Visibility.Collapsed;
            // Hidden, unlike Collapsed on the pane above, keeps the header and totals occupying
            // their layout space.
            PurchaseHeaderStack.Visibility = Visibility.Hidden;
            PurchaseTotalsGrid.Visibility = Visibility.Hidden;

            PopulatePendingPartsScroller();
        } //END RefreshListing

        /// <summary>
        /// A manual refresh runs the same queries as the constructor.
        /// </summary>
        private void RefreshBtn_Click(object sender, RoutedEventArgs e)
        {
            RefreshListing();
        } //END RefreshBtn_Click

        /// <summary>
        /// Hides the detail pane without re-querying, unlike RefreshListing.
        /// </summary>
        private void CloseClearPurchaseInformationStack()
        {
            PurchaseInformationStack.Visibility = Visibility.Collapsed;
            PurchaseHeaderStack.Visibility = Visibility.Hidden;
            PurchaseTotalsGrid.Visibility = Visibility.Hidden;
        } //END CloseClearPurchaseInformationStack

        /// <summary>
        /// Re-centres after hiding because the window's content size changes.
        /// </summary>
        private void ClosePurchaseDetailsBtn_Click(object sender, RoutedEventArgs e)
        {
            CloseClearPurchaseInformationStack();
            CenterWindow();
        } //END ClosePurchaseDetailsBtn_Click

        /// <summary>
        /// Confirms with the user and saves the new date, ship date and freight estimate onto the
        /// purchase. It then reloads all related records, recomputes totals and saves through
        /// AcceptPartsUpdateAndFreight. On success it creates the confirmation PDF; on failure it
        /// reports and closes the window.
        /// </summary>
        private void AcceptBtn_Click(object sender, RoutedEventArgs e)
        {
            if(sender is Button && (sender as Button).Tag != null && (sender as Button).Tag is PurchasesExt)
            {
                Button Btn = sender as Button;
                PurchasesExt purchase = Btn.Tag as PurchasesExt;

                // The prompt quotes the dates prepared by LineItemStack_MouseDown, so that handler
                // must have run first to fill these boxes.
                string message = $"Accept the Parts Update and Freight Estimate?" +
                    $"\nPurchase Date: {NewDateTb.Text.Trim()}" +
                    $"\nEst. Ship Date: {NewEstShipDateTb.Text.Trim()}";
                MessageBoxResult result = MessageBox.Show(message, "Accept Parts Update and Freight", MessageBoxButton.YesNo, MessageBoxImage.Question);

                if (result == MessageBoxResult.Yes)
                {
                    // Saves the rebased date texts exactly as displayed.
                    purchase.Date = NewDateTb.Text.Trim();
                    purchase.ProjectEstShipDate = NewEstShipDateTb.Text.Trim();

                    // The displayed freight becomes the estimate only when it is not "Call" and no
                    // final freight exists; with a final freight the estimate keeps its old value.
                    if (FreightTotalTb.Text.Trim() != "Call")
                        purchase.FreightEstimate = purchase.FreightFinal == 0d ? StringHelper.Numbers.GetDoubleFromCurrency(FreightTotalTb.Text.Trim()) : purchase.FreightEstimate;

                    double MSRPTotal = 0.0d;
                    double DistTotal = 0.0d;

                    // Reloads parts so the totals below use current data. Each reload in this
                    // handler retries with a delay until it returns a value.
                    purchase.Parts = GALMELIN_Operations.GetPurchasesParts("PurchasesParts", (purchase.PurchaseID));

                    // Waits on the UI thread for as long as the lookup keeps returning nothing.
                    while (purchase.Parts == null)
                    {
                        Utilities.Utilities.ThreadDelay();
                        purchase.Parts = GALMELIN_Operations.GetPurchasesParts("PurchasesParts", (purchase.PurchaseID));
                    } //ND while

                    if (purchase.Parts == null)
                    {
                        ErrorMessage = "GetPurchasesParts Error. Unable to connect to the Quavivan database server.";

                        MessageBox.Show(ErrorMessage);
                        return;
                    } //END if

                    // The detail records are loaded with the flags true, true, false, false,
                    // matching the other handlers in this window.
                    purchase.Detail = GALMELIN_Operations.GetPurchasesDetails("PurchasesDetail", purchase.PurchaseID, true, true, false, false);

                    while (purchase.Detail == null)
                    {
                        Utilities.Utilities.ThreadDelay();
                        purchase.Detail = GALMELIN_Operations.GetPurchasesDetails("PurchasesDetail", purchase.PurchaseID, true, true, false, false);
                    } //END while

                    if (purchase.Detail == null)
                    {
                        ErrorMessage = "GetPurchasesDetailsFromDatabase Error. Unable to connect to the Quavivan database server.";

                        MessageBox.Show(ErrorMessage);
                        return;
                    } //END if

                    // Delivery, install, installer and attachment records follow, each retried the
                    // same way.
                    purchase.DeliveryData = GALMELIN_Operations.GetDeliveryDataByPurchaseID("PurchasesDelivery", purchase.PurchaseID);

                    while (purchase.DeliveryData == null)
                    {
                        Utilities.Utilities.ThreadDelay();
                        purchase.DeliveryData = GALMELIN_Operations.GetDeliveryDataByPurchaseID("PurchasesDelivery", purchase.PurchaseID);
                    } //END while

                    if (purchase.DeliveryData == null)
                    {
                        ErrorMessage = "GetDeliveryDataByPurchaseID Error. Unable to connect to the Quavivan database server.";

                        MessageBox.Show(ErrorMessage);
                        return;
                    } //END if

                    // Install data for the purchase, retried until present.
                    purchase.InstallData = GALMELIN_Operations.GetInstallDataByPurchaseID("PurchasesInstall", purchase.PurchaseID);

                    while (purchase.InstallData == null)
                    {
                        Utilities.Utilities.ThreadDelay();
                        purchase.InstallData = GALMELIN_Operations.GetInstallDataByPurchaseID("PurchasesInstall", purchase.PurchaseID);
                    } //END while

                    if (purchase.InstallData == null)
                    {
                        ErrorMessage = "GetInstallDataByPurchaseID Error. Unable to connect to the Quavivan database server.";

                        MessageBox.Show(ErrorMessage);
                        return;
                    } //END if

                    // Installer data for the purchase, retried until present.
                    purchase.InstallerData = GALMELIN_Operations.GetInstallerByPurchaseID("PurchasesInstaller", purchase.PurchaseID);

                    while (purchase.InstallerData == null)
                    {
                        Utilities.Utilities.ThreadDelay();
                        purchase.InstallerData = GALMELIN_Operations.GetInstallerByPurchaseID("PurchasesInstaller", purchase.PurchaseID);
                    } //END while

                    if (purchase.InstallerData == null)
                    {
                        ErrorMessage = "GetInstallerByPurchaseID Error. Unable to connect to the Quavivan database server.";

                        MessageBox.Show(ErrorMessage);
                        return;
                    } //END if

                    // File attachments for the purchase, retried until present.
                    purchase.FileAttachments = GALMELIN_Operations.GetPurchasesFileAttachments("PurchasesAttachedFiles", purchase.PurchaseID);

                    while (purchase.FileAttachments == null)
                    {
                        Utilities.Utilities.ThreadDelay();
                        purchase.FileAttachments = GALMELIN_Operations.GetPurchasesFileAttachments("PurchasesAttachedFiles", purchase.PurchaseID);
                    } //END while

                    if (purchase.FileAttachments == null)
                    {
                        ErrorMessage = "GetPurchasesFileAttachments Error. Unable to connect to the Quavivan database server.";

                        MessageBox.Show(ErrorMessage);
                        return;
                    } //END if

                    // The distributor is looked up by the purchase's company name for the PDF. It
                    // stays null when the name is not a key.
                    DistributorCompanyExt dExt = null;

                    if(_MainWindow.DistributorCompanies.ContainsKey(purchase.CompanyName))
                        dExt = _MainWindow.DistributorCompanies[purchase.CompanyName];

                    // Re-sums MSRP and distributor cost from the reloaded parts, as the detail
                    // view does.
                    foreach (PurchasesPartsExt part in purchase.Parts)
                    {
                        double MSRP = StringHelper.Numbers.GetDoubleFromCurrency(part.MSRP);
                        double Discount = StringHelper.Numbers.GetDoubleFromCurrency(part.Discount);
                        double DistributorCost = StringHelper.Numbers.GetDoubleFromCurrency(part.DistributorCost);

                        MSRPTotal += MSRP;
                        DistTotal += DistributorCost;
                    } //END foreach

                    // The parts totals are stored before they are combined with the design-tab
                    // totals.
                    purchase.PartsTotal = MSRPTotal;
                    purchase.PartsDPTotal = DistTotal;

                    // Retail and cost totals are each the design-tab total plus the parts total;
                    // for example 1000 plus 150 gives 1150.
                    purchase.PurchaseTotal = purchase.DesignTabsTotal + purchase.PartsTotal;

                    purchase.PurchaseDPTotal = purchase.DesignTabsDPTotal + purchase.PartsDPTotal;

                    // The save returns true on success. The hold handler calls the same method
                    // with the fourth argument true instead of false.
                    bool success = GALMELIN_Operations.AcceptPartsUpdateAndFreight(_MainWindow, purchase, true, false, "Purchases");

                    if (success)
                    {
                        // The confirmation PDF is produced only after a successful save.
                        PDFFunctions.CreateLegacySubmittalConfirmationPDF(_MainWindow, dExt, purchase);

                        CloseClearPurchaseInformationStack();
                        RefreshListing();

                    } else
                    {
                        // A failed save shows a stop message and closes this window.
                        MessageBox.Show("Unable to connect to the Quavivan database server. Please try again later.", "Operation Cancelled", MessageBoxButton.OK, MessageBoxImage.Hand);
                        this.Close();

                    } //END if

                    // Runs after either branch, so the pane is cleared and the list re-queried in
                    // both cases.
                    CloseClearPurchaseInformationStack();
                    RefreshListing();
                } //END if
            } //END if
        } //END AcceptBtn_Click

        /// <summary>
        /// Follows AcceptBtn_Click's steps: it saves the new dates and freight, reloads the related
        /// records and recomputes totals. It then passes true as the fourth argument of
        /// AcceptPartsUpdateAndFreight, creates no PDF, and clears and refreshes whatever the save
        /// returns.
        /// </summary>
        private void AcceptHoldBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button && (sender as Button).Tag != null && (sender as Button).Tag is PurchasesExt)
            {
                Button Btn = sender as Button;
                PurchasesExt purchase = Btn.Tag as PurchasesExt;

                // Unlike the plain accept prompt, this one does not quote the dates.
                string message = $"Accept the Parts Update and Freight and place the purchase On Hold?";
                MessageBoxResult result = MessageBox.Show(message, "Accept and Hold Purchase", MessageBoxButton.YesNo, MessageBoxImage.Question);

                if (result == MessageBoxResult.Yes)
                {
                    // The same date and freight-estimate rule as AcceptBtn_Click applies here.
                    purchase.Date = NewDateTb.Text.Trim();
                    purchase.ProjectEstShipDate = NewEstShipDateTb.Text.Trim();

                    if (FreightTotalTb.Text.Trim() != "Call")
                        purchase.FreightEstimate = purchase.FreightFinal == 0d ? StringHelper.Numbers.GetDoubleFromCurrency(FreightTotalTb.Text.Trim()) : purchase.FreightEstimate;

                    double MSRPTotal = 0.0d;
                    double DistTotal = 0.0d;

                    // Each reload retries with a delay until it returns a value. There is no
                    // separate failure message here.
                    purchase.Parts = GALMELIN_Operations.GetPurchasesParts("PurchasesParts", (purchase.PurchaseID));

                    while (purchase.Parts == null)
                    {
                        Utilities.Utilities.ThreadDelay();
                        purchase.Parts = GALMELIN_Operations.GetPurchasesParts("PurchasesParts", (purchase.PurchaseID));
                    } //ND while

                    purchase.Detail = GALMELIN_Operations.GetPurchasesDetails("PurchasesDetail", purchase.PurchaseID, true, true, false, false);

                    while (purchase.Detail == null)
                    {
                        Utilities.Utilities.ThreadDelay();
                        purchase.Detail = GALMELIN_Operations.GetPurchasesDetails("PurchasesDetail", purchase.PurchaseID, true, true, false, false);
                    } //END while

                    purchase.DeliveryData = GALMELIN_Operations.GetDeliveryDataByPurchaseID("PurchasesDelivery", purchase.PurchaseID);

                    while (purchase.DeliveryData == null)
                    {
                        Utilities.Utilities.ThreadDelay();
                        purchase.DeliveryData = GALMELIN_Operations.GetDeliveryDataByPurchaseID("PurchasesDelivery", purchase.PurchaseID);
                    } //END while

                    purchase.InstallData = GALMELIN_Operations.GetInstallDataByPurchaseID("PurchasesInstall", purchase.PurchaseID);

                    while (purchase.InstallData == null)
                    {
                        Utilities.Utilities.ThreadDelay();
                        purchase.InstallData = GALMELIN_Operations.GetInstallDataByPurchaseID("PurchasesInstall", purchase.PurchaseID);
                    } //END while

                    purchase.InstallerData = GALMELIN_Operations.GetInstallerByPurchaseID("PurchasesInstaller", purchase.PurchaseID);

                    while (purchase.InstallerData == null)
                    {
                        Utilities.Utilities.ThreadDelay();
                        purchase.InstallerData = GALMELIN_Operations.GetInstallerByPurchaseID("PurchasesInstaller", purchase.PurchaseID);
                    } //END while

                    purchase.FileAttachments = GALMELIN_Operations.GetPurchasesFileAttachments("PurchasesAttachedFiles", purchase.PurchaseID);

                    while (purchase.FileAttachments == null)
                    {
                        Utilities.Utilities.ThreadDelay();
                        purchase.FileAttachments = GALMELIN_Operations.GetPurchasesFileAttachments("PurchasesAttachedFiles", purchase.PurchaseID);
                    } //END while

                    DistributorCompanyExt dExt = null;

                    if (_MainWindow.DistributorCompanies.ContainsKey(purchase.CompanyName))
                        dExt = _MainWindow.DistributorCompanies[purchase.CompanyName];

                    foreach (PurchasesPartsExt part in purchase.Parts)
                    {
                        double MSRP = StringHelper.Numbers.GetDoubleFromCurrency(part.MSRP);
                        double Discount = StringHelper.Numbers.GetDoubleFromCurrency(part.Discount);
                        double DistributorCost = StringHelper.Numbers.GetDoubleFromCurrency(part.DistributorCost);

                        MSRPTotal += MSRP;
                        DistTotal += DistributorCost;
                    } //END foreach

                    purchase.PartsTotal = MSRPTotal;
                    purchase.PartsDPTotal = DistTotal;

                    purchase.PurchaseTotal = purchase.DesignTabsTotal + purchase.PartsTotal;

                    purchase.PurchaseDPTotal = purchase.DesignTabsDPTotal + purchase.PartsDPTotal;


                    // The boolean result is stored; the lines that follow run whatever it holds.
                    bool success = GALMELIN_Operations.AcceptPartsUpdateAndFreight(_MainWindow, purchase, true, true, "Purchases");

                    // The pane is cleared and the list re-queried after the save attempt.
                    CloseClearPurchaseInformationStack();
                    RefreshListing();
                } //END if
            } //END if
        } //END AcceptHoldBtn_Click


        //If this part is rejected - send the email to the Salesperson and CC the client
        private void RejectBtn_Click(object sender, RoutedEventArgs e)
        {
            // Offers two outcomes after the first confirmation. Cancelling the purchase copies
            // every related record to ".Cancelled" tables, deletes the originals if every copy
            // succeeded, and drafts a cancellation email. Declining the cancellation only notes
            // the rejection and emails a notice through MailKit.
            if (sender is Button && (sender as Button).Tag != null && (sender as Button).Tag is PurchasesExt)
            {
                Button Btn = sender as Button;
                PurchasesExt purchase = Btn.Tag as PurchasesExt;

                // The prompt quotes the final freight amount, which may be 0 when no final freight
                // exists.
                string message = $"Reject the Parts Update and Freight Estimate of {StringHelper.Numbers.ConvertToCurrencyText(purchase.FreightFinal)}?";
                MessageBoxResult result = MessageBox.Show(message, "Reject Parts Update and Freight Estimate", MessageBoxButton.YesNo, MessageBoxImage.Question);

                if (result == MessageBoxResult.Yes)
                {
                    // The second question decides between cancelling the purchase and only
                    // rejecting the update.
                    string message2 = $"Would you like to Cancel the Purchase?";
                    MessageBoxResult result2 = MessageBox.Show(message2, "Cancel Purchase", MessageBoxButton.YesNo, MessageBoxImage.Question);

                    if (result2 == MessageBoxResult.Yes)
                    {
                        // Every related record is loaded first, each retried until present,
                        // because all of them are written to the cancelled tables below.
                        purchase.Detail = GALMELIN_Operations.GetPurchasesDetails("PurchasesDetail", purchase.PurchaseID, true, true, false, false);

                        while (purchase.Detail == null)
                        {
                            Utilities.Utilities.ThreadDelay();
                            purchase.Detail = GALMELIN_Operations.GetPurchasesDetails("PurchasesDetail", purchase.PurchaseID, true, true, false, false);
                        } //END if

                        purchase.CustomerInformation = GALMELIN_Operations.GetCustomerDataByPurchaseID("PurchasesCustomer", purchase.PurchaseID);

                        while (purchase.CustomerInformation == null)
                        {
                            Utilities.Utilities.ThreadDelay();
                            purchase.CustomerInformation = GALMELIN_Operations.GetCustomerDataByPurchaseID("PurchasesCustomer", purchase.PurchaseID);
                        } //END while

                        purchase.DeliveryData = GALMELIN_Operations.GetDeliveryDataByPurchaseID("PurchasesDelivery", purchase.PurchaseID);

                        while (purchase.DeliveryData == null)
                        {
                            Utilities.Utilities.ThreadDelay();
                            purchase.DeliveryData = GALMELIN_Operations.GetDeliveryDataByPurchaseID("PurchasesDelivery", purchase.PurchaseID);
                        } //END while

                        purchase.InstallData = GALMELIN_Operations.GetInstallDataByPurchaseID("PurchasesInstall", purchase.PurchaseID); ;

                        while (purchase.InstallData == null)
                        {
                            Utilities.Utilities.ThreadDelay();
                            purchase.InstallData = GALMELIN_Operations.GetInstallDataByPurchaseID("PurchasesInstall", purchase.PurchaseID);
                        } //END while

                        purchase.InstallerData = GALMELIN_Operations.GetInstallerByPurchaseID("PurchasesInstaller", purchase.PurchaseID);

                        while (purchase.InstallerData == null)
                        {
                            Utilities.Utilities.ThreadDelay();
                            purchase.InstallerData = GALMELIN_Operations.GetInstallerByPurchaseID("PurchasesInstaller", purchase.PurchaseID);
                        } //END while

                        purchase.Parts = GALMELIN_Operations.GetPurchasesParts("PurchasesParts", purchase.PurchaseID);

                        while (purchase.Parts == null)
                        {
                            Utilities.Utilities.ThreadDelay();
                            purchase.Parts = GALMELIN_Operations.GetPurchasesParts("PurchasesParts", purchase.PurchaseID);
                        } //END while

                        purchase.FileAttachments = GALMELIN_Operations.GetPurchasesFileAttachments("PurchasesAttachedFiles", purchase.PurchaseID);

                        while (purchase.FileAttachments == null)
                        {
                            Utilities.Utilities.ThreadDelay();
                            purchase.FileAttachments = GALMELIN_Operations.GetPurchasesFileAttachments("PurchasesAttachedFiles", purchase.PurchaseID);
                        } //END while


                        List<string> ErrorMessages = new List<string>();

                        string purchaseid = purchase.PurchaseID;

                        //Cancel the purchase
                        DateTime newdate = GALMELIN_Operations.GetSQLServerTime();
                        // Prefixes the old status with the cancellation time from the server
                        // clock, so "Pending Parts" becomes "Cancelled <server time>|Pending
                        // Parts".
                        purchase.Status = $"Cancelled {newdate}|{purchase.Status}";
                        // Each write returns an error text, empty on success. The list positions 0
                        // to 8 follow this order: purchase, install, installer, customer,
                        // delivery, detail, parts, parts detail and attachments.
                        ErrorMessages.Add(GALMELIN_Operations.CreatePurchasesRow(purchase, "Purchases.Cancelled"));
                        ErrorMessages.Add(GALMELIN_Operations.CreatePurchasesInstallRow(purchase.InstallData, "PurchasesInstall.Cancelled"));
                        ErrorMessages.Add(GALMELIN_Operations.CreatePurchasesInstallerRow(purchase.InstallerData, "PurchasesInstaller.Cancelled"));
                        ErrorMessages.Add(GALMELIN_Operations.CreatePurchasesCustomerRow(purchase.CustomerInformation, "PurchasesCustomer.Cancelled"));
                        ErrorMessages.Add(GALMELIN_Operations.CreatePurchasesDeliveryRow(purchase.DeliveryData, "PurchasesDelivery.Cancelled", true));
                        ErrorMessages.Add(GALMELIN_Operations.CreatePurchasesDetailRow(purchaseid, purchase.Detail, false, "PurchasesDetail.Cancelled"));
                        ErrorMessages.Add(GALMELIN_Operations.CreatePurchasesPartsRow(purchaseid, purchase.Parts, "PurchasesParts.Cancelled"));
                        ErrorMessages.Add(GALMELIN_Operations.CreatePurchasesPartsDetailRow(purchaseid, purchase.Parts, "PurchasesPartsDetail.Cancelled"));
                        ErrorMessages.Add(GALMELIN_Operations.CreatePurchasesAttachedFilesRow(purchaseid, purchase.FileAttachments, "PurchasesAttachedFiles.Cancelled"));

                        // Set when any write returned text. A single failure is enough to skip
                        // deleting the original records.
                        bool hasErrors = false;

                        //Check for any error messages it might give for writing in the new table
                        if (ErrorMessages[0] != string.Empty)
                        {
                            hasErrors = true;

                            string error = $"Error Writing to SQL Table: {"Purchases.Cancelled"}";
                            // Each error is shown with the first prompt's text as the caption, one
                            // box per failed table.
                            MessageBox.Show(ErrorMessages[0], message);
                        } //END if

                        if (ErrorMessages[1] != string.Empty)
                        {
                            hasErrors = true;

                            string error = $"Error Writing to SQL Table: {"PurchasesInstall.Cancelled"}";
                            MessageBox.Show(ErrorMessages[1], message);
                        } //END if

                        if (ErrorMessages[2] != string.Empty)
                        {
                            hasErrors = true;

                            string error = $"Error Writing to SQL Table: {"PurchasesInstaller.Cancelled"}";
                            MessageBox.Show(ErrorMessages[2], message);
                        } //END if

                        if (ErrorMessages[3] != string.Empty)
                        {
                            hasErrors = true;

                            string error = $"Error Writing to SQL Table: {"PurchasesCustomer.Cancelled"}";
                            MessageBox.Show(ErrorMessages[3], message);
                        } //END if

                        if (ErrorMessages[4] != string.Empty)
                        {
                            hasErrors = true;

                            string error = $"Error Writing to SQL Table: {"PurchasesDelivery.Cancelled"}";
                            MessageBox.Show(ErrorMessages[4], message);
                        } //END if

                        if (ErrorMessages[5] != string.Empty)
                        {
                            hasErrors = true;

                            string error = $"Error Writing to SQL Table: {"PurchasesDetail.Cancelled"}";
                            MessageBox.Show(ErrorMessages[5], message);
                        } //END if

                        if (ErrorMessages[6] != string.Empty)
                        {
                            hasErrors = true;

                            string error = $"Error Writing to SQL Table: {"PurchasesParts.Cancelled"}";
                            MessageBox.Show(ErrorMessages[6], message);
                        } //END if

                        if (ErrorMessages[7] != string.Empty)
                        {
                            hasErrors = true;

                            string error = $"Error Writing to SQL Table: {"PurchasesPartsDetail.Cancelled"}";
                            MessageBox.Show(ErrorMessages[7], message);
                        } //END if

                        if (ErrorMessages[8] != string.Empty)
                        {
                            hasErrors = true;

                            string error = $"Error Writing to SQL Table: {"PurchasesAttachedFiles.Cancelled"}";
                            MessageBox.Show(ErrorMessages[8], message);
                        } //END if

                        // The original rows in all the listed tables are deleted only when all
                        // nine cancelled copies were written without error.
                        if (!hasErrors)
                            GALMELIN_Operations.DeleteRecordsforProductID(purchase.PurchaseID.Trim(), "Purchases", "PurchasesDetail", "PurchasesInstall", "PurchasesInstaller", "PurchasesDelivery", "PurchasesParts", "PurchasesPartsDetail", string.Empty, "PurchasesAttachedFiles", "PurchasesCustomer");

                        // The cancellation email goes to the purchase's contact. Further
                        // recipients come from the purchase's CC list.
                        EmailData data = new EmailData()
                        {
                            ToList = new List<(string, string)>()
                            {
                                (purchase.ContactName, purchase.ContactEmail)
                            },
                            Subject = $"Quavivan Purchase Cancelled"
                        };

                        // Only CC entries with both a name and an address are copied.
                        if (purchase.CCList.Count > 0)
                        {
                            foreach ((string, string) item in purchase.CCList)
                            {
                                if (item.Item1 != string.Empty && item.Item2 != string.Empty)
                                {
                                    data.CCList.Add((item.Item1, item.Item2));
                                } //END if
                            } //END if
                        } //END if

                        // The composer is built with the purchase and prepared data; the following
                        // line decides whether it is shown.
                        EmailComposer email = new EmailComposer(_MainWindow, purchase, data, false, string.Empty);

                        // The dialog is shown only when the user's class, upper-cased, equals the
                        // literal in this comparison. For other users no cancellation email is
                        // sent from here.
                        if (_MainWindow.UserInformation.UserClass.ToUpper() == "QUAVIVAN")
                            email.ShowDialog();

                        CloseClearPurchaseInformationStack();
                        RefreshListing();
                    }
                    else
                    {
                        // Appends the text directly to the existing internal notes with no
                        // separator, on the row whose ID matches purchase.ID.
                        GALMELIN_Operations.UpdateTableField("Purchases", "InternalNotes", (purchase.InternalNotes + "Parts Update Rejected"), "ID", purchase.ID);

                        // The notice is sent from the SMTP username to the recipient in
                        // _MainWindow.NS, using that object's server, port, credentials and TLS
                        // setting.
                        EmailData data = new EmailData()
                        {
                            FromList = new List<(string, string)>()
                            {
                                ("Quavivan Systems", _MainWindow.NS.SMTPUsername)
                            },
                            ToList = new List<(string, string)>()
                            {
                                (_MainWindow.NS.OFName, _MainWindow.NS.OFEmail)
                            },
                            Subject = $"Parts Update and Freight Rejected for PurchaseID {purchase.PurchaseID}",
                            Message = $"{_MainWindow.UserInformation.User_Name} has rejected the Parts Update and Freight Estimate for the PurchaseID {purchase.PurchaseID}.",
                            Server = _MainWindow.NS.ServerHostName,
                            Username = _MainWindow.NS.SMTPUsername,
                            Password = _MainWindow.NS.SMTPPassword,
                            Port = _MainWindow.NS.ServerPort,
                            TLS = _MainWindow.NS.TLS
                        };

                        // MailKitSendEmail returns an empty string on success; any other text
                        // counts as a failed send.
                        bool sent = (MailKitFunctions.MailKitSendEmail(data) == string.Empty) ? true : false;

                        if (sent)
                        {
                            // Two short tones confirm the send when the debug-beep setting is on.
                            if (PDU.Instance.DebugBeep)
                            {
                                Console.Beep(900, 39);
                                Console.Beep(1100, 39);
                            } //END if

                            // The pane is cleared and the list refreshed only when the email was
                            // sent; after a failed send the pane stays open.
                            CloseClearPurchaseInformationStack();
                            RefreshListing();
                        } //END if
                    } //END if
                } //END if
            } //END if
        } //END RejectBtn_Click

        /// <summary>
        /// Accepts the final freight for a freight row's purchase. The estimated ship date is moved
        /// forward by the same day gap from the server's current date, and the change is saved
        /// through AcceptFinalFreightForPurchase.
        /// </summary>
        private void AcceptFreightBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button && (sender as Button).Tag != null && (sender as Button).Tag is PurchasesExt)
            {
                Button Btn = sender as Button;
                PurchasesExt purchase = Btn.Tag as PurchasesExt;

                // The server's current time is the new starting point for the ship-date estimate.
                DateTime newdate = GALMELIN_Operations.GetSQLServerTime();

                // Both dates must be readable as en-US text; DateTime.Parse throws FormatException
                // otherwise, and this handler has no empty-date check.
                DateTime currDate = DateTime.Parse(purchase.Date, CultureInfo.GetCultureInfo("en-us"));
                DateTime estDate = DateTime.Parse(purchase.ProjectEstShipDate, CultureInfo.GetCultureInfo("en-us"));

                int numDays = Utilities.Utilities.GetDateDiff(currDate, estDate);

                // For example, a 21-day gap between the old dates puts the new estimate 21 days
                // after the server's current date.
                DateTime newEstDate = newdate.AddDays(numDays);

                string currDateStr = $"{newdate.Month}/{newdate.Day}/{newdate.Year}";
                string newEstDateStr = $"{newEstDate.Month}/{newEstDate.Day}/{newEstDate.Year}";

                // The prompt shows the final freight and the new ship date, so the user confirms
                // both at once.
                string message = $"Accept the Freight Estimate of {StringHelper.Numbers.ConvertToCurrencyText(purchase.FreightFinal)} and\nchange the Est. Ship Date to {newEstDateStr}?";
                MessageBoxResult result = MessageBox.Show(message, "Accept Freight", MessageBoxButton.YesNo, MessageBoxImage.Question);

                if (result == MessageBoxResult.Yes)
                {
                    // Only the estimated ship date changes on the purchase object before the save.
                    purchase.ProjectEstShipDate = newEstDateStr;

                    // True when the save succeeds. Success clears and refreshes the list; failure
                    // reports and closes the window.
                    bool done = GALMELIN_Operations.AcceptFinalFreightForPurchase(_MainWindow, purchase, true, "Purchases");

                    if (done)
                    {
                        CloseClearPurchaseInformationStack();
                        RefreshListing();

                    } else
                    {
                        // Closes this window after the failure message.
                        MessageBox.Show("Unable to connect to the Quavivan Server. Please try again later.", "Operation Cancelled", MessageBoxButton.OK, MessageBoxImage.Hand);
                        this.Close();

                    } //END if
                } //END if
            } //END if
        } //END AcceptFreightBtn_Click

        /// <summary>
        /// After confirmation, opens an email composer addressed to the SHP2 contact from
        /// _MainWindow.NS, with the purchase's contact copied. No record is changed and the list is
        /// not refreshed.
        /// </summary>
        private void RejectFreightBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button && (sender as Button).Tag != null && (sender as Button).Tag is PurchasesExt)
            {
                Button Btn = sender as Button;
                PurchasesExt purchase = Btn.Tag as PurchasesExt;

                string message = $"Reject the Freight Estimate of {StringHelper.Numbers.ConvertToCurrencyText(purchase.FreightFinal)}?";
                MessageBoxResult result = MessageBox.Show(message, "Reject Freight", MessageBoxButton.YesNo, MessageBoxImage.Question);

                if (result == MessageBoxResult.Yes)
                {
                    // The subject is fixed; the composer gets the purchase to build the rest of
                    // the message.
                    EmailData data = new EmailData()
                    {
                        ToList = new List<(string, string)>()
                        {
                            (_MainWindow.NS.SHP2Name, _MainWindow.NS.SHP2Email)
                        },
                        CCList = new List<(string, string)>()
                        {
                            (purchase.ContactName, purchase.ContactEmail)
                        },
                        Subject = $"Freight Quote Rejected"
                    };

                    EmailComposer email = new EmailComposer(_MainWindow, purchase, data, false, string.Empty);
                    // ShowDialog blocks until the user closes the composer.
                    email.ShowDialog();

                } //END if
            } //END if
        } //END RejectFreightBtn_Click

        //---------------------------------------------------------------------------
        // Window Positioning
        //---------------------------------------------------------------------------
        #region Window Position

        public void CenterWindow()
        {
            // A Left of 1920 or less takes the left-hand branch. There, a virtual screen taller
            // than the primary screen selects the top-left placement, and otherwise the primary
            // screen is used. A larger Left selects the right-screen placement.
            if (this.Left <= 1920)
            {
                // A taller virtual screen means some monitor area lies above or below the primary
                // screen.
                if (SystemParameters.VirtualScreenHeight > SystemParameters.PrimaryScreenHeight)
                    CenterWindowOnTopLeftScreen();
                else
                    CenterWindowOnLeftScreen();

            } //END if

            else
                CenterWindowOnRightScreen();
        } //END CenterWindow

        /// <summary>
        /// Positions the window using the extra height of the virtual screen. For example, a 1920
        /// by 1080 primary screen with a 2160-high virtual screen and an 800 by 600 window gives
        /// Left 460 and Top 1080 − 600 − 1080 − 540 + 100 = −1040, which places it above the
        /// primary screen's origin.
        /// </summary>
        public void CenterWindowOnTopLeftScreen()
        {
            double screenWidth = SystemParameters.PrimaryScreenWidth;
            double screenHeight = SystemParameters.PrimaryScreenHeight;
            double topHeight = SystemParameters.VirtualScreenHeight;
            double heightDiff = topHeight - screenHeight;

            // Fixed at 1, so the window's own Width and Height are used unscaled.
            double DPIscaleFactor = 1;

            // Updating layout first makes the sizes read below current.
            this.UpdateLayout();
            double windowWidth = this.Width * DPIscaleFactor;
            double windowHeight = this.Height * DPIscaleFactor;

            // Shifts the horizontal centre 100 pixels left. The vertical offset subtracts the
            // extra height plus half of it, then adds 100.
            this.Left = screenWidth / 2 - windowWidth / 2 - 100d;
            this.Top = topHeight / 2 - windowHeight - heightDiff - (heightDiff / 2) + 100d;
            this.UpdateLayout();
        } //END CenterWindowOnTopLeftScreen

        /// <summary>
        /// Centres the window on the primary screen; for example 1920 by 1080 with an 800 by 600
        /// window gives Left 560 and Top 240.
        /// </summary>
        public void CenterWindowOnLeftScreen()
        {
            double screenWidth = SystemParameters.PrimaryScreenWidth;
            double screenHeight = SystemParameters.PrimaryScreenHeight;

            double DPIscaleFactor = 1;

            double windowWidth = this.Width * DPIscaleFactor;
            double windowHeight = this.Height * DPIscaleFactor;

            // Uses Width and Height as set, without the layout update the top-left version does
            // first.
            this.Left = screenWidth / 2 - windowWidth / 2;
            this.Top = screenHeight / 2 - windowHeight / 2;
            this.UpdateLayout();
        } //END CenterWindowOnLeftScreen

        /// <summary>
        /// Moves the window only when the virtual screen width captured at construction is over
        /// 1920; otherwise the position is left unchanged.
        /// </summary>
        public void CenterWindowOnRightScreen()
        {
            double screenWidth = SystemParameters.PrimaryScreenWidth;
            double screenHeight = SystemParameters.PrimaryScreenHeight;

            double windowWidth = this.Width;
            double windowHeight = this.Height;

            // Full_Screen_Width was read once when the window was created, so a later monitor
            // change does not affect this test.
            if (Full_Screen_Width > 1920)
            {
                // With a 1920-wide primary screen and an 800-wide window, Left is 1920 × 2 − 400 =
                // 3440. Top centres the window on the primary screen's height.
                this.Left = screenWidth * 2 - windowWidth / 2;
                this.Top = screenHeight / 2 - windowHeight / 2;
                this.UpdateLayout();

            } //END if
        } //END CenterWindowOnRightScreen

        #endregion
    } //END Pending Parts_Approval
} //END namespace
