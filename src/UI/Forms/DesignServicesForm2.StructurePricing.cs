/*
 * Prices one design tab's structure and handles several chores on the design services form.
 * GetDesignTabCounts fetches part prices, adds up a retail total, and records one text line per
 * priced item under a Guid key. The line format is
 * "Name|PN~x|Qty~n|PriceEach~p|AdjPrice~a|SMPrice~s", and StructureImage_MouseDown parses the same
 * format from an Image's Tag into clipboard rows. CompressXElement and DecompressString are a
 * matched pair: XML text becomes UTF-8, then gzip, then Base64, and back. The remaining routines
 * remove design tabs, clear attachment state and fill combo boxes, where PopulateComboBoxes walks
 * the lists that PopulateObjectLists builds.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PlayDesignerData;
using PlayDesignerData.COLOR;
using PurchaseManager;
using PurchaseManager.DataStructures;
using PurchaseManager.UI;
using System.Windows.Input;
using PurchaseManager.Utilities;
using System.Printing;
using System.Xml.Linq;

namespace PurchaseManager.UI.Forms
{
    /// <summary>
    /// Interaction logic for DesignServicesForm2.xaml
    /// </summary>
    public partial class DesignServicesForm2 : Window
    {
        /// <summary>
        /// Runs only when the sender is an Image whose Tag holds a Guid-to-string pricing
        /// dictionary; any other click is ignored.
        /// </summary>
        private void StructureImage_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is Image && (sender as Image).Tag is Dictionary<Guid, string>)
            {

                Dictionary<Guid, string> pricing_dictionary = (sender as Image).Tag as Dictionary<Guid, string>;

                // The header names the six tab-separated columns that each pricing line yields
                // below.
                string clipboard_data = string.Format("ComponentName\tPartNumber\tQty\tPriceEach\tAdjPrice\tSMPrice\n");

                foreach (string pricing_line in pricing_dictionary.Values)
                {
                    // Splitting on '|' gives six fields: the bare component name, then five
                    // "Label~value" pairs whose value is taken at index 1. For example, "DTD
                    // HW2|PN~HS-1100-2|Qty~3|PriceEach~10|AdjPrice~30|SMPrice~0" becomes the row
                    // "DTD HW2, HS-1100-2, 3, 10, 30, 0" separated by tabs.
                    var temp_table_line = pricing_line.Split('|').ToList();
                    string componentName = temp_table_line[0].ToString();
                    var partnumber = temp_table_line[1].Split('~').ToList();
                    var qty = temp_table_line[2].Split('~').ToList();
                    var priceEach = temp_table_line[3].Split('~').ToList();
                    var adjPrice = temp_table_line[4].Split('~').ToList();
                    var smPrice = temp_table_line[5].Split('~').ToList();

                    clipboard_data += string.Format("{0}\t{1}\t{2}\t{3}\t{4}\t{5}\n", componentName, partnumber[1], qty[1], priceEach[1], adjPrice[1], smPrice[1]);
                }

                // The rows are placed on the clipboard as plain text, so they paste into a
                // spreadsheet as columns.
                Clipboard.SetData(DataFormats.Text, clipboard_data);
                PurchaseManager.Utilities.Speech.Say("Data copied to clipboard", 1);
            }
        }

        /// <summary>
        /// Computes the tab's retail price and its line-by-line breakdown, then writes both back
        /// onto dt.DT_Counts and returns that same object. Collars, DTD and ETE hardware, extra
        /// hardware, surcharges and every component each add to retailPrice in turn. The override
        /// total is added only when the display price is formatted at the end.
        /// </summary>
        public DesignTabDataCounts GetDesignTabCounts(DesignTabInformation dt)
        {
            // dt.Tag must be non-null, because ToString is called on it directly.
            string structureDescription = dt.Tag.ToString();
            dt.MainWindow = _MainWindow;

            double retailPrice = 0;
            double SurfaceMountPrices = 0;
            Dictionary<string, PartsTableExt> kcdFootprintItems = new Dictionary<string, PartsTableExt>();
            Dictionary<Guid, string> pricing_dictionary = new Dictionary<Guid, string>();

            // Loads the pricing table on first use so that the GetPriceForPart calls below have
            // data to read.
            if (_MainWindow.PD_Pricing.Count == 0) Utilities.Utilities.GetPDPricing(_MainWindow);

            // MAIN COLLARS

            double collarPrice = 44;
            // Both collar prices are fetched up front. The R35 price is also used for any extra
            // R35 collars, whatever the system type.
            double collarR35Price = Utilities.Utilities.GetPriceForPart(dt.MainWindow, "HS-1004-R35");
            double priceHW2 = Utilities.Utilities.GetPriceForPart(dt.MainWindow, "HS-1004-R");
            // For system types other than R5/RH5 and R35/RH3, collarPrice keeps its default of 44
            // and no collar line is recorded. CollarCount still multiplies that price in
            // myCollarPrice.
            if (dt.SystemType == "R5" || dt.SystemType == "RH5")
            {
                collarPrice = priceHW2;

                // Every pricing line is built in this same pipe and tilde format. AdjPrice is unit
                // price times quantity, and SMPrice is 0 for hardware lines.
                string pricing_table_line_collar = string.Format("{0}|PN~{1}|Qty~{2}|PriceEach~{3}|AdjPrice~{4}|SMPrice~{5}", "Collar R5", "HS-1004-R", dt.DT_Counts.CollarCount , collarPrice, collarPrice * dt.DT_Counts.CollarCount , 0);
                // A fresh Guid key lets several lines share a part number without overwriting one
                // another.
                Guid uniqueguid = Guid.NewGuid();
                if (!pricing_dictionary.ContainsKey(uniqueguid)) pricing_dictionary.Add(uniqueguid, pricing_table_line_collar);
            }
            else if(dt.SystemType == "R35" || dt.SystemType == "RH3")
            {
                collarPrice = collarR35Price;

                string pricing_table_line_collar = string.Format("{0}|PN~{1}|Qty~{2}|PriceEach~{3}|AdjPrice~{4}|SMPrice~{5}", "Collar R35", "HS-1004-R35", dt.DT_Counts.CollarCount, collarPrice, collarPrice * dt.DT_Counts.CollarCount, 0);
                Guid uniqueguid = Guid.NewGuid();
                if (!pricing_dictionary.ContainsKey(uniqueguid)) pricing_dictionary.Add(uniqueguid, pricing_table_line_collar);
            }

            // For example, with CollarCount 6 at 50 and CollarCountR35 2 at 40, myCollarPrice is
            // 300 + 80 = 380.
            double myCollarPrice = collarPrice * dt.DT_Counts.CollarCount;

            if (dt.DT_Counts.CollarCountR35 > 0)
            {
                myCollarPrice += collarR35Price * dt.DT_Counts.CollarCountR35;

                string pricing_table_line_collar = string.Format("{0}|PN~{1}|Qty~{2}|PriceEach~{3}|AdjPrice~{4}|SMPrice~{5}", "Collar R35", "HS-1004-R35", dt.DT_Counts.CollarCountR35, collarR35Price, collarR35Price * dt.DT_Counts.CollarCountR35, 0);
                Guid uniqueguid = Guid.NewGuid();
                if (!pricing_dictionary.ContainsKey(uniqueguid)) pricing_dictionary.Add(uniqueguid, pricing_table_line_collar);
            }

            retailPrice += myCollarPrice;

            // DTD HW2
            double priceDTD = Utilities.Utilities.GetPriceForPart(dt.MainWindow, "HS-1100-2");
            string strDTD = StringUtilities.FormatCurrency(priceDTD);
            string extDTD = StringUtilities.FormatCurrency(priceDTD * dt.DT_Counts.DTD_HW2_Count);
            // The DTD HW2 line is recorded even when its count is zero, so the breakdown lists it
            // with an AdjPrice of 0.
            double myDTD = priceDTD * dt.DT_Counts.DTD_HW2_Count;
            retailPrice += myDTD;

            string pricing_table_line_dtdHW2 = string.Format("{0}|PN~{1}|Qty~{2}|PriceEach~{3}|AdjPrice~{4}|SMPrice~{5}", "DTD HW2", "HS-1100-2", dt.DT_Counts.DTD_HW2_Count, priceDTD, priceDTD * dt.DT_Counts.DTD_HW2_Count, 0);
            Guid uniqueguid_dtdHW2 = Guid.NewGuid();
            if (!pricing_dictionary.ContainsKey(uniqueguid_dtdHW2)) pricing_dictionary.Add(uniqueguid_dtdHW2, pricing_table_line_dtdHW2);

            // DTD HW3

            double priceDTD_HW3 = Utilities.Utilities.GetPriceForPart(dt.MainWindow, "HS-1100-3");
            string strDTD_HW3 = StringUtilities.FormatCurrency(priceDTD_HW3);
            string extDTD_HW3 = StringUtilities.FormatCurrency(priceDTD_HW3 * dt.DT_Counts.DTD_HW3_Count);
            double myDTD_HW3 = priceDTD_HW3 * dt.DT_Counts.DTD_HW3_Count;
            retailPrice += myDTD_HW3;

            string pricing_table_line_dtdHW3 = string.Format("{0}|PN~{1}|Qty~{2}|PriceEach~{3}|AdjPrice~{4}|SMPrice~{5}", "DTD HW3", "HS-1100-3", dt.DT_Counts.DTD_HW3_Count, priceDTD_HW3, priceDTD_HW3 * dt.DT_Counts.DTD_HW3_Count, 0);
            Guid uniqueguid_dtdHW3 = Guid.NewGuid();
            if (!pricing_dictionary.ContainsKey(uniqueguid_dtdHW3)) pricing_dictionary.Add(uniqueguid_dtdHW3, pricing_table_line_dtdHW3);

            // ETE HARDWARE

            double price_ETE_HW = Utilities.Utilities.GetPriceForPart(dt.MainWindow, "1236-H2");

            string strETEHW = StringUtilities.FormatCurrency(price_ETE_HW);
            string extETEHW = StringUtilities.FormatCurrency(price_ETE_HW * dt.DT_Counts.ETE_HW_Count);
            // ETE hardware follows the same pattern as the DTD lines: unit price times
            // ETE_HW_Count is added to the total and recorded as a line.
            double myETEHW = price_ETE_HW * dt.DT_Counts.ETE_HW_Count;
            retailPrice += myETEHW;


            string pricing_table_line_ETEHW = string.Format("{0}|PN~{1}|Qty~{2}|PriceEach~{3}|AdjPrice~{4}|SMPrice~{5}", "ErectorRock Hardware", "ETE_HW", dt.DT_Counts.ETE_HW_Count, price_ETE_HW, price_ETE_HW * dt.DT_Counts.ETE_HW_Count, 0);
            Guid uniqueguid_ETEHW = Guid.NewGuid();
            if (!pricing_dictionary.ContainsKey(uniqueguid_ETEHW)) pricing_dictionary.Add(uniqueguid_ETEHW, pricing_table_line_ETEHW);

            #region EXTRA HARDWARE

            // ehPrice starts at 99999 and ehPN at HS-1007-R5. Both keep those values when
            // dt.DT_Counts.SystemType matches none of the branches below. Note that this block
            // reads DT_Counts.SystemType, while the collar block reads dt.SystemType.
            double ehPrice = 99999;
            // GET EXTRA HARDWARE PRICING
            string ehPN = "HS-1007-R5";

            if (dt.DT_Counts.SystemType == "R5")
            {
                ehPN = "HS-1007-R5";
                ehPrice = Utilities.Utilities.GetPriceForPart(dt.MainWindow, ehPN);
            }
            else if (dt.DT_Counts.SystemType == "R35")
            {
                ehPN = "HS-1007-R35";
                ehPrice = Utilities.Utilities.GetPriceForPart(dt.MainWindow, ehPN);
            }
            else if (dt.DT_Counts.SystemType == "RH3" || dt.DT_Counts.SystemType == "RH5")
            {
                ehPN = "HS-1007-RH";
                ehPrice = Utilities.Utilities.GetPriceForPart(dt.MainWindow, ehPN);
            }
            else if (dt.DT_Counts.SystemType == "RV5")
            {
                ehPN = "HS-1007-RV";
                ehPrice = Utilities.Utilities.GetPriceForPart(dt.MainWindow, ehPN);
            }

            string strEH = StringUtilities.FormatCurrency(ehPrice);
            string extEH = StringUtilities.FormatCurrency(ehPrice * dt.DT_Counts.EHW);
            // With an EHW count of zero, extra hardware adds nothing to the total, whatever
            // ehPrice holds.
            double myEH = ehPrice * dt.DT_Counts.EHW;
            retailPrice += myEH;

            string pricing_table_line_EH = string.Format("{0}|PN~{1}|Qty~{2}|PriceEach~{3}|AdjPrice~{4}|SMPrice~{5}", "Extra Hardware", ehPN, dt.DT_Counts.EHW, ehPrice, ehPrice * dt.DT_Counts.EHW, 0);
            Guid uniqueguid_EH = Guid.NewGuid();
            if (!pricing_dictionary.ContainsKey(uniqueguid_EH)) pricing_dictionary.Add(uniqueguid_EH, pricing_table_line_EH);

            #endregion EXTRA HARDWARE

            #region Pricing Override

            double overridePrice = 0;

            // A single override contributes its own value and several are summed. For example,
            // overrides of 50 and -20 give 30. The amount is kept out of retailPrice here and
            // added only in displayPrice.
            if (dt.DT_Counts.PricingOverrides.Count > 0)
            {
                overridePrice = dt.DT_Counts.PricingOverrides.First().Override;

                if (dt.DT_Counts.PricingOverrides.Count > 1)
                {
                    overridePrice = 0;
                    foreach (PricingOverride b in dt.DT_Counts.PricingOverrides)
                    {
                        overridePrice = overridePrice + b.Override;
                    }
                }
                string priceOverride = StringUtilities.ConvertToCurrencyText(overridePrice);

                string pricing_table_line_po = string.Format("{0}|PN~{1}|Qty~{2}|PriceEach~{3}|AdjPrice~{4}|SMPrice~{5}", "Price Override", "---", 1, overridePrice, overridePrice, 0);
                Guid uniqueguid_po = Guid.NewGuid();
                if (!pricing_dictionary.ContainsKey(uniqueguid_po)) pricing_dictionary.Add(uniqueguid_po, pricing_table_line_po);
            }

            #endregion Pricing Override

            #region Powdercoat Surcharge, Custom Color Surcharge (playtuff)

            double powdercoatPrice = 0;
            // POWDERCOAT CHECK
            if (dt.DT_Counts.Powdercoat_Colors > 4)
            {
                powdercoatPrice = Utilities.Utilities.GetPriceForPart(dt.MainWindow, "SC_Powdercoat");
            }

            // PLAYTUFF CHECK
            double playTuffPrice = 0;

            if (dt.DT_Counts.PlayTuff_Colors > 2)
            {
                playTuffPrice = Utilities.Utilities.GetPriceForPart(dt.MainWindow, "SC_PlayTuff");
            }
            retailPrice += (powdercoatPrice + playTuffPrice);

            // Both surcharge lines are always recorded, with a price of 0 when their threshold is
            // not met.
            string pricing_table_line_pc = string.Format("{0}|PN~{1}|Qty~{2}|PriceEach~{3}|AdjPrice~{4}|SMPrice~{5}", "Powdercoat Surcharge", "SC_Powdercoat", 1, powdercoatPrice, powdercoatPrice, 0);
            Guid uniqueguid_pc = Guid.NewGuid();
            if (!pricing_dictionary.ContainsKey(uniqueguid_pc)) pricing_dictionary.Add(uniqueguid_pc, pricing_table_line_pc);

            string pricing_table_line_pt = string.Format("{0}|PN~{1}|Qty~{2}|PriceEach~{3}|AdjPrice~{4}|SMPrice~{5}", "PlayTuff Surcharge", "SC_PlayTuff", 1, playTuffPrice, playTuffPrice, 0);
            Guid uniqueguid_pt = Guid.NewGuid();
            if (!pricing_dictionary.ContainsKey(uniqueguid_pt)) pricing_dictionary.Add(uniqueguid_pt, pricing_table_line_pt);

            #endregion Powdercoat Surcharge, Custom Color Surcharge (playtuff)

            #region KCD Schedule

            // Add all the system components to the BOM
            List<Component2D> compTableEquipment = dt.DesignTabComponentList.Values.ToList();

            int indexbom = 1;
            // Each component adds its unit price times (Qty + QtyOverride), plus any surface-mount
            // footing cost.
            foreach (Component2D a in compTableEquipment)
            {
                StackPanel spContainer = new StackPanel() { Orientation = System.Windows.Controls.Orientation.Horizontal };
                string description = ComponentDataDictionary.Instance[a.FileName].Name;
                string FileName = a.FileName;
                string DesignHeight = a.DesignHeight.ToString();
                string Revision = a.Revision;
                string Qty = a.Qty.ToString();
                double price = Utilities.Utilities.GetPriceForPart(dt.MainWindow, a.PartNumber);

                var SMPartsList = new List<PartsTableExt>();
                double SMPrice = 0;

                // Footing-point costs count only for components set to surface mount that have at
                // least one footing point.
                if (a.ActiveMount == ActiveMountEnum.SURFACE_MOUNT)
                {
                    if(a.FootingPoints.Count() > 0)
                    {
                        foreach (FootingPoint fp in a.FootingPoints)
                        {
                            FootingPoint fq = fp;

                            // In a family containing "POSTS", only files whose name contains "-SM"
                            // contribute footing parts, and all other posts are skipped.
                            // Components outside the posts family contribute every footing point.
                            // The Family check ignores case, but the FileName check does not.
                            if(a.Family.ToUpper().Contains("POSTS") && a.FileName.Contains("-SM"))
                            {
                                // if the part is a post and is the SM vertical post - 
                                double SMQty = fq.Qty * Convert.ToInt32(a.Qty);
                                double SMUnitPrice = Utilities.Utilities.GetPriceForPartNumber(dt.MainWindow, fp.SM_PartNumber, dt.SystemType); // new part lookup

                                PartsTableExt partsbomitem = new PartsTableExt()
                                {
                                    PartNumber = fp.SM_PartNumber,
                                    Price = SMUnitPrice,
                                    Qty = SMQty
                                };

                                // A part is left out of both the SM price and the parts list when
                                // its part number is "NONE" or when its lookup returns 99999.
                                if (fp.SM_PartNumber.ToUpper() != "NONE" && SMUnitPrice != 99999)
                                {
                                    SMPrice += SMUnitPrice * Convert.ToDouble(fq.SM_Qty) * Convert.ToInt32(a.Qty);
                                    SMPartsList.Add(partsbomitem);
                                }
                            }
                            else if(!a.Family.ToUpper().Contains("POSTS")) // ignore "posts" that aren't the vertical post
                            {
                                // run a calc for all the other footpoints...
                                double SMQty = fq.Qty * Convert.ToInt32(a.Qty);
                                double SMUnitPrice = Utilities.Utilities.GetPriceForPartNumber(dt.MainWindow, fp.SM_PartNumber, dt.SystemType); // new part lookup

                                PartsTableExt partsbomitem = new PartsTableExt()
                                {
                                    PartNumber = fp.SM_PartNumber,
                                    Price = SMUnitPrice,
                                    Qty = SMQty
                                };

                                if (fp.SM_PartNumber.ToUpper() != "NONE" && SMUnitPrice != 99999)
                                {
                                    SMPrice += SMUnitPrice * Convert.ToDouble(fq.SM_Qty) * Convert.ToInt32(a.Qty);
                                    SMPartsList.Add(partsbomitem);
                                }
                            }
                        }

                        // Merges the footing parts across components by part number. The first
                        // PartsTableExt stored for a number is kept, and later duplicates add
                        // their Qty to that same object in place.
                        foreach (PartsTableExt p in SMPartsList)
                        {
                            if(p.PartNumber.ToUpper() != "NONE")
                            {
                                if (!kcdFootprintItems.ContainsKey(p.PartNumber))
                                    kcdFootprintItems.Add(p.PartNumber, p);
                                else
                                    kcdFootprintItems[p.PartNumber].Qty += p.Qty;
                            }
                        }            
                    }
                }

                // Writes each component's price and its surface-mount parts to the console as a
                // trace.
                Console.WriteLine($"{a.ComponentName} {price}");
                if (SMPartsList.Count > 0)
                {
                    Console.WriteLine($"Surface Mount Items:");
                    foreach (var item in SMPartsList)
                        Console.WriteLine($"{item.PartNumber} {item.Price}");
                }

                // The Qty field shows a.Qty, but AdjPrice uses Qty + QtyOverride. For example, a
                // price of 120 with Qty 2 and QtyOverride 1 gives AdjPrice 360. The line is keyed
                // by the component ID, so a repeated ID is not listed again, but it still adds to
                // retailPrice.
                string pricing_table_line = string.Format("{0}|PN~{1}|Qty~{2}|PriceEach~{3}|AdjPrice~{4}|SMPrice~{5}", description, a.PartNumber, a.Qty, price, price * (a.Qty + a.QtyOverride), SMPrice);
                if (!pricing_dictionary.ContainsKey(a.ID)) pricing_dictionary.Add(a.ID, pricing_table_line);
                retailPrice += (price * (a.Qty + a.QtyOverride));
                retailPrice += SMPrice;
                // SurfaceMountPrices keeps the surface-mount subtotal on its own. The same amount
                // is already included in retailPrice.
                SurfaceMountPrices += SMPrice;

                indexbom++;
            }

            #endregion KCD Schedule

            string displayCollarPrice = StringUtilities.FormatCurrency(myCollarPrice);
            // add DTD_HW2
            string displayDTDHW2 = StringUtilities.FormatCurrency(myDTD);
            // add DTD_HW3
            string displayDTDHW3 = StringUtilities.FormatCurrency(myDTD_HW3);
            // add ETE_HW
            string displayETEHW = StringUtilities.FormatCurrency(myETEHW);
            // add Extra Hardware
            string displayEHW = StringUtilities.FormatCurrency(myEH);
            // add Override price
            string displayOverride = StringUtilities.FormatCurrency(overridePrice);
            // add Powdercoat Surcharge

            string displayPowdercoat = StringUtilities.FormatCurrency(powdercoatPrice);
            // add Custom Color Surcharge

            string displayPlayTuff = StringUtilities.FormatCurrency(playTuffPrice);

            // add total SurfaceMount_Prices
            string displaySM = StringUtilities.FormatCurrency(SurfaceMountPrices);

            // total summary table
            string displayPrice = string.Format("{0}", StringUtilities.FormatCurrency(retailPrice + overridePrice));

            string docName = string.Format("BOM - {0}", structureDescription);
            // The stored price is retailPrice plus overridePrice. For example, 1000 with an
            // override of -100 is formatted as 900.
            dt.DT_Counts.CurrentRetailPrice = displayPrice;
            dt.DT_Counts.BOM = compTableEquipment;
            // Stores the breakdown in the format that StructureImage_MouseDown parses.
            dt.DT_Counts.LineByLinePricing = pricing_dictionary;

            return dt.DT_Counts;

        }

        // price lookup
        public double GetPriceTableValueForPartNumber(string partnumber)
        {
            // Missing part numbers return 99999, the same value that the surface-mount checks
            // treat as having no price.
            if (ComponentPricing.ComponentPrices.ContainsKey(partnumber))
                return ComponentPricing.ComponentPrices[partnumber];
            else
                return 99999;
        }

        /// <summary>
        /// Serialises the element to text, gzips its UTF-8 bytes into memory, and returns them as
        /// Base64 so the result can be stored as a string.
        /// </summary>
        private string CompressXElement(XElement elem)
        {
            string xmlAsString = elem.ToString();
            byte[] compressedBytes;
            using (var compressedStream = new MemoryStream())
            {
                using (var compressorStream = new GZipStream(compressedStream, CompressionMode.Compress))
                {
                    // The source stream is disposed once its bytes are copied into the compressor.
                    // The compressor itself must then close before the result is read.
                    using (var uncompressedStream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(xmlAsString)))
                    {
                        uncompressedStream.CopyTo(compressorStream);
                    }
                }
                // call compressedStream.ToArray() after the enclosing GZipStream has closed and flushed its buffer to compressedStream
                compressedBytes = compressedStream.ToArray();
            }

            // Bytes become Base64 text, so DecompressString gets the same bytes back.
            return Convert.ToBase64String(compressedBytes);
        }

        // decompress string

        private string DecompressString(string inputString)
        {
            byte[] output;
            // Reverses CompressXElement's Base64 conversion to recover the gzip bytes before
            // decompressing.
            byte[] input = Convert.FromBase64String(inputString);

            // inputStream has no using block of its own. Disposing the GZipStream below closes it,
            // because the GZipStream was created without leaveOpen.
            Stream inputStream = new MemoryStream(input);
            GZipStream decompressionStream = new GZipStream(inputStream, CompressionMode.Decompress);

            using (var outputStream = new MemoryStream())
            {
                // The whole gzip payload is inflated into memory. Input that is not valid gzip
                // raises an InvalidDataException here, and input that is not valid Base64 fails
                // earlier, in FromBase64String.
                using (decompressionStream)
                    decompressionStream.CopyTo(outputStream);

                output = outputStream.ToArray();
            }

            // The decompressed bytes are UTF-8 from CompressXElement, so they are decoded as UTF-8.
            return System.Text.Encoding.UTF8.GetString(output);
        }

        #region Attachment Routines

        /// <summary>
        /// The button's Tag is the Border that shows the tab, and that Border's Tag is the
        /// DesignTabData. All three casts must succeed before anything happens.
        /// </summary>
        private void DeleteDesignTabBtn_Click(object sender, RoutedEventArgs e)

        {
            if (sender is Button && (sender as Button).Tag is Border && ((sender as Button).Tag as Border).Tag is DesignTabData)
            {
                Button button = sender as Button;
                Border b = button.Tag as Border;
                DesignTabData info = b.Tag as DesignTabData;

                string message = string.Format("Remove DesignTab {0}?", info.StructureNumber);
                MessageBoxResult result = System.Windows.MessageBox.Show(message, "Remove DesignTab", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    // The dictionary key is built as "StructureName|StructureNumber". Only an
                    // entry stored under exactly that key is removed.
                    string documentName = string.Format("{0}|{1}", info.StructureName, info.StructureNumber);

                    if (_DesignTabDictionary.ContainsKey(documentName)) _DesignTabDictionary.Remove(documentName);

                    DesignTabImagesWp.Children.Remove(b);

                    // Hides the KCD area once the last design tab border is gone.
                    if (DesignTabImagesWp.Children.Count == 0) KCDContentControl.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Appends a horizontal pair of borderless text boxes: a 105-wide bold label and an 80-wide
        /// value. The label ignores the mouse entirely, while the value is read-only but can still
        /// be selected and copied.
        /// </summary>
        private void CreateStructureDataHStack(StackPanel destinationStack, Thickness margin, string fieldName, string fieldValue)
        {
            StackPanel sp = new StackPanel() { Orientation = System.Windows.Controls.Orientation.Horizontal, Margin = margin };

            TextBox fieldNameTextBox = new TextBox()
            {
                Text = fieldName,
                Width = 105.0,
                Height = 26.0,
                FontWeight = FontWeights.DemiBold,
                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left,
                VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                Padding = new Thickness(3, 3, 0, 0),
                BorderThickness = new Thickness(0),
                Background = System.Windows.Media.Brushes.Transparent,
                IsHitTestVisible = false,
                IsTabStop = false
            };
            sp.Children.Add(fieldNameTextBox);

            TextBox fieldValueTextBox = new TextBox()
            {
                Text = fieldValue,
                Width = 80.0,
                Height = 26.0,
                FontWeight = FontWeights.Normal,
                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left,
                VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                Padding = new Thickness(3, 3, 0, 0),
                BorderThickness = new Thickness(0),
                Background = System.Windows.Media.Brushes.Transparent,
                IsReadOnly = true,
                IsTabStop = false
            };
            sp.Children.Add(fieldValueTextBox);

            destinationStack.Children.Add(sp);
        }

        /// <summary>
        /// Resets both attachment collections, the list view, the structure index and the design
        /// tab images together, so none of them keeps entries the others have dropped.
        /// </summary>
        private void ClearAttachments()
        {
            AttachedFiles.Clear();
            AttachedByteArrays.Clear();
            AttachmentListView.Items.Clear();
            KCDStructureIndex.Clear();
            DesignTabImagesWp.Children.Clear();
            // The size is zeroed before the display is updated, so the shown total reads 0.
            _TotalAttachmentSize = 0;
            UpdateTotalAttachmentSizeTb(_TotalAttachmentSize);
        }

        private void ClearAllAttachmentsBtn_Click(object sender, RoutedEventArgs e)
        {
            string message = string.Format("Are you sure you want to clear all attachments?");
            MessageBoxResult result = System.Windows.MessageBox.Show(message, "Clear Attachments", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                ClearAttachments();
            }
        }

        #endregion Attachment Routines

        #region Routines

        private void PopulateObjectLists()
        {
            // Groups the form's controls into lists that other routines loop over.
            // PopulateComboBoxes reads _ComboBoxes and _NoKCDComboBoxes from here.
            _ProjectInfoTextBoxes = new List<TextBox>() { ProjectNameTb, ProjectNumberTb, BidSubmissionDateTb, UZ_WidthTb, UZ_LengthTb, BidSubmissionDateTb, RetailBudgetTb, GraphicsNotesTb, GeneralNotesTb };
            _NoKCDTextBoxes = new List<TextBox>() { NotesTb, S1StructureBudgetTb, S1UZ_WidthTb, S1UZ_LengthTb, NotesTb, FreestandingItemsTb, SwingItemsTb, OtherItemsTb };
            _ConsultantInfoTextBoxes = new List<TextBox>() { SalesResponsibleFirstNameTb, SalesResponsibleLastNameTb };
            _ShippingInfoTextBoxes = new List<TextBox>() { DeliveryLocationNameTb, DeliveryAddressLine1Tb, DeliveryAddressLine2Tb, DeliveryCityTb, DeliveryStateTb, DeliveryZipTb, DeliveryCountryTb };
            _InstallInfoTextBoxes = new List<TextBox>() { InstallLocationNameTb, InstallAddressLine1Tb, InstallAddressLine2Tb, InstallCityTb, InstallStateTb, InstallZipTb, InstallCountryTb };
            _ComboBoxes = new List<ComboBox>() { ProjectStandardCb, ProjectAgeRangeCb, ProjectTypeCb, OptionCb, PhaseCb, RequestTypeCb, PurchaseContractCb, GraphicsTypeCb, PerimeterCb, GraphicsFormatCb };
            _NoKCDComboBoxes = new List<ComboBox>() { S1SystemTypeCb, S1InstallTypeCb, S1PostMaterialCb, S1AgeRangeCb, S1SurfacingTypeCb, S1SurfacingDepthCb, ColorSchemeCb, StructureNumCb };
            _NoKCDCheckBoxes = new List<CheckBox>() { FreestandingChkb, SwingsChkb, OtherChkb };
        }

        /// <summary>
        /// Each combo box is matched on its control Name. A box with no matching case, such as
        /// OptionCb or PhaseCb, is left as it is, and renaming a control in the markup stops it
        /// from being filled.
        /// </summary>
        private void PopulateComboBoxes()
        {
            PopulateCbDistributors(false, Distributor);

            foreach (ComboBox c in _ComboBoxes)
            {
                switch (c.Name)
                {
                    case "ProjectStandardCb":
                        GetComboBoxItemsFromDatabase("ProjectStandard", c);
                        break;
                    case "ProjectAgeRangeCb":
                        GetComboBoxItemsFromDatabase("AgeRange", c);
                        break;
                    case "ProjectTypeCb":
                        GetComboBoxItemsFromDatabase("ProjectType", c);
                        break;
                    case "RequestTypeCb":
                        GetComboBoxItemsFromDatabase("ProposalRequestType", c);
                        break;
                    case "PurchaseContractCb":
                        GetComboBoxItemsFromDatabase("ContractType", c);
                        break;
                    case "GraphicsTypeCb":
                        GetComboBoxItemsFromDatabase("PosterType", c);
                        break;
                    case "PerimeterCb":
                        GetComboBoxItemsFromDatabase("PerimeterType", c);
                        break;
                    case "GraphicsFormatCb":
                        GetComboBoxItemsFromDatabase("PosterFormat", c);
                        break;
                }
            }
            foreach (ComboBox c in _NoKCDComboBoxes)
            {
                switch (c.Name)
                {
                    // Fills one item per color scheme name, after clearing any existing items so
                    // that repeated calls do not duplicate entries.
                    case "ColorSchemeCb":
                        c.Items.Clear();
                        foreach (string colorScheme in ColorManager.Instance.ColorSchemeDictionary.Keys)
                        {
                            ComboBoxItem cbItem = new ComboBoxItem() { Content = colorScheme };
                            c.Items.Add(cbItem);
                        }
                        break;

                    case "StructureNumCb":
                        c.Items.Clear();
                        // The loop includes its limit, so it adds "0" through "20", which is 21
                        // items, and then selects "0".
                        int limit = 20;
                        int i = 0;
                        while (i <= limit)
                        {
                            ComboBoxItem cbItem = new ComboBoxItem() { Content = string.Format("{0}", i) };
                            c.Items.Add(cbItem);
                            i++;
                        }
                        c.SelectedIndex = 0;
                        break;

                    case "S1SystemTypeCb":
                        GetComboBoxItemsFromDatabase("SystemType", c);
                        break;
                    case "S1AgeRangeCb":
                        GetComboBoxItemsFromDatabase("AgeRange", c);
                        break;
                    case "S1InstallTypeCb":
                        GetComboBoxItemsFromDatabase("InstallType", c);
                        break;
                    case "S1PostMaterialCb":
                        GetComboBoxItemsFromDatabase("PostMaterial", c);
                        break;
                    case "S1SurfacingTypeCb":
                        GetComboBoxItemsFromDatabase("SurfacingType", c);
                        break;
                    case "S1SurfacingDepthCb":
                        GetComboBoxItemsFromDatabase("SurfacingDepth", c);
                        break;
                }
            }
        }

        #endregion Routines
    }
}
