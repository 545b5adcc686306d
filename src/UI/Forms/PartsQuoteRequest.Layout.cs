/*
 * Builds the whole window layout in code and keeps a reference to every control in an internal
 * field. InitializeComponent puts a DockPanel inside a root Grid and fills it in this order: menu
 * at the top, buttons and message box at the bottom, the search and request list on the left, and
 * the tab control in the remaining space. Pop-up calendars and a wait overlay are added to the
 * root Grid afterwards, collapsed. The small Add helpers attach each new element to its parent and
 * return it, so each field can be assigned in one statement. AddMenuItem and AddTab write into
 * PartRequestMenu and PartReqTabControl, so those two fields must be created before either helper
 * is called.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Data.OleDb;

using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Media.Effects;

using System.Media;

using PurchaseManager.Utilities;
using PurchaseManager.DataStructures;

using Microsoft.Win32;
using System.Diagnostics.Eventing;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Windows.Threading;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.Serialization.Json;
using PdfSharp.Pdf;

namespace PurchaseManager.UI.Forms
{
    public partial class PartsQuoteRequest : Window
    {
        /// <summary>
        /// Keyed by a string and static, so every instance of this window shares one set of
        /// attachments, and entries outlive a closed window.
        /// </summary>
        private static Dictionary<string, FileAttachmentInfoExt> _AttachedFiles = new Dictionary<string, FileAttachmentInfoExt>();
        /// <summary>
        /// Running size total that goes with _AttachedFiles; it is static for the same reason and
        /// starts at 0.0.
        /// </summary>
        private static double _TotalAttachmentSize = 0.0;
        private static bool _ShowQuavivan = true;
        private static bool _SoundOn = true;

        /// <summary>
        /// Table names kept as plain strings, one for freight quotes and one for parts quotes.
        /// </summary>
        private static string FQTableName = "PartRequests.FreightQuotes";
        private static string PQTableName = "PartRequests.PQ";
        /// <summary>
        /// A static initializer runs once per process, before the type is first used, so this
        /// timestamp is read a single time and then stays fixed no matter how many windows are
        /// opened.
        /// </summary>
        private static DateTime ServerTime = GALMELIN_Operations.GetSQLServerTime();

        /// <summary>
        /// Each control field below stays null until InitializeComponent runs, and that method is
        /// the only code here that assigns them.
        /// </summary>
        internal System.Windows.Controls.Menu PartRequestMenu;
        internal System.Windows.Controls.MenuItem ExitCommand;
        internal System.Windows.Controls.MenuItem BugReportCommand;
        internal System.Windows.Controls.MenuItem TeamViewerCmd;
        internal System.Windows.Controls.StackPanel SourceSelectionStack;
        internal System.Windows.Controls.ComboBox cbSourceTable;
        internal System.Windows.Controls.TextBox ProjectSearchTb;
        internal System.Windows.Controls.TextBox PartReqSearchTb;
        internal System.Windows.Controls.StackPanel DistributorSelectionStack;
        internal System.Windows.Controls.Button RefreshCompaniesBtn;
        internal System.Windows.Controls.ComboBox cbDistributors;
        internal System.Windows.Controls.Button SearchBtn;
        /// <summary>
        /// A SliderSwitch rather than a CheckBox; InitializeComponent wires its Checked and
        /// Unchecked events to separate handlers.
        /// </summary>
        internal SliderSwitch DateSearchCb;
        internal System.Windows.Controls.StackPanel DateStack;
        internal System.Windows.Controls.TextBox FromDateTb;
        internal System.Windows.Controls.Button FromDateCalendarBtn;
        internal System.Windows.Controls.TextBox ToDateTb;
        internal System.Windows.Controls.Button ToDateCalendarBtn;
        /// <summary>
        /// InitializeComponent fills this with the strings "50", "100", "200" and "500", so a
        /// selected item's Content is text and must be parsed to get a number.
        /// </summary>
        internal System.Windows.Controls.ComboBox LinesCb;
        internal System.Windows.Controls.StackPanel NavigationButtons;
        internal System.Windows.Controls.Button FirstBtn;
        internal System.Windows.Controls.Button PrevBtn;
        internal System.Windows.Controls.Button NextBtn;
        internal System.Windows.Controls.Button LastBtn;
        internal System.Windows.Controls.StackPanel CountStack;
        internal System.Windows.Controls.TextBox Quotes_CountTb;
        internal System.Windows.Controls.StackPanel TopHeaderStack;
        /// <summary>
        /// These header buttons are created with a null click handler, so AddButton attaches
        /// nothing to them.
        /// </summary>
        internal System.Windows.Controls.Button NumberBtn;
        internal System.Windows.Controls.Button DateBtn;
        internal System.Windows.Controls.Button PartReqNumberBtn;
        internal System.Windows.Controls.Button AbbrevBtn;
        internal System.Windows.Controls.Button ProjectNameBtn;
        internal System.Windows.Controls.Button PartsQuoteBtn;
        internal System.Windows.Controls.Button PQStatusBtn;
        internal System.Windows.Controls.Button RefreshBtn;
        internal System.Windows.Controls.Button ExportBtn;
        internal System.Windows.Controls.ScrollViewer PartRequestScroller;
        internal System.Windows.Controls.StackPanel PartRequestStack;
        internal System.Windows.Controls.Button ClearBtn;
        internal System.Windows.Controls.Button PQPDFBtn;
        internal System.Windows.Controls.Button TestBtn;
        internal System.Windows.Controls.Button ManagePartsBtn;
        internal System.Windows.Controls.TabControl PartReqTabControl;
        internal System.Windows.Controls.TabItem GeneralInfoTab;
        internal System.Windows.Controls.StackPanel PartReqStack;
        internal System.Windows.Controls.Border CompanyNameBorder;
        internal System.Windows.Controls.ComboBox CompanyNameCb;
        internal System.Windows.Controls.Border CompanyAbbrevBorder;
        internal System.Windows.Controls.TextBox CompanyAbbrevTb;
        internal System.Windows.Controls.Border ContactBorder;
        internal System.Windows.Controls.ComboBox cbDistributorContact;
        internal System.Windows.Controls.Border CompanyAccountBorder;
        internal System.Windows.Controls.TextBox AccountNumTb;
        internal System.Windows.Controls.Border StateTerritoryBorder;
        internal System.Windows.Controls.TextBox StateTerritoryTb;
        internal System.Windows.Controls.Border ProjectNameBorder;
        internal System.Windows.Controls.TextBox ProjectNameTb;
        internal System.Windows.Controls.Border Q1Border;
        internal System.Windows.Controls.ComboBox Q1Cb;
        internal System.Windows.Controls.StackPanel Q1Stack;
        internal System.Windows.Controls.Border YearOrderedBorder;
        internal System.Windows.Controls.ComboBox YearOrderedCb;
        internal System.Windows.Controls.ComboBox SystemTypeCb;
        internal System.Windows.Controls.Border Q2Border;
        internal System.Windows.Controls.ComboBox Q2Cb;
        internal System.Windows.Controls.StackPanel OtherDescStack;
        internal System.Windows.Controls.TextBox OtherReasonTb;
        internal System.Windows.Controls.StackPanel PartReqData;
        internal System.Windows.Controls.TextBox PartReqNumTb;
        internal System.Windows.Controls.TextBox PartQuoteNumTb;
        internal System.Windows.Controls.Button GenerateQuoteNumBtn;
        internal System.Windows.Controls.Button ClearQuoteNumBtn;
        internal System.Windows.Controls.TextBox PRDateTb;
        internal System.Windows.Controls.Button PRDateCalendarBtn;
        internal System.Windows.Controls.Button ClearDateBtn;
        internal System.Windows.Controls.TextBox PRNotesTb;
        internal System.Windows.Controls.TabItem DistInformationTab;
        internal System.Windows.Controls.StackPanel ContactDetailsStack;
        internal System.Windows.Controls.TextBox CompanyNameTb;
        internal System.Windows.Controls.TextBox DistCompanyAbbrevTb;
        internal System.Windows.Controls.TextBox FirstNameTb;
        internal System.Windows.Controls.TextBox LastNameTb;
        internal System.Windows.Controls.TextBox PhoneTb;
        internal System.Windows.Controls.TextBox FaxTb;
        internal System.Windows.Controls.TextBox CellTb;
        internal System.Windows.Controls.TextBox EmailTb;
        internal System.Windows.Controls.TextBox SalesResponsibleFirstNameTb;
        internal System.Windows.Controls.TextBox SalesResponsibleLastNameTb;
        internal System.Windows.Controls.Expander SysInfoExp;
        internal System.Windows.Controls.StackPanel SystemInformationStack;
        internal System.Windows.Controls.TextBox ProfileLocationTb;
        internal System.Windows.Controls.TextBox SearchLocationTb;
        internal System.Windows.Controls.TextBox MyDocsLocationTb;
        internal System.Windows.Controls.TextBox DesktopLocationTb;
        internal System.Windows.Controls.TextBox WorkLocationTb;
        internal System.Windows.Controls.TabItem SiteLocationTab;
        internal System.Windows.Controls.TextBox SiteLocationNameTb;
        internal System.Windows.Controls.TextBox SiteAddressLine1Tb;
        internal System.Windows.Controls.TextBox SiteAddressLine2Tb;
        internal System.Windows.Controls.Border SiteCityBorder;
        internal System.Windows.Controls.TextBox SiteCityTb;
        internal System.Windows.Controls.Border SiteStateBorder;
        internal System.Windows.Controls.ComboBox SiteStateCb;
        internal System.Windows.Controls.Border SiteZipBorder;
        internal System.Windows.Controls.TextBox SiteZipTb;
        internal System.Windows.Controls.Border SiteCountryBorder;
        internal System.Windows.Controls.TextBox SiteCountryTb;
        internal System.Windows.Controls.TabItem FreightQuoteTab;
        internal System.Windows.Controls.TextBox LocationNameTb;
        internal System.Windows.Controls.CheckBox SameAsSiteLocationCb;
        internal System.Windows.Controls.TextBox AddressLine1Tb;
        internal System.Windows.Controls.TextBox AddressLine2Tb;
        internal System.Windows.Controls.Border CityBorder;
        internal System.Windows.Controls.TextBox CityTb;
        internal System.Windows.Controls.Border StateBorder;
        internal System.Windows.Controls.ComboBox StateCb;
        internal System.Windows.Controls.Border ZipBorder;
        internal System.Windows.Controls.TextBox ZipTb;
        internal System.Windows.Controls.Border CountryBorder;
        internal System.Windows.Controls.TextBox CountryTb;
        internal System.Windows.Controls.TextBox ContactNameTb;
        internal System.Windows.Controls.TextBox ContactPhoneTb;
        internal System.Windows.Controls.StackPanel FreightQuoteStack;
        /// <summary>
        /// Several "Lbl" fields are TextBox instances, not Label controls.
        /// </summary>
        internal System.Windows.Controls.TextBox PriceTotalLbl;
        internal System.Windows.Controls.TextBox PartsTotalTb;
        internal System.Windows.Controls.Button ClearFQBtn;
        internal System.Windows.Controls.StackPanel FreightQuoteRow1;
        internal System.Windows.Controls.TextBox FQCarrierLbl;
        internal System.Windows.Controls.ComboBox FQCarrierCb;
        internal System.Windows.Controls.Button EditCarriersBtn;
        internal System.Windows.Controls.TextBox FQNumLbl;
        internal System.Windows.Controls.TextBox FQNumTb;
        internal System.Windows.Controls.Button GenerateFQNumBtn;
        internal System.Windows.Controls.Button ClearFQNumBtn;
        internal System.Windows.Controls.StackPanel FreightQuoteRow2;
        internal System.Windows.Controls.TextBox FQDateLbl;
        internal System.Windows.Controls.TextBox FQDateTb;
        internal System.Windows.Controls.Button FQDateCalendarBtn;
        internal System.Windows.Controls.Button ClearFQDateBtn;
        internal System.Windows.Controls.TextBox FQAmountLbl;
        /// <summary>
        /// The amount box sits inside this Border and not directly in the row, because AddBorder
        /// makes the Border its only parent.
        /// </summary>
        internal System.Windows.Controls.Border FQAmountBorder;
        internal System.Windows.Controls.TextBox FQAmountTb;
        internal System.Windows.Controls.Button CalcFreightBtn;
        internal System.Windows.Controls.StackPanel FreightQuoteRow3;
        internal System.Windows.Controls.TextBox FQNotesLbl;
        internal System.Windows.Controls.TextBox FQNotesTb;
        internal System.Windows.Controls.TabItem PartsListTab;
        internal System.Windows.Controls.Button CheckPartNumbersBtn;
        internal System.Windows.Controls.Button AddPartBtn;
        internal System.Windows.Controls.Button PtPartNumber;
        internal System.Windows.Controls.Button PtDescription;
        internal System.Windows.Controls.Button PtColor;
        internal System.Windows.Controls.Button PtQty;
        internal System.Windows.Controls.Button PriceHeader;
        internal System.Windows.Controls.Button DiscountHeader;
        internal System.Windows.Controls.Button PriceEachHeader;
        internal System.Windows.Controls.Button AdjPriceHeader;
        internal System.Windows.Controls.Button AddBlankPartsBtn;
        internal System.Windows.Controls.ScrollViewer PartItemsDetailScroller;
        internal System.Windows.Controls.StackPanel PartsListDetailStack;
        internal System.Windows.Controls.TabItem AttachmentsTab;
        internal System.Windows.Controls.StackPanel AttachmentsButtonStack;
        internal System.Windows.Controls.Button UploadFileBtn;
        internal System.Windows.Controls.Button ClearAllFilesBtn;
        internal System.Windows.Controls.StackPanel StretchAttStack;
        internal System.Windows.Controls.ListView AttachmentListView;
        internal System.Windows.Controls.TextBox TotalAttachmentSizeTb;
        internal System.Windows.Controls.TabItem AdministrationTab;
        /// <summary>
        /// The Administration tab repeats the request and freight quote controls with a "2" suffix.
        /// Their buttons are wired to the same handlers as the originals, so those handlers run for
        /// clicks from either tab.
        /// </summary>
        internal System.Windows.Controls.TextBox PartReqNum2Tb;
        internal System.Windows.Controls.TextBox PartQuoteNum2Tb;
        internal System.Windows.Controls.Button GenerateQuoteNum2Btn;
        internal System.Windows.Controls.Button ClearQuoteNum2Btn;
        internal System.Windows.Controls.TextBox PRDate2Tb;
        internal System.Windows.Controls.Button PRDateCalendar2Btn;
        internal System.Windows.Controls.Button ClearDate2Btn;
        internal System.Windows.Controls.Button DistributorDataBtn;
        internal System.Windows.Controls.TextBox PRNotes2Tb;
        internal System.Windows.Controls.StackPanel FreightQuoteStack2;
        internal System.Windows.Controls.TextBox PriceTotal2Lbl;
        internal System.Windows.Controls.TextBox PartsTotal2Tb;
        internal System.Windows.Controls.Button ClearFQ2Btn;
        internal System.Windows.Controls.StackPanel FreightQuoteRow12;
        internal System.Windows.Controls.TextBox FQCarrier2Lbl;
        internal System.Windows.Controls.ComboBox FQCarrier2Cb;
        internal System.Windows.Controls.Button EditCarriers2Btn;
        internal System.Windows.Controls.TextBox FQNum2Lbl;
        internal System.Windows.Controls.TextBox FQNum2Tb;
        internal System.Windows.Controls.Button GenerateFQNum2Btn;
        internal System.Windows.Controls.Button ClearFQNum2Btn;
        internal System.Windows.Controls.StackPanel FreightQuoteRow22;
        internal System.Windows.Controls.TextBox FQDate2Lbl;
        internal System.Windows.Controls.TextBox FQDate2Tb;
        internal System.Windows.Controls.Button FQDateCalendar2Btn;
        internal System.Windows.Controls.Button ClearFQDate2Btn;
        internal System.Windows.Controls.TextBox FQAmount2Lbl;
        internal System.Windows.Controls.Border FQAmountBorder2;
        internal System.Windows.Controls.TextBox FQAmount2Tb;
        internal System.Windows.Controls.Button CalcFreight2Btn;
        internal System.Windows.Controls.StackPanel FreightQuoteRow32;
        internal System.Windows.Controls.TextBox FQNotes2Lbl;
        internal System.Windows.Controls.TextBox FQNotes2Tb;
        /// <summary>
        /// All five notification buttons share SendNotificationBtn_Click, so the handler can tell
        /// them apart only through the sender.
        /// </summary>
        internal System.Windows.Controls.Button SendNotification1Btn;
        internal System.Windows.Controls.Button SendNotification3Btn;
        internal System.Windows.Controls.Button SendNotification2Btn;
        internal System.Windows.Controls.Button SendNotification4Btn;
        internal System.Windows.Controls.Button SendCancelNotificationBtn;
        /// <summary>
        /// The four calendars are children of the root Grid, not of the rows that hold their "..."
        /// buttons, and they start collapsed.
        /// </summary>
        internal System.Windows.Controls.Calendar SearchFromCalendar;
        internal System.Windows.Controls.Calendar SearchToCalendar;
        internal System.Windows.Controls.Calendar PRCalendar;
        internal System.Windows.Controls.Calendar FQCalendar;
        internal System.Windows.Controls.TextBox MessageBoxTb;
        internal System.Windows.Controls.StackPanel BottomButtonStack;
        internal System.Windows.Controls.Button ValidateBtn;
        internal System.Windows.Controls.Button SubmitBtn;
        internal System.Windows.Controls.Button ReadyBtn;
        /// <summary>
        /// Added to the root Grid last and starts collapsed. As the last child of the Grid it is
        /// drawn above the main layout and the calendars when it is shown.
        /// </summary>
        internal System.Windows.Controls.Border WaitBorder;
        internal System.Windows.Controls.TextBox WaitTb;

        /// <summary>
        /// Called once to build the window. DockPanel places children in the order they are added:
        /// the button stack is docked bottom before MessageBoxTb, so the message box sits just
        /// above the buttons, and PartReqTabControl, as the last child with LastChildFill on by
        /// default, takes the remaining space. Inside the tabs, the order of the Add calls is the
        /// visual order. Calendars and WaitBorder share the root Grid's single cell with the
        /// DockPanel, so they overlay it rather than push it aside. SystemTypeCb is wired to
        /// CompanyNameCb_SelectionChanged. The "Warranty Claim" item stays at index 0 of Q2Cb but
        /// is hidden from the dropdown, so "Other" is index 1.
        /// </summary>
        private void InitializeComponent()
        {
            Closing += Window_Closing;
            ContentRendered += Window_ContentRendered;

            var root = new Grid();
            var main = new DockPanel();
            root.Children.Add(main);
            Content = root;

            // Menu
            PartRequestMenu = new System.Windows.Controls.Menu();
            DockPanel.SetDock(PartRequestMenu, Dock.Top);
            main.Children.Add(PartRequestMenu);
            ExitCommand = AddMenuItem("Exit", ExitCommand_Click);
            BugReportCommand = AddMenuItem("Bug Report", BugReportCommand_Click);
            TeamViewerCmd = AddMenuItem("TeamViewer", TeamViewerCmd_Click);

            // Bottom buttons and messages
            BottomButtonStack = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal };
            DockPanel.SetDock(BottomButtonStack, Dock.Bottom);
            main.Children.Add(BottomButtonStack);
            ValidateBtn = AddButton(BottomButtonStack, "Validate", ValidateBtn_Click);
            SubmitBtn = AddButton(BottomButtonStack, "Submit", SubmitBtn_Click);
            ReadyBtn = AddButton(BottomButtonStack, "Ready", ReadyBtn_Click);

            MessageBoxTb = new System.Windows.Controls.TextBox();
            DockPanel.SetDock(MessageBoxTb, Dock.Bottom);
            main.Children.Add(MessageBoxTb);

            // Search and list of requests
            var searchPanel = new StackPanel();
            DockPanel.SetDock(searchPanel, Dock.Left);
            main.Children.Add(searchPanel);

            SourceSelectionStack = AddStack(searchPanel, System.Windows.Controls.Orientation.Horizontal);
            cbSourceTable = Add(SourceSelectionStack, new System.Windows.Controls.ComboBox());
            cbSourceTable.Items.Add(new ComboBoxItem { Content = "Active" });
            cbSourceTable.Items.Add(new ComboBoxItem { Content = "Archive" });
            ProjectSearchTb = Add(SourceSelectionStack, new System.Windows.Controls.TextBox());
            ProjectSearchTb.KeyDown += CheckEnter_KeyDown;
            PartReqSearchTb = Add(SourceSelectionStack, new System.Windows.Controls.TextBox());
            PartReqSearchTb.KeyDown += CheckEnter_KeyDown;

            DistributorSelectionStack = AddStack(searchPanel, System.Windows.Controls.Orientation.Horizontal);
            RefreshCompaniesBtn = AddButton(DistributorSelectionStack, "Refresh", RefreshCompaniesBtn_Click);
            cbDistributors = Add(DistributorSelectionStack, new System.Windows.Controls.ComboBox());
            SearchBtn = AddButton(DistributorSelectionStack, "Search", SearchBtn_Click);
            DateSearchCb = Add(DistributorSelectionStack, new SliderSwitch());
            DateSearchCb.Checked += DateSearchCb_Checked;
            DateSearchCb.Unchecked += DateSearchCb_Unchecked;

            DateStack = AddStack(searchPanel, System.Windows.Controls.Orientation.Horizontal);
            FromDateTb = Add(DateStack, new System.Windows.Controls.TextBox());
            FromDateTb.KeyDown += CheckEnter_KeyDown;
            FromDateCalendarBtn = AddButton(DateStack, "...", FromDateCalendarBtn_Click);
            ToDateTb = Add(DateStack, new System.Windows.Controls.TextBox());
            ToDateCalendarBtn = AddButton(DateStack, "...", ToDateCalendarBtn_Click);

            LinesCb = Add(searchPanel, new System.Windows.Controls.ComboBox());
            foreach (string lines in new[] { "50", "100", "200", "500" })
                LinesCb.Items.Add(new ComboBoxItem { Content = lines });
            LinesCb.SelectionChanged += LinesCb_SelectionChanged;

            NavigationButtons = AddStack(searchPanel, System.Windows.Controls.Orientation.Horizontal);
            FirstBtn = AddButton(NavigationButtons, "|<", FirstBtn_Click);
            PrevBtn = AddButton(NavigationButtons, "<", PrevBtn_Click);
            NextBtn = AddButton(NavigationButtons, ">", NextBtn_Click);
            LastBtn = AddButton(NavigationButtons, ">|", LastBtn_Click);

            CountStack = AddStack(searchPanel, System.Windows.Controls.Orientation.Horizontal);
            Quotes_CountTb = Add(CountStack, new System.Windows.Controls.TextBox());

            TopHeaderStack = AddStack(searchPanel, System.Windows.Controls.Orientation.Horizontal);
            NumberBtn = AddButton(TopHeaderStack, "Number", null);
            DateBtn = AddButton(TopHeaderStack, "Date", null);
            PartReqNumberBtn = AddButton(TopHeaderStack, "Part Request", null);
            AbbrevBtn = AddButton(TopHeaderStack, "Abbrev", null);
            ProjectNameBtn = AddButton(TopHeaderStack, "Project Name", null);
            PartsQuoteBtn = AddButton(TopHeaderStack, "Parts Quote", null);
            PQStatusBtn = AddButton(TopHeaderStack, "Status", null);
            RefreshBtn = AddButton(TopHeaderStack, "Refresh", RefreshBtn_Click);
            ExportBtn = AddButton(TopHeaderStack, "Export", ExportBtn_Click);

            PartRequestStack = new StackPanel();
            PartRequestScroller = Add(searchPanel, new ScrollViewer { Content = PartRequestStack });

            var searchButtons = AddStack(searchPanel, System.Windows.Controls.Orientation.Horizontal);
            ClearBtn = AddButton(searchButtons, "Clear", ClearBtn_Click);
            PQPDFBtn = AddButton(searchButtons, "PDF", PQPDFBtn_Click);
            TestBtn = AddButton(searchButtons, "Test", TestBtn_Click);
            TestBtn.MouseRightButtonDown += TestBtn_MouseRightButtonDown;
            ManagePartsBtn = AddButton(searchButtons, "Manage Parts", ManagePartsBtn_Click);

            // Tabs
            PartReqTabControl = new TabControl();
            main.Children.Add(PartReqTabControl);

            // General information
            PartReqStack = new StackPanel();
            GeneralInfoTab = AddTab("General Info", PartReqStack);

            CompanyNameCb = new System.Windows.Controls.ComboBox();
            CompanyNameCb.SelectionChanged += CompanyNameCb_SelectionChanged;
            CompanyNameBorder = AddBorder(PartReqStack, CompanyNameCb);
            CompanyAbbrevTb = new System.Windows.Controls.TextBox();
            CompanyAbbrevBorder = AddBorder(PartReqStack, CompanyAbbrevTb);
            cbDistributorContact = new System.Windows.Controls.ComboBox();
            cbDistributorContact.SelectionChanged += CbDistributorContact_SelectionChanged;
            ContactBorder = AddBorder(PartReqStack, cbDistributorContact);
            AccountNumTb = new System.Windows.Controls.TextBox();
            CompanyAccountBorder = AddBorder(PartReqStack, AccountNumTb);
            StateTerritoryTb = new System.Windows.Controls.TextBox();
            StateTerritoryBorder = AddBorder(PartReqStack, StateTerritoryTb);
            ProjectNameTb = new System.Windows.Controls.TextBox();
            ProjectNameBorder = AddBorder(PartReqStack, ProjectNameTb);
            Q1Cb = new System.Windows.Controls.ComboBox();
            Q1Cb.Items.Add(new ComboBoxItem { Content = "No" });
            Q1Cb.Items.Add(new ComboBoxItem { Content = "Yes" });
            Q1Cb.SelectionChanged += Q1Cb_SelectionChanged;
            Q1Border = AddBorder(PartReqStack, Q1Cb);

            Q1Stack = AddStack(PartReqStack, System.Windows.Controls.Orientation.Horizontal);
            YearOrderedCb = new System.Windows.Controls.ComboBox();
            YearOrderedBorder = AddBorder(Q1Stack, YearOrderedCb);
            SystemTypeCb = Add(Q1Stack, new System.Windows.Controls.ComboBox());
            SystemTypeCb.SelectionChanged += CompanyNameCb_SelectionChanged;

            Q2Cb = new System.Windows.Controls.ComboBox();
            Q2Cb.Items.Add(new ComboBoxItem { Content = "Warranty Claim", Visibility = Visibility.Collapsed });
            Q2Cb.Items.Add(new ComboBoxItem { Content = "Other" });
            Q2Cb.SelectionChanged += Q2Cb_SelectionChanged;
            Q2Border = AddBorder(PartReqStack, Q2Cb);

            OtherDescStack = AddStack(PartReqStack, System.Windows.Controls.Orientation.Horizontal);
            OtherReasonTb = Add(OtherDescStack, new System.Windows.Controls.TextBox());

            PartReqData = AddStack(PartReqStack, System.Windows.Controls.Orientation.Vertical);
            PartReqNumTb = Add(PartReqData, new System.Windows.Controls.TextBox());
            PartReqNumTb.TextChanged += PartReqNumTb_TextChanged;
            var quoteNumRow = AddStack(PartReqData, System.Windows.Controls.Orientation.Horizontal);
            PartQuoteNumTb = Add(quoteNumRow, new System.Windows.Controls.TextBox());
            PartQuoteNumTb.TextChanged += PartQuoteNumTb_TextChanged;
            GenerateQuoteNumBtn = AddButton(quoteNumRow, "Generate", GenerateQuoteNumBtn_Click);
            ClearQuoteNumBtn = AddButton(quoteNumRow, "Clear", ClearQuoteNumBtn_Click);
            var prDateRow = AddStack(PartReqData, System.Windows.Controls.Orientation.Horizontal);
            PRDateTb = Add(prDateRow, new System.Windows.Controls.TextBox());
            PRDateTb.TextChanged += PRDateTb_TextChanged;
            PRDateCalendarBtn = AddButton(prDateRow, "...", PRDateCalendarBtn_Click);
            ClearDateBtn = AddButton(prDateRow, "Clear", ClearDateBtn_Click);
            PRNotesTb = Add(PartReqData, new System.Windows.Controls.TextBox());
            PRNotesTb.TextChanged += PRNotesTb_TextChanged;

            // Distributor information
            ContactDetailsStack = new StackPanel();
            DistInformationTab = AddTab("Distributor Information", ContactDetailsStack);
            CompanyNameTb = Add(ContactDetailsStack, new System.Windows.Controls.TextBox());
            DistCompanyAbbrevTb = Add(ContactDetailsStack, new System.Windows.Controls.TextBox());
            FirstNameTb = Add(ContactDetailsStack, new System.Windows.Controls.TextBox());
            LastNameTb = Add(ContactDetailsStack, new System.Windows.Controls.TextBox());
            PhoneTb = Add(ContactDetailsStack, new System.Windows.Controls.TextBox());
            FaxTb = Add(ContactDetailsStack, new System.Windows.Controls.TextBox());
            CellTb = Add(ContactDetailsStack, new System.Windows.Controls.TextBox());
            EmailTb = Add(ContactDetailsStack, new System.Windows.Controls.TextBox());
            SalesResponsibleFirstNameTb = Add(ContactDetailsStack, new System.Windows.Controls.TextBox());
            SalesResponsibleLastNameTb = Add(ContactDetailsStack, new System.Windows.Controls.TextBox());

            SystemInformationStack = new StackPanel();
            SysInfoExp = Add(ContactDetailsStack, new Expander { Header = "System Information", Content = SystemInformationStack });
            ProfileLocationTb = Add(SystemInformationStack, new System.Windows.Controls.TextBox());
            SearchLocationTb = Add(SystemInformationStack, new System.Windows.Controls.TextBox());
            MyDocsLocationTb = Add(SystemInformationStack, new System.Windows.Controls.TextBox());
            DesktopLocationTb = Add(SystemInformationStack, new System.Windows.Controls.TextBox());
            WorkLocationTb = Add(SystemInformationStack, new System.Windows.Controls.TextBox());

            // Site location
            var siteStack = new StackPanel();
            SiteLocationTab = AddTab("Site Location", siteStack);
            SiteLocationNameTb = Add(siteStack, new System.Windows.Controls.TextBox());
            SiteAddressLine1Tb = Add(siteStack, new System.Windows.Controls.TextBox());
            SiteAddressLine2Tb = Add(siteStack, new System.Windows.Controls.TextBox());
            SiteCityTb = new System.Windows.Controls.TextBox();
            SiteCityBorder = AddBorder(siteStack, SiteCityTb);
            SiteStateCb = new System.Windows.Controls.ComboBox();
            AddStateItems(SiteStateCb);
            SiteStateBorder = AddBorder(siteStack, SiteStateCb);
            SiteZipTb = new System.Windows.Controls.TextBox();
            SiteZipBorder = AddBorder(siteStack, SiteZipTb);
            SiteCountryTb = new System.Windows.Controls.TextBox();
            SiteCountryBorder = AddBorder(siteStack, SiteCountryTb);

            // Freight quote
            var freightStack = new StackPanel();
            FreightQuoteTab = AddTab("Freight Quote", freightStack);
            LocationNameTb = Add(freightStack, new System.Windows.Controls.TextBox());
            SameAsSiteLocationCb = Add(freightStack, new System.Windows.Controls.CheckBox { Content = "Same as site location" });
            SameAsSiteLocationCb.Checked += SameAsSiteLocationCb_Checked;
            SameAsSiteLocationCb.Unchecked += SameAsSiteLocationCb_Unchecked;
            AddressLine1Tb = Add(freightStack, new System.Windows.Controls.TextBox());
            AddressLine2Tb = Add(freightStack, new System.Windows.Controls.TextBox());
            CityTb = new System.Windows.Controls.TextBox();
            CityBorder = AddBorder(freightStack, CityTb);
            StateCb = new System.Windows.Controls.ComboBox();
            AddStateItems(StateCb);
            StateBorder = AddBorder(freightStack, StateCb);
            ZipTb = new System.Windows.Controls.TextBox();
            ZipBorder = AddBorder(freightStack, ZipTb);
            CountryTb = new System.Windows.Controls.TextBox();
            CountryBorder = AddBorder(freightStack, CountryTb);
            ContactNameTb = Add(freightStack, new System.Windows.Controls.TextBox());
            ContactPhoneTb = Add(freightStack, new System.Windows.Controls.TextBox());

            FreightQuoteStack = AddStack(freightStack, System.Windows.Controls.Orientation.Vertical);
            var totalRow = AddStack(FreightQuoteStack, System.Windows.Controls.Orientation.Horizontal);
            PriceTotalLbl = Add(totalRow, new System.Windows.Controls.TextBox());
            PartsTotalTb = Add(totalRow, new System.Windows.Controls.TextBox());
            ClearFQBtn = AddButton(totalRow, "Clear", ClearFQBtn_Click);

            FreightQuoteRow1 = AddStack(FreightQuoteStack, System.Windows.Controls.Orientation.Horizontal);
            FQCarrierLbl = Add(FreightQuoteRow1, new System.Windows.Controls.TextBox());
            FQCarrierCb = Add(FreightQuoteRow1, new System.Windows.Controls.ComboBox());
            FQCarrierCb.SelectionChanged += FQCarrierCb_SelectionChanged;
            FQCarrierCb.MouseRightButtonDown += FQCarrierCb_MouseRightButtonDown;
            EditCarriersBtn = AddButton(FreightQuoteRow1, "Edit", EditCarriersBtn_Click);
            FQNumLbl = Add(FreightQuoteRow1, new System.Windows.Controls.TextBox());
            FQNumTb = Add(FreightQuoteRow1, new System.Windows.Controls.TextBox());
            FQNumTb.TextChanged += FQNumTb_TextChanged;
            GenerateFQNumBtn = AddButton(FreightQuoteRow1, "Generate", GenerateFQNumBtn_Click);
            ClearFQNumBtn = AddButton(FreightQuoteRow1, "Clear", ClearFQNumBtn_Click);

            FreightQuoteRow2 = AddStack(FreightQuoteStack, System.Windows.Controls.Orientation.Horizontal);
            FQDateLbl = Add(FreightQuoteRow2, new System.Windows.Controls.TextBox());
            FQDateTb = Add(FreightQuoteRow2, new System.Windows.Controls.TextBox());
            FQDateTb.TextChanged += FQDateTb_TextChanged;
            FQDateCalendarBtn = AddButton(FreightQuoteRow2, "...", FQDateCalendarBtn_Click);
            ClearFQDateBtn = AddButton(FreightQuoteRow2, "Clear", ClearFQDateBtn_Click);
            FQAmountLbl = Add(FreightQuoteRow2, new System.Windows.Controls.TextBox());
            FQAmountTb = new System.Windows.Controls.TextBox();
            FQAmountTb.TextChanged += FQAmountTb_TextChanged;
            FQAmountBorder = AddBorder(FreightQuoteRow2, FQAmountTb);
            CalcFreightBtn = AddButton(FreightQuoteRow2, "Calculate", CalcFreightBtn_Click);

            FreightQuoteRow3 = AddStack(FreightQuoteStack, System.Windows.Controls.Orientation.Horizontal);
            FQNotesLbl = Add(FreightQuoteRow3, new System.Windows.Controls.TextBox());
            FQNotesTb = Add(FreightQuoteRow3, new System.Windows.Controls.TextBox());
            FQNotesTb.TextChanged += FQNotesTb_TextChanged;

            // Parts list
            var partsStack = new StackPanel();
            PartsListTab = AddTab("Parts List", partsStack);
            var partsButtons = AddStack(partsStack, System.Windows.Controls.Orientation.Horizontal);
            CheckPartNumbersBtn = AddButton(partsButtons, "Check Part Numbers", CheckPartNumbersBtn_Click);
            AddPartBtn = AddButton(partsButtons, "Add Part", AddPurchasePartBtn_Click);
            var partsHeader = AddStack(partsStack, System.Windows.Controls.Orientation.Horizontal);
            PtPartNumber = AddButton(partsHeader, "Part Number", null);
            PtDescription = AddButton(partsHeader, "Description", null);
            PtColor = AddButton(partsHeader, "Color", null);
            PtQty = AddButton(partsHeader, "Qty", null);
            PriceHeader = AddButton(partsHeader, "Price", null);
            DiscountHeader = AddButton(partsHeader, "Discount", null);
            PriceEachHeader = AddButton(partsHeader, "Price Each", null);
            AdjPriceHeader = AddButton(partsHeader, "Adj. Price", null);
            AddBlankPartsBtn = AddButton(partsHeader, "+", AddBlankPartBtn_Click);
            PartsListDetailStack = new StackPanel();
            PartItemsDetailScroller = Add(partsStack, new ScrollViewer { Content = PartsListDetailStack });

            // Attachments
            var attachmentsStack = new StackPanel();
            AttachmentsTab = AddTab("Attachments", attachmentsStack);
            AttachmentsButtonStack = AddStack(attachmentsStack, System.Windows.Controls.Orientation.Horizontal);
            UploadFileBtn = AddButton(AttachmentsButtonStack, "Upload", UploadFileBtn_Click);
            ClearAllFilesBtn = AddButton(AttachmentsButtonStack, "Clear All", ClearAllFilesBtn_Click);
            StretchAttStack = AddStack(attachmentsStack, System.Windows.Controls.Orientation.Vertical);
            AttachmentListView = Add(StretchAttStack, new System.Windows.Controls.ListView());
            TotalAttachmentSizeTb = Add(attachmentsStack, new System.Windows.Controls.TextBox());

            // Administration
            var adminStack = new StackPanel();
            AdministrationTab = AddTab("Administration", adminStack);
            PartReqNum2Tb = Add(adminStack, new System.Windows.Controls.TextBox());
            var quoteNum2Row = AddStack(adminStack, System.Windows.Controls.Orientation.Horizontal);
            PartQuoteNum2Tb = Add(quoteNum2Row, new System.Windows.Controls.TextBox());
            GenerateQuoteNum2Btn = AddButton(quoteNum2Row, "Generate", GenerateQuoteNumBtn_Click);
            ClearQuoteNum2Btn = AddButton(quoteNum2Row, "Clear", ClearQuoteNumBtn_Click);
            var prDate2Row = AddStack(adminStack, System.Windows.Controls.Orientation.Horizontal);
            PRDate2Tb = Add(prDate2Row, new System.Windows.Controls.TextBox());
            PRDateCalendar2Btn = AddButton(prDate2Row, "...", PRDateCalendarBtn_Click);
            ClearDate2Btn = AddButton(prDate2Row, "Clear", ClearDateBtn_Click);
            DistributorDataBtn = AddButton(adminStack, "Distributor Data", DistributorDataBtn_Click);
            PRNotes2Tb = Add(adminStack, new System.Windows.Controls.TextBox());
            PRNotes2Tb.TextChanged += PRNotes2Tb_TextChanged;

            FreightQuoteStack2 = AddStack(adminStack, System.Windows.Controls.Orientation.Vertical);
            var total2Row = AddStack(FreightQuoteStack2, System.Windows.Controls.Orientation.Horizontal);
            PriceTotal2Lbl = Add(total2Row, new System.Windows.Controls.TextBox());
            PartsTotal2Tb = Add(total2Row, new System.Windows.Controls.TextBox());
            ClearFQ2Btn = AddButton(total2Row, "Clear", ClearFQBtn_Click);

            FreightQuoteRow12 = AddStack(FreightQuoteStack2, System.Windows.Controls.Orientation.Horizontal);
            FQCarrier2Lbl = Add(FreightQuoteRow12, new System.Windows.Controls.TextBox());
            FQCarrier2Cb = Add(FreightQuoteRow12, new System.Windows.Controls.ComboBox());
            EditCarriers2Btn = AddButton(FreightQuoteRow12, "Edit", EditCarriersBtn_Click);
            FQNum2Lbl = Add(FreightQuoteRow12, new System.Windows.Controls.TextBox());
            FQNum2Tb = Add(FreightQuoteRow12, new System.Windows.Controls.TextBox());
            GenerateFQNum2Btn = AddButton(FreightQuoteRow12, "Generate", GenerateFQNumBtn_Click);
            ClearFQNum2Btn = AddButton(FreightQuoteRow12, "Clear", ClearFQNumBtn_Click);

            FreightQuoteRow22 = AddStack(FreightQuoteStack2, System.Windows.Controls.Orientation.Horizontal);
            FQDate2Lbl = Add(FreightQuoteRow22, new System.Windows.Controls.TextBox());
            FQDate2Tb = Add(FreightQuoteRow22, new System.Windows.Controls.TextBox());
            FQDateCalendar2Btn = AddButton(FreightQuoteRow22, "...", FQDateCalendarBtn_Click);
            ClearFQDate2Btn = AddButton(FreightQuoteRow22, "Clear", ClearFQDateBtn_Click);
            FQAmount2Lbl = Add(FreightQuoteRow22, new System.Windows.Controls.TextBox());
            FQAmount2Tb = new System.Windows.Controls.TextBox();
            FQAmountBorder2 = AddBorder(FreightQuoteRow22, FQAmount2Tb);
            CalcFreight2Btn = AddButton(FreightQuoteRow22, "Calculate", CalcFreightBtn_Click);

            FreightQuoteRow32 = AddStack(FreightQuoteStack2, System.Windows.Controls.Orientation.Horizontal);
            FQNotes2Lbl = Add(FreightQuoteRow32, new System.Windows.Controls.TextBox());
            FQNotes2Tb = Add(FreightQuoteRow32, new System.Windows.Controls.TextBox());

            var notificationRow = AddStack(adminStack, System.Windows.Controls.Orientation.Horizontal);
            SendNotification1Btn = AddButton(notificationRow, "Notification 1", SendNotificationBtn_Click);
            SendNotification3Btn = AddButton(notificationRow, "Notification 3", SendNotificationBtn_Click);
            SendNotification2Btn = AddButton(notificationRow, "Notification 2", SendNotificationBtn_Click);
            SendNotification4Btn = AddButton(notificationRow, "Notification 4", SendNotificationBtn_Click);
            SendCancelNotificationBtn = AddButton(notificationRow, "Cancel Notification", SendNotificationBtn_Click);

            // Pop-up calendars
            SearchFromCalendar = AddCalendar(root, SearchFromCalendar_SelectedDatesChanged);
            SearchToCalendar = AddCalendar(root, SearchToCalendar_SelectedDatesChanged);
            PRCalendar = AddCalendar(root, PRCalendar_SelectedDatesChanged);
            FQCalendar = AddCalendar(root, FQCalendar_SelectedDatesChanged);

            // Wait overlay
            WaitTb = new System.Windows.Controls.TextBox();
            WaitBorder = new System.Windows.Controls.Border { Child = WaitTb, Visibility = Visibility.Collapsed };
            root.Children.Add(WaitBorder);
        }

        /// <summary>
        /// Lists the state abbreviations in the order of Utilities.StateAbbrevToInt, so an index
        /// found there selects the same state here.
        /// </summary>
        private static void AddStateItems(System.Windows.Controls.ComboBox cb)
        {
            // Each call makes new ComboBoxItem objects. A WPF element can have only one parent, so
            // SiteStateCb and StateCb cannot share one set of items.
            foreach (string state in Utilities.Utilities.StateAbbrevToInt.Keys)
                cb.Items.Add(new ComboBoxItem { Content = state });
        }

        /// <summary>
        /// Adds the item straight to PartRequestMenu, so it throws a NullReferenceException if
        /// called before that field is assigned.
        /// </summary>
        private System.Windows.Controls.MenuItem AddMenuItem(string header, RoutedEventHandler click)
        {
            var item = new System.Windows.Controls.MenuItem { Header = header };
            item.Click += click;
            // Items appear in the menu in call order: Exit, Bug Report, TeamViewer.
            PartRequestMenu.Items.Add(item);
            return item;
        }

        /// <summary>
        /// Works like AddMenuItem but for PartReqTabControl. The content element passed in must not
        /// already have a parent, which is why InitializeComponent creates each tab's stack with
        /// new and not through Add.
        /// </summary>
        private TabItem AddTab(string header, UIElement content)
        {
            var tab = new TabItem { Header = header, Content = content };
            PartReqTabControl.Items.Add(tab);
            return tab;
        }

        /// <summary>
        /// Returns the same element typed as T, so a caller can write cbDistributors = Add(stack,
        /// new ComboBox()) and keep the concrete type without a cast. The UIElement constraint
        /// matches what Panel.Children accepts.
        /// </summary>
        private static T Add<T>(System.Windows.Controls.Panel parent, T element) where T : UIElement
        {
            // WPF throws InvalidOperationException if the element already belongs to another
            // parent, so every element may go through Add only once.
            parent.Children.Add(element);
            return element;
        }

        /// <summary>
        /// Returns the new panel so the caller can keep adding rows or cells into it.
        /// </summary>
        private static StackPanel AddStack(System.Windows.Controls.Panel parent, System.Windows.Controls.Orientation orientation)
        {
            return Add(parent, new StackPanel { Orientation = orientation });
        }

        /// <summary>
        /// The child goes into the Border, and only the Border is added to the parent. The child
        /// must therefore be created without Add first, which is how InitializeComponent builds
        /// every bordered control.
        /// </summary>
        private static System.Windows.Controls.Border AddBorder(System.Windows.Controls.Panel parent, UIElement child)
        {
            // For example, AddBorder(siteStack, SiteCityTb) gives siteStack → Border → SiteCityTb,
            // and the returned Border is stored as SiteCityBorder.
            return Add(parent, new System.Windows.Controls.Border { Child = child });
        }

        /// <summary>
        /// Button Content is the visible caption. A null handler gives a button that does nothing
        /// on click, as with the column headers.
        /// </summary>
        private static System.Windows.Controls.Button AddButton(System.Windows.Controls.Panel parent, string content, RoutedEventHandler click)
        {
            var button = Add(parent, new System.Windows.Controls.Button { Content = content });
            // Skipping the subscription for null is what lets the header buttons be created
            // through this same helper.
            if (click != null)
            {
                button.Click += click;
            }
            return button;
        }

        /// <summary>
        /// Every calendar starts collapsed, so it takes no space and cannot be clicked until its
        /// Visibility is changed.
        /// </summary>
        private static System.Windows.Controls.Calendar AddCalendar(System.Windows.Controls.Panel parent, EventHandler<SelectionChangedEventArgs> selectedDatesChanged)
        {
            var calendar = Add(parent, new System.Windows.Controls.Calendar { Visibility = Visibility.Collapsed });
            // The handler runs each time the calendar's selected dates change, whether a user
            // clicks a date or code changes the selection.
            calendar.SelectedDatesChanged += selectedDatesChanged;
            return calendar;
        }
    }
}
