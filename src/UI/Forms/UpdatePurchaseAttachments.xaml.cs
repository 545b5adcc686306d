/*
 * Lets a user view, download, add and remove the file attachments of one purchase, then writes the
 * changes back. The constructor loads the purchase's attachment records, and each record becomes a
 * row whose controls carry a generated key into _AttachedFilesDictionary, the shared map every row
 * handler uses to find its attachment. Row edits, added files and deletions change that map and
 * _Purchase.FileAttachments in memory only. SaveBtn_Click compares the two by filename, rewrites
 * the stored rows, uploads new files over SFTP and reloads. A row's download button fetches the
 * file over SFTP into a work folder and copies it to a place the user picks.
 */
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;

using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PurchaseManager.UI.Forms
{
    /// <summary>
    /// Interaction logic for UpdatePurchaseAttachments.xaml
    /// </summary>
    public partial class UpdatePurchaseAttachments : Window
    {
        /// <summary>
        /// Purchase being edited; the delete handler removes entries from its FileAttachments so
        /// that a later save leaves them out.
        /// </summary>
        private PurchasesExt _Purchase = null;
        /// <summary>
        /// Owner window, read for UserPermissions in the constructor and again when each row is
        /// built.
        /// </summary>
        private MainWindow _MainWindow = null;
        
        /// <summary>
        /// Current stored attachment records of the purchase, which the delete and save handlers
        /// look up by filename.
        /// </summary>
        public Dictionary<string, FileAttachmentInfoExt> FileAttachments
        {
            get
            {
                return _Purchase.FileAttachments;
            }
        }
        /// <summary>
        /// Maps each row's generated key to its attachment. The key sits in the Tag of the row's
        /// text boxes and save button, and inside the delete button's Tag list, so handlers find
        /// the attachment from the sender alone. It holds loaded records and newly added, unsaved
        /// files alike, so it is the window's picture of what the list should contain.
        /// </summary>
        private Dictionary<string, FileAttachmentInfoExt> _AttachedFilesDictionary = new Dictionary<string, FileAttachmentInfoExt>();

        public UpdatePurchaseAttachments(MainWindow mw, PurchasesExt purchase)
        {
            InitializeComponent();

            _MainWindow = mw;
            _Purchase = purchase;
            // Reloads the records from the store under the PurchasesAttachedFiles table name,
            // replacing what the caller's object held, before any row is built.
            _Purchase.FileAttachments = GALMELIN_Operations.GetPurchasesFileAttachments("PurchasesAttachedFiles", _Purchase.PurchaseID);

            ProjectNameTb.Text = purchase.ProjectName;
            PurchaseIDTb.Text = purchase.PurchaseID;

            // Without the enabled ProcessPurchaseRequests level, the add button and ButtonGrid are
            // hidden and the window becomes a view-and-download list; rows for such users also get
            // no delete button.
            if (_MainWindow.UserPermissions.ProcessPurchaseRequests != (int)PermissionLevel.Enabled)
            {
                AddFileBtn.Visibility = Visibility.Collapsed;
                ButtonGrid.Visibility = Visibility.Collapsed;
            }
             PopulateFileAttachmentsStack();           
        }

        /// <summary>
        /// Populates the file attachments on the stack.
        /// </summary>
        private void PopulateFileAttachmentsStack()
        {
            // Clears the old rows first so a refresh does not duplicate them; a caller that
            // reloads must also clear _AttachedFilesDictionary, as RefreshBtn_Click does.
            FileAttachmentsStack.Children.Clear();
            foreach(FileAttachmentInfoExt fileInfo  in _Purchase.FileAttachments.Values)
            {
                CreateFilenameLineItem(fileInfo, true, FileAttachmentsStack);
            }
        }

        /// <summary>
        /// Creates a new filename line that includes the the filename and filesize text boxes
        /// as well as a save button and a delete button for the file attachment.
        /// </summary>
        /// <param name="fileInfo">file attachment information.</param>
        /// <param name="readOnly">read only flag.</param>
        /// <param name="destinationStack">stack the line is added to.</param>
        private void CreateFilenameLineItem(FileAttachmentInfoExt fileInfo, bool readOnly, StackPanel destinationStack)
        {
            // Records with an empty PurchaseID take the current purchase's ID, which the download
            // handler uses to build the remote folder path.
            if (fileInfo.PurchaseID == string.Empty) fileInfo.PurchaseID = _Purchase.PurchaseID;

            // Draws an eight-digit key from GetRandomNumber with bounds 10000000 and 99999999, for
            // example "48213907", and keeps redrawing, pausing 60 ms each time, until the key is
            // not already in _AttachedFilesDictionary.
            string randomID = Utilities.Utilities.GetRandomNumber(10000000, 99999999).ToString();
            while (_AttachedFilesDictionary.ContainsKey(randomID))
            {
                randomID = Utilities.Utilities.GetRandomNumber(10000000, 99999999).ToString();
                Thread.Sleep(60);
            }

            StackPanel fileStack = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(5, 3, 0, 0) };
            // Width and margin are copied from the FilenameHeader column header so rows line up
            // under it; with readOnly true, as both callers here pass, the box is transparent and
            // takes no mouse input or focus.
            TextBox filenameTb = new TextBox()
            {
                Text = fileInfo.Filename,
                BorderThickness = new Thickness(0),
                FontWeight = FontWeights.Normal,
                Width = FilenameHeader.Width,
                Height = 26,
                Margin = FilenameHeader.Margin,
                Background = readOnly ? Brushes.Transparent : Brushes.White,
                Padding = new Thickness(3, 0, 0, 0),
                VerticalContentAlignment = VerticalAlignment.Center,
                IsHitTestVisible = !readOnly,
                IsReadOnly = readOnly,
                IsTabStop = !readOnly,
                Tag = randomID
            };
            if (randomID != string.Empty)
            {
                // Edits reach the shared attachment object through the key stored in Tag.
                filenameTb.TextChanged += FilenameTb_TextChanged;
            }
            fileStack.Children.Add(filenameTb);

            // Built the same way as the filename box, but sized and placed from FileSizeHeader.
            TextBox fileSizeTb = new TextBox()
            {
                Text = fileInfo.FileSize,
                BorderThickness = new Thickness(0),
                FontWeight = FontWeights.Normal,
                Width = FileSizeHeader.Width,
                Height = 26,
                Margin = FileSizeHeader.Margin,
                Background = readOnly ? Brushes.Transparent : Brushes.White,
                Padding = new Thickness(3, 0, 0, 0),
                VerticalContentAlignment = VerticalAlignment.Center,
                IsHitTestVisible = !readOnly,
                IsReadOnly = readOnly,
                IsTabStop = !readOnly,
                Tag = randomID
            };
            if (randomID != string.Empty)
            {
                fileSizeTb.TextChanged += FileSizeTb_TextChanged;
            }
            fileStack.Children.Add(fileSizeTb);

            // Takes every look-related property from DeleteTempBtn except Content, and is added
            // whatever the user's permissions, so anyone who opens the window can download.
            Button saveBtn = new Button()
            {
                Content = "\xE105", // Save Symbol
                BorderThickness = DeleteTempBtn.BorderThickness,
                FontFamily = DeleteTempBtn.FontFamily,
                FontWeight = DeleteTempBtn.FontWeight,
                Width = DeleteTempBtn.Width,
                Height = DeleteTempBtn.Height,
                Margin = DeleteTempBtn.Margin,
                IsHitTestVisible = DeleteTempBtn.IsHitTestVisible,
                IsEnabled = true,
                Style = DeleteTempBtn.Style,
                Tag = randomID
            };
            saveBtn.Click += SaveButton_Click;
            fileStack.Children.Add(saveBtn);

            if (_MainWindow.UserPermissions.ProcessPurchaseRequests == (int)PermissionLevel.Enabled)
            {
                // DeleteButton_Click reads this Tag list by position (attachment, row panel, key)
                // and acts only when it has exactly three items.
                Button deleteBtn = new Button()
                {
                    Content = DeleteTempBtn.Content,
                    BorderThickness = DeleteTempBtn.BorderThickness,
                    FontFamily = DeleteTempBtn.FontFamily,
                    FontWeight = DeleteTempBtn.FontWeight,
                    Width = DeleteTempBtn.Width,
                    Height = DeleteTempBtn.Height,
                    Margin = DeleteTempBtn.Margin,
                    IsHitTestVisible = DeleteTempBtn.IsHitTestVisible,
                    IsEnabled = true,
                    Style = DeleteTempBtn.Style,
                    Tag = new List<object>() { fileInfo, fileStack, randomID }
                };
                deleteBtn.Click += DeleteButton_Click;
                fileStack.Children.Add(deleteBtn);
            }

            // The key is registered only after the row is fully built; the loop above has already
            // made sure it is new.
            if (randomID != string.Empty && !_AttachedFilesDictionary.ContainsKey(randomID))
                _AttachedFilesDictionary.Add(randomID, fileInfo);

            // The row is appended to the end of the target stack, so a newly added file appears
            // below the loaded ones.
            destinationStack.Children.Add(fileStack);
        }
        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            // Credentials are decrypted with GALMELIN_Quavivan.Salt on every click, before the
            // sender is even checked.
            string encryptedHost = "ENCRYPTED_SFTP_HOST";
            SFTPCredentials credentials = new SFTPCredentials() 
            { 
                Host = Security.Decrypt(encryptedHost, GALMELIN_Quavivan.Salt),
                Port = 22, 
                UserName = Security.Decrypt("ENCRYPTED_SFTP_USERNAME", GALMELIN_Quavivan.Salt),
                Password = Security.Decrypt("ENCRYPTED_SFTP_PASSWORD", GALMELIN_Quavivan.Salt)
            };

            Button saveButton = sender as Button;
            if (saveButton != null)
            {
                saveButton = sender as Button;
                // Tag holds the row key set in CreateFilenameLineItem.
                string tag = saveButton.Tag.ToString();
                if (saveButton.Tag != null && _AttachedFilesDictionary.ContainsKey(tag))
                {
                    FileAttachmentInfoExt attachment = _AttachedFilesDictionary[tag];
                    if (attachment != null)
                    {
                        string filename = attachment.Filename;
                        // Remote folder is built from the attachment's PurchaseID; for example,
                        // PurchaseID "P100" gives \PURCHASES\P100\ATTACHMENTS\.
                        string sftpPath = string.Format("\\PURCHASES\\{0}\\ATTACHMENTS\\", attachment.PurchaseID);

                        if (GTPWEBSRV1.ExistsSFTPFile(credentials, filename, sftpPath))
                        {
                            // Downloads into the local work folder; the folder path and filename
                            // are joined by plain concatenation below, so KCD_WORK_Path has to end
                            // with a separator.
                            GTPWEBSRV1.SFTPDownloadFile(credentials, filename, sftpPath, PDU.Instance.KCD_WORK_Path);
                            if (File.Exists(PDU.Instance.KCD_WORK_Path + filename))
                            {
                                bool? result = false;
                                if (filename != string.Empty)
                                {
                                    // Prefills the bare filename so the user usually only has to
                                    // pick a folder.
                                    Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog
                                    {
                                        RestoreDirectory = true,
                                        FileName = filename
                                    };

                                    try
                                    {
                                        result = dialog.ShowDialog();
                                    }
                                    catch
                                    {
                                        // If the dialog throws with the prefilled name, it is
                                        // shown again with no suggested name.
                                        dialog.FileName = string.Empty;
                                        result = dialog.ShowDialog();
                                    }

                                    if (result == true)
                                    {
                                        // On confirmation filename becomes the full chosen path;
                                        // otherwise it stays the bare attachment name.
                                        filename = dialog.FileName;
                                    }
                                }
                                try
                                {
                                    // An existing file at the target path is overwritten only
                                    // when the dialog confirmed it, and a failed copy is ignored.
                                    if (filename != string.Empty && (result == true || !File.Exists(filename)))
                                    {
                                        // Copies from the downloaded work copy by
                                        // attachment.Filename, because filename may now hold the
                                        // destination path instead.
                                        string fileToSave = PDU.Instance.KCD_WORK_Path + attachment.Filename;
                                        File.Copy(fileToSave, filename, true);
                                    }
                                }
                                catch { }
                            }
                        }
                    }
                }
            }
        }
        private void FileSizeTb_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Acts only on text boxes tagged with a row key and writes the trimmed text to the
            // attachment object; for loaded rows that is the same object held in
            // _Purchase.FileAttachments.
            if (sender is TextBox && (sender as TextBox).Tag is string)
            {
                TextBox tb = sender as TextBox;
                string tag = tb.Tag.ToString();
                if (_AttachedFilesDictionary.ContainsKey(tag))
                    _AttachedFilesDictionary[tag].FileSize = tb.Text.Trim();
            }
        }
        private void FilenameTb_TextChanged(object sender, TextChangedEventArgs e)
        {
            // A changed Filename no longer matches the record's key in _Purchase.FileAttachments,
            // so SaveBtn_Click treats the renamed attachment as a new file.
            if (sender is TextBox && (sender as TextBox).Tag is string)
            {
                TextBox tb = sender as TextBox;
                string tag = tb.Tag.ToString();
                if (_AttachedFilesDictionary.ContainsKey(tag))
                    _AttachedFilesDictionary[tag].Filename = tb.Text.Trim();
            }
        }
        /// <summary>
        /// Deletes a filename line item references in the tag container.
        /// </summary>
        /// <param name="sender">sender element.</param>
        /// <param name="e">routed event arguments.</param>
        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button deleteBtn = sender as Button;
                // Acts only on a Tag built by CreateFilenameLineItem, that is, a list of exactly
                // three items.
                if (deleteBtn.Tag != null && deleteBtn.Tag is List<object> && (deleteBtn.Tag as List<object>).Count == 3)
                {
                    List<object> tagItems = deleteBtn.Tag as List<object>;
                    FileAttachmentInfoExt attachment = tagItems[0] as FileAttachmentInfoExt;
                    StackPanel filenameStack = tagItems[1] as StackPanel;
                    string randomID = tagItems[2] as string;

                    // A row whose record and filename box are both empty is removed without
                    // asking; Children[0] is the filename box because it is the first control
                    // added to the row.
                    if (attachment.Filename == string.Empty && (filenameStack.Children[0] as TextBox).Text == string.Empty)
                    {
                        FileAttachmentsStack.Children.Remove(filenameStack);
                        if (randomID != string.Empty && _AttachedFilesDictionary.ContainsKey(randomID))
                            _AttachedFilesDictionary.Remove(randomID);
                    }
                    else
                    {
                        string msg = string.Format("Are you sure you want to delete the file attachment {0}?", attachment.Filename);
                        MessageBoxResult result = MessageBox.Show(msg, "Delete File", MessageBoxButton.YesNo, MessageBoxImage.Question);

                        if (result == MessageBoxResult.Yes)
                        {
                            FileAttachmentsStack.Children.Remove(filenameStack);
                            if (randomID != string.Empty && _AttachedFilesDictionary.ContainsKey(randomID))
                                _AttachedFilesDictionary.Remove(randomID);
                            // SaveBtn_Click rewrites the stored rows from
                            // _Purchase.FileAttachments, so a record left in it here would be
                            // written back on save.
                            if (_Purchase.FileAttachments.ContainsKey(attachment.Filename)) _Purchase.FileAttachments.Remove(attachment.Filename);
                        }
                    }
                }

            }
        }
        /// <summary>
        /// Adds a file attachment to the purchase if it is not already there.
        /// </summary>
        /// <param name="sender">sender element.</param>
        /// <param name="e">routed event arguments.</param>
        private void AddFileBtn_Click(object sender, RoutedEventArgs e)
        {
            // Gathers the filenames currently listed, unsaved additions included, so that a second
            // file with the same name is refused.
            Dictionary<string, FileAttachmentInfoExt> currentFiles = new Dictionary<string, FileAttachmentInfoExt>();
            foreach (FileAttachmentInfoExt attachment in _AttachedFilesDictionary.Values)
            {
                if (!currentFiles.ContainsKey(attachment.Filename))
                {
                    currentFiles.Add(attachment.Filename, attachment);
                }
            }

            Microsoft.Win32.OpenFileDialog fileDialog = new Microsoft.Win32.OpenFileDialog();
            fileDialog.Multiselect = false;
            // The result of ShowDialog is not checked; a cancelled dialog leaves FileName empty,
            // and the next test treats that as no file chosen.
            fileDialog.ShowDialog();

            if (fileDialog.FileName != null && fileDialog.FileName != string.Empty)
            {
                FileInfo fullFileInfo = new FileInfo(fileDialog.FileName);
                FileInfo fileInfo = new FileInfo(fileDialog.FileName);

                // Matching is by name only, so two different files with the same name in different
                // folders cannot both be attached.
                if (!currentFiles.ContainsKey(fileInfo.Name))
                {
                    List<string> invalidExtensions = new List<string>() { ".EXE", ".COM", ".BAT", ".XLM", ".8CK", ".RUN", ".FRS", ".APP" };
                    // Extensions are compared in upper case, so "Setup.exe" gives ".EXE" and is
                    // refused; a file with no extension has an empty Extension and is allowed.
                    if (!invalidExtensions.Contains(fileInfo.Extension.ToUpper()))
                    {
                        // DirectoryName is kept because SaveBtn_Click uploads from that folder;
                        // until a save, this record exists only in _AttachedFilesDictionary and
                        // its new row.
                        FileAttachmentInfoExt newAttachment = new FileAttachmentInfoExt()
                        {
                            Filename = fileInfo.Name,
                            FileSize = fullFileInfo.Length.ToString(),
                            PurchaseID = _Purchase.PurchaseID,
                            DirectoryName = fullFileInfo.DirectoryName
                        };
                        CreateFilenameLineItem(newAttachment, true, FileAttachmentsStack);
                    }
                    else
                    {
                        MessageBox.Show(string.Format("Cannot add the file {0} ({1}) because\nexecutable file types are not allowed.", fileInfo.Name,
                            Utilities.Utilities.GetFileSizeTextFromLength(fileInfo.Length)), "Executable File Error",
                            MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                else
                    MessageBox.Show(string.Format("Cannot add the file {0} ({1}) because\nit is already in the attachment list.", fileInfo.Name,
                        Utilities.Utilities.GetFileSizeTextFromLength(fileInfo.Length)), "Attachment File Error",
                        MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            // Builds the intended list from the rows, keyed by filename; when two rows share a
            // name, the first one wins.
            Dictionary<string, FileAttachmentInfoExt> uiFiles = new Dictionary<string, FileAttachmentInfoExt>();
            foreach (FileAttachmentInfoExt attachment in _AttachedFilesDictionary.Values)
            {
                if (!uiFiles.ContainsKey(attachment.Filename))
                {
                    uiFiles.Add(attachment.Filename, attachment);
                }
            }

            List<FileAttachmentInfoExt> filesToAdd = new List<FileAttachmentInfoExt>();
            List<FileAttachmentInfoExt> allDeletedFiles = new List<FileAttachmentInfoExt>();
            foreach (FileAttachmentInfoExt attachment in _Purchase.FileAttachments.Values)
            {
                if (!uiFiles.ContainsKey(attachment.Filename)) allDeletedFiles.Add(attachment);
            }
            // A file counts as new when its name is not a key of the stored records; for example,
            // stored {a.pdf} and rows {a.pdf, b.png} give filesToAdd {b.png}.
            foreach (KeyValuePair<string, FileAttachmentInfoExt> file in uiFiles)
            {
                if (!_Purchase.FileAttachments.ContainsKey(file.Value.Filename)) filesToAdd.Add(file.Value);
            }

            bool canClose = true;
            if (canClose)
            {
                // Stored rows are deleted and rewritten from _Purchase.FileAttachments, which no
                // longer holds records removed through the delete buttons. New files are not in
                // that dictionary, so this call skips them and the later call writes them, giving
                // each file a single row.
                GALMELIN_Operations.DeleteAllFileAttachmentsForPurchaseID("PurchasesAttachedFiles", _Purchase.PurchaseID);
                GALMELIN_Operations.CreatePurchasesAttachedFilesRow(_Purchase.PurchaseID, _Purchase.FileAttachments, "PurchasesAttachedFiles");
                if (filesToAdd.Count > 0)
                {
                    // Upload credentials use PlayDesignerConfig's host and salt, while the
                    // download handler uses GALMELIN_Quavivan.Salt.
                    PlayDesignerData.PlayDesignerConfig config = new PlayDesignerData.PlayDesignerConfig();
                    SFTPCredentials credentials = new SFTPCredentials()
                    {
                        Host = Security.Decrypt(config.SFTP_Host,
                        config.Salt),
                        Port = 22,
                        UserName = Security.Decrypt("ENCRYPTED_SFTP_USERNAME",
                        config.Salt), Password = Security.Decrypt("ENCRYPTED_SFTP_PASSWORD",
                        config.Salt)
                    };

                    // The purchase folder and its ATTACHMENTS subfolder are created one level at a
                    // time when missing; a failed create is swallowed and the uploads still run.
                    string sftpPath = string.Format("/PURCHASES/{0}/", _Purchase.PurchaseID);
                    if (!GTPWEBSRV1.ExistsSFTPDirectory(credentials, sftpPath))
                    {
                        try
                        {
                            GTPWEBSRV1.CreateSFTPDirectory(credentials, sftpPath, false);
                        }
                        catch { }
                    }
                    string attachmentsDir = string.Format("{0}ATTACHMENTS/", sftpPath);
                    if (!GTPWEBSRV1.ExistsSFTPDirectory(credentials, attachmentsDir))
                    {
                        try
                        {
                            GTPWEBSRV1.CreateSFTPDirectory(credentials, attachmentsDir, false);
                        }
                        catch { }
                    }

                    foreach (FileAttachmentInfoExt attachment in filesToAdd)
                    {
                        try
                        {
                            // Uploads each file from the folder it was picked in; a failed upload
                            // is skipped and the loop moves on to the next file.
                            GTPWEBSRV1.UploadKCDToVault(credentials, attachment.Filename, attachment.DirectoryName + "\\", attachmentsDir);
                        }
                        catch { }
                    }
                    // Rows are written for every file in filesToAdd, whether or not its upload
                    // threw.
                    GALMELIN_Operations.CreatePurchasesAttachedFilesRow(_Purchase.PurchaseID, filesToAdd, "PurchasesAttachedFiles");
                }
                // Reloads from the store before closing; RefreshBtn_Click does not read its sender
                // or args, so passing null is fine.
                RefreshBtn_Click(null, null);
                this.Close();
            }
        }

        /// <summary>
        /// Refreshes the attachment list.
        /// </summary>
        /// <param name="sender">sender element.</param>
        /// <param name="e">routed event arguments.</param>
        private void RefreshBtn_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the key map first discards the keys of the old rows, unsaved additions
            // included, before the rebuilt rows generate new ones.
            _AttachedFilesDictionary.Clear();
            _Purchase.FileAttachments = GALMELIN_Operations.GetPurchasesFileAttachments("PurchasesAttachedFiles", _Purchase.PurchaseID);
            PopulateFileAttachmentsStack();
        }
    }
}
