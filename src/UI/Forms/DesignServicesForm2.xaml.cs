/*
 * Sets up a window for entering a design-services request and fills its default state before the
 * user sees it. The constructor loads options onto the main window and shows tester-only controls
 * by user name. It then makes sure the work folders exist, waits for the vault entries, and fills
 * the distributor and contact fields. Last, it sets default sizes and folder paths and picks the
 * service type from the mode. Once the window is first drawn, it reapplies the layout, attaches
 * the selection and switch handlers, and fills in a proposal number.
 */
using Microsoft.Win32;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using PdfSharp;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using SQLTables;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Xml.Linq;
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;
using PlayDesignerData.COLOR;

namespace PurchaseManager.UI.Forms
{
    /// <summary>
    /// Interaction logic for DesignServicesForm2.xaml
    /// </summary>
    public partial class DesignServicesForm2 : Window
    {
        /// <summary>
        /// Set once in the constructor and used for the options, user details, distributor lookup
        /// and the cached contact list.
        /// </summary>
        private MainWindow _MainWindow;
        private Boolean _PreviewMode = false;
        /// <summary>
        /// Stays "Proposal" unless the constructor receives a non-empty mode string.
        /// </summary>
        private string _Mode = "Proposal";          // Proposal, Graphics, Poster, AuditRelock
        private Int32 _KCDCount = 0;
        private MemoryStream _KCD_MemoryStream = null;
        private string _KCD_Filename = string.Empty;
        private string _KCD_FullPath = string.Empty;
        private XDocument _KCD_XDocument = null;
        private Dictionary<string, PlayDesignerUserExt> _PlayDesignerUsers = new Dictionary<string, PlayDesignerUserExt>();      
        private List<string> _FilesToDelete = new List<string>();
        private XElement _ClientLetter = null;
        private XElement _Underlay = null;
        private XElement _Custom3DViews = null;
        private XElement _GeneralOutput = null;
        private Boolean _ShowGraphicsMsg = false;
        private Boolean _LoadingPR = false;

        private DesignServicesData _DesignServicesData = new DesignServicesData();
        private List<TextBox> _ReqProjectTextBoxes = new List<TextBox>();
        private List<TextBox> _ReqDistributorTextBoxes = new List<TextBox>();
        private List<TextBox> _ReqDeliveryTextBoxes = new List<TextBox>();
        private List<TextBox> _ReqInstallTextBoxes = new List<TextBox>();
        private List<ComboBox> _ReqProjectComboBoxes = new List<ComboBox>();
        private List<ComboBox> _ReqGraphicsComboBoxes = new List<ComboBox>();
        private Dictionary<string, List<String>> _KCDStructureIndex = new Dictionary<string, List<String>>();
        /// <summary>
        /// These properties wrap their backing fields. The constructor clears AttachedFiles and
        /// KCDStructureIndex and fills ProposalVault by polling.
        /// </summary>
        public bool LoadingPR { get => _LoadingPR; set => _LoadingPR = value; }
        public System.Collections.Generic.Dictionary<string, PurchaseManager.DataStructures.FileAttachmentInfoExt> AttachedFiles { get => _AttachedFiles; set => _AttachedFiles = value; }
        public System.Collections.Generic.Dictionary<string, PurchaseManager.DataStructures.AttachmentData> AttachedByteArrays { get => _AttachedByteArrays; set => _AttachedByteArrays = value; }
        public System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> KCDStructureIndex { get => _KCDStructureIndex; set => _KCDStructureIndex = value; }
        public System.Collections.Generic.Dictionary<string, SQLTables.PurchaseVault> ProposalVault { get => _ProposalVault; set => _ProposalVault = value; }
        private XDocument _xKCD = null;

        public DesignServicesForm2(MainWindow mw, WaitWindow ww, string mode, List<FileInfo> kcdfiles, Boolean preview)
        {
            InitializeComponent();

            _MainWindow = mw;
            
            // The options are fetched again each time this window opens and stored on the main
            // window, so the graphics message lines shown here come from that fresh read.
            _MainWindow.PM_Options = Utilities.GALMELIN_Operations.GetPurchaseManagerOptions(PDU.Instance.PM_OptionsTableName);
            _ShowGraphicsMsg = _MainWindow.PM_Options.ShowGraphicsMsg;
            GraphicsMsgLine1.Text = _MainWindow.PM_Options.GraphicsMsgLine1;
            GraphicsMsgLine2.Text = _MainWindow.PM_Options.GraphicsMsgLine2;
            S1SurfacingDepthCb.Visibility = Visibility.Hidden;
            S1SurfacingDepthLbl.Visibility = Visibility.Hidden;

            AppVersionTb.Text = mw.AppVersionTb.Text;

            // The command to update the graphics message is visible only for the developer account
            // or one other named account; everyone else gets it collapsed, taking no layout space.
            if (PDU.Instance.User_Name == PDU.Instance.DevUser || PDU.Instance.User_Name == "Pat.Sample")
                UpdateGraphicsMsgCmd.Visibility = Visibility.Visible;
            else
                UpdateGraphicsMsgCmd.Visibility = Visibility.Collapsed;

            // The wait window is hidden and closed here, while the rest of the setup runs on this
            // thread.
            if (ww != null)
            {
                ww.Visibility = Visibility.Collapsed;
                ww.Close();
            }

            InsertTestDataCommand.Visibility = Visibility.Collapsed;

            // Testers and design managers are merged into one list that is only checked with
            // Contains, so a name listed in both does no harm.
            List<string> auth = new List<string>(); // Authorized Testers
            foreach (var t in PDU.Instance.Testers)
                auth.Add(t);
            foreach (var md in _MainWindow.DesignMgrs)
                auth.Add(md);

            // Together with the check below, this leaves the test stack visible for the developer
            // and for anyone in the merged list. For example, a design manager who is not the
            // developer is collapsed here and made visible again below.
            if (_MainWindow.UserInformation.User_Name != PDU.Instance.DevUser)
                TestModeStack.Visibility = Visibility.Collapsed;

            if (_MainWindow.UserInformation.User_Name == PDU.Instance.DevUser || auth.Contains(_MainWindow.UserInformation.User_Name))
            {
                InsertTestDataCommand.Visibility = Visibility.Visible;
                TestModeStack.Visibility = Visibility.Visible;
            }

            // Plain string joining, so the work path must end with a backslash. For example,
            // "C:\Work\" gives "C:\Work\PROPOSALS\".
            string tempProposalPath = PDU.Instance.KCD_WORK_Path + "PROPOSALS\\";

            if (!Directory.Exists(PDU.Instance.KCD_WORK_Path))
                Directory.CreateDirectory(PDU.Instance.KCD_WORK_Path);

            if (!Directory.Exists(tempProposalPath))
                Directory.CreateDirectory(tempProposalPath);

            // Get Proposal Vault
            _ProposalVault = Utilities.GALMELIN_Operations.GetPurchaseVaultEntries(PDU.Instance.VaultTableName);
            // Wait for result
            while (_ProposalVault == null)
            {
                // Retries until the lookup returns non-null, with no retry limit. The window's
                // constructor stays blocked until then.
                Utilities.Utilities.ThreadDelay();
                _ProposalVault = Utilities.GALMELIN_Operations.GetPurchaseVaultEntries(PDU.Instance.VaultTableName);
            }

            // Needs _MainWindow to be set, which happens above.
            InitDistAndContactInformation();
            
            SubmitBtn.Opacity = 1;
            SubmitBtn.IsEnabled = true;

            DistributorSelectionStack.Visibility = Visibility.Collapsed;
            KCDContentControl.Visibility = Visibility.Collapsed;
            ControlRow.Height = new GridLength(34);
            UpdateLayout();
            // Both collections start empty for this window.
            AttachedFiles.Clear();
            KCDStructureIndex.Clear();
            ColorManager.ReadColorSchemesFromXML(_MainWindow.SupportPath);

            PopulateObjectLists();
            PopulateComboBoxes();

            Height = 700;
            ProjectInfoScroller.Height = 351;
            StretchAttStack.Height = 365;
            GraphicsDataStack.Visibility = Visibility.Collapsed;
            SizeChanged += Window_SizeChanged;

            // Dropdown defaults
            ProfileLocationTb.Text = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + "\\";
            MyDocsLocationTb.Text = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "\\";
            DesktopLocationTb.Text = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + "\\";
            WorkLocationTb.Text = PDU.Instance.KCD_WORK_Path;
            SearchLocationTb.Text = _MainWindow.SearchPath;

            if (mode != string.Empty)
                _Mode = mode;

            // Default Mode
            if ((_Mode == string.Empty || _Mode == "Proposal") && PosterSwitch.IsChecked == false)
                DesignServicesCb.SelectedIndex = 0;
            else if (_Mode == "Graphics" || _Mode == "Poster" || PosterSwitch.IsChecked == true)
                DesignServicesCb.SelectedIndex = 1;
            else if (_Mode == "AuditRelock")
                DesignServicesCb.SelectedIndex = 2;

            UpdateLayoutByMode(_Mode);

            // Outside preview mode, the option and phase pickers are hidden.
            if (preview == true)
                _PreviewMode = true;
            else
            {
                OptionCbStack.Visibility = Visibility.Collapsed;
                PhaseCbStack.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Runs after the first render. The selection handlers are attached only now, so the
        /// defaults set in the constructor do not trigger them.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            UpdateLayoutByMode(_Mode);
            DesignServicesCb.SelectionChanged += DesignServicesCb_SelectionChanged;
            RequestTypeCb.SelectionChanged += RequestTypeCb_SelectionChanged;
            Topmost = false;
            // Default Proposal Number
            if (_PreviewMode == false && ProposalNumberTb.Text.Trim() == string.Empty)
                ProposalNumberTb.Text = $"{Utilities.Utilities.GenerateProposalNumber(10000000, 99999999)}";
            // Checked and Unchecked both go to the same handler, which decides by reading
            // IsChecked.
            ElevationsSwitch.Checked += ElevationsSwitch_Checked;
            ElevationsSwitch.Unchecked += ElevationsSwitch_Checked;
        }

        /// <summary>
        /// When the switch is off, the elevation views are dimmed to 0.3 and made unclickable. All
        /// five view boxes are also cleared, so no hidden selection stays checked.
        /// </summary>
        private void ElevationsSwitch_Checked(object sender, RoutedEventArgs e)
        {
            if (ElevationsSwitch.IsChecked == true)
            {
                ElevationsStack2b.Opacity = 1;
                ElevationsStack2b.IsHitTestVisible = true;
            }
            else
            {
                ElevationsStack2b.Opacity = 0.3;
                ElevationsStack2b.IsHitTestVisible = false;
                FrontChkBox.IsChecked = false;
                BackChkBox.IsChecked = false;
                LeftChkBox.IsChecked = false;
                RightChkBox.IsChecked = false;
                QuadChkBox.IsChecked = false;
            }

        }


        #region XML Information

        private Dictionary<string, DesignTabInformation> _DesignTabDictionary = new Dictionary<string, DesignTabInformation>();

        #endregion

        #region Distributor Information
        /// <summary>
        /// Replaced by the lookup from the user's company abbreviation in
        /// InitDistAndContactInformation.
        /// </summary>
        private DistributorCompanyExt Distributor = new DistributorCompanyExt();

        /// <summary>
        /// Fills the company and contact fields for the signed-in user, then sets whether the
        /// distributor picker can be used.
        /// </summary>
        private void InitDistAndContactInformation()
        {
            this.Distributor = _MainWindow.GetDistributorFromAbbrev(_MainWindow.UserInformation.Company_Abbrev);

            DistributorContactExt cDetails = new DistributorContactExt();

            // Nothing is filled unless both the company name and the contact ID are non-empty.
            if (_MainWindow.UserInformation.Company_Name != string.Empty && _MainWindow.UserInformation.Contact_ID != string.Empty)
            {
                // Populate
                CompanyNameTb.Text = this.Distributor.Company_Name;
                CompanyAbbrevTb.Text = this.Distributor.Company_Name_Abbrev;

                // The contact dictionary is loaded only if the cache is empty and is then kept on
                // the main window. Like the vault lookup, it polls with no retry limit until the
                // result is non-null.
                if (_MainWindow.DistributorContacts.Count == 0)
                {
                    _MainWindow.DistributorContacts = Utilities.GALMELIN_Quavivan.GetDistributorContactsDictionary(PDU.Instance.DistributorContactsTable, true, true);

                    while (_MainWindow.DistributorContacts == null)
                    {
                        Utilities.Utilities.ThreadDelay();
                        _MainWindow.DistributorContacts = Utilities.GALMELIN_Quavivan.GetDistributorContactsDictionary(PDU.Instance.DistributorContactsTable, true, true);
                    }
                }

                List<DistributorContactExt> elems = new List<DistributorContactExt>();
                // Contacts are grouped by company name. A company with no entry gives an empty
                // list, so no contact is matched.
                if (_MainWindow.DistributorContacts.ContainsKey(_MainWindow.UserInformation.Company_Name))
                    elems = _MainWindow.DistributorContacts[_MainWindow.UserInformation.Company_Name];

                // Takes the first contact whose ID equals the user's contact ID.
                foreach (DistributorContactExt c in elems)
                    if (c.ID == _MainWindow.UserInformation.Contact_ID)                         
                    {
                        cDetails = c;
                        break;
                    }

                // The name, phone, fax and email boxes are set only when the matched contact has a
                // non-empty first name.
                if (cDetails.Contact_First_Name != string.Empty)
                {
                    FirstNameTb.Text = cDetails.Contact_First_Name;
                    LastNameTb.Text = cDetails.Contact_Last_Name;
                    PhoneTb.Text = cDetails.Contact_Phone;
                    FaxTb.Text = cDetails.Contact_Fax;
                    EmailTb.Text = cDetails.Contact_Email;
                }
            }

            // Only users of the QUAVIVAN class may pick another distributor. Everyone else keeps
            // their own company.
            if (_MainWindow.UserInformation.UserClass.ToUpper() == "QUAVIVAN")
            {
                // The selection stack is enabled in both branches; only the combo box's enabled,
                // hit-test and tab-stop state differs. The class name is compared after ToUpper,
                // so any letter case matches.
                DistributorSelectionStack.IsEnabled = true;
                cbDistributors.IsEnabled = true;
                cbDistributors.IsHitTestVisible = true;
                cbDistributors.IsTabStop = true;
            }
            else
            {
                DistributorSelectionStack.IsEnabled = true;
                cbDistributors.IsEnabled = false;
                cbDistributors.IsHitTestVisible = false;
                cbDistributors.IsTabStop = false;
            }
        }
        #endregion

        private Boolean _CanClose = false;
        private String _TempProposalID = string.Empty;
    }
}
