/*
 * Handles the proposals dashboard's list actions: deleting a proposal, trashing or restoring it,
 * row hover and right-click menus, component counts, the date pickers, the search filters and
 * paging. Most paths end in RequestSearch or PopulateRequestsScroller, which reload the list for
 * the page held in _PageNumber, so filter and paging handlers set _PageNumber first (usually back
 * to 1) and then trigger the reload. Row handlers read the DesignServicesData stored in a
 * control's Tag and pass its ProposalNum to GALMELIN_Operations calls. Window fields such as
 * _PageSize, _RecordCount, _Selected and _SelectedLineItem are shared across these handlers.
 * ResetSearch detaches combo-box SelectionChanged handlers while it resets their indexes, so those
 * handlers do not run, and then starts one search itself.
 */
using PlayDesignerData;
using Newtonsoft.Json;
using PurchaseManager.DataStructures;
using PurchaseManager.Interfaces;
using PurchaseManager.UI.Helpers;
using PurchaseManager.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using static PurchaseManager.Utilities.GALMELIN_Operations;

namespace PurchaseManager.UI
{
    public partial class ProposalsDashboard : Window
    {
        /// <summary>
        /// Asks for confirmation, then removes the proposal's remote folders when
        /// _ProposalDetailsKCD holds entries for it, deletes its record from _ProposalsTableName,
        /// writes a change-log entry and reloads the current page. The sender must be a Button
        /// whose Tag is the row's DesignServicesData; any other sender does nothing.
        /// </summary>
        private void DeleteBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button && (sender as Button).Tag is DesignServicesData)
            {
                Button b = sender as Button;
                DesignServicesData data = b.Tag as DesignServicesData;
                if (data != null)
                {
                    MessageBoxResult result = MessageBox.Show(string.Format("Are you sure you want to delete Proposal {0}?", data.ProposalNum), "Delete Proposal", MessageBoxButton.YesNo, MessageBoxImage.Question);

                    if (result == MessageBoxResult.Yes)
                    {
                        // Remote cleanup runs only when the proposal has at least one KCD detail
                        // entry; a proposal without one skips the SFTP step entirely but is still
                        // deleted from the table below.
                        if (_ProposalDetailsKCD.ContainsKey(data.ProposalNum) && _ProposalDetailsKCD[data.ProposalNum].Count > 0)
                        {
                            PlayDesignerConfig PDConfig = new PlayDesignerConfig();
                            // Host, user name and password are decrypted with the config salt each
                            // time a delete runs; the port is fixed at 22.
                            SFTPCredentials sftp = new SFTPCredentials()
                            {
                                Host = PlayDesignerData.UTILITIES.Security.Decrypt(PDConfig.SFTP_Host, PDConfig.Salt),
                                Port = 22,
                                UserName = PlayDesignerData.UTILITIES.Security.Decrypt("l9m78wFy3SKAQGn1f/dDWqLVBGAgbdFpI82wmbsIHa4=", PDConfig.Salt),
                                Password = PlayDesignerData.UTILITIES.Security.Decrypt("SVu6iEHVgWWL6sq+l2qqbI==", PDConfig.Salt)
                            };
                            // One proposal owns two remote trees: the KCD tree and the PDF tree.
                            // For proposal 1234 these are /PROPOSALS/KCD/1234/ and
                            // /PROPOSALS/1234/.
                            string RootDir = $@"/PROPOSALS/KCD/{data.ProposalNum}/";
                            string OriginalsDir = $"{RootDir}ORIGINAL/";
                            string RevisionsDir = $"{RootDir}REVISIONS/";

                            string RootDirPDF = $"/PROPOSALS/{data.ProposalNum}/";
                            // Each folder's existence is checked first, so a folder that is absent
                            // is skipped rather than passed to DeleteSFTPDirectory.
                            bool existsRoot = GTPWEBSRV1.ExistsSFTPDirectory(sftp, RootDir);
                            bool existsRootPDF = GTPWEBSRV1.ExistsSFTPDirectory(sftp, RootDirPDF);
                            bool existsOriginals = GTPWEBSRV1.ExistsSFTPDirectory(sftp, OriginalsDir);
                            bool existsRevisions = GTPWEBSRV1.ExistsSFTPDirectory(sftp, RevisionsDir);
                            bool existsRevisions2 = GTPWEBSRV1.ExistsSFTPDirectory(sftp, RevisionsDir);

                            // Only the two root paths are passed to DeleteSFTPDirectory; the
                            // ORIGINAL and REVISIONS paths sit inside the KCD root.
                            if (existsRoot)
                            {
                                GTPWEBSRV1.DeleteSFTPDirectory(sftp, RootDir);
                            }

                            if (existsRootPDF)
                            {
                                GTPWEBSRV1.DeleteSFTPDirectory(sftp, RootDirPDF);
                            }
                        }
                        
                        // The database delete runs after the remote cleanup and also runs when no
                        // KCD details were found for the proposal.
                        GALMELIN_Operations.DeleteProposal(data.ProposalNum, _ProposalsTableName);

                        string logMessage = string.Format("User deleted Proposal {0}.", data.ProposalNum);
                        // The change-log entry is written after the delete, keyed by the deleted
                        // proposal's number.
                        GALMELIN_Operations.CreateProposalChangeLogEntries(data.ProposalNum, logMessage, _MainWindow);

                        // The audible cue plays only when the debug-beep setting is on: 800 Hz
                        // then 500 Hz, 39 ms each.
                        if (PDU.Instance.DebugBeep)
                        {
                            Console.Beep(800, 39);
                            Console.Beep(500, 39);
                        }
                        // The reload keeps the current page; this path passes true to
                        // PopulateRequestsScroller, while RequestSearch passes false.
                        PopulateRequestsScroller(_MainWindow, _PageNumber, true);
                    }
                }
            }
        }

        /// <summary>
        /// Toggles a proposal between live and trashed. Active "1" makes the action a trash, and
        /// Active "0" makes the prompt offer a restore; the confirmation text, log text and beeps
        /// follow this flag. After the database update it prepares a cancellation email through
        /// EmailComposer and then reloads the current page.
        /// </summary>
        private void TrashBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button && (sender as Button).Tag is DesignServicesData)
            {
                Button b = sender as Button;
                DesignServicesData data = b.Tag as DesignServicesData;
                // The prompt starts with the trash wording and switches to the restore wording
                // only when Active is "0".
                string strMessage = string.Format("Are you sure you want to trash {0} {1}?", data.DesignService, data.ProposalNum);
                string strTitle = string.Format("Trash {0}", data.DesignService);
                if (data != null && data.Active == "0")
                {
                    strMessage = string.Format("Are you sure you want to restore {0} {1}?", data.DesignService, data.ProposalNum);
                    strTitle = string.Format("Restore {0}", data.DesignService);
                }
                MessageBoxResult result = MessageBox.Show(strMessage, strTitle, MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    if (data != null)
                    {
                        // trash is true only for Active "1"; any other value, including "0", sends
                        // a restore to TrashRestoreProposal.
                        bool trash = data.Active == "1";
                        
                        // Now mark the original as Trashed or Restored
                        GALMELIN_Operations.TrashRestoreProposal(data.ProposalNum, trash, _ProposalsTableName);
                        
                        // For proposal 1234 with Active "1" the log text reads "User Trashed
                        // Proposal 1234."
                        string logMessage = string.Format("User {0} Proposal {1}.", trash ? "Trashed" : "Restored", data.ProposalNum);
                        GALMELIN_Operations.CreateProposalChangeLogEntries(data.ProposalNum, logMessage, _MainWindow);

                        // TrashRestoreProposal receives only the proposal number, so this still
                        // tests the state before the change: the first beep pair marks a trash,
                        // the second a restore.
                        if (data.Active == "1")
                        {
                            if (PDU.Instance.DebugBeep)
                            {
                                Console.Beep(600, 39);
                                Console.Beep(400, 39);
                            }
                        }
                        else
                        {
                            if (PDU.Instance.DebugBeep)
                            {
                                Console.Beep(1100, 39);
                                Console.Beep(800, 39);
                            }
                        }

                        // Send an email to the person that created it and the design department or VALRELIOTeam if cancelled
                        if (_MainWindow.UserInformation.UserClass != "Quavivan")
                        {
                            // The lookup result picks the branch below: a non-empty name and
                            // address make the requester the sender, and a blank one falls back to
                            // the current user's name with a placeholder address.
                            Utilities.Utilities.GetNameAndEmailFromUsername(data.UserName, out string userName, out string userEmail);

                            (string DesignName, string DesignEmail) design = ("Design Department", "design@company.example");
                            (string GraphicsName, string GraphicsEmail) graphics = ("Graphics Department", "graphics@company.example");
                            (string DesignName, string DesignEmail) gtpteam = ("Design Department", "design-team@boards.trello.com");
                            if (userName != string.Empty && userEmail != string.Empty)
                            {
                                EmailData data2 = new EmailData()
                                {
                                    FromList = new List<(string, string)> {(userName, userEmail)},
                                };
                                data2.Subject = $"{data.DesignService} Request Cancelled";
                                data2.ToList = new List<(string, string)> { design };
                                // Service names containing "Graphics Request" or "Poster Request"
                                // send the message to the graphics department with a fixed
                                // subject; every other service keeps the design department and a
                                // subject built from its own name plus " Request Cancelled".
                                if (data.DesignService.Contains("Graphics Request") || data.DesignService.Contains("Poster Request"))
                                {
                                    data2.Subject = "Graphics Request Cancelled";
                                    data2.ToList = new List<(string, string)> { graphics };
                                }

                                EmailComposer email = new EmailComposer(_MainWindow, data, data2, string.Empty);
                                // The composer is built with the row's data and the prepared
                                // EmailData, and it is shown as a dialog only when _QuavivanUser
                                // is true.
                                if (_QuavivanUser)
                                    email.ShowDialog();
                            }
                            else if(userName == string.Empty || userEmail == string.Empty)
                            {
                                // In this fallback the subject is the generic "Proposal Request
                                // Cancelled", and non-graphics requests also add the gtpteam tuple
                                // as a copy recipient.
                                EmailData data2 = new EmailData()
                                {
                                    FromList = new List<(string, string)> {(_MainWindow.UserInformation.User_Name, "unknown@isp.com")},
                                };
                                data2.Subject = "Proposal Request Cancelled";
                                data2.ToList = new List<(string, string)> { design };
                                if (data.DesignService.Contains("Graphics Request") || data.DesignService.Contains("Poster Request"))
                                {
                                    data2.Subject = "Graphics Request Cancelled";
                                    data2.ToList = new List<(string, string)> { graphics };
                                }
                                else
                                    data2.CCList = new List<(string, string)> { gtpteam };
                                EmailComposer email = new EmailComposer(_MainWindow, data, data2, string.Empty);
                                if (_QuavivanUser)
                                    email.ShowDialog();
                            }
                        }
                        else
                        {
                            (string DesignName, string DesignEmail) design = ("Design Department", "design@company.example");
                            (string GraphicsName, string GraphicsEmail) graphics = ("Graphics Department", "graphics@company.example");
                            // For the Quavivan user class the direction is reversed: the
                            // department is the sender and the requester is the recipient.
                            Utilities.Utilities.GetNameAndEmailFromUsername(data.UserName, out string userName, out string userEmail);
                            // Here the department tuple is the sender and the looked-up requester
                            // is the only recipient.
                            EmailData data2 = new EmailData()
                            {
                                FromList = new List<(string, string)> { design },
                            };
                            data2.Subject = "Proposal Request Cancelled";
                            data2.ToList = new List<(string, string)> { (userName, userEmail) };
                            // For graphics and poster requests only the sender switches to the
                            // graphics department; the recipient stays the requester.
                            if (data.DesignService.Contains("Graphics Request") || data.DesignService.Contains("Poster Request"))
                            {
                                data2.Subject = "Graphics Request Cancelled";
                                data2.FromList = new List<(string, string)> { graphics };
                            }

                            EmailComposer email = new EmailComposer(_MainWindow, data, data2, string.Empty);
                            if (_QuavivanUser)
                                email.ShowDialog();
                        }

                        // The list is reloaded on the same page number so the row shows its new
                        // state; _PageNumber is not reset here.
                        RequestSearch(_PageNumber);
                    }
                }
            }
        }
        /// <summary>
        /// Puts back a row's status colour when the pointer leaves it, taken from
        /// GetBackgroundColorFromStatus. While _Selected is true the row is left as it is; a row
        /// without DesignServicesData in its Tag turns transparent.
        /// </summary>
        private void LineItemStack_MouseLeave(object sender, MouseEventArgs e)
        {
            if (sender is StackPanel && !_Selected)
            {
                StackPanel sp = sender as StackPanel;
                DesignServicesData data = sp.Tag != null && sp.Tag is DesignServicesData ? sp.Tag as DesignServicesData : null;
                if (data != null)
                {
                    sp.Background = GetBackgroundColorFromStatus(data);
                }
                else
                    sp.Background = Brushes.Transparent;
            }
        }
        /// <summary>
        /// Highlights the hovered row in sky blue and, for a trashed row, rewrites its trash
        /// button's tooltip so it offers a restore.
        /// </summary>
        private void LineItemStack_MouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is StackPanel)
            {
                StackPanel sp = sender as StackPanel;
                DesignServicesData data = sp.Tag != null && sp.Tag is DesignServicesData ? sp.Tag as DesignServicesData : null;
                sp.Background = Brushes.SkyBlue;
                if (data != null)
                    sp.Background = Brushes.SkyBlue;

                Button TrashBtn = null;
                // Only the row's direct children are searched, and the first Button whose tooltip
                // text contains "Trash" or "Restore" is taken.
                foreach (var item in sp.Children)
                {
                    if (item is Button && ((item as Button).ToolTip != null && (item as Button).ToolTip.ToString().Contains("Trash") || ((item as Button).ToolTip != null && (item as Button).ToolTip.ToString().Contains("Restore"))))
                    {
                        TrashBtn = item as Button;
                        break;
                    }
                }
                if (TrashBtn != null && data != null)
                {
                    // For an inactive row the word is replaced in place, so a tooltip reading
                    // "Trash Proposal" becomes "Restore Proposal"; a tooltip that already says
                    // Restore has no "Trash" left and stays the same on later hovers.
                    if (data.Active == "0")
                    {
                        string tt = TrashBtn.ToolTip.ToString().Replace("Trash", "Restore");
                        TrashBtn.ToolTip = tt;
                    }
                }
            }
        }
        private void LineItemStack_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }
        /// <summary>
        /// Builds a new context menu on every right-click. Each item's Tag is a two-element list of
        /// the row StackPanel and a "Field|Value" string such as "ProposalNum|1234", and every item
        /// uses SetField_Click, which reads that Tag. A row without DesignServicesData loses its
        /// menu.
        /// </summary>
        private void LineItemStack_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is StackPanel)
            {
                StackPanel sp = sender as StackPanel;
                DesignServicesData dp = null;
                if (sp.Tag is DesignServicesData)
                    dp = sp.Tag as DesignServicesData;
                if (dp != null)
                {
                    ContextMenu conMenu = new ContextMenu();

                    // The current value travels after the pipe, so the handler gets both the field
                    // name and the value to start from.
                    MenuItem setProposalNumMi = new MenuItem()
                    {
                        Header = "Set Proposal Number",
                        Tag = new List<object>() { sp, string.Format("{0}|{1}", "ProposalNum", dp.ProposalNum) },
                    };
                    setProposalNumMi.Click += SetField_Click;
                    conMenu.Items.Add(setProposalNumMi);
                    MenuItem setCompanyNameMi = new MenuItem()
                    {
                        Header = "Set Company Name",
                        Tag = new List<object>() { sp, string.Format("{0}|{1}", "CompanyName", dp.CompanyName) },
                    };
                    setCompanyNameMi.Click += SetField_Click;
                    conMenu.Items.Add(setCompanyNameMi);

                    MenuItem setProjNameMi = new MenuItem()
                    {
                        Header = "Set Project Name",
                        Tag = new List<object>() { sp, string.Format("{0}|{1}", "ProjectName", dp.ProjectName) },
                    };
                    setProjNameMi.Click += SetField_Click;
                    conMenu.Items.Add(setProjNameMi);

                    conMenu.Items.Add(new Separator());

                    // View Details carries an empty value, giving the string "View Details|".
                    MenuItem viewDetailsMi = new MenuItem()
                    {
                        Header = "View Details",
                        Tag = new List<object>() { sp, string.Format("{0}|{1}", "View Details", string.Empty) },
                    };
                    viewDetailsMi.Click += SetField_Click;
                    conMenu.Items.Add(viewDetailsMi);

                    MenuItem viewLogMi = new MenuItem()
                    {
                        Header = "View Log",
                        Tag = new List<object>() { sp, string.Format("{0}|{1}", "View Log", dp.ProposalNum) },
                    };
                    viewLogMi.Click += SetField_Click;
                    // View Log is offered only to the Quavivan user class, and only when a log
                    // entry with a non-empty proposal number exists, which costs one database
                    // lookup per right-click.
                    if (_MainWindow.UserInformation.UserClass == "Quavivan")
                    {
                        // The log table name is passed explicitly; the menu item is added only
                        // when an entry comes back that is not null and has a non-empty
                        // ProposalNum.
                        ProposalsLogType log = GALMELIN_Operations.GetProposalLogEntry("Proposals.Log", dp.ProposalNum);
                        if (log != null && log.ProposalNum != string.Empty)
                            conMenu.Items.Add(viewLogMi);
                        else
                        {
                            if (PDU.Instance.DebugBeep)
                                Console.Beep();
                        }
                    }

                    // The menu is attached in the button-down handler, so it is already set on the
                    // row before WPF opens it.
                    sp.ContextMenu = conMenu;
                }
                else
                    sp.ContextMenu = null;
            }
        }
        /// <summary>
        /// The button's Tag is a list of pipe-separated strings whose first field is a UPC. Entries
        /// are counted per trimmed UPC and shown as one line per distinct UPC, with its count and
        /// the component name, in a topmost modal scroll box. For tags "111|a", "111|b" and "222|c"
        /// the output has a "(2)" line for 111 and a "(1)" line for 222.
        /// </summary>
        private void ComponentsBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button && (sender as Button).Tag is List<string>)
            {
                Button b = sender as Button;
                List<string> upcList = b.Tag as List<string>;

                // Build the Component List in a dictionary and count each component:
                string comps = string.Empty;
                Dictionary<string, int> counter = new Dictionary<string, int>();
                foreach (string list in upcList)
                {
                    // Only the text before the first pipe is used; the remaining fields do not
                    // affect the count.
                    List<string> subList = list.Split('|').ToList();
                    string upc = subList[0].Trim();
                    if (!counter.ContainsKey(upc))
                        counter.Add(upc, 1);
                    else
                    {
                        if (counter.ContainsKey(upc))
                            counter[upc]++;
                    }
                }
                // The counters are built. Now build the comps string:
                foreach (KeyValuePair<string,int> kvp in counter)
                {
                    // Each line has the form "(count) name", and the name is taken from
                    // ComponentDataDictionary indexed by the UPC.
                    comps += string.Format("({0}) {1}\n", kvp.Value, ComponentDataDictionary.Instance[kvp.Key].Name);
                }

                // Display the comps:
                ScrollerMsgBox SMB = new ScrollerMsgBox("Components", comps, "Courier New", Brushes.WhiteSmoke, 500, 250);
                SMB.Topmost = true;
                SMB.ShowDialog();
            }
        }
        /// <summary>
        /// Makes the list clickable again, recalculates the layout through WindowSizeChanged and
        /// clears _Selected, so the hover handlers can recolour rows again. The previously selected
        /// row's background is cleared and _SelectedLineItem is replaced with a new empty
        /// StackPanel.
        /// </summary>
        private void ResetView()
        {
            ProposalLineItemStack.IsHitTestVisible = true;
            WindowSizeChanged();
            _Selected = false;
            if (_SelectedLineItem != new StackPanel())
            {
                _SelectedLineItem.Background = Brushes.Transparent;
                _SelectedLineItem = new StackPanel();
            }
        }
        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            ResetView();
        }

        /// <summary>
        /// Search and paging handlers all reload through here, passing false to
        /// PopulateRequestsScroller for the requested page.
        /// </summary>
        private void RequestSearch(int pageNumber)
        {
            PopulateRequestsScroller(_MainWindow, pageNumber, false);
        }
        private void Project_SearchBtn_Click(object sender, RoutedEventArgs e)
        {
            RequestSearch(_PageNumber);
        }

        /// <summary>
        /// Shows or hides the from-date calendar; a calendar in the Hidden state is left as it is.
        /// </summary>
        private void FromDateCalendarBtn_Click(object sender, RoutedEventArgs e)
        {
            if(Req_From_Calendar.Visibility == Visibility.Collapsed)
                Req_From_Calendar.Visibility = Visibility.Visible;
            else if(Req_From_Calendar.Visibility == Visibility.Visible)
                Req_From_Calendar.Visibility = Visibility.Collapsed;

        }
        /// <summary>
        /// Shows or hides the to-date calendar in the same way as the from-date button.
        /// </summary>
        private void ToDateCalendarBtn_Click(object sender, RoutedEventArgs e)
        {
            if (Req_To_Calendar.Visibility == Visibility.Collapsed)
                Req_To_Calendar.Visibility = Visibility.Visible;
            else if (Req_To_Calendar.Visibility == Visibility.Visible)
                Req_To_Calendar.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Writes the picked date into FromDateTb and hides the calendar. Under en-US the short
        /// date string is used; other cultures get month, day and year joined by slashes without
        /// zero padding, so the text box always holds month-first text whatever the machine's
        /// culture.
        /// </summary>
        private void Sold_From_Calendar_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is System.Windows.Controls.Calendar)
            {
                CultureInfo ci = CultureInfo.CurrentCulture;
                System.Windows.Controls.Calendar cal = sender as System.Windows.Controls.Calendar;
                if (ci.ToString().ToUpper() == "EN-US")
                {
                    FromDateTb.Text = cal.SelectedDate.Value.ToShortDateString();
                    cal.Visibility = Visibility.Collapsed;
                }
                else
                {
                    DateTime date = cal.SelectedDate.Value;
                    FromDateTb.Text = $"{date.Month}/{date.Day}/{date.Year}";
                    cal.Visibility = Visibility.Collapsed;
                }
            }
        }
        /// <summary>
        /// Works the same as the from-date handler but fills ToDateTb.
        /// </summary>
        private void Sold_To_Calendar_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is System.Windows.Controls.Calendar)
            {
                CultureInfo ci = CultureInfo.CurrentCulture;
                System.Windows.Controls.Calendar cal = sender as System.Windows.Controls.Calendar;
                if (ci.ToString().ToUpper() == "EN-US")
                {
                    ToDateTb.Text = cal.SelectedDate.Value.ToShortDateString();
                    cal.Visibility = Visibility.Collapsed;
                }
                else
                {
                    DateTime date = cal.SelectedDate.Value;
                    ToDateTb.Text = $"{date.Month}/{date.Day}/{date.Year}";
                    cal.Visibility = Visibility.Collapsed;
                }
            }

        }
        /// <summary>
        /// Checking the date filter makes the date controls fully opaque and clickable again.
        /// </summary>
        private void DateSearchCb_Checked(object sender, RoutedEventArgs e)
        {
            DateStack.Opacity = 1.0;
            DateStack.IsHitTestVisible = true;
        }
        /// <summary>
        /// Unchecking dims the date controls to half opacity, blocks input and hides both
        /// calendars, so no picker stays open while the range is disabled.
        /// </summary>
        private void DateSearchCb_Unchecked(object sender, RoutedEventArgs e)
        {
            DateStack.Opacity = 0.5;
            DateStack.IsHitTestVisible = false;
            Req_To_Calendar.Visibility = Visibility.Collapsed;
            Req_From_Calendar.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Returns every filter to its default and then searches once on the current page. The date
        /// filter is turned off, and its range is set to the whole current year, taken from the SQL
        /// Server clock rather than the local clock.
        /// </summary>
        private void ResetSearch()
        {
            DateSearchCb.IsChecked = false;
            string currentYear = GALMELIN_Operations.GetSQLServerTime().Year.ToString();
            FromDateTb.Text = $"01/01/{currentYear}";
            ToDateTb.Text = $"12/31/{currentYear}";

            SearchProposalNumTb.Text = string.Empty;

            // Each combo box's handler is detached while its index is reset to 0 and reattached
            // afterwards, so the reset does not run those handlers.
            CompanyNameCb.SelectionChanged -= CompanyNameCb_SelectionChanged;
            CompanyNameCb.SelectedIndex = 0;
            CompanyNameCb.SelectionChanged += CompanyNameCb_SelectionChanged;

            SearchProjectNameTb.Text = string.Empty;

            ProposalStatusCb.SelectionChanged -= ProposalStatusCb_SelectionChanged;
            GraphicsStatusCb.SelectionChanged -= GraphicsStatusCb_SelectionChanged;
            DesignServiceCb.SelectionChanged -= DesignServiceCb_SelectionChanged;
            ProposalStatusCb.SelectedIndex = 0;
            GraphicsStatusCb.SelectedIndex = 0;
            DesignServiceCb.SelectedIndex = 0;
            ProposalStatusCb.SelectionChanged += ProposalStatusCb_SelectionChanged;
            GraphicsStatusCb.SelectionChanged += GraphicsStatusCb_SelectionChanged;
            DesignServiceCb.SelectionChanged += DesignServiceCb_SelectionChanged;

            RequestSearch(_PageNumber);
        }
        private void ResetBtn_Click(object sender, RoutedEventArgs e)
        {
            ResetSearch();
        }
        /// <summary>
        /// Does nothing when already on page 1; otherwise jumps to page 1 and searches.
        /// </summary>
        private void FirstBtn_Click(object sender, RoutedEventArgs e)
        {
            if (_PageNumber == 1)
                return;

            _PageNumber = 1;
            RequestSearch(_PageNumber);
        }
        /// <summary>
        /// Never moves below page 1.
        /// </summary>
        private void PrevBtn_Click(object sender, RoutedEventArgs e)
        {
            int temp = _PageNumber - 1;
            if (temp < 1)
                return;

            _PageNumber--;
            RequestSearch(_PageNumber);
        }
        /// <summary>
        /// Works out a page count from _RecordCount and _PageSize; when the next page would pass
        /// it, control goes to LastEntry, which moves to the last page unless it is already there.
        /// </summary>
        private void NextBtn_Click(object sender, RoutedEventArgs e)
        {
            double dividend = Convert.ToDouble(_RecordCount / _PageSize);
            double totalPages = Math.Ceiling(dividend);
            if (_PageNumber + 1 > (Convert.ToInt32(totalPages)))
            {
                LastEntry();
                return;
            }
            _PageNumber++;
            RequestSearch(_PageNumber);
        }
        /// <summary>
        /// The total page count is the record count divided by the page size, rounded up: 45
        /// records at 20 per page gives 2.25, so the last page is 3. Nothing is searched when the
        /// current page already equals that number.
        /// </summary>
        private void LastEntry()
        {
            double dividend = Convert.ToDouble(_RecordCount);
            double divisor = Convert.ToDouble(_PageSize);
            double div = dividend / divisor;
            double totalPages = Math.Ceiling(div);
            if (totalPages < div)
                totalPages++;

            if (_PageNumber == (Convert.ToInt32(totalPages)))
                return;

            _PageNumber = (Convert.ToInt32(totalPages));
            RequestSearch(_PageNumber);
        }
        private void LastBtn_Click(object sender, RoutedEventArgs e)
        {
            LastEntry();
        }
        /// <summary>
        /// Sets the page size from the text of the selected item and restarts at page 1. "All" is
        /// turned into 99999999 so it parses as a number. Sizes above 1000 ask for confirmation
        /// first, quoting _ReportLineitems.Count. When _RecordCount is 0 or the sender is not a
        /// ComboBox, the box goes back to index 0 and no search runs.
        /// </summary>
        private void LinesCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ComboBox && _RecordCount > 0)
            {
                ComboBox cb = sender as ComboBox;
                string item = (cb.Items[cb.SelectedIndex] as ComboBoxItem).Content.ToString();
                string cbTag = item;
                int pageSize = 0;
                if (item == "All")
                    cbTag = "99999999";
                // A label that fails to parse leaves pageSize at 0, because TryParse sets its
                // output to 0 on failure.
                Int32.TryParse(cbTag, out pageSize);
                if (pageSize > 1000)
                {
                    MessageBoxResult result = MessageBox.Show($"{_ReportLineitems.Count} Proposal Records found. Loading that many records may take a long time. Are you sure you want to change the number of lines to {item}", "Number of Lines", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (result == MessageBoxResult.Yes)
                    {
                        _PageSize = pageSize;
                        _PageNumber = 1;
                        RequestSearch(_PageNumber);
                    }
                    else
                    {
                        // Declining moves the selection to index 4; if that changes the index,
                        // this handler runs again for the newly selected item.
                        LinesCb.SelectedIndex = 4;
                    }
                }
                else
                {
                    _PageSize = pageSize;
                    _PageNumber = 1;
                    RequestSearch(_PageNumber);
                }
            }
            else
                LinesCb.SelectedIndex = 0;
        }

        /// <summary>
        /// Pressing Enter in a search text box starts a new search from page 1; the five KeyDown
        /// handlers below all do the same thing.
        /// </summary>
        private void ProjectSearchTb_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                _PageNumber = 1;
                RequestSearch(_PageNumber);
            }
        }

        private void SearchPRNumberTb_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                _PageNumber = 1;
                RequestSearch(_PageNumber);
            }
        }
        private void SearchCompanyNameTb_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                _PageNumber = 1;
                RequestSearch(_PageNumber);
            }
        }

        private void SearchProjectNameTb_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                _PageNumber = 1;
                RequestSearch(_PageNumber);
            }
        }

        private void SearchDesignerTb_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                _PageNumber = 1;
                RequestSearch(_PageNumber);
            }
        }

        private void CloseDetailsRow()
        {
        }
        private void CloseDetailsBtn_Click(object sender, RoutedEventArgs e)
        {
            CloseDetailsRow();
        }
        /// <summary>
        /// Compares CompanyName with companyName case-insensitively, by upper-casing both, across
        /// the dictionary's values, and returns the first match. When nothing matches, or when an
        /// exception is thrown (for example on a null name), it writes the message to the console
        /// and returns a new empty Distributor instead of null, so callers get an empty object in
        /// both cases.
        /// </summary>
        public Distributor GetDistributorFromCompanyName(string companyName, Dictionary<string, Distributor> DistributorDictionary)
        {
            try
            {
                var distributors = from dist in DistributorDictionary.Cast<KeyValuePair<string, Distributor>>() where dist.Value.CompanyName.ToUpper() == companyName.ToUpper() select dist.Value;
                if (distributors.Count() > 0)
                    return distributors.First();
                else
                    return new Distributor();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return new Distributor();
            }
        }

        /// <summary>
        /// Opens the search interface only when TopSearchStack exists and is collapsed; in any
        /// other case it closes the interface, so the button toggles it.
        /// </summary>
        private void SearchQuotesBtn_Click(object sender, RoutedEventArgs e)
        {
            bool open = false;
            if (TopSearchStack != null && TopSearchStack.Visibility == Visibility.Collapsed)
                open = true;
            ToggleInterface(open);
        }

        private void CloseSearchBtn_Click(object sender, RoutedEventArgs e)
        {
            ToggleInterface(false);
        }

        /// <summary>
        /// Opening centres the window, reloads from page 1 and then shows the four panels; closing
        /// only collapses those panels and runs no search.
        /// </summary>
        private void ToggleInterface(bool open)
        {
            if (open)
            {
                CenterWindow();
                _PageNumber = 1;
                RequestSearch(_PageNumber);
                TopSearchStack.Visibility = Visibility.Visible;
                TopHeaderStack.Visibility = Visibility.Visible;
                ProposalsMainStack.Visibility = Visibility.Visible;
                CountStack.Visibility = Visibility.Visible;
            }
            else
            {
                TopSearchStack.Visibility = Visibility.Collapsed;
                TopHeaderStack.Visibility = Visibility.Collapsed;
                ProposalsMainStack.Visibility = Visibility.Collapsed;
                CountStack.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Sets _ShowActive and, only when _open is true, searches again from page 1.
        /// </summary>
        private void ShowActiveCb_Checked(object sender, RoutedEventArgs e)
        {
            _ShowActive = true;
            if (_open)
            {
                _PageNumber = 1;
                RequestSearch(_PageNumber);
            }
        }
        private void ShowActiveCb_Unchecked(object sender, RoutedEventArgs e)
        {
        }
        private void ShowInActiveCb_Checked(object sender, RoutedEventArgs e)
        {
        }
        private void ShowInActiveCb_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// The proposal-number box is cleared before the prompt, so it stays empty even when the
        /// user answers No; Yes searches again from page 1. ConfirmMessage is used for both the
        /// title and the question text.
        /// </summary>
        private void ClearQuoteNumbereBtn_Click(object sender, RoutedEventArgs e)
        {
            SearchProposalNumTb.Text = string.Empty;
            MessageBoxResult result = MessageBox.Show($"{ConfirmMessage}?", ConfirmMessage, MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                _PageNumber = 1;
                RequestSearch(_PageNumber);
            }
        }
        /// <summary>
        /// Resets the company selection to index 0 with its handler detached, so the change runs no
        /// handler and starts no search.
        /// </summary>
        private void ClearCompanynameBtn_Click(object sender, RoutedEventArgs e)
        {
            CompanyNameCb.SelectionChanged -= CompanyNameCb_SelectionChanged;
            CompanyNameCb.SelectedIndex = 0;
            CompanyNameCb.SelectionChanged += CompanyNameCb_SelectionChanged;
        }
    }
}
