/*
 * Builds the whole Design Services window in code rather than from markup. InitializeComponent
 * makes a seven-row root grid and fills each row by calling one Build method. Each Build method
 * creates its controls, stores them in the internal fields declared below and returns the panel
 * that holds them. The static factories at the end give controls their shared settings, and
 * CreateMenuItem and CreateItemCheckBox also attach one shared handler to every item they make.
 * All fields stay null until InitializeComponent has run, so code that touches these controls has
 * to run after it; the _contentLoaded flag turns repeated calls into no-ops.
 */
using Microsoft.Win32;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using PurchaseManager.DataStructures;
using System;
using System.Drawing;
using System.Globalization;
using System.Media;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;

namespace PurchaseManager.UI.Forms
{
    public partial class DesignServicesForm2 : Window
    {
        /// <summary>
        /// Row definitions of the root grid, in the order InitializeComponent adds them; MainBody
        /// is the only star-sized row, so the tab area gets whatever height the six Auto rows leave
        /// over.
        /// </summary>
        internal RowDefinition MenuRow;
        internal RowDefinition ButtonRow;
        internal RowDefinition ControlRow;
        internal RowDefinition DescripRow;
        internal RowDefinition MainBody;
        internal RowDefinition NotesRow;
        internal RowDefinition BottomRow;

        /// <summary>
        /// Only menus and entries that need a reference later are kept here; the other
        /// CreateMenuItem entries live only as children of FileMenu, ImportMenu and HelpMenu.
        /// </summary>
        internal MenuItem FileMenu;
        internal MenuItem ImportMenu;
        internal MenuItem HelpMenu;
        internal MenuItem InsertTestDataCommand;
        internal MenuItem TeamViewerCmd;
        internal MenuItem DistributorDataViewer;
        internal MenuItem BugReportCommand;
        internal MenuItem UpdateGraphicsMsgCmd;
        internal MenuItem ForceUpdateCmd;

        /// <summary>
        /// Read-only caption placed to the right of the menu bar; it starts with empty text.
        /// </summary>
        internal TextBox PreviewTitleTb;

        /// <summary>
        /// Toolbar buttons, shown left to right in the order BuildButtonArea passes them to
        /// CreateStack.
        /// </summary>
        internal Button NewBtn;
        internal Button OpenSavedBtn;
        internal Button SaveBtn;
        internal Button LoadProposalBtn;
        internal Button SaveDesignTabsBtn;
        internal Button ProposalRequestPDFBtn;
        internal Button PartsRequestBtn;
        internal Button DistributorDropdownBtn;

        /// <summary>
        /// Service picker, proposal number, freight button and distributor pickers that share the
        /// third grid row.
        /// </summary>
        internal ComboBox DesignServicesCb;
        internal Button AddDesignTabBtn;
        internal StackPanel ProposalNumStack;
        internal TextBox ProposalNumberTb;
        internal StackPanel FreightQuoteBtnStack;
        internal Button FreightRequestDashboardBtn;
        internal StackPanel DistributorSelectionStack;
        internal Button RefreshDistributorsBtn;
        internal ComboBox cbDistributors;
        internal ComboBox cbDistributorContact;

        /// <summary>
        /// Three description stacks built by BuildDescriptionArea; none is given a Visibility, so
        /// all three show at start.
        /// </summary>
        internal StackPanel ProposalDescStack;
        internal TextBox DesignServiceDescTb1;
        internal TextBox DesignServiceDescTb2;
        internal TextBox DesignServiceDescTb3;
        internal TextBox DesignServiceDescTb4;
        internal TextBox DesignServiceDescTb5;
        internal TextBox DesignServiceDescTb6;
        internal TextBox DesignServiceDescTb7;
        internal TextBox DesignServiceDescTb8;
        internal StackPanel AuditRelockDescStack;
        /// <summary>
        /// ARTb9 and ARTb10 sit between ARTb2 and ARTb3 here and in the stack, so the on-screen
        /// order does not follow the numbers in the names.
        /// </summary>
        internal TextBox ARTb1;
        internal TextBox ARTb2;
        internal TextBox ARTb9;
        internal TextBox ARTb10;
        internal TextBox ARTb3;
        internal TextBox ARTb4;
        internal TextBox ARTb5;
        internal TextBox AR6;
        internal TextBox ARTb7;
        internal TextBox ARTb8;
        internal StackPanel GraphicsDescStack;
        internal TextBox PosterTb1;
        internal TextBox PosterTb2;
        internal TextBox FlyThruTb1;
        internal TextBox FlyThruTb2;
        internal TextBox DigiDeckTb1;
        internal TextBox DigiDeckTb2;

        /// <summary>
        /// Controls of the Project Information tab, built by BuildProjectInformation,
        /// BuildProposalOptions, BuildManualEntry and BuildGraphicsData.
        /// </summary>
        internal TabControl ProposalTabControl;
        internal TabItem ProjectInformationTab;
        internal ScrollViewer ProjectInfoScroller;
        internal StackPanel KCDStack;
        internal TextBox ProjectNameTb;
        internal TextBox ProjectNumberTb;
        internal ComboBox ProjectStandardCb;
        internal StackPanel SiteUZInfoStack;
        internal Border UZBorder;
        internal TextBox UZ_WidthTb;
        internal TextBox UZ_LengthTb;
        internal ComboBox ProjectTypeCb;
        internal TextBox AgeRangeLbl;
        internal ComboBox ProjectAgeRangeCb;
        internal TextBox BidSubmissionDateTb;
        internal Button BidSubmissionCalendarBtn;
        internal StackPanel ProposalReqTypeStack;
        internal ComboBox RequestTypeCb;
        internal StackPanel OptionCbStack;
        internal TextBox OptionLbl;
        internal ComboBox OptionCb;
        internal StackPanel PhaseCbStack;
        internal TextBox PhaseLbl;
        internal ComboBox PhaseCb;
        internal ComboBox PurchaseContractCb;
        internal Border RetailBudgetBorder;
        internal TextBox RetailBudgetTb;
        internal TextBox AuditRelockInst;
        internal StackPanel ProposalOptionsStack;
        internal TextBox Instructions1;
        internal StackPanel ADACompStack;
        internal CheckBox ADAChkBox;
        internal StackPanel ACADSwitchStack;
        internal CheckBox ACAD2DChkBox;
        internal StackPanel ValueEngineeringStack;
        internal CheckBox ValueEngChkBox;
        internal StackPanel SQFTStack;
        internal CheckBox SQFTChkBox;
        internal StackPanel PGAdvStack;
        internal CheckBox PlayAdvChkBox;
        internal SliderSwitch ChildCapSwitch;
        internal SliderSwitch FallHeightSwitch;
        internal SliderSwitch PosterSwitch;
        internal StackPanel ElevationsStack;
        internal SliderSwitch ElevationsSwitch;
        internal StackPanel ElevationsOptionsStack;
        internal StackPanel TextingStack2;
        internal SliderSwitch TextingSwitch;
        internal CheckBox StructureFootingsChkBox;
        internal CheckBox SiteFootingsChkBox;
        internal CheckBox Site3DChkBox;
        internal StackPanel ElevationsStack2b;
        internal CheckBox FrontChkBox;
        internal CheckBox BackChkBox;
        internal CheckBox LeftChkBox;
        internal CheckBox RightChkBox;
        internal CheckBox QuadChkBox;
        internal ScrollViewer KCDContentControl;
        internal WrapPanel DesignTabImagesWp;
        internal StackPanel NoKCDStack;
        internal StackPanel MultipleStructuresStack1;
        internal ComboBox StructureNumCb;
        /// <summary>
        /// The S1 fields point at the controls inside MultiTabTemplate, the single Structure 1 tab
        /// that BuildManualEntry creates.
        /// </summary>
        internal TabControl ManualEntryStructureTabControl;
        internal TabItem MultiTabTemplate;
        internal StackPanel StackV1;
        internal StackPanel StackH1;
        internal StackPanel StackV2;
        internal StackPanel StackH2;
        internal TextBox S1SystemTypeLbl;
        internal Border S1SystemTypeBorder;
        internal ComboBox S1SystemTypeCb;
        internal StackPanel StackH3;
        internal TextBox S1PostMaterialLbl;
        internal Border S1PostMaterialBorder;
        internal ComboBox S1PostMaterialCb;
        internal StackPanel StackH4;
        internal TextBox S1AgeRangeLbl;
        internal Border S1AgeRangeBorder;
        internal ComboBox S1AgeRangeCb;
        internal StackPanel StackV3;
        internal StackPanel StackH5;
        internal TextBox S1InstallTypeLbl;
        internal Border S1InstallTypeBorder;
        internal ComboBox S1InstallTypeCb;
        internal TextBox InstallTypeOtherTb;
        internal StackPanel StackH6;
        internal TextBox S1UZLbl;
        internal Border S1UZBorder;
        internal TextBox S1UZ_WidthTb;
        internal TextBox S1UZ_LengthTb;
        internal StackPanel StackH7;
        internal TextBox S1StructureBudgetLbl;
        internal Border S1StructureBudgetBorder;
        internal TextBox S1StructureBudgetTb;
        internal StackPanel Stack_Surfacing;
        internal TextBox S1SurfacingTypeLbl;
        internal Border S1SurfacingTypeBorder;
        internal ComboBox S1SurfacingTypeCb;
        internal TextBox S1SurfacingDepthLbl;
        internal Border S1SurfacingDepthBorder;
        internal ComboBox S1SurfacingDepthCb;
        internal StackPanel StackH8;
        internal TextBox S1ColorSchemeLbl;
        internal ComboBox ColorSchemeCb;
        internal TextBox S1CNotesLbl;
        internal TextBox NotesTb;
        internal CheckBox FreestandingChkb;
        internal TextBox FreestandingItemsTb;
        internal CheckBox SwingsChkb;
        internal TextBox SwingItemsTb;
        internal CheckBox OtherChkb;
        internal TextBox OtherItemsTb;
        internal StackPanel GraphicsDataStack;
        internal TextBox GraphicsReqLbl;
        internal ComboBox GraphicsTypeCb;
        internal ComboBox GraphicsFormatCb;
        internal ComboBox PerimeterCb;
        internal StackPanel FlyThruSwitchStack;
        internal Button FlyThruHelpBtn;
        internal SliderSwitch FlyThruSwitch;
        internal StackPanel DigiDeckSwitchStack;
        internal Button DigiDeckHelpBtn;
        internal SliderSwitch DigiDeckSwitch;
        internal TextBox GraphicsNotesTb;
        /// <summary>
        /// Fully qualified because the System.Globalization using also brings in a Calendar type,
        /// and the bare name would be ambiguous.
        /// </summary>
        internal System.Windows.Controls.Calendar BidSubmissionCalendar;

        /// <summary>
        /// Consultant tab: ten editable contact boxes followed by five read-only location boxes.
        /// </summary>
        internal TabItem ConsultantTab;
        internal StackPanel ContactDetailsStack;
        internal TextBox CompanyNameTb;
        internal TextBox CompanyAbbrevTb;
        internal TextBox FirstNameTb;
        internal TextBox LastNameTb;
        internal TextBox PhoneTb;
        internal TextBox FaxTb;
        internal TextBox CellTb;
        internal TextBox EmailTb;
        internal TextBox SalesResponsibleFirstNameTb;
        internal TextBox SalesResponsibleLastNameTb;
        internal StackPanel SystemInformationStack;
        internal TextBox ProfileLocationTb;
        internal TextBox SearchLocationTb;
        internal TextBox MyDocsLocationTb;
        internal TextBox DesktopLocationTb;
        internal TextBox WorkLocationTb;

        /// <summary>
        /// Delivery and Installation address boxes are created in the same order, line by line, in
        /// their two Build methods.
        /// </summary>
        internal TabItem DeliveryTab;
        internal TextBox DeliveryLocationNameTb;
        internal TextBox DeliveryAddressLine1Tb;
        internal TextBox DeliveryAddressLine2Tb;
        internal TextBox DeliveryCityTb;
        internal TextBox DeliveryStateTb;
        internal TextBox DeliveryZipTb;
        internal TextBox DeliveryCountryTb;

        internal TabItem InstallationTab;
        internal CheckBox SameAsDeliveryAddressCb;
        internal TextBox InstallLocationNameTb;
        internal TextBox InstallAddressLine1Tb;
        internal TextBox InstallAddressLine2Tb;
        internal TextBox InstallCityTb;
        internal TextBox InstallStateTb;
        internal TextBox InstallZipTb;
        internal TextBox InstallCountryTb;

        /// <summary>
        /// Attachments tab: action buttons, the attachment list, note and warning lines, and the
        /// total size caption.
        /// </summary>
        internal TabItem AttachmentsTab;
        internal StackPanel AttachmentsButtonStack;
        internal Button AddAttachmentBtn;
        internal Button ClearAllAttachmentsBtn;
        internal Button CheckAttachmentsBtn;
        internal StackPanel StretchAttStack;
        internal ListView AttachmentListView;
        internal TextBox FirstLineNoteTb;
        internal TextBox SecondLineNoteTb;
        internal TextBox Warning1Tb;
        internal TextBox Warning2Tb;
        internal StackPanel RecommendedStack;
        internal StackPanel FilesizeStack1;
        internal StackPanel FilesizeStack2;
        internal TextBox TotalAttachmentSizeTb;

        /// <summary>
        /// Rows five and six of the root grid: general notes and message lines, then the test
        /// switch, the action buttons and the version caption.
        /// </summary>
        internal StackPanel GeneralNotesStack;
        internal TextBox GeneralNotesTb;
        internal StackPanel ProposalMessageStack;
        internal StackPanel GraphicsMessageStack;
        internal TextBox GraphicsMsgLine1;
        internal TextBox GraphicsMsgLine2;

        internal StackPanel TestModeStack;
        internal SliderSwitch TestSwitch;
        internal Button ValidateBtn;
        internal Button SubmitBtn;
        /// <summary>
        /// Overlay placed over all seven rows and collapsed at start; WaitTb is its only child.
        /// </summary>
        internal Border WaitBorder;
        internal TextBox WaitTb;
        internal TextBox AppVersionTb;

        /// <summary>
        /// Set on the first call to InitializeComponent, so a second call cannot rebuild the
        /// controls, swap the fields for new instances or hook the window events twice.
        /// </summary>
        private bool _contentLoaded;

        /// <summary>
        /// Window events are hooked before any content exists. Each Build method assigns its fields
        /// as it runs, and AddToRow puts its panel into the row whose index matches the
        /// RowDefinitions order (0 menu through 6 bottom). WaitBorder is added last with a row span
        /// of 7. Grid children that share a cell draw in the order they were added, so the border
        /// sits over every row whenever it is made visible.
        /// </summary>
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;

            Title = "Design Services";
            ContentRendered += Window_ContentRendered;
            Closing += Window_Closing;
            StateChanged += Window_StateChanged;

            var root = new Grid();
            root.RowDefinitions.Add(MenuRow = new RowDefinition { Height = GridLength.Auto });
            root.RowDefinitions.Add(ButtonRow = new RowDefinition { Height = GridLength.Auto });
            root.RowDefinitions.Add(ControlRow = new RowDefinition { Height = GridLength.Auto });
            root.RowDefinitions.Add(DescripRow = new RowDefinition { Height = GridLength.Auto });
            root.RowDefinitions.Add(MainBody = new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            root.RowDefinitions.Add(NotesRow = new RowDefinition { Height = GridLength.Auto });
            root.RowDefinitions.Add(BottomRow = new RowDefinition { Height = GridLength.Auto });

            AddToRow(root, BuildMenuArea(), 0);
            AddToRow(root, BuildButtonArea(), 1);
            AddToRow(root, BuildControlArea(), 2);
            AddToRow(root, BuildDescriptionArea(), 3);
            AddToRow(root, BuildProposalTabs(), 4);
            AddToRow(root, BuildNotesArea(), 5);
            AddToRow(root, BuildBottomArea(), 6);

            WaitBorder = new Border
            {
                Visibility = Visibility.Collapsed,
                Child = WaitTb = CreateCaption(string.Empty)
            };
            Grid.SetRowSpan(WaitBorder, 7);
            root.Children.Add(WaitBorder);

            Content = root;
        }

        /// <summary>
        /// Returns the menu bar with the preview title caption to its right. Entries made by
        /// CreateMenuItem all share MenuItem_Click, so that handler has to tell them apart by the
        /// command each carries in its Tag.
        /// The TeamViewer, distributor data, bug report, graphics message and force update entries
        /// each have their own handler and are not routed through MenuItem_Click.
        /// </summary>
        private UIElement BuildMenuArea()
        {
            // Underscores mark access keys. Tags come out as "New", "Open Proposal", "Save
            // Proposal", "Save As", "Print KCD to PDF" and "Exit", and MenuItem_Click tells the
            // entries apart by these tags.
            FileMenu = new MenuItem { Header = "_File" };
            FileMenu.Items.Add(CreateMenuItem("_New"));
            FileMenu.Items.Add(CreateMenuItem("_Open", "Open Proposal"));
            FileMenu.Items.Add(CreateMenuItem("_Save", "Save Proposal"));
            FileMenu.Items.Add(CreateMenuItem("Save _As"));
            FileMenu.Items.Add(CreateMenuItem("_Print", "Print KCD to PDF"));
            FileMenu.Items.Add(CreateMenuItem("E_xit"));

            ImportMenu = new MenuItem { Header = "_Import" };
            // The Import entry shows "Import Proposal" but carries the tag "Load Proposal".
            ImportMenu.Items.Add(CreateMenuItem("Import Proposal", "Load Proposal"));

            HelpMenu = new MenuItem { Header = "_Help" };
            HelpMenu.Items.Add(CreateMenuItem("_About"));
            HelpMenu.Items.Add(CreateMenuItem("Design Services _Help"));
            // Kept in a field and tagged "Test Data" rather than its header text; Settings gets
            // the tag "Settings".
            HelpMenu.Items.Add(InsertTestDataCommand = CreateMenuItem("Insert Test Data", "Test Data"));
            HelpMenu.Items.Add(CreateMenuItem("Settings"));

            TeamViewerCmd = new MenuItem { Header = "TeamViewer" };
            TeamViewerCmd.Click += TeamViewerCmd_Click;
            HelpMenu.Items.Add(TeamViewerCmd);

            DistributorDataViewer = new MenuItem { Header = "Distributor Data" };
            DistributorDataViewer.Click += DistributorDataViewer_Click;
            HelpMenu.Items.Add(DistributorDataViewer);

            BugReportCommand = new MenuItem { Header = "Report a Bug" };
            BugReportCommand.Click += BugReportCommand_Click;
            HelpMenu.Items.Add(BugReportCommand);

            UpdateGraphicsMsgCmd = new MenuItem { Header = "Update Graphics Message" };
            UpdateGraphicsMsgCmd.Click += UpdateGraphicsMsgCmd_Click;
            HelpMenu.Items.Add(UpdateGraphicsMsgCmd);

            ForceUpdateCmd = new MenuItem { Header = "Force Update" };
            ForceUpdateCmd.Click += ForceUpdateCmd_Click;
            HelpMenu.Items.Add(ForceUpdateCmd);

            // Menu order File, Import, Help sets their left-to-right order on the bar.
            var menu = new Menu();
            menu.Items.Add(FileMenu);
            menu.Items.Add(ImportMenu);
            menu.Items.Add(HelpMenu);

            PreviewTitleTb = CreateCaption(string.Empty);

            return CreateStack(Orientation.Horizontal, menu, PreviewTitleTb);
        }

        /// <summary>
        /// Each toolbar button gets its own click handler through CreateButton; none of them goes
        /// through MenuItem_Click.
        /// </summary>
        private UIElement BuildButtonArea()
        {
            NewBtn = CreateButton("New", NewBtn_Click);
            OpenSavedBtn = CreateButton("Open", OpenBtn_Click);
            SaveBtn = CreateButton("Save", SaveBtn_Click);
            LoadProposalBtn = CreateButton("Load Proposal", LoadProposalBtn_Click);
            SaveDesignTabsBtn = CreateButton("Save Design Tabs", SaveDesignTabsBtn_Click);
            ProposalRequestPDFBtn = CreateButton("Proposal Request PDF", ProposalRequestPDFBtn_Click);
            PartsRequestBtn = CreateButton("Parts Request", PartsRequestBtn_Click);
            DistributorDropdownBtn = CreateButton("Distributors", DistributorDropdownBtn_Click);

            return CreateStack(Orientation.Horizontal,
                NewBtn, OpenSavedBtn, SaveBtn, LoadProposalBtn, SaveDesignTabsBtn,
                ProposalRequestPDFBtn, PartsRequestBtn, DistributorDropdownBtn);
        }

        /// <summary>
        /// Lays out the service picker, the Add Design Tab button, the proposal number box, the
        /// freight button and the distributor pickers in one horizontal row.
        /// </summary>
        private UIElement BuildControlArea()
        {
            // No SelectedIndex is set here, so the picker starts with nothing selected (index -1).
            DesignServicesCb = new ComboBox { MinWidth = 200 };
            // The code picks the service by index: 0 Proposal Request, 1 Graphics Request,
            // 2 Audit/Re-Lock.
            DesignServicesCb.Items.Add(new ComboBoxItem { Content = "Proposal Request" });
            DesignServicesCb.Items.Add(new ComboBoxItem { Content = "Graphics Request" });
            DesignServicesCb.Items.Add(new ComboBoxItem { Content = "Audit/Re-Lock" });
            AddDesignTabBtn = CreateButton("Add Design Tab", AddDesignTabBtn_Click);

            // The proposal number box has no caption of its own; ProposalNumStack exists so it can
            // be shown or hidden as a unit.
            ProposalNumStack = CreateStack(Orientation.Horizontal,
                ProposalNumberTb = new TextBox { MinWidth = 120 });

            FreightQuoteBtnStack = CreateStack(Orientation.Horizontal,
                FreightRequestDashboardBtn = CreateButton("Freight Requests", FreightRequestDashboardBtn_Click));

            // Both distributor pickers raise SelectionChanged on programmatic changes as well as
            // user picks, for example when items are replaced or SelectedIndex is set from code.
            RefreshDistributorsBtn = CreateButton("Refresh", RefreshDistributorsBtn_Click);
            cbDistributors = new ComboBox { MinWidth = 200 };
            cbDistributors.SelectionChanged += CbDistributors_SelectionChanged;
            cbDistributorContact = new ComboBox { MinWidth = 200 };
            cbDistributorContact.SelectionChanged += CbDistributorContact_SelectionChanged;
            DistributorSelectionStack = CreateStack(Orientation.Horizontal,
                RefreshDistributorsBtn, cbDistributors, cbDistributorContact);

            // The three wrapper stacks let the freight, proposal number and distributor parts be
            // collapsed independently of the picker.
            return CreateStack(Orientation.Horizontal,
                DesignServicesCb, AddDesignTabBtn, ProposalNumStack, FreightQuoteBtnStack, DistributorSelectionStack);
        }

        /// <summary>
        /// Every description line is an empty, read-only, wrapping TextBox from CreateDescription;
        /// the text is set on them later.
        /// </summary>
        private UIElement BuildDescriptionArea()
        {
            ProposalDescStack = CreateStack(Orientation.Vertical,
                DesignServiceDescTb1 = CreateDescription(),
                DesignServiceDescTb2 = CreateDescription(),
                DesignServiceDescTb3 = CreateDescription(),
                DesignServiceDescTb4 = CreateDescription(),
                DesignServiceDescTb5 = CreateDescription(),
                DesignServiceDescTb6 = CreateDescription(),
                DesignServiceDescTb7 = CreateDescription(),
                DesignServiceDescTb8 = CreateDescription());

            // Ten audit/re-lock lines in the order ARTb1, ARTb2, ARTb9, ARTb10, ARTb3, ARTb4,
            // ARTb5, AR6, ARTb7, ARTb8.
            AuditRelockDescStack = CreateStack(Orientation.Vertical,
                ARTb1 = CreateDescription(),
                ARTb2 = CreateDescription(),
                ARTb9 = CreateDescription(),
                ARTb10 = CreateDescription(),
                ARTb3 = CreateDescription(),
                ARTb4 = CreateDescription(),
                ARTb5 = CreateDescription(),
                AR6 = CreateDescription(),
                ARTb7 = CreateDescription(),
                ARTb8 = CreateDescription());

            // Graphics description lines come in pairs, two each for poster, fly-through and
            // digital deck.
            GraphicsDescStack = CreateStack(Orientation.Vertical,
                PosterTb1 = CreateDescription(),
                PosterTb2 = CreateDescription(),
                FlyThruTb1 = CreateDescription(),
                FlyThruTb2 = CreateDescription(),
                DigiDeckTb1 = CreateDescription(),
                DigiDeckTb2 = CreateDescription());

            // The three stacks are stacked vertically in one row, so any that stay visible take up
            // height at once.
            return CreateStack(Orientation.Vertical, ProposalDescStack, AuditRelockDescStack, GraphicsDescStack);
        }

        /// <summary>
        /// All five tab contents are built here during InitializeComponent, not when a tab is first
        /// selected, so every tab field is ready before the window shows.
        /// </summary>
        private UIElement BuildProposalTabs()
        {
            ProposalTabControl = new TabControl();
            ProposalTabControl.Items.Add(ProjectInformationTab = new TabItem { Header = "Project Information", Content = BuildProjectInformation() });
            ProposalTabControl.Items.Add(ConsultantTab = new TabItem { Header = "Consultant", Content = BuildConsultant() });
            ProposalTabControl.Items.Add(DeliveryTab = new TabItem { Header = "Delivery", Content = BuildDelivery() });
            ProposalTabControl.Items.Add(InstallationTab = new TabItem { Header = "Installation", Content = BuildInstallation() });
            ProposalTabControl.Items.Add(AttachmentsTab = new TabItem { Header = "Attachments", Content = BuildAttachments() });
            return ProposalTabControl;
        }

        /// <summary>
        /// Returns a grid in which the scrolling project form and the bid calendar share one cell.
        /// </summary>
        private UIElement BuildProjectInformation()
        {
            // The assignment expressions both store each box in its field and pass it on as a
            // child, so the field and the visual tree point at the same instance.
            UZBorder = CreateBorder(CreateStack(Orientation.Horizontal,
                UZ_WidthTb = new TextBox { Name = "UZ_WidthTb", MinWidth = 60 },
                UZ_LengthTb = new TextBox { Name = "UZ_LengthTb", MinWidth = 60 }));
            SiteUZInfoStack = CreateStack(Orientation.Horizontal, UZBorder);

            // Made before KCDStack because KCDStack takes it by reference; a WPF element can have
            // only one parent, so it cannot also be added to another panel.
            BidSubmissionCalendarBtn = CreateButton("...", BidSubmissionCalendarBtn_Click);

            // RequestTypeCb is wrapped alone in ProposalReqTypeStack so the whole line can be
            // hidden.
            ProposalReqTypeStack = CreateStack(Orientation.Horizontal, RequestTypeCb = new ComboBox { Name = "RequestTypeCb", MinWidth = 160 });
            OptionCbStack = CreateStack(Orientation.Horizontal,
                OptionLbl = CreateCaption("Option"),
                OptionCb = new ComboBox { MinWidth = 100 });
            PhaseCbStack = CreateStack(Orientation.Horizontal,
                PhaseLbl = CreateCaption("Phase"),
                PhaseCb = new ComboBox { MinWidth = 100 });

            // RetailBudgetBorder wraps the budget box the same way the S1 fields use their
            // borders.
            RetailBudgetBorder = CreateBorder(RetailBudgetTb = new TextBox { MinWidth = 120 });

            // Children appear top to bottom in this order; the bid date box and its "..." button
            // form one horizontal row.
            KCDStack = CreateStack(Orientation.Vertical,
                ProjectNameTb = new TextBox(),
                ProjectNumberTb = new TextBox(),
                ProjectStandardCb = new ComboBox { Name = "ProjectStandardCb" },
                SiteUZInfoStack,
                ProjectTypeCb = new ComboBox { Name = "ProjectTypeCb" },
                AgeRangeLbl = CreateCaption("Age Range"),
                ProjectAgeRangeCb = new ComboBox { Name = "ProjectAgeRangeCb" },
                CreateStack(Orientation.Horizontal,
                    BidSubmissionDateTb = new TextBox { MinWidth = 120 },
                    BidSubmissionCalendarBtn),
                ProposalReqTypeStack,
                OptionCbStack,
                PhaseCbStack,
                PurchaseContractCb = new ComboBox { Name = "PurchaseContractCb" },
                RetailBudgetBorder,
                AuditRelockInst = CreateDescription(),
                BuildProposalOptions());

            // Both the wrap panel and its scroller start empty; nothing is added to them here.
            DesignTabImagesWp = new WrapPanel();
            KCDContentControl = new ScrollViewer
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                Content = DesignTabImagesWp
            };

            // The scroller holds the key fields, the image area, the manual structure entry and
            // the graphics fields, one under another.
            ProjectInfoScroller = new ScrollViewer
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                Content = CreateStack(Orientation.Vertical, KCDStack, KCDContentControl, BuildManualEntry(), BuildGraphicsData())
            };

            // Anchored top-left and collapsed at start; it shares the grid cell with
            // ProjectInfoScroller.
            BidSubmissionCalendar = new System.Windows.Controls.Calendar
            {
                Visibility = Visibility.Collapsed,
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top
            };
            BidSubmissionCalendar.SelectedDatesChanged += BidSubmissionCalendar_SelectedDatesChanged;

            // The calendar is added after the scroller, so when visible it draws over the form
            // instead of pushing it down.
            var grid = new Grid();
            grid.Children.Add(ProjectInfoScroller);
            grid.Children.Add(BidSubmissionCalendar);
            return grid;
        }

        /// <summary>
        /// Each check box is wrapped in its own stack so a single option can be hidden without
        /// touching the rest.
        /// </summary>
        private UIElement BuildProposalOptions()
        {
            ADACompStack = CreateStack(Orientation.Horizontal, ADAChkBox = new CheckBox { Content = "ADA Compliance" });
            ACADSwitchStack = CreateStack(Orientation.Horizontal, ACAD2DChkBox = new CheckBox { Content = "AutoCAD 2D" });
            ValueEngineeringStack = CreateStack(Orientation.Horizontal, ValueEngChkBox = new CheckBox { Content = "Value Engineering" });
            SQFTStack = CreateStack(Orientation.Horizontal, SQFTChkBox = new CheckBox { Content = "Square Footage" });
            PGAdvStack = CreateStack(Orientation.Horizontal, PlayAdvChkBox = new CheckBox { Content = "Play Advantage" });

            // The texting switch is nested inside ElevationsOptionsStack, so collapsing that stack
            // hides it along with the footings, 3D and view check boxes.
            TextingStack2 = CreateStack(Orientation.Horizontal, TextingSwitch = new SliderSwitch());

            // The five view check boxes (front, back, left, right, quad) sit side by side in one
            // row.
            ElevationsStack2b = CreateStack(Orientation.Horizontal,
                FrontChkBox = new CheckBox { Content = "Front" },
                BackChkBox = new CheckBox { Content = "Back" },
                LeftChkBox = new CheckBox { Content = "Left" },
                RightChkBox = new CheckBox { Content = "Right" },
                QuadChkBox = new CheckBox { Content = "Quad" });

            ElevationsOptionsStack = CreateStack(Orientation.Vertical,
                TextingStack2,
                StructureFootingsChkBox = new CheckBox { Content = "Structure Footings" },
                SiteFootingsChkBox = new CheckBox { Content = "Site Footings" },
                Site3DChkBox = new CheckBox { Content = "Site 3D" },
                ElevationsStack2b);

            // ElevationsSwitch sits above ElevationsOptionsStack in the same stack; both vanish
            // together when ElevationsStack is collapsed.
            ElevationsStack = CreateStack(Orientation.Vertical,
                ElevationsSwitch = new SliderSwitch(),
                ElevationsOptionsStack);

            // The three unlabeled switches between the check boxes and the elevation block carry
            // no caption of their own here.
            ProposalOptionsStack = CreateStack(Orientation.Vertical,
                Instructions1 = CreateDescription(),
                ADACompStack,
                ACADSwitchStack,
                ValueEngineeringStack,
                SQFTStack,
                PGAdvStack,
                ChildCapSwitch = new SliderSwitch(),
                FallHeightSwitch = new SliderSwitch(),
                PosterSwitch = new SliderSwitch(),
                ElevationsStack);

            return ProposalOptionsStack;
        }

        /// <summary>
        /// Builds the manual structure entry: the structure count picker above a tab control that
        /// starts with a single "Structure 1" tab.
        /// </summary>
        private UIElement BuildManualEntry()
        {
            // Changes to the structure count go to StructureNumCb_SelectionChanged; its items are
            // not filled here.
            StructureNumCb = new ComboBox { Name = "StructureNumCb", MinWidth = 80 };
            StructureNumCb.SelectionChanged += StructureNumCb_SelectionChanged;
            MultipleStructuresStack1 = CreateStack(Orientation.Horizontal, StructureNumCb);

            // Only the system type and surfacing type pickers among the S1 pickers get a
            // SelectionChanged handler here.
            S1SystemTypeCb = new ComboBox { Name = "S1SystemTypeCb", MinWidth = 160 };
            S1SystemTypeCb.SelectionChanged += S1SystemTypeCb_SelectionChanged;
            StackH2 = CreateStack(Orientation.Horizontal,
                S1SystemTypeLbl = CreateCaption("System Type"),
                S1SystemTypeBorder = CreateBorder(S1SystemTypeCb));

            StackH3 = CreateStack(Orientation.Horizontal,
                S1PostMaterialLbl = CreateCaption("Post Material"),
                S1PostMaterialBorder = CreateBorder(S1PostMaterialCb = new ComboBox { Name = "S1PostMaterialCb", MinWidth = 160 }));

            StackH4 = CreateStack(Orientation.Horizontal,
                S1AgeRangeLbl = CreateCaption("Age Range"),
                S1AgeRangeBorder = CreateBorder(S1AgeRangeCb = new ComboBox { Name = "S1AgeRangeCb", MinWidth = 160 }));

            // StackV2 stacks system type, post material and age range; StackH1 holds only StackV2.
            StackV2 = CreateStack(Orientation.Vertical, StackH2, StackH3, StackH4);
            StackH1 = CreateStack(Orientation.Horizontal, StackV2);

            // The free-text box sits beside the install type picker on the same line.
            StackH5 = CreateStack(Orientation.Horizontal,
                S1InstallTypeLbl = CreateCaption("Install Type"),
                S1InstallTypeBorder = CreateBorder(S1InstallTypeCb = new ComboBox { Name = "S1InstallTypeCb", MinWidth = 160 }),
                InstallTypeOtherTb = new TextBox { MinWidth = 120 });

            StackH6 = CreateStack(Orientation.Horizontal,
                S1UZLbl = CreateCaption("Use Zone"),
                S1UZBorder = CreateBorder(CreateStack(Orientation.Horizontal,
                    S1UZ_WidthTb = new TextBox { MinWidth = 60 },
                    S1UZ_LengthTb = new TextBox { MinWidth = 60 })));

            StackH7 = CreateStack(Orientation.Horizontal,
                S1StructureBudgetLbl = CreateCaption("Structure Budget"),
                S1StructureBudgetBorder = CreateBorder(S1StructureBudgetTb = new TextBox { MinWidth = 120 }));

            // The handler name drops the S1 prefix, but it is attached only to the first tab's
            // surfacing picker.
            S1SurfacingTypeCb = new ComboBox { Name = "S1SurfacingTypeCb", MinWidth = 160 };
            S1SurfacingTypeCb.SelectionChanged += SurfacingTypeCb_SelectionChanged;
            Stack_Surfacing = CreateStack(Orientation.Horizontal,
                S1SurfacingTypeLbl = CreateCaption("Surfacing Type"),
                S1SurfacingTypeBorder = CreateBorder(S1SurfacingTypeCb),
                S1SurfacingDepthLbl = CreateCaption("Surfacing Depth"),
                S1SurfacingDepthBorder = CreateBorder(S1SurfacingDepthCb = new ComboBox { Name = "S1SurfacingDepthCb", MinWidth = 100 }));

            StackH8 = CreateStack(Orientation.Horizontal,
                S1ColorSchemeLbl = CreateCaption("Color Scheme"),
                ColorSchemeCb = new ComboBox { Name = "ColorSchemeCb", MinWidth = 160 });

            // The three item check boxes share Chkb_Checked and Chkb_Unchecked through
            // CreateItemCheckBox; each is followed by its own items text box.
            FreestandingChkb = CreateItemCheckBox("FreestandingChkb", "Freestanding");
            SwingsChkb = CreateItemCheckBox("SwingsChkb", "Swings");
            OtherChkb = CreateItemCheckBox("OtherChkb", "Other");

            // The notes box accepts Enter as a new line and wraps, so it grows in height as text
            // is added.
            StackV3 = CreateStack(Orientation.Vertical,
                StackH5,
                StackH6,
                StackH7,
                Stack_Surfacing,
                StackH8,
                S1CNotesLbl = CreateCaption("Notes"),
                NotesTb = new TextBox { AcceptsReturn = true, TextWrapping = TextWrapping.Wrap },
                FreestandingChkb,
                FreestandingItemsTb = new TextBox(),
                SwingsChkb,
                SwingItemsTb = new TextBox(),
                OtherChkb,
                OtherItemsTb = new TextBox());

            StackV1 = CreateStack(Orientation.Vertical, StackH1, StackV3);

            // StackV1 now has this tab as its parent; a WPF element cannot have two parents, so it
            // cannot be reused as the content of a second tab.
            MultiTabTemplate = new TabItem { Header = "Structure 1", Content = StackV1 };
            ManualEntryStructureTabControl = new TabControl();
            ManualEntryStructureTabControl.Items.Add(MultiTabTemplate);

            // NoKCDStack holds both the count picker and the tab control so the whole manual entry
            // section can be hidden at once.
            NoKCDStack = CreateStack(Orientation.Vertical, MultipleStructuresStack1, ManualEntryStructureTabControl);
            return NoKCDStack;
        }

        /// <summary>
        /// Graphics request fields: caption, three pickers, two switches with "?" help buttons, and
        /// a multi-line notes box.
        /// </summary>
        private UIElement BuildGraphicsData()
        {
            // Each help button sits left of its switch in one horizontal stack.
            FlyThruSwitchStack = CreateStack(Orientation.Horizontal,
                FlyThruHelpBtn = CreateButton("?", FlyThruHelpBtn_Click),
                FlyThruSwitch = new SliderSwitch());

            DigiDeckSwitchStack = CreateStack(Orientation.Horizontal,
                DigiDeckHelpBtn = CreateButton("?", DigiDeckHelpBtn_Click),
                DigiDeckSwitch = new SliderSwitch());

            GraphicsDataStack = CreateStack(Orientation.Vertical,
                GraphicsReqLbl = CreateCaption("Graphics Request"),
                GraphicsTypeCb = new ComboBox { Name = "GraphicsTypeCb" },
                GraphicsFormatCb = new ComboBox { Name = "GraphicsFormatCb" },
                PerimeterCb = new ComboBox { Name = "PerimeterCb" },
                FlyThruSwitchStack,
                DigiDeckSwitchStack,
                GraphicsNotesTb = new TextBox { AcceptsReturn = true, TextWrapping = TextWrapping.Wrap });

            return GraphicsDataStack;
        }

        /// <summary>
        /// The five location boxes are read-only, so the user cannot edit them on this tab.
        /// </summary>
        private UIElement BuildConsultant()
        {
            ContactDetailsStack = CreateStack(Orientation.Vertical,
                CompanyNameTb = new TextBox(),
                CompanyAbbrevTb = new TextBox(),
                FirstNameTb = new TextBox(),
                LastNameTb = new TextBox(),
                PhoneTb = new TextBox(),
                FaxTb = new TextBox(),
                CellTb = new TextBox(),
                EmailTb = new TextBox(),
                SalesResponsibleFirstNameTb = new TextBox(),
                SalesResponsibleLastNameTb = new TextBox());

            SystemInformationStack = CreateStack(Orientation.Vertical,
                ProfileLocationTb = new TextBox { IsReadOnly = true },
                SearchLocationTb = new TextBox { IsReadOnly = true },
                MyDocsLocationTb = new TextBox { IsReadOnly = true },
                DesktopLocationTb = new TextBox { IsReadOnly = true },
                WorkLocationTb = new TextBox { IsReadOnly = true });

            return CreateStack(Orientation.Vertical, ContactDetailsStack, SystemInformationStack);
        }

        /// <summary>
        /// Seven plain boxes in address order with no captions and no handlers.
        /// </summary>
        private UIElement BuildDelivery()
        {
            return CreateStack(Orientation.Vertical,
                DeliveryLocationNameTb = new TextBox(),
                DeliveryAddressLine1Tb = new TextBox(),
                DeliveryAddressLine2Tb = new TextBox(),
                DeliveryCityTb = new TextBox(),
                DeliveryStateTb = new TextBox(),
                DeliveryZipTb = new TextBox(),
                DeliveryCountryTb = new TextBox());
        }

        /// <summary>
        /// The check box's Checked and Unchecked events are hooked separately, so both ticking and
        /// unticking reach their own handler.
        /// </summary>
        private UIElement BuildInstallation()
        {
            SameAsDeliveryAddressCb = new CheckBox { Content = "Same as delivery address" };
            SameAsDeliveryAddressCb.Checked += SameAsDeliveryAddressCb_Checked;
            SameAsDeliveryAddressCb.Unchecked += SameAsDeliveryAddressCb_Unchecked;

            return CreateStack(Orientation.Vertical,
                SameAsDeliveryAddressCb,
                InstallLocationNameTb = new TextBox(),
                InstallAddressLine1Tb = new TextBox(),
                InstallAddressLine2Tb = new TextBox(),
                InstallCityTb = new TextBox(),
                InstallStateTb = new TextBox(),
                InstallZipTb = new TextBox(),
                InstallCountryTb = new TextBox());
        }

        /// <summary>
        /// Stacks the buttons, the list, the note lines and the size caption vertically.
        /// </summary>
        private UIElement BuildAttachments()
        {
            AttachmentsButtonStack = CreateStack(Orientation.Horizontal,
                AddAttachmentBtn = CreateButton("Add Attachment", AddAttachmentBtn_Click),
                ClearAllAttachmentsBtn = CreateButton("Clear All", ClearAllAttachmentsBtn_Click),
                CheckAttachmentsBtn = CreateButton("Check Attachments", CheckAttachmentsBtn_Click));

            // MinHeight keeps the list 150 units tall even while empty, since a vertical
            // StackPanel would otherwise size it to its content.
            AttachmentListView = new ListView { MinHeight = 150 };
            AttachmentListView.SelectionChanged += AttachmentListView_SelectionChanged;
            StretchAttStack = CreateStack(Orientation.Vertical, AttachmentListView);

            RecommendedStack = CreateStack(Orientation.Vertical,
                FirstLineNoteTb = CreateDescription(),
                SecondLineNoteTb = CreateDescription(),
                Warning1Tb = CreateDescription(),
                Warning2Tb = CreateDescription());

            // TotalAttachmentSizeTb starts empty inside two nested stacks.
            FilesizeStack2 = CreateStack(Orientation.Horizontal, TotalAttachmentSizeTb = CreateCaption(string.Empty));
            FilesizeStack1 = CreateStack(Orientation.Vertical, FilesizeStack2);

            return CreateStack(Orientation.Vertical, AttachmentsButtonStack, StretchAttStack, RecommendedStack, FilesizeStack1);
        }

        /// <summary>
        /// General notes box wraps, accepts Enter and is at least 40 units tall.
        /// </summary>
        private UIElement BuildNotesArea()
        {
            GeneralNotesStack = CreateStack(Orientation.Vertical,
                GeneralNotesTb = new TextBox { AcceptsReturn = true, TextWrapping = TextWrapping.Wrap, MinHeight = 40 });

            // Built with no children, so it takes no height until something is added to it.
            ProposalMessageStack = CreateStack(Orientation.Vertical);

            GraphicsMessageStack = CreateStack(Orientation.Vertical,
                GraphicsMsgLine1 = CreateDescription(),
                GraphicsMsgLine2 = CreateDescription());

            return CreateStack(Orientation.Vertical, GeneralNotesStack, ProposalMessageStack, GraphicsMessageStack);
        }

        /// <summary>
        /// Bottom row, left to right: test switch, Validate, Submit and the version caption.
        /// </summary>
        private UIElement BuildBottomArea()
        {
            TestModeStack = CreateStack(Orientation.Horizontal, TestSwitch = new SliderSwitch());
            ValidateBtn = CreateButton("Validate", ValidateBtn_Click);
            SubmitBtn = CreateButton("Submit", SubmitBtn_Click);
            AppVersionTb = CreateCaption(string.Empty);

            return CreateStack(Orientation.Horizontal, TestModeStack, ValidateBtn, SubmitBtn, AppVersionTb);
        }

        /// <summary>
        /// Every item made here shares the single MenuItem_Click handler, which tells them apart
        /// by their Tag: the command named, or else the header without its access-key marks.
        /// </summary>
        private MenuItem CreateMenuItem(string header, string command = null)
        {
            // Replace removes every underscore, not just the access-key one: "Save _As" gives
            // "Save As", and a header containing a literal underscore would lose it in its tag
            // too. An explicit command wins over the header.
            var item = new MenuItem { Header = header, Tag = command ?? header.Replace("_", string.Empty) };
            item.Click += MenuItem_Click;
            return item;
        }

        /// <summary>
        /// The three item check boxes share these handlers, so the sender's Name or Content is the
        /// only thing that tells them apart.
        /// </summary>
        private CheckBox CreateItemCheckBox(string name, string content)
        {
            // WPF checks the Name value, so a name with spaces or other characters not allowed in
            // an identifier would throw an ArgumentException here.
            var checkBox = new CheckBox { Name = name, Content = content };
            checkBox.Checked += Chkb_Checked;
            checkBox.Unchecked += Chkb_Unchecked;
            return checkBox;
        }

        /// <summary>
        /// Puts an element in a root grid row; the index must match the RowDefinitions order built
        /// in InitializeComponent.
        /// </summary>
        private static void AddToRow(Grid grid, UIElement element, int row)
        {
            // WPF places a row index past the last definition in the last row instead of failing.
            Grid.SetRow(element, row);
            grid.Children.Add(element);
        }

        /// <summary>
        /// With no children it returns an empty panel, which is how ProposalMessageStack is made.
        /// </summary>
        private static StackPanel CreateStack(Orientation orientation, params UIElement[] children)
        {
            var panel = new StackPanel { Orientation = orientation };
            // Adding an element that already has a parent throws, so each element may be passed to
            // CreateStack only once.
            foreach (var child in children)
            {
                panel.Children.Add(child);
            }
            return panel;
        }

        private static Button CreateButton(string content, RoutedEventHandler click)
        {
            // Every button gets the same 2-unit margin on all sides; the caller's handler is its
            // only Click handler.
            var button = new Button { Content = content, Margin = new Thickness(2) };
            button.Click += click;
            return button;
        }

        /// <summary>
        /// One-unit border with no colour set here.
        /// </summary>
        private static Border CreateBorder(UIElement child)
        {
            return new Border { BorderThickness = new Thickness(1), Child = child };
        }

        /// <summary>
        /// A read-only, borderless TextBox used as a label; its text can still be selected and
        /// copied.
        /// </summary>
        private static TextBox CreateCaption(string text)
        {
            return new TextBox { Text = text, IsReadOnly = true, BorderThickness = new Thickness(0) };
        }

        /// <summary>
        /// Like CreateCaption but wrapping and with no text, for lines filled in later.
        /// </summary>
        private static TextBox CreateDescription()
        {
            return new TextBox { IsReadOnly = true, BorderThickness = new Thickness(0), TextWrapping = TextWrapping.Wrap };
        }
    }
}
