/*
 * Sets up the design services window when it is created. It shows test controls only to the dev
 * user and testers, makes sure the proposals work folder exists, loads the purchase vault and
 * distributor contacts, fills the form's lists and combo boxes, and picks the service type from
 * the mode string. Each data load is retried after a delay until it returns non-null, so the
 * constructor waits until then. ContentRendered then applies the mode layout again, attaches the
 * selection handlers and fills in a proposal number. InitDistAndContactInformation sets
 * cbDistributors.IsEnabled, and PopulateCbDistributors reads that flag to decide whether to load
 * and list companies.
 */
using Microsoft.CSharp.RuntimeBinder;
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;
using SQLTables;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;

namespace PurchaseManager.UI.Forms
{
    /// <summary>
    /// Interaction logic for DesignServices.xaml
    /// </summary>
    public partial class DesignServicesForm1 : Window
    {
        #region ===========================>  Form Attributes 
        //---------------------- PRIVATE MEMBERS ----------------------

        private MainWindow _MainWindow = null;

        private bool _LoadingPR = false;
        private bool _PreviewMode = false;

        /// <summary>
        /// Defaults to "Proposal" and is replaced by the constructor's mode argument; the code
        /// checks it against "Proposal", "Graphics", "Poster" and "AuditRelock".
        /// </summary>
        private string _Mode = "Proposal";
        private int _KCDCount = 0;

        private DesignServicesData _DesignServicesData = new DesignServicesData();

        private AttachmentData _KCDByteArray = null;

        private List<TextBox> _ReqProjectTextBoxes = new List<TextBox>();
        private List<TextBox> _ReqDistributorTextBoxes = new List<TextBox>();
        private List<TextBox> _ReqDeliveryTextBoxes = new List<TextBox>();
        private List<TextBox> _ReqInstallTextBoxes = new List<TextBox>();

        private List<ComboBox> _ReqProjectComboBoxes = new List<ComboBox>();
        private List<ComboBox> _ReqGraphicsComboBoxes = new List<ComboBox>();

        private Dictionary<string,PlayDesignerUserExt> _PlayDesignerUsers = new Dictionary<string, PlayDesignerUserExt>();
        private Dictionary<string,List<string>> _KCDStructureIndex = new Dictionary<string, List<string>>();

        private XDocument _xKCD = null;

        private List<string> _FilesToDelete = new List<string>();

        private XElement _ClientLetter = null;
        private XElement _Underlay = null;
        private XElement _Custom3DViews = null;
        private XElement _GeneralOutput = null;

        private Dictionary<string,DesignTabInformation> _DesignTabDictionary = new Dictionary<string, DesignTabInformation>();
        /// <summary>
        /// Replaced in InitDistAndContactInformation by the company looked up from the user's
        /// company abbreviation.
        /// </summary>
        private DistributorCompanyExt Distributor = new DistributorCompanyExt();

        private bool _CanClose = false;
        private string _TempProposalID = string.Empty;

        //---------------------- PUBLIC MEMBERS ----------------------

        public bool LoadingPR{get{return _LoadingPR;} set{_LoadingPR = value;}}
        public Dictionary<string,PurchaseManager.DataStructures.FileAttachmentInfoExt> AttachedFiles { get { return _AttachedFiles; } set { _AttachedFiles = value; } }
        public Dictionary<string,PurchaseManager.DataStructures.AttachmentData> AttachedByteArrays { get { return _AttachedByteArrays; } set { _AttachedByteArrays = value; } }
        public Dictionary<string,List<string>> KCDStructureIndex { get { return _KCDStructureIndex; } set { _KCDStructureIndex = value; } }
        public Dictionary<string, PurchaseVault> ProposalVault { get { return _ProposalVault; } set { _ProposalVault = value; } }

        #endregion

        #region ===========================>  Form Mode Settings, Text Boxes Lists and Initial Display

        /// <summary>
        /// The order matters: the vault and contacts must be loaded before the lists and combo
        /// boxes are filled, and the service index is set before ContentRendered attaches its
        /// selection handlers.
        /// </summary>
        public DesignServicesForm1(MainWindow mw, WaitWindow ww, string mode, List<FileInfo> kcdfiles, bool preview)
        {
            InitializeComponent();

            _MainWindow = mw;

            S1SurfacingDepthCb.Visibility = Visibility.Hidden;
            S1SurfacingDepthLbl.Visibility = Visibility.Hidden;

            _Mode = mode;
            AppVersionTb.Text = mw.AppVersionTb.Text;

            // The wait window is optional; when one is passed it is hidden and closed as soon as
            // this window starts building.
            if (ww != null)
            {
                ww.Visibility = Visibility.Collapsed;
                ww.Close();
            }

            // Hidden by default and shown again below only for the dev user or a tester.
            InsertTestDataCommand.Visibility = Visibility.Collapsed;

            // Testers are the PDU.Instance.Testers entries plus the main window's design managers;
            // Contains below uses exact, case-sensitive string equality.
            List<string> allTesters = new List<string>();
            foreach (string tester in PDU.Instance.Testers)
            {
                allTesters.Add(tester);
            }

            foreach (string designMgr in _MainWindow.DesignMgrs)
            {
                allTesters.Add(designMgr);
            }

            if(_MainWindow.UserInformation.User_Name != PDU.Instance.DevUser) TestModeStack.Visibility = Visibility.Collapsed;

            if (_MainWindow.UserInformation.User_Name == PDU.Instance.DevUser || allTesters.Contains(_MainWindow.UserInformation.User_Name))
	        {
                InsertTestDataCommand.Visibility = Visibility.Visible;
                TestModeStack.Visibility = Visibility.Visible;
            }

            // Plain concatenation, so KCD_WORK_Path must already end with a backslash for the
            // folder to land inside it.
            string ws_proposal_directory = PDU.Instance.KCD_WORK_Path + @"PROPOSALS\";
            if (!Directory.Exists(PDU.Instance.KCD_WORK_Path)) Directory.CreateDirectory(PDU.Instance.KCD_WORK_Path);
            if (!Directory.Exists(ws_proposal_directory)) Directory.CreateDirectory(ws_proposal_directory);
            
            //-- Get up to date purchase vault 
            _ProposalVault = GALMELIN_Operations.GetPurchaseVaultEntries(PDU.Instance.VaultTableName);
            
            // Keeps retrying with a delay until the vault query returns non-null; the constructor
            // stays in this loop until then.
            while (_ProposalVault == null)
            {
                Utilities.Utilities.ThreadDelay();
                _ProposalVault = GALMELIN_Operations.GetPurchaseVaultEntries(PDU.Instance.VaultTableName);
            }

            InitDistAndContactInformation();

            SubmitBtn.Opacity = 1.0;
            SubmitBtn.IsEnabled = true;
            DistributorSelectionStack.Visibility = Visibility.Collapsed;

            KCDContentControl.Visibility = Visibility.Collapsed;
            ControlRow.Height = new GridLength(34);

            UpdateLayout();

            // Both collections are emptied so nothing from an earlier session carries into this
            // form.
            AttachedFiles.Clear();
            KCDStructureIndex.Clear();

            PlayDesignerData.COLOR.ColorManager.ReadColorSchemesFromXML(_MainWindow.SupportPath);

            PopulateObjectLists();
            PopulateComboBoxes();
                        
            this.Height = 700;
            ProjectInfoScroller.Height = 351;
            StretchAttStack.Height = 365;
            GraphicsDataStack.Visibility = Visibility.Collapsed;

            this.SizeChanged += Window_SizeChanged;

            // Each location ends with a backslash so file names can be appended directly.
            ProfileLocationTb.Text = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + @"\";
            MyDocsLocationTb.Text = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\";
            DesktopLocationTb.Text = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + @"\";
            WorkLocationTb.Text = PDU.Instance.KCD_WORK_Path;
            SearchLocationTb.Text = _MainWindow.SearchPath;
            
            //-- Select proper command based on Command Line switch

            if ((_Mode == string.Empty || _Mode == "Proposal") && PosterSwitch.IsChecked == false)
            {
                // Example: mode "Proposal" with PosterSwitch unchecked gives index 0, while mode
                // "Proposal" with the switch checked gives index 1. When IsChecked is null or the
                // mode is unknown, only "AuditRelock" changes the index.
                DesignServicesCb.SelectedIndex = 0;
            }
            else if (_Mode == "Graphics" || _Mode == "Poster" || PosterSwitch.IsChecked == true)
            {
                DesignServicesCb.SelectedIndex = 1;
            }
            else if (_Mode == "AuditRelock")
            {
                DesignServicesCb.SelectedIndex = 2;
            }

            UpdateLayoutByMode(_Mode);

            if (preview == true)
            {
                //-- We open up the KCD in the preview comparison
                _PreviewMode = true;
            }
            else
            {
                // Outside preview mode the option and phase pickers are not used, so they are
                // hidden.
                OptionCbStack.Visibility = Visibility.Collapsed;
                PhaseCbStack.Visibility = Visibility.Collapsed;
            }
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Subscribing here rather than in the constructor keeps these handlers from seeing the
            // initial index set there.
            UpdateLayoutByMode(_Mode);
            DesignServicesCb.SelectionChanged += DesignServicesCb_SelectionChanged;
            RequestTypeCb.SelectionChanged += RequestTypeCb_SelectionChanged;
            Topmost = false;

            // A new number is drawn, with bounds 10000000 and 99999999, only when not previewing
            // and the box is still blank, so a number already shown is kept.
            if (_PreviewMode == false && ProposalNumberTb.Text.Trim() == string.Empty) ProposalNumberTb.Text = string.Format("{0}",Utilities.Utilities.GenerateProposalNumber(10000000,99999999));
        }

        #endregion

        #region ===========================>  Main Screen Controls

        private void InitDistAndContactInformation()
        {
            // The company is found from the logged-in user's abbreviation. The contact lookup
            // below is keyed by the user's company name instead.
            Distributor = _MainWindow.GetDistributorFromAbbrev(_MainWindow.UserInformation.Company_Abbrev);
            DistributorContactExt userContact = new DistributorContactExt();

            // Name and contact fields are filled only when the user has both a company name and a
            // contact ID.
            if (_MainWindow.UserInformation.Company_Name != string.Empty && _MainWindow.UserInformation.Contact_ID != string.Empty)
            {
                CompanyNameTb.Text = Distributor.Company_Name;
                CompanyAbbrevTb.Text = Distributor.Company_Name_Abbrev;
                
                // Contacts load only when the cached dictionary is empty, so an existing cache is
                // reused. The dictionary must already exist, because Count is read first.
                if (_MainWindow.DistributorContacts.Count == 0)
                {
                    _MainWindow.DistributorContacts = GALMELIN_Quavivan.GetDistributorContactsDictionary(PDU.Instance.DistributorContactsTable, true, true);

                    while (_MainWindow.DistributorContacts == null)
                    {
                        Utilities.Utilities.ThreadDelay();
                        _MainWindow.DistributorContacts = GALMELIN_Quavivan.GetDistributorContactsDictionary(PDU.Instance.DistributorContactsTable, true, true);
                    }
                }

                List<DistributorContactExt> companyContacts = new List<DistributorContactExt>();
                // An unknown company name leaves an empty list, so no contact matches.
                if (_MainWindow.DistributorContacts.ContainsKey(_MainWindow.UserInformation.Company_Name)) companyContacts = _MainWindow.DistributorContacts[_MainWindow.UserInformation.Company_Name];

                foreach (DistributorContactExt contact in companyContacts)
                {
                    if (contact.ID == _MainWindow.UserInformation.Contact_ID)
                    {
                        userContact = contact;
                        break;
                    }
                }

                // Contact fields are copied only when the matched contact has a non-empty first
                // name.
                if (userContact.Contact_First_Name != string.Empty)
                {
                    FirstNameTb.Text = userContact.Contact_First_Name;
                    LastNameTb.Text = userContact.Contact_Last_Name;
                    PhoneTb.Text = userContact.Contact_Phone;
                    FaxTb.Text = userContact.Contact_Fax;
                    EmailTb.Text = userContact.Contact_Email;
                }
            }

            // Only users whose class is Quavivan may pick another distributor. For everyone else
            // the combo box stays visible but takes no clicks and no focus.
            if (_MainWindow.UserInformation.UserClass.ToUpper() == "QUAVIVAN")
            {
                // The stack stays enabled in both branches; only the combo box itself changes.
                // PopulateCbDistributors reads cbDistributors.IsEnabled to decide whether to load
                // and list companies.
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

        /// <summary>
        /// Reloads contacts from the database when asked, and companies too when the combo box is
        /// enabled. It then lists active companies, selects the given distributor, and selects the
        /// current user's contact in that company's list.
        /// </summary>
        private void PopulateCbDistributors(bool loadFromDatabase, DistributorCompanyExt distributor)
        {            
            if (loadFromDatabase == true)
            {
                _MainWindow.DistributorContacts = GALMELIN_Quavivan.GetDistributorContactsDictionary(PDU.Instance.DistributorContactsTable, true, true);

                while (_MainWindow.DistributorContacts == null)
                {
                    Utilities.Utilities.ThreadDelay();
                    _MainWindow.DistributorContacts = GALMELIN_Quavivan.GetDistributorContactsDictionary(PDU.Instance.DistributorContactsTable, true, true);
                }

                // Only users who can change distributor need the company list, so companies are
                // fetched only when the combo box is enabled.
                if (cbDistributors.IsEnabled == true) 
                {
                    _MainWindow.DistributorCompanies = GALMELIN_Quavivan.GetDistributorCompanies(PDU.Instance.DistributorCompaniesTable, true);
                    
                    while (_MainWindow.DistributorCompanies == null)
                    {
                        Utilities.Utilities.ThreadDelay();
                        _MainWindow.DistributorCompanies = GALMELIN_Quavivan.GetDistributorCompanies(PDU.Instance.DistributorCompaniesTable, true);
                    }
                }
            }
            
            if (cbDistributors.IsEnabled == true)
            {
                cbDistributors.Items.Clear();

                // index counts only the companies added to the list, so it matches each company's
                // position in the combo box. Example: A active, B inactive, C active and matching
                // gives selectedIndex 1.
                int index = 0;
                int selectedIndex = -1;

                foreach (DistributorCompanyExt d in _MainWindow.DistributorCompanies.Values)
                {
                    if (d.Active == "1")
                    {
                        cbDistributors.Items.Add(d.Company_Name);

                        // Abbreviations are compared without regard to case. If several companies
                        // match, the last one wins.
                        if (d.Company_Name_Abbrev.ToUpper() == distributor.Company_Name_Abbrev.ToUpper())
                        {
                            selectedIndex = index;
                        }

                        index++;
                    }
                }

                // When nothing matches, -1 leaves the combo box with no selection.
                cbDistributors.SelectedIndex = selectedIndex;
            }
                        
            // Cleared first because PopulateCbContacts leaves the list unchanged for an unknown
            // company.
            cbDistributorContact.Items.Clear();
            PopulateCbContacts(distributor.Company_Name);

            string distContactName = string.Empty;

            // Builds the user's display name as "First Last" from the trimmed, scrubbed parts of
            // the contact whose ID equals the user's contact ID.
            if (_MainWindow.DistributorContacts.ContainsKey(distributor.Company_Name))
            {
                foreach (DistributorContactExt contact in _MainWindow.DistributorContacts[distributor.Company_Name])
                {
                    if (contact.ID == _MainWindow.UserInformation.Contact_ID)
                    {
                        string firstName = ScrubString(contact.Contact_First_Name.Trim());
                        string lastName = ScrubString(contact.Contact_Last_Name.Trim());
                        distContactName = string.Format("{0} {1}", firstName, lastName);
                        break;
                    }
                }
            }

            int index2 = 0;
            // Selects the first item equal to that name, ignoring case; with no match the
            // selection is left as it is.
            foreach (object obj in cbDistributorContact.Items)
            {
                if (obj.ToString().ToUpper() == distContactName.ToUpper())
                    {
                        cbDistributorContact.SelectedIndex = index2;
                        break;
                    }
                    
                index2++;
            }
            
        }

        /// <summary>
        /// Fills the contact combo box with "First Last" names for the given company; a company
        /// with no entry leaves the items untouched.
        /// </summary>
        private void PopulateCbContacts(string selectedCompany)
        {
            if (_MainWindow.DistributorContacts.ContainsKey(selectedCompany))
            {
                cbDistributorContact.Items.Clear();
                // Sorting is by last name only; OrderBy is stable, so contacts sharing a last name
                // keep their stored order.
                foreach (DistributorContactExt contact in _MainWindow.DistributorContacts[selectedCompany].OrderBy(c => c.Contact_Last_Name))
                {
                    string contactName = string.Format("{0} {1}", contact.Contact_First_Name, contact.Contact_Last_Name);
                    cbDistributorContact.Items.Add(contactName);
                }
            }
        }

        private void AdjustMinHeightForKCD()
        {
        }

        #endregion
    }
}
