using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;

namespace PurchaseManager.UI
{
    /// <summary>
    /// Interaction logic for EmailAttachmentsWindow.xaml
    /// </summary>
    public partial class EmailAttachmentsWindow : Window
    {
        private Dictionary<string, AttachmentData> _AttachedFilesDictionary = new Dictionary<string, AttachmentData>();
        private double _TotalAttachmentSize = 0;

        public Dictionary<string, AttachmentData> AttachedFilesDictionary { get => _AttachedFilesDictionary; set => _AttachedFilesDictionary = value; }
        public double TotalAttachmentSize { get => _TotalAttachmentSize; set => _TotalAttachmentSize = value; }

        public EmailAttachmentsWindow(Dictionary<string, AttachmentData> attachedFilesDictionary, double totalAttachmentSize)
        {
            InitializeComponent();

            // The caller's dictionary is kept, not copied, so removals here change the caller's
            // collection too.
            _AttachedFilesDictionary = attachedFilesDictionary;
            // The size passed in is replaced by the recount in PopulateAttachmentsStack, so only
            // the attachments themselves decide the total.
            _TotalAttachmentSize = totalAttachmentSize;
            // Keeps this window above the dashboard while attachments are edited.
            this.Topmost = true;

            PopulateAttachmentsStack(_AttachedFilesDictionary);
        }

        private void PopulateAttachmentsStack(Dictionary<string, AttachmentData> attachedFilesDictionary)
        {
            // Recounted from zero so the total always matches the listed attachments.
            _TotalAttachmentSize = 0;
            foreach (AttachmentData att in attachedFilesDictionary.Values)
            {
                CreateAttachmentLineItem(att, AttachmentsStack);
                _TotalAttachmentSize += att.FileSize;
            }
            AttTb.Text = string.Format($"{attachedFilesDictionary.Count()}");
            AttSizeTb.Text = string.Format($"({(StringHelper.Strings.GetFileSizeTextFromLength(_TotalAttachmentSize))})");
        }

        private void CreateAttachmentLineItem(AttachmentData att, StackPanel targetStack)
        {
            // The Tag carries the attachment so the remove button can find which entry its row
            // stands for.
            StackPanel currentStack = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 5, 0, 0), Tag = att };

            TextBox tb = new TextBox() { Text = att.Filename, Width = 250, Margin = new Thickness(0, 0, 0, 0), HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, FontSize = 12, FontWeight = FontWeights.Normal, FontFamily = new System.Windows.Media.FontFamily("Calibri"), BorderThickness = new Thickness(0), Background = Brushes.Transparent };
            currentStack.Children.Add(tb);

            TextBox sizeTb = new TextBox() { Text = string.Format($"({(StringHelper.Strings.GetFileSizeTextFromLength(att.FileSize))})"), Width = 70, Margin = new Thickness(0, 0, 0, 0), HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, FontSize = 12, FontWeight = FontWeights.Normal, FontFamily = new System.Windows.Media.FontFamily("Calibri"), BorderThickness = new Thickness(0), Background = Brushes.Transparent };
            currentStack.Children.Add(sizeTb);

            Button removeBtn = new Button() { Content = ButtonTemplate_20W_20H.Content, FontFamily = ButtonTemplate_20W_20H.FontFamily, Margin = ButtonTemplate_20W_20H.Margin, Width = ButtonTemplate_20W_20H.Width, Height = ButtonTemplate_20W_20H.Height, Style = ButtonTemplate_20W_20H.Style };
            removeBtn.Click += RemoveAttachmentBtn_Click;
            currentStack.Children.Add(removeBtn);

            targetStack.Children.Add(currentStack);
        }

        private void RemoveAttachmentBtn_Click(object sender, RoutedEventArgs e)
        {
            // Guards against any sender that is not a remove button inside a tagged attachment
            // row.
            if (sender is Button && (sender as Button).Parent is StackPanel //is Button clicked  and is that buttons parent a Stack panel
                                 && ((sender as Button).Parent as StackPanel).Tag != null //is that linestack a tag attached
                                 && ((sender as Button).Parent as StackPanel).Tag is AttachmentData) //and is that tag attachmentdata
            {
                AttachmentData att = ((sender as Button).Parent as StackPanel).Tag as AttachmentData;

                string msg = $"Are you sure you want to remove the attachment: {att.Filename}?";
                MessageBoxResult result = MessageBox.Show(msg, "Remove Attachment", MessageBoxButton.YesNo, MessageBoxImage.Question);

                if (result == MessageBoxResult.Yes)
                {
                    // Rows are gathered first and removed afterwards, because removing from
                    // Children while enumerating it throws.
                    List<StackPanel> panelsToRemove = new List<StackPanel>();
                    foreach (StackPanel panel in AttachmentsStack.Children)
                    {
                        // Matches on FullPath, the same key the dictionary uses, so every row for
                        // that file goes.
                        if (panel.Tag is AttachmentData && (panel.Tag as AttachmentData).FullPath == att.FullPath)
                        {
                            panelsToRemove.Add(panel);
                        }
                    }
                    foreach (StackPanel removePanel in panelsToRemove)
                    {
                        AttachmentsStack.Children.Remove(removePanel);
                    }

                    // The dictionary is keyed by full path; removing a missing key just returns
                    // false.
                    _AttachedFilesDictionary.Remove(att.FullPath);

                    // Summed again from the remaining entries instead of subtracting, so the total
                    // cannot drift from the list.
                    _TotalAttachmentSize = 0;
                    foreach (KeyValuePair<string, AttachmentData> pair in _AttachedFilesDictionary)
                    {
                        _TotalAttachmentSize += pair.Value.FileSize;
                    }
                    AttTb.Text = string.Format($"{_AttachedFilesDictionary.Count()}");
                    AttSizeTb.Text = string.Format($"({(StringHelper.Strings.GetFileSizeTextFromLength(_TotalAttachmentSize))})");
                }
            }
        }

        private void RemoveAllAttachmentsBtn_Click(object sender, RoutedEventArgs e)
        {
            string msg = string.Format($"Remove all attachments?");
            MessageBoxResult result = MessageBox.Show(msg, "Remove All Attachments", MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (result == MessageBoxResult.Yes)
            {
                _AttachedFilesDictionary.Clear();
                AttachmentsStack.Children.Clear();
                _TotalAttachmentSize = 0;

                AttTb.Text = string.Format($"{_AttachedFilesDictionary.Count()}");
                AttSizeTb.Text = string.Format($"({(StringHelper.Strings.GetFileSizeTextFromLength(_TotalAttachmentSize))})");
            }
        }

        private void AddAttachmentBtn_Click(object sender, RoutedEventArgs e)
        {
            var fileDialog = new Microsoft.Win32.OpenFileDialog() { Multiselect = false };
            fileDialog.ShowDialog();

            // An empty FileName means the dialog was cancelled.
            if (fileDialog.FileName != null && fileDialog.FileName != string.Empty)
            {
                var finfo = new FileInfo(fileDialog.FileName);

                // The limit is 20E6 bytes, i.e. 20,000,000 decimal bytes, not 20 MiB. Example:
                // 19,500,000 already attached plus a 600,000 byte file gives 20,100,000 and is
                // refused.
                if (_TotalAttachmentSize + finfo.Length <= 20E6)
                {
                    // The full path is the dictionary key, so the same file cannot be attached
                    // twice.
                    if (!_AttachedFilesDictionary.ContainsKey(finfo.FullName) && File.Exists(fileDialog.FileName))
                    {
                        // Compared in upper case, so ".exe" and ".Exe" are caught as well.
                        List<string> wrongFiletypes = new List<string>() //list of extensions NOT to attach
                        {
                            ".EXE", ".COM", ".BAT", ".XLM", ".8CK", ".RUN", ".FRS", ".APP"
                        };
                        // Holds the upper-cased extension, not the file name; a file with no
                        // extension gives an empty string and is allowed.
                        string extension = finfo.Extension.ToUpper();

                        if (!wrongFiletypes.Contains(extension))
                        {
                            // The whole file is read into memory now, so the attachment keeps its
                            // content even if the file later changes or is deleted.
                            var file = new MemoryStream(File.ReadAllBytes(fileDialog.FileName));

                            AttachmentData att = new AttachmentData() //new attachment to save into attachment list
                            {
                                Filename = finfo.Name,
                                FullPath = finfo.FullName,
                                FileSize = finfo.Length,
                                ByteArray = file.ToArray()
                            };

                            // Row, dictionary and total are updated together so the view, the list
                            // and the size stay in step.
                            CreateAttachmentLineItem(att, AttachmentsStack); //shows a file visually in the attachments stack
                            _AttachedFilesDictionary.Add(finfo.FullName, att); //adds attachment to attachment list   
                            _TotalAttachmentSize += att.FileSize;

                            AttTb.Text = string.Format($"{_AttachedFilesDictionary.Count()}");
                            AttSizeTb.Text = string.Format($"({(StringHelper.Strings.GetFileSizeTextFromLength(_TotalAttachmentSize))})");
                        }
                        else
                        {
                            MessageBox.Show($"Cannot add the file {finfo.Name} ({Utilities.Utilities.GetFileSizeTextFromLength(finfo.Length)}) because\nexecutable file types are not allowed.", "Executable File Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                        }
                    }
                    else
                        MessageBox.Show($"Cannot add the file {finfo.Name} ({Utilities.Utilities.GetFileSizeTextFromLength(finfo.Length)}) because\nit is already in the attachment list.", "Attachment File Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                else
                {
                    MessageBox.Show($"Cannot add the file {finfo.Name} ({Utilities.Utilities.GetFileSizeTextFromLength(finfo.Length)}) because\ndoing so will exceed the 20MB file limit", "File Limit Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
