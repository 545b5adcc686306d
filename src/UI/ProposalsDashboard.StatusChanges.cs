/*
 * Handles the per-proposal controls on the proposals dashboard: status combo boxes, filter and
 * sort changes, the edit dialog, and downloads of attachments and KCD files. A row's status combo
 * box carries its DesignServicesData in Tag (set by CreateComboBoxInStackPanel). On each
 * selection, the handlers write the new value to the proposals table, add a change-log entry,
 * stamp a first modified date and time, and dim or enable a timer panel that sits at a fixed child
 * index in the row. Filter, table and sort handlers change shared fields such as _PageNumber,
 * _ProposalsTableName, _SortOrder and the active/inactive flags, then call RequestSearch. The
 * download handlers fetch file lists from the database, retrying until a list comes back, then
 * copy missing files over SFTP into a per-proposal work folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using Windows=System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;
using MySql.Data.MySqlClient;
using SQLTables;
using Graphics = System.Drawing.Graphics;
using static PurchaseManager.Utilities.Utilities;
using static PurchaseManager.Utilities.GALMELIN_Operations;
using static PurchaseManager.DataStructures.PDU;
using static PurchaseManager.Utilities.GTPWEBSRV1;
using System.Printing;
using Color = System.Drawing.Color;
using Pen = System.Drawing.Pen;
using Brush = System.Drawing.Brush;
using Brushes = System.Windows.Media.Brushes;
using Rectangle = System.Drawing.Rectangle;
using Renci.SshNet;
using Microsoft.Win32;

namespace PurchaseManager.UI
{
    /// <summary>
    /// Interaction logic for ProposalsDashboard.xaml
    /// </summary>
    public partial class ProposalsDashboard : Window
    {
        /// <summary>
        /// Runs when a row's proposal-status combo box changes; the row's DesignServicesData
        /// arrives through the combo box's Tag. The database column is written first, then the
        /// change log. The in-memory ProposalStatus is set last, so the object still holds the old
        /// status while the panel and stamp logic run.
        /// </summary>
        private void ProposalStatusCb_SelectionChanged1(object sender, SelectionChangedEventArgs e)
        {
            if (sender is System.Windows.Controls.ComboBox && ((System.Windows.Controls.ComboBox)sender).Tag is DesignServicesData)
            {
                System.Windows.Controls.ComboBox cb = sender as System.Windows.Controls.ComboBox;
                // SelectedIndex is -1 when the selection is cleared, for example while items are
                // rebuilt; nothing is written then.
                if (cb.SelectedIndex != -1)
                {
                    string status = (cb.Items[cb.SelectedIndex] as System.Windows.Controls.ComboBoxItem).Content.ToString();
                    DesignServicesData proposal = cb.Tag as DesignServicesData;

                    // Updates the ProposalStatus column of the row whose ProposalNum matches, in
                    // the table chosen by the current _ProposalsTableName.
                    UpdateTableField(ProposalDataSource[_ProposalsTableName]["Proposals"], "ProposalStatus", status, "ProposalNum", proposal.ProposalNum);

                    //Update the Change Log
                    string entryText = string.Format("Proposal Status changed to {0}.", status);
                    CreateProposalChangeLogEntries(proposal.ProposalNum, entryText, _MainWindow);

                    // An empty ModifiedDate together with ModifiedTime "00:00:00" marks a proposal
                    // that was never stamped. The first move away from "Not Started" records the
                    // time once, and later status changes leave that stamp alone.
                    if (status != "Not Started" && proposal.ModifiedDate == string.Empty && proposal.ModifiedTime == "00:00:00")
                    {
                        // The time is read from the SQL server rather than the local clock, so
                        // stamps from different workstations line up.
                        DateTime now = GetSQLServerTime();
                        // No zero padding: month 3, day 7 gives "3/7/" followed by the four-digit
                        // year.
                        string modifiedDate = string.Format("{0}/{1}/{2}", now.Month, now.Day, now.Year);
                        string modifiedTime = string.Format("{0}", now.ToShortTimeString());

                        UpdateTableField(ProposalDataSource[_ProposalsTableName]["Proposals"], "ModifiedDate", modifiedDate, "ProposalNum", proposal.ProposalNum);
                        UpdateTableField(ProposalDataSource[_ProposalsTableName]["Proposals"], "ModifiedTime", modifiedTime, "ProposalNum", proposal.ProposalNum);
                        // The in-memory object is updated too, so the stamp condition above is
                        // false on the next change without a reload.
                        proposal.ModifiedDate = modifiedDate;
                        proposal.ModifiedTime = modifiedTime;
                    }
                    if(status == "In Progress" || status == "Completed")
                    {
                        // Child 11 of the row's StackPanel is taken to be the proposal timer
                        // panel. The type check skips the toggle when that child is not a
                        // StackPanel.
                        if (cb.Parent is StackPanel && (cb.Parent as StackPanel).Children[11] is StackPanel)
                        {
                            StackPanel spnl = cb.Parent as StackPanel;
                            StackPanel proposalTimerPanel = (spnl.Children[11] as StackPanel);
                            // Timer controls are usable only while work is "In Progress" or
                            // "Completed". Any other status dims them to half opacity and blocks
                            // input.
                            proposalTimerPanel.Opacity = 1.0;
                            proposalTimerPanel.IsEnabled = true;
                            proposalTimerPanel.IsHitTestVisible = true;
                        }
                    }
                    else
                    {
                        if (cb.Parent is StackPanel && (cb.Parent as StackPanel).Children[11] is StackPanel)
                        {
                            StackPanel spnl = cb.Parent as StackPanel;
                            StackPanel proposalTimerPanel = (spnl.Children[11] as StackPanel);
                            proposalTimerPanel.Opacity = 0.5;
                            proposalTimerPanel.IsEnabled = false;
                            proposalTimerPanel.IsHitTestVisible = false;
                        }
                    }
                    if(status == "Completed")
                    {
                        if (cb.Parent is StackPanel)
                        {
                            StackPanel spnl = cb.Parent as StackPanel;
                            // proposal and cb.Tag refer to the same object here, because proposal
                            // was read from cb.Tag above.
                            proposal.ProposalStatus = status;
                            (cb.Tag as PurchaseManager.DataStructures.DesignServicesData).ProposalStatus = status;
                            bool bSendEmail = true;
                            if (bSendEmail)
                            {
                                // Only the "Completed" status leads to the completion notification
                                // for the proposal's owner.
                                SendSoldNotification(proposal);
                            }
                        }
                    }
                    else
                    {
                        if (cb.Parent is StackPanel)
                        {
                            StackPanel spnl = cb.Parent as StackPanel;
                            proposal.ProposalStatus = status;
                            (cb.Tag as PurchaseManager.DataStructures.DesignServicesData).ProposalStatus = status;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a completion notice addressed to the contact linked to the proposal's user. It
        /// looks up the user by proposal.UserName, then looks up the distributor contact by that
        /// user's Contact_ID.
        /// </summary>
        private void SendSoldNotification(DesignServicesData proposal)
        {
            PlayDesignerUser sender = GALMELIN_Quavivan.GetPlayDesignerUserByUserName("PlayDesignerUsers", proposal.UserName);
            DistributorContactExt contact = GALMELIN_Quavivan.GetDistributorContactByID("DistributorContacts", sender.Contact_ID);
            // First and last name are joined with a space, for example "Ann" and "Lee" give "Ann
            // Lee".
            string displayName = (contact.Contact_First_Name + " " + contact.Contact_Last_Name);
            string emailAddress = contact.Contact_Email;
            if (displayName != string.Empty && emailAddress != string.Empty)
            {
                EmailData emailData = new EmailData()
                {
                    FromList = new List<(string, string)>() { ("Quavivan Design Department", "design@designdept.example") },
                    ToList = new List<(string, string)>() { (displayName, emailAddress) }                    
                };
                // Poster and Graphics requests share one subject. Any other DesignService value
                // leaves Subject at its default. string.Format with no arguments returns the
                // literal text unchanged.
                switch (proposal.DesignService)
                {
                    case "Audit/Re-Lock":
                        emailData.Subject = string.Format("Audit/Re-Lock Request Completed", Array.Empty<object>());
                        break;
                    case "Proposal Request":
                        emailData.Subject = string.Format("Proposal Request Completed", Array.Empty<object>());
                        break;
                    case "Poster Request":
                    case "Graphics Request":
                        emailData.Subject = string.Format("Graphics Request Completed", Array.Empty<object>());
                        break;
                }
                EmailComposer emailComposer = new EmailComposer(_MainWindow, proposal, emailData, string.Empty);
                // The composer is only shown to Quavivan users. For everyone else it is built but
                // never displayed, so no e-mail goes out.
                if (_QuavivanUser) emailComposer.ShowDialog();
            }
            
        }

        /// <summary>
        /// Runs when the graphics-status filter changes. A new filter starts the results again from
        /// page 1.
        /// </summary>
        private void GraphicsStatusCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _PageNumber = 1;
            RequestSearch(_PageNumber);
        }

        /// <summary>
        /// Graphics counterpart of ProposalStatusCb_SelectionChanged1. It writes the PosterStatus
        /// column and the PosterModDate/PosterModTime stamp, and updates GraphicsStatus in memory.
        /// It sends no notification.
        /// </summary>
        private void GraphicsStatusCb_SelectionChanged1(object sender, SelectionChangedEventArgs e)
        {
            if (sender is System.Windows.Controls.ComboBox && ((System.Windows.Controls.ComboBox)sender).Tag is DesignServicesData)
            {
                System.Windows.Controls.ComboBox cb = sender as System.Windows.Controls.ComboBox;
                if (cb.SelectedIndex != -1)
                {
                    string status = (cb.Items[cb.SelectedIndex] as System.Windows.Controls.ComboBoxItem).Content.ToString();
                    DesignServicesData proposal = cb.Tag as DesignServicesData;

                    UpdateTableField(ProposalDataSource[_ProposalsTableName]["Proposals"], "PosterStatus", status, "ProposalNum", proposal.ProposalNum);

                    //Update the Change Log
                    string entryText = string.Format("Graphics Status changed to {0}.", status);
                    CreateProposalChangeLogEntries(proposal.ProposalNum, entryText, _MainWindow);

                    // Same first-stamp rule as the proposal status: the stamp is written only
                    // while PosterModDate is empty and PosterModTime is "00:00:00".
                    if (status != "Not Started" && proposal.PosterModDate == string.Empty && proposal.PosterModTime == "00:00:00")
                    {
                        DateTime now = GetSQLServerTime();
                        string modifiedDate = string.Format("{0}/{1}/{2}", now.Month, now.Day, now.Year);
                        string modifiedTime = string.Format("{0}", now.ToShortTimeString());

                        UpdateTableField(ProposalDataSource[_ProposalsTableName]["Proposals"], "PosterModDate", modifiedDate, "ProposalNum", proposal.ProposalNum);
                        UpdateTableField(ProposalDataSource[_ProposalsTableName]["Proposals"], "PosterModTime", modifiedTime, "ProposalNum", proposal.ProposalNum);
                        proposal.PosterModDate = modifiedDate;
                        proposal.PosterModTime = modifiedTime;
                    }
                    if(status == "In Progress" || status == "Completed")
                    {
                        // The graphics timer panel is taken to be child 13 of the row's
                        // StackPanel, two places after the proposal timer panel at child 11.
                        if (cb.Parent is StackPanel && (cb.Parent as StackPanel).Children[13] is StackPanel)
                        {
                            StackPanel spnl = cb.Parent as StackPanel;
                            StackPanel graphicsTimerPanel = (spnl.Children[13] as StackPanel);
                            graphicsTimerPanel.Opacity = 1.0;
                            graphicsTimerPanel.IsEnabled = true;
                            graphicsTimerPanel.IsHitTestVisible = true;
                        }
                    }
                    else
                    {
                        if (cb.Parent is StackPanel && (cb.Parent as StackPanel).Children[13] is StackPanel)
                        {
                            StackPanel spnl = cb.Parent as StackPanel;
                            StackPanel graphicsTimerPanel = (spnl.Children[13] as StackPanel);
                            graphicsTimerPanel.Opacity = 0.5;
                            graphicsTimerPanel.IsEnabled = false;
                            graphicsTimerPanel.IsHitTestVisible = false;
                        }
                    }
                    // Both branches set GraphicsStatus the same way; "Completed" triggers nothing
                    // extra for graphics.
                    if(status == "Completed")
                    {
                        if (cb.Parent is StackPanel)
                        {
                            StackPanel spnl = cb.Parent as StackPanel;
                            proposal.GraphicsStatus = status;
                            (cb.Tag as PurchaseManager.DataStructures.DesignServicesData).GraphicsStatus = status;
                        }
                    }
                    else
                    {
                        if (cb.Parent is StackPanel)
                        {
                            StackPanel spnl = cb.Parent as StackPanel;
                            proposal.GraphicsStatus = status;
                            (cb.Tag as PurchaseManager.DataStructures.DesignServicesData).GraphicsStatus = status;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates a read-only styled TextBox for a row cell and adds it to destinationStack when
        /// one is given. The button argument supplies the default margin, width and horizontal
        /// alignment.
        /// </summary>
        private TextBox CreateTextBoxInStackPanel(string text, FontWeight fontweight, System.Windows.Media.Brush fontColor, System.Windows.Media.Brush backgroundColor, string tagText, double width, string marginString, Button button, StackPanel destinationStack, Visibility visibility = Visibility.Visible, string ProjectName = "")
        {
            // marginString is "left,top,right,bottom", so "5,0,5,0" becomes Thickness(5,0,5,0). An
            // empty string keeps the button's margin. The string must have four numbers that
            // Double.Parse accepts.
            Thickness theMargin = button.Margin;
            if (marginString != string.Empty)
            {
                string[] ts = marginString.Split(',');
                theMargin = new Thickness(Double.Parse(ts[0]), Double.Parse(ts[1]), Double.Parse(ts[2]), Double.Parse(ts[3]));
            }

            double opacityVal = 1.0;
            System.Windows.Media.Brush backColor = backgroundColor;
            System.Windows.Media.Brush foreColor = fontColor;
            // The tagText names the column and selects the colouring. A completed graphics status
            // shows white on green, and any other graphics status shows black on grey at 0.7
            // opacity.
            if (tagText == "GraphicsStatus")
            {
                if (text == "Completed")
                {
                    backColor = Brushes.Green;
                    foreColor = Brushes.White;
                }
                else
                {
                    backColor = GraphicsHelper.Converter.GetBrushFromHexString("#FFABABAB");
                    foreColor = Brushes.Black;
                    opacityVal = 0.7;
                }
            }
            // The GraphicsReq, FlyThru and DigiDeck flags are highlighted only when the text is
            // exactly "Yes"; other values keep the caller's colours.
            if (tagText == "GraphicsReq" && text == "Yes")
            {
                backColor = GraphicsHelper.Converter.GetBrushFromHexString("#FF22E2F5");
                foreColor = Brushes.Black;
                opacityVal = 0.7;
            }
            if(tagText == "FlyThru" && text == "Yes")
            {
                backColor = GraphicsHelper.Converter.GetBrushFromHexString("#FFFFCE29");
                foreColor = Brushes.Black;
                opacityVal = 0.7;
            }
            if (tagText == "DigiDeck" && text == "Yes")
            {
                backColor = GraphicsHelper.Converter.GetBrushFromHexString("#FF00D7B3");
                foreColor = Brushes.Black;
                opacityVal = 0.7;
            }
            // A width of 0 means "use the button's width". Height and font size are fixed, so all
            // row cells line up. IsHitTestVisible is false, which makes the box display-only and
            // lets clicks pass through it.
            TextBox tb = new TextBox()
            {
                Text = text,
                Width = (width != 0) ? width : button.Width,
                Height = 23,
                FontSize = 12,
                FontWeight = fontweight,
                FontFamily = new System.Windows.Media.FontFamily(_LineItemFont),
                Margin = theMargin,
                BorderThickness = new Thickness(0),
                Padding = new Thickness(3, 0, 0, 0),
                HorizontalContentAlignment = button.HorizontalContentAlignment,
                VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                Foreground = foreColor,
                Background = backColor,
                Visibility = visibility,
                IsHitTestVisible = false,
                Opacity = opacityVal,
                Tag = tagText
            };
            // With a null destinationStack the box is only returned, so the caller can place it.
            if(destinationStack != null) destinationStack.Children.Add(tb);
            return tb;
        }

        /// <summary>
        /// Creates a row combo box whose Tag is the line item. The status selection handlers read
        /// the proposal from that Tag, so each combo box made here is tied to one proposal.
        /// </summary>
        private ComboBox CreateComboBoxInStackPanel(string txt, double width, double height, FontWeight fontweight, bool HitTestVis, HorizontalAlignment halign, StackPanel destinationStack, DesignServicesData lineitem, Visibility visibility)
        {
            ComboBox cb = new ComboBox()
            {
                Width = width,
                Height = height,
                FontWeight = fontweight,
                IsHitTestVisible = HitTestVis,
                Margin = new Thickness(3,0,0,0),
                BorderThickness = new Thickness(0),
                HorizontalContentAlignment = halign,
                VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                Visibility = visibility,
                Tag = lineitem
            };
            if (destinationStack != null) destinationStack.Children.Add(cb);
            return cb;
        }

        /// <summary>
        /// Fills the proposal-status and graphics-status filter combo boxes from database list
        /// types. When IncludeAll is true, an "All" entry is put first in each list before the
        /// database values are requested.
        /// </summary>
        private void PopulateListTypeComboBoxes(bool IncludeAll)
        {
            this.ProposalStatusList = new List<ListType>();
            this.GraphicsStatusList = new List<ListType>();
            if (IncludeAll)
            {
                ProposalStatusList.Add(new ListType() { Type = "All", Active = 1, UserDeletable = 0, UserModifiable = 0 });
                GraphicsStatusList.Add(new ListType() { Type = "All", Active = 1, UserDeletable = 0, UserModifiable = 0 });
            }
            // The list built so far, possibly holding "All", is passed in, and the returned list
            // replaces the field.
            ProposalStatusList = GetListTypesFromDatabase(this.ProposalStatusList, "ProposalStatus");
            // A null result is treated as a failed query and retried after ThreadDelay until a
            // list is returned.
            while (this.ProposalStatusList == null)
            {
                Utilities.Utilities.ThreadDelay();
                ProposalStatusList = GetListTypesFromDatabase(this.ProposalStatusList, "ProposalStatus");
            }
            if (this.ProposalStatusList == null)
            {
                this.ErrorMessage = "GetListTypesFromDatabase Error. Unable to connect to the Quavivan database server.";
                return;
            }
            // The graphics list is read from the "PosterStatus" list type, matching the
            // PosterStatus column used by the graphics handler.
            this.GraphicsStatusList = GetListTypesFromDatabase(this.GraphicsStatusList, "PosterStatus");
            while (this.GraphicsStatusList == null)
            {
                Utilities.Utilities.ThreadDelay();
                GraphicsStatusList = GetListTypesFromDatabase(this.GraphicsStatusList, "PosterStatus");
            }
            if (this.GraphicsStatusList == null)
            {
                this.ErrorMessage = "GetListTypesFromDatabase Error. Unable to connect to the Quavivan database server.";
                return;
            }

            // Items are cleared before refilling, so calling this method again does not duplicate
            // entries. Each ListType becomes one ComboBoxItem with the Type text as its content.
            this.ProposalStatusCb.Items.Clear();
            foreach (ListType lt in this.ProposalStatusList)
            {
                System.Windows.Controls.ComboBoxItem cb = new System.Windows.Controls.ComboBoxItem { Content = lt.Type };
                this.ProposalStatusCb.Items.Add(cb);
            }
            this.GraphicsStatusCb.Items.Clear();
            foreach (ListType lt in this.GraphicsStatusList)
            {
                System.Windows.Controls.ComboBoxItem cb = new System.Windows.Controls.ComboBoxItem { Content = lt.Type };
                this.GraphicsStatusCb.Items.Add(cb);
            }

        }
        /// <summary>
        /// For items whose Tag is a List&lt;object&gt;, element 0 is the TextBox to update and
        /// element 1 a context string. The TextBox shows the first letter of the chosen status in
        /// upper case, for example "pending" gives "P". A status string of length zero cannot be
        /// cut by Substring(0, 1).
        /// </summary>
        private void Cb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is System.Windows.Controls.ComboBox)
            {
                System.Windows.Controls.ComboBox cb = sender as System.Windows.Controls.ComboBox;
                System.Windows.Controls.ComboBoxItem si = cb.Items[cb.SelectedIndex] as System.Windows.Controls.ComboBoxItem;
                if (si.Tag is List<object>)
                {
                    List<object> l = si.Tag as List<object>;
                    System.Windows.Controls.TextBox tb = l[0] as System.Windows.Controls.TextBox;
                    string status = si.Content.ToString();
                    string context = l[1] as string;
                    tb.Text = status.Substring(0, 1).ToUpper();
                }
            }
        }

        /// <summary>
        /// The chosen item's Tag holds the table name. The TableCb null check covers the event
        /// firing while the window is still being built, and _open delays the search until the
        /// window is open.
        /// </summary>
        private void TableCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.TableCb != null)
            {
                _ProposalsTableName = (this.TableCb.Items[this.TableCb.SelectedIndex] as System.Windows.Controls.ComboBoxItem).Tag.ToString();
                if (_open)
                {
                    this._PageNumber = 1;
                    // An archive choice does not query a separate table. It switches back to
                    // "Proposals" and shows inactive rows only; any other table shows active rows
                    // only.
                    if (_ProposalsTableName.Contains("Archive"))
                    {
                        _ProposalsTableName = "Proposals";
                        _ShowActive = false;
                        _ShowInactive = true;
                    }
                    else
                    {
                        _ShowActive = true;
                        _ShowInactive = false;
                    }
                    RequestSearch(_PageNumber);
                }
            }
        }

        /// <summary>
        /// Checked means ascending and unchecked means descending. Each change restarts the results
        /// at page 1.
        /// </summary>
        private void SortOrderCb_Checked(object sender, RoutedEventArgs e)
        {
            _SortOrder = "ascending";
            this._PageNumber = 1;
            RequestSearch(_PageNumber);
        }

        private void SortOrderCb_Unchecked(object sender, RoutedEventArgs e)
        {
            _SortOrder = "descending";
            this._PageNumber = 1;
            RequestSearch(_PageNumber);
        }

        /// <summary>
        /// Opens the edit dialog modally for the proposal stored in the button's Tag. A cancelled
        /// dialog changes nothing.
        /// </summary>
        private void EditBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button && (Button)sender != null && ((Button)sender).Tag != null &&
                ((Button)sender).Tag is PurchaseManager.DataStructures.DesignServicesData)
            {
                Button editBtn = sender as Button;
                DesignServicesData lineitem = editBtn.Tag as PurchaseManager.DataStructures.DesignServicesData;

                UI.Forms.EditProposalWindow editPropWindow = new Forms.EditProposalWindow(this._MainWindow, lineitem);
                editPropWindow.ShowDialog();
                if (!editPropWindow.Cancel)
                {
                    // The edited object from the dialog replaces the button's Tag and, if present,
                    // the cached entry in _ReportLineitems. The search is then rerun on the
                    // current page rather than page 1, so the user stays where they were.
                    lineitem = editPropWindow.DSD;
                    editBtn.Tag = lineitem;
                    if (_ReportLineitems.ContainsKey((editPropWindow.DSD.ProposalNum)))
                    {
                        _ReportLineitems[editPropWindow.DSD.ProposalNum] = editPropWindow.DSD;
                    }
                    RequestSearch(_PageNumber);
                }
            }
        }

        /// <summary>
        /// After confirmation, downloads a proposal's attachments into its local work folder and
        /// passes that folder to Utilities.Run. If the proposal has no attachment records, the
        /// button is dimmed and disabled so it cannot be pressed again.
        /// </summary>
        private void LoadATTBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button && ((Button)sender).Tag != null && ((Button)sender).Tag is DesignServicesData)
            {
                Button button = sender as Button;
                DesignServicesData lineitem = button.Tag as DesignServicesData;
                MessageBoxResult msgResult = MessageBox.Show(string.Format("Download Attachments for Proposal # {0}?", lineitem.ProposalNum), 
                                                              "Download Attachments", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (msgResult == MessageBoxResult.Yes)
                {
                    // TableCb index 1 selects the saved attachments table. Index 0 and any other
                    // index use the main attachments table.
                    string tableName = TableCb.SelectedIndex == 0 ? "Proposals.AttachedFiles" : 
                                           TableCb.SelectedIndex == 1 ? "Proposals.AttachedFiles.Saved" : "Proposals.AttachedFiles";
                    var attFiles = new List<FileAttachmentInfoExt>();
                    Dictionary<string, FileAttachmentInfoExt> attachmentFileDict =
                        GALMELIN_Operations.GetProposalFileAttachmentsExt(tableName, lineitem.ProposalNum);
                    // A null dictionary is treated as a failed query and retried after
                    // ThreadDelay; an empty dictionary is a valid "no attachments" answer.
                    while (attachmentFileDict == null)
                    {
                        Utilities.Utilities.ThreadDelay();
                        attachmentFileDict =
                            GALMELIN_Operations.GetProposalFileAttachmentsExt(tableName, lineitem.ProposalNum);
                    }
                    if (attachmentFileDict.Count > 0)
                    {
                        foreach (FileAttachmentInfoExt file in attachmentFileDict.Values)
                        {
                            // "All" files go to everyone. "Quavivan" files only go to users whose
                            // class is "Quavivan". Other VisibleTo values are never downloaded.
                            if (file.VisibleTo == "All" || (_MainWindow.UserInformation.UserClass == "Quavivan" && 
                                file.VisibleTo == "Quavivan")) attFiles.Add(file);
                        }
                        if (attFiles.Count > 0)
                        {
                            // Host, user name and password are held as encrypted strings and
                            // decrypted with GALMELIN_Quavivan.Salt when the credentials are
                            // built. Port 22 is the standard SFTP port.
                            string host = "ENCRYPTED_SFTP_HOST_PLACEHOLDER";
                            SFTPCredentials SFTPWelriTecProposals = new SFTPCredentials()
                            {
                                Host = PlayDesignerData.UTILITIES.Security.Decrypt(host, PurchaseManager.Utilities.GALMELIN_Quavivan.Salt),
                                Port = 22,
                                UserName = PlayDesignerData.UTILITIES.Security.Decrypt("ENCRYPTED_SFTP_USERNAME_PLACEHOLDER",
                                                                                            PurchaseManager.Utilities.GALMELIN_Quavivan.Salt),
                                Password = PlayDesignerData.UTILITIES.Security.Decrypt("ENCRYPTED_SFTP_PASSWORD_PLACEHOLDER",
                                                                                            PurchaseManager.Utilities.GALMELIN_Quavivan.Salt)
                            };
                            // Remote files sit under PROPOSALS/<number>/ATTACHMENTS, and local
                            // copies go to a folder named after the proposal number under
                            // KCD_WORK_Path. That path is simply joined to the number, so it must
                            // already end with a separator.
                            string RemotePath = string.Format(@"\PROPOSALS\{0}\ATTACHMENTS\", lineitem.ProposalNum);
                            string LocalPath = PDU.Instance.KCD_WORK_Path + lineitem.ProposalNum + @"\";
                            if (!Directory.Exists(LocalPath)) Directory.CreateDirectory(LocalPath);
                            foreach (FileAttachmentInfoExt fileAttachment in attFiles)
                            {
                                // Files already in the local folder are not downloaded again. A
                                // listed file that is not on the server is skipped without an
                                // error.
                                if (!System.IO.File.Exists(LocalPath + fileAttachment.Filename))
                                {
                                    if (ExistsSFTPFile(SFTPWelriTecProposals, fileAttachment.Filename, RemotePath))
                                    {
                                        GTPWEBSRV1.SFTPDownloadFile(SFTPWelriTecProposals, fileAttachment.Filename,
                                                                          RemotePath, LocalPath);
                                    }
                                }
                            }
                            // Runs even when every file was skipped, so the folder is still handed
                            // on.
                            Utilities.Utilities.Run(LocalPath, false, false, "");
                        }
                    } else
                    {
                        button.Opacity = 0.5;
                        button.IsEnabled = false;
                        button.IsHitTestVisible = false;
                    }
                }  
            }
        }

        /// <summary>
        /// Unlike the other buttons, this one takes its proposal from the parent StackPanel's Tag.
        /// It first refreshes the proposal's KCDFiles list from the KCDFiles source of the current
        /// table.
        /// </summary>
        private void LoadKCDBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button && 
                ((Button)sender).Parent is StackPanel && 
                ((StackPanel)((Button)sender).Parent).Tag != null && 
                ((StackPanel)((Button)sender).Parent).Tag is DesignServicesData)
            {
                Button button = sender as Button;
                DesignServicesData lineitem = (button.Parent as StackPanel).Tag as DesignServicesData;
                // Times the KCD file query, including any retries, and writes the elapsed seconds,
                // rounded to two places, to the console.
                Stopwatch sw = new Stopwatch();
                sw.Start();
                lineitem.KCDFiles = GetProposalKCDFiles(ProposalDataSource[_ProposalsTableName]["KCDFiles"],
                                                                    lineitem.ProposalNum);
                while (lineitem.KCDFiles == null)
                {
                    Utilities.Utilities.ThreadDelay();
                    lineitem.KCDFiles = GetProposalKCDFiles(ProposalDataSource[_ProposalsTableName]["KCDFiles"],
                                                                        lineitem.ProposalNum);
                }
                sw.Stop();
                double MethodTime = Math.Round(sw.Elapsed.TotalSeconds, 2);
                Console.WriteLine("GetProposalKCDFiles took " + MethodTime.ToString() + " seconds");

                string lineitemProposalNum = string.Format("P{0}", lineitem.ProposalNum.Trim());

                // When uploaded KCD files exist, the user chooses between the final uploaded file
                // and the original. Answering No leads to a second prompt for the original.
                if (lineitem.KCDFiles.Count > 0)
                {
                    MessageBoxResult innerResult = MessageBox.Show(string.Format("Download Final Quavivan uploaded KCD file?"),
                                                 "Download Final KCD File", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (innerResult == MessageBoxResult.Yes)
                    {
                        LoadFinalKCDFile(lineitem);
                    }
                    else
                        DownloadProposalKCD(lineitem);
                }
                else
                    DownloadProposalKCD(lineitem);
            }
        }

        /// <summary>
        /// Asks whether to download the originally submitted KCD. The prompt shows the name as "P"
        /// plus the trimmed proposal number plus ".kcd", so " 1234 " gives "P1234.kcd". Nothing is
        /// downloaded unless the user answers Yes.
        /// </summary>
        private void DownloadProposalKCD(DesignServicesData proposal)
        {
            string proposalNum = string.Format("P{0}.kcd", proposal.ProposalNum.Trim());
            MessageBoxResult result = MessageBox.Show(string.Format("Download originally submitted KCD file:\n{0} ?", proposalNum),
                                              "Download Original KCD", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                DownloadKCDFromProposalsVault(proposal, false);
            }
        }

        /// <summary>
        /// Downloads every KCD file visible to the user, using the same steps as the attachment
        /// download: pick the table from TableCb, retry on null, filter by VisibleTo, skip existing
        /// local files, then hand the folder to Utilities.Run.
        /// </summary>
        private void LoadAllKCDFiles(DesignServicesData proposal)
        {
            // TableCb index 1 selects the saved KCD table. Index 0 and any other index use the
            // main KCD table.
            string tableName = TableCb.SelectedIndex == 0 ? "Proposals.KCDFiles" :
                                  TableCb.SelectedIndex == 1 ? "Proposals.KCDFiles.Saved" : "Proposals.KCDFiles";

            var attFiles = new List<FileAttachmentInfoExt>();
            Dictionary<string, FileAttachmentInfoExt> attachmentFileDict =
                GALMELIN_Operations.GetProposalKCDFiles(tableName, proposal.ProposalNum);
            while (attachmentFileDict == null)
            {
                Utilities.Utilities.ThreadDelay();
                attachmentFileDict = GALMELIN_Operations.GetProposalKCDFiles(tableName, proposal.ProposalNum);
            }
            if (attachmentFileDict.Count > 0)
            {
                foreach (FileAttachmentInfoExt file in attachmentFileDict.Values)
                {
                    // Same visibility rule as attachments: "All" files go to everyone, and
                    // "Quavivan" files only to users of that class.
                    if (file.VisibleTo == "All" || (_MainWindow.UserInformation.UserClass == "Quavivan" && 
                        file.VisibleTo == "Quavivan")) attFiles.Add(file);
                }
                if (attFiles.Count > 0)
                {
                    string host = "ENCRYPTED_SFTP_HOST_PLACEHOLDER";
                    SFTPCredentials SFTPWelriTecProposals = new SFTPCredentials()
                    {
                        Host = PlayDesignerData.UTILITIES.Security.Decrypt(host, PurchaseManager.Utilities.GALMELIN_Quavivan.Salt),
                        Port = 22,
                        UserName = PlayDesignerData.UTILITIES.Security.Decrypt("ENCRYPTED_SFTP_USERNAME_PLACEHOLDER",
                                                                                    PurchaseManager.Utilities.GALMELIN_Quavivan.Salt),
                        Password = PlayDesignerData.UTILITIES.Security.Decrypt("ENCRYPTED_SFTP_PASSWORD_PLACEHOLDER",
                                                                                    PurchaseManager.Utilities.GALMELIN_Quavivan.Salt)
                    };
                    // KCD files come from the KCDFiles folder of the proposal on the server but
                    // land in the same local proposal folder as the attachments.
                    string RemotePath = string.Format(@"\PROPOSALS\{0}\KCDFiles\", proposal.ProposalNum);
                    string LocalPath = PDU.Instance.KCD_WORK_Path + proposal.ProposalNum + @"\";
                    if (!Directory.Exists(LocalPath)) Directory.CreateDirectory(LocalPath);
                    foreach (FileAttachmentInfoExt fileAttachment in attFiles)
                    {
                        if (!System.IO.File.Exists(LocalPath + fileAttachment.Filename))
                        {
                            if (ExistsSFTPFile(SFTPWelriTecProposals, fileAttachment.Filename, RemotePath))
                            {
                                GTPWEBSRV1.SFTPDownloadFile(SFTPWelriTecProposals, fileAttachment.Filename,
                                                                  RemotePath, LocalPath);
                            }
                        }
                    }
                    Utilities.Utilities.Run(LocalPath, false, false, "");
                }
            }
        }
    }
}
