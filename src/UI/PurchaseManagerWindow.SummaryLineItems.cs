/*
 * Builds the rows of the window's purchase summary and prices the parts behind them. The two
 * line-item builders each turn one record into a horizontal StackPanel of read-only TextBoxes and
 * buttons. Each one copies size, margin and alignment from the template controls named POS_*,
 * appends the row to PurchaseSummaryStack, and hands back the MSRP and discounted unit price
 * through out lists. So the order in which callers invoke them is the order the rows appear. The
 * surface-mount helper builds BOMPart records from a design tab's counts, priced from the shared
 * ComponentPricing table. The discount helper averages the first value of each dictionary entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PurchaseManager.Utilities;

namespace PurchaseManager.UI
{
    /******************************  REGION COMMENT PATCH ******************************/

    /// <summary>
    /// This portion of the Purchase Manager Window file was made to keep all Helper Methods in separate
    /// region/section that will allow easier detection of compile breaking code modifications.
    /// </summary>
    public partial class PurchaseManagerWindow : Window
    {
        /// <summary>
        /// Averages Item1 of every entry and ignores Item2, then rounds to two decimals. For
        /// example, entries of 10.0, 15.0 and 20.0 give 45.0 / 3 = 15.0. An empty dictionary
        /// divides 0.0 by 0, which yields NaN, and Math.Round passes NaN through unchanged.
        /// </summary>
        private double GetAverageDiscountFromDictionary(Dictionary<string, (double, double)> DiscDictionary)
        {
            double avgDisc = 0.0;
            double totalDisc = 0.0;

            foreach (KeyValuePair<string, (double, double)> kvp in DiscDictionary)
                totalDisc += kvp.Value.Item1;

            // Count is the number of entries, so each key weighs equally no matter what its Item2
            // holds.
            avgDisc = totalDisc / DiscDictionary.Count;

            return Math.Round(avgDisc, 2);
        }


        /// <summary>
        /// Returns one BOMPart per surface-mount entry in the design tab. Each part is priced from
        /// ComponentPricing.ComponentPrices and scaled by PriceAdj. All parts share one lead time,
        /// and Points is set to zero.
        /// </summary>
        List<PurchaseManager.DataStructures.BOMPart> GetSurfaceMountForComponent(PurchaseManager.DataStructures.DesignTabInformation dti, double PriceAdj)
        {
            // The lead time starts from the "Quavivan" entry of the main window's lead-time table.
            // If that text does not parse as an integer, TryParse leaves leadTime at 0.
            int.TryParse(this._MainWindow.LeadTimesDictionary["Quavivan"].LeadTime, out int leadTime);
            List<PurchaseManager.DataStructures.BOMPart> componentsList = new List<PurchaseManager.DataStructures.BOMPart>();
            // A distributor value of -1 means no override; any other value replaces the table lead
            // time for every part in the list.
            if (this._Distributor.QuavivanLeadtime != -1)
                leadTime = this._Distributor.QuavivanLeadtime;

            double totalComponent = 0.0;
            PurchaseManager.DataStructures.DesignTabDataCounts dtCounts = dti.DT_Counts;

            foreach (KeyValuePair<string, PurchaseManager.DataStructures.SurfaceMountType> surfaceMount in dti.DT_Counts.SurfaceMountDictionary)
            {
                // The sentinel price stays in place when the part has no entry in the price table
                // or when pricing throws. It is checked again below to flag the description.
                double smPrice = 99999.0;

                if (PurchaseManager.DataStructures.ComponentPricing.ComponentPrices.ContainsKey(surfaceMount.Key))
                {
                    try
                    {
                        double unformattedPrice = PurchaseManager.DataStructures.ComponentPricing.ComponentPrices[surfaceMount.Key];
                        // The smart cable price is looked up on each pass but is added only for
                        // post plates on R5 systems. The system type comparison ignores case
                        // because of ToUpper. Example: a base price of 100.00, a cable price of
                        // 20.00 and PriceAdj 1.1 give (100 + 20) × 1.1 = 132.00.
                        double smartCableCost = PurchaseManager.Utilities.Utilities.GetPriceForPart(this._MainWindow, "AE-7190-R5UC");
                        if (this._MainWindow.SurfaceMountPostPlates.Contains(surfaceMount.Key) && surfaceMount.Value.SystemType.ToUpper() == "R5")
                            unformattedPrice += smartCableCost;

                        smPrice = unformattedPrice * PriceAdj;
                    }
                    catch (Exception) { }
                }


                int qty = Convert.ToInt32(surfaceMount.Value.Qty);
                // The discount comes from the window's per-part discount logic, given the part
                // key, an empty second argument and the design tab counts.
                double componentDiscount = this.GetDiscountForPart(surfaceMount.Key, string.Empty, dtCounts);
                PurchaseManager.DataStructures.BOMPart component = new PurchaseManager.DataStructures.BOMPart()
                {
                    Item = surfaceMount.Key,
                    Count = qty,
                    Price = smPrice,
                    Discount = componentDiscount,
                    LeadTime = leadTime.ToString(),
                    Points = 0
                };

                double total = component.Price * component.Count;
                totalComponent += total;

                // The sentinel is compared after the same scaling, 99999.0 × PriceAdj, so the
                // equality still holds for any adjustment. For example, PriceAdj 1.1 gives
                // 109998.9 on both sides. Unpriced parts get a trailing " *" on their description.
                if (smPrice == (99999.0 * PriceAdj))
                    component.Description = $"{surfaceMount.Value.Description} *";
                else
                    component.Description = $"{surfaceMount.Value.Description}";

                componentsList.Add(component);
            }

            return componentsList;
        }


        /// <summary>
        /// Adds one summary row for a design tab structure. The row shows the structure number, the
        /// tab header as the description, the quantity and the price. When discounts are enabled it
        /// also shows discount, your cost and total. Each out list gets exactly one value: the
        /// adjusted MSRP and the discounted unit price.
        /// </summary>
        private void CreateBasicSummaryLineItem(PurchaseManager.DataStructures.DesignTabInformation data, int qty, double discountMultiplier, out List<double> msrp_price_value, out List<double> discountedPrice)
        {
            // CurrentPrice is a currency string. It is parsed back to a number with
            // StringUtilities.GetDoubleFromCurrency wherever arithmetic is needed.
            string partPrice = data.CurrentPrice;
            discountedPrice = new List<double>();
            msrp_price_value = new List<double>();

            StackPanel lineItemStack = new StackPanel()
            {
                Orientation = this.POS_LineItemStackTemplate.Orientation,
                Margin = this.POS_LineItemStackTemplate.Margin
            };

            Brush partNumBrush = GraphicsHelper.Converter.GetBrushFromHexString("#FFD2D2D2");
            Brush descBrush = GraphicsHelper.Converter.GetBrushFromHexString("#FFE6E6E6");

            FontWeight partNumFontWeight = FontWeights.DemiBold;
            FontWeight descFontWeight = FontWeights.DemiBold;
            FontWeight qtyFontWeight = FontWeights.DemiBold;
            FontWeight totalFontWeight = FontWeights.DemiBold;

            string partStructNumber = $"{data.Header}";
            // The parsed price is scaled by the distributor's PriceAdjustment before it is
            // reported to the caller. Example: "$200.00" with an adjustment of 1.05 gives 210.00.
            double price_msrp = PurchaseManager.Utilities.StringUtilities.GetDoubleFromCurrency(partPrice) * this.Distributor.PriceAdjustment;
            msrp_price_value.Add(price_msrp);

            // discountMultiplier is applied here as a percentage off. Example: 210.00 at 15 gives
            // 210 × 0.85 = 178.50.
            double price_Discounted = price_msrp * ((100.0 - discountMultiplier) / 100.0);
            discountedPrice.Add(price_Discounted);

            TextBox partNumber = new TextBox()
            {
                Text = data.StructureNumber,
                BorderThickness = this.POS_PartNumTb.BorderThickness,
                FontWeight = partNumFontWeight,
                Width = this.POS_PartNumTb.Width,
                Height = this.POS_PartNumTb.Height,
                Margin = this.POS_PartNumTb.Margin,
                Background = partNumBrush,
                VerticalContentAlignment = this.POS_PartNumTb.VerticalContentAlignment,
                IsHitTestVisible = this.POS_PartNumTb.IsHitTestVisible,
                IsReadOnly = this.POS_PartNumTb.IsReadOnly,
                IsTabStop = false
            };
            lineItemStack.Children.Add(partNumber);

            TextBox description = new TextBox()
            {
                Text = partStructNumber,
                BorderThickness = this.POS_DescTb.BorderThickness,
                FontWeight = descFontWeight,
                Width = this.POS_DescTb.Width,
                Height = this.POS_DescTb.Height,
                Margin = this.POS_DescTb.Margin,
                Background = descBrush,
                VerticalContentAlignment = this.POS_DescTb.VerticalContentAlignment,
                IsHitTestVisible = this.POS_DescTb.IsHitTestVisible,
                IsReadOnly = this.POS_DescTb.IsReadOnly,
                IsTabStop = false
            };
            lineItemStack.Children.Add(description);

            TextBox Qty = new TextBox()
            {
                Text = qty.ToString(),
                BorderThickness = this.POS_QtyTb.BorderThickness,
                FontWeight = qtyFontWeight,
                Width = this.POS_QtyTb.Width,
                Height = this.POS_QtyTb.Height,
                Margin = this.POS_QtyTb.Margin,
                Background = descBrush,
                VerticalContentAlignment = this.POS_QtyTb.VerticalContentAlignment,
                HorizontalContentAlignment = this.POS_QtyTb.HorizontalContentAlignment,
                IsHitTestVisible = this.POS_QtyTb.IsHitTestVisible,
                IsReadOnly = this.POS_QtyTb.IsReadOnly,
                IsTabStop = false
            };
            lineItemStack.Children.Add(Qty);

            // The MSRP cell shows the unparsed CurrentPrice text, not the adjusted value that was
            // reported through msrp_price_value.
            TextBox MSRP = new TextBox()
            {
                Text = partPrice,
                BorderThickness = this.POS_MSRPTb.BorderThickness,
                FontWeight = totalFontWeight,
                Width = this.POS_MSRPTb.Width,
                Height = this.POS_MSRPTb.Height,
                Margin = this.POS_MSRPTb.Margin,
                Background = partNumBrush,
                VerticalContentAlignment = this.POS_MSRPTb.VerticalContentAlignment,
                HorizontalContentAlignment = this.POS_MSRPTb.HorizontalContentAlignment,
                IsHitTestVisible = this.POS_MSRPTb.IsHitTestVisible,
                IsTabStop = false
            };
            lineItemStack.Children.Add(MSRP);

            // discountEnabled decides whether the row gets discount and your-cost cells before the
            // total, or only a total.
            if (this.discountEnabled)
            {
                TextBox Disc = new TextBox()
                {
                    Text = (discountMultiplier != 1.0) ? $"{discountMultiplier * 100.0}%" : "---",
                    BorderThickness = this.POS_DiscountTb.BorderThickness,
                    FontWeight = this.POS_DiscountTb.FontWeight,
                    Width = this.Header_DiscountLblTb.Width,
                    Height = this.POS_DiscountTb.Height,
                    Margin = this.POS_DiscountTb.Margin,
                    Background = this.POS_DiscountTb.Background,
                    VerticalContentAlignment = this.POS_DiscountTb.VerticalContentAlignment,
                    HorizontalContentAlignment = this.POS_DiscountTb.HorizontalContentAlignment,
                    IsHitTestVisible = this.POS_DiscountTb.IsHitTestVisible,
                    IsReadOnly = true,
                    IsTabStop = false
                };
                lineItemStack.Children.Add(Disc);

                TextBox YourCost = new TextBox()
                {
                    Text = (discountMultiplier != 1.0) ? (PurchaseManager.Utilities.StringUtilities.GetDoubleFromCurrency(partPrice) * ((100.0 - discountMultiplier) / 100.0)).ConvertToCurrencyText() : "---",
                    BorderThickness = this.POS_YourCostTb.BorderThickness,
                    FontWeight = this.POS_YourCostTb.FontWeight,
                    Width = this.POS_YourCostTb.Width,
                    Height = this.POS_YourCostTb.Height,
                    Margin = this.POS_YourCostTb.Margin,
                    Background = this.POS_YourCostTb.Background,
                    VerticalContentAlignment = this.POS_YourCostTb.VerticalContentAlignment,
                    HorizontalContentAlignment = this.POS_YourCostTb.HorizontalContentAlignment,
                    IsHitTestVisible = this.POS_YourCostTb.IsHitTestVisible,
                    IsReadOnly = true,
                    IsTabStop = false
                };
                lineItemStack.Children.Add(YourCost);

                double partPriceFromCurrency = PurchaseManager.Utilities.StringUtilities.GetDoubleFromCurrency(partPrice);
                // The discounted total is the discounted unit price times the quantity. It shows
                // "---" when the discounted price is exactly zero.
                TextBox Total = new TextBox()
                {
                    Text = (price_Discounted != 0) ? (price_Discounted * Convert.ToDouble(qty)).ConvertToCurrencyText() : "---",
                    BorderThickness = this.POS_TotalTb.BorderThickness,
                    FontWeight = totalFontWeight,
                    Width = this.POS_TotalTb.Width,
                    Height = this.POS_TotalTb.Height,
                    Margin = this.POS_TotalTb.Margin,
                    Background = descBrush,
                    VerticalContentAlignment = this.POS_TotalTb.VerticalContentAlignment,
                    HorizontalContentAlignment = this.POS_TotalTb.HorizontalContentAlignment,
                    IsHitTestVisible = this.POS_TotalTb.IsHitTestVisible,
                    IsReadOnly = true,
                    IsTabStop = false
                };
                lineItemStack.Children.Add(Total);
            }
            else
            {
                double partPriceFromCurrency = PurchaseManager.Utilities.StringUtilities.GetDoubleFromCurrency(partPrice);
                // Without discounts, the total uses the parsed CurrentPrice times the quantity,
                // with no distributor adjustment. It shows "---" for a zero price.
                TextBox Total = new TextBox()
                {
                    Text = (partPriceFromCurrency != 0) ? (partPriceFromCurrency * Convert.ToDouble(qty)).ConvertToCurrencyText() : "---",
                    BorderThickness = this.POS_TotalTb.BorderThickness,
                    FontWeight = totalFontWeight,
                    Width = this.POS_TotalTb.Width,
                    Height = this.POS_TotalTb.Height,
                    Margin = this.POS_TotalTb.Margin,
                    Background = descBrush,
                    VerticalContentAlignment = this.POS_TotalTb.VerticalContentAlignment,
                    HorizontalContentAlignment = this.POS_TotalTb.HorizontalContentAlignment,
                    IsHitTestVisible = this.POS_TotalTb.IsHitTestVisible,
                    IsReadOnly = true,
                    IsTabStop = false
                };
                lineItemStack.Children.Add(Total);
            }

            // The row is tagged with the structure number so that later code can find it among the
            // children of PurchaseSummaryStack.
            lineItemStack.Tag = data.StructureNumber;
            this.PurchaseSummaryStack.Children.Add(lineItemStack);
        }

        /// <summary>
        /// Adds one summary row for a part record and returns the adjusted MSRP, the discounted
        /// unit price and the rounded surcharge. It also writes the part's regular discount back
        /// into data.RegDiscount. The row layout depends on three settings: whether the purchase is
        /// a backorder, whether discounts are enabled, and the purchase mode.
        /// </summary>
        private void CreatePartSummaryLineItem(PurchaseManager.DataStructures.PartsTableExt data, out List<double> msrp_price_value, out List<double> discountedPrice, out double roundedSurcharge)
        {
            bool verbose = true;
            // roundedSurcharge is assigned before any other work, because the out parameter must
            // be set on every path.
            roundedSurcharge = 0.0;

            string partPrice = data.Price.ConvertToCurrencyText();
            discountedPrice = new List<double>();
            msrp_price_value = new List<double>();
            StackPanel lineItemStack = new StackPanel()
            {
                Orientation = this.POS_LineItemStackTemplate.Orientation,
                Margin = this.POS_LineItemStackTemplate.Margin
            };

            Brush partNumBrush = GraphicsHelper.Converter.GetBrushFromHexString("#FFD2D2D2");
            Brush descBrush = GraphicsHelper.Converter.GetBrushFromHexString("#FFE6E6E6");

            //Both of these are now for the SURCHARGE line item. Cannot touch another style.
            Brush partNumTransparentBrush = Brushes.Transparent;
            Brush descTransparentBrush = Brushes.Transparent;

            FontWeight partNumFontWeight = FontWeights.Normal;
            FontWeight descFontWeight = FontWeights.Normal;
            FontWeight qtyFontWeight = FontWeights.Normal;
            FontWeight totalFontWeight = FontWeights.Normal;

            // The regular discount is stored on the record before any choice is made, so the
            // record keeps it even when a different rate is shown.
            data.RegDiscount = this.GetRegDiscountForPart(data.PartNumber);

            double discountRate = data.RegDiscount;

            // A nonzero per-line discount replaces the regular rate. Example: a RegDiscount of 10
            // and a Discount of 12 give 12.
            if (data.Discount != 0d)
                discountRate = data.Discount;

            // In any of these cases the line's own Discount is used even when it is zero: a
            // purchase under review, the applied promo code matching this line's code, a quoted
            // item, or any promo code on the line. Example: a RegDiscount of 10, a Discount of 0
            // and a promo code set give 0.
            if (this._ReviewPurchase != null || (this._PromoCodeApplied != string.Empty && this._PromoCodeApplied == data.PromoCode) || this._QuotedPartsDictionary.ContainsKey(data.ItemID.ToString()) || data.PromoCode != string.Empty)
                discountRate = data.Discount;

            // MaintKitShip keeps its raw price. Every other part number is scaled by the
            // distributor's PriceAdjustment.
            double price_msrp = (data.PartNumber != "MaintKitShip") ? (data.Price * this.Distributor.PriceAdjustment) : ((data.PartNumber == "SURCHARGE") ? 0d : data.Price);
            msrp_price_value.Add(price_msrp);

            double price_Discounted = price_msrp * ((100.0 - discountRate) / 100.0);

            // In mode 0 the discounted price is recorded here. In other modes it is recorded after
            // the row is built, so the list always ends up with exactly one entry.
            if (this.cbPurchaseMode.SelectedIndex == 0)
            {
                discountedPrice.Add(price_Discounted);
            }

            // The surcharge is a percentage of the extended MSRP, rounded to cents. Example: 50.00
            // × 3 × 4 / 100 = 6.00.
            roundedSurcharge = Math.Round((price_msrp * data.Qty) * (data.Surcharge / 100.0), 2);

            TextBox partNumber = new TextBox()
            {
                Text = (data.PartNumber == "---") ? "[Part Request]" : (data.PartNumber == "CLAIM") ? "---" : data.PartNumber,
                BorderThickness = this.POS_PartNumTb.BorderThickness,
                FontWeight = partNumFontWeight,
                Width = this.POS_PartNumTb.Width,
                Height = this.POS_PartNumTb.Height,
                Margin = this.POS_PartNumTb.Margin,
                Background = (data.PartNumber.ToUpper() != "SURCHARGE") ? partNumBrush : partNumTransparentBrush,
                VerticalContentAlignment = this.POS_PartNumTb.VerticalContentAlignment,
                IsHitTestVisible = this.POS_PartNumTb.IsHitTestVisible,
                IsReadOnly = this.POS_PartNumTb.IsReadOnly,
                IsTabStop = false
            };

            // Cable parts with a zero price fall back to the template's own part-number background
            // instead of the row's usual background.
            if (data.PartNumber.Contains("-CAB-") && data.Price == 0d)
                partNumber.Background = this.POS_PartNumTb.Background;

            if (verbose && data.PartNumber == "---")
            {
                // For part-request rows, Manufacturer carries the question text. Each question
                // shown maps to a short label. Text that matches none of the cases keeps "[Part
                // Request]".
                if (data.Manufacturer != string.Empty)
                {
                    switch (data.Manufacturer)
                    {
                        case "HEADER":
                            {
                                partNumber.Text = "[Part Request Header]";
                                break;
                            }
                        case "Is the part for an existing Quavivan Playground?":
                            {
                                partNumber.Text = "Existing Playground";
                                break;
                            }
                        case "In what year was the Playground ordered?":
                            {
                                partNumber.Text = "Year Ordered";
                                break;
                            }
                        case "What was the Project Name?":
                            {
                                partNumber.Text = "Project Name";
                                break;
                            }
                        case "What is the Playground's System Type?":
                            {
                                partNumber.Text = "System Type";
                                break;
                            }
                        case "What is the reason the parts are needed?":
                            {
                                partNumber.Text = "Reason";
                                break;
                            }
                        case "What other information do we need to know?":
                            {
                                partNumber.Text = "Notes";
                                break;
                            }
                        case "Part Number and Description:":
                            {
                                partNumber.Text = "[Part Request]";
                                break;
                            }
                    }
                }
            }

            lineItemStack.Children.Add(partNumber);

            // When both the part number and the description are "---", the row is a bare part
            // request and its description is labelled as one.
            string partDesc = (data.PartNumber == "---" && data.Description == "---") ? "[Part Request]" : data.Description;
            string materialColors = string.Empty;
            // When Material is set, the color is appended in parentheses if there is one.
            // Otherwise the plain description is kept.
            if (data.Material != string.Empty && (data.Color != "---" || data.Color != string.Empty))
                partDesc = (data.Color != string.Empty) ? $"{data.Description} ({data.Color})" : data.Description;
            else if (data.Material == string.Empty && data.SubItemsExt.Count > 0)
            {
                // With no material on the part itself, the sub-items that do have a material are
                // listed with their colors. A missing color is shown as "---", so the check below
                // can find it.
                materialColors = $"Sub-Item Colors:\n";
                foreach (PurchaseManager.DataStructures.PurchasesPartsDetailExt subItem in data.SubItemsExt)
                {
                    if (subItem.Material != string.Empty)
                    {
                        string color = (subItem.Color != string.Empty) ? subItem.Color : "---";
                        materialColors += $"{subItem.Description} ({color})";

                        if (subItem != data.SubItemsExt.Last())
                            materialColors += $"\n";
                    }
                }

                // If no sub-item had a material, only the header line is left. It is cleared so
                // that no tooltip is attached.
                if (materialColors == $"Sub-Item Colors:\n")
                    materialColors = string.Empty;
            }
            if (materialColors != string.Empty)
            {
                // The tooltip turns red when any listed sub-item has no color.
                if (materialColors.Contains("(---)"))
                    lineItemStack.ToolTip = new TextBlock() { Text = materialColors, Foreground = Brushes.Red };
                else
                    lineItemStack.ToolTip = new TextBlock() { Text = materialColors, Foreground = Brushes.Black };
            }

            // Part-request rows also get their color appended to the description.
            if (data.PartNumber == "---" && data.Color != string.Empty)
            {
                partDesc = $"{partDesc} ({data.Color})";
            }

            TextBox Description = new TextBox()
            {
                Text = partDesc,
                Foreground = ((partDesc == "---" || partDesc == string.Empty) && data.PartNumber == "---") ? Brushes.Red : Brushes.Black,
                BorderThickness = this.POS_DescTb.BorderThickness,
                FontWeight = descFontWeight,
                Width = this.Header_DescLblTb.Width,
                Height = this.POS_DescTb.Height,
                Margin = this.POS_DescTb.Margin,
                Background = (data.PartNumber.ToUpper() != "SURCHARGE") ? descBrush : descTransparentBrush,
                VerticalContentAlignment = this.POS_DescTb.VerticalContentAlignment,
                IsHitTestVisible = this.POS_DescTb.IsHitTestVisible,
                IsReadOnly = this.POS_DescTb.IsReadOnly,
                IsTabStop = false
            };

            // The description turns red when a material part lacks a color or a listed sub-item
            // lacks one. The red from the initializer covers empty part requests.
            if ((data.Material != string.Empty && (data.Color == "---" || data.Color == string.Empty)) || (data.Material == string.Empty && materialColors.Contains("(---)")))
            {
                Description.Foreground = Brushes.Red;
            }

            lineItemStack.Children.Add(Description);

            TextBox Quantity = new TextBox()
            {
                Text = data.Qty.ToString(),
                BorderThickness = this.POS_QtyTb.BorderThickness,
                FontWeight = qtyFontWeight,
                Width = this.POS_QtyTb.Width,
                Height = this.POS_QtyTb.Height,
                Margin = this.POS_QtyTb.Margin,
                Background = (data.PartNumber.ToUpper() != "SURCHARGE") ? descBrush : descTransparentBrush,
                VerticalContentAlignment = this.POS_QtyTb.VerticalContentAlignment,
                HorizontalContentAlignment = this.POS_QtyTb.HorizontalContentAlignment,
                IsHitTestVisible = this.POS_QtyTb.IsHitTestVisible,
                IsReadOnly = this.POS_QtyTb.IsReadOnly,
                IsTabStop = false
            };
            lineItemStack.Children.Add(Quantity);

            // Discount starts as a detached placeholder, so the Tag lists and context menu below
            // can refer to it. It becomes a visible cell only when discounts are enabled outside a
            // backorder.
            TextBox Discount = new TextBox();
            // Backorder rows stop after quantity. They get no price cells, no discount cell and no
            // promo or delete buttons.
            if (this._BackorderPurchase == null)
            {
                TextBox MSRP = new TextBox()
                {
                    Text = (data.PartNumber == "---") ? "---" : partPrice,
                    BorderThickness = this.POS_MSRPTb.BorderThickness,
                    FontWeight = totalFontWeight,
                    Width = this.POS_MSRPTb.Width,
                    Height = this.POS_MSRPTb.Height,
                    Margin = this.POS_MSRPTb.Margin,
                    Background = (data.PartNumber.ToUpper() != "SURCHARGE") ? partNumBrush : partNumTransparentBrush,
                    VerticalContentAlignment = this.POS_MSRPTb.VerticalContentAlignment,
                    HorizontalContentAlignment = this.POS_MSRPTb.HorizontalContentAlignment,
                    IsHitTestVisible = this.POS_MSRPTb.IsHitTestVisible,
                    IsReadOnly = true,
                    IsTabStop = false
                };
                lineItemStack.Children.Add(MSRP);

                // The extended MSRP uses the record's unadjusted Price times Qty, which matches
                // the MSRP cell built from the same Price.
                TextBox TotalMSRP = new TextBox()
                {
                    Text = (data.PartNumber == "---") ? "---" : (data.Price * data.Qty).ConvertToCurrencyText(),
                    BorderThickness = this.POS_MSRPTb.BorderThickness,
                    FontWeight = totalFontWeight,
                    Width = this.POS_MSRPTb.Width,
                    Height = this.POS_MSRPTb.Height,
                    Margin = this.POS_MSRPTb.Margin,
                    Background = (data.PartNumber.ToUpper() != "SURCHARGE") ? partNumBrush : partNumTransparentBrush,
                    VerticalContentAlignment = this.POS_MSRPTb.VerticalContentAlignment,
                    HorizontalContentAlignment = this.POS_MSRPTb.HorizontalContentAlignment,
                    IsHitTestVisible = this.POS_MSRPTb.IsHitTestVisible,
                    IsReadOnly = true,
                    IsTabStop = false
                };
                lineItemStack.Children.Add(TotalMSRP);

                if (discountEnabled)
                {
                    // Part requests, surcharge rows and shipping-kit rows show no rate. The
                    // case-insensitive checks here also catch lowercase part numbers.
                    string lineDiscount = (data.PartNumber == "---" || data.PartNumber.ToUpper() == "SURCHARGE" || data.PartNumber.ToUpper() == "MAINTKITSHIP") ? "---" : $"{discountRate}%";
                    // An entry for this ItemID in DiscountGWOverrideDictionary replaces the
                    // displayed rate with that entry's Discount. This applies even to rows that
                    // would otherwise show "---".
                    if (this.DiscountGWOverrideDictionary.ContainsKey(data.ItemID.ToString()))
                        lineDiscount = (this.DiscountGWOverrideDictionary[data.ItemID.ToString()] as PurchaseManager.DataStructures.PartsTableExt).Discount.ToString() + "%";

                    Discount = new TextBox()
                    {
                        Text = lineDiscount,
                        BorderThickness = this.POS_DiscountTb.BorderThickness,
                        FontWeight = this.POS_DiscountTb.FontWeight,
                        Width = this.Header_DiscountLblTb.Width,
                        Height = this.POS_DiscountTb.Height,
                        Margin = this.POS_DiscountTb.Margin,
                        Background = (data.PromoCode == string.Empty) ? ((data.PartNumber.ToUpper() == "SURCHARGE") ? descTransparentBrush : this.POS_DiscountTb.Background) : GraphicsHelper.Converter.GetBrushFromHexString("#FFFFD02B"),
                        VerticalContentAlignment = this.POS_DiscountTb.VerticalContentAlignment,
                        HorizontalContentAlignment = this.POS_DiscountTb.HorizontalContentAlignment,
                        IsHitTestVisible = this.POS_DiscountTb.IsHitTestVisible,
                        IsReadOnly = true,
                        IsTabStop = false
                    };
                    lineItemStack.Children.Add(Discount);

                    TextBox YourCost = new TextBox()
                    {
                        Text = (data.PartNumber == "---") ? "---" : price_Discounted.ConvertToCurrencyText(),
                        BorderThickness = this.POS_YourCostTb.BorderThickness,
                        FontWeight = this.POS_YourCostTb.FontWeight,
                        Width = this.POS_YourCostTb.Width,
                        Height = this.POS_YourCostTb.Height,
                        Margin = this.POS_YourCostTb.Margin,
                        Background = (data.PartNumber.ToUpper() != "SURCHARGE") ? partNumBrush : partNumTransparentBrush,
                        VerticalContentAlignment = this.POS_YourCostTb.VerticalContentAlignment,
                        HorizontalContentAlignment = this.POS_YourCostTb.HorizontalContentAlignment,
                        IsHitTestVisible = this.POS_YourCostTb.IsHitTestVisible,
                        IsReadOnly = true,
                        IsTabStop = false
                    };
                    lineItemStack.Children.Add(YourCost);

                    TextBox Total = new TextBox()
                    {
                        Text = (data.PartNumber == "---") ? "---" : ((price_Discounted != 0) ? (price_Discounted * data.Qty).ConvertToCurrencyText() : "---"),
                        BorderThickness = this.POS_TotalTb.BorderThickness,
                        FontWeight = totalFontWeight,
                        Width = this.POS_TotalTb.Width,
                        Height = this.POS_TotalTb.Height,
                        Margin = this.POS_TotalTb.Margin,
                        Background = (data.PartNumber.ToUpper() != "SURCHARGE") ? descBrush : descTransparentBrush,
                        VerticalContentAlignment = this.POS_TotalTb.VerticalContentAlignment,
                        HorizontalContentAlignment = this.POS_TotalTb.HorizontalContentAlignment,
                        IsHitTestVisible = this.POS_TotalTb.IsHitTestVisible,
                        IsReadOnly = true,
                        IsTabStop = false
                    };
                    lineItemStack.Children.Add(Total);

                    // The surcharge cell is added only when the column is on, the row is not the
                    // surcharge row itself, and the amount is positive. The same check appears in
                    // the no-discount branch.
                    if ((_ShowSurchargeColumn) && data.PartNumber.ToUpper() != "SURCHARGE" && roundedSurcharge > 0)
                    {
                        TextBox SurchargeAmount = new TextBox()
                        {
                            Text = StringHelper.Numbers.ConvertToCurrencyText(roundedSurcharge),
                            BorderThickness = this.POS_SurchargeTb.BorderThickness,
                            FontWeight = totalFontWeight,
                            Width = this.Header_SurchargeLblTb.Width,
                            Height = this.POS_SurchargeTb.Height,
                            Margin = this.POS_SurchargeTb.Margin,
                            Background = this.POS_SurchargeTb.Background,
                            VerticalContentAlignment = this.POS_SurchargeTb.VerticalContentAlignment,
                            HorizontalContentAlignment = this.POS_SurchargeTb.HorizontalContentAlignment,
                            IsHitTestVisible = this.POS_SurchargeTb.IsHitTestVisible,
                            IsReadOnly = true,
                            IsTabStop = false
                        };
                        lineItemStack.Children.Add(SurchargeAmount);
                    }

                    // In any mode other than 0 the discount cell becomes editable. Its Tag carries
                    // the sibling cells and the record in a fixed order, so an edit can reach and
                    // update the rest of the row.
                    if (this.cbPurchaseMode.SelectedIndex != 0)
                    {
                        Discount.IsReadOnly = false;
                        Discount.Tag = new List<object>() { partNumber, Description, Quantity, MSRP, TotalMSRP, YourCost, Total, data };
                        Discount.TextChanged += DiscountTb_TextChanged;

                        string currPartNum = partNumber.Text.Trim();
                        string checkString = IsPartNumberInPartsDictionary(currPartNum);
                        // A rate that differs from the catalog discount of a known part is shown
                        // in red on discount, cost and total. The "%" is stripped before the text
                        // comparison. Example: a catalog discount of 10 and a shown "15%" compare
                        // "10" with "15", so the cells turn red.
                        if (checkString != string.Empty && _MainWindow.PartsDictionary.ContainsKey(currPartNum) && _MainWindow.PartsDictionary[currPartNum].Discount.ToString() != lineDiscount.ToString().Replace("%", ""))
                        {
                            Discount.Foreground = Brushes.Red;
                            YourCost.Foreground = Brushes.Red;
                            Total.Foreground = Brushes.Red;

                        }
                        else
                        {
                            Discount.Foreground = Brushes.Black;
                            YourCost.Foreground = Brushes.Black;
                            Total.Foreground = Brushes.Black;
                        }
                    }
                }
                else
                {
                    // Without discounts, the total uses the unadjusted record price times Qty. It
                    // shows "---" for part requests and zero prices.
                    double partPriceFromCurrency = PurchaseManager.Utilities.StringUtilities.GetDoubleFromCurrency(partPrice);
                    TextBox Total = new TextBox()
                    {
                        Text = (data.PartNumber == "---") ? "---" : ((partPriceFromCurrency != 0) ? (partPriceFromCurrency * Convert.ToDouble(data.Qty)).ConvertToCurrencyText() : "---"),
                        BorderThickness = this.POS_TotalTb.BorderThickness,
                        FontWeight = totalFontWeight,
                        Width = this.POS_TotalTb.Width,
                        Height = this.POS_TotalTb.Height,
                        Margin = this.POS_TotalTb.Margin,
                        Background = (data.PartNumber.ToUpper() != "SURCHARGE") ? descBrush : descTransparentBrush,
                        VerticalContentAlignment = this.POS_TotalTb.VerticalContentAlignment,
                        HorizontalContentAlignment = this.POS_TotalTb.HorizontalContentAlignment,
                        IsHitTestVisible = this.POS_TotalTb.IsHitTestVisible,
                        IsReadOnly = true,
                        IsTabStop = false
                    };
                    lineItemStack.Children.Add(Total);

                    if ((_ShowSurchargeColumn) && data.PartNumber.ToUpper() != "SURCHARGE" && roundedSurcharge > 0)
                    {
                        TextBox SurchargeAmount = new TextBox()
                        {
                            Text = StringHelper.Numbers.ConvertToCurrencyText(roundedSurcharge),
                            BorderThickness = this.POS_SurchargeTb.BorderThickness,
                            FontWeight = totalFontWeight,
                            Width = this.Header_SurchargeLblTb.Width,
                            Height = this.POS_SurchargeTb.Height,
                            Margin = this.POS_SurchargeTb.Margin,
                            Background = this.POS_SurchargeTb.Background,
                            VerticalContentAlignment = this.POS_SurchargeTb.VerticalContentAlignment,
                            HorizontalContentAlignment = this.POS_SurchargeTb.HorizontalContentAlignment,
                            IsHitTestVisible = this.POS_SurchargeTb.IsHitTestVisible,
                            IsReadOnly = true,
                            IsTabStop = false
                        };
                        lineItemStack.Children.Add(SurchargeAmount);
                    }
                }

                // The promo button starts collapsed and carries the record in its Tag. Its
                // visibility is left to other code.
                Button promoCodeButton = new Button()
                {
                    Content = "\uEC8A",
                    FontFamily = new FontFamily("Segoe MDL2 Assets"),
                    FontWeight = FontWeights.Normal,
                    Width = this.POS_PartNumTb.Height,
                    Height = this.POS_PartNumTb.Height,
                    Margin = new Thickness(5, 0, 0, 0),
                    BorderThickness = new Thickness(0),
                    Foreground = Brushes.Black,
                    Style = this.RefreshPurchaseSummaryBtn.Style,
                    ToolTip = "Apply/Remove Promo Code",
                    Visibility = Visibility.Collapsed,
                    Tag = data
                };

                promoCodeButton.Click += PromoCodeBtn_Click;

                // Promo buttons appear only outside review and never on part-request, surcharge or
                // shipping-kit rows. These comparisons are case-sensitive.
                if (this._ReviewPurchase == null && data.PartNumber != "---" && data.PartNumber != "SURCHARGE" && data.PartNumber != "MaintKitShip")
                    lineItemStack.Children.Add(promoCodeButton);

                Button removePartButton = new Button()
                {
                    Content = "\uE10A",
                    FontFamily = new FontFamily("Segoe MDL2 Assets"),
                    FontWeight = FontWeights.Normal,
                    Width = this.POS_PartNumTb.Height,
                    Height = this.POS_PartNumTb.Height,
                    Margin = new Thickness(5, 0, 0, 0),
                    BorderThickness = new Thickness(0),
                    Foreground = Brushes.Red,
                    Style = this.RefreshPurchaseSummaryBtn.Style,
                    ToolTip = "Delete",
                    Tag = data
                };
                removePartButton.Click += new RoutedEventHandler(DeleteSummaryItemBtn_Click);

                // Delete is offered outside review, except on surcharge and shipping-kit rows and
                // on part numbers that contain "CS-CAB-".
                if (this._ReviewPurchase == null && data.PartNumber != "SURCHARGE" && data.PartNumber != "MaintKitShip" && !data.PartNumber.Contains("CS-CAB-"))
                {
                    lineItemStack.Children.Add(removePartButton);
                }
            }

            Button viewImageButton = new Button()
            {
                Content = "\uE11A",
                FontFamily = new FontFamily("Segoe MDL2 Assets"),
                FontWeight = FontWeights.Normal,
                Width = this.POS_PartNumTb.Height,
                Height = this.POS_PartNumTb.Height,
                Margin = new Thickness(5, 0, 5, 0),
                BorderThickness = new Thickness(0),
                Foreground = Brushes.Black,
                Style = this.RefreshPurchaseSummaryBtn.Style,
                ToolTip = "View Part Image",
                Tag = data
            };
            viewImageButton.Click += new RoutedEventHandler(ViewImageBtn_Click);

            // The image button needs a real thumbnail and a real part number. This holds in every
            // mode, including backorders.
            if (data.Thumbnail != string.Empty && data.Thumbnail != "---" && data.PartNumber != "---")
                lineItemStack.Children.Add(viewImageButton);

            // The row is tagged with ItemID, unlike the design-tab rows, which carry a structure
            // number.
            lineItemStack.Tag = data.ItemID;

            // Outside mode 0 the discount cell gets shortcuts to 0 and 100 percent. Each menu
            // item's Tag pairs the target cell with the rate text that SetDiscountAmount_Click
            // receives.
            if (this.cbPurchaseMode.SelectedIndex != 0)
            {
                ContextMenu contextMenu = new ContextMenu();

                MenuItem set100PercentDiscountMiLbl = new MenuItem()
                {
                    Header = "Set Discount to 100%",
                    Tag = new List<object>() { Discount, "100" },
                    HorizontalAlignment = HorizontalAlignment.Left,
                    FontWeight = FontWeights.Normal
                };
                set100PercentDiscountMiLbl.Click += SetDiscountAmount_Click;
                contextMenu.Items.Add(set100PercentDiscountMiLbl);

                MenuItem set0PercentDiscountMiLbl = new MenuItem()
                {
                    Header = "Set Discount to 0%",
                    Tag = new List<object>() { Discount, "0" },
                    HorizontalAlignment = HorizontalAlignment.Left,
                    FontWeight = FontWeights.Normal
                };
                set0PercentDiscountMiLbl.Click += SetDiscountAmount_Click;
                contextMenu.Items.Add(set0PercentDiscountMiLbl);


                Discount.ContextMenu = contextMenu;
            }

            this.PurchaseSummaryStack.Children.Add(lineItemStack);
            // This recomputes the same discounted unit price as above and records it for the
            // non-zero modes, matching the mode 0 path earlier.
            if (this.cbPurchaseMode.SelectedIndex != 0)
            {
                price_Discounted = price_msrp * ((100.0 - discountRate) / 100.0);
                discountedPrice.Add(price_Discounted);
            }
        }
    }

    /******************************  END REGION COMMENT PATCH ******************************/
}
