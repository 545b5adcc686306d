/*
 * Submits the purchase entered in this window. After an optional developer prompt it reloads
 * pricing if needed, checks the form and its attachments, and builds the purchase records. It then
 * saves the design file and uploads it over SFTP, writes the header, detail, parts and related
 * rows to the database, marks the promo codes and freight quote it used, and uploads the attached
 * files. A purchase ID taken from the database server's clock ties the SFTP folders, database rows
 * and table updates together. Write errors go into a fixed-order list, and the error flags then
 * choose between the success path (confirmation PDF, notification emails, form reset, returning
 * the purchase) and building a support error email that ends in null.
 */
using Microsoft.Win32;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using PdfSharp.Pdf;
using PlayDesignerData;
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;
using StringHelper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace PurchaseManager.UI
{
    public partial class PurchaseManagerWindow : Window
    {
        /// <summary>
        /// Returns the new purchase only when no step set SubmitError. Every other outcome returns
        /// null: a cancel at a prompt, a failed check, an empty pricing list, a recorded error or
        /// an exception. The two flags come from the confirm-colors and confirm-multi-ship
        /// checkboxes, and both must be true before anything is built, uploaded or written.
        /// </summary>
        public PurchasesExt SubmitPurchase(bool colorsConfirmed, bool MultishipChecked)
        {
            // Reused for each attachment in the upload loop: the list stored in a list item's Tag,
            // whose first entry must be a FileInfo and third the file bytes.
            List<object> infoObjects;
            // Holds the current attachment's bytes, or null when the Tag's third entry is not a
            // byte array, in which case that attachment is skipped.
            byte[] fileContent;
            // Gates the KCD upload, the database writes, the freight-quote update, the attachment
            // uploads and the success messages. The developer prompt is the only place that clears
            // it, and that path returns straight away.
            bool _ProceedWithSubmit = true;

            var _pointsList = new List<PointsData>();
            // Copied onto the purchase's PointsDictionary only when it holds entries; otherwise
            // the purchase keeps the dictionary that CreatePurchaseData gave it.
            var _pointsDictionary = new Dictionary<Guid, PointsData>();

            // Ask first if developer
            if (_MainWindow.UserInformation.User_Name.ToUpper() == PDU.Instance.DevUser.ToUpper())
            {
                // Both user names are upper-cased before the comparison, so case does not matter;
                // any other user goes straight to the submit without this prompt.
                string prompt = $"Post the Purchase to the Database and upload all files?";
                var result = MessageBox.Show(prompt, "Post Purchase Confirmaton", MessageBoxButton.YesNo, MessageBoxImage.Question);
                // Answering No ends the method before the status line, pricing, files or database
                // are touched.
                if (result == MessageBoxResult.No)
                {
                    _ProceedWithSubmit = false;
                    return null;
                }
            }


            // Everything from here runs inside one catch, which reports the exception and falls
            // through to the final null return.
            try
            {
                // The status line starts black with "Ok". If the form has neither designs nor
                // parts, no branch below matches, so this status stays and the method returns
                // null.
                StatusTb.Foreground = Brushes.Black;
                StatusTb.Text = "Ok";
                // The server clock, not the local one, seeds the purchase ID. The same ID later
                // names the KCD and attachment folders and is stamped on the database rows, promo
                // codes and freight quote.
                DateTime DT = Utilities.GALMELIN_Operations.GetSQLServerTime();
                string PurchaseID = StringUtilities.ReturnUniqueValue(DT);
                // Set by a KCD upload failure or any non-empty table write result; it decides
                // between the success path and the error email once all writes are done.
                bool SubmitError = false;
                // Set only together with SubmitError when the KCD upload fails.
                bool FileUploadError = false;

                // A pricing list with fewer than 4000 entries is fetched again. If it is still
                // empty afterwards, the pricing-connection branch near the end reports the failure
                // and returns null.
                if (_MainWindow.PD_Pricing.Count < 4000)
                    Utilities.Utilities.GetPDPricing(_MainWindow);

                string designFeeTxt = StringUtilities.ConvertToCurrencyText(0);

                // A purchase needs at least one design tab or one part. An empty form with pricing
                // loaded matches neither branch below and returns null.
                bool ValidToPurchase = _MainWindow.PurchasesDesignTabDictionary.Count > 0 || _MainWindow.PurchasesPartsDictionary.Count > 0;

                if (ValidToPurchase && _MainWindow.PD_Pricing.Count > 0)
                {
                    // Both confirmations must be set before validation runs; the else branch near
                    // the end tells the user which checkbox is missing.
                    if (colorsConfirmed & MultishipChecked)
                    {                     
                        // Verify submit information
                        bool ValidatedPurchase = ValidatePurchase(PurchaseID, ProjectNumberTb.Text, PONumTb.Text, false, false, false);
                        // Kept as its own flag so that the failure branch can single out broken
                        // attachment links with a dedicated message.
                        bool ValidateAttachments = CheckAttachments(false);

                        if (ValidatedPurchase & ValidateAttachments)
                        {
                            // Moves to the summary tab before the long-running uploads and writes
                            // begin.
                            PurchaseTabControl.SelectedIndex = GetIndexForTabItemByName("Purchase Summary");
                            string s = "Validation Passed. Processing Purchase...";
                            DelayTimer_Write(StatusTb, s, Brushes.Black, Brushes.Gray, 1200);

                            // The out parameter of CreatePurchaseData replaces this instance on
                            // the call below.
                            PurchasesExt Purchases = new PurchasesExt();
                            List<PurchasesDetailExt> detail;
                            List<PurchasesPartsExt> parts;

                            // Fills the header and its detail and parts lists for this purchase ID
                            // from the form. The lists are attached to the header only later, just
                            // before the database writes that read them.
                            CreatePurchaseData(PurchaseID, true, out Purchases, out detail, out parts);

                            bool AskToEmailSales = false;

                            if (AskToEmailSales)
                            {
                                var emailData1 = new EmailData()
                                {
                                    ToList = new List<(string, string)> { (Purchases.ContactName, Purchases.ContactEmail) },
                                    Subject = "Quavivan Purchase Sent"
                                };

                                // Only CC pairs with both a name and an address are copied; a pair
                                // missing either part is dropped.
                                if (Purchases.CCList.Count > 0)
                                {
                                    foreach ((string Name, string Email) cc in Purchases.CCList)
                                    {
                                        if (cc.Name != string.Empty && cc.Email != string.Empty)
                                        {
                                            emailData1.CCList.Add((cc.Name, cc.Email));
                                        }
                                    }
                                }

                                // Notification
                                if (_MainWindow.NS.OF_Notification)
                                {
                                    // The notification contact from the settings is added as a
                                    // blind copy when notifications are switched on.
                                    emailData1.BCCList.Add((_MainWindow.NS.OFName, _MainWindow.NS.OFEmail));
                                }

                                // The subject gains a pending-parts suffix when the submit
                                // button's caption mentions pending parts.
                                if (SubmitBtn.Content.ToString().Contains("Pending Parts"))
                                    emailData1.Subject = "Quavivan Purchase Sent - Pending Parts";

                                var emailcomposer = new EmailComposer(_MainWindow, Purchases, emailData1, false);
                                // The composer is shown only to users whose class, upper-cased,
                                // matches this value.
                                if (_MainWindow.UserInformation.UserClass.ToUpper() == "QUAVIVAN")
                                    emailcomposer.ShowDialog();
                            }


                            // Create KCD file
                            string KCD_Filename = SaveKCD(false, PurchaseID);
                            // SaveKCD runs before the points prompt, so a cancel there comes after
                            // the KCD file is saved but before any upload or database write.
                            Purchases.KCDFilename = KCD_Filename;

                            // Check for points
                            if (_ShowPointsColumn)
                            {
                                try
                                {
                                    // A parse failure leaves the value at 0, so unreadable text
                                    // counts as no points. A total of 0 goes to the else branch,
                                    // which clears the purchase's points dictionary.
                                    int.TryParse(TotalPointsTb.Text.Trim(), out int TotalPoints);
                                    if (TotalPoints > 0)
                                    {
                                        int.TryParse(PointsAvailableTb.Text.Trim(), out int PointsAvailable);
                                        int.TryParse(SpentPointsTb.Text.Trim(), out int SpentPoints);
                                        // The savings text is read as a currency amount and stored
                                        // on the purchase as PointSavings.
                                        double discount = StringHelper.Numbers.GetDoubleFromCurrency(SavingsTb.Text.Trim());

                                        // Points are copied onto the purchase unless the user
                                        // cancels. The prompt to cancel appears only when no
                                        // points were spent.
                                        if (TotalPoints > 0)
                                        {
                                            // No spent points - offer to cancel
                                            string strPrompt = $"You have not applied any points yet, would you like\nto cancel the Submit to apply points?";
                                            // The prompt appears only when nothing was spent; with
                                            // SpentPoints above zero the result is forced to No
                                            // and the points are copied without asking. For
                                            // example, 500 total with 0 spent asks the user, while
                                            // 500 total with 200 spent goes straight on.
                                            var result = SpentPoints == 0 ? MessageBox.Show(strPrompt, "Auto-Apply Points", MessageBoxButton.YesNo, MessageBoxImage.Question) : MessageBoxResult.No;
                                            if (result == MessageBoxResult.Yes)
                                            {
                                                // Returns null before any upload or database write,
                                                // so the user can apply points and press Submit
                                                // again.
                                                MessageBox.Show($"Submit Cancelled. Please make any adjustments needed and click\nthe Submit button again to submit your purchase.", "Submit Cancelled");
                                                return null;
                                            }
                                            else if (result == MessageBoxResult.No)
                                            {
                                                if (_pointsDictionary.Count > 0)
                                                    Purchases.PointsDictionary = _pointsDictionary;

                                                // Total, spent and available points and the savings
                                                // amount are copied onto the purchase for the
                                                // points-data write further down.
                                                Purchases.TotalPoints = TotalPoints;
                                                Purchases.SpentPoints = SpentPoints;
                                                Purchases.PointsAvailable = PointsAvailable;
                                                Purchases.PointSavings = discount;

                                                // Spending points with no promotion chosen marks the
                                                // purchase with the points promotion. An existing
                                                // selection is kept, and with 0 spent nothing
                                                // changes.
                                                if (SpentPoints > 0 && Purchases.PromoBoxSelection == string.Empty)
                                                {
                                                    Purchases.PromoBoxChecked = true;
                                                    Purchases.PromoBoxSelection = "Points Promotion";
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Reset to 0
                                        Purchases.PointsDictionary.Clear();
                                    }
                                }
                                catch
                                {
                                    // Any failure in the points block drops the points data
                                    // instead of stopping the submit, so no points row is written
                                    // later.
                                    Purchases.PointsDictionary.Clear();
                                }
                            }


                            // Upload kcd

                            if (_ProceedWithSubmit)
                            {
                                // Only purchases with at least one design tab upload a KCD file; a
                                // parts-only purchase skips this SFTP step.
                                if (Purchases.DesignTabsTotal > 0 & _ProceedWithSubmit)
                                {
                                    // The host and login come from decrypting configured values
                                    // with the configured salt; port 22 is the standard SFTP port.
                                    var Config = new PlayDesignerConfig();

                                    var creds = new SFTPCredentials
                                    {
                                        Host = Utilities.Security.Decrypt(Config.SFTP_Host, Config.Salt),
                                        Port = 22,
                                        UserName = Utilities.Security.Decrypt("<encrypted-sftp-username>", Config.Salt),
                                        Password = Utilities.Security.Decrypt("<encrypted-sftp-password>", Config.Salt)
                                    };

                                    // The local file is the saved KCD name plus ".kcd" in the work
                                    // folder. It goes to a remote folder named after the purchase
                                    // ID.
                                    var sourceDest = PDU.Instance.KCD_WORK_Path;
                                    var sourceDestFile = Purchases.KCDFilename + ".kcd";
                                    var destPath = $"/KCD/{PurchaseID}/";

                                    // An existing folder for this purchase ID counts as a
                                    // collision and is reported as an error; no upload is
                                    // attempted and nothing is overwritten.
                                    if (!Utilities.GTPWEBSRV1.ExistsSFTPDirectory(creds, destPath))
                                    {
                                        try
                                        {
                                            string label = "Uploading KCD file";
                                            bool _VoiceOn = false;

                                            // The purchase folder has to exist before its ORIGINAL
                                            // and REVISIONS subfolders are created. The KCD file
                                            // itself goes into ORIGINAL.
                                            Utilities.GTPWEBSRV1.CreateSFTPDirectory(creds, destPath, false);

                                            var destPathOriginal = $"{destPath}ORIGINAL/";
                                            Utilities.GTPWEBSRV1.CreateSFTPDirectory(creds, destPathOriginal, false);

                                            var destPathRevisions = $"{destPath}REVISIONS/";
                                            Utilities.GTPWEBSRV1.CreateSFTPDirectory(creds, destPathRevisions, false);

                                            Utilities.GTPWEBSRV1.UploadKCDToVault(creds, sourceDestFile, sourceDest, destPathOriginal);

                                            if (_VoiceOn)
                                                Speech.Say(label);

                                        }
                                        catch
                                        {
                                            // A failure while creating the folders or uploading
                                            // sets both flags. The database writes below still
                                            // run; SubmitError only changes what happens after
                                            // them.
                                            FileUploadError = true;
                                            SubmitError = true;
                                            string lbl = "Error Uploading KCD file.";
                                            DelayTimer_Write(StatusTb, lbl, Brushes.White, Brushes.Red, 4000);
                                            if (FileUploadError)
                                                Speech.Say($"Error Uploading KCD file");
                                        }
                                    }
                                    else
                                    {
                                        // The collision case sets the same flags as an upload
                                        // failure, so the purchase ends on the error path after
                                        // its rows are written.
                                        SubmitError = true;
                                        FileUploadError = true;
                                        string lbl = "Error Uploading KCD file. The destination path already exists.";
                                        DelayTimer_Write(StatusTb, lbl, Brushes.White, Brushes.Red, 4000);
                                        if (FileUploadError)
                                            Speech.Say($"Error Uploading KCD file. The destination path already exists.");
                                    }
                                }
                            }
                        
                            bool _ProceedWithInternalSubmit = _ProceedWithSubmit;
                            // Each row write returns a string that is empty on success and holds
                            // an error message otherwise. Entries are added in a fixed order, so
                            // indices 0 to 9 match the tables named in the reports further down.
                            var errorCollection = new List<string>();

                            if (_ProceedWithInternalSubmit)
                            {
                                // The detail and parts lists from CreatePurchaseData are attached
                                // here, just before the writes that read them.
                                Purchases.Parts = parts;
                                Purchases.Detail = detail;

                                // Get total surcharge
                                var surcharge = "0";
                                // Scans every part and keeps the MSRP of the last one whose number
                                // is SURCHARGE, ignoring case and surrounding spaces. With no such
                                // part, the text stays "0".
                                foreach (var part in Purchases.Parts)
                                    if (part.PartNumber.ToUpper().Trim() == "SURCHARGE")
                                        surcharge = part.MSRP;
                                // A surcharge already set on the purchase is kept; only a zero
                                // amount is filled in from the parts. An MSRP of "125.50" gives
                                // 125.5, while text that does not parse gives 0.
                                if (Purchases.SurchargeAmount == 0)
                                {
                                    double.TryParse(surcharge, out double surchargeTotal);
                                    Purchases.SurchargeAmount = surchargeTotal;
                                }

                                // The header row is written first and becomes index 0. Indices 1
                                // to 7 follow in order: install, installer, customer, delivery,
                                // detail, parts and parts detail.
                                errorCollection.Add(Utilities.GALMELIN_Operations.CreatePurchasesRow(Purchases, PDU.Instance.TableDictionary["Purchases"]));
                                errorCollection.Add(Utilities.GALMELIN_Operations.CreatePurchasesInstallRow(Purchases.InstallData, PDU.Instance.TableDictionary["PurchasesInstall"]));
                                errorCollection.Add(Utilities.GALMELIN_Operations.CreatePurchasesInstallerRow(Purchases.InstallerData, PDU.Instance.TableDictionary["PurchasesInstaller"]));
                                // The customer write is given a literal table name, while the
                                // other writes look their table name up in TableDictionary.
                                errorCollection.Add(Utilities.GALMELIN_Operations.CreatePurchasesCustomerRow(Purchases.CustomerInformation, "PurchasesCustomer"));
                                errorCollection.Add(Utilities.GALMELIN_Operations.CreatePurchasesDeliveryRow(Purchases.DeliveryData, PDU.Instance.TableDictionary["PurchasesDelivery"], true));
                                errorCollection.Add(Utilities.GALMELIN_Operations.CreatePurchasesDetailRow(Purchases.PurchaseID, detail, false, PDU.Instance.TableDictionary["PurchasesDetail"]));
                                errorCollection.Add(Utilities.GALMELIN_Operations.CreatePurchasesPartsRow(Purchases.PurchaseID, parts, PDU.Instance.TableDictionary["PurchasesParts"]));
                                errorCollection.Add(Utilities.GALMELIN_Operations.CreatePurchasesPartsDetailRow(Purchases.PurchaseID, parts, PDU.Instance.TableDictionary["PurchasesPartsDetail"]));

                                // The extra address panel is read only while it is visible. Its
                                // write result is not added to errorCollection, so it stays
                                // outside the error reports and does not shift the index order.
                                if (CAB_Stack.Visibility == Visibility.Visible)
                                {
                                    Purchases.CABData.CustomerOrgName = CAB_CustomerOrgNameTb.Text.Trim();
                                    Purchases.CABData.AddressLine1 = CAB_AddressLine1Tb.Text.Trim();
                                    Purchases.CABData.AddressLine2 = CAB_AddressLine2Tb.Text.Trim();
                                    Purchases.CABData.City = CAB_CityTb.Text.Trim();
                                    // The state is taken from the combo box's selection box item
                                    // rather than from a text box.
                                    Purchases.CABData.State = CAB_StateCb.SelectionBoxItem.ToString();
                                    Purchases.CABData.Zip = CAB_ZipTb.Text.Trim();
                                    Purchases.CABData.Country = CAB_CountryTb.Text.Trim();
                                    Purchases.CABData.CustomerName = CAB_CustomerNameTb.Text.Trim();
                                    Purchases.CABData.CustomerPhone = CAB_CustomerPhoneTb.Text.Trim();
                                    Purchases.CABData.CustomerEmail = CAB_CustomerEmailTb.Text.Trim();

                                    var outpath = PDU.Instance.TableDictionary["PurchasesCABData"];
                                    Utilities.GALMELIN_Operations.CreatePurchasesCABData(Purchases, outpath);
                                }

                                // Index 8 is always filled, either with the points write result or
                                // with an empty string, so the attachments entry always lands at
                                // index 9.
                                if (_ShowPointsColumn)
                                {
                                    if (Purchases.PointsDictionary.Count > 0)
                                    {
                                        errorCollection.Add(Utilities.GALMELIN_Operations.CreatePurchasesPointsData(Purchases, PDU.Instance.TableDictionary["PurchasesPointsData"]));
                                    }
                                    else
                                        errorCollection.Add(string.Empty);
                                }
                                else
                                    errorCollection.Add(string.Empty);

                                //Attached files
                                var fileAttachmentDictionary = BuildAttachedFiles();
                                // Records the attachment list from BuildAttachedFiles in the
                                // database; the file bytes are uploaded later, after the
                                // freight-quote step.
                                errorCollection.Add(Utilities.GALMELIN_Operations.CreatePurchasesAttachedFilesRow(Purchases.PurchaseID, fileAttachmentDictionary, PDU.Instance.TableDictionary["PurchasesAttachedFiles"]));

                                // Promo codes have been used, mark them in the promo codes table
                                var promoCodes = new List<string>();

                                // Gathers promo codes from the detail lines and then from the
                                // parts, skipping empty codes and keeping each code once, so a
                                // code used on three lines is marked only once.
                                foreach (var pqd in detail)
                                    if (pqd.PromoCode != string.Empty)
                                        if (!promoCodes.Contains(pqd.PromoCode))
                                            promoCodes.Add(pqd.PromoCode);

                                foreach (var part in parts)
                                    if (part.PromoCode != string.Empty)
                                        if (!promoCodes.Contains(part.PromoCode))
                                            promoCodes.Add(part.PromoCode);

                                if (promoCodes.Count > 0)
                                {
                                    foreach (var c in promoCodes)
                                    {
                                        var pqdTable = "PromoCodes";
                                        var outPromoCode = Utilities.GALMELIN_Operations.GetPromoCodeByPromoCode(pqdTable, c);

                                        // A failed lookup is retried once. A code that still does
                                        // not resolve is skipped.
                                        if (outPromoCode == null)
                                        {
                                            Utilities.Utilities.ThreadDelay();
                                            outPromoCode = Utilities.GALMELIN_Operations.GetPromoCodeByPromoCode(pqdTable, c);
                                        }

                                        if (outPromoCode != null)
                                        {
                                            // A code that was found is stamped with the current
                                            // user, the server time as text and this purchase ID
                                            // before it is written back to the promo-code table.
                                            outPromoCode.UsedBy = _MainWindow.UserInformation.User_Name;
                                            outPromoCode.DateUsed = Utilities.GALMELIN_Operations.GetSQLServerTime().ToString();
                                            outPromoCode.PurchaseID = Purchases.PurchaseID;

                                            Utilities.GALMELIN_Operations.UpdatePromoCode2(outPromoCode, pqdTable);
                                        }
                                    }
                                }

                                // If error occured - display message
                                if (errorCollection[0] != string.Empty)
                                {
                                    SubmitError = true;
                                    string mb = $"Error Writing to SQL Table: {PDU.Instance.TableDictionary["Purchases"]}";
                                    MessageBox.Show(errorCollection[0], mb);
                                }
                                if (errorCollection[1] != string.Empty)
                                {
                                    SubmitError = true;
                                    string mb = $"Error Writing to SQL Table: {PDU.Instance.TableDictionary["PurchasesInstall"]}";
                                    MessageBox.Show(errorCollection[1], mb);
                                }
                                if (errorCollection[2] != string.Empty)
                                {
                                    SubmitError = true;
                                    string mb = $"Error Writing to SQL Table: {PDU.Instance.TableDictionary["PurchasesInstaller"]}";
                                    MessageBox.Show(errorCollection[2], mb);
                                }
                                if (errorCollection[3] != string.Empty)
                                {
                                    SubmitError = true;
                                    // The title looks the customer table up in TableDictionary,
                                    // while the write itself used the literal name.
                                    string mb = $"Error Writing to SQL Table: {PDU.Instance.TableDictionary["PurchasesCustomer"]}";
                                    MessageBox.Show(errorCollection[3], mb);
                                }
                                if (errorCollection[4] != string.Empty)
                                {
                                    SubmitError = true;
                                    string mb = $"Error Writing to SQL Table: {PDU.Instance.TableDictionary["PurchasesDelivery"]}";
                                    MessageBox.Show(errorCollection[4], mb);
                                }
                                if (errorCollection[5] != string.Empty)
                                {
                                    SubmitError = true;
                                    string mb = $"Error Writing to SQL Table: {PDU.Instance.TableDictionary["PurchasesDetail"]}";
                                    MessageBox.Show(errorCollection[5], mb);
                                }
                                if (errorCollection[6] != string.Empty)
                                {
                                    SubmitError = true;
                                    string mb = $"Error Writing to SQL Table: {PDU.Instance.TableDictionary["PurchasesParts"]}";
                                    MessageBox.Show(errorCollection[6], mb);
                                }
                                if (errorCollection[7] != string.Empty)
                                {
                                    SubmitError = true;
                                    string mb = $"Error Writing to SQL Table: {PDU.Instance.TableDictionary["PurchasesPartsDetail"]}";
                                    MessageBox.Show(errorCollection[7], mb);
                                }
                                if (errorCollection[8] != string.Empty)
                                {
                                    // Index 8 is empty when points are hidden or the purchase
                                    // carries none, so this box appears only when the points write
                                    // itself failed.
                                    SubmitError = true;
                                    string mb = $"Error Writing to SQL Table: {PDU.Instance.TableDictionary["PurchasesPointsData"]}";
                                    MessageBox.Show(errorCollection[8], mb);
                                }
                                if (errorCollection[9] != string.Empty)
                                {
                                    SubmitError = true;
                                    string mb = $"Error Writing to SQL Table: {PDU.Instance.TableDictionary["PurchasesAttachedFiles"]}";
                                    MessageBox.Show(errorCollection[9], mb);
                                }

                                // The initial vault entry is created after the reports, whether or
                                // not any write failed.
                                Utilities.GALMELIN_Operations.CreateInitialPurchaseVaultEntry(Purchases);

                                bool _Voice = false;
                                if (_Voice)
                                    Speech.Say("Creating Purchase entry in the SQL database");
                            }

                            // Mark Applied
                            if (Purchases.FQNumber != string.Empty & _ProceedWithSubmit)
                            {
                                string stat = "Applied";
                                Utilities.GALMELIN_Operations.UpdateTableField("FreightQuotes", "FQStatus", stat, "FQNumber", Purchases.FQNumber);
                                Utilities.GALMELIN_Operations.UpdateTableField("FreightQuotes", "PurchaseID", Purchases.PurchaseID, "FQNumber", Purchases.FQNumber);
                            }

                            // Upload attachments
                            try
                            {
                                // An exception that escapes the per-file handling is only written
                                // to the console; it does not set either error flag or change the
                                // result.
                                if (_ProceedWithSubmit)
                                    if (AttachmentListView.Items.Count > 0)
                                    {
                                        foreach (var attachment in AttachmentListView.Items)
                                        {
                                            ListViewItem lvi = attachment as ListViewItem;
                                            if (lvi != null && lvi.Tag != null)
                                            {
                                                // Only items whose Tag is a list of exactly three
                                                // objects are handled; the middle entry is not read
                                                // here. Items that do not match, or that lack a
                                                // FileInfo or bytes, are skipped without a message.
                                                infoObjects = lvi.Tag as List<object>;

                                                if (infoObjects != null && infoObjects.Count == 3)
                                                {
                                                    FileInfo file = infoObjects[0] as FileInfo;

                                                    if (file != null)
                                                    {
                                                        if (infoObjects[2] is byte[] filedata)
                                                            fileContent = filedata;
                                                        else
                                                            fileContent = null;

                                                        if (fileContent != null)
                                                        {
                                                            // Get Credentials
                                                            var Config = new PlayDesignerConfig();

                                                            // The credentials are rebuilt for each attachment in
                                                            // the same way as for the KCD upload.
                                                            var creds = new SFTPCredentials
                                                            {
                                                                Host = Utilities.Security.Decrypt(Config.SFTP_Host, Config.Salt),
                                                                Port = 22,
                                                                UserName = Utilities.Security.Decrypt("<encrypted-sftp-username>", Config.Salt),
                                                                Password = Utilities.Security.Decrypt("<encrypted-sftp-password>", Config.Salt)
                                                            };

                                                            bool _ShowDebugLogs = false;
                                                            var destinationDirectoryName = $"/PURCHASES/{PurchaseID}/";

                                                            // Unlike the KCD folder, an existing purchase folder
                                                            // is fine here; attachments are added to it. A
                                                            // failure while creating it is swallowed and the
                                                            // upload is still attempted.
                                                            if (!Utilities.GTPWEBSRV1.ExistsSFTPDirectory(creds, destinationDirectoryName))
                                                            {
                                                                try
                                                                {
                                                                    if (_ShowDebugLogs)
                                                                        Console.WriteLine($"Creating FTP directory {destinationDirectoryName}...");
                                                                    Utilities.GTPWEBSRV1.CreateSFTPDirectory(creds, destinationDirectoryName, false);
                                                                }
                                                                catch
                                                                {

                                                                }
                                                            }

                                                            // Attachments go into an ATTACHMENTS subfolder of
                                                            // the purchase folder, which is created the same way
                                                            // if it is missing.
                                                            var attachmentsDirectory = $"{destinationDirectoryName}ATTACHMENTS/";

                                                            if (!Utilities.GTPWEBSRV1.ExistsSFTPDirectory(creds, attachmentsDirectory))
                                                            {
                                                                try
                                                                {
                                                                    if (_ShowDebugLogs)
                                                                        Console.WriteLine($"Creating FTP directory {attachmentsDirectory}...");
                                                                    Utilities.GTPWEBSRV1.CreateSFTPDirectory(creds, attachmentsDirectory, false);
                                                                }
                                                                catch
                                                                {

                                                                }
                                                            }

                                                            if (_ShowDebugLogs)
                                                                Console.WriteLine($"Initializing Upload of {file.Name}...");

                                                            try
                                                            {
                                                                // Uploads the bytes under the file's own name. A
                                                                // failure shows a message for this file only, and
                                                                // the loop moves on to the next item.
                                                                Utilities.GTPWEBSRV1.UploadByteArray(creds, fileContent, file.Name, attachmentsDirectory);
                                                            }
                                                            catch (Exception err)
                                                            {
                                                                MessageBox.Show("There was an error while attempting to upload the byte array:\n" + err.Message, "Attachment Error", MessageBoxButton.OK, MessageBoxImage.Error);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                            }
                            catch (Exception err)
                            {
                                Console.WriteLine(err.Message);
                            }

                            // Cleared once the uploads are done. The returns earlier in the method
                            // and the outer catch do not reach this line.
                            _Submitting = false;

                            //Once done, we can reset the form
                            bool _ProceedWithSubmitConfirmation = true;

                            // The success path runs only when no KCD upload error and no table
                            // write error was recorded.
                            if (SubmitError == false)
                            {
                                if (_PQ_Dictionary.Count > 0 & _ProceedWithSubmit)
                                {
                                    // The status text is "Used-" followed by the month, day and
                                    // year without zero padding, taken from the same clock reading
                                    // as the purchase ID.
                                    string date = $"Used-{DT.Month}/{DT.Day}/{DT.Year}";

                                    foreach (var c in _PQ_Dictionary)
                                    {
                                        // Pass in PQNumbers
                                        var prnum = c.Key.Substring(2, c.Key.Length - 2);

                                        Utilities.GALMELIN_Operations.UpdateTableField("PartRequests.PQ", "Status", date, "PRNumber", prnum);
                                    }

                                    // Both dictionaries are cleared only after every quote has
                                    // been marked, so a throw part-way through leaves them filled.
                                    _PQ_Dictionary.Clear();
                                    _QuotedPartsDictionary.Clear();
                                }

                                if (_ProceedWithSubmit)
                                {
                                    bool _DoVoice = true;

                                    string submittalLabel = "Purchase submitted to Quavivan";

                                    // The green success message is shown before any confirmation
                                    // or email work starts.
                                    DelayTimer_Write(StatusTb, submittalLabel, Brushes.White, Brushes.Green, 4000);

                                    if (_DoVoice)
                                    {
                                        Speech.Say(submittalLabel);

                                        if (FileUploadError)
                                        {
                                            Speech.Say($"Some or all of the file attachments did not upload to Quavivan");
                                            MessageBox.Show("Your purchase has been submitted however, some or all of the file attachments did not upload to Quavivan. " +
                                                "If these files are emailed to customer service, they can still be attached to your purchase.\n\n" +
                                                "To avoid issues with file attachments, please be sure to attach files that are located on your local computer, such as from your desktop. " +
                                                "Files uploaded from external servers or protected network locations may not upload properly.",
                                                "File Attachment Errors", MessageBoxButton.OK, MessageBoxImage.Hand);
                                        }

                                        // The confirmation is announced only in the first purchase
                                        // mode, the same mode that creates the PDF below.
                                        if (cbPurchaseMode.SelectedIndex == 0)
                                            Speech.Say($"Generating Submittal Confirmation");
                                    }
                                }
                                else
                                {
                                    string simulatedLabel = "Purchase Simulated";
                                    DelayTimer_Write(StatusTb, simulatedLabel, Brushes.White, Brushes.Green, 4000);

                                    if (_ProceedWithSubmit)
                                    {
                                        Speech.Say(simulatedLabel);

                                        string strPrompt = $"Create Submittal Confirmation and Email Notification?";
                                        // Answering No suppresses both the confirmation PDF and
                                        // the emails, because sending email depends on the
                                        // confirmation being created.
                                        var confirmationResult = MessageBox.Show(strPrompt, "Submittal Output Confirmaton", MessageBoxButton.YesNo, MessageBoxImage.Question);

                                        if (confirmationResult == MessageBoxResult.No)
                                        {
                                            _ProceedWithSubmitConfirmation = false;
                                        }
                                        else
                                        {
                                            _ProceedWithSubmitConfirmation = true;
                                            if (cbPurchaseMode.SelectedIndex == 0)
                                                Speech.Say($"Generating Submittal Confirmation");
                                        }
                                    }
                                }

                                // Submittal confirmation and email notification
                                Purchases.Detail = detail;
                                Purchases.Parts = parts;

                                bool bCreateConfirmation = false;

                                // A PDF confirmation is created only in the first purchase mode,
                                // and only when the confirmation was not declined.
                                if (_ProceedWithSubmitConfirmation)
                                    if (cbPurchaseMode.SelectedIndex == 0)
                                    {
                                        bool _CreateToPDF = true;

                                        CreateSubmittalConfirmation(Purchases, _CreateToPDF);
                                        bCreateConfirmation = true;
                                    }

                                //  If Send Email, Create EmailData

                                bool bSendEmail = false;

                                // Email is tied to the confirmation: when no confirmation was
                                // created, no composer is built.
                                if (bCreateConfirmation)
                                    bSendEmail = true;

                                if (bSendEmail)
                                {
                                    var emailData2 = new EmailData()
                                    {
                                        ToList = new List<(string, string)> { (Purchases.ContactName, Purchases.ContactEmail) },
                                        Subject = "Quavivan Purchase Sent"
                                    };

                                    // CC pairs missing a name or an address are dropped.
                                    if (Purchases.CCList.Count > 0)
                                    {
                                        foreach ((string Name, string Email) cc in Purchases.CCList)
                                        {
                                            if (cc.Name != string.Empty && cc.Email != string.Empty)
                                            {
                                                emailData2.CCList.Add((cc.Name, cc.Email));
                                            }
                                        }
                                    }

                                    // Notification
                                    if (_MainWindow.NS.OF_Notification)
                                    {
                                        // Remove from BCC if project name contains TEST - DO NOT PROCESS
                                        if (!Purchases.ProjectName.ToUpper().Contains("TEST - DO NOT PROCESS"))
                                        {
                                            emailData2.BCCList.Add((_MainWindow.NS.OFName, _MainWindow.NS.OFEmail));
                                        }
                                        else
                                        {
                                            // For test projects the whole BCC list is cleared, not
                                            // just the notification contact.
                                            emailData2.BCCList.Clear();
                                        }
                                    }

                                    // The subject gains a pending-parts suffix when the submit
                                    // button's caption mentions pending parts.
                                    if (SubmitBtn.Content.ToString().Contains("Pending Parts"))
                                        emailData2.Subject = "Quavivan Purchase Sent - Pending Parts";

                                    // EMAIL CONFIRMATION SHOWS FOR CUSTOMER SERVICE REPS
                                    var emailcomposer = new EmailComposer(_MainWindow, Purchases, emailData2, false);
                                    // The composer opens only for users whose class is "QUAVIVAN";
                                    // for everyone else it is built but never shown.
                                    if (_MainWindow.UserInformation.UserClass.ToUpper() == "QUAVIVAN")
                                        emailcomposer.ShowDialog();

                                    // Send freight quote request
                                    if (Purchases.FreightEstimate == 0 && Purchases.FreightFinal == 0)
                                    {
                                        // A freight-quote request is prepared only when both the
                                        // estimated and the final freight are zero. It goes to the
                                        // shipping contact in the notification settings and is
                                        // shown only to the same user class as the main composer.
                                        var emailData3 = new EmailData()
                                        {
                                            ToList = new List<(string, string)> { (_MainWindow.NS.SHP2Name, _MainWindow.NS.SHP2Email) },
                                            Subject = "Freight Quote Needed",
                                        };

                                        var emailcomposer2 = new EmailComposer(_MainWindow, Purchases, emailData3, false);
                                        if (_MainWindow.UserInformation.UserClass.ToUpper() == "QUAVIVAN")
                                            emailcomposer2.ShowDialog();
                                    }
                                }

                                // RESET FORM
                                ResetForm();
                                // The form is cleared before returning, so from here on the caller
                                // holds the submitted data only through this return value.
                                StatusTb.Foreground = Brushes.Black;

                                return Purchases;
                            }
                            else
                            {
                                // ERROR EMAIL
                                var emailData = new EmailData()
                                {
                                    ToList = new List<(string, string)> { ("Submit Support", "submit.support@vendor.example") },
                                };
                                // On the error path the form is not reset, so the entered data
                                // stays for another attempt. The method then falls through to the
                                // final null return.
                                emailData.Subject = "Purchase Manager Submit Errors";

                                // This composer takes the error list along with the purchase and
                                // the support address data.
                                var emailcomposer = new EmailComposer(_MainWindow, errorCollection, Purchases, emailData);
                            }
                        }
                        else
                        {
                            // Reached when validation or the attachment check failed. Broken
                            // attachment links get their own message and a null return.
                            if (!ValidateAttachments)
                            {
                                string strPrompt = $"There are a number of broken links in your File Attachments tab.\nPlease check your File Attachments using the [Check Attachments] button, and make any necessary changes.";
                                MessageBox.Show(strPrompt, "File Attachment Error", MessageBoxButton.OK, MessageBoxImage.Hand);

                                return null;
                            }
                            else if (!colorsConfirmed & MultishipChecked)
                            {
                                ConfirmColorsCb.Foreground = Brushes.Red;
                                string lbl2 = "Please check the box to confirm colors before pressing the submit button.";
                                DelayTimer_Write(StatusTb, lbl2, Brushes.White, Brushes.Red, 2000);
                                Speech.Say("Please check the box to confirm colors.");
                            }
                            else if (colorsConfirmed && !MultishipChecked)
                            {
                                ConfirmMultiShipBorder.BorderBrush = Brushes.Red;
                                string lbl2 = "Please check the box to confirm multi-ship before pressing the submit button.";
                                PurchaseTabControl.SelectedIndex = GetIndexForTabItemByName("Project Information");
                                ConfirmMultiShipChkbox.Focus();
                                DelayTimer_Write(StatusTb, lbl2, Brushes.White, Brushes.Red, 2000);
                                Speech.Say("Please check the box to confirm multi-ship before pressing the submit button.");
                            }
                        }
                    }
                    else
                    {
                        if (colorsConfirmed & MultishipChecked)
                        {
                            string lbl = "It is not possible to submit a blank purchase.";
                            DelayTimer_Write(StatusTb, lbl, Brushes.White, Brushes.Red, 2000);
                            Speech.Say("It is not possible to submit a blank purchase.");
                        }
                        else if (!colorsConfirmed & MultishipChecked)
                        {
                            // Colors unchecked with multi-ship checked turns the colors checkbox
                            // text red.
                            ConfirmColorsCb.Foreground = Brushes.Red;
                            string lbl = "Please check the box to confirm colors before pressing the submit button.";
                            DelayTimer_Write(StatusTb, lbl, Brushes.White, Brushes.Red, 2000);
                            Speech.Say("Please check the box to confirm colors.");
                        }
                        else if (colorsConfirmed && !MultishipChecked)
                        {
                            // Multi-ship unchecked turns its border red, moves to the Project
                            // Information tab and focuses the checkbox. When both boxes are
                            // unchecked, none of these branches match and only the status reset
                            // below runs.
                            ConfirmMultiShipBorder.BorderBrush = Brushes.Red;
                            string lbl = "Please check the box to confirm multi-ship before pressing the submit button.";
                            PurchaseTabControl.SelectedIndex = GetIndexForTabItemByName("Project Information");
                            ConfirmMultiShipChkbox.Focus();
                            DelayTimer_Write(StatusTb, lbl, Brushes.White, Brushes.Red, 2000);
                            Speech.Say("Please check the box to confirm multi-ship before pressing the submit button.");
                        }

                        StatusTb.Foreground = Brushes.Black;
                        return null;
                    }
                }
                else if (ValidToPurchase && _MainWindow.PD_Pricing.Count == 0)
                {
                    // Designs or parts exist, but the pricing list is still empty after the reload
                    // attempt, so the submit stops here.
                    string lbl = "Unable to connect to the PlayDesigner pricing database.";
                    DelayTimer_Write(StatusTb, lbl, Brushes.White, Brushes.Red, 2000);
                    Console.WriteLine(lbl);
                    Speech.Say(lbl);
                    return null;
                }

            }
            catch (Exception err1)
            {
                // Any exception above ends here: its message goes to the status line and the
                // console, and the method returns null below. Steps that already ran, such as
                // uploads or row writes, are not undone.
                string lbl = err1.Message;
                DelayTimer_Write(StatusTb, lbl, Brushes.White, Brushes.Red, 2000);
                Speech.Say("Submit Error. Your purchase was not submitted.");
                Console.WriteLine(lbl);
            }
            return null;
        }

    }
}
