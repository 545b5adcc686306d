/*
 * Builds a KCD XML document from the form's design tabs and project data, and can write it to
 * disk; it returns that document, or an empty one when nothing is built. Work happens only when
 * both `_DesignTabDictionary` and `FormData.DesignTabDataList` hold entries. The target name comes
 * from a save dialog, from the passed filename, or stays as the default proposal name when nothing
 * is saved. With `_KCDCount == 1`, `_KCD_MemoryStream` is written to disk and reloaded into
 * `_KCD_XDocument`. With more than one, form fields are copied into the shared `ProjectProperties`
 * and `DealerInformation` singletons and serialized under a `KCDFile` root, with cached sections
 * or defaults, followed by each design tab. Any exception inside the main try is swallowed, and
 * the document built so far is returned.
 */
using IOPath = System.IO.Path;
using Microsoft.Win32;
using Newtonsoft.Json;
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml.Linq;

namespace PurchaseManager.UI.Forms
{
    /// <summary>
    /// Interaction logic for DesignServicesForm2.xaml
    /// </summary>
    public partial class DesignServicesForm2 : System.Windows.Window
    {
          /// <summary>
        /// Saves the KCD Design tabs, project properties and related guff to KCD file
        /// </summary>
        private async Task<XDocument> SaveKCD(PurchaseManager.DataStructures.DesignServicesData FormData, bool SaveToDisk, string filename)
        {
            // Starts without a root. It is returned unchanged when the guard below fails, after a
            // cancelled dialog, when `_KCDCount` is 1 but nothing is saved, when `_KCDCount` is 0
            // or less, or when an exception hits before it is replaced.
            XDocument doc = new XDocument();

            // Both collections must be non-empty for any work to happen. Apart from this count
            // check, `FormData` is read only for `UserName` in the sales-contact fallback.
            if (_DesignTabDictionary.Count > 0 && FormData.DesignTabDataList.Count > 0)
            {
                // Nullable because `ShowDialog` returns `bool?`. It stays false unless a dialog is
                // confirmed or a filename is passed. The overwrite checks further down read it as
                // the permission to replace an existing file.
                System.Nullable<bool> Okay = false;
                // The wait cursor is set back to the arrow at several exits. The reset at the end
                // of the method runs on every path, including after a swallowed exception.
                this.Cursor = Cursors.Wait;

                // Default name is "P" plus the trimmed proposal number, so " 1234 " gives "P1234".
                // When `SaveToDisk` is false this value stays non-empty, which lets the multi-KCD
                // build run without writing anything.
                String KCD_Filename = string.Format("P{0}", ProposalNumberTb.Text.Trim());
                // The dialog appears only when saving to disk with no filename passed. A passed
                // filename is used as it is and counts as the caller's confirmed target.
                if (SaveToDisk && (filename == string.Empty))
                {

                    // Open the SaveFileDialog box
                    Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
                    // The dialog lists only .kcd files.
                    dlg.Filter = "KCD Files |*.kcd";
                    dlg.RestoreDirectory = true;
                    // Pre-fills the dialog with the default proposal name, such as "P1234".
                    dlg.FileName = KCD_Filename;

                    // Display the SaveFileDialog box and get the file name
                    try
                    {
                        // If ShowDialog throws, it is shown once more with an empty file name, and
                        // the result of that second call is used.
                        Okay = dlg.ShowDialog();
                    }
                    catch
                    {
                        // The retry starts from an empty name. If this second call also throws,
                        // the exception leaves the method, because it is outside the later
                        // try/catch.
                        dlg.FileName = string.Empty;
                        Okay = dlg.ShowDialog();
                    }

                    // A null dialog result is treated the same as Cancel.
                    if (Okay ?? false)
                    {
                        // The dialog gives a full path, so the rooted-path branches below use it
                        // without change.
                        KCD_Filename = dlg.FileName;
                    }
                    else
                    {
                        // On cancel, the cursor is reset and the form is allowed to close.
                        // KCD_Filename is cleared so that nothing is built or written.
                        KCD_Filename = string.Empty;
                        this.Cursor = Cursors.Arrow;
                        // Marks the form as free to close after the user backs out of saving.
                        _CanClose = true;
                    }
                }
                else if (SaveToDisk && filename != string.Empty)
                {
                    // Used exactly as passed, whether it is a rooted path or a bare name.
                    KCD_Filename = filename;
                    Okay = true;
                }

                // Process save file dialog box results
                try
                {
                    // Only a cancelled dialog empties the name here. An unsaved call keeps the
                    // "P..." default, so this test passes.
                    if (KCD_Filename != string.Empty)
                    {
                        // The single-KCD branch does nothing unless `SaveToDisk` is set. With
                        // `SaveToDisk` false, the empty initial document is returned.
                        if (_KCDCount == 1)
                        {
                            if (SaveToDisk)
                            {
                                // With a single KCD the in-memory stream is written as it is, not
                                // rebuilt from the form. The write happens only when no file
                                // exists at KCD_Filename or the dialog or a passed filename
                                // confirmed overwriting it.
                                // A full path is written as it is; for a
                                // bare name the existence check uses the bare name, while the
                                // write goes to PROPOSALS with ".kcd" appended.
                                if (!File.Exists(KCD_Filename) || Okay == true)
                                {
                                    // For a bare name "P1234" this gives "P1234.kcd". The value is
                                    // used only when the name is not rooted.
                                    string targetfilename = KCD_Filename + ".kcd";
                                    // Example: a bare "P1234" becomes `KCD_WORK_Path` +
                                    // "\PROPOSALS\P1234.kcd", while a dialog path such as
                                    // "C:\Jobs\P1234.kcd" is used unchanged.
                                    string targetfile = IOPath.IsPathRooted(KCD_Filename) ? KCD_Filename : DataStructures.PDU.Instance.KCD_WORK_Path + "\\PROPOSALS\\" + targetfilename;
                                    // Awaited before the load below, so the reload reads the file
                                    // only after the write has finished.
                                    await SaveMemoryStreamToFileAsync(_KCD_MemoryStream, targetfile);
                                    // Reloading from disk makes both `_KCD_XDocument` and the
                                    // returned document match exactly what was written.
                                    _KCD_XDocument = XDocument.Load(targetfile);

                                    doc = _KCD_XDocument;
                                    this.UpdateLayout();
                                    // Confirmation goes to the console only; the user sees no
                                    // message.
                                    Console.WriteLine(KCD_Filename + " saved successfully.");
                                    this.Cursor = Cursors.Arrow;
                                }
                            }
                        }
                        else if (_KCDCount > 1)
                        {
                            // Create Root Element
                            XElement RootElement = new XElement("KCDFile");
                            // The root's children are appended in a fixed order:
                            // `ProjectProperties`, `Underlay`, `ClientLetter`, `Custom3DViews`,
                            // `GeneralOutput`, then the design tabs.
                            doc = new XDocument(new[] { RootElement });

                            Boolean clearsiteplanoverrides = true;
                            if (clearsiteplanoverrides)
                            {
                                // The five site-plan counts on the shared singleton are set to 0
                                // here, so the `SP_` attributes written below are always 0 and
                                // other readers of the singleton see the zeroed values as well.
                                PurchaseManager.DataStructures.ProjectProperties.Instance.SP_ADA_Counts.OEC = 0;
                                PurchaseManager.DataStructures.ProjectProperties.Instance.SP_ADA_Counts.OAC = 0;
                                PurchaseManager.DataStructures.ProjectProperties.Instance.SP_ADA_Counts.ORC = 0;
                                PurchaseManager.DataStructures.ProjectProperties.Instance.SP_ADA_Counts.OGC = 0;
                                PurchaseManager.DataStructures.ProjectProperties.Instance.SP_ADA_Counts.OTC = 0;
                            }
                            // Project Properties
                            PurchaseManager.DataStructures.ProjectProperties.Instance.SalesResponsibleFirstName = SalesResponsibleFirstNameTb.Text;
                            // Form values are copied into the shared singleton first. The XML
                            // further down is read back from the singleton, not from the controls.
                            PurchaseManager.DataStructures.ProjectProperties.Instance.SalesResponsibleLastName = SalesResponsibleLastNameTb.Text; ;
                            PurchaseManager.DataStructures.ProjectProperties.Instance.ProjectName = ProjectNameTb.Text;
                            PurchaseManager.DataStructures.ProjectProperties.Instance.ProjectNumber = ProjectNumberTb.Text;
                            PurchaseManager.DataStructures.ProjectProperties.Instance.AccountNum = Distributor.AccountNum;
                            PurchaseManager.DataStructures.ProjectProperties.Instance.ProjectNotes = GeneralNotesTb.Text;
                            // Takes the displayed text of the selected item, or "Not specified"
                            // when nothing is selected (index -1).
                            PurchaseManager.DataStructures.ProjectProperties.Instance.ProjectType = ProjectTypeCb.SelectedIndex != -1 ? ProjectTypeCb.SelectionBoxItem.ToString() : "Not specified";
                            // An indeterminate (null) checkbox is stored as false.
                            PurchaseManager.DataStructures.ProjectProperties.Instance.PlaygroundAventures = PlayAdvChkBox.IsChecked ?? false;

                            // Stays 0, so `GlobalSettings` always records "0" for
                            // `RoofHeightOverride`.
                            int RoofHeightOverride = 0;
                            #region Dealer infomation CompanyName, RepAbbrev, SalesContactName
                            // Company name and abbreviation come from the current `Distributor`
                            // object, not from any text box.
                            PurchaseManager.DataStructures.DealerInformation.Instance.CompanyName = Distributor.Company_Name;
                            PurchaseManager.DataStructures.DealerInformation.Instance.RepAbbrev = Distributor.Company_Name_Abbrev;
                            // With no contact selected this is empty, which triggers the
                            // designer-user fallback below.
                            string salesContactName = cbDistributorContact.SelectedIndex != -1 ? cbDistributorContact.SelectionBoxItem.ToString() : string.Empty;
                            if (salesContactName == string.Empty)
                            {
                                // The user dictionary is cached in `_PlayDesignerUsers`. It is
                                // fetched only when the cache is null or empty, so later saves
                                // reuse it.
                                if (_PlayDesignerUsers == null || _PlayDesignerUsers.Count == 0)
                                {
                                    // Load DesignerUser dictionary
                                    _PlayDesignerUsers = GALMELIN_Quavivan.GetPlayDesignerUserExtDictionary("PlayDesignerUsers", "User_Name");
                                    // Retries once with a delay. If the lookup still fails, the
                                    // fallback is skipped.
                                    if (_PlayDesignerUsers == null)
                                    {
                                        // Pauses before the single retry. A null result after the
                                        // retry simply skips the fallback.
                                        Utilities.Utilities.ThreadDelay();
                                        _PlayDesignerUsers = GALMELIN_Quavivan.GetPlayDesignerUserExtDictionary("PlayDesignerUsers", "User_Name");
                                    }
                                }
                                // The fallback matches `FormData.UserName` against the dictionary
                                // keys. A user who is not in the dictionary leaves the contact
                                // name empty.
                                if (_PlayDesignerUsers != null && _PlayDesignerUsers.ContainsKey(FormData.UserName))
                                {
                                    PlayDesignerUserExt PDUser = _PlayDesignerUsers[FormData.UserName];
                                    // Looks up the contact linked to the designer user through its
                                    // `Contact_ID`.
                                    DistributorContactExt contactInfo = GALMELIN_Quavivan.GetDistributorContactByID("DistributorContacts", PDUser.Contact_ID);
                                    // Same single retry, this time for the contact record linked
                                    // to the designer user.
                                    if (contactInfo == null)
                                    {
                                        Utilities.Utilities.ThreadDelay();
                                        contactInfo = GALMELIN_Quavivan.GetDistributorContactByID("DistributorContacts", PDUser.Contact_ID);
                                    }
                                    // Needs a non-empty first name. First name "A" and last name
                                    // "B" give "A B". A blank last name still leaves a trailing
                                    // space, as in "A ".
                                    if (contactInfo != null && contactInfo.Contact_First_Name != string.Empty)
                                    {
                                        salesContactName = string.Format("{0} {1}", contactInfo.Contact_First_Name, contactInfo.Contact_Last_Name);
                                    }
                                }
                            }
                            // This may be empty if no contact was selected and every fallback step
                            // failed.
                            PurchaseManager.DataStructures.DealerInformation.Instance.SalesContactName = salesContactName;
                            #endregion Dealer infomation CompanyName, RepAbbrev, SalesContactName

                            #region Delivery Address
                            // Delivery and install address fields are copied from their text boxes
                            // into the singleton before serialization.
                            PurchaseManager.DataStructures.ProjectProperties.Instance.DeliveryLocationName = DeliveryLocationNameTb.Text;
                            PurchaseManager.DataStructures.ProjectProperties.Instance.DeliveryStreetAddress = DeliveryAddressLine1Tb.Text;
                            PurchaseManager.DataStructures.ProjectProperties.Instance.DeliveryStreetAddress2 = DeliveryAddressLine2Tb.Text;
                            PurchaseManager.DataStructures.ProjectProperties.Instance.DeliveryCity = DeliveryCityTb.Text;
                            PurchaseManager.DataStructures.ProjectProperties.Instance.DeliveryState = DeliveryStateTb.Text;
                            PurchaseManager.DataStructures.ProjectProperties.Instance.DeliveryZip = DeliveryZipTb.Text; ;
                            PurchaseManager.DataStructures.ProjectProperties.Instance.DeliveryCountry = DeliveryCountryTb.Text;
                            // The delivery and install contact and phone are cleared on every
                            // save, so any earlier values in the singleton are not kept.
                            PurchaseManager.DataStructures.ProjectProperties.Instance.DeliveryContact = string.Empty;
                            PurchaseManager.DataStructures.ProjectProperties.Instance.DeliveryContactPhone = string.Empty;
                            // Both install flags are forced false, so the `Installation` element
                            // always writes `SameAsShipping` and `TBD` as false.
                            PurchaseManager.DataStructures.ProjectProperties.Instance.InstallSameAsShipping = false;
                            PurchaseManager.DataStructures.ProjectProperties.Instance.InstallToBeDetermined = false;
                            PurchaseManager.DataStructures.ProjectProperties.Instance.InstallLocationName = InstallLocationNameTb.Text;
                            PurchaseManager.DataStructures.ProjectProperties.Instance.InstallStreetAddress = InstallAddressLine1Tb.Text;
                            PurchaseManager.DataStructures.ProjectProperties.Instance.InstallStreetAddress2 = InstallAddressLine2Tb.Text;
                            PurchaseManager.DataStructures.ProjectProperties.Instance.InstallCity = InstallCityTb.Text;
                            PurchaseManager.DataStructures.ProjectProperties.Instance.InstallState = InstallStateTb.Text;
                            PurchaseManager.DataStructures.ProjectProperties.Instance.InstallZip = InstallZipTb.Text; ;
                            PurchaseManager.DataStructures.ProjectProperties.Instance.InstallCountry = InstallCountryTb.Text;
                            PurchaseManager.DataStructures.ProjectProperties.Instance.InstallContactPhone = string.Empty;
                            PurchaseManager.DataStructures.ProjectProperties.Instance.InstallContact = string.Empty;
                            #endregion Delivery Address
                            // Get Aplication Version
                            Assembly assembly = Assembly.GetExecutingAssembly();
                            // Reads the file version of the running assembly. It is used only in
                            // the default `GeneralOutput` section.
                            FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(assembly.Location);
                            string PM_Version = fvi.FileVersion;

                            // Only the first standard (index 0) sets `ASTMUseZone` true. Any other
                            // index, including -1 for no selection, sets it false.
                            if (ProjectStandardCb.SelectedIndex == 0) PurchaseManager.DataStructures.ProjectProperties.Instance.ASTMUseZone = true; else PurchaseManager.DataStructures.ProjectProperties.Instance.ASTMUseZone = false;
                            // Values not set above, such as `Budget`, `OrderDate` and `Freight`,
                            // are written as the singleton already holds them. Because
                            // `XAttribute` throws on a null value, one null property ends the
                            // build in the outer catch, and the returned document then holds only
                            // the empty root.
                            XElement projectProperties = new XElement("ProjectProperties",
                                     new XAttribute("ProjectName", PurchaseManager.DataStructures.ProjectProperties.Instance.ProjectName),
                                     new XAttribute("Budget", PurchaseManager.DataStructures.ProjectProperties.Instance.Budget),
                                     new XAttribute("OrderDate", PurchaseManager.DataStructures.ProjectProperties.Instance.OrderDate),
                                     new XAttribute("ProjectNumber", PurchaseManager.DataStructures.ProjectProperties.Instance.ProjectNumber),
                                     new XAttribute("PlayGrndAdv", PurchaseManager.DataStructures.ProjectProperties.Instance.PlaygroundAventures ? "Yes" : "No"),
                                     new XAttribute("AccountNum", PurchaseManager.DataStructures.ProjectProperties.Instance.AccountNum),
                                     new XAttribute("CustGroup", PurchaseManager.DataStructures.ProjectProperties.Instance.CustGroup),
                                     new XAttribute("ProjectNotes", PurchaseManager.DataStructures.ProjectProperties.Instance.ProjectNotes),
                                     new XAttribute("ProjectType", PurchaseManager.DataStructures.ProjectProperties.Instance.ProjectType),
                                     new XAttribute("RequestedShipDate", PurchaseManager.DataStructures.ProjectProperties.Instance.RequestedShipDate),
                                     new XAttribute("RequestedRecieptDate", PurchaseManager.DataStructures.ProjectProperties.Instance.RequestedRecieptDate),
                                     new XAttribute("SalesOriginId", PurchaseManager.DataStructures.ProjectProperties.Instance.SalesOriginId),
                                     new XAttribute("Contract", PurchaseManager.DataStructures.ProjectProperties.Instance.Contract),
                                     new XAttribute("DlvMode", PurchaseManager.DataStructures.ProjectProperties.Instance.DlvMode),
                                     new XAttribute("DlvTerm", PurchaseManager.DataStructures.ProjectProperties.Instance.DlvTerm),
                                     new XAttribute("PaymentTerms", PurchaseManager.DataStructures.ProjectProperties.Instance.PaymentTerms),
                                     new XAttribute("PayMode", PurchaseManager.DataStructures.ProjectProperties.Instance.PayMode),
                                     new XAttribute("SalesResponsibleFirstName", PurchaseManager.DataStructures.ProjectProperties.Instance.SalesResponsibleFirstName),
                                     new XAttribute("SalesResponsibleLastName", PurchaseManager.DataStructures.ProjectProperties.Instance.SalesResponsibleLastName),
                                     new XAttribute("SalesTakerFirstName", PurchaseManager.DataStructures.ProjectProperties.Instance.SalesTakerFirstName),
                                     new XAttribute("SalesTakerLastName", PurchaseManager.DataStructures.ProjectProperties.Instance.SalesTakerLastName),
                                     new XAttribute("Freight", PurchaseManager.DataStructures.ProjectProperties.Instance.Freight),
                                     new XAttribute("CustomerName", PurchaseManager.DataStructures.ProjectProperties.Instance.CustomerName),
                                     new XAttribute("Zone", PurchaseManager.DataStructures.ProjectProperties.Instance.ASTMUseZone),
                                     new XAttribute("SP_OEC", PurchaseManager.DataStructures.ProjectProperties.Instance.SP_ADA_Counts.OEC),
                                     new XAttribute("SP_OAC", PurchaseManager.DataStructures.ProjectProperties.Instance.SP_ADA_Counts.OAC),
                                     new XAttribute("SP_ORC", PurchaseManager.DataStructures.ProjectProperties.Instance.SP_ADA_Counts.ORC),
                                     new XAttribute("SP_OGC", PurchaseManager.DataStructures.ProjectProperties.Instance.SP_ADA_Counts.OGC),
                                     new XAttribute("SP_OTC", PurchaseManager.DataStructures.ProjectProperties.Instance.SP_ADA_Counts.OTC)
                                     );


                            // Each attachment note becomes one child element, and `LineNumber`
                            // carries the dictionary key.
                            XElement attachmentNotes = new XElement("AttachmentNotes");
                            foreach (var note in PurchaseManager.DataStructures.ProjectProperties.Instance.AttachmentNotesDictionary)
                            {
                                XElement attachmentNote = new XElement("AttachmentNote");

                                XAttribute LineNumber = new XAttribute("LineNumber", note.Key);
                                attachmentNote.Add(LineNumber);

                                // An empty `NoteType` is written as "Internal".
                                XAttribute NoteType = new XAttribute("NoteType", note.Value.NoteType != string.Empty ? note.Value.NoteType : "Internal");
                                attachmentNote.Add(NoteType);

                                // Only notes of type "External" are stored as plain text.
                                // "Internal" and every other type go through `Security.Encrypt`
                                // with a fixed key, and `Memo` is handled the same way below.
                                XElement Note = new XElement("Note", NoteType.Value == "External" ? note.Value.Note : PlayDesignerData.UTILITIES.Security.Encrypt(note.Value.Note, "NOTE_ENCRYPTION_KEY_PLACEHOLDER"));
                                attachmentNote.Add(Note);

                                XElement Memo = new XElement("Memo", NoteType.Value == "External" ? note.Value.Memo : PlayDesignerData.UTILITIES.Security.Encrypt(note.Value.Memo, "NOTE_ENCRYPTION_KEY_PLACEHOLDER"));
                                attachmentNote.Add(Memo);

                                attachmentNotes.Add(attachmentNote);
                            }
                            projectProperties.Add(attachmentNotes);

                            // `AutoCalc` and `MetricUnits` are always written as "False", whatever
                            // the earlier file state was.
                            XElement settings = new XElement("GlobalSettings",
                                 new XAttribute("AutoCalc", "False"),
                                 new XAttribute("MetricUnits", "False"),
                                 new XAttribute("RoofHeightOverride", RoofHeightOverride.ToString())
                                 );
                            projectProperties.Add(settings);

                            // Reads back the dealer values set earlier in this method, including
                            // the possibly empty contact name.
                            XElement dealerInfo = new XElement("DealerInformation",
                                     new XAttribute("CompanyName", PurchaseManager.DataStructures.DealerInformation.Instance.CompanyName),
                                     new XAttribute("RepAbbrev", PurchaseManager.DataStructures.DealerInformation.Instance.RepAbbrev),
                                     new XAttribute("SalesContactName", PurchaseManager.DataStructures.DealerInformation.Instance.SalesContactName)
                                     );
                            projectProperties.Add(dealerInfo);

                            // Customer address fields are not refreshed from the form here. They
                            // come from whatever the singleton already holds.
                            XElement customerAddress = new XElement("CustomerAddress",
                                        new XAttribute("Line1", PurchaseManager.DataStructures.ProjectProperties.Instance.CustomerAddressLine1),
                                        new XAttribute("Line2", PurchaseManager.DataStructures.ProjectProperties.Instance.CustomerAddressLine2),
                                        new XAttribute("City", PurchaseManager.DataStructures.ProjectProperties.Instance.CustomerAddressCity),
                                        new XAttribute("State", PurchaseManager.DataStructures.ProjectProperties.Instance.CustomerAddressState),
                                        new XAttribute("Zip", PurchaseManager.DataStructures.ProjectProperties.Instance.CustomerAddressZip),
                                        new XAttribute("Country", PurchaseManager.DataStructures.ProjectProperties.Instance.CustomerCountry),
                                        new XAttribute("Phone", PurchaseManager.DataStructures.ProjectProperties.Instance.CustomerAddressPhone),
                                        new XAttribute("Contact", PurchaseManager.DataStructures.ProjectProperties.Instance.CustomerAddressContact));
                            projectProperties.Add(customerAddress);

                            XElement deliveryAddress = new XElement("Shipping",
                                        new XAttribute("Name", PurchaseManager.DataStructures.ProjectProperties.Instance.DeliveryLocationName),
                                        new XAttribute("StreetAddress", PurchaseManager.DataStructures.ProjectProperties.Instance.DeliveryStreetAddress),
                                        new XAttribute("StreetAddress2", PurchaseManager.DataStructures.ProjectProperties.Instance.DeliveryStreetAddress2),
                                        new XAttribute("City", PurchaseManager.DataStructures.ProjectProperties.Instance.DeliveryCity),
                                        new XAttribute("State", PurchaseManager.DataStructures.ProjectProperties.Instance.DeliveryState),
                                        new XAttribute("Zip", PurchaseManager.DataStructures.ProjectProperties.Instance.DeliveryZip),
                                        new XAttribute("Country", PurchaseManager.DataStructures.ProjectProperties.Instance.DeliveryCountry),
                                        new XAttribute("Contact", PurchaseManager.DataStructures.ProjectProperties.Instance.DeliveryContact),
                                        new XAttribute("Phone", PurchaseManager.DataStructures.ProjectProperties.Instance.DeliveryContactPhone));
                            projectProperties.Add(deliveryAddress);

                            XElement installationAddress = new XElement("Installation",
                                        new XAttribute("SameAsShipping", PurchaseManager.DataStructures.ProjectProperties.Instance.InstallSameAsShipping),
                                        new XAttribute("TBD", PurchaseManager.DataStructures.ProjectProperties.Instance.InstallToBeDetermined),
                                        new XAttribute("Name", PurchaseManager.DataStructures.ProjectProperties.Instance.InstallLocationName),
                                        new XAttribute("StreetAddress", PurchaseManager.DataStructures.ProjectProperties.Instance.InstallStreetAddress),
                                        new XAttribute("StreetAddress2", PurchaseManager.DataStructures.ProjectProperties.Instance.InstallStreetAddress2),
                                        new XAttribute("City", PurchaseManager.DataStructures.ProjectProperties.Instance.InstallCity),
                                        new XAttribute("State", PurchaseManager.DataStructures.ProjectProperties.Instance.InstallState),
                                        new XAttribute("Zip", PurchaseManager.DataStructures.ProjectProperties.Instance.InstallZip),
                                        new XAttribute("Country", PurchaseManager.DataStructures.ProjectProperties.Instance.InstallCountry),
                                        new XAttribute("Phone", PurchaseManager.DataStructures.ProjectProperties.Instance.InstallContactPhone),
                                        new XAttribute("Contact", PurchaseManager.DataStructures.ProjectProperties.Instance.InstallContact));
                            projectProperties.Add(installationAddress);

                            // `ProjectProperties`, with its nested notes, settings, dealer and
                            // address elements, becomes the root's first child.
                            doc.Root.Add(projectProperties);

                            // Check for underlay information
                            if (_Underlay != null)
                            {
                                // If the cached element already belongs to another tree, LINQ to
                                // XML adds a copy and leaves the original in place.
                                doc.Root.Add(_Underlay);
                            }
                            else
                            {
                                // Default underlay: no image, scale and opacity of 1, zero margin,
                                // axis and rotation, and an empty transform.
                                XElement underlay = new XElement("Underlay",
                                    new XElement("ImageStream", ""),
                                    new XElement("ScaleFactor", "1"),
                                    new XElement("Opacity", "1"),
                                    new XElement("UnderlayMargin", "0,0,0,0"),
                                    new XElement("UnderlayAxis", "0,0"),
                                    new XElement("UnderlayRotation", "0"),
                                    new XElement("UnderlayTransform", ""));
                                doc.Root.Add(underlay);
                            }

                            // Check for ClientLetter information;
                            if (_ClientLetter != null)
                            {
                                doc.Root.Add(_ClientLetter);
                            }
                            else
                            {
                                // The letter date uses the SQL server's clock, formatted with the
                                // current culture's short date pattern.
                                DateTime ServerTime = GALMELIN_Operations.GetSQLServerTime();
                                XElement clientLetter = new XElement("ClientLetter",
                                        new XAttribute("Date", ServerTime.Date.ToShortDateString()));
                                doc.Root.Add(clientLetter);
                            }

                            // Check for Custom3DViews Information
                            if (_Custom3DViews != null)
                            {
                                doc.Root.Add(_Custom3DViews);
                            }
                            else
                            {
                                // Without cached views, an empty `Custom3DViews` element is still
                                // written, so the section is always present.
                                XElement Custom3DViews = new XElement("Custom3DViews");
                                doc.Root.Add(Custom3DViews);
                            }

                            // Check for GeneralOutput Information
                            if (_GeneralOutput != null)
                            {
                                doc.Root.Add(_GeneralOutput);
                            }
                            else
                            {
                                XElement outputInformation = new XElement("GeneralOutput");

                                // By default every report is switched off. The version string is
                                // "PurchaseManager" followed directly by the assembly file
                                // version, with no separator.
                                XElement outputReports = new XElement("OutputReports",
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
                                        new XAttribute("PlayDesignerVersion", string.Format("PurchaseManager{0}", PM_Version))
                                    );

                                // No views are selected in the default printed 3D view.
                                XElement printedView3D = new XElement("PrintedView3D", new XAttribute("SelectedViews", string.Empty));
                                outputReports.Add(printedView3D);

                                outputInformation.Add(outputReports);

                                XElement siteViewInformation = new XElement("TopViewSite");
                                outputInformation.Add(siteViewInformation);

                                doc.Root.Add(outputInformation);
                            }

                            // Holds every header written so far, including renamed ones, so that a
                            // repeated header can be detected.
                            List<string> headers = new List<string>();
                            // Counts the tabs written so far plus one. For tabs headed "A", "A",
                            // "A": the first stays "A" and `count` becomes 2, the second becomes
                            // "A_2", and the third becomes "A_3".
                            var count = 1;

                            // Tabs are written in the dictionary's enumeration order, which
                            // decides which tab keeps the plain header.
                            foreach (KeyValuePair<string, DesignTabInformation> designtabItem in _DesignTabDictionary)
                            {
                                // This is the element held in the dictionary. The header rename
                                // and the lock rewrite below change it in place, not a copy.
                                XElement designTab = designtabItem.Value.DesignTabXElement;
                                // A tab without a `Header` attribute throws here. The outer catch
                                // then ends the build, leaving the tabs written so far in the
                                // returned document.
                                string header = designTab.Attribute("Header").Value;
                                if (!headers.Contains(header))
                                {
                                    headers.Add(header);
                                    #region DL_Mod
                                    try
                                    {
                                        // For locked tabs, the stored lock value and date are
                                        // decrypted and then encrypted again, bound to this
                                        // structure and project.
                                        if (designtabItem.Value.DesignLock == true)
                                        {
                                            XElement designLockElement = new XElement("DesignLock");

                                            var ProjectName = PurchaseManager.DataStructures.ProjectProperties.Instance.ProjectName;
                                            var ProjectNumber = PurchaseManager.DataStructures.ProjectProperties.Instance.ProjectNumber;
                                            // For structure "3", system "X", project "Park" and
                                            // number "100", the guard is "3~X~Park~100".
                                            var lockguard = designtabItem.Value.StructureNumber + "~" + designtabItem.Value.SystemType + "~" + ProjectName + "~" + ProjectNumber;

                                            // A locked tab without a `DesignLock` element, or
                                            // without these attributes, throws here. The empty
                                            // catch then writes the tab unchanged.
                                            var oldLockValue = designTab.Element("DesignLock").Attribute("LockValue").Value;
                                            var oldLockDate = designTab.Element("DesignLock").Attribute("LockDate").Value;
                                            var decryptedoldLockValue = Security.Decrypt(oldLockValue, DataStructures.PDU.Instance.Salt);
                                            var decryptedoldLockDate = Security.Decrypt(oldLockDate, DataStructures.PDU.Instance.Salt);

                                            // Keeps only the first "~" segment and drops any older
                                            // guard. A decrypted "500~1~X~Old~99" keeps "500" and
                                            // is re-encrypted as "500~3~X~Park~100".
                                            var oldLockPriceValue = decryptedoldLockValue.Split('~')[0].Trim();
                                            var oldLockDateValue = decryptedoldLockDate.Split('~')[0].Trim();

                                            var lockprice = Security.Encrypt(oldLockPriceValue + "~" + lockguard, DataStructures.PDU.Instance.Salt);
                                            var lockdate = Security.Encrypt(oldLockDateValue + "~" + lockguard, DataStructures.PDU.Instance.Salt);

                                            // The old lock is removed before the new one is
                                            // inserted, so the tab never holds two `DesignLock`
                                            // elements.
                                            if (designTab.Element("DesignLock") != null) designTab.Element("DesignLock").Remove();

                                            designLockElement.SetAttributeValue("LockValue", lockprice);
                                            designLockElement.SetAttributeValue("LockDate", lockdate);

                                            XElement StructureProperties = designTab.Element("StructureProperties");

                                            // The new lock goes right after `StructureProperties`.
                                            // If that element is missing, the tab is written with
                                            // its old lock already removed and no new one.
                                            if (StructureProperties != null) StructureProperties.AddAfterSelf(designLockElement);
                                        }
                                    }
                                    catch { }

                                    #endregion DL_Mod
                                    // The tab keeps its original header, and `count` advances for
                                    // the duplicate suffixes that follow.
                                    doc.Root.Add(designTab);
                                    count++;
                                }
                                else
                                {
                                    // Duplicate Header

                                    header = String.Format("{0}_{1}", header, count);
                                    // The rename is made on the element itself, so the header in
                                    // the dictionary's element changes too.
                                    designTab.Attribute("Header").Value = header;
                                    headers.Add(header);


                                    #region DL_Mod
                                    // Same lock re-sealing as in the first branch, for a tab whose
                                    // header was just renamed.
                                    try
                                    {
                                        if (designtabItem.Value.DesignLock == true)
                                        {
                                            XElement designLockElement = new XElement("DesignLock");

                                            var ProjectName = PurchaseManager.DataStructures.ProjectProperties.Instance.ProjectName;
                                            var ProjectNumber = PurchaseManager.DataStructures.ProjectProperties.Instance.ProjectNumber;
                                            var lockguard = designtabItem.Value.StructureNumber + "~" + designtabItem.Value.SystemType + "~" + ProjectName + "~" + ProjectNumber;

                                            var oldLockValue = designTab.Element("DesignLock").Attribute("LockValue").Value;
                                            var oldLockDate = designTab.Element("DesignLock").Attribute("LockDate").Value;
                                            var decryptedoldLockValue = Security.Decrypt(oldLockValue, DataStructures.PDU.Instance.Salt);
                                            var decryptedoldLockDate = Security.Decrypt(oldLockDate, DataStructures.PDU.Instance.Salt);

                                            var oldLockPriceValue = decryptedoldLockValue.Split('~')[0].Trim();
                                            var oldLockDateValue = decryptedoldLockDate.Split('~')[0].Trim();

                                            var lockprice = Security.Encrypt(oldLockPriceValue + "~" + lockguard, DataStructures.PDU.Instance.Salt);
                                            var lockdate = Security.Encrypt(oldLockDateValue + "~" + lockguard, DataStructures.PDU.Instance.Salt);

                                            if (designTab.Element("DesignLock") != null) designTab.Element("DesignLock").Remove();

                                            designLockElement.SetAttributeValue("LockValue", lockprice);
                                            designLockElement.SetAttributeValue("LockDate", lockdate);

                                            // Unlike the first branch, the new lock is appended as
                                            // the tab's last child, so it is added even when
                                            // `StructureProperties` is missing.
                                            designTab.Add(designLockElement);
                                        }
                                    }
                                    catch { }

                                    #endregion DL_Mod



                                    // The renamed tab is appended, and `count` advances so that
                                    // the next duplicate gets a higher suffix.
                                    doc.Root.Add(designTab);
                                    count++;
                                }
                            }

                            // With `SaveToDisk` false, the fully built document is returned
                            // without writing any file.
                            if (SaveToDisk)
                            {

                                // The work and PROPOSALS folders are created if missing. The save
                                // below still goes to `KCD_Filename` exactly as chosen.
                                if (!Directory.Exists(DataStructures.PDU.Instance.KCD_WORK_Path)) Directory.CreateDirectory(DataStructures.PDU.Instance.KCD_WORK_Path);
                                String proposalsPath = DataStructures.PDU.Instance.KCD_WORK_Path + @"PROPOSALS\";
                                if (!Directory.Exists(proposalsPath)) Directory.CreateDirectory(proposalsPath);

                                // An existing file is overwritten only when the dialog or a passed
                                // filename confirmed it. Otherwise the document is still built and
                                // returned, but nothing is written.
                                if (!File.Exists(KCD_Filename) || Okay == true)
                                {
                                    // Writes to the dialog path or the passed filename. A bare
                                    // passed name resolves against the process's current
                                    // directory.
                                    doc.Save(KCD_Filename);
                                    this.UpdateLayout();
                                    Console.WriteLine(string.Format("{0} saved successfully.", KCD_Filename));
                                    this.Cursor = Cursors.Arrow;
                                }
                            }
                        }

                    }
                    else
                    {
                        // Reached only when a cancelled dialog emptied the name. It repeats the
                        // cursor and close-flag reset done at cancel time.
                        this.Cursor = Cursors.Arrow;
                        _CanClose = true;
                    }

                }
                catch { }



            }

            // Runs on every path, including the failed guard and swallowed exceptions, so the wait
            // cursor never stays on.
            this.Cursor = Cursors.Arrow;
            // Returns the saved-and-reloaded document, the built document, or the empty document,
            // depending on the path taken above.
            return doc;
        }

    }
}
