/*
 * Part of ManagePromoCodes2. The constructor fills the market type and distributor boxes, sets the
 * discount checkboxes and resets the detail area. The paging fields pick which slice of
 * _PromoCodeDictionary becomes rows of PromoCodesDataListView. Each row is a horizontal panel of
 * text boxes, each passed its column header button, with the promo object kept in the item's Tag.
 * Selecting a row hands that object to the detail area and to the delete and restore buttons, and
 * opens the details row if it is closed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Linq;
using PlayDesignerData;
using PlayDesignerData.COLOR;
using PlayDesignerData.XML;
using PurchaseManager.DataStructures;

namespace PurchaseManager.UI.Forms
{
    public partial class ManagePromoCodes2 : Window
    {
        private MainWindow _MainWindow;

        /// <summary>
        /// Page numbers start at 1: with _PageSize 100, page 2 shows entries 101 to 200 in the
        /// dictionary's order.
        /// </summary>
        private int _PageNumber = 1;
        private int _PageSize = 100;
        /// <summary>
        /// Holds the total number of entries, not the number of pages. It is set on every populate.
        /// </summary>
        private int _RecordCount = 0;

        // Row heights of the list and details rows; the details row opens at PQDStack.Height.
        private double _StandardHeightValue = 500;
        private double _MinHeightValue = 200;
        private double _DetailsHeightValue = 200;

        private string _LineItemFont = "Calibri";
        private bool _CanDeleteItems = true;
        private PromoCodeDataExt _ClipboardItem = new PromoCodeDataExt();
        /// <summary>
        /// The source of the list pages. Paging follows this dictionary's enumeration order and
        /// does not sort.
        /// </summary>
        private Dictionary<string, PromoCodeDataExt> _PromoCodeDictionary = new Dictionary<string, PromoCodeDataExt>();

        // Promo graph zoom
        private StackPanel _hStack;
        private Label _zoomLabel;
        private double _zoomLevel = 1.0;

        // KCD import
        private XDocument _XMLxDocument = null;
        private Dictionary<string, List<Component3D>> _Component3DDictionary = new Dictionary<string, List<Component3D>>();
        private List<Dictionary<string, ColorableItem>> _DesignTabColorSchemeList = new List<Dictionary<string, ColorableItem>>();
        private List<Dictionary<string, Component2D>> _DesignTabComponentList = new List<Dictionary<string, Component2D>>();
        private List<DesignTabCounts> _DesignTabCountsList = new List<DesignTabCounts>();
        private Dictionary<string, ReplacementLogData> _ReplacementLogXML = new Dictionary<string, ReplacementLogData>();

        public List<Dictionary<string, ColorableItem>> DesignTabColorSchemeList { get => _DesignTabColorSchemeList; set => _DesignTabColorSchemeList = value; }

        /// <summary>
        /// Read through _MainWindow on each access, so it is valid only after the constructor has
        /// set _MainWindow.
        /// </summary>
        public string SupportPath { get => _MainWindow.SupportPath; }

        public ManagePromoCodes2(MainWindow mw)
        {
            InitializeComponent();

            // Must be set before the Populate calls, since PopulateDistributors reads
            // DistributorCompanies from it.
            _MainWindow = mw;
            PopulatecbMarketType(false);
            PopulateDistributors();
            SetDiscountCheckboxes(false);
            CancelDetail();
        }

        private void PopulateDistributors()
        {
            // Only DistributorsCb gets "All", so for the same company its index is one higher than
            // in cbDistributors.
            DistributorsCb.Items.Add(new ComboBoxItem() { Content = "All" });
            foreach (DistributorCompanyExt distributor in _MainWindow.DistributorCompanies.Values)
            {
                cbDistributors.Items.Add(new ComboBoxItem() { Content = distributor.Company_Name, Tag = distributor });
                DistributorsCb.Items.Add(new ComboBoxItem() { Content = distributor.Company_Name, Tag = distributor });
            }
            DistributorsCb.SelectedIndex = 0;
        }

        private void DistributorsCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The "All" entry has no distributor, which RefreshListView reads as all companies.
            ComboBoxItem item = DistributorsCb.SelectedItem as ComboBoxItem;
            // Any item without a distributor Tag, or no selection at all, gives a new empty
            // DistributorCompanyExt instead of null.
            _Distributor = item != null && item.Tag is DistributorCompanyExt ? item.Tag as DistributorCompanyExt : new DistributorCompanyExt();
        }

        private void PopulatePromoCodesData(int pageNumber)
        {
            // Cleared first so rows from the previous page do not remain.
            PromoCodesDataListView.Items.Clear();
            _RecordCount = _PromoCodeDictionary.Count;

            // Skips (pageNumber − 1) × _PageSize entries and takes up to _PageSize; page 3 skips
            // 200. A page past the end gives an empty list.
            foreach (PromoCodeDataExt promo in _PromoCodeDictionary.Values.Skip((pageNumber - 1) * _PageSize).Take(_PageSize))
            {
                StackPanel lineItem = new StackPanel() { Orientation = Orientation.Horizontal };
                // Six columns in a fixed order, each value passed with the header button of its
                // column.
                CreateTextBoxInStackPanel(promo.PromoCode, FontWeights.Normal, Brushes.Black, 0, PromoCodeBtn, lineItem, Visibility.Visible);
                CreateTextBoxInStackPanel(promo.CompanyAbbrev, FontWeights.Normal, Brushes.Black, 0, CompanyBtn, lineItem, Visibility.Visible);
                CreateTextBoxInStackPanel(promo.ProjectName, FontWeights.Normal, Brushes.Black, 0, ProjectNameBtn, lineItem, Visibility.Visible);
                CreateTextBoxInStackPanel(promo.ProjectNum, FontWeights.Normal, Brushes.Black, 0, ProjectNumBtn, lineItem, Visibility.Visible);
                CreateTextBoxInStackPanel(promo.DateCreated, FontWeights.Normal, Brushes.Black, 0, DateCreatedBtn, lineItem, Visibility.Visible);
                CreateTextBoxInStackPanel(promo.UsedBy, FontWeights.Normal, Brushes.Black, 0, UsedByBtn, lineItem, Visibility.Visible);

                // The Tag keeps the promo so the selection handler can read it back.
                PromoCodesDataListView.Items.Add(new ListViewItem() { Content = lineItem, Tag = promo });
            }
        }

        private void ListViewSelectedItemChanged(object sender, RoutedEventArgs e)
        {
            // Ignores senders that are not list items and items whose Tag is not a promo.
            if (sender is ListViewItem lvi && lvi.Tag is PromoCodeDataExt)
            {
                PromoCodeDataExt promo = lvi.Tag as PromoCodeDataExt;
                // The Tags tell Submit, Delete and Restore which stored promo is shown.
                DeletePromoCodeBtn.Tag = promo;
                RestorePromoBtn.Tag = promo;
                // Hidden while a stored promo is shown.
                GeneratePromoCodeBtn.Visibility = Visibility.Collapsed;
                PopulateDetailsStack(promo);

                // Opens the details only when they are collapsed to 0. If they are already open,
                // the heights stay as they are.
                if (DetailsRow.Height == new GridLength(0))
                {
                    // The list row shrinks to _MinHeightValue and the details row takes
                    // PQDStack.Height. UpdateLayout applies the new sizes at once.
                    ListViewRow.Height = new GridLength(_MinHeightValue);
                    DetailsRow.Height = new GridLength(PQDStack.Height);
                    PromoCodeScroller.MinHeight = _MinHeightValue;
                    PromoCodeScroller.Height = _MinHeightValue;
                    UpdateLayout();
                }
            }
        }
    }
}
