/*
 * Prices a design tab's bill of materials, sums per-part freight adjustments, and handles the
 * freight quote window's delete, clear, copy, exit and test buttons. GetDesignTabCounts totals
 * collars, plates, port plates, colour surcharges, component prices and surface-mount parts, then
 * stores the formatted total and the component list on the tab's own DT_Counts and returns it.
 * GetItemsWithFreightOverrides scans each design tab of a record from CreateFreightQuoteRecord
 * against the main window's PD_Pricing table. The handlers share _DesignTabDictionary,
 * ComponentsDictionary, _ListedPartsList and the rows of FreightItemsDetailStack. Removing a
 * design tab and each clear action end with CalcOrderAmountTb so the order amount follows the
 * change, and deleting a part row ends by rebuilding _ListedPartsList. New FR numbers come from
 * GenerateUniqueFRNumber, which checks random seven-digit candidates against the server's existing
 * numbers.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PurchaseManager.Utilities;
using PlayDesignerData;
using Renci.SshNet.Messages;
using System.Windows.Documents;
using PurchaseManager.UI.Helpers;
using MimeKit;
using System.Linq;
using System.Threading;
using MailKit.Net.Smtp;
using MailKit.Security;
using PurchaseManager.DataStructures;

namespace PurchaseManager.UI.Forms
{
    //*
    //**     FreightQuoteWindow
    //*
    public partial class FreightQuoteWindow : Window
    {
        #region --- TagDesignerDesignTabCounts

        /// <summary>
        /// Get the DesignTabCounts for the DesignTabInformation
        /// </summary>
        /// <param name="dt">DesignTabInformation</param>
        /// <returns>DesignTabDataCounts</returns>
        public DesignTabDataCounts GetDesignTabCounts(DesignTabInformation dt)
        {
            //Get SystemType and set the tag for this DesignTab
            string tag = dt.Tag.ToString();

            // Added for Pricing
            dt.MainWindow = _MainWindow;

            // TotalBOMProductCost collects every priced line of the tab: collars, plates, ports,
            // colour surcharges, components and surface-mount parts. Pricing overrides are kept
            // out of it and are only added when the final amount is formatted.
            double TotalBOMProductCost = 0.0;
            // TotalSMCost tracks the surface-mount share separately, and SMDictionary merges
            // surface-mount parts by part number across all components.
            double TotalSMCost = 0.0;
            Dictionary<string, PartsTableExt> SMDictionary = new Dictionary<string, PartsTableExt>();

            // Get PD Pricing if needed
            if (_MainWindow.PD_Pricing.Count == 0)
                PurchaseManager.Utilities.Utilities.GetPDPricing(_MainWindow);

            // Set collar prices based on the system type
            double HS_1004_Price = 44.00;
            // Both collar variants are priced up front because the R35 price serves twice: as the
            // main collar price for R35 and RH3 systems, and for the separate CollarCountR35 count
            // on any system.
            double HS1004R35_Price = PurchaseManager.Utilities.Utilities.GetPriceForPart(dt.MainWindow, "HS-1004-R35");
            double HS1004R_Price = PurchaseManager.Utilities.Utilities.GetPriceForPart(dt.MainWindow, "HS-1004-R");
            // The main collar price stays at the fixed 44.00 unless the system type is R5 or RH5,
            // which use the HS-1004-R price, or R35 or RH3, which use the HS-1004-R35 price. An
            // RV5 tab, for example, keeps 44.00.
            if (dt.SystemType == "R5" || dt.SystemType == "RH5")
            {
                HS_1004_Price = HS1004R_Price;
            }
            else if (dt.SystemType == "R35" || dt.SystemType == "RH3")
            {
                HS_1004_Price = HS1004R35_Price;
            }

            // Calculate the price of the collars
            double CollarRetail = HS_1004_Price * dt.DT_Counts.CollarCount;
            // Example: an R35 tab with CollarCount 10 and CollarCountR35 2 gives 12 collars at the
            // R35 price. On an R5 tab the 10 collars use the HS-1004-R price and the 2 still use
            // the R35 price.
            if (dt.DT_Counts.CollarCountR35 > 0)
                CollarRetail += HS1004R35_Price * dt.DT_Counts.CollarCountR35;

            TotalBOMProductCost += CollarRetail;

            //*** HS_1100_2 PLATES
            double HS_1100_2_Price = PurchaseManager.Utilities.Utilities.GetPriceForPart(dt.MainWindow, "HS-1100-2");
            string HS_1100_2_Price_str = StringUtilities.FormatCurrency(HS_1100_2_Price, false);
            string HS_1100_2_total_str = StringUtilities.FormatCurrency(HS_1100_2_Price * dt.DT_Counts.DTD_HW2_Count, false);
            // Each plate block follows the same pattern: the unit price from the pricing lookup
            // times the matching DT_Counts count, added to the running total. A count of zero adds
            // nothing.
            double HS_1100_2_total = HS_1100_2_Price * dt.DT_Counts.DTD_HW2_Count;
            TotalBOMProductCost += HS_1100_2_total;

            //*** HS_1100_3 PLATES
            double HS_1100_3_Price = PurchaseManager.Utilities.Utilities.GetPriceForPart(dt.MainWindow, "HS-1100-3");
            string HS_1100_2_retail_str = StringUtilities.FormatCurrency(HS_1100_3_Price, false);
            string HS_1100_3_total_str = StringUtilities.FormatCurrency(HS_1100_3_Price * dt.DT_Counts.DTD_HW3_Count, false);
            double HS_1100_3_total = HS_1100_3_Price * dt.DT_Counts.DTD_HW3_Count;
            TotalBOMProductCost += HS_1100_3_total;

            //**** ETE_HW_2 PLATES
            double ETE_HW_2_Price = PurchaseManager.Utilities.Utilities.GetPriceForPart(dt.MainWindow, "1236-H2");
            string ETE_HW_2_Price_str = StringUtilities.FormatCurrency(ETE_HW_2_Price, false);
            string ETE_HW_2_total_str = StringUtilities.FormatCurrency(ETE_HW_2_Price * dt.DT_Counts.ETE_HW_Count, false);
            double ETE_HW_2_total = ETE_HW_2_Price * dt.DT_Counts.ETE_HW_Count;
            TotalBOMProductCost += ETE_HW_2_total;

            //*** PORT PLATES
            double Port_Price = 99999;
            // The port plate part is chosen from DT_Counts.SystemType, while the collars use
            // dt.SystemType. RH3 and RH5 share the HS-1007-RH part, and any other type keeps the
            // 99999 starting price.
            if (dt.DT_Counts.SystemType == "R5")
                Port_Price = PurchaseManager.Utilities.Utilities.GetPriceForPart(dt.MainWindow, "HS-1007-R5");
            else if (dt.DT_Counts.SystemType == "R35")
                Port_Price = PurchaseManager.Utilities.Utilities.GetPriceForPart(dt.MainWindow, "HS-1007-R35");
            else if (dt.DT_Counts.SystemType == "RH3" || dt.DT_Counts.SystemType == "RH5")
                Port_Price = PurchaseManager.Utilities.Utilities.GetPriceForPart(dt.MainWindow, "HS-1007-RH");
            else if (dt.DT_Counts.SystemType == "RV5")
                Port_Price = PurchaseManager.Utilities.Utilities.GetPriceForPart(dt.MainWindow, "HS-1007-RV");

            string Port_Price_str = StringUtilities.FormatCurrency(Port_Price, false);
            string Port_total_str = StringUtilities.FormatCurrency(Port_Price * dt.DT_Counts.EHW, false);
            // The port total scales by DT_Counts.EHW, so with EHW at zero the port line adds
            // nothing, whichever price was chosen.
            double Port_total = Port_Price * dt.DT_Counts.EHW;
            TotalBOMProductCost += Port_total;

            // Pricing Overrides
            double TotalOverrides = 0.0;

            if (dt.DT_Counts.PricingOverrides.Count > 0)
            {
                // With a single override, the first entry is the total. With more than one, the
                // sum restarts at zero and adds every entry, so overrides of 50 and -20 give 30.
                // An empty list leaves TotalOverrides at 0.
                TotalOverrides = dt.DT_Counts.PricingOverrides.First().Override;
                if (dt.DT_Counts.PricingOverrides.Count > 1)
                {
                    TotalOverrides = 0;
                    foreach (PlayDesignerData.PricingOverride po in dt.DT_Counts.PricingOverrides)
                    {
                        TotalOverrides += po.Override;
                    }
                }

                string TotalOverrides_str = StringUtilities.ConvertToCurrencyText(TotalOverrides);
            }

            // Powdercoat
            // Determine whether there are enough colors to do the 'Master' powder coat override.
            double PC_Price = 0.0;
            // The master powder-coat charge applies only when more than four powder-coat colours
            // are used. Five colours add the SC_Powdercoat price once, as a flat amount not tied
            // to the number of colours.
            if (dt.DT_Counts.Powdercoat_Colors > 4)
                PC_Price = PurchaseManager.Utilities.Utilities.GetPriceForPart(dt.MainWindow, "SC_Powdercoat");

            // PlayTuff
            double PT_Price = 0.0;
            // PlayTuff works the same way with a threshold of more than two colours, adding the
            // SC_PlayTuff price once.
            if (dt.DT_Counts.PlayTuff_Colors > 2)
                PT_Price = PurchaseManager.Utilities.Utilities.GetPriceForPart(dt.MainWindow, "SC_PlayTuff");

            TotalBOMProductCost += PC_Price + PT_Price;

            // BOM 
            List<Component2D> BOM_Components = dt.DesignTabComponentList.Values.ToList();

            int lineNumber = 1;
            // Each component contributes its retail price times Qty plus QtyOverride.
            // Surface-mounted components also contribute the cost of the parts listed on their
            // footing points.
            foreach (Component2D component in BOM_Components)
            {
                // add component to stack panel
                StackPanel stackPnl = new StackPanel
                {
                    Orientation = Orientation.Horizontal
                };

                // The display name is read from ComponentDataDictionary keyed by the component's
                // file name, not by its part number.
                string BOM_item = ComponentDataDictionary.Instance[component.FileName].Name;
                string PD_File = component.FileName;
                string PD_Height = component.DesignHeight.ToString();
                string Rev = component.Revision;
                string Qty_str = component.Qty.ToString();

                // The retail price is looked up by part number through the main window assigned to
                // dt at the top of the method.
                double retailPrice = PurchaseManager.Utilities.Utilities.GetPriceForPart(dt.MainWindow, component.PartNumber);

                // SM_Item_List and SMItemTotalCost start fresh for every component, so
                // surface-mount cost is worked out per component before it joins the totals.
                List<PartsTableExt> SM_Item_List = new List<PartsTableExt>();
                double SMItemTotalCost = 0.0;

                // Only surface-mounted components with at least one footing point get
                // surface-mount parts; any other mount goes straight to the retail price.
                if (component.ActiveMount == ActiveMountEnum.SURFACE_MOUNT) // == "Surface")
                {
                    if (component.FootingPoints.Count() > 0)
                    {
                        foreach (FootingPoint fp in component.FootingPoints)
                        {
                            FootingPoint fp1 = fp;
                            // The POSTS family test ignores case, but the "-SM" file-name test
                            // does not. A post whose file name lacks "-SM" matches neither branch
                            // and adds no surface-mount parts.
                            if (component.Family.ToUpper().Contains("POSTS") && component.FileName.Contains("-SM"))
                            {
                                // The quantity stored on the part record is the footing point's
                                // Qty times the component quantity, so 2 per footing point on 3
                                // posts gives 6.
                                double SM_Post_Total = fp1.Qty * Convert.ToInt32(component.Qty);

                                // Surface-mount prices come from the part-number lookup that also
                                // takes the tab's system type.
                                double SM_Post_Price = PurchaseManager.Utilities.Utilities.GetPriceForPartNumber(dt.MainWindow, fp.SM_PartNumber, dt.SystemType);

                                PartsTableExt sm_item = new PartsTableExt
                                {
                                    PartNumber = fp.SM_PartNumber,
                                    Price = SM_Post_Price,
                                    Qty = SM_Post_Total
                                };

                                if ((fp.SM_PartNumber.ToUpper() != "NONE") && (SM_Post_Price != 99999))   // indicates invalid PartNumber, PartNumber not found
                                {
                                    // The cost multiplies the price by the footing point's SM_Qty
                                    // (not its Qty) and by the component quantity. For example,
                                    // price 12, SM_Qty 4 and component Qty 3 add 144.
                                    SMItemTotalCost += SM_Post_Price * Convert.ToDouble(fp1.SM_Qty) * Convert.ToInt32(component.Qty);
                                    SM_Item_List.Add(sm_item);
                                }
                            }
                            else if (!component.Family.ToUpper().Contains("POSTS"))
                            {
                                //* Surface Mount Items (merged into parts)
                                double Item_Total = fp1.Qty * Convert.ToInt32(component.Qty);

                                // Non-post surface-mount items follow the same quantity, pricing
                                // and NONE/99999 filter rules as posts, without the "-SM"
                                // file-name requirement.
                                double Item_Price = PurchaseManager.Utilities.Utilities.GetPriceForPartNumber(dt.MainWindow, fp.SM_PartNumber, dt.SystemType);

                                PartsTableExt sm_item = new PartsTableExt
                                {
                                    PartNumber = fp.SM_PartNumber,
                                    Price = Item_Price,
                                    Qty = Item_Total
                                };

                                if ((fp.SM_PartNumber.ToUpper() != "NONE") && (Item_Price != 99999))   // indicates invalid PartNumber, PartNumber not found
                                {
                                    SMItemTotalCost += Item_Price * Convert.ToDouble(fp1.SM_Qty) * Convert.ToInt32(component.Qty);
                                    SM_Item_List.Add(sm_item);
                                }
                            }
                        }

                        // parts surface mount items to parts list
                        foreach (PartsTableExt sm_item in SM_Item_List)
                        {
                            // The first PartsTableExt seen for a part number is stored, and later
                            // quantities are added onto that same object. A second component
                            // needing 6 of a part already stored with 4 leaves its Qty at 10.
                            if (sm_item.PartNumber.ToUpper() != "NONE")
                            {
                                if (!SMDictionary.ContainsKey(sm_item.PartNumber))
                                    SMDictionary.Add(sm_item.PartNumber, sm_item);
                                else
                                    SMDictionary[sm_item.PartNumber].Qty += sm_item.Qty;
                            }
                        }
                    }
                }

                // Writes each component's name and retail price to the console, followed by each
                // surface-mount part accepted for it.
                Console.WriteLine($"{component.ComponentName} {retailPrice}");
                if (SM_Item_List.Count > 0)
                {
                    Console.WriteLine($"Surface Mount Items:");
                    foreach (PartsTableExt SMItem in SM_Item_List)
                        Console.WriteLine($"{SMItem.PartNumber} {SMItem.Price}");
                }

                // QtyOverride adds to the component quantity rather than replacing it: Qty 4 with
                // QtyOverride 2 at price 100 adds 600.
                TotalBOMProductCost += retailPrice * (component.Qty + component.QtyOverride);
                TotalBOMProductCost += SMItemTotalCost;
                // SMItemTotalCost goes into both totals, so TotalSMCost is a part of
                // TotalBOMProductCost, not an extra amount on top of it.
                TotalSMCost += SMItemTotalCost;

                lineNumber++;
            }

            // Formatted Product Totals
            string CollarRetail_str = StringUtilities.FormatCurrency(CollarRetail, false);
            string HS_1100_2_total_fStr = StringUtilities.FormatCurrency(HS_1100_2_total, false);
            string HS_1100_3_total_fStr = StringUtilities.FormatCurrency(HS_1100_3_total, false);
            string ETE_HW_2_total_fStr = StringUtilities.FormatCurrency(ETE_HW_2_total, false);
            string Port_total_fStr = StringUtilities.FormatCurrency(Port_total, false);
            string PSTotalOverrides_fStr = StringUtilities.FormatCurrency(TotalOverrides, false);
            string PC_Price_fStr = StringUtilities.FormatCurrency(PC_Price, false);
            string PT_Price_fStr = StringUtilities.FormatCurrency(PT_Price, false);
            string SMTotalCost_fStr = StringUtilities.FormatCurrency(TotalSMCost, false);

            // The saved retail price is the product total plus the pricing overrides. For example,
            // 10,000 of products with 250 of overrides is formatted as 10,250.
            string TotalBOMProductCost_fStr = $"{StringUtilities.FormatCurrency(TotalBOMProductCost + TotalOverrides, false)}";

            string text = $"BOM - {tag}";

            // save current MSRP to DesignTabData
            dt.DT_Counts.CurrentRetailPrice = TotalBOMProductCost_fStr;
            // BOM receives a new list holding the same Component2D objects as the tab's component
            // dictionary, in the dictionary's value order.
            dt.DT_Counts.BOM = BOM_Components;

            // The returned object is dt's own DT_Counts, so the caller and dt both see the updated
            // CurrentRetailPrice and BOM.
            return dt.DT_Counts;
        }

        /// <summary>
        /// Gets the items with freight overrides.
        /// </summary>
        /// <param name="subtractAmount">The subtract amount.</param>
        /// <param name="addAmount">The add amount.</param>
        /// <param name="moundsTotal">The mounds total.</param>
        /// <param name="DistAbbrev">The dist abbrev.</param>
        /// <param name="DistAccountNum">The dist account num.</param>
        /// <param name="state">The state.</param>
        /// <returns>ValueTuple&lt;System.Double, System.Double, System.Double&gt;</returns>
        private (double subtractAmount, double addAmount, double moundsTotal) GetItemsWithFreightOverrides(double subtractAmount, double addAmount, double moundsTotal, string DistAbbrev, string DistAccountNum, string state)
        {
            // The record comes from CreateFreightQuoteRecord, and each design tab in it is scanned
            // for parts whose PD_Pricing entry carries a FreightOverride value.
            FreightQuoteRecordExt freightq = CreateFreightQuoteRecord();

            // itemsWithOverrideAmount sums the prices of parts whose freight is set by override.
            // overrideCalcAmount sums the freight adjustments, and overridesListToShow gathers one
            // "[part] name" line per matched part.
            double itemsWithOverrideAmount = 0.0;
            double overrideCalcAmount = 0.0;
            string overridesListToShow = string.Empty;

            foreach (DesignTabInformation dtInfo in freightq.DesignTabInfoList)
            {
                foreach (KeyValuePair<string, Component2D> kp in dtInfo.DesignTabComponentList)
                {
                    // Parts missing from PD_Pricing are skipped. Every entry in a tab's component
                    // list is visited, so a part number under several keys is counted once per
                    // entry.
                    if (_MainWindow.PD_Pricing.ContainsKey(kp.Value.PartNumber))
                    {
                        PlayDesignerPricingExt partdata = _MainWindow.PD_Pricing[kp.Value.PartNumber];
                        // A FreightOverride of "0" means no override. Any value containing "M" is
                        // treated as a mound item in the last branch, ahead of the sign checks.
                        if (partdata.FreightOverride != "0" && !partdata.FreightOverride.Contains("M"))
                        {
                            // A "+" value adds its number, so "+25" adds 25. A value that does not
                            // parse adds 0, because TryParse leaves val at zero.
                            if (partdata.FreightOverride.Contains("+"))
                            {
                                double.TryParse(partdata.FreightOverride.Replace("+", ""), out double val);
                                overrideCalcAmount += val;
                                overridesListToShow += string.Format("[{0}] {1}\n", kp.Value.PartNumber, partdata.Name);
                            }
                            else if (partdata.FreightOverride.Contains("-"))
                            {
                                // A "-" value subtracts its number, so "-10" subtracts 10. Neither
                                // signed form adds the part's price to itemsWithOverrideAmount.
                                double.TryParse(partdata.FreightOverride.Replace("-", ""), out double val);
                                overrideCalcAmount -= val;
                                overridesListToShow += string.Format("[{0}] {1}\n", kp.Value.PartNumber, partdata.Name);
                            }
                            else
                            {
                                // A plain number such as "30" adds 30 to the adjustment and also
                                // adds the part's price to itemsWithOverrideAmount.
                                double.TryParse(partdata.FreightOverride, out double val);
                                overrideCalcAmount += val;
                                itemsWithOverrideAmount += partdata.Price;
                                overridesListToShow += string.Format("[{0}] {1}\n", kp.Value.PartNumber, partdata.Name);
                            }
                        }
                        else if (partdata.FreightOverride.Contains("M"))
                        {
                            // Mound items add their price to moundsTotal, which builds on the
                            // caller's value, and to itemsWithOverrideAmount, but add nothing to
                            // the adjustment.
                            moundsTotal += partdata.Price;
                            itemsWithOverrideAmount += partdata.Price;
                            overridesListToShow += string.Format("[{0}] {1}\n", kp.Value.PartNumber, partdata.Name);
                        }
                    }
                }
            }

            if (itemsWithOverrideAmount != 0 && overrideCalcAmount != 0)
            {
                subtractAmount = itemsWithOverrideAmount;
                addAmount = overrideCalcAmount;
            }

            // The returned subtract and add amounts are the sums from this scan, replacing the
            // values passed in; moundsTotal returns its starting value plus any mound prices.
            subtractAmount = itemsWithOverrideAmount;
            addAmount = overrideCalcAmount;

            return (subtractAmount, addAmount, moundsTotal);
        }


        #endregion

        #region --- Delete FR ---

        /// <summary>
        /// Deletes a freight quote after a Yes confirmation. The button's Tag must carry the
        /// FreightQuoteRecordExt; otherwise the click does nothing.
        /// </summary>
        private void DeleteFRBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button btn = sender as Button;
                FreightQuoteRecordExt freightq = btn.Tag is FreightQuoteRecordExt ? btn.Tag as FreightQuoteRecordExt : null;
                if (freightq != null)
                {
                    string strMessage = $"Delete the Freight Quote {freightq.FRNumber}?";
                    MessageBoxResult messageBoxResult = MessageBox.Show(strMessage, "Delete Freight Quote", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (messageBoxResult == MessageBoxResult.Yes)
                    {
                        // After the server delete, users of the class checked here get the company
                        // filter set to "All" before the reload, so every company's quotes are
                        // listed.
                        GALMELIN_Operations.DeleteFreightQuote(freightq);

                        // Need to reload all FRs
                        if (_MainWindow.UserInformation.UserClass.ToUpper() == "QUAVIVAN")
                            _SelectedCompany = "All";

                        // The reload starts at 1, and then RefreshCompaniesBtn_Click runs with
                        // null sender and args, so that handler has to work without them.
                        PopulateFreightQuoteDatabase(1);        // This propmts a reload from the server.
                        RefreshCompaniesBtn_Click(null, null);
                    }
                }
            }
        }

        #endregion

        #region --- Parts: Update, Delete ---

        //**     Update the _ListedPartsList
        private void UpdateListedPartsList()
        {
            // Rebuilds _ListedPartsList from the rows of FreightItemsDetailStack, clearing it
            // first so parts from removed rows drop out.
            _ListedPartsList.Clear();

            foreach (var childSPnl in FreightItemsDetailStack.Children)
            {
                if ((childSPnl is StackPanel) && ((childSPnl as StackPanel).Children.Count > 0))
                {
                    StackPanel childControl = childSPnl as StackPanel;

                    // A row's first child must be a TextBox holding the part number, which is
                    // trimmed before the PartsDictionary lookup.
                    string partNumber = (childControl.Children[0] as TextBox).Text.Trim();
                    PartsTableExt part = null;

                    if (_MainWindow.PartsDictionary.ContainsKey(partNumber))
                    {
                        // The part object comes from the main window's PartsDictionary, so setting
                        // its Qty changes the shared dictionary entry.
                        part = _MainWindow.PartsDictionary[partNumber];
                        // Need to update the qty, if it's user-editable
                        if (childControl.Children.Count > 4 && childControl.Children[3] is TextBox)
                        {
                            // The quantity is read from the fourth child only when the row has
                            // more than four children and that child is a TextBox. Text that does
                            // not parse sets Qty to 0.
                            string q = (childControl.Children[3] as TextBox).Text.Trim();
                            double.TryParse(q, out double qty);
                            part.Qty = qty;
                        }
                    }

                    // Rows whose part number is not in PartsDictionary are left out of the list.
                    if (part != null) _ListedPartsList.Add(part);
                }
            }
        }


        //*     DeleteItemBtn_Click
        //*---------------------------------------------------------------------------------*
        private void DeleteItemBtn_Click(object sender, RoutedEventArgs e)
        {
            // Handles a delete button placed inside a part row. After confirmation it removes the
            // row together with the detail rows that belong to it.
            if ((sender is Button) && (sender as Button).Parent is StackPanel)
            {
                StackPanel spThisChildPanel = (sender as Button).Parent as StackPanel;

                // The first two children give the part number and description shown in the prompt;
                // a child that is not a TextBox gives an empty string.
                string partNumberToRemove = spThisChildPanel.Children[0] is TextBox ? (spThisChildPanel.Children[0] as TextBox).Text.Trim() : string.Empty;
                string descriptionToRemove = spThisChildPanel.Children[1] is TextBox ? (spThisChildPanel.Children[1] as TextBox).Text.Trim() : string.Empty;
                string strMessage = $"Are you sure you want to delete the part:\n[{partNumberToRemove}] {descriptionToRemove} ?";
                MessageBoxResult messageBoxResult = MessageBox.Show(strMessage, "Delete Part", MessageBoxButton.YesNo, MessageBoxImage.Question);

                if (messageBoxResult == MessageBoxResult.Yes)
                {
                    FreightItemsDetailStack.Children.Remove(spThisChildPanel);

                    // Detail rows are collected first and removed after the loop, because removing
                    // from Children inside the foreach would change the collection being
                    // enumerated.
                    List<StackPanel> childrenToRemove = new List<StackPanel>();

                    foreach (var childSPnl in FreightItemsDetailStack.Children)
                    {
                        // A detail row carries a List<object> Tag holding its parent row, its part
                        // and its parts-detail record; an entry of any other type becomes null.
                        if ((childSPnl is StackPanel) && (childSPnl as StackPanel).Tag != null && (childSPnl as StackPanel).Tag is List<object>)
                        {
                            List<object> thisTagList = (childSPnl as StackPanel).Tag as List<object>;
                            StackPanel thisTagParent = thisTagList[0] is StackPanel ? thisTagList[0] as StackPanel : null;
                            PartsTableExt thisTagPrtsExt = thisTagList[1] is PartsTableExt ? thisTagList[1] as PartsTableExt : null;
                            PurchasesPartsDetailExt thisTagPtsDtl = thisTagList[2] is PurchasesPartsDetailExt ? thisTagList[2] as PurchasesPartsDetailExt : null;

                            // remove if actual parts detail item
                            if (thisTagPtsDtl != null && thisTagPrtsExt.PartNumber == partNumberToRemove && thisTagParent.Tag != null && spThisChildPanel.Tag != null && thisTagParent.Tag.ToString() == spThisChildPanel.Tag.ToString())
                            {
                                // A row is removed only when it has a parts-detail record, its
                                // part number equals the deleted one, and its parent row's Tag
                                // text equals the deleted row's Tag text. Details of another row
                                // with the same part number stay.
                                childrenToRemove.Add(childSPnl as StackPanel);
                            }
                        }
                    }

                    foreach (var childSPnl in childrenToRemove)
                    {
                        FreightItemsDetailStack.Children.Remove(childSPnl);
                    }

                    // You can lose track if this happens after adding a new item
                    //***
                    UpdateListedPartsList();
                }
            };
        }

        #endregion

        #region --- Delete DesignTab | Show Components

        /// <summary>
        /// Handles the Click event of the btnDeleteDesignTab control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void DeleteDesignTabBtn_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag must be the design tab's Border, and that Border's Tag must be the
            // DesignTabData; any other arrangement leaves the click without effect.
            if ((sender is Button) && (sender as Button).Tag is Border && ((sender as Button).Tag as Border).Tag is DesignTabData)
            {
                Button btn = sender as Button;
                Border parentBorder = btn.Tag as Border;
                DesignTabData dtData = parentBorder.Tag as DesignTabData;

                string strMessage = $"Remove DesignTab {dtData.StructureNumber}?";
                MessageBoxResult messageBoxResult = MessageBox.Show(strMessage, "Remove DesignTab", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (messageBoxResult == MessageBoxResult.Yes)
                {
                    // find corresponding dictionary entry (may not find one)
                    string dictKey = dtData.DictionaryKey;
                    // An empty DictionaryKey falls back to "StructureNumber|StructureNumber", so
                    // structure 12 gives "12|12". If no entry exists under the key, only the image
                    // is removed.
                    if (dictKey == string.Empty) dictKey = $"{dtData.StructureNumber}|{dtData.StructureNumber}";
                    // Remove from Design Dictionary
                    if (_DesignTabDictionary.ContainsKey(dictKey)) _DesignTabDictionary.Remove(dictKey);
                    // Remove from stackpanel
                    DesignTabImagesWp.Children.Remove(parentBorder);
                    //*** DesignTab value changes must call CalcOrderAmountTb()
                    CalcOrderAmountTb();
                }
            }
        }

        /// <summary>
        /// Handles the Click event of the btnComponents control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ComponentsBtn_Click(object sender, RoutedEventArgs e)
        {
            // Lists the clicked tab's components in a scrolling message box, with quantities
            // merged by part number.
            if ((sender is Button) && (sender as Button).Tag is DesignTabInformation)
            {
                Button btn = sender as Button;
                DesignTabInformation dtInfo = btn.Tag as DesignTabInformation;
                string strComponent = string.Empty;

                // The dictionary is rebuilt for the design tab whose button was clicked.
                ComponentsDictionary.Clear();
                // Right after Clear this count is zero, so the dictionary is rebuilt on every
                // click.
                if (ComponentsDictionary.Count == 0)
                {
                    if (dtInfo != null && dtInfo.DesignTabComponentList.Count > 0)
                    {
                        // Build Components Dictionary from copies, so adding up the quantities of a
                        // repeated part number leaves the tab's own components as they are.
                        foreach (KeyValuePair<string, Component2D> kp in dtInfo.DesignTabComponentList)
                        {
                            // Example: two entries for part A with Qty 2 and 3 become one copy
                            // with Qty 5, keeping the first entry's component name.
                            if (!ComponentsDictionary.ContainsKey(kp.Value.PartNumber))
                                ComponentsDictionary.Add(kp.Value.PartNumber, new Component2D { PartNumber = kp.Value.PartNumber, ComponentName = kp.Value.ComponentName, Qty = kp.Value.Qty });
                            else
                                ComponentsDictionary[kp.Value.PartNumber].Qty += kp.Value.Qty;
                        }
                    }
                    else if (PDU.Instance.DebugBeep)
                        Console.Beep();
                }

                // The box appears only when at least one component was found. An empty tab shows
                // nothing, and beeps only when debug beeping is on.
                if (ComponentsDictionary.Count > 0)
                {
                    foreach (Component2D listComponent in ComponentsDictionary.Values)
                    {
                        // Each line reads "(qty) part - name", one per distinct part number.
                        strComponent += $"({listComponent.Qty}) {listComponent.PartNumber} - {listComponent.ComponentName}\n";
                    }
                    ScrollerMsgBox msgBox = new ScrollerMsgBox("Components", strComponent, "Arial", Brushes.WhiteSmoke, 400, 600);
                    msgBox.ShowDialog();
                }
            }
        }


        #endregion

        #region --- Clear FREIGHT QUOTE - ClearKCDBtn_Click ---

        /// <summary>
        /// Resets the window to a blank quote for the user's own distributor. With creatNewFRNum
        /// true it assigns a new FR number; otherwise it closes the window.
        /// </summary>
        private void ClearFreightQuote(bool creatNewFRNum)
        {
            // The distributor fields are refilled from the logged-in user's company abbreviation
            // rather than left empty.
            _Distributor = _MainWindow.GetDistributorFromAbbrev(_MainWindow.UserInformation.Company_Abbrev);
            CompanyAbbrevTb.Text = _Distributor.Company_Name_Abbrev;
            AccountNumTb.Text = _Distributor.AccountNum;
            StateTerritoryTb.Text = _Distributor.Company_State;
            ComponentsDictionary.Clear();

            PopulateCompanyNameCb(_MainWindow.UserInformation.Company_Abbrev);

            // Enable all tabs:
            foreach (var tab in this.FreightTabControl.Items)
            {
                // Re-enables each tab whose content is a StackPanel, so all of them accept input
                // again.
                if (tab is TabItem)
                {
                    TabItem tabItem = tab as TabItem;
                    if (tabItem.Content is StackPanel)
                        (tabItem.Content as StackPanel).IsEnabled = true;
                }
            }

            // Validation highlights are reset before the fields are cleared.
            ClearValidationFRQ();

            // Enable Submit button
            SubmitBtn.Opacity = 1.0;
            SubmitBtn.IsEnabled = true;

            // Clear and/or reset  textboxes
            foreach (TextBox tb in _FQTextBoxes)
                tb.Text = string.Empty;

            StateCb.SelectedIndex = -1;
            // The selected company index is kept so that it can be restored after the -1 reset.
            // That makes the restore a real selection change even when the company is the same.
            int selectedIndex = CompanyNameCb.SelectedIndex;
            ShippingCoCb.SelectedIndex = -1;
            CompanyNameCb.SelectedIndex = -1; // causes SelectionChanged to fire which populates contactcb
            CompanyNameCb.SelectedIndex = selectedIndex;

            // clear contact/email
            cbDistributorContact.SelectedIndex = -1;
            ContactEmailTb.Text = string.Empty;
            // clear shipping company
            ShippingCoTb.Text = string.Empty;
            FQStatusTb.Text = string.Empty;
            // The quote date is taken from the SQL server's clock, not the local machine's.
            DateTime dtSQLTime = GALMELIN_Operations.GetSQLServerTime();
            FQDateTb.Text = dtSQLTime.ToShortDateString();

            // Clear DesignTab Images
            FreightItemsDetailStack.Children.Clear();
            // Design tab images and _DesignTabDictionary are cleared together, so
            // CalcOrderAmountTb then recomputes the amount from an empty quote.
            DesignTabImagesWp.Children.Clear();
            _DesignTabDictionary.Clear();
            CalcOrderAmountTb();

            // Reset Add Freight Quote number
            if (creatNewFRNum)
            {
                int newFRNumber = GenerateUniqueFRNumber();
                // -1 is the failure value from GenerateUniqueFRNumber when the server list cannot
                // be read; the FR number is emptied, the error shown and the window closed.
                if (newFRNumber == -1)
                {
                    FRNumberTb.Text = string.Empty;
                    MessageBox.Show("Unable to connect to the Quavivan database server. This window will now close", "Database Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    Close();
                }
                FRNumberTb.Text = newFRNumber.ToString();
            }
            else
            {
                // Without a new FR number the window closes after being cleared.
                Close();
            }

            // Select first tab and focus on company 
            FreightTabControl.SelectedIndex = 0;
            CompanyNameCb.Focus();
        }

        /// <summary>
        /// This button always asks for a new FR number when clearing, so the window stays open as
        /// long as the server list can be read.
        /// </summary>
        private void ClearBtn_Click (object sender, RoutedEventArgs e)
        {
            string strMessage = $"Are you sure you clear all fields and create a new Freight Quote?";
            MessageBoxResult messageBoxResult = MessageBox.Show(strMessage, "New Freight Quote", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (messageBoxResult == MessageBoxResult.Yes)
            {
                // clear, reset, reload
                ClearFreightQuote(true);
            }
        }


        /// <summary>
        /// Restores the default border brushes: transparent for the bordered combo and contact
        /// areas, light gray for the text boxes.
        /// </summary>
        private void ClearValidationFRQ()
        {
            CompanyNameBorder.BorderBrush = Brushes.Transparent;
            StateTerritoryTb.BorderBrush = Brushes.LightGray;
            OrderAmountTb.BorderBrush = Brushes.LightGray;
            CityTb.BorderBrush = Brushes.LightGray;
            StateCbBorder.BorderBrush = Brushes.Transparent;
            ZipTb.BorderBrush = Brushes.LightGray;
            CountryTb.BorderBrush = Brushes.LightGray;
            FinalFreightTb.BorderBrush = Brushes.LightGray;
            ContactSelectionBorder.BorderBrush = Brushes.Transparent;
            ContactEmailBorder.BorderBrush = Brushes.Transparent;
        }
        //*---------------------------------------------------------------------------------*
        //*
        //*     ClearKCDBtn_Click ---
        //*---------------------------------------------------------------------------------*
        private void ClearKCDBtn_Click(object sender, RoutedEventArgs e)
        {
            // Removes only the design tabs; part rows in FreightItemsDetailStack stay as they are.
            string strMessage = $"Are you sure you want to clear all Designtabs?";
            MessageBoxResult messageBoxResult = MessageBox.Show(strMessage, "Clear DesignTabs", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (messageBoxResult == MessageBoxResult.Yes)
            {
                // Clear DesignTab Images
                DesignTabImagesWp.Children.Clear();
                // Clear _DesignTabDictionary dictionary
                _DesignTabDictionary.Clear();
                //**
                CalcOrderAmountTb();
            }
        }

        private void ClearPartsBtn_Click(object sender, RoutedEventArgs e)
        {
            string strMessage = $"Are you sure you want to clear all parts?";
            MessageBoxResult messageBoxResult = MessageBox.Show(strMessage, "Clear Parts", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (messageBoxResult == MessageBoxResult.Yes)
            {
                // Removes only the part rows; the design tabs stay, and the order amount is
                // recalculated.
                FreightItemsDetailStack.Children.Clear();
                CalcOrderAmountTb();
            }
        }
        #endregion

        #region --- CopyFreightBtn_Click ---

        //**     CopyFreightBtn_Click
        //*---------------------------------------------------------------------------------*
        private void CopyFreightBtn_Click(object sender, RoutedEventArgs e)
        {
            // Copies the quoted freight text as it stands into the final freight box, without
            // parsing or formatting.
            FinalFreightTb.Text = FQAmountTb.Text;
        }


        #endregion

        #region --- Exit Command_Click ---

        //**     ExitCommand_Click ---
        //*---------------------------------------------------------------------------------*
        private void ExitCommand_Click(object sender, RoutedEventArgs e)
        {
            string strMessage = $"Are you sure you want to exit?";
            MessageBoxResult messageBoxResult = MessageBox.Show(strMessage, "Exit", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (messageBoxResult == MessageBoxResult.Yes)
            {
                Close();
            }
        }

        #endregion

        #region --- Generate unique FR number

        /// <summary>
        /// Returns a random seven-digit FR number not yet listed under FreightQuotes, or -1 when
        /// the list cannot be read.
        /// </summary>
        private int GenerateUniqueFRNumber()
        {
            List<string> frNumbersList = GALMELIN_Operations.GetFRNumbers("FreightQuotes");
            // Asks the server once more if the first call returns no list.
            if (frNumbersList == null)
            {
                // Need a slight delay for certain error conditions
                Utilities.Utilities.ThreadDelay();
                frNumbersList = GALMELIN_Operations.GetFRNumbers("FreightQuotes");
            }

            // A second null sets ErrorMessage for the caller and returns -1, which lies outside
            // the 1000000 to 9999999 range requested.
            if (frNumbersList == null)
            {
                ErrorMessage = "GetFRNumbers Error. Unable to connect to the Quavivan database server.";
                return -1;
            }

            int newFRNumber = Utilities.Utilities.GetRandomInteger(1000000, 9999999);
            // Candidates are compared by their text form, since the server list holds strings. A
            // drawn number is replaced for as long as its string appears in the list.
            while (frNumbersList.Contains(newFRNumber.ToString()))
            {
                newFRNumber = Utilities.Utilities.GetRandomInteger(1000000, 9999999);
                // Each retry waits 30 milliseconds before the new candidate is checked.
                Thread.Sleep(30);
            }
            return newFRNumber;
        }

        #endregion

        #region --- TestBtn_Click ---

        //**     TestBtn_Click
        //*---------------------------------------------------------------------------------*
        private void TestBtn_Click(object sender, RoutedEventArgs e)
        {
            // Fills the form with fixed sample values under a new FR number; the project name
            // carries that number after the test label.
            int newFRNumber = GenerateUniqueFRNumber();

            FRNumberTb.Text = newFRNumber.ToString();
            FQNumberTb.Text = string.Empty;
            ProjectNameTb.Text = $"TEST - DO NOT PROCESS {newFRNumber.ToString()}";
            DateTime dtSQLTime = GALMELIN_Operations.GetSQLServerTime();
            FQDateTb.Text = dtSQLTime.ToShortDateString();

            ShippingCoCb.SelectedIndex = -1;
            NotesTb.Text = $"Sample Freight Request / Freight Quote Notes.";
            FQNotesTb.Text = $"Internal Notes Test";
            LocationNameTb.Text = $"Quavivan Factory";
            AddressLine1Tb.Text = $"100 Example Street";
            AddressLine2Tb.Text = $"";
            CityTb.Text = $"Sampletown";
            StateCb.SelectedIndex = 36;
            ZipTb.Text = $"00000";
            CountryTb.Text = $"US";
            ShipContactNameTb.Text = $"Alex Sample";
            ShipContactPhoneTb.Text = $"555-010-0100";
            // The distributor contact is selected by matching its display text through
            // GetSelectedIndexFromValue.
            cbDistributorContact.SelectedIndex = GetSelectedIndexFromValue(cbDistributorContact, "Jordan Example");
            // The order amount is recalculated after the sample values are in place.
            CalcOrderAmountTb();

            //Focus to DesignTabTabItem
            FreightTabControl.SelectedIndex = 0;
        }


        /// <summary>
        /// Gets the index of the selected.
        /// </summary>
        /// <param name="cb">The cb.</param>
        /// <param name="value">The value.</param>
        /// <returns>System.Int32.</returns>
        private int GetSelectedIndexFromValue(ComboBox cb, string value)
        {
            // The index counts only ComboBoxItem entries, so it lines up with the combo box's own
            // indexes only when every item is a ComboBoxItem.
            int index = 0;
            try
            {
                foreach (var cbItem in cb.Items)
                {
                    if (cbItem is ComboBoxItem)
                    {
                        ComboBoxItem item = cbItem as ComboBoxItem;
                        // The match compares Content.ToString() exactly, so case and spacing must
                        // agree with the value passed in.
                        if (item.Content.ToString() == value)
                            return index;
                        index++;
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception, such as one from a null Content, is written to the console, and
                // the count reached so far is returned.
                Console.WriteLine(ex.Message);
            }
            return index;
        }

        #endregion
    }
}
