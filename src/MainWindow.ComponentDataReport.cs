/*
 * Builds reports for the main window from component and purchase data. One path is a tab-separated
 * component report: component data rows are joined with prices and with each component's loaded 2D
 * file, then copied to the clipboard or written to a file. The other members read and write four
 * XML shapes: purchase dates, purchase details with their components, company abbreviations by
 * purchase ID, and quote components. Each reader accepts the shape its matching writer produces.
 * The purchase-detail reader needs the dictionary from the dates reader, and grouping by company
 * needs the abbreviation lookup. The click handlers check the current user, show the wait border
 * and run the work through the dispatcher.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using System.Xml.Linq;

using PurchaseManager.DataStructures;
using PurchaseManager.UI.Dashboards;
using PurchaseManager.UI.Helpers;

using DataFormats = System.Windows.DataFormats;

namespace PurchaseManager
{

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        ///<Summary>
        ///Method generates a detailed data report on components based on 
        ///the Component data xml
        ///</Summary>
        private void ComponentDataReport1()
        {
            // The report is built only when the user library setting equals "LOCAL", compared
            // without regard to case. For any other setting the method returns without output or
            // message.
            if (PDU.Instance.UserLibrary.ToUpper() == "LOCAL")
            {
                // Component 2D files are loaded from this library folder under the local
                // application data path, so the report only covers files present on this machine.
                var library = PDU.Instance.LocalApplicationDataPath + "\\PlayDesigner\\SUPPORT\\LIBRARY\\";

                // Stays false unless at least one data row is appended below. The header alone
                // does not count, so a run where every component is filtered out produces the beep
                // instead of the save prompts.
                bool SaveFound = false;
                // The header line and every data row below carry 16 tab-separated columns, so the
                // text pastes into a spreadsheet as a grid. Column order here must match the
                // argument order in the row format further down.
                string tsv = string.Format("Component Report 1:\n{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}\t{8}\t{9}\t{10}\t{11}\t{12}\t{13}\t{14}\t{15}\n",
                                "Name",
                                "Filename",
                                "Part #",
                                "Family",
                                "Category",
                                "System Type",
                                "Event Type",
                                "Weight",
                                "Price",
                                "Footing(s)",
                                "Heights",
                                "Age Ranges",
                                "EC",
                                "GC",
                                "GT",
                                "Has Attachments");

                /*STEP 1: Get Component Data */
                Utilities.Utilities.GetPDPricing(this);
                // Component data is reread from _ComponentDataPath into the shared singleton
                // before both passes below iterate it.
                ComponentDataDictionary.Instance.ReadComponentDataXML(_ComponentDataPath);

                // First pass: load each component's 2D file once, keyed by file name. Later rows
                // that share a file name reuse the same loaded object rather than loading it
                // again.
                Dictionary<string, Component2D> component2ddictionary = new Dictionary<string, Component2D>();
                foreach (KeyValuePair<string, ComponentData> kvp in ComponentDataDictionary.Instance)
                {
                    Component2D component2d = Utilities.Utilities.LoadComponent2D(kvp.Value.FileName, library);
                    // A null result from LoadComponent2D means the file could not be loaded. No
                    // entry is stored, so the second pass later drops that component.
                    if (component2d == null) { continue; }
                    // When two component data entries name the same file, the first loaded object
                    // is kept and later ones are discarded.
                    if (!component2ddictionary.ContainsKey(component2d.FileName)) component2ddictionary.Add(component2d.FileName, component2d); //do not allow duplicate filenames
                }

                // Second pass: one output row per component data entry that has a usable price and
                // a loaded 2D file.
                foreach (KeyValuePair<string, ComponentData> kvp in ComponentDataDictionary.Instance)
                {
                    double price = 0;
                    // The price stays 0 when the part number has no pricing entry.
                    if (PD_Pricing.ContainsKey(kvp.Value.Partnumber)) price = PD_Pricing[kvp.Value.Partnumber].Price;
                    // Rows priced 0 (missing) or exactly 99999 are left out of the report
                    // entirely.
                    if (price == 0 || price == 99999) continue;

                    Component2D component2d = null;
                    if (component2ddictionary.ContainsKey(kvp.Value.FileName))
                        component2d = component2ddictionary[kvp.Value.FileName];
                    // Reached when the first pass failed to load this file name, so the component
                    // has no 2D data to report.
                    if (component2d == null) { continue; } //not found error

                    /*FootingPoints*/
                    string footingString = string.Empty;
                    // Each non-null footing point becomes "width x length x depth [type]" followed
                    // by ", ". The trailing separator is cut afterwards, so two points give "a, b"
                    // rather than "a, b, ".
                    if (component2d.FootingPoints != null && component2d.FootingPoints.Count() > 0)
                    {
                        foreach (FootingPoint fp in component2d.FootingPoints)
                        {
                            if (fp != null)
                            {
                                footingString += string.Format(@"{0}x{1}x{2} [{3}], ", fp.FootingWidth, fp.FootingLength, fp.FootingDepth, fp.FootingType);
                            }
                        }
                        // The Length > 3 guard keeps Substring in range on short strings. Example:
                        // "2x2x3 [A], " has length 11, ends in ", ", and is cut to "2x2x3 [A]".
                        if (footingString.Length > 3 && footingString.Substring(footingString.Length - 2, 2) == ", ")
                            footingString = footingString.Substring(0, footingString.Length - 2);
                    }


                    /*Heights*/
                    string preferedHeights = string.Empty;
                    string minHeights = string.Empty;
                    string maxHeights = string.Empty;
                    string heightString = string.Empty;
                    // The height column is filled only when the preferred, minimum and maximum
                    // maps all have entries. If any one is empty, the whole column stays empty.
                    if (component2d.PrefDesignHeight.Count > 0 && component2d.MinDesignHeight.Count > 0 && component2d.MaxDesignHeight.Count > 0)
                    {
                        // Each map entry is formatted as "(key) value, ". Example: entries A=36
                        // and B=48 give "(A) 36, (B) 48, ", which is trimmed to "(A) 36, (B) 48".
                        foreach (KeyValuePair<string, int> kvp2 in component2d.PrefDesignHeight)
                        {
                            preferedHeights += string.Format(@"({0}) {1}, ", kvp2.Key, kvp2.Value);
                        }
                        if (preferedHeights.Length > 3 && preferedHeights.Length > 0 && preferedHeights.Substring(preferedHeights.Length - 2, 2) == ", ")
                            preferedHeights = preferedHeights.Substring(0, preferedHeights.Length - 2);
                        foreach (KeyValuePair<string, int> kvp2 in component2d.MinDesignHeight)
                        {
                            minHeights += string.Format(@"({0}) {1}, ", kvp2.Key, kvp2.Value);
                        }
                        if (minHeights.Length > 3 && minHeights.Length > 0 && minHeights.Substring(minHeights.Length - 2, 2) == ", ")
                            minHeights = minHeights.Substring(0, minHeights.Length - 2);
                        foreach (KeyValuePair<string, int> kvp2 in component2d.MaxDesignHeight)
                        {
                            maxHeights += string.Format(@"({0}) {1}, ", kvp2.Key, kvp2.Value);
                        }
                        if (maxHeights.Length > 3 && maxHeights.Length > 0 && maxHeights.Substring(maxHeights.Length - 2, 2) == ", ")
                            maxHeights = maxHeights.Substring(0, maxHeights.Length - 2);

                        // The three lists are combined into one cell, such as "Pref: (A) 36 Min:
                        // (A) 24 Max: (A) 48".
                        heightString += string.Format("Pref: {0} Min: {1} Max: {2}", preferedHeights, minHeights, maxHeights);
                    }

                    /*Age Ranges*/
                    string ageString = string.Empty;
                    if (kvp.Value.AgeSettings.AgeAppropriateFor.Count > 0)
                    {
                        // A KeyValuePair formats through its ToString as "[key, value]", so each
                        // age entry appears in brackets with both parts, followed by ", ".
                        foreach (KeyValuePair<string, string> kvp2 in kvp.Value.AgeSettings.AgeAppropriateFor)
                            ageString += string.Format(@"{0}, ", kvp2);
                        if (ageString.Length > 3 && ageString.Substring(ageString.Length - 2, 2) == ", ")
                            ageString = ageString.Substring(0, ageString.Length - 2);
                    }

                    /*EC*/
                    string ecstring = string.Empty;
                    // EC is written using its own ToString output, with no formatting of its own
                    // here.
                    ecstring = component2d.EC.ToString();

                    /*GC*/
                    string gcstring = string.Empty;
                    gcstring = component2d.GC.ToString();

                    /*GT*/
                    string gtstring = string.Empty;
                    // GT values are joined with ", " only when the collection is non-null and
                    // non-empty; otherwise the column stays empty.
                    if (component2d.GT != null && component2d.GT.Count() > 0)
                    {
                        string tempstring = string.Empty;
                        foreach (string str in component2d.GT) tempstring += string.Format(@"{0}, ", str);
                        if (tempstring.Length > 3 && tempstring.Substring(tempstring.Length - 2, 2) == ", ")
                            tempstring = tempstring.Substring(0, tempstring.Length - 2);
                        gtstring = tempstring;
                    }

                    /*Has Attachments*/
                    string hasattachments = "No";
                    // Only the count of allowed attachments is checked, so the column is "Yes"
                    // when the count is above zero and "No" otherwise.
                    if (kvp.Value.AllowedAttachments.Count > 0)
                        hasattachments = "Yes";

                    // The price printed here is the looked-up price, not a field of the component
                    // data. The footing, height, age, EC, GC, GT and attachment columns come from
                    // the strings built above.
                    tsv += string.Format("{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}\t{8}\t{9}\t{10}\t{11}\t{12}\t{13}\t{14}\t{15}\n",
                    kvp.Value.Name,
                    kvp.Value.FileName,
                    kvp.Value.Partnumber,
                    kvp.Value.Family,
                    kvp.Value.Category,
                    kvp.Value.SystemType,
                    kvp.Value.EventType,
                    kvp.Value.Weight,
                    price,
                    footingString,
                    heightString,
                    ageString,
                    ecstring,
                    gcstring,
                    gtstring,
                    hasattachments);
                    // Set once per appended row; from this point the save prompts below will be
                    // offered.
                    SaveFound = true;
                }

                // Nothing is shown or saved when no rows qualified; the two short beeps in the
                // else branch are the only feedback.
                if (SaveFound)
                {
                    // The clipboard and file outputs exclude each other. Answering Yes here copies
                    // the text and ends the method; answering No moves on to the file prompt.
                    var result = MessageBox.Show("Save Report to the clipboard?", "Save to Clipboard", MessageBoxButton.YesNo);
                    if (result == MessageBoxResult.Yes)
                    {
                        // The whole text, header included, goes to the clipboard as plain text.
                        System.Windows.Clipboard.SetData(DataFormats.Text, tsv);
                        MessageBox.Show("Report stored in clipboard");
                    }
                    else
                    {
                        result = MessageBox.Show("Save Report to a delimited Text File?", "Save to File", MessageBoxButton.YesNo);
                        if (result == MessageBoxResult.Yes)
                        {
                            // Specify the filename you are going to write to
                            Microsoft.Win32.SaveFileDialog saveFileDialog1 = new Microsoft.Win32.SaveFileDialog();

                            // The filter lists .txt files, while the suggested name below ends in
                            // .xml. The content written is the same tab-separated text either way.
                            saveFileDialog1.Filter = "TXT |*.txt";
                            saveFileDialog1.RestoreDirectory = true;
                            saveFileDialog1.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                            var d = DateTime.Now;
                            // The suggested name joins the current month, day and year with no
                            // padding or separators between them.
                            saveFileDialog1.FileName = string.Format("ComponentDataReport_{0}{1}{2}.xml", d.Month, d.Day, d.Year);
                            try
                            {
                                // ShowDialog returns a nullable bool, so a cancel or close (false
                                // or null) clears FileName. The write step below treats an empty
                                // FileName as "do nothing".
                                if (saveFileDialog1.ShowDialog() != true) saveFileDialog1.FileName = string.Empty;
                            }
                            catch
                            {
                                // If showing the dialog throws, FileName is cleared and the dialog
                                // is shown once more. A cancel on the second attempt also leaves
                                // FileName empty.
                                saveFileDialog1.FileName = string.Empty;
                                if (saveFileDialog1.ShowDialog() != true) saveFileDialog1.FileName = string.Empty;
                            }

                            try
                            {
                                if (saveFileDialog1.FileName != "")
                                {
                                    // Specify the filename you are going to write to
                                    string filename = saveFileDialog1.FileName;

                                    //Check File Existance
                                    if (File.Exists(filename))
                                    {
                                        // The existing file is deleted first because the writer
                                        // below opens in append mode. Without the delete, the new
                                        // report would be added after the old file's content.
                                        File.Delete(filename);
                                    }

                                    // Create a StreamWriter that appends to the filename
                                    using (StreamWriter sw1 = new StreamWriter(filename, true))
                                    {
                                        // WriteLine adds one more line break after the text's own
                                        // final "\n".
                                        sw1.WriteLine(tsv);
                                    }
                                }
                            }
                            catch
                            {
                                // Any failure while deleting or writing ends up here and is
                                // reported with a single message box; no partial state is kept.
                                MessageBox.Show("Error writing the ComponentData", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                            }

                        }
                    }
                }
                else
                {
                    Console.Beep(600, 40);
                    Console.Beep(400, 40);
                }
            }
        }

        #region PurchaseReport

        /// <summary>
        /// A break point in the analysis generates Purchases Dates Xml. The flow of the app 
        /// does not save anything after that.  A continuing analysis must start with 
        /// pulling in the Orders Date Xml and working from there. This replaces the use of the Excel spreadsheet.
        /// </summary>
        private Dictionary<string, List<PurchasesDetailExt>> PopulatePurchasesDetailByCompanyAbbrev(List<PurchasesDetailExt> purchasedetails, Dictionary<string, string> companyAbbrevByPurchaseID)
        {
            // Groups purchase details under the company abbreviation of their PurchaseID. Details
            // whose PurchaseID has no lookup entry are dropped, and each group keeps the input
            // order. Example: details P1 and P2 whose purchase IDs both map to "XYZ" give {"XYZ":
            // [P1, P2]}. An empty input list returns an empty dictionary.
            var newdic = new Dictionary<string, List<PurchasesDetailExt>>();
            foreach (var pd in purchasedetails)
            {
                if (companyAbbrevByPurchaseID.ContainsKey(pd.PurchaseID))
                {
                    var abbrev = companyAbbrevByPurchaseID[pd.PurchaseID];
                    if (!newdic.ContainsKey(abbrev))
                    {
                        // The first detail for an abbreviation creates that abbreviation's list;
                        // later details are appended to it.
                        newdic.Add(abbrev, new List<PurchasesDetailExt>() { pd });
                    }
                    else
                        newdic[abbrev].Add(pd);
                }
            }
            return newdic;
        }

        /// <summary>
        /// The purpose of the Quote Data Report is to help inform potential budget shortages
        /// for a given month.  The report aggregates the orders of a typical month and
        /// generates the component totals that were ordered (i.e. theoretically, it is
        /// the shopping list for a month).
        /// </summary>
        private Dictionary<string, List<OrderComponents>> GetAllPDQuoteComponentsFromXML(string filename)
        {
            // Reads the file that SaveQuoteDataXML writes into a map from quote number to order
            // components. A missing file throws ArgumentException.
            var newdic = new Dictionary<string, List<OrderComponents>>();
            XDocument doc = new XDocument();
            if (!File.Exists(filename))
            {
                throw new ArgumentException(filename + " does not exist!");
            }
            else
                doc = File.Exists(filename) ? doc = XDocument.Load(filename) : null;

            if (doc != null)
            {
                // The root element must be named Quotes. Each child must carry a QuoteNumber
                // attribute and an OrderComponents element, or the accessors below throw.
                var xDocument = doc.Element("Quotes");

                foreach (var qd in xDocument.Elements())
                {

                    var quotenumberkey = qd.Attribute("QuoteNumber").Value;

                    var ordercomps = new List<OrderComponents>();
                    foreach (var q in qd.Element("OrderComponents").Elements())
                    {
                        if (q != null)
                        {
                            // Each component entry must contain ID, QuoteNumber, PartNumber and
                            // Components child elements; a missing one makes .Value throw.
                            var id = q.Element("ID").Value;
                            var quotenumber = q.Element("QuoteNumber").Value;
                            var partnumber = q.Element("PartNumber").Value;
                            var components = q.Element("Components").Value;

                            var ordcomp = new OrderComponents()
                            {
                                ID = id,
                                QuoteNumber = quotenumber,
                                PartNumber = partnumber,
                                Components = components,
                            };

                            /********Populate Quote List from Components***********/
                            if (ordcomp.Components != string.Empty && ordcomp.Components.Contains('|'))
                            {
                                ordcomp.ComponentsList.Clear();
                                // The Components text holds tab-separated "name|count" segments.
                                // Example: "A|2\tB|3\tA|1" gives the list (A,2), (B,3), (A,1). The
                                // list and dictionary are filled only when the text contains a
                                // '|'.
                                List<string> sortarray = ordcomp.Components.Split('\t').ToList();
                                foreach (var sort in sortarray)
                                {
                                    List<string> csarray = sort.Split('|').ToList();
                                    var component = csarray[0].Trim();
                                    // A count that does not parse as an integer is recorded as 0
                                    // instead of throwing.
                                    int.TryParse(csarray[1].Trim(), out int count);
                                    ordcomp.ComponentsList.Add((component, count));
                                }

                                //Populate Components Dictionary
                                ordcomp.ComponentsDictionary.Clear();
                                foreach (var comp in ordcomp.ComponentsList)
                                {
                                    string key = comp.Item1;
                                    int count = comp.Item2;

                                    // Check if the dictionary already contains the component
                                    if (!ordcomp.ComponentsDictionary.ContainsKey(key))
                                    {
                                        ordcomp.ComponentsDictionary.Add(key, count);
                                    }
                                    else
                                    {
                                        ordcomp.ComponentsDictionary[key] += count;
                                    }
                                }

                            }
                            /**********************************************/

                            ordercomps.Add(ordcomp);
                        }
                    }
                    // When a quote number repeats in the file, only the first occurrence is kept
                    // and later ones are ignored.
                    if (!newdic.ContainsKey(quotenumberkey))
                    {
                        newdic.Add(quotenumberkey, ordercomps);
                    }
                }
            }
            return newdic;
        }

        /// <summary>
        /// Reads the Lookups file that SaveCompanyAbbrevByPurchaseIDXML writes into a map from
        /// PurchaseID to abbreviation. If an ID repeats, its first abbreviation is kept. A missing
        /// file throws ArgumentException, and each Lookup element must have both attributes.
        /// </summary>
        private Dictionary<string, string> GetCompanyAbbrevByPurchaseIDFromXML(string filename)
        {

            var newdic = new Dictionary<string, string>();
            XDocument doc = new XDocument();
            if (!File.Exists(filename))
            {
                throw new ArgumentException(filename + " does not exist!");
            }
            doc = XDocument.Load(filename);
            var xroot = doc.Element("Lookups");

            foreach (var p in xroot.Elements())
            { //Note: Lookups is the root element now.
                var purchaseID = p.Attribute("PurchaseID").Value;
                var abbrev = p.Attribute("Abbrev").Value;
                if (!newdic.ContainsKey(purchaseID)) newdic.Add(purchaseID, abbrev);
            }
            return newdic;
        }

        /// <summary>
        /// Reads the PurchasesDates file into a map from PurchaseID to date text, filtered by
        /// report year. "ALL" in any letter case keeps every entry. Any other value is matched as a
        /// plain substring of the date text, so it matches wherever it occurs in that text. If an
        /// ID repeats, its first date is kept.
        /// </summary>
        private Dictionary<string, string> GetPurchasesDatesFromXML(string filename, string reportYear)
        {
            var newdic = new Dictionary<string, string>();
            XDocument doc = new XDocument();
            if (!File.Exists(filename))
            {
                throw new ArgumentException(filename + " does not exist!");
            }
            doc = XDocument.Load(filename);
            var xroot = doc.Element("PurchasesDates");

            foreach (var p in xroot.Elements())
            {
                var purchaseID = p.Attribute("PurchaseID").Value;
                var pdate = p.Attribute("Date").Value;
                if (reportYear.ToUpper() != "ALL")
                {
                    if (pdate.Contains(reportYear) && !newdic.ContainsKey(purchaseID))
                        newdic.Add(purchaseID, pdate);
                }
                else
                {
                    if (!newdic.ContainsKey(purchaseID))
                        newdic.Add(purchaseID, pdate);
                }
            }
            return newdic;
        }


        /// <summary>
        /// Reads the PurchasesDetails file and keeps only details whose PurchaseID is a key of
        /// PurchasesDates. The year filter applied when the dates were loaded therefore carries
        /// over to the details. Every detail element needs the ID, PurchaseID, PartNumber and
        /// Description attributes.
        /// </summary>
        private List<PurchasesDetailExt> GetPurchasesDetailComponentsFromXML(string filename, Dictionary<string, string> PurchasesDates)
        {
            List<PurchasesDetailExt> purchasesdetails = new List<PurchasesDetailExt>();
            XDocument doc = new XDocument();
            if (!File.Exists(filename))
            {
                throw new ArgumentException(filename + " does not exist!");
            }
            doc = XDocument.Load(filename);
            var xroot = doc.Element("PurchasesDetails"); // <== the root document tag is PurchasesDetails

            foreach (var pd in xroot.Elements())
            {
                var pdext = new PurchasesDetailExt()
                {
                    ID = pd.Attribute("ID").Value,
                    PurchaseID = pd.Attribute("PurchaseID").Value,
                    PartNumber = pd.Attribute("PartNumber").Value,
                    Description = pd.Attribute("Description").Value
                };

                if (PurchasesDates.ContainsKey(pdext.PurchaseID))
                {
                    // A detail with no Components element is still kept, with an empty component
                    // dictionary.
                    if (pd.Element("Components") != null) //Handle for the case where there just isn't any components
                    {
                        var components = pd.Element("Components");
                        foreach (var c in components.Elements())
                        {
                            // Each component needs Filename, PartNumber and Qty child elements. A
                            // PurchaseID element stored on the component is not read; the parent
                            // detail's ID is used instead.
                            var filePort = c.Element("Filename").Value;
                            var partNo = c.Element("PartNumber").Value;
                            var qty = c.Element("Qty").Value;
                            var parentpurchaseid = pdext.PurchaseID;
                            var bdc = new BasicCompData()
                            {
                                Filename = filePort,
                                PartNumber = partNo,
                                Qty = Convert.ToDouble(qty),
                                PurchaseID = parentpurchaseid,
                                Date = PurchasesDates[parentpurchaseid],
                            };


                            // Components are keyed by file name within their detail.
                            pdext.ComponentsDictionary.Add(bdc.Filename, bdc);
                        }
                    }
                    purchasesdetails.Add(pdext);
                }
            }
            return purchasesdetails;
        }
        //*********************End Purchase Report Process********************

        #endregion

        #region XML Serialization

        private void SavePurchaseDatesXML(Dictionary<string, string> purchasesdates)
        {
            // Writes the purchase dates in the PurchasesDates/PurchaseDate shape, with PurchaseID
            // and Date attributes, which GetPurchasesDatesFromXML reads back.
            XDocument doc = new XDocument();
            XElement xroot = new XElement("PurchasesDates");
            foreach (var pd in purchasesdates)
            {
                XElement xres = new XElement("PurchaseDate");
                XAttribute xattpi = new XAttribute("PurchaseID", pd.Key);
                xres.Add(xattpi);
                XAttribute xattd = new XAttribute("Date", pd.Value);
                xres.Add(xattd);
                xroot.Add(xres);
            }
            doc.Add(xroot);

            // Output goes to a folder named after _ReportYear, with an XML subfolder that is
            // created if missing. Each save overwrites the previous file of the same name.
            string path = "D:/TEST/" + _ReportYear;
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
            string xmlpath = "D:/TEST/" + _ReportYear + "/XML/";
            if (!Directory.Exists(xmlpath))
                Directory.CreateDirectory(xmlpath);
            doc.Save(xmlpath + "PurchasesDatesXML.XML");
        }

        /// <summary>
        /// Writes details in the shape GetPurchasesDetailComponentsFromXML reads. Only details
        /// whose PurchaseID has an entry in the PurchasesDates field are written. The component
        /// Date is not written; on reading it is restored from the dates file.
        /// </summary>
        private void SavePurchaseDetailsXML(List<PurchasesDetailExt> purchasedetails)
        {
            XDocument doc = new XDocument();
            XElement xroot = new XElement("PurchasesDetails");
            foreach (var pd in purchasedetails)
            {
                if (PurchasesDates.ContainsKey(pd.PurchaseID))
                {
                    // The exact value "All" skips the year and month filter. Any other value,
                    // including "ALL" in capitals, applies it.
                    if (_ReportYear != "All")
                    {
                        // The date text is split on '/': field 0 is read as the month and field 2
                        // as the year. A date text with fewer than three fields makes this throw.
                        var month = PurchasesDates[pd.PurchaseID].Split('/')[0].Trim();
                        var year = PurchasesDates[pd.PurchaseID].Split('/')[2].Trim();

                        // A detail is kept only if its date text contains _ReportYear and its
                        // month number is in _ReportMonths. Example: a date whose first field is 3
                        // survives only when _ReportMonths contains 3.
                        if (!PurchasesDates[pd.PurchaseID].Contains(_ReportYear) || !_ReportMonths.Contains(Convert.ToInt32(month)))
                        {
                            continue;
                        }
                    }

                    XElement xres = new XElement("PurchasesDetail");
                    XAttribute xattid = new XAttribute("ID", pd.ID);
                    xres.Add(xattid);
                    XAttribute xattpi = new XAttribute("PurchaseID", pd.PurchaseID);
                    xres.Add(xattpi);
                    XAttribute xattpn = new XAttribute("PartNumber", pd.PartNumber);
                    xres.Add(xattpn);
                    XAttribute xattd = new XAttribute("Description", pd.Description);
                    xres.Add(xattd);

                    // The Components element is written even when a detail has no components, so
                    // the reader then gets an empty component set.
                    XElement xcomps = new XElement("Components");
                    foreach (var c in pd.ComponentsDictionary)
                    {
                        XElement xcomp = new XElement("Component");
                        XElement xattfn = new XElement("Filename", c.Value.Filename);
                        xcomp.Add(xattfn);
                        XElement xattpn2 = new XElement("PartNumber", c.Value.PartNumber);
                        xcomp.Add(xattpn2);
                        // Qty is written as an element value, and PurchaseID is written per
                        // component even though the reader takes the ID from the parent detail.
                        XElement xattqty = new XElement("Qty", c.Value.Qty);
                        xcomp.Add(xattqty);
                        XElement xattpi2 = new XElement("PurchaseID", c.Value.PurchaseID);
                        xcomp.Add(xattpi2);

                        xcomps.Add(xcomp);
                    }
                    xres.Add(xcomps);
                    xroot.Add(xres);
                }
            }
            doc.Add(xroot);

            string path = "D:/TEST/" + _ReportYear;
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
            string xmlpath = "D:/TEST/" + _ReportYear + "/XML/";
            if (!Directory.Exists(xmlpath))
                Directory.CreateDirectory(xmlpath);
            doc.Save(xmlpath + "PurchaseDetailsXML.XML");
        }

        /// <summary>
        /// Writes the PurchaseID-to-abbreviation lookup as Lookups/Lookup elements with PurchaseID
        /// and Abbrev attributes, the shape GetCompanyAbbrevByPurchaseIDFromXML reads.
        /// </summary>
        private void SaveCompanyAbbrevByPurchaseIDXML(Dictionary<string, string> companyAbbrevByPurchaseID)
        {
            XDocument doc = new XDocument();
            XElement xroot = new XElement("Lookups");
            foreach (var lookup in companyAbbrevByPurchaseID)
            {
                XElement xres = new XElement("Lookup");
                XAttribute xattpi = new XAttribute("PurchaseID", lookup.Key);
                xres.Add(xattpi);
                XAttribute xattab = new XAttribute("Abbrev", lookup.Value);
                xres.Add(xattab);
                xroot.Add(xres);
            }
            doc.Add(xroot);

            string path = "D:/TEST/" + _ReportYear;
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
            string xmlpath = "D:/TEST/" + _ReportYear + "/XML/";
            if (!Directory.Exists(xmlpath))
                Directory.CreateDirectory(xmlpath);
            doc.Save(xmlpath + "CompanyAbbrevByPurchaseIDXML.XML");
        }

        /// <summary>
        /// Writes quotes as Quote elements with a QuoteNumber attribute and an OrderComponents
        /// list. Only the raw Components text of each entry is stored;
        /// GetAllPDQuoteComponentsFromXML rebuilds the parsed list and dictionary from that text.
        /// </summary>
        private void SaveQuoteDataXML(Dictionary<string, List<OrderComponents>> quotedata)
        {
            XDocument doc = new XDocument();
            XElement xroot = new XElement("Quotes");
            foreach (var q in quotedata)
            {
                XElement xres = new XElement("Quote");
                XAttribute xattqn = new XAttribute("QuoteNumber", q.Key);
                xres.Add(xattqn);

                XElement ordercomps = new XElement("OrderComponents");
                foreach (var c in q.Value)
                {
                    XElement res = new XElement("Component");

                    XElement xattid = new XElement("ID", c.ID);
                    res.Add(xattid);

                    XElement xattqn2 = new XElement("QuoteNumber", c.QuoteNumber);
                    res.Add(xattqn2);

                    XElement xattpn = new XElement("PartNumber", c.PartNumber);
                    res.Add(xattpn);

                    XElement xattc = new XElement("Components", c.Components);
                    res.Add(xattc);

                    ordercomps.Add(res);
                }
                xres.Add(ordercomps);
                xroot.Add(xres);
            }
            doc.Add(xroot);

            string path = "D:/TEST/" + _ReportYear;
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
            string xmlpath = "D:/TEST/" + _ReportYear + "/XML/";
            if (!Directory.Exists(xmlpath))
                Directory.CreateDirectory(xmlpath);
            doc.Save(xmlpath + "QuoteDataXML.XML");
        }
        //*********************End XML Serialization**************************
        #endregion XML Serialization

        #region Component Data Report
        /// <summary>
        /// 1.Create a simple detailed data dump (1 line per component) using the same 
        /// format as the linkage table but with podiums.  This would 
        /// generate a few hundred lines.
        /// 
        /// Bill of Materials
        /// Catalog / Web Data
        /// 
        /// Upon the end of the process, user should be prompted for saving the results
        /// in a text file.
        /// In Addition to the text file, user should be prompted for copying into
        /// the clipboard.
        /// </summary>
        private void DataAnalysisCmd_Click(object sender, RoutedEventArgs e)
        {
            // Only user names in the authorized list may run the analysis; everyone else gets an
            // access-denied message.
            if (PDU.Instance.DataAnalysisAuthorizedUsers.Contains(UserInformation.User_Name))
            {
                WaitBorder.Visibility = Visibility.Visible;
                // The border is made visible, then the work is queued through Dispatcher.Invoke at
                // ContextIdle priority. That priority is lower than rendering, so the pending
                // render that shows the wait border is processed before the long analysis starts.
                Thread.Sleep(15);
                Dispatcher.Invoke(() =>
                {
                    // Without an internet connection the analysis is skipped silently, and the
                    // border is still hidden afterwards.
                    if (Utilities.Utilities.IsInternetAvailable)
                    {
                        PerformComponentDataAnalysis();
                    }

                    WaitBorder.Visibility = Visibility.Hidden;
                }, DispatcherPriority.ContextIdle);
            }
            else
            {
                MessageBox.Show("You do not have permission to run this report.", "Access Denied", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Runs the component report after a Yes/No confirmation, and only when the current user is
        /// the development user. It uses the same wait-border and dispatcher pattern as the handler
        /// above.
        /// </summary>
        private void ComponentDataReport1Cmd_Click(object sender, RoutedEventArgs e)
        {
            if (PDU.Instance.User_Name == PDU.Instance.DevUser)
            {
                var result = MessageBox.Show("Run the special Component Data Report?", "Confirmation", MessageBoxButton.YesNo);
                if (result == MessageBoxResult.Yes)
                {
                    WaitBorder.Visibility = Visibility.Visible;
                    Thread.Sleep(15);
                    Dispatcher.Invoke(() =>
                    {
                        if (Utilities.Utilities.IsInternetAvailable)
                        {
                            ComponentDataReport1();
                        }
                        WaitBorder.Visibility = Visibility.Hidden;
                    }, DispatcherPriority.ContextIdle);
                }
            }
            else
            {
                MessageBox.Show("You do not have permission to run this report.", "Access Denied", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        //******************************
        //Show SQL for specific parts
        //******************************
        private void SpecificPartsUsageReportCmd_Click(object sender, RoutedEventArgs e)
        {
            // For the development user only, prompts for part numbers and then for purchase IDs,
            // and shows a SQL query text for each that the user can copy. The text is only
            // displayed, not run. The purchase-ID prompt appears even if the first prompt was
            // cancelled. For any other user the handler does nothing and shows no message.
            if (PDU.Instance.User_Name == PDU.Instance.DevUser)
            {
                UserPromptWindow win1 = new UserPromptWindow("Specify Part Numbers", new List<FieldType>()
                {
                    new FieldType()
                    {
                        Name = "PartNumbers",
                        Description = "Part Numbers separated by commas",
                        FieldWidth = 400,
                        Value = "CS-2496-BCP, CS-2496-BCPSET, CS-2496-BRKT, CS-2496-COVER, CS-2479-BHS",
                        ReadOnly = false,
                    }
                }, true, true);
                win1.Topmost = true;
                win1.ShowDialog();

                if (!win1.Cancel)
                {
                    // Commas separate the entries, and each one is trimmed before use. Any single
                    // quote is doubled so it stays inside the SQL string literal.
                    var partlist = win1.Fields["PartNumbers"].Value.Split(',').ToList();
                    string sqlData = string.Format(@"SELECT [PurchaseID],[PartID],[PartNumber],[Description],[Manufacturer],[Material],[Color],[Qty],[MSRP],[Discount],[DistributorCost],[TotalCost],[Backordered],[Surcharge] FROM [Operations].[dbo].[PurchasesParts] WHERE [PartNumber] = ");
                    foreach (var part in partlist)
                    {
                        sqlData += string.Format(@"'{0}' OR [PartNumber] = ", part.Trim().Replace("'", "''"));
                    }
                    // Every part appends "'value' OR [PartNumber] = ", and the last 19 characters,
                    // the final " OR [PartNumber] = ", are cut off. Example: parts A and B end as
                    // "= 'A' OR [PartNumber] = 'B'". Empty input still gives one clause comparing
                    // with ''.
                    sqlData = sqlData.Substring(0, sqlData.Length - 19);
                    var scrollmsgbox = new ScrollerMsgBox("SQL Script", sqlData, "Courier New", System.Windows.Media.Brushes.WhiteSmoke, 1280, 400);
                    scrollmsgbox.ShowDialog();
                }

                var win2 = new UserPromptWindow("Specify Purchase IDs", new List<FieldType>()
                {
                    new FieldType()
                    {
                        Name = "PurchaseIDs",
                        Description = "Purchase IDs separated by commas",
                        FieldWidth = 400,
                        Value = "cb352f74699e30daae28, 03f181ffcd9bb955441b, 4522a63a33e7a7458ebe, 3ac2c7531ac15f79ef7d, 633b67a83af461bcf8af, f30f15f0fe3e3f8ac960, ee5fc2c721ce2cffdc55",
                        ReadOnly = false,
                    }
                }, true, true);
                win2.Topmost = true;
                win2.ShowDialog();

                if (!win2.Cancel)
                {
                    var purchaseidlist = win2.Fields["PurchaseIDs"].Value.Split(',').ToList();
                    string sqlData = string.Format(@"SELECT [Date],[ProjectName],[CompanyName],[CompanyAbbrev],[PDUserName],[PurchaseID],[SONumber],[BONumber],[ContactName],[SalesResponsibleFirstName],[SalesResponsibleLastName],[ProjectNumber] FROM [Operations].[dbo].[Purchases] WHERE [PurchaseID] = ");
                    
                    foreach (var purchaseid in purchaseidlist)
                    {
                        sqlData += string.Format(@"'{0}' OR [PurchaseID] = ", purchaseid.Trim().Replace("'", "''"));
                    }
                    // The final " OR [PurchaseID] = " is also 19 characters long, so the same cut
                    // leaves the query ending with the last quoted purchase ID.
                    sqlData = sqlData.Substring(0, sqlData.Length - 19);
                    var scrollmsgbox = new ScrollerMsgBox("SQL Script", sqlData, "Courier New", System.Windows.Media.Brushes.WhiteSmoke, 1280, 400);
                    scrollmsgbox.ShowDialog();
                }
            }
        }

        #endregion Component Data Report

        #region Dashboard Commands

        /// <summary>
        /// Opens the designboard window modally; the main window waits until it closes.
        /// </summary>
        private void DesignboardCommand_Click(object sender, RoutedEventArgs e)
        {
            var w = new QuavivanDesignboard();
            w.ShowDialog();
        }


        #endregion
    }
}
