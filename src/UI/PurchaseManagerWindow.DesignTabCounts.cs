/*
 * Prices one design tab's bill of materials and refreshes its colour counts, writing the results
 * onto the tab's DT_Counts object and returning that same object. The key-based GetDesignTabCounts
 * fetches the tab from the main window's temporary dictionary and recounts distinct powdercoat and
 * PlayTuff colours through UpdateColorCountsByComponent. It then adds fixed hardware lines, colour
 * surcharges, each component's price times its quantity, surface-mount parts and a Metaluxe
 * upcharge into a running subtotal, and derives points for Structure tabs. The overload that takes
 * the tab directly repeats the hardware and component pricing using colour counts already stored,
 * with no recount, upcharge or points. The two GetDiscountForPart overloads scale a table discount
 * by a distributor adjustment.
 */
using PlayDesignerData;
using PlayDesignerData.COLOR;
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;


namespace PurchaseManager.UI
{
    public partial class PurchaseManagerWindow : Window
    {
        /// <summary>
        /// Reads and changes shared state: the tab object in
        /// _MainWindow.PurchasesDesignTabDictionaryTemp has its colour dictionaries, colour counts,
        /// surcharges, upcharge, points, retail price and BOM updated in place, so the caller and
        /// the dictionary see the values that are returned. The steps must stay in this order.
        /// Colour counts come before the surcharge checks. Every line that feeds SubTotal comes
        /// before the Metaluxe tier is chosen, because the tier depends on the subtotal reached at
        /// that point.
        /// </summary>
        public DataStructures.DesignTabDataCounts GetDesignTabCounts(string key)
        {
            // BOM fields
            string BOM_TAB = key;
            double SubTotal = 0;
            double totalPoints = 0;
            double FS_SubTotal = 0;
            // Keyed by surface-mount part number. When two components need the same part, the
            // first PartsTableExt is kept and later quantities are added to its Qty, so one entry
            // carries the combined count for the tab.
            Dictionary<string, DataStructures.PartsTableExt> SurfaceMount_Parts = new Dictionary<string, DataStructures.PartsTableExt>();

            DataStructures.DesignTabInformation dt = null;
            // Checking the key first means an unknown key leaves dt null instead of throwing
            // KeyNotFoundException from the indexer.
            if (_MainWindow.PurchasesDesignTabDictionaryTemp.ContainsKey(key))
                dt = _MainWindow.PurchasesDesignTabDictionaryTemp[key];

            // An unknown key yields a fresh DesignTabDataCounts that is not attached to any tab,
            // so nothing in the dictionary changes.
            if (dt == null) return new DataStructures.DesignTabDataCounts();

            // Hub Extenders
            double collanderExtenderPrice = 99999;
      
            // The R35 extender price is always fetched because CollarCountR35 is charged at that
            // price whatever the system type. The main extender price depends on SystemType, and
            // any type other than the four listed keeps the starting value of 99999.
            double collanderExtenderR35_Price = Utilities.Utilities.GetPriceForPart(_MainWindow, "HS-1004-R35");
            // R5 and RH5 share the HS-1004-R part. R35 and RH3 reuse the R35 price fetched above,
            // so for those two types both collar counts are charged at the same unit price.
            if (dt.DT_Counts.SystemType == "R5" || dt.DT_Counts.SystemType == "RH5")
                collanderExtenderPrice = Utilities.Utilities.GetPriceForPart(_MainWindow, "HS-1004-R");
            else if (dt.DT_Counts.SystemType == "R35" || dt.DT_Counts.SystemType == "RH3")
                collanderExtenderPrice = collanderExtenderR35_Price;

            string collarExtenderPriceStr = StringUtilities.FormatCurrency(collanderExtenderPrice);
            string collarExtenderPriceTotalStr = StringUtilities.FormatCurrency(collanderExtenderPrice * dt.DT_Counts.CollarCount);
            string collarExtenderPriceR35Str = StringUtilities.FormatCurrency(collanderExtenderR35_Price);
            string collarExtenderPriceTotalR35Str = StringUtilities.FormatCurrency(collanderExtenderR35_Price * dt.DT_Counts.CollarCountR35);

            // Both extender lines go into one total. For example, CollarCount 3 at 20.00 and
            // CollarCountR35 2 at 25.00 give 60.00 + 50.00 = 110.00. The guard only skips adding a
            // zero product.
            double collarExtenderTotalPrice = collanderExtenderPrice * dt.DT_Counts.CollarCount;
            if (dt.DT_Counts.CollarCountR35 > 0) collarExtenderTotalPrice += collanderExtenderR35_Price * dt.DT_Counts.CollarCountR35;

            // SubTotal collects every priced line from here on. It later selects the Metaluxe tier
            // and can become the point base, so a line added after the upcharge block would be
            // missed by both.
            SubTotal += collarExtenderTotalPrice;
            // Floor mount DTD Hardware

            double HS1100_2_Price = Utilities.Utilities.GetPriceForPart(_MainWindow, "HS-1100-2");
            string HS1100_2_PriceStr = StringUtilities.FormatCurrency(HS1100_2_Price);
            string HS1100_2_PriceTotalStr = StringUtilities.FormatCurrency(HS1100_2_Price * dt.DT_Counts.DTD_HW2_Count);
            // Floor-mount line: the unit price of HS-1100-2 times DTD_HW2_Count. For example, 4
            // kits at 15.00 add 60.00.
            double HS1100_2_TotalPrice = HS1100_2_Price * dt.DT_Counts.DTD_HW2_Count;

            SubTotal += HS1100_2_TotalPrice;

            double HS1100_3_Price = Utilities.Utilities.GetPriceForPart(_MainWindow, "HS-1100-3");
            string HS1100_3_PriceStr = StringUtilities.FormatCurrency(HS1100_3_Price);
            string HS1100_3_PriceTotalStr = StringUtilities.FormatCurrency(HS1100_3_Price * dt.DT_Counts.DTD_HW3_Count);
            // Same pattern for HS-1100-3, charged per DTD_HW3_Count.
            double HS1100_3_TotalPrice = HS1100_3_Price * dt.DT_Counts.DTD_HW3_Count;

            SubTotal += HS1100_3_TotalPrice;

            double S1236_H2_Price = Utilities.Utilities.GetPriceForPart(_MainWindow, "1236-H2");
            string S1236_H2_PriceStr = StringUtilities.FormatCurrency(S1236_H2_Price);
            string S1236_H2_PriceTotalStr = StringUtilities.FormatCurrency(S1236_H2_Price * dt.DT_Counts.ETE_HW_Count);
            // 1236-H2 is charged per ETE_HW_Count, whatever the system type.
            double S1236_H2_TotalPrice = S1236_H2_Price * dt.DT_Counts.ETE_HW_Count;

            SubTotal += S1236_H2_TotalPrice;

            // The end hardware part follows the system type. R5, R35 and RV5 each have their own
            // part, and RH3 and RH5 share HS-1007-RH. Any other type keeps the starting price of
            // 99999, which is then multiplied by the EHW count.
            double EHW_Price = 99999;
            if (dt.DT_Counts.SystemType == "R5")
                EHW_Price = Utilities.Utilities.GetPriceForPart(_MainWindow, "HS-1007-R5");
            else if (dt.DT_Counts.SystemType == "R35")
                EHW_Price = Utilities.Utilities.GetPriceForPart(_MainWindow, "HS-1007-R35");
            else if (dt.DT_Counts.SystemType == "RH3" || dt.DT_Counts.SystemType == "RH5")
                EHW_Price = Utilities.Utilities.GetPriceForPart(_MainWindow, "HS-1007-RH");
            else if (dt.DT_Counts.SystemType == "RV5")
                EHW_Price = Utilities.Utilities.GetPriceForPart(_MainWindow, "HS-1007-RV");
            string EXW_Price_Str = StringUtilities.FormatCurrency(EHW_Price);
            string EXW_Price_TotalStr = StringUtilities.FormatCurrency(EHW_Price * dt.DT_Counts.EHW);
            double EHW_Price_TotalPrice = EHW_Price * dt.DT_Counts.EHW;

            SubTotal += EHW_Price_TotalPrice;

            // Sum of the tab's pricing overrides. It is kept out of SubTotal and only joined to it
            // when the retail price string is built, so overrides do not move the Metaluxe tier or
            // the points.
            double colorsurcharges = 0;

            if (dt.DT_Counts.PricingOverrides.Count > 0)
            {
                colorsurcharges = dt.DT_Counts.PricingOverrides.First().Override;

                // With one override the first value is used. With several, the total is rebuilt
                // from zero over the whole list, so the result is the plain sum either way; for
                // example, overrides of 50 and 15 give 65.
                if (dt.DT_Counts.PricingOverrides.Count > 1)
                {
                    colorsurcharges = 0;
                    foreach (PricingOverride pricingOverride in dt.DT_Counts.PricingOverrides)
                    {
                        colorsurcharges += pricingOverride.Override;
                    }
                }

                string overrideTotalStr = StringUtilities.ConvertToCurrencyText(colorsurcharges);

            }

            // Snapshot of the tab's components, taken before the colour recount. The same list
            // object is later stored on DT_Counts.BOM.
            List<DataStructures.Component2D> BOM = dt.DesignTabComponentList.Values.ToList();

            // check to see if there is an upcharged powdercoat.
            bool HasUpchargedKeys = false;
            // The upcharge flag is set if any colour swatch on the tab appears in
            // UpchargePowdercoatings, and the loop stops at the first match. Component colour
            // overrides can still set the flag inside the pricing loop below.
            List<string> list = GetColorSwatchesListForDesignTab(dt);
            foreach (string color in list)
            {
                if (UpchargePowdercoatings.Contains(color))
                {
                    HasUpchargedKeys = true;
                    break;
                }
            }


            // Must run before the surcharge checks because it writes Powdercoat_Colors and
            // PlayTuff_Colors. It changes dt in place and returns the same reference, so the
            // reassignment does not swap objects.
            dt = UpdateColorCountsByComponent(dt, BOM);

            // Revision 1.1.31 - Update Powdercoat surcharges if the color count is greater than 4
            if (dt.DT_Counts.Powdercoat_Colors > 4)
                dt.DT_Counts.PowdercoatSurcharge = GetPriceTableValueForPartNumber("SC_Powdercoat");

            // Revision 1.1.31 - Update PlayTuff surcharges if the color count is greater than 2
            if (dt.DT_Counts.PlayTuff_Colors > 2)
                dt.DT_Counts.PlayTuffSurcharge = GetPriceTableValueForPartNumber("SC_PlayTuff");

            // More than four powdercoat colours, or more than two PlayTuff colours, sets the
            // matching surcharge from the price table. Below those limits the fields are not
            // written here, so whatever value DT_Counts already held is what gets added.
            SubTotal += dt.DT_Counts.PowdercoatSurcharge + dt.DT_Counts.PlayTuffSurcharge;

            int DesignTabRowIndex = 1;
            // Collects the components that are excluded from points. Only whether the list is
            // empty matters, at the Structure points step.
            List<DataStructures.Component2D> C2DPointsList = new List<DataStructures.Component2D>();
            List<DataStructures.PartsTableExt> SurfaceMountedParts = new List<DataStructures.PartsTableExt>();
            // Declared outside the loop so the SurfaceMountList branch after the loop can add to
            // the same list and price. The per-component price is reset to zero at the end of each
            // iteration.
            double SurfaceMountPartsPrice = 0;

            // Revision 1.1.39 - regression fix.
            foreach (DataStructures.Component2D c2d in BOM)
            {
                StackPanel stack = new StackPanel() { Orientation = Orientation.Horizontal };
                string ComponentName = c2d.ComponentName;
                // Uses the Name registered in ComponentDataDictionary when the component's
                // FileName is a key there, and otherwise keeps the component's own name.
                if (DataStructures.ComponentDataDictionary.Instance.ContainsKey(c2d.FileName))
                {
                    ComponentName = DataStructures.ComponentDataDictionary.Instance[c2d.FileName].Name;
                }
                string FileName = c2d.FileName;
                string Height = c2d.DesignHeight.ToString();
                string Rev = c2d.Revision;
                string Qty = c2d.Qty.ToString();
                string AddQty = c2d.QtyOverride.ToString();
                double price = 0;

                // Parts missing from PD_Pricing keep a price of 0, so they add nothing to the
                // subtotal or to points.
                if (_MainWindow.PD_Pricing.ContainsKey(c2d.PartNumber))
                    price = Utilities.Utilities.GetPriceForPart(_MainWindow, c2d.PartNumber);

                // Revision 1.1.36 - legacy Subcomponents.
                if (c2d.PartNumber == "A2-1313-SUB")
                {
                    // For this part number, a positive PriceOverride replaces the table price.
                    // Zero or a negative value keeps the looked-up price.
                    if (c2d.PriceOverride > 0)
                        price = c2d.PriceOverride;
                }

                // Once the flag is true, the override scan is skipped for the remaining
                // components. The break leaves only the inner loop over this component's
                // overrides.
                if (!HasUpchargedKeys)
                {
                    if (c2d.ColorOverrides.Count > 0)
                    {
                        foreach (KeyValuePair<string, string> keyValuePair in c2d.ColorOverrides)
                            if (UpchargePowdercoatings.Contains(keyValuePair.Value))
                            {
                                HasUpchargedKeys = true;
                                break;
                            }
                    }
                }


                #region Surface Mounting Parts Logic
                // Only calculated when the Design Tab has no surface mount list.
                if (dt.SurfaceMountList.Count == 0)
                {
                    // Footing points are priced only when the tab has no explicit
                    // SurfaceMountList. Otherwise that list is priced once after the loop and
                    // footing points are ignored.
                    if (c2d.ActiveMount == ActiveMountEnum.SURFACE_MOUNT)
                    {
                        // Revision 1.1.37 - Surface mount logic properly calculates pricing based on quantity.
                        SurfaceMountedParts = new List<PartsTableExt>();
                        // The list is replaced for each surface-mount component, so only this
                        // component's parts are merged into SurfaceMount_Parts below.
                        SurfaceMountPartsPrice = 0;
                        // A surface-mount component with no footing points contributes no parts
                        // and no price.
                        if (c2d.FootingPoints.Count() > 0)
                        {
                            foreach (FootingPoint item in c2d.FootingPoints)
                            {
                                var fp = item;
                                // Special case for surface mounted posts
                                if (c2d.Family.ToUpper().Contains("POSTS") && c2d.FileName.Contains("-SM"))
                                {
                                    // The recorded quantity uses the footing point's Qty, while
                                    // the price below uses its SM_Qty. With Qty 4, SM_Qty 2, a
                                    // component Qty of 3 and a unit price of 10.00, the part is
                                    // recorded with quantity 12 and 10 × 2 × 3 = 60.00 is added to
                                    // the price.
                                    double qty = fp.Qty * Convert.ToInt32(c2d.Qty);

                                    // Surface-mount parts are priced by part number and the tab's
                                    // system type, not through the PD_Pricing check used for
                                    // components.
                                    double p = Utilities.Utilities.GetPriceForPartNumber(_MainWindow, item.SM_PartNumber, dt.SystemType);

                                    PartsTableExt SMP = new PartsTableExt
                                    {
                                        PartNumber = item.SM_PartNumber,
                                        Price = p,
                                        Qty = qty
                                    };

                                    // Part numbers equal to NONE in any letter case, and a
                                    // returned price of 99999, are left out of both the price and
                                    // the part list.
                                    if (item.SM_PartNumber.ToUpper() != "NONE" && p != 99999)
                                    {
                                        SurfaceMountPartsPrice += p * Convert.ToDouble(fp.SM_Qty) * Convert.ToInt32(c2d.Qty);
                                        SurfaceMountedParts.Add(SMP);
                                    }
                                }
                                else if (!c2d.Family.ToUpper().Contains("POSTS")) // Leaves footings out of the pricing
                                {
                                    // Non-post families are priced exactly like surface-mounted
                                    // posts. A POSTS-family component whose FileName lacks -SM
                                    // matches neither branch and adds no footing parts at all.
                                    double qty = fp.Qty * Convert.ToInt32(c2d.Qty);

                                    double p = Utilities.Utilities.GetPriceForPartNumber(_MainWindow, item.SM_PartNumber, dt.SystemType);

                                    PartsTableExt SMP = new PartsTableExt
                                    {
                                        PartNumber = item.SM_PartNumber,
                                        Price = p,
                                        Qty = qty
                                    };

                                    if (item.SM_PartNumber.ToUpper() != "NONE" && p != 99999)
                                    {
                                        SurfaceMountPartsPrice += p * Convert.ToDouble(fp.SM_Qty) * Convert.ToInt32(c2d.Qty);
                                        SurfaceMountedParts.Add(SMP);
                                    }
                                }
                            }
                            // Merges this component's parts into the tab-wide map. For example,
                            // two components each needing 4 of the same part number leave one
                            // entry with Qty 8, and the first PartsTableExt object is the one
                            // whose Qty is increased.
                            foreach (var item in SurfaceMountedParts)
                            {
                                if (item.PartNumber.ToUpper() != "NONE")
                                {
                                    // Check to see if part has already been added. Increment the quantity if it has.
                                    if (!SurfaceMount_Parts.ContainsKey(item.PartNumber))
                                        SurfaceMount_Parts.Add(item.PartNumber, item);
                                    else
                                        SurfaceMount_Parts[item.PartNumber].Qty += item.Qty;
                                }
                            }
                        }
                    }
                }
                #endregion
                // Points logic
                Console.WriteLine(String.Format("{0} {1}", c2d.ComponentName, price));

                // Items that do not accumulate points are added to the list.
                if (!DataStructures.ComponentDataDictionary.Instance.ItemsThatDoNotAccumulatePoints.Contains(c2d.FileName) && !DataStructures.ComponentDataDictionary.Instance.FamiliesThatDoNotAccumulatePoints.Contains(c2d.Family))
                {
                    // Points-eligible components add price times total quantity; for example,
                    // 100.00 with Qty 2 and QtyOverride 1 adds 300.00. A component is excluded if
                    // either its FileName or its Family is on an exclusion list.
                    totalPoints += price * (c2d.Qty + c2d.QtyOverride);
                }
                else
                {
                    // Excluded components still go into SubTotal below. Their presence also keeps
                    // the whole subtotal from becoming the point base.
                    C2DPointsList.Add(c2d);
                }

                // Revision 1.1.51
                SubTotal += price * (c2d.Qty + c2d.QtyOverride);
                // Each component's surface-mount cost goes into both SubTotal and the floor-mount
                // subtotal FS_SubTotal.
                SubTotal += SurfaceMountPartsPrice;

                FS_SubTotal += SurfaceMountPartsPrice;
                // Needed because the variable lives outside the loop. Without the reset, a
                // following component that is not surface-mounted would add the previous
                // component's cost again.
                SurfaceMountPartsPrice = 0;
                DesignTabRowIndex++;
            }

            // Revision 1.1.51
            if (dt.SurfaceMountList.Count > 0)
            {
                foreach (var item in dt.SurfaceMountList)
                {
                    double qty = Convert.ToDouble(item.Item2);
                    double p =  Utilities.Utilities.GetPriceForPartNumber(_MainWindow, item.Item1, dt.SystemType);
                    PartsTableExt SMP = new PartsTableExt
                    {
                        PartNumber = item.Item1,
                        Price = p,
                        Qty = qty
                    };

                    // Same filter as the footing-point pricing: NONE part numbers and a price of
                    // 99999 are skipped.
                    if (item.Item1.ToUpper() != "NONE" && p != 99999)
                    {
                        SurfaceMountPartsPrice += p * qty;
                        SurfaceMountedParts.Add(SMP);
                    }

                }
            }

            // When the tab has no SurfaceMountList this adds zero, because the loop resets the
            // price after every component. Otherwise it adds the list total to both SubTotal and
            // FS_SubTotal.
            SubTotal += SurfaceMountPartsPrice;
            FS_SubTotal += SurfaceMountPartsPrice;


            #region Powdercoat Upcharges

            // Metaluxe - Revision 1.1.41
            if (HasUpchargedKeys)
            {
                // The Metaluxe upcharge is tiered on the subtotal reached so far. Above 0 up to
                // 5000 uses the UC_Metaluxe5k price, and above 5000 but below 10000 uses one
                // UC_Metaluxe10k price. 10000 or more uses that price once per started 10000. A
                // subtotal of 0 or less matches no branch, and the field keeps its previous value.
                if (SubTotal > 0 && SubTotal <= 5000)
                {
                    double MetaluxePrice = Utilities.Utilities.GetPriceForPart(_MainWindow, "UC_Metaluxe5k");
                    dt.DT_Counts.PowdercoatFinishUpcharge = MetaluxePrice;
                }
                else if (SubTotal > 0 && SubTotal > 5000 && SubTotal < 10000)
                {
                    double MetaluxePrice = Utilities.Utilities.GetPriceForPart(_MainWindow, "UC_Metaluxe10k");
                    dt.DT_Counts.PowdercoatFinishUpcharge = MetaluxePrice;
                }
                else if (SubTotal >= 10000)
                {
                    double MetaluxePrice = Utilities.Utilities.GetPriceForPart(_MainWindow, "UC_Metaluxe10k");
                    // Example: a subtotal of 23,500 gives Math.Ceiling(2.35) = 3 times the
                    // UC_Metaluxe10k price, while exactly 10,000 gives 1 times.
                    dt.DT_Counts.PowdercoatFinishUpcharge = Math.Ceiling(SubTotal / 10000) * MetaluxePrice;
                }
                SubTotal += dt.DT_Counts.PowdercoatFinishUpcharge;
                // The upcharge is added to both SubTotal and the point amount, so it counts toward
                // points whether or not the point base is replaced by SubTotal later.
                totalPoints += dt.DT_Counts.PowdercoatFinishUpcharge;
            }
            else
                dt.DT_Counts.PowdercoatFinishUpcharge = 0;


            #endregion
            string hubCollarExtenderTotalStr = StringUtilities.FormatCurrency(collarExtenderTotalPrice);
            string floorMountHWtotalpriceStr = StringUtilities.FormatCurrency(HS1100_2_TotalPrice);
            string floorMount12HWtotalpriceStr = StringUtilities.FormatCurrency(HS1100_3_TotalPrice);
            string OffsetSpindle3totalpriceStr = StringUtilities.FormatCurrency(S1236_H2_TotalPrice);
            string EHW_totalpriceStr =  StringUtilities.FormatCurrency(EHW_Price_TotalPrice);
            string PricingOverridePrice = StringUtilities.FormatCurrency(colorsurcharges, false);
            string PowdercoatSurchargePrice = StringUtilities.FormatCurrency(dt.DT_Counts.PowdercoatSurcharge);
            string PlayTuffSurchargePrice = StringUtilities.FormatCurrency(dt.DT_Counts.PlayTuffSurcharge);
            string FloorMountSubTotalStr = StringUtilities.FormatCurrency(FS_SubTotal);

            // The retail price is SubTotal plus the pricing overrides, stored as formatted text.
            // For example, 1,000.00 with overrides of 40.00 gives 1,040.00.
            string currentRetailTotalStr = $"{StringUtilities.FormatCurrency(SubTotal + colorsurcharges, false)}";

            // When no item in the Design Tab is excluded from points, the whole subtotal counts toward the points.
            if (dt.ProductType == "Structure")
            {
                // Only Structure tabs get points. When some component is excluded, the point
                // amount stays the sum of eligible component lines plus any Metaluxe upcharge,
                // leaving out hardware, surcharges and surface-mount costs.
                if (C2DPointsList.Count == 0)
                {
                    totalPoints = SubTotal;
                }

                // GetPointFromAmount turns the amount into points, and Convert.ToInt32 rounds the
                // result to the nearest integer, with halves going to the even number. Tabs of
                // other product types keep their existing Points.
                double p = Utilities.Utilities.GetPointFromAmount(totalPoints);
                dt.DT_Counts.Points = Convert.ToInt32(p);
            }

            string SubtotalStr = $"BOM - {BOM_TAB}";

            // DT_Counts is the object held by the tab, so these assignments and the returned value
            // are the same instance the rest of the window sees.
            dt.DT_Counts.CurrentRetailPrice = currentRetailTotalStr;
            dt.DT_Counts.BOM = BOM;
            return dt.DT_Counts;
        }

        /// <summary>
        /// Builds the sets of distinct powdercoat and PlayTuff colours on a tab, then stores their
        /// counts in DT_Counts. Colours come from two sources per component. The first is explicit
        /// colour overrides, keyed by the override's colour value. The second is the tab colour
        /// scheme for each mesh prefix on the matching 3D component. The dictionaries on dt are
        /// added to but not cleared, so colours recorded by earlier calls remain and still count.
        /// </summary>
        private DataStructures.DesignTabInformation UpdateColorCountsByComponent(DataStructures.DesignTabInformation dt, List<DataStructures.Component2D> Component2DList)
        {
            DataStructures.DesignTabInformation result = dt;
            // Tracks prefixes whose Filename was already set in the override pass, so later
            // overrides of the same prefix leave it alone.
            List<string> overridePrefixes = new List<string>();
            List<string> checkedPrefixes = new List<string>();
            List<string> powdercoatColors = new List<string>();
            List<string> playTuffColors = new List<string>();

            foreach (DataStructures.Component2D c2d in Component2DList)
            {
                if (c2d.ColorOverrides.Count > 0)
                {
                    foreach (KeyValuePair<string, string> colorOverride in c2d.ColorOverrides)
                    {
                        string prefix = colorOverride.Key;
                        ColorableItem colorableItem = ColorManager.Instance.GetColorableItemByPrefix(prefix);
                        if (colorableItem != null)
                        {
                            // Material is compared case-insensitively. An override colour is
                            // recorded once per tab, and the first ColorableItem stored under that
                            // colour stays.
                            if (colorableItem.Material.ToUpper() == "POWDERCOAT")
                            {
                                if (!dt.ColorableItem_Powdercoat.ContainsKey(colorOverride.Value))
                                {
                                    dt.ColorableItem_Powdercoat.Add(colorOverride.Value, colorableItem);
                                    if (!overridePrefixes.Contains(colorableItem.Prefix))
                                    {
                                        // Filename is written onto the ColorableItem returned by
                                        // ColorManager, naming the component that introduced the
                                        // colour.
                                        colorableItem.Filename = c2d.FileName;
                                        overridePrefixes.Add(colorableItem.Prefix);
                                    }
                                }
                            }
                            if (colorableItem.Material.ToUpper() == "PLAYTUFF")
                            {
                                if (!dt.ColorableItem_PlayTuff.ContainsKey(colorOverride.Value))
                                {
                                    dt.ColorableItem_PlayTuff.Add(colorOverride.Value, colorableItem);
                                    if (!overridePrefixes.Contains(colorableItem.Prefix))
                                    {
                                        colorableItem.Filename = c2d.FileName;
                                        overridePrefixes.Add(colorableItem.Prefix);
                                    }
                                }
                            }
                        }
                        else
                        {
                            string invalidPrefix = colorOverride.Key;
                            // MessageBox.Show is modal, so each unknown prefix pauses the recount
                            // until the message is dismissed. One message appears per bad override
                            // per call.
                            MessageBox.Show(String.Format("Invalid Color Override for the prefix: {0}.\n", invalidPrefix));
                        }
                    }
                }

                // Second colour source: the mesh names of the component's 3D counterpart, found by
                // ID, are mapped to colour prefixes.
                DataStructures.Component3D c3d = GetComponent3DFromID(dt, c2d.ID);
                List<string> meshList = GetMeshListForComponent(c3d);
                foreach (string meshName in meshList)
                {
                    string prefix = ColorManager.Instance.GetPrefixFromMeshName(meshName);
                    if (prefix != null && !checkedPrefixes.Contains(prefix))
                    {
                        ColorableItem colorableItem = ColorManager.Instance.GetColorableItemByPrefix(prefix);
                        string colorValue = "";
                        // The colour for a prefix is taken from the first scheme entry with that
                        // prefix.
                        foreach (KeyValuePair<string, ColorableItem> scheme in dt.DesignTabColorScheme)
                        {
                            if (scheme.Value.Prefix == prefix)
                            {
                                colorValue = scheme.Value.ColorValue;
                                break;
                            }
                        }

                        if (colorableItem.Material.ToUpper() == "POWDERCOAT")
                        {
                            // A scheme colour counts only if three things hold: no stored entry
                            // already has that colour, this component does not override the
                            // prefix, and this pass has not already seen the colour. For example,
                            // with Red already stored from an override, a mesh using Red adds
                            // nothing, while a mesh using Green adds Green.
                            if (!dt.ColorableItem_Powdercoat.ContainsKey(colorValue) && !c2d.HasOverrideForPrefix(prefix) && !powdercoatColors.Contains(colorValue))
                            {
                                colorableItem.Filename = c2d.FileName;
                                dt.ColorableItem_Powdercoat.Add(colorValue, colorableItem);
                                powdercoatColors.Add(colorValue);
                            }
                        }
                        if (colorableItem.Material.ToUpper() == "PLAYTUFF")
                        {
                            if (!dt.ColorableItem_PlayTuff.ContainsKey(colorValue) && !c2d.HasOverrideForPrefix(prefix) && !playTuffColors.Contains(colorValue))
                            {
                                colorableItem.Filename = c2d.FileName;
                                dt.ColorableItem_PlayTuff.Add(colorValue, colorableItem);
                                playTuffColors.Add(colorValue);
                            }
                        }
                    }
                }
            }

            // Merges the mesh-pass colours with the dictionary keys into a distinct list. Every
            // mesh-pass colour was also added as a key, so the count equals the number of keys in
            // ColorableItem_Powdercoat.
            List<string> uniquePowdercoatColors = new List<string>();
            foreach (string color in powdercoatColors)
            {
                if (!uniquePowdercoatColors.Contains(color))
                    uniquePowdercoatColors.Add(color);
            }
            foreach (KeyValuePair<string, ColorableItem> keyValuePair in dt.ColorableItem_Powdercoat)
            {
                if (!uniquePowdercoatColors.Contains(keyValuePair.Key))
                    uniquePowdercoatColors.Add(keyValuePair.Key);
            }
            // The key-based GetDesignTabCounts adds the powdercoat surcharge when this count
            // exceeds 4.
            dt.DT_Counts.Powdercoat_Colors = uniquePowdercoatColors.Count();

            List<string> uniquePlayTuffColors = new List<string>();
            foreach (string color in playTuffColors)
            {
                if (!uniquePlayTuffColors.Contains(color))
                    uniquePlayTuffColors.Add(color);
            }
            foreach (KeyValuePair<string, ColorableItem> keyValuePair in dt.ColorableItem_PlayTuff)
            {
                if (!uniquePlayTuffColors.Contains(keyValuePair.Key))
                    uniquePlayTuffColors.Add(keyValuePair.Key);
            }
            // Same merge for PlayTuff; a count above 2 triggers the PlayTuff surcharge.
            dt.DT_Counts.PlayTuff_Colors = uniquePlayTuffColors.Count();

            // result is dt itself, so callers get back the object they passed in, now updated.
            return result;
        }

        // Revision 1.3.24
        // Single source for changes in the rest of the code.
        public DataStructures.DesignTabDataCounts GetDesignTabCounts(DataStructures.DesignTabInformation dt)
        {
            // BOM fields
            string BOM_TAB = dt.Tag.ToString();
            // Unlike the key-based overload, this one needs a non-null tab, since dt.Tag is read
            // first. It does not recount colours and keeps the surcharges in locals instead of
            // writing them to DT_Counts. It prices every part directly, derives surface-mount
            // parts only from footing points, and adds no Metaluxe upcharge or points.
            double SubTotal = 0;
            double FS_SubTotal = 0;
            // Collects surface-mount parts across components, combining quantities for repeated
            // part numbers.
            Dictionary<string, DataStructures.PartsTableExt> SurfaceMount_Parts = new Dictionary<string, DataStructures.PartsTableExt>();

            // Hub Extenders
            double collanderExtenderPrice = 99999;
            // The hardware lines below use the same part numbers, system-type rules and counts as
            // the key-based overload.
            double collanderExtenderR35_Price = Utilities.Utilities.GetPriceForPart(_MainWindow, "HS-1004-R35");
            if (dt.DT_Counts.SystemType == "R5" || dt.DT_Counts.SystemType == "RH5")
                collanderExtenderPrice = Utilities.Utilities.GetPriceForPart(_MainWindow, "HS-1004-R");
            else if (dt.DT_Counts.SystemType == "R35" || dt.DT_Counts.SystemType == "RH3")
                collanderExtenderPrice = collanderExtenderR35_Price;

            string collarExtenderPriceStr = StringUtilities.FormatCurrency(collanderExtenderPrice);
            string collarExtenderPriceTotalStr = StringUtilities.FormatCurrency(collanderExtenderPrice * dt.DT_Counts.CollarCount);
            string collarExtenderPriceR35Str = StringUtilities.FormatCurrency(collanderExtenderR35_Price);
            string collarExtenderPriceTotalR35Str = StringUtilities.FormatCurrency(collanderExtenderR35_Price * dt.DT_Counts.CollarCountR35);

            double collarExtenderTotalPrice = collanderExtenderPrice * dt.DT_Counts.CollarCount;
            if (dt.DT_Counts.CollarCountR35 > 0) collarExtenderTotalPrice += collanderExtenderR35_Price * dt.DT_Counts.CollarCountR35;

            SubTotal += collarExtenderTotalPrice;
            // Floor mount DTD Hardware

            double HS1100_2_Price = Utilities.Utilities.GetPriceForPart(_MainWindow, "HS-1100-2");
            string HS1100_2_PriceStr = StringUtilities.FormatCurrency(HS1100_2_Price);
            string HS1100_2_PriceTotalStr = StringUtilities.FormatCurrency(HS1100_2_Price * dt.DT_Counts.DTD_HW2_Count);
            double HS1100_2_TotalPrice = HS1100_2_Price * dt.DT_Counts.DTD_HW2_Count;

            SubTotal += HS1100_2_TotalPrice;

            double HS1100_3_Price = Utilities.Utilities.GetPriceForPart(_MainWindow, "HS-1100-3");
            string HS1100_3_PriceStr = StringUtilities.FormatCurrency(HS1100_3_Price);
            string HS1100_3_PriceTotalStr = StringUtilities.FormatCurrency(HS1100_3_Price * dt.DT_Counts.DTD_HW3_Count);
            double HS1100_3_TotalPrice = HS1100_3_Price * dt.DT_Counts.DTD_HW3_Count;

            SubTotal += HS1100_3_TotalPrice;

            double S1236_H2_Price = Utilities.Utilities.GetPriceForPart(_MainWindow, "1236-H2");
            string S1236_H2_PriceStr = StringUtilities.FormatCurrency(S1236_H2_Price);
            string S1236_H2_PriceTotalStr = StringUtilities.FormatCurrency(S1236_H2_Price * dt.DT_Counts.ETE_HW_Count);
            double S1236_H2_TotalPrice = S1236_H2_Price * dt.DT_Counts.ETE_HW_Count;

            SubTotal += S1236_H2_TotalPrice;

            double EHW_Price = 99999;
            if (dt.DT_Counts.SystemType == "R5")
                EHW_Price = Utilities.Utilities.GetPriceForPart(_MainWindow, "HS-1007-R5");
            else if (dt.DT_Counts.SystemType == "R35")
                EHW_Price = Utilities.Utilities.GetPriceForPart(_MainWindow, "HS-1007-R35");
            else if (dt.DT_Counts.SystemType == "RH3" || dt.DT_Counts.SystemType == "RH5")
                EHW_Price = Utilities.Utilities.GetPriceForPart(_MainWindow, "HS-1007-RH");
            else if (dt.DT_Counts.SystemType == "RV5")
                EHW_Price = Utilities.Utilities.GetPriceForPart(_MainWindow, "HS-1007-RV");
            string EXW_Price_Str = StringUtilities.FormatCurrency(EHW_Price);
            string EXW_Price_TotalStr = StringUtilities.FormatCurrency(EHW_Price * dt.DT_Counts.EHW);
            double EHW_Price_TotalPrice = EHW_Price * dt.DT_Counts.EHW;

            SubTotal += EHW_Price_TotalPrice;

            double colorsurcharges = 0;

            // Overrides are summed the same way as in the key-based overload and only joined to
            // the subtotal in the retail price.
            if (dt.DT_Counts.PricingOverrides.Count > 0)
            {
                colorsurcharges = dt.DT_Counts.PricingOverrides.First().Override;

                if (dt.DT_Counts.PricingOverrides.Count > 1)
                {
                    colorsurcharges = 0;
                    foreach (PricingOverride pricingOverride in dt.DT_Counts.PricingOverrides)
                    {
                        colorsurcharges += pricingOverride.Override;
                    }
                }

                string overrideTotalStr = StringUtilities.ConvertToCurrencyText(colorsurcharges);

            }

            // Surcharges rely on colour counts already stored on DT_Counts, such as those written
            // by an earlier UpdateColorCountsByComponent run. A tab with 5 powdercoat colours gets
            // the SC_Powdercoat table value, and a missing table entry gives 99999.
            double powdercoatSurcharge = 0;
            if (dt.DT_Counts.Powdercoat_Colors > 4)
                powdercoatSurcharge = GetPriceTableValueForPartNumber("SC_Powdercoat");

            double playTuffSurcharge = 0;
            if (dt.DT_Counts.PlayTuff_Colors > 2)
                playTuffSurcharge = GetPriceTableValueForPartNumber("SC_PlayTuff");


            // Added to SubTotal but not saved to the surcharge fields on DT_Counts.
            SubTotal += powdercoatSurcharge + playTuffSurcharge;

            // The same component list object is stored on DT_Counts.BOM at the end.
            List<DataStructures.Component2D> BOM = dt.DesignTabComponentList.Values.ToList();

            int DesignTabRowIndex = 1;

            // Revision 1.3.24 - Fixed Surface Mount Parts Logic to allow it to be used globally.
            foreach (DataStructures.Component2D c2d in BOM)
            {
                StackPanel stack = new StackPanel() { Orientation = Orientation.Horizontal };
                string ComponentName = c2d.ComponentName;
                if (DataStructures.ComponentDataDictionary.Instance.ContainsKey(c2d.FileName))
                    ComponentName = DataStructures.ComponentDataDictionary.Instance[c2d.FileName].Name;
                string FileName = c2d.FileName;
                string Height = c2d.DesignHeight.ToString();
                string Rev = c2d.Revision;
                string Qty = c2d.Qty.ToString();
                string AddQty = c2d.QtyOverride.ToString();
                double price = 0;

                // Every part number goes straight to GetPriceForPart. There is no PD_Pricing
                // membership check and no A2-1313-SUB price override, unlike the key-based
                // overload.
                price = Utilities.Utilities.GetPriceForPart(_MainWindow, c2d.PartNumber);

                #region Surface Mounting Parts Logic

                // Declared inside the loop, so each component starts with an empty list and a zero
                // price, and no reset is needed.
                List<PartsTableExt> SurfaceMountedParts = new List<PartsTableExt>();
                double SurfaceMountPartsPrice = 0;

                // Revision 1.1.37 - Surface mount logic properly calculates pricing based on quantity.
                if (c2d.ActiveMount == ActiveMountEnum.SURFACE_MOUNT)
                {
                    if (c2d.FootingPoints.Count() > 0)
                    {
                        foreach (FootingPoint item in c2d.FootingPoints)
                        {
                            var fp = item;
                            // Special case for surface mounted posts
                            if (c2d.Family.ToUpper().Contains("POSTS") && c2d.FileName.Contains("-SM"))
                            {
                                // Quantity and price follow the key-based overload's rules. The
                                // recorded quantity comes from Qty and the price from SM_Qty, both
                                // scaled by the component quantity.
                                double qty = fp.Qty * Convert.ToInt32(c2d.Qty);

                                double p = Utilities.Utilities.GetPriceForPartNumber(_MainWindow, item.SM_PartNumber, dt.SystemType);

                                PartsTableExt SMP = new PartsTableExt
                                {
                                    PartNumber = item.SM_PartNumber,
                                    Price = p,
                                    Qty = qty
                                };

                                // NONE part numbers and a price of 99999 are skipped.
                                if (item.SM_PartNumber.ToUpper() != "NONE" && p != 99999)
                                {
                                    SurfaceMountPartsPrice += p * Convert.ToDouble(fp.SM_Qty) * Convert.ToInt32(c2d.Qty);
                                    SurfaceMountedParts.Add(SMP);
                                }
                            }
                            else if (!c2d.Family.ToUpper().Contains("POSTS")) // Leaves footings out of the pricing
                            {
                                double qty = fp.Qty * Convert.ToInt32(c2d.Qty);

                                double p = Utilities.Utilities.GetPriceForPartNumber(_MainWindow, item.SM_PartNumber, dt.SystemType);

                                PartsTableExt SMP = new PartsTableExt
                                {
                                    PartNumber = item.SM_PartNumber,
                                    Price = p,
                                    Qty = qty
                                };

                                if (item.SM_PartNumber.ToUpper() != "NONE" && p != 99999)
                                {
                                    SurfaceMountPartsPrice += p * Convert.ToDouble(fp.SM_Qty) * Convert.ToInt32(c2d.Qty);
                                    SurfaceMountedParts.Add(SMP);
                                }
                            }

                        }

                        // Combines this component's parts into the tab-wide map by part number.
                        foreach (PartsTableExt item in SurfaceMountedParts)
                        {
                            if (item.PartNumber.ToUpper() != "NONE")
                            {
                                // Check to see if part has already been added. Increment the quantity if it has.
                                if (!SurfaceMount_Parts.ContainsKey(item.PartNumber))
                                    SurfaceMount_Parts.Add(item.PartNumber, item);
                                else
                                    SurfaceMount_Parts[item.PartNumber].Qty += item.Qty;
                            }
                        }
                    }
                }

                #endregion
                Console.WriteLine(String.Format("{0} {1}", c2d.ComponentName, price));

                // Logs each surface-mount part with its unit price to the console, after the
                // component line.
                if (SurfaceMountedParts.Count > 0)
                {
                    Console.WriteLine("Surface Mount Items:");
                    foreach (PartsTableExt item in SurfaceMountedParts)
                        Console.WriteLine(String.Format("{0} {1}", item.PartNumber, item.Price));
                }

                // Component price times Qty plus QtyOverride, plus this component's surface-mount
                // cost, which also feeds the floor-mount subtotal.
                SubTotal += price * (c2d.Qty + c2d.QtyOverride);
                SubTotal += SurfaceMountPartsPrice;
                FS_SubTotal += SurfaceMountPartsPrice;
                DesignTabRowIndex++;
            }

            string hubCollarExtenderTotalStr = StringUtilities.FormatCurrency(collarExtenderTotalPrice);
            string floorMountHWtotalpriceStr = StringUtilities.FormatCurrency(HS1100_2_TotalPrice);
            string floorMount12HWtotalpriceStr = StringUtilities.FormatCurrency(HS1100_3_TotalPrice);
            string OffsetSpindle3totalpriceStr = StringUtilities.FormatCurrency(S1236_H2_TotalPrice);
            string EHW_totalpriceStr = StringUtilities.FormatCurrency(EHW_Price_TotalPrice);
            string PricingOverridePrice = StringUtilities.FormatCurrency(colorsurcharges, false);
            string PowdercoatSurchargePrice = StringUtilities.FormatCurrency(powdercoatSurcharge);
            string PlayTuffSurchargePrice = StringUtilities.FormatCurrency(playTuffSurcharge);
            string FloorMountSubTotalStr = StringUtilities.FormatCurrency(FS_SubTotal);


            // The retail price is SubTotal plus the pricing overrides, formatted as text.
            string currentRetailTotalStr = $"{StringUtilities.FormatCurrency(SubTotal + colorsurcharges, false)}";

            string SubtotalStr = $"BOM - {BOM_TAB}";

            // Only CurrentRetailPrice and BOM are written here; Points, the surcharges and the
            // upcharge keep their existing values.
            dt.DT_Counts.CurrentRetailPrice = currentRetailTotalStr;
            dt.DT_Counts.BOM = BOM;
            return dt.DT_Counts;
        }

        /// <summary>
        /// Looks up the price table value for a part number; returns 99999 if the part is not listed.
        /// </summary>
        /// <param name="partnumber"></param>
        /// <returns></returns>
        public double GetPriceTableValueForPartNumber(string partnumber)
        {

            // Looks up the part number as a key in ComponentPricing.ComponentPrices.
            if (DataStructures.ComponentPricing.ComponentPrices.ContainsKey(partnumber))
                return DataStructures.ComponentPricing.ComponentPrices[partnumber];
            // Callers that use this for surcharges add the returned value to the subtotal, so a
            // missing SC_ entry adds 99999.
            return 99999;
        }

        /// <summary>
        /// A Tools-family part gets no discount. Otherwise the table discount is scaled by
        /// SFDiscountAdjustment for SITE_FURNISHINGS tabs and DiscountAdjustment for the rest, then
        /// rounded to 2 decimals; for example, 0.40 × 0.85 = 0.34. A part missing from the table is
        /// logged and gets 0. Any exception is swallowed and also returns 0.
        /// </summary>
        private double GetDiscountForPart(DataStructures.Component2D part, DesignTabInformation dt)
        {
            double discount = 0;
            try
            {


                // A null Family passes the empty-string test, so ToUpper throws and the catch
                // returns 0.
                if (part.Family != string.Empty && part.Family.ToUpper() == "TOOLS")
                    discount = 0;
                else
                {
                    if (DataStructures.ComponentPricing.ComponentDiscounts.ContainsKey(part.PartNumber))
                    {
                        // ProductType is compared case-insensitively. A null ProductType throws
                        // inside the try and also yields 0.
                        if (dt.ProductType.ToUpper() != "SITE_FURNISHINGS")
                        {
                            discount = Math.Round(DataStructures.ComponentPricing.ComponentDiscounts[part.PartNumber] * Distributor.DiscountAdjustment, 2);
                        }
                        else
                        {
                            discount = Math.Round(DataStructures.ComponentPricing.ComponentDiscounts[part.PartNumber] * Distributor.SFDiscountAdjustment, 2);
                        }
                    }
                    else Console.WriteLine(String.Format("Cannot find the discount for part number {0} in the PlayDesigner Pricing Table.", part.PartNumber));
                }
            }
            catch
            {
            }
            return discount;
        }

        /// <summary>
        /// Same rule as the Component2D overload, but the part number, family and product type come
        /// from plain values and a PlayDesignerData.DesignTabCounts.
        /// </summary>
        private double GetDiscountForPart(string partnumber, string family, PlayDesignerData.DesignTabCounts dtc)
        {
            double discount = 0;
            string unknown = string.Empty;
            try
            {
                // There is no empty check on family here; a null family throws and the catch
                // returns 0.
                if (family.ToUpper() == "TOOLS")
                    discount = 0;
                else
                {
                    if (DataStructures.ComponentPricing.ComponentDiscounts.ContainsKey(partnumber))
                    {
                        if (dtc.ProductType.ToUpper() != "SITE_FURNISHINGS")
                        {
                            discount = Math.Round(DataStructures.ComponentPricing.ComponentDiscounts[partnumber] * Distributor.DiscountAdjustment, 2);
                        }
                        else
                        {
                            discount = Math.Round(DataStructures.ComponentPricing.ComponentDiscounts[partnumber] * Distributor.SFDiscountAdjustment, 2);
                        }
                    }
                    else Console.WriteLine(String.Format("Cannot find the discount for part number {0} in the PlayDesigner Pricing Table.", partnumber));
                }
            }
            catch
            {
            }
            return discount;
        }
    }
}
