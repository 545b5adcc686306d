/*
 * Builds a priced bill of materials for one design from its data counts and tab information, then
 * shows it in a modal BOM window. The method first resolves the Quavivan lead time and loads spec
 * links by part number. It then sorts and filters the components, adds fixed lines (collars,
 * powdercoat and PlayTuff charges, deck and rock hardware, extra hardware, surface mounts), and
 * finally adds one line per distinct file name and part number pair. Every line adds its cost to
 * the same BOMData's TotalPrice. Any exception in building or showing the bill is caught and
 * reported in a message box, so no window opens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Linq.Expressions;
using PlayDesignerData;
using System.ComponentModel;
using System.Collections;
using PurchaseManager.Utilities;
using System.Security.Cryptography;
using PurchaseManager.DataStructures;
using Microsoft.Win32;
using PdfSharp.Pdf;
using PdfSharp.Drawing;
using System.Data;
using System.Windows.Resources;

namespace PurchaseManager.UI
{
    /// <summary>
    /// Interaction logic for PurchaseManagerWindow.xaml
    /// </summary>
    public partial class PurchaseManagerWindow : Window
    {
        #region Public Methods
        /// <summary>
        /// PriceAdj multiplies most looked-up prices. It is not applied to the powdercoat upcharge,
        /// the two colour surcharges or the A2-1313-SUB price override, so those reach the bill at
        /// their raw values.
        /// </summary>
        public void CreateBOMDocumentForDisplay(DesignTabInformation dti, DesignTabDataCounts dtc, double PriceAdj)
        {
            int QuavivanLeadtime;
            // The dictionary indexer runs outside the try block, so a missing "Quavivan" key
            // throws KeyNotFoundException to the caller instead of reaching the message box below.
            int.TryParse(_MainWindow.LeadTimesDictionary["Quavivan"].LeadTime, out QuavivanLeadtime);
            // A distributor lead time other than -1 overrides the default Quavivan lead time. If
            // the default fails to parse, the value is 0.
            if (!(_Distributor.QuavivanLeadtime == -1))
                QuavivanLeadtime = _Distributor.QuavivanLeadtime;
            Dictionary<string, List<PlayDesignerData.SpecLookupData>> SpecificationLinksDictionary = new Dictionary<string, List<PlayDesignerData.SpecLookupData>>();
            SpecificationLinksDictionary = GALMELIN_Quavivan.GetSpecLinksDictionaryByPartNumber("PlayDesigner.SpecLinks", false, "PartNumber");
            // The spec link lookup is retried once. If it still returns null, the bill is built
            // without spec links.
            if (SpecificationLinksDictionary == null)
            {
                SpecificationLinksDictionary = GALMELIN_Quavivan.GetSpecLinksDictionaryByPartNumber("PlayDesigner.SpecLinks", false, "PartNumber");
            }
            if (SpecificationLinksDictionary == null)
                SpecificationLinksDictionary = new Dictionary<string, List<PlayDesignerData.SpecLookupData>>();
            // Holds only the single BOMData built below; the BOM window takes it as a list.
            List<BOMData> BillOfMaterialsList = new List<BOMData>();
            #region Build Bill of Materials Report
            // Set when any distinct component has a raw price of exactly 99999.0, and passed to
            // the BOM window.
            bool _ObsoleteComponentFound = false;
            try
            {
                #region Define Temporary Variables
                // Keys have the form "FileName|PartNumber" and decide whether a component becomes
                // a new line or joins an existing one.
                List<string> UsedComponentList = new List<string>();
                BOMData bd = new BOMData();
                // The comparison is case-insensitive because of ToUpper; only structures get
                // CalcPoints, while point values for other product types are set per line further
                // down.
                if (dtc.ProductType.ToUpper() == "STRUCTURE")
                    bd.CalcPoints = true;
                bd.StructureNumber = dtc.StructureNumber;
                bd.SystemType = dtc.SystemType;
                bd.ProductType = dtc.ProductType;
                // Every override's Override value is accumulated into PriceOverrides with +=, in
                // the order the overrides appear.
                foreach (PricingOverride priceOverride in dtc.PricingOverrides)
                {
                    bd.PriceOverrides += priceOverride.Override;
                }
                #endregion Define Temporary Variables
                #region SortedBOM
                // Part numbers containing "TOOL-" are dropped with a case-sensitive check, and
                // file names containing "BERM_" with a case-insensitive one. The two orderby
                // clauses become OrderBy(Family) followed by OrderBy(rank). Because OrderBy is
                // stable, rank decides first: posts (-10000), post caps, Revolution posts,
                // Revolution posts without cap, then decks (-9996), then every other family at -1.
                // Within each rank the earlier Family order is kept.
                IEnumerable<Component2D> rc = from child in dtc.BOM.Cast<Component2D>().Where(child => !child.PartNumber.Contains("TOOL-")).Where(child => !child.FileName.ToUpper().Contains("BERM_"))
                                              orderby child.Family
                                              orderby (child.Family.ToString().ToUpper() == "POSTS" ? -10000 : child.Family.ToString().ToUpper() == "POST CAPS" ? -9999 : child.Family.ToString().ToUpper() == "POSTS - REVOLUTION" ? -9998 : child.Family.ToString().ToUpper() == "POSTS - REVOLUTION - NO CAP" ? -9997 : child.Family.ToString().ToUpper() == "DECKS" ? -9996 : -1)
                                              select child;
                List<Component2D> SortedBOM = rc.ToList();
                #endregion SortedBOM
                #region Collar Hardware
                // Three mutually exclusive cases: R5 or RH5, R35 or RH3, and a remaining case with
                // no standard collars but some R35 collars. Collar lines set no LeadTime and
                // always have zero points.
                if ((dtc.CollarCount > 0 || dtc.CollarCountR35 > 0))
                {
                    if ((dtc.CollarCount > 0 && dtc.SystemType.ToUpper() == "R5") || dtc.SystemType.ToUpper() == "RH5")
                    {
                        #region Add Collars
                        string partNumber = "HS-1004-R";
                        // The line cost is adjusted price times count. The discount is stored on
                        // the line but is not subtracted from TotalPrice here or in any later
                        // line.
                        double cprice = GetPriceTableValueForPartNumber(partNumber) * PriceAdj;
                        double cdiscount = GetDiscountForPart(partNumber, string.Empty, dtc);
                        double cpoints = 0;
                        BOMPart c = new BOMPart() { Item = partNumber, Description = "Collars (R5)", Count = dtc.CollarCount, Price = cprice, Discount = cdiscount, Points = cpoints };
                        bd.BOMPartsList.Add(c);
                        double ctotalprice = c.Price * c.Count;
                        bd.TotalPrice += ctotalprice;
                        // For R5-type systems, R35 collars go on their own HS-1004-R35 line and
                        // are not merged into the R5 count.
                        if (dtc.CollarCountR35 > 0)
                        {
                            partNumber = "HS-1004-R35";
                            double cprice2 = GetPriceTableValueForPartNumber(partNumber) * PriceAdj;
                            cdiscount = GetDiscountForPart(partNumber, string.Empty, dtc);
                            cpoints = 0;
                            BOMPart c2 = new BOMPart() { Item = partNumber, Description = "Collars (R35)", Count = dtc.CollarCountR35, Price = cprice2, Discount = cdiscount, Points = cpoints };
                            bd.BOMPartsList.Add(c2);
                            double ctotalprice2 = c2.Price * c2.Count;
                            bd.TotalPrice += ctotalprice2;
                        }
                        #endregion Add Collars
                    }
                    else if ((dtc.CollarCount > 0 && dtc.SystemType.ToUpper() == "R35") || dtc.SystemType.ToUpper() == "RH3")
                    {
                        #region Add Collars
                        string partNumber = "HS-1004-R35";
                        double cprice = GetPriceTableValueForPartNumber(partNumber) * PriceAdj;
                        double cdiscount = GetDiscountForPart(partNumber, string.Empty, dtc);
                        double cpoints = 0;
                        BOMPart c = new BOMPart() { Item = partNumber, Description = "Collars (R35)", Count = dtc.CollarCount, Price = cprice, Discount = cdiscount, Points = cpoints };
                        // For R35-type systems, both counts merge into one line. For example,
                        // CollarCount 4 and CollarCountR35 2 give one HS-1004-R35 line with a
                        // count of 6, priced at 6 times the adjusted unit price.
                        if (dtc.CollarCountR35 > 0)
                            c.Count += dtc.CollarCountR35;
                        bd.BOMPartsList.Add(c);
                        double ctotalprice = c.Price * c.Count;
                        bd.TotalPrice += ctotalprice;
                        #endregion Add Collars
                    }
                    else if (dtc.CollarCount == 0 && dtc.CollarCountR35 > 0)
                    {
                        #region Add Collars
                        // Reached for system types outside R5, RH5, R35 and RH3 when only R35
                        // collars exist.
                        if (dtc.CollarCountR35 > 0)
                        {
                            string partNumber2 = "HS-1004-R35";
                            double cprice2 = GetPriceTableValueForPartNumber(partNumber2) * PriceAdj;
                            double cdiscount2 = GetDiscountForPart(partNumber2, string.Empty, dtc);
                            double cpoints2 = 0;
                            BOMPart c2 = new BOMPart() { Item = partNumber2, Description = "Collars (R35)", Count = dtc.CollarCountR35, Price = cprice2, Discount = cdiscount2, Points = cpoints2 };
                            bd.BOMPartsList.Add(c2);
                            double ctotalprice2 = c2.Price * c2.Count;
                            bd.TotalPrice += ctotalprice2;
                        }
                        #endregion Add Collars
                    }
                }
                #endregion Collar Hardware
                #region Powercoat Upcharge
                // The upcharge comes from the counts as a ready amount and is added once with
                // count 1. No price table lookup and no PriceAdj are involved.
                if (dtc.PowdercoatFinishUpcharge > 0)
                {
                    string partNumber = "UC_Powdercoat";
                    double discount = GetDiscountForPart(partNumber, string.Empty, dtc);
                    BOMPart uc = new BOMPart() { Item = partNumber, Description = "Powdercoat Finish Upcharge", Count = 1, Price = dtc.PowdercoatFinishUpcharge, Discount = discount, LeadTime = QuavivanLeadtime.ToString(), Points = 0 };
                    bd.BOMPartsList.Add(uc);
                    bd.TotalPrice += dtc.PowdercoatFinishUpcharge;
                }
                #endregion Powercoat Upcharge
                #region Powdercoat Surcharge
                // Applies from the fifth powdercoat colour on. The table price is added once and
                // is not multiplied by PriceAdj.
                if (dtc.Powdercoat_Colors > 4)
                {
                    string partNumber = "SC_Powdercoat";
                    double partPrice = GetPriceTableValueForPartNumber(partNumber);
                    double discount = GetDiscountForPart(partNumber, string.Empty, dtc);
                    BOMPart sc = new BOMPart() { Item = partNumber, Description = "Powdercoat Surcharge", Count = 1, Price = partPrice, Discount = discount, LeadTime = QuavivanLeadtime.ToString(), Points = 0 };
                    bd.BOMPartsList.Add(sc);
                    bd.TotalPrice += partPrice;
                }
                #endregion Powdercoat Surcharge
                #region Play Tuff Surcharge
                // Applies from the third PlayTuff colour on, priced the same way as the powdercoat
                // surcharge.
                if (dtc.PlayTuff_Colors > 2)
                {
                    string partNumber = "SC_PlayTuff";
                    double partPrice = GetPriceTableValueForPartNumber(partNumber);
                    double discount = GetDiscountForPart(partNumber, string.Empty, dtc);
                    BOMPart sc = new BOMPart() { Item = partNumber, Description = "PlayTuff Surcharge", Count = 1, Price = partPrice, Discount = discount, LeadTime = QuavivanLeadtime.ToString(), Points = 0 };
                    bd.BOMPartsList.Add(sc);
                    bd.TotalPrice += partPrice;
                }
                #endregion Play Tuff Surcharge
                #region Deck To Deck Hardware
                #region Deck 144 2 Post
                // Each deck hardware line costs count times adjusted unit price, and each uses the
                // resolved Quavivan lead time.
                if (dtc.DTD_HW2_Count > 0)
                {
                    string partNumber = "HS-1100-2";
                    double partPrice = GetPriceTableValueForPartNumber(partNumber) * PriceAdj;
                    double discount = GetDiscountForPart(partNumber, string.Empty, dtc);
                    BOMPart d2 = new BOMPart() { Item = partNumber, Description = "Deck to Deck Hardware", Count = dtc.DTD_HW2_Count, Price = partPrice, Discount = discount, LeadTime = QuavivanLeadtime.ToString(), Points = 0 };
                    bd.BOMPartsList.Add(d2);
                    double dtotalprice = d2.Price * d2.Count;
                    bd.TotalPrice += dtotalprice;
                }
                #endregion Deck 144 2 Post
                #region Deck 144 3 Post
                if (dtc.DTD_HW3_Count > 0)
                {
                    string partNumber = "HS-1100-3";
                    double partPrice = GetPriceTableValueForPartNumber(partNumber) * PriceAdj;
                    double discount = GetDiscountForPart(partNumber, string.Empty, dtc);
                    BOMPart d3 = new BOMPart() { Item = partNumber, Description = "Deck to Deck Hardware", Count = dtc.DTD_HW3_Count, Price = partPrice, Discount = discount, LeadTime = QuavivanLeadtime.ToString(), Points = 0 };
                    bd.BOMPartsList.Add(d3);
                    double dtotalprice = d3.Price * d3.Count;
                    bd.TotalPrice += dtotalprice;
                }
                #endregion Deck 144 3 Post
                #region River Rock Hardware
                // Adds rock hardware under part number 1236-H2 whenever the ETE count is positive.
                if (dtc.ETE_HW_Count > 0)
                {
                    string partNumber = "1236-H2";
                    double partPrice = GetPriceTableValueForPartNumber(partNumber) * PriceAdj;
                    double discount = GetDiscountForPart(partNumber, string.Empty, dtc);
                    BOMPart eler = new BOMPart() { Item = partNumber, Description = "Erector Rock Hardware", Count = dtc.ETE_HW_Count, Price = partPrice, Discount = discount, LeadTime = QuavivanLeadtime.ToString(), Points = 0 };
                    bd.BOMPartsList.Add(eler);
                    double erertotalprice = eler.Price * eler.Count;
                    bd.TotalPrice += erertotalprice;
                }
                #endregion River Rock Hardware
                #endregion Deck To Deck Hardware
                #region Extra Hardware
                // The count is EHW plus EHW_Override, so an override can raise or lower the
                // computed quantity. System types other than R5, R35, RH5, RH3 and RV5 get no
                // extra hardware line.
                if (dtc.EHW > 0)
                {
                    if (dtc.SystemType.ToUpper() == "R5")
                    {
                        // Each system type has its own try block, so a pricing failure shows a
                        // message and skips only that line; building the bill goes on.
                        try
                        {
                            string partNumber = "HS-1007-R5";
                            double ehpr5 = GetPriceTableValueForPartNumber(partNumber) * PriceAdj;
                            double discount = GetDiscountForPart(partNumber, string.Empty, dtc);
                            BOMPart ehr5 = new BOMPart() { Item = partNumber, Description = "Extra Hardware - R5", Count = dtc.EHW + dtc.EHW_Override, Price = ehpr5, Discount = discount, LeadTime = QuavivanLeadtime.ToString(), Points = 0 };
                            bd.BOMPartsList.Add(ehr5);
                            double ehtotalprice = ehr5.Price * ehr5.Count;
                            bd.TotalPrice += ehtotalprice;
                        }
                        catch
                        {
                            System.Windows.MessageBox.Show("Error Loading R5 Extra Hardware Price", "Bill of Materials Error");
                        }
                    }
                    else if (dtc.SystemType.ToUpper() == "R35")
                    {
                        try
                        {
                            string partNumber = "HS-1007-R35";
                            double ehpr35 = GetPriceTableValueForPartNumber(partNumber) * PriceAdj;
                            double discount = GetDiscountForPart(partNumber, string.Empty, dtc);
                            BOMPart ehr35 = new BOMPart() { Item = partNumber, Description = "Extra Hardware - R35", Count = dtc.EHW + dtc.EHW_Override, Price = ehpr35, Discount = discount, LeadTime = QuavivanLeadtime.ToString(), Points = 0 };
                            bd.BOMPartsList.Add(ehr35);
                            double ehtotalprice = ehr35.Price * ehr35.Count;
                            bd.TotalPrice += ehtotalprice;
                        }
                        catch
                        {
                            System.Windows.MessageBox.Show("Error Loading R35 Extra Hardware Price", "Bill of Materials Error");
                        }
                    }
                    else if (dtc.SystemType.ToUpper() == "RH5" || dtc.SystemType.ToUpper() == "RH3")
                    {
                        // RH5 and RH3 share one part number, HS-1007-RH.
                        try
                        {
                            string partNumber = "HS-1007-RH";
                            double ehpRH = GetPriceTableValueForPartNumber(partNumber) * PriceAdj;
                            double discount = GetDiscountForPart(partNumber, string.Empty, dtc);
                            BOMPart eh = new BOMPart() { Item = partNumber, Description = "Extra Hardware - RH", Count = dtc.EHW + dtc.EHW_Override, Price = ehpRH, Discount = discount, LeadTime = QuavivanLeadtime.ToString(), Points = 0 };
                            bd.BOMPartsList.Add(eh);
                            double ehtotalpriceRH = eh.Price * eh.Count;
                            bd.TotalPrice += ehtotalpriceRH;
                        }
                        catch
                        {
                            System.Windows.MessageBox.Show("Error Loading RH3/RH5 Extra Hardware Pricing", "Bill of Materials Error");
                        }
                    }
                    else if (dtc.SystemType.ToUpper() == "RV5")
                    {
                        try
                        {
                            string partNumber = "HS-1007-RV";
                            double ehpr35 = GetPriceTableValueForPartNumber(partNumber) * PriceAdj;
                            double discount = GetDiscountForPart(partNumber, string.Empty, dtc);
                            BOMPart ehrv = new BOMPart() { Item = partNumber, Description = "Extra Hardware - RV", Count = dtc.EHW + dtc.EHW_Override, Price = ehpr35, Discount = discount, LeadTime = QuavivanLeadtime.ToString(), Points = 0 };
                            bd.BOMPartsList.Add(ehrv);
                            double ehtotalprice = ehrv.Price * ehrv.Count;
                            bd.TotalPrice += ehtotalprice;
                        }
                        catch
                        {
                            System.Windows.MessageBox.Show("Error Loading RV5 Extra Hardware Price", "Bill of Materials Error");
                        }
                    }
                }
                #endregion Extra Hardware
                #region Surface Mount Pricing
                #region Surface Mount pricing based on SurfaceMount list
                // Surface mounts come from the tab's SurfaceMountList when it has entries.
                // Otherwise they come from the counts' SurfaceMountDictionary. The two sources are
                // never combined.
                if (dti.SurfaceMountList.Count > 0)
                {
                    foreach ((string, int) SurfaceMount in dti.SurfaceMountList)
                    {
                        // 99999.0 remains the price when the part is missing from ComponentPrices
                        // or a lookup throws; the empty catch keeps that value.
                        double priceValue = 99999.0;
                        if (ComponentPricing.ComponentPrices.ContainsKey(SurfaceMount.Item1))
                        {
                            try
                            {
                                double SurfaceMountrice = ComponentPricing.ComponentPrices[SurfaceMount.Item1];
                                // add a different price for the Post Plate if the legs are R5
                                double PostPlatePrice = Utilities.Utilities.GetPriceForPart(_MainWindow, "AE-7190-R5UC");
                                // In this branch, the R5 test uses the tab's SystemType for every
                                // entry. For example, a base price of 100, a post plate price of
                                // 20 and PriceAdj 1.1 give (100 + 20) × 1.1 = 132.
                                if (_MainWindow.SurfaceMountPostPlates.Contains(SurfaceMount.Item1) && dti.SystemType.ToUpper() == "R5")
                                {
                                    SurfaceMountrice += PostPlatePrice;  // AE-7190-R5UC
                                }
                                priceValue = SurfaceMountrice * PriceAdj;
                            }
                            catch
                            {
                            }
                        }
                        // The discount is looked up by part number even when the line is at the
                        // fallback price.
                        double discount = GetDiscountForPart(SurfaceMount.Item1, string.Empty, dtc);
                        BOMPart sm = new BOMPart()
                        {
                            Item = SurfaceMount.Item1,
                            Count = Convert.ToInt32(SurfaceMount.Item2),
                            Price = priceValue,
                            Discount = discount,
                            LeadTime = QuavivanLeadtime.ToString(),
                            Points = 0
                        };
                        double smtotalprice = sm.Price * sm.Count;
                        bd.TotalPrice += smtotalprice;
                        PlayDesignerPricingExt pdp = Utilities.Utilities.GetPriceDataForPart(_MainWindow, SurfaceMount.Item1);
                        // The description gets a trailing " *" when the price equals 99999.0 times
                        // PriceAdj, which is the value an adjusted 99999.0 table price produces.
                        if (priceValue == 99999.0 * PriceAdj)
                        {
                            sm.Description = string.Format("{0} *", pdp.Name);
                        }
                        else
                            sm.Description = string.Format("{0}", pdp.Name);
                        bd.BOMPartsList.Add(sm);
                    }
                }
                #endregion Surface Mount pricing based on SurfaceMount list
                #region Surface Mount pricing based on SurfaceMountDictionary
                else
                {
                    // In this branch, the R5 post plate test uses each entry's own SystemType
                    // instead of the tab's. The description comes from the entry itself rather
                    // than from the pricing data.
                    foreach (KeyValuePair<string, SurfaceMountType> a in dtc.SurfaceMountDictionary)
                    {
                        double priceValue = 99999.0;
                        if (ComponentPricing.ComponentPrices.ContainsKey(a.Key))
                        {
                            try
                            {
                                double SurfaceMountrice = ComponentPricing.ComponentPrices[a.Key];
                                // add a different price for the Post Plate if the legs are R5
                                double PostPlatePrice = Utilities.Utilities.GetPriceForPart(_MainWindow, "AE-7190-R5UC");
                                if (_MainWindow.SurfaceMountPostPlates.Contains(a.Key) && a.Value.SystemType.ToUpper() == "R5")
                                {
                                    SurfaceMountrice += PostPlatePrice;  // AE-7190-R5UC
                                }
                                priceValue = SurfaceMountrice * PriceAdj;
                            }
                            catch
                            {
                            }
                        }
                        double discount = GetDiscountForPart(a.Key, string.Empty, dtc);
                        BOMPart sm = new BOMPart()
                        {
                            Item = a.Key,
                            Count = Convert.ToInt32(a.Value.Qty),
                            Price = priceValue,
                            Discount = discount,
                            LeadTime = QuavivanLeadtime.ToString(),
                            Points = 0
                        };
                        double smtotalprice = sm.Price * sm.Count;
                        bd.TotalPrice += smtotalprice;
                        if (priceValue == 99999.0 * PriceAdj)
                        {
                            sm.Description = string.Format("{0} *", a.Value.Description);
                        }
                        else
                            sm.Description = string.Format("{0}", a.Value.Description);
                        bd.BOMPartsList.Add(sm);
                    }
                }
                #endregion Surface Mount pricing based on SurfaceMountDictionary
                #endregion Surface Mount Pricing
                #region Building Bill Of Materials
                // Female and male pivot border timbers are collapsed into one synthetic
                // female-pivot component with part number 540407. Their Qty plus QtyOverride
                // values are summed into count.
                List<Component2D> list = new List<Component2D>();
                int count = 0;
                foreach (var component in SortedBOM)
                {
                    if (component.FileName == "540400-BorderTimber_FemalePivot" || component.FileName == "540400-BorderTimber_MalePivot")
                    {
                        Component2D component2 = new Component2D { FileName = "540400-BorderTimber_FemalePivot", PartNumber = "540407" };
                        // For example, a female pivot with Qty 3 and a male pivot with Qty 2 and
                        // QtyOverride 1 give count 6. Because both become the same key, they end
                        // up as a single "Border Timber w/ Stake" line.
                        count += component.Qty + component.QtyOverride;
                        list.Add(component2);
                    }
                    else
                    {
                        list.Add(component);
                    }
                }
                foreach (var component in list)
                {
                    double priceValue = 0;
                    BOMPart bompart = new BOMPart();
                    // The price comes from the component overload of GetPriceForPart, times
                    // PriceAdj. The discount and lead time are looked up by part number.
                    priceValue = Utilities.Utilities.GetPriceForPart(_MainWindow, component) * PriceAdj;
                    double discount = GetDiscountForPart(component.PartNumber, string.Empty, dtc);
                    string leadTime = GetLeadTimeForPartNumber(component.PartNumber).ToString();
                    string obsoleteFlag = "No";
                    string compName = component.ComponentName;
                    // The name and obsolete flag come from ComponentDataDictionary when the file
                    // name is known there. Otherwise the component's own name is used and the part
                    // is marked "No".
                    if (ComponentDataDictionary.Instance.ContainsKey(component.FileName))
                    {
                        compName = ComponentDataDictionary.Instance[component.FileName].Name;
                        obsoleteFlag = ComponentDataDictionary.Instance[component.FileName].Obsolete;
                    }
                    // A2-1313-SUB always uses the component's own PriceOverride without PriceAdj,
                    // and is never marked obsolete.
                    if (component.PartNumber == "A2-1313-SUB")
                    {
                        obsoleteFlag = "No";
                        priceValue = component.PriceOverride;
                    }
                    bompart = new BOMPart()
                    {
                        Item = component.PartNumber,
                        Flag = component.Flag,
                        FlagColor = component.FlagColor,
                        Filename = component.FileName,
                        Family = component.Family,
                        Description = compName,
                        LeadTime = leadTime,
                        Obsolete = obsoleteFlag,
                        Count = GetQty(dtc.BOM, component),
                        Price = priceValue,
                        Discount = discount
                    };
                    // When the line's part number differs from the one recorded for that file, the
                    // description switches to the PD_Pricing name for that part number, if one
                    // exists.
                    if (ComponentDataDictionary.Instance.ContainsKey(component.FileName)
                        && bompart.Item != ComponentDataDictionary.Instance[component.FileName].Partnumber)
                    {
                        if(_MainWindow.PD_Pricing.ContainsKey(bompart.Item))
                            bompart.Description = _MainWindow.PD_Pricing[bompart.Item].Name;
                    }

                    // Spec assembly numbers are deduplicated and kept in order of first
                    // appearance. A part with no links gets an empty list.
                    List<SpecLookupData> links = (SpecificationLinksDictionary.ContainsKey(component.PartNumber) ? SpecificationLinksDictionary[component.PartNumber] : new List<SpecLookupData>());
                    List<string> Specs = new List<string>();
                    foreach (SpecLookupData alink in links)
                    {
                        if (!Specs.Contains(alink.SpecAssemblyNum))
                            Specs.Add(alink.SpecAssemblyNum);
                    }
                    bompart.SpecificationLinks = Specs;
                    bompart.component2Ds.Add(component);
                    if (component.FileName == "540400-BorderTimber_FemalePivot")
                    {
                        bompart.Count = count;
                        bompart.Description = "Border Timber w/ Stake";
                    }
                    // Points are the rounded-up price times the multiplier, then times count. For
                    // example, price 12.30, multiplier 2 and count 3 give ceil(24.6) = 25, times 3
                    // = 75. Other product types keep the BOMPart default.
                    if (dtc.ProductType.ToUpper() == "SITE_FURNISHINGS")
                    {
                        bompart.Points = Math.Ceiling((bompart.Price * PDU.Instance.SiteFurnishings_Multiplier)) * bompart.Count;
                    }
                    else if (dtc.ProductType.ToUpper() == "FREESTANDING" || dtc.ProductType.ToUpper() == "SWINGS"
                        || dtc.ProductType.ToUpper() == "FITNESS_EQUIPMENT")
                    {
                        bompart.Points = Math.Ceiling((bompart.Price * PDU.Instance.Freestanding_Multiplier)) * bompart.Count;
                    }

                    string key = component.FileName + "|" + component.PartNumber;
                    if (!UsedComponentList.Contains(key))
                    {
                        UsedComponentList.Add(key);
                        // The check uses the unadjusted price, so a 99999.0 table price marks the
                        // bill whatever PriceAdj is.
                        if (Utilities.Utilities.GetPriceForPart(_MainWindow, component) == 99999.0)
                        {
                            _ObsoleteComponentFound = true;
                        }
                        // The line cost adds the first component's QtyOverride to the count. For
                        // example, price 10, count 4 and QtyOverride 1 give 10×4 + 10×1 = 50.
                        double num2 = bompart.Price * bompart.Count + bompart.Price * bompart.component2Ds[0].QtyOverride;

                        if (bompart.SpecificationLinks != null && bompart.SpecificationLinks.Count > 0)
                        {
                            // Only the first spec list recorded for an item is kept in the column
                            // links dictionary.
                            if (!bd.BOMColumnLinksDictionary.ContainsKey(bompart.Item))
                                bd.BOMColumnLinksDictionary.Add(bompart.Item, bompart.SpecificationLinks);
                        }

                        bd.TotalPrice += num2;
                        bd.BOMPartsList.Add(bompart);
                    }
                    else
                    {
                        // A repeated key adds nothing to TotalPrice. The component is attached to
                        // the first existing line with the same file name; lines without a file
                        // name, such as surcharges, match only when the file name is also null.
                        IEnumerable<BOMPart> bompartmatches = bd.BOMPartsList.Where(Part => Part?.Filename == bompart.Filename);
                        if (bompartmatches.Count() > 0)
                        {
                            BOMPart bompartmatch = bompartmatches.First();
                            bompartmatch.component2Ds.Add(component);
                        }
                    }
                }
                BillOfMaterialsList.Add(bd);
                #endregion Building Bill Of Materials
                #region Display Bill Of Materials Display Window
                BOMWindow bomWindow;
                // ShowDialog blocks until the user closes the window, so the method returns only
                // after that.
                bomWindow = new BOMWindow(_MainWindow, _Distributor, "Bill of Materials", BillOfMaterialsList, _ObsoleteComponentFound);
                bomWindow.ShowDialog();
                #endregion Display Bill Of Materials Display Window
            }
            catch (Exception ex)
            {
                // The message shows the exception message and its inner exception, which formats
                // as empty when absent. Lines built before the failure are discarded, since the
                // window is never shown.
                System.Windows.MessageBox.Show(string.Format("Error generating the BOM\nMessage: {0}\nInner Exception: {1}",
                    ex.Message, ex.InnerException), "Bill of Materials Error");
            }
            #endregion Build Bill of Materials Report
        }
        #endregion Public Methods
    }
}
