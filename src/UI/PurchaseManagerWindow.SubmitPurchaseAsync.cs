/*
 * Submits the purchase held in the window and its main window. After an optional confirmation for
 * the dev user, it requires design tabs or parts, loaded pricing and both confirmation flags, then
 * runs validation and the attachment check and builds the purchase with CreatePurchaseData. It
 * uploads the saved KCD file into an SFTP folder named by a server-time unique ID, writes the
 * purchase rows through GALMELIN_Operations, marks promo codes and freight quotes, and uploads
 * attachment bytes. The local errorsDetected flag then picks the outcome: the success path
 * confirms, emails, resets the form and returns the purchase, and the error path composes an error
 * email and returns null. Unexpected exceptions are reported on StatusTb and by speech, then
 * rethrown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PdfSharp.Pdf;
using PlayDesignerData;
using System.Threading.Tasks;
using PurchaseManager.UI;
using PurchaseManager.DataStructures;
using System.Windows.Documents;
using System.Windows.Automation.Peers;
using PurchaseManager.Utilities;

namespace PurchaseManager.UI
{
    public partial class PurchaseManagerWindow : Window
    {
        /// <summary>
        /// Returns the built purchase only on the fully successful path, which also resets the
        /// form. Every other outcome returns null: cancellation, a failed check, or errors during
        /// upload or SQL writes. Exceptions thrown inside the try are reported and rethrown, so the
        /// caller sees them instead of null. The two flags come from the caller's confirmation
        /// checkboxes, and each failure branch below reports which one is missing.
        /// </summary>
        public async Task<PurchasesExt> SubmitPurchaseAsync(bool colorsConfirmed, bool MultishipChecked)
        {
            // Reused for each attachment list item's Tag in the upload loop, and reset to null
            // after every item.
            List<Object> tagItems = null;
            // Holds one attachment's byte array during the upload loop and is cleared after each
            // file.
            byte[] fileBytes = null;
            // Read by the KCD upload, SQL write, freight quote, attachment and output steps below,
            // so all of them depend on this one value.
            bool recordTransaction = true;
            bool ConfirmFileUpload = false;

            // PointsSolutionDictionary is only copied onto the purchase when it has entries, in
            // the points step below.
            List<PointsData> PointsSolution = new List<PointsData>();
            Dictionary<Guid, PointsData> PointsSolutionDictionary = new Dictionary<Guid, PointsData>();
            // Compares names after ToUpper on both sides, so the check ignores case. Only that
            // user gets the extra confirmation before anything is posted.
            if (_MainWindow.UserInformation.User_Name.ToUpper() == PDU.Instance.DevUser.ToUpper())
            {
                string message = $"Post the Purchase to the Database and upload all files?";
                // Answering No returns null at once. This happens before the try block, so
                // StatusTb is not reset and nothing has been written.
                MessageBoxResult confirm = System.Windows.MessageBox.Show(message, "Post Purchase Confirmaton", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if(confirm == MessageBoxResult.No)
                    { recordTransaction = false; return null; }
            }

            // The catch at the end of this block reports any exception and rethrows it. An early
            // failure such as a missing TableDictionary key therefore reaches the caller.
            try
            {
                // Resets the status line before any new message is written for this attempt.
                StatusTb.Foreground = Brushes.Black;
                StatusTb.Text = "Ok";
                // Server time is used here and not the local clock. The same value feeds the
                // unique ID and, later, the "Used-" status date of part-quote records.
                DateTime ServerTime = GALMELIN_Operations.GetSQLServerTime();
                // This ID ties everything together: it is passed to validation and
                // CreatePurchaseData, to SaveKCD, and it names the remote /KCD/{id}/ and
                // /PURCHASES/{id}/ folders.
                string UniquePurchaseID = StringUtilities.ReturnUniqueValue(ServerTime);
                // Set by a failed KCD upload or any non-empty SQL error message. It decides
                // between the success path and the error email path at the end.
                bool errorsDetected = false;
                // Set only when the attachment loop as a whole throws. A single failed upload
                // shows its own message box and leaves this false.
                bool fileattachmentsError = false;
                string zeroValue = StringUtilities.ConvertToCurrencyText(0);
                // A purchase needs at least one design tab or one part. When both dictionaries are
                // empty, none of the branches below run and the method reaches the final return
                // null without a message.
                bool PurchaseOk = (_MainWindow.PurchasesDesignTabDictionary.Count > 0) || (_MainWindow.PurchasesPartsDictionary.Count > 0);
                if (PurchaseOk)
                {
                    // An empty PD_Pricing collection is treated as the pricing data being
                    // unavailable, handled by the else branch near the end.
                    if (_MainWindow.PD_Pricing.Count > 0)
                    {
                        // The non-short-circuit & is harmless here because both operands are plain
                        // bools. Both confirmations must be true to reach validation.
                        if (colorsConfirmed & MultishipChecked)
                        {
                            // Validation runs with the current project number and PO text boxes.
                            // The three trailing false arguments are passed as they stand.
                            bool ValidationOkay = ValidatePurchase(UniquePurchaseID, ProjectNumberTb.Text, PONumTb.Text, false, false, false);
                            // Both checks run before either result is looked at, so a broken link
                            // is reported even when validation also fails.
                            bool NoBrokenLinks = CheckAttachments(false);
                            // When either check fails, control goes to the else branch below.
                            // Broken links are reported there first.
                            if (ValidationOkay & NoBrokenLinks)
                            {
                                // Switches to the summary tab by name before processing, so the
                                // user sees the purchase being submitted.
                                PurchaseTabControl.SelectedIndex = GetIndexForTabItemByName("Purchase Summary");

                                string statusMessage = "Validation Passed. Processing Purchase...";
                                // The last number passed to DelayTimer_Write differs by kind of
                                // message in this method. It is 1200 for this progress note, 2000
                                // for prompts and validation messages, and 4000 for upload and
                                // submit outcomes.
                                DelayTimer_Write(StatusTb, statusMessage, Brushes.Black, Brushes.Gray, 1200);
                                // This instance is replaced by CreatePurchaseData's out parameter
                                // on the next call.
                                PurchasesExt purchase = new PurchasesExt();
                                List<PurchasesDetailExt> PurchasesDetailList;
                                List<PurchasesPartsExt> PurchasesPartDetailList;
                                // Produces the purchase header along with its design-detail and
                                // part lists. These lists are attached to the purchase before the
                                // SQL writes and again before output.
                                CreatePurchaseData(UniquePurchaseID, true, out purchase, out PurchasesDetailList, out PurchasesPartDetailList);
                                bool RunEmailTest = false;
                                if (RunEmailTest)
                                {
                                    EmailData testemaildata = new EmailData()
                                    {
                                        ToList = new List<(string DisplayName, string Email)>() { (purchase.ContactName, purchase.ContactEmail) },
                                        Subject = "Quavivan Purchase Sent"
                                    };
                                    if (purchase.CCList.Count > 0)
                                    {
                                        foreach ((string DisplayName, string Email) cc in purchase.CCList)
                                        {
                                            if (cc.DisplayName != string.Empty && cc.Email != string.Empty)
                                            {
                                                testemaildata.CCList.Add((cc.DisplayName, cc.Email));
                                            }
                                        }
                                    }
                                    if (_MainWindow.NS.OF_Notification)
                                    {
                                        testemaildata.BCCList.Add((_MainWindow.NS.OFName, _MainWindow.NS.OFEmail));
                                    }
                                    if (SubmitBtn.Content.ToString().Contains("Pending Parts"))
                                        testemaildata.Subject = "Quavivan Purchase Sent - Pending Parts";
                                    EmailComposer testemc = new EmailComposer(_MainWindow, purchase, testemaildata, false, string.Empty, false, string.Empty, string.Empty);
                                    if (_MainWindow.UserInformation.UserClass.ToUpper() == "QUAVIVAN")
                                        testemc.ShowDialog();
                                }

                                // SaveKCD returns the base name of the saved file. The work path
                                // and ".kcd" extension are added where the file is read and
                                // uploaded.
                                string filename = SaveKCD(false, UniquePurchaseID);
                                purchase.KCDFilename = filename;
                                // A failed read is swallowed and KCDByteArray is left as it was.
                                // When it is null, the upload step below sends the file from disk
                                // by path instead of the bytes.
                                try
                                {
                                    // The full path is the KCD work folder plus the returned name
                                    // plus ".kcd", matching the name used for the remote upload.
                                    string _filename = PDU.Instance.KCD_WORK_Path + filename + ".kcd";
                                    var fileBytesForTag = System.IO.File.ReadAllBytes(_filename);
                                    purchase.KCDByteArray = fileBytesForTag;
                                }
                                catch
                                {
                                }
                                // Points values are read back from the summary text boxes only
                                // when the points column is shown. Otherwise the purchase keeps
                                // whatever CreatePurchaseData set.
                                if (_ShowPointsColumn)
                                {
                                    try
                                    {
                                        // TryParse leaves 0 on unparsable text, so a blank or
                                        // non-numeric total is treated as having no points and the
                                        // else branch clears the dictionary.
                                        int.TryParse(TotalPointsTb.Text.Trim(), out int TotalPoints);
                                        if (TotalPoints > 0)
                                        {
                                            int.TryParse(PointsAvailableTb.Text.Trim(), out int PointsAvailable);
                                            int.TryParse(SpentPointsTb.Text.Trim(), out int SpentPoints);
                                            // Savings text is parsed as currency, so formatted
                                            // amounts with symbols are turned into a number.
                                            double PointSavings = StringHelper.Numbers.GetDoubleFromCurrency(SavingsTb.Text.Trim());
                                            if (TotalPoints > 0)
                                            {
                                                string message = $"You have not applied any points yet, would you like\nto cancel the Submit to apply points?";
                                                // The prompt is shown only when nothing has been
                                                // spent. Any spent amount skips it and behaves like
                                                // answering No. For example, 500 total and 0 spent
                                                // asks the user, while 500 total and 200 spent goes
                                                // straight to copying the values.
                                                MessageBoxResult confirmAutoApply = SpentPoints == 0 ? System.Windows.MessageBox.Show(message, "Auto-Apply Points", MessageBoxButton.YesNo, MessageBoxImage.Question) : MessageBoxResult.No;
                                                // Yes means the user wants to go back and apply
                                                // points. Nothing has been uploaded or written at
                                                // this point, so returning null leaves no remote or
                                                // SQL state behind.
                                                if (confirmAutoApply == MessageBoxResult.Yes)
                                                {
                                                    System.Windows.MessageBox.Show("Submit Cancelled. Please make any adjustments needed and click\nthe Submit button again to submit your purchase.", "Submit Cancelled");
                                                    return null;
                                                }
                                                // Copies the four points values from the text boxes
                                                // onto the purchase so the points row and output can
                                                // use them.
                                                if (confirmAutoApply == MessageBoxResult.No)
                                                {
                                                    if (PointsSolutionDictionary.Count > 0) purchase.PointsDictionary = PointsSolutionDictionary;
                                                    purchase.TotalPoints = TotalPoints;
                                                    purchase.SpentPoints = SpentPoints;
                                                    purchase.PointsAvailable = PointsAvailable;
                                                    purchase.PointSavings = PointSavings;
                                                    // When points were spent and no promotion is chosen,
                                                    // the purchase is marked as using the points
                                                    // promotion. An existing selection is kept.
                                                    if (SpentPoints > 0 && purchase.PromoBoxSelection == string.Empty)
                                                    {
                                                        purchase.PromoBoxChecked = true;
                                                        purchase.PromoBoxSelection = "Points Promotion";
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // With no points total, any points entries are
                                            // cleared, so the PurchasesPointsData write below sees
                                            // an empty dictionary and adds an empty slot instead.
                                            purchase.PointsDictionary.Clear();
                                        }
                                    }
                                    catch
                                    {
                                        // Any failure while reading the points boxes also clears
                                        // the points entries, so the submit continues without
                                        // points data and does not abort.
                                        purchase.PointsDictionary.Clear();
                                    }
                                }

                                // The KCD upload runs only when the purchase has design tabs.
                                // Parts-only purchases skip it entirely and go straight to the SQL
                                // writes.
                                if (recordTransaction && purchase.DesignTabsTotal > 0)
                                {
                                    PlayDesignerConfig config = new PlayDesignerConfig();
                                    // Host, user name and password are each decrypted with the
                                    // config salt. The port is fixed at 22, the standard SFTP
                                    // port.
                                    SFTPCredentials credentials = new SFTPCredentials
                                    {
                                        Host = Security.Decrypt(config.SFTP_Host, config.Salt),
                                        Port = 22,
                                        UserName = Security.Decrypt("<encrypted-sftp-username>", config.Salt),
                                        Password = Security.Decrypt("<encrypted-sftp-password>", config.Salt)
                                    };
                                    // The local work folder and file name are used only for the
                                    // by-path upload, when no bytes were read earlier.
                                    string savefilepath = PDU.Instance.KCD_WORK_Path;
                                    string savefilename = purchase.KCDFilename + ".kcd";
                                    // Each purchase gets its own folder under /KCD/ keyed by the
                                    // unique ID.
                                    string ProjectIDFolderPath = $"/KCD/{UniquePurchaseID}/";
                                    // An existing folder for this ID is treated as an error, not
                                    // reused. This keeps a second submit from writing into another
                                    // purchase's folder.
                                    bool exists = await GTPWEBSRV1.ExistsSFTPDirectoryAsync(credentials, ProjectIDFolderPath);
                                    // The three directory creations run in order because ORIGINAL
                                    // and REVISIONS sit under the ID folder. The upload then
                                    // targets ORIGINAL, while REVISIONS is created empty.
                                    if (!exists)
                                    {
                                        try
                                        {
                                            bool speechEnabled = false;
                                            await GTPWEBSRV1.CreateSFTPDirectoryAsync(credentials, ProjectIDFolderPath, false);
                                            string KCD_ORIGINAL_Path = $"{ProjectIDFolderPath}ORIGINAL/";
                                            await GTPWEBSRV1.CreateSFTPDirectoryAsync(credentials, KCD_ORIGINAL_Path, false);
                                            string KCD_REVISIONS_Path = $"{ProjectIDFolderPath}REVISIONS/";
                                            await GTPWEBSRV1.CreateSFTPDirectoryAsync(credentials, KCD_REVISIONS_Path, false);
                                            // Bytes read earlier take priority. The by-path upload
                                            // is used only when no bytes are held.
                                            bool uploadPhysicalFile = purchase.KCDByteArray == null;
                                            if (uploadPhysicalFile)
                                            {
                                                await GTPWEBSRV1.UploadKCDToVaultAsync(credentials, savefilename, savefilepath, KCD_ORIGINAL_Path);
                                            }
                                            else
                                            {
                                                await GTPWEBSRV1.UploadByteArrayAsync(credentials, purchase.KCDByteArray, savefilename, KCD_ORIGINAL_Path);
                                            }
                                            if (speechEnabled)
                                                PurchaseManager.Utilities.Speech.Say("Uploading KCD file");
                                        }
                                        catch
                                        {
                                            // Any failure in creating folders or uploading marks
                                            // the submit as failed. The SQL writes below still
                                            // run, but the method then takes the error email path
                                            // and returns null.
                                            bool speechEnabled = true;
                                            errorsDetected = true;
                                            string failMessage = "Error Uploading KCD file.";
                                            DelayTimer_Write(StatusTb, failMessage, Brushes.White, Brushes.Red, 4000);
                                            if (speechEnabled)
                                                PurchaseManager.Utilities.Speech.Say("Error Uploading KCD file");
                                        }
                                    }
                                    else
                                    {
                                        // Reaching this branch means the /KCD/{id}/ folder already
                                        // exists, which is flagged as a KCD upload error.
                                        bool speechEnabled = true;
                                        errorsDetected = true;
                                        string failMessage = "Error Uploading KCD file. The destination path already exists.";
                                        DelayTimer_Write(StatusTb, failMessage, Brushes.White, Brushes.Red, 4000);
                                        if (speechEnabled)
                                            PurchaseManager.Utilities.Speech.Say("Error Uploading KCD file. The destination path already exists.");
                                    }
                                }
                                // SQL writes follow the same flag as the uploads. A failed KCD
                                // upload does not stop them.
                                bool writeToSQL = recordTransaction;
                                // Each Create call below adds one message, with an empty string
                                // meaning success. The checks further down read slots by fixed
                                // index, so the order of adds matters: 0 Purchases, 1
                                // PurchasesInstall, 2 PurchasesInstaller, 3 PurchasesCustomer, 4
                                // PurchasesDelivery, 5 PurchasesDetail, 6 PurchasesParts, 7
                                // PurchasesPartsDetail, 8 points, 9 attached files.
                                List<string> ErrorList = new List<string>();
                                if (writeToSQL)
                                {
                                    // The purchase carries its detail and part lists into the row
                                    // writers and into the promo and output steps that follow.
                                    purchase.Parts = PurchasesPartDetailList;
                                    purchase.Detail = PurchasesDetailList;
                                    // Stays "0" unless a part is a surcharge line. With several
                                    // such lines, the last one's MSRP is kept.
                                    string sca = "0";
                                    foreach (PurchasesPartsExt part in purchase.Parts)
                                    {
                                        // The match trims and ignores case, so " surcharge " also
                                        // counts.
                                        if (part.PartNumber.ToUpper().Trim() == "SURCHARGE")
                                            sca = part.MSRP;
                                    }
                                    // The part's MSRP fills in only when the purchase has no
                                    // surcharge amount yet. An MSRP of "125.50" gives 125.5, and
                                    // unparsable text gives 0.
                                    if (purchase.SurchargeAmount == 0)
                                    {
                                        double.TryParse(sca, out double scAmount);
                                        purchase.SurchargeAmount = scAmount;
                                    }
                                    // this is necessary in case there is any information that is not populated that was needed on the design tab;
                                    ErrorList.Add(GALMELIN_Operations.CreatePurchasesRow(purchase, PDU.Instance.TableDictionary["Purchases"]));
                                    // Install, installer, customer and delivery rows are each
                                    // written from their own sub-object of the purchase.
                                    ErrorList.Add(GALMELIN_Operations.CreatePurchasesInstallRow(purchase.InstallData, PDU.Instance.TableDictionary["PurchasesInstall"]));
                                    ErrorList.Add(GALMELIN_Operations.CreatePurchasesInstallerRow(purchase.InstallerData, PDU.Instance.TableDictionary["PurchasesInstaller"]));
                                    ErrorList.Add(GALMELIN_Operations.CreatePurchasesCustomerRow(purchase.CustomerInformation, "PurchasesCustomer"));
                                    ErrorList.Add(GALMELIN_Operations.CreatePurchasesDeliveryRow(purchase.DeliveryData, PDU.Instance.TableDictionary["PurchasesDelivery"], true));
                                    // The detail and part writers take the purchase ID with the
                                    // lists built by CreatePurchaseData. Parts are written to two
                                    // tables from the same list.
                                    ErrorList.Add(GALMELIN_Operations.CreatePurchasesDetailRow(purchase.PurchaseID, PurchasesDetailList, false, PDU.Instance.TableDictionary["PurchasesDetail"]));
                                    ErrorList.Add(GALMELIN_Operations.CreatePurchasesPartsRow(purchase.PurchaseID, PurchasesPartDetailList, PDU.Instance.TableDictionary["PurchasesParts"]));
                                    ErrorList.Add(GALMELIN_Operations.CreatePurchasesPartsDetailRow(purchase.PurchaseID, PurchasesPartDetailList, PDU.Instance.TableDictionary["PurchasesPartsDetail"]));
                                    //PurchasesCABData onlt needs to be created when CAB_Stack.Visibility is Visible
                                    if (CAB_Stack.Visibility == Visibility.Visible)
                                    {
                                        // CAB fields are read straight from the form at write
                                        // time. Text boxes are trimmed, and the state comes from
                                        // the combo's displayed item.
                                        purchase.CABData.CustomerOrgName = CAB_CustomerOrgNameTb.Text.Trim();
                                        purchase.CABData.AddressLine1 = CAB_AddressLine1Tb.Text.Trim();
                                        purchase.CABData.AddressLine2 = CAB_AddressLine2Tb.Text.Trim();
                                        purchase.CABData.City = CAB_CityTb.Text.Trim();
                                        purchase.CABData.State = CAB_StateCb.SelectionBoxItem.ToString();
                                        purchase.CABData.Zip = CAB_ZipTb.Text.Trim();
                                        purchase.CABData.Country = CAB_CountryTb.Text.Trim();
                                        purchase.CABData.CustomerName = CAB_CustomerNameTb.Text.Trim();
                                        purchase.CABData.CustomerPhone = CAB_CustomerPhoneTb.Text.Trim();
                                        purchase.CABData.CustomerEmail = CAB_CustomerEmailTb.Text.Trim();
                                        // The CAB write's result is not added to ErrorList, so it
                                        // takes no slot and the fixed indexes below stay valid
                                        // whether or not this block runs.
                                        GALMELIN_Operations.CreatePurchasesCABData(purchase, PDU.Instance.TableDictionary["PurchasesCABData"]);
                                    }
                                    // Slot 8 is always filled: with the points write result when
                                    // there are points entries, otherwise with an empty string.
                                    // This keeps the attached-files result at index 9.
                                    if (_ShowPointsColumn)
                                    {
                                        if (purchase.PointsDictionary.Count > 0)
                                        {
                                            ErrorList.Add(GALMELIN_Operations.CreatePurchasesPointsData(purchase, PDU.Instance.TableDictionary["PurchasesPointsData"]));
                                        }
                                        else
                                            ErrorList.Add(string.Empty);
                                    }
                                    else
                                    {
                                        ErrorList.Add(string.Empty);
                                    }
                                    // The attached-files row is built from the form's attachment
                                    // data and written before the byte uploads, so it does not
                                    // depend on those uploads succeeding.
                                    Dictionary<string, FileAttachmentInfoExt> AttachedFiles = BuildAttachedFiles();
                                    ErrorList.Add(GALMELIN_Operations.CreatePurchasesAttachedFilesRow(purchase.PurchaseID, AttachedFiles, PDU.Instance.TableDictionary["PurchasesAttachedFiles"]));

                                    // Promo codes are collected from detail lines first, then part
                                    // lines. Empty codes are skipped and repeats across both lists
                                    // are kept once, so each code is updated a single time.
                                    List<string> PromoCodesToMarkAsUsed = new List<string>();
                                    foreach (PurchasesDetailExt pd in PurchasesDetailList)
                                    {
                                        if (pd.PromoCode != string.Empty && !PromoCodesToMarkAsUsed.Contains(pd.PromoCode))
                                            PromoCodesToMarkAsUsed.Add(pd.PromoCode);
                                    }
                                    foreach (PurchasesPartsExt ptd in PurchasesPartDetailList)
                                    {
                                        if (ptd.PromoCode != string.Empty && !PromoCodesToMarkAsUsed.Contains(ptd.PromoCode))
                                            PromoCodesToMarkAsUsed.Add(ptd.PromoCode);
                                    }
                                    if (PromoCodesToMarkAsUsed.Count > 0)
                                    {
                                        // This runs before the ErrorList checks, so codes are
                                        // marked as used even when a row write reported an error.
                                        foreach (string promocode in PromoCodesToMarkAsUsed)
                                        {
                                            string tablename = "PromoCodes";
                                            // A code is looked up, retried once after ThreadDelay
                                            // if missing, and skipped without a message if still
                                            // missing.
                                            PromoCodeDataExt pcode = GALMELIN_Operations.GetPromoCodeByPromoCode(tablename, promocode);
                                            // The lookup is repeated once after a delay when the
                                            // promo code row is not returned. The code marks
                                            // the comment as "needed for timing issues".
                                            if (pcode == null)
                                            {
                                                // needed for timing issues
                                                Utilities.Utilities.ThreadDelay();
                                                pcode = GALMELIN_Operations.GetPromoCodeByPromoCode(tablename, promocode);
                                            }
                                            if (pcode != null)
                                            {
                                                // The used-by user, server time as text and this
                                                // purchase's ID are stamped on the code before it is
                                                // saved.
                                                pcode.UsedBy = _MainWindow.UserInformation.User_Name;
                                                pcode.DateUsed = GALMELIN_Operations.GetSQLServerTime().ToString();
                                                pcode.PurchaseID = purchase.PurchaseID;
                                                GALMELIN_Operations.UpdatePromoCode2(pcode, tablename);
                                            }
                                        }
                                    }
                                    // Each non-empty slot sets errorsDetected and shows that
                                    // message titled with the table name. Several boxes can appear
                                    // in a row, one per failed write.
                                    if (ErrorList[0] != string.Empty)
                                    {
                                        errorsDetected = true;
                                        string message = $"Error Writing to SQL Table: {PDU.Instance.TableDictionary["Purchases"]}";
                                        System.Windows.MessageBox.Show(ErrorList[0], message);
                                    }
                                    if (ErrorList[1] != string.Empty)
                                    {
                                        errorsDetected = true;
                                        string message = $"Error Writing to SQL Table: {PDU.Instance.TableDictionary["PurchasesInstall"]}";
                                        System.Windows.MessageBox.Show(ErrorList[1], message);
                                    }
                                    if (ErrorList[2] != string.Empty)
                                    {
                                        errorsDetected = true;
                                        string message = $"Error Writing to SQL Table: {PDU.Instance.TableDictionary["PurchasesInstaller"]}";
                                        System.Windows.MessageBox.Show(ErrorList[2], message);
                                    }
                                    if (ErrorList[3] != string.Empty)
                                    {
                                        errorsDetected = true;
                                        string message = $"Error Writing to SQL Table: {PDU.Instance.TableDictionary["PurchasesCustomer"]}";
                                        System.Windows.MessageBox.Show(ErrorList[3], message);
                                    }
                                    if (ErrorList[4] != string.Empty)
                                    {
                                        errorsDetected = true;
                                        string message = $"Error Writing to SQL Table: {PDU.Instance.TableDictionary["PurchasesDelivery"]}";
                                        System.Windows.MessageBox.Show(ErrorList[4], message);
                                    }
                                    if (ErrorList[5] != string.Empty)
                                    {
                                        errorsDetected = true;
                                        string message = $"Error Writing to SQL Table: {PDU.Instance.TableDictionary["PurchasesDetail"]}";
                                        System.Windows.MessageBox.Show(ErrorList[5], message);
                                    }
                                    if (ErrorList[6] != string.Empty)
                                    {
                                        errorsDetected = true;
                                        string message = $"Error Writing to SQL Table: {PDU.Instance.TableDictionary["PurchasesParts"]}";
                                        System.Windows.MessageBox.Show(ErrorList[6], message);
                                    }
                                    if (ErrorList[7] != string.Empty)
                                    {
                                        errorsDetected = true;
                                        string message = $"Error Writing to SQL Table: {PDU.Instance.TableDictionary["PurchasesPartsDetail"]}";
                                        System.Windows.MessageBox.Show(ErrorList[7], message);
                                    }
                                    if (ErrorList[8] != string.Empty)
                                    {
                                        errorsDetected = true;
                                        string message = $"Error Writing to SQL Table: {PDU.Instance.TableDictionary["PurchasesPointsData"]}";
                                        System.Windows.MessageBox.Show(ErrorList[8], message);
                                    }
                                    if (ErrorList[9] != string.Empty)
                                    {
                                        errorsDetected = true;
                                        string message = $"Error Writing to SQL Table: {PDU.Instance.TableDictionary["PurchasesAttachedFiles"]}";
                                        System.Windows.MessageBox.Show(ErrorList[9], message);
                                    }
                                    // The initial vault entry is created whether or not any row
                                    // write reported an error.
                                    GALMELIN_Operations.CreateInitialPurchaseVaultEntry(purchase);
                                    bool speechEnabled = false;
                                    if (speechEnabled)
                                        PurchaseManager.Utilities.Speech.Say("Creating Purchase entry in the SQL database");
                                }
                                // A freight quote number links a quote to this purchase. Its
                                // status becomes "Applied" and its PurchaseID field is set, both
                                // matched by FQNumber.
                                if (purchase.FQNumber != string.Empty & recordTransaction)
                                {
                                    string newstatus = "Applied";
                                    GALMELIN_Operations.UpdateTableField("FreightQuotes", "FQStatus", newstatus, "FQNumber", purchase.FQNumber);
                                    GALMELIN_Operations.UpdateTableField("FreightQuotes", "PurchaseID", purchase.PurchaseID, "FQNumber", purchase.FQNumber);
                                }

                                object obj;
                                try
                                {
                                    // Attachments are uploaded after the SQL writes. A failure
                                    // here never changes errorsDetected, so it cannot block the
                                    // success path.
                                    if (recordTransaction && AttachmentListView.Items.Count > 0)
                                    {
                                        foreach (var item in AttachmentListView.Items)
                                        {
                                            // Items that are not ListViewItem give a null tag and
                                            // are skipped.
                                            var listViewItem = item as ListViewItem;
                                            var tag = listViewItem?.Tag ?? null;
                                            tagItems = tag as List<Object>;
                                            // Only tags that are a three-element object list are
                                            // uploaded: element 0 must be a FileInfo and element 2
                                            // the file bytes. Element 1 is not used here.
                                            if (tagItems != null && tagItems.Count == 3)
                                            {
                                                obj = tagItems[0];
                                                // The FileInfo supplies only the remote file name.
                                                // The content comes from the stored bytes, not from
                                                // re-reading the file.
                                                var fi = obj as System.IO.FileInfo;
                                                if (fi != null)
                                                {
                                                    obj = tagItems[2];
                                                    fileBytes = obj as byte[];
                                                    if (fileBytes != null)
                                                    {
                                                        // Credentials are rebuilt for every attachment, the
                                                        // same way as for the KCD upload.
                                                        PlayDesignerConfig config = new PlayDesignerConfig();
                                                        SFTPCredentials credentials = new SFTPCredentials
                                                        {
                                                            Host = Security.Decrypt(config.SFTP_Host, config.Salt),
                                                            Port = 22,
                                                            UserName = Security.Decrypt("<encrypted-sftp-username>", config.Salt),
                                                            Password = Security.Decrypt("<encrypted-sftp-password>", config.Salt)
                                                        };
                                                        bool debug = false;
                                                        if (debug)
                                                            Console.WriteLine($"Initializing Upload of {fi.Name}...");
                                                        // Attachments go under /PURCHASES/{id}/ATTACHMENTS/,
                                                        // a separate tree from the /KCD/ folder.
                                                        string PurchaseIDFolderPath = $"/PURCHASES/{UniquePurchaseID}/";
                                                        // Unlike the KCD folder, an existing purchase folder
                                                        // is reused. Only missing folders are created, and
                                                        // creation failures are ignored so the upload is
                                                        // still attempted.
                                                        bool SubFolderExists = GTPWEBSRV1.ExistsSFTPDirectory(credentials, PurchaseIDFolderPath);
                                                        if (!SubFolderExists)
                                                        {
                                                            try
                                                            {
                                                                if (debug)
                                                                    Console.WriteLine($"Creating FTP directory {PurchaseIDFolderPath}...");
                                                                GTPWEBSRV1.CreateSFTPDirectory(credentials, PurchaseIDFolderPath, false);
                                                            }
                                                            catch
                                                            {
                                                            }
                                                        }
                                                        // here create ATTACHMENTS sub-folder
                                                        string Attachment_Path = $"{PurchaseIDFolderPath}ATTACHMENTS/";
                                                        // The ATTACHMENTS subfolder is checked and created
                                                        // separately because it can be missing even when its
                                                        // parent exists.
                                                        bool ATTACHMENTSFolderExists = GTPWEBSRV1.ExistsSFTPDirectory(credentials, Attachment_Path);
                                                        if (!ATTACHMENTSFolderExists)
                                                        {
                                                            try
                                                            {
                                                                if (debug)
                                                                    Console.WriteLine($"Creating FTP directory {Attachment_Path}...");
                                                                GTPWEBSRV1.CreateSFTPDirectory(credentials, Attachment_Path, false);
                                                            }
                                                            catch
                                                            {
                                                            }
                                                        }
                                                        try
                                                        {
                                                            // Each file is uploaded under its own name. A
                                                            // failure is reported in a message box for that
                                                            // file, and the loop moves on to the next item.
                                                            await GTPWEBSRV1.UploadByteArrayAsync(credentials, fileBytes, fi.Name, Attachment_Path);
                                                        }
                                                        catch (Exception ex)
                                                        {
                                                            System.Windows.MessageBox.Show($"There was an error while attempting to upload the byte array:\n{ex.Message}", "Attachment Error", MessageBoxButton.OK, MessageBoxImage.Error);
                                                        }
                                                    }
                                                    // Cleared after each file so the next item cannot
                                                    // reuse these bytes.
                                                    fileBytes = null;
                                                }
                                            }
                                            tagItems = null;
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Errors outside a single upload are logged and flagged as
                                    // attachment errors, and the submit carries on to the output step.
                                    System.Console.WriteLine(ex.Message);
                                    fileattachmentsError = true;
                                }

                                // Cleared after all uploads finish. The early returns elsewhere in
                                // this method do not touch it.
                                _Submitting = false;

                                // Stays true on the recorded path and only matters when deciding
                                // whether to create the confirmation and emails.
                                bool CreateOutput = true;
                                // The success path resets the form and returns the purchase. The
                                // error path composes an error email and falls through to return
                                // null.
                                if (!errorsDetected)
                                {
                                    // We need to delete the old PQ numbers if they exist and have been qouted in the os and fs.
                                    if (_PQ_Dictionary.Count > 0 & recordTransaction)
                                    {
                                        // Month and day are not zero-padded, so the third month
                                        // and fifth day give "Used-3/5/" followed by the year.
                                        string newstatus = $"Used-{ServerTime.Month}/{ServerTime.Day}/{ServerTime.Year}";
                                        foreach (var pq in _PQ_Dictionary)
                                        {
                                            // The first two characters of each key are dropped to
                                            // get the number matched against PRNumber. A key
                                            // shorter than two characters throws here, which goes
                                            // to the outer catch.
                                            string correctedPQNum = pq.Key.Substring(2, pq.Key.Length - 2);
                                            GALMELIN_Operations.UpdateTableField("PartRequests.PQ", "Status", newstatus, "PRNumber", correctedPQNum);
                                        }
                                        // Both quote dictionaries are cleared only after every PQ
                                        // record has been updated.
                                        _PQ_Dictionary.Clear();
                                        _QuotedPartsDictionary.Clear();
                                    }
                                    // inform the engineer of submit.
                                    if (recordTransaction)
                                    {
                                        bool speechEnabled = true;
                                        // A successful recorded submit always updates the status
                                        // and speaks. A failed attachment upload adds a spoken
                                        // warning and an explanatory message box without undoing
                                        // the submit.
                                        DelayTimer_Write(StatusTb, "Purchase submitted to Quavivan", Brushes.White, Brushes.Green, 4000);
                                        if (speechEnabled)
                                        {
                                            PurchaseManager.Utilities.Speech.Say("Purchase submitted to Quavivan");
                                            if (fileattachmentsError)
                                            {
                                                PurchaseManager.Utilities.Speech.Say("Some or all of the file attachments did not upload to Quavivan");
                                                System.Windows.MessageBox.Show("Your purchase has been submitted however, some or all of the file attachments did not upload to Quavivan. If these files are emailed to customer service, they can still be attached to your purchase.\n\nTo avoid issues with file attachments, please be sure to attach files that are located on your local computer, such as from your desktop. Files uploaded from external servers or protected network locations may not upload properly.", "File Attachment Errors", MessageBoxButton.OK, MessageBoxImage.Hand);
                                            }
                                            // Mode index 0 is the same condition that later
                                            // creates the submittal confirmation, so the
                                            // announcement matches the output.
                                            if (cbPurchaseMode.SelectedIndex == 0)
                                                PurchaseManager.Utilities.Speech.Say("Generating Submittal Confirmation");
                                        }
                                    }
                                    else
                                    {
                                        // This status appears when no transaction was recorded.
                                        string titlemessage = "Purchase Simulated";
                                        DelayTimer_Write(StatusTb, titlemessage, Brushes.White, Brushes.Green, 4000);
                                        if (recordTransaction)
                                        {

                                            PurchaseManager.Utilities.Speech.Say(titlemessage);
                                            string message = $"Create Submittal Confirmation and Email Notification?";
                                            MessageBoxResult confirm = System.Windows.MessageBox.Show(message, "Submittal Output Confirmaton", MessageBoxButton.YesNo, MessageBoxImage.Question);
                                            if (confirm == MessageBoxResult.No)
                                            {
                                                CreateOutput = false;
                                            }
                                            else
                                            {
                                                CreateOutput = true;
                                                if (cbPurchaseMode.SelectedIndex == 0)
                                                    PurchaseManager.Utilities.Speech.Say("Generating Submittal Confirmation");
                                            }
                                        }
                                    }
                                    // The lists are attached again here so the confirmation and
                                    // emails see them on every path.
                                    purchase.Detail = PurchasesDetailList;
                                    purchase.Parts = PurchasesPartDetailList;
                                    bool CreateEmailNotification = false;
                                    // The confirmation and all notification emails require
                                    // purchase mode index 0, so other modes end with only the form
                                    // reset.
                                    if (CreateOutput && cbPurchaseMode.SelectedIndex == 0)
                                    {
                                        CreateSubmittalConfirmation(purchase, true);
                                        CreateEmailNotification = true;
                                    }

                                    // Create Email Notification for Accounts Receivable
                                    if (CreateEmailNotification)
                                    {
                                        // The main notification goes to the purchase contact. CC
                                        // entries are copied only when both name and email are
                                        // non-empty.
                                        EmailData emailData = new EmailData()
                                        {
                                            ToList = new List<(string DisplayName, string Email)>() { (purchase.ContactName, purchase.ContactEmail) },
                                            Subject = "Quavivan Purchase Sent"
                                        };
                                        if (purchase.CCList.Count > 0)
                                        {
                                            foreach ((string DisplayName, string Email) cc in purchase.CCList)
                                            {
                                                if (cc.DisplayName != string.Empty && cc.Email != string.Empty)
                                                {
                                                    emailData.CCList.Add((cc.DisplayName, cc.Email));
                                                }
                                            }
                                        }
                                        // When the notification setting is on, the NS contact is
                                        // blind-copied. A project name containing "TEST - DO NOT
                                        // PROCESS" in any letter case clears the BCC list instead.
                                        if (_MainWindow.NS.OF_Notification)
                                        {
                                            if (!purchase.ProjectName.ToUpper().Contains("TEST - DO NOT PROCESS"))
                                            {
                                                emailData.BCCList.Add((_MainWindow.NS.OFName, _MainWindow.NS.OFEmail));
                                            }
                                            else
                                            {
                                                emailData.BCCList.Clear();
                                            }
                                        }
                                        // The subject gains a pending-parts suffix when the submit
                                        // button's caption mentions pending parts.
                                        if (SubmitBtn.Content.ToString().Contains("Pending Parts"))
                                            emailData.Subject = "Quavivan Purchase Sent - Pending Parts";
                                        EmailComposer emc = new EmailComposer(_MainWindow, purchase, emailData, false, string.Empty, false, string.Empty, string.Empty);
                                        // The composer is built for every user, but the dialog is
                                        // shown only to the QUAVIVAN user class.
                                        if (_MainWindow.UserInformation.UserClass.ToUpper() == "QUAVIVAN")
                                            emc.ShowDialog();
                                        // shipping email notification for freight quote if freight cost = 0;
                                        if (purchase.FreightEstimate == 0 && purchase.FreightFinal == 0)
                                        {
                                            // A freight request goes to the NS shipping contact
                                            // when both freight estimate and final are zero. It is
                                            // shown under the same user-class rule as the main
                                            // email.
                                            EmailData shippingemaildata = new EmailData()
                                            {
                                                ToList = new List<(string DisplayName, string Email)>() { (_MainWindow.NS.SHP2Name, _MainWindow.NS.SHP2Email) },
                                                Subject = "Freight Quote Needed"
                                            };
                                            EmailComposer emc2 = new EmailComposer(_MainWindow, purchase, shippingemaildata, false, string.Empty, false, string.Empty, string.Empty);
                                            if (_MainWindow.UserInformation.UserClass.ToUpper() == "QUAVIVAN")
                                                emc2.ShowDialog();
                                        }
                                    }
                                    // The form is reset only after every output step, and this is
                                    // the method's only non-null return.
                                    ResetForm();
                                    StatusTb.Foreground = Brushes.Black;
                                    return purchase;
                                }
                                else
                                {
                                    // The error path sends the collected ErrorList to a fixed
                                    // support recipient. The form is not reset, so the user can
                                    // retry, and the method returns null.
                                    EmailData emailData = new EmailData()
                                    {
                                        ToList = new List<(string DisplayName, string Email)>() { ("Dana Sample", "dana.sample@support.example") }
                                    };
                                    emailData.Subject = "Purchase Manager Submit Errors";
                                    EmailComposer emc = new EmailComposer(_MainWindow, ErrorList, purchase, emailData);
                                }
                            }
                            else
                            {
                                // Broken links are checked first and end the submit with a
                                // message. When validation fails with no broken links, no message
                                // is shown here and execution reaches the final return null.
                                if (!NoBrokenLinks)
                                {
                                    System.Windows.MessageBox.Show($"There are a number of broken links in your File Attachments tab.\nPlease check your File Attachments using the [Check Attachments] button, and make any necessary changes.", "File Attachment Error", MessageBoxButton.OK, MessageBoxImage.Error);
                                    return null;
                                }
                                if (!colorsConfirmed & MultishipChecked)
                                {
                                    ConfirmColorsCb.Foreground = Brushes.Red;
                                    string statusMessage = "Please check the box to confirm colors before pressing the submit button.";
                                    DelayTimer_Write(StatusTb, statusMessage, Brushes.White, Brushes.Red, 2000);
                                    PurchaseManager.Utilities.Speech.Say("Please check the box to confirm colors.");
                                }
                                else if (colorsConfirmed && !MultishipChecked)
                                {
                                    ConfirmMultiShipBorder.BorderBrush = Brushes.Red;
                                    string statusMessage = "Please check the box to confirm multi-ship before pressing the submit button.";
                                    PurchaseTabControl.SelectedIndex = GetIndexForTabItemByName("Project Information");
                                    ConfirmMultiShipChkbox.Focus();
                                    DelayTimer_Write(StatusTb, statusMessage, Brushes.White, Brushes.Red, 2000);
                                    PurchaseManager.Utilities.Speech.Say("Please check the box to confirm multi-ship before pressing the submit button.");
                                }
                            }
                        }
                        else
                        {
                            // Reached when at least one confirmation flag is false. The missing
                            // one is highlighted in red, and for multi-ship the Project
                            // Information tab is selected and the checkbox focused. When both
                            // flags are false, no branch matches and only the reset below runs.
                            if (colorsConfirmed & MultishipChecked)
                            {
                                string statusMessage = "It is not possible to submit a blank purchase.";
                                DelayTimer_Write(StatusTb, statusMessage, Brushes.White, Brushes.Red, 2000);
                                PurchaseManager.Utilities.Speech.Say("It is not possible to submit a blank purchase.");
                            }
                            else if (!colorsConfirmed & MultishipChecked)
                            {
                                ConfirmColorsCb.Foreground = Brushes.Red;
                                string statusMessage = "Please check the box to confirm colors before pressing the submit button.";
                                DelayTimer_Write(StatusTb, statusMessage, Brushes.White, Brushes.Red, 2000);
                                PurchaseManager.Utilities.Speech.Say("Please check the box to confirm colors.");
                            }
                            else if (colorsConfirmed && !MultishipChecked)
                            {
                                ConfirmMultiShipBorder.BorderBrush = Brushes.Red;
                                string statusMessage = "Please check the box to confirm multi-ship before pressing the submit button.";
                                PurchaseTabControl.SelectedIndex = GetIndexForTabItemByName("Project Information");
                                ConfirmMultiShipChkbox.Focus();
                                DelayTimer_Write(StatusTb, statusMessage, Brushes.White, Brushes.Red, 2000);
                                PurchaseManager.Utilities.Speech.Say("Please check the box to confirm multi-ship before pressing the submit button.");
                            }
                            StatusTb.Foreground = Brushes.Black;
                            // Nothing has been written or uploaded on this path.
                            return null;
                        }
                    }
                    else
                    {
                        // Reports missing pricing data on the status line, the console and by
                        // speech, then returns null before any processing.
                        string statusMessage = "Unable to connect to the PlayDesigner pricing database.";
                        DelayTimer_Write(StatusTb, statusMessage, Brushes.White, Brushes.Red, 2000);
                        Console.WriteLine(statusMessage);
                        PurchaseManager.Utilities.Speech.Say(statusMessage);
                        return null;
                    }
                }
            }
            catch (Exception exc)
            {
                string statusMessage = exc.Message;
                DelayTimer_Write(StatusTb, statusMessage, Brushes.White, Brushes.Red, 2000);
                Console.WriteLine(statusMessage);
                // Speech is dispatched to the UI thread, since this catch can run after an await.
                await Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    Utilities.Speech.Say("Submit Error. Your purchase was not submitted.");
                });
                // The bare throw keeps the original exception and stack for the caller.
                throw;
            }
            // Reached when the purchase is empty, when validation fails without broken links, or
            // after the error email path.
            return null;
        }
    }
}
