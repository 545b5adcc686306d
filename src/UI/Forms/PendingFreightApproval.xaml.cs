/*
 * Lists a distributor's purchases that are waiting on freight approval and lets the user accept,
 * reject or inspect each freight quote. PopulateFreightEstimatesScroller fetches every purchase
 * for the distributor and builds one row per purchase whose status is pending freight. Each row's
 * buttons carry the purchase object in their Tag, so the click handlers read the purchase back
 * from the sender instead of looking it up again. Accepting saves a new estimated ship date and
 * rebuilds the list. Rejecting opens an email composer and changes nothing in the list. The
 * information panel computes totals and cost figures, and its two detail buttons reuse the
 * purchase that the information click stored.
 */
using PurchaseManager.DataStructures;
using PurchaseManager.UI.Helpers;
using PurchaseManager.Utilities;
using StringHelper;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PurchaseManager.UI.Forms
{
    public partial class PendingFreightApproval : Window
    {
        MainWindow _MainWindow = null;
        DistributorCompanyExt _Distributor = null;
        /// <summary>
        /// Holds every purchase returned for the distributor, not just pending ones, so
        /// ApproveAllBtn_Click must apply the status filter again.
        /// </summary>
        List<PurchasesExt> _PendingFreightPurchases = null;
        /// <summary>
        /// Passed straight into the purchase query, and set only in the constructor.
        /// </summary>
        bool showTestPurchases = false;
        /// <summary>
        /// Counts Refresh clicks for the life of this window, and is never reset.
        /// </summary>
        int _RefreshCount = 0;

        /// <summary>
        /// Set only when the purchase list comes back null, and nothing in this class reads it
        /// back.
        /// </summary>
        public string ErrorMessage { get; set; }

        //=============================
        public PendingFreightApproval(MainWindow mw, DistributorCompanyExt distributor)
        {
            InitializeComponent();

            _MainWindow = mw;
            _Distributor = distributor;

            // Test purchases are included only when the current user name equals
            // PDU.Instance.DevUser.
            if (_MainWindow.UserInformation.User_Name == PDU.Instance.DevUser)
                showTestPurchases = true;

            // The information panel starts hidden and appears only after a row's information
            // button is clicked.
            PurchaseInformationStack.Visibility = Visibility.Collapsed;

            // The list is built immediately, so the window opens already populated from the
            // server.
            PopulateFreightEstimatesScroller();
        }
        //=============================
        void PopulateFreightEstimatesScroller()
        {
            // Clearing the old content first means a rebuild, such as after an accept, replaces
            // the rows rather than appending to them.
            FreightEstimatesScroller.Content = null;
            // The distributor's company name selects the purchases, and the test-purchase flag is
            // forwarded as is.
            _PendingFreightPurchases = GALMELIN_Operations.GetPurchaseByCompanyName("Purchases", "Date", _Distributor.Company_Name, showTestPurchases).ToList();
            while (_PendingFreightPurchases == null)
            {
                Utilities.Utilities.ThreadDelay();
                _PendingFreightPurchases = GALMELIN_Operations.GetPurchaseByCompanyName("Purchases", "Date", _Distributor.Company_Name, showTestPurchases).ToList();
            }

            if (_PendingFreightPurchases == null)
            {
                this.ErrorMessage = "GetPurchaseByCompanyName Error. Unable to connect to the Quavivan database server.";
            }
            else
            {
                // This vertical panel collects one horizontal row per pending purchase and becomes
                // the scroller's content once the loop finishes.
                StackPanel spv_temp = new StackPanel() { Orientation = Orientation.Vertical };
                foreach (PurchasesExt purchase in _PendingFreightPurchases)
                {
                    // The comparison ignores case, so "Pending Freight" and "pending freight" both
                    // pass while any other status skips the row.
                    if (purchase.Status.ToUpper() != "PENDING FREIGHT") continue;

                    // Each row copies the width and margin of the matching header button (DateBtn,
                    // ProjectNameBtn, FreightEstBtn, StatustBtn, ApproveBtn, InfoBtn), so columns
                    // line up with the header. Changing a header's size in XAML moves the row
                    // cells too.
                    StackPanel spv_lineitem = new StackPanel() { Orientation = Orientation.Horizontal };

                    // The cells are borderless read-only text boxes with hit testing turned off,
                    // so they display values but can't be focused or edited.
                    TextBox tb1 = new TextBox() {
                        Text = purchase.Date,
                        BorderThickness = new Thickness(0),
                        FontWeight = FontWeights.Normal,
                        Width = DateBtn.Width, Height = 26,
                        Margin = DateBtn.Margin,
                        Background = Brushes.Transparent,
                        VerticalContentAlignment = VerticalAlignment.Center,
                        IsHitTestVisible = false,
                        IsReadOnly = true };
                    spv_lineitem.Children.Add(tb1);

                    TextBox tb2 = new TextBox() {
                        Text = purchase.ProjectName,
                        BorderThickness = new Thickness(0),
                        FontWeight = FontWeights.Normal,
                        Width = ProjectNameBtn.Width,
                        Height = 26,
                        Margin = ProjectNameBtn.Margin,
                        Background = Brushes.Transparent,
                        VerticalContentAlignment = VerticalAlignment.Center,
                        IsHitTestVisible = false,
                        IsReadOnly = true };
                    spv_lineitem.Children.Add(tb2);

                    // The freight column shows FreightFinal formatted as currency through
                    // Numbers.ConvertToCurrencyText.
                    TextBox tb3 = new TextBox() { Text = Numbers.ConvertToCurrencyText(purchase.FreightFinal),
                        BorderThickness = new Thickness(0),
                        FontWeight = FontWeights.Normal,
                        Width = FreightEstBtn.Width,
                        Height = 26,
                        Margin = FreightEstBtn.Margin,
                        Background = Brushes.Transparent,
                        VerticalContentAlignment = VerticalAlignment.Center,
                        IsHitTestVisible = false,
                        IsReadOnly = true };
                    spv_lineitem.Children.Add(tb3);

                    TextBox tb7 = new TextBox() {
                        Text = purchase.Status,
                        BorderThickness = new Thickness(0),
                        FontWeight = FontWeights.Normal,
                        Width = StatustBtn.Width,
                        Height = 26,
                        Margin = StatustBtn.Margin,
                        Background = Brushes.Transparent,
                        VerticalContentAlignment = VerticalAlignment.Center,
                        IsHitTestVisible = false,
                        IsReadOnly = true };
                    spv_lineitem.Children.Add(tb7);

                    // This panel spans the approve column and holds both the accept and the reject
                    // button side by side.
                    StackPanel sp5 = new StackPanel() {
                        Width = ApproveBtn.Width,
                        Orientation = Orientation.Horizontal,
                        Margin = new Thickness(5, 0, 0, 0)
                    };

                    // Tag carries this row's purchase object, which AcceptFreightBtn_Click reads
                    // back to know which purchase to save.
                    Button btn5 = new Button()
                    {
                        Content = "\xE209",
                        FontWeight = FontWeights.Normal,
                        FontFamily = new FontFamily("Segoe MDL2 Assets"),
                        Background = Brushes.Transparent,
                        BorderThickness = new Thickness(0),
                        Margin = new Thickness(0, 0, 0, 0),
                        HorizontalAlignment = HorizontalAlignment.Center, HorizontalContentAlignment = HorizontalAlignment.Center,
                        VerticalContentAlignment = VerticalAlignment.Center, VerticalAlignment = VerticalAlignment.Center,
                        Width = 20, Height = 22,
                        ToolTip = "Accept Freight Quote",
                        Tag = purchase
                    };
                    // The same handler instance serves every row, and only the Tag tells the rows
                    // apart.
                    btn5.Click += AcceptFreightBtn_Click;
                    sp5.Children.Add(btn5);

                    StackPanel sp6 = new StackPanel()
                    { Width = ApproveBtn.Width};

                    // The reject button also carries the purchase in Tag, and its 3-unit left
                    // margin separates it from the accept button.
                    Button btn6 = new Button()
                    {
                        Content = "\xE19E",
                        FontWeight = FontWeights.Normal,
                        FontFamily = new FontFamily("Segoe MDL2 Assets"),
                        Background = Brushes.Transparent,
                        BorderThickness = new Thickness(0),
                        Margin = new Thickness(3, 0, 0, 0),
                        HorizontalAlignment = HorizontalAlignment.Center, HorizontalContentAlignment = HorizontalAlignment.Center,
                        VerticalContentAlignment = VerticalAlignment.Center, VerticalAlignment = VerticalAlignment.Center,
                        Width = 20, Height = 22,
                        ToolTip = "Reject Freight Quote",
                        Tag = purchase
                    };
                    btn6.Click += RejectFreightBtn_Click;
                    // The reject button is added to sp5, the approve-column panel, next to the
                    // accept button.
                    sp5.Children.Add(btn6);
                    spv_lineitem.Children.Add(sp5);

                    StackPanel sp7 = new StackPanel()
                    { Width = InfoBtn.Width };

                    // The information button opens the side panel for this purchase through
                    // InformationBtn_Click.
                    Button btn7 = new Button()
                    {
                        Content = "\xE11B",
                        FontWeight = FontWeights.Normal,
                        FontFamily = new FontFamily("Segoe MDL2 Assets"),
                        Background = Brushes.Transparent,
                        BorderThickness = new Thickness(0),
                        Margin = new Thickness(5, 0, 0, 0),
                        HorizontalAlignment = HorizontalAlignment.Center, HorizontalContentAlignment = HorizontalAlignment.Center,
                        VerticalContentAlignment = VerticalAlignment.Center, VerticalAlignment = VerticalAlignment.Center,
                        Width = 20, Height = 22,
                        Tag = purchase
                    };
                    btn7.Click += InformationBtn_Click;
                    sp7.Children.Add(btn7);
                    spv_lineitem.Children.Add(sp7);

                    // The row turns light blue while the pointer is over it and transparent again
                    // when the pointer leaves.
                    spv_lineitem.MouseEnter += LineItemStack_MouseEnter;
                    spv_lineitem.MouseLeave += LineItemStack_MouseLeave;

                    spv_temp.Children.Add(spv_lineitem);
                }

                // The new panel replaces the scroller content in one assignment, after all rows
                // are built.
                FreightEstimatesScroller.Content = spv_temp;

                // The child count equals the number of pending-freight rows. With zero rows,
                // Approve All is dimmed and disabled, so it can only act when something is listed.
                if (spv_temp.Children.Count == 0)
                {
                    ApproveAllBtn.Opacity = 0.50;
                    ApproveAllBtn.IsEnabled = false;
                }
                else
                {
                    ApproveAllBtn.Opacity = 1.0;
                    ApproveAllBtn.IsEnabled = true;
                }
            }
        }
        //=============================
        private void InformationBtn_Click(object sender, RoutedEventArgs e)
        {
            // The three nested checks make the handler do nothing unless the sender is a Button
            // whose Tag holds a PurchasesExt.
            if (sender is Button)
            {
                if ((sender as Button).Tag != null)
                {
                    if ((sender as Button).Tag is PurchasesExt)
                    {
                        Button btn = sender as Button;
                        PurchasesExt purchase = btn.Tag as PurchasesExt;
                        // Ties the displayed purchase to ApproveEstimateBtn through its Tag, so
                        // that button refers to the same object shown in the panel.
                        ApproveEstimateBtn.Tag = purchase;

                        //populate Parts
                        purchase.Parts = GALMELIN_Operations.GetPurchasesParts("PurchasesParts", purchase.PurchaseID);
                        // Calls again after ThreadDelay until a non-null parts collection comes
                        // back, so later code can count and loop over Parts without null checks.
                        while (purchase.Parts == null)
                        {
                            Utilities.Utilities.ThreadDelay();
                            purchase.Parts = GALMELIN_Operations.GetPurchasesParts("PurchasesParts", purchase.PurchaseID);
                        }
                        // With no parts the details button is hidden. Otherwise its Tag gets the
                        // purchase, and PartsDetailsBtn_Click then relies on the Parts loaded
                        // here.
                        if (purchase.Parts.Count() == 0) PartsDetailsBtn.Visibility = Visibility.Collapsed;
                        else
                        {
                            PartsDetailsBtn.Visibility = Visibility.Visible;
                            PartsDetailsBtn.Tag = purchase;
                        }

                        PurchaseInformationStack.Visibility = Visibility.Visible;
                        ProjectNameTb.Text = purchase.ProjectName;
                        PurchaseIDTb.Text = purchase.PurchaseID;
                        // Detail is read as it is already held on the purchase object, because
                        // this handler does not load it.
                        DesignTabsQtyTb.Text = purchase.Detail.Count().ToString();

                        //get days datepart for current estshipdate minus orderdate
                        //apply to new date
                        DateTime currDate = GALMELIN_Operations.GetSQLServerTime();
                        // Both dates are parsed with en-US rules, so stored strings are read month
                        // first. A string that doesn't parse throws a FormatException here.
                        DateTime orderDate = DateTime.Parse(purchase.Date, CultureInfo.GetCultureInfo("en-us"));
                        DateTime estShipdate = DateTime.Parse(purchase.ProjectEstShipDate, CultureInfo.GetCultureInfo("en-us"));
                        // The ship date keeps the same gap from the order date, measured by
                        // GetDateDiff, but starts from the server's current time.
                        int daysDiff = Utilities.Utilities.GetDateDiff(orderDate, estShipdate);
                        // For example, if GetDateDiff gives 14, the new estimated ship date is 14
                        // days after the server time returned above.
                        DateTime newEstShipDate = currDate.AddDays(daysDiff);

                        // Dates are built as month/day/year without zero padding, so month 6, day
                        // 4 gives "6/4/" followed by the year, which matches the en-US parsing
                        // used above.
                        string currentdateString = string.Format("{0}/{1}/{2}", currDate.Month, currDate.Day, currDate.Year);
                        string newEstShipDateString = string.Format("{0}/{1}/{2}", newEstShipDate.Month, newEstShipDate.Day, newEstShipDate.Year);

                        NewDateTb.Text = currentdateString;
                        NewEstShipDateTb.Text = newEstShipDateString;

                        // Like the parts button, the design-tab details button is hidden when
                        // there are no detail rows, and otherwise carries the purchase in its Tag.
                        if (purchase.Detail.Count == 0) DesignTabDetailsBtn.Visibility = Visibility.Collapsed;
                        else
                        {
                            DesignTabDetailsBtn.Visibility = Visibility.Visible;
                            DesignTabDetailsBtn.Tag = purchase;
                        }

                        DesignTabsTotalTb.Text = Numbers.ConvertToCurrencyText(purchase.DesignTabsTotal);
                        // The cost total is the sum of each detail's price after its percent
                        // discount.
                        double designCostTotal = 0;
                        foreach (PurchasesDetailExt purchaseDetail in purchase.Detail)
                        {
                            double discountDouble = 1 - ((Convert.ToDouble(purchaseDetail.Discount.Replace("%", ""))) / 100);
                            designCostTotal += (purchaseDetail.Price * discountDouble);
                        }
                        DesignTabsCostTotalTb.Text = Numbers.ConvertToCurrencyText(designCostTotal);

                        PartsQtyTb.Text = purchase.Parts.Count.ToString();
                        PartsTotalTb.Text = Numbers.ConvertToCurrencyText(purchase.PartsTotal);
                        double partsCostTotal = 0;
                        // Parts use the same discount rule, but start from MSRP parsed from text.
                        // For example, MSRP "200" with discount "15%" adds 200 × 0.85 = 170.
                        foreach (PurchasesPartsExt purchasePart in purchase.Parts)
                        {
                            double discountDouble = 1 - ((Convert.ToDouble(purchasePart.Discount.Replace("%", ""))) / 100);
                            partsCostTotal += (Convert.ToDouble(purchasePart.MSRP) * discountDouble);
                        }
                        PartsCostTotalTb.Text = Numbers.ConvertToCurrencyText(partsCostTotal);

                        //Get Shipping Path
                        purchase.DeliveryData = GALMELIN_Operations.GetDeliveryDataByPurchaseID("PurchasesDelivery", purchase.PurchaseID);

                        // With a delivery city the path text shows a fixed origin followed by
                        // city, state and country. Otherwise the path is left blank.
                        if (purchase.DeliveryData.DeliveryCity != string.Empty)
                        {
                            ShipPathTb.Text = string.Format("Grants Pass, OR USA  >  {0}, {1} {2}",
                                                            purchase.DeliveryData.DeliveryCity, purchase.DeliveryData.DeliveryState, purchase.DeliveryData.DeliveryCountry);
                        }
                        else
                            ShipPathTb.Text = string.Empty;

                        FreightFinalTb.Text = Numbers.ConvertToCurrencyText(purchase.FreightFinal);

                        //overall
                        double projTotalWithShipping = purchase.DesignTabsTotal + purchase.PartsTotal + purchase.FreightFinal;
                        // The selling total is design tabs plus parts plus final freight, and the
                        // cost line adds freight to the two discounted totals.
                        ProjectTotalWithShippingTb.Text = Numbers.ConvertToCurrencyText(projTotalWithShipping);
                        ProjectCostTotalWithShippingTb.Text = Numbers.ConvertToCurrencyText(designCostTotal + partsCostTotal + purchase.FreightFinal);

                        // Since FreightFinal appears on both sides, this compares PurchaseTotal
                        // against DesignTabsTotal plus PartsTotal with exact double equality. Any
                        // difference at all turns the total red.
                        if (purchase.PurchaseTotal + purchase.FreightFinal != projTotalWithShipping) ProjectTotalWithShippingTb.Foreground = Brushes.Red;
                        else ProjectTotalWithShippingTb.Foreground = Brushes.Black;
                    }
                }
            }
        }
        //=============================
        private void LineItemStack_MouseLeave(object sender, MouseEventArgs e)
        {
            // Resets the row highlight set by LineItemStack_MouseEnter. Senders that aren't stack
            // panels are ignored.
            if (sender is StackPanel)
            {
                StackPanel sp = sender as StackPanel;
                sp.Background = Brushes.Transparent;
            }
        }
        //=============================
        private void LineItemStack_MouseEnter(object sender, MouseEventArgs e)
        {
            // Highlights the row under the pointer.
            if (sender is StackPanel)
            {
                StackPanel sp = sender as StackPanel;
                sp.Background = Brushes.LightBlue;
            }
        }
        //=============================
        private void AcceptFreightBtn_Click(object sender, RoutedEventArgs e)
        {
            // Uses the same sender and Tag guards as the information handler, so a button without
            // a purchase does nothing.
            if (sender is Button)
            {
                if ((sender as Button).Tag != null)
                {
                    if ((sender as Button).Tag is PurchasesExt)
                    {
                        Button btn = sender as Button;
                        PurchasesExt purchase = btn.Tag as PurchasesExt;

                        // The new ship date is computed exactly as in InformationBtn_Click, so the
                        // date in the prompt matches the one shown in the panel.
                        DateTime currDate = GALMELIN_Operations.GetSQLServerTime();
                        DateTime orderDate = DateTime.Parse(purchase.Date, CultureInfo.GetCultureInfo("en-us"));
                        DateTime estShipdate = DateTime.Parse(purchase.ProjectEstShipDate, CultureInfo.GetCultureInfo("en-us"));
                        int daysDiff = Utilities.Utilities.GetDateDiff(orderDate, estShipdate);
                        DateTime newEstShipDate = currDate.AddDays(daysDiff);

                        string currentdateString = string.Format("{0}/{1}/{2}", currDate.Month, currDate.Day, currDate.Year);
                        string newEstShipDateString = string.Format("{0}/{1}/{2}", newEstShipDate.Month, newEstShipDate.Day, newEstShipDate.Year);

                        // The prompt shows both the freight amount and the new ship date, and
                        // nothing is saved unless the user answers Yes.
                        string msg = string.Format("Accept the Freight Estimate of {0} and\nchange the Est. Ship Date to {1}?",
                                               Numbers.ConvertToCurrencyText(purchase.FreightFinal), newEstShipDateString);
                        MessageBoxResult result = MessageBox.Show(msg, "Accept Freight Estimate", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (result == MessageBoxResult.Yes)
                        {
                            // The new date is written onto the in-memory purchase before saving,
                            // and it stays there even if the save fails.
                            purchase.ProjectEstShipDate = newEstShipDateString;
                            // On success the list is rebuilt from the server, so the accepted
                            // purchase drops out if its status no longer reads pending freight,
                            // and the information panel is hidden.
                            bool success = GALMELIN_Operations.AcceptFinalFreightForPurchase(_MainWindow, purchase, true, "Purchases");
                            if (success)
                            {
                                PopulateFreightEstimatesScroller();
                                PurchaseInformationStack.Visibility = Visibility.Collapsed;
                            }
                            else
                            {
                                // A failed save is reported in a dialog and then the whole window
                                // closes.
                                MessageBox.Show("Unable to connect to the Quavivan Server. Please try again later.",
                                           "Operation Cancelled", MessageBoxButton.OK, MessageBoxImage.Stop);
                                this.Close();
                            }
                        }
                    }
                }
            }
        }
        //=============================
        private void ApproveAllBtn_Click(object sender, RoutedEventArgs e)
        {
            //refresh all and change their estshipdate returning the same amount of days difference as their order date when they were created
            string msg = string.Format("Accept all Freight Estimates?");
            // A single Yes confirms every pending purchase at once, with no per-purchase prompt.
            MessageBoxResult result = MessageBox.Show(msg, "Accept All", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                // Iterates the list fetched at the last populate, not fresh server data, so
                // purchases that arrived since the last refresh are not included.
                foreach (PurchasesExt purchase in _PendingFreightPurchases)
                {
                    // Skips non-pending purchases, because the cached list holds every status.
                    if (purchase.Status.ToUpper() != "PENDING FREIGHT") continue;

                    // Server time is fetched again for each purchase, and each ship date keeps its
                    // own order-to-ship gap.
                    DateTime currDate = GALMELIN_Operations.GetSQLServerTime();
                    DateTime orderDate = DateTime.Parse(purchase.Date, CultureInfo.GetCultureInfo("en-us"));
                    DateTime estShipdate = DateTime.Parse(purchase.ProjectEstShipDate, CultureInfo.GetCultureInfo("en-us"));
                    int daysDiff = Utilities.Utilities.GetDateDiff(orderDate, estShipdate);
                    DateTime newEstShipDate = currDate.AddDays(daysDiff);

                    string currentdateString = string.Format("{0}/{1}/{2}", currDate.Month, currDate.Day, currDate.Year);
                    string newEstShipDateString = string.Format("{0}/{1}/{2}", newEstShipDate.Month, newEstShipDate.Day, newEstShipDate.Year);

                    // As with a single accept, the in-memory purchase gets the new ship date
                    // before the save call.
                    purchase.ProjectEstShipDate = newEstShipDateString;

                    // The result of each save is not checked, so the loop goes on through every
                    // pending purchase either way.
                    GALMELIN_Operations.AcceptFinalFreightForPurchase(_MainWindow, purchase, true, "Purchases");
                }
                // The panel is hidden and the list rebuilt once, after all saves have been
                // attempted.
                PurchaseInformationStack.Visibility = Visibility.Collapsed;
                PopulateFreightEstimatesScroller();
            }
        }
        //=============================
        private void RejectFreightBtn_Click(object sender, RoutedEventArgs e)
        {
            // Rejection sends no update to the server here. It only prepares an email and shows
            // the composer.
            if (sender is Button)
            {
                if ((sender as Button).Tag != null)
                {
                    if ((sender as Button).Tag is PurchasesExt)
                    {
                        Button btn = sender as Button;
                        PurchasesExt purchase = btn.Tag as PurchasesExt;

                        string msg = string.Format("Reject the Freight Estimate of {0}?", Numbers.ConvertToCurrencyText(purchase.FreightFinal));
                        MessageBoxResult result = MessageBox.Show(msg, "Reject Freight Estimate", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (result == MessageBoxResult.Yes)
                        { 
                            // create email data for SHP to rejection Freight rejection
                            EmailData emailData = new EmailData()
                            {
                                ToList = new List<(string, string)>()
                                {
                                    (_MainWindow.NS.SHP2Name, _MainWindow.NS.SHP2Email)
                                },
                                CCList = new List<(string, string)>()
                                {
                                    (purchase.ContactName, purchase.ContactEmail)
                                },
                                Subject = "Freight Quote Rejected",
                            };

                            // The email goes to the SHP2 name and address held on the main
                            // window's NS, with the purchase's contact copied. The composer is
                            // modal, and the list is not refreshed afterwards.
                            EmailComposer ec = new EmailComposer(_MainWindow, purchase, emailData, false);
                            ec.ShowDialog();
                        }
                    }

                }
            }
        }
        //=============================
        private void RefreshBtn_Click(object sender, RoutedEventArgs e)
        {
            // Each refresh hides the information panel, because the rebuilt rows may no longer
            // include the purchase it shows.
            PurchaseInformationStack.Visibility = Visibility.Collapsed;

            _RefreshCount++;
            // Clicks 1 through 9 rebuild the list. On the tenth click the count reaches 10, and
            // the button is dimmed and disabled for the rest of this window's life.
            if (_RefreshCount < 10)
            {
                PopulateFreightEstimatesScroller();
            }
            else
            {
                this.RefreshBtn.IsEnabled = false;
                this.RefreshBtn.Opacity = 0.50;
            }
        }
        //=============================
        private void CloseClearPurchaseInformationStack()
        {
            // Only hides the panel. The fields keep their last values until the next information
            // click overwrites them.
            PurchaseInformationStack.Visibility = Visibility.Collapsed;
        }
        //=============================
        private void ClosePurchaseDetailsBtn_Click(object sender, RoutedEventArgs e)
        {
            // Shares the hide logic with CloseClearPurchaseInformationStack.
            this.CloseClearPurchaseInformationStack();
        }
        //=============================
        private void DesignTabDetailsBtn_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the parts handler, this one reloads the detail rows from the server on every
            // click and replaces purchase.Detail.
            if (sender is Button)
            {
                if ((sender as Button).Tag != null)
                {
                    if ((sender as Button).Tag is PurchasesExt)
                    {
                        Button btn = sender as Button;
                        PurchasesExt purchase = btn.Tag as PurchasesExt;

                        // The three flags are passed unchanged. The call repeats after ThreadDelay
                        // until it returns a non-null list.
                        purchase.Detail = GALMELIN_Operations.GetPurchasesDetails("PurchasesDetail", purchase.PurchaseID, true, true, false);
                        while (purchase.Detail == null)
                        {
                            Utilities.Utilities.ThreadDelay();
                            purchase.Detail = GALMELIN_Operations.GetPurchasesDetails("PurchasesDetail", purchase.PurchaseID, true, true, false);
                        }

                        string sLine = string.Empty;

                        // Lines are numbered from 1 in the format "n   (qty) - part number -
                        // description", one per row. For example, the second item with qty 3 reads
                        // "2   (3) - …".
                        int count = 1;
                        foreach (PurchasesDetailExt detailItem in purchase.Detail)
                        {
                            sLine += string.Format("{0}   ({1}) - {2} - {3}\n", count, detailItem.Qty, detailItem.PartNumber, detailItem.Description);
                            count++;
                        }

                        // The fixed font keeps the numbered columns aligned, and the box opens
                        // modally at 800 by 400.
                        Brush brush = GraphicsHelper.Converter.GetBrushFromHexString("#FFEBEBEB");
                        ScrollerMsgBox smb = new ScrollerMsgBox("DesignTab Information", sLine, "Courier New", brush, 800, 400);
                        smb.ShowDialog();
                    }
                }
            }
        }
        //=============================
        private void PartsDetailsBtn_Click(object sender, RoutedEventArgs e)
        {
            // Reads purchase.Parts as loaded by InformationBtn_Click. This button's Tag is only
            // set there, after Parts has been populated.
            if (sender is Button)
            {
                if ((sender as Button).Tag != null)
                {
                    if ((sender as Button).Tag is PurchasesExt)
                    {
                        Button btn = sender as Button;
                        PurchasesExt purchase = btn.Tag as PurchasesExt;

                        string sLine = string.Empty;

                        int count = 1;
                        // Builds the same numbered line format as the design-tab list, without
                        // calling the server again.
                        foreach (PurchasesPartsExt detailItem in purchase.Parts)
                        {
                            sLine += string.Format("{0}   ({1}) - {2} - {3}\n", count, detailItem.Qty, detailItem.PartNumber, detailItem.Description);
                            count++;
                        }

                        Brush brush = GraphicsHelper.Converter.GetBrushFromHexString("#FFEBEBEB");
                        ScrollerMsgBox smb = new ScrollerMsgBox("Parts Information", sLine, "Courier New", brush, 800, 400);
                        smb.ShowDialog();
                    }
                }
            }
        }
        //=============================
    }
}
