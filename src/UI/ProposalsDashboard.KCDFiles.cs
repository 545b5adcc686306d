/*
 * Fetches a proposal's KCD files over SFTP into a local work folder, saves a proposal's original
 * KCD to a place the user picks, and shows a proposal's structure rows in a modal dialog. Database
 * reads go through GALMELIN_Operations. Some reads repeat until they return non-null; others are
 * retried once, and on a second null ErrorMessage is set and the method returns. SFTP existence
 * checks and downloads go through GTPWEBSRV1, with credentials decrypted just before use.
 * SetField_Click routes context-menu choices either into the search boxes or into SelectLineItem,
 * which stores the loaded proposal in the shared _SelectedProposal field.
 */
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using PlayDesignerData;
using PlayDesignerData.UTILITIES;
using PurchaseManager.DataStructures;
using PurchaseManager.UI.Helpers;
using PurchaseManager.Utilities;
using SQLTables;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Printing;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;


namespace PurchaseManager.UI
{
    /// <summary>
    /// Interaction logic for ProposalsDashboard.xaml
    /// </summary>
    public partial class ProposalsDashboard : Window
    {
        /// <summary>
        /// Downloads the chosen KCD attachments of one proposal into a per-proposal subfolder of
        /// the KCD work path, then passes that folder to Utilities.Run. A user-facing message
        /// appears only when the table has files but none qualify for this user.
        /// </summary>
        private void LoadFinalKCDFile(DesignServicesData proposal)
        {
            // TableCb index 1 reads the saved-files table. Index 0, or any other index including
            // -1 when nothing is selected, falls back to the main table.
            string TableName;
            if (TableCb.SelectedIndex == 0) TableName = "Proposals.KCDFiles";
            else if (TableCb.SelectedIndex == 1) TableName = "Proposals.KCDFiles.Saved";
            else TableName = "Proposals.KCDFiles";
            List<FileAttachmentInfoExt> AttachedFiles = new List<FileAttachmentInfoExt>();
            
            // The lookup is repeated with a delay for as long as it returns null, so the method
            // does not continue until the database answers.
            Dictionary<string, FileAttachmentInfoExt> AllFiles = GALMELIN_Operations.GetProposalKCDFiles(TableName, proposal.ProposalNum);
            while (AllFiles == null)
            {
                Utilities.Utilities.ThreadDelay();
                AllFiles = GALMELIN_Operations.GetProposalKCDFiles(TableName, proposal.ProposalNum);
            }

            // An empty result ends the method silently, with no download and no message.
            if (AllFiles.Count > 0)
            {
                // Counts the files taken so far. The selection rule below depends on whether this
                // is zero.
                int count = 0; 
                foreach (FileAttachmentInfoExt attFile in AllFiles.Values)
                {
                    // A "_FINAL" file visible to "All" only qualifies while nothing has been taken
                    // yet. A user whose class is not "Quavivan" therefore gets at most one file:
                    // after it, count is 1 and the next file breaks the loop. For "Quavivan"
                    // users, any file visible to "Quavivan" qualifies at any position.
                    if ((count == 0 && attFile.Filename.ToUpper().Contains("_FINAL") && attFile.VisibleTo == "All") ||
                         (_MainWindow.UserInformation.UserClass == "Quavivan" && attFile.VisibleTo == "Quavivan"))
                    {
                        count++;
                        AttachedFiles.Add(attFile);
                    }
                    else
                    {
                        // A file that fails the test only ends the loop once something has been
                        // taken, so the files taken form one unbroken run in the dictionary's
                        // order. Example: for a "Quavivan" user with values [Q1, Q2, X, Q3], all
                        // visible to "Quavivan" except X, Q1 and Q2 are taken, X breaks the loop,
                        // and Q3 is never reached.
                        if (count > 0) break;
                    }
                }
                // An empty selection means no file matched this user's rules, which is reported as
                // the final KCD not being uploaded.
                if (AttachedFiles.Count > 0)
                {
                    string TmpEncrypted = "<ENCRYPTED_SFTP_HOST>";
                    SFTPCredentials cred =
                    new SFTPCredentials
                    {
                        Host = PlayDesignerData.UTILITIES.Security.Decrypt(TmpEncrypted, GALMELIN_Quavivan.Salt),
                        Port = 22,
                        UserName = PlayDesignerData.UTILITIES.Security.Decrypt("<ENCRYPTED_SFTP_USER>", GALMELIN_Quavivan.Salt),
                        Password = PlayDesignerData.UTILITIES.Security.Decrypt("<ENCRYPTED_SFTP_PASSWORD>", GALMELIN_Quavivan.Salt),
                    };
                    // For ProposalNum "1234" the remote folder is "\PROPOSALS\1234\KCDFiles\" and
                    // the local folder is KCD_WORK_Path + "1234\".
                    string sftpFolder = string.Format("\\PROPOSALS\\{0}\\KCDFiles\\", proposal.ProposalNum);
                    string localDirectory = PDU.Instance.KCD_WORK_Path + proposal.ProposalNum + "\\";
                    // The folder is created before any download so the SFTP call always has a
                    // target directory.
                    if (!Directory.Exists(localDirectory)) Directory.CreateDirectory(localDirectory);
                    foreach (FileAttachmentInfoExt attFile in AttachedFiles)
                    {
                        // A file that is missing locally is fetched only if it exists remotely. If
                        // it is missing in both places, it is skipped with no message.
                        if (!File.Exists(localDirectory + attFile.Filename))
                        {
                            if (GTPWEBSRV1.ExistsSFTPFile(cred, attFile.Filename, sftpFolder))
                            {
                                GTPWEBSRV1.SFTPDownloadFile(cred, attFile.Filename, sftpFolder, localDirectory);
                            }
                        }
                        else
                        {
                            // Inside this try block, a failure to delete or download is written to
                            // the console and the loop moves on to the next file. One locked file
                            // therefore does not stop the others.
                            try
                            {
                                // The local copy is removed first so that the download replaces it
                                // with the current server version.
                                File.Delete(localDirectory + attFile.Filename);
                                if (GTPWEBSRV1.ExistsSFTPFile(cred, attFile.Filename, sftpFolder))
                                {
                                    GTPWEBSRV1.SFTPDownloadFile(cred, attFile.Filename, sftpFolder, localDirectory);
                                }
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine(ex.Message);
                            }
                        }
                    }
                    // Runs even if some downloads were skipped or failed, so the folder may hold
                    // only part of the selection.
                    Utilities.Utilities.Run(localDirectory, false, false);
                }
                else
                    MessageBox.Show(string.Format("The final KCD has not been uploaded for this project. Please contact the Quavivan Design Department for further assistance."),
                    "Final KCD Unavailable", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Downloads the proposal's original KCD into a shared PROPOSALS work folder, asks the user
        /// where to save it, and then moves it there. When local is true, or the proposal has no
        /// project number, no download happens. Any exception that escapes the inner handlers is
        /// written to the console.
        /// </summary>
        private void DownloadKCDFromProposalsVault(DesignServicesData proposal, bool local)
        {
            try
            {
                bool RevPromptRequired = false;
                // Every proposal shares this one PROPOSALS folder. The temporary file is named
                // after the proposal so that different proposals do not collide.
                string workDir = PDU.Instance.KCD_WORK_Path + @"PROPOSALS\";
                DateTime ServerTime = GALMELIN_Operations.GetSQLServerTime();
                DateTime CurrentTime = ServerTime;
                string CurrentTimeStr = CurrentTime.ToString();
                string revVersion = "Original";
                bool SpecificRevRequired = false;
                if (SpecificRevRequired)
                {
                    _ProposalVault = GALMELIN_Operations.GetPurchaseVaultEntries(PDU.Instance.VaultTableName);
                    while (_ProposalVault == null)
                    {
                        Utilities.Utilities.ThreadDelay();
                        _ProposalVault = GALMELIN_Operations.GetPurchaseVaultEntries(PDU.Instance.VaultTableName);
                    }
                    PurchaseVault vlt = _ProposalVault.ContainsKey(proposal.ProposalNum) ? _ProposalVault[proposal.ProposalNum] : new PurchaseVault();
                    if (vlt.Status.ToUpper() == "CHECKED-IN")
                    {
                        proposal.RevisionsList = GALMELIN_Operations.GetRevisionsByProposalNum(PDU.Instance.RevTableName, proposal.ProposalNum);
                        while (proposal.RevisionsList == null)
                        {
                            Utilities.Utilities.ThreadDelay();
                            proposal.RevisionsList = GALMELIN_Operations.GetRevisionsByProposalNum(PDU.Instance.RevTableName, proposal.ProposalNum);
                        }
                        int MaxRevision = 0;
                        List<int> Revisions = new List<int>();
                        string AvailableRevisions = "0";
                        if (proposal.RevisionsList.Count > 0)
                        {
                            foreach (var revision in proposal.RevisionsList)
                            {
                                Revisions.Add(revision.Revision);
                                if (AvailableRevisions == "0") AvailableRevisions += ", ";
                                AvailableRevisions += revision.Revision.ToString();
                                if (revision != proposal.RevisionsList.Last()) AvailableRevisions += ", ";
                                if (revision.Revision > MaxRevision) MaxRevision = revision.Revision;
                            }
                        }
                        if (_MainWindow.UserInformation.User_Name == PDU.Instance.DevUser && RevPromptRequired)
                        {
                            UserPromptWindow window = new UserPromptWindow("Select Revision",
                                new List<FieldType>()
                                {
                                        new FieldType(){Name = "AvailableRevs", Description="Available Revisions", Value = AvailableRevisions,FieldWidth = 300, ReadOnly=true},
                                        new FieldType(){Name = "RevSelection",Description="Rev. Selection",FieldWidth=60, Value = MaxRevision.ToString()},
                                },
                                true, true);
                            window.Topmost = true;
                            window.ShowDialog();
                            if (!window.Cancel)
                            {
                                revVersion = window.Fields["RevSelection"].Value;
                            }
                        }
                        else revVersion = MaxRevision.ToString();
                    }
                }
                
                // A blank or whitespace-only ProjectNumber skips the whole download. ProjectNumber
                // must not be null here, because Trim is called on it.
                if (proposal.ProjectNumber.Trim() != string.Empty)
                {
                    if (!local)
                    {
                        // For ProposalNum " 1234 " this yields workDir + "P1234.kcd", the path
                        // where the downloaded file is looked for below.
                        string localDestination = String.Format(@"{0}{1}.kcd", workDir, "P" + proposal.ProposalNum.Trim());
                        // Both levels are created in order, because workDir sits inside
                        // KCD_WORK_Path.
                        if (!Directory.Exists(PDU.Instance.KCD_WORK_Path)) Directory.CreateDirectory(PDU.Instance.KCD_WORK_Path);
                        if (!Directory.Exists(workDir)) Directory.CreateDirectory(workDir);
                        PlayDesignerConfig cfg = new PlayDesignerConfig();
                        SFTPCredentials cred =
                        new SFTPCredentials
                        {
                            Host = PlayDesignerData.UTILITIES.Security.Decrypt(cfg.SFTP_Host, cfg.Salt),
                            Port = 22,
                            UserName = PlayDesignerData.UTILITIES.Security.Decrypt("<ENCRYPTED_SFTP_USER>", cfg.Salt),
                            Password = PlayDesignerData.UTILITIES.Security.Decrypt("<ENCRYPTED_SFTP_PASSWORD>", cfg.Salt),
                        };
                        string remoteFilename = string.Format("P{0}.kcd", proposal.ProposalNum.Trim());
                        // For ProposalNum "1234" the remote folder is "/PROPOSALS/KCD/1234/", and
                        // the file is read from its "ORIGINAL/" subfolder.
                        string remoteDir = string.Format("/PROPOSALS/KCD/{0}/", proposal.ProposalNum);
                        
                        string remoteOdirectory = string.Format("{0}ORIGINAL/",remoteDir);
                        string remoteRdirectory = string.Format("{0}REVISIONS/", remoteDir);
                        if (SpecificRevRequired && revVersion != "Original")
                        {
                            remoteRdirectory = string.Format("{0}REVISIONS/{1}/", remoteDir, revVersion);
                        }
                        // The existence check comes before the download. If the server has no
                        // original, nothing is downloaded and the File.Exists check below stops
                        // the flow without any message.
                        bool val = GTPWEBSRV1.ExistsSFTPFile(cred, remoteFilename, remoteOdirectory);
                        if (val)
                        {
                            GTPWEBSRV1.SFTPDownloadFile(cred, remoteFilename, remoteOdirectory, workDir);
                        }

                        // Starts as false so that every path that does not reach a successful
                        // dialog is treated as a cancel.
                        bool? result = false;
                        string saveDestination = string.Format(@"P{0}", proposal.ProposalNum.Trim());
                        // The save dialog appears only when the temporary file exists and holds
                        // data. A zero-length download is left in place and nothing else happens.
                        if (File.Exists(localDestination))
                        {
                            if (new FileInfo(localDestination).Length > 0)
                            {
                                // The filter limits the dialog to .kcd files, and the default name
                                // matches the server's file name.
                                SaveFileDialog dlg = new SaveFileDialog
                                {
                                    Filter = "KCD Files |*.kcd",
                                    RestoreDirectory = true,
                                    FileName = string.Format("P{0}.kcd", proposal.ProposalNum)
                                };
                                // If ShowDialog throws, the dialog is opened again with an empty
                                // FileName, which lets the user still choose a target.
                                try
                                {
                                    result = dlg.ShowDialog();
                                }
                                catch
                                {
                                    dlg.FileName = string.Empty;
                                    result = dlg.ShowDialog();
                                }
                                // Only an explicit OK replaces saveDestination with the chosen
                                // full path. Cancel or close leaves result false and resets the
                                // cursor.
                                if (result == true)
                                {
                                    saveDestination = dlg.FileName;
                                }
                                else
                                {
                                    this.Cursor = Cursors.Arrow;
                                }
                                // This branch runs only after OK. Cancelling goes to the else
                                // branch at the end, which deletes the temporary file.
                                if (saveDestination != string.Empty && result == true)
                                {
                                    try
                                    {
                                        // When the target already exists, a true return from
                                        // TryOpen is treated as locked. That leads to the "Cannot
                                        // overwrite" message instead of a copy.
                                        bool FileLocked = false;
                                        if (File.Exists(saveDestination))
                                        {
                                            FileLocked = Utilities.Utilities.TryOpen(saveDestination, FileMode.Open, FileAccess.Write, FileShare.Write, out _);
                                        }
                                        if (!FileLocked)
                                        {
                                            // An existing target is deleted first, because
                                            // File.Copy without an overwrite flag fails when the
                                            // target exists. The copy runs only if the delete
                                            // really removed the file.
                                            if (File.Exists(saveDestination))
                                            {
                                                File.Delete(saveDestination);
                                                if (!File.Exists(saveDestination))
                                                {
                                                    File.Copy(localDestination, saveDestination);
                                                    try
                                                    {
                                                        // The temporary file is removed after a successful
                                                        // copy. A failure here is ignored, so the save still
                                                        // counts as done.
                                                        if (File.Exists(localDestination)) File.Delete(localDestination);
                                                    }
                                                    catch { }
                                                    FileInfo fInfo = new FileInfo(saveDestination);
                                                    // Passes the folder of the saved file to
                                                    // Utilities.Run once the copy has finished.
                                                    Utilities.Utilities.Run(fInfo.DirectoryName);
                                                }
                                            }
                                            else
                                            {
                                                // Reached when the target did not exist at the
                                                // locked check. It is tested again just before the
                                                // copy.
                                                if (!File.Exists(saveDestination))
                                                {
                                                    File.Copy(localDestination, saveDestination);
                                                    try
                                                    {
                                                        if (File.Exists(localDestination)) File.Delete(localDestination);
                                                    }
                                                    catch { }
                                                    FileInfo fInfo = new FileInfo(saveDestination);
                                                    Utilities.Utilities.Run(fInfo.DirectoryName);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // On a locked target the temporary download is
                                            // discarded before the user is told to delete the
                                            // existing file and try again.
                                            try
                                            {
                                                if (File.Exists(localDestination)) File.Delete(localDestination);
                                            }
                                            catch { }
                                            MessageBox.Show(string.Format("Cannot overwrite the file:\n {0}\n\nTry Deleting the existing file and download the file again.", saveDestination), "Download Cancelled", MessageBoxButton.OK, MessageBoxImage.Hand);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // Any failure in the delete, copy or run steps above is
                                        // reported with the target path and the exception message.
                                        MessageBox.Show(string.Format("Unable to save the file:\n {0}\n\n{1}", saveDestination, ex.Message), "Download Failed", MessageBoxButton.OK, MessageBoxImage.Hand);
                                    }
                                }
                                else
                                {
                                    // On cancel the temporary download is removed so it does not
                                    // linger in the shared work folder.
                                    if (File.Exists(localDestination)) File.Delete(localDestination);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the server time lookup, the SFTP calls or the folder creation
                // end up here and are only written to the console.
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Each sort button carries its sort key in Tag. A button without a Tag is ignored.
        /// </summary>
        private void SortButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (sender is Button == true && (sender as Button).Tag != null)
            {
                Button btn = sender as Button;
                // The key is kept in _SortBy, where RequestSearch is expected to pick it up.
                _SortBy = btn.Tag.ToString();
                // The search is rerun for the current page instead of resetting to the first page.
                RequestSearch(_PageNumber);
            }
        }

        /// <summary>
        /// Reloads the proposal behind a result row, together with its manual and KCD structure
        /// rows, and shows them in a modal details dialog. Rows whose Tag is not DesignServicesData
        /// are ignored.
        /// </summary>
        private void SelectLineItem(StackPanel targetRow)
        {
            if (targetRow.Tag is DesignServicesData)
            {
                Thread.Yield();
                bool HasKCD = false;
                DesignServicesData proposal = targetRow.Tag as DesignServicesData;
                string proposalNum = proposal.ProposalNum;
                // The row's own data is used only for its ProposalNum. The fresh copy from the
                // database replaces it, so the dialog shows current values.
                proposal = GALMELIN_Operations.GetProposalByProposalNum(ProposalDataSource[_ProposalsTableName]["Proposals"], proposalNum);
                // Each lookup is retried once if it returns null. If it is still null, the check
                // that follows records the error and the method returns.
                if (proposal == null)
                {
                    Utilities.Utilities.ThreadDelay();
                    proposal = GALMELIN_Operations.GetProposalByProposalNum(ProposalDataSource[_ProposalsTableName]["Proposals"], proposalNum);
                }
                if (proposal == null)
                {
                    ErrorMessage = "GetProposalByProposalNum Error. Unable to connect to the Quavivan database server.";
                    return;
                }
                // Manual structure rows come from the "Details" table of the current data source,
                // and KCD rows come from its "KCD" table.
                List<DesignTabData> data = GALMELIN_Operations.GetProposalDetails(ProposalDataSource[_ProposalsTableName]["Details"], proposal.ProposalNum);
                if (data == null)
                {
                    Utilities.Utilities.ThreadDelay();
                    data = GALMELIN_Operations.GetProposalDetails(ProposalDataSource[_ProposalsTableName]["Details"], proposal.ProposalNum);
                }
                if (data == null)
                {
                    ErrorMessage = "GetProposalDetails Error. Unable to connect to the Quavivan database server.";
                    return;
                }
                List<DesignTabData> dataKCD = GALMELIN_Operations.GetProposalDetails(ProposalDataSource[_ProposalsTableName]["KCD"], proposal.ProposalNum);
                if (dataKCD == null)
                {
                    Utilities.Utilities.ThreadDelay();
                    dataKCD = GALMELIN_Operations.GetProposalDetails(ProposalDataSource[_ProposalsTableName]["KCD"], proposal.ProposalNum);
                }
                if (dataKCD == null)
                {
                    ErrorMessage = "GetProposalDetails Error. Unable to connect to the Quavivan database server.";
                    return;
                }
                // Combined list for the dialog: manual rows come first, then KCD rows.
                List<DesignTabData> DetailsList = new List<DesignTabData>();
                if (proposal != null && proposal.ProposalNum != String.Empty)
                {
                    if ((data.Count > 0 || dataKCD.Count > 0))
                    {
                        if (data.Count > 0)
                        {
                            // Keys start at "1" and follow the row order, so three manual rows
                            // become "1", "2" and "3".
                            int key = 1;
                            foreach (DesignTabData structure in data)
                            {
                                DetailsList.Add(structure.Clone());
                                // The dictionary gets the original row, while the display list
                                // gets a clone.
                                proposal.ManualStructuresList.Add(key.ToString(), structure);
                                key++;
                            }
                        }
                        if (dataKCD.Count > 0)
                        {
                            // KCD keys also start at "1", but they go into a different dictionary,
                            // so they do not clash with the manual keys.
                            int key = 1;
                            foreach (DesignTabData structureKCD in dataKCD)
                            {
                                DesignTabData st = structureKCD.Clone();
                                // An empty budget on a KCD row is shown as "---". Manual rows keep
                                // their value as it is.
                                if (st.Budget == string.Empty) st.Budget = "---";
                                DetailsList.Add(st);
                                // Set by any KCD row. It decides whether the header shows the KCD
                                // file name or "(None)".
                                HasKCD = true;
                                proposal.DesignTabDataList.Add(key.ToString(), st);
                                key++;
                            }
                        }
                    }
                }
                // Stored before the dialog opens, so other handlers see this proposal even when it
                // has no rows to show.
                _SelectedProposal = proposal;
                WaitBorder.Visibility = Visibility.Visible;
                Thread.Sleep(60);
                // The header labels are created here and filled inside the dispatcher block once
                // the rows are built.
                StackPanel DetailsHeaderStack = new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    Margin = new Thickness(0, 0, 0, 0)
                };
                Label DetailProposalLbl = new Label();
                DetailsHeaderStack.Children.Add(DetailProposalLbl);
                Label ProjectNameProposalLbl = new Label();
                DetailsHeaderStack.Children.Add(ProjectNameProposalLbl);
                Label KCDLbl = new Label();
                DetailsHeaderStack.Children.Add(KCDLbl);
                Label FileAttachmentsLbl = new Label();
                DetailsHeaderStack.Children.Add(FileAttachmentsLbl);

                StackPanel DetailsVerticalStack = new StackPanel();
                // Invoke runs the block on the window's dispatcher thread at ContextIdle priority
                // and waits for it to finish. The WaitBorder therefore stays up until the modal
                // dialog closes.
                this.Dispatcher.Invoke(() =>
                {
                    // A proposal with no manual or KCD rows shows no dialog. The wait overlay is
                    // still hidden afterwards.
                    if (DetailsList.Count > 0)
                    {
                        StackPanel headerStructuresDetailRow = new StackPanel
                        {
                            Orientation = Orientation.Horizontal,
                            Height = 23,
                            Background = Brushes.Transparent,
                            Margin = new Thickness(0, 0, 0, 3)
                        };
                        // The header row uses the same widths as the data rows below, so the
                        // columns line up.
                        CreateTextBoxInStackPanel("#", FontWeights.Bold, Brushes.Black, Brushes.Transparent, "", 0, "", NumberBtn, headerStructuresDetailRow);
                        CreateTextBoxInStackPanel("Structure #", FontWeights.Bold, Brushes.Black, Brushes.Transparent, "", 120, "", ProposalNumBtn, headerStructuresDetailRow);
                        CreateTextBoxInStackPanel("System Type", FontWeights.Bold, Brushes.Black, Brushes.Transparent, "", 120, "", ProposalNumBtn, headerStructuresDetailRow);
                        CreateTextBoxInStackPanel("Install Type", FontWeights.Bold, Brushes.Black, Brushes.Transparent, "", 120, "", ProposalNumBtn, headerStructuresDetailRow);
                        CreateTextBoxInStackPanel("Post Material", FontWeights.Bold, Brushes.Black, Brushes.Transparent, "", 100, "", ProposalNumBtn, headerStructuresDetailRow);
                        CreateTextBoxInStackPanel("Use Zone", FontWeights.Bold, Brushes.Black, Brushes.Transparent, "", 130, "", ProposalNumBtn, headerStructuresDetailRow);
                        CreateTextBoxInStackPanel("Age Range(s)", FontWeights.Bold, Brushes.Black, Brushes.Transparent, "", 100, "", ProposalNumBtn, headerStructuresDetailRow);
                        CreateTextBoxInStackPanel("Budget", FontWeights.Bold, Brushes.Black, Brushes.Transparent, "", 100, "", ProposalNumBtn, headerStructuresDetailRow);
                        CreateTextBoxInStackPanel("Surfacing Type", FontWeights.Bold, Brushes.Black, Brushes.Transparent, "", 90, "", ProposalNumBtn, headerStructuresDetailRow);
                        CreateTextBoxInStackPanel("Surfacing Depth", FontWeights.Bold, Brushes.Black, Brushes.Transparent, "", 170, "", ProposalNumBtn, headerStructuresDetailRow);
                        CreateTextBoxInStackPanel("Color Scheme", FontWeights.Bold, Brushes.Black, Brushes.Transparent, "", 130, "", DistributorBtn, headerStructuresDetailRow);
                        DetailsVerticalStack.Children.Add(headerStructuresDetailRow);
                        int count = 0;
                        foreach (DesignTabData designRow in DetailsList)
                        {
                            StackPanel structuresDetailRow = new StackPanel
                            {
                                Orientation = Orientation.Horizontal,
                                Height = 23,
                                Background = Brushes.Transparent,
                                Margin = new Thickness(0, 0, 0, 3)
                            };
                            Brush ForeColor = Brushes.Black;
                            // Rows whose colour scheme reads "See KCD" are drawn in blue across
                            // all their cells.
                            if (designRow.ColorScheme == "See KCD") ForeColor = Brushes.Blue;
                            // The numbering counts both lists together. For example, two manual
                            // rows and one KCD row are numbered 1, 2 and 3.
                            CreateTextBoxInStackPanel((count + 1).ToString(), FontWeights.Normal, ForeColor, Brushes.Transparent, "#", 0, "", NumberBtn, structuresDetailRow);
                            CreateTextBoxInStackPanel(designRow.StructureNumber, FontWeights.Normal, ForeColor, Brushes.Transparent, "Structure Number", 120, "", ProposalNumBtn, structuresDetailRow);
                            CreateTextBoxInStackPanel(designRow.SystemType, FontWeights.Normal, ForeColor, Brushes.Transparent, "System Type", 120, "", ProposalNumBtn, structuresDetailRow);
                            CreateTextBoxInStackPanel(designRow.InstallationType, FontWeights.Normal, ForeColor, Brushes.Transparent, "Install Type", 120, "", DistributorBtn, structuresDetailRow);
                            CreateTextBoxInStackPanel(designRow.PostMaterial, FontWeights.Normal, ForeColor, Brushes.Transparent, "Post Material", 100, "", DistributorBtn, structuresDetailRow);
                            // The use zone is shown as width x length. For example, 30 and 40 give
                            // "30x40".
                            string useZone = string.Format("{0}x{1}", designRow.UseZoneWidth, designRow.UseZoneLength);
                            CreateTextBoxInStackPanel(useZone, FontWeights.Normal, ForeColor, Brushes.Transparent, "Use Zone", 130, "", DistributorBtn, structuresDetailRow);
                            CreateTextBoxInStackPanel(designRow.AgeRange, FontWeights.Normal, ForeColor, Brushes.Transparent, "Age Range", 100, "", DistributorBtn, structuresDetailRow);
                            CreateTextBoxInStackPanel(designRow.Budget, FontWeights.Normal, ForeColor, Brushes.Transparent, "Budget", 100, "", DistributorBtn, structuresDetailRow);
                            CreateTextBoxInStackPanel(designRow.SurfacingType, FontWeights.Normal, ForeColor, Brushes.Transparent, "Surfacing Type", 90, "", ProposalNumBtn, structuresDetailRow);
                            CreateTextBoxInStackPanel(designRow.SurfacingDepth, FontWeights.Normal, ForeColor, Brushes.Transparent, "Surfacing Depth", 170, "", ProposalNumBtn, structuresDetailRow);
                            CreateTextBoxInStackPanel(designRow.ColorScheme, FontWeights.Normal, ForeColor, Brushes.Transparent, "Color Scheme", 130, "", DistributorBtn, structuresDetailRow);
                            proposal.AttachedFiles = GALMELIN_Operations.GetProposalFileAttachmentsExt("Proposals.AttachedFiles", proposal.ProposalNum);
                            if (proposal.AttachedFiles == null)
                            {
                                Utilities.Utilities.ThreadDelay();
                                proposal.AttachedFiles = GALMELIN_Operations.GetProposalFileAttachmentsExt("Proposals.AttachedFiles", proposal.ProposalNum);
                            }
                            DetailsVerticalStack.Children.Add(structuresDetailRow);
                            count++;
                        }
                        DetailProposalLbl.Content = proposal.ProposalNum;
                        ProjectNameProposalLbl.Content = proposal.ProjectName;
                        // For ProposalNum "1234" with KCD rows, this shows "(P1234.kcd)".
                        KCDLbl.Content = (HasKCD) ? string.Format("(P{0}.kcd)", proposal.ProposalNum) : "(None)";
                        FileAttachmentsLbl.Content = String.Format("({0})", proposal.AttachedFilesCount);
                        // 1190 is passed as a fixed dialog width, to fit the columns whose widths
                        // are set above.
                        ScrollerMsgBox msg = new ScrollerMsgBox("Proposal Details", DetailsHeaderStack, DetailsVerticalStack, "", 1190, MessageBoxButton.OK);
                        msg.Topmost = true;
                        msg.ShowDialog();
                    }

                    // The overlay is hidden only after the modal dialog has been closed, or right
                    // away when there were no rows.
                    WaitBorder.Visibility = Visibility.Collapsed;
                }, System.Windows.Threading.DispatcherPriority.ContextIdle);
            }
        }


        /// <summary>
        /// Handles the row context menu. Tag is a list holding the row's StackPanel at index 0 and
        /// a command string at index 1.
        /// </summary>
        private void SetField_Click(object sender, RoutedEventArgs e)
        {
            
            if (sender is MenuItem == true)
            {
                MenuItem menuItem = sender as MenuItem;
                if (menuItem.Tag != null && (menuItem.Tag is List<object>))
                {
                   
                    List<object> tag = menuItem.Tag as List<object>;
                    // The command has the form "Field|Value", for example "ProposalNum|1234". Any
                    // part after a second pipe is ignored.
                    string str = tag[1].ToString();
                    List<string> items;
                    // A command without a pipe is treated as "View Details", so a bare label still
                    // opens the details dialog.
                    if (str.Contains("|") == false)
                    {
                        items = new List<string>();
                        items.Add("View Details");
                    }
                    else items = str.Split('|').ToList();
                    // Both the field name and the value are trimmed. For example, " ProjectName |
                    // Park " sets the project name box to "Park".
                    switch (items[0].Trim())
                    {
                        case "ProposalNum":
                            SearchProposalNumTb.Text = items[1].Trim();
                            break;
                        case "CompanyName":
                            string prevSelection = (this.CompanyNameCb.Items[CompanyNameCb.SelectedIndex] as ComboBoxItem).Content.ToString();
                            // The company combo box is selected by matching its item text against
                            // the value.
                            CompanyNameCb.SelectedIndex = Utilities.Utilities.GetSelectedIndexFromTextValue(CompanyNameCb, items[1].Trim());
                            break;
                        case "ProjectName":
                            SearchProjectNameTb.Text = items[1].Trim();
                            break;
                        case "View Details":
                            // Opens the details dialog only when the first Tag element really is a
                            // row panel.
                            if (tag[0] is StackPanel) SelectLineItem(tag[0] as StackPanel);
                            break;
                        case "View Log":
                            // The search box is filled for every user, but the log viewer only
                            // opens for the "Quavivan" user class.
                            SearchProposalNumTb.Text = items[1].Trim();
                            if (this._MainWindow.UserInformation.UserClass == "Quavivan")
                            {
                                ProposalsLogViewer logViewer = new ProposalsLogViewer(SearchProposalNumTb.Text);
                                logViewer.ShowDialog();
                            }
                            break;
                        // Unknown field names do nothing.
                        default:
                            break;
                    }
                }
            }
        }

        private void PDFBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button button = sender as Button;
                if (button.Tag != null && (button.Tag is DesignServicesData))
                {
                    DesignServicesData proposalData = button.Tag as DesignServicesData;
                }
            }
        }
    }
}
