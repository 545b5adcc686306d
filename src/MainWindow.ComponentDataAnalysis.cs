/*
 * Builds yearly component purchase and quote reports. A dialog picks the report year, the months,
 * the data folder and the data source: the database (whose results are then saved as XML) or XML
 * files under the fixed D:\TEST year folder. Purchase detail lines from the chosen months are
 * matched to the component table by part number or file name and grouped three ways: by family and
 * part, by family as a flat list, and by rep, family and part. Per-rep part totals and a
 * part-number search come from the purchases grouped by company abbreviation. Each checked report
 * box writes one tab-separated text file, and search hits appear in a scrolling box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PurchaseManager.Utilities;
using PurchaseManager.DataStructures;
using System.Windows.Input;
using PurchaseManager.UI.Helpers;
using PurchaseManager.UI.Forms;
using System.IO;
using System.Windows.Media;

namespace PurchaseManager
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Runs the whole flow in one modal pass: dialog, then source selection, then loading into
        /// the MainWindow fields (PurchasesDates, purchasedetails, CompanyAbbrevByPurchaseID,
        /// PurchasesDetailByCompanyAbbrev, quotedata), then grouping, then output. The steps must
        /// stay in this order, because the grouping reads those fields and the output reads the
        /// groupings. Loaded data lives in fields rather than locals, so it outlives the call.
        /// </summary>
        private void PerformComponentDataAnalysis()
        {
            string DesktopDir = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);

            // The four per-data flags decide what is loaded below. They start false, so if the
            // dialog is cancelled no purchase data is loaded from the database or from the
            // purchase XML files.
            bool Get_PurchaseData_From_Database = false;
            bool Get_QuoteData_From_Database = false;
            bool Get_PurchaseData_From_XML = false;
            bool Get_QuoteData_From_XML = false;

            // These three source flags are mutually exclusive after the dialog handling below.
            // Only one of them can end up true, and each is used only to derive the four per-data
            // flags.
            bool Refresh_All_XML_From_Database = false;
            bool Get_DataSource_From_Database = false;
            bool Get_DataSource_From_XML = false;

            // Display_Report gates the file output. The grouping section also runs when only a
            // part-number search is entered, so a search works without writing any files.
            bool Display_Report = false;

            // Maps family to part number to one aggregated record. Qty is summed across all
            // matching detail lines, and RepAbbrevs lists each distinct rep that bought the part.
            // The family keys are later replaced by "family<TAB>total" keys.
            Dictionary<string, Dictionary<string, BasicCompData>> AllComponentComponents
                = new Dictionary<string, Dictionary<string, BasicCompData>>();

            // Keyed by family, not by rep, despite its name. Each value holds one record per
            // matched component line, carrying that line's RepAbbrev. It feeds the rep/family/part
            // grouping below.
            Dictionary<string, List<BasicCompData>> AllComponentsByRep
                = new Dictionary<string, List<BasicCompData>>();

            // Maps rep abbreviation to family to part number. Built from AllComponentsByRep, with
            // Qty summed when the same rep buys the same part in the same family more than once.
            Dictionary<string, Dictionary<string, Dictionary<string, BasicCompData>>> AllComponentsByRepAndFamily
                = new Dictionary<string, Dictionary<string, Dictionary<string, BasicCompData>>>();


            DateTime Now = DateTime.Now;
            // The default year is the previous calendar year as a string; for example, a current
            // year of 2024 gives "2023". The months list starts empty and stays empty unless the
            // dialog is submitted, and with an empty list every detail line is excluded later.
            this._ReportYear = (Now.Year - 1).ToString();
            _ReportMonths = new List<int>();

            QuavivanDataAnalysis picw = new QuavivanDataAnalysis(
                this,
                this._ReportYear,
                PDU.Instance.DataFolderPath
            );
            picw.ShowDialog();

            // The dialog's values are copied back only on submit. The chosen data folder is stored
            // on the shared PDU instance, so it persists beyond this call.
            if (picw.SubmitPressed)
            {
                PDU.Instance.DataFolderPath = picw.DataFolderPath;
                this._ReportYear = picw.ReportYear;
                this._ReportMonths = picw.ReportMonths;

                // The three source checks run in order, and each later checked box clears the
                // earlier flags, so XML beats database and database beats refresh. For example,
                // refresh plus read-from-XML leaves only Get_DataSource_From_XML true.
                if (picw.RefreshXMLFromDatabase)
                {
                    Refresh_All_XML_From_Database = true;
                    Get_DataSource_From_Database = false;
                    Get_DataSource_From_XML = false;
                }
                else
                {
                    Refresh_All_XML_From_Database = false;
                }
                if (picw.ReadFromDatabase)
                {
                    Refresh_All_XML_From_Database = false;
                    Get_DataSource_From_Database = true;
                    Get_DataSource_From_XML = false;
                }
                else
                {
                    Get_DataSource_From_Database = false;
                }
                if (picw.ReadFromXML)
                {
                    Refresh_All_XML_From_Database = false;
                    Get_DataSource_From_Database = false;
                    Get_DataSource_From_XML = true;
                }
                else
                {
                    Get_DataSource_From_XML = false;
                }
                // Display_Report simply mirrors the DisplayReports box.
                if (picw.DisplayReports)
                {
                    Display_Report = true;
                }
                else
                {
                    Display_Report = false;
                }

                // Refresh and database-read both take the per-data flags from the same two
                // database check boxes, so either choice loads from the database and then saves
                // XML below. IsChecked is nullable, so an indeterminate box counts as unchecked
                // through GetValueOrDefault.
                if (Refresh_All_XML_From_Database)
                {
                    Get_PurchaseData_From_Database = (picw.getPurchaseDataFromDatabaseCb.IsChecked.GetValueOrDefault()) ? true : false;
                    Get_QuoteData_From_Database = (picw.getQuoteDataFromDatabaseCb.IsChecked.GetValueOrDefault()) ? true : false;

                    Get_PurchaseData_From_XML = false;
                    Get_QuoteData_From_XML = false;
                }
                else
                {
                    // This branch runs only when exactly one source flag is set. With no source
                    // chosen, all four per-data flags keep their false defaults.
                    if (Get_DataSource_From_Database && !Get_DataSource_From_XML)
                    {
                        Get_PurchaseData_From_Database = (picw.getPurchaseDataFromDatabaseCb.IsChecked.GetValueOrDefault()) ? true : false;
                        Get_QuoteData_From_Database = (picw.getQuoteDataFromDatabaseCb.IsChecked.GetValueOrDefault()) ? true : false;

                        Get_PurchaseData_From_XML = false;
                        Get_QuoteData_From_XML = false;
                    }
                    else if (!Get_DataSource_From_Database && Get_DataSource_From_XML)
                    {
                        Get_PurchaseData_From_Database = false;
                        Get_QuoteData_From_Database = false;

                        Get_PurchaseData_From_XML = (picw.getPurchaseDataFromXMLCb.IsChecked.GetValueOrDefault()) ? true : false;
                        Get_QuoteData_From_XML = (picw.getQuoteDataFromXMLCb.IsChecked.GetValueOrDefault()) ? true : false;
                    }
                }
            }

            // after determinations and form selections above, read component bin data table
            if (ComponentDataDictionary.Instance.Count == 0) ComponentDataDictionary.Instance.ReadComponentDataXML(_ComponentDataPath);

            // Builds a part-number index of the component table. Only the first entry seen for a
            // part number is kept, and "Post Insertable" entries are left out. Later lookups by
            // part number use this index, while lookups by file name go to the full
            // ComponentDataDictionary.
            Dictionary<string, ComponentData> AllComponents = new Dictionary<string, ComponentData>();
            foreach (ComponentData compdata in ComponentDataDictionary.Instance.Values)
            {
                if (compdata.Family == "Post Insertable")
                {
                    continue;
                }

                if (!AllComponents.ContainsKey(compdata.Partnumber)) AllComponents.Add(compdata.Partnumber, compdata);
            }


            // Reads the dates, details and company abbreviations in dependency order: details and
            // abbreviations are filtered by the purchase IDs in PurchasesDates. The details are
            // then grouped by company abbreviation, and all three results are written out as XML
            // through the Save methods.
            if (Get_PurchaseData_From_Database)
            {
                PurchasesDates = GALMELIN_Operations.GetPurchasesDates("Purchases", _ReportYear);
                purchasedetails = GALMELIN_Operations.GetPurchasesDetailComponents("PurchasesDetail", PurchasesDates);
                CompanyAbbrevByPurchaseID = GALMELIN_Operations.GetCompanyAbbrevByPurchaseID("Purchases", PurchasesDates);

                PurchasesDetailByCompanyAbbrev = PopulatePurchasesDetailByCompanyAbbrev(purchasedetails, CompanyAbbrevByPurchaseID);

                SavePurchaseDatesXML(PurchasesDates);
                SavePurchaseDetailsXML(purchasedetails);
                SaveCompanyAbbrevByPurchaseIDXML(CompanyAbbrevByPurchaseID);
            }
            // Gets the quote identifiers for the report year from one quote source table, then the
            // components for those quotes from the other, and saves the result as XML.
            if (Get_QuoteData_From_Database)
            {
                List<string> quotes = GALMELIN_Quavivan.GetQuotesForYear(QuoteDataSource["PDQuotes"]["Quotes"], _ReportYear);
                quotedata = GALMELIN_Quavivan.GetAllPDQuoteComponents(QuoteDataSource["PDQuotes"]["Components"], quotes);

                SaveQuoteDataXML(quotedata);
            }

            if (Get_PurchaseData_From_XML)
            {
                // XML input comes from a fixed per-year folder; for example, year "2023" reads
                // D:\TEST\2023\XML\PurchasesDatesXML.XML. The load order matches the database
                // path, so the dates filter the details before grouping.
                string XMLsubDir = _ReportYear + @"\XML\";
                PurchasesDates = GetPurchasesDatesFromXML(@"D:\TEST\" + XMLsubDir + @"PurchasesDatesXML.XML", _ReportYear);
                purchasedetails = GetPurchasesDetailComponentsFromXML(@"D:\TEST\" + XMLsubDir + @"PurchaseDetailsXML.XML", PurchasesDates);
                CompanyAbbrevByPurchaseID = GetCompanyAbbrevByPurchaseIDFromXML(@"D:\TEST\" + XMLsubDir + @"CompanyAbbrevByPurchaseIDXML.XML");

                PurchasesDetailByCompanyAbbrev = PopulatePurchasesDetailByCompanyAbbrev(purchasedetails, CompanyAbbrevByPurchaseID);
            }
            Get_QuoteData_From_XML = true;
            if (Get_QuoteData_From_XML)
            {
                // Quote data is read from QuoteDataXML.XML in the same per-year XML folder.
                string XMLsubDir = _ReportYear + @"\XML\";
                quotedata = GetAllPDQuoteComponentsFromXML(@"D:\TEST\" + XMLsubDir + @"QuoteDataXML.XML");
            }


            // The grouping runs when reports are wanted or a search text is present.
            // PartNumbersForMissingFamilies only feeds an optional section of the item-detail
            // report, and CustomSearchResults collects at most one hit per rep.
            if (Display_Report || picw.PartNumberSearchTb.Text != String.Empty)
            {
                List<string> PartNumbersForMissingFamilies = new List<string>();

                Dictionary<string, string> CustomSearchResults = new Dictionary<string, string>();

                foreach (PurchasesDetailExt comp in purchasedetails)
                {
                    // Dates are split on '/' with the month first and the year third; for example,
                    // "3/15/2023" gives month "3" and year "2023". A purchase ID with no date
                    // gives empty strings.
                    string PurchaseDate = (this.PurchasesDates.ContainsKey(comp.PurchaseID)) ? this.PurchasesDates[comp.PurchaseID] : String.Empty;
                    string PurchaseMonth = (PurchaseDate != String.Empty) ? this.PurchasesDates[comp.PurchaseID].Split('/')[0].Trim() : String.Empty;
                    string PurchaseYear = (PurchaseDate != String.Empty) ? this.PurchasesDates[comp.PurchaseID].Split('/')[2].Trim() : String.Empty;

                    string ComponentFamily = "Unknown";

                    string RepAbbrev = "Unknown";
                    // The rep abbreviation is written onto the detail object before the date and
                    // month filters. Excluded lines therefore still carry their rep, and the later
                    // per-rep totals read these same objects.
                    if (this.CompanyAbbrevByPurchaseID.ContainsKey(comp.PurchaseID)) RepAbbrev = this.CompanyAbbrevByPurchaseID[comp.PurchaseID];
                    comp.RepAbbrev = RepAbbrev;

                    // Lines without a purchase date are dropped silently. Lines whose numeric
                    // month is not in _ReportMonths are logged to the console and dropped; for
                    // example, "03" parses to 3 and is kept only if 3 was chosen.
                    if (!PurchasesDates.ContainsKey(comp.PurchaseID)) continue;
                    if (!_ReportMonths.Contains(Convert.ToInt32(PurchaseMonth)))
                    {
                        string Status = (!_ReportMonths.Contains(Convert.ToInt32(PurchaseMonth))) ? " Invalid Month" : string.Empty;
                        Console.WriteLine(string.Format("Excluding detail for PurchaseID: {0}{1}", comp.PurchaseID, Status));
                        continue;
                    }

                    // A detail contributes only through its ComponentsDictionary entries, so a
                    // line with an empty dictionary adds nothing to the three groupings.
                    if (comp.ComponentsDictionary.Count > 0)
                    {
                        foreach (KeyValuePair<string, BasicCompData> compEntry in comp.ComponentsDictionary)
                        {
                            ComponentFamily = "Unknown";

                            // An entry is used when its part number is in the index, or failing
                            // that when its Filename is a key of the component table. Entries
                            // matching neither are skipped without any record. A part left out of
                            // the index, such as a Post Insertable one, can still be counted
                            // through its Filename.
                            if (AllComponents.ContainsKey(compEntry.Value.PartNumber) || (!AllComponents.ContainsKey(compEntry.Value.PartNumber) && ComponentDataDictionary.Instance.ContainsKey(compEntry.Value.Filename)))
                            {
                                string partNumber = compEntry.Value.PartNumber;

                                // For a file-name match, both the family and the part number come
                                // from the component table entry, so the grouping key may differ
                                // from the part number written on the purchase line.
                                if (!AllComponents.ContainsKey(partNumber) && ComponentDataDictionary.Instance.ContainsKey(compEntry.Value.Filename))
                                {
                                    ComponentFamily = ComponentDataDictionary.Instance[compEntry.Value.Filename].Family;
                                    partNumber = ComponentDataDictionary.Instance[compEntry.Value.Filename].Partnumber;
                                }
                                else ComponentFamily = AllComponents[compEntry.Value.PartNumber].Family;

                                if (!AllComponentComponents.ContainsKey(ComponentFamily))
                                {
                                    // Description keeps the text before the first '['; for
                                    // example, "Widget [A1]" becomes "Widget " with its trailing
                                    // space, and the text is "---" when the file name is unknown.
                                    BasicCompData data = new BasicCompData
                                    {
                                        PartNumber = partNumber,
                                        Qty = Convert.ToDouble(compEntry.Value.Qty),
                                        Description = (ComponentDataDictionary.Instance.ContainsKey(compEntry.Value.Filename)) ? ComponentDataDictionary.Instance[compEntry.Value.Filename].Name.Split('[')[0] : "---",
                                        RepAbbrevs = new List<string> { RepAbbrev },
                                        PurchaseID = comp.PurchaseID,
                                        Family = ComponentFamily
                                    };

                                    AllComponentComponents.Add(ComponentFamily, new Dictionary<string, BasicCompData>
                                    {
                                        { data.PartNumber, data }
                                    });
                                }
                                else
                                {
                                    BasicCompData data = new BasicCompData
                                    {
                                        PartNumber = partNumber,
                                        Qty = Convert.ToDouble(compEntry.Value.Qty),
                                        Description = (ComponentDataDictionary.Instance.ContainsKey(compEntry.Value.Filename)) ? ComponentDataDictionary.Instance[compEntry.Value.Filename].Name.Split('[')[0] : "---",
                                        Family = ComponentFamily,
                                        PurchaseID = comp.PurchaseID
                                    };

                                    // An existing record's RepAbbrevs list is reused only when the
                                    // part is already present in that family. In that case the new
                                    // data object is not stored; only its Qty is added to the
                                    // existing record.
                                    if (AllComponentComponents.ContainsKey(ComponentFamily))
                                    {
                                        if (AllComponentComponents[ComponentFamily].ContainsKey(partNumber)) data.RepAbbrevs = AllComponentComponents[ComponentFamily][partNumber].RepAbbrevs;
                                    }

                                    if (!AllComponentComponents[ComponentFamily].ContainsKey(data.PartNumber))
                                    {
                                        // A part that is new in an existing family starts its rep
                                        // list with the current rep, relying on BasicCompData
                                        // providing an empty RepAbbrevs list by default.
                                        if (data.RepAbbrevs.Count == 0) data.RepAbbrevs.Add(RepAbbrev);
                                        AllComponentComponents[ComponentFamily].Add(data.PartNumber, data);
                                    }
                                    else
                                    {
                                        // Repeat purchases add to the stored Qty, and a rep is
                                        // appended only once. For example, two lines of 3 and 4
                                        // for the same part from reps A and B give Qty 7 and reps
                                        // [A, B].
                                        AllComponentComponents[ComponentFamily][data.PartNumber].Qty += data.Qty;
                                        if (!AllComponentComponents[ComponentFamily][data.PartNumber].RepAbbrevs.Contains(RepAbbrev)) AllComponentComponents[ComponentFamily][data.PartNumber].RepAbbrevs.Add(RepAbbrev);
                                    }
                                }

                                // Unlike the family/part map, this list keeps every matched line
                                // as its own record, with no summing. Each record carries one rep,
                                // which allows the per-rep regrouping below.
                                if (!AllComponentsByRep.ContainsKey(ComponentFamily))
                                {
                                    BasicCompData data = new BasicCompData
                                    {
                                        PartNumber = partNumber,
                                        Qty = Convert.ToDouble(compEntry.Value.Qty),
                                        Description = (ComponentDataDictionary.Instance.ContainsKey(compEntry.Value.Filename)) ? ComponentDataDictionary.Instance[compEntry.Value.Filename].Name.Split('[')[0] : "---",
                                        RepAbbrev = RepAbbrev,
                                        PurchaseID = comp.PurchaseID,
                                        Family = ComponentFamily
                                    };

                                    AllComponentsByRep.Add(ComponentFamily, new List<BasicCompData> { data });
                                }
                                else
                                {
                                    BasicCompData data = new BasicCompData
                                    {
                                        PartNumber = partNumber,
                                        Qty = Convert.ToDouble(compEntry.Value.Qty),
                                        Description = (ComponentDataDictionary.Instance.ContainsKey(compEntry.Value.Filename)) ? ComponentDataDictionary.Instance[compEntry.Value.Filename].Name.Split('[')[0] : "---",
                                        RepAbbrev = RepAbbrev,
                                        PurchaseID = comp.PurchaseID,
                                        Family = ComponentFamily
                                    };

                                    AllComponentsByRep[ComponentFamily].Add(data);
                                }
                            }
                        }
                    }
                }

                // Rebuilds the family map so that each key also carries the family's total
                // quantity. For example, family "Pins" with parts of Qty 3 and 4.5 becomes
                // "Pins\t7.5". The report files print these keys directly, so any code that
                // expects plain family names must split at the tab.
                Dictionary<string, Dictionary<string, BasicCompData>> rearrAllComponentComponents = new Dictionary<string, Dictionary<string, BasicCompData>>();
                foreach (KeyValuePair<string, Dictionary<string, BasicCompData>> fam in AllComponentComponents)
                {
                    double SumQty = 0.0;
                    foreach (BasicCompData comp in fam.Value.Values)
                    {
                        SumQty += comp.Qty;
                    }
                    string newKey = $"{fam.Key}\t{SumQty}";
                    rearrAllComponentComponents.Add(newKey, fam.Value);
                }
                AllComponentComponents = rearrAllComponentComponents;

                // Regroups the flat per-family lists by rep, then family, then part. The first
                // record seen for each combination becomes the accumulator, so its Qty, which is
                // also held in AllComponentsByRep, grows as later duplicates are added.
                foreach (List<BasicCompData> purchases in AllComponentsByRep.Values)
                {
                    foreach (BasicCompData temp in purchases)
                    {


                        if (!AllComponentsByRepAndFamily.ContainsKey(temp.RepAbbrev))
                        {
                            Dictionary<string, Dictionary<string, BasicCompData>> Plevel3 = new Dictionary<string, Dictionary<string, BasicCompData>>
                            {
                                {
                                    temp.Family, new Dictionary<string, BasicCompData>
                                    {
                                        { temp.PartNumber, temp }
                                    }
                                }
                            };

                            AllComponentsByRepAndFamily.Add(temp.RepAbbrev, Plevel3);
                        }
                        else
                        {
                            Dictionary<string, Dictionary<string, BasicCompData>> Plevel3 = AllComponentsByRepAndFamily[temp.RepAbbrev];

                            if (!Plevel3.ContainsKey(temp.Family))
                            {

                                Plevel3.Add(temp.Family, new Dictionary<string, BasicCompData>
                                {
                                    { temp.PartNumber, temp }
                                });
                            }
                            else
                            {
                                if (!Plevel3[temp.Family].ContainsKey(temp.PartNumber)) Plevel3[temp.Family].Add(temp.PartNumber, temp);
                                else
                                {
                                    Plevel3[temp.Family][temp.PartNumber].Qty += temp.Qty;
                                }
                            }

                            AllComponentsByRepAndFamily[temp.RepAbbrev] = Plevel3;
                        }
                    }
                }

                // Per-rep item totals are built from PurchasesDetailByCompanyAbbrev, not from the
                // month-filtered loop above. Reps are visited in sorted order, and each rep's part
                // numbers are summed as whole numbers.
                Dictionary<string, List<string>> RepItemTotals = new Dictionary<string, List<string>>();
                IOrderedEnumerable<KeyValuePair<string, List<PurchasesDetailExt>>> PurchasesByRepOrder = from distp in PurchasesDetailByCompanyAbbrev orderby distp.Key select distp;
                foreach (KeyValuePair<string, List<PurchasesDetailExt>> byRep in PurchasesByRepOrder)
                {
                    IOrderedEnumerable<PurchasesDetailExt> byRepComps = from comp in byRep.Value orderby comp.PartNumber select comp;

                    Dictionary<string, int> quantByPartNumber = new Dictionary<string, int>();

                    foreach (PurchasesDetailExt pde in byRepComps)
                    {
                        // A detail with exactly one component counts only under its own part
                        // number. Any other detail counts its own part number plus every child.
                        // For example, part A with Qty 2 and children B (1) and C (3) adds A=2,
                        // B=1 and C=3.
                        if (pde.ComponentsDictionary.Count == 1)
                        {
                            if (!quantByPartNumber.ContainsKey(pde.PartNumber)) quantByPartNumber.Add(pde.PartNumber, Convert.ToInt32(pde.Qty));
                            else quantByPartNumber[pde.PartNumber] += Convert.ToInt32(pde.Qty);
                        }
                        else
                        {
                            if (!quantByPartNumber.ContainsKey(pde.PartNumber)) quantByPartNumber.Add(pde.PartNumber, Convert.ToInt32(pde.Qty));
                            else quantByPartNumber[pde.PartNumber] += Convert.ToInt32(pde.Qty);
                            foreach (BasicCompData bcd in pde.ComponentsDictionary.Values)
                            {
                                // Child quantities are doubles, and Convert.ToInt32 rounds them to
                                // the nearest integer with ties going to even, so 2.5 adds 2 and
                                // 3.5 adds 4.
                                if (!quantByPartNumber.ContainsKey(bcd.PartNumber)) quantByPartNumber.Add(bcd.PartNumber, Convert.ToInt32(bcd.Qty));
                                else quantByPartNumber[bcd.PartNumber] += Convert.ToInt32(bcd.Qty);
                            }
                        }
                    }

                    IOrderedEnumerable<KeyValuePair<string, int>> orderByRepComps = from comp in quantByPartNumber orderby comp.Key select comp;
                    foreach (KeyValuePair<string, int> item in orderByRepComps)
                    {
                        // Names come from the part-number index, so "Post Insertable" parts and
                        // unknown parts show "---". Each stored line already ends in a newline,
                        // ready for direct concatenation later.
                        string thisbitol = "---";
                        if (AllComponents.ContainsKey(item.Key)) thisbitol = AllComponents[item.Key].Name;

                        if (!RepItemTotals.ContainsKey(byRep.Key))
                        {
                            RepItemTotals.Add(byRep.Key, new List<string>());
                            RepItemTotals[byRep.Key].Add($"{item.Key}\t{thisbitol}\t{item.Value}\n");
                        }
                        else
                        {
                            RepItemTotals[byRep.Key].Add($"{item.Key}\t{thisbitol}\t{item.Value}\n");

                        }

                        // The search is a case-insensitive substring match against the trimmed
                        // text. Because parts are visited in sorted order and only the first hit
                        // per rep is stored, each rep reports the lowest matching part number with
                        // its total.
                        if (picw.PartNumberSearchTb.Text != string.Empty)
                        {
                            if (item.Key.ToUpper().Contains(picw.PartNumberSearchTb.Text.Trim().ToUpper()))
                            {
                                if (!CustomSearchResults.ContainsKey(byRep.Key))
                                {
                                    CustomSearchResults.Add(byRep.Key, item.Value + $" (PN: {item.Key})");
                                }
                            }
                        }


                    }

                }

                //*************************************************************
                // Everything below is output in text files to the D: drive
                //
                if (Display_Report)
                {

                    // The Yes/No mapping reduces to whether the box is checked; an indeterminate
                    // box counts as No. Families print in the dictionary's enumeration order, each
                    // under its "family<TAB>total" header, with parts sorted by part number.
                    if ((picw.ItemDetailByFamilyCb.IsChecked.GetValueOrDefault() ? MessageBoxResult.Yes : MessageBoxResult.No) == MessageBoxResult.Yes)
                    {
                        string ItemDetailByFamily = string.Empty;

                        foreach (var fam in AllComponentComponents)
                        {
                            ItemDetailByFamily += $"- - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -\n";
                            ItemDetailByFamily += $"{fam.Key}\n";
                            ItemDetailByFamily += $"- - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -\n";

                            IOrderedEnumerable<KeyValuePair<string, BasicCompData>> ordcomp = fam.Value.OrderBy(comp => comp.Value.PartNumber);

                            foreach (KeyValuePair<string, BasicCompData> comp in ordcomp)
                            {
                                ItemDetailByFamily += $"{comp.Value.Qty}\t{comp.Value.PartNumber}\t{comp.Value.Description}\n";
                            }

                            ItemDetailByFamily += $"\n";
                        }

                        // This section appears only when the missing-families list holds entries;
                        // otherwise the report ends after the last family.
                        if (PartNumbersForMissingFamilies.Count > 0)
                        {
                            ItemDetailByFamily += $"- - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -\n";
                            ItemDetailByFamily += $"PartNumbers without Families:\n";
                            ItemDetailByFamily += $"- - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -\n";

                            IOrderedEnumerable<string> ordmiss = PartNumbersForMissingFamilies.OrderBy(comp => comp);

                            foreach (string partnumber in ordmiss)
                            {
                                ItemDetailByFamily += $"{partnumber}\n";
                            }
                        }

                        // The year folder is created when absent, and StreamWriter replaces any
                        // existing file of the same name. WriteLine adds one more line break after
                        // the text, which already ends in newlines.
                        if (!Directory.Exists(@"D:\TEST\" + _ReportYear + @"\")) Directory.CreateDirectory(@"D:\TEST\" + _ReportYear + @"\");
                        string fileLoc = @"D:\TEST\" + _ReportYear + @"\ItemDetailByFamily.txt";
                        TextWriter Tex = new StreamWriter(fileLoc);
                        Tex.WriteLine(ItemDetailByFamily);
                        Tex.Close();

                    }

                    if ((picw.TotalsByFamilyCb.IsChecked.GetValueOrDefault() ? MessageBoxResult.Yes : MessageBoxResult.No) == MessageBoxResult.Yes)
                    {
                        string TotalsByFamily = string.Empty;

                        // Sorting the rekeyed family map by key sorts by family name first, and
                        // each output line is the "family<TAB>total" key itself, so no further
                        // summing is needed.
                        IOrderedEnumerable<KeyValuePair<string, Dictionary<string, BasicCompData>>> ordTot = AllComponentComponents.OrderBy(fam => fam.Key);

                        foreach (var fam in ordTot)
                        {
                            TotalsByFamily += $"{fam.Key}\n";
                        }

                        if (!Directory.Exists(@"D:\TEST\" + _ReportYear + @"\")) Directory.CreateDirectory(@"D:\TEST\" + _ReportYear + @"\");
                        string fileLoc = @"D:\TEST\" + _ReportYear + @"\TotalsByFamily.txt";
                        TextWriter Tex = new StreamWriter(fileLoc);
                        Tex.WriteLine(TotalsByFamily);
                        Tex.Close();

                    }

                    if ((picw.TotalsByRepAndFamilyCb.IsChecked.GetValueOrDefault() ? MessageBoxResult.Yes : MessageBoxResult.No) == MessageBoxResult.Yes)
                    {
                        string TotalsByRepAndFamily = string.Empty;

                        IOrderedEnumerable<KeyValuePair<string, Dictionary<string, Dictionary<string, BasicCompData>>>> ordRep
                                                                    = from dist in AllComponentsByRepAndFamily orderby dist.Key select dist;

                        foreach (var rep in ordRep)
                        {
                            TotalsByRepAndFamily += $"- - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -\n";
                            TotalsByRepAndFamily += $"{rep.Key}\n";
                            TotalsByRepAndFamily += $"- - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -\n";

                            IOrderedEnumerable<KeyValuePair<string, Dictionary<string, BasicCompData>>> ordFam
                                            = from fam in AllComponentsByRepAndFamily[rep.Key] orderby fam.Key select fam;

                            // Reps and families are both sorted, and each family line shows the
                            // sum of that rep's part quantities. For example, rep A with Pins
                            // parts of 2 and 5 prints "7\tPins".
                            foreach (var fam in ordFam)
                            {
                                double tempCount = 0.0;
                                foreach (var comp in fam.Value)
                                {
                                    tempCount += comp.Value.Qty;
                                }
                                TotalsByRepAndFamily += $"{tempCount}\t{fam.Key}\n";
                            }
                        }

                        if (!Directory.Exists(@"D:\TEST\" + _ReportYear + @"\")) Directory.CreateDirectory(@"D:\TEST\" + _ReportYear + @"\");
                        string fileLoc = @"D:\TEST\" + _ReportYear + @"\TotalsByRepAndFamily.txt";
                        TextWriter Tex = new StreamWriter(fileLoc);
                        Tex.WriteLine(TotalsByRepAndFamily);
                        Tex.Close();

                    }

                    if ((picw.TotalItemsByRepCb.IsChecked.GetValueOrDefault() ? MessageBoxResult.Yes : MessageBoxResult.No) == MessageBoxResult.Yes)
                    {
                        string TotalItemsByRep = string.Empty;

                        // Reps were added to RepItemTotals in sorted order above, and each entry
                        // already holds its own newline, so the lines are appended without
                        // separators.
                        foreach (var reptot in RepItemTotals)
                        {
                            TotalItemsByRep += $"- - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -\n";
                            TotalItemsByRep += $"{reptot.Key}\n";
                            TotalItemsByRep += $"- - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -\n";

                            foreach (string item in reptot.Value)
                            {
                                TotalItemsByRep += $"{item}";
                            }
                        }

                        if (!Directory.Exists(@"D:\TEST\" + _ReportYear + @"\")) Directory.CreateDirectory(@"D:\TEST\" + _ReportYear + @"\");
                        string fileLoc = @"D:\TEST\" + _ReportYear + @"\TotalItemsByRep.txt";
                        TextWriter Tex = new StreamWriter(fileLoc);
                        Tex.WriteLine(TotalItemsByRep);
                        Tex.Close();

                    }

                    // THIS IS THE QUOTE SECTION
                    if (quotedata.Count > 0)
                    {
                        Dictionary<string, int> quoteCount = new Dictionary<string, int>();
                        Dictionary<string, int> quoteCountWithChildren = new Dictionary<string, int>();

                        // Each part with no children is counted once for every occurrence across
                        // all quotes; item quantities are not summed. Parts that do have children
                        // are not counted themselves, and only their children's values are
                        // totalled in the second map.
                        foreach (var quoteItem in quotedata)
                        {
                            string QuoteNumber = quoteItem.Key;
                            foreach (var item in quoteItem.Value)
                            {
                                if (item.ComponentsList.Count > 0)
                                {
                                    continue;
                                }

                                if (!quoteCount.ContainsKey(item.PartNumber)) quoteCount.Add(item.PartNumber, 1);
                                else quoteCount[item.PartNumber]++;
                            }

                            foreach (var item in quoteItem.Value)
                            {
                                if (item.ComponentsList.Count == 0)
                                {
                                    continue;
                                }

                                // Child values are added per key across all quotes. For example,
                                // two quoted items each listing child X with value 2 give X=4.
                                foreach (KeyValuePair<string, int> subitem in item.ComponentsDictionary)
                                {
                                    if (!quoteCountWithChildren.ContainsKey(subitem.Key)) quoteCountWithChildren.Add(subitem.Key, subitem.Value);
                                    else quoteCountWithChildren[subitem.Key] += subitem.Value;
                                }
                            }
                        }

                        IOrderedEnumerable<KeyValuePair<string, int>> ordQuoteCount = quoteCount.OrderBy(part => part.Key);

                        string quotedataitems = string.Empty;

                        foreach (var item in ordQuoteCount)
                        {
                            quotedataitems += $"{item.Key}\t{item.Value}\n";
                        }
                        quotedataitems += $"\n";

                        IOrderedEnumerable<KeyValuePair<string, int>> ordQuoteCountWCh = quoteCountWithChildren.OrderBy(comp => comp.Key);

                        // Child keys are looked up in the component table, the same table that
                        // file names are matched against earlier. Known keys print the part number
                        // and name; unknown keys print asterisks in their place. The first block,
                        // part and count, is separated from this block by a blank line.
                        foreach (var item in ordQuoteCountWCh)
                        {
                            string key = item.Key;
                            string partname = string.Empty;
                            string partnumber = string.Empty;

                            if (ComponentDataDictionary.Instance.ContainsKey(key))
                            {
                                partname = ComponentDataDictionary.Instance[key].Name;
                                partnumber = ComponentDataDictionary.Instance[key].Partnumber;

                                quotedataitems += $"{partnumber}\t{partname}\t{item.Key}\t{item.Value}\n";
                            }
                            else
                            {
                                quotedataitems += $"***********\t***********\t{item.Key}\t{item.Value}\n";
                            }
                        }



                        if (!Directory.Exists(@"D:\TEST\" + _ReportYear + @"\")) Directory.CreateDirectory(@"D:\TEST\" + _ReportYear + @"\");
                        string fileLoc = @"D:\TEST\" + _ReportYear + @"\QuoteDataItems.txt";
                        TextWriter Tex = new StreamWriter(fileLoc);
                        Tex.WriteLine(quotedataitems);
                        Tex.Close();
                    }
                }

                // Results are shown even when no rep matched, leaving just the header. The header
                // interpolates two literals to read "Rep Result", and Courier New keeps the
                // columns aligned in the 640 by 400 box.
                if (picw.PartNumberSearchTb.Text != string.Empty)
                {

                    string resultsText = $"{"Rep"} {"Result"}\n";

                    foreach (var result in CustomSearchResults)
                    {
                        resultsText += $"{result.Key} {result.Value}\n";
                    }

                    ScrollerMsgBox myMsgsBox = new ScrollerMsgBox($"Search Results ({picw.PartNumberSearchTb.Text.Trim()})", resultsText, "Courier New", Brushes.WhiteSmoke, 640, 400);
                    myMsgsBox.ShowDialog();
                }
            }
        }

    }
}
