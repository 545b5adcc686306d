/*
 * Partial-class event handlers for the freight quote window. The freight button reads the order
 * amount, loads the surcharge table into the main window when it is empty, raises the amount by
 * the surcharge percentage and passes the result to FreightCalculation. The paging buttons and the
 * lines combo share _PageNumber, _PageSize and _RecordCount, and each page change goes through
 * RequestSearch. Each line-item quantity, price and discount box carries a List<TextBox> of its
 * row in Tag; editing one rewrites the row's discounted total and then calls CalcOrderAmountTb.
 * Other handlers open the list editor, export a PDF and build the clickable card for a design tab.
 */
using GraphicsHelper;
using PurchaseManager.DataStructures;
using PurchaseManager.UI.Editors;
using PurchaseManager.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using static PurchaseManager.DataStructures.PDU;

namespace PurchaseManager.UI.Forms
{
    /// <summary>
    /// Interaction logic for FreightQuoteWindow.xaml
    /// </summary>
    public partial class FreightQuoteWindow : Window
    {
        /// <summary>
        /// Turns the text in OrderAmountTb into an escalated order amount. The escalation uses
        /// SurchargePercentage from _MainWindow.SurchargeInformation, which is fetched first if the
        /// table is empty. Any exception in the try block ends up in the silent catch, so the
        /// result passed on can be 0.
        /// </summary>
        private void CalcFreightBtn_Click(object sender, RoutedEventArgs e)
        {
            // Set to true here, so the amount-only branch below is the one that runs.
            bool UseAmountOnly = true;
            double orderAmount = 0;
            double adjustedOrderAmount = 0;

            // Get Order Escalator Information

            // Get the current prices and scrub it for currency format if needed
            try
            {
                // Text containing "$" goes through the currency parser; the else branch below uses
                // double.TryParse. The surcharge steps in both branches are the same.
                if (OrderAmountTb.Text.Contains("$"))
                {
                    orderAmount = StringUtilities.GetDoubleFromCurrency(OrderAmountTb.Text);

                    // SurchargeInformation must already be non-null here, because reading Count on
                    // null throws and the catch then leaves adjustedOrderAmount at 0.
                    if (_MainWindow.SurchargeInformation.Count == 0)
                    {
                        _MainWindow.SurchargeInformation =
                            GALMELIN_Quavivan.GetSurchargeInformation(PDU.Instance.PlayDesignerApplicationTableName);
                        WaitBorder.Visibility = Visibility.Visible;
                        // Escalator not obtained, it is running async, wait
                        Thread.Sleep(15);
                        // Invoke from the UI thread runs this delegate synchronously. The loop
                        // re-requests the table until it is no longer null, and only then hides
                        // WaitBorder.
                        this.Dispatcher.Invoke(() =>
                        {
                            while (_MainWindow.SurchargeInformation == null)
                            {
                                Utilities.Utilities.ThreadDelay();
                                _MainWindow.SurchargeInformation =
                                    GALMELIN_Quavivan.GetSurchargeInformation(PDU.Instance.PlayDesignerApplicationTableName);
                            }
                            WaitBorder.Visibility = Visibility.Collapsed;
                        }, DispatcherPriority.ContextIdle);
                    }

                    // Each indexer lookup throws if its key is absent, which skips the arithmetic
                    // and lands in the catch.
                    string surchargeStartDate = _MainWindow.SurchargeInformation["SurchargeStartDate"].Value;
                    string surchargeEndDate = _MainWindow.SurchargeInformation["SurchargeEndDate"].Value;
                    string surchargePercentage = _MainWindow.SurchargeInformation["SurchargePercentage"].Value;
                    string surchargeQuotePercentage = _MainWindow.SurchargeInformation["SurchargeQuotePercentage"].Value;
                    string surchargePMStartDate = _MainWindow.SurchargeInformation["SurchargePMStartDate"].Value;
                    string surchargePMEndDate = _MainWindow.SurchargeInformation["SurchargePMEndDate"].Value;

                    double pcentValue;
                    // An unparseable or empty percentage leaves pcentValue at 0, so the adjusted
                    // amount equals the order amount.
                    double.TryParse(surchargePercentage, out pcentValue);
                    double escalatorValue = pcentValue / 100;

                    // The percentage is a whole-number percent. For example, an order of 1000 with
                    // "5" gives escalatorValue 0.05, escalatorAmount 50 and adjustedOrderAmount
                    // 1050.
                    double escalatorAmount = orderAmount * escalatorValue;
                    adjustedOrderAmount = (orderAmount + escalatorAmount);
                }
                else
                {
                    // If the plain text does not parse, orderAmount stays 0, and so does the
                    // escalated amount.
                    double.TryParse(OrderAmountTb.Text, out orderAmount);

                    // Same fetch-and-wait sequence as in the currency branch.
                    if (_MainWindow.SurchargeInformation.Count == 0)
                    {
                        _MainWindow.SurchargeInformation =
                            GALMELIN_Quavivan.GetSurchargeInformation(PDU.Instance.PlayDesignerApplicationTableName);
                        WaitBorder.Visibility = Visibility.Visible;
                        // Escalator not obtained, it is running async, wait
                        Thread.Sleep(15);
                        this.Dispatcher.Invoke(() =>
                        {
                            while (_MainWindow.SurchargeInformation == null)
                            {
                                Utilities.Utilities.ThreadDelay();
                                _MainWindow.SurchargeInformation =
                                    GALMELIN_Quavivan.GetSurchargeInformation(PDU.Instance.PlayDesignerApplicationTableName);
                            }
                            WaitBorder.Visibility = Visibility.Collapsed;
                        }, DispatcherPriority.ContextIdle);
                    }

                    string surchargeStartDate = _MainWindow.SurchargeInformation["SurchargeStartDate"].Value;
                    string surchargeEndDate = _MainWindow.SurchargeInformation["SurchargeEndDate"].Value;
                    string surchargePercentage = _MainWindow.SurchargeInformation["SurchargePercentage"].Value;
                    string surchargeQuotePercentage = _MainWindow.SurchargeInformation["SurchargeQuotePercentage"].Value;
                    string surchargePMStartDate = _MainWindow.SurchargeInformation["SurchargePMStartDate"].Value;
                    string surchargePMEndDate = _MainWindow.SurchargeInformation["SurchargePMEndDate"].Value;

                    double pcentValue;
                    double.TryParse(surchargePercentage, out pcentValue);
                    double escalatorValue = pcentValue / 100;

                    double escalatorAmount = orderAmount * escalatorValue;
                    adjustedOrderAmount = (orderAmount + escalatorAmount);
                }


            }
            catch
            {
                // Errors are swallowed; the only signal is a short beep when DebugBeep is on.
                if (PDU.Instance.DebugBeep) Console.Beep(800, 39);
            }

            // With UseAmountOnly set, the escalated amount goes to FreightCalculation and the
            // handler returns at once.
            if (UseAmountOnly)
            {
                FreightCalculation(adjustedOrderAmount);
                return;
            }
            else
            {

                string abbrev = CompanyAbbrevTb.Text;
                string acct = AccountNumTb.Text;
                string territory = StateTerritoryTb.Text;

                if (orderAmount != 0 && territory != string.Empty)
                {
                    double maxOrderAmounts = 0;
                    string pkg = string.Empty;

                    if (orderAmount > 0 && (abbrev != string.Empty || acct != string.Empty))
                    {
                        maxOrderAmounts = GetItemsWithFreightOverrides(0, 0, maxOrderAmounts,
                            abbrev, acct, territory).Item3;

                        FreightQuote fqData =
                            new FreightQuote(_MainWindow, orderAmount, 0, 0, maxOrderAmounts,
                                abbrev, acct, territory);

                        FQAmountTb.Text = !fqData.Result.Contains("$") && !fqData.Result.Contains("Call") && fqData.Result != string.Empty ?
                            (fqData.Result) : fqData.Result.Contains("$") ?
                            fqData.Result.Replace("$", "").Trim().Replace(",", "").Trim() : "";
                        if (FQAmountTb.Text == string.Empty)
                            FQAmountTb.Text = "Call";

                        if (fqData.Group != string.Empty && FQAmountTb.Text != string.Empty && FQAmountTb.Text != "Call")
                        {
                            pkg = (!fqData.Amount.Contains("$") && !fqData.Amount.Contains("---")) ?
                                StringUtilities.ConvertToCurrencyText(Convert.ToDouble(fqData.Amount)) : fqData.Amount;

                            string trueFR = string.Empty;
                        }

                        if (FQAmountTb.Text == "Call")
                        {
                            FQAmountTb.Text = "0";
                        }

                        // Provide summary tootltip
                        pkg = (fqData.Amount != string.Empty && !fqData.Amount.Contains("$") && !fqData.Amount.Contains("---")) ?
                            StringUtilities.ConvertToCurrencyText(Convert.ToDouble(fqData.Amount)) : fqData.Amount;

                        CalcFreightBtn.ToolTip = _MainWindow.UserInformation.UserClass == "Quavivan" ?
                            string.Format("Shipping estimate based on the retail total: {0} - {1} [{2}] > {3}",
                                StringUtilities.ConvertToCurrencyText(fqData.RetailTotal), fqData.Group, pkg,
                                    StringUtilities.ConvertToCurrencyText(Convert.ToDouble(FQAmountTb.Text))) : "Calculate Feight";

                        FQAmountTb.Text = FQAmountTb.Text != "0" ? Convert.ToDouble(FQAmountTb.Text).ToString() : "Call";

                    }
                }
                else
                {
                    FQAmountTb.Text = string.Empty;
                    FQAmountTb.ToolTip = null;

                    CalcFreightBtn.ToolTip =
                        _MainWindow.UserInformation.UserClass == "Quavivan" ?
                            string.Format("The Freight Quote is based on the\nOrder Amount and the State / Territory")
                            : "Calculate Feight";
                }
            }
        }

        /// <summary>
        /// Shared right-click handler that any ComboBox can use. After a Yes answer it clears that
        /// box's selection.
        /// </summary>
        private void Cb_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is ComboBox)
            {
                ComboBox cbSender = sender as ComboBox;

                string msg = string.Format($"Clear selection?");

                MessageBoxResult messageBoxResult = MessageBox.Show(msg, "Clear ComboBox", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (messageBoxResult == MessageBoxResult.Yes)
                {
                    // An index of -1 leaves the ComboBox with nothing selected.
                    cbSender.SelectedIndex = -1;
                }
            }
        }

        private void RefreshBtn_Click(object sender, RoutedEventArgs e)
        {
            PopulateFreightQuoteDatabase(1);
        }

        private void LinesCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The selected item's content sets the page size and restarts at page 1. When there
            // are no records yet, the combo is forced back to index 1. Setting the same index
            // again raises no further SelectionChanged, so this does not loop.
            if (sender is ComboBox && _RecordCount > 0)
            {
                ComboBox cb = sender as ComboBox;
                // Assumes the items are ComboBoxItem with numeric content. Content that does not
                // parse leaves the page size at 0.
                string linesText = (cb.Items[cb.SelectedIndex] as ComboBoxItem).Content.ToString();
                int number = 0;
                Int32.TryParse(linesText, out number);
                _PageSize = number;

                RequestSearch(1);
            }
            else
                LinesCb.SelectedIndex = 1;
        }

        private void FirstBtn_Click(object sender, RoutedEventArgs e)
        {
            // Skips the search when already on page 1.
            if (_PageNumber != 1)
            {
                _PageNumber = 1;

                RequestSearch(_PageNumber);
            }
        }

        private void PrevBtn_Click(object sender, RoutedEventArgs e)
        {
            // Keeps _PageNumber from dropping below 1.
            if (_PageNumber - 1 >= 1)
            {
                --_PageNumber;

                RequestSearch(_PageNumber);
            }
        }

        private void NextBtn_Click(object sender, RoutedEventArgs e)
        {
            // Moves forward one page while within the computed page count. Otherwise it defers to
            // LastEntry, which recomputes the count in double arithmetic.
            double totalPages = Math.Ceiling(Convert.ToDouble(_RecordCount / _PageSize));

            if (_PageNumber + 1 <= Convert.ToInt32(totalPages))
            {
                ++_PageNumber;

                RequestSearch(_PageNumber);
            }
            else LastEntry();
        }

        /// <summary>
        /// Jumps to the final page. For example, 45 records at 20 lines gives 2.25, rounded up to
        /// page 3. A page size of 0 makes the division infinite or NaN, and Convert.ToInt32 then
        /// throws OverflowException.
        /// </summary>
        void LastEntry()
        {
            double rec = Convert.ToDouble(_RecordCount);
            double lns = Convert.ToDouble(_PageSize);

            double divval = rec / lns;
            double totalPages = Math.Ceiling(divval);
            if (totalPages < divval) totalPages += 1;

            // No search is issued when the final page is already shown.
            if (_PageNumber != Convert.ToInt32(totalPages))
            {
                _PageNumber = Convert.ToInt32(totalPages);

                RequestSearch(_PageNumber);
            }
        }

        private void LastBtn_Click(object sender, RoutedEventArgs e)
        {
            LastEntry();
        }


        private void QtyTb_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The row's boxes sit in Tag as a list read by index: 0 quantity, 1 price, 2 discount
            // percent, 3 and 4 the totals. A list shorter than five throws
            // ArgumentOutOfRangeException, and nothing here catches it.
            if (sender is TextBox && (sender as TextBox).Tag != null)
            {
                TextBox qtyTb = sender as TextBox;

                if (qtyTb.Tag is List<TextBox>)
                {
                    List<TextBox> values = qtyTb.Tag as List<TextBox>;

                    TextBox priceTb = values[1];
                    TextBox discountTb = values[2];
                    TextBox totalTb = values[3];
                    TextBox taxabletotalTb = values[4];

                    double qty;
                    Double.TryParse(qtyTb.Text.Trim(), out qty);
                    double cost;
                    Double.TryParse(priceTb.Text.Trim(), out cost);
                    double discountPer;
                    Double.TryParse(discountTb.Text.Trim(), out discountPer);

                    // Discount is a percent off. For example, quantity 2, price 50 and discount 10
                    // give 2 * 50 * 0.9 = 90. Any box that fails to parse counts as 0, so an empty
                    // discount means full price and an empty quantity gives 0.
                    double total = cost * qty * ((100 - discountPer) / 100);
                    taxabletotalTb.Text = total.ToString();

                    // Called after every row change, once the row total has been written.
                    CalcOrderAmountTb();
                }

            }
        }

        private void PriceTb_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Same Tag contract and index layout as the quantity handler.
            if (sender is TextBox && (sender as TextBox).Tag != null)
            {
                TextBox priceTb = sender as TextBox;

                if (priceTb.Tag is List<TextBox>)
                {
                    List<TextBox> values = priceTb.Tag as List<TextBox>;

                    // The price handler writes qty × price, less the discount, to index 4.
                    // That is the same box the qty handler fills with the discounted value.
                    TextBox qtyTb = values[0];
                    TextBox discountTb = values[2];
                    TextBox totalTb = values[4];

                    double qty;
                    // Unparseable text becomes 0, as in the quantity handler.
                    Double.TryParse(qtyTb.Text.Trim(), out qty);
                    double cost;
                    Double.TryParse(priceTb.Text.Trim(), out cost);
                    double discountPer;
                    Double.TryParse(discountTb.Text.Trim(), out discountPer);
                    double total = cost * qty * ((100 - discountPer) / 100);
                    totalTb.Text = total.ToString();

                    CalcOrderAmountTb();
                }
            }
        }

        private void DiscountTb_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is TextBox && (sender as TextBox).Tag != null)
            {
                TextBox priceTb = sender as TextBox;

                if (priceTb.Tag is List<TextBox>)
                {
                    List<TextBox> values = priceTb.Tag as List<TextBox>;

                    // In this handler the sender holds the discount percent and values[1] holds
                    // the unit price. The formula therefore matches the other two handlers and
                    // writes its result to index 4.
                    TextBox qtyTb = values[0];
                    TextBox discountTb = values[1];
                    TextBox taxableTotalTb = values[3];
                    TextBox totalTb = values[4];

                    double qty;
                    Double.TryParse(qtyTb.Text.Trim(), out qty);
                    double cost;
                    Double.TryParse(discountTb.Text.Trim(), out cost);
                    double discountPer;
                    Double.TryParse(priceTb.Text.Trim(), out discountPer);

                    double total = cost * qty * ((100 - discountPer) / 100);
                    totalTb.Text = total.ToString();

                    CalcOrderAmountTb();
                }
            }
        }

        private void EditCarriersBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is Button)
                {
                    Button btn = sender as Button;
                    if (btn.Tag != null)
                    {
                        // The button's Tag text is the list type handed to the editor window, so
                        // one handler serves any button tagged this way.
                        string type = btn.Tag.ToString();

                        EditListTypeWindow elt = new EditListTypeWindow(_MainWindow, type);
                        // ShowDialog blocks until the editor closes, so the repopulation below
                        // sees its changes.
                        elt.ShowDialog();

                        PopulateShippingCoCb();
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures only reach the console; the window stays open.
                Console.WriteLine(ex.Message);
            }
        }

        private void FQPDFBtn_Click(object sender, RoutedEventArgs e)
        {
            // A null record means nothing is exported.
            FreightQuoteRecordExt frqRecord = CreateFreightQuoteRecord();
            if (frqRecord != null)
            {
                double freightAmt = 0;
                // "$" and "," are stripped before parsing, so "$1,234.50" becomes 1234.5. Text
                // that still fails to parse exports a freight amount of 0.
                Double.TryParse(FinalFreightTb.Text.Trim().Replace("$", "").Replace(",", ""), out freightAmt);
                PDFFunctions.CreateLegacyFRPDF(_MainWindow, _Distributor, frqRecord, freightAmt);
            }
        }

        /// <summary>
        /// Builds one card for a design tab and appends it to DesignTabImagesWp. The card holds the
        /// thumbnail, a components button, a remove button and a stacked list of labelled values.
        /// The Border's Tag ends up holding a DesignTabData built from the same values.
        /// </summary>
        private void CreateDesignTabVisual(DesignTabInformation DesigntabData)
        {
            string cacheTag = string.Format("{0}|{1}", DesigntabData.StructureName,
                DesigntabData.StructureNumber);

            // The counts object receives the tab's current price, and that value is later read
            // back into CurrentPrice. The price shown on the card is therefore the one passed in.
            DesigntabData.DT_Counts = GetDesignTabCounts(DesigntabData);
            DesigntabData.DT_Counts.CurrentRetailPrice = DesigntabData.CurrentPrice;

            DesigntabData.StructureImage.Source = Converter.ByteToImage(DesigntabData.ByteArray);
            System.Windows.Media.RenderOptions.SetBitmapScalingMode(DesigntabData.StructureImage, System.Windows.Media.BitmapScalingMode.HighQuality);

            // The Tag set here is replaced by TagData at the end of the method.
            Border crd = new Border()
            {
                Margin = new Thickness(5, 5, 0, 5),
                Background = Converter.GetBrushFromHexString("#FF777777"),
                Tag = DesigntabData.StructureNumber
            };

            StackPanel sp = new StackPanel()
            {
                Orientation = Orientation.Vertical,
                Background = Converter.GetBrushFromHexString("#FF999999")
            };

            // The grid carries the full DesigntabData so handlers on its children can reach it.
            Grid fadeGrid = new Grid()
            {
                Tag = DesigntabData,
            };

            Image img = new Image()
            {
                Source = DesigntabData.StructureImage.Source,
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top,
                Width = 200,
                Height = 140,
                Tag = DesigntabData.StructureNumber
            };
            fadeGrid.Children.Add(img);

            // ComponentsBtn_Click gets the design tab through this button's Tag.
            Button componentsBtn = new Button() // Components AKA EditDT
            {
                Content = "\uE700",
                FontSize = 12,
                FontFamily = new FontFamily("Segoe MDL2 Assets"),
                FontWeight = FontWeights.Normal,
                Background = Brushes.Transparent,
                BorderThickness = new Thickness(0),
                Margin = new Thickness(0, 0, 20, 0),
                HorizontalContentAlignment = HorizontalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Top,
                Width = 20,
                Height = 22,
                Tag = DesigntabData,
            };
            componentsBtn.Click += ComponentsBtn_Click;
            fadeGrid.Children.Add(componentsBtn);

            Button removeBtn = new Button() // Remove from list
            {
                Content = "\uE106",
                FontSize = 12,
                FontFamily = new FontFamily("Segoe MDL2 Assets"),
                FontWeight = FontWeights.Normal,
                Background = Brushes.Transparent,
                BorderThickness = new Thickness(0),
                Margin = new Thickness(0, 0, 0, 0),
                HorizontalContentAlignment = HorizontalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Top,
                Width = 20,
                Height = 22,
            };
            // removeBtn.Tag is set to the finished card at the end, so DeleteDesignTabBtn_Click
            // receives the Border to remove.
            removeBtn.Click += DeleteDesignTabBtn_Click;
            fadeGrid.Children.Add(removeBtn);

            sp.Children.Add(fadeGrid);

            string num = DesigntabData.StructureNumber;
            string compName = DesigntabData.StructureName;
            string system = StringUtilities.ConvertEnumSystemTypeToFriendly(DesigntabData.SystemType);
            string mount = StringUtilities.ConvertEnumMountingTypeToFriendly(DesigntabData.MountingType);
            // Null post material, lock state and lock date fall back to "Steel", "Unlocked" and
            // "---".
            string postMat = (DesigntabData.PostMaterial == null) ?
                "Steel" : DesigntabData.PostMaterial;
            string useZone = DesigntabData.UseZone;
            string ageRange = StringUtilities.ConvertEnumAgeRangeToFriendly(DesigntabData.AgeRange);
            string surfacingType = DesigntabData.SurfacingType;
            string surfacingDepth = DesigntabData.SurfacingDepth;
            string lockState = (DesigntabData.LockState == null) ? "Unlocked" : DesigntabData.LockState;
            string lockDate = (DesigntabData.LockDate == null) ? "---" : DesigntabData.LockDate;
            string current = DesigntabData.DT_Counts.CurrentRetailPrice;
            DesigntabData.CurrentPrice = current;

            // This list fixes the display order; the optional surfacing rows and then the two lock
            // rows follow.
            List<FieldType> fields = new List<FieldType>()
            {
                new FieldType() { Name = "Structure#", Value = num },
                new FieldType() { Name = "System Type", Value = system },
                new FieldType() { Name = "Installation Type", Value = mount },
                new FieldType() { Name = "Post Material", Value = postMat },
                new FieldType() { Name = "Use Zone", Value = useZone },
                new FieldType() { Name = "Price", Value = current }
            };

            // Only an empty string is skipped; any other value, including null, gets a row.
            if (surfacingType != string.Empty)
                fields.Add(new FieldType() { Name = "Surfacing Type", Value = surfacingType });

            if (surfacingDepth != string.Empty)
                fields.Add(new FieldType() { Name = "Surfacing Depth", Value = surfacingDepth });

            fields.Add(new FieldType() { Name = "Lock Status", Value = lockState });
            fields.Add(new FieldType() { Name = "Lock Date", Value = lockDate });

            StackPanel sp_Data = new StackPanel()
            {
                Orientation = Orientation.Vertical,
                Background = Converter.GetBrushFromHexString("#FFABABAB")
            };

            int iInt = 1;
            foreach (FieldType fld in fields)
            {
                // The first row sits flush, and each later row is pulled up by 8 to tighten the
                // stack.
                Thickness th = iInt == 1 ? new Thickness(0) : new Thickness(0, -8, 0, 0);
                CreateStructureDataHStack(sp_Data, th, fld.Name, fld.Value);
                ++iInt;
            }

            // The data panel is attached only if CreateStructureDataHStack put something into it.
            if (sp_Data.Children.Count > 0) sp.Children.Add(sp_Data);

            crd.Child = sp;

            DesignTabData TagData = new DesignTabData()
            {
                PDVersion = string.Empty,
                KCDFilename = string.Empty,
                StructureNumber = num,
                StructureName = compName,
                SystemType = system,
                InstallationType = mount,
                PostMaterial = postMat,
                UseZoneWidth = useZone.Split('x')[0].Trim().Replace("'", ""),
                UseZoneLength = useZone.Split('x')[1].Trim().Replace("'", ""),
                Image = Utilities.Utilities.EncodeToString(DesigntabData.ByteArray),
                ThumbnailByteArray = DesigntabData.ByteArray,
                SurfacingType = surfacingType,
                SurfacingDepth = surfacingDepth,
                AgeRange = ageRange,
                Budget = string.Empty,
                ColorScheme = "See KCD",
                Notes = string.Empty,
            };

            // From here on the card's Tag is the DesignTabData, replacing the structure number set
            // earlier.
            crd.Tag = TagData;
            removeBtn.Tag = crd;
            DesignTabImagesWp.Children.Add(crd);
        }

    }
}
