/*
 * Builds the whole window's control tree in code. The fields create every control up front, and
 * InitializeComponent places them into a seven-row root Grid, hooks their events to the class's
 * handlers and makes the Grid the window's Content. Menus go in row 0 and the action buttons in
 * row 1. Distributor selection goes in row 2, and three description stacks share row 3. The
 * proposal TabControl with five tabs fills row 4, general notes row 5, and the validate/submit bar
 * row 6. AddToRow, AddChildren and CreateStack do the repetitive parenting, and the internal
 * fields let the rest of the assembly reach each control by name.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

using PurchaseManager.DataStructures;

namespace PurchaseManager.UI.Forms
{
    public partial class DesignServicesForm1 : Window
    {
        #region Layout
        //Grid rows
        internal RowDefinition MenuRow = new RowDefinition();
        /// <summary>
        /// The seven RowDefinition fields are added to the root Grid in declaration order, so each
        /// one's position is the row index AddToRow uses: MenuRow 0, ButtonRow 1, ControlRow 2,
        /// DescripRow 3, MainBody 4, NotesRow 5, BottomRow 6. Reordering those Add calls shifts
        /// every row. No Height is set here, so each row keeps the WPF default star height.
        /// </summary>
        internal RowDefinition ButtonRow = new RowDefinition();
        internal RowDefinition ControlRow = new RowDefinition();
        internal RowDefinition DescripRow = new RowDefinition();
        internal RowDefinition MainBody = new RowDefinition();
        internal RowDefinition NotesRow = new RowDefinition();
        internal RowDefinition BottomRow = new RowDefinition();

        //Menus
        internal MenuItem FileMenu = new MenuItem();
        /// <summary>
        /// FileMenu receives six and ImportMenu one untitled item from CreateMenuCommand; those
        /// items have no fields, so they are reachable only through Items, and every one of them
        /// raises MenuItem_Click.
        /// </summary>
        internal MenuItem ImportMenu = new MenuItem();
        internal MenuItem HelpMenu = new MenuItem();
        /// <summary>
        /// Shares MenuItem_Click with the generated items, so that handler has to tell them apart
        /// by sender. HelpMenu order is: generated item, this one, generated item, TeamViewerCmd,
        /// DistributorDataViewer, BugReportCommand, ForceUpdateCmd.
        /// </summary>
        internal MenuItem InsertTestDataCommand = new MenuItem();
        internal MenuItem TeamViewerCmd = new MenuItem();
        internal MenuItem DistributorDataViewer = new MenuItem();
        internal MenuItem BugReportCommand = new MenuItem();
        internal MenuItem ForceUpdateCmd = new MenuItem();
        /// <summary>
        /// Added to the menu DockPanel after the menu, which is docked Left; as the last child it
        /// fills the rest of row 0 because DockPanel's LastChildFill defaults to true.
        /// </summary>
        internal TextBox PreviewTitleTb = new TextBox();

        //Button row
        internal Button NewBtn = new Button();
        internal Button OpenSavedBtn = new Button();
        internal Button SaveBtn = new Button();
        internal Button LoadProposalBtn = new Button();
        internal Button SaveDesignTabsBtn = new Button();
        internal Button ProposalRequestPDFBtn = new Button();
        internal Button PartsRequestBtn = new Button();
        internal Button DistributorDropdownBtn = new Button();
        /// <summary>
        /// Sits in the horizontal button row between DistributorDropdownBtn and AddDesignTabBtn; no
        /// event is hooked on it here.
        /// </summary>
        internal ComboBox DesignServicesCb = new ComboBox();
        internal Button AddDesignTabBtn = new Button();
        /// <summary>
        /// ProposalNumStack and FreightQuoteBtnStack each wrap one control, and the wrapper, not
        /// the inner control, is the direct child of the button row.
        /// </summary>
        internal StackPanel ProposalNumStack = new StackPanel();
        internal TextBox ProposalNumberTb = new TextBox();
        internal StackPanel FreightQuoteBtnStack = new StackPanel();
        internal Button FreightRequestDashboardBtn = new Button();

        //Distributor selection
        internal StackPanel DistributorSelectionStack = new StackPanel();
        /// <summary>
        /// Placed in DistributorSelectionStack in the order button, distributor box, contact box;
        /// each combo box raises SelectionChanged to its own handler.
        /// </summary>
        internal Button RefreshDistributorsBtn = new Button();
        internal ComboBox cbDistributors = new ComboBox();
        internal ComboBox cbDistributorContact = new ComboBox();

        //Descriptions
        internal StackPanel ProposalDescStack = new StackPanel();
        /// <summary>
        /// ProposalDescStack, AuditRelockDescStack and GraphicsDescStack all go into row 3 with no
        /// column or visibility set here, so they occupy the same cell, and GraphicsDescStack,
        /// added last, draws on top.
        /// </summary>
        internal TextBox DesignServiceDescTb1 = new TextBox();
        internal TextBox DesignServiceDescTb2 = new TextBox();
        internal TextBox DesignServiceDescTb3 = new TextBox();
        internal TextBox DesignServiceDescTb4 = new TextBox();
        internal TextBox DesignServiceDescTb5 = new TextBox();
        internal TextBox DesignServiceDescTb6 = new TextBox();
        internal TextBox DesignServiceDescTb7 = new TextBox();
        internal TextBox DesignServiceDescTb8 = new TextBox();
        internal StackPanel AuditRelockDescStack = new StackPanel();
        internal TextBox ARTb1 = new TextBox();
        internal TextBox ARTb2 = new TextBox();
        /// <summary>
        /// On-screen order follows the AddChildren call, which matches the field order here rather
        /// than the numeric suffixes, so ARTb9 and ARTb10 appear right after ARTb2.
        /// </summary>
        internal TextBox ARTb9 = new TextBox();
        internal TextBox ARTb10 = new TextBox();
        internal TextBox ARTb3 = new TextBox();
        internal TextBox ARTb4 = new TextBox();
        internal TextBox ARTb5 = new TextBox();
        internal TextBox AR6 = new TextBox();
        internal TextBox ARTb7 = new TextBox();
        internal TextBox ARTb8 = new TextBox();
        internal StackPanel GraphicsDescStack = new StackPanel();
        internal TextBox PosterTb1 = new TextBox();
        internal TextBox PosterTb2 = new TextBox();
        internal TextBox FlyThruTb1 = new TextBox();
        internal TextBox FlyThruTb2 = new TextBox();
        internal TextBox DigiDeckTb1 = new TextBox();
        internal TextBox DigiDeckTb2 = new TextBox();

        //Tabs
        internal TabControl ProposalTabControl = new TabControl();
        internal TabItem ProjectInformationTab = new TabItem();
        /// <summary>
        /// Its content is a vertical stack of KCDStack, KCDContentControl, NoKCDStack,
        /// GraphicsDataStack and BidSubmissionCalendar, so the whole project information tab
        /// scrolls as one.
        /// </summary>
        internal ScrollViewer ProjectInfoScroller = new ScrollViewer();

        //Project information
        internal StackPanel KCDStack = new StackPanel();
        internal TextBox ProjectNameTb = new TextBox();
        internal TextBox ProjectNumberTb = new TextBox();
        internal ComboBox ProjectStandardCb = new ComboBox();
        internal StackPanel SiteUZInfoStack = new StackPanel();
        /// <summary>
        /// A Border takes a single Child, so the width and length boxes are first put side by side
        /// in a horizontal stack, width first.
        /// </summary>
        internal Border UZBorder = new Border();
        internal TextBox UZ_WidthTb = new TextBox();
        internal TextBox UZ_LengthTb = new TextBox();
        internal ComboBox ProjectTypeCb = new ComboBox();
        internal TextBox AgeRangeLbl = new TextBox();
        internal ComboBox ProjectAgeRangeCb = new ComboBox();
        internal TextBox BidSubmissionDateTb = new TextBox();
        internal Button BidSubmissionCalendarBtn = new Button();
        internal StackPanel ProposalReqTypeStack = new StackPanel();
        internal ComboBox RequestTypeCb = new ComboBox();
        internal StackPanel OptionCbStack = new StackPanel();
        internal TextBox OptionLbl = new TextBox();
        internal ComboBox OptionCb = new ComboBox();
        internal StackPanel PhaseCbStack = new StackPanel();
        internal TextBox PhaseLbl = new TextBox();
        internal ComboBox PhaseCb = new ComboBox();
        internal ComboBox PurchaseContractCb = new ComboBox();
        internal Border RetailBudgetBorder = new Border();
        internal TextBox RetailBudgetTb = new TextBox();
        internal TextBox AuditRelockInst = new TextBox();
        internal StackPanel ADACompStack = new StackPanel();
        /// <summary>
        /// Each SliderSwitch is wrapped in its own StackPanel and the wrapper is what joins
        /// KCDStack; no switch events are hooked in this file.
        /// </summary>
        internal SliderSwitch ADASwitch = new SliderSwitch();
        internal StackPanel ACADSwitchStack = new StackPanel();
        internal SliderSwitch ACAD2DSwitch = new SliderSwitch();
        internal StackPanel PosterSwitchStack1 = new StackPanel();
        internal SliderSwitch PosterSwitch = new SliderSwitch();
        internal StackPanel ValueEngineeringStack = new StackPanel();
        internal SliderSwitch ValueEngSwitch = new SliderSwitch();
        internal StackPanel ChildCapSwitchStack = new StackPanel();
        internal SliderSwitch ChildCapSwitch = new SliderSwitch();
        internal StackPanel FallHeightSwitchStack = new StackPanel();
        internal SliderSwitch FallHeightSwitch = new SliderSwitch();
        internal StackPanel SQFTSwitchStack = new StackPanel();
        internal SliderSwitch SQFTSwitch = new SliderSwitch();
        internal StackPanel PlaygroundAdvSwitchStack = new StackPanel();
        internal SliderSwitch PlayAdvSwitch = new SliderSwitch();
        /// <summary>
        /// Its Content is DesignTabImagesWp, and it is itself inside ProjectInfoScroller, giving a
        /// scroll viewer nested within another.
        /// </summary>
        internal ScrollViewer KCDContentControl = new ScrollViewer();
        internal WrapPanel DesignTabImagesWp = new WrapPanel();

        //Manual structure entry
        internal StackPanel NoKCDStack = new StackPanel();
        internal StackPanel MultipleStructuresStack1 = new StackPanel();
        internal ComboBox StructureNumCb = new ComboBox();
        internal TabControl ManualEntryStructureTabControl = new TabControl();
        /// <summary>
        /// The only tab added to ManualEntryStructureTabControl here, holding StackV1 and with it
        /// every S1 control. A WPF element can have one parent at a time, so these same control
        /// instances cannot also appear in a second tab unless first removed from this one.
        /// </summary>
        internal TabItem MultiTabTemplate = new TabItem();
        /// <summary>
        /// Nesting: StackV1 holds StackH1, StackH8, then the three checkbox/text pairs. StackH1
        /// puts StackV2 (system type, post material and age range rows) beside StackV3 (install
        /// type, use zone, budget and surfacing).
        /// </summary>
        internal StackPanel StackV1 = new StackPanel();
        internal StackPanel StackH1 = new StackPanel { Orientation = Orientation.Horizontal };
        internal StackPanel StackV2 = new StackPanel();
        internal StackPanel StackH2 = new StackPanel { Orientation = Orientation.Horizontal };
        internal TextBox S1SystemTypeLbl = new TextBox();
        internal Border S1SystemTypeBorder = new Border();
        internal ComboBox S1SystemTypeCb = new ComboBox();
        internal StackPanel StackH3 = new StackPanel { Orientation = Orientation.Horizontal };
        internal TextBox S1PostMaterialLbl = new TextBox();
        internal Border S1PostMaterialBorder = new Border();
        internal ComboBox S1PostMaterialCb = new ComboBox();
        internal StackPanel StackH4 = new StackPanel { Orientation = Orientation.Horizontal };
        internal TextBox S1AgeRangeLbl = new TextBox();
        internal Border S1AgeRangeBorder = new Border();
        internal ComboBox S1AgeRangeCb = new ComboBox();
        internal StackPanel StackV3 = new StackPanel();
        internal StackPanel StackH5 = new StackPanel { Orientation = Orientation.Horizontal };
        internal TextBox S1InstallTypeLbl = new TextBox();
        internal Border S1InstallTypeBorder = new Border();
        internal ComboBox S1InstallTypeCb = new ComboBox();
        /// <summary>
        /// Placed in StackH5 after the install-type border, outside that border.
        /// </summary>
        internal TextBox InstallTypeOtherTb = new TextBox();
        internal StackPanel StackH6 = new StackPanel { Orientation = Orientation.Horizontal };
        internal TextBox S1UZLbl = new TextBox();
        internal Border S1UZBorder = new Border();
        internal TextBox S1UZ_WidthTb = new TextBox();
        internal TextBox S1UZ_LengthTb = new TextBox();
        internal StackPanel StackH7 = new StackPanel { Orientation = Orientation.Horizontal };
        internal TextBox S1StructureBudgetLbl = new TextBox();
        internal Border S1StructureBudgetBorder = new Border();
        internal TextBox S1StructureBudgetTb = new TextBox();
        /// <summary>
        /// Declared without Orientation, so unlike the StackH panels it stacks vertically: type
        /// label, type box, depth label, depth box. S1SurfacingTypeCb raises
        /// SurfacingTypeCb_SelectionChanged.
        /// </summary>
        internal StackPanel Stack_Surfacing = new StackPanel();
        internal TextBox S1SurfacingTypeLbl = new TextBox();
        internal Border S1SurfacingTypeBorder = new Border();
        internal ComboBox S1SurfacingTypeCb = new ComboBox();
        internal TextBox S1SurfacingDepthLbl = new TextBox();
        internal Border S1SurfacingDepthBorder = new Border();
        internal ComboBox S1SurfacingDepthCb = new ComboBox();
        internal StackPanel StackH8 = new StackPanel { Orientation = Orientation.Horizontal };
        internal TextBox S1ColorSchemeLbl = new TextBox();
        internal ComboBox ColorSchemeCb = new ComboBox();
        internal TextBox S1CNotesLbl = new TextBox();
        internal TextBox NotesTb = new TextBox();
        /// <summary>
        /// FreestandingChkb, SwingsChkb and OtherChkb share Chkb_Checked and Chkb_Unchecked, so
        /// those handlers must work out which box changed from the sender.
        /// </summary>
        internal CheckBox FreestandingChkb = new CheckBox();
        internal TextBox FreestandingItemsTb = new TextBox();
        internal CheckBox SwingsChkb = new CheckBox();
        internal TextBox SwingItemsTb = new TextBox();
        internal CheckBox OtherChkb = new CheckBox();
        internal TextBox OtherItemsTb = new TextBox();

        //Graphics
        internal StackPanel GraphicsDataStack = new StackPanel();
        internal TextBox GraphicsReqLbl = new TextBox();
        internal ComboBox GraphicsTypeCb = new ComboBox();
        internal ComboBox GraphicsFormatCb = new ComboBox();
        internal ComboBox PerimeterCb = new ComboBox();
        internal StackPanel FlyThruSwitchStack = new StackPanel();
        internal Button FlyThruHelpBtn = new Button();
        internal SliderSwitch FlyThruSwitch = new SliderSwitch();
        internal StackPanel DigiDeckSwitchStack = new StackPanel();
        internal Button DigiDeckHelpBtn = new Button();
        internal SliderSwitch DigiDeckSwitch = new SliderSwitch();
        internal TextBox GraphicsNotesTb = new TextBox();
        /// <summary>
        /// Declared with the graphics controls but placed last in the project information scroller;
        /// its SelectedDatesChanged handler is hooked in InitializeComponent.
        /// </summary>
        internal Calendar BidSubmissionCalendar = new Calendar();

        //Consultant
        internal TabItem ConsultantTab = new TabItem();
        internal StackPanel ContactDetailsStack = new StackPanel();
        internal TextBox CompanyNameTb = new TextBox();
        internal TextBox CompanyAbbrevTb = new TextBox();
        internal TextBox FirstNameTb = new TextBox();
        internal TextBox LastNameTb = new TextBox();
        internal TextBox PhoneTb = new TextBox();
        internal TextBox FaxTb = new TextBox();
        internal TextBox CellTb = new TextBox();
        internal TextBox EmailTb = new TextBox();
        internal TextBox SalesResponsibleFirstNameTb = new TextBox();
        internal TextBox SalesResponsibleLastNameTb = new TextBox();
        internal StackPanel SystemInformationStack = new StackPanel();
        /// <summary>
        /// SystemInformationStack sits below ContactDetailsStack in the consultant tab's vertical
        /// stack.
        /// </summary>
        internal TextBox ProfileLocationTb = new TextBox();
        internal TextBox SearchLocationTb = new TextBox();
        internal TextBox MyDocsLocationTb = new TextBox();
        internal TextBox DesktopLocationTb = new TextBox();
        internal TextBox WorkLocationTb = new TextBox();

        //Delivery
        internal TabItem DeliveryTab = new TabItem();
        internal TextBox DeliveryLocationNameTb = new TextBox();
        internal TextBox DeliveryAddressLine1Tb = new TextBox();
        internal TextBox DeliveryAddressLine2Tb = new TextBox();
        internal TextBox DeliveryCityTb = new TextBox();
        internal TextBox DeliveryStateTb = new TextBox();
        internal TextBox DeliveryZipTb = new TextBox();
        internal TextBox DeliveryCountryTb = new TextBox();

        //Installation
        internal TabItem InstallationTab = new TabItem();
        /// <summary>
        /// First child of the installation tab, above the address boxes, with separate Checked and
        /// Unchecked handlers.
        /// </summary>
        internal CheckBox SameAsDeliveryAddressCb = new CheckBox();
        internal TextBox InstallLocationNameTb = new TextBox();
        internal TextBox InstallAddressLine1Tb = new TextBox();
        internal TextBox InstallAddressLine2Tb = new TextBox();
        internal TextBox InstallCityTb = new TextBox();
        internal TextBox InstallStateTb = new TextBox();
        internal TextBox InstallZipTb = new TextBox();
        internal TextBox InstallCountryTb = new TextBox();

        //Attachments
        internal TabItem AttachmentsTab = new TabItem();
        internal StackPanel AttachmentsButtonStack = new StackPanel();
        internal Button AddAttachmentBtn = new Button();
        internal Button ClearAllAttachmentsBtn = new Button();
        internal Button CheckAttachmentsBtn = new Button();
        internal StackPanel StretchAttStack = new StackPanel();
        /// <summary>
        /// Wrapped in StretchAttStack, which follows the attachment button stack in the tab; its
        /// SelectionChanged handler is hooked during the build.
        /// </summary>
        internal ListView AttachmentListView = new ListView();
        internal TextBox FirstLineNoteTb = new TextBox();
        internal TextBox SecondLineNoteTb = new TextBox();
        internal TextBox Warning1Tb = new TextBox();
        internal TextBox Warning2Tb = new TextBox();
        internal StackPanel RecommendedStack = new StackPanel();
        internal StackPanel FilesizeStack1 = new StackPanel();
        internal StackPanel FilesizeStack2 = new StackPanel();
        internal TextBox TotalAttachmentSizeTb = new TextBox();

        //Notes and bottom row
        internal StackPanel GeneralNotesStack = new StackPanel();
        internal TextBox GeneralNotesTb = new TextBox();
        internal StackPanel TestModeStack = new StackPanel();
        internal SliderSwitch TestSwitch = new SliderSwitch();
        internal Button ValidateBtn = new Button();
        internal Button SubmitBtn = new Button();
        /// <summary>
        /// Wraps WaitTb and sits in the bottom bar between SubmitBtn and AppVersionTb.
        /// </summary>
        internal Border WaitBorder = new Border();
        internal TextBox WaitTb = new TextBox();
        internal TextBox AppVersionTb = new TextBox();
        #endregion Layout

        /// <summary>
        /// Makes InitializeComponent build at most once per window. A second build would subscribe
        /// every handler again, so each event would fire twice, and adding already-parented
        /// controls and row definitions to a new Grid would throw.
        /// </summary>
        private bool layoutBuilt;

        /// <summary>
        /// The flag is set before any building, so if a step throws partway, later calls return
        /// without retrying. After hooking ContentRendered, Closing and StateChanged, it fills rows
        /// top to bottom. It adds the tabs in the order Project information, Consultant, Delivery,
        /// Installation, Attachments, which fixes their indexes 0 to 4 in ProposalTabControl.Items.
        /// Content is assigned only at the end, so the window receives the tree once it is
        /// complete.
        /// </summary>
        public void InitializeComponent()
        {
            if (layoutBuilt)
                return;
            layoutBuilt = true;

            ContentRendered += Window_ContentRendered;
            Closing += Window_Closing;
            StateChanged += Window_StateChanged;

            Grid rootGrid = new Grid();
            rootGrid.RowDefinitions.Add(MenuRow);
            rootGrid.RowDefinitions.Add(ButtonRow);
            rootGrid.RowDefinitions.Add(ControlRow);
            rootGrid.RowDefinitions.Add(DescripRow);
            rootGrid.RowDefinitions.Add(MainBody);
            rootGrid.RowDefinitions.Add(NotesRow);
            rootGrid.RowDefinitions.Add(BottomRow);

            #region Menu row
            for (int i = 0; i < 6; i++)
                FileMenu.Items.Add(CreateMenuCommand());
            ImportMenu.Items.Add(CreateMenuCommand());

            HelpMenu.Items.Add(CreateMenuCommand());
            InsertTestDataCommand.Click += MenuItem_Click;
            HelpMenu.Items.Add(InsertTestDataCommand);
            HelpMenu.Items.Add(CreateMenuCommand());
            TeamViewerCmd.Click += TeamViewerCmd_Click;
            HelpMenu.Items.Add(TeamViewerCmd);
            DistributorDataViewer.Click += DistributorDataViewer_Click;
            HelpMenu.Items.Add(DistributorDataViewer);
            BugReportCommand.Click += BugReportCommand_Click;
            HelpMenu.Items.Add(BugReportCommand);
            ForceUpdateCmd.Click += ForceUpdateCmd_Click;
            HelpMenu.Items.Add(ForceUpdateCmd);

            Menu mainMenu = new Menu();
            mainMenu.Items.Add(FileMenu);
            mainMenu.Items.Add(ImportMenu);
            mainMenu.Items.Add(HelpMenu);

            DockPanel menuPanel = new DockPanel();
            DockPanel.SetDock(mainMenu, Dock.Left);
            menuPanel.Children.Add(mainMenu);
            menuPanel.Children.Add(PreviewTitleTb);
            AddToRow(rootGrid, menuPanel, 0);
            #endregion Menu row

            #region Button row
            NewBtn.Click += NewBtn_Click;
            OpenSavedBtn.Click += OpenBtn_Click;
            SaveBtn.Click += SaveBtn_Click;
            LoadProposalBtn.Click += LoadProposalBtn_Click;
            SaveDesignTabsBtn.Click += SaveDesignTabsBtn_Click;
            ProposalRequestPDFBtn.Click += ProposalRequestPDFBtn_Click;
            PartsRequestBtn.Click += PartsRequestBtn_Click;
            DistributorDropdownBtn.Click += DistributorDropdownBtn_Click;
            AddDesignTabBtn.Click += AddDesignTabBtn_Click;
            ProposalNumStack.Children.Add(ProposalNumberTb);
            FreightRequestDashboardBtn.Click += FreightRequestDashboardBtn_Click;
            FreightQuoteBtnStack.Children.Add(FreightRequestDashboardBtn);

            StackPanel buttonStack = CreateStack(Orientation.Horizontal,
                NewBtn, OpenSavedBtn, SaveBtn, LoadProposalBtn, SaveDesignTabsBtn,
                ProposalRequestPDFBtn, PartsRequestBtn, DistributorDropdownBtn,
                DesignServicesCb, AddDesignTabBtn, ProposalNumStack, FreightQuoteBtnStack);
            AddToRow(rootGrid, buttonStack, 1);
            #endregion Button row

            #region Control row
            RefreshDistributorsBtn.Click += RefreshDistributorsBtn_Click;
            cbDistributors.SelectionChanged += CbDistributors_SelectionChanged;
            cbDistributorContact.SelectionChanged += CbDistributorContact_SelectionChanged;
            AddChildren(DistributorSelectionStack, RefreshDistributorsBtn, cbDistributors, cbDistributorContact);
            AddToRow(rootGrid, DistributorSelectionStack, 2);
            #endregion Control row

            #region Description row
            AddChildren(ProposalDescStack,
                DesignServiceDescTb1, DesignServiceDescTb2, DesignServiceDescTb3, DesignServiceDescTb4,
                DesignServiceDescTb5, DesignServiceDescTb6, DesignServiceDescTb7, DesignServiceDescTb8);
            AddChildren(AuditRelockDescStack,
                ARTb1, ARTb2, ARTb9, ARTb10, ARTb3, ARTb4, ARTb5, AR6, ARTb7, ARTb8);
            AddChildren(GraphicsDescStack,
                PosterTb1, PosterTb2, FlyThruTb1, FlyThruTb2, DigiDeckTb1, DigiDeckTb2);
            AddToRow(rootGrid, ProposalDescStack, 3);
            AddToRow(rootGrid, AuditRelockDescStack, 3);
            AddToRow(rootGrid, GraphicsDescStack, 3);
            #endregion Description row

            #region Project information tab
            UZBorder.Child = CreateStack(Orientation.Horizontal, UZ_WidthTb, UZ_LengthTb);
            SiteUZInfoStack.Children.Add(UZBorder);
            BidSubmissionCalendarBtn.Click += BidSubmissionCalendarBtn_Click;
            ProposalReqTypeStack.Children.Add(RequestTypeCb);
            AddChildren(OptionCbStack, OptionLbl, OptionCb);
            AddChildren(PhaseCbStack, PhaseLbl, PhaseCb);
            RetailBudgetBorder.Child = RetailBudgetTb;
            ADACompStack.Children.Add(ADASwitch);
            ACADSwitchStack.Children.Add(ACAD2DSwitch);
            PosterSwitchStack1.Children.Add(PosterSwitch);
            ValueEngineeringStack.Children.Add(ValueEngSwitch);
            ChildCapSwitchStack.Children.Add(ChildCapSwitch);
            FallHeightSwitchStack.Children.Add(FallHeightSwitch);
            SQFTSwitchStack.Children.Add(SQFTSwitch);
            PlaygroundAdvSwitchStack.Children.Add(PlayAdvSwitch);
            AddChildren(KCDStack,
                ProjectNameTb, ProjectNumberTb, ProjectStandardCb, SiteUZInfoStack,
                ProjectTypeCb, AgeRangeLbl, ProjectAgeRangeCb, BidSubmissionDateTb,
                BidSubmissionCalendarBtn, ProposalReqTypeStack, OptionCbStack, PhaseCbStack,
                PurchaseContractCb, RetailBudgetBorder, AuditRelockInst, ADACompStack,
                ACADSwitchStack, PosterSwitchStack1, ValueEngineeringStack, ChildCapSwitchStack,
                FallHeightSwitchStack, SQFTSwitchStack, PlaygroundAdvSwitchStack);

            KCDContentControl.Content = DesignTabImagesWp;

            //Structure entry template
            S1SystemTypeCb.SelectionChanged += S1SystemTypeCb_SelectionChanged;
            S1SystemTypeBorder.Child = S1SystemTypeCb;
            AddChildren(StackH2, S1SystemTypeLbl, S1SystemTypeBorder);
            S1PostMaterialBorder.Child = S1PostMaterialCb;
            AddChildren(StackH3, S1PostMaterialLbl, S1PostMaterialBorder);
            S1AgeRangeBorder.Child = S1AgeRangeCb;
            AddChildren(StackH4, S1AgeRangeLbl, S1AgeRangeBorder);
            AddChildren(StackV2, StackH2, StackH3, StackH4);

            S1InstallTypeBorder.Child = S1InstallTypeCb;
            AddChildren(StackH5, S1InstallTypeLbl, S1InstallTypeBorder, InstallTypeOtherTb);
            S1UZBorder.Child = CreateStack(Orientation.Horizontal, S1UZ_WidthTb, S1UZ_LengthTb);
            AddChildren(StackH6, S1UZLbl, S1UZBorder);
            S1StructureBudgetBorder.Child = S1StructureBudgetTb;
            AddChildren(StackH7, S1StructureBudgetLbl, S1StructureBudgetBorder);
            S1SurfacingTypeCb.SelectionChanged += SurfacingTypeCb_SelectionChanged;
            S1SurfacingTypeBorder.Child = S1SurfacingTypeCb;
            S1SurfacingDepthBorder.Child = S1SurfacingDepthCb;
            AddChildren(Stack_Surfacing, S1SurfacingTypeLbl, S1SurfacingTypeBorder, S1SurfacingDepthLbl, S1SurfacingDepthBorder);
            AddChildren(StackV3, StackH5, StackH6, StackH7, Stack_Surfacing);

            AddChildren(StackH1, StackV2, StackV3);
            AddChildren(StackH8, S1ColorSchemeLbl, ColorSchemeCb, S1CNotesLbl, NotesTb);

            FreestandingChkb.Checked += Chkb_Checked;
            FreestandingChkb.Unchecked += Chkb_Unchecked;
            SwingsChkb.Checked += Chkb_Checked;
            SwingsChkb.Unchecked += Chkb_Unchecked;
            OtherChkb.Checked += Chkb_Checked;
            OtherChkb.Unchecked += Chkb_Unchecked;
            AddChildren(StackV1, StackH1, StackH8,
                FreestandingChkb, FreestandingItemsTb, SwingsChkb, SwingItemsTb, OtherChkb, OtherItemsTb);

            MultiTabTemplate.Content = StackV1;
            ManualEntryStructureTabControl.Items.Add(MultiTabTemplate);
            StructureNumCb.SelectionChanged += StructureNumCb_SelectionChanged;
            MultipleStructuresStack1.Children.Add(StructureNumCb);
            AddChildren(NoKCDStack, MultipleStructuresStack1, ManualEntryStructureTabControl);

            //Graphics
            FlyThruHelpBtn.Click += FlyThruHelpBtn_Click;
            AddChildren(FlyThruSwitchStack, FlyThruHelpBtn, FlyThruSwitch);
            DigiDeckHelpBtn.Click += DigiDeckHelpBtn_Click;
            AddChildren(DigiDeckSwitchStack, DigiDeckHelpBtn, DigiDeckSwitch);
            AddChildren(GraphicsDataStack,
                GraphicsReqLbl, GraphicsTypeCb, GraphicsFormatCb, PerimeterCb,
                FlyThruSwitchStack, DigiDeckSwitchStack, GraphicsNotesTb);

            BidSubmissionCalendar.SelectedDatesChanged += BidSubmissionCalendar_SelectedDatesChanged;

            ProjectInfoScroller.Content = CreateStack(Orientation.Vertical,
                KCDStack, KCDContentControl, NoKCDStack, GraphicsDataStack, BidSubmissionCalendar);
            ProjectInformationTab.Content = ProjectInfoScroller;
            ProposalTabControl.Items.Add(ProjectInformationTab);
            #endregion Project information tab

            #region Consultant tab
            AddChildren(ContactDetailsStack,
                CompanyNameTb, CompanyAbbrevTb, FirstNameTb, LastNameTb, PhoneTb, FaxTb,
                CellTb, EmailTb, SalesResponsibleFirstNameTb, SalesResponsibleLastNameTb);
            AddChildren(SystemInformationStack,
                ProfileLocationTb, SearchLocationTb, MyDocsLocationTb, DesktopLocationTb, WorkLocationTb);
            ConsultantTab.Content = CreateStack(Orientation.Vertical, ContactDetailsStack, SystemInformationStack);
            ProposalTabControl.Items.Add(ConsultantTab);
            #endregion Consultant tab

            #region Delivery tab
            DeliveryTab.Content = CreateStack(Orientation.Vertical,
                DeliveryLocationNameTb, DeliveryAddressLine1Tb, DeliveryAddressLine2Tb,
                DeliveryCityTb, DeliveryStateTb, DeliveryZipTb, DeliveryCountryTb);
            ProposalTabControl.Items.Add(DeliveryTab);
            #endregion Delivery tab

            #region Installation tab
            SameAsDeliveryAddressCb.Checked += SameAsDeliveryAddressCb_Checked;
            SameAsDeliveryAddressCb.Unchecked += SameAsDeliveryAddressCb_Unchecked;
            InstallationTab.Content = CreateStack(Orientation.Vertical,
                SameAsDeliveryAddressCb, InstallLocationNameTb, InstallAddressLine1Tb, InstallAddressLine2Tb,
                InstallCityTb, InstallStateTb, InstallZipTb, InstallCountryTb);
            ProposalTabControl.Items.Add(InstallationTab);
            #endregion Installation tab

            #region Attachments tab
            AddAttachmentBtn.Click += AddAttachmentBtn_Click;
            ClearAllAttachmentsBtn.Click += ClearAllAttachmentsBtn_Click;
            CheckAttachmentsBtn.Click += CheckAttachmentsBtn_Click;
            AddChildren(AttachmentsButtonStack, AddAttachmentBtn, ClearAllAttachmentsBtn, CheckAttachmentsBtn);
            AttachmentListView.SelectionChanged += AttachmentListView_SelectionChanged;
            StretchAttStack.Children.Add(AttachmentListView);
            FilesizeStack2.Children.Add(TotalAttachmentSizeTb);
            AttachmentsTab.Content = CreateStack(Orientation.Vertical,
                AttachmentsButtonStack, StretchAttStack, FirstLineNoteTb, SecondLineNoteTb,
                Warning1Tb, Warning2Tb, RecommendedStack, FilesizeStack1, FilesizeStack2);
            ProposalTabControl.Items.Add(AttachmentsTab);
            #endregion Attachments tab

            AddToRow(rootGrid, ProposalTabControl, 4);

            #region Notes row
            GeneralNotesStack.Children.Add(GeneralNotesTb);
            AddToRow(rootGrid, GeneralNotesStack, 5);
            #endregion Notes row

            #region Bottom row
            TestModeStack.Children.Add(TestSwitch);
            ValidateBtn.Click += ValidateBtn_Click;
            SubmitBtn.Click += SubmitBtn_Click;
            WaitBorder.Child = WaitTb;
            StackPanel bottomStack = CreateStack(Orientation.Horizontal,
                TestModeStack, ValidateBtn, SubmitBtn, WaitBorder, AppVersionTb);
            AddToRow(rootGrid, bottomStack, 6);
            #endregion Bottom row

            Content = rootGrid;
        }

        /// <summary>
        /// Returns a new item with no header, wired to MenuItem_Click; each call gives a distinct
        /// instance.
        /// </summary>
        private MenuItem CreateMenuCommand()
        {
            MenuItem item = new MenuItem();
            item.Click += MenuItem_Click;
            return item;
        }

        /// <summary>
        /// Sets the attached Grid.Row on the element before adding it. The index should match a
        /// defined row; WPF clamps an index past the last row, so 7 would land in row 6.
        /// </summary>
        private static void AddToRow(Grid grid, UIElement element, int row)
        {
            Grid.SetRow(element, row);
            grid.Children.Add(element);
        }

        /// <summary>
        /// Adds in argument order, which is the on-screen order inside a StackPanel; an empty
        /// argument list adds nothing.
        /// </summary>
        private static void AddChildren(Panel panel, params UIElement[] children)
        {
            foreach (UIElement child in children)
                panel.Children.Add(child);
        }

        /// <summary>
        /// Used for panels that need no field, such as the button row, the bottom bar and the tab
        /// contents, which stay reachable only through their parents.
        /// </summary>
        private static StackPanel CreateStack(Orientation orientation, params UIElement[] children)
        {
            StackPanel stack = new StackPanel { Orientation = orientation };
            AddChildren(stack, children);
            return stack;
        }
    }
}
