/*
 * Builds the whole dashboard window in code, with no markup. It creates each control, hooks its
 * click, selection, key or date events to handler methods of this partial class, and nests the
 * controls into panels. The search panel, column headers, scrolling report list, purchase detail
 * panel and footer stack top to bottom in one body panel. That body shares a root Grid with the
 * loading overlay and the two calendars, which all sit in the same cell and draw above it.
 * BuildLayout assigns every control field, so it must run before any handler or other code reads
 * them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using PurchaseManager.DataStructures;

using System.Windows.Controls.Primitives;
using System.Windows.Shapes;
using Microsoft.Win32;
using System.Windows.Threading;
using Renci.SshNet;
using System.Security.Policy;

namespace PurchaseManager.UI
{
    public partial class PurchasesDashboard : Window
    {
        /// <summary>
        /// A single instance, created when the class is first used, is shared by every
        /// PurchasesDashboard window.
        /// </summary>
        private static Distributor _Distributor = new Distributor();

        /// <summary>
        /// Appends in argument order, so the order of the arguments is the on-screen stacking
        /// order. An empty argument list adds nothing. WPF throws if a child already has a parent,
        /// so each element may be passed only once across all calls.
        /// </summary>
        private static void AddChildren(Panel panel, params UIElement[] children)
        {
            foreach (UIElement child in children)
            {
                panel.Children.Add(child);
            }
        }

        private void BuildLayout()
        {
            // Subscribed here, so BuildLayout has to run before the window first renders for the
            // handler to fire. Each further call adds another subscription.
            ContentRendered += Window_ContentRendered;

            // Search fields
            SearchNavStack = new StackPanel();
            ProjectNameLblTb = new TextBox();
            ProjectNameTb = new TextBox();
            PurchaseIDLabel = new TextBox();
            PurchaseIDSearchTb = new TextBox();
            RepNameLabel = new TextBox();
            RepNameSearchTb = new TextBox();
            PONumLblTb = new TextBox();
            PONumSearchTb = new TextBox();
            // Each label box comes right before its input box, so the panel reads as label and
            // value pairs.
            AddChildren(SearchNavStack, ProjectNameLblTb, ProjectNameTb, PurchaseIDLabel, PurchaseIDSearchTb,
                RepNameLabel, RepNameSearchTb, PONumLblTb, PONumSearchTb);

            // Source tables
            SourceStack = new StackPanel();
            TableCb = new ComboBox();
            PurchaseTables = new ComboBoxItem();
            SavedTables = new ComboBoxItem();
            CancelledTables = new ComboBoxItem();
            // Items take indexes in add order: PurchaseTables is 0, SavedTables is 1 and
            // CancelledTables is 2.
            TableCb.Items.Add(PurchaseTables);
            TableCb.Items.Add(SavedTables);
            TableCb.Items.Add(CancelledTables);
            TableCb.SelectionChanged += TableCb_SelectionChanged;
            SourceStack.Children.Add(TableCb);
            // Added after the eight search boxes, so the table picker appears below them.
            SearchNavStack.Children.Add(SourceStack);

            // Company, status, sort and export
            CompanyStack = new StackPanel();
            CompanyNameCb = new ComboBox();
            // Only the company and table combo boxes get selection handlers in this group.
            // StatusFilterCb and the two SliderSwitch controls get no event hookup here.
            CompanyNameCb.SelectionChanged += CompanyNameCb_SelectionChanged;
            StatusFilterTb = new TextBox();
            StatusFilterCb = new ComboBox();
            SortOrderCb = new SliderSwitch();
            ExportBtn = new Button();
            ExportBtn.Click += ExportBtn_Click;
            DateSearchCb = new SliderSwitch();
            AddChildren(CompanyStack, CompanyNameCb, StatusFilterTb, StatusFilterCb, SortOrderCb, ExportBtn, DateSearchCb);
            SearchNavStack.Children.Add(CompanyStack);

            // Date range
            DateStack = new StackPanel();
            FromDateTb = new TextBox();
            // Both date boxes share the ProjectSearchTb_KeyDown handler, so key presses in either
            // one go through the same code path.
            FromDateTb.KeyDown += ProjectSearchTb_KeyDown;
            FromDateCalendarBtn = new Button();
            FromDateCalendarBtn.Click += FromDateCalendarBtn_Click;
            ToDateTb = new TextBox();
            ToDateTb.KeyDown += ProjectSearchTb_KeyDown;
            ToDateCalendarBtn = new Button();
            ToDateCalendarBtn.Click += ToDateCalendarBtn_Click;
            AddChildren(DateStack, FromDateTb, FromDateCalendarBtn, ToDateTb, ToDateCalendarBtn);
            SearchNavStack.Children.Add(DateStack);

            // Placed straight into SearchNavStack, between the date row and the paging buttons.
            LinesCb = new ComboBox();
            LinesCb.SelectionChanged += LinesCb_SelectionChanged;
            SearchNavStack.Children.Add(LinesCb);

            // Paging and actions
            NavigationButtons = new StackPanel();
            FirstBtn = new Button();
            // Each paging button has its own handler, unlike the column headers below.
            FirstBtn.Click += FirstBtn_Click;
            PrevBtn = new Button();
            PrevBtn.Click += PrevBtn_Click;
            NextBtn = new Button();
            NextBtn.Click += NextBtn_Click;
            LastBtn = new Button();
            LastBtn.Click += LastBtn_Click;
            AddChildren(NavigationButtons, FirstBtn, PrevBtn, NextBtn, LastBtn);
            SearchNavStack.Children.Add(NavigationButtons);

            // These three action buttons are appended after the paging row, at the end of the
            // search panel.
            Project_SearchBtn = new Button();
            Project_SearchBtn.Click += Project_SearchBtn_Click;
            RefreshPurchasesBtn = new Button();
            RefreshPurchasesBtn.Click += RefreshPurchasesBtn_Click;
            ResetBtn = new Button();
            ResetBtn.Click += ResetBtn_Click;
            AddChildren(SearchNavStack, Project_SearchBtn, RefreshPurchasesBtn, ResetBtn);

            // Column headers
            HeadersStack = new StackPanel();
            NumberBtn = new Button();
            // Every sortable header shares SortBtn_Click, so any per-column behaviour has to come
            // from the sender argument.
            NumberBtn.Click += SortBtn_Click;
            DateBtn = new Button();
            DateBtn.Click += SortBtn_Click;
            CompanyBtn = new Button();
            CompanyBtn.Click += SortBtn_Click;
            SalesRepBtn = new Button();
            SalesRepBtn.Click += SortBtn_Click;
            PONumBtn = new Button();
            PONumBtn.Click += SortBtn_Click;
            ProjectNameBtn = new Button();
            ProjectNameBtn.Click += SortBtn_Click;
            StatusBtn = new Button();
            StatusBtn.Click += SortBtn_Click;
            // ContentBtn and OptionsBtn get no Click handler in this method.
            ContentBtn = new Button();
            EstShipDateBtn = new Button();
            EstShipDateBtn.Click += SortBtn_Click;
            OptionsBtn = new Button();
            RefreshBtn = new Button();
            RefreshBtn.Click += RefreshBtn_Click;
            AddChildren(HeadersStack, NumberBtn, DateBtn, CompanyBtn, SalesRepBtn, PONumBtn, ProjectNameBtn,
                StatusBtn, ContentBtn, EstShipDateBtn, OptionsBtn, RefreshBtn);

            // Report lines
            ReportScroller = new ScrollViewer();
            ReportLineItemStack = new StackPanel();
            // Report rows belong in ReportLineItemStack, not in the scroller itself, because a
            // ScrollViewer holds a single content element.
            ReportScroller.Content = ReportLineItemStack;

            // Purchase details
            PurchaseInformationStack = new StackPanel();
            // InformationStack holds the label and value pairs. The notes box and the status
            // progression follow it inside PurchaseInformationStack.
            InformationStack = new StackPanel();
            PRNameLblTb = new TextBox();
            PRNameTb = new TextBox();
            PurchaseIDLblTb = new TextBox();
            PurchaseIDTb = new TextBox();
            ProjectNumberLblTb = new TextBox();
            ProjectNumberTb = new TextBox();
            SONumberLblTb = new TextBox();
            SONumberTb = new TextBox();
            PONumberLblTb = new TextBox();
            PONumberTb = new TextBox();
            SubmittedByLblTb = new TextBox();
            // The "submitted by" label is paired with ContactNameTb rather than a box with a
            // matching name.
            ContactNameTb = new TextBox();
            KCDFilenameLblTb = new TextBox();
            KCDFilenameTb = new TextBox();
            RevisionsLblTb = new TextBox();
            RevisionsTb = new TextBox();
            CustomComponentsLblTb = new TextBox();
            CustomComponentsTb = new TextBox();
            ThirdPartyLblTb = new TextBox();
            ThirdPartyTb = new TextBox();
            AwaitingPartsLblTb = new TextBox();
            AwaitingPartsTb = new TextBox();
            PromoCodesLblTb = new TextBox();
            PromoCodesTb = new TextBox();
            PromotionLbl = new TextBox();
            PromotionTb = new TextBox();
            EstShipDateLbl = new TextBox();
            EstShipDateTb = new TextBox();
            HoldToDateLbl = new TextBox();
            HoldToDateTb = new TextBox();
            AdjShipDateLbl = new TextBox();
            AdjShipDateTb = new TextBox();
            ShipDateLbl = new TextBox();
            ShipDateTb = new TextBox();
            ShipperLbl = new TextBox();
            ShipperTb = new TextBox();
            TrackingNumLbl = new TextBox();
            TrackingNumTb = new TextBox();
            DesignTabsTotalLbl = new TextBox();
            DesignTabsTotalTb = new TextBox();
            PartsTotalLbl = new TextBox();
            PartsTotalTb = new TextBox();
            FreightEstLbl = new TextBox();
            FreightEstTb = new TextBox();
            FreightFinalLbl = new TextBox();
            FreightFinalTb = new TextBox();
            FileCountLblTb = new TextBox();
            FileCountTb = new TextBox();
            FileAttachmentsLblTb = new TextBox();
            FileAttachmentsTb = new TextBox();
            // The argument order keeps each label next to its value box, so a new field must be
            // inserted as a pair to keep the alternation intact.
            AddChildren(InformationStack, PRNameLblTb, PRNameTb, PurchaseIDLblTb, PurchaseIDTb,
                ProjectNumberLblTb, ProjectNumberTb, SONumberLblTb, SONumberTb, PONumberLblTb, PONumberTb,
                SubmittedByLblTb, ContactNameTb, KCDFilenameLblTb, KCDFilenameTb, RevisionsLblTb, RevisionsTb,
                CustomComponentsLblTb, CustomComponentsTb, ThirdPartyLblTb, ThirdPartyTb,
                AwaitingPartsLblTb, AwaitingPartsTb, PromoCodesLblTb, PromoCodesTb, PromotionLbl, PromotionTb,
                EstShipDateLbl, EstShipDateTb, HoldToDateLbl, HoldToDateTb, AdjShipDateLbl, AdjShipDateTb,
                ShipDateLbl, ShipDateTb, ShipperLbl, ShipperTb, TrackingNumLbl, TrackingNumTb,
                DesignTabsTotalLbl, DesignTabsTotalTb, PartsTotalLbl, PartsTotalTb,
                FreightEstLbl, FreightEstTb, FreightFinalLbl, FreightFinalTb,
                FileCountLblTb, FileCountTb, FileAttachmentsLblTb, FileAttachmentsTb);
            PurchaseInformationStack.Children.Add(InformationStack);

            PurchaseNotesTb = new TextBox();
            PurchaseInformationStack.Children.Add(PurchaseNotesTb);

            // Order status progression
            OrderStatusProgressionTemplate = new StackPanel();
            OrderStatusProgression = new StackPanel();

            // Each stage of the progression is a Grid wrapping a Polygon. Grid children with no
            // row or column set share one cell, so any text added to a stage lies over its shape.
            SubmitGrid = new Grid();
            SubmitPoly = new Polygon();
            SubmitGrid.Children.Add(SubmitPoly);

            PendingGrid = new Grid();
            PendingPoly = new Polygon();
            // PengingStack wraps PendingTb. AddChildren puts it after PendingPoly, so the text
            // renders on top of the polygon.
            PengingStack = new StackPanel();
            PendingTb = new TextBox();
            PengingStack.Children.Add(PendingTb);
            AddChildren(PendingGrid, PendingPoly, PengingStack);

            AcceptedGrid = new Grid();
            AcceptedPoly = new Polygon();
            AcceptedTb = new TextBox();
            // AcceptedTb is added straight to the grid without a wrapping panel, and is still
            // drawn over AcceptedPoly because it comes later.
            AddChildren(AcceptedGrid, AcceptedPoly, AcceptedTb);

            DesignRevStartGrid = new Grid();
            DesignRevStartPoly = new Polygon();
            DesignRevStartGrid.Children.Add(DesignRevStartPoly);

            DesignRevCompleteGrid = new Grid();
            DesignRevCompletePoly = new Polygon();
            DesignRevCompleteGrid.Children.Add(DesignRevCompletePoly);

            OrderRevStartGrid = new Grid();
            OrderRevStartPoly = new Polygon();
            OrderRevStartGrid.Children.Add(OrderRevStartPoly);

            OrderRevCompleteGrid = new Grid();
            OrderRevCompletePoly = new Polygon();
            OrderRevCompleteGrid.Children.Add(OrderRevCompletePoly);

            ReleasedGrid = new Grid();
            ReleasedPoly = new Polygon();
            ReleasedGrid.Children.Add(ReleasedPoly);

            OnDockGrid = new Grid();
            OnDockPoly = new Polygon();
            OnDockGrid.Children.Add(OnDockPoly);

            ShippedGrid = new Grid();
            ShippedPoly = new Polygon();
            ShippedGrid.Children.Add(ShippedPoly);

            // Stages appear in this argument order, from SubmitGrid to ShippedGrid. Reordering the
            // arguments reorders the progression on screen.
            AddChildren(OrderStatusProgression, SubmitGrid, PendingGrid, AcceptedGrid, DesignRevStartGrid,
                DesignRevCompleteGrid, OrderRevStartGrid, OrderRevCompleteGrid, ReleasedGrid, OnDockGrid, ShippedGrid);
            // The progression is wrapped in OrderStatusProgressionTemplate and then placed under
            // the notes box.
            OrderStatusProgressionTemplate.Children.Add(OrderStatusProgression);
            PurchaseInformationStack.Children.Add(OrderStatusProgressionTemplate);

            // Footer
            CloseBtn = new Button();
            // The footer controls are not grouped in their own panel. They are added directly to
            // the body below.
            CloseBtn.Click += CloseBtn_Click;
            Purchases_CountTb = new TextBox();
            Purchase_SelectionTb = new TextBox();

            // Overlays
            LoadingKCDBorder = new Border();
            LoadingKCDTb = new TextBox();
            // A Border takes a single Child, so the loading message is one text box.
            LoadingKCDBorder.Child = LoadingKCDTb;

            Purchased_From_Calendar = new System.Windows.Controls.Calendar();
            // Each calendar has its own selection handler, one for the "from" date and one for the
            // "to" date.
            Purchased_From_Calendar.SelectedDatesChanged += Purchased_From_Calendar_SelectedDatesChanged;
            Purchased_To_Calendar = new System.Windows.Controls.Calendar();
            Purchased_To_Calendar.SelectedDatesChanged += Purchased_To_Calendar_SelectedDatesChanged;

            StackPanel body = new StackPanel();
            // This order sets the vertical layout: search, headers, report list, details, then the
            // footer controls.
            AddChildren(body, SearchNavStack, HeadersStack, ReportScroller, PurchaseInformationStack,
                CloseBtn, Purchases_CountTb, Purchase_SelectionTb);

            Grid root = new Grid();
            // The overlay and calendars come after body in the same Grid cell, so they render over
            // the dashboard in that order, with the "to" calendar topmost.
            AddChildren(root, body, LoadingKCDBorder, Purchased_From_Calendar, Purchased_To_Calendar);
            // Assigning Content replaces whatever the window held before, so the window shows only
            // this tree.
            Content = root;
        }
    }
}
