/*
 * Builds the purchase-summary rows for one design tab, each row a horizontal StackPanel of text
 * boxes and buttons appended to PurchaseSummaryStack, and returns per-row list price, discounted
 * price and surcharge through out lists for the caller's totals. Structure tabs become a single
 * row priced from the tab's CurrentPrice, with a discount taken from a promo code, the tab itself,
 * manual override dictionaries or the average of its parts' standard rates. Freestanding, swing,
 * fitness and site-furnishing tabs become one row per part number, with pivot timbers merged and
 * surface-mount items appended, each priced and discounted per part. cbPurchaseMode index 0 builds
 * a view-only summary, while other indexes make the discount and quantity boxes editable and wire
 * their change handlers and a discount context menu. Window state read along the way includes the
 * review, backorder and applied promo code fields, the discount and points dictionaries, and the
 * column visibility flags.
 */
using GraphicsHelper;
using Newtonsoft.Json;
using PlayDesignerData;
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using static PurchaseManager.DataStructures.ComponentDataDictionary;
using static PurchaseManager.Utilities.StringUtilities;

namespace PurchaseManager.UI
{
    /// <summary>
    /// Interaction logic for PurchaseManagerWindow.xaml
    /// </summary>
    public partial class PurchaseManagerWindow : Window
    {

        #region Methods

        #region Create Summary Line Item

        /// <summary>
        /// Builds the summary rows for one design tab and appends them to PurchaseSummaryStack.
        /// Each out list receives one value per row added: msrp_price_value gets the undiscounted
        /// extended price, roundedSurcharge gets the surcharge rounded to cents, and
        /// discountedPrice gets the discounted extended price, which is added at a different point
        /// depending on cbPurchaseMode. points is set only in the structure branch, when the points
        /// column is shown and no backorder purchase is loaded; otherwise it stays 0. A tab whose
        /// ProductType matches neither branch adds no rows and returns empty lists.
        /// </summary>
        private void CreateSummaryLineItem(DesignTabInformation dti, out List<double> msrp_price_value, out List<double> discountedPrice, out List<double> roundedSurcharge, out int points)
        {
            #region Initialize Variables
            // points defaults to 0 so the out parameter is assigned on every path, including
            // product types that match no branch below.
            points = 0;

            // partNum starts as the "---" placeholder. Each branch overwrites it with the row
            // description before it is shown.
            string partNum = string.Format("{0}", "---");

            // 1 / 1 is integer division giving 1, stored as 1.0. discount starts as a full 1.0
            // fraction until a branch assigns it. surchargePer stays 1.0 throughout and acts only
            // as a unit multiplier on the structure prices.
            double discount = 1 / 1;
            double surchargePer = 1 / 1;

            // qty holds the quantity text shown in each row. It starts as "1", formatted from
            // surchargePer, and is replaced for every row built.
            string qty = string.Format("{0}", surchargePer);

            // The out lists are created fresh on each call, so a caller never sees values left
            // over from an earlier tab.
            discountedPrice = new List<double>();
            msrp_price_value = new List<double>();
            roundedSurcharge = new List<double>();

            // All column weights start as FontWeights.Normal. pfw, dfw, tfw and qfw are applied to
            // the part-number, description, price/total/surcharge/points and quantity columns
            // respectively.
            FontWeight fw = FontWeights.Normal;
            FontWeight pfw = fw;
            FontWeight dfw = fw;
            FontWeight tfw = fw;
            FontWeight qfw = fw;
            #endregion

            #region Create Summary Line Item For Tab
            // Structure tabs collapse the whole design into one row priced from the tab's
            // CurrentPrice, instead of listing and summing individual parts.
            if (dti.ProductType == "Structure")
            {
                #region Structure Type Summary

                // The per-part list and discount list are collected alongside the dictionary. Only
                // the dictionary feeds the average discount computed below.
                List<BasicCompData> structureBasicCompList = new List<BasicCompData>();
                List<double> structureCompDiscounts = new List<double>();

                double structureUniqueDiscountRate = 0;

                // Keys are part numbers. Each value holds the discount rate first seen for that
                // part, plus a quantity counter.
                Dictionary<string, (double discoutRate, double qty)> DiscountQtyDictionary = new Dictionary<string, (double discoutRate, double qty)>();

                #region Structure Discounting List
                // With an empty BOM the dictionary stays empty, and the average is whatever
                // GetAverageDiscountFromDictionary returns for no entries.
                if (dti.BOM.Count > 0)
                {
                    foreach (Component2D comp in dti.BOM)
                    {
                        // Qty combines the BOM quantity with the user's override. Discount is the
                        // standard per-part rate from GetDiscountForPart, expressed as a
                        // percentage.
                        BasicCompData bcd = new BasicCompData()
                        {
                            PartNumber = comp.PartNumber,
                            Qty = comp.Qty + comp.QtyOverride,
                            Discount = GetDiscountForPart(comp, dti)
                        };

                        // The first occurrence of a part number stores its discount and its
                        // combined quantity. A later occurrence with the same discount adds one to
                        // the stored quantity, not its own Qty. An occurrence with a different
                        // discount leaves the entry as first stored. Example: part X seen with Qty
                        // 3, then again at the same rate, ends at 4.
                        if (!DiscountQtyDictionary.ContainsKey(bcd.PartNumber))
                            DiscountQtyDictionary.Add(bcd.PartNumber, (bcd.Discount, bcd.Qty));
                        else
                        {
                            (double discoutRate, double partQty) = DiscountQtyDictionary[bcd.PartNumber];
                            if (discoutRate == bcd.Discount)
                            {
                                partQty++;
                                DiscountQtyDictionary[bcd.PartNumber] = (discoutRate, partQty);
                            }
                        }

                        structureBasicCompList.Add(bcd);
                        structureCompDiscounts.Add(bcd.Discount);

                        // structureUniqueDiscountRate accumulates the sum of every part's discount
                        // percentage.
                        structureUniqueDiscountRate += bcd.Discount;
                    }
                }
                #endregion

                // The average is a percentage. It serves as the fallback discount when the tab
                // carries no discount of its own, and as the reference for highlighting a promo
                // discount further down.
                double averageDiscountRate = GetAverageDiscountFromDictionary(DiscountQtyDictionary);

                // Each row copies its orientation and margin from the POS_LineItemStackTemplate
                // control and gets one child per column, added in column order.
                StackPanel summaryStack = new StackPanel()
                {
                    Orientation = POS_LineItemStackTemplate.Orientation,
                    Margin = POS_LineItemStackTemplate.Margin
                };

                // Example: a SystemType of "Deluxe" gives the description "Custom Deluxe Play
                // System".
                partNum = string.Format("Custom {0} Play System", dti.SystemType);

                // A structure row always shows quantity 1. The total columns below multiply by
                // this text.
                qty = string.Format("1");

                // Both values are parsed from the dti.CurrentPrice text. msrpValue takes
                // priceValue when it is nonzero and currentPriceValue otherwise, and that single
                // value is the structure's list price.
                double priceValue = GetDoubleFromCurrency(dti.CurrentPrice);
                double currentPriceValue = GetDoubleFromCurrency(dti.CurrentPrice);

                double msrpValue = priceValue != 0 ? priceValue : currentPriceValue;
                // The structure contributes exactly one list-price entry, at quantity 1.
                msrp_price_value.Add(msrpValue);

                #region PromoCode Structure Nums

                // Promo handling runs only when a saved purchase is being reviewed or a promo code
                // has been applied in this window.
                if (_ReviewPurchase != null || _PromoCodeApplied != string.Empty)
                {
                    // && binds tighter than ||, so this reads: (not reviewing, and the tab's code
                    // equals the applied code) or (reviewing, and the tab has any code at all).
                    if (_ReviewPurchase == null && dti.PromoCode == _PromoCodeApplied || _ReviewPurchase != null && dti.PromoCode != string.Empty)
                    {
                        // Looks up the promo record for the tab's code in the "PromoCodes" source.
                        // A null result skips every promo adjustment for the structure.
                        PromoCodeDataExt pce = GALMELIN_Operations.GetPromoCodeByPromoCode("PromoCodes", dti.PromoCode);
                        if (pce != null)
                        {
                            // A promo with no line items but with a structure number and a nonzero
                            // quantity text becomes a single structure line item. It is added to
                            // the fetched record's PromoLineItems, so the matching loop below
                            // handles both promo shapes the same way.
                            if (pce.PromoLineItems.Count == 0 && pce.StructureNum != "" && pce.StructureNum != "N/A" && pce.Qty != "" && pce.Qty != "0")
                            {
                                // Unparsable quantity text leaves structQty at 0, which is then
                                // raised to 1.
                                int.TryParse(pce.Qty, out int structQty);
                                if (structQty == 0) structQty = 1;

                                // The PromoDiscount text fills exactly one of the two discount
                                // fields: if it contains "%" it becomes the percent, otherwise it
                                // becomes the amount.
                                PromoLineItem PLI = new PromoLineItem()
                                {
                                    ItemNumber = pce.StructureNum,
                                    ItemDescription = partNum,
                                    ItemQty = structQty,
                                    ItemType = dti.ProductType.ToUpper(),
                                    ItemDiscountAmount = pce.PromoDiscount.Contains("%") ? string.Empty : pce.PromoDiscount,
                                    ItemDiscountPercent = pce.PromoDiscount.Contains("%") ? pce.PromoDiscount : string.Empty
                                };
                                pce.PromoLineItems.Add(PLI);
                            }

                            // Only the first line item whose ItemNumber matches the tab's
                            // StructureNumber sets dti.Discount; both branches below break. The
                            // comparison is case-insensitive through ToUpper.
                            foreach (PromoLineItem li in pce.PromoLineItems)
                            {
                                if (li.ItemNumber.ToUpper() == dti.StructureNumber.ToUpper())
                                {
                                    // A percent-only item sets dti.Discount directly as a
                                    // percentage; for example "12.5%" becomes 12.5. Unparsable
                                    // text yields 0.
                                    if (li.ItemDiscountPercent != string.Empty && li.ItemDiscountAmount == string.Empty)
                                    {
                                        double.TryParse(li.ItemDiscountPercent.Replace("%", string.Empty), out double discountPER);
                                        dti.Discount = discountPER;
                                        break;
                                    }

                                    // An amount is converted to the equivalent percentage of
                                    // CurrentPriceValue, rounded to 4 places. Example: a price of
                                    // 2000 and an amount of 300 give 100 - (1700 / 2000 * 100) =
                                    // 15. Unparsable amount text counts as 0, which gives 0
                                    // percent.
                                    double.TryParse(li.ItemDiscountAmount, out double discountAmt);
                                    dti.Discount = Math.Round((100 - ((dti.CurrentPriceValue - discountAmt) / dti.CurrentPriceValue * 100)), 4);
                                    break;
                                }
                            }
                        }
                    }
                }

                #endregion

                // dti.Discount and the average are both percentages, so either is divided by 100
                // to get a fraction. A tab discount of 15 gives 0.15; any tab value not above 0
                // falls back to the average.
                discount = dti.Discount > 0 ? dti.Discount / 100 : (Convert.ToDouble(averageDiscountRate) / 100);

                // Calculates the price of the entire structure
                double structurePrice = msrpValue * (1.0 - discount);
                // Price<List> is added later.
                if (cbPurchaseMode.SelectedIndex == 0)
                {
                    // In view mode (index 0) the discounted price is recorded here, using the
                    // discount chosen before the override dictionaries below. Other modes record
                    // it after the row is built.
                    discountedPrice.Add(structurePrice);
                }
                #region Add Columns

                // SKU
                TextBox skuTB = new TextBox()
                {
                    Text = dti.StructureNumber,
                    BorderThickness = POS_PartNumTb.BorderThickness,
                    FontWeight = pfw,
                    FontSize = 11,
                    Width = Header_PartNumLblTb.Width,
                    Height = POS_PartNumTb.Height,
                    Margin = POS_PartNumTb.Margin,
                    Background = POS_PartNumTb.Background,
                    VerticalContentAlignment = POS_PartNumTb.VerticalContentAlignment,
                    IsHitTestVisible = POS_PartNumTb.IsHitTestVisible,
                    IsReadOnly = POS_PartNumTb.IsReadOnly,
                    IsTabStop = false
                };
                // The SKU column shows the structure number. Its styling comes from the
                // POS_PartNumTb template and its width from the matching header.
                summaryStack.Children.Add(skuTB);

                //Description
                TextBox descTB = new TextBox()
                {
                    Text = partNum,
                    BorderThickness = POS_DescTb.BorderThickness,
                    FontWeight = dfw,
                    Width = Header_DescLblTb.Width,
                    Height = POS_DescTb.Height,
                    Margin = POS_DescTb.Margin,
                    Background = POS_DescTb.Background,
                    VerticalContentAlignment = POS_DescTb.VerticalContentAlignment,
                    IsHitTestVisible = POS_DescTb.IsHitTestVisible,
                    IsReadOnly = POS_DescTb.IsReadOnly,
                    IsTabStop = false
                };
                // The description column shows the "Custom ... Play System" text built above.
                summaryStack.Children.Add(descTB);

                // The list-price column. Because priceValue and currentPriceValue come from the
                // same text, either choice shows msrpValue.
                TextBox msrpTextBox = new TextBox()
                {
                    Text = priceValue != 0 ? StringHelper.Numbers.ConvertToCurrencyText(priceValue) : StringHelper.Numbers.ConvertToCurrencyText(currentPriceValue),
                    BorderThickness = POS_MSRPTb.BorderThickness,
                    FontWeight = tfw,
                    Width = POS_MSRPTb.Width,
                    Height = POS_MSRPTb.Height,
                    Margin = POS_MSRPTb.Margin,
                    Background = POS_MSRPTb.Background,
                    VerticalContentAlignment = POS_MSRPTb.VerticalContentAlignment,
                    HorizontalContentAlignment = POS_MSRPTb.HorizontalContentAlignment,
                    IsHitTestVisible = POS_MSRPTb.IsHitTestVisible,
                    IsReadOnly = true,
                    IsTabStop = false
                };

                // With surchargePer at 1, the unit values equal the parsed prices. The surcharge
                // percentage is read from the main window's SurchargeInformation; unparsable text
                // yields 0 and therefore no surcharge. The row surcharge is the undiscounted price
                // times that percentage, rounded to cents. Example: 8000 at 5 gives 400.00.
                double uPriceMsrpValue = priceValue * surchargePer;
                double uCurrentPriceValue = currentPriceValue * surchargePer;
                double.TryParse(_MainWindow.SurchargeInformation["SurchargePercentage"].Value, out double surchargePercentage);
                double uShownTotalValue = Math.Round((uCurrentPriceValue), 2);
                double roundedItemSurcharge = Math.Round((uCurrentPriceValue * (surchargePercentage / 100)), 2);
                // The surcharge is recorded whether or not the surcharge column is visible.
                roundedSurcharge.Add(roundedItemSurcharge);

                // Unit MSRP
                TextBox uMsrpTextBox = new TextBox()
                {
                    Text = priceValue != 0 ? StringHelper.Numbers.ConvertToCurrencyText(uPriceMsrpValue) : StringHelper.Numbers.ConvertToCurrencyText(uCurrentPriceValue),
                    BorderThickness = POS_MSRPTb.BorderThickness,
                    FontWeight = tfw,
                    Width = POS_MSRPTb.Width,
                    Height = POS_MSRPTb.Height,
                    Margin = POS_MSRPTb.Margin,
                    Background = POS_MSRPTb.Background,
                    VerticalContentAlignment = POS_MSRPTb.VerticalContentAlignment,
                    HorizontalContentAlignment = POS_MSRPTb.HorizontalContentAlignment,
                    IsHitTestVisible = POS_MSRPTb.IsHitTestVisible,
                    IsReadOnly = true,
                    IsTabStop = false
                };

                // The five boxes start as plain placeholders, so every later reference (Tag lists,
                // Children.Add) has an object even on paths that never configure them.
                TextBox discountTextBx = new TextBox();
                TextBox cYourCostTb = new TextBox();
                TextBox cTotalTb = new TextBox();
                TextBox cSurchargeTb = new TextBox();
                TextBox qsTB = new TextBox();
                // The discounted-pricing columns are built only when discountEnabled is set.
                // Otherwise only a list-price total and an optional surcharge box are built here.
                if (discountEnabled)
                {
                    // Manual overrides are applied in order. First comes a goodwill override
                    // stored as a DesignTabInformation under the structure number, rounded to 2
                    // places; then a plain DiscountDictionary value, which wins when both exist.
                    // Both hold percentages. structurePrice above still reflects the discount
                    // chosen before these overrides.
                    if (DiscountGWOverrideDictionary.ContainsKey(dti.StructureNumber))
                    {
                        discount = Math.Round((DiscountGWOverrideDictionary[dti.StructureNumber] as DesignTabInformation).Discount / 100, 2);
                    }
                    if (DiscountDictionary.ContainsKey(dti.StructureNumber))
                    {
                        discount = DiscountDictionary[dti.StructureNumber] / 100;
                    }

                    // shownDiscountValue rounds the fraction to 4 places, then the percentage to
                    // 2; for example 0.12345 becomes 0.1235 and then 12.35. If the tab has a promo
                    // code and this differs from the average standard rate, the discount box gets
                    // the highlight brush. The comparison is exact double equality.
                    Brush discountBG = POS_DiscountTb.Background;
                    double shownDiscountValue = Math.Round((Math.Round(discount, 4) * 100), 2);
                    if (dti.PromoCode != string.Empty && averageDiscountRate != shownDiscountValue)
                        discountBG = Converter.GetBrushFromHexString("#FFFFD02B");

                    discountTextBx = new TextBox()
                    {
                        BorderThickness = POS_DiscountTb.BorderThickness,
                        FontWeight = POS_DiscountTb.FontWeight,
                        Width = Header_DiscountLblTb.Width,
                        Height = POS_DiscountTb.Height,
                        Margin = POS_DiscountTb.Margin,
                        Background = discountBG,
                        VerticalContentAlignment = POS_DiscountTb.VerticalContentAlignment,
                        HorizontalContentAlignment = POS_DiscountTb.HorizontalContentAlignment,
                        IsHitTestVisible = POS_DiscountTb.IsHitTestVisible,
                        IsReadOnly = true,
                        IsTabStop = false
                    };
                    // Editable modes always show the percentage. View mode shows "---" for a
                    // discount of exactly 1 (100%). Example: 0.125 displays as 12.5%.
                    if (cbPurchaseMode.SelectedIndex != 0)
                        discountTextBx.Text = string.Format("{0}%", Math.Round(discount, 3) * 100);
                    else
                        discountTextBx.Text = discount != 1 ? string.Format("{0}%", Math.Round(discount, 3) * 100) : "---";

                    // The your-cost box holds the unit list price after discount.
                    cYourCostTb = new TextBox()
                    {
                        BorderThickness = POS_YourCostTb.BorderThickness,
                        FontWeight = POS_YourCostTb.FontWeight,
                        Width = POS_YourCostTb.Width,
                        Height = POS_YourCostTb.Height,
                        Margin = POS_YourCostTb.Margin,
                        Background = POS_YourCostTb.Background,
                        VerticalContentAlignment = POS_YourCostTb.VerticalContentAlignment,
                        HorizontalContentAlignment = POS_YourCostTb.HorizontalContentAlignment,
                        IsHitTestVisible = POS_YourCostTb.IsHitTestVisible,
                        IsReadOnly = true,
                        IsTabStop = false
                    };
                    // Example: 10000 at 0.15 shows 8500. View mode shows "---" at exactly 100%,
                    // matching the discount box.
                    if (cbPurchaseMode.SelectedIndex != 0)
                        cYourCostTb.Text = ConvertToCurrencyText((msrpValue) * (1.0 - discount));
                    else
                        cYourCostTb.Text = discount != 1 ? ConvertToCurrencyText((msrpValue) * (1.0 - discount)) : "---";

                    cTotalTb = new TextBox()
                    {
                        BorderThickness = POS_TotalTb.BorderThickness,
                        FontWeight = tfw,
                        Width = POS_TotalTb.Width,
                        Height = POS_TotalTb.Height,
                        Margin = POS_TotalTb.Margin,
                        Background = POS_TotalTb.Background,
                        VerticalContentAlignment = POS_TotalTb.VerticalContentAlignment,
                        HorizontalContentAlignment = POS_TotalTb.HorizontalContentAlignment,
                        IsHitTestVisible = POS_TotalTb.IsHitTestVisible,
                        IsReadOnly = true,
                        IsTabStop = false
                    };
                    // The total is structurePrice times the quantity text, which is always "1"
                    // here. View mode shows "---" when the price is zero.
                    if (cbPurchaseMode.SelectedIndex != 0)
                        cTotalTb.Text = ConvertToCurrencyText((structurePrice * Convert.ToDouble(qty)));
                    else
                        cTotalTb.Text = structurePrice != 0 ? ConvertToCurrencyText((structurePrice * Convert.ToDouble(qty))) : "---";

                    // The surcharge box shows the cent-rounded surcharge computed above. It is
                    // created only when the surcharge column is enabled.
                    if (_ShowSurchargeColumn)
                    {
                        cSurchargeTb = new TextBox()
                        {
                            Text = StringHelper.Numbers.ConvertToCurrencyText(roundedItemSurcharge),
                            BorderThickness = POS_SurchargeTb.BorderThickness,
                            FontWeight = tfw,
                            Width = Header_SurchargeLblTb.Width,
                            Height = POS_SurchargeTb.Height,
                            Margin = POS_SurchargeTb.Margin,
                            Background = POS_SurchargeTb.Background,
                            VerticalContentAlignment = POS_SurchargeTb.VerticalContentAlignment,
                            HorizontalContentAlignment = POS_SurchargeTb.HorizontalContentAlignment,
                            IsHitTestVisible = POS_SurchargeTb.IsHitTestVisible,
                            IsReadOnly = true,
                            IsTabStop = false
                        };
                    }


                    // In editable modes the discount box accepts input. DiscountTb_TextChanged
                    // receives the sibling row controls and dti through the Tag list.
                    if (cbPurchaseMode.SelectedIndex != 0)
                    {
                        discountTextBx.IsReadOnly = false;
                        discountTextBx.Tag = new List<object>() { skuTB, descTB, qsTB, msrpTextBox, uMsrpTextBox, cYourCostTb, cTotalTb, dti };
                        discountTextBx.TextChanged += DiscountTb_TextChanged;
                    }

                }
                else
                {
                    // Without discounts, the row gets a list-price total and an optional surcharge
                    // box. Both are added to the row right away, ahead of the quantity column.
                    cTotalTb = new TextBox()
                    {
                        Text = priceValue != 0 ? ConvertToCurrencyText((priceValue) * Convert.ToDouble(qty)) : ConvertToCurrencyText((currentPriceValue) * Convert.ToDouble(qty)),
                        BorderThickness = POS_TotalTb.BorderThickness,
                        FontWeight = tfw,
                        Width = POS_TotalTb.Width,
                        Height = POS_TotalTb.Height,
                        Margin = POS_TotalTb.Margin,
                        Background = POS_TotalTb.Background,
                        VerticalContentAlignment = POS_TotalTb.VerticalContentAlignment,
                        HorizontalContentAlignment = POS_TotalTb.HorizontalContentAlignment,
                        IsHitTestVisible = POS_TotalTb.IsHitTestVisible,
                        IsTabStop = false
                    };
                    summaryStack.Children.Add(cTotalTb);

                    // The surcharge box here shows the same rounded surcharge as in the discounted
                    // path.
                    if (_ShowSurchargeColumn)
                    {
                        cSurchargeTb = new TextBox()
                        {
                            Text = StringHelper.Numbers.ConvertToCurrencyText(roundedItemSurcharge),
                            BorderThickness = POS_SurchargeTb.BorderThickness,
                            FontWeight = tfw,
                            Width = Header_SurchargeLblTb.Width,
                            Height = POS_SurchargeTb.Height,
                            Margin = POS_SurchargeTb.Margin,
                            Background = POS_SurchargeTb.Background,
                            VerticalContentAlignment = POS_SurchargeTb.VerticalContentAlignment,
                            HorizontalContentAlignment = POS_SurchargeTb.HorizontalContentAlignment,
                            IsHitTestVisible = POS_SurchargeTb.IsHitTestVisible,
                            IsReadOnly = true,
                            IsTabStop = false
                        };
                        summaryStack.Children.Add(cSurchargeTb);
                    }

                }


                // Quantity Column
                qsTB = new TextBox()
                {
                    Text = qty,
                    BorderThickness = POS_QtyTb.BorderThickness,
                    FontWeight = qfw,
                    Width = Header_QtyLblTb.Width,
                    Height = POS_QtyTb.Height,
                    Margin = POS_QtyTb.Margin,
                    Background = POS_QtyTb.Background,
                    VerticalContentAlignment = POS_QtyTb.VerticalContentAlignment,
                    HorizontalContentAlignment = POS_QtyTb.HorizontalContentAlignment,
                    IsHitTestVisible = POS_QtyTb.IsHitTestVisible,
                    IsReadOnly = POS_QtyTb.IsReadOnly,
                    IsTabStop = false
                };
                // In editable modes the quantity becomes editable. POS_QuantityTb_TextChanged
                // receives the row's other controls and dti through the Tag list.
                if (cbPurchaseMode.SelectedIndex != 0)
                {
                    qsTB.IsReadOnly = false; // enable editing
                    qsTB.Tag = new List<object>() { skuTB, descTB, discountTextBx, msrpTextBox, uMsrpTextBox, cYourCostTb, cTotalTb, dti };
                    qsTB.TextChanged += POS_QuantityTb_TextChanged;
                }
                // Quantity follows SKU and description in column order, ahead of the price
                // columns.
                summaryStack.Children.Add(qsTB);

                // Go-Around/Backorder
                if (_BackorderPurchase == null)
                {
                    #region Price, Discounts, Points, Drop Down Menu, and Delete Button
                    // The price, discount, points and action columns appear only when no backorder
                    // purchase is loaded. A backorder row keeps only SKU, description and
                    // quantity, plus anything added earlier in the no-discount path.
                    summaryStack.Children.Add(msrpTextBox);
                    summaryStack.Children.Add(uMsrpTextBox);

                    // In the discounted path, the discount, your-cost and total boxes built
                    // earlier are placed after the two list-price columns.
                    if (discountEnabled)
                    {
                        summaryStack.Children.Add(discountTextBx);
                        summaryStack.Children.Add(cYourCostTb);
                        summaryStack.Children.Add(cTotalTb);

                        if (_ShowSurchargeColumn)
                        {
                            summaryStack.Children.Add(cSurchargeTb);
                        }

                        // In editable modes the discount box Tag is rebuilt here, after qsTB has
                        // been created, so this list holds the quantity box that is shown in the
                        // row.
                        if (cbPurchaseMode.SelectedIndex != 0)
                        {
                            discountTextBx.IsReadOnly = false;
                            discountTextBx.Tag = new List<object>() { skuTB, descTB, qsTB, msrpTextBox, uMsrpTextBox, cYourCostTb, cTotalTb, dti };
                            discountTextBx.TextChanged += DiscountTb_TextChanged;
                        }
                    }
                    else
                    {
                        // In the no-discount path, a fresh total box (and a surcharge box, if
                        // enabled) is built and added at this position as well.
                        cTotalTb = new TextBox()
                        {
                            Text = priceValue != 0 ? ConvertToCurrencyText((priceValue) * Convert.ToDouble(qty)) : ConvertToCurrencyText((currentPriceValue) * Convert.ToDouble(qty)),
                            BorderThickness = POS_TotalTb.BorderThickness,
                            FontWeight = tfw,
                            Width = POS_TotalTb.Width,
                            Height = POS_TotalTb.Height,
                            Margin = POS_TotalTb.Margin,
                            Background = POS_TotalTb.Background,
                            VerticalContentAlignment = POS_TotalTb.VerticalContentAlignment,
                            HorizontalContentAlignment = POS_TotalTb.HorizontalContentAlignment,
                            IsHitTestVisible = POS_TotalTb.IsHitTestVisible,
                            IsTabStop = false
                        };
                        summaryStack.Children.Add(cTotalTb);

                        if (_ShowSurchargeColumn)
                        {
                            cSurchargeTb = new TextBox()
                            {
                                Text = StringHelper.Numbers.ConvertToCurrencyText(roundedItemSurcharge),
                                BorderThickness = POS_SurchargeTb.BorderThickness,
                                FontWeight = tfw,
                                Width = Header_SurchargeLblTb.Width,
                                Height = POS_SurchargeTb.Height,
                                Margin = POS_SurchargeTb.Margin,
                                Background = POS_SurchargeTb.Background,
                                VerticalContentAlignment = POS_SurchargeTb.VerticalContentAlignment,
                                HorizontalContentAlignment = POS_SurchargeTb.HorizontalContentAlignment,
                                IsHitTestVisible = POS_SurchargeTb.IsHitTestVisible,
                                IsReadOnly = true,
                                IsTabStop = false
                            };
                            summaryStack.Children.Add(cSurchargeTb);
                        }

                    }

                    // The points column is shown only when _ShowPointsColumn is set.
                    if (_ShowPointsColumn)
                    {
                        #region Points Column

                        // The tab's DT_Counts.Points becomes the out value. A value of 0 is shown
                        // as "---" in the column.
                        points = dti.DT_Counts.Points;

                        TextBox ptsTB = new TextBox()
                        {
                            Text = dti.DT_Counts.Points > 0 ? dti.DT_Counts.Points.ToString() : "---",
                            BorderThickness = POS_PointsTb.BorderThickness,
                            FontWeight = tfw,
                            Width = POS_PointsTb.Width,
                            Height = POS_PointsTb.Height,
                            Margin = POS_PointsTb.Margin,
                            Background = POS_PointsTb.Background,
                            VerticalContentAlignment = POS_PointsTb.VerticalContentAlignment,
                            HorizontalContentAlignment = POS_PointsTb.HorizontalContentAlignment,
                            IsHitTestVisible = POS_PointsTb.IsHitTestVisible,
                            IsReadOnly = true,
                            IsTabStop = false
                        };
                        summaryStack.Children.Add(ptsTB);

                        #endregion

                    }

                    // The promo button starts collapsed and carries dti in its Tag for
                    // PromoCodeBtn_Click. Its icon is a glyph from the Segoe MDL2 Assets font.
                    Button promoBtn = new Button()
                    {
                        Content = "\uEC8A",
                        FontFamily = new FontFamily("Segoe MDL2 Assets"),
                        FontWeight = FontWeights.Normal,
                        Width = POS_PartNumTb.Height,
                        Height = POS_PartNumTb.Height,
                        Margin = new Thickness(5, 0, 0, 0),
                        BorderThickness = new Thickness(0),
                        Foreground = Brushes.Black,
                        Style = RefreshPurchaseSummaryBtn.Style,
                        ToolTip = "Apply/Remove Promo Code",
                        Visibility = Visibility.Collapsed,
                        Tag = dti
                    };
                    promoBtn.Click += PromoCodeBtn_Click;

                    // The promo button and the delete button below are added only when no saved
                    // purchase is being reviewed, so review rows have neither.
                    if (_ReviewPurchase == null)
                        summaryStack.Children.Add(promoBtn);

                    // The delete button carries dti in its Tag for DeleteSummaryItemBtn_Click and
                    // is drawn as a red glyph sized to the part-number row height.
                    Button deleteSummaryItemButton = new Button()
                    {
                        Content = "\uE10A",
                        FontFamily = new FontFamily("Segoe MDL2 Assets"),
                        FontWeight = FontWeights.Normal,
                        Width = POS_PartNumTb.Height,
                        Height = POS_PartNumTb.Height,
                        Margin = new Thickness(5, 0, 0, 0),
                        BorderThickness = new Thickness(0),
                        Foreground = Brushes.Red,
                        Style = RefreshPurchaseSummaryBtn.Style,
                        ToolTip = "Delete",
                        Tag = dti
                    };
                    deleteSummaryItemButton.Click += DeleteSummaryItemBtn_Click;
                    if (_ReviewPurchase == null)
                        summaryStack.Children.Add(deleteSummaryItemButton);
                    #endregion
                }

                // The row panel takes the tab's Tag value.
                summaryStack.Tag = dti.Tag;
                // In editable modes the discount box gets a context menu. Its two items pass the
                // box together with the text "100" or "0" to SetDiscountAmount_Click.
                if (cbPurchaseMode.SelectedIndex != 0)
                {
                    ContextMenu structureSetDiscountCM = new ContextMenu();
                    MenuItem fullDiscountMI = new MenuItem()
                    {
                        Header = "Set Discount to 100%",
                        Tag = new List<object> { discountTextBx, "100" },
                        HorizontalAlignment = HorizontalAlignment.Left,
                        FontWeight = FontWeights.Normal
                    };
                    fullDiscountMI.Click += SetDiscountAmount_Click;
                    structureSetDiscountCM.Items.Add(fullDiscountMI);

                    MenuItem zeroDiscountMI = new MenuItem()
                    {
                        Header = "Set Discount to 0%",
                        Tag = new List<object> { discountTextBx, "0" },
                        HorizontalAlignment = HorizontalAlignment.Left,
                        FontWeight = FontWeights.Normal
                    };
                    zeroDiscountMI.Click += SetDiscountAmount_Click;
                    structureSetDiscountCM.Items.Add(zeroDiscountMI);

                    discountTextBx.ContextMenu = structureSetDiscountCM;
                }
                // The finished structure row is appended to the summary panel.
                PurchaseSummaryStack.Children.Add(summaryStack);

                // Price<List> used to Multiple list and create the subtotal.
                if (cbPurchaseMode.SelectedIndex != 0)
                {
                    // Re-Calculates the price of the entire structure
                    structurePrice = (msrpValue) * (1.0 - discount);
                    // In editable modes the price is recomputed with the discount as it stands
                    // after the overrides, and recorded once here. View mode recorded it earlier,
                    // so each call adds exactly one discounted entry for a structure.
                    discountedPrice.Add(structurePrice);
                }
                #endregion
                #endregion
            }
            else if (!(!(dti.ProductType == "Freestanding") && !(dti.ProductType == "Swings") &&
                !(dti.ProductType == "Fitness_Equipment")) || dti.ProductType == "Site_Furnishings")
            {
                #region Freestanding Type Summary

                // Surface-mount items for the tab are fetched using the distributor's price
                // adjustment, and are later appended as extra part rows.
                List<BOMPart> surfaceMountUnits = GetSurfaceMountForComponent(dti, Distributor.PriceAdjustment);

                List<Component2D> freeStandingCompList = new List<Component2D>();
                // isHandledPilvot and totalPivotParts fold the male and female border-timber pivot
                // components into a single entry.
                bool isHandledPilvot = false;
                int totalPivotParts = 0;
                foreach (Component2D comp in dti.BOM)
                {
                    // Every pivot component of either kind adds its combined quantity to
                    // totalPivotParts. Only the first one seen inserts the synthetic component
                    // with part number 540407 and the female-pivot file name. Example: 4 female
                    // plus 4 male yields one row with quantity 8.
                    if (comp.FileName == "540400-BorderTimber_FemalePivot" || comp.FileName == "540400-BorderTimber_MalePivot")
                    {
                        Component2D pivotPartComp = new Component2D()
                        {
                            FileName = "540400-BorderTimber_FemalePivot",
                            PartNumber = "540407"
                        };

                        totalPivotParts += comp.Qty + comp.QtyOverride;

                        if (!isHandledPilvot)
                        {
                            freeStandingCompList.Add(pivotPartComp);
                            isHandledPilvot = true;
                        }
                    }
                    else
                        freeStandingCompList.Add(comp);
                }


                // partFrequency sums Qty + QtyOverride per part number across the merged list, so
                // repeated components of the same part become one quantity; for example, entries
                // of 3 and 2 give 5. usedPartNumbers tracks which part numbers already have a row.
                List<string> usedPartNumbers = new List<string>();
                Dictionary<string, int> partFrequency = new Dictionary<string, int>();
                foreach (Component2D comp in freeStandingCompList)
                {
                    if (!partFrequency.ContainsKey(comp.PartNumber))
                    {
                        int compQty = comp.Qty + comp.QtyOverride;

                        partFrequency.Add(comp.PartNumber, compQty);
                    }
                    else
                    {
                        int compQty = comp.Qty + comp.QtyOverride;

                        partFrequency[comp.PartNumber] += compQty;
                    }
                }

                // Each surface-mount entry gets Qty 1 and QtyOverride Count - 1, so that Qty +
                // QtyOverride equals Count; for example, Count 6 gives 1 + 5. Their file name is
                // empty, so the pivot checks never match them.
                if (surfaceMountUnits.Count > 0)
                {
                    // Append Surface Mount Items
                    foreach (BOMPart part in surfaceMountUnits)
                    {
                        Component2D surfaceMount = new Component2D()
                        {
                            PartNumber = part.Item,
                            Qty = 1,
                            QtyOverride = part.Count - 1,
                            ComponentName = part.Description,
                            FileName = string.Empty
                        };

                        freeStandingCompList.Add(surfaceMount);

                        // Dictionary.Add throws ArgumentException if the key already exists.
                        // Surface-mount part numbers must therefore not repeat, nor already appear
                        // among the tab's components.
                        partFrequency.Add(surfaceMount.PartNumber, part.Count);
                    }
                }

                #region Validate Component Qty

                // StoreValidQty is true here. Each part number therefore gets one row at its first
                // occurrence, showing its summed quantity from partFrequency.
                bool StoreValidQty = true;
                foreach (Component2D comp in freeStandingCompList)
                {
                    // This prevents from displaying parts more than one time
                    if (StoreValidQty)
                    {
                        // Any later component whose part number already has a row is skipped
                        // entirely.
                        if (!usedPartNumbers.Contains(comp.PartNumber))
                            usedPartNumbers.Add(comp.PartNumber);
                        else
                            continue;
                    }

                    // A fresh row panel is created for each part number that passes the duplicate
                    // check.
                    StackPanel summaryStack = new StackPanel()
                    {
                        Orientation = POS_LineItemStackTemplate.Orientation,
                        Margin = POS_LineItemStackTemplate.Margin
                    };

                    // The description defaults to the component name. The pivot row replaces it
                    // below.
                    partNum = string.Format("{0}", comp.ComponentName);

                    // maxQt is the row quantity as a double and is also used as the multiplier for
                    // extended prices. The else path uses only this component's own quantity.
                    double maxQt = 1;
                    if (StoreValidQty)
                    {
                        maxQt = 1;
                        if (partFrequency.ContainsKey(comp.PartNumber))
                        {
                            maxQt = partFrequency[comp.PartNumber];
                        }

                        qty = maxQt.ToString();
                    }
                    else
                    {
                        maxQt = comp.Qty + comp.QtyOverride;
                        qty = maxQt.ToString();
                    }

                    // Sets Pivot Part Qty to be the total of Male & Female
                    if (comp.FileName == "540400-BorderTimber_FemalePivot")
                    {
                        qty = totalPivotParts.ToString();
                        maxQt = totalPivotParts;
                        partNum = "Border Timber w/ Stake";
                    }

                    // Gets Base Price of Component - Includes Adjustment
                    double currentPriceValue = Utilities.Utilities.GetPriceForPart(_MainWindow, comp) * Distributor.PriceAdjustment;

                    // The promo record is looked up once per row, and only when the tab's
                    // DesignTabComponentList is non-empty; otherwise userPromoItems stays null.
                    PromoCodeDataExt userPromoItems = null;
                    if (dti.DesignTabComponentList.Count > 0)
                    {
                        // The lookup is timed and written to the console. Times over 60 seconds
                        // are shown in minutes; for example, 90 seconds prints 1.5 minutes.
                        // Rounding to 2 places happens before the division.
                        System.Diagnostics.Stopwatch stopWatch = new System.Diagnostics.Stopwatch();
                        stopWatch.Start();
                        userPromoItems = GALMELIN_Operations.GetPromoCodeByPromoCode("PromoCodes", dti.PromoCode);
                        stopWatch.Stop();

                        double time_in_seconds_to_acquire = Math.Round(stopWatch.Elapsed.TotalSeconds, 2);
                        string unit_of_time = "seconds";
                        if (time_in_seconds_to_acquire > 60)
                        {
                            time_in_seconds_to_acquire /= 60;
                            unit_of_time = "minutes";
                        }

                        Console.WriteLine(string.Format("GetPromoCodeByPromoCode took {0} {1}\n", time_in_seconds_to_acquire, unit_of_time));
                    }

                    #region PromoCode Logic
                    // This uses the same gate as the structure branch: a purchase under review, or
                    // a promo code applied in this window.
                    if (_ReviewPurchase != null || _PromoCodeApplied != string.Empty)
                    {
                        // Precedence again: (not reviewing, record found, and its code equals the
                        // applied code) or (reviewing, and record found).
                        if (_ReviewPurchase == null && userPromoItems != null && userPromoItems.PromoCode == _PromoCodeApplied || _ReviewPurchase != null && userPromoItems != null)
                        {
                            if (userPromoItems != null && userPromoItems.PromoLineItems.Count > 0)
                            {
                                // Every line item whose ItemNumber equals the part number is
                                // examined. A percent-only item containing "%" sets comp.Discount
                                // and stops the loop. An amount-only item sets comp.Discount from
                                // the price-table value and the loop continues, so a later match
                                // can replace it. With no match, comp.Discount keeps whatever it
                                // already held.
                                foreach (PromoLineItem li in userPromoItems.PromoLineItems)
                                {
                                    if (comp.PartNumber == li.ItemNumber)
                                    {
                                        if (li.ItemDiscountPercent != string.Empty && li.ItemDiscountAmount == string.Empty)
                                        {
                                            if (li.ItemDiscountPercent.Contains("%"))
                                            {
                                                double.TryParse(li.ItemDiscountPercent.Replace("%", string.Empty).Trim(), out double discountPer);
                                                comp.Discount = discountPer;
                                                break;
                                            }
                                        }
                                        else if (li.ItemDiscountPercent == string.Empty && li.ItemDiscountAmount != string.Empty)
                                        {
                                            // No percentage but discount amount can be acquired & calculate discount rate from original price table price.
                                            double.TryParse(li.ItemDiscountAmount, out double discountAM);
                                            // Example: a price-table value of 500 and an amount of
                                            // 50 give 100 - (450 / 500 * 100) = 10 percent,
                                            // rounded to 4 places.
                                            double priceTableValue = GetPriceTableValueForPartNumber(comp.PartNumber);
                                            comp.Discount = Math.Round((100 - ((priceTableValue - discountAM) / priceTableValue * 100)), 4);
                                        }
                                    }
                                }

                                // Both rates are converted to fractions. For the one distributor
                                // abbreviation checked here, the promo rate is used as it is. For
                                // all others the larger of the promo and standard rates applies;
                                // for example, promo 0.15 against standard 0.10 gives 0.15.
                                double promoCalculatedDiscount = comp.Discount * 0.01;
                                double comparedCalculatedDiscount = GetDiscountForPart(comp, dti) * 0.01;

                                if (_Distributor.Company_Name_Abbrev.ToUpper() == "MELDANIX")
                                {
                                    discount = promoCalculatedDiscount;
                                }
                                else
                                    discount = promoCalculatedDiscount > comparedCalculatedDiscount ? promoCalculatedDiscount : comparedCalculatedDiscount;

                            }
                            else if (userPromoItems == null)
                            {
                                // When No Promocode and Discount has not been modified
                                if (dti.PromoCode == string.Empty)
                                {
                                    discount = GetDiscountForPart(comp, dti) * 0.01;
                                }
                                else
                                    discount = dti.Discount * 0.01;

                            }
                        }
                    }

                    // Without a promo record, a tab with no promo code uses the standard per-part
                    // rate, and a tab with a code uses the tab's own Discount. Both are
                    // percentages scaled to fractions.
                    if (userPromoItems == null)
                    {
                        if (dti.PromoCode == string.Empty)
                        {
                            discount = GetDiscountForPart(comp, dti) * 0.01;
                        }
                        else
                            discount = dti.Discount * 0.01;
                    }
                    #endregion

                    #region Calculate Price With Discount

                    // When a goodwill-warranty purchase is under review, discount is taken from
                    // dti.Discount as stored, and a value of 0 makes the discounted unit price 0.
                    // Otherwise the unit price is reduced by the discount fraction.
                    double discountedPriceTab = 0;
                    if (_ReviewPurchase != null && _ReviewPurchase.GoodwillWarranty != string.Empty)
                    {
                        discount = dti.Discount;
                        if (discount == 0)
                            discountedPriceTab = 0;
                        else
                            discountedPriceTab = currentPriceValue * (1.0 - discount);
                    }
                    else
                        discountedPriceTab = currentPriceValue * (1.0 - discount);

                    #endregion

                    #region Calculate MSRP Summary Rows

                    // Add the comp's price multiplied by the quantity
                    if (comp.FileName == "540400-BorderTimber_FemalePivot")
                    {
                        msrp_price_value.Add(currentPriceValue * totalPivotParts);
                        if (cbPurchaseMode.SelectedIndex == 0)
                        {
                            discountedPrice.Add(discountedPriceTab * totalPivotParts);
                        }

                    }
                    else
                    {
                        msrp_price_value.Add(currentPriceValue * maxQt);
                        if (cbPurchaseMode.SelectedIndex == 0)
                        {
                            discountedPrice.Add(discountedPriceTab * maxQt);
                        }
                    }
                    #endregion

                    #region Add Columns

                    // Part Num
                    TextBox ptNumTB = new TextBox()
                    {
                        Text = comp.PartNumber,
                        BorderThickness = POS_PartNumTb.BorderThickness,
                        FontWeight = pfw,
                        FontSize = 11,
                        Width = Header_PartNumLblTb.Width,
                        Height = POS_PartNumTb.Height,
                        Margin = POS_PartNumTb.Margin,
                        Background = POS_PartNumTb.Background,
                        VerticalContentAlignment = POS_PartNumTb.VerticalContentAlignment,
                        IsHitTestVisible = POS_PartNumTb.IsHitTestVisible,
                        IsReadOnly = POS_PartNumTb.IsReadOnly,
                        IsTabStop = false
                    };
                    summaryStack.Children.Add(ptNumTB);

                    // Desc
                    TextBox descTB = new TextBox()
                    {
                        Text = partNum,
                        BorderThickness = POS_DescTb.BorderThickness,
                        FontWeight = dfw,
                        Width = Header_DescLblTb.Width,
                        Height = POS_DescTb.Height,
                        Margin = POS_DescTb.Margin,
                        Background = POS_DescTb.Background,
                        VerticalContentAlignment = POS_DescTb.VerticalContentAlignment,
                        IsHitTestVisible = POS_DescTb.IsHitTestVisible,
                        IsReadOnly = POS_DescTb.IsReadOnly,
                        IsTabStop = false
                    };
                    summaryStack.Children.Add(descTB);

                    TextBox discountTB = new TextBox();
                    TextBox unTotal = new TextBox();
                    TextBox tot = new TextBox();
                    TextBox tsc = new TextBox();
                    TextBox qs = new TextBox();

                    // Define variables
                    double componentMSRPPrice = 0;
                    // componentPriceMarkUp is the part's Surcharge percentage from the main
                    // window's PD_Pricing table. It stays 0 when the part number is not in the
                    // table.
                    double componentPriceMarkUp = 0;

                    // Check if part numbers are included in price table
                    if (_MainWindow.PD_Pricing.ContainsKey(comp.PartNumber))
                        componentPriceMarkUp = _MainWindow.PD_Pricing[comp.PartNumber].Surcharge;

                    // New Component MSRP Value & Surcharge related variables
                    double currencyValueAdjusted = currentPriceValue * maxQt;
                    // The row surcharge is the undiscounted extended price times that percentage,
                    // rounded to cents; for example, 110 × 4 = 440 at 5 gives 22.00. Unlike the
                    // structure row, the rate comes from each part rather than the global
                    // surcharge percentage.
                    componentMSRPPrice = Math.Round(currencyValueAdjusted * (componentPriceMarkUp / 100), 2);
                    roundedSurcharge.Add(componentMSRPPrice);

                    // The unit-price box shows the adjusted unit price before any discount.
                    TextBox unitPriceTb = new TextBox()
                    {
                        Text = ConvertToCurrencyText(currentPriceValue),
                        BorderThickness = POS_MSRPTb.BorderThickness,
                        FontWeight = tfw,
                        Width = POS_MSRPTb.Width,
                        Height = POS_MSRPTb.Height,
                        Margin = POS_MSRPTb.Margin,
                        Background = POS_MSRPTb.Background,
                        VerticalContentAlignment = POS_MSRPTb.VerticalContentAlignment,
                        HorizontalContentAlignment = POS_MSRPTb.HorizontalContentAlignment,
                        IsHitTestVisible = POS_MSRPTb.IsHitTestVisible,
                        IsTabStop = false
                    };

                    // The extended-price box shows the unit price times the row quantity; for
                    // example, 110 × 4 gives 440.
                    TextBox extendedPriceTb = new TextBox()
                    {
                        Text = ConvertToCurrencyText(currentPriceValue * maxQt),
                        BorderThickness = POS_MSRPTb.BorderThickness,
                        FontWeight = tfw,
                        Width = POS_MSRPTb.Width,
                        Height = POS_MSRPTb.Height,
                        Margin = POS_MSRPTb.Margin,
                        Background = POS_MSRPTb.Background,
                        VerticalContentAlignment = POS_MSRPTb.VerticalContentAlignment,
                        HorizontalContentAlignment = POS_MSRPTb.HorizontalContentAlignment,
                        IsHitTestVisible = POS_MSRPTb.IsHitTestVisible,
                        IsTabStop = false
                    };

                    // Overrides replace the discount, each a percentage divided by 100. A goodwill
                    // override for the whole structure takes precedence over one keyed by
                    // component ID, which counts only if it is a BasicCompData. A
                    // DiscountDictionary value for the structure, or failing that for the
                    // component ID, then replaces either one. Goodwill values are rounded to 3
                    // places.
                    if (discountEnabled)
                    {
                        int decimalPlaces = 3;
                        if (DiscountGWOverrideDictionary.ContainsKey(dti.StructureNumber))
                        {
                            discount = Math.Round((DiscountGWOverrideDictionary[dti.StructureNumber] as DesignTabInformation).Discount / 100, decimalPlaces);
                        }
                        else if (DiscountGWOverrideDictionary.ContainsKey(comp.ID.ToString()))
                        {
                            if (DiscountGWOverrideDictionary[comp.ID.ToString()] is BasicCompData)
                            {
                                discount = Math.Round((DiscountGWOverrideDictionary[comp.ID.ToString()] as BasicCompData).Discount / 100, decimalPlaces);
                            }
                        }

                        if (DiscountDictionary.ContainsKey(dti.StructureNumber))
                        {
                            discount = DiscountDictionary[dti.StructureNumber] / 100;
                        }
                        else if (DiscountDictionary.ContainsKey(comp.ID.ToString()))
                        {
                            discount = DiscountDictionary[comp.ID.ToString()] / 100;
                        }

                        // The goodwill-review rule is repeated here so that discountedPriceTab
                        // reflects the final discount after the overrides.
                        if (_ReviewPurchase != null && _ReviewPurchase.GoodwillWarranty != string.Empty)
                        {
                            discount = dti.Discount;
                            if (discount == 0)
                                discountedPriceTab = 0;
                            else
                                discountedPriceTab = currentPriceValue * (1.0 - discount);
                        }
                        else
                            discountedPriceTab = currentPriceValue * (1.0 - discount);

                        // hitFallBack marks rows where the applied discount differs from the
                        // standard per-part rate and matches the component's own Discount.
                        // Example: a standard rate of 10, comp.Discount 25 and discount 0.25 give
                        // 0.10 ≠ 0.25 and 25 == 25, so the box is highlighted. Both tests are
                        // exact double comparisons.
                        bool hitFallBack = GetDiscountForPart(comp, dti) * 0.01 != discount && comp.Discount == (discount * 100);
                        discountTB = new TextBox()
                        {
                            BorderThickness = POS_DiscountTb.BorderThickness,
                            FontWeight = POS_DiscountTb.FontWeight,
                            Width = Header_DiscountLblTb.Width,
                            Height = POS_DiscountTb.Height,
                            Margin = POS_DiscountTb.Margin,
                            Background = hitFallBack ? Converter.GetBrushFromHexString("#FFFFD02B") : POS_DiscountTb.Background,
                            VerticalContentAlignment = POS_DiscountTb.VerticalContentAlignment,
                            HorizontalContentAlignment = POS_DiscountTb.HorizontalContentAlignment,
                            IsHitTestVisible = POS_DiscountTb.IsHitTestVisible,
                            IsReadOnly = true,
                            IsTabStop = false
                        };
                        // The fraction is shown rounded to 3 places; for example, 0.1234 becomes
                        // 0.123, shown as 12.3%. View mode shows "---" at exactly 100%.
                        if (cbPurchaseMode.SelectedIndex != 0)
                            discountTB.Text = string.Format("{0}%", Math.Round(discount, decimalPlaces) * 100);
                        else
                            discountTB.Text = discount != 1 ? string.Format("{0}%", Math.Round(discount, decimalPlaces) * 100) : "---";

                        unTotal = new TextBox()
                        {
                            BorderThickness = POS_YourCostTb.BorderThickness,
                            FontWeight = POS_YourCostTb.FontWeight,
                            Width = POS_YourCostTb.Width,
                            Height = POS_YourCostTb.Height,
                            Margin = POS_YourCostTb.Margin,
                            Background = POS_YourCostTb.Background,
                            VerticalContentAlignment = POS_YourCostTb.VerticalContentAlignment,
                            HorizontalContentAlignment = POS_YourCostTb.HorizontalContentAlignment,
                            IsHitTestVisible = POS_YourCostTb.IsHitTestVisible,
                            IsReadOnly = true,
                            IsTabStop = false
                        };
                        // The your-cost box holds the unit price after discount. In view mode
                        // during a goodwill review it shows zero when the tab's discount is 0.
                        if (cbPurchaseMode.SelectedIndex != 0)
                            unTotal.Text = ConvertToCurrencyText((currentPriceValue) * (1.0 - discount));
                        else
                        {
                            if (_ReviewPurchase != null && _ReviewPurchase.GoodwillWarranty != string.Empty)
                            {
                                if (dti.Discount == 0)
                                {
                                    unTotal.Text = ConvertToCurrencyText(0);
                                }
                            }
                            else
                                unTotal.Text = discount != 1 ? ConvertToCurrencyText((currentPriceValue) * (1.0 - discount)) : "---";
                        }
                        double parsedTotalShown = currentPriceValue * maxQt;
                        tot = new TextBox()
                        {
                            BorderThickness = POS_TotalTb.BorderThickness,
                            FontWeight = tfw,
                            Width = POS_TotalTb.Width,
                            Height = POS_TotalTb.Height,
                            Margin = POS_TotalTb.Margin,
                            Background = POS_TotalTb.Background,
                            VerticalContentAlignment = POS_TotalTb.VerticalContentAlignment,
                            HorizontalContentAlignment = POS_TotalTb.HorizontalContentAlignment,
                            IsHitTestVisible = POS_TotalTb.IsHitTestVisible,
                            IsReadOnly = true,
                            IsTabStop = false
                        };
                        // The total is discountedPriceTab times the quantity text. View mode shows
                        // "---" when the discounted price is zero.
                        if (cbPurchaseMode.SelectedIndex != 0)
                            tot.Text = ConvertToCurrencyText((discountedPriceTab) * Convert.ToDouble(qty));
                        else
                            tot.Text = discountedPriceTab != 0 ? ConvertToCurrencyText((discountedPriceTab) * Convert.ToDouble(qty)) : "---";

                        // The surcharge box shows this part's cent-rounded surcharge, only when
                        // the column is enabled.
                        if (_ShowSurchargeColumn)
                        {
                            tsc = new TextBox()
                            {
                                Text = StringHelper.Numbers.ConvertToCurrencyText(componentMSRPPrice),
                                BorderThickness = POS_SurchargeTb.BorderThickness,
                                FontWeight = tfw,
                                Width = Header_SurchargeLblTb.Width,
                                Height = POS_SurchargeTb.Height,
                                Margin = POS_SurchargeTb.Margin,
                                Background = POS_SurchargeTb.Background,
                                VerticalContentAlignment = POS_SurchargeTb.VerticalContentAlignment,
                                HorizontalContentAlignment = POS_SurchargeTb.HorizontalContentAlignment,
                                IsHitTestVisible = POS_SurchargeTb.IsHitTestVisible,
                                IsReadOnly = true,
                                IsTabStop = false
                            };
                        }


                        // In editable modes the discount box accepts input. Its Tag also carries
                        // comp, so the handler can reach the specific component as well as the
                        // tab.
                        if (cbPurchaseMode.SelectedIndex != 0)
                        {
                            discountTB.IsReadOnly = false;
                            discountTB.Tag = new List<object> { ptNumTB, descTB, qs, unitPriceTb, extendedPriceTb, unTotal, tot, dti, comp };
                            discountTB.TextChanged += DiscountTb_TextChanged;
                        }
                    }
                    else
                    {
                        #region No Discount(Unecessay for now)
                        // Without discounts, the total is the discounted unit price times maxQt,
                        // shown as "---" when zero. It and the optional surcharge box are added to
                        // the row immediately.
                        double parsedTotalShown = discountedPriceTab * maxQt;
                        tot = new TextBox()
                        {
                            Text = parsedTotalShown != 0 ? ConvertToCurrencyText(parsedTotalShown) : "---",
                            BorderThickness = POS_TotalTb.BorderThickness,
                            FontWeight = tfw,
                            Width = POS_TotalTb.Width,
                            Height = POS_TotalTb.Height,
                            Margin = POS_TotalTb.Margin,
                            Background = POS_TotalTb.Background,
                            VerticalContentAlignment = POS_TotalTb.VerticalContentAlignment,
                            HorizontalContentAlignment = POS_TotalTb.HorizontalContentAlignment,
                            IsHitTestVisible = POS_TotalTb.IsHitTestVisible,
                            IsReadOnly = true,
                            IsTabStop = false
                        };
                        summaryStack.Children.Add(tot);

                        if (_ShowSurchargeColumn)
                        {
                            tsc = new TextBox()
                            {
                                Text = StringHelper.Numbers.ConvertToCurrencyText(componentMSRPPrice),
                                BorderThickness = POS_SurchargeTb.BorderThickness,
                                FontWeight = tfw,
                                Width = Header_SurchargeLblTb.Width,
                                Height = POS_SurchargeTb.Height,
                                Margin = POS_SurchargeTb.Margin,
                                Background = POS_SurchargeTb.Background,
                                VerticalContentAlignment = POS_SurchargeTb.VerticalContentAlignment,
                                HorizontalContentAlignment = POS_SurchargeTb.HorizontalContentAlignment,
                                IsHitTestVisible = POS_SurchargeTb.IsHitTestVisible,
                                IsReadOnly = true,
                                IsTabStop = false
                            };
                            summaryStack.Children.Add(tsc);
                        }
                        #endregion
                    }


                    #region Cost Center Info

                    // The quantity box shows the row's quantity text: the summed part quantity, or
                    // the pivot total.
                    qs = new TextBox()
                    {
                        Text = qty,
                        BorderThickness = POS_QtyTb.BorderThickness,
                        FontWeight = qfw,
                        Width = Header_QtyLblTb.Width,
                        Height = POS_QtyTb.Height,
                        Margin = POS_QtyTb.Margin,
                        Background = POS_QtyTb.Background,
                        VerticalContentAlignment = POS_QtyTb.VerticalContentAlignment,
                        HorizontalContentAlignment = POS_QtyTb.HorizontalContentAlignment,
                        IsHitTestVisible = POS_QtyTb.IsHitTestVisible,
                        IsReadOnly = POS_QtyTb.IsReadOnly,
                        IsTabStop = false
                    };
                    // In editable modes the quantity becomes editable. POS_QuantityTb_TextChanged
                    // receives the row controls, dti and comp through the Tag list.
                    if (cbPurchaseMode.SelectedIndex != 0)
                    {
                        qs.IsReadOnly = false; // enable editing
                        qs.Tag = new List<object>() { ptNumTB, descTB, discountTB, unitPriceTb, extendedPriceTb, unTotal, tot, dti, comp };
                        qs.TextChanged += POS_QuantityTb_TextChanged;
                    }
                    // Quantity follows part number and description, matching the structure row's
                    // column order.
                    summaryStack.Children.Add(qs);

                    #endregion
                    #region Points/Discounts Columns

                    double finalPointUsedPrice = 0;
                    // As with structures, the price, discount, points and action columns appear
                    // only when no backorder purchase is loaded.
                    if (_BackorderPurchase == null )
                    {
                        summaryStack.Children.Add(unitPriceTb);
                        summaryStack.Children.Add(extendedPriceTb);
                        if (discountEnabled)
                        {
                            summaryStack.Children.Add(discountTB);
                            summaryStack.Children.Add(unTotal);
                            summaryStack.Children.Add(tot);

                            if (_ShowSurchargeColumn)
                            {
                                summaryStack.Children.Add(tsc);
                            }

                            // In editable modes the discount box Tag is rebuilt here, after qs has
                            // been created, so this list holds the quantity box that is shown in
                            // the row.
                            if (cbPurchaseMode.SelectedIndex != 0)
                            {
                                discountTB.IsReadOnly = false;
                                discountTB.Tag = new List<object>() { ptNumTB, descTB, qs, unitPriceTb, extendedPriceTb, unTotal, tot, dti, comp };
                                discountTB.TextChanged += DiscountTb_TextChanged;
                            }
                        }
                        else
                        {
                            // The Contains checks keep the total and surcharge boxes from being
                            // added twice, since the no-discount branch above already placed them.
                            if (!summaryStack.Children.Contains(tot))
                                summaryStack.Children.Add(tot);

                            if (_ShowSurchargeColumn && !summaryStack.Children.Contains(tsc))
                            {
                                summaryStack.Children.Add(tsc);
                            }
                        }
                        if (_ShowPointsColumn)
                        {
                            finalPointUsedPrice = 0;
                            // A per-part point price is computed only when the tab has no point
                            // count and its Component2DDictionary is non-empty. Otherwise
                            // finalPointUsedPrice stays 0 and the column shows "---".
                            if (dti.DT_Counts.Points == 0 && dti.Component2DDictionary.Count > 0 )
                            {
                                // Walks the dictionary in its enumeration order, adding each
                                // entry's point price until it reaches the entry whose part number
                                // matches this row. That entry's price then replaces the sum and
                                // ends the loop. Example: entries A (5) then B (7), with the row
                                // for B, give 7; with no match the result is the sum of all
                                // entries.
                                foreach (Component2D value in dti.Component2DDictionary.Values)
                                {
                                    bool isSiteFurnishingItem = false;
                                    if (ComponentDataDictionary.Instance.SiteFurnishingsFamilyNames.Contains(value.Family.ToUpper()))
                                        isSiteFurnishingItem = true;

                                    int oCPP = Utilities.Utilities.GetPointPriceForPartNumber(_MainWindow, value.PartNumber, 
                                        value.FileName, value.Family);
                                    // Check if iteration currently matches comp.PartNumber, otherwise add it
                                    if (value.PartNumber == comp.PartNumber)
                                    {
                                        finalPointUsedPrice = oCPP;
                                        break;
                                    }
                                    else
                                        finalPointUsedPrice += oCPP;
                                }
                            }
                            Brush ptsBGC = POS_PointsTb.Background;
                            // If a purchase under review already recorded points for this
                            // component ID, the points box gets a yellow background.
                            if (_ReviewPurchase != null && _ReviewPurchase.PointsDictionary.ContainsKey(comp.ID))
                                ptsBGC = Brushes.Yellow;

                            TextBox ptsTB = new TextBox()
                            {
                                Text = finalPointUsedPrice > 0 ? finalPointUsedPrice.ToString() : "---",
                                BorderThickness = POS_PointsTb.BorderThickness,
                                FontWeight = tfw,
                                Width = POS_PointsTb.Width,
                                Height = POS_PointsTb.Height,
                                Margin = POS_PointsTb.Margin,
                                Foreground = Brushes.Red,
                                Background = ptsBGC,
                                VerticalContentAlignment = POS_PointsTb.VerticalContentAlignment,
                                HorizontalContentAlignment = POS_PointsTb.HorizontalContentAlignment,
                                IsHitTestVisible = POS_PointsTb.IsHitTestVisible,
                                IsReadOnly = true,
                                IsTabStop = false
                            };
                            summaryStack.Children.Add(ptsTB);

                        }
                        // As on structure rows, the promo button starts collapsed and carries dti
                        // for PromoCodeBtn_Click.
                        Button promoBtn = new Button()
                        {
                            Content = "\uEC8A",
                            FontFamily = new FontFamily("Segoe MDL2 Assets"),
                            FontWeight = FontWeights.Normal,
                            Width = POS_PartNumTb.Height,
                            Height = POS_PartNumTb.Height,
                            Margin = new Thickness(5, 0, 0, 0),
                            BorderThickness = new Thickness(0),
                            Foreground = Brushes.Black,
                            Style = RefreshPurchaseSummaryBtn.Style,
                            ToolTip = "Apply/Remove Promo Code",
                            Visibility = Visibility.Collapsed,
                            Tag = dti
                        };
                        promoBtn.Click += PromoCodeBtn_Click;

                        if (_ReviewPurchase == null)
                            summaryStack.Children.Add(promoBtn);

                        #region Points Button & Delete Button
                        // The points toggle is built only when points are shown and no purchase is
                        // under review. Before building it, the row's discount fraction is written
                        // back to dti.Discount as a percentage; for example, 0.15 becomes 15.
                        if (_ShowPointsColumn && _ReviewPurchase == null)
                        {
                            dti.Discount = discount * 100;
                            // The toggle starts checked when the window's PointsDictionary holds
                            // this component ID. Its Tag carries dti, the part number and the ID
                            // for PointsBtn_Click.
                            ToggleButton pBtn = new ToggleButton()
                            {
                                Content = string.Format("{0}", "P"),
                                FontFamily = new FontFamily("Arial"),
                                FontWeight = FontWeights.Normal,
                                Width = 26,
                                Height = 26,
                                Margin = new Thickness(5, 0, 0, 0),
                                BorderThickness = new Thickness(0),
                                Foreground = Brushes.Black,
                                Style = GrnRefreshPurchaseSummaryBtn.Style,
                                IsChecked = PointsDictionary.ContainsKey(comp.ID) ? true : false,
                                ToolTip = string.Format("Apply/Reclaim Points" ),
                                Tag = new List<object> { dti, comp.PartNumber, comp.ID }
                            };
                            // For the developer user, the component ID is appended to the tooltip.
                            if (PDU.Instance.User_Name == PDU.Instance.DevUser)
                            {
                                pBtn.ToolTip = string.Format("Apply/Reclaim Points\n{0}", comp.ID);
                            }
                            // The toggle is hidden when the row has no point price.
                            if (finalPointUsedPrice == 0)
                                pBtn.Visibility = Visibility.Collapsed;

                            pBtn.Click += PointsBtn_Click;
                            summaryStack.Children.Add(pBtn);
                        }

                        // The delete button carries dti in its Tag for DeleteSummaryItemBtn_Click
                        // and is added only outside review.
                        Button deleteSummaryItemButton = new Button()
                        {
                            Content = "\uE10A",
                            FontFamily = new FontFamily("Segoe MDL2 Assets"),
                            FontWeight = FontWeights.Normal,
                            Width = POS_PartNumTb.Height,
                            Height = POS_PartNumTb.Height,
                            Margin = new Thickness(5, 0, 0, 0),
                            BorderThickness = new Thickness(0),
                            Foreground = Brushes.Red,
                            Style = RefreshPurchaseSummaryBtn.Style,
                            Tag = dti,
                            ToolTip = "Delete",
                        };
                        deleteSummaryItemButton.Click += DeleteSummaryItemBtn_Click;
                        if (_ReviewPurchase == null)
                            summaryStack.Children.Add(deleteSummaryItemButton);
                        #endregion
                    }
                    #endregion

                    // Every part row from the same tab carries that tab's Tag value.
                    summaryStack.Tag = dti.Tag;

                    // In editable modes the discount box gets a context menu. Its two items pass
                    // the box together with the text "100" or "0" to SetDiscountAmount_Click.
                    if (cbPurchaseMode.SelectedIndex != 0)
                    {
                        ContextMenu freestandingSetDiscountCM = new ContextMenu();
                        MenuItem fullDiscountMI = new MenuItem()
                        {
                            Header = "Set Discount to 100%",
                            Tag = new List<object> { discountTB, "100" },
                            HorizontalAlignment = HorizontalAlignment.Left,
                            FontWeight = FontWeights.Normal
                        };
                        fullDiscountMI.Click += SetDiscountAmount_Click;
                        freestandingSetDiscountCM.Items.Add(fullDiscountMI);

                        MenuItem zeroDiscountMI = new MenuItem()
                        {
                            Header = "Set Discount to 0%",
                            Tag = new List<object> { discountTB, "0" },
                            HorizontalAlignment = HorizontalAlignment.Left,
                            FontWeight = FontWeights.Normal
                        };
                        zeroDiscountMI.Click += SetDiscountAmount_Click;
                        freestandingSetDiscountCM.Items.Add(zeroDiscountMI);

                        discountTB.ContextMenu = freestandingSetDiscountCM;
                    }
                    // The finished part row is appended to the summary panel.
                    PurchaseSummaryStack.Children.Add(summaryStack);

                    // Price<List> used to Multiple list and create the subtotal.
                    if (cbPurchaseMode.SelectedIndex != 0)
                    {
                        // Editable modes record the discounted extended price last, parsing the
                        // quantity text. Unparsable text parses as 0, so the entry added is 0.
                        double.TryParse(qty, out double convertedQty);
                        discountedPrice.Add(discountedPriceTab * convertedQty);
                    }
                    #endregion
                }
                #endregion
                #endregion
            }
            #endregion
        }
        #endregion

        #endregion
    }
}
