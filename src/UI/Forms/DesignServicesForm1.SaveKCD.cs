/*
 * Builds an XML project document from the form's fields and its design tabs, and can also write it
 * to a .kcd file. SaveKCD first settles a target path from a save dialog, a passed file name or a
 * default proposal name. It then copies form values into the shared ProjectProperties and
 * DealerInformation singletons and serializes them into a ProjectProperties element. Stored
 * underlay, client letter, 3D view and output elements follow, with defaults where those fields
 * are null. Each design tab's element comes last, with duplicate headers renamed and design locks
 * re-encrypted; the document is returned whether or not it was saved.
 */
using System;
using System.IO;
using System.Net.Mail;
using System.Windows;
using System.Windows.Input;
using System.Collections.Generic;
using PurchaseManager.Utilities;
using System.Windows.Documents;
using PurchaseManager.UI.Reports;
using System.Windows.Controls;
using System.Xml.Linq;
using System.Linq.Expressions;
using PurchaseManager.DataStructures;
using System.Diagnostics;
using System.Reflection;
using Renci.SshNet;

namespace PurchaseManager.UI.Forms
{
    /// <summary>
    /// Interaction logic for DesignServicesForm.xaml
    /// </summary>
    public partial class DesignServicesForm1 : Window
    {
        /// <summary>
        /// Returns the built document; when SaveToDisk is true it also saves it to the chosen path.
        /// An empty filename means the user is prompted; any other value is the target path.
        /// </summary>
        private XDocument SaveKCD(PurchaseManager.DataStructures.DesignServicesData FormData, Boolean SaveToDisk, String filename)
        {
            // Starts with no root, so any return that skips the build below hands back a document
            // with no elements at all.
            XDocument kdDoc = new XDocument();
            // The build needs at least one design tab in both _DesignTabDictionary and
            // FormData.DesignTabDataList; if either is empty, the method only resets the cursor
            // and returns the empty document.
            if (_DesignTabDictionary.Count > 0 && FormData.DesignTabDataList.Count > 0)
            {
                // Stays false when SaveToDisk is false. Later it decides whether an existing file
                // may be overwritten.
                bool? result = false;
                this.Cursor = Cursors.Wait;

                // The "P" prefix keeps f non-empty, so when SaveToDisk is false the document is
                // still built, just not written. For proposal number "1234" the default name is
                // "P1234".
                string f = string.Format("P{0}", ProposalNumberTb.Text.Trim());
                // The dialog opens only when a save is wanted and no target path was supplied. A
                // non-empty filename is used as given, with no prompt, as the confirmed target.
                if (SaveToDisk && filename == string.Empty)
                {
                    // The filter limits the dialog to .kcd files, and the proposal-based name is
                    // offered as the default.
                    Microsoft.Win32.SaveFileDialog Dlg = new Microsoft.Win32.SaveFileDialog();
                    Dlg.Filter = "KCD Files |*.kcd";
                    Dlg.RestoreDirectory = true;
                    Dlg.FileName = f;
                    // If ShowDialog throws, the dialog is opened again with an empty file name,
                    // and that second call's return value is used.
                    try { result = Dlg.ShowDialog(); }
                    catch
                    {
                        // Clearing the name removes the proposed default before the dialog is
                        // shown again.
                        Dlg.FileName = string.Empty;
                        result = Dlg.ShowDialog();
                    }

                    // ShowDialog returns a nullable bool, so a cancelled or closed dialog (false
                    // or null) takes the else branch.
                    if (result == true)
                    {
                        f = Dlg.FileName;
                    }
                    else
                    {
                        // An empty f makes the build below skip to its else branch, so a cancel
                        // returns a document with no root.
                        f = string.Empty;
                        this.Cursor = Cursors.Arrow;
                        // Lets the window close after the user cancels the save.
                        _CanClose = true;
                    }
                }
                else if (SaveToDisk && filename != string.Empty) { f = filename; result = true; }

                try
                {
                    // By this point f is empty only when the save dialog was cancelled.
                    if (f != string.Empty)
                    {
                        // Every section below is added as a child of this single KCDFile root, in
                        // the order the code runs.
                        XElement XRoot = new XElement("KCDFile");
                        kdDoc = new XDocument(XRoot);

                        // The flag is fixed at true, so the five SP_ADA counts are always reset
                        // before they are serialized below as the SP_ attributes.
                        bool storeSPADA = true;
                        if (storeSPADA)
                        {
                            ProjectProperties.Instance.SP_ADA_Counts.OEC = 0;
                            ProjectProperties.Instance.SP_ADA_Counts.OAC = 0;
                            ProjectProperties.Instance.SP_ADA_Counts.ORC = 0;
                            ProjectProperties.Instance.SP_ADA_Counts.OGC = 0;
                            ProjectProperties.Instance.SP_ADA_Counts.OTC = 0;
                        }

                        // Form values go into the ProjectProperties singleton first; the XML
                        // attributes below are read back from it, so other readers of the
                        // singleton also see these values.
                        ProjectProperties.Instance.SalesResponsibleFirstName = SalesResponsibleFirstNameTb.Text;
                        ProjectProperties.Instance.SalesResponsibleLastName = SalesResponsibleLastNameTb.Text;

                        ProjectProperties.Instance.ProjectName = ProjectNameTb.Text;
                        ProjectProperties.Instance.ProjectNumber = ProjectNumberTb.Text;
                        ProjectProperties.Instance.AccountNum = Distributor.AccountNum;
                        ProjectProperties.Instance.ProjectNotes = GeneralNotesTb.Text;
                        // An unselected combo box (index -1) is stored as "Not specified" instead
                        // of the displayed item text.
                        ProjectProperties.Instance.ProjectType = ProjectTypeCb.SelectedIndex != -1 ? ProjectTypeCb.SelectionBoxItem.ToString() : "Not specified";
                        // A null IsChecked from a three-state toggle counts as false.
                        ProjectProperties.Instance.PlaygroundAventures = PlayAdvSwitch.IsChecked.GetValueOrDefault() ? true : false;

                        // Stays 0 and is written only as the RoofHeightOverride setting further
                        // down.
                        Int32 roofheight = 0;

                        //Dealer
                        DealerInformation.Instance.CompanyName = Distributor.Company_Name;
                        DealerInformation.Instance.RepAbbrev = Distributor.Company_Name_Abbrev;
                        // An explicitly selected distributor contact wins; the lookup below runs
                        // only when none is selected.
                        string sn = cbDistributorContact.SelectedIndex != -1 ? cbDistributorContact.SelectionBoxItem.ToString() : string.Empty;
                        if (sn == string.Empty)
                        {
                            // The user dictionary is cached in _PlayDesignerUsers, so it is loaded
                            // only when that cache is null or empty.
                            if (_PlayDesignerUsers == null || _PlayDesignerUsers.Count == 0)
                            {
                                _PlayDesignerUsers = GALMELIN_Quavivan.GetPlayDesignerUserExtDictionary("PlayDesignerUsers", "User_Name");
                                // A null result is retried once after a delay. If it is still
                                // null, the fallback is skipped.
                                if (_PlayDesignerUsers == null)
                                {
                                    Utilities.Utilities.ThreadDelay();
                                    _PlayDesignerUsers = GALMELIN_Quavivan.GetPlayDesignerUserExtDictionary("PlayDesignerUsers", "User_Name");
                                }
                            }

                            // The current user is looked up by FormData.UserName. If the user is
                            // not found, sn stays empty and the dealer's sales contact is saved
                            // blank.
                            if (_PlayDesignerUsers != null && _PlayDesignerUsers.ContainsKey(FormData.UserName))
                            {
                                PlayDesignerUserExt pdu = _PlayDesignerUsers[FormData.UserName];
                                DistributorContactExt dc = GALMELIN_Quavivan.GetDistributorContactByID("DistributorContacts", pdu.Contact_ID);
                                // The contact lookup uses the same single retry as the user
                                // lookup.
                                if (dc == null)
                                {
                                    Utilities.Utilities.ThreadDelay();
                                    dc = GALMELIN_Quavivan.GetDistributorContactByID("DistributorContacts", pdu.Contact_ID);
                                }

                                // The contact's full name is used only when a first name is
                                // present, for example "Ann" and "Lee" give "Ann Lee"; otherwise
                                // sn stays empty.
                                if (dc != null && dc.Contact_First_Name != string.Empty)
                                    sn = string.Format("{0} {1}", dc.Contact_First_Name, dc.Contact_Last_Name);
                            }
                        }
                        DealerInformation.Instance.SalesContactName = sn;

                        //Shipping
                        ProjectProperties.Instance.DeliveryLocationName = DeliveryLocationNameTb.Text;
                        // Shipping fields come straight from the form. Delivery contact and phone
                        // are cleared instead of being read from the form.
                        ProjectProperties.Instance.DeliveryStreetAddress = DeliveryAddressLine1Tb.Text;
                        ProjectProperties.Instance.DeliveryStreetAddress2 = DeliveryAddressLine2Tb.Text;
                        ProjectProperties.Instance.DeliveryCity = DeliveryCityTb.Text;
                        ProjectProperties.Instance.DeliveryState = DeliveryStateTb.Text;
                        ProjectProperties.Instance.DeliveryZip = DeliveryZipTb.Text;
                        ProjectProperties.Instance.DeliveryCountry = DeliveryCountryTb.Text;
                        ProjectProperties.Instance.DeliveryContact = string.Empty;
                        ProjectProperties.Instance.DeliveryContactPhone = string.Empty;

                        // Both install flags are forced to false, so the saved installation
                        // address is always the one typed into the install fields.
                        ProjectProperties.Instance.InstallSameAsShipping = false;
                        ProjectProperties.Instance.InstallToBeDetermined = false;

                        ProjectProperties.Instance.InstallLocationName = InstallLocationNameTb.Text;
                        ProjectProperties.Instance.InstallStreetAddress = InstallAddressLine1Tb.Text;
                        ProjectProperties.Instance.InstallStreetAddress2 = InstallAddressLine2Tb.Text;
                        ProjectProperties.Instance.InstallCity = InstallCityTb.Text;
                        ProjectProperties.Instance.InstallState = InstallStateTb.Text;
                        ProjectProperties.Instance.InstallZip = InstallZipTb.Text;
                        ProjectProperties.Instance.InstallCountry = InstallCountryTb.Text;
                        // As with shipping, install phone and contact are always saved empty.
                        ProjectProperties.Instance.InstallContactPhone = string.Empty;
                        ProjectProperties.Instance.InstallContact = string.Empty;

                        // The file version of the running assembly is used only for the
                        // PlayDesignerVersion attribute in the default GeneralOutput element.
                        System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
                        FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(assembly.Location);
                        string version = fileVersionInfo.FileVersion;

                        // Only the first entry of the standard combo sets the zone flag; any other
                        // index, including no selection (-1), clears it.
                        if (ProjectStandardCb.SelectedIndex == 0) ProjectProperties.Instance.ASTMUseZone = true;
                        else ProjectProperties.Instance.ASTMUseZone = false;

                        // Update ProjectProperties before save
                        XElement ProjPropsUpdate =
                            new XElement("ProjectProperties",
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

                        // XAttribute throws when given a null value, so a null string property in
                        // the block above ends the build in the catch at the bottom. The returned
                        // document then holds only an empty root.
                        XElement XAttachmentNotes = new XElement("AttachmentNotes");

                        // Each attachment note becomes one AttachmentNote element, keyed by the
                        // dictionary's integer key as LineNumber.
                        foreach (KeyValuePair<int, AttachmentNotes> kvp in ProjectProperties.Instance.AttachmentNotesDictionary)
                        {
                            XElement XAttachmentNote = new XElement("AttachmentNote");
                            XAttribute LineNumber = new XAttribute("LineNumber", kvp.Key);
                            XAttachmentNote.Add(LineNumber);

                            // An empty note type is saved as "Internal".
                            XAttribute NoteType = new XAttribute("NoteType", kvp.Value.NoteType != string.Empty ? kvp.Value.NoteType : "Internal");
                            XAttachmentNote.Add(NoteType);

                            // Only notes of type "External" are stored as plain text. Every other
                            // type, including the default "Internal", has its Note and Memo
                            // encrypted with the same fixed key string.
                            XElement Note = new XElement("Note", NoteType.Value == "External" ? kvp.Value.Note : PlayDesignerData.UTILITIES.Security.Encrypt(kvp.Value.Note, "NOTE_ENCRYPTION_KEY_PLACEHOLDER"));
                            XAttachmentNote.Add(Note);

                            XElement Memo = new XElement("Memo", NoteType.Value == "External" ? kvp.Value.Memo : PlayDesignerData.UTILITIES.Security.Encrypt(kvp.Value.Memo, "NOTE_ENCRYPTION_KEY_PLACEHOLDER"));
                            XAttachmentNote.Add(Memo);

                            XAttachmentNotes.Add(XAttachmentNote);
                        }

                        // Notes, global settings, dealer, customer, shipping and installation
                        // sections are all nested inside the ProjectProperties element, not placed
                        // directly under the root.
                        ProjPropsUpdate.Add(XAttachmentNotes);

                        // Auto calculation and metric units are always written as "False", and the
                        // roof height override as "0".
                        XElement XGlobalSettings =
                    new XElement("GlobalSettings",
                    new XAttribute("AutoCalc", "False"),
                    new XAttribute("MetricUnits", "False"),
                    new XAttribute("RoofHeightOverride", roofheight.ToString()));
                        ProjPropsUpdate.Add(XGlobalSettings);

                        // These values were set above from the distributor and the resolved sales
                        // contact name.
                        XElement XDealerInformation =
                    new XElement("DealerInformation",
                    new XAttribute("CompanyName", DealerInformation.Instance.CompanyName),
                    new XAttribute("RepAbbrev", DealerInformation.Instance.RepAbbrev),
                    new XAttribute("SalesContactName", DealerInformation.Instance.SalesContactName));
                        ProjPropsUpdate.Add(XDealerInformation);

                        // The customer address is taken from the singleton as it already stands;
                        // this method sets none of these fields from the form.
                        XElement XCustomerAddress =
                    new XElement("CustomerAddress",
                    new XAttribute("Line1", ProjectProperties.Instance.CustomerAddressLine1),
                    new XAttribute("Line2", ProjectProperties.Instance.CustomerAddressLine2),
                    new XAttribute("City", ProjectProperties.Instance.CustomerAddressCity),
                    new XAttribute("State", ProjectProperties.Instance.CustomerAddressState),
                    new XAttribute("Zip", ProjectProperties.Instance.CustomerAddressZip),
                    new XAttribute("Country", ProjectProperties.Instance.CustomerCountry),
                    new XAttribute("Phone", ProjectProperties.Instance.CustomerAddressPhone),
                    new XAttribute("Contact", ProjectProperties.Instance.CustomerAddressContact));
                        ProjPropsUpdate.Add(XCustomerAddress);

                        // The Contact and Phone values written here are the empty strings assigned
                        // above.
                        XElement XShipping =
                    new XElement("Shipping",
                    new XAttribute("Name", ProjectProperties.Instance.DeliveryLocationName),
                    new XAttribute("StreetAddress", ProjectProperties.Instance.DeliveryStreetAddress),
                    new XAttribute("StreetAddress2", ProjectProperties.Instance.DeliveryStreetAddress2),
                    new XAttribute("City", ProjectProperties.Instance.DeliveryCity),
                    new XAttribute("State", ProjectProperties.Instance.DeliveryState),
                    new XAttribute("Zip", ProjectProperties.Instance.DeliveryZip),
                    new XAttribute("Country", ProjectProperties.Instance.DeliveryCountry),
                    new XAttribute("Contact", ProjectProperties.Instance.DeliveryContact),
                    new XAttribute("Phone", ProjectProperties.Instance.DeliveryContactPhone));
                        ProjPropsUpdate.Add(XShipping);

                        // SameAsShipping and TBD are serialized from the false values forced
                        // above.
                        XElement XInstallation =
                    new XElement("Installation",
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
                        ProjPropsUpdate.Add(XInstallation);

                        //Custom Underlay
                        kdDoc.Root.Add(ProjPropsUpdate);
                        // A stored underlay element is reused as is. Otherwise a neutral default
                        // is written: no image, scale and opacity 1, zero margin, axis and
                        // rotation.
                        if (_Underlay != null) kdDoc.Root.Add(_Underlay);
                        else
                        {
                            XElement XUnderlay =
                            new XElement("Underlay",
                            new XElement("ImageStream", ""),
                            new XElement("ScaleFactor", "1"),
                            new XElement("Opacity", "1"),
                            new XElement("UnderlayMargin", "0,0,0,0"),
                            new XElement("UnderlayAxis", "0,0"),
                            new XElement("UnderlayRotation", "0"),
                            new XElement("UnderlayTransform", ""));
                            kdDoc.Root.Add(XUnderlay);
                        }

                        //ClientLetter
                        if (_ClientLetter != null) kdDoc.Root.Add(_ClientLetter);
                        else
                        {
                            // The default letter date comes from the SQL Server clock rather than
                            // the local machine. ToShortDateString formats it in the current
                            // culture.
                            DateTime now = GALMELIN_Operations.GetSQLServerTime();
                            XElement XClientLetter =
                            new XElement("ClientLetter",
                            new XAttribute("Date", now.Date.ToShortDateString()));
                            kdDoc.Root.Add(XClientLetter);
                        }

                        // Stored elements are added in a fixed order after ProjectProperties:
                        // Underlay, ClientLetter, Custom3DViews, GeneralOutput, then the
                        // structures.
                        if (_Custom3DViews != null) kdDoc.Root.Add(_Custom3DViews);
                        else
                        {
                            // This local has the same name as the field and hides it only inside
                            // this block; the field itself stays null.
                            XElement _Custom3DViews = new XElement("Custom3DViews");
                            kdDoc.Root.Add(_Custom3DViews);
                        }

                        if (_GeneralOutput != null) kdDoc.Root.Add(_GeneralOutput);
                        else
                        {
                            // The default output section turns every report off and records the
                            // program version as "PurchaseManager" followed by the file version.
                            XElement xGO = new XElement("GeneralOutput");

                            XElement XOutputReports =
                            new XElement("OutputReports",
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

                            // PrintedView3D sits inside OutputReports with no selected views,
                            // while TopViewSite is an empty sibling of OutputReports.
                            XElement XPrintedView3D =
                            new XElement("PrintedView3D",
                            new XAttribute("SelectedViews", string.Empty));
                            XOutputReports.Add(XPrintedView3D);

                            xGO.Add(XOutputReports);

                            XElement TopViewSite =
                            new XElement("TopViewSite");
                            xGO.Add(TopViewSite);

                            kdDoc.Root.Add(xGO);
                        }

                        //Need to track Design Sequence
                        List<string> foundHeaders = new List<string>();
                        // Counts structures as they are handled and supplies the suffix for a
                        // repeated header. When the k-th entry (counting from 1) is handled, the
                        // counter equals k.
                        int sequenceCounter = 1;
                        //This is done so that the order of structures does not change

                        foreach (KeyValuePair<String, DesignTabInformation> kvp in _DesignTabDictionary)
                        {
                            // Result is the element held by the dictionary entry itself, so
                            // renaming its header and swapping its lock below change the stored
                            // tab element too, not only the saved copy.
                            XElement Result = kvp.Value.DesignTabXElement;
                            string Header = Result.Attribute("Header").Value;

                            // Structures are written in the dictionary's enumeration order. A
                            // header seen before is renamed rather than skipped, so no tab is
                            // dropped.
                            if (!foundHeaders.Contains(Header))
                            {
                                foundHeaders.Add(Header);

                                //if the design is locked, renew the lock using the structure number and system type
                                try
                                {
                                    // A lock is rebuilt only for locked tabs. If the tab has no
                                    // DesignLock element or attribute, the lookup throws, the
                                    // catch logs it, and the structure is saved unchanged.
                                    if (kvp.Value.DesignLock)
                                    {
                                        XElement XDesignState = new XElement("DesignLock");

                                        string pn = PurchaseManager.DataStructures.ProjectProperties.Instance.ProjectName;
                                        string pr = PurchaseManager.DataStructures.ProjectProperties.Instance.ProjectNumber;

                                        // The new lock suffix ties the lock to this structure and
                                        // project, for example "4~Deck~Park~123" for structure 4,
                                        // system Deck, project Park, number 123.
                                        string dplg = kvp.Value.StructureNumber + "~" + kvp.Value.SystemType + "~" + pn + "~" + pr;

                                        string opn = Result.Element("DesignLock").Attribute("LockValue").Value;
                                        string oprog = Result.Element("DesignLock").Attribute("LockDate").Value;
                                        string odp = PlayDesignerData.UTILITIES.Security.Decrypt(opn, PDU.Instance.Salt);
                                        string odg = PlayDesignerData.UTILITIES.Security.Decrypt(oprog, PDU.Instance.Salt);
                                        // Only the first '~' field of each decrypted old value is
                                        // kept and the new suffix is appended. An old value
                                        // "X~3~A~B~C" becomes "X~4~Deck~Park~123" before
                                        // re-encryption.
                                        string odpl = odp.Split('~')[0].Trim();
                                        string odpg = odg.Split('~')[0].Trim();

                                        // Both values are encrypted with PDU.Instance.Salt, the
                                        // same value used to decrypt the old lock above.
                                        string vpn = PlayDesignerData.UTILITIES.Security.Encrypt(odpl + "~" + dplg, PDU.Instance.Salt);
                                        string vprog = PlayDesignerData.UTILITIES.Security.Encrypt(odpg + "~" + dplg, PDU.Instance.Salt);

                                        if (Result.Element("DesignLock") != null) Result.Element("DesignLock").Remove();
                                        XDesignState.SetAttributeValue("LockValue", vpn);
                                        XDesignState.SetAttributeValue("LockDate", vprog);

                                        // The new lock is inserted right after
                                        // StructureProperties. If that element is missing, the old
                                        // lock has already been removed and no lock is written for
                                        // this structure.
                                        XElement structureProperties = Result.Element("StructureProperties");
                                        if (structureProperties != null) structureProperties.AddAfterSelf(XDesignState);
                                    }
                                }
                                catch
                                {
                                    // A failed lock rebuild is only logged, and the structure is
                                    // still added below.
                                    Debug.WriteLine("Unable to create DesignState StructureProperties save.");
                                }

                                // The counter advances for every structure, renamed or not, so
                                // later suffixes keep matching positions.
                                kdDoc.Root.Add(Result);
                                sequenceCounter++;
                            }
                            //this is used to keep the structures in order
                            else
                            {
                                // A repeat gets its position as a suffix. If entries 1 and 3 both
                                // have the header "Slide", the third is saved as "Slide_3".
                                Header = string.Format("{0}_{1}", Header, sequenceCounter);
                                Result.Attribute("Header").Value = Header;
                                // The renamed header is recorded too, so a later tab that already
                                // uses that exact name is renamed in turn.
                                foundHeaders.Add(Header);

                                try
                                {
                                    // The lock is rebuilt the same way as in the first branch, but
                                    // the new element is appended as the last child of the
                                    // structure instead of after StructureProperties.
                                    if (kvp.Value.DesignLock)
                                    {
                                        XElement XDesignState = new XElement("DesignLock");

                                        //create and encrypt a new designstate
                                        string pn = PurchaseManager.DataStructures.ProjectProperties.Instance.ProjectName;
                                        string pr = PurchaseManager.DataStructures.ProjectProperties.Instance.ProjectNumber;

                                        string dplg = kvp.Value.StructureNumber + "~" + kvp.Value.SystemType + "~" + pn + "~" + pr;
                                        string opn = Result.Element("DesignLock").Attribute("LockValue").Value;
                                        string oprog = Result.Element("DesignLock").Attribute("LockDate").Value;
                                        string odp = PlayDesignerData.UTILITIES.Security.Decrypt(opn, PDU.Instance.Salt);
                                        string odg = PlayDesignerData.UTILITIES.Security.Decrypt(oprog, PDU.Instance.Salt);
                                        string odpl = odp.Split('~')[0].Trim();
                                        string odpg = odg.Split('~')[0].Trim();

                                        string vpn = PlayDesignerData.UTILITIES.Security.Encrypt(odpl + "~" + dplg, PDU.Instance.Salt);
                                        string vprog = PlayDesignerData.UTILITIES.Security.Encrypt(odpg + "~" + dplg, PDU.Instance.Salt);

                                        //replace the old lock with the designstate lock
                                        if (Result.Element("DesignLock") != null) Result.Element("DesignLock").Remove();
                                        XDesignState.SetAttributeValue("LockValue", vpn);
                                        XDesignState.SetAttributeValue("LockDate", vprog);
                                        // Unlike the first branch, this placement does not depend
                                        // on StructureProperties existing.
                                        Result.Add(XDesignState);
                                    }
                                }
                                catch
                                {
                                    Debug.WriteLine("Unable to create DesignState SaveKCD.");
                                }
                                // Duplicate-header structures are still added to the root, so the
                                // file keeps every tab in its original order.
                                kdDoc.Root.Add(Result);
                                sequenceCounter++;
                            }
                        }

                        // The document is fully built at this point, so a caller that passed
                        // SaveToDisk false gets the same content without a file being written.
                        if (SaveToDisk)
                        {
                            // The work folder and its PROPOSALS subfolder are created whether or
                            // not f lies inside them; the file is written to f itself.
                            if (!Directory.Exists(PDU.Instance.KCD_WORK_Path)) Directory.CreateDirectory(PDU.Instance.KCD_WORK_Path);
                            string localPath = PDU.Instance.KCD_WORK_Path + "PROPOSALS\\";
                            if (!Directory.Exists(localPath)) Directory.CreateDirectory(localPath);

                            // An existing file at f is overwritten only when it was chosen in the
                            // dialog or passed in. Otherwise nothing is written, and the document is still returned.
                            if (!File.Exists(f) || result == true)
                            {
                                // XDocument.Save writes to the full path in f, replacing any
                                // existing file there.
                                kdDoc.Save(f);
                                // The cursor is reset here after a successful write and again at
                                // the end of the method.
                                this.UpdateLayout();
                                Console.WriteLine(string.Format("{0} saved successfully.", f));
                                this.Cursor = Cursors.Arrow;
                            }
                        }
                    }
                    else
                    {
                        // Cancelling the dialog also sets these values before the build is
                        // skipped, so this repeats them for the empty f case.
                        this.Cursor = Cursors.Arrow;
                        _CanClose = true;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception during the build or the save is only shown in a message box.
                    // The method then still returns the document in whatever state it reached.
                    MessageBox.Show(ex.Message);
                }
            }
            // The wait cursor is cleared on every exit path, including when the guard at the top
            // fails or an exception was caught.
            this.Cursor = Cursors.Arrow;
            // When the method returns, the document has a root only if a target was settled and
            // the build started.
            return kdDoc;
        }
    }
}
