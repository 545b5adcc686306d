/*
 * Prices a design tab's structure and supports the proposal request form around it.
 * GetDesignTabCounts turns a tab's hardware counts, surcharges, pricing overrides and component
 * list into pipe-delimited price lines and a formatted retail total, which it stores back on the
 * tab's counts object. StructureImage_MouseDown parses lines in that same format into a
 * tab-separated table on the clipboard. CompressXElement and DecompressString turn XML into Base64
 * GZip text and back. The remaining methods build, fill, reset and delete the form's controls.
 * PopulateObjectLists must run before PopulateComboBoxes or ClearDesignServices, because both loop
 * over the control lists it creates.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using PurchaseManager.Utilities;

using PlayDesignerData.COLOR;
using PurchaseManager.DataStructures;
using System.Text;
using PdfSharp.Pdf;
using System.Data;
using Newtonsoft.Json;
using PdfSharp.Pdf.IO;
using MySql.Data.MySqlClient;
using System.Windows.Documents;
using PlayDesignerData;
using Newtonsoft.Json.Linq;
using System.IO.Packaging;
using MailKit.Net.Smtp;
using MailKit.Security;
using MimeKit;

namespace PurchaseManager.UI.Forms
{
    /// <summary>
    /// Interaction logic for DesignServicesForm1.xaml
    /// </summary>
    public partial class DesignServicesForm1 : Window
    {
        /// <summary>
        /// Copies a structure's price lines to the clipboard as a table with a header row. The
        /// clicked Image must carry a Guid-to-string dictionary in its Tag; otherwise nothing
        /// happens.
        /// </summary>
        private void StructureImage_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is Image && (sender as Image).Tag is Dictionary<Guid, string>)
            {
                // Each value must use the "Name|PN~x|Qty~x|PriceEach~x|AdjPrice~x|SMPrice~x"
                // layout that GetDesignTabCounts writes. A value with fewer than six '|' fields,
                // or a field without '~', throws an index error. A '|' inside the name shifts
                // every later column.
                Dictionary<Guid, string> dictionaryPriceLines = (sender as Image).Tag as Dictionary<Guid, string>;
                
                String clipboard = String.Format("ComponentName\tPartNumber\tQty\tPriceEach\tAdjPrice\tSMPrice\n");

                // Rows come out in the dictionary's enumeration order, which is not sorted by name
                // or part number.
                foreach (var value in dictionaryPriceLines.Values)
                {
                    // Field 0 is the display name. Fields 1 to 5 are "Label~Value" pairs, and only
                    // the text after the first '~' is kept. For example, "DTD
                    // HW2|PN~HS-1100-2|Qty~3|PriceEach~12.5|AdjPrice~37.5|SMPrice~0" becomes the
                    // row "DTD HW2, HS-1100-2, 3, 12.5, 37.5, 0" with tabs between the cells.
                    var valuesplit = value.Split('|').ToList();

                    String name = valuesplit[0].ToString();
                    var pnField = valuesplit[1].Split('~').ToList();
                    var qtyField = valuesplit[2].Split('~').ToList();
                    var payachField = valuesplit[3].Split('~').ToList();
                    var adjField = valuesplit[4].Split('~').ToList();
                    var smtField = valuesplit[5].Split('~').ToList();

                    clipboard += String.Format("{0}\t{1}\t{2}\t{3}\t{4}\t{5}\n", name, pnField[1], qtyField[1], payachField[1], adjField[1], smtField[1]);
                }

                Clipboard.SetData(DataFormats.Text, clipboard);

                PurchaseManager.Utilities.Speech.Say("Data copied to clipboard", 1);
            }
        }

        /// <summary>
        /// Builds the line-by-line pricing and retail total for one design tab. The results are
        /// written into dt.DT_Counts, and the method returns that same object, so the caller and
        /// the tab share one instance. dt.Tag must not be null, because it is turned into the
        /// structure number.
        /// </summary>
        public DesignTabDataCounts GetDesignTabCounts(DesignTabInformation dt)
        {
            String structureNumber = dt.Tag.ToString();

            // The pricing helpers below are all called with dt.MainWindow, so it has to be set
            // before any lookup.
            dt.MainWindow = _MainWindow;

            double total = 0;
            double subtotal = 0;
            Dictionary<String, PartsTableExt> dictionary = new Dictionary<String, PartsTableExt>();
            Dictionary<Guid, String> designTabPriceLines = new Dictionary<Guid, String>();

            // The part price table is loaded on first use only. Every later GetPriceForPart call
            // depends on it being filled.
            if(_MainWindow.PD_Pricing.Count == 0)
            {
                Utilities.Utilities.GetPDPricing(_MainWindow);
            }

            // Adding Collars
            double collarpriceminus = 44;

            // Both collar prices are looked up whatever the system type is. The R35 price is also
            // needed for the separate CollarCountR35 line further down.
            double collarPrice = Utilities.Utilities.GetPriceForPart(dt.MainWindow, "HS-1004-R35");
            double collarPriceMinus = Utilities.Utilities.GetPriceForPart(dt.MainWindow, "HS-1004-R");

            // The collar price is chosen from dt.SystemType. Types R5 and RH5 use the HS-1004-R
            // price, and R35 and RH3 use the HS-1004-R35 price. Any other type keeps the default
            // of 44 per collar and gets no collar line, although the collars are still added to
            // the total. For example, an RV5 tab with 3 collars adds 132 to the total and no line.
            if(dt.SystemType == "R5" || dt.SystemType == "RH5")
            {
                collarpriceminus = collarPriceMinus;
                String rMinusCollarLine = String.Format("{0}|PN~{1}|Qty~{2}|PriceEach~{3}|AdjPrice~{4}|SMPrice~{5}", "Collar R5", "HS-1004-R", dt.DT_Counts.CollarCount, collarpriceminus, collarpriceminus * dt.DT_Counts.CollarCount, 0);
                Guid rMinusCollarLineID = Guid.NewGuid();
                // Each line gets a fresh Guid key, so two lines with the same name and part number
                // are both kept.
                if (!designTabPriceLines.ContainsKey(rMinusCollarLineID)) designTabPriceLines.Add(rMinusCollarLineID, rMinusCollarLine);

            }
            else if(dt.SystemType == "R35" || dt.SystemType == "RH3")
            {
                collarpriceminus = collarPrice;
                String r35CollarLine = String.Format("{0}|PN~{1}|Qty~{2}|PriceEach~{3}|AdjPrice~{4}|SMPrice~{5}", "Collar R35", "HS-1004-R35", dt.DT_Counts.CollarCount, collarpriceminus, collarpriceminus * dt.DT_Counts.CollarCount, 0);
                Guid r35CollarLineID = Guid.NewGuid();
                if (!designTabPriceLines.ContainsKey(r35CollarLineID)) designTabPriceLines.Add(r35CollarLineID, r35CollarLine);

            }
            // The collar total is computed after the branch, so it uses whichever per-collar price
            // the branch left in collarpriceminus.
            double collarTotal = collarpriceminus * dt.DT_Counts.CollarCount;

            // R35 collars counted separately are always priced at the R35 part price and listed on
            // their own line, whatever the tab's system type is.
            if(dt.DT_Counts.CollarCountR35 > 0)
            {
                collarTotal += collarPrice * dt.DT_Counts.CollarCountR35;
                String r35CollarLine = String.Format("{0}|PN~{1}|Qty~{2}|PriceEach~{3}|AdjPrice~{4}|SMPrice~{5}", "Collar R35", "HS-1004-R35", dt.DT_Counts.CollarCountR35, collarPrice, collarPrice * dt.DT_Counts.CollarCountR35, 0);
                Guid r35CollarLineID = Guid.NewGuid();
                if (!designTabPriceLines.ContainsKey(r35CollarLineID)) designTabPriceLines.Add(r35CollarLineID, r35CollarLine);
            }

            total += collarTotal;

            // Adding DTD_HW2
            double dtDHW2Price = Utilities.Utilities.GetPriceForPart(dt.MainWindow, "HS-1100-2");
            // These formatted currency strings are built but never read; only the numeric products
            // feed the total and the price line.
            String dtD_HW2PriceString = StringUtilities.FormatCurrency(dtDHW2Price, false);
            String subtotalDTDHV2 = StringUtilities.FormatCurrency(dtDHW2Price * (double)dt.DT_Counts.DTD_HW2_Count, false);
            double dtDHW2 = dtDHW2Price * dt.DT_Counts.DTD_HW2_Count;
            total += dtDHW2;
            String dtD_HW2Line = String.Format("{0}|PN~{1}|Qty~{2}|PriceEach~{3}|AdjPrice~{4}|SMPrice~{5}", "DTD HW2", "HS-1100-2", dt.DT_Counts.DTD_HW2_Count, dtDHW2Price, dtDHW2Price * dt.DT_Counts.DTD_HW2_Count, 0);
            Guid dtD_HW2LineID = Guid.NewGuid();
            if(!designTabPriceLines.ContainsKey(dtD_HW2LineID)) designTabPriceLines.Add(dtD_HW2LineID, dtD_HW2Line);

            // DTD_HW3
            double dtDHW3Price = Utilities.Utilities.GetPriceForPart(dt.MainWindow, "HS-1100-3");
            String dtD_HW3PriceString = StringUtilities.FormatCurrency(dtDHW3Price, false);
            String subtotalDTDHV3 = StringUtilities.FormatCurrency(dtDHW3Price * (double)dt.DT_Counts.DTD_HW3_Count, false);
            double dtDDHW3 = dtDHW3Price * dt.DT_Counts.DTD_HW3_Count;
            total += dtDDHW3;
            String dtD_HW3Line = String.Format("{0}|PN~{1}|Qty~{2}|PriceEach~{3}|AdjPrice~{4}|SMPrice~{5}", "DTD HW3", "HS-1100-3", dt.DT_Counts.DTD_HW3_Count, dtDHW3Price, dtDHW3Price * dt.DT_Counts.DTD_HW3_Count, 0);
            Guid dtD_HW3LineID = Guid.NewGuid();
            if (!designTabPriceLines.ContainsKey(dtD_HW3LineID)) designTabPriceLines.Add(dtD_HW3LineID, dtD_HW3Line);

            // ETE_HW
            double ETE_HWPrice = Utilities.Utilities.GetPriceForPart(dt.MainWindow, "1236-H2");
            String ETE_HWPriceString = StringUtilities.FormatCurrency(ETE_HWPrice, false);
            String subtotalETEHV = StringUtilities.FormatCurrency(ETE_HWPrice * (double)dt.DT_Counts.ETE_HW_Count, false);
            double dtDETE_HW = ETE_HWPrice * dt.DT_Counts.ETE_HW_Count;
            total += dtDETE_HW;
            // The line lists "ETE_HW" in its part-number field, even though the price comes from
            // part "1236-H2".
            String ETE_HWLine = String.Format("{0}|PN~{1}|Qty~{2}|PriceEach~{3}|AdjPrice~{4}|SMPrice~{5}", "ErectorRock Hardware", "ETE_HW", dt.DT_Counts.ETE_HW_Count, ETE_HWPrice, ETE_HWPrice * dt.DT_Counts.ETE_HW_Count, 0);
            Guid ETE_HWLineID = Guid.NewGuid();
            if (!designTabPriceLines.ContainsKey(ETE_HWLineID)) designTabPriceLines.Add(ETE_HWLineID, ETE_HWLine);

            // EHW
            double EHWprice = 99999;
            string EHWstring = "HS-1007-R5";

            if(dt.DT_Counts.SystemType == "R5")
            {
                EHWstring = "HS-1007-R5";
                EHWprice = Utilities.Utilities.GetPriceForPart(dt.MainWindow, EHWstring);
            }  
            else if(dt.DT_Counts.SystemType == "R35")
            {
                EHWstring = "HS-1007-R35";
                EHWprice = Utilities.Utilities.GetPriceForPart(dt.MainWindow, EHWstring);
            }          
            else if (dt.DT_Counts.SystemType == "RH3" || dt.DT_Counts.SystemType == "RH5")
            {
                EHWstring = "HS-1007-RH";
                EHWprice = Utilities.Utilities.GetPriceForPart(dt.MainWindow, EHWstring);
            }
            else if (dt.DT_Counts.SystemType == "RV5")
            {
                EHWstring = "HS-1007-RV";
                EHWprice = Utilities.Utilities.GetPriceForPart(dt.MainWindow, EHWstring);
            }

            String EHWPriceString = StringUtilities.FormatCurrency(EHWprice, false);
            String subtotalEHW = StringUtilities.FormatCurrency(EHWprice * dt.DT_Counts.EHW, false);
            double dtDEHW = EHWprice * dt.DT_Counts.EHW;
            total += dtDEHW;
            String EHWLine = String.Format("{0}|PN~{1}|Qty~{2}|PriceEach~{3}|AdjPrice~{4}|SMPrice~{5}", "Extra Hardware", EHWstring, dt.DT_Counts.EHW, EHWprice, EHWprice * dt.DT_Counts.EHW, 0);
            Guid EHWLineID = Guid.NewGuid();
            if (!designTabPriceLines.ContainsKey(EHWLineID)) designTabPriceLines.Add(EHWLineID, EHWLine);

            // PricingOverrideSum

            double incidrentalforItems = 0;
            // The override amount is the sum of every PricingOverride.Override; a single override
            // simply contributes its own value. It is listed as a line with quantity 1, but it is
            // not added to total here. It is added only when the final total string is formatted.
            if (dt.DT_Counts.PricingOverrides.Count >0)
            {
                incidrentalforItems = dt.DT_Counts.PricingOverrides.First().Override;
                if(dt.DT_Counts.PricingOverrides.Count > 1)
                {
                    // Sum it
                    incidrentalforItems = 0;
                    foreach(PricingOverride po in dt.DT_Counts.PricingOverrides)
                    {
                        incidrentalforItems += po.Override;
                    }
                }
                String pricingOverrideString = StringUtilities.ConvertToCurrencyText(incidrentalforItems);
                String pricingOverrideLine = String.Format("{0}|PN~{1}|Qty~{2}|PriceEach~{3}|AdjPrice~{4}|SMPrice~{5}", "Price Override", "---", 1, incidrentalforItems, incidrentalforItems, 0);
                Guid pricingOverrideLineID = Guid.NewGuid();
                if (!designTabPriceLines.ContainsKey(pricingOverrideLineID)) designTabPriceLines.Add(pricingOverrideLineID, pricingOverrideLine);
            }

            // PowderCoat
            double powderCoatSurcharge = 0;
            // Each surcharge is a flat charge taken once for the tab. The powder coat charge
            // applies above 4 powder coat colours, and the PlayTuff charge above 2 PlayTuff
            // colours.
            if (dt.DT_Counts.Powdercoat_Colors > 4)
            {
                powderCoatSurcharge = PurchaseManager.Utilities.Utilities.GetPriceForPart(dt.MainWindow, "SC_Powdercoat");
            }
            // PlayTuff
            double playTuffSurcharge = 0;
            if (dt.DT_Counts.PlayTuff_Colors > 2)
            {
                playTuffSurcharge = PurchaseManager.Utilities.Utilities.GetPriceForPart(dt.MainWindow, "SC_PlayTuff");
            }

            total += (powderCoatSurcharge + playTuffSurcharge);
            // Both surcharge lines are added every time, with a price of 0 when their colour
            // threshold is not exceeded.
            String powderCoatString = String.Format("{0}|PN~{1}|Qty~{2}|PriceEach~{3}|AdjPrice~{4}|SMPrice~{5}", "Powdercoat Surcharge", "SC_Powdercoat", 1, powderCoatSurcharge, powderCoatSurcharge, 0);
            Guid powderCoatStringID = Guid.NewGuid();
            if (!designTabPriceLines.ContainsKey(powderCoatStringID)) designTabPriceLines.Add(powderCoatStringID, powderCoatString);

            String playTuffString = String.Format("{0}|PN~{1}|Qty~{2}|PriceEach~{3}|AdjPrice~{4}|SMPrice~{5}", "PlayTuff Surcharge", "SC_PlayTuff", 1, playTuffSurcharge, playTuffSurcharge, 0);
            Guid playTuffStringID = Guid.NewGuid();
            if (!designTabPriceLines.ContainsKey(playTuffStringID)) designTabPriceLines.Add(playTuffStringID, playTuffString);

            // The component list is captured once; the same list is priced below and stored as the
            // tab's BOM at the end.
            List<Component2D> componentsForBOM = dt.DesignTabComponentList.Values.ToList();

            // BOM

            int zzCounter = 1;
            foreach(var xevent in componentsForBOM)
            {
                StackPanel desc = new StackPanel { Orientation = Orientation.Horizontal };

                // The display name comes from ComponentDataDictionary by file name, so every
                // component's FileName must have an entry there.
                string fieldName = ComponentDataDictionary.Instance[xevent.FileName].Name;

                string fileName = xevent.FileName;
                string designHeight = xevent.DesignHeight.ToString();
                string cadrev = xevent.Revision;
                string qty = xevent.Qty.ToString();

                // The base price is looked up by part number; surface-mount parts use a separate
                // lookup below that also takes the system type.
                double priceEach = PurchaseManager.Utilities.Utilities.GetPriceForPart(dt.MainWindow, xevent.PartNumber);

                List<PartsTableExt> surfaceMounts = new List<PartsTableExt>();
                double surfaceMountTotal = 0;
                // Surface-mount parts are priced only for components mounted as SURFACE_MOUNT that
                // have footing points.
                if ((xevent as Component2D).ActiveMount == ActiveMountEnum.SURFACE_MOUNT)
                {
                    // Surface-mount hardware is priced only for SURFACE_MOUNT components that have
                    // footing points.
                    if ((xevent as Component2D).FootingPoints.Count() > 0)
                    {
                        foreach (FootingPoint footingpoint in (xevent as Component2D).FootingPoints)
                        {
                            FootingPoint fp = footingpoint;

                            // Within the POSTS family, only files whose name contains "-SM" have
                            // their footing points priced. Components outside that family have
                            // every footing point priced.
                            if ((xevent as Component2D).Family.ToUpper().Contains("POSTS") && xevent.FileName.Contains("-SM"))
                            {
                                // The quantity recorded for the merged parts table is footing
                                // quantity times component quantity. The money total on the next
                                // lines uses SM_Qty instead.
                                double qtys = fp.Qty * Convert.ToInt32(xevent.Qty);

                                double priceEachLocal = PurchaseManager.Utilities.Utilities.GetPriceForPartNumber(dt.MainWindow, footingpoint.SM_PartNumber, dt.SystemType);

                                PartsTableExt pte = new PartsTableExt { PartNumber = footingpoint.SM_PartNumber, Price = priceEachLocal, Qty = qtys };

                                // A footing point is skipped when its part is "NONE" in any letter
                                // case or when its looked-up price is exactly 99999.
                                if (footingpoint.SM_PartNumber.ToUpper() != "NONE" && priceEachLocal != 99999)
                                {
                                    // Each kept footing point adds price × SM_Qty × component Qty.
                                    // For example, a price of 20 with SM_Qty 2 on a component with
                                    // Qty 3 adds 120.
                                    surfaceMountTotal += (priceEachLocal * Convert.ToDouble(fp.SM_Qty) * Convert.ToInt32(xevent.Qty));
                                    surfaceMounts.Add(pte);
                                }
                            }
                            else if (!(xevent as Component2D).Family.ToUpper().Contains("POSTS"))
                            {
                                double qtys = fp.Qty * Convert.ToInt32(xevent.Qty);

                                double priceEachLocal = PurchaseManager.Utilities.Utilities.GetPriceForPartNumber(dt.MainWindow, footingpoint.SM_PartNumber, dt.SystemType);

                                PartsTableExt pte = new PartsTableExt { PartNumber = footingpoint.SM_PartNumber, Price = priceEachLocal, Qty = qtys };

                                if (footingpoint.SM_PartNumber.ToUpper() != "NONE" && priceEachLocal != 99999)
                                {
                                    surfaceMountTotal += (priceEachLocal * Convert.ToDouble(fp.SM_Qty) * Convert.ToInt32(xevent.Qty));
                                    surfaceMounts.Add(pte);
                                }
                            }
                        }

                        // Surface-mount parts are merged by part number into a dictionary local to
                        // this method. A repeated part number adds its Qty to the first entry
                        // instead of adding a second one.
                        foreach (PartsTableExt part in surfaceMounts)
                        {
                            if (part.PartNumber.ToUpper() != "NONE")
                            {
                                if (!dictionary.ContainsKey(part.PartNumber)) dictionary.Add(part.PartNumber, part);
                                else dictionary[part.PartNumber].Qty += part.Qty;
                            }
                        }
                    }
                }
                Console.WriteLine(String.Format("{0} {1}", xevent.ComponentName, priceEach));

                if (surfaceMounts.Count > 0)
                {
                    Console.WriteLine(String.Format("Surface Mount Items:"));
                    foreach (PartsTableExt pte in surfaceMounts) Console.WriteLine(String.Format("{0} {1}", pte.PartNumber, pte.Price));
                }

                // AdjPrice counts the quantity override on top of the base quantity. For example,
                // priceEach 100 with Qty 2 and QtyOverride 1 gives 300. SMPrice holds this
                // component's surface-mount total.
                String thisline = String.Format("{0}|PN~{1}|Qty~{2}|PriceEach~{3}|AdjPrice~{4}|SMPrice~{5}", fieldName, xevent.PartNumber, xevent.Qty, priceEach, priceEach * (xevent.Qty + xevent.QtyOverride), surfaceMountTotal);
                // Component lines are keyed by the component's own ID. If two components share an
                // ID, only the first line is kept, but both are still added to the total below.
                if(!designTabPriceLines.ContainsKey(xevent.ID)) designTabPriceLines.Add(xevent.ID, thisline);
                total += priceEach * (xevent.Qty + xevent.QtyOverride);
                total += surfaceMountTotal;
                // subtotal collects only surface-mount amounts, not component or hardware prices.
                subtotal += surfaceMountTotal;
                zzCounter++;
            }

            String subtotalCollar = StringUtilities.FormatCurrency(collarTotal, false);
            String subtotalDTDHW2 = StringUtilities.FormatCurrency(dtDHW2, false);
            String subtotalDTDHW3 = StringUtilities.FormatCurrency(dtDDHW3, false);
            String subtotalDTDETE_HW = StringUtilities.FormatCurrency(dtDETE_HW, false);
            String subtotalEHWPrice = StringUtilities.FormatCurrency(dtDEHW, false);
            String incidentalTotal = StringUtilities.FormatCurrency(incidrentalforItems, false);
            String subtotalPCSurcharge = StringUtilities.FormatCurrency(powderCoatSurcharge, false);
            String subtotalPCPlaytuff = StringUtilities.FormatCurrency(playTuffSurcharge, false);
            String subtotalAfterSurcharge = StringUtilities.FormatCurrency(subtotal, false);
            // The stored retail price is the accumulated total plus the summed overrides. For
            // example, a total of 1000 with overrides of 25 and -10 is formatted from 1015.
            String totalString = String.Format("{0}", StringUtilities.FormatCurrency(total + incidrentalforItems, false));
            String priceTitle = String.Format("BOM - {0}", structureNumber);
            // These three assignments are the method's real output; the other formatted strings
            // above are not stored anywhere.
            dt.DT_Counts.CurrentRetailPrice = totalString;
            dt.DT_Counts.BOM = componentsForBOM;
            dt.DT_Counts.LineByLinePricing = designTabPriceLines;
            return dt.DT_Counts;
        }
        /// <summary>
        /// Looks the part number up in ComponentPricing.ComponentPrices and returns 99999 when the
        /// key is not present.
        /// </summary>
        public double GetPriceTableValueForPartNumber(string partnumber)
        {
            if (ComponentPricing.ComponentPrices.ContainsKey(partnumber)) return ComponentPricing.ComponentPrices[partnumber];

            return 99999;
        }
        /// <summary>
        /// GZip-compresses the element's XML text and returns the compressed bytes as a Base64
        /// string. DecompressString reverses this.
        /// </summary>
        private String CompressXElement(XElement elem)
        {
            // The XML text is encoded as UTF-8 before it is compressed.
            string elemString = elem.ToString();
            byte[] array;

            using (MemoryStream mStream = new MemoryStream())
            {
                using (GZipStream gStream = new GZipStream(mStream, CompressionMode.Compress))
                {
                    using (MemoryStream originalFileStream = new MemoryStream(Encoding.UTF8.GetBytes(elemString)))
                    {
                        originalFileStream.CopyTo(gStream);
                    }
                }

                // The array is read only after the GZip stream's using block has closed. Disposing
                // the GZip stream writes its final block and footer, so reading the buffer earlier
                // would give incomplete data.
                array = mStream.ToArray();
            }
            string message = Convert.ToBase64String(array);

            return message;
        }

        private String DecompressString(String inputString)
        {
            byte[] array;

            // The input is normally the Base64 text from CompressXElement. Text stored earlier in
            // the default encoding is still read back with that encoding.
            byte[] byteArray;
            try
            {
                // Text that is not valid Base64 makes FromBase64String throw a FormatException,
                // and the catch below uses the raw characters instead.
                byteArray = Convert.FromBase64String(inputString);
            }
            catch (FormatException)
            {
                byteArray = System.Text.Encoding.Default.GetBytes(inputString.ToCharArray(), 0, inputString.Length);
            }
            Stream stream = new MemoryStream(byteArray);
            // By default, the GZip stream closes the MemoryStream it wraps when it is disposed, so
            // the using block below releases both streams. Data that is not GZip makes CopyTo
            // throw.
            GZipStream gZipStream = new GZipStream(stream, CompressionMode.Decompress);

            using (var memory = new MemoryStream())
            {
                using (var gZip = gZipStream)
                {
                    gZip.CopyTo(memory);
                }
                array = memory.ToArray();
            }
            // The decompressed bytes are turned back into text with Encoding.Default.
            string message = System.Text.Encoding.Default.GetString(array);

            return message;
        }

        /// <summary>
        /// Removes one design tab after the user confirms. The button's Tag must hold the tab's
        /// Border, and that Border's Tag must hold its DesignTabData; otherwise the click does
        /// nothing.
        /// </summary>
        private void DeleteDesignTabBtn_Click(object sender, RoutedEventArgs e)
        {
            if(sender is Button && (sender as Button).Tag is Border && ((sender as Button).Tag as Border).Tag is DesignTabData )
            {
                Button senderButton = sender as Button;
                Border border = senderButton.Tag as Border;
                DesignTabData dtData = border.Tag as DesignTabData;

                // verify structure delete
                String structureDeleteVerifyString = $"Remove DesignTab {dtData.StructureNumber}?";
                MessageBoxResult mbr = MessageBox.Show(structureDeleteVerifyString, "Remove DesignTab", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if(mbr == MessageBoxResult.Yes)
                {
                    // The dictionary key is "StructureName|StructureNumber". If no entry has that
                    // key, only the visual tile is removed.
                    String key = String.Format("{0}|{1}", dtData.StructureName, dtData.StructureNumber);
                    if (_DesignTabDictionary.ContainsKey(key)) _DesignTabDictionary.Remove(key);
                    DesignTabImagesWp.Children.Remove(border);
                    // The KCD content area is hidden once the last tile is gone.
                    if (DesignTabImagesWp.Children.Count == 0) KCDContentControl.Visibility = Visibility.Collapsed;
                }

            }

        }


        /// <summary>
        /// Appends one row to destinationStack: a 105-wide caption box and an 80-wide value box,
        /// side by side. The caption is not hit-testable, so it cannot be clicked or selected. The
        /// value box is read-only but can still be selected and copied. Neither box is a tab stop.
        /// </summary>
        private void CreateStructureDataHStack(StackPanel destinationStack, Thickness margin, string fieldName, string fieldValue)
        {
            StackPanel descriptionStructure = new StackPanel { Orientation = Orientation.Horizontal, Margin = margin };
            TextBox StructureNameField = new TextBox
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
                IsTabStop = false
            };
            descriptionStructure.Children.Add(StructureNameField);


            TextBox StructureNameTextbox = new TextBox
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
                IsTabStop = false
            };

            descriptionStructure.Children.Add(StructureNameTextbox);
            destinationStack.Children.Add(descriptionStructure);
        }

        /// <summary>
        /// Resets every attachment store together: the files, their byte arrays, the list view, the
        /// KCD structure index and the design tab tiles. It then sets the size counter to 0 and
        /// refreshes its display. _DesignTabDictionary is not touched here; ClearDesignServices
        /// clears it separately.
        /// </summary>
        private void ClearAttachments()
        {
            AttachedFiles.Clear();
            AttachedByteArrays.Clear();
            AttachmentListView.Items.Clear();
            KCDStructureIndex.Clear();
            DesignTabImagesWp.Children.Clear();
            _TotalAttachmentSize = 0;
            UpdateTotalAttachmentSizeTb(_TotalAttachmentSize);
        }

        private void ClearAllAttachmentsBtn_Click(object sender, RoutedEventArgs e)
        {
            string confirmString = String.Format("Are you sure you want to clear all attachments?");
            MessageBoxResult mbr = MessageBox.Show(confirmString, "Clear Attachments", MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (mbr == MessageBoxResult.Yes)
            {
                ClearAttachments();
            }
        }

        /// <summary>
        /// Groups the form's controls into lists so that the populate and clear loops can walk
        /// them. Until this method runs, the list fields are not assigned by anything shown here,
        /// so PopulateComboBoxes and ClearDesignServices need it to run first.
        /// </summary>
        private void PopulateObjectLists()
        {
            _ProjectInfoTextBoxes = new List<TextBox>{ ProjectNameTb,
                                                       ProjectNumberTb,
                                                       BidSubmissionDateTb,
                                                       UZ_WidthTb,
                                                       UZ_LengthTb,
                                                       BidSubmissionDateTb,
                                                       RetailBudgetTb,
                                                       GraphicsNotesTb,
                                                       GeneralNotesTb
                                                     };
            _NoKCDTextBoxes = new List<TextBox>{ NotesTb,
                                                 S1StructureBudgetTb,
                                                 S1UZ_WidthTb,
                                                 S1UZ_LengthTb,
                                                 NotesTb,
                                                 FreestandingItemsTb,
                                                 SwingItemsTb,
                                                 OtherItemsTb
                                               };
            _ConsultantInfoTextBoxes = new List<TextBox>{ SalesResponsibleFirstNameTb,
                                                         SalesResponsibleLastNameTb
                                                        };
            _ShippingInfoTextBoxes = new List<TextBox>{ DeliveryLocationNameTb, 
                                                        DeliveryAddressLine1Tb, 
                                                        DeliveryAddressLine2Tb, 
                                                        DeliveryCityTb, 
                                                        DeliveryStateTb, 
                                                        DeliveryZipTb, 
                                                        DeliveryCountryTb 
                                                      };
            _InstallInfoTextBoxes = new List<TextBox>{ InstallLocationNameTb, 
                                                       InstallAddressLine1Tb, 
                                                       InstallAddressLine2Tb, 
                                                       InstallCityTb, 
                                                       InstallStateTb, 
                                                       InstallZipTb, 
                                                       InstallCountryTb 
                                                     };

            _ComboBoxes = new List<ComboBox>{ ProjectStandardCb, 
                                              ProjectAgeRangeCb,
                                              ProjectTypeCb, 
                                              OptionCb, 
                                              PhaseCb, 
                                              RequestTypeCb, 
                                              PurchaseContractCb, 
                                              GraphicsTypeCb, 
                                              PerimeterCb, 
                                              GraphicsFormatCb
                                            };

            _NoKCDComboBoxes = new List<ComboBox> { S1SystemTypeCb,
                                                    S1InstallTypeCb,
                                                    S1PostMaterialCb,
                                                    S1AgeRangeCb,
                                                    S1SurfacingTypeCb,
                                                    S1SurfacingDepthCb,
                                                    ColorSchemeCb,
                                                    StructureNumCb
                                                  };
            _NoKCDCheckBoxes = new List<CheckBox>{ FreestandingChkb,
                                                   SwingsChkb,
                                                   OtherChkb
                                                 };
        }
        /// <summary>
        /// Fills the combo boxes from the control lists built by PopulateObjectLists. Most are
        /// loaded from the database under a category name chosen by the control's Name. Renaming a
        /// control therefore stops it from being loaded. OptionCb and PhaseCb have no case here and
        /// are not filled.
        /// </summary>
        private void PopulateComboBoxes()
        {
            PopulateCbDistributors(false, Distributor);

            foreach (ComboBox cB in _ComboBoxes)
            {
                switch (cB.Name)
                {
                    case "ProjectStandardCb":
                        GetComboBoxItemsFromDatabase("ProjectStandard", cB);
                        break;
                    case "ProjectAgeRangeCb":
                        GetComboBoxItemsFromDatabase("AgeRange", cB);
                        break;
                    case "ProjectTypeCb":
                        GetComboBoxItemsFromDatabase("ProjectType", cB);
                        break;
                    case "RequestTypeCb":
                        GetComboBoxItemsFromDatabase("ProposalRequestType", cB);
                        break;
                    case "PurchaseContractCb":
                        GetComboBoxItemsFromDatabase("ContractType", cB);
                        break;
                    case "GraphicsTypeCb":
                        GetComboBoxItemsFromDatabase("PosterType", cB);
                        break;
                    case "PerimeterCb":
                        GetComboBoxItemsFromDatabase("PerimeterType", cB);
                        break;
                    case "GraphicsFormatCb":
                        GetComboBoxItemsFromDatabase("PosterFormat", cB);
                        break;
                }
            }

            foreach (ComboBox cB in _NoKCDComboBoxes)
            {
                switch (cB.Name)
                {
                    case "ColorSchemeCb":
                        cB.Items.Clear();
                        foreach(var key in ColorManager.Instance.ColorSchemeDictionary.Keys)
                        {
                            ComboBoxItem item = new ComboBoxItem { Content = key };
                            cB.Items.Add(item);
                        }
                        break;
                    case "StructureNumCb":
                        cB.Items.Clear();
                        int numberOfItems = 20;
                        int countItems = 0;
                        // The loop runs while countItems <= 20, so it adds the 21 items "0"
                        // through "20". Index 0, the item "0", is then selected.
                        while (countItems <= numberOfItems)
                        {
                            ComboBoxItem item = new ComboBoxItem { Content = $"{countItems}" };
                            cB.Items.Add(item);
                            countItems++;
                        }
                        cB.SelectedIndex = 0;
                        break;
                    case "S1SystemTypeCb":
                        GetComboBoxItemsFromDatabase("SystemType", cB);
                        break;
                    case "S1AgeRangeCb":
                        GetComboBoxItemsFromDatabase("AgeRange", cB);
                        break;
                    case "S1InstallTypeCb":
                        GetComboBoxItemsFromDatabase("InstallType", cB);
                        break;
                    case "S1PostMaterialCb":
                        GetComboBoxItemsFromDatabase("PostMaterial", cB);
                        break;
                    case "S1SurfacingTypeCb":
                        GetComboBoxItemsFromDatabase("SurfacingType", cB);
                        break;
                    case "S1SurfacingDepthCb":
                        GetComboBoxItemsFromDatabase("SurfacingDepth", cB);
                        break;
                }
            }
        }
        /// <summary>
        /// Returns the form to a blank proposal request. It clears validation, generated file data,
        /// every grouped text box, combo box and check box, the attachments and the design tabs. It
        /// then applies the default selections and issues a new proposal number.
        /// </summary>
        private void ClearDesignServices()
        {
            // reset validations to black
            ClearValidation();

            // clear auto generated file names
            _KCDCount = 0;
            _ClientLetter = null;
            _Underlay = null;
            _Custom3DViews = null;
            _GeneralOutput = null;
            _KCDByteArray = null;

            _ActiveTitle = "Proposal Request";

            foreach (TextBox tB in _ProjectInfoTextBoxes)
            {
                tB.Text = String.Empty;
            }

            foreach (TextBox tB in _NoKCDTextBoxes)
            {
                tB.Text = String.Empty;
            }

            foreach (TextBox tB in _ConsultantInfoTextBoxes)
            {
                tB.Text = String.Empty;
            }

            foreach (TextBox tB in _ShippingInfoTextBoxes)
            {
                tB.Text = String.Empty;
            }

            foreach (TextBox tB in _InstallInfoTextBoxes)
            {
                tB.Text = String.Empty;
            }

            // Every project combo box is cleared first, and OptionCb and PhaseCb are then set back
            // to their first item. Doing these two steps in the other order would leave both of
            // them blank.
            foreach (ComboBox cB in _ComboBoxes)
            {
                cB.SelectedIndex = -1;
            }

            OptionCb.SelectedIndex = 0;
            PhaseCb.SelectedIndex = 0;

            S1SurfacingTypeCb.SelectedIndex = -1;
            S1SurfacingDepthCb.SelectedIndex = -1;

            S1SurfacingDepthLbl.Visibility = Visibility.Hidden;
            S1SurfacingDepthCb.Visibility = Visibility.Hidden;

            // Among the structure combo boxes, only StructureNumCb is reset to its first item,
            // "0"; all the others are cleared.
            List<String> exceptions = new List<String> { "StructureNumCb" };           
            foreach (ComboBox cB in _NoKCDComboBoxes)
            {
                if (exceptions.Contains(cB.Name))
                    cB.SelectedIndex = 0;
                else
                    cB.SelectedIndex = -1;
            }

            foreach (CheckBox chkb in _NoKCDCheckBoxes)
            {
                chkb.IsChecked = false;
            }
            SameAsDeliveryAddressCb.IsChecked = false;

            ClearAttachments();

            _DesignTabDictionary.Clear();
            // Design tabs are cleared together with the save button being disabled, so the button
            // is not enabled with nothing to save.
            ToggleSaveDesignTabsBtn(false);

            DesignServicesCb.SelectedIndex = 0;  

            List<SliderSwitch> sliders = new List<SliderSwitch>
            { ACAD2DSwitch, PosterSwitch, SQFTSwitch, PlayAdvSwitch, FlyThruSwitch, ValueEngSwitch };

            foreach (SliderSwitch chkb in sliders)
            {
                chkb.IsChecked = false;
            }

            // ADA is the only switch turned back on; the six other sliders are turned off.
            ADASwitch.IsChecked = true;
            _xKCD = null;
            KCDContentControl.Visibility = Visibility.Collapsed;

            // generate proposal id
            ProposalNumberTb.Text = $"{PurchaseManager.Utilities.Utilities.GenerateProposalNumber(10000000, 99999999)}";
        }
        /// <summary>
        /// Enables or disables the PDF button in one call, changing its opacity, hit testing and
        /// IsEnabled together. A disabled button is drawn at half opacity.
        /// </summary>
        private void ToggleProposalRequestPDFBtn(bool enabled)
        {
            if (enabled)
            {
                ProposalRequestPDFBtn.Opacity = 1;
                ProposalRequestPDFBtn.IsHitTestVisible = true;
                ProposalRequestPDFBtn.IsEnabled = true;
                return;
            }
            ProposalRequestPDFBtn.Opacity = 0.5;
            ProposalRequestPDFBtn.IsHitTestVisible = false;
            ProposalRequestPDFBtn.IsEnabled = false;
        }





    }
}
