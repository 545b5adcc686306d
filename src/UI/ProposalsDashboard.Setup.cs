/*
 * Sets up the proposals dashboard window: per-window filter, sort and paging state, and a static
 * map from the chosen proposals table to the names of its related tables. The constructor first
 * reads the user's class and the SQL Server clock to set up the controls, then fills the filter
 * combo boxes and selects their first entries. Only after that does it subscribe their change
 * handlers, load the first page of lines and mark the window open. GetReportLines uses the table
 * map to fetch proposals, retrying until it gets a result, and GetMousePosition reads the cursor
 * through Win32.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using DataSets = SQLTables;
using Point = System.Windows.Point;
using Path = System.IO.Path;
using Rectangle = System.Windows.Shapes.Rectangle;
using PurchaseManager.DataStructures;
using Microsoft.Win32;



namespace PurchaseManager.UI
{
    /// <summary>
    /// This window is the higher level dashboard for the designer's proposals.
    /// </summary>
    public partial class ProposalsDashboard : Window
    {
        #region Member variables

        /// <summary>
        /// These static fields are shared by every instance of the window, not held per window.
        /// </summary>
        private static string _TimeTableName = "Proposals.TimeData";
        private static string _CustomerFirstname = string.Empty;
        private static string _CustomerLastname = string.Empty;

        #endregion Member variables

        /// <summary>
        /// This is set in the constructor to the combined width of ProjectNameBtn and
        /// DesignTimeBtn; because it is static, the most recently built window's value applies.
        /// </summary>
        private static double projectnameRepWidth = 0;

        /// <summary>
        /// This is a vault of all the proposals as they are available for display.
        /// </summary>
        private static Dictionary<string, DataSets.PurchaseVault> _ProposalVault =
            new Dictionary<string, DataSets.PurchaseVault>();

        /// <summary>
        /// Data structure storing the proposal source data.
        /// </summary>
        private static Dictionary<string, Dictionary<string, string>> ProposalDataSource =
            new Dictionary<string, Dictionary<string, string>>()
        {
            { "Proposals", new Dictionary<string, string>()
                {
                    { "Proposals",  "Proposals" },
                    { "ProposalsExt", "ProposalsExt" },
                    { "Options", "Proposals.Options" },
                    { "Details", "Proposals.Details" },
                    { "AttachedFiles", "Proposals.AttachedFiles" },
                    { "KCDFiles", "Proposals.KCDFiles" },
                    { "KCD", "Proposals.Details.KCD"},
                    { "Hyperlinks", "Proposals.Hyperlinks" },
                    { "Notes", "Proposals.Notes" },
                    { "Index", "0" }
                }
            },
            { "Proposals.Saved", new Dictionary<string, string>()
                {
                    { "Proposals",  "Proposals.Saved" },
                    { "ProposalsExt", "ProposalsExt.Saved" },
                    { "Options", "Proposals.Options.Saved" },
                    { "Details", "Proposals.Details.Saved" },
                    { "AttachedFiles", "Proposals.AttachedFiles.Saved" },
                    { "KCDFiles", "Proposals.KCDFiles.Saved" },
                    { "KCD", "Proposals.Details.KCD.Saved"},
                    { "Hyperlinks", "Proposals.Hyperlinks.Saved" },
                    { "Notes", "Proposals.Notes.Saved" },
                    { "Index", "1" }
                }
            }
        };

        private MainWindow _MainWindow;
        /// <summary>
        /// This must be a key of ProposalDataSource ("Proposals" or "Proposals.Saved"), or the
        /// lookup in GetReportLines throws KeyNotFoundException.
        /// </summary>
        private string _ProposalsTableName = "Proposals";
        private string _LineItemFont = "Segoe UI";
        private string _SortBy = "Date";
        private string _SortOrder = "descending";
        /// <summary>
        /// Two apostrophes is how T-SQL writes one quote inside a string literal.
        /// </summary>
        private const string singleQuote = "''";
        private const string ConfirmMessage = "Refresh the search";
        private int _PageNumber = 1;
        private int _PageSize = 50;
        private int _RecordCount = 0;
        /// <summary>
        /// This is set in the constructor and decides whether CommandsHStack is shown.
        /// </summary>
        private bool _QuavivanUser = false;
        private bool _ShowProposalStatus = false;
        private bool _OpenedFromDesignServices = false;
        /// <summary>
        /// Both flags are passed to GetProposals to decide whether active or inactive proposals are
        /// returned.
        /// </summary>
        private bool _ShowActive = true;
        private bool _ShowInactive = false;
        private bool _Selected = false;
        /// <summary>
        /// This stays false until the constructor's last step.
        /// </summary>
        private bool _open = false;
        private bool CheckedState = false;
        private StackPanel _SelectedLineItem = new StackPanel();
        private DesignServicesData _SelectedProposal = null;
        private DesignServicesData _PreviewProposal = null;
        private List<CheckBox> _ChkBoxList = new List<CheckBox>();
        private List<DesignServicesData> _DashboardLines = new List<DesignServicesData>();
        private Dictionary<string, DesignServicesData> _ReportLineitems = new Dictionary<string, DesignServicesData>();
        private Dictionary<string, List<DesignTabData>> _ProposalDetailsKCD = new Dictionary<string, List<DesignTabData>>();
        private Dictionary<string, PlayDesignerUserExt> _PlayDesignerUsers = new Dictionary<string, PlayDesignerUserExt>();
        private List<DataSets.ListType> ProposalStatusList = new List<DataSets.ListType>();
        private List<DataSets.ListType> GraphicsStatusList = new List<DataSets.ListType>();

        /// <summary>
        /// Read by the opener after the dialog closes: OpenPR tells that SelectedProposal is to be
        /// opened, PreviewPR that a proposal was previewed.
        /// </summary>
        public bool OpenPR { get; set; }
        public bool PreviewPR { get; set; }
        /// <summary>
        /// This is read-only from outside and returns the backing field as it currently stands.
        /// </summary>
        public DesignServicesData SelectedProposal
        {
            get { return _SelectedProposal; }
        }
        public string ErrorMessage { get; set; }

        public ProposalsDashboard(MainWindow mw, string proposalsTableName, bool showProposalStatus, bool openedFromDesignServices)
        {
            // This must run first, because the next lines read named controls such as
            // ProjectNameBtn and TableCb.
            InitializeComponent();
            projectnameRepWidth = ProjectNameBtn.Width + DesignTimeBtn.Width;
            _MainWindow = mw;
            _ProposalsTableName = proposalsTableName;
            _ShowProposalStatus = showProposalStatus;
            _OpenedFromDesignServices = openedFromDesignServices;
            // Upper-casing makes the match case-insensitive, so "quavivan" or "Quavivan" also
            // match.
            _QuavivanUser = _MainWindow.UserInformation.UserClass.ToUpper() == "QUAVIVAN";
            CommandsHStack.Visibility = _QuavivanUser ? Visibility.Visible : Visibility.Collapsed;

            // This selects the item whose Tag equals the table name; if none matches, TableCb
            // keeps its current selection.
            foreach (ComboBoxItem item in TableCb.Items)
                if (item.Tag.ToString() == _ProposalsTableName) TableCb.SelectedItem = item;

            // The year comes from the SQL Server clock, not the local machine. For year Y, the
            // default range is 01/01/Y to 12/31/Y.
            string currentYear = Utilities.GALMELIN_Operations.GetSQLServerTime().Year.ToString();
            FromDateTb.Text = $"01/01/{currentYear}";
            ToDateTb.Text = $"12/31/{currentYear}";

            // The lists are filled and set to index 0 before the SelectionChanged handlers are
            // attached, so these first selections do not trigger a reload.
            PopulateListTypeComboBoxes(true);
            ProposalStatusCb.SelectedIndex = 0;
            GraphicsStatusCb.SelectedIndex = 0;
            DesignServiceCb.SelectedIndex = 0;
            // "All" goes in first so that index 0 means no company filter; the company names
            // follow in sorted order.
            CompanyNameCb.Items.Add(new ComboBoxItem() { Content = "All" });
            foreach (string companyName in _MainWindow.DistributorCompanies.Keys.OrderBy(k => k))
                CompanyNameCb.Items.Add(new ComboBoxItem() { Content = companyName });
            CompanyNameCb.SelectedIndex = 0;
            CompanyNameCb.SelectionChanged += CompanyNameCb_SelectionChanged;
            ProposalStatusCb.SelectionChanged += ProposalStatusCb_SelectionChanged;
            GraphicsStatusCb.SelectionChanged += GraphicsStatusCb_SelectionChanged;
            DesignServiceCb.SelectionChanged += DesignServiceCb_SelectionChanged;

            // The first page is loaded before LinesCb_SelectionChanged is attached, so changes
            // this load makes to LinesCb do not reach that handler.
            PopulateRequestsScroller(_MainWindow, _PageNumber, true);
            LinesCb.SelectionChanged += LinesCb_SelectionChanged;
            _open = true;
        }

        /// <summary>
        /// Reads the proposals of the chosen table that match the search criteria into
        /// _ReportLineitems, keyed by proposal number. The date range is applied afterwards by
        /// PopulateRequestsScroller.
        /// </summary>
        private void GetReportLines(List<SearchCriteria> searchCriteria)
        {
            // This maps the chosen table to its proposals table; for example, "Proposals.Saved"
            // gives "Proposals.Saved" and "Proposals" gives "Proposals".
            string tableName = ProposalDataSource[_ProposalsTableName]["Proposals"];
            _ReportLineitems = Utilities.GALMELIN_Operations.GetProposals(_MainWindow, tableName, searchCriteria, string.Empty, _ShowActive, _ShowInactive, false);
            // The same call is repeated, with a ThreadDelay between attempts, and the loop ends
            // only when a non-null dictionary comes back.
            while (_ReportLineitems == null)
            {
                Utilities.Utilities.ThreadDelay();
                _ReportLineitems = Utilities.GALMELIN_Operations.GetProposals(_MainWindow, tableName, searchCriteria, string.Empty, _ShowActive, _ShowInactive, false);
            }
        }

        /// <summary>
        /// This is a P/Invoke into user32; MarshalAs Bool maps the Win32 BOOL result to a C# bool.
        /// </summary>
        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool GetCursorPos(ref Win32Point pt);

        /// <summary>
        /// The mouse position on the screen, in screen pixels.
        /// </summary>
        public static Point GetMousePosition()
        {
            // GetCursorPos fills the struct through the ref. Its return value is not read, so a
            // failed call leaves the point at (0, 0). The coordinates are physical screen pixels,
            // not WPF device-independent units.
            Win32Point w32Mouse = new Win32Point();
            GetCursorPos(ref w32Mouse);
            return new Point(w32Mouse.X, w32Mouse.Y);
        }

        /// <summary>
        /// Sequential layout with two int fields matches the Win32 POINT structure, so X and Y
        /// marshal directly.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct Win32Point
        {
            public int X;
            public int Y;
        };
    }
}
