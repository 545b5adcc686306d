/*
 * Event handlers for part of the design services window. Selecting an attachment opens it: PNG and
 * JPG files go to a modal image viewer and other files go to Utilities.Utilities.Run. An
 * attachment missing locally is looked up on an SFTP share, downloaded into
 * PDU.Instance.KCD_WORK_Path and then opened from there. The menu handler branches on each item's
 * Tag to clear, load, open or save proposals, run KCD actions, switch layout modes or fill the
 * form with test data. Load and Open replace the shared _DesignServicesData and hold LoadingPR
 * true while the form is repopulated. The remaining handlers drive the bid date calendar and the
 * graphics panel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using PurchaseManager.DataStructures;
using PurchaseManager.UI.Helpers;
using PurchaseManager.UI.Help;
using PurchaseManager.Utilities;
using System.Xml.Linq;
using System.Globalization;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Threading;

namespace PurchaseManager.UI.Forms
{
    /// <summary>
    /// Interaction logic for DesignServicesForm1.xaml
    /// </summary>
    public partial class DesignServicesForm1 : Window
    {
        #region Event Triggers

        /// <summary>
        /// Handles a click on an attachment row. The row's Tag decides the path taken: a
        /// FileAttachmentInfoExt can fall back to the SFTP share, while a plain FileInfo is only
        /// looked for on disk. The selection is reset at the end so the same row can be picked
        /// again.
        /// </summary>
        private void AttachmentListView_SelectionChanged(object sender, SelectionChangedEventArgs e) {

            // File Share SFTP Server
            string key = @"ENCRYPTED_SFTP_HOST_PLACEHOLDER";
            // The credentials are built on every call, before the handler knows whether a download
            // is needed. Each text value is passed through Security.Decrypt with
            // GALMELIN_Quavivan.Salt, and port 22 is the standard SSH/SFTP port.
            SFTPCredentials sftpCreds = new SFTPCredentials() {
                Host = Security.Decrypt(key, GALMELIN_Quavivan.Salt),
                Port = 22,
                UserName = Security.Decrypt("ENCRYPTED_SFTP_USERNAME_PLACEHOLDER", GALMELIN_Quavivan.Salt),
                Password = Security.Decrypt("ENCRYPTED_SFTP_PASSWORD_PLACEHOLDER", GALMELIN_Quavivan.Salt)
            };

            if (sender is ListView) {
                ListView lv = sender as ListView;

                // Resetting the selection at the end raises this event again with SelectedIndex
                // -1, and this check makes that second call do nothing.
                if (lv.SelectedIndex >= 0) {
                    ListViewItem lvi = lv.Items[lv.SelectedIndex] as ListViewItem;

                    if (lvi.Tag is FileAttachmentInfoExt) {
                        FileAttachmentInfoExt fileInfo = lvi.Tag as FileAttachmentInfoExt;
                        // The last four characters are taken as the extension. For example
                        // "plan.png" gives ".png", which ToUpper turns into ".PNG". A name such as
                        // "a.jpeg" gives "jpeg", which matches no case and goes to the default
                        // branch.
                        string fileType = fileInfo.Filename.Substring(fileInfo.Filename.Length - 4, 4);
                        // DirectoryName is joined to the file name with a backslash, so it is
                        // expected to have no trailing separator.
                        string filePath = $@"{fileInfo.DirectoryName}\{fileInfo.Filename}";
                        // The remote folder is keyed by purchase. For example, PurchaseID 1234
                        // gives \PROPOSALS\1234\ATTACHMENTS\.
                        string sftpPath = $@"\PROPOSALS\{fileInfo.PurchaseID}\ATTACHMENTS\";

                        FileInfo fi = new FileInfo(filePath);

                        // Only a file that exists and has a length above zero is opened locally. A
                        // zero-length file is handled the same way as a missing one and goes to
                        // the SFTP lookup.
                        if (File.Exists(filePath) && fi != null && fi.Exists && fi.Length > 0) {
                            switch (fileType.ToUpper()) {
                                case ".PNG":
                                case ".JPG":
                                    // The image is loaded from an absolute file URI, and its clone
                                    // is what the viewer gets.
                                    BitmapImage bi = new BitmapImage(new Uri(filePath, UriKind.Absolute));
                                    BitmapImage bi2 = bi.Clone();

                                    Image img = new Image();
                                    img.Source = bi2;

                                    ComponentRasterViewer crv = new ComponentRasterViewer(img, fi.Name);
                                    // ShowDialog blocks, so the selection is not reset until the
                                    // viewer is closed.
                                    crv.ShowDialog();
                                    break;
                                default:
                                    // Any extension other than PNG or JPG is passed to
                                    // Utilities.Utilities.Run with both flags false.
                                    Utilities.Utilities.Run(filePath, false, false);
                                    break;
                            }
                        }
                        else {
                            // File Not Found, search SFTP share
                            string sftpFileName = fi.Name;
                            // The remote lookup uses only the file name under the purchase folder.
                            // If the server does not have the file, nothing is shown to the user.
                            if (GTPWEBSRV1.ExistsSFTPFile(sftpCreds, sftpFileName, sftpPath)) {
                                // SFTP Download file into KCD WORK PATH
                                GTPWEBSRV1.SFTPDownloadFile(sftpCreds, sftpFileName, sftpPath, PDU.Instance.KCD_WORK_Path);

                                // Show downloaded image/file
                                if (File.Exists($@"{PDU.Instance.KCD_WORK_Path}{sftpFileName}")) {

                                    if (sftpFileName != string.Empty) {

                                        // From here on, filePath points at the downloaded copy. In
                                        // the else branch below it still holds the original local
                                        // path, so that path is what the message reports.
                                        filePath = $@"{PDU.Instance.KCD_WORK_Path}{sftpFileName}";

                                        fi = new FileInfo(filePath);

                                        if (File.Exists(filePath) && fi != null && fi.Exists && fi.Length > 0) {
                                            // The row's Tag object is pointed at the downloaded
                                            // copy. A later selection of the same row then passes
                                            // the local check at the top and does not download
                                            // again.
                                            fileInfo.Filename = sftpFileName;
                                            fileInfo.DirectoryName = PDU.Instance.KCD_WORK_Path;

                                            // fileType still comes from the original name, which
                                            // is the same name as the download because fi.Name was
                                            // used for it.
                                            switch (fileType.ToUpper()) {
                                                case ".PNG":
                                                case ".JPG":
                                                    BitmapImage bi = new BitmapImage(new Uri(filePath, UriKind.Absolute));

                                                    BitmapImage bi2 = bi.Clone();

                                                    Image img = new Image();
                                                    img.Source = bi2;

                                                    ComponentRasterViewer crv = new ComponentRasterViewer(img, fi.Name);
                                                    crv.ShowDialog();
                                                    break;
                                                default:
                                                    Utilities.Utilities.Run(filePath, false, false);
                                                    break;
                                            }
                                        }
                                    }
                                }
                                else
                                    MessageBox.Show($"Unable to locate the file:\n{filePath}", "File Not Found");
                            }
                        }

                    }
                    else if (lvi.Tag is FileInfo) {
                        // FileInfo rows have no remote fallback. A missing or empty file only
                        // produces the message below.
                        FileInfo fileInfo = lvi.Tag as FileInfo;
                        string fileType = fileInfo.Name.Substring(fileInfo.Name.Length - 4, 4);

                        if (File.Exists(fileInfo.FullName) && fileInfo != null && fileInfo.Exists && fileInfo.Length > 0) {
                            switch (fileType.ToUpper()) {
                                case ".PNG":
                                case ".JPG":
                                    BitmapImage bi = new BitmapImage(new Uri(fileInfo.FullName, UriKind.Absolute));
                                    BitmapImage bi2 = bi.Clone();

                                    Image img = new Image();
                                    img.Source = bi2;

                                    ComponentRasterViewer crv = new ComponentRasterViewer(img, fileInfo.Name);
                                    crv.ShowDialog();
                                    break;
                                default:
                                    Utilities.Utilities.Run(fileInfo.FullName, false, false);
                                    break;
                            }
                        }
                        else {
                            MessageBox.Show($"Unable to locate the file:\n{fileInfo.FullName}", "File Not Found");
                        }
                    }
                    // Clearing the selection lets the user click the same attachment again and
                    // still get a SelectionChanged event.
                    lv.SelectedIndex = -1;
                }
            }
        }

        #endregion

        #region Calendar & Buttons

        /// <summary>
        /// Menu items are told apart by their Tag, not their visible header. A null Tag becomes an
        /// empty string, which matches no case, so the click is ignored.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e) {
            MenuItem mi = (sender as MenuItem);

            if (mi != null) {
                mi = sender as MenuItem;

                string Header = (mi.Tag != null) ? mi.Tag.ToString() : string.Empty;

                switch (Header) {
                    case "New":
                        string _message = $"Are you sure you want to start a new request, clearing all data?";
                        MessageBoxResult deleteResult = MessageBox.Show(_message, "New", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (deleteResult == MessageBoxResult.Yes) {
                            // The form is cleared only after the user confirms with Yes.
                            ClearDesignServices();
                        }
                        break;
                    case "Load Proposal":
                        // The dashboard reads from the "Proposals" source. Open Proposal below
                        // does the same with "Proposals.Saved". After the dialog closes, OpenPR
                        // tells whether a proposal was chosen.
                        ProposalsDashboard pdLoad = new ProposalsDashboard(_MainWindow, "Proposals", true, true);
                        pdLoad.ShowDialog();

                        if (pdLoad.OpenPR) {
                            // LoadingPR stays true while PopulateDesignServicesData fills the
                            // controls and is set back to false once it returns.
                            LoadingPR = true;

                            _DesignServicesData = pdLoad.SelectedProposal;
                            // Graphics is forced off on the loaded proposal before the form is
                            // populated from it.
                            _DesignServicesData.Graphics = false;

                            PopulateDesignServicesData(_DesignServicesData, false);

                            LoadingPR = false;
                        }
                        break;
                    case "Open Proposal":
                        ProposalsDashboard pdOpen = new ProposalsDashboard(_MainWindow, "Proposals.Saved", true, true);
                        pdOpen.ShowDialog();

                        if (pdOpen.OpenPR) {
                            LoadingPR = true;

                            _DesignServicesData = pdOpen.SelectedProposal;
                            _DesignServicesData.Graphics = false;

                            PopulateDesignServicesData(_DesignServicesData, false);

                            LoadingPR = false;
                        }

                        break;
                    case "Save Proposal":
                        // If the form cannot be turned into a DesignServicesData, the result is
                        // null and the save stops without a prompt.
                        DesignServicesData _DSDTemp = GetDesignServicesDataFromForm();
                        if (_DSDTemp != null) {
                            string _saveMessage = $"Are you sure you want to save the {_ActiveTitle}?";
                            MessageBoxResult saveResult = MessageBox.Show(_saveMessage, "Save", MessageBoxButton.YesNo, MessageBoxImage.Question);
                            if (saveResult == MessageBoxResult.Yes) {
                                if (!Directory.Exists(PDU.Instance.KCD_WORK_Path)) Directory.CreateDirectory(PDU.Instance.KCD_WORK_Path);
                                // Saves go to a PROPOSALS folder under the work path, created if
                                // missing. For example, ProposalNum "P100" gives the preview file
                                // <work path>PROPOSALS\P100.kcd.
                                string xDir = $"{PDU.Instance.KCD_WORK_Path}PROPOSALS\\";
                                if (!Directory.Exists(xDir)) Directory.CreateDirectory(xDir);

                                string xPreviewFilename = $"{xDir}{_DSDTemp.ProposalNum}.kcd";
                                // The KCD file is written first, and the data source calls follow.
                                XDocument _KCDDoc = SaveKCD(_DSDTemp, true, xPreviewFilename);

                                string xStatus = string.Empty;
                                string xStatus2 = string.Empty;
                                string xStatus3 = string.Empty;
                                string xStatus4 = string.Empty;

                                // The same protocol key selects the main insert and, below, the
                                // "Details", "AttachedFiles" and "KCD" entries of
                                // PDU.Instance.ProposalDataSource.
                                string xPRotocolType = "Proposals.Saved";

                                // The extension status is appended to this status, so an error
                                // message from either call is kept.
                                xStatus = GALMELIN_Operations.CreateProposal(_DSDTemp, _MainWindow.UserInformation.User_Name, xPRotocolType);
                                xStatus += GALMELIN_Operations.CreateProposalExt(_DSDTemp, "ProposalsExt.Saved");

                                // The detail, attachment and KCD inserts run only when their lists
                                // have entries. An empty list leaves its status empty, which
                                // counts as success.
                                if (_DSDTemp.ManualStructuresList.Count > 0)
                                    xStatus2 = GALMELIN_Operations.CreateProposalDetails(_DSDTemp, PDU.Instance.ProposalDataSource[xPRotocolType]["Details"]);

                                if (_DSDTemp.AttachedFiles.Count > 0)
                                    xStatus3 = GALMELIN_Operations.CreateProposalAttachedFiles(_DSDTemp, PDU.Instance.ProposalDataSource[xPRotocolType]["AttachedFiles"]);

                                if (_DSDTemp.DesignTabDataList.Count > 0) {
                                    xStatus4 = GALMELIN_Operations.CreateProposalDetails(_DSDTemp, PDU.Instance.ProposalDataSource[xPRotocolType]["KCD"]);
                                }

                                // Each call returns an empty string on success. The save is
                                // reported as successful only when all four statuses are empty.
                                if (xStatus == string.Empty && xStatus2 == string.Empty && xStatus3 == string.Empty && xStatus4 == string.Empty)
                                    MessageBox.Show("Proposal Saved",
                                                    "Success",
                                                     MessageBoxButton.OK);
                                else {
                                    // The error text lists the statuses in this order: main plus
                                    // extension, details, KCD, then attached files.
                                    string xMessage = string.Format("Errors detected while attempting to Save Proposal.\n\n{0}\n\n{1}\n\n{2}\n\n{3}",
                                                                     xStatus, xStatus2, xStatus4, xStatus3);
                                    // The errors are shown in a scrolling 700 by 400 box so that
                                    // long messages stay readable.
                                    ScrollerMsgBox _Output = new ScrollerMsgBox("Errors Detected",
                                                                                 xMessage,
                                                                                 "Arial",
                                                                                 Brushes.WhiteSmoke,
                                                                                 700,
                                                                                 400);
                                    _Output.ShowDialog();
                                }
                            }
                        }
                        break;
                    case "Add KCD":
                        // Add KCD passes null, Save KCD uses the overload with no arguments, and
                        // Print KCD to PDF passes true.
                        AddKCD(null);
                        break;
                    case "Save KCD":
                        SaveKCD();
                        break;
                    case "Print KCD to PDF":
                        CreateDesignServiceOutputPDF(true);
                        break;
                    case "Exit":
                        Close();
                        break;
                    // Every layout-mode item passes its own Tag string unchanged to
                    // UpdateLayoutByMode. Poster and Graphics share the same branch.
                    case "AuditRelock":
                        UpdateLayoutByMode(Header);
                        break;
                    case "Audit":
                        UpdateLayoutByMode(Header);
                        break;
                    case "Revision":
                        UpdateLayoutByMode(Header);
                        break;
                    case "Re-Lock":
                        UpdateLayoutByMode(Header);
                        break;
                    case "Price Update":
                        UpdateLayoutByMode(Header);
                        break;
                    case "Poster":
                    case "Graphics":
                        UpdateLayoutByMode(Header);
                        break;
                    case "Test Data":
                        // A random eight-digit number is prefixed with "P" to make a test project
                        // number.
                        ProjectNumberTb.Text = $"P{Utilities.Utilities.GetRandomNumber(10000000d, 99999999d).ToString()}";

                        OptionCbStack.Visibility = Visibility.Collapsed;
                        PhaseCbStack.Visibility = Visibility.Collapsed;

                        // The leading "P" is dropped so the digits can be reused. For example,
                        // "P12345678" gives "12345678", which becomes "TEST - DO NOT PROCESS
                        // G12345678" when DesignServicesCb index 1 is selected.
                        string _TestProjNumber = ProjectNumberTb.Text.Substring(1, ProjectNumberTb.Text.Length -1);

                        // DesignServicesCb index 0, 1 or 2 picks which test fields are filled, and
                        // the name prefix P, G or A. Any other index only gets the shared fields
                        // after the switch.
                        switch (DesignServicesCb.SelectedIndex) {
                            case 0:
                                ProjectNameTb.Text = $"TEST - DO NOT PROCESS P{_TestProjNumber}";
                                Thread.Sleep(15);
                                // Each random switch is turned on only when the converted result
                                // equals 1. Short pauses separate the successive GetRandomNumber
                                // calls.
                                ADASwitch.IsChecked = (Convert.ToInt32(Utilities.Utilities.GetRandomNumber(0, 1d)) == 1);
                                Thread.Sleep(15);
                                ACAD2DSwitch.IsChecked = (Convert.ToInt32(Utilities.Utilities.GetRandomNumber(0, 1d)) == 1);
                                Thread.Sleep(15);
                                SQFTSwitch.IsChecked = (Convert.ToInt32(Utilities.Utilities.GetRandomNumber(0, 1d)) == 1);
                                Thread.Sleep(15);
                                PlayAdvSwitch.IsChecked = (Convert.ToInt32(Utilities.Utilities.GetRandomNumber(0, 1d)) == 1);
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
                                ProjectNameTb.Text = $"TEST - DO NOT PROCESS G{_TestProjNumber}";
                                ADASwitch.IsChecked = true;
                                ACAD2DSwitch.IsChecked = false;
                                ChildCapSwitch.IsChecked = true;
                                FallHeightSwitch.IsChecked = true;
                                SQFTSwitch.IsChecked = false;
                                PlayAdvSwitch.IsChecked = false;
                                Thread.Sleep(15);
                                FlyThruSwitch.IsChecked = (Convert.ToInt32(Utilities.Utilities.GetRandomNumber(0, 1d)) == 1);
                                GraphicsTypeCb.SelectedIndex = Convert.ToInt32(Utilities.Utilities.GetRandomNumber(0, 2d));
                                GraphicsFormatCb.SelectedIndex = Convert.ToInt32(Utilities.Utilities.GetRandomNumber(0, 1d));
                                PerimeterCb.SelectedIndex = Convert.ToInt32(Utilities.Utilities.GetRandomNumber(0, 4d));
                                GraphicsNotesTb.Text = $"Enhance, enhance!";
                                break;
                            case 2:
                                ProjectNameTb.Text = $"TEST - DO NOT PROCESS A{_TestProjNumber}";
                                ACAD2DSwitch.IsChecked = false;
                                break;
                        }

                        UZ_WidthTb.Text = Utilities.Utilities.GetRandomNumber(60d, 120d).ToString();
                        UZ_LengthTb.Text = Utilities.Utilities.GetRandomNumber(30d, 60d).ToString();
                        Thread.Sleep(15);
                        
                        ProjectStandardCb.SelectedIndex = 0;
                        Thread.Sleep(15);
                        ProjectAgeRangeCb.SelectedIndex = 1;
                        Thread.Sleep(15);
                        ProjectTypeCb.SelectedIndex = Convert.ToInt32(Utilities.Utilities.GetRandomNumber(1, 10d));
                        Thread.Sleep(15);
                        OptionCb.SelectedIndex = 0;
                        PhaseCb.SelectedIndex = 0;
                        // The date comes from the SQL Server clock, not the local machine. It is
                        // written as month/day/year without leading zeros, so month 3, day 7
                        // becomes "3/7/" followed by the year.
                        DateTime _Today = GALMELIN_Operations.GetSQLServerTime();
                        BidSubmissionDateTb.Text = $"{_Today.Month}/{_Today.Day}/{_Today.Year}";
                        // Request type is left unselected on purpose, while the other combo boxes
                        // get fixed or random indexes.
                        RequestTypeCb.SelectedIndex = -1;
                        PurchaseContractCb.SelectedIndex = 0;
                        RetailBudgetTb.Text = Utilities.Utilities.GetRandomNumber(10000d, 150000d).ToString();

                        // Delivery, install and sales contact fields are filled for every
                        // selection except DesignServicesCb index 2.
                        if (DesignServicesCb.SelectedIndex != 2)
                        {
                            DeliveryLocationNameTb.Text = "Sample Vendor Inc";
                            DeliveryAddressLine1Tb.Text = "100 Example Street";
                            DeliveryAddressLine2Tb.Text = "";
                            DeliveryCityTb.Text = "Sampleville";
                            DeliveryStateTb.Text = "OR";
                            DeliveryZipTb.Text = "99999";
                            DeliveryCountryTb.Text = "US";
                            InstallLocationNameTb.Text = "Sample Park";
                            InstallAddressLine1Tb.Text = "200 Example Avenue";
                            InstallAddressLine2Tb.Text = "";
                            InstallCityTb.Text = "Sampleville";
                            InstallStateTb.Text = "OR";
                            InstallZipTb.Text = "99999";
                            InstallCountryTb.Text = "US";
                            SalesResponsibleFirstNameTb.Text = "Jane";
                            SalesResponsibleLastNameTb.Text = "Doe";
                            GeneralNotesTb.Text = $"All your playgrounds are belong to us!";
                        }

                        break;
                    case "Clear Validation":
                        ClearValidation();
                        break;
                    case "Design Services Help":
                        DesignServicesHelp _DSHelp = new DesignServicesHelp(_MainWindow);
                        _DSHelp.ShowDialog();
                        break;
                }
            }
        }

        /// <summary>
        /// Toggles the calendar only between Collapsed and Visible. Any other visibility state is
        /// left as it is. Exceptions are written to the console and not shown to the user.
        /// </summary>
        private void BidSubmissionCalendarBtn_Click(object sender, RoutedEventArgs e) {
            try {
                if (BidSubmissionCalendar.Visibility == Visibility.Collapsed)
                    BidSubmissionCalendar.Visibility = Visibility.Visible;
                else if (BidSubmissionCalendar.Visibility == Visibility.Visible)
                    BidSubmissionCalendar.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex) {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Writes the picked date into the bid date box and hides the calendar. If the selection is
        /// cleared, SelectedDate is null, so .Value throws, and the catch logs the exception to the
        /// console.
        /// </summary>
        private void BidSubmissionCalendar_SelectedDatesChanged(object sender, SelectionChangedEventArgs e) {
            try {
                if (sender is System.Windows.Controls.Calendar) {
                    CultureInfo _Culture = CultureInfo.CurrentCulture;
                    System.Windows.Controls.Calendar cc = (sender as System.Windows.Controls.Calendar);

                    // Under en-US the short date format already gives month/day/year. Other
                    // cultures build that order by hand, so the box always holds a month/day/year
                    // date. For example, 7 March is written as "3/7/" followed by the year, not in
                    // a day-first order.
                    if (_Culture.ToString().ToUpper() == "EN-US") {
                        BidSubmissionDateTb.Text = cc.SelectedDate.Value.ToShortDateString();
                        cc.Visibility = Visibility.Collapsed;
                    }
                    else {
                        DateTime dt = cc.SelectedDate.Value;
                        BidSubmissionDateTb.Text = $"{dt.Month}/{dt.Day}/{dt.Year}";
                        cc.Visibility = Visibility.Collapsed;
                    }
                }
            }
            catch (Exception ex) {
                Console.WriteLine(ex.Message);
            }
        }

        #endregion

        #region Selection Changes

        /// <summary>
        /// The graphics panel follows the state of PosterSwitch, not the sender's selection. The
        /// null check skips the update while PosterSwitch is not yet set. An indeterminate
        /// IsChecked counts as unchecked through GetValueOrDefault.
        /// </summary>
        private void PosterCb_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (PosterSwitch != null) {
                if (PosterSwitch.IsChecked.GetValueOrDefault()) {
                    GraphicsDataStack.Visibility = Visibility.Visible;
                }
                else {
                    GraphicsDataStack.Visibility = Visibility.Collapsed;
                }
            }
        }

        #endregion
    }
}
