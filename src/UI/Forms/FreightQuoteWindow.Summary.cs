/*
 * Builds the freight quote's summary table and the record behind it from the form's current state.
 * AddKCD lets the user pick a file, copies it under a random name into the PROPOSALS folder of the
 * KCD work path and passes the copy to ReadKCDFile, counting each successful read in _KCDCount.
 * CreateFreightQuoteRecord gathers the form fields, each row StackPanel in FreightItemsDetailStack
 * and the _DesignTabDictionary entries into one FreightQuoteRecordExt. CreatePurchaseSummary calls
 * it, clears DesignTabSummaryStack and adds one row per design tab entry followed by one row per
 * part, with each column sized from the matching D* header control so rows line up under the
 * headers. The remaining helpers build the label/value pairs, text boxes and combo boxes these
 * rows are made of.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;
using SQLTables;

// ReSharper disable PossibleNullReferenceException

namespace PurchaseManager.UI.Forms
{
    public partial class FreightQuoteWindow
    {

        #region ========== DESIGN TAB SUMMARY ROW ITEMS ==========

        /// <summary>
        /// Lets the user pick one file and registers it as a KCD proposal; the sender only decides
        /// whether the dialog filters on .kcd, and every failure path ends in a message box or a
        /// silent return, never an exception raised on purpose.
        /// </summary>
        private void AddKCD(object sender)
        {
            var filter = "";

            // Only a Button whose Tag text is exactly "KCD" gets the filter; a null sender,
            // another control or any other tag leaves the dialog showing all files.
            if (sender != null && (sender is Button) && (sender as Button).Tag is {} && (sender as Button).Tag.ToString() == "KCD")
            {
                filter = "Quavivan KCD File|*.kcd";
            }

            var ofd = new Microsoft.Win32.OpenFileDialog { Multiselect = false };

            // An empty filter is not assigned, so the dialog keeps its default of no filter.
            if (filter != string.Empty) ofd.Filter = filter;

            // The dialog result is not read; a cancelled dialog leaves FileName empty, which the
            // check below turns into a no-op.
            ofd.ShowDialog();

            if (ofd.FileName is {} && ofd.FileName != string.Empty)
            {
                // TryOpenRead gets a 1000 value and returns false when the file could not be
                // opened; any stream it returns is not used here.
                bool isLocked = !Utilities.Utilities.TryOpenRead(ofd.FileName, 1000, out FileStream fs);

                // Only a file that TryOpenRead could open within its limit goes on; otherwise the
                // user sees the locked-file message.
                if (!isLocked)
                {
                    var fileinfo = new FileInfo(ofd.FileName);

                    // The check is case-insensitive because the name is upper-cased first; a name
                    // without ".kcd" anywhere, such as plan.txt, is dropped with no message.
                    if(fileinfo.Name.ToUpper().Contains(".KCD"))
                    {
                        var template = @"KCD_";
                        // The name is the KCD_ prefix plus a seven-digit number, for example
                        // KCD_4821937.kcd, so the copy never keeps the user's file name.
                        var filename = template + Utilities.Utilities.GetRandomNumber(1000000, 9999999) + ".kcd";

                        // Every later step works on this copy, not on the file the user picked.
                        var newPath = DataStructures.PDU.Instance.KCD_WORK_Path + "\\PROPOSALS\\" + filename;

                        // File.Copy without the overwrite flag throws if newPath already exists,
                        // so the random name must not match a file already in PROPOSALS.
                        File.Copy(fileinfo.FullName, newPath);

                        // A missing or zero-length copy is treated as blocked access rather than a
                        // bad file, which is why it gets the security message instead of the
                        // read-failure one.
                        if (File.Exists(newPath) && new FileInfo(newPath).Length > 0)
                        {
                            var success = ReadKCDFile(newPath, false);

                            if (success)
                            {
                                // The counter grows only when ReadKCDFile reports success, so it
                                // counts files actually read, not dialog openings.
                                _KCDCount++;
                            }
                            else
                            {
                                MessageBox.Show("Unable to read the selected KCD file.", "Add KCD Failed", MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                        }
                        else
                            MessageBox.Show("Unable to read the selected KCD because security on your computer has prevented access to the file.", "Add KCD Failed", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                else
                    MessageBox.Show("The selected file appears to be locked and cannot be added at this time.", "Add KCD Failed", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// The order amount is recalculated after every click, including when the dialog was
        /// cancelled or the file was rejected.
        /// </summary>
        private void AddKCDBtn_Click(object sender, RoutedEventArgs e)
        {
            AddKCD(sender);

            CalcOrderAmountTb();
        }

        /// <summary>
        /// Reads the whole form into a new record: the amount boxes, each item row, the ship-to
        /// fields, the selected distributor contact and a per-entry copy of the design tab
        /// dictionary.
        /// </summary>
        private FreightQuoteRecordExt CreateFreightQuoteRecord()
        {
            // Currency text is stripped of "$" and "," before parsing, so "$1,250.50" becomes
            // 1250.5; any text that still fails to parse leaves the amount at 0.
            _ = double.TryParse(FQAmountTb.Text.Trim().Replace("$", "").Replace(",", ""), out var fqamt);
            _ = double.TryParse(FinalFreightTb.Text.Trim().Replace("$", "").Replace(",", ""), out var finalfreight);

            List<PurchasesPartsExt> purchasespartslist = [];
            
            // Get the values of the selected parts ===============================================================
            if (FreightItemsDetailStack.Children.Count > 0)
            {
                // Rows are read by child position: 0 part number, 1 description, 2 color, 3
                // quantity and, when seven or more children exist, 4 MSRP, 5 discount and 6 total
                // cost.
                foreach (var item in FreightItemsDetailStack.Children)
                {
                    // Children that are not StackPanels, or that have fewer than four children,
                    // are skipped without adding a part.
                    if (item is StackPanel stack && stack.Children.Count >= 4)
                    {
                        var stackpanel = item as StackPanel;

                        var customtbPartNumber = string.Empty;
                        if (stackpanel.Children[0] is TextBox)
                        {
                            var tbpn = (TextBox)stackpanel.Children[0];
                            customtbPartNumber = tbpn.Text;
                        }
                        _ = (stackpanel.Children[0] is TextBox) ? !((TextBox)stackpanel.Children[0]).IsReadOnly : false;
                        var customtbDescription = (stackpanel.Children[1] is TextBox) ? ((TextBox)stackpanel.Children[1]).Text : string.Empty;
                        var customtbColor = (stackpanel.Children[2] is TextBox) ? ((TextBox)stackpanel.Children[2]).Text : string.Empty;
                        // A ComboBox in the color slot replaces the color with the text of its
                        // selected item.
                        if (stackpanel.Children[2] is ComboBox)
                        {
                            var cb = (ComboBox)stackpanel.Children[2];
                            customtbColor = cb.SelectionBoxItem.ToString();
                        }
                        var customtbQty = (stackpanel.Children[3] is TextBox) ? ((TextBox)stackpanel.Children[3]).Text : string.Empty;  // stackpanel.Children.Count - 4 = QTY tb
                        // An unparseable or empty quantity leaves qty at 0, which the record later
                        // turns into "1".
                        _ = int.TryParse(customtbQty, out int qty);

                        // A row with no part number, description or quantity is skipped even if
                        // its color or price boxes hold text.
                        if (customtbPartNumber == string.Empty && customtbDescription == string.Empty && customtbQty == string.Empty)
                            continue;

                        var customtbMSRP = "0";
                        var customtbDiscount = "0";
                        var customtbTotalCost = "0";
                        double msrp = 0;
                        double discount = 0;
                        double totalcost = 0;

                        // Rows with four to six children keep the "0" defaults for MSRP, discount
                        // and total cost.
                        if (stackpanel.Children.Count >= 7)
                        {
                            customtbMSRP = (stackpanel.Children[4] is TextBox) ? ((TextBox)stackpanel.Children[4]).Text : string.Empty;  // stackpanel.Children.Count - 3 = MSRP tb
                            _ = double.TryParse(customtbMSRP, out msrp);
                            customtbDiscount = (stackpanel.Children[5] is TextBox) ? ((TextBox)stackpanel.Children[5]).Text : string.Empty;  // stackpanel.Children.Count - 2 = Adj Price tb
                            _ = double.TryParse(customtbDiscount, out discount);
                            customtbTotalCost = (stackpanel.Children[6] is TextBox) ? ((TextBox)stackpanel.Children[6]).Text : string.Empty;  // stackpanel.Children.Count - 1 = Total Price tb
                            _ = double.TryParse(customtbTotalCost, out totalcost);
                        }

                        // A List<object> Tag marks a row belonging to a line item, whose parent
                        // part number comes from the PartsTableExt at index 1; any other row is
                        // its own parent, using its own part number.
                        var parentpn = stackpanel.Tag is List<object> ? string.Empty : customtbPartNumber;

                        // Also reached when the Tag is not a list but the part number box is
                        // empty; parentpn then stays empty.
                        if (parentpn == string.Empty)
                        {
                            if (stackpanel.Tag is List<object> list)
                            {
                                var parentpartsTableTag = list[1] as PartsTableExt;
                                parentpn = parentpartsTableTag.PartNumber;
                            }
                        }

                        // Get the list item idx from the stackpanel header
                        // ReSharper disable once RedundantAssignment
                        var lineItemIDx = string.Empty;
                        // For a line item row the index comes from the Tag of the header
                        // StackPanel held at list index 0; for other rows it is the row's own Tag
                        // text, and with no Tag it stays empty.
                        if (stackpanel.Tag != null && stackpanel.Tag is List<object> taglist)
                        {
                            var linestack = taglist[0] as StackPanel;
                            if (linestack.Tag != null)
                                lineItemIDx = linestack.Tag.ToString();
                        }
                        else if (stackpanel.Tag != null)
                        {
                            lineItemIDx = stackpanel.Tag.ToString();
                        }

                        // Empty part numbers and descriptions become "---", and a quantity of 0 or
                        // less becomes "1", so "abc" gives "1" and "3" stays "3"; the prices are
                        // stored as text from the parsed doubles.
                        var partsData = new PurchasesPartsExt
                        {
                            PurchaseID = FRNumberTb.Text,
                            ParentPN = parentpn,
                            ParentID = lineItemIDx,
                            PartNumber = customtbPartNumber != string.Empty ? customtbPartNumber : "---",
                            Description = customtbDescription != string.Empty ? customtbDescription : "---",
                            Color = customtbColor,
                            Qty = qty > 0 ? qty.ToString() : "1",
                            MSRP = msrp.ToString(),
                            Discount = discount.ToString(),
                            TotalCost = totalcost.ToString(),
                        };

                        // Parts keep the order of the rows in FreightItemsDetailStack.
                        purchasespartslist.Add(partsData);
                    }
                }
            }
            
            // Shipto data ========================================================================================
            var shipping = new Shipping
            {
                ShipName = LocationNameTb.Text,
                ShipAddress1 = AddressLine1Tb.Text,
                ShipAddress2 = AddressLine2Tb.Text,
                ShipCity = CityTb.Text,
                ShipState = StateCb.SelectedIndex != -1 ? Utilities.Utilities.StateAbbrevToInt.FirstOrDefault(pair => pair.Value == StateCb.SelectedIndex).Key : "",
                ShipPostalCode = ZipTb.Text,
                ShipCountry = CountryTb.Text,
                ContactName = ShipContactNameTb.Text,
                ContactPhone = ShipContactPhoneTb.Text,
            };

            // ShipState above is found by a reverse lookup: the abbreviation whose mapped number
            // equals the selected index of StateCb, or "" when nothing is selected.
            var fqrecord = new FreightQuoteRecordExt()
            {
                CompanyName = CompanyNameCb.SelectedIndex != -1 ? CompanyNameCb.SelectionBoxItem.ToString() : string.Empty,
                CompanyAbbrev = CompanyAbbrevTb.Text,
                CompanyAccountNum = AccountNumTb.Text,
                StateTerritory = StateTerritoryTb.Text,
                FRNumber = FRNumberTb.Text,
                FQNumber = FQNumberTb.Text,
                ProjectName = ProjectNameTb.Text,
                Date = FQDateTb.Text,
                Carrier = ShippingCoCb.SelectionBoxItem.ToString(),
                OrderAmount = StringHelper.Numbers.GetDoubleFromCurrency(OrderAmountTb.Text),
                FQAmount = fqamt,
                FinalFreight = finalfreight,
                Notes = NotesTb.Text,
                FQNotes = FQNotesTb.Text,
                FQStatus = "Active",
                ShippingData = shipping,
                PurchasesPartsList = purchasespartslist,
                // DesignTab Data added below --------
                DesignTabInfoList = _DesignTabDictionary.Values.ToList()
            };

            //  Get distributor contact info for First Name Last Name & Email
            var distval = cbDistributorContact.SelectionBoxItem.ToString();
            // The names stay empty when the selected contact text has no space.
            var first = string.Empty;
            var last = string.Empty;
            var email = ContactEmailTb.Text.Trim();

            // Contact name and email are written only when a distributor contact is selected, so a
            // typed email is not stored without a selection.
            if (cbDistributorContact.SelectedIndex != -1)
            {
                var selectedDistCtct = (cbDistributorContact.Items[cbDistributorContact.SelectedIndex] as ComboBoxItem).Tag as DistributorContactExt;
                var ctctid = selectedDistCtct.ContactID.ToString();

                // Only the first two space-separated words are kept, so "first middle last" gives
                // "first" and "middle".
                if (distval.Contains(" "))
                {
                    var fnln = distval.Split(' ').ToList();
                    first = fnln[0].Trim();
                    last = fnln[1].Trim();
                }
                
                fqrecord.ContactFirstName = first;
                fqrecord.ContactLastName = last;
                fqrecord.ContactEmail = email;
            }

            // Each entry is added under its existing key as a new DesignTabInformation whose
            // properties are assigned one by one from the dictionary value.
            foreach (var item in _DesignTabDictionary)
            {
                var dtinfo = new DesignTabInformation
                {
                    PlayDesignerVer = item.Value.PlayDesignerVer,
                    StructureName = item.Value.StructureName,
                    StructureNumber = item.Value.StructureNumber,
                    SystemType = item.Value.SystemType,
                    ProductType = item.Value.ProductType,
                    MountingType = item.Value.MountingType,
                    AgeRange = item.Value.AgeRange,
                    UseZone = item.Value.UseZone,
                    DrawnBy = item.Value.DrawnBy,
                    DesignLock = item.Value.DesignLock,
                    LibraryPath = item.Value.LibraryPath,
                    DesignTabXElement = item.Value.DesignTabXElement,
                    DesignLockElement = item.Value.DesignLockElement,
                    StructureImage = item.Value.StructureImage,
                    ByteArray = item.Value.ByteArray,
                    DT_Counts = item.Value.DT_Counts,
                    DesignTabComponentList = item.Value.DesignTabComponentList,
                    CurrentPrice = item.Value.CurrentPrice
                };

                fqrecord.DesignTabDictionary.Add(item.Key, dtinfo);
            }

            return fqrecord;
        }
        
        /// <summary>
        /// Adds one horizontal label/value pair to destinationStack: a 105-wide bold label that
        /// ignores the mouse and an 80-wide read-only value, both borderless and transparent.
        /// </summary>
        private void CreateStructureDataHStack(StackPanel destinationStack, Thickness margin, string fieldName, string fieldValue)
        {
            StackPanel stackpanel = new()
            {
                Orientation = Orientation.Horizontal,
                Margin = margin,
            };

            TextBox tbFieldName = new()
            {
                Text = fieldName,
                Width = 105,
                Height = 26,
                FontWeight = FontWeights.DemiBold,
                HorizontalContentAlignment = HorizontalAlignment.Left,
                VerticalContentAlignment = VerticalAlignment.Center,
                Padding = new Thickness(3, 3, 0, 0),
                BorderThickness = new Thickness(0),
                Background = Brushes.Transparent,
                IsHitTestVisible = false,
                IsTabStop = false,
            };

            stackpanel.Children.Add(tbFieldName);

            TextBox tbFieldValue = new()
            {
                Text = fieldValue,
                Width = 80,
                Height = 26,
                FontWeight = FontWeights.Normal,
                HorizontalContentAlignment = HorizontalAlignment.Left,
                VerticalContentAlignment = VerticalAlignment.Center,
                Padding = new Thickness(3, 3, 0, 0),
                BorderThickness = new Thickness(0),
                Background = Brushes.Transparent,
                IsReadOnly = true,
                IsTabStop = false,
            };

            stackpanel.Children.Add(tbFieldValue);

            destinationStack.Children.Add(stackpanel);
        }

        /// <summary>
        /// Creates the purchase order selection/summary for the WIP MakeOrder page
        /// </summary>
        public void CreatePurchaseSummary()
        {
            // The record is built before the checks below, so its parts list always reflects the
            // current item rows.
            var fqr = CreateFreightQuoteRecord();

            // The summary is rebuilt only when the stack exists and both KCDStructureIndex and
            // _DesignTabDictionary have entries; otherwise the old rows stay and no part rows are
            // added either.
            if ((DesignTabSummaryStack is { }) && KCDStructureIndex.Count > 0 && _DesignTabDictionary.Count > 0)
            {
                List<DesignTabInformation> dts = [];
                List<PartsTableExt> parts = [];

                // Handle DesignTab Structures -------------------------------------------------------
                try
                {
                    // The dictionary values are copied into a list so the loop below runs over a
                    // fixed snapshot.
                    var designTabs = _DesignTabDictionary.Values.Select((lineitem) => { return lineitem; });

                    dts = [.. designTabs];
                }
                catch
                {
                    var designTabs = _DesignTabDictionary.Values.Select((lineitem) => { return lineitem; });
                    
                    dts = [.. designTabs];
                }

                // Clearing first keeps repeated calls from stacking duplicate rows.
                DesignTabSummaryStack.Children.Clear();

                // All design tab rows come first, in dictionary value order, then the part rows
                // after them.
                foreach (var dtstructure in dts)
                {
                    CreateSummaryLineItem(dtstructure);
                }

                // Handle Parts ---------------------
                foreach (var part in fqr.PurchasesPartsList)
                {
                    // Part rows come from the record just built, so they match what the item rows
                    // hold now.
                    CreatePartSummaryLineItem(part);
                }
            }
        }

        /// <summary>
        /// Creates the actual row items for the Design Tab Summary table
        /// </summary>
        /// <param name="item"></param>
        private void CreateSummaryLineItem(DesignTabInformation item)
        {
            // Builds one read-only, borderless row for a design tab entry whose five columns copy
            // their width, height and margin from the header controls.
            var desc = "---";
            var qty = 1.00;
            var msrp = string.Format("{0}", qty);

            var bold = FontWeights.Normal;
            var fwpn = bold;
            var fwdesc = bold;
            var fwqty = bold;
            var fwretail = bold;
            
            var sp = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
                Margin = new Thickness(0, 0, 0, 0)
            };

            // A "Structure" product reads "Custom {SystemType} Play System", so a SystemType of
            // Alpha gives "Custom Alpha Play System"; any other product type shows StructureName.
            desc = item.ProductType == "Structure" ? $"Custom {item.SystemType} Play System" : item.StructureName;
            // The format string has no placeholder, so the argument is ignored and the quantity
            // column always shows "1".
            msrp = string.Format("1", 0);

            // Create part# pseudo column
            var tbpn = new TextBox
            {
                Text = item.StructureNumber,
                BorderThickness = new Thickness(0),
                FontWeight = fwpn,
                Width = DPartNumber.Width,
                Height = DPartNumber.Height,
                Margin = DPartNumber.Margin,
                Background = Brushes.Transparent,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Left,
                IsHitTestVisible = false,
                IsReadOnly = true,
                IsTabStop = false,
            };
            // Each column box has IsHitTestVisible false and IsTabStop false, so the row cannot be
            // clicked or tabbed into.
            sp.Children.Add(tbpn);

            // Create descriptor pseudo column
            var tbdesc = new TextBox
            {
                Text = desc,
                BorderThickness = new Thickness(0),
                FontWeight = fwdesc,
                Width = DDescription.Width,
                Height = DDescription.Height,
                Margin = DDescription.Margin,
                Background = Brushes.Transparent,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Left,
                IsHitTestVisible = false,
                IsReadOnly = true,
                IsTabStop = false,
            };
            sp.Children.Add(tbdesc);

            // Create Qty pseudo column
            var tbqty = new TextBox
            {
                Text = msrp,
                BorderThickness = new Thickness(0),
                FontWeight = fwqty,
                Width = DQty.Width,
                Height = DQty.Height,
                Margin = DQty.Margin,
                Background = Brushes.Transparent,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                IsHitTestVisible = false,
                IsReadOnly = true,
                IsTabStop = false,
            };
            sp.Children.Add(tbqty);

            // Create MSRP pseudo column
            var tbmsrp = new TextBox
            {
                Text = item.DT_Counts.CurrentRetailPrice,
                BorderThickness = new Thickness(0),
                FontWeight = fwretail,
                Width = DRetailHeader.Width,
                Height = DRetailHeader.Height,
                Margin = DRetailHeader.Margin,
                Background = Brushes.Transparent,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                IsHitTestVisible = false,
                IsReadOnly = true,
                IsTabStop = false,
            };
            // The retail column shows the CurrentRetailPrice text from DT_Counts as is, without
            // reformatting.
            sp.Children.Add(tbmsrp);

            // Create total price pseudo column
            var tbtotalprice = new TextBox
            {
                Text = StringHelper.Numbers.ConvertToCurrencyText(0.00 * qty),
                BorderThickness = new Thickness(0),
                FontWeight = fwretail,
                Width = DAdjPriceHeader.Width,
                Height = DAdjPriceHeader.Height,
                Margin = DAdjPriceHeader.Margin,
                Background = Brushes.Transparent,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                IsHitTestVisible = false,
                IsReadOnly = true,
                IsTabStop = false
            };
            // The total column is built from 0.00 times qty, so it always shows the currency text
            // for zero.
            sp.Children.Add(tbtotalprice);

            // The row carries the entry's Tag so it can be matched back to its design tab entry.
            sp.Tag = item.Tag;

            // Rows are appended, so their order in the table is the order of the calls.
            DesignTabSummaryStack.Children.Add(sp);
        }

        /// <summary>
        /// Creates the actual row items for the Part type Summary table
        /// </summary>
        /// <param name="data"></param>
        private void CreatePartSummaryLineItem(PurchasesPartsExt data)
        {
            // msrp is fixed at 0, so the price columns show zero currency for any real part; an
            // unparseable quantity gives qty 0.
            var msrp = 0.00;
            _ = double.TryParse(data.Qty, out var qty);

            // The part number and both price columns use the darker gray, while description and
            // quantity use the lighter one.
            var dtAlt = GraphicsHelper.Converter.GetBrushFromHexString("#FFD2D2D2");
            var partLineAlt = GraphicsHelper.Converter.GetBrushFromHexString("#FFE6E6E6");

            var bold = FontWeights.Normal;
            var fwpn = bold;
            var fwdesc = bold;
            var fwqty = bold;
            var fwretail = bold;
            
            var sp = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
                Margin = new Thickness(5, 0, 0, 0)  // lefthand spacing to align row items with the design tab Purchase order table items
            };

            // Create part# pseudo column
            var tbpn = new TextBox
            {
                Text = data.PartNumber,
                BorderThickness = new Thickness(0),
                FontWeight = fwpn,
                Width = DPartNumber.Width,
                Height = DPartNumber.Height,
                Margin = DPartNumber.Margin,
                Background = dtAlt,
                VerticalContentAlignment = VerticalAlignment.Center,
                IsHitTestVisible = false,
                IsReadOnly = true,
                IsTabStop = false,
            };
            sp.Children.Add(tbpn);

            // Create descriptor pseudo column
            var desc = data.Description;

            // Red only appears when description and part number are both placeholders; since fully
            // empty rows were skipped earlier, such a row had only a quantity entered.
            var tbdesc = new TextBox
            {
                Text = desc,
                Foreground = (desc == "---" || desc == string.Empty) && data.PartNumber == "---" ? Brushes.Red : Brushes.Black,
                BorderThickness = new Thickness(0),
                FontWeight = fwdesc,
                Width = DDescription.Width,
                Height = DDescription.Height,
                Margin = DDescription.Margin,
                Background = partLineAlt,
                VerticalContentAlignment = VerticalAlignment.Center,
                IsHitTestVisible = false,
                IsReadOnly = true,
                IsTabStop = false,
            };
            sp.Children.Add(tbdesc);

            // Create Qty pseudo column
            var tbqty = new TextBox
            {
                Text = data.Qty.ToString(),
                BorderThickness = new Thickness(0),
                FontWeight = fwqty,
                Width = DQty.Width,
                Height = DQty.Height,
                Margin = DQty.Margin,
                Background = partLineAlt,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                IsHitTestVisible = false,
                IsReadOnly = true,
                IsTabStop = false
            };
            sp.Children.Add(tbqty);

            // Create MSRP/Retail pseudo column

            var tbmsrp = new TextBox()
            {
                Text = data.PartNumber == "---" ? "---" : StringHelper.Numbers.ConvertToCurrencyText(msrp),
                BorderThickness = new Thickness(0),
                FontWeight = fwretail,
                Width = DRetailHeader.Width,
                Height = DRetailHeader.Height,
                Margin = DRetailHeader.Margin,
                Background = dtAlt,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                IsHitTestVisible = false,
                IsReadOnly = true,
                IsTabStop = false
            };
            // A part number of "---" shows "---" in both price columns instead of currency text.
            sp.Children.Add(tbmsrp);

            // Create adjusted price/discount pseudo column
            var tbadjprice = new TextBox()
            {
                Text = data.PartNumber == "---" ? "---" : PurchaseManager.Utilities.StringUtilities.ConvertToCurrencyText(msrp * qty),
                BorderThickness = new Thickness(0),
                FontWeight = fwretail,
                Width = DAdjPriceHeader.Width,
                Height = DAdjPriceHeader.Height,
                Margin = DAdjPriceHeader.Margin,
                Background = dtAlt,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                IsHitTestVisible = false,
                IsReadOnly = true,
                IsTabStop = false
            };
            // The adjusted price is msrp times qty, which is 0 here whatever the quantity.
            sp.Children.Add(tbadjprice);

            // The row is tagged with the part's ID so it can be linked back to its
            // PurchasesPartsExt.
            sp.Tag = data.ID;

            // Part rows land in the same DesignTabSummaryStack as the design tab rows, after them.
            DesignTabSummaryStack.Children.Add(sp);
        }

        /// <summary>
        /// Builds a borderless text box whose width, margin and horizontal alignment come from the
        /// header Button, so it sits under that column; it is added to destinationStack and then
        /// returned.
        /// </summary>
        private TextBox CreateTextBoxInStackPanel(string text, string tagText, Button button, StackPanel destinationStack, Brush foreground, Brush background, bool isreadonly, bool hitTestVisible, Visibility visibility = Visibility.Visible)
        {
            // Create pseudo free form text box column
            var tb = new TextBox
            {
                Text = text,
                Padding = button.Content.ToString() != "Qty" && background == ltgray ? new Thickness(10, 0, 0, 0) : new Thickness(3, 0, 0, 0),
                Width = button.Width,
                Height = 23,
                FontSize = 11,
                FontWeight = FontWeights.Normal,
                FontFamily = new FontFamily(_LineItemFont),
                IsHitTestVisible = hitTestVisible,
                IsReadOnly = isreadonly,
                Margin = button.Margin,
                BorderThickness = new Thickness(0),
                HorizontalContentAlignment = button.HorizontalContentAlignment,
                VerticalContentAlignment = VerticalAlignment.Center,
                Foreground = foreground ?? Brushes.Black,
                Background = background ?? Brushes.Transparent,
                Visibility = visibility,
                IsTabStop = false,
                Tag = tagText
            };

            // Non-Qty columns with the ltgray background get a 10-unit left padding and all others
            // 3; null brushes fall back to black text on a transparent background.
            destinationStack.Children.Add(tb);

            return tb;
        }

        /// <summary>
        /// Builds a combo box sized and aligned from the header Button and adds one ComboBoxItem
        /// per string, with nothing preselected.
        /// </summary>
        private ComboBox CreateComboBoxInStackPanel(List<string> cbItems, Button button, StackPanel destinationStack, Brush background, bool isreadonly, bool hitTestVisible, Visibility visibility = Visibility.Visible)
        {
            // Create custom color combo box
            var cb = new ComboBox
            {
                Width = button.Width,
                Height = 23,
                FontSize = 11,
                FontWeight = FontWeights.Normal,
                FontFamily = new FontFamily(_LineItemFont),
                IsHitTestVisible = hitTestVisible,
                IsReadOnly = isreadonly,
                Margin = button.Margin,
                BorderThickness = new Thickness(0),
                HorizontalContentAlignment = button.HorizontalContentAlignment,
                VerticalContentAlignment = VerticalAlignment.Center,
                Background = background ?? Brushes.Transparent,
                Visibility = visibility
            };

            // Attached to the preview event, so the handler sees right clicks before the ComboBox
            // itself handles them.
            cb.PreviewMouseRightButtonDown += new MouseButtonEventHandler(Cb_MouseRightButtonDown);
            
            foreach (var cbitem in cbItems)
            {
                // Items are wrapped in ComboBoxItem with the string as Content, so
                // SelectionBoxItem gives back that string when CreateFreightQuoteRecord finds the
                // box in a row's color slot.
                var cb_item = new ComboBoxItem() { Content = cbitem};

                cb.Items.Add(cb_item);
            }
            
            // The box is added to destinationStack before being returned, so its position among
            // the row's children depends on when this call is made.
            destinationStack.Children.Add(cb);

            return cb;
        }

        #endregion
    }
}
