/*
 * Builds the rows of the purchase summary from two sources: the design tabs in
 * _MainWindow.PurchasesDesignTabDictionary and the spare-part requests in
 * _MainWindow.PurchasesPartsDictionary. CreatePurchaseDetails puts the tabs in the order of their
 * panels on screen and passes each one to CreatePurchaseDetailLineItem. It then applies any
 * per-item discount override from DiscountGWOverrideDictionary. CreatePurchasePartDetails does the
 * same for parts through CreatePurchasePartDetailLineItem. Prices are scaled by
 * Distributor.PriceAdjustment, and promo codes are looked up by code. Shared caches on _MainWindow
 * (PD_Pricing, QuoteItemsDictionary) are loaded the first time they are found empty and reused
 * after that.
 */
namespace PurchaseManager.UI
{
    #region Using

    using DataStructures;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Xml.Linq;
    using static DataStructures.DataEnumerations;

    #endregion

    /// <summary>
    /// Interaction logic for PurchaseManagerWindow.xaml
    /// </summary>
    public partial class PurchaseManagerWindow : Window
    {
        #region Utilities

        /// <summary>
        /// New Pricing Details
        /// </summary>
        /// <param name="item"></param>
        /// <param name="msrp_price_value"></param>
        /// <param name="discountedPrice"></param>
        /// <returns></returns>
        private List<PurchasesDetailExt> CreatePurchaseDetailLineItem(KeyValuePair<String, DesignTabInformation> item, [Out] out List<double> msrp_price_value, [Out] out List<double> discountedPrice)
        {
            // Gets a single entry for a structure tab, or one entry per BOM component for the four
            // listed product types. Any other product type returns the list empty, along with
            // empty out lists.
            List<PurchasesDetailExt> ret_list = new();

            #region Setup                

            // Starting prices, these values can change from the Dictionary.
            string description = string.Format($"---");
            // A fraction, not a percent: 0.15 means 15%. A value of exactly 1 makes the Discount
            // and DistributorCost texts show "---".
            double discountPercentage = 1;
            double qty = 1;
            // The structure branch replaces this with the parsed CurrentPrice text. The other
            // branch keeps this tab-level value and uses it only in the dollar promo conversion.
            double price = item.Value.CurrentPriceValue;
            // The out lists get one value per produced line, in the same order as ret_list, so
            // index i in each list belongs to the i-th line returned.
            discountedPrice = new List<double>();
            msrp_price_value = new List<double>();

            // Stays 0 unless the tab's StructureProperties carries a usable PlayGrndAdv value; 0
            // means the part price is left alone.
            double extensionCost = 0;

            // Just hold on to everything.
            if (_MainWindow.PD_Pricing.Count == 0)
                Utilities.Utilities.GetPDPricing(_MainWindow);

            #region Player Ground Advantage
            // A missing attribute or the text "0" leaves extensionCost at 0.
            XElement structureProperties = item.Value.DesignTabXElement.Element("StructureProperties");
            if (structureProperties.Attribute("PlayGrndAdv") != null && structureProperties.Attribute("PlayGrndAdv").Value != "0")
            {
                // TryParse writes 0 when the text is not a number, so unreadable text behaves like
                // no value at all.
                double.TryParse(structureProperties.Attribute("PlayGrndAdv").Value, out extensionCost);
            }
            #endregion

            #endregion Setup

            #region Structures
            // ToUpper makes the product type match regardless of case. A structure becomes one
            // line whose components are gathered into ComponentsDictionary.
            if (item.Value.ProductType.ToUpper() == "STRUCTURE")
            {
                string imageFilename = string.Empty;
                PurchasesDetailExt purchaseDetails = new();
                // With an empty BOM both passes are skipped and ComponentsDictionary stays empty.
                if (item.Value.BOM.Count > 0)
                { // May need to populate components dictionary.
                    // First pass: any component whose PD_Pricing entry has a non-zero MinLeadTime
                    // marks the structure as having custom items. The file name is added once per
                    // BOM entry, so a repeated file is listed more than once.
                    foreach (Component2D component in item.Value.BOM)
                    {
                        if (_MainWindow.PD_Pricing.ContainsKey(component.PartNumber))
                        {
                            if (_MainWindow.PD_Pricing[component.PartNumber].MinLeadTime != 0)
                            {
                                purchaseDetails.HasCustomItems = true;
                                purchaseDetails.CustomItemsList.Add(component.FileName);
                            }
                        }
                    }

                    // Second pass: flags third-party parts and merges BOM entries that share a
                    // FileName into one BasicCompData.
                    foreach (Component2D component in item.Value.BOM)
                    {
                        string manufacturer = _MainWindow.PD_Pricing.ContainsKey(component.PartNumber) ? _MainWindow.PD_Pricing[component.PartNumber].Manufacturer : "---";
                        // A part missing from PD_Pricing reads as "---" and is not flagged third
                        // party. Only a named manufacturer other than Quavivan is flagged.
                        if (manufacturer.ToUpper() != "QUAVIVAN" && manufacturer.ToUpper().Trim() != "---" &&  manufacturer.ToUpper().Trim() != string.Empty)
                        {
                            purchaseDetails.HasThirdPartyItems = true;
                            purchaseDetails.ThirdPartyList.Add(component.FileName);
                        }

                        if (!purchaseDetails.ComponentsDictionary.ContainsKey(component.FileName))
                        {
                            // Discount and list price are taken only from the first BOM entry with
                            // a given FileName; later entries with that name add quantity only.
                            double discount = GetDiscountForPart(component, item.Value);
                            double listprice = Utilities.Utilities.GetPriceForPart(_MainWindow, component);
                            // For this one part number a positive PlayGrndAdv value replaces the
                            // catalogue price.
                            if (component.PartNumber == "A2-1313-SUB" && extensionCost > 0)
                                listprice = extensionCost;

                            purchaseDetails.ComponentsDictionary.Add(component.FileName, new BasicCompData
                            {
                                PartID = component.ID,
                                Filename = component.FileName,
                                PartNumber = component.PartNumber,
                                Description = component.ComponentName,
                                Qty = component.Qty + component.QtyOverride,
                                Discount = discount,
                                Retail = listprice
                            });
                        }
                        else
                        {
                            // Quantities add up across repeats. For example, entries with Qty 2
                            // and 0 override, then Qty 3 and 1 override, give 2 + 4 = 6.
                            purchaseDetails.ComponentsDictionary[component.FileName].Qty += component.Qty + component.QtyOverride;
                        }
                    }
                }

                // The line text names the system type. The individual parts live in
                // ComponentsDictionary, not in the description.
                description = string.Format($"Custom {item.Value.SystemType} Play System");

                qty = 1;
                // The structure price comes from the tab's CurrentPrice text, not from summing the
                // component prices.
                price = Utilities.StringUtilities.GetDoubleFromCurrency(item.Value.CurrentPrice);

                double discountPercent = 0;
                double discountSum = 0;
                foreach (BasicCompData basicdata in purchaseDetails.ComponentsDictionary.Values)
                {
                    discountSum += basicdata.Discount;
                }

                // The structure discount is the plain mean of the component discounts, rounded to
                // 2 places. Discounts of 10, 20 and 25 give 55 / 3 = 18.333, so 18.33, then 0.1833
                // after the division below.
                discountPercent = Math.Round(discountSum / purchaseDetails.ComponentsDictionary.Values.Count, 2);
                discountPercentage = discountPercent / 100;                

                // Only the out list and TotalCost use the adjusted price. For example, a price of
                // 2000 with an adjustment of 1.1 gives 2200, and a discount of 0.1833 gives dp =
                // 1796.74.
                double msrp_price = price * Distributor.PriceAdjustment;
                msrp_price_value.Add(msrp_price);
                var dp = msrp_price * (1 - discountPercentage);
                discountedPrice.Add(dp);

                purchaseDetails.PartNumber = item.Value.StructureNumber;
                purchaseDetails.Description = description;
                purchaseDetails.Qty = qty.ToString();
                // The MSRP and DistributorCost texts are based on the unadjusted price, while
                // TotalCost uses the adjusted dp.
                purchaseDetails.MSRP = Utilities.StringUtilities.ConvertToCurrencyText(price);
                // 0.1833 * 100 is displayed as "18.33%" (floating-point formatting can add
                // trailing digits).
                purchaseDetails.Discount = discountPercentage != 1 ? $"{discountPercentage * 100}%" : "---";
                purchaseDetails.DistributorCost = discountPercentage != 1 ? Utilities.StringUtilities.ConvertToCurrencyText(price * (1 - discountPercentage)) : "---";
                // TotalCost shows "---" when dp is 0, which happens for a zero price or a discount
                // of exactly 100%.
                purchaseDetails.TotalCost = dp != 0 ? Utilities.StringUtilities.ConvertToCurrencyText(dp * Convert.ToDouble(qty)) : "---";
                purchaseDetails.PromoCode = item.Value.PromoCode;

                if (purchaseDetails.PromoCode != string.Empty)
                {
                    // Looks up the promo record by its code in the "PromoCodes" source; the same
                    // lookup is repeated in each branch and in CreateBasicPurchaseDetailLineItem.
                    PromoCodeDataExt data = Utilities.GALMELIN_Operations.GetPromoCodeByPromoCode("PromoCodes", purchaseDetails.PromoCode);

                    // We want to add our structure to the Promo Code first (if it's not already) before adding the rest of the structures.
                    if (data.PromoLineItems.Count == 0 && data.StructureNum != "" && data.StructureNum != "N/A" && data.Qty != "" && data.Qty != "0")
                    {
                        // A promo with no line items but a real structure number and a quantity
                        // gets one synthetic line item built from its own header fields. An
                        // unparseable Qty becomes 0.
                        int num_value;
                        int.TryParse(data.Qty, out num_value);
                        // A PromoDiscount containing "%" is filed as a percent; any other text is
                        // filed as a dollar amount.
                        PromoLineItem lineItem = new()
                        {
                            ItemNumber = data.StructureNum,
                            ItemDescription = description,
                            ItemQty = num_value,
                            ItemType = item.Value.ProductType.ToUpper(),
                            ItemDiscountAmount = !data.PromoDiscount.Contains("%") ? data.PromoDiscount : "",
                            ItemDiscountPercent = data.PromoDiscount.Contains("%") ? data.PromoDiscount : ""
                        };

                        // The synthetic item is added to the fetched record's list, so the
                        // matching loop below sees it straight away.
                        data.PromoLineItems.Add(lineItem);
                    }

                    if (data != null)
                    {
                        // The first line item whose ItemNumber equals this structure number,
                        // ignoring case, decides PromoDiscount, and the loop stops there. Later
                        // matches are never read.
                        foreach (PromoLineItem line in data.PromoLineItems)
                        {
                            string itemOne = line.ItemNumber.ToUpper();
                            string itemTwo = purchaseDetails.PartNumber.ToUpper();
                            if (itemOne == itemTwo)
                            {
                                #region Percentage
                                // Percentage Filter
                                if (line.ItemDiscountPercent != string.Empty && line.ItemDiscountAmount == string.Empty)
                                {
                                    // Except items that are structures.                                
                                    double amt;
                                    // "15%" becomes 15 and is shown as "15%". Text that does not
                                    // parse is shown as "0%".
                                    double.TryParse(line.ItemDiscountPercent.Replace("%", string.Empty), out amt);
                                    purchaseDetails.PromoDiscount = $"{amt}%";
                                    break; // Given the expense of checking these, let's exit and don't bother iterating through the rest.                                    
                                }
                                #endregion Percentage
                                #region Dollar Amount
                                // Dollar Amount
                                else
                                {
                                    // Translate the promo code dollar amount check to a coefficient.
                                    double promo_dollar_amt;
                                    double.TryParse(line.ItemDiscountAmount, out promo_dollar_amt);
                                    // A dollar amount becomes a percent of the price: 100 -
                                    // ((price - amt) / price) * 100, which is amt / price * 100.
                                    // For example, 150 off 2000 gives 7.5, rounded to 4 places.
                                    double percentageCalc = Math.Round((100 - ((price - promo_dollar_amt) / price) * 100), 4);

                                    purchaseDetails.PromoDiscount = $"{percentageCalc}%";

                                    // Given the expense of checking these, let's exit and don't bother iterating through the rest.
                                    break;
                                }
                                #endregion Dollar Amount
                            }
                        }
                    }
                    else purchaseDetails.PromoDiscount = string.Empty;
                }

                // The remaining fields copy descriptive attributes from the tab for display.
                purchaseDetails.ProductType = item.Value.ProductType;
                purchaseDetails.MountingType = item.Value.MountingType;
                // Only surface-mounted structures get this text, for example "[Type: Rubber,
                // Depth: 2]". All other mounting types get an empty string.
                purchaseDetails.SMInfo = item.Value.MountingType == "Surface_Mount" ? $"[Type: { item.Value.SurfacingType }, Depth: { item.Value.SurfacingDepth }]" : string.Empty;
                purchaseDetails.AgeRange = item.Value.AgeRange;
                purchaseDetails.PostMaterial = item.Value.PostMaterial;
                // The use zone is rounded to whole feet, for example 24.6 by 30.2 gives "25' x
                // 30'". Math.Round uses banker's rounding by default, so 24.5 gives 24.
                purchaseDetails.UseZone = $"{Math.Round(Convert.ToDouble(item.Value.UseZoneWidth), 0)}' x {Math.Round(Convert.ToDouble(item.Value.UseZoneLength), 0)}'";                
                // The thumbnail bytes are encoded into a string so the row can carry its image.
                purchaseDetails.Image = Utilities.Utilities.EncodeToString(item.Value.ThumbnailByteArray);

                // Structure XML
                purchaseDetails.xElement = item.Value.XElement;

                // Since this represents a new load of data, surcharge shouldn't be affected.
                double surcharge;
                // The surcharge percent is read from the window-wide SurchargeInformation entry
                // named after SurchargeOptions.SurchargePercentage; text that does not parse gives
                // 0.
                double.TryParse(_MainWindow.SurchargeInformation[SurchargeOptions.SurchargePercentage.ToString()].Value, out surcharge);
                purchaseDetails.Surcharge = surcharge;

                // Check my facts!
                int itemCount = purchaseDetails.ComponentsDictionary.Values.Count();
                // If the tab's own ComponentsDictionary holds more entries than the one built from
                // the BOM, the row takes the tab's dictionary instead. The quantities and
                // discounts merged above are then replaced.
                int baseCount = item.Value.ComponentsDictionary.Values.Count();
                if (baseCount > itemCount)
                    purchaseDetails.ComponentsDictionary = item.Value.ComponentsDictionary;

                // Only one line is added for the whole structure, which matches the single value
                // added to each out list.
                ret_list.Add(purchaseDetails);
            }
            #endregion
            #region Freestanding, Swings, Fitness Equipment, Site Furnishings, et al.
            else if (item.Value.ProductType.ToUpper() == "FREESTANDING" || item.Value.ProductType.ToUpper() == "SWINGS" || item.Value.ProductType.ToUpper() == "FITNESS_EQUIPMENT" || item.Value.ProductType.ToUpper() == "SITE_FURNISHINGS")
            {
                // Every BOM entry becomes its own line, with no merging. A part that appears twice
                // in the BOM produces two lines.
                foreach (Component2D component in item.Value.BOM)
                {
                    // A new object is made for each component, so its ComponentsDictionary starts
                    // empty and ends up holding just this one component.
                    PurchasesDetailExt purchaseDetails = new();
                    if (_MainWindow.PD_Pricing.ContainsKey(component.PartNumber))
                    {
                        // Unlike the structure branch, only the flag is set here; CustomItemsList
                        // is left untouched.
                        if (_MainWindow.PD_Pricing[component.PartNumber].MinLeadTime != 0)
                        {
                            purchaseDetails.HasCustomItems = true;
                        }
                    }

                    string manufacturer = _MainWindow.PD_Pricing.ContainsKey(component.PartNumber) ? _MainWindow.PD_Pricing[component.PartNumber].Manufacturer : "---";
                    if (manufacturer.ToUpper() != "QUAVIVAN" && manufacturer.ToUpper().Trim() != "---" && manufacturer.ToUpper().Trim() != string.Empty)
                    {
                        purchaseDetails.HasThirdPartyItems = true;
                        purchaseDetails.ThirdPartyList.Add(component.FileName);
                    }

                    // The line is described by the component's own name.
                    description = string.Format($"{component.ComponentName}");
                    // The quantity shown is the BOM quantity plus its override, for example 2 + 1
                    // = 3.
                    qty = component.QtyOverride + component.Qty;
                    // The part discount percent becomes a fraction, for example 12 becomes 0.12.
                    discountPercentage = GetDiscountForPart(component, item.Value) * 0.01;

                    if (!purchaseDetails.ComponentsDictionary.ContainsKey(component.FileName))
                    {
                        purchaseDetails.ComponentsDictionary.Add(component.FileName, new BasicCompData
                        {
                            PartID = component.ID,
                            Filename = component.FileName,
                            PartNumber = component.PartNumber,
                            Description = component.ComponentName,
                            Qty = component.Qty + component.QtyOverride,
                            Retail = Utilities.Utilities.GetPriceForPart(_MainWindow, component)
                        });
                    }
                    else
                    {
                        purchaseDetails.ComponentsDictionary[component.FileName].Qty += (component.Qty + component.QtyOverride);
                    }

                    // The part price is scaled by the distributor adjustment. For example, 400 *
                    // 1.05 = 420, and with 0.12 off, dp = 369.6.
                    double msrp_price = Utilities.Utilities.GetPriceForPart(_MainWindow, component) * Distributor.PriceAdjustment;                    
                    msrp_price_value.Add(msrp_price);

                    var dp = msrp_price * (1 - discountPercentage);
                    discountedPrice.Add(dp);

                    purchaseDetails.PartNumber = component.PartNumber;
                    purchaseDetails.Description = description;
                    purchaseDetails.Qty = qty.ToString();
                    // Unlike the structure branch, MSRP here shows the adjusted price.
                    // DistributorCost is also based on it.
                    purchaseDetails.MSRP = Utilities.StringUtilities.ConvertToCurrencyText(msrp_price);
                    purchaseDetails.Discount = discountPercentage != 1 ? $"{discountPercentage * 100}%" : "---";
                    purchaseDetails.DistributorCost = discountPercentage != 1 ? Utilities.StringUtilities.ConvertToCurrencyText(msrp_price * (1 - discountPercentage)) : "---";
                    purchaseDetails.TotalCost = dp != 0 ? Utilities.StringUtilities.ConvertToCurrencyText(dp * Convert.ToDouble(qty)) : "---";
                    purchaseDetails.PromoCode = item.Value.PromoCode;

                    #region Promo Code
                    if (purchaseDetails.PromoCode != string.Empty)
                    {
                        // The same promo lookup and synthetic-item rule as the structure branch,
                        // except that matching uses the component's part number.
                        PromoCodeDataExt data = Utilities.GALMELIN_Operations.GetPromoCodeByPromoCode("PromoCodes", purchaseDetails.PromoCode);

                        // We want to add our structure to the Promo Code first (if it's not already) before adding the rest of the structures.
                        if (data.PromoLineItems.Count == 0 && data.StructureNum != "" && data.StructureNum != "N/A" && data.Qty != "" && data.Qty != "0")
                        {
                            int num_value;
                            int.TryParse(data.Qty, out num_value);
                            PromoLineItem lineItem = new()
                            {
                                ItemNumber = data.StructureNum,
                                ItemDescription = description,
                                ItemQty = num_value,
                                ItemType = item.Value.ProductType.ToUpper(),
                                ItemDiscountAmount = !data.PromoDiscount.Contains("%") ? data.PromoDiscount : "",
                                ItemDiscountPercent = data.PromoDiscount.Contains("%") ? data.PromoDiscount : ""
                            };

                            data.PromoLineItems.Add(lineItem);
                        }

                        if (data != null)
                        {
                            foreach (PromoLineItem line in data.PromoLineItems)
                            {
                                string itemOne = line.ItemNumber.ToUpper();
                                string itemTwo = purchaseDetails.PartNumber.ToUpper();
                                if (itemOne == itemTwo)
                                {
                                    #region Percentage
                                    // Percentage Filter
                                    if (line.ItemDiscountPercent != string.Empty && line.ItemDiscountAmount == string.Empty)
                                    {
                                        // Except items that are structures.                                
                                        double amt;
                                        double.TryParse(line.ItemDiscountPercent.Replace("%", string.Empty), out amt);
                                        purchaseDetails.PromoDiscount = $"{amt}%";
                                        break; // Given the expense of checking these, let's exit and don't bother iterating through the rest.                                    
                                    }
                                    #endregion Percentage
                                    #region Dollar Amount
                                    // Dollar Amount
                                    else
                                    {
                                        // Translate the promo code dollar amount check to a coefficient.
                                        double promo_dollar_amt;
                                        double.TryParse(line.ItemDiscountAmount, out promo_dollar_amt);
                                        // Here price still holds the tab's CurrentPriceValue from
                                        // setup, not this component's price. The percentage is
                                        // therefore relative to the tab value.
                                        double percentageCalc = Math.Round((100 - ((price - promo_dollar_amt) / price) * 100), 4);

                                        purchaseDetails.PromoDiscount = $"{percentageCalc}%";

                                        // Given the expense of checking these, let's exit and don't bother iterating through the rest.
                                        break;
                                    }
                                    #endregion Dollar Amount
                                }
                            }
                        }
                        else purchaseDetails.PromoDiscount = string.Empty;
                    }
                    #endregion

                    purchaseDetails.ProductType = item.Value.ProductType;
                    purchaseDetails.MountingType = item.Value.MountingType;
                    // Surface-mount details come ready-made from the tab's SMInfo instead of being
                    // built from the type and depth.
                    purchaseDetails.SMInfo = item.Value.MountingType == "Surface_Mount" ? item.Value.SMInfo : string.Empty;
                    purchaseDetails.AgeRange = item.Value.AgeRange;
                    purchaseDetails.PostMaterial = item.Value.PostMaterial;
                    purchaseDetails.UseZone = $"{Math.Round(Convert.ToDouble(item.Value.UseZoneWidth), 0)}' x {Math.Round(Convert.ToDouble(item.Value.UseZoneLength), 0)}'";                    
                    purchaseDetails.Image = Utilities.Utilities.EncodeToString(item.Value.ThumbnailByteArray);
                    // The surcharge comes from the part's PD_Pricing entry. An unknown part keeps
                    // whatever Surcharge the new object starts with.
                    if (_MainWindow.PD_Pricing.ContainsKey(component.PartNumber))
                        purchaseDetails.Surcharge = _MainWindow.PD_Pricing[component.PartNumber].Surcharge;
                    // One line is added per BOM entry, keeping it in step with the values added to
                    // the two out lists.
                    ret_list.Add(purchaseDetails);
                }
            }
            #endregion

            // The out lists were filled in parallel with this list.
            return ret_list;
        }

        /// <summary>
        /// Converts legacy based set of data to the new UI compatible set.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private PurchasesDetailExt CreateBasicPurchaseDetailLineItem(DesignTabInformation data, int qty, double discountMultiplier, [Out] out List<double> msrp_price_value, [Out] out List<double> discountedPrice)
        {
            // The raw CurrentPrice text is kept as-is; the MSRP column shows exactly this string.
            string _fetchedCurrentPrice = data.CurrentPrice;
            discountedPrice = new List<double>();
            msrp_price_value = new List<double>();

            string description = string.Format($"{data.Header}");

            // Despite its name, discountPercentage holds the adjusted price, CurrentPrice *
            // Distributor.PriceAdjustment. For example, 1000 * 1.1 = 1100.
            double discountPercentage = Utilities.StringUtilities.GetDoubleFromCurrency(_fetchedCurrentPrice) * Distributor.PriceAdjustment;
            msrp_price_value.Add(discountPercentage);

            double dp = discountPercentage;
            // The discount is applied only when the multiplier is below 1. With 0.2, dp = 1100 *
            // 0.8 = 880; with 1 or more, dp stays 1100.
            if (discountMultiplier < 1)
                dp = discountPercentage * (1 - discountMultiplier);
            discountedPrice.Add(dp);

            // DistributorCost uses the unadjusted price, so 1000 * 0.8 = 800 in the example.
            // TotalCost uses dp * qty, so 880 * 2 = 1760 for qty 2.
            PurchasesDetailExt purchaseDetails = new()
            {
                PartNumber = data.StructureNumber,
                Description = description,
                Qty = qty.ToString(),
                MSRP = _fetchedCurrentPrice,
                Discount = discountMultiplier != 1 ? $"{discountMultiplier * 100}%" : "---",
                DistributorCost = discountMultiplier != 1 ? Utilities.StringUtilities.ConvertToCurrencyText(Utilities.StringUtilities.GetDoubleFromCurrency(_fetchedCurrentPrice) * (1 - discountMultiplier)) : "---",
                TotalCost = dp != 0 ? Utilities.StringUtilities.ConvertToCurrencyText(dp * Convert.ToDouble(qty)) : "---",

                PromoCode = data.PromoCode
            };
            #region Promo Code
            if (purchaseDetails.PromoCode != string.Empty)
            {
                // The same promo lookup and synthetic-item rule as CreatePurchaseDetailLineItem.
                PromoCodeDataExt _fetchedData = Utilities.GALMELIN_Operations.GetPromoCodeByPromoCode("PromoCodes", purchaseDetails.PromoCode);

                // We want to add our structure to the Promo Code first (if it's not already) before adding the rest of the structures.
                if (_fetchedData.PromoLineItems.Count == 0 && _fetchedData.StructureNum != "" && _fetchedData.StructureNum != "N/A" && _fetchedData.Qty != "" && _fetchedData.Qty != "0")
                {
                    int num_value;
                    int.TryParse(_fetchedData.Qty, out num_value);
                    // The synthetic item is always typed "STRUCTURE", whatever the tab's product
                    // type is.
                    PromoLineItem lineItem = new()
                    {
                        ItemNumber = _fetchedData.StructureNum,
                        ItemDescription = description,
                        ItemQty = num_value,
                        ItemType = "STRUCTURE",
                        ItemDiscountAmount = !_fetchedData.PromoDiscount.Contains("%") ? _fetchedData.PromoDiscount : "",
                        ItemDiscountPercent = _fetchedData.PromoDiscount.Contains("%") ? _fetchedData.PromoDiscount : ""
                    };

                    _fetchedData.PromoLineItems.Add(lineItem);
                }

                if (_fetchedData != null)
                {
                    // A matching promo line overwrites the Discount text itself, not
                    // PromoDiscount. TotalCost and DistributorCost keep the values computed
                    // before.
                    foreach (PromoLineItem line in _fetchedData.PromoLineItems)
                    {
                        string itemOne = line.ItemNumber.ToUpper();
                        string itemTwo = purchaseDetails.PartNumber.ToUpper();
                        if (itemOne == itemTwo)
                        {
                            #region Percentage
                            // Percentage Filter
                            if (line.ItemDiscountPercent != string.Empty && line.ItemDiscountAmount == string.Empty)
                            {
                                // Except items that are structures.                                
                                double amt;
                                double.TryParse(line.ItemDiscountPercent.Replace("%", string.Empty), out amt);
                                purchaseDetails.Discount = $"{amt}%";
                                break; // Given the expense of checking these, let's exit and don't bother iterating through the rest.                                    
                            }
                            #endregion Percentage
                            #region Dollar Amount
                            // Dollar Amount
                            else
                            {
                                // Translate the promo code dollar amount check to a coefficient.
                                double item_total_price = Utilities.StringUtilities.GetDoubleFromCurrency(_fetchedCurrentPrice); // Grab the item's Actual Total Price
                                double promo_dollar_diff;
                                double.TryParse(line.ItemDiscountAmount, out promo_dollar_diff);
                                // The dollar amount is converted against the unadjusted
                                // CurrentPrice. For example, 100 off 1000 gives "10%".
                                double percentageCalc = Math.Round((100 - ((item_total_price - promo_dollar_diff) / item_total_price) * 100), 4);

                                purchaseDetails.Discount = $"{percentageCalc}%";
                                // Given the expense of checking these, let's exit and don't bother iterating through the rest.
                                break;
                            }
                            #endregion Dollar Amount
                        }
                    }
                }
                else purchaseDetails.PromoDiscount = string.Empty;
            }
            #endregion

            // The out lists each hold exactly one value for this single line.
            return purchaseDetails;
        }

        /// <summary>
        /// Creates the <see cref="List{T}"/> of <see cref="PurchasesDetailExt"/>, sifting through the <see cref="MainWindow.PurchasesDesignTabDictionary"/>.
        /// </summary>
        /// <returns></returns>
        public List<PurchasesDetailExt> CreatePurchaseDetails()
        {
            // Stays empty when PurchaseSummaryStack is null; the panels themselves are read from
            // PurchaseDataStack.
            List<PurchasesDetailExt> ret_list = new();

            if (PurchaseSummaryStack != null)
            {
                // Lets create a dictionary reflecting the order of the StackPanels.
                Dictionary<string, int> DesignTabByStack = new();
                // q counts every child, StackPanel or not, so each stored value is the panel's
                // index among all children.
                int q = 0;
                // The UI components are clustered into StackPanels representing design tabs. In this iteration, must maintain the ordering of the contents.
                foreach (var item in PurchaseDataStack.Children)
                {
                    // The panel Tag string is the key that links a panel to a design tab. Two
                    // panels with the same Tag make Add throw an ArgumentException.
                    if (item is StackPanel stack_item)
                        DesignTabByStack.Add(stack_item.Tag.ToString(), q);
                    q++;
                }

                int structure_count = 0;
                // Tabs are sorted by the index of their panel, so the rows follow the on-screen
                // order. A tab whose Tag has no panel makes the dictionary lookup throw a
                // KeyNotFoundException.
                foreach (KeyValuePair<String, DesignTabInformation> item in _MainWindow.PurchasesDesignTabDictionary.OrderBy(lineitem => DesignTabByStack[lineitem.Value.Tag]))
                {
                    // We need a method of tracking when structures are encountered for allocating the coupon. Blech...
                    if (item.Value.ProductType == "Structure")
                        structure_count++;

                    // New Pricing Details
                    List<PurchasesDetailExt> result = CreatePurchaseDetailLineItem(item, out List<double> msrp_price_value, out List<double> sale_price_value);

                    // The out price lists are not used here; only the returned rows go on, after
                    // any override below.
                    foreach (PurchasesDetailExt lineitem in result)
                    {
                        #region Modified Discount Fetch (Handles discount overrides done individually on items)
                        // Altered Discount Stream
                        if (DiscountGWOverrideDictionary.ContainsKey(lineitem.PartNumber))
                        {
                            // An override keyed by PartNumber counts only if it holds a
                            // DesignTabInformation. Any other stored type leaves the row unchanged
                            // and the PartID path below is not tried.
                            if (DiscountGWOverrideDictionary[lineitem.PartNumber] is DesignTabInformation allowed_data_one)
                            {
                                #region Data Show Fixed
                                var _discount_mult = allowed_data_one.Discount;
                                lineitem.Discount = $"{_discount_mult}%";
                                // The totals are recomputed from the MSRP text already on the row.
                                // For example, MSRP 500, Qty 2 and a 15 override give 500 * 2 *
                                // 0.85 = 850, and a distributor cost of 425.
                                var _new_total_value = StringHelper.Numbers.GetDoubleFromCurrency(lineitem.MSRP) * Convert.ToDouble(lineitem.Qty) * Convert.ToDouble((100 - _discount_mult) / 100);
                                lineitem.TotalCost = StringHelper.Numbers.ConvertToCurrencyText(_new_total_value);

                                var _new_distr_cost_value = StringHelper.Numbers.GetDoubleFromCurrency(lineitem.MSRP) * Convert.ToDouble((100 - _discount_mult) / 100);
                                lineitem.DistributorCost = StringHelper.Numbers.ConvertToCurrencyText(_new_distr_cost_value);
                                #endregion
                            }
                        }
                        else
                        {
                            if (!DiscountGWOverrideDictionary.ContainsKey(lineitem.PartNumber))
                            {
                                // The fallback is only tried for a row with exactly one component,
                                // and the override is looked up by that component's PartID as a
                                // string.
                                if (lineitem.ComponentsDictionary.Count == 1)
                                {
                                    string _item1 = lineitem.ComponentsDictionary.First().Value.PartNumber;
                                    string _itp1 = lineitem.ComponentsDictionary.First().Value.PartID.ToString();

                                    if (DiscountGWOverrideDictionary.ContainsKey(_itp1))
                                    {
                                        if (DiscountGWOverrideDictionary[_itp1] is BasicCompData _items)
                                        {
                                            // Header is set to the PartID that supplied the
                                            // override, so the row records which key matched.
                                            lineitem.Header = _itp1;
                                            #region Data Show Fixed
                                            var _new_discount = lineitem.Discount = $"{_items.Discount}%";
                                            // The same arithmetic as the PartNumber override,
                                            // using the BasicCompData discount.
                                            var _new_total_value = StringHelper.Numbers.GetDoubleFromCurrency(lineitem.MSRP) * Convert.ToDouble(lineitem.Qty) * Convert.ToDouble((100 - _items.Discount) / 100);
                                            lineitem.TotalCost = StringHelper.Numbers.ConvertToCurrencyText(_new_total_value);

                                            var _new_distr_cost_value = StringHelper.Numbers.GetDoubleFromCurrency(lineitem.MSRP) * Convert.ToDouble((100 - _items.Discount) / 100);
                                            lineitem.DistributorCost = StringHelper.Numbers.ConvertToCurrencyText(_new_distr_cost_value);
                                            #endregion
                                        }
                                    }
                                }
                            }
                        }
                        #endregion

                        // Every row is returned, whether an override was applied or not.
                        ret_list.Add(lineitem);
                    }
                }
            }
        
            // An empty list means either no summary stack or no design tabs.
            return ret_list;
        }        

        /// <summary>
        /// Creates the <see cref="List{T}"/> of <see cref="PurchasesPartsExt"/>, sifting through the <see cref="MainWindow.PurchasesPartsDictionary"/>.
        /// </summary>
        /// <returns></returns>
        private List<PurchasesPartsExt> CreatePurchasePartDetails()
        {
            // Stays empty when PurchaseSummaryStack is null.
            List<PurchasesPartsExt> ret_list = new();

            if (PurchaseSummaryStack != null)
            {
                // Parts are handled in the dictionary's enumeration order, with no reordering by
                // panel.
                foreach (KeyValuePair<String, PartsTableExt> item in _MainWindow.PurchasesPartsDictionary)
                {
                    #region Part Request Header Text
                    // Handle the setup of "Part Request" form information here.
                    if (item.Value.PartNumber == "---" && item.Value.Manufacturer == "HEADER")
                    {
                        // Only rows with both PartNumber "---" and Manufacturer "HEADER" are
                        // skipped. A "HEADER" row with another part number still goes through and
                        // gets the header prefix.
                        continue;
                    }
                    #endregion

                    else
                    {
                        // New Pricing Details
                        List<PurchasesPartsExt> result = CreatePurchasePartDetailLineItem(item, out List<double> msrp_price_value, out List<double> sale_price_value);

                        foreach (PurchasesPartsExt lineitem in result)
                        {
                            #region Modified Discount Fetch (Handles discount overrides done individually on items)
                            // Altered Discount Stream
                            if (DiscountGWOverrideDictionary.ContainsKey(lineitem.PartID))
                            {
                                // A part override is keyed by the part's ItemID text and counts
                                // only if it holds a PartsTableExt.
                                if (DiscountGWOverrideDictionary[lineitem.PartID] is PartsTableExt allowed_data)
                                {
                                    #region Data Show Fixed
                                    var _discount_mult = allowed_data.Discount;
                                    lineitem.Discount = $"{_discount_mult}%";
                                    // The recomputed total multiplies by the row's displayed Qty,
                                    // unlike the line builder, whose total uses a quantity of "1".
                                    var _new_total_value = StringHelper.Numbers.GetDoubleFromCurrency(lineitem.MSRP) * Convert.ToDouble(lineitem.Qty) * Convert.ToDouble((100 - _discount_mult) / 100);
                                    lineitem.TotalCost = StringHelper.Numbers.ConvertToCurrencyText(_new_total_value);

                                    var _new_distr_cost_value = StringHelper.Numbers.GetDoubleFromCurrency(lineitem.MSRP) * Convert.ToDouble((100 - _discount_mult) / 100);
                                    lineitem.DistributorCost = StringHelper.Numbers.ConvertToCurrencyText(_new_distr_cost_value);
                                    #endregion
                                }
                            }
                            #endregion

                            ret_list.Add(lineitem);
                        }
                    }
                }
            }
          
            // An empty list means either no summary stack or no part rows.
            return ret_list;
        }

        private List<PurchasesPartsExt> CreatePurchasePartDetailLineItem(KeyValuePair<String, PartsTableExt> item, [Out] out List<double> msrp_price_value, [Out] out List<double> discountedPrice)
        {
            // Always holds exactly one row.
            List<PurchasesPartsExt> ret_list = new();

            #region Setup

            // Starting prices, these values can change from the Dictionary.
            string description = string.Format($"---");
            // The stored percent becomes a fraction, for example 12.5 becomes 0.125.
            double discountPercentage = item.Value.Discount / 100;
            // This qty is the one used for TotalCost; the Qty text shown on the row comes from
            // item.Value.Qty instead.
            string qty = string.Format("1");
            // The price is turned into text here and parsed back to a number further down.
            string price = item.Value.Price.ToString();
            discountedPrice = new List<double>();
            msrp_price_value = new List<double>();
            #endregion

            // The row starts as a plain copy of the part's display fields; question rows are
            // relabelled next.
            PurchasesPartsExt purchasePartDetails = new()
            {
                PartNumber = item.Value.PartNumber,
                PartID = item.Value.ItemID.ToString(),

                Description = item.Value.Description,

                Material = item.Value.Material,
                Color = item.Value.Color,
                Manufacturer = item.Value.Manufacturer,

                Qty = item.Value.Qty.ToString(),


                MSRP = price

            };
            #region Missing Parts Keys Text Filter

            // Part-request form rows carry the question text in Manufacturer. Each known question
            // puts a short label and "|" in front of the answer, for example "What was the Project
            // Name?" with "Park Renovation" becomes "Project Name|Park Renovation".
            switch(item.Value.Manufacturer)
            {
                case "HEADER":
                    // Header rows get a bracketed marker instead of a question label.
                    purchasePartDetails.Description = $"[Part Request Header]|{purchasePartDetails.Description}";
                    break;
                case "Is the part for an existing Quavivan Playground?":
                    purchasePartDetails.Description = $"Existing Playground|{purchasePartDetails.Description}";
                    break;
                case "In what year was the Playground ordered?":
                    purchasePartDetails.Description = $"Year Ordered|{purchasePartDetails.Description}";
                    break;
                case "What was the Project Name?":
                    purchasePartDetails.Description = $"Project Name|{purchasePartDetails.Description}";
                    break;
                case "What is the Playground's System Type?":
                    purchasePartDetails.Description = $"System Type|{purchasePartDetails.Description}";
                    break;
                case "What is the reason the parts are needed?":
                    purchasePartDetails.Description = $"Reason|{purchasePartDetails.Description}";
                    break;
                case "What other information do we need to know?":
                    purchasePartDetails.Description = $"Notes|{purchasePartDetails.Description}";
                    break;
                case "Part Number and Description:":
                    purchasePartDetails.Description = $"[Part Request]|{purchasePartDetails.Description}";
                    break;
            }
            #endregion

            // Gains Discount!
            purchasePartDetails.Discount = discountPercentage != 1 ? $"{discountPercentage * 100}%" : "---";

            // Total Up.
            double basePrice = Utilities.StringUtilities.GetDoubleFromCurrency(price) * Distributor.PriceAdjustment;
            // Adjusted price: for example, 80 * 1.1 = 88. With 0.125 off, the discounted value is
            // 77.
            msrp_price_value.Add(basePrice);
            var discountedValue = basePrice * (1 - discountPercentage);
            discountedPrice.Add(discountedValue);

            // DistributorCost uses the unadjusted price, so 80 * 0.875 = 70 in the example.
            purchasePartDetails.DistributorCost = discountPercentage != 1 ? Utilities.StringUtilities.ConvertToCurrencyText(Utilities.StringUtilities.GetDoubleFromCurrency(price) * (1 - discountPercentage)) : "---";
            // Because qty is "1", TotalCost equals one unit's discounted value, whatever the
            // part's quantity.
            purchasePartDetails.TotalCost = discountedValue != 0 ? Utilities.StringUtilities.ConvertToCurrencyText(discountedValue * Convert.ToDouble(qty)) : "---";
            // The part's own surcharge is the default; a third-party quote item below can replace
            // it.
            purchasePartDetails.Surcharge = item.Value.Surcharge;


            // Sub-parts are attached from the source entry.
            purchasePartDetails.SubPartsExt = item.Value.SubItemsExt;
            // Setup SubItems for correcting.
            foreach (PurchasesPartsDetailExt subitem in purchasePartDetails.SubPartsExt)
            {
                // Each sub-part is re-pointed at this row's PartID, the ItemID text, so children
                // always name their parent row.
                if (subitem.ParentPartID != purchasePartDetails.PartID)
                    subitem.ParentPartID = purchasePartDetails.PartID;
            }

            // Only the code is copied; no promo arithmetic is done for parts.
            purchasePartDetails.PromoCode = item.Value.PromoCode;

            #region QuoteItems Surcharge Check

            // We need to introduce a QuoteItems reference - with the surcharge! - to do this comparison.
            if (_MainWindow.QuoteItemsDictionary.Count == 0)
                _MainWindow.QuoteItemsDictionary = Utilities.GALMELIN_Quavivan.GetQuoteItemsFromDatabase(_MainWindow, PDU.Instance.QuoteItemsTableName, "All", true, false);

            // The grouped quote items are flattened into a lookup by part number. This is rebuilt
            // on every call from the cached _MainWindow copy.
            Dictionary<string, ComponentData> QuoteItemsDictionary = new();
            foreach (KeyValuePair<string, List<ComponentData>> parentItem in _MainWindow.QuoteItemsDictionary)
            {
                foreach (ComponentData childItem in parentItem.Value)
                {
                    // The first occurrence of a part number wins across groups. The kept item is
                    // stamped with its group key as Category.
                    if (!QuoteItemsDictionary.ContainsKey(childItem.Partnumber))
                    {
                        childItem.Category = parentItem.Key;
                        QuoteItemsDictionary.Add(childItem.Partnumber, childItem);
                    }
                }
            }

            // A known non-Quavivan manufacturer marks the part as third party and takes the quote
            // item's surcharge instead of the part's own.
            if (QuoteItemsDictionary.ContainsKey(purchasePartDetails.PartNumber) && QuoteItemsDictionary[purchasePartDetails.PartNumber].Manufacturer != "Quavivan" && QuoteItemsDictionary[purchasePartDetails.PartNumber].Manufacturer != "Quavivan Systems" && QuoteItemsDictionary[purchasePartDetails.PartNumber].Manufacturer != "---" && QuoteItemsDictionary[purchasePartDetails.PartNumber].Manufacturer != string.Empty)
            {
                purchasePartDetails.ThirdParty = true;
                purchasePartDetails.Surcharge = QuoteItemsDictionary[purchasePartDetails.PartNumber].Surcharge;
            }

            // Any manufacturer other than Quavivan or Quavivan Systems, compared ignoring case,
            // also marks the part as third party. This includes the question-text rows.
            if (purchasePartDetails.Manufacturer.ToUpper() != "QUAVIVAN" && purchasePartDetails.Manufacturer.ToUpper() != "QUAVIVAN SYSTEMS")
                purchasePartDetails.ThirdParty = true;

            #endregion

            // The single row matches the single value in each out list.
            ret_list.Add(purchasePartDetails);

            return ret_list;
        }
        #endregion
    }
}
