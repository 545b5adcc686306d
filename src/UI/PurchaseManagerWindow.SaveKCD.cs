/*
 * Turns the purchase form into an XML project file. SaveKCD first derives a file name from the
 * project number, then copies the form fields into the shared ProjectProperties and
 * DealerInformation singletons. It builds an XDocument from those singletons plus fixed default
 * sections, then appends each design tab's element from _MainWindow.PurchasesDesignTabDictionary
 * in the order of the panels in PurchaseDataStack. Finally it passes the name, the document and a
 * PurchasesExt record to SaveKCDFile. Form values reach the file only through the singletons,
 * which keep those values after the call.
 */
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Linq;
using System.Diagnostics;
using System.Linq;

namespace PurchaseManager.UI
{
    public partial class PurchaseManagerWindow : Window
    {
        /// <summary>
        /// Builds a project file from the purchase form and hands it to SaveKCDFile. Returns the
        /// file name it settled on, which may be a full path chosen in the dialog, or an empty
        /// string when there are no design tabs. Exceptions inside the build are swallowed, and an
        /// empty string is returned then as well.
        /// </summary>
        private string SaveKCD(bool manualSave, string UniquePurchaseID)
        {
            // With no design tabs the method returns before the cursor is switched to Wait, so
            // nothing needs restoring on this path.
            if (_MainWindow.PurchasesDesignTabDictionary.Count == 0)
            {
                string purchaseSaveMessage = "It is not possible to save a KCD if there are no Designtabs in the purchase.";
                DelayTimer_Write(StatusTb, purchaseSaveMessage, Brushes.White, Brushes.Red, 2000);
                return string.Empty;
            }

            bool? dialogResult = false;
            // The Wait cursor stays until the reset after the try block, which covers both the
            // finished and the caught-exception paths.
            Cursor = Cursors.Wait;
            bool saveKCD = true;

            // Builds the base name by prefixing "P" to the project number with spaces and the
            // characters \ / ! @ * removed. Example: "12-34 A.B" becomes "P12-34A.B".
            string kcd_filename = string.Format("P{0}",
                ProjectNumberTb.Text.Replace(" ", "")
                .Replace(@"\", "")
                .Replace(@"/", "")
                .Replace("!", "")
                .Replace("@", "")
                .Replace("*", ""));
            // The second pass maps -, ., ( and ) to underscores and drops # ' $ ^ &, so the
            // example "P12-34A.B" ends as "P12_34A_B". Characters not listed pass through
            // unchanged.
            kcd_filename = kcd_filename.Replace("-", "_")
                .Replace(".", "_")
                .Replace("#", "")
                .Replace("'", "")
                .Replace("$", "")
                .Replace("^", "")
                .Replace("&", "")
                .Replace("(", "_")
                .Replace(")", "_");

            string KCDFullNameAndPath;

            // The work folder from PDU.Instance is joined directly to the name, so KCD_WORK_Path
            // must already end in a separator for the file to sit inside that folder.
            KCDFullNameAndPath = PDU.Instance.KCD_WORK_Path + kcd_filename + ".kcd";

            double r = 0;

            if (File.Exists(KCDFullNameAndPath))
            {
                // Draws a number with bounds 10000 and 99999 and appends it to the base name until
                // the path is free, pausing 30 ms per try. r ends up holding the number that
                // produced the free path.
                while (File.Exists(KCDFullNameAndPath))
                {
                    System.Threading.Thread.Sleep(30);
                    r = Utilities.Utilities.GetRandomNumber(10000, 99999);
                    KCDFullNameAndPath = PDU.Instance.KCD_WORK_Path + kcd_filename + r.ToString() + ".kcd";
                }

                // The base name gets the same number as the free path, so kcd_filename matches it.
                // KCDFullNameAndPath is not read again in this method.
                kcd_filename = string.Format("{0}{1}", kcd_filename, r);
            }

            PurchasesExt newPurchase = new PurchasesExt();

            if (manualSave)
            {
                // Suggests the project name followed by the project number, both without spaces,
                // and limits the listing to .kcd files.
                var savefiledialog = new Microsoft.Win32.SaveFileDialog
                {
                    Filter = "KCD Files |*.kcd",
                    RestoreDirectory = true,
                    FileName = ProjectNameTb.Text.Replace(" ", "") + ProjectNumberTb.Text.Replace(" ", "")
                };

                try
                {
                    // If the dialog throws on the suggested FileName, it is shown again with an
                    // empty name. The result of that second showing is used in its place.
                    dialogResult = savefiledialog.ShowDialog();
                }
                catch
                {
                    savefiledialog.FileName = string.Empty;
                    dialogResult = savefiledialog.ShowDialog();
                }

                // On acceptance the dialog's full path replaces the generated name. Otherwise
                // kcd_filename keeps the generated name, so the build below still runs.
                if (dialogResult == true)
                {
                    kcd_filename = savefiledialog.FileName;
                }
                else
                {
                    // On cancel the cursor goes back to Arrow and _CanClose is set to true before
                    // the build continues.
                    Cursor = Cursors.Arrow;
                    _CanClose = true;
                }

            }

            try
            {
                // The generated name always starts with "P", so this branch is taken unless
                // kcd_filename was cleared; the else branch only restores the cursor and sets
                // _CanClose.
                if (kcd_filename != string.Empty)
                {
                    // Server time supplies the fallback purchase date and the ClientLetter date,
                    // both as month/day/year with no zero padding. A failure here, like any
                    // exception in this block, ends in the catch and an empty return.
                    DateTime dt = GALMELIN_Operations.GetSQLServerTime();
                    string c_date = string.Format("{0}/{1}/{2}", dt.Month, dt.Day, dt.Year);

                    // The record carries the name as it stands now, either the bare generated name
                    // or the full dialog path. It takes the form's date trimmed when one was
                    // typed, and the server date otherwise.
                    newPurchase = new PurchasesExt()
                    {
                        PurchaseID = UniquePurchaseID,
                        KCDFilename = kcd_filename,
                        PDUserName = _MainWindow.UserInformation.User_Name,
                        ProjectName = ProjectNameTb.Text,
                        ProjectNumber = ProjectNumberTb.Text,
                        Date = PurchaseDateTb.Text != string.Empty ? PurchaseDateTb.Text.Trim() : c_date,
                        ContactName = DistContactNameTb.Text
                    };

                    // xmlDoc wraps kcdXElement, so every later xmlDoc.Root.Add call appends to
                    // this KCDFile root.
                    XElement kcdXElement = new XElement("KCDFile");
                    XDocument xmlDoc = new XDocument(kcdXElement);

                    if (saveKCD)
                    {
                        // The five SP_ADA_Counts are zeroed before being written, so the SP_
                        // attributes below always read 0.
                        ProjectProperties.Instance.SP_ADA_Counts.OEC = 0;
                        ProjectProperties.Instance.SP_ADA_Counts.OAC = 0;
                        ProjectProperties.Instance.SP_ADA_Counts.ORC = 0;
                        ProjectProperties.Instance.SP_ADA_Counts.OGC = 0;
                        ProjectProperties.Instance.SP_ADA_Counts.OTC = 0;

                        ProjectProperties.Instance.SalesResponsibleFirstName = SalesResponsibleFirstNameTb.Text;
                        ProjectProperties.Instance.SalesResponsibleLastName = SalesResponsibleLastNameTb.Text;

                        ProjectProperties.Instance.ProjectName = ProjectNameTb.Text;
                        ProjectProperties.Instance.ProjectNumber = ProjectNumberTb.Text;
                        ProjectProperties.Instance.AccountNum = DistCustAccountTb.Text;

                        ProjectProperties.Instance.ProjectNotes = GeneralNotesTb.Text;

                        // Uses the displayed text of the selected item. With no selection the type
                        // is "Not specified".
                        ProjectProperties.Instance.ProjectType = ProjectTypeCb.SelectedIndex != -1
                            ? ProjectTypeCb.SelectionBoxItem.ToString()
                            : "Not specified";

                        // roofHeight is never changed after this, so it only feeds
                        // RoofHeightOverride as "0".
                        int roofHeight = 0;

                        DealerInformation.Instance.CompanyName = DistCompanyNameTb.Text;
                        DealerInformation.Instance.RepAbbrev = DistCompanyAbbrevTb.Text;
                        DealerInformation.Instance.SalesContactName = DistContactNameTb.Text;

                        ProjectProperties.Instance.DeliveryLocationName = DeliveryLocationNameTb.Text;
                        ProjectProperties.Instance.DeliveryStreetAddress = DeliveryAddressLine1Tb.Text;
                        ProjectProperties.Instance.DeliveryStreetAddress2 = DeliveryAddressLine2Tb.Text;
                        ProjectProperties.Instance.DeliveryCity = DeliveryCityTb.Text;
                        // Takes the text after the first hyphen of the selected item's content,
                        // trimmed. For content "Name - XX" the state is "XX". Content without a
                        // hyphen puts index 1 out of range, and the exception aborts the build
                        // through the outer catch.
                        ProjectProperties.Instance.DeliveryState = DeliveryStateCb.SelectedIndex != -1
                            ? (((DeliveryStateCb.Items[DeliveryStateCb.SelectedIndex] as ComboBoxItem).Content.ToString()).Trim())
                            .Split('-').ToList()[1].Trim()
                            : "";
                        ProjectProperties.Instance.DeliveryZip = DeliveryZipTb.Text;
                        ProjectProperties.Instance.DeliveryCountry = DeliveryCountryTb.Text;
                        ProjectProperties.Instance.DeliveryContact = DeliveryContactNameTb.Text;
                        ProjectProperties.Instance.DeliveryContactPhone = DeliveryPhoneTb.Text;

                        // Both install flags are forced false, so the Installation element always
                        // writes SameAsShipping and TBD as False and relies on the address fields
                        // that follow.
                        ProjectProperties.Instance.InstallSameAsShipping = false;
                        ProjectProperties.Instance.InstallToBeDetermined = false;
                        ProjectProperties.Instance.InstallLocationName = InstallLocationNameTb.Text;
                        ProjectProperties.Instance.InstallStreetAddress = InstallAddressLine1Tb.Text;
                        ProjectProperties.Instance.InstallStreetAddress2 = InstallAddressLine2Tb.Text;
                        ProjectProperties.Instance.InstallCity = InstallCityTb.Text;
                        // Same hyphen split as the delivery state, with the same failure on
                        // content that lacks a hyphen.
                        ProjectProperties.Instance.InstallState = InstallStateCb.SelectedIndex != -1
                            ? (((InstallStateCb.Items[InstallStateCb.SelectedIndex] as ComboBoxItem).Content.ToString()).Trim())
                            .Split('-').ToList()[1].Trim()
                            : "";
                        ProjectProperties.Instance.InstallZip = InstallZipTb.Text;
                        ProjectProperties.Instance.InstallCountry = InstallCountryTb.Text;
                        ProjectProperties.Instance.InstallContactPhone = InstallPhoneTb.Text;
                        ProjectProperties.Instance.InstallContact = InstallContactNameTb.Text;


                        // The file version of the running assembly is later written into
                        // OutputReports as PlayDesignerVersion, prefixed with "PurchaseManager".
                        Assembly assembly = Assembly.GetExecutingAssembly();
                        FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(assembly.Location);
                        string version = fileVersionInfo.FileVersion;

                        // The root carries the same PurchaseID that goes into the PurchasesExt
                        // record.
                        XAttribute newAttribute = new XAttribute("PurchaseID", UniquePurchaseID);
                        kcdXElement.Add(newAttribute);

                        bool useZone = ProjectProperties.Instance.ASTMUseZone;

                        // The branches reduce to a simple rule. ASTMUseZone becomes true when it
                        // was already true or the project standard is "ASTM", and false otherwise.
                        // The result is written as the Zone attribute.
                        bool standardIsASTM = (_MainWindow.ProjectPropertiesData.Standard == "ASTM");
                        if (useZone == true && standardIsASTM)
                            ProjectProperties.Instance.ASTMUseZone = true;
                        else if (useZone == true || standardIsASTM)
                            ProjectProperties.Instance.ASTMUseZone = true;
                        else
                            ProjectProperties.Instance.ASTMUseZone = false;

                        // Every attribute here is read from the singletons, so the form values
                        // copied above must already be set. A null value in any of them makes the
                        // XAttribute constructor throw, which the outer catch turns into an empty
                        // return.
                        XElement projectPropertiesEl = new XElement("ProjectProperties",
                            new XAttribute("ProjectName", ProjectProperties.Instance.ProjectName),
                            new XAttribute("Budget", ProjectProperties.Instance.Budget),
                            new XAttribute("OrderDate", ProjectProperties.Instance.OrderDate),
                            new XAttribute("ProjectNumber", ProjectProperties.Instance.ProjectNumber),
                            new XAttribute("PlayGrndAdv", ProjectProperties.Instance.PlaygroundAventures ? "Yes" : "No"),
                            new XAttribute("AccountNum", ProjectProperties.Instance.AccountNum),
                            new XAttribute("CustGroup", ProjectProperties.Instance.CustGroup),
                            new XAttribute("ProjectNotes", ProjectProperties.Instance.ProjectNotes),
                            new XAttribute("ProjectType", ProjectProperties.Instance.ProjectType),
                            new XAttribute("RequestedShipDate", ProjectProperties.Instance.RequestedShipDate),
                            new XAttribute("RequestedRecieptDate", ProjectProperties.Instance.RequestedRecieptDate),
                            new XAttribute("SalesOriginId", ProjectProperties.Instance.SalesOriginId),
                            new XAttribute("Contract", ProjectProperties.Instance.Contract),
                            new XAttribute("DlvMode", ProjectProperties.Instance.DlvMode),
                            new XAttribute("DlvTerm", ProjectProperties.Instance.DlvTerm),
                            new XAttribute("PaymentTerms", ProjectProperties.Instance.PaymentTerms),
                            new XAttribute("PayMode", ProjectProperties.Instance.PayMode),
                            new XAttribute("SalesResponsibleFirstName", ProjectProperties.Instance.SalesResponsibleFirstName),
                            new XAttribute("SalesResponsibleLastName", ProjectProperties.Instance.SalesResponsibleLastName),
                            new XAttribute("SalesTakerFirstName", ProjectProperties.Instance.SalesTakerFirstName),
                            new XAttribute("SalesTakerLastName", ProjectProperties.Instance.SalesTakerLastName),
                            new XAttribute("Freight", ProjectProperties.Instance.Freight),
                            new XAttribute("CustomerName", ProjectProperties.Instance.CustomerName),
                            new XAttribute("Zone", ProjectProperties.Instance.ASTMUseZone),
                            new XAttribute("SP_OEC", ProjectProperties.Instance.SP_ADA_Counts.OEC),
                            new XAttribute("SP_OAC", ProjectProperties.Instance.SP_ADA_Counts.OAC),
                            new XAttribute("SP_ORC", ProjectProperties.Instance.SP_ADA_Counts.ORC),
                            new XAttribute("SP_OGC", ProjectProperties.Instance.SP_ADA_Counts.OGC),
                            new XAttribute("SP_OTC", ProjectProperties.Instance.SP_ADA_Counts.OTC));

                        XElement attachmentNotes = new XElement("AttachmentNotes");

                        // Each note is written with its dictionary key as LineNumber. An empty
                        // NoteType is written as "Internal". Only notes typed "External" keep Note
                        // and Memo as plain text. Every other type, including the "Internal"
                        // default, has both encrypted with Utilities.Security.Encrypt under a
                        // fixed key string.
                        foreach (KeyValuePair<int, AttachmentNotes> an in ProjectProperties.Instance.AttachmentNotesDictionary)
                        {
                            XElement attachmentNote = new XElement("AttachmentNote");

                            XAttribute lineNumber = new XAttribute("LineNumber", an.Key);
                            attachmentNote.Add(lineNumber);

                            XAttribute noteType = new XAttribute("NoteType", an.Value.NoteType != string.Empty ? an.Value.NoteType : "Internal");
                            attachmentNote.Add(noteType);

                            XElement note = new XElement("Note", (noteType.Value == "External") ? an.Value.Note 
                                : Utilities.Security.Encrypt(an.Value.Note, "NOTES_ENCRYPTION_KEY_PLACEHOLDER"));
                            attachmentNote.Add(note);
                            XElement memo = new XElement("Memo", (noteType.Value == "External") ? an.Value.Memo 
                                : Utilities.Security.Encrypt(an.Value.Memo, "NOTES_ENCRYPTION_KEY_PLACEHOLDER"));
                            attachmentNote.Add(memo);

                            attachmentNotes.Add(attachmentNote);
                        }

                        // AttachmentNotes and the sections that follow are nested inside
                        // ProjectProperties, not added to the root.
                        projectPropertiesEl.Add(attachmentNotes);

                        // Global settings are constants: AutoCalc and MetricUnits are False, and
                        // RoofHeightOverride is "0".
                        XElement globalSettingsEl = new XElement("GlobalSettings",
                            new XAttribute("AutoCalc", "False"),
                            new XAttribute("MetricUnits", "False"),
                            new XAttribute("RoofHeightOverride", roofHeight.ToString()));
                        projectPropertiesEl.Add(globalSettingsEl);

                        XElement dealerInformationEl = new XElement("DealerInformation",
                            new XAttribute("CompanyName", DealerInformation.Instance.CompanyName),
                            new XAttribute("RepAbbrev", DealerInformation.Instance.RepAbbrev),
                            new XAttribute("SalesContactName", DealerInformation.Instance.SalesContactName));
                        projectPropertiesEl.Add(dealerInformationEl);

                        XElement customerAddressEl = new XElement("CustomerAddress",
                            new XAttribute("Line1", ProjectProperties.Instance.CustomerAddressLine1),
                            new XAttribute("Line2", ProjectProperties.Instance.CustomerAddressLine2),
                            new XAttribute("City", ProjectProperties.Instance.CustomerAddressCity),
                            new XAttribute("State", ProjectProperties.Instance.CustomerAddressState),
                            new XAttribute("Zip", ProjectProperties.Instance.CustomerAddressZip),
                            new XAttribute("Country", ProjectProperties.Instance.CustomerCountry),
                            new XAttribute("Phone", ProjectProperties.Instance.CustomerAddressPhone),
                            new XAttribute("Contact", ProjectProperties.Instance.CustomerAddressContact));
                        projectPropertiesEl.Add(customerAddressEl);

                        XElement shippingEl = new XElement("Shipping",
                            new XAttribute("Name", ProjectProperties.Instance.DeliveryLocationName),
                            new XAttribute("StreetAddress", ProjectProperties.Instance.DeliveryStreetAddress),
                            new XAttribute("StreetAddress2", ProjectProperties.Instance.DeliveryStreetAddress2),
                            new XAttribute("City", ProjectProperties.Instance.DeliveryCity),
                            new XAttribute("State", ProjectProperties.Instance.DeliveryState),
                            new XAttribute("Zip", ProjectProperties.Instance.DeliveryZip),
                            new XAttribute("Country", ProjectProperties.Instance.DeliveryCountry),
                            new XAttribute("Contact", ProjectProperties.Instance.DeliveryContact),
                            new XAttribute("Phone", ProjectProperties.Instance.DeliveryContactPhone));
                        projectPropertiesEl.Add(shippingEl);

                        XElement installationEl = new XElement("Installation",
                            new XAttribute("SameAsShipping", ProjectProperties.Instance.InstallSameAsShipping),
                            new XAttribute("TBD", ProjectProperties.Instance.InstallToBeDetermined),
                            new XAttribute("Name", ProjectProperties.Instance.InstallLocationName),
                            new XAttribute("StreetAddress", ProjectProperties.Instance.InstallStreetAddress),
                            new XAttribute("StreetAddress2", ProjectProperties.Instance.InstallStreetAddress2),
                            new XAttribute("City", ProjectProperties.Instance.InstallCity),
                            new XAttribute("State", ProjectProperties.Instance.InstallState),
                            new XAttribute("Zip", ProjectProperties.Instance.InstallZip),
                            new XAttribute("Country", ProjectProperties.Instance.InstallCountry),
                            new XAttribute("Phone", ProjectProperties.Instance.InstallContactPhone),
                            new XAttribute("Contact", ProjectProperties.Instance.InstallContact));
                        projectPropertiesEl.Add(installationEl);

                        // ProjectProperties becomes the first child of the root, and the fixed
                        // sections and design tabs follow it in the order they are added.
                        xmlDoc.Root.Add(projectPropertiesEl);

                        // The underlay is written with neutral defaults: no image, scale and
                        // opacity 1, and zero margin, axis and rotation.
                        XElement underlayEl = new XElement("Underlay",
                            new XElement("ImageStream", ""),
                            new XElement("ScaleFactor", "1"),
                            new XElement("Opacity", "1"),
                            new XElement("UnderlayMargin", "0,0,0,0"),
                            new XElement("UnderlayAxis", "0,0"),
                            new XElement("UnderlayRotation", "0"),
                            new XElement("UnderlayTransform", ""));
                        xmlDoc.Root.Add(underlayEl);

                        // ClientLetter always carries the server date computed above, even when
                        // the form supplied its own purchase date.
                        XElement clientLetter = new XElement("ClientLetter",
                            new XAttribute("Date", c_date));
                        xmlDoc.Root.Add(clientLetter);

                        XElement custom3DViewsElem = new XElement("Custom3DViews");
                        xmlDoc.Root.Add(custom3DViewsElem);

                        XElement generalOutputElem = new XElement("GeneralOutput");
                        // Every output report is switched off. The only value that changes between
                        // runs is PlayDesignerVersion.
                        XElement outputReportsElem = new XElement("OutputReports",
                                    new XAttribute("BOM", "False"),
                                    new XAttribute("ClientLetter", "False"),
                                    new XAttribute("ComplianceListing", "False"),
                                    new XAttribute("DesignSummary", "False"),
                                    new XAttribute("OrderForm", "False"),
                                    new XAttribute("PrintedView3D", "False"),
                                    new XAttribute("PEMCoverPage", "False"),
                                    new XAttribute("PrintedView3DCustom", "False"),
                                    new XAttribute("RepPriceQuote", "False"),
                                    new XAttribute("TopViewSite", "False"),
                                    new XAttribute("TopViewStructure", "False"),
                                    new XAttribute("TopViewFooting", "False"),
                                    new XAttribute("SitePlanFooting", "False"),
                                    new XAttribute("PlayDesignerVersion", string.Format("PurchaseManager{0}", version)));
                        // PrintedView3D is nested inside OutputReports with an empty view
                        // selection.
                        XElement printedView3DElem = new XElement("PrintedView3D", new XAttribute("SelectedViews", string.Empty));

                        outputReportsElem.Add(printedView3DElem);
                        generalOutputElem.Add(outputReportsElem);

                        XElement topViewSiteElem = new XElement("TopViewSite");
                        generalOutputElem.Add(topViewSiteElem);

                        xmlDoc.Root.Add(generalOutputElem);

                        // headerText records every header written so far. indHeaderText is one
                        // counter shared by all repeated headers.
                        List<string> headerText = new List<string>();
                        int indHeaderText = 1;

                        // Keys are panel tags, and Add throws on a repeated key. Two panels with
                        // the same Tag, or two without one, abort the build through the outer
                        // catch.
                        Dictionary<string, int> D_idx_sp = new Dictionary<string, int> { };

                        int cnt_add = 0;

                        // cnt_add counts every child, StackPanel or not, so a tab's SortOrder is
                        // its panel's position among all children. Example: children StackPanel A,
                        // a non-panel, StackPanel B give A 0 and B 2.
                        foreach (var e in this.PurchaseDataStack.Children)
                        {
                            if (e is StackPanel)
                            {
                                StackPanel sp = e as StackPanel;

                                string tag = string.Empty;
                                if (sp.Tag != null)
                                    tag = sp.Tag.ToString();

                                D_idx_sp.Add(tag, cnt_add);

                                if (_MainWindow.PurchasesDesignTabDictionary.ContainsKey(tag))
                                {
                                    _MainWindow.PurchasesDesignTabDictionary[tag].SortOrder = cnt_add;
                                }
                            }

                            cnt_add++;
                        }

                        // Tabs are written in SortOrder. A tab whose key matched no panel tag
                        // keeps whatever SortOrder it already had.
                        foreach (KeyValuePair<string, DesignTabInformation> designTab in _MainWindow.PurchasesDesignTabDictionary.OrderBy(dtab => dtab.Value.SortOrder))
                        {
                            XElement dtInfo = designTab.Value.DesignTabXElement;

                            // The first StructureProperties child is required. Without one,
                            // First() throws and the save ends in the outer catch with an empty
                            // return.
                            IEnumerable<XElement> dtStrPropInfo = dtInfo.Elements("StructureProperties");
                            XAttribute CollarsR35 = null;

                            foreach (XAttribute dtSpInfo in dtStrPropInfo.First().Attributes())
                            {
                                if (dtSpInfo.Name.LocalName == "CollarCountR35")
                                {
                                    CollarsR35 = dtSpInfo;
                                    break;
                                }
                            }

                            // An existing CollarCountR35 is replaced only when it reads "0" and
                            // the computed count is positive. For example, an existing "0" with a
                            // count of 4 becomes "4", while an existing "2" stays "2". A missing
                            // attribute is added only for a positive count.
                            if (CollarsR35 != null)
                            {
                                int new_cnt = PurchaseManager.Utilities.Utilities.GetR35CollarsCountForDesignTab(_MainWindow, designTab.Value);
                                if (new_cnt > 0 && CollarsR35.Value == "0")
                                {
                                    CollarsR35.Value = new_cnt.ToString();
                                }
                            }
                            else
                            {
                                int r35_count_tag = PurchaseManager.Utilities.Utilities.GetR35CollarsCountForDesignTab(_MainWindow, designTab.Value);

                                if (r35_count_tag > 0)
                                {
                                    XAttribute newPanelCollarAttribute = new XAttribute("CollarCountR35", r35_count_tag);
                                    dtStrPropInfo.First().Add(newPanelCollarAttribute);
                                }
                            }

                            // A missing Header attribute throws here. A repeated header gets "_"
                            // and the shared counter appended, so headers A, A, B, B are written
                            // as A, A_1, B, B_2, because indHeaderText only advances on a repeat.
                            // The new value is set on the tab's own element before it is added.
                            string dtTag = dtInfo.Attribute("Header").Value;
                            if (!headerText.Contains(dtTag))
                            {
                                headerText.Add(dtTag);
                                xmlDoc.Root.Add(dtInfo);
                            }
                            else
                            {
                                dtTag = string.Format("{0}_{1}", dtTag, indHeaderText);
                                dtInfo.Attribute("Header").Value = dtTag;

                                headerText.Add(dtTag);
                                xmlDoc.Root.Add(dtInfo);

                                indHeaderText++;
                            }

                        }

                        if (saveKCD)
                        {
                            // SaveKCDFile receives the finished document with the name and record
                            // built above, and manualSave unchanged.
                            SaveKCDFile(manualSave, kcd_filename, xmlDoc, newPurchase);
                        }

                    }
                }
                else
                {
                    Cursor = Cursors.Arrow;
                    _CanClose = true;
                }

            }
            catch
            {
                // Any exception in the build, including one from SaveKCDFile, clears the name so
                // the caller receives an empty string. _CanClose is not changed on this path.
                kcd_filename = string.Empty;
            }

            // Restores the cursor on every path that reaches here, whether the build finished or
            // failed.
            Cursor = Cursors.Arrow;

            return kcd_filename;
        }
    }
}
