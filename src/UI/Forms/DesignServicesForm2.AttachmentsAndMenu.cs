/*
 * Handles the attachment list, the main menu and the bid-submission calendar of the design
 * services window. Attachment buttons carry a two-item Tag list: the first item is a local
 * FileInfo or a stored FileAttachmentInfoExt, and the second is the ListViewItem row it belongs
 * to. Save and preview fetch stored attachments over SFTP into PDU.Instance.KCD_WORK_Path before
 * using them. Delete keeps AttachmentListView, AttachedFiles and _TotalAttachmentSize in step. The
 * menu handler dispatches on the MenuItem Tag string to load, open, save, mode, test-data and help
 * actions, and it shares _DesignServicesData and LoadingPR with the population code.
 */
namespace PurchaseManager.UI.Forms
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Xml.Linq;
    using DataStructures;
    using Microsoft.Win32;
    using UI.Helpers;
    using Utilities;

    /// <summary>Interaction logic for DesignServicesForm2.xaml</summary>
    public partial class DesignServicesForm2 : Window
    {
        /// <summary>
        /// Copies an attachment to a place the user picks. A local FileInfo is copied straight from
        /// its own path. A stored FileAttachmentInfoExt is first downloaded into the work folder
        /// and then copied from there. The button Tag must be a list of at least two items; the
        /// first item picks the branch and the second is the list row, and a shorter list makes the
        /// indexing throw.
        /// </summary>
        private void SaveAttachmentBtn_Click(object sender, RoutedEventArgs e)
        {
            // The SFTP credentials are decrypted with the same salt on every click, before the
            // sender is inspected, so the local-file branch builds them too. Port 22 is the
            // standard SSH/SFTP port.
            string host = "MB/cdhtu4ZmdUf7TDBcRV2LEu7l9IzoPGyJLylkBDy4=";
            SFTPCredentials sftp_creds = new SFTPCredentials
            {
                Host = Security.Decrypt(host, GALMELIN_Quavivan.Salt),
                Port = 22,
                UserName = Security.Decrypt("l9m78wFy3SKAQGn1f/dDWqLVBGAgbdFpI82wmbsIHa4=", GALMELIN_Quavivan.Salt),
                Password = Security.Decrypt("SVu6iEHVgWWL6sq+l2qqbI==", GALMELIN_Quavivan.Salt)
            };

            var Sender = sender as Button;

            if (Sender is Button)
            {
                Sender = sender as Button;
                if (Sender.Tag is List<object>)
                {
                    List<object> tag = Sender.Tag as List<object>;
                    // Only one of fi and fa can be set, because the same first item is tested
                    // against both types; anything else leaves both null, and then neither branch
                    // runs.
                    FileInfo fi = tag[0] is FileInfo ? tag[0] as FileInfo : null;
                    FileAttachmentInfoExt fa = tag[0] is FileAttachmentInfoExt ? tag[0] as FileAttachmentInfoExt : null;
                    ListViewItem lvi = tag[1] is ListViewItem ? tag[1] as ListViewItem : null;
                    if (lvi != null && fi != null)
                    {
                        // The result starts as false, so nothing is copied unless the dialog
                        // reports true.
                        bool? result = false;
                        // An empty FullName skips the dialog entirely.
                        if (fi.FullName != string.Empty)
                        {
                            // The dialog is prefilled with the bare file name only, so the user
                            // chooses the folder. RestoreDirectory puts the process's current
                            // directory back after the dialog closes.
                            SaveFileDialog dialog = new SaveFileDialog()
                            {
                                RestoreDirectory = true,
                                FileName = fi.Name
                            };

                            // This starting value is replaced by the full path the dialog returns
                            // before it is used.
                            string filename = fi.Name;

                            try
                            {
                                // If the dialog throws, the catch shows it again with a blank
                                // name, and that second result is used.
                                result = dialog.ShowDialog();
                            }
                            catch
                            {
                                dialog.FileName = string.Empty;
                                result = dialog.ShowDialog();
                            }

                            // ShowDialog returns a nullable bool: only true continues, while false
                            // or null (cancelled) leaves the file untouched.
                            if (result == true)
                            {
                                filename = dialog.FileName;

                                try
                                {
                                    // The source is the locally picked file itself, fi.FullName.
                                    string filepath = fi.FullName;
                                    // An existing destination is overwritten once the dialog has
                                    // confirmed it, and copy failures are swallowed.
                                    if (filename != string.Empty && File.Exists(filepath)) { File.Copy(filepath, filename, true); }
                                }
                                catch { }
                            }
                        }
                    }
                    else if (lvi != null && fi == null && fa != null)
                    {
                        // The name and purchase id are read from the row's Tag, not from fa, so
                        // the row must hold a FileAttachmentInfoExt for the same attachment;
                        // otherwise the cast gives null and the property access throws.
                        string file = (lvi.Tag as FileAttachmentInfoExt).Filename;
                        // This builds the remote folder from the purchase id. For PurchaseID 4521
                        // it gives \PROPOSALS\4521\ATTACHMENTS\.
                        string sftp_dir = string.Format("\\PROPOSALS\\{0}\\ATTACHMENTS\\", (lvi.Tag as FileAttachmentInfoExt).PurchaseID);

                        // When the remote file is absent, the click ends silently with no message.
                        if (GTPWEBSRV1.ExistsSFTPFile(sftp_creds, file, sftp_dir))
                        {
                            // The local path is formed by plain concatenation of the work folder
                            // and the name. KCD_WORK_Path must therefore end with a separator for
                            // this check and the copy below to find the download.
                            GTPWEBSRV1.SFTPDownloadFile(sftp_creds, file, sftp_dir, PDU.Instance.KCD_WORK_Path);

                            // The dialog opens only if the download actually produced a file in
                            // the work folder.
                            if (File.Exists(PDU.Instance.KCD_WORK_Path + file))
                            {
                                bool? result = false;
                                if (file != string.Empty)
                                {
                                    SaveFileDialog dialog = new SaveFileDialog()
                                    {
                                        RestoreDirectory = true,
                                        FileName = file
                                    };

                                    try
                                    {
                                        result = dialog.ShowDialog();
                                    }
                                    catch
                                    {
                                        dialog.FileName = string.Empty;
                                        result = dialog.ShowDialog();
                                    }

                                    if (result == true)
                                    {
                                        file = dialog.FileName;

                                        try
                                        {
                                            // The copy source is the downloaded file in the work
                                            // folder, rebuilt from the row's Tag name.
                                            string filepath = PDU.Instance.KCD_WORK_Path + (lvi.Tag as FileAttachmentInfoExt).Filename;
                                            // As in the local branch, an existing target confirmed
                                            // in the dialog is overwritten, and errors are swallowed.
                                            if (file != string.Empty && File.Exists(filepath)) { File.Copy(filepath, file, true); }
                                        }
                                        catch { }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes an attachment from the form without touching any file on disk or on the server.
        /// It uses the same two-item Tag list as the save button: it removes the row, drops the
        /// path from AttachedFiles and lowers the running total by the file's size.
        /// </summary>
        private void DeleteAttachmentBtn_Click(object sender, RoutedEventArgs e)
        {
            var Sender = sender as Button;

            if (Sender is Button)
            {
                Sender = sender as Button;
                if (Sender.Tag is List<object>)
                {
                    List<object> tag = Sender.Tag as List<object>;
                    FileInfo fi = tag[0] is FileInfo ? tag[0] as FileInfo : null;
                    FileAttachmentInfoExt fa = tag[0] is FileAttachmentInfoExt ? tag[0] as FileAttachmentInfoExt : null;
                    ListViewItem lvi = tag[1] is ListViewItem ? tag[1] as ListViewItem : null;
                    if (lvi != null && fi != null)
                    {
                        // For a local file the size comes from FileInfo.Length, which is the
                        // file's current length on disk.
                        AttachmentListView.Items.Remove(lvi);
                        AttachedFiles.Remove(fi.FullName);
                        _TotalAttachmentSize -= fi.Length;
                    }
                    else if (lvi != null && fi == null && fa != null)
                    {
                        // For a stored attachment the path key is fa.FullPath, so it must match
                        // the key under which the attachment was added to AttachedFiles.
                        AttachmentListView.Items.Remove(lvi);
                        AttachedFiles.Remove(fa.FullPath);
                        double size;
                        // FileSize is held as text. When it does not parse, size stays 0 and the
                        // total is left as it was; for example, a FileSize of "2048" subtracts
                        // 2048.
                        double.TryParse(fa.FileSize, out size);
                        _TotalAttachmentSize -= size;
                    }
                }

                // This sits outside the Tag check, so the size display refreshes on every click
                // from a Button, even when nothing was removed.
                UpdateTotalAttachmentSizeTb(_TotalAttachmentSize);
            }
        }

        /// <summary>
        /// Opens the selected attachment. PNG and JPG files are shown in a raster viewer, and every
        /// other type is passed to Utilities.Run. A stored attachment is first looked for at
        /// DirectoryName\Filename; if it is missing or empty, it is downloaded to the work folder.
        /// The attachment's DirectoryName and Filename are then rewritten to point at that copy, so
        /// the next selection opens it locally. The selection is reset at the end, which lets the
        /// same row be picked again.
        /// </summary>
        private void AttachmentListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string host = "MB/cdhtu4ZmdUf7TDBcRV2LEu7l9IzoPGyJLylkBDy4=";
            SFTPCredentials sftp_creds = new SFTPCredentials
            {
                Host = Security.Decrypt(host, GALMELIN_Quavivan.Salt),
                Port = 22,
                UserName = Security.Decrypt("l9m78wFy3SKAQGn1f/dDWqLVBGAgbdFpI82wmbsIHa4=", GALMELIN_Quavivan.Salt),
                Password = Security.Decrypt("SVu6iEHVgWWL6sq+l2qqbI==", GALMELIN_Quavivan.Salt)
            };

            if (sender is ListView)
            {
                var Sender = sender as ListView;
                // Setting SelectedIndex to -1 at the end raises SelectionChanged again. This check
                // makes that second call do nothing.
                if (Sender.SelectedIndex >= 0)
                {
                    // Rows are expected to be ListViewItem objects whose Tag is either a
                    // FileAttachmentInfoExt or a FileInfo. Any other Tag only clears the
                    // selection.
                    var lvi = Sender.Items[Sender.SelectedIndex] as ListViewItem;
                    if (lvi.Tag is FileAttachmentInfoExt)
                    {
                        FileAttachmentInfoExt attachment = lvi.Tag as FileAttachmentInfoExt;
                        // The type is taken from the last four characters. For example, "site.png"
                        // gives ".png", which uppercases to ".PNG". A ".jpeg" name gives "jpeg"
                        // and goes to Run, and a name shorter than four characters makes Substring
                        // throw.
                        string fileType = attachment.Filename.Substring(attachment.Filename.Length - 4, 4);
                        string file = $"{attachment.DirectoryName}\\{attachment.Filename}";
                        string sftp_dir = string.Format("\\PROPOSALS\\{0}\\ATTACHMENTS\\", attachment.PurchaseID);

                        // Building a FileInfo for a path that does not exist does not throw;
                        // Exists is simply false, which sends control to the download branch.
                        FileInfo fi = new FileInfo(file);
                        // A zero-length local file is treated like a missing one and triggers a
                        // download.
                        if (File.Exists(file) && fi != null && fi.Exists && fi.Length > 0)
                        {
                            switch (fileType.ToUpper())
                            {
                                case ".PNG":
                                case ".JPG":
                                    // The image is loaded from an absolute file Uri, and a clone
                                    // is handed to the Image control shown modally by the viewer.
                                    BitmapImage img_pp1 = new BitmapImage(new Uri(file, UriKind.Absolute));
                                    BitmapImage image_pp1 = img_pp1.Clone();
                                    Image control_pp1 = new Image();
                                    control_pp1.Source = image_pp1;

                                    Helpers.ComponentRasterViewer viewer_pp1 = new Helpers.ComponentRasterViewer(control_pp1, fi.Name);
                                    viewer_pp1.ShowDialog();
                                    break;
                                default:
                                    PurchaseManager.Utilities.Utilities.Run(file, false, false, "");
                                    break;
                            }
                        }
                        else
                        {
                            // Only the name part of the local path is used to look the file up in
                            // the purchase's remote folder.
                            string attachment_file = fi.Name;

                            // The "Unable to locate" message belongs to this remote-existence
                            // check. It shows only when the file is on neither the local path nor
                            // the server, and it names the original local path.
                            if (GTPWEBSRV1.ExistsSFTPFile(sftp_creds, attachment_file, sftp_dir))
                            {
                                GTPWEBSRV1.SFTPDownloadFile(sftp_creds, attachment_file, sftp_dir, PDU.Instance.KCD_WORK_Path);

                                // As with saving, the downloaded path is the work folder joined to
                                // the bare name with no separator added.
                                if (File.Exists(PDU.Instance.KCD_WORK_Path + attachment_file))
                                {
                                    if (attachment_file != string.Empty)
                                    {
                                        file = PDU.Instance.KCD_WORK_Path + attachment_file;
                                        fi = new FileInfo(file);

                                        if (File.Exists(file) && fi != null && fi.Exists && fi.Length > 0)
                                        {
                                            // The record is repointed at the downloaded copy only
                                            // after that copy is confirmed non-empty, so a failed
                                            // download leaves it unchanged.
                                            attachment.Filename = attachment_file;
                                            attachment.DirectoryName = PDU.Instance.KCD_WORK_Path;

                                            switch (fileType.ToUpper())
                                            {
                                                case ".PNG":
                                                case ".JPG":
                                                    BitmapImage img_p1 = new BitmapImage(new Uri(file, UriKind.Absolute));
                                                    BitmapImage image_p1 = img_p1.Clone();
                                                    Image control_p1 = new Image();
                                                    control_p1.Source = image_p1;

                                                    Helpers.ComponentRasterViewer viewer_p1 = new Helpers.ComponentRasterViewer(control_p1, fi.Name);
                                                    viewer_p1.ShowDialog();
                                                    break;
                                                default:
                                                    PurchaseManager.Utilities.Utilities.Run(file, false, false, "");
                                                    break;
                                            }
                                        }
                                    }
                                }
                                else MessageBox.Show($"Unable to locate the file:\n{file}", "File Not Found");
                            }
                        }
                    }
                    else if (lvi.Tag is FileInfo)
                    {
                        // A FileInfo row is a file picked from the local disk, so there is no
                        // remote fallback. A missing or empty file only shows a message.
                        FileInfo fi = lvi.Tag as FileInfo;
                        string fileType = fi.Name.Substring(fi.Name.Length - 4, 4);

                        if (File.Exists(fi.FullName) && fi != null && fi.Exists && fi.Length > 0)
                        {
                            switch (fileType.ToUpper())
                            {
                                case ".PNG":
                                case ".JPG":
                                    BitmapImage img_p1 = new BitmapImage(new Uri(fi.FullName, UriKind.Absolute));
                                    BitmapImage image_p1 = img_p1.Clone();
                                    Image control_p1 = new Image();
                                    control_p1.Source = image_p1;

                                    Helpers.ComponentRasterViewer viewer_p1 = new Helpers.ComponentRasterViewer(control_p1, fi.Name);
                                    viewer_p1.ShowDialog();
                                    break;
                                default:
                                    PurchaseManager.Utilities.Utilities.Run(fi.FullName, false, false, "");
                                    break;
                            }
                        }
                        else MessageBox.Show($"Unable to locate the file:\n{fi.FullName}", "File Not Found");
                    }

                    // Clearing the selection re-enters this handler, which then returns at the
                    // index check.
                    Sender.SelectedIndex = -1;
                }
            }
        }

        /// <summary>
        /// Dispatches menu commands by the MenuItem Tag text. A null Tag becomes an empty string,
        /// which matches no case. The handler is async because both KCD save paths await SaveKCD;
        /// control returns to the UI while that runs, and the save message boxes appear only after
        /// it completes.
        /// </summary>
        private async void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            var Sender = sender as MenuItem;

            if (Sender is MenuItem)
            {
                Sender = sender as MenuItem;
                string tag = Sender.Tag != null ? Sender.Tag.ToString() : string.Empty;

                switch (tag)
                {
                    case "New":
                        string message = string.Format("Are you sure you want to start a new request, clearing all data?");
                        // The form is cleared only when the user answers Yes; No leaves all data
                        // in place.
                        MessageBoxResult confirm = MessageBox.Show(message, "New", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (confirm == MessageBoxResult.Yes)
                        {
                            ClearDesignServices();
                        }

                        break;
                    case "Load Proposal":
                        // "Load Proposal" reads from the "Proposals" source, while "Open Proposal"
                        // below reads "Proposals.Saved", the table that "Save Proposal" writes to.
                        ProposalsDashboard prw = new ProposalsDashboard(_MainWindow, "Proposals", true, true);
                        prw.ShowDialog();

                        // OpenPR is checked after the modal dashboard closes; when it is false,
                        // the current form is kept.
                        if (prw.OpenPR)
                        {
                            // LoadingPR is true only while PopulateDesignServicesData runs, and
                            // Graphics is forced off on the selected proposal before it populates
                            // the form.
                            LoadingPR = true;
                            _DesignServicesData = prw.SelectedProposal;
                            _DesignServicesData.Graphics = false;
                            PopulateDesignServicesData(_DesignServicesData, false);
                            LoadingPR = false;
                        }

                        break;
                    case "Open Proposal":
                        ProposalsDashboard provOpenShared = new ProposalsDashboard(_MainWindow, "Proposals.Saved", true, true);
                        provOpenShared.ShowDialog();

                        if (provOpenShared.OpenPR)
                        {
                            LoadingPR = true;
                            _DesignServicesData = provOpenShared.SelectedProposal;
                            _DesignServicesData.Graphics = false;
                            PopulateDesignServicesData(_DesignServicesData, false);
                            LoadingPR = false;

                            bool readkcd = false;
                            if (readkcd)
                            {
                                string proposalsPath = $"{PDU.Instance.KCD_WORK_Path}PROPOSALS\\";
                                string openpath = $"{proposalsPath}{_DesignServicesData.ProposalNum}.kcd";
                                if (File.Exists(openpath))
                                {
                                    FileInfo fi = new FileInfo(openpath);
                                    if (fi.Name.ToUpper().Contains(".KCD"))
                                    {
                                        bool success = ReadKCDFile(fi.FullName, true);
                                        if (success)
                                        {
                                            AdjustMinHeightForKCD();
                                            ToggleSaveDesignTabsBtn(true);

                                            List<string> FilesToRemove = new List<string>();
                                            if (_FilesToDelete.Count > 0)
                                            {
                                                foreach (string filename in _FilesToDelete)
                                                {
                                                    if (File.Exists(filename))
                                                    {
                                                        try
                                                        {
                                                            File.Delete(filename);
                                                        }
                                                        catch { }

                                                        FilesToRemove.Add(filename);
                                                    }
                                                }

                                                foreach (string filename in FilesToRemove) { _FilesToDelete.Remove(filename); }
                                            }
                                        }
                                        else
                                        {
                                            ClearDesignServices();
                                            MessageBox.Show("Unable to read the KCD file, open cancelled.", "KCD File Read Failed", MessageBoxButton.OK, MessageBoxImage.Error);
                                        }
                                    }
                                }
                            }
                        }

                        break;
                    case "Save Proposal":
                        // A null result means the form data could not be built, and the save stops
                        // before the confirmation prompt.
                        DesignServicesData FormData = GetDesignServicesDataFromForm();
                        if (FormData != null)
                        {
                            string saveMessage = $"Are you sure you want to save the {_ActiveTitle}?";
                            MessageBoxResult saveConfirm = MessageBox.Show(saveMessage, "Save", MessageBoxButton.YesNo, MessageBoxImage.Question);
                            if (saveConfirm == MessageBoxResult.Yes)
                            {
                                // The work folder and its PROPOSALS subfolder are created if
                                // absent, so the KCD write below has a target.
                                if (!Directory.Exists(PDU.Instance.KCD_WORK_Path)) System.IO.Directory.CreateDirectory(PDU.Instance.KCD_WORK_Path);

                                string proposalsPath = $"{PDU.Instance.KCD_WORK_Path}PROPOSALS\\";
                                if (!Directory.Exists(proposalsPath)) Directory.CreateDirectory(proposalsPath);

                                // The KCD file is named after the proposal number; for example,
                                // ProposalNum 7731 gives <work folder>PROPOSALS\7731.kcd. It is
                                // written and awaited before any database write.
                                string savepath = $"{proposalsPath}{FormData.ProposalNum}.kcd";
                                XDocument kcd = await SaveKCD(FormData, true, savepath);

                                string databaseError = string.Empty;
                                string databaseDetailsError = string.Empty;
                                string databaseAttachedFilesError = string.Empty;
                                string databaseKCDError = string.Empty;

                                string tablename = "Proposals.Saved";
                                // Each database call returns an error text, where an empty string
                                // means success. The header and extension results share one
                                // string, so both can appear together in the report.
                                databaseError = GALMELIN_Operations.CreateProposal(FormData, _MainWindow.UserInformation.User_Name, tablename);
                                
                                // write to the extension table for the extended data
                                databaseError += GALMELIN_Operations.CreateProposalExt(FormData, "ProposalsExt.Saved");
                                
                                // Child rows are written only when their list is non-empty;
                                // otherwise the error string keeps its empty default. The
                                // design-tab data goes through CreateProposalDetails with the
                                // "KCD" source entry of the same table name.
                                if (FormData.ManualStructuresList.Count > 0) databaseDetailsError = GALMELIN_Operations.CreateProposalDetails(FormData, PDU.Instance.ProposalDataSource[tablename]["Details"]);
                                if (FormData.AttachedFiles.Count > 0) databaseAttachedFilesError = GALMELIN_Operations.CreateProposalAttachedFiles(FormData, PDU.Instance.ProposalDataSource[tablename]["AttachedFiles"]);
                                if (FormData.DesignTabDataList.Count > 0)
                                {
                                    databaseKCDError = GALMELIN_Operations.CreateProposalDetails(FormData, PDU.Instance.ProposalDataSource[tablename]["KCD"]);
                                }

                                // Success is reported only when all four error strings are empty.
                                // Any failure shows every section, in a fixed order, in a
                                // scrolling box that is 700 by 400.
                                if (databaseError == string.Empty && databaseDetailsError == string.Empty && databaseAttachedFilesError == string.Empty && databaseKCDError == string.Empty) MessageBox.Show("Proposal Saved", "Success", MessageBoxButton.OK);
                                else
                                {
                                    string errorMessage = string.Format($"Errors detected while attempting to Save Proposal.\n\n{databaseError}\n\n{databaseDetailsError}\n\n{databaseKCDError}\n\n{databaseAttachedFilesError}");
                                    ScrollerMsgBox smb = new ScrollerMsgBox("Errors Detected", errorMessage, "Arial", Brushes.WhiteSmoke, 700, 400);
                                    smb.ShowDialog();
                                }
                            }
                        }

                        break;
                    case "Add KCD":
                        // AddKCD is called with null here, so it works without a preselected path.
                        AddKCD(null);
                        break;
                    case "Save KCD":
                        // The form data is null when the form does not validate, and nothing is saved.
                        DesignServicesData kcdData = GetDesignServicesDataFromForm();
                        // The empty path asks SaveKCD to work without the fixed proposals path
                        // used by "Save Proposal".
                        if (kcdData != null) await SaveKCD(kcdData, true, string.Empty);
                        break;
                    case "Print KCD to PDF":
                        CreateDesignServiceOutputPDF(true);
                        break;
                    case "Exit":
                        this.Close();
                        break;
                    case "AuditRelock":
                        // Each mode command passes its own Tag text unchanged to
                        // UpdateLayoutByMode. "Poster" and "Graphics" share one call, which
                        // receives whichever of the two was clicked.
                        UpdateLayoutByMode(tag);
                        break;
                    case "Audit":
                        UpdateLayoutByMode(tag);
                        break;
                    case "Revision":
                        UpdateLayoutByMode(tag);
                        break;
                    case "Re-Lock":
                        UpdateLayoutByMode(tag);
                        break;
                    case "Price Update":
                        UpdateLayoutByMode(tag);
                        break;
                    case "Poster":
                    case "Graphics":
                        UpdateLayoutByMode(tag);
                        break;
                    case "Test Data":
                        // This fills the form with sample values for testing. The project number
                        // is P followed by a random value from 10000000 to 99999999, such as
                        // P40213377.
                        ProjectNumberTb.Text = $"P{PurchaseManager.Utilities.Utilities.GetRandomNumber(10000000, 99999999)}";

                        OptionCbStack.Visibility = Visibility.Collapsed;
                        PhaseCbStack.Visibility = Visibility.Collapsed;

                        // This strips the leading P, so P40213377 gives prn 40213377. The test
                        // project name then prefixes it with P, G or A by service type.
                        string prn = ProjectNumberTb.Text.Substring(1, ProjectNumberTb.Text.Length - 1);

                        // standard ddaa
                        switch (DesignServicesCb.SelectedIndex)
                        {
                            // For service index 0, each checkbox gets an independent random on or
                            // off from GetRandomNumber(0, 1) compared with 1.
                            case 0:
                                ProjectNameTb.Text = $"TEST - DO NOT PROCESS P{prn}";
                                RequestTypeCb.SelectedIndex = 0;

                                System.Threading.Thread.Sleep(15);
                                ADAChkBox.IsChecked = (Convert.ToInt32(PurchaseManager.Utilities.Utilities.GetRandomNumber(0, 1)) == 1) ? true : false;
                                
                                System.Threading.Thread.Sleep(15);
                                ACAD2DChkBox.IsChecked = (Convert.ToInt32(PurchaseManager.Utilities.Utilities.GetRandomNumber(0, 1)) == 1) ? true : false;
                                
                                System.Threading.Thread.Sleep(15);
                                SQFTChkBox.IsChecked = (Convert.ToInt32(PurchaseManager.Utilities.Utilities.GetRandomNumber(0, 1)) == 1) ? true : false;
                                
                                System.Threading.Thread.Sleep(15);
                                PlayAdvChkBox.IsChecked = (Convert.ToInt32(PurchaseManager.Utilities.Utilities.GetRandomNumber(0, 1)) == 1) ? true : false;

                                System.Threading.Thread.Sleep(15);
                                TextingSwitch.IsChecked = (Convert.ToInt32(PurchaseManager.Utilities.Utilities.GetRandomNumber(0, 1)) == 1) ? true : false;

                                System.Threading.Thread.Sleep(15);
                                StructureFootingsChkBox.IsChecked = (Convert.ToInt32(PurchaseManager.Utilities.Utilities.GetRandomNumber(0, 1)) == 1) ? true : false;

                                System.Threading.Thread.Sleep(15);
                                SiteFootingsChkBox.IsChecked = (Convert.ToInt32(PurchaseManager.Utilities.Utilities.GetRandomNumber(0, 1)) == 1) ? true : false;

                                System.Threading.Thread.Sleep(15);
                                Site3DChkBox.IsChecked = (Convert.ToInt32(PurchaseManager.Utilities.Utilities.GetRandomNumber(0, 1)) == 1) ? true : false;

                                System.Threading.Thread.Sleep(15);
                                ElevationsSwitch.IsChecked = (Convert.ToInt32(PurchaseManager.Utilities.Utilities.GetRandomNumber(0, 1)) == 1) ? true : false;
                                System.Threading.Thread.Sleep(15);

                                // The cast is safe here because IsChecked was just set to true or
                                // false above.
                                if ((bool)ElevationsSwitch.IsChecked)
                                {
                                    FrontChkBox.IsChecked = (Convert.ToInt32(PurchaseManager.Utilities.Utilities.GetRandomNumber(0, 1)) == 1) ? true : false;
                                    System.Threading.Thread.Sleep(15);
                                    BackChkBox.IsChecked = (Convert.ToInt32(PurchaseManager.Utilities.Utilities.GetRandomNumber(0, 1)) == 1) ? true : false;
                                    System.Threading.Thread.Sleep(15);
                                    LeftChkBox.IsChecked = (Convert.ToInt32(PurchaseManager.Utilities.Utilities.GetRandomNumber(0, 1)) == 1) ? true : false;
                                    System.Threading.Thread.Sleep(15);
                                    RightChkBox.IsChecked = (Convert.ToInt32(PurchaseManager.Utilities.Utilities.GetRandomNumber(0, 1)) == 1) ? true : false;
                                    System.Threading.Thread.Sleep(15);
                                    QuadChkBox.IsChecked = (Convert.ToInt32(PurchaseManager.Utilities.Utilities.GetRandomNumber(0, 1)) == 1) ? true : false;
                                    System.Threading.Thread.Sleep(15);
                                }
                                else
                                {
                                    // With the elevations switch off, its five view boxes are
                                    // cleared so they cannot stay checked from an earlier run.
                                    FrontChkBox.IsChecked = false;
                                    BackChkBox.IsChecked = false;
                                    LeftChkBox.IsChecked = false;
                                    RightChkBox.IsChecked = false;
                                    QuadChkBox.IsChecked = false;
                                }

                                FlyThruSwitch.IsChecked = false;
                                PosterSwitch.IsChecked = false;

                                StructureNumCb.SelectedIndex = 1;
                                S1SystemTypeCb.SelectedIndex = 0;
                                S1InstallTypeCb.SelectedIndex = 0;
                                S1PostMaterialCb.SelectedIndex = 0;

                                S1UZ_WidthTb.Text = "70";
                                S1UZ_LengthTb.Text = "50";

                                S1AgeRangeCb.SelectedIndex = 1;
                                S1SurfacingTypeCb.SelectedIndex = 3;

                                S1StructureBudgetTb.Text = "60000";

                                ColorSchemeCb.SelectedIndex = 2;

                                NotesTb.Text = "Silly rabbit, playgrounds are for kids...";
                                break;
                            case 1:
                                ProjectNameTb.Text = $"TEST - DO NOT PROCESS G{prn}";

                                ADAChkBox.IsChecked = true;
                                ACAD2DChkBox.IsChecked = false;

                                ChildCapSwitch.IsChecked = true;
                                FallHeightSwitch.IsChecked = true;

                                SQFTChkBox.IsChecked = false;
                                PlayAdvChkBox.IsChecked = false;

                                System.Threading.Thread.Sleep(15);
                                FlyThruSwitch.IsChecked = (Convert.ToInt32(PurchaseManager.Utilities.Utilities.GetRandomNumber(0, 1)) == 1) ? true : false;

                                // The graphics combo indexes are drawn in ranges of 0 to 2, 0 to 1
                                // and 0 to 4, so those combos must hold enough items for the
                                // highest index drawn.
                                GraphicsTypeCb.SelectedIndex = Convert.ToInt32(PurchaseManager.Utilities.Utilities.GetRandomNumber(0, 2));
                                GraphicsFormatCb.SelectedIndex = Convert.ToInt32(PurchaseManager.Utilities.Utilities.GetRandomNumber(0, 1));
                                PerimeterCb.SelectedIndex = Convert.ToInt32(PurchaseManager.Utilities.Utilities.GetRandomNumber(0, 4));

                                GraphicsNotesTb.Text = "Enhance, enhance!";
                                break;
                            case 2:
                                ProjectNameTb.Text = $"TEST - DO NOT PROCESS A{prn}";
                                ACAD2DChkBox.IsChecked = false;
                                break;
                        }

                        // These common fields are filled for every service type after the
                        // type-specific switch.
                        UZ_WidthTb.Text = PurchaseManager.Utilities.Utilities.GetRandomNumber(60, 120).ToString();
                        UZ_LengthTb.Text = PurchaseManager.Utilities.Utilities.GetRandomNumber(30, 60).ToString();

                        System.Threading.Thread.Sleep(15);
                        ProjectStandardCb.SelectedIndex = 0;

                        System.Threading.Thread.Sleep(15);
                        ProjectAgeRangeCb.SelectedIndex = 1;

                        System.Threading.Thread.Sleep(15);
                        ProjectTypeCb.SelectedIndex = Convert.ToInt32(PurchaseManager.Utilities.Utilities.GetRandomNumber(1, 10));

                        System.Threading.Thread.Sleep(15);
                        OptionCb.SelectedIndex = 0;
                        PhaseCb.SelectedIndex = 0;

                        // The bid date comes from the database server's clock, not the local one.
                        // It is written month/day/year without zero padding, so month 3, day 7
                        // gives "3/7/" followed by the year.
                        DateTime ServerTime = PurchaseManager.Utilities.GALMELIN_Operations.GetSQLServerTime();
                        BidSubmissionDateTb.Text = $"{ServerTime.Month}/{ServerTime.Day}/{ServerTime.Year}";

                        PurchaseContractCb.SelectedIndex = 0;
                        RetailBudgetTb.Text = PurchaseManager.Utilities.Utilities.GetRandomNumber(10000, 150000).ToString();

                        // standard ddaa pdf version
                        if (DesignServicesCb.SelectedIndex != 2)
                        {
                            // Delivery Location
                            DeliveryLocationNameTb.Text = "Sample Supply Co";
                            DeliveryAddressLine1Tb.Text = "100 Example Road";
                            DeliveryAddressLine2Tb.Text = "";
                            DeliveryCityTb.Text = "Springfield";
                            DeliveryStateTb.Text = "OR";
                            DeliveryZipTb.Text = "00000";
                            DeliveryCountryTb.Text = "US";

                            // Install Location
                            InstallLocationNameTb.Text = "Sample Park";
                            InstallAddressLine1Tb.Text = "200 Example Street";
                            InstallAddressLine2Tb.Text = "";
                            InstallCityTb.Text = "Springfield";
                            InstallStateTb.Text = "OR";
                            InstallZipTb.Text = "00000";
                            InstallCountryTb.Text = "US";

                            // Sales Person
                            SalesResponsibleFirstNameTb.Text = "Alex";
                            SalesResponsibleLastNameTb.Text = "Sample";
                            GeneralNotesTb.Text = "All your playgrounds are belong to us!";
                        }

                        break;
                    case "Clear Validation":
                        ClearValidation();
                        break;
                    case "Design Services Help":
                        PurchaseManager.UI.Help.DesignServicesHelp dsh = new PurchaseManager.UI.Help.DesignServicesHelp(_MainWindow);
                        dsh.ShowDialog();
                        break;

                }
            }
        }

        /// <summary>
        /// Toggles the calendar between Collapsed and Visible. A Hidden calendar matches neither
        /// test and stays hidden.
        /// </summary>
        private void BidSubmissionCalendarBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (BidSubmissionCalendar.Visibility == Visibility.Collapsed) BidSubmissionCalendar.Visibility = Visibility.Visible;
                else if (BidSubmissionCalendar.Visibility == Visibility.Visible) BidSubmissionCalendar.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex) { Console.WriteLine(ex.Message); }
        }

        /// <summary>
        /// Writes the picked date into the bid field as month/day/year and hides the calendar
        /// again.
        /// </summary>
        private void BidSubmissionCalendar_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (sender is Calendar)
                {
                    var culture = System.Globalization.CultureInfo.CurrentCulture;
                    var calendar = sender as Calendar;

                    // CultureInfo.ToString returns the culture name, such as "en-US". Under that
                    // culture ToShortDateString already gives unpadded month/day/year, and other
                    // cultures build the same layout by hand, so the text format is the same
                    // either way.
                    if (culture.ToString().ToUpper() == "EN-US")
                    {
                        BidSubmissionDateTb.Text = calendar.SelectedDate.Value.ToShortDateString();
                        calendar.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        // If the selection is cleared, SelectedDate is null and this cast (or
                        // .Value above) throws InvalidOperationException. The catch only writes
                        // the message to the console, and the field keeps its old text.
                        DateTime selected = (DateTime)calendar.SelectedDate;
                        BidSubmissionDateTb.Text = $"{selected.Month}/{selected.Day}/{selected.Year}";
                        calendar.Visibility = Visibility.Collapsed;
                    }
                }
            }
            catch (Exception ex) { Console.WriteLine(ex.Message); }
        }
    }
}
