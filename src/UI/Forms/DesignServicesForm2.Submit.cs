/*
 * Submits a design services request from this form. It checks the contact fields and collects the
 * form data. It then writes the proposal records to the database and reads the record back to
 * confirm it was stored. After that it saves the KCD file, uploads it and any attached files to
 * SFTP folders named after the proposal number, stores a step-by-step log, composes notification
 * emails, prints a PDF, clears the form and deletes the local temp copies. SubmitLog gathers every
 * step and error message through the whole run, and TempFilesToDelete collects local copies to
 * remove at the end. The other handlers resize the window, undo maximizing, confirm closing and
 * open related windows or tools.
 */
#region "Imports"
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.IO;
using System.Net.Mail;
using System.Threading;
using System.Windows.Documents;

using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;
using PurchaseManager.UI.Helpers;

using PlayDesignerData;

using System.Xml.Linq;
using System.Runtime.InteropServices.ComTypes;
using System.Linq.Expressions;
using GraphicsHelper;
using StringHelper;
using System.Xml.Serialization;
using System.Windows.Interop;
using PurchaseManager.UI.Forms;
#endregion

namespace PurchaseManager.UI.Forms
{
    /// <summary>
    /// Interaction logic for DesignServicesForm2.xaml
    /// </summary>
    public partial class DesignServicesForm2 : Window
    {
        /// <summary>
        /// The stages run in a fixed order: contact fields, form data, layout mode, contact
        /// validation, proposal ID, user confirmation, database writes, read-back, KCD upload,
        /// attachment uploads, log, emails, PDF, clearing and temp cleanup. The awaits keep the
        /// window responsive during delays and uploads, but every step still runs on the UI thread.
        /// </summary>
        async private void SubmitBtn_Click(object sender, RoutedEventArgs e)
        {
            #region "Checking Contact Information"
            // Both values start empty, so a blank field leaves them empty and makes the later
            // contact check fail.
            string contactname = string.Empty;
            string contactemail = string.Empty;

            // A name is built only when both first and last names are non-blank. For example, if
            // the scrubbed parts are "Ann" and "Lee", contactname is "Ann Lee" (length 7).
            if (FirstNameTb.Text.Trim() != string.Empty && LastNameTb.Text.Trim() != string.Empty)
            {
                string firstnameX = ScrubString(FirstNameTb.Text.Trim());
                string lastnameX = ScrubString(LastNameTb.Text.Trim());
                contactname = $"{firstnameX} {lastnameX}";
            }
            // The email is only trimmed, not scrubbed like the name parts.
            if (EmailTb.Text.Trim() != string.Empty)
            {
                contactemail = EmailTb.Text.Trim();
            }
            #endregion
            #region "Getting Form Data"
            // A null result means validation failed, and control jumps to the validation message
            // at the end of the handler.
            DesignServicesData FormData = GetDesignServicesDataFromForm();
            #endregion

            if (FormData != null)
            {
                #region "Establishing Variables"
                // This list holds local copies made for uploading. They are deleted only after the
                // final delay, once everything else has run.
                List<string> TempFilesToDelete = new List<string>();
                string databaseError = string.Empty;
                string databaseDetailsError = string.Empty;
                string databaseAttachedFilesError = string.Empty;
                string databaseKCDError = string.Empty;
                string xdocError = string.Empty;
                // Each step appends its text here. The text is later searched for "ERROR:" to
                // decide whether to show it, and it is stored in the proposal log.
                string SubmitLog = string.Empty;
                #endregion

                #region "Checking Layout Mode"
                // Re-applies the layout for the selected service before submitting. Any index
                // other than 0, 1 or 2 leaves the layout unchanged.
                switch (DesignServicesCb.SelectedIndex)
                {
                    case 0:
                        UpdateLayoutByMode("Proposal");
                        break;
                    case 1:
                        UpdateLayoutByMode("Graphics");
                        break;
                    case 2:
                        UpdateLayoutByMode("AuditRelock");
                        break;
                }
                #endregion

                if (contactname.Trim() != string.Empty && contactname.Trim().Length > 3
                    && contactemail.Trim() != string.Empty && contactemail.Trim().Contains("@") && contactemail.Trim().Contains("."))
                {
                    #region "Generating Unique Proposal ID"
                    // The unique ID is derived from the SQL server's clock, not the local machine
                    // time.
                    DateTime ServerTime = GALMELIN_Operations.GetSQLServerTime();
                    string UniqueProposalID = StringUtilities.ReturnUniqueValue(ServerTime);
                    FormData.ProposalID = UniqueProposalID;
                    #endregion
                    #region "Setting SFTP info"
                    // The host is decrypted from the config with the config's salt. The port is
                    // fixed at 22, and these credentials are reused for every SFTP call below.
                    PlayDesignerConfig config = new PlayDesignerConfig();
                    SFTPCredentials credentials = new SFTPCredentials
                    {
                        Host = Security.Decrypt(config.SFTP_Host, config.Salt),
                        Port = 22,
                        UserName = Security.Decrypt("<ENCRYPTED_SFTP_USERNAME>", config.Salt),
                        Password = Security.Decrypt("<ENCRYPTED_SFTP_PASSWORD>", config.Salt)
                    };
                    #endregion
                    #region "Creating message boxes and Submitting to Quavivan"
                    // Built now but shown only after the log and emails are done.
                    string successmessage = $"{FormData.DesignService} Submitted to Quavivan.\nPress Ok to generate the {FormData.DesignService} PDF.";
                    string message = $"Submit {_ActiveTitle}?";
                    // Nothing is written until the user answers Yes. Answering No ends the handler
                    // with no records, uploads or log entries.
                    MessageBoxResult confirm = MessageBox.Show(message, "Submit", MessageBoxButton.YesNo, MessageBoxImage.Question);

                    if (confirm == MessageBoxResult.Yes)
                    {
                        #region "Adding Database Records"
                        // The main proposal record and its extension record are written first, in
                        // that order, before any child tables.
                        databaseError = GALMELIN_Operations.CreateProposal(FormData, _MainWindow.UserInformation.User_Name, "Proposals");
                        databaseError = GALMELIN_Operations.CreateProposalExt(FormData, "ProposalsExt");

                        // Each child table write is skipped when its list is empty. The table name
                        // comes from ProposalDataSource, and a write error is only appended to the
                        // log; it never stops the submission.
                        if (FormData.ManualStructuresList.Count > 0)
                        {
                            SubmitLog += $"Writing the Proposal Details to the table:\n{PDU.Instance.ProposalDataSource["Proposals"]["Details"]}" + $"\n\n";
                            databaseDetailsError = GALMELIN_Operations.CreateProposalDetails(FormData, PDU.Instance.ProposalDataSource["Proposals"]["Details"]);
                            if (databaseDetailsError != string.Empty)
                                SubmitLog += $"ERROR: Database error writing to the table {PDU.Instance.ProposalDataSource["Proposals"]["Details"]}:\n{databaseDetailsError}\n\n";
                        }
                        if (FormData.DesignTabDataList.Count > 0)
                        {
                            SubmitLog += $"Writing the Proposal KCD to the table:\n{PDU.Instance.ProposalDataSource["Proposals"]["KCD"]}" + $"\n\n";
                            // KCD rows go through the same CreateProposalDetails call as the
                            // manual structures; only the target table name differs.
                            databaseKCDError = GALMELIN_Operations.CreateProposalDetails(FormData, PDU.Instance.ProposalDataSource["Proposals"]["KCD"]);
                            if (databaseKCDError != string.Empty)
                                SubmitLog += $"ERROR: Database error writing to the table {PDU.Instance.ProposalDataSource["Proposals"]["KCD"]}:\n{databaseKCDError}\n\n";
                        }
                        if (FormData.AttachedFiles.Count > 0)
                        {
                            SubmitLog += $"Writing the Proposal Attachment Files to the table:\n{PDU.Instance.ProposalDataSource["Proposals"]["AttachedFiles"]}" + $"\n\n";
                            databaseAttachedFilesError = GALMELIN_Operations.CreateProposalAttachedFiles(FormData, PDU.Instance.ProposalDataSource["Proposals"]["AttachedFiles"]);
                            if (databaseAttachedFilesError != string.Empty)
                                SubmitLog += $"ERROR: Database error writing to the table {PDU.Instance.ProposalDataSource["Proposals"]["AttachedFiles"]}:\n{databaseAttachedFilesError}\n\n";
                        }
                        // Waits before reading the proposal back by ProposalNum from the Proposals
                        // table. The read-back decides whether the rest of the submission runs.
                        await Utilities.Utilities.DelayWrite(3);
                        DesignServicesData testprop = GALMELIN_Operations.GetProposalByProposalNum("Proposals", FormData.ProposalNum);
                        #endregion

                        // Files, log, emails, PDF, clearing and cleanup all depend on the
                        // read-back finding a record with a non-empty number. If it finds none,
                        // the handler ends after the database writes, with no message.
                        if (testprop != null && testprop.ProposalNum != string.Empty)
                        {
                            #region "Saving KCD File locally"
                            // A null document means KCD generation failed. The KCD upload is then
                            // skipped, but attachment uploads and the later steps still run.
                            XDocument xdocument = await SaveKCD(FormData, false, string.Empty);
                            xdocError = xdocument == null ? "Error generating KCD file" : string.Empty;
                            if (xdocError != string.Empty)
                            {
                                SubmitLog += $"ERROR: Unable to generate the KCD file from the existing DesignTabs.\n\n";
                                MessageBox.Show("Unable to generate the KCD file from the existing DesignTabs.", "KCD Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                            }
                            #endregion

                            #region "Title, Filename, and File Paths"
                            // The KCD upload needs both a generated document and at least one
                            // design tab.
                            if (xdocError == string.Empty && FormData.DesignTabDataList.Count > 0)
                            {
                                // The local name comes from the proposal number text box with a
                                // "P" prefix, so "12345" gives "P12345.kcd". The random variant
                                // appends the value GetRandomNumber returns to that same base
                                // name.
                                string KCD_Filename = $"P{ProposalNumberTb.Text.Trim()}";
                                string proposalsPath = $"{PDU.Instance.KCD_WORK_Path}PROPOSALS\\";
                                string savefilepath = proposalsPath;
                                string savefilename = $"{KCD_Filename}.kcd";
                                string randomfilename = $"{KCD_Filename}{GetRandomNumber(1e7, 99999999)}.kcd";
                                // The remote KCD tree is keyed by FormData.ProposalNum, not the
                                // text box. It holds ORIGINAL and REVISIONS subfolders under
                                // /PROPOSALS/KCD/<number>/.
                                string ProposalNumFolderPath = $"/PROPOSALS/KCD/{FormData.ProposalNum}/";


                                // The proposal folder is created before its subfolders, since they
                                // are nested inside it.
                                if (!GTPWEBSRV1.ExistsSFTPDirectory(credentials, ProposalNumFolderPath))
                                {
                                    GTPWEBSRV1.CreateSFTPDirectory(credentials, ProposalNumFolderPath, false);
                                }
                                #endregion

                                #region "Uploading KCD File to Vault Server"

                                // Any exception from directory creation or upload is caught below.
                                // It shows one generic message, and the handler goes on to the
                                // attachments.
                                try
                                {
                                    bool speechEnabled = true;
                                    #region "Uploading as <KCD_Filename>.KCD"
                                    string KCD_ORIGINAL_Path = $"{ProposalNumFolderPath}ORIGINAL/";
                                    // Each remote folder is created if missing and then checked
                                    // again. A failed second check is only logged, and the upload
                                    // is still attempted.
                                    if (!GTPWEBSRV1.ExistsSFTPDirectory(credentials, KCD_ORIGINAL_Path))
                                    {
                                        string message1 = $"Creating the remote directory:\n{KCD_ORIGINAL_Path}" + $"\n\n";
                                        SubmitLog += message1;
                                        GTPWEBSRV1.CreateSFTPDirectory(credentials, KCD_ORIGINAL_Path, false);
                                    }
                                    if (!GTPWEBSRV1.ExistsSFTPDirectory(credentials, KCD_ORIGINAL_Path))
                                    {
                                        string message1 = $"ERROR: Cannot find the remote directory:\n{KCD_ORIGINAL_Path}" + $"\n\n";
                                        SubmitLog += message1;
                                    }

                                    // REVISIONS is only created here; nothing in this handler
                                    // uploads into it.
                                    string KCD_REVISIONS_Path = $"{ProposalNumFolderPath}REVISIONS/";
                                    if (!GTPWEBSRV1.ExistsSFTPDirectory(credentials, KCD_REVISIONS_Path))
                                    {
                                        string message1 = $"Creating the remote directory:\n{KCD_REVISIONS_Path}" + $"\n\n";
                                        SubmitLog += message1;
                                        GTPWEBSRV1.CreateSFTPDirectory(credentials, KCD_REVISIONS_Path, false);
                                    }
                                    if (!GTPWEBSRV1.ExistsSFTPDirectory(credentials, KCD_REVISIONS_Path))
                                    {
                                        string message1 = $"ERROR: Cannot find the remote directory:\n{KCD_REVISIONS_Path}" + $"\n\n";
                                        SubmitLog += message1;
                                    }
                                    // The local working folder is PROPOSALS under KCD_WORK_Path. A
                                    // failure to create it is only logged, so the save below may
                                    // then throw into the outer catch.
                                    if (!Directory.Exists(savefilepath))
                                    {
                                        string message1 = $"Creating the local directory:\n{savefilepath}" + $"\n\n";
                                        SubmitLog += message1;

                                        try
                                        {
                                            Directory.CreateDirectory(savefilepath);
                                        }
                                        catch
                                        {
                                            SubmitLog += $"ERROR: Unable to create the local directory:\n{savefilepath}\n\n";
                                        }
                                    }
                                    if (_KCDCount == 1) //this is an existing file that is only loaded into the project
                                    {
                                        // This branch uploads the already loaded file rather than
                                        // the generated document. It checks _KCD_FullPath but
                                        // passes _KCD_Filename and proposalsPath as the upload
                                        // source.
                                        string localsavePath = $"{proposalsPath}{savefilename}";
                                        if (File.Exists(_KCD_FullPath))
                                        {
                                            string message1 = $"Uploading the file:\n{savefilename}\n" +
                                                $"to the path:\n{proposalsPath}" + $"\n\n";
                                            SubmitLog += message1;
                                            await GTPWEBSRV1.UploadKCDToVaultAsync(credentials, _KCD_Filename, savefilename, proposalsPath, KCD_ORIGINAL_Path);

                                            // speechEnabled is a local set to true, so the
                                            // announcement always plays after a successful upload
                                            // call.
                                            if (speechEnabled) Speech.Say("Uploading KCD file", 2);
                                        }
                                        else
                                        {
                                            string message1 = $"ERROR: Cannot find the file:\n{savefilename}\n" +
                                            $"in the path:\n{localsavePath}" + $"\n\n";
                                            SubmitLog += message1;

                                            // The error is spoken aloud with the "ERROR: " prefix
                                            // removed, regardless of speechEnabled.
                                            Speech.Say(message1.Replace("ERROR: ", ""), 2);
                                        }
                                    }
                                    else
                                    {
                                        // The generated document is saved under the random name so
                                        // it does not collide with an earlier local copy. It is
                                        // then uploaded under the plain name, so the remote file
                                        // stays P<number>.kcd.
                                        string localsavePath = savefilepath + randomfilename;
                                        xdocument.Save(localsavePath);
                                        if (File.Exists(localsavePath))
                                        {
                                            string message1 = $"Uploading the file:\n{randomfilename}\n" +
                                                $"to the path:\n{KCD_ORIGINAL_Path}{savefilename}" + $"\n\n";
                                            SubmitLog += message1;
                                            await GTPWEBSRV1.UploadKCDToVaultAsync(credentials, randomfilename, savefilename, savefilepath, KCD_ORIGINAL_Path);
                                            string message1B = $"Adding file:\n{localsavePath}\nto TempFilesToDelete List" + $"\n\n";
                                            SubmitLog += message1B;
                                            // Only the random-named local copy is queued for
                                            // deletion; the remote file stays.
                                            TempFilesToDelete.Add(localsavePath);

                                            if (speechEnabled) Speech.Say("Uploading KCD file", 2);
                                        }
                                        else
                                        {
                                            string message1 = $"ERROR: Cannot find the file:\n{randomfilename}\n" +
                                                $"in the path:\n{localsavePath}" + $"\n\n";
                                            SubmitLog += message1;

                                            Speech.Say(message1.Replace("ERROR: ", ""), 2);
                                        }
                                    }
                                    #endregion
                                }
                                catch (Exception)
                                {
                                    // Any failure in the upload block lands here. It is logged,
                                    // spoken and shown, and then the attachment step still runs.
                                    bool speechEnabled = true;
                                    string failMessage = "An unknown error has prevented the KCD file from uploading to Quavivan.";
                                    SubmitLog += failMessage + $"\n\n";
                                    if (speechEnabled) Speech.Say(failMessage, 1);
                                    MessageBox.Show(failMessage, "KCD Upload Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                                }
                                #endregion
                            }

                            #region "Uploading Attached Files to SFTP server if available"
                            // This uses the form's AttachedFiles dictionary, not
                            // FormData.AttachedFiles. It runs even if the KCD step was skipped or
                            // failed.
                            if (AttachedFiles.Count > 0)
                            {
                                bool speechEnabled = true;
                                bool debug = true;
                                if (speechEnabled && AttachedFiles.Count > 0) Speech.Say("Uploading Attached files", 2);
                                SubmitLog += $"Starting to Upload Attached files ({AttachedFiles.Count})\n";
                                SubmitLog += $"- - - - - - - - - - - - - - - - - - - - - - - - - - - - - \n\n";
                                foreach (KeyValuePair<string, FileAttachmentInfoExt> file in AttachedFiles)
                                {
                                    // The full path joins DirectoryName and Filename with a
                                    // backslash. A file missing at that path is logged and skipped
                                    // without stopping the loop.
                                    string attachmentFullPath = $"{file.Value.DirectoryName}\\{file.Value.Filename}";
                                    if (!File.Exists(attachmentFullPath))
                                    {
                                        SubmitLog += $"ERROR: Cannot find: {attachmentFullPath}\nSkipping File Attachment\n\n";
                                        continue;
                                    }
                                    string message1 = $"Initializing Upload of {file.Value.Filename}" + $"\n\n";
                                    SubmitLog += message1;
                                    if (debug) Console.WriteLine(message1);
                                    // Attachments go to a separate tree,
                                    // /PROPOSALS/<number>/ATTACHMENTS/. Folder existence is
                                    // checked per file, so the first file creates the folders and
                                    // later files find them.
                                    string ProposalNumFolderPath = $"/PROPOSALS/{FormData.ProposalNum}/";
                                    if (!GTPWEBSRV1.ExistsSFTPDirectory(credentials, ProposalNumFolderPath))
                                    {
                                        string message2 = $"Creating FTP directory {ProposalNumFolderPath}" + $"\n\n";
                                        SubmitLog += message2;
                                        if (debug) Console.WriteLine(message2);
                                        GTPWEBSRV1.CreateSFTPDirectory(credentials, ProposalNumFolderPath, false);
                                    }
                                    if (!GTPWEBSRV1.ExistsSFTPDirectory(credentials, ProposalNumFolderPath))
                                    {
                                        SubmitLog += $"ERROR: Proposal Folder {ProposalNumFolderPath} not found on FTP" + $"\n\n";
                                    }
                                    string Attachment_Path = $"{ProposalNumFolderPath}ATTACHMENTS/";
                                    if (!GTPWEBSRV1.ExistsSFTPDirectory(credentials, Attachment_Path))
                                    {
                                        string message3 = $"Creating FTP directory {Attachment_Path}" + $"\n\n";
                                        SubmitLog += message3;
                                        if (debug) Console.WriteLine(message3);
                                        GTPWEBSRV1.CreateSFTPDirectory(credentials, Attachment_Path, false);
                                    }
                                    if (!GTPWEBSRV1.ExistsSFTPDirectory(credentials, Attachment_Path))
                                    {
                                        SubmitLog += $"ERROR: Attachments Folder {Attachment_Path} not found on FTP" + $"\n\n";
                                    }
                                    string proposalsPath = $"{PDU.Instance.KCD_WORK_Path}PROPOSALS\\";
                                    // Each attachment gets its own random number, and the short
                                    // delay runs once per file before copying.
                                    string randomNum = GetRandomNumber(1e7, 99999999).ToString();
                                    await Utilities.Utilities.DelayWrite(1);
                                    FileInfo fi = new FileInfo(attachmentFullPath);
                                    // Spaces are removed from the name. The code then cuts
                                    // extension-length-plus-one characters off the end and appends
                                    // the random number and the original extension to form the
                                    // copy's name.
                                    string updatedFilename = file.Value.Filename.Replace(" ", "");
                                    int extLength = fi.Extension.Length;
                                    int fvLength = updatedFilename.Length;
                                    string FilenameNum = updatedFilename.Substring(0, fvLength - (extLength + 1)) + randomNum + $"{fi.Extension}";
                                    string copylocation = proposalsPath + FilenameNum;
                                    // The local copy in the working folder is the file that gets
                                    // uploaded, so the original attachment is never touched.
                                    if (File.Exists(attachmentFullPath))  //createa a copy of the original in the (_work proposals path
                                    {
                                        if (!File.Exists(copylocation))
                                        {
                                            string message5 = $"Copying file:\n{attachmentFullPath}\nto the copy path:\n{copylocation}" + $"\n\n";
                                            SubmitLog += message5;
                                            if (debug) Console.WriteLine(message5);
                                            try
                                            {
                                                // CreateDirectory does nothing when the folder
                                                // already exists. A failed copy is only logged, yet
                                                // the path is still queued for deletion.
                                                Directory.CreateDirectory(proposalsPath);
                                                File.Copy(attachmentFullPath, copylocation);
                                            }
                                            catch
                                            {
                                                SubmitLog += $"ERROR: Unable to copy the file:\n{attachmentFullPath}to the path:{copylocation}\n\n";
                                            }
                                            string message6 = $"Adding file:\n{copylocation}\nto TempFilesToDelete List" + $"\n\n";
                                            SubmitLog += message6;
                                            TempFilesToDelete.Add(copylocation);
                                        }
                                        else
                                        {
                                            try
                                            {
                                                // A leftover file with the same generated name is
                                                // deleted and replaced, so the upload sends the
                                                // current attachment. Each step's failure is logged
                                                // separately.
                                                File.Delete(copylocation);
                                                SubmitLog += $"Deleted the file:\n{copylocation}\n\n";
                                            }
                                            catch
                                            {
                                                SubmitLog += $"ERROR: Unable to delete the duplicate file:\n{copylocation}\n\n";
                                            }
                                            try
                                            {
                                                File.Copy(attachmentFullPath, copylocation);
                                                SubmitLog += $"Copied the file:\n{attachmentFullPath}to the path:{copylocation}\n\n";
                                            }
                                            catch
                                            {
                                                SubmitLog += $"ERROR: Unable to copy the file:\n{attachmentFullPath}to the path:{copylocation}\n\n";
                                            }
                                            TempFilesToDelete.Add(copylocation);
                                        }
                                    }

                                    // Uploads only a copy that exists and is non-empty. This call
                                    // is synchronous, and the remote name is the original
                                    // filename, spaces included.
                                    if (File.Exists(copylocation) && new System.IO.FileInfo(copylocation).Length > 0)
                                    {
                                        string message7 = $"Uploading the file:\n{file.Value.Filename}\nto path:\n{Attachment_Path}" + $"\n\n";
                                        SubmitLog += message7;
                                        GTPWEBSRV1.UploadKCDToVault(credentials, FilenameNum, file.Value.Filename, proposalsPath, Attachment_Path);
                                    }
                                    else if (File.Exists(copylocation) && new System.IO.FileInfo(copylocation).Length == 0)
                                    {
                                        SubmitLog += $"ERROR: Source Location found but the file is empty" + $"\n\n";
                                    }
                                    else if (!File.Exists(copylocation))
                                    {
                                        SubmitLog += $"ERROR: Source Location not found: {copylocation}" + $"\n\n";
                                    }
                                    // The check scans the whole accumulated log. Once any error is
                                    // recorded, the full log is shown again after every later
                                    // file.
                                    if (SubmitLog.ToUpper().Contains("ERROR:"))
                                        MessageBox.Show(SubmitLog, "File Upload Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                                }
                            }
                            #endregion

                            #region "Writing to log and sending notification emails"
                            // The log is stored under "Proposals.Log" for this proposal number,
                            // after all file steps, so it includes any upload errors.
                            GALMELIN_Operations.UpdateDesignServicesLog("Proposals.Log", FormData.ProposalNum, SubmitLog);

                            #region "SendNotificationEmail"
                            // Both emails are sent by default. Only for the developer user does a
                            // checked TestSwitch turn both off.
                            bool SendNotificationEmail = true;
                            bool SendTrelloEmail = true;
                            if (_MainWindow.UserInformation.User_Name == PDU.Instance.DevUser)
                            {
                                if (TestSwitch.IsChecked == true)
                                {
                                    SendNotificationEmail = false;
                                    SendTrelloEmail = false;
                                }
                                else
                                {
                                    SendNotificationEmail = true;
                                    SendTrelloEmail = true;
                                }
                            }


                            if (SendNotificationEmail)
                            {
                                // The contact from the form fields becomes the only recipient.
                                EmailData emaildata = new EmailData
                                {
                                    ToList = new List<ValueTuple<string, string>> { (contactname, contactemail) },
                                };
                                // Index 1 gets the graphics subject; every other index keeps the
                                // proposal subject.
                                emaildata.Subject = "Proposal Request Sent";
                                if (DesignServicesCb.SelectedIndex == 1)
                                    emaildata.Subject = "Graphics Request Sent";
                                EmailComposer emc = new EmailComposer(_MainWindow, FormData, emaildata, string.Empty);
                                // The composer is built for every user, but it is shown only when
                                // UserClass matches QUAVIVAN in any letter case.
                                if (_MainWindow.UserInformation.UserClass.ToUpper() == "QUAVIVAN")
                                    emc.ShowDialog();
                            }
                            #endregion

                            #region "SendTrelloEmail"
                            // Indexes 0 and 2 go to the design board and CC the design department;
                            // any other index goes to the graphics board and CCs the graphics
                            // department.
                            if (SendTrelloEmail)
                            {
                                string DesignName = "Trello Design Board";
                                string DesignTrelloEmail = "design-board@boards.example";
                                string GraphicsName = "Trello Graphics Board";
                                string GraphicsTrelloEmail = "graphics-board@boards.example";

                                EmailData emaildata = new EmailData();
                                if (DesignServicesCb.SelectedIndex == 0 || DesignServicesCb.SelectedIndex == 2)
                                {
                                    emaildata.Subject = "Trello > Design Department";
                                    emaildata.ToList = new List<ValueTuple<string, string>> { (DesignName, DesignTrelloEmail) };
                                    emaildata.CCList = new List<ValueTuple<string, string>> { ("Design Department", "Design@quavivansystems.example") };
                                }
                                else
                                {
                                    emaildata.Subject = "Trello > Graphics Department";
                                    emaildata.ToList = new List<ValueTuple<string, string>> { (GraphicsName, GraphicsTrelloEmail) };
                                    emaildata.CCList = new List<ValueTuple<string, string>> { ("Graphics Department", "Graphics@quavivansystems.example") };
                                }
                                EmailComposer emc = new EmailComposer(_MainWindow, FormData, emaildata, string.Empty);
                                // The composer is constructed for every user but shown only for
                                // the same user class as the notification email above.
                                if (_MainWindow.UserInformation.UserClass.ToUpper() == "QUAVIVAN")
                                    emc.ShowDialog();
                            }
                            #endregion

                            #endregion

                            #region "Notifications"
                            // The success message comes after the emails. The PDF is then printed
                            // by calling the menu handler with a new MenuItem tagged "Print KCD to
                            // PDF" and null event args, before the form is cleared.
                            MessageBox.Show(successmessage, "Submittal Successful", MessageBoxButton.OK);
                            #region "KCD PDF"
                            MenuItem_Click(new MenuItem { Tag = "Print KCD to PDF" }, null);
                            #endregion
                            ClearDesignServices();
                            #endregion
                            #region "Deleting Temp Files"
                            // The delay runs before deleting the temp copies. Any copy that can't
                            // be deleted stays on disk.
                            await Utilities.Utilities.DelayWrite(3);
                            DeleteFilesFromList(TempFilesToDelete);
                            #endregion
                        }
                    }
                    #endregion
                }
                else
                {
                    #region "Logging Invalid Contact"
                    // Invalid contact path: builds a minimal record from the server time and form
                    // fields. No proposal records, uploads or user emails are created.
                    DateTime timestamp = GALMELIN_Operations.GetSQLServerTime();
                    DesignServicesData sa = new DesignServicesData();
                    {
                        // Date and time parts are not zero-padded; for example, minute 5 prints as
                        // "5". The full TimeOfDay is appended in parentheses.
                        sa.Date = $"{timestamp.Month}/{timestamp.Day}/{timestamp.Year}";
                        sa.Time = $"{timestamp.Hour}:{timestamp.Minute}:{timestamp.Second} ({timestamp.TimeOfDay})";
                        // When the proposal number box is blank, a new number is generated so the
                        // log entry still has a key.
                        sa.ProposalNum = ProposalNumberTb.Text.Trim() != string.Empty ?
                            ProposalNumberTb.Text.Trim() : $"{Utilities.Utilities.GenerateProposalNumber(1e+07, 99999999)}";
                        sa.DesignService = _ActiveTitle;
                        sa.UserName = _MainWindow.UserInformation.User_Name;
                        sa.ProjectName = ProjectNameTb.Text;
                        sa.ProjectNumber = ProjectNumberTb.Text;
                    }
                    FormData = sa;
                    DateTime ServerTime = GALMELIN_Operations.GetSQLServerTime();
                    string UniqueProposalID = StringUtilities.ReturnUniqueValue(ServerTime);
                    FormData.ProposalID = UniqueProposalID;
                    // sendErrorReport is always true. In this branch SubmitLog is still empty, so
                    // the report text is just the failure header line.
                    bool sendErrorReport = true;
                    if (sendErrorReport)
                    {
                        EmailData devemaildata = new EmailData();
                        {
                            devemaildata.Subject = "Design Services Error Report";
                            devemaildata.ToList = new List<ValueTuple<string, string>> { ("Software Developer", "developer@quavivansystems.example") };
                            devemaildata.CCList = new List<ValueTuple<string, string>> { ("Design Department", "Design@quavivansystems.example") };
                        }
                        SubmitLog = $"**** Submit Failure due to contact name and email issues ****" + $"\n\n" + SubmitLog;
                        EmailComposer emc = new EmailComposer(_MainWindow, FormData, devemaildata, SubmitLog);
                        // The error report composer is built for everyone but shown only to the
                        // developer user.
                        if (_MainWindow.UserInformation.User_Name == PDU.Instance.DevUser)
                            emc.ShowDialog();
                    }
                    // The failed attempt is logged under the number chosen above, whether or not
                    // the report was shown.
                    GALMELIN_Operations.UpdateDesignServicesLog("Proposals.Log", FormData.ProposalNum, SubmitLog);

                    #endregion
                }
            }
            else
            {
                #region "Data Validation Issues"
                // Reached when GetDesignServicesDataFromForm returned null, so nothing is written,
                // uploaded or logged.
                MessageBox.Show($"Error Submitting Proposal. Please fill out or correct\nthe red highlighted items and submit again.", "Validation failed", MessageBoxButton.OK, MessageBoxImage.Hand);
                #endregion
            }
        }
        /// <summary>
        /// Deletes each listed file that exists. A single failed delete is written to the console
        /// and the loop continues, and the outer catch swallows anything else.
        /// </summary>
        private void DeleteFilesFromList(List<string> TempFilesToDelete)
        {
            #region "Deleting Files in TempList"
            try
            {
                foreach (string file in TempFilesToDelete)
                {
                    if (File.Exists(file))
                    {
                        try
                        {
                            File.Delete(file);
                        }
                        catch (Exception ee) { Console.WriteLine(ee.Message); }
                    }
                }
            }
            catch { }
            #endregion
        }
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Subtracts the row heights (MenuRow twice) and 97 from the window Height. With Height
            // 900, MenuRow 30, ButtonRow 40, ControlRow 50, NotesRow 100 and BottomRow 40, the
            // scroller gets 900-30-40-50-100-40-30-97 = 513.
            ProjectInfoScroller.Height = this.Height - MenuRow.Height.Value - ButtonRow.Height.Value - ControlRow.Height.Value - NotesRow.Height.Value - BottomRow.Height.Value - MenuRow.Height.Value - 97;
            // ActualWidth and ActualHeight are rounded to whole pixels, so the title reads like
            // "Name (1024 x 768)".
            double newWidth = Math.Round(this.ActualWidth, 0);
            double newHeight = Math.Round(this.ActualHeight, 0);
            // The attachment stack height follows the rounded actual height minus 335.
            StretchAttStack.Height = newHeight - 335;
            this.Title = $"{_ActiveTitle} ({newWidth} x {newHeight})";
        }
        private void Window_StateChanged(object sender, EventArgs e)
        {
            // Any switch to maximized is undone at once, so the window can't stay maximized.
            if (this.WindowState == WindowState.Maximized)
                this.WindowState = WindowState.Normal;
        }
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            #region "Closing Routines"
            string confirmQuery = $"Are you sure you want to exit?";
            #region "Permit Access"
            // In preview mode the window closes with no prompt and no access check.
            if (!_PreviewMode)
            {
                // Answering No cancels the close; answering Yes lets it proceed.
                MessageBoxResult result = MessageBox.Show(confirmQuery, "Exit", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    // Users without purchase-manager access (a non-Quavivan user whose PM isn't
                    // "1", or a Quavivan user whose PurchaseManager permission isn't 1) end the
                    // whole process on exit. Everyone else closes only this window.
                    if ((_MainWindow.UserInformation.UserClass != "Quavivan" && _MainWindow.UserInformation.PM != "1") ||
                        (_MainWindow.UserInformation.UserClass == "Quavivan" && _MainWindow.UserPermissions.PurchaseManager != 1))
                    {
                        KillApp();
                    }
                }
                else
                    e.Cancel = true;
            }
            #endregion
            #endregion
        }
        /// <summary>
        /// Ends the whole process rather than only this window, so every other open window goes
        /// with it.
        /// </summary>
        public void KillApp()
        {
            System.Diagnostics.Process proc = System.Diagnostics.Process.GetCurrentProcess();
            proc.Kill();
            System.GC.Collect();
            Application.Current.Shutdown();
        }
        private void PartsRequestBtn_Click(object sender, RoutedEventArgs e)
        {
            #region "Set Main Window"
            // The wait overlay is shown first. The window is then created through
            // Dispatcher.Invoke at ContextIdle priority, which lets higher-priority work such as
            // rendering run first so the overlay can appear.
            WaitBorder.Visibility = Visibility.Visible;
            System.Threading.Thread.Sleep(15);
            this.Dispatcher.Invoke(new Action(() =>
            {
                PartsQuoteRequest wnd = new PartsQuoteRequest(_MainWindow);
                WaitBorder.Visibility = Visibility.Hidden;
                wnd.Show();
            }), System.Windows.Threading.DispatcherPriority.ContextIdle);
            #endregion
        }
        private void DistributorDataViewer_Click(object sender, RoutedEventArgs e)
        {
            // Opens modally, passing the current user's company name.
            DistributorDataViewer wnd = new DistributorDataViewer(_MainWindow, _MainWindow.UserInformation.Company_Name);
            wnd.ShowDialog();
        }
        private void FreightRequestDashboardBtn_Click(object sender, RoutedEventArgs e)
        {
            WaitBorder.Visibility = Visibility.Visible;
            System.Threading.Thread.Sleep(15);
            this.Dispatcher.Invoke(new Action(() =>
            {
                // Main window data is refreshed before the freight window is created, all behind
                // the same wait overlay.
                _MainWindow.GetData(true, false, true);
                FreightQuoteWindow FRW = new FreightQuoteWindow(_MainWindow);
                WaitBorder.Visibility = Visibility.Hidden;
                FRW.Show();
            }), System.Windows.Threading.DispatcherPriority.ContextIdle);
        }

        private void BugReportCommand_Click(object sender, RoutedEventArgs e)
        {
            // Runs the feedback tool from BinariesPath with the argument "Design_Services". A
            // missing executable shows a message instead.
            string filename = $"{PDU.Instance.BinariesPath}PCFeedback.exe";
            if (File.Exists(filename))
                Utilities.Utilities.Run(filename, false, false, "Design_Services");
            else
                MessageBox.Show("Cannot find the [User Feedback / Report Bug] application in your PlayDesigner folder. Please contact the Quavivan Software Development Department to resolve this issue.");
        }

        private void FlyThruHelpBtn_Click(object sender, RoutedEventArgs e)
        {
            string message = $"Fly-through: A short rendered video of the project based\n" +
                $"on what was created for the poster renders. Usually 1-2\n" +
                $"minutes depending on amount of equipment.";
            // Shows the fly-through explanation in a modal scrolling message box.
            ScrollerMsgBox wnd = new ScrollerMsgBox("Fly-Through", message, "Arial", Brushes.White, 480, 200);
            wnd.ShowDialog();
        }
    }
}
