/*
 * Builds and runs the parts quote request window. The constructor gathers surcharge data, parts
 * data and distributor data, retrying some loads until they succeed. It then sets controls
 * according to the user's class and fills the combo boxes and the first page of saved requests.
 * Change handlers are attached only once the window has rendered. Part images listed in the parts
 * data are checked against local folders, and missing files can be fetched over SFTP.
 */
using PlayDesignerData.COLOR;
using Renci.SshNet;
using Renci.SshNet.Common;
using System.Windows.Threading;

using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Mail;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Effects;
using System.Windows.Resources;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows.Xps;
using PurchaseManager.DataStructures;
using MimeKit;
using MailKit.Security;
using Renci.SshNet.Sftp;
using MySql.Data.MySqlClient;
using PurchaseManager.Utilities;
using GraphicsHelper;
using PurchaseManager.UI.Forms;

namespace PurchaseManager.UI.Forms
{
    /// <summary>
    /// Interaction logic for PartsQuoteRequest.xaml
    /// </summary>
    public partial class PartsQuoteRequest : Window
    {
        #region Private Class Variables

        /// <summary>
        /// Owning main window, set once in the constructor; its shared surcharge, parts,
        /// distributor and user data are read and sometimes filled from here.
        /// </summary>
        MainWindow _MainWindow;

        /// <summary>
        /// Replaced in the constructor by a fixed list of 26 request form text boxes, in form
        /// order.
        /// </summary>
        List<TextBox> _PRTextBoxes = new List<TextBox>();

        List<PartsTableExt> _ListedPartsList = new List<PartsTableExt>();

        /// <summary>
        /// The current user's distributor, found in the constructor from the user's company
        /// abbreviation.
        /// </summary>
        DistributorCompanyExt _Distributor;

        /// <summary>
        /// Part records keyed by string; CheckPartsImages reads their Thumbnail and FullImage file
        /// names.
        /// </summary>
        Dictionary<string, PartsTableExt> _PurchasePartsDictionary = new Dictionary<string, PartsTableExt>();

        PartRequestRecordExt _LoadedPartRequest;

        Dictionary<string, PartRequestRecordExt> _PartRequestLinetems = new Dictionary<string, PartRequestRecordExt>();

        Dictionary<string, PartsTableExt> _UpdatedPartsTable = new Dictionary<string, PartsTableExt>();

        double _LoadTime = 0;

        /// <summary>
        /// Set in the constructor when the surcharge percentage text is anything other than "0".
        /// </summary>
        bool surcharge = false;
        #endregion

        public string ErrorMessage { get; set; }

        /// <summary>
        /// User names for which TestBtn is shown when the user class is QUAVIVAN.
        /// </summary>
        List<string> AuthorizedTesters = new List<string>() { "TestUser01" };

        #region Public Properties

        public Dictionary<string, FileAttachmentInfoExt> AttachedFiles
        {
            get { return _AttachedFiles; }
            set { _AttachedFiles = value; }
        }
        public double LoadTime
        {
            get { return _LoadTime; }
            set { _LoadTime = value; }
        }
        #endregion

        #region Constructors and Initializers

        string _SelectedCompany = string.Empty;
        string _LineItemFont = "Calibri";
        /// <summary>
        /// The order of steps matters: shared data is loaded first, then the distributor is looked
        /// up, then the lists are filled, and ClearPartRequest runs last, once every list has been
        /// filled.
        /// </summary>
        public PartsQuoteRequest(MainWindow mw)
        {
            InitializeComponent();
            _MainWindow = mw;
            PQTableName = "PartRequests.PQ";

            // Surcharge data is fetched only when the main window has none cached. A null result
            // is retried after a delay with no limit, so the constructor does not finish until a
            // load succeeds.
            if (_MainWindow.SurchargeInformation.Count == 0)
            {
                _MainWindow.SurchargeInformation = GALMELIN_Quavivan.GetSurchargeInformation(PDU.Instance.PlayDesignerApplicationTableName);
                while (_MainWindow.SurchargeInformation == null)
                {
                    Utilities.Utilities.ThreadDelay();
                    _MainWindow.SurchargeInformation = GALMELIN_Quavivan.GetSurchargeInformation(PDU.Instance.PlayDesignerApplicationTableName);
                }
            }
            // This is a string comparison, so "5" sets the flag, and "0.0" also sets it because it
            // is not the exact text "0".
            if (_MainWindow.SurchargeInformation["SurchargePercentage"].Value != "0") surcharge = true;

            // Sound is turned on only for the developer user name.
            if (_MainWindow.UserInformation.User_Name == PDU.Instance.DevUser) _SoundOn = true;
            ColorManager.Instance.ReadListFromXML(_MainWindow.ColorDataPath, false);

            // Any user class other than Quavivan, compared without regard to case, gets the
            // distributor layout. Freight quote fields become read-only and are removed from the
            // tab order, and admin and quote-number controls are hidden.
            if (_MainWindow.UserInformation.UserClass.ToUpper() != "QUAVIVAN")
            {
                TestBtn.Visibility = Visibility.Collapsed;
                SourceSelectionStack.Visibility = Visibility.Collapsed;
                AddPartBtn.Visibility = Visibility.Visible;
                ManagePartsBtn.Visibility = Visibility.Hidden;
                GenerateQuoteNumBtn.Visibility = Visibility.Collapsed;
                ClearQuoteNumBtn.Visibility = Visibility.Collapsed;
                ClearDateBtn.Visibility = Visibility.Hidden;
                ClearFQBtn.Visibility = Visibility.Hidden;
                ClearFQDateBtn.Visibility = Visibility.Hidden;
                ClearFQNumBtn.Visibility = Visibility.Hidden;
                AdministrationTab.Visibility = Visibility.Collapsed;
                FQDateCalendarBtn.Visibility = Visibility.Hidden;
                GenerateFQNumBtn.Visibility = Visibility.Hidden;
                CalcFreightBtn.Visibility = Visibility.Hidden;

                // Freight Quote - Read Only for Distributor Custmer
                FQCarrierCb.IsEnabled = false;
                FQCarrierCb.IsTabStop = false;
                FQDateTb.IsReadOnly = true;
                FQDateTb.IsTabStop = false;
                FQNumTb.IsReadOnly = true;
                FQNumTb.IsTabStop = false;
                FQAmountTb.IsReadOnly = true;
                FQAmountTb.IsTabStop = false;
                FQNotesTb.IsReadOnly = true;
                FQNotesTb.IsTabStop = false;

                EditCarriersBtn.IsEnabled = false;
                EditCarriersBtn.Opacity = 0.3;
                EditCarriersBtn.Visibility = Visibility.Hidden;

                CompanyNameCb.IsEnabled = false;
                cbDistributorContact.IsEnabled = true;
            }
            else
            {
                // In this branch the class is QUAVIVAN, ignoring case. A ManagePurchaseParts value
                // of exactly 2 hides the parts management button.
                if (_MainWindow.UserPermissions.ManagePurchaseParts == 2) ManagePartsBtn.Visibility = Visibility.Hidden;
                if (_MainWindow.UserInformation.UserClass.ToUpper() == "QUAVIVAN")
                {
                    if (AuthorizedTesters.Contains(_MainWindow.UserInformation.User_Name)) TestBtn.Visibility = Visibility.Visible;
                    else TestBtn.Visibility = Visibility.Collapsed;
                    SourceSelectionStack.Visibility = Visibility.Visible;
                    AdministrationTab.Visibility = Visibility.Visible;
                    CompanyNameCb.IsEnabled = true;
                    cbDistributorContact.IsEnabled = true;
                }
                else
                {
                    TestBtn.Visibility = Visibility.Collapsed;
                    SourceSelectionStack.Visibility = Visibility.Collapsed;
                    AdministrationTab.Visibility = Visibility.Collapsed;

                    // Freight Quote - Read Only for Distributor Custmer (DUPLICATE CODE BLOCK)
                    FQCarrierCb.IsEnabled = false;
                    FQCarrierCb.IsTabStop = false;
                    FQDateTb.IsReadOnly = true;
                    FQDateTb.IsTabStop = false;
                    FQNumTb.IsReadOnly = true;
                    FQNumTb.IsTabStop = false;
                    FQAmountTb.IsReadOnly = true;
                    FQAmountTb.IsTabStop = false;
                    FQNotesTb.IsReadOnly = true;
                    FQNotesTb.IsTabStop = false;

                    EditCarriersBtn.IsEnabled = false;
                    EditCarriersBtn.Opacity = 0.3;
                    EditCarriersBtn.Visibility = Visibility.Hidden;

                    CompanyNameCb.IsEnabled = false;
                    cbDistributorContact.IsEnabled = true;
                }
            }

            // LOAD PARTS FROM DATABASE - FOR IMAGES, DESCRIPTION, CALCULATING WEIGHT 

            if (_MainWindow.PartsDictionary.Count == 0)
            {
                _PurchasePartsDictionary = GALMELIN_Quavivan.GetPartsFromDatabase(false, PDU.Instance.PartsTableName);
                while (_PurchasePartsDictionary == null)
                {
                    Utilities.Utilities.ThreadDelay();
                    _PurchasePartsDictionary = GALMELIN_Quavivan.GetPartsFromDatabase(false, PDU.Instance.PartsTableName);
                }
            }
            else
                _PurchasePartsDictionary = _MainWindow.PartsDictionary;

            Q1Stack.Visibility = Visibility.Collapsed;
            OtherDescStack.Visibility = Visibility.Collapsed;

            _PRTextBoxes = new List<TextBox>()
            {
                CompanyAbbrevTb,
                AccountNumTb,
                StateTerritoryTb,
                ProjectNameTb,
                PRDateTb,
                PRNotesTb,
                SiteLocationNameTb,
                SiteAddressLine1Tb,
                SiteAddressLine2Tb,
                SiteCityTb,
                SiteZipTb,
                SiteCountryTb,
                LocationNameTb,
                AddressLine1Tb,
                AddressLine2Tb,
                CityTb,
                ZipTb,
                CountryTb,
                ContactNameTb,
                ContactPhoneTb,
                SalesResponsibleFirstNameTb,
                SalesResponsibleLastNameTb,
                FQNumTb,
                FQDateTb,
                FQAmountTb,
                FQNotesTb
            };

            // Distributor data must be present before GetDistributorFromAbbrev runs, so it is
            // loaded here if the main window has none yet.
            if (_MainWindow.DistributorCompanies.Count == 0) _MainWindow.LoadDistributorData();

            _Distributor = _MainWindow.GetDistributorFromAbbrev(_MainWindow.UserInformation.Company_Abbrev);

            PopulateCbDistributors(false, _Distributor, true);

            PopulateDistributorInformationTab(_Distributor);

            PopulateCompanyNameCb(_MainWindow.UserInformation.Company_Abbrev);

            PopulateFQCarrierCb();

            // Loads the first page of saved requests. The second argument is the negation of
            // _ShowQuavivan.
            PopulatePartRequestDatabase(1, !_ShowQuavivan);

            PopulateComboBoxes();

            // Unlike the checks above, this comparison is case-sensitive, so only the exact text
            // "Quavivan" keeps the distributor selection visible.
            if (_MainWindow.UserInformation.UserClass != "Quavivan") DistributorSelectionStack.Visibility = Visibility.Collapsed;

            ClearPartRequest();
        }

        /// <summary>
        /// These handlers are attached after the first render rather than in the constructor.
        /// Because of this, the selections and text set during construction do not trigger them.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            PartReqTabControl.SelectionChanged += new SelectionChangedEventHandler(PartReqTabControl_SelectionChanged);
            cbDistributors.SelectionChanged += new SelectionChangedEventHandler(CbDistributors_SelectionChanged);
            if (_MainWindow.UserInformation.UserClass.ToUpper() == "QUAVIVAN")
            {                
                // The source table selector is visible only for the QUAVIVAN class, so its handler
                // is attached only for that class.
                cbSourceTable.SelectionChanged += new SelectionChangedEventHandler(CbSourceTable_SelectionChanged);
            }


            // Both search boxes share one key handler.
            ProjectSearchTb.KeyDown += new KeyEventHandler(SearchTb_KeyDown);
            PartReqSearchTb.KeyDown += new KeyEventHandler(SearchTb_KeyDown);

            PartReqNum2Tb.TextChanged += new TextChangedEventHandler(PartReqNum2Tb_TextChanged);
            PartQuoteNum2Tb.TextChanged += new TextChangedEventHandler(PartQuoteNum2Tb_TextChanged);
            PRDate2Tb.TextChanged += new TextChangedEventHandler(PRDate2Tb_TextChanged);
            PRNotes2Tb.TextChanged += new TextChangedEventHandler(PRNotes2Tb_TextChanged);
            FQCarrier2Cb.SelectionChanged += new SelectionChangedEventHandler(FQCarrier2Cb_SelectionChanged);
            FQNum2Tb.TextChanged += new TextChangedEventHandler(FQNum2Tb_TextChanged);
            FQDate2Tb.TextChanged += new TextChangedEventHandler(FQDate2Tb_TextChanged);
            FQAmount2Tb.TextChanged += new TextChangedEventHandler(FQAmount2Tb_TextChanged);
            FQNotes2Tb.TextChanged += new TextChangedEventHandler(FQNotes2Tb_TextChanged);

            // Runs after the handlers are in place, as the last step of the first render.
            GetPartsImagesAsNeeded();
        }

        private void SearchTb_KeyDown(object sender, KeyEventArgs e)
        {
            // Only the Return key starts a search. It always reloads page 1, using the same
            // negated _ShowQuavivan argument as the constructor.
            if (e.Key == Key.Return)
            {
                PopulatePartRequestDatabase(1, !_ShowQuavivan);
            }
        }
        #endregion

        /// <summary>
        /// Paging state for the saved-request list: the page number starts at 1 and the page size
        /// is 50 records.
        /// </summary>
        int _PageNumber = 1;
        int _PageSize = 50;
        int DefaultLinesCbIndex = 0;
        int _RecordCount = 0;
        /// <summary>
        /// Light gray brush made from a hex ARGB string.
        /// </summary>
        Brush ltgray = Converter.GetBrushFromHexString("#FFEBEBEB");
        /// <summary>
        /// Makes the PARTS, THUMBNAIL and FULLIMAGE folders under the image root if they are
        /// missing. It then collects the local paths of image files named in the parts data that
        /// are not on disk. It returns true only when both output lists are empty.
        /// </summary>
        private Boolean CheckPartsImages(out List<FileInfo> MissingThumbnails, out List<FileInfo> MissingFullImages)
        {
            MissingThumbnails = new List<FileInfo>();
            MissingFullImages = new List<FileInfo>();

            string KCDImagesPARTS = PDU.Instance.KCD_IMAGES_Path + @"PARTS\";
            if (!Directory.Exists(KCDImagesPARTS)) Directory.CreateDirectory(KCDImagesPARTS);
            string KCDImagesTHUMBS = KCDImagesPARTS + "THUMBNAIL\\";
            if (!Directory.Exists(KCDImagesTHUMBS)) Directory.CreateDirectory(KCDImagesTHUMBS);
            string KCDImagesFULL = KCDImagesPARTS + "FULLIMAGE\\";
            if (!Directory.Exists(KCDImagesFULL)) Directory.CreateDirectory(KCDImagesFULL);

            foreach (KeyValuePair<string, PartsTableExt> kvp in _PurchasePartsDictionary)
            {
                // A part is skipped when both image names are empty or "---". For example,
                // Thumbnail "a.png" with FullImage "---" is still checked, but only the thumbnail
                // path is tested.
                if ((kvp.Value.Thumbnail == string.Empty || kvp.Value.Thumbnail == "---") && (kvp.Value.FullImage == string.Empty || kvp.Value.FullImage == "---"))
                {
                }
                else
                {
                    string LocalThumbnailPath = KCDImagesTHUMBS + kvp.Value.Thumbnail;
                    string LocalFullPath = KCDImagesFULL + kvp.Value.FullImage;
                    // A "---" name marks an image the part does not have, so that image is never
                    // reported as missing.
                    if (kvp.Value.Thumbnail != "---" && !File.Exists(LocalThumbnailPath)) MissingThumbnails.Add(new FileInfo(LocalThumbnailPath));
                    if (kvp.Value.FullImage != "---" && !File.Exists(LocalFullPath)) MissingFullImages.Add(new FileInfo(LocalFullPath));
                }
            }

            if (MissingThumbnails.Count == 0 && MissingFullImages.Count == 0) return true;
            else return false;
        }

        /// <summary>
        /// Downloads each listed file by name from sourcePath to destinationPath over SFTP, using
        /// the stored credentials after decryption.
        /// </summary>
        private void DownloadFiles(List<FileInfo> FilesToDownload, string sourcePath, string destinationPath)
        {
            // The host, user name and password are held encrypted and decrypted with
            // GALMELIN_Quavivan.Salt. Port 22 is the standard SSH/SFTP port.
            string host = "MB/cdhtu4ZmdUf7TDBcRV2LEu7l9IzoPGyJLylkBDy4=";
            SFTPCredentials creds = new SFTPCredentials()
            {
                Host = Security.Decrypt(host, GALMELIN_Quavivan.Salt),
                Port = 22,
                UserName = Security.Decrypt("l9m78wFy3SKAQGn1f/dDWqLVBGAgbdFpI82wmbsIHa4=", GALMELIN_Quavivan.Salt),
                Password = Security.Decrypt("SVu6iEHVgWWL6sq+l2qqbI==", GALMELIN_Quavivan.Salt)
            };
            // Invoke is synchronous: the whole download loop runs on the UI thread at ContextIdle
            // priority, and the caller waits until every file is done.
            this.Dispatcher.Invoke(() =>
            {

                foreach (FileInfo file in FilesToDownload)
                {
                    // Only the file name is sent; the local folder part of each FileInfo is not
                    // used for the transfer.
                    GTPWEBSRV1.SFTPDownloadFile(creds, file.Name, sourcePath, destinationPath);
                    // Written to the console after each download call, with the size from
                    // FileInfo.Length formatted as text.
                    Console.WriteLine(string.Format("Downloading {0} ({1})", file.Name, Utilities.Utilities.GetFileSizeTextFromLength(file.Length)));
                }

            }, DispatcherPriority.ContextIdle);

        }
    }
}
