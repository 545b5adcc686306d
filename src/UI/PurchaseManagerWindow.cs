/*
 * Rebuilds the purchase summary panel and its totals from the design-tab, parts and backorder
 * collections held on _MainWindow, _ReviewPurchase and _BackorderPurchase. A reviewed purchase
 * that arrives with no detail or parts has them fetched first. Generated lines from the previous
 * run, the surcharge and free CAB items, are then removed so this call can add them again from
 * current amounts. Line items are created and summed into retail, cost and points totals, and free
 * CAB, maintenance-kit shipping and surcharge lines are added to the parts dictionary. Freight and
 * the submit button are set last because they depend on the final retail total; when nothing is
 * left, the panel is reset instead.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using System.Windows;

using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;

using static PurchaseManager.Utilities.GALMELIN_Operations;

namespace PurchaseManager.UI
{
    public partial class PurchaseManagerWindow 
    {
        /// <summary>
        /// orderbyTag is passed on to GetPurchaseLineItems to choose how design tabs are ordered.
        /// Each call recomputes every total and regenerates the generated lines, so it can be
        /// repeated after any change to the purchase.
        /// </summary>
        public void CreatePurchaseSummary(bool orderbyTag)
        {
            #region IfReviewPurchaseEmptyDesignTabAndDictionaries
            // Server time, not the local clock, is later compared with the surcharge start and end
            // dates, so the surcharge window follows the database clock.
            DateTime timeTag = GetSQLServerTime();

            //Updates the designtab in the 'ReviewPurchase' if its missing
            List<PurchasesDetailExt> detail = null;
            List<PurchasesPartsExt> parts = null;

            // Only a reviewed purchase whose Detail and Parts are both empty is refilled; if
            // either already has entries, nothing is fetched.
            if (_ReviewPurchase != null && (_ReviewPurchase.Detail.Count == 0 && _ReviewPurchase.Parts.Count == 0))
            {
                // The fetch is polled: a null result counts as not ready, so the loop delays and
                // retries until a list comes back, and this call blocks meanwhile.
                detail = GetPurchasesDetails("PurchasesDetail", _ReviewPurchase.PurchaseID, true, true, false, true);
                while(detail == null)
                {
                    Utilities.Utilities.ThreadDelay();
                    detail = GetPurchasesDetails("PurchasesDetail", _ReviewPurchase.PurchaseID, true, true, false, true);
                }
                _ReviewPurchase.Detail = detail;

                // The outer test already showed Parts to be non-null and empty, so this fetch runs
                // here; the loop below then retries on null exactly like the detail fetch.
                if (_ReviewPurchase.Parts != null && _ReviewPurchase.Parts.Count == 0)
                {
                    parts = GetPurchasesParts("PurchasesParts", _ReviewPurchase.PurchaseID);
                }
                while(parts == null) 
                {
                    Utilities.Utilities.ThreadDelay();
                    parts = GetPurchasesParts("PurchasesParts", _ReviewPurchase.PurchaseID);
                }
                _ReviewPurchase.Parts = parts;
            }
            #endregion IfReviewPurchaseEmptyDesignTabAndDictionaries

            // Surcharge accumulates across both the design-tab and the parts loops and becomes the
            // price of the single SURCHARGE line added near the end.
            double surCharge = 0.0;

            // Customer information and installer selection are shown only when design tabs exist,
            // so a parts-only purchase hides them.
            if (_MainWindow.PurchasesDesignTabDictionary.Count > 0)
            {
                CustomerInformationTab.Visibility = Visibility.Visible;
                InstallerSelectionStack.Visibility = Visibility.Visible;
            }
            else
            {
                CustomerInformationTab.Visibility = Visibility.Collapsed;
                InstallerSelectionStack.Visibility = Visibility.Collapsed;
            }

            // Three outcomes. The summary is built when there is at least one design tab, part or
            // backorder item. An empty backorder resets the panel. Otherwise the panel is reset
            // when no design tab exists and the parts are empty or hold just one SURCHARGE line.
            if (PurchaseSummaryStack != null && (_MainWindow.PurchasesDesignTabDictionary.Count > 0 || _MainWindow.PurchasesPartsDictionary.Count > 0 || (_BackorderPurchase != null && _BackorderPurchase.BackorderItems.Values.Count > 0)))
            {
                #region PopulateDictionary
                // The structure-type data gathered from the stack feeds GetPurchaseLineItems
                // below.
                Dictionary<string, int> structureTypeData = PopulateDesignTabByStack();
                #endregion PopulateDictionary

                // purchaseAmount is the unrounded design-tab total that drives the CAB tiers and
                // freight visibility; retailTotal adds the same values rounded per unit, plus the
                // parts.
                double purchaseAmount = 0.0;
                double partsTotal = 0.0;
                double retailTotal = 0.0;
                double costPriceTotal = 0.0;
                double designTabsCostTotal = 0.0;
                double partsCostTotal = 0.0;
                int structureCt = 0;
                int maintKitCt = 0;
                // newLedgerItem is threaded through both line-item builders so either one can set
                // it; it only controls the shipping-preference panel.
                bool newLedgerItem = false;

                // Any SURCHARGE line from a previous call is removed before totals are rebuilt, so
                // at most one fresh surcharge line exists after this call. Keys are collected
                // first because the dictionary cannot be modified while it is being enumerated.
                if (_MainWindow.PurchasesPartsDictionary.Count > 0)
                {
                    List<string> forRemoval = new List<string>();
                    foreach (KeyValuePair<string,PartsTableExt> pair in _MainWindow.PurchasesPartsDictionary)
                        if (pair.Value.PartNumber == "SURCHARGE") forRemoval.Add(pair.Key);

                    foreach (string itemID in forRemoval) _MainWindow.PurchasesPartsDictionary.Remove(itemID);
                }

                List<DesignTabInformation> designTabOrderedList = new List<DesignTabInformation>();
                List<PartsTableExt> partsOrderedList = new List<PartsTableExt>();
                List<BasicCompData> backorderedParts = new List<BasicCompData>();


                #region CreateDesignTabsLineItems
                if (_MainWindow.PurchasesDesignTabDictionary.Count > 0)
                {
                    (designTabOrderedList, newLedgerItem) = GetPurchaseLineItems(orderbyTag, structureTypeData, newLedgerItem);

                }
                #endregion CreateDesignTabsLineItems

                #region CreatePartsLineItems
                // The parts builder receives the flag from the design-tab builder and returns it,
                // possibly set, in the tuple.
                if (_MainWindow.PurchasesPartsDictionary.Count > 0)
                {
                    (partsOrderedList, newLedgerItem) = GetPurchasePartItems(newLedgerItem);
                }
                #endregion CreatePartsLineItems

                #region CreateBackordersLineItems
                // Backorder items are grouped in lists per key; they are flattened into one list
                // for display and do not enter any total.
                if (_BackorderPurchase != null && _BackorderPurchase.BackorderItems.Count > 0)
                {
                    backorderedParts.Clear();
                    foreach (List<BasicCompData> compDataItems in _BackorderPurchase.BackorderItems.Values)
                    {
                        foreach (BasicCompData compData in compDataItems)
                            backorderedParts.Add(compData);
                    }
                }
                #endregion CreateBackordersLineItems

                // When no line is new to the ledger, the shipping preference is hidden and reset
                // to its first entry so a stale choice is not kept.
                if (newLedgerItem) ShippingPrefStack.Visibility = Visibility.Visible;
                else
                {
                    ShippingPrefStack.Visibility = Visibility.Collapsed;
                    ShipPrefCb.SelectedIndex = 0;

                }

                // The maintenance-kit checkbox is enabled only when design-tab lines exist; its
                // checked state later decides whether a MaintKitShip line is added.
                if (designTabOrderedList.Count() > 0)
                    MaintenanceKitShipsWithStructureCb.IsEnabled = true;
                else
                    MaintenanceKitShipsWithStructureCb.IsEnabled = false;

                if (designTabOrderedList.Count() > 0 || partsOrderedList.Count() > 0 || backorderedParts.Count() > 0)
                    PurchaseSummaryMainStack.Visibility = Visibility.Visible;
                else
                    PurchaseSummaryMainStack.Visibility = Visibility.Collapsed;

                // Cleared before the line-item calls below so the panel shows only this call's
                // lines.
                PurchaseSummaryStack.Children.Clear();

                #region DisplayLineItems
                foreach (DesignTabInformation dti in designTabOrderedList)
                {
                    // The structure count becomes the quantity of the MaintKitShip line added
                    // further down.
                    if (dti.ProductType == "Structure") structureCt++;
                    DesignTabDataCounts dtCounts = GetDesignTabCounts(dti);
                    dti.DT_Counts = dtCounts;

                    // Each design tab yields lists of per-unit prices, costs and surcharges plus a
                    // points value; the points are summed into maintKitCt, which is shown as total
                    // points.
                    CreateSummaryLineItem(dti, 
                                          out List<double> priceValues, 
                                          out List<double> costValues, 
                                          out List<double> surchargeValues, 
                                          out int pointsValue);

                    maintKitCt += pointsValue;
                    // Design-tab surcharge values are summed as returned, with no rounding until
                    // the surcharge line is built.
                    foreach (double surchargeValue in surchargeValues) surCharge += surchargeValue;
                    foreach (double unit in priceValues)
                    {
                        // Retail adds each unit rounded to cents while purchaseAmount keeps it
                        // unrounded; a unit of 12.3456 adds 12.35 to retailTotal and 12.3456 to
                        // purchaseAmount, so the two can differ by fractions of a cent per unit.
                        retailTotal += Math.Round(unit, 2);
                        purchaseAmount += unit;
                    }
                    foreach (double cost in costValues) designTabsCostTotal += cost;
                }
                #endregion DisplayLineItems

                #region UpdateLines
                // CAB part numbers already in the parts list are captured before the loop below
                // removes them from the dictionary, so an existing CAB line still keeps the CAB
                // panel visible.
                List<PartsTableExt> caps = partsOrderedList.Where(part => PDU.Instance.CAB_PartNumbers.Contains(part.PartNumber)).ToList();

                // Free CAB lines from a previous call carry a CAB part number with category PM or
                // a zero price. They are removed so the tier check below adds at most one free
                // item per call. Keys are copied to a list so the dictionary can be modified
                // inside the loop.
                List<string> removeList = _MainWindow.PurchasesPartsDictionary.Keys.ToList();
                foreach(string key in removeList)
                {
                    PartsTableExt part = _MainWindow.PurchasesPartsDictionary[key];
                    if ((PDU.Instance.CAB_PartNumbers.Contains(part.PartNumber) && part.Category == "PM")
                        || (PDU.Instance.CAB_PartNumbers.Contains(part.PartNumber) && part.Price == 0))
                        _MainWindow.PurchasesPartsDictionary.Remove(key);
                }


                // The CAB panel shows when design tabs exist and either the design-tab amount
                // reaches 25000 or a CAB part was already listed; with a listed CAB part but an
                // amount under 25000, the panel shows and no free item is added.
                if (designTabOrderedList.Count > 0 && (purchaseAmount >= 25000.00 || caps.Count > 0))
                {
                    CAB_Stack.Visibility = Visibility.Visible;
                    List<string> cabPNs = PDU.Instance.CAB_PartNumbers.ToList();
                    Dictionary<string,PartsTableExt> cabs = new Dictionary<string, PartsTableExt>();

                    // The tier branches below index cabs by the first three CAB part numbers,
                    // which cabs holds only when all three are present in PartsDictionary.
                    if(_MainWindow.PartsDictionary.ContainsKey(cabPNs[0]) && _MainWindow.PartsDictionary.ContainsKey(cabPNs[1]) && _MainWindow.PartsDictionary.ContainsKey(cabPNs[2]))
                    {
                        PartsTableExt pPart = _MainWindow.PartsDictionary[cabPNs[0]];
                        cabs.Add(pPart.PartNumber, pPart);

                        PartsTableExt dPart = _MainWindow.PartsDictionary[cabPNs[1]];
                        cabs.Add(dPart.PartNumber, dPart);

                        PartsTableExt tPart = _MainWindow.PartsDictionary[cabPNs[2]];
                        cabs.Add(tPart.PartNumber, tPart);
                    }

                    // The tiers pick one free CAB by amount: 25000 up to 50000 gives the first
                    // part number, 50000 up to 75000 the second, and 75000 or more the third, so
                    // 60000 adds the second. Each is a fresh zero-price PM line marked not
                    // selectable, the same marks the removal loop above looks for.
                    if (purchaseAmount >= 25000.00 && purchaseAmount < 50000.00)
                    {
                        PartsTableExt freeCAB = new PartsTableExt()
                        {
                            ItemID = Guid.NewGuid(),
                            PartNumber = cabs[cabPNs[0]].PartNumber,
                            Description = cabs[cabPNs[0]].Description,
                            Qty = 1,
                            LeadTimeDays = cabs[cabPNs[0]].LeadTimeDays,
                            LeadTime = cabs[cabPNs[0]].LeadTime,
                            Price = 0.00,
                            Category = "PM",
                            Selectable = "False"
                        };
                        _MainWindow.PurchasesPartsDictionary.Add(freeCAB.ItemID.ToString(), freeCAB);
                    }
                    else if(purchaseAmount >= 50000.00 && purchaseAmount < 75000.00)
                    {
                        // Second tier, same shape as the first, built from the second CAB part
                        // number.
                        PartsTableExt freeCAB = new PartsTableExt()
                        {
                            ItemID = Guid.NewGuid(),
                            PartNumber = cabs[cabPNs[1]].PartNumber,
                            Description = cabs[cabPNs[1]].Description,
                            Qty = 1,
                            LeadTimeDays =  cabs[cabPNs[1]].LeadTimeDays,
                            LeadTime = cabs[cabPNs[1]].LeadTime,
                            Price = 0.00,
                            Category = "PM",
                            Selectable = "False"
                        };
                        _MainWindow.PurchasesPartsDictionary.Add(freeCAB.ItemID.ToString(), freeCAB);
                    }
                    else if (purchaseAmount >= 75000.00)
                    {
                        // Top tier, no upper bound, built from the third CAB part number.
                        PartsTableExt freeCAB = new PartsTableExt()
                        {
                            ItemID = Guid.NewGuid(),
                            PartNumber = cabs[cabPNs[2]].PartNumber,
                            Description = cabs[cabPNs[2]].Description,
                            Qty = 1,
                            LeadTimeDays = cabs[cabPNs[2]].LeadTimeDays,
                            LeadTime = cabs[cabPNs[2]].LeadTime,
                            Price = 0.00,
                            Category = "PM",
                            Selectable = "False"
                        };
                        _MainWindow.PurchasesPartsDictionary.Add(freeCAB.ItemID.ToString(), freeCAB);
                    }
                }
                else
                {
                    CAB_Stack.Visibility = Visibility.Collapsed;
                }
                #endregion UpdateLines

                // With at least one structure and the ship-with-structure box checked, one
                // MaintKitShip line is kept with Qty equal to the structure count; three
                // structures give Qty 3 at the catalogue unit price.
                if (structureCt > 0 && MaintenanceKitShipsWithStructureCb.IsChecked == true)
                {
                    List<PartsTableExt> shippingParts = new List<PartsTableExt>();
                    foreach (KeyValuePair<string, PartsTableExt> pair in _MainWindow.PurchasesPartsDictionary)
                    {
                        if (pair.Value.PartNumber == "MaintKitShip")
                            shippingParts.Add(pair.Value);
                    }
                    if (shippingParts.Count == 0)
                    {
                        // Without a MaintKitShip entry in PartsDictionary, the unit price falls
                        // back to 999999.00.
                        double baseCost = _MainWindow.PartsDictionary.ContainsKey("MaintKitShip") ? _MainWindow.PartsDictionary["MaintKitShip"].Price : 999999.00;
                        PartsTableExt maintKitShip = new PartsTableExt()
                        {
                            ItemID = Guid.NewGuid(),
                            PartNumber = "MaintKitShip",
                            Description = "Maintenance Kit Shipping Charge",
                            Qty = structureCt,
                            LeadTimeDays = 28,
                            LeadTime = "4",
                            Price = baseCost,
                            Category = "Shipping",
                            Selectable = "False"
                        };
                        _MainWindow.PurchasesPartsDictionary.Add(maintKitShip.ItemID.ToString(), maintKitShip);
                    }
                    else
                    {
                        // An existing line only has its quantity updated, so its price and ItemID
                        // are kept.
                        _MainWindow.PurchasesPartsDictionary[shippingParts[0].ItemID.ToString()].Qty = structureCt;
                    }
                }



                //DISPLAY PURCHASE PARTS DICTIONARY
                List<PartsTableExt> partsOrderedByPrice = partsOrderedList.OrderBy(part => part.Price).ToList();
                // Display uses the list built earlier, sorted by ascending price. Only when that
                // list is empty does it fall back to every dictionary value, which then includes
                // any free CAB or shipping line added above.
                if(partsOrderedByPrice.Count() == 0 && _MainWindow.PurchasesPartsDictionary.Count > 0)
                {
                    partsOrderedByPrice = _MainWindow.PurchasesPartsDictionary.Values.OrderBy(part => part.Price).ToList();
                }

                #region CreatePartsLineItems
                foreach (PartsTableExt partItem in partsOrderedByPrice)
                {
                    // Part prices are per unit, so the retail and parts totals multiply by Qty; a
                    // unit of 3.333 with Qty 3 adds 10.00 to retailTotal and 9.999 to partsTotal.
                    CreatePartSummaryLineItem(partItem, 
                                              out List<double> priceValues, 
                                              out List<double> costValues, 
                                              out double surchargeItem);

                    // Each part's surcharge is added once, not multiplied by Qty.
                    surCharge += surchargeItem;
                    foreach (double unit in priceValues)
                    {
                        retailTotal += Math.Round(unit * partItem.Qty, 2);
                        partsTotal += unit * partItem.Qty;
                    }
                    foreach (double cost in costValues) partsCostTotal += cost * partItem.Qty;
                }
                #endregion CreatePartsLineItems

                // Backorder lines are shown but add nothing to any total.
                foreach (BasicCompData part in backorderedParts)
                {
                    CreateBackorderSummaryLineItem(part);
                }

                // Lead time is recalculated unless both a reviewed purchase and a backorder are
                // loaded.
                if (_ReviewPurchase == null || _BackorderPurchase == null) LeadTimeCalcBtn_Click(null, null);

                // The surcharge window is read from SurchargeInformation, so both date keys must
                // exist there.
                DateTime surchargeStart = StringHelper.Strings.ConvertStringToDateTime(_MainWindow.SurchargeInformation["SurchargePMStartDate"].Value);
                DateTime surchargeEnd = StringHelper.Strings.ConvertStringToDateTime(_MainWindow.SurchargeInformation["SurchargePMEndDate"].Value);

                // curTime is the stored purchase date when exactly one of review or backorder is
                // loaded. Otherwise, or if the date fails to parse, it stays at DateTime's
                // default.
                DateTime curTime = default(DateTime);
                if (_ReviewPurchase != null && _BackorderPurchase == null)
                    DateTime.TryParse(_ReviewPurchase.Date, out curTime);
                else if (_ReviewPurchase == null && _BackorderPurchase != null)
                    DateTime.TryParse(_BackorderPurchase.Date, out curTime);

                // A surcharge is considered for a new purchase whenever AddSurcharge is set, and
                // for a reviewed purchase only if its own date falls inside the surcharge window.
                if ((_BackorderPurchase == null && _MainWindow.AddSurcharge && _ReviewPurchase != null 
                    && curTime >= surchargeStart && curTime <= surchargeEnd)
                    || (_ReviewPurchase == null && _MainWindow.AddSurcharge))
                {
                    double surchargePerc;
                    // A missing or unparsable percentage leaves zero, which skips the surcharge.
                    // Current server time must also be inside the window, so an expired window
                    // adds nothing even for an older purchase dated within it.
                    double.TryParse(_MainWindow.SurchargeInformation["SurchargePercentage"].Value, out surchargePerc);

                    if(surchargePerc != 0 && timeTag >= surchargeStart && timeTag <= surchargeEnd)
                    {
                        // A reviewed purchase uses the percentage stored with it rather than the
                        // configured one.
                        if (_ReviewPurchase != null)
                            surchargePerc = Convert.ToDouble(_ReviewPurchase.SurchargePercent);

                        // The line's price is the accumulated per-line surcharge rounded to cents;
                        // no percentage is applied here.
                        double surchargeTotal = Math.Round(surCharge, 2);

                        // Set the global surcharge amount
                        if (_ReviewPurchase != null && _ReviewPurchase.SurchargeAmount == 0) 
                        {
                            // The stored amount is written only while it is still zero, so an
                            // amount already saved on the purchase is not replaced.
                            _ReviewPurchase.SurchargeAmount = surchargeTotal;
                        }

                        // Its SURCHARGE part number is what the removal at the start of the next
                        // call, the parts count and the surcharge-only checks all look for.
                        PartsTableExt surChargePart = new PartsTableExt()
                        {
                            ItemID = Guid.NewGuid(),
                            PartNumber = "SURCHARGE",
                            Description = "Material price increase surcharge",
                            Manufacturer = "Quavivan",
                            Qty = 1,
                            Discount = 0,
                            RegDiscount = 0,
                            LeadTimeDays = 7,
                            LeadTime = "1",
                            Price = surchargeTotal,
                            Category = "Shipping",
                            Selectable = "False"
                        };

                        // For a backorder the line is not added, so the surcharge stays out of
                        // both the dictionary and the totals.
                        if (_BackorderPurchase == null)
                        {
                            _MainWindow.PurchasesPartsDictionary.Add(surChargePart.ItemID.ToString(), surChargePart);
                            List<double> priceValues;
                            List<double> costValues;
                            double totalItem;

                            // The line's own surcharge output is not added to surCharge, so the
                            // surcharge is not counted into itself; with Qty 1, prices are added
                            // without multiplying.
                            CreatePartSummaryLineItem(surChargePart, out priceValues, out costValues, out totalItem);


                            foreach (double unit in priceValues)
                            {
                                retailTotal += unit;
                                partsTotal += unit;
                            }
                            foreach (double cost in costValues) partsCostTotal += cost;
                        }
                    }
                }
                // The cost total is rounded once, after any surcharge cost has been added to the
                // parts cost.
                costPriceTotal = Math.Round(designTabsCostTotal + partsCostTotal, 2);

                // The colour confirmation is hidden with no lines, shown for a new purchase with
                // lines, and left as it is for a reviewed or backorder purchase.
                if (designTabOrderedList.Count() == 0 && partsOrderedList.Count() == 0)
                {
                    BottomColorConfimation.Visibility = Visibility.Hidden;
                }
                else if (designTabOrderedList.Count() > 0 || partsOrderedList.Count() > 0)
                {
                    if (_ReviewPurchase == null && _BackorderPurchase == null)
                        BottomColorConfimation.Visibility = Visibility.Visible;
                }

                // Freight is shown only when the design-tab amount is positive, so a parts-only
                // purchase hides it.
                if (purchaseAmount > 0)
                {
                    FreightStack.Visibility = Visibility.Visible;
                }
                else FreightStack.Visibility = Visibility.Collapsed;

                #region SetCurrentTotals
                DesignTabsTotalTb.Text = StringUtilities.ConvertToCurrencyText(purchaseAmount);
                DesignTabsCostTotalTb.Text = StringUtilities.ConvertToCurrencyText(designTabsCostTotal);

                PartsTotalTb.Text = StringUtilities.ConvertToCurrencyText(partsTotal);
                PartsCostTotalTb.Text = StringUtilities.ConvertToCurrencyText(partsCostTotal);

                RetailPriceTotalTb.Text = StringUtilities.ConvertToCurrencyText(retailTotal);
                CostPriceTotalTb.Text = StringUtilities.ConvertToCurrencyText(costPriceTotal);

                DesignTabsCountTb.Text = _MainWindow.PurchasesDesignTabDictionary.Values.Count().ToString();
                

                TotalPointsTb.Text = maintKitCt.ToString();
                // designTabPoints sums the discounted value of every points entry; it is shown as
                // savings and subtracted from cost.
                double designTabPoints = 0;
                foreach (PointsData pointsData in PointsDictionary.Values)
                {
                    designTabPoints += pointsData.TotalDiscountedValue;
                }
                // Spent points that fail to parse count as zero, so available points then equal
                // the total; 12 total with 5 spent shows 7.
                int.TryParse(SpentPointsTb.Text.Trim(), out int spentPoints);
                PointsAvailableTb.Text = (maintKitCt - spentPoints).ToString();

                CostPriceFreightPointsTotalTb.Text = StringUtilities.ConvertToCurrencyText(costPriceTotal - designTabPoints);
                SavingsTb.Text = StringUtilities.ConvertToCurrencyText(designTabPoints);

                // The SURCHARGE line is left out of the displayed parts count; the loop stops
                // after the first one found.
                int partsCount = _MainWindow.PurchasesPartsDictionary.Values.Count();
                foreach (PartsTableExt ptExt in _MainWindow.PurchasesPartsDictionary.Values)
                {
                    if (ptExt.PartNumber == "SURCHARGE") { partsCount--; break; }
                }
                PartsCountTb.Text = partsCount.ToString();

                // The retail total is read back from its formatted text so the freight comparisons
                // use the same cent-rounded figure that is displayed.
                double retailPriceTotal = Math.Round(StringUtilities.GetDoubleFromCurrency(RetailPriceTotalTb.Text), 2);

                // Freight text starts empty. A backorder purchase matches no branch below, so its
                // text stays empty and counts as zero freight.
                FreightTotalTb.Text = string.Empty;
                // An empty purchase clears any earlier freight estimate, so the next non-zero
                // total triggers a recalculation.
                if (retailPriceTotal == 0) _MainWindow.PurchaseData.FreightEstimate = 0;

                // For a new purchase without an FQNumber, freight is recalculated when no estimate
                // exists or the retail total changed since it was computed. An unchanged total
                // shows the stored estimate, and a final freight value overrides both.
                if (_ReviewPurchase == null && _BackorderPurchase == null && _MainWindow.PurchaseData.FQNumber == string.Empty)
                {
                    if (_MainWindow.PurchaseData.FreightEstimate == 0 || (_MainWindow.PurchaseData.PurchaseTotal != retailPriceTotal && retailPriceTotal != 0))
                        FreightCalculation(retailPriceTotal, FreightCalcBtn, FreightTotalTb);

                    if (_MainWindow.PurchaseData.FreightEstimate != 0 && _MainWindow.PurchaseData.PurchaseTotal == retailPriceTotal && retailPriceTotal != 0)
                    {
                        FreightTotalTb.Text = StringHelper.Numbers.ConvertToCurrencyText(_MainWindow.PurchaseData.FreightEstimate);
                    }
                    if (_MainWindow.PurchaseData.FreightFinal != 0)
                    {
                        FreightTotalTb.Text = StringHelper.Numbers.ConvertToCurrencyText(_MainWindow.PurchaseData.FreightFinal);
                    }
                }
                else if (_ReviewPurchase != null && _BackorderPurchase == null && _ReviewPurchase.FQNumber != string.Empty && _ReviewPurchase.FreightEstimate != 0)
                {
                    // A reviewed purchase with an FQNumber and an estimate shows that stored
                    // estimate without recalculating.
                    FreightTotalTb.Text = StringHelper.Numbers.ConvertToCurrencyText(_ReviewPurchase.FreightEstimate);
                }
                else if (_ReviewPurchase != null && _BackorderPurchase == null && _ReviewPurchase.FQNumber == string.Empty)
                {
                    // A reviewed purchase without an FQNumber follows the same rules as a new one
                    // but reads and compares its own stored totals.
                    if (_ReviewPurchase.FreightEstimate == 0 || (_ReviewPurchase.PurchaseTotal != retailPriceTotal && retailPriceTotal != 0))
                        FreightCalculation(retailPriceTotal, FreightCalcBtn, FreightTotalTb);

                    if (_ReviewPurchase.FreightEstimate != 0 && _ReviewPurchase.PurchaseTotal == retailPriceTotal && retailPriceTotal != 0)
                    {
                        FreightTotalTb.Text = StringHelper.Numbers.ConvertToCurrencyText(_ReviewPurchase.FreightEstimate);
                    }
                    if (_ReviewPurchase.FreightFinal != 0)
                    {
                        FreightTotalTb.Text = StringHelper.Numbers.ConvertToCurrencyText(_ReviewPurchase.FreightFinal);
                    }
                }
                else if (_ReviewPurchase == null && _BackorderPurchase == null && _MainWindow.PurchaseData.FQNumber != string.Empty)
                {
                    // A new purchase with an FQNumber shows its final freight without
                    // recalculating.
                    FreightTotalTb.Text = StringHelper.Numbers.ConvertToCurrencyText(_MainWindow.PurchaseData.FreightFinal);
                }

                // A part numbered "---" switches the submit label to pending parts.
                bool containsCCO = false;
                foreach (KeyValuePair<string,PartsTableExt> pair in _MainWindow.PurchasesPartsDictionary)
                {
                    if (pair.Value.PartNumber == "---")
                    { 
                        containsCCO = true;
                        break;
                    }
                }

                // In the first purchase mode the label shows what is still pending, and later
                // assignments win: a backorder label overrides pending parts, which overrides
                // pending freight. In any other mode, missing freight is shown as $0.00 with the
                // plain submit label.
                if (cbPurchaseMode.SelectedIndex == 0)
                {
                    if ((FreightTotalTb.Text == string.Empty || FreightTotalTb.Text == "Call") && !containsCCO)
                        SubmitBtn.Content = "Submit\nPending Freight";
                    else
                        SubmitBtn.Content = "Submit Purchase";

                    if (containsCCO == true)
                    {
                        SubmitBtn.Content = "Submit\nPending Parts";
                        SubmitBtn.UpdateLayout();
                    }
                    if (_BackorderPurchase != null && _BackorderPurchase.IsBackorder)
                    {
                        SubmitBtn.Content = "Submit\nBackorder";
                        SubmitBtn.UpdateLayout();
                    }
                }
                else
                {
                    if (FreightTotalTb.Text == string.Empty || FreightTotalTb.Text == "Call")
                    {
                        FreightTotalTb.Text = "$0.00";

                        SubmitBtn.Content = "Submit Purchase";
                    }
                }

                // Empty or "Call" freight counts as zero in the cost-plus-freight total.
                double freight = ((FreightTotalTb.Text != string.Empty)
                                   && (FreightTotalTb.Text != "Call")) ?
                                      StringHelper.Numbers.GetDoubleFromCurrency(FreightTotalTb.Text) : 0;
                freight = Math.Round(freight, 2);

                CostPriceFreightTotalTb.Text = StringUtilities.ConvertToCurrencyText(Math.Round(costPriceTotal + freight, 2));

                // This flag tests only whether any part exists. Combined below with no design tabs
                // and a single SURCHARGE line, it marks a purchase holding nothing but the
                // surcharge.
                bool ifPartsExistAndNoDesignTabs = _MainWindow.PurchasesPartsDictionary.Count > 0;
                bool ifOnlySurChargeExistAndNoDesignTabs = _MainWindow.PurchasesPartsDictionary.Count == 1 && _MainWindow.PurchasesPartsDictionary.First().Value.PartNumber.ToUpper().Trim() == "SURCHARGE";
                bool ifDesignTabsExist = _MainWindow.PurchasesDesignTabDictionary.Count > 0;
                bool ifNothingExists = ifDesignTabsExist == false && ifPartsExistAndNoDesignTabs == false;

                // For a new or reviewed purchase, submit is enabled only when design-tab or part
                // lines were built; a backorder can always be submitted.
                if (_BackorderPurchase == null)
                {
                    //Enable or disable submit purchase button
                    if (designTabOrderedList.Count() == 0 && partsOrderedList.Count() == 0)
                    {
                        SubmitBtn.Opacity = 0.5;
                        SubmitBtn.IsEnabled = false;
                    }
                    else
                    {
                        SubmitBtn.Opacity = 1;
                        SubmitBtn.IsEnabled = true;
                    }

                    // A purchase holding nothing, or only the SURCHARGE line, gets the plain
                    // submit text back, dropping any pending label set above.
                    if (ifNothingExists || (ifDesignTabsExist == false && ifPartsExistAndNoDesignTabs == true && ifOnlySurChargeExistAndNoDesignTabs == true))
                    {
                        SubmitBtn.Content = "Submit Purchase";
                    }
                }
                else
                {
                    SubmitBtn.Opacity = 1;
                    SubmitBtn.IsEnabled = true;
                    // The same reset applies to a backorder, but the label is then set back to the
                    // backorder text.
                    if (ifNothingExists || (ifDesignTabsExist == false && ifPartsExistAndNoDesignTabs == true && ifOnlySurChargeExistAndNoDesignTabs == true))
                    {
                        SubmitBtn.Content = "Submit Purchase";
                        if (_BackorderPurchase != null) SubmitBtn.Content = "Submit\nBackorder";
                    }
                }
                #endregion SetCurrentTotals
            }
            else if (PurchaseSummaryStack != null && _MainWindow.PurchasesDesignTabDictionary.Count == 0 && _MainWindow.PurchasesPartsDictionary.Count == 0 && (_BackorderPurchase != null && _BackorderPurchase.BackorderItems.Values.Count == 0))
            {
                // An empty backorder resets the panel, the third-party and ENG item collections
                // and all totals to zero, but submit stays enabled with the backorder label.
                PurchaseSummaryStack.Children.Clear();
                _LoadedThirdPartyItemsDictionary.Clear();
                _ThirdPartyItemsDictionary.Clear();
                _ENGItemsDictionary.Clear();
                ShippingPrefStack.Visibility = Visibility.Collapsed;
                ShipPrefCb.SelectedIndex = 0;
                // Freight and lead time are recalculated after clearing so they reflect the
                // emptied purchase.
                FreightCalcFunction();
                LeadTimeCalcBtn_Click(null, null);
                DesignTabsTotalTb.Text = StringUtilities.ConvertToCurrencyText(0);
                DesignTabsCostTotalTb.Text = StringUtilities.ConvertToCurrencyText(0);
                PartsTotalTb.Text = StringUtilities.ConvertToCurrencyText(0);
                PartsCostTotalTb.Text = StringUtilities.ConvertToCurrencyText(0);
                RetailPriceTotalTb.Text = StringUtilities.ConvertToCurrencyText(0);
                CostPriceTotalTb.Text = StringUtilities.ConvertToCurrencyText(0);
                DesignTabsCountTb.Text = _MainWindow.PurchasesDesignTabDictionary.Values.Count().ToString();
                PartsCountTb.Text = _MainWindow.PurchasesPartsDictionary.Values.Count().ToString();
                CostPriceFreightTotalTb.Text = StringUtilities.ConvertToCurrencyText(0);
                if (_BackorderPurchase == null)
                {
                    bool ifPartsExistAndNoDesignTabs = _MainWindow.PurchasesPartsDictionary.Count > 0;
                    bool ifOnlySurChargeExistAndNoDesignTabs = _MainWindow.PurchasesPartsDictionary.Count == 1 && _MainWindow.PurchasesPartsDictionary.First().Value.PartNumber.ToUpper().Trim() == "SURCHARGE";
                    bool ifDesignTabsExist = _MainWindow.PurchasesDesignTabDictionary.Count > 0;
                    
                    if ((ifDesignTabsExist == false && ifPartsExistAndNoDesignTabs == false)
                        || (ifDesignTabsExist == false && ifPartsExistAndNoDesignTabs == true && ifOnlySurChargeExistAndNoDesignTabs == true))
                    {
                        SubmitBtn.Content = "Submit Purchase";
                        SubmitBtn.Opacity = 0.5;
                        SubmitBtn.IsEnabled = false;
                    }
                    else
                    {
                        SubmitBtn.Opacity = 1;
                        SubmitBtn.IsEnabled = true;
                    }
                }
                else
                {
                    SubmitBtn.Opacity = 1;
                    SubmitBtn.IsEnabled = true;

                    if (_BackorderPurchase != null) SubmitBtn.Content = "Submit\nBackorder";
                }
            }
            else
            {
                // With no backorder, no design tabs and either no parts or only the SURCHARGE
                // line, the panel and totals are reset and submit is disabled, since a lone
                // surcharge does not count as content.
                if ((PurchaseSummaryStack != null && _MainWindow.PurchasesDesignTabDictionary.Count == 0 && (_MainWindow.PurchasesPartsDictionary.Count == 0 || (_MainWindow.PurchasesPartsDictionary.Count == 1 && _MainWindow.PurchasesPartsDictionary.First().Value.PartNumber.ToUpper().Trim() == "SURCHARGE")) && (_BackorderPurchase == null)))
                {
                    PurchaseSummaryStack.Children.Clear();
                    _LoadedThirdPartyItemsDictionary.Clear();
                    _ThirdPartyItemsDictionary.Clear();
                    _ENGItemsDictionary.Clear();
                    ShippingPrefStack.Visibility = Visibility.Collapsed;
                    FreightCalcFunction();
                    LeadTimeCalcBtn_Click(null, null);
                    DesignTabsTotalTb.Text = StringUtilities.ConvertToCurrencyText(0);
                    DesignTabsCostTotalTb.Text = StringUtilities.ConvertToCurrencyText(0);
                    PartsTotalTb.Text = StringUtilities.ConvertToCurrencyText(0);
                    PartsCostTotalTb.Text = StringUtilities.ConvertToCurrencyText(0);
                    RetailPriceTotalTb.Text = StringUtilities.ConvertToCurrencyText(0);
                    CostPriceTotalTb.Text = StringUtilities.ConvertToCurrencyText(0);
                    DesignTabsCountTb.Text = _MainWindow.PurchasesDesignTabDictionary.Values.Count().ToString();
                    PartsCountTb.Text = _MainWindow.PurchasesPartsDictionary.Values.Count().ToString();
                    CostPriceFreightTotalTb.Text = StringUtilities.ConvertToCurrencyText(0);
                    // Adding parts and design tabs is re-enabled, and _PQ_Dictionary cleared, only
                    // for a new purchase; a reviewed purchase keeps those controls as they are.
                    if (_ReviewPurchase == null)
                    {
                        _PQ_Dictionary.Clear();
                        AddPartBtn.Opacity = 1;
                        AddPartBtn.IsEnabled = true;
                        AddQuotedPartsBtn.Opacity = 1;
                        AddQuotedPartsBtn.IsEnabled = true;
                        AddDesignTabBtn.Opacity = 1;
                        AddDesignTabBtn.IsEnabled = true;
                        ClearDesignTabsBtn.Opacity = 1;
                        ClearDesignTabsBtn.IsEnabled = true;
                    }
                    if(_BackorderPurchase == null)
                    {
                        bool ifPartsExistAndNoDesignTabs = _MainWindow.PurchasesPartsDictionary.Count > 0;
                        bool ifOnlySurChargeExistAndNoDesignTabs = _MainWindow.PurchasesPartsDictionary.Count == 1 && _MainWindow.PurchasesPartsDictionary.First().Value.PartNumber.ToUpper().Trim() == "SURCHARGE";
                        bool ifDesignTabsExist = _MainWindow.PurchasesDesignTabDictionary.Count > 0;
                        if ((ifDesignTabsExist == false && ifPartsExistAndNoDesignTabs == false)
                            || (ifDesignTabsExist == false && ifPartsExistAndNoDesignTabs == true && ifOnlySurChargeExistAndNoDesignTabs == true))
                        {
                            SubmitBtn.Content = "Submit Purchase";
                            SubmitBtn.Opacity = 0.5;
                            SubmitBtn.IsEnabled = false;
                        }
                        else
                        {
                            SubmitBtn.Opacity = 1;
                            SubmitBtn.IsEnabled = true;
                        }
                    }
                    else
                    {
                        SubmitBtn.Opacity = 1;
                        SubmitBtn.IsEnabled = true;

                        if (_BackorderPurchase != null) SubmitBtn.Content = "Submit\nBackorder";
                    }
                }
            }
        }
    }
}
