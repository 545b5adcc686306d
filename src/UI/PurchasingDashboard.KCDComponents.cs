/*
 * Event handlers and helpers for the purchasing dashboard window. The clear-search buttons reset
 * their fields and, if the user answers Yes, search again from page 1. Two consistency checks
 * compare dashboard lines with project names and detail counts that are loaded from the database
 * only when needed, then rename or delete entries. The KCD reader turns design tabs into
 * DesignTabInformation objects. It resolves each component through LoadConvertComponent2D, which
 * can download library files over SFTP through CheckUpdateComponent, and registers 3D models
 * through LoadComponent3D. Two CSV helpers read a purchase-ID-to-PO file and invert it into a
 * PO-to-purchase-ID map.
 */
using Newtonsoft.Json;
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Media3D;
using MimeKit;
using MailKit.Net.Smtp;
using System.Windows.Input;
using Microsoft.Win32;
using DataTable = System.Data.DataTable;
using MessageBox = System.Windows.MessageBox;
using PurchaseManager.UI.Helpers;

namespace PurchaseManager.UI 
{
    public partial class PurchasingDashboard : Window
    {
        #region Form functions and events

        private void ClearProjectNameBtn_Click(object sender, RoutedEventArgs e)
        {
            // The text is cleared before the prompt, so answering No leaves the box empty but does
            // not search again.
            SearchProjectNameTb.Text = string.Empty;
            // ConfirmMessage is both the caption and, with "?" appended, the question.
            var result = MessageBox.Show(ConfirmMessage + "?", ConfirmMessage, MessageBoxButton.YesNo, MessageBoxImage.Question);
            // _PageNumber is reset to 1 before RequestSearch so the new criteria start on the
            // first page rather than the page last viewed.
            if (result == MessageBoxResult.Yes)
            { _PageNumber = 1; RequestSearch(_PageNumber); }
        }

        private void ClearDesignerBtn_Click(object sender, RoutedEventArgs e)
        {
            // Same pattern as the project name box: clear first, then search from page 1 only on
            // Yes.
            SearchDesignerTb.Text = string.Empty;
            var result = MessageBox.Show(ConfirmMessage + "?", ConfirmMessage, MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            { _PageNumber = 1; RequestSearch(_PageNumber); }
        }

        private void ClearAllCriteriaBtn_Click(object sender, RoutedEventArgs e)
        {
            // Clears the proposal number, the company filter and the project name; the designer
            // box is left as it is.
            SearchProposalNumTb.Text = string.Empty;
            // The SelectionChanged handler is detached while the index is reset to 0, because that
            // handler would otherwise start its own search at once, before the prompt below is
            // answered; it is reattached straight after.
            CompanyNameCb.SelectionChanged -= new SelectionChangedEventHandler(CompanyNameCb_SelectionChanged);
            CompanyNameCb.SelectedIndex = 0;
            CompanyNameCb.SelectionChanged += new SelectionChangedEventHandler(CompanyNameCb_SelectionChanged);
            SearchProjectNameTb.Text = string.Empty;
            var result = MessageBox.Show(ConfirmMessage + "?", ConfirmMessage, MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            { _PageNumber = 1; RequestSearch(_PageNumber); }
        }

        private void CompanyNameCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Any change of company runs a search from page 1 without asking.
            _PageNumber = 1; RequestSearch(_PageNumber);
        }

        private void ShowPendingSw_Checked(object sender, RoutedEventArgs e)
        {
            // Redraws the scroller with the current _PageNumber rather than going back to page 1.
            PopulatePurchasingDataScroller(_MainWindow, _PageNumber);
        }

        private void CheckProjectNames(bool silent, bool refreshData)
        {
            // errMsg gets one "old > new" line for every mismatch found, whether or not the rename
            // is accepted, and decides whether the summary dialog appears.
            string errMsg = string.Empty;

            // The name dictionary is fetched only when it is empty, so one load serves later
            // checks; a null result is retried after ThreadDelay until a dictionary comes back.
            if (_PurchasesProjectNamesDictionary.Count == 0)
            { _PurchasesProjectNamesDictionary = GALMELIN_Operations.GetPurchaseProjectNames("Purchases"); while(_PurchasesProjectNamesDictionary == null) { Utilities.Utilities.ThreadDelay(); _PurchasesProjectNamesDictionary = GALMELIN_Operations.GetPurchaseProjectNames("Purchases"); }}
            foreach (var dashboarditem in _DashboardLines)
            {
                // Only IDs present in the dictionary are compared; IDs missing from it are handled
                // by CheckPurchaseIDForDeletedOrEmptyEntries.
                if (_PurchasesProjectNamesDictionary.ContainsKey(dashboarditem.Value.PurchaseID) && _PurchasesProjectNamesDictionary[dashboarditem.Value.PurchaseID] != dashboarditem.Value.ProjectName)
                {
                    errMsg += string.Format("{0} > {1}\n", dashboarditem.Value.ProjectName, _PurchasesProjectNamesDictionary[dashboarditem.Value.PurchaseID]);
                    // Defaults to Yes so that silent mode applies every rename without asking.
                    var result = MessageBoxResult.Yes;
                    if (!silent) result = MessageBox.Show(string.Format("Update the Project Name: {0} to match the current Project Name: {1} ?", dashboarditem.Value.ProjectName, _PurchasesProjectNamesDictionary[dashboarditem.Value.PurchaseID]), "Update Project Name", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (result == MessageBoxResult.Yes)
                    {
                        // Writes the current name into the ProjectName column of the
                        // Purchasing.Dashboard row matched on PurchaseID; _DashboardLines itself
                        // is not changed, so the grid shows the new names only after a refresh.
                        GALMELIN_Operations.UpdateTableField("Purchasing.Dashboard", "ProjectName", _PurchasesProjectNamesDictionary[dashboarditem.Value.PurchaseID], "PurchaseID", dashboarditem.Value.PurchaseID);
                    }
                }
            }
            if (errMsg != string.Empty)
            {
                // Shows all mismatches together in an 800 by 400 scrollable dialog.
                ScrollerMsgBox scroller = new ScrollerMsgBox("Project Name Change List", errMsg, "Arial", Brushes.WhiteSmoke, 800, 400);
                scroller.ShowDialog();
            }
            if (refreshData) PopulatePurchasingDataScroller(_MainWindow, _PageNumber);
        }

        private void CheckPurchaseIDForDeletedOrEmptyEntries(bool silent, bool refreshData)
        {
            // errMsg collects the names of entries accepted for deletion and deleteList their IDs,
            // so the deletes run after the loop over _DashboardLines has finished.
            string errMsg = string.Empty;
            List<string> deleteList = new List<string>();
            if (_PurchasesProjectNamesDictionary.Count == 0)
            { _PurchasesProjectNamesDictionary = GALMELIN_Operations.GetPurchaseProjectNames("Purchases"); while (_PurchasesProjectNamesDictionary == null) { Utilities.Utilities.ThreadDelay(); _PurchasesProjectNamesDictionary = GALMELIN_Operations.GetPurchaseProjectNames("Purchases"); } }
            // Detail counts are loaded the same lazy, retrying way; a record whose X and Y are
            // both 0 is treated as having no detail entries.
            if (_PurchasingDetailsDictionary.Count == 0)
            { _PurchasingDetailsDictionary = GALMELIN_Operations.GetPurchasingDetailCounts("Purchasing.Dashboard.Detail"); while (_PurchasingDetailsDictionary == null) { Utilities.Utilities.ThreadDelay(); _PurchasingDetailsDictionary = GALMELIN_Operations.GetPurchasingDetailCounts("Purchasing.Dashboard.Detail"); } }
            foreach (var dashboarditem in _DashboardLines)
            {
                // An entry qualifies if its PurchaseID is missing from the project-name list, or
                // if it has a detail record with X and Y both 0. Example: a known ID with X=0, Y=0
                // qualifies; a known ID with X=2 does not.
                if (!_PurchasesProjectNamesDictionary.ContainsKey(dashboarditem.Value.PurchaseID) || (_PurchasingDetailsDictionary.ContainsKey(dashboarditem.Value.PurchaseID) && _PurchasingDetailsDictionary[dashboarditem.Value.PurchaseID].X == 0 && _PurchasingDetailsDictionary[dashboarditem.Value.PurchaseID].Y == 0))
                {
                    var result = MessageBoxResult.Yes;
                    // The default wording covers a purchase that no longer exists.
                    var msg = string.Format("The Purchase [{0}] {1} no longer exists in the database,\ndelete the purchasing data entry?", dashboarditem.Value.PurchaseID, dashboarditem.Value.ProjectName);
                    // If the purchase still exists, the wording changes to "no detail entries" and
                    // the ID is put on the clipboard so the user can look it up.
                    if (_PurchasesProjectNamesDictionary.ContainsKey(dashboarditem.Value.PurchaseID) && _PurchasingDetailsDictionary[dashboarditem.Value.PurchaseID].X == 0 && _PurchasingDetailsDictionary[dashboarditem.Value.PurchaseID].Y == 0)
                    {
                        Clipboard.SetData(DataFormats.Text, dashboarditem.Value.PurchaseID);
                        msg = string.Format("The Purchasing Data for the purchase:\n[{0}]\n{1}\nhas no detail entries, delete the purchasing data entry?", dashboarditem.Value.PurchaseID, dashboarditem.Value.ProjectName);
                    }
                    // When both conditions hold, a combined message replaces the earlier ones.
                    if (!_PurchasesProjectNamesDictionary.ContainsKey(dashboarditem.Value.PurchaseID) && _PurchasingDetailsDictionary.ContainsKey(dashboarditem.Value.PurchaseID) && _PurchasingDetailsDictionary[dashboarditem.Value.PurchaseID].X == 0 && _PurchasingDetailsDictionary[dashboarditem.Value.PurchaseID].Y == 0)
                    {
                        msg = string.Format("The Purchase [{0}] {1} no longer exists in the database and the\nPurchasing Data has no detail entries, delete the purchasing data entry?", dashboarditem.Value.PurchaseID, dashboarditem.Value.ProjectName);
                    }
                    // Silent mode skips the prompt and accepts every candidate.
                    if (!silent) result = MessageBox.Show(msg, "Delete Purchasing Data", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (result == MessageBoxResult.Yes)
                    {
                        deleteList.Add(dashboarditem.Value.PurchaseID);
                        errMsg += string.Format("{0}\n", dashboarditem.Value.ProjectName);
                    }
                }
            }
            // Deletion, the summary and the optional refresh all run only when at least one entry
            // was accepted.
            if (errMsg != string.Empty)
            {
                foreach (string deleteID in deleteList)
                {                    
                    // Each accepted ID is removed through DeletePurchasingDashboardData, which
                    // receives both the data table and the detail table.
                    GALMELIN_Operations.DeletePurchasingDashboardData(deleteID, _PurchasingDataTable, _PurchasingDetailTable);
                }

                ScrollerMsgBox scroller = new ScrollerMsgBox("Deleted Purchasing Data", errMsg, "Arial", Brushes.WhiteSmoke, 800, 400);
                scroller.ShowDialog();
                if (refreshData) PopulatePurchasingDataScroller(_MainWindow, _PageNumber);
            }
        }
        /// <summary>
        /// Interactive run: asks about each mismatch and refreshes the grid afterwards.
        /// </summary>
        private void CheckProjectNamesBtn_Click(object sender, RoutedEventArgs e)
        { CheckProjectNames(false, true); }

        /// <summary>
        /// Returns one DesignTabInformation for each DesignTab element under the KCD root, or an
        /// empty list if the file does not exist. Each tab's first child element gives the header
        /// attributes, ColorScheme children give the colours, and Component2D children give the
        /// parts.
        /// </summary>
        public List<DesignTabInformation> ReadColorsFromKCDFile(string filename)
        {
            List<DesignTabInformation> designTabColorList = new List<DesignTabInformation>();

            DateTime timestampFromDB = GALMELIN_Operations.GetSQLServerTime();
            if (File.Exists(filename))
            {
                string kcdFile = filename;
                // File.Exists checks the name exactly as given, but a name without ".kcd" (in any
                // case) is then read with ".kcd" appended.
                if (!(filename.ToUpper().Contains(".KCD"))) { kcdFile = filename + ".kcd"; }
                XDocument doc = null;
                List<string> kcdStrings = StringUtilities.ReadTxtListFromFile(kcdFile);
                // Files whose first line starts with "<?xml" are loaded as plain XML. Any other
                // file is decrypted in memory with AES, using a key that is itself decrypted with
                // the shared salt.
                string xmlcheck = kcdStrings[0].Substring(0, 5);
                if (xmlcheck != "<?xml")
                {
                    string decryptionKey = PlayDesignerData.UTILITIES.Security.Decrypt("ENCRYPTED_KCD_KEY_PLACEHOLDER", GALMELIN_Quavivan.Salt);
                    doc = AES.DecryptKCDToMemory(kcdFile, decryptionKey);
                }
                else { doc = XDocument.Load(kcdFile); }
                var query = from elem in doc.Root.Elements()
                            where elem.Name == "DesignTab"
                            select elem;
                List<XElement> DTChildren = query.ToList();
                foreach (var child in DTChildren)
                {
                    var cquery = from elem in child.Elements()
                                 select elem;
                    DesignTabInformation designTabInfoItem = new DesignTabInformation();
                    List<XElement> childelementlist = cquery.ToList();
                    // The first child element of the DesignTab holds the header attributes, which
                    // are copied into a name-to-value dictionary.
                    List<XAttribute> dtAttributes = childelementlist[0].Attributes().ToList();
                    Dictionary<string, string> kcdhDictionary = new Dictionary<string, string>();
                    foreach (XAttribute att in dtAttributes)
                    {
                        kcdhDictionary.Add(att.Name.ToString(), att.Value);
                    }

                    // DrawnBy is optional and defaults to "---"; the other keys read below are
                    // required, and a missing one throws KeyNotFoundException.
                    if (!kcdhDictionary.ContainsKey("DrawnBy"))
                    {
                        kcdhDictionary.Add("DrawnBy", "---");
                    }

                    List<XAttribute> kcdhAttributes = childelementlist[1].Attributes().ToList();

                    designTabInfoItem.AgeRange = kcdhDictionary["AgeRange"];
                    designTabInfoItem.StructureNumber = kcdhDictionary["StructureNumber"];
                    designTabInfoItem.DrawnBy = kcdhDictionary["DrawnBy"];
                    designTabInfoItem.SystemType = kcdhDictionary["SystemType"];
                    designTabInfoItem.ProductType = kcdhDictionary["ProductType"];
                    // SystemType is kept only when ProductType is STRUCTURE (in any case); for any
                    // other product it becomes "None".
                    if (designTabInfoItem.ProductType.ToUpper() != "STRUCTURE") designTabInfoItem.SystemType = "None";
                    designTabInfoItem.MountingType = kcdhDictionary["MountingType"];
                    string tempWidth = kcdhDictionary["UseZoneWidth"];
                    string tempLength = kcdhDictionary["UseZoneLength"];
                    // Use-zone sizes are rounded up to whole feet: width "12.3" and length "20"
                    // give "13' x 20'".
                    double tempWCeil = Math.Ceiling(Convert.ToDouble(tempWidth));
                    double tempLCeil = Math.Ceiling(Convert.ToDouble(tempLength));
                    designTabInfoItem.UseZone = string.Format("{0}' x {1}'", tempWCeil, tempLCeil);
                    // StructureName is the value of the DesignTab element's first attribute.
                    string structureName = child.Attributes().First() != null ? child.Attributes().First().Value.ToString() : "";
                    designTabInfoItem.StructureName = structureName;
                    var colorquery = from colorsetting in child.Elements()
                                     where colorsetting.Name == "ColorScheme"
                                     select colorsetting;

                    // Elements() gathers the settings of every ColorScheme element. A setting's
                    // first attribute is the prefix and its last is the colour; if a prefix
                    // repeats, the first one is kept.
                    foreach (XElement colorsetting in colorquery.Elements())
                    {
                        string prefix = colorsetting.Attributes().First().Value;
                        string color = colorsetting.Attributes().Last().Value;
                        PlayDesignerData.COLOR.ColorableItem item = new PlayDesignerData.COLOR.ColorableItem { Prefix = prefix, ColorValue = color };
                        if (!designTabInfoItem.DesignTabColorScheme.ContainsKey(prefix))
                            designTabInfoItem.DesignTabColorScheme.Add(prefix, item);
                    }

                    var pquery = from comp2d in child.Elements()
                                 where comp2d.Name == "Component2D"
                                 select comp2d;

                    foreach (XElement comp2d in pquery)
                    {
                        // FileName, ActiveMount, PartNumber, ID, Revision and DesignHeight are
                        // required child elements; Flag, QtyOverride, FlagColor and ColorOverrides
                        // are optional.
                        string fileNameStr = comp2d.Element("FileName").Value;
                        string activemountStr = comp2d.Element("ActiveMount").Value;
                        PlayDesignerData.ActiveMountEnum activeMount = PlayDesignerData.ActiveMountEnum.NONE;
                        // Mount text that matches none of the cases stays NONE.
                        switch (activemountStr.ToUpper())
                        {
                            case "IN_GROUND":
                                activeMount = PlayDesignerData.ActiveMountEnum.IN_GROUND;
                                break;
                            case "SURFACE_MOUNT":
                                activeMount = PlayDesignerData.ActiveMountEnum.SURFACE_MOUNT;
                                break;
                            case "NONE":
                                activeMount = PlayDesignerData.ActiveMountEnum.NONE;
                                break;
                        }
                        string partNumber = comp2d.Element("PartNumber").Value.ToString();
                        // A file listed in the replacement log is swapped for its new name before
                        // loading, and the new name is what the component keeps.
                        if (_MainWindow.ReplacementLogXML.ContainsKey(fileNameStr))
                            fileNameStr = _MainWindow.ReplacementLogXML[fileNameStr].NewFileName;
                        PurchaseManager.DataStructures.Component2D loadedcomponent = LoadConvertComponent2D(fileNameStr, _LibraryPath);
                        // A component whose library XAML cannot be found or loaded is skipped
                        // without a message.
                        if (loadedcomponent == null) continue;
                        // Footing points and post locations come from the library definition, not
                        // from the KCD; a null list is replaced by an empty one.
                        PurchaseManager.DataStructures.Component2D component2D = new PurchaseManager.DataStructures.Component2D
                        {
                            ID = new Guid(comp2d.Element("ID").Value),
                            FileName = fileNameStr,
                            Flag = comp2d.Element("Flag") != null ? comp2d.Element("Flag").Value : string.Empty,
                            Revision = comp2d.Element("Revision").Value,
                            PartNumber = partNumber,
                            DesignHeight = Convert.ToInt32(comp2d.Element("DesignHeight").Value.ToString()),
                            QtyOverride = comp2d.Element("QtyOverride") != null ? Convert.ToInt32(comp2d.Element("QtyOverride").Value.ToString()) : 0,
                            ActiveMount = activeMount,
                            FootingPoints = loadedcomponent.FootingPoints != null ? loadedcomponent.FootingPoints : new List<PurchaseManager.DataStructures.FootingPoint>(),
                            PostLocations = loadedcomponent.PostLocations != null ? loadedcomponent.PostLocations : new List<PurchaseManager.DataStructures.PostInformation>()
                        };
                        // A FlagColor that cannot be converted from hex falls back to black; an
                        // empty one leaves the default.
                        string flagColor = comp2d.Element("FlagColor") != null ? comp2d.Element("FlagColor").Value : string.Empty;
                        if (flagColor != string.Empty)
                        {
                            try
                            {
                                component2D.FlagColor = GraphicsHelper.Converter.GetBrushFromHexString(flagColor);
                            }
                            catch { component2D.FlagColor = Brushes.Black; }
                        }
                        // The part number from the dictionary replaces the one read from the KCD;
                        // a file missing from the dictionary is reported and skipped.
                        if(PurchaseManager.DataStructures.ComponentDataDictionary.Instance.ContainsKey(fileNameStr)) component2D.PartNumber = PurchaseManager.DataStructures.ComponentDataDictionary.Instance[fileNameStr].Partnumber;
                        else
                        {
                            MessageBox.Show($"Cannot find the file: {fileNameStr}. This KCD file contains invalid or discontinued files.");
                            continue;
                        }
                        component2D.ColorOverrides = new Dictionary<string, string>();
                        if (comp2d.Element("ColorOverrides") != null)
                        {
                            var overridelist = comp2d.Element("ColorOverrides").Elements().ToList();
                            foreach (var overrideitem in overridelist)
                            {
                                // Each override maps a colour prefix to the colour value for this
                                // component only.
                                component2D.ColorOverrides.Add(overrideitem.Attribute("Prefix").Value, overrideitem.Attribute("Color").Value);
                            }
                        }

                        // Load the 3D...
                        string component3DPathStr = string.Empty;
                        // The 3D file is expected at
                        // SupportPath\Library\Family\FileName\FileName-3D.xaml.
                        component3DPathStr = string.Format("{0}Library\\{1}\\{2}\\",SupportPath, component2D.Family, component2D.FileName);
                        // A failed 3D load only shows a message; the component is still added to
                        // the tab, just without a 3D entry.
                        try
                        {
                            LoadComponent3D(component2D.ID, component3DPathStr + component2D.FileName + "-3D.xaml", new Matrix3D());
                        }
                        catch
                        {
                            MessageBox.Show(string.Format("PlayDesigner XAML 3D Error - File Not Found\nID: {0}\r\nFilename: {1}\r\nLocation: {2}", component2D.ID, component2D.FileName + "-3D.xaml", component3DPathStr), "File not found");
                        }

                        // Components are keyed by their ID string, and the first one with a given
                        // ID is kept.
                        if (!designTabInfoItem.DesignTabComponentList.ContainsKey(component2D.ID.ToString()))
                            designTabInfoItem.DesignTabComponentList.Add(component2D.ID.ToString(), component2D);
                    }
                    designTabColorList.Add(designTabInfoItem);
                }
            }
            return designTabColorList;
        }

        /// <summary>
        /// Returns null if the name is empty, is not in ComponentDataDictionary, its XAML is still
        /// missing after any download, or any exception occurs while loading.
        /// </summary>
        public PurchaseManager.DataStructures.Component2D LoadConvertComponent2D(string fileName, string LibraryPath)
        {
            try
            {
                string familyName = string.Empty;

                // This make sure that fileName is in the dictionary, which holds all component data.
                if (fileName != string.Empty && PurchaseManager.DataStructures.ComponentDataDictionary.Instance.ContainsKey(fileName))
                {
                    familyName = PurchaseManager.DataStructures.ComponentDataDictionary.Instance[fileName].Family;
                    // The path is LibraryPath followed by Family\FileName\FileName.xaml, so
                    // LibraryPath must end with a separator.
                    string path = LibraryPath + string.Format(@"{0}\{1}\{1}.xaml", familyName, fileName);
                    bool localNeedsUpdate = true;
                    if (localNeedsUpdate)
                    {
                        // For a Local library, a missing file is downloaded first through the
                        // null-component branch of CheckUpdateComponent.
                        if (!File.Exists(path) && _MainWindow.UserInformation.UserLibrary == "Local") CheckUpdateComponent(null, familyName, fileName);
                    }

                    if (File.Exists(path))
                    {
                        string readtext = File.ReadAllText(path);
                        // Updates the naespacename to work as library files xaml are from PlayDesigner
                        string modplay = StringUtilities.SafeReplace(readtext, "Data_Structures", "DataStructures", true);
                        string modpurch = StringUtilities.SafeReplace(modplay, @"clr-namespace:PlayDesigner.DataStructures;assembly=PlayDesigner", @"clr-namespace:PurchaseManager.DataStructures;assembly=PurchaseManager", true);
                        byte[] byteArray = Encoding.UTF8.GetBytes(modpurch);
                        MemoryStream memxaml = new MemoryStream(byteArray);
                        PurchaseManager.DataStructures.Component2D component2D = (PurchaseManager.DataStructures.Component2D)System.Windows.Markup.XamlReader.Load(memxaml);
                        // The revision check can download newer files to disk, but the component
                        // already parsed is what this call returns.
                        if (true && _MainWindow.UserInformation.UserLibrary == "Local") 
                            CheckUpdateComponent(component2D, familyName, fileName);
                        // Every positive support length gets 3 added: "24" becomes "27", while
                        // zero or negative lengths stay the same.
                        foreach (PurchaseManager.DataStructures.FootingPoint footpoint in component2D.FootingPoints)
                        {
                            double supportLen = Convert.ToDouble(footpoint.SupportLength);
                            if (supportLen > 0) footpoint.SupportLength = (supportLen + 3).ToString();
                        }
                        // FileName is set to the requested name whatever the XAML contained.
                        component2D.FileName = fileName;
                        return component2D;
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Does anything only for a Local library with an internet connection. With a component, it
        /// downloads when the component's Revision is below the dictionary's revision; with null,
        /// it downloads without any check. Returns true when a download was made.
        /// </summary>
        public bool CheckUpdateComponent(PurchaseManager.DataStructures.Component2D component2D, string familyName, string fileName)
        {
            bool isUpdated = false;
            if (_MainWindow.UserInformation.UserLibrary == "Local")
            {
                int localRev = 0, onlineRev = 0;

                string backupLog = "ENCRYPTED_SFTP_HOST_PLACEHOLDER";
                string aluser = "ENCRYPTED_SFTP_USER_PLACEHOLDER";
                string alpass = "ENCRYPTED_SFTP_PASSWORD_PLACEHOLDER";
                // The user name, password and host are decrypted with the shared salt; port 22 is
                // the standard SFTP port.
                string user = PlayDesignerData.UTILITIES.Security.Decrypt(aluser, GALMELIN_Quavivan.Salt);
                string pass = PlayDesignerData.UTILITIES.Security.Decrypt(alpass, GALMELIN_Quavivan.Salt);
                string smtpServer = PlayDesignerData.UTILITIES.Security.Decrypt(backupLog, GALMELIN_Quavivan.Salt);
                int port = 22;
                // Part of copy function with 2 paths
                bool InternetConnected = _MainWindow.InternetConnected;
                if (InternetConnected)
                {
                    if (component2D != null)
                    {
                        localRev = Convert.ToInt32(component2D.Revision);
                        if (PurchaseManager.DataStructures.ComponentDataDictionary.Instance.ContainsKey(fileName))
                            onlineRev = Convert.ToInt32(PurchaseManager.DataStructures.ComponentDataDictionary.Instance[fileName].Revision);
                        else onlineRev = localRev;
                        // Example: local revision 3 and dictionary revision 5 lead to a download;
                        // equal or higher revisions return false. A file missing from the
                        // dictionary counts as up to date.
                        if (localRev < onlineRev)
                        {
                            isUpdated = true;
                            // Uses the component's Family when it has one, otherwise the
                            // familyName argument.
                            string _family = component2D.FileName != null && component2D.Family != null ? component2D.Family : familyName;
                            string srcDir = "/" + _family + '/' + component2D.FileName + '/';
                            string destLib = _LibraryPath;
                            string outfile = component2D.FileName + ".xaml";
                            string outfile3d = component2D.FileName + "-3D.xaml";
                            string thumbnailName = component2D.FileName + ".jpg";
                            // The local folder mirrors the remote /Family/FileName/ layout under
                            // _LibraryPath, and each level is created if it is missing.
                            string destDir = destLib + _family + @"\" + component2D.FileName + "\\";
                            if (!Directory.Exists(destLib)) Directory.CreateDirectory(destLib);
                            if (!Directory.Exists(destLib + _family)) Directory.CreateDirectory(destLib + _family);
                            if (!Directory.Exists(destLib + _family + "\\" + component2D.FileName)) Directory.CreateDirectory(destLib + _family + "\\" + component2D.FileName);
                            SFTPCredentials sftpCreds = new SFTPCredentials { Host = smtpServer, Port = port, UserName = user, Password = pass };
                            // The 2D and 3D XAML files are always fetched; the .jpg thumbnail is
                            // skipped for families whose name contains "POSTS".
                            GTPWEBSRV1.SFTPDownloadFile(sftpCreds, outfile, srcDir, destDir);
                            GTPWEBSRV1.SFTPDownloadFile(sftpCreds, outfile3d, srcDir, destDir);
                            if (!_family.ToUpper().Contains("POSTS"))
                            {
                                GTPWEBSRV1.SFTPDownloadFile(sftpCreds, thumbnailName, srcDir, destDir);
                            }

                            return isUpdated;
                        }
                    }
                    else if (component2D == null)
                    {
                        // Missing-file branch: the same download happens, but there is no revision
                        // check.
                        string _family = familyName;
                        string srcDir = "/" + _family + '/' + fileName + '/';
                        string destLib = _LibraryPath;
                        string outfile = fileName + ".xaml";
                        string outfile3d = fileName + "-3D.xaml";
                        string thumbnailName = fileName + ".jpg";
                        string destDir = destLib + _family + @"\" + fileName + "\\";
                        if (!Directory.Exists(destLib)) Directory.CreateDirectory(destLib);
                        if (!Directory.Exists(destLib + _family)) Directory.CreateDirectory(destLib + _family);
                        if (!Directory.Exists(destLib + _family + "\\" + fileName)) Directory.CreateDirectory(destLib + _family + "\\" + fileName);
                        SFTPCredentials sftpCreds = new SFTPCredentials { Host = smtpServer, Port = port, UserName = user, Password = pass };
                        GTPWEBSRV1.SFTPDownloadFile(sftpCreds, outfile, srcDir, destDir);
                        GTPWEBSRV1.SFTPDownloadFile(sftpCreds, outfile3d, srcDir, destDir);
                        if (!familyName.ToUpper().Contains("POSTS"))
                        {
                            GTPWEBSRV1.SFTPDownloadFile(sftpCreds, thumbnailName, srcDir, destDir);
                        }
                        // When DebugBeep is on, a short beep signals that a download took place.
                        if (PDU.Instance.DebugBeep)
                        {
                            System.Console.Beep(1600, 40);
                        }
                        return true;
                    }
                }                    
            }
            return isUpdated;
        }
        #endregion

        /// <summary>
        /// Parses a Viewport3D XAML file and registers it in MeshManager under its full path. It
        /// then wraps the content of the viewport's first child in a Component3D with the given
        /// transform and stores it in Component3DDictionary by id, keeping the first one. A missing
        /// file or a different root element throws to the caller.
        /// </summary>
        public Rect3D LoadComponent3D(Guid id, string fileName, Matrix3D transformationMatrix)
        {
            Rect3D bounding = Rect3D.Empty;
            using (StreamReader sr = new StreamReader(fileName))
            {
                string content = sr.ReadToEnd();
                // Every DynamicResource reference is changed to StaticResource before the text is
                // parsed.
                content = content.Replace("DynamicResource", "StaticResource");
                sr.Close();
                Viewport3D vp = (Viewport3D)System.Windows.Markup.XamlReader.Parse(content);

                // Only the viewport's first child provides the model content.
                ModelVisual3D mv3d = (ModelVisual3D)vp.Children[0];
                PurchaseManager.DataStructures.MeshManager.Instance.AddMesh(fileName, vp);

                Component3D component = new Component3D(id) { Content = mv3d.Content};
                FileInfo fileInfo = new FileInfo(fileName);
                component.FileName = fileInfo.Name;
                component.Transform = new MatrixTransform3D(transformationMatrix);

                // Every MeshGeometry3D in the viewport's resources is added to Geometry under its
                // resource key; other resources are ignored.
                foreach (DictionaryEntry item in vp.Resources)
                {
                    if (item.Value is MeshGeometry3D)
                    {
                        component.Geometry.Add((MeshGeometry3D)item.Value, (string)item.Key);
                    }
                }

                if (!_MainWindow.Component3DDictionary.ContainsKey(id.ToString()))
                    _MainWindow.Component3DDictionary.Add(id.ToString(), component);
            }
            return bounding;
        }

        /// <summary>
        /// Reads a CSV file at destinationTempPath; filename is used only in the error message. The
        /// first line is skipped as a header, and each following line is "purchaseID,POs" with POs
        /// separated by '|'. If the file is missing, an error is shown and null is returned.
        /// </summary>
        private Dictionary<string, List<string>> GetPOHeaderFileData(string destinationTempPath, string filename)
        {
            Dictionary<string, List<string>> entryDictionary = new Dictionary<string, List<string>>();
            if (File.Exists(destinationTempPath))
            {
                int linecount = 1;
                using (TextReader stream = File.OpenText(destinationTempPath))
                {
                    string line = string.Empty;
                    while ((line = stream.ReadLine()) != null)
                    {
                        if (linecount == 1) { linecount++; continue; }
                        List<string> keyVals = line.Split(new char[] { ',' }).ToList();
                        // A line that does not split into exactly two fields is logged and
                        // skipped.
                        if (keyVals.Count != 2) // Purchase IDs don't have commas and neither do purchase numbers.
                        {
                            Console.WriteLine(string.Format("Parsing error! More than one comma detected."));
                            continue;
                        }
                        string purchaseIDField = keyVals[0];
                        string purchaseNumberField = keyVals[1];
                        List<string> poNumbers = new List<string>();
                        // Example: "P1,PO100|PO101" maps P1 to [PO100, PO101], and "P2," maps P2
                        // to an empty list.
                        if (purchaseNumberField.Contains("|"))
                        {
                            poNumbers = purchaseNumberField.Split(new char[] { '|' }).ToList();
                        }
                        else if (purchaseNumberField != string.Empty)
                        {
                            poNumbers = new List<string> { purchaseNumberField };
                        }
                        // If a purchase ID appears on more than one line, only its first line is
                        // kept.
                        if (!entryDictionary.ContainsKey(purchaseIDField)) entryDictionary.Add(purchaseIDField, poNumbers);
                        // linecount only serves to skip the header line.
                        linecount++;
                    }
                }
                return entryDictionary;
            }
            else
            {
                // Shows the folder of the expected path, so the user can see where the file was
                // looked for.
                string location = new FileInfo(destinationTempPath).DirectoryName.ToString();
                MessageBox.Show(string.Format("Cannot find the file {0} in the path:\n{1}", filename, location), "CSV File Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return null;
            }
        }

        /// <summary>
        /// Inverts the map so that each PO number points to its purchase ID, and a PO seen again
        /// keeps its first ID. Example: P1 to [PO100, PO101] gives PO100 to P1 and PO101 to P1. IDs
        /// with no POs are left out.
        /// </summary>
        private Dictionary<string, string> GetPurchaseIDPOFromDictionary(Dictionary<string, List<string>> dictionary)
        {
            Dictionary<string, string> purchaseNumberPairs = new Dictionary<string, string>();
            foreach (var keyValuePair in dictionary)
            {
                if (keyValuePair.Value.Count == 0) continue;
                if (keyValuePair.Value.Count == 1)
                {
                    if (!purchaseNumberPairs.ContainsKey(keyValuePair.Value.First())) purchaseNumberPairs.Add(keyValuePair.Value.First(), keyValuePair.Key);
                }
                else if (keyValuePair.Value.Count > 1)
                {
                    foreach (var item in keyValuePair.Value)
                    {
                        if (!purchaseNumberPairs.ContainsKey(item)) purchaseNumberPairs.Add(item, keyValuePair.Key);
                    }
                }
            }
            return purchaseNumberPairs;
        }

    }
}
