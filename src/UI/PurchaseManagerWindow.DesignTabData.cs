/*
 * Loads the data behind the purchase manager window and turns a saved design tab into a
 * DesignTabInformation object. GetData fills the combo boxes and can then render the main window's
 * announcements. The combo boxes are filled from list-type tables cached on _MainWindow, and a
 * table is read from the database only when it is asked for or its cache is empty. The distributor
 * lookups scan _MainWindow.DistributorCompanies, with one company name aliased in each direction.
 * GetDesignTabData reads the StructureProperties, DesignLock, ColorScheme, Component2D,
 * SurfaceMounts and ThumbnailImage children, and StructureProperties must be read first because
 * the lock checks compare against the structure number it sets.
 */
using Microsoft.Win32;
using MySql.Data.MySqlClient;
using PlayDesignerData.COLOR;
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Windows.Media;
using System.Xml.Linq;
using Application = System.Windows.Application;
using Binding = System.Windows.Data.Binding;
using Brushes = System.Windows.Media.Brushes;
using Button = System.Windows.Controls.Button;
using CheckBox = System.Windows.Controls.CheckBox;
using ComboBox = System.Windows.Controls.ComboBox;
using DataFormats = System.Windows.Forms.DataFormats;
using DataObject = System.Windows.Forms.DataObject;
using DockPanel = System.Windows.Controls.DockPanel;
using FontFamily = System.Windows.Media.FontFamily;
using Image = System.Windows.Controls.Image;
using ListBox = System.Windows.Controls.ListBox;
using MenuItem = System.Windows.Controls.MenuItem;
using MessageBox = System.Windows.MessageBox;
using MessageBoxButton = System.Windows.MessageBoxButton;
using Panel = System.Windows.Controls.Panel;
using Path = System.Windows.Shapes.Path;
using TextBox = System.Windows.Controls.TextBox;
using UserControl = System.Windows.Controls.UserControl;

namespace PurchaseManager.UI
{
    /// <summary>
    /// Interaction logic for PurchaseManagerWindow.xaml
    /// </summary>
    public partial class PurchaseManagerWindow : Window
    {
        /// <summary>
        /// Times PopulateComboBoxes and, when LoadAnnouncements is true, the creation of every
        /// announcement, collecting the timings in a local message string. Each time is rounded to
        /// two decimals, and a time over 60 is turned into minutes without rounding again. For
        /// example, 90.5 seconds becomes 1.508333… minutes.
        /// </summary>
        private void GetData(bool LoadAnnouncements)
        {
            string message = string.Empty;
            Stopwatch sw = new Stopwatch();
            sw.Start();
            // Passing false means each list is read from the database only when its cache on
            // _MainWindow is still empty; otherwise the cached list is reused.
            this.PopulateComboBoxes(false, "All");
            sw.Stop();
            var seconds = Math.Round(sw.Elapsed.TotalSeconds, 2);
            // sw2 is created outside the announcement branch, so its Elapsed stays zero when
            // LoadAnnouncements is false and the second timing reads 0 seconds.
            Stopwatch sw2 = new Stopwatch();
            string unit = "seconds";
            if (seconds > 60)
            {
                seconds = seconds / 60;
                unit = "minutes";
            }
            message += String.Format("PopulateComboBoxes took {0} {1}\n", seconds, unit);
            if (LoadAnnouncements == true)
            {
                sw2.Start();
                // Do announcements from oldest to newest.
                var orderedannouncements = _MainWindow.Announcements.OrderBy(a => DateTime.Parse((a.Date), CultureInfo.GetCultureInfo("en-us")));

                foreach (AnnouncementData announcement in orderedannouncements)
                {
                    this.CreateAnnouncement(announcement);
                }
                sw2.Stop();
            }

            var seconds2 = Math.Round(sw2.Elapsed.TotalSeconds, 2);
            string unit2 = "seconds";
            if (seconds2 > 60)
            {
                seconds2 = seconds2 / 60;
                unit2 = "minutes";
            }
            message += String.Format("CreateAnnouncements took {0} {1}\n", seconds2, unit2);
        }


        /// <summary>
        /// Puts one announcement (title, date and its read-only content) at the top of the
        /// announcements list.
        /// </summary>
        private void CreateAnnouncement(AnnouncementData announcement)
        {
            // The block stacks a bold 14-point title, the date text exactly as stored, and then
            // the content box.
            StackPanel announcementBlock = new StackPanel { Orientation = System.Windows.Controls.Orientation.Vertical };
            announcementBlock.Children.Add(new TextBlock { Text = announcement.Title, FontWeight = FontWeights.Bold, FontSize = 14 });
            announcementBlock.Children.Add(new TextBlock { Text = announcement.Date, FontSize = 12 });

            System.Windows.Controls.RichTextBox announcementContent = new System.Windows.Controls.RichTextBox
            {
                IsReadOnly = true,
                BorderThickness = new Thickness(0),
                Background = Brushes.Transparent
            };

            // A FlowDocument can belong to one RichTextBox only, so an earlier owner gets a blank
            // one first.
            if (announcement.ContentFD.Parent is System.Windows.Controls.RichTextBox owner)
                owner.Document = new FlowDocument();
            announcementContent.Document = announcement.ContentFD;
            announcementBlock.Children.Add(announcementContent);

            // Inserting at index 0 puts each new block above the ones added before it. Callers
            // therefore feed announcements oldest first, so the newest one ends up on top.
            AnnoucementsVerticalStack.Children.Insert(0, announcementBlock);
        }

        /// <summary>
        /// Shows the main window's announcements again, oldest first so the newest ends on top.
        /// </summary>
        private void ReloadAnnoucements()
        {
            // Clearing first stops announcements from piling up on repeated reloads. The
            // FlowDocuments are still owned by the removed RichTextBoxes, and CreateAnnouncement
            // detaches them before reusing them.
            AnnoucementsVerticalStack.Children.Clear();

            foreach (AnnouncementData announcement in _MainWindow.Announcements.OrderBy(a => DateTime.Parse((a.Date), CultureInfo.GetCultureInfo("en-us"))))
                CreateAnnouncement(announcement);

            // Scrolls back to the top, where the newest announcement sits after the reverse
            // insertion.
            AnnoucementsScroller.ScrollToTop();
        }

        /// <summary>
        /// Fills the project type and contract combo boxes from the main window's list types.
        /// With loadFromDatabase, or while a list is still empty, the list is read from its table
        /// first. tableName "All" does every list.
        /// </summary>
        public void PopulateComboBoxes(bool loadFromDatabase, string tableName)
        {
            // Any tableName other than "All" or one of the four table names matches no branch, and
            // the method does nothing.
            if (tableName == "All" || tableName == "ProjectType")
            {
                if (loadFromDatabase || _MainWindow.ProjectTypes.Count == 0)
                    _MainWindow.ProjectTypes = GetListTypesFromDatabase("ProjectType");
                PopulateListTypeComboBox(ProjectTypeCb, _MainWindow.ProjectTypes);
            }

            if (tableName == "All" || tableName == "ContractType")
            {
                if (loadFromDatabase || _MainWindow.ContractTypes.Count == 0)
                    _MainWindow.ContractTypes = GetListTypesFromDatabase("ContractType");
                PopulateListTypeComboBox(PurchasingContractCb, _MainWindow.ContractTypes);
            }

            // Customer and install types are only cached on _MainWindow; no combo box is filled
            // for them here.
            if (tableName == "All" || tableName == "CustomerType")
            {
                if (loadFromDatabase || _MainWindow.CustomerTypes.Count == 0)
                    _MainWindow.CustomerTypes = GetListTypesFromDatabase("CustomerType");
            }

            if (tableName == "All" || tableName == "InstallType")
            {
                if (loadFromDatabase || _MainWindow.InstallTypes.Count == 0)
                    _MainWindow.InstallTypes = GetListTypesFromDatabase("InstallType");
            }
        }

        /// <summary>
        /// A null result counts as a failed read. The call is repeated after each
        /// Utilities.ThreadDelay until a list comes back, so the caller waits that long. An empty
        /// list is returned as it is.
        /// </summary>
        private List<SQLTables.ListType> GetListTypesFromDatabase(string tableName)
        {
            List<SQLTables.ListType> listTypes = GALMELIN_Quavivan.GetAllListTypesFromDatabase(tableName);
            while (listTypes == null)
            {
                Utilities.Utilities.ThreadDelay();
                listTypes = GALMELIN_Quavivan.GetAllListTypesFromDatabase(tableName);
            }

            return listTypes;
        }

        /// <summary>
        /// "Not Specified" is shown to Quavivan users only, so the positions match
        /// GALMELIN_Operations.GetListTypeSelectedIndexFromValue.
        /// </summary>
        private void PopulateListTypeComboBox(ComboBox cb, List<SQLTables.ListType> listTypes)
        {
            // Clearing first keeps a refresh from adding the entries a second time.
            cb.Items.Clear();
            foreach (SQLTables.ListType listType in listTypes)
            {
                // The user class is upper-cased before the comparison, so any casing of that class
                // name keeps the "Not Specified" entry visible. For every other user the entry is
                // skipped, which shifts the positions of all the entries after it.
                if (listType.Type == "Not Specified" && _MainWindow.UserInformation.UserClass.ToUpper() != "QUAVIVAN")
                    continue;

                cb.Items.Add(new ComboBoxItem() { Content = listType.Type });
            }
        }


        /// <summary>
        /// Gets the full company name along with the other information pulled from the database for a given company name.
        /// </summary>
        /// <param name="companyname"></param>
        /// <returns></returns>
        public DistributorCompanyExt GetDistributorFromCompanyName(string companyname)
        {
            // When nothing matches, the new default object is returned rather than null, so
            // callers must check its fields to detect a miss.
            DistributorCompanyExt d = new DistributorCompanyExt();

            string name = string.Empty;

            // "Quavivan Systems" is looked up as the "Belrerio Craft, Inc." record. Every other
            // name must match Company_Name exactly and case-sensitively.
            name = companyname == "Quavivan Systems" ? "Belrerio Craft, Inc." : companyname;

            // Linear scan over the dictionary values. If several entries share a Company_Name, the
            // first one in enumeration order is returned.
            foreach (KeyValuePair<string, DistributorCompanyExt> dk in _MainWindow.DistributorCompanies)
            {
                if (dk.Value.Company_Name == name)
                    return dk.Value;
            }

            return d;
        }


        /// <summary>
        /// Gets the full company name along with the other information pulled from the database for a given company abbreviation.
        /// </summary>
        /// <param name="abbrev"></param>
        /// <returns></returns>
        public DistributorCompanyExt GetDistributorFromAbbrev(string abbrev)
        {
            // As with the name lookup, a miss returns a new default object instead of null.
            DistributorCompanyExt d = new DistributorCompanyExt();
            foreach (KeyValuePair<string, DistributorCompanyExt> dk in _MainWindow.DistributorCompanies)
            {
                // Skips the "Belrerio Craft, Inc." entry even when its abbreviation matches, so a
                // shared abbreviation resolves to a different company. If that company is the only
                // match, the empty object is returned.
                if (dk.Value.Company_Name_Abbrev == abbrev && dk.Value.Company_Name == "Belrerio Craft, Inc.")
                {
                    continue;
                }
                else if (dk.Value.Company_Name_Abbrev == abbrev)
                    return dk.Value;
            }

            return d;
        }

        /// <summary>
        /// Builds a DesignTabInformation from one design tab element and keeps the element itself
        /// on the result. The element must have StructureProperties and DesignLock children,
        /// because First() throws InvalidOperationException when either is missing. The username
        /// parameter is not read by this method.
        /// </summary>
        public static DesignTabInformation GetDesignTabData(XElement designTabElement, string username)
        {
            DesignTabInformation r = new DesignTabInformation();
            r.XElement = designTabElement;

            string ct = String.Empty;
            string du = String.Empty;
            string hd = String.Empty;
            List<string> ids = new List<string>();
            Dictionary<string, string> ColorSchemePrefixes = new Dictionary<string, string>();
            string basecolorscheme = String.Empty;
            string output = String.Empty;

            Stopwatch sw = new Stopwatch();
            sw.Start();

            string status = string.Empty;

            var el1 = designTabElement.Elements("StructureProperties");

            // The Header attribute becomes PartNumber. Header and StructureName are taken later
            // from the element's first attribute, whatever its name.
            if (designTabElement.Attributes().Count() > 0 && designTabElement.Attribute("Header") != null)
            {
                r.PartNumber = designTabElement.Attribute("Header").Value;
            }

            // Unknown attribute names are ignored. ModelNumber and StructureNumber both set
            // StructureNumber, so whichever comes later in the element wins. Every count case uses
            // Convert.ToInt32, which throws FormatException on empty or non-numeric text.
            foreach (var var in el1.First().Attributes())
            {
                switch (var.Name.LocalName)
                {
                    case "AgeRange":
                        r.AgeRange = var.Value;
                        break;
                    case "ModelNumber":
                        r.StructureNumber = var.Value;
                        break;
                    case "StructureNumber":
                        r.StructureNumber = var.Value;
                        break;
                    case "DrawnBy":
                        r.DrawnBy = var.Value;
                        break;
                    case "SystemType":
                        r.SystemType = var.Value;
                        // The comparison is case-insensitive, so "Round5" becomes "R5" and
                        // "round305" becomes "R35". Any other value is kept as written.
                        if (r.SystemType.ToUpper() == "ROUND5") r.SystemType = "R5";
                        if (r.SystemType.ToUpper() == "ROUND305") r.SystemType = "R35";
                        break;
                    case "ProductType":
                        r.ProductType = var.Value;
                        break;
                    case "MountingType":
                        // The four exact spellings are kept, with a trailing underscore stripped,
                        // so "Surface_Mount_" becomes "Surface_Mount". Any other value is chosen
                        // by its first letter: "s…" gives Surface_Mount, while "i…" or anything
                        // else gives In_Ground. An empty value makes Substring(0, 1) throw.
                        if (var.Value.ToString() == "In_Ground" || var.Value.ToString() == "In_Ground_" || var.Value.ToString() == "Surface_Mount" || var.Value.ToString() == "Surface_Mount_")
                            if (var.Value.ToString().Substring(var.Value.ToString().Length - 1) == "_")
                                r.MountingType = var.Value.ToString().Substring(0, var.Value.ToString().Length - 1);
                            else
                                r.MountingType = var.Value.ToString();
                        else
                            if (var.Value.ToString().Substring(0, 1).ToUpper() == "I")
                        {
                            r.MountingType = "In_Ground";
                        }
                        else if (var.Value.ToString().Substring(0, 1).ToUpper() == "S")
                        {
                            r.MountingType = "Surface_Mount";
                        }
                        else
                        {
                            r.MountingType = "In_Ground";
                        }
                        break;
                    case "UseZoneLength":
                        r.UseZoneLength = var.Value.ToString();
                        break;
                    case "UseZoneWidth":
                        r.UseZoneWidth = var.Value.ToString();
                        break;
                    case "ElevatedCount":
                        // Long attribute names fill EC, AC, RC, GC and TC. The short names "EC"
                        // through "TC" fill the separate OEC through OTC fields.
                        r.ADA_Counts.EC = Convert.ToInt32(var.Value);
                        break;
                    case "AccessibleCount":
                        r.ADA_Counts.AC = Convert.ToInt32(var.Value);
                        break;
                    case "RampAccessibleCount":
                        r.ADA_Counts.RC = Convert.ToInt32(var.Value);
                        break;
                    case "GroundCount":
                        r.ADA_Counts.GC = Convert.ToInt32(var.Value);
                        break;
                    case "TypeCount":
                        r.ADA_Counts.TC = Convert.ToInt32(var.Value);
                        break;
                    case "EC":
                        r.ADA_Counts.OEC = Convert.ToInt32(var.Value);
                        break;
                    case "AC":
                        r.ADA_Counts.OAC = Convert.ToInt32(var.Value);
                        break;
                    case "RC":
                        r.ADA_Counts.ORC = Convert.ToInt32(var.Value);
                        break;
                    case "GC":
                        r.ADA_Counts.OGC = Convert.ToInt32(var.Value);
                        break;
                    case "TC":
                        r.ADA_Counts.OTC = Convert.ToInt32(var.Value);
                        break;
                    case "CollarCount":
                        r.CollarCount = Convert.ToInt32(var.Value);
                        break;
                    case "CollarCountR35":
                        r.CollarCountR35 = Convert.ToInt32(var.Value);
                        break;
                    case "DTD_HW2_Count":
                        r.DTD_HW2 = Convert.ToInt32(var.Value);
                        break;
                    case "DTD_HW3_Count":
                        r.DTD_HW3 = Convert.ToInt32(var.Value);
                        break;
                    case "EHW":
                        r.EHW_Count = Convert.ToInt32(var.Value);
                        break;
                    case "EHW_Override":
                        r.EHW_Count_Override = Convert.ToInt32(var.Value);
                        break;
                    case "PostMaterial":
                        // An empty PostMaterial becomes "Steel". If the attribute is absent,
                        // PostMaterial keeps whatever default DesignTabInformation gives it.
                        if (var.Value.ToString() != string.Empty)
                            r.PostMaterial = var.Value.ToString();
                        else
                            r.PostMaterial = "Steel";
                        break;
                    default:
                        break;
                }
            }
            // This runs after the loop, so any non-structure product gets SystemType "None"
            // whatever the attribute said. The check is case-insensitive.
            if (r.ProductType.ToUpper() != "STRUCTURE")
                r.SystemType = "None";
            var el2 = designTabElement.Elements("DesignLock");

            bool foundlockvalue = false;
            bool foundlockdate = false;
            
            // Only LockValue and LockDate are handled; other DesignLock attributes fall through
            // the switch with no effect.
            foreach (var var in el2.First().Attributes())
            {
                switch (var.Name.LocalName)
                {
                    case "LockValue":
                        var lockval = var.Value;
                        // LockPrice stays "---" when the value is empty, does not split into
                        // exactly five '~'-separated fields, or names another structure.
                        r.LockPrice = "---";
                        var lv = new List<string>();
                        if (lockval != string.Empty)
                        {
                            lv = PurchaseManager.Utilities.Security.Decrypt(lockval, Salt).Split('~').ToList();

                            if (lv.Count == 5)
                            {
                                double value = lv[0] == null ? 0 : Convert.ToDouble(lv[0]);
                                string dtdmodelnum = lv[1] == null ? "---" : lv[1];
                                string stationname = lv[2] == null ? "---" : lv[2];
                                string lockuser = lv[3] == null ? "---" : lv[3];
                                string machinename = lv[4] == null ? "---" : lv[4];

                                if (dtdmodelnum == r.StructureNumber)
                                {
                                    // The price is shown through ConvertToCurrencyText, and
                                    // foundlockvalue records that the lock belongs to this
                                    // structure.
                                    r.LockPrice = StringUtilities.ConvertToCurrencyText(value);
                                    foundlockvalue = true;
                                }
                            }
                        }
                        break;
                    case "LockDate":
                        var lockdate = var.Value;
                        // LockDate follows the same pattern: it stays "---" unless the decrypted
                        // text has five fields and names this structure.
                        r.LockDate = "---";
                        var ld = new List<string>();
                        if (lockdate != string.Empty)
                        {
                            ld = PurchaseManager.Utilities.Security.Decrypt(var.Value, Salt).Split('~').ToList();

                            if (ld.Count == 5)
                            {
                                // Only the text before the first space is kept, so "3/4/2020
                                // 10:15:00 AM" becomes "3/4/2020".
                                string date = ld[0] == null ? "---" : ld[0].Split(' ')[0];
                                string dtdmodelnum = ld[1] == null ? "---" : ld[1];
                                string stationname = ld[2] == null ? "---" : ld[2];
                                string lockuser = ld[3] == null ? "---" : ld[3];
                                string machinename = ld[4] == null ? "---" : ld[4];

                                if (dtdmodelnum == r.StructureNumber)
                                {
                                    r.LockDate = date;

                                    // The server time is fetched as the starting value for
                                    // lockdatetime. A failed DateTime.Parse is caught and leaves
                                    // that value in place.
                                    DateTime currdatetime = GALMELIN_Operations.GetSQLServerTime();

                                    DateTime lockdatetime = currdatetime;
                                    bool datesvalid = false;

                                    if (date != string.Empty)
                                    {
                                        try
                                        {
                                            lockdatetime = DateTime.Parse(date);
                                        }
                                        catch
                                        {

                                        }

                                        // datesvalid is set after the try block, so any non-empty
                                        // date text counts as found, whether or not it parsed.
                                        datesvalid = true;
                                    }

                                    foundlockdate = datesvalid;
                                }
                            }
                        }
                        break;
                }
            }
            // Both branches apply the same rule: the tab is "Locked" only when the price and the
            // date were both decrypted and both name this structure.
            if (r.ProductType == "Structure")
            {
                if (foundlockvalue == true && foundlockdate == true)
                    r.LockState = "Locked";
                else
                {
                    r.LockState = "Unlocked";
                }
            }
            else
            {
                if (foundlockvalue == true && foundlockdate == true)
                    r.LockState = "Locked";
                else
                    r.LockState = "Unlocked";
            }

            string name = "DesignTab";
            try
            {
                // If the element has no attributes, FirstAttribute is null. The exception is
                // caught, which leaves Header, StructureName and both surfacing fields unset.
                name = designTabElement.FirstAttribute.Value;
                r.Header = name;
                r.StructureName = name;
                // A missing SurfacingType or SurfacingDepth attribute becomes an empty string.
                r.SurfacingType = designTabElement.Element("StructureProperties").Attribute("SurfacingType") != null ? designTabElement.Element("StructureProperties").Attribute("SurfacingType").Value : "";
                r.SurfacingDepth = designTabElement.Element("StructureProperties").Attribute("SurfacingDepth") != null ? designTabElement.Element("StructureProperties").Attribute("SurfacingDepth").Value : "";
            }
            catch
            {

            }

            Dictionary<string, string> basecomponentprefixes = new Dictionary<string, string>();

            string designtabbasecolorscheme = "None";

            // BaseColorScheme stays "None" unless the ColorScheme element carries a
            // BaseColorScheme attribute.
            if (designTabElement.Element("ColorScheme") != null && designTabElement.Element("ColorScheme").Attribute("BaseColorScheme") != null)
                designtabbasecolorscheme = designTabElement.Element("ColorScheme").Attribute("BaseColorScheme").Value;

            r.BaseColorScheme = designtabbasecolorscheme;

            var el3 = designTabElement.Elements("ColorScheme").Descendants().Select(element => element);

            // "GALREDOR" is the fallback scheme name. It is replaced by a clone of the named base
            // scheme when the ColorManager knows that scheme. Cloning keeps the per-tab updates
            // below from changing the shared scheme.
            r.TabColorScheme.Name = "GALREDOR";
            r.ColorScheme = "GALREDOR";

            // If the ColorManager does not know the base scheme, TabColorScheme keeps its existing
            // object, now named "GALREDOR".
            if (ColorManager.Instance.ColorSchemeDictionary.ContainsKey(r.BaseColorScheme))
                r.TabColorScheme = PlayDesignerData.COLOR.ColorManager.Instance.ColorSchemeDictionary[r.BaseColorScheme].Clone() as ColorScheme;

            //Get Unique prefixes for customized parts
            var uniqueprefixes = new List<string>();
            // Every descendant of ColorScheme must carry Prefix and Color attributes. A missing
            // attribute throws a NullReferenceException, which this loop does not catch. The
            // settings are applied in document order.
            foreach (var e in el3)
            {
                PlayDesignerData.COLOR.ColorSetting setting = new PlayDesignerData.COLOR.ColorSetting();
                var prefix = e.Attribute("Prefix").Value;
                if (!uniqueprefixes.Contains(prefix))
                    uniqueprefixes.Add(prefix);

                var color = e.Attribute("Color").Value;

                // Normalises the stored color text before it reaches UpdateScheme: the "Burgandy"
                // spelling becomes "Burgundy", and underscores become spaces, so "Forest_Green"
                // becomes "Forest Green".
                if (color == "Burgandy")
                    color = "Burgundy";

                if (color.Contains("_"))
                {
                    color = color.Replace("_", " ");
                }

                r.TabColorScheme.UpdateScheme(prefix, color);
            }

            var el5 = designTabElement.Elements("SurfaceMounts").Descendants().Select(element => element);

            var el6 = designTabElement.Elements("Component2D").Select(element => element);

            // This counts every Component2D element, including any whose ID repeats and is dropped
            // below. It can therefore be larger than Component2DDictionary.Count.
            r.ComponentCount = el6.Count();

            foreach (var a in el6)
            {
                // The ID, FileName, PartNumber and QtyOverride child elements are required. A
                // malformed ID makes the Guid constructor throw. A non-numeric QtyOverride leaves
                // qtyoverride at 0.
                Guid guid = new Guid(a.Element("ID").Value);
                string filename = a.Element("FileName").Value;
                string partnumber = a.Element("PartNumber").Value;
                int qtyoverride = 0;
                Int32.TryParse(a.Element("QtyOverride").Value, out qtyoverride);
                // A missing NEPIPBOX element is read as "0". Only "4" or "6" set the box flags;
                // any other value leaves them at their defaults.
                string nepipbox = a.Element("NEPIPBOX") != null ? a.Element("NEPIPBOX").Value : "0";

               
                Component2D comp2d = new Component2D() { ID = guid, FileName = filename, PartNumber = partnumber, QtyOverride = qtyoverride };
                if (nepipbox != "0")
                {
                    if(nepipbox == "4")
                    {
                        comp2d.NEPIPBOX4 = true;
                        comp2d.NEPIPBOX6 = false;
                    }
                    else if(nepipbox == "6")
                    {
                        comp2d.NEPIPBOX4 = false;
                        comp2d.NEPIPBOX6 = true;
                    }
                    
                }
                
                if (a.Element("ColorOverrides") != null)
                {
                    // Per-component color overrides are kept with the color text as stored, not
                    // normalised. The first setting for a prefix wins, and a setting missing
                    // Prefix or Color is skipped by the catch.
                    var elemcoloroverrides = a.Element("ColorOverrides").Elements("ColorSetting");

                    foreach (XElement e in elemcoloroverrides)
                    {
                        try
                        {
                            var prefix = e.Attribute("Prefix").Value;
                            var color = e.Attribute("Color").Value;

                            if (!comp2d.ColorOverrides.ContainsKey(prefix))
                                comp2d.ColorOverrides.Add(prefix, color);
                        }
                        catch (Exception)
                        {
                            //do nothing, just continue with next prefix item
                        }
                    }

                }

                // When two components share an ID, the first one read is kept and the later one is
                // discarded.
                if (!r.Component2DDictionary.ContainsKey(guid))
                    r.Component2DDictionary.Add(guid, comp2d);
            }

            // A surface mount is listed only when both PartNumber and Qty are non-empty. A
            // non-numeric Qty is stored as 0. Repeated part numbers stay as separate tuples.
            foreach (var a in el5)
            {
                if (a.Attribute("PartNumber") != null && a.Attribute("PartNumber").Value != string.Empty)
                    if (a.Attribute("Qty") != null && a.Attribute("Qty").Value != string.Empty)
                    {
                        int qty = 0;
                        Int32.TryParse(a.Attribute("Qty").Value, out qty);
                        string partnumber = a.Attribute("PartNumber").Value;
                        r.SurfaceMountList.Add(new ValueTuple<string, int>(partnumber, qty));
                    }
            }




            try
            {
                // The ViewName is read into a local only. The thumbnail is taken by
                // base64-decoding the first attribute of the first ByteArray descendant. If there
                // is no ByteArray or the text is not valid base64, the catch leaves
                // ThumbnailByteArray unset.
                var el7 = designTabElement.Elements("ThumbnailImage");
                if (el7 != null && el7.Count() > 0)
                {
                    foreach (var var in el7.First().Attributes())
                    {
                        switch (var.Name.LocalName)
                        {
                            case "ViewName":

                                hd = var.Value;
                                break;
                        }
                    }

                    var el8 = el7.Descendants("ByteArray").Attributes().Select(barray => barray);

                    r.ThumbnailByteArray = Convert.FromBase64String((el8.First()).Value);
                }
            }
            catch
            {

            }



            // The elapsed load time, rounded to two decimals, is written to the console, not to
            // the window.
            sw.Stop();
            var seconds = Math.Round(sw.Elapsed.TotalSeconds, 2);

            Console.WriteLine(String.Format("DesignTab Loaded in {0} seconds", seconds));
            return r;

        }
    }
}
