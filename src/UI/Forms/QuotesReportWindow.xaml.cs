/*
 * Code-behind for a WPF window that lists quotes from one of three table sets, chosen by a source
 * name that QuoteDataSource maps to a combo box position. The constructor selects that position in
 * TableCb and shows the source selector only to privileged users. It also sets the date filters to
 * the current calendar year and loads the component data XML. It then either calls
 * RequestSearch(1) or calls ToggleInterface(false), depending on searchQuotes. Changing TableCb
 * later updates _QuotesTableName from the chosen item's Tag and searches again, but only when the
 * window was opened with searchQuotes true.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using Renci.SshNet;
using PurchaseManager.DataStructures;
using System.Windows.Media.Animation;

namespace PurchaseManager.UI.Forms
{
    public partial class QuotesReportWindow : Window
    {
        private MainWindow _MainWindow = null;
        private PDQuotesType _SelectedQuote = null;
        private StackPanel _VerticalStack = new StackPanel { Orientation = Orientation.Vertical, Margin = new Thickness(2, 3, 0, 0)};
        private string _ComponentDataPath = string.Empty;
        private double _LoadTime = 0;
        public double LoadTime { get => _LoadTime; set => _LoadTime = value; }
        private string _SortBy = "Date";
        private List<PDQuotesType> _ReportLinetems = new List<PDQuotesType>();
        /// <summary>
        /// Read once, when the window is built; it is the width of the virtual screen, which spans
        /// every monitor.
        /// </summary>
        private double Full_Screen_Width = System.Windows.SystemParameters.VirtualScreenWidth;
        private bool _Selected = false;
        private string _LineItemFont = "Calibri";
        private int _PageNumber = 1;
        private int _PageSize = 20;
        private int _RecordCount = 0;
        private StackPanel _SelectedLineItem = new StackPanel();
        private List<PDQuotesType> _PlayDesignerQuotes = new List<PDQuotesType>();
        private string _QuotesTableName = "PDQuotes";
        private bool _ShowActive = true;
        private bool _ShowInactive = false;
        private bool _ShowOriginal = true;

        /// <summary>
        /// Each source name maps to its quotes, details, components and shipping table names, plus
        /// "Index", its position in TableCb; for example, "PDQuotes.Archive" gives Index "1", so
        /// the constructor selects the second TableCb item.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> QuoteDataSource = new Dictionary<string, Dictionary<string, string>> {
            { "PDQuotes", new Dictionary<string, string>{ { "Quotes", "PDQuotes" }, { "Details", "PDQuoteDetails" }, { "Components", "PDQuoteComponents" }, { "Shipping", "PDQuotesShipping" }, { "Index", "0" } } },
            { "PDQuotes.Archive", new Dictionary<string, string>{ { "Quotes", "PDQuotes.Archive" }, { "Details", "PDQuoteDetails.Archive" }, { "Components", "PDQuoteComponents.Archive" }, { "Shipping", "PDQuotesShipping.Archive" }, { "Index", "1" } } },
            { "PDQuotes.PCD", new Dictionary<string, string>{ { "Quotes", "PDQuotes.PCD" }, { "Details", "PDQuoteDetails.PCD" }, { "Components", "PDQuoteComponents.PCD" }, { "Shipping", "PDQuotesShipping.PCD" }, { "Index", "2" } } }
            };
        private int MaxLinesPerFirstPage = 23;
        private int MaxLinesPerAdditionalPage = 34;
        private double _LineItemVSpacing = 15.5;
        public double LineItemVSpacing { get => _LineItemVSpacing; set => _LineItemVSpacing = value; }
        private XFont xFont_A18B = new XFont("Arial", 18, XFontStyleEx.Bold);
        private XFont xFont_A14B = new XFont("Arial", 14, XFontStyleEx.Bold);
        private XFont xFont_A10B = new XFont("Arial", 10, XFontStyleEx.Bold);
        private XFont xFont_A10 = new XFont("Arial", 10, XFontStyleEx.Regular);
        private XFont xFont_A9 = new XFont("Arial", 9, XFontStyleEx.Regular);
        private XFont xFont_C9 = new XFont("Courier New", 9, XFontStyleEx.Regular);
        private XFont xFont_C8i = new XFont("Courier New", 8, XFontStyleEx.Italic);
        private XFont xFont_C8 = new XFont("Courier New", 8, XFontStyleEx.Regular);
        private double LineItemRowHeight = 26;
        private Order _CurrentOrder = new Order();
        public Order CurrentOrder { get => _CurrentOrder; set => _CurrentOrder = value; }
        private bool _open = false;
        private int _SourceIndex = -1;

        private string ConfirmMessage = string.Format("Refresh Quotes");
        private XColor xTbNonKCD_ForegroundColor = new XColor { A = 255, R = 0, G = 90, B = 255 };
        public string ErrorMessage { get; set; }

        public QuotesReportWindow(MainWindow mw, string sourceTableName, bool searchQuotes)
        {
            InitializeComponent();
            _MainWindow = mw;
            _ComponentDataPath = _MainWindow.SupportPath + "ComponentData.xml";
            // A sourceTableName that is not a key of QuoteDataSource throws KeyNotFoundException
            // here, before any other setup.
            _SourceIndex = Convert.ToInt32(QuoteDataSource[sourceTableName]["Index"]);
            // This runs while _open is still false, so if TableCb_SelectionChanged is raised here
            // it only sets _QuotesTableName and does not search.
            TableCb.SelectedIndex = _SourceIndex;
            // Only the DevUser name or a name in DesignMgrs sees the source selector; Hidden,
            // unlike Collapsed, still keeps its layout space.
            if (_MainWindow.UserInformation.User_Name == PDU.Instance.DevUser || _MainWindow.DesignMgrs.Contains(_MainWindow.UserInformation.User_Name))
                SourceStack.Visibility = Visibility.Visible;
            else
                SourceStack.Visibility = Visibility.Hidden;

            DateTime tody = DateTime.Now;
            // The default range is January 1 through December 31 of the current year, written as
            // month/day/year text.
            FromDateTb.Text = string.Format("1/1/{0}",tody.Year);
            ToDateTb.Text = string.Format("12/31/{0}", tody.Year);

            ComponentDataDictionary.Instance.ReadComponentDataXML(_ComponentDataPath);
            // _open must be set before any later TableCb change, because TableCb_SelectionChanged
            // reads it to decide whether to search again.
            _open = searchQuotes;
            if (!searchQuotes)
                ToggleInterface(false);
            if(searchQuotes)
                RequestSearch(1);
        }

        private void CreateTextBoxInStackPanel(string text, FontWeight fontweight, Brush fontColor, string tagText, double width, Button button, StackPanel destinationStack, Visibility visibility)
        {
            // The box copies the button's margin and horizontal content alignment, so its text
            // lines up under that button; a width of 0 means "use the button's width".
            // IsHitTestVisible is false, so clicks pass through to whatever lies beneath.
            TextBox tb = new TextBox
            {
                Text = text,
                Width = (width != 0) ? width : button.Width,
                Height = 23,
                FontSize = 11,
                FontWeight = fontweight,
                FontFamily = new FontFamily(_LineItemFont),
                Foreground = fontColor,
                Margin = button.Margin,
                BorderThickness = new Thickness(0),
                HorizontalContentAlignment = button.HorizontalContentAlignment,
                VerticalContentAlignment = VerticalAlignment.Center,
                Background = Brushes.Transparent,
                Visibility = visibility,
                IsHitTestVisible = false,
                Tag = tagText
            };
            destinationStack.Children.Add(tb);
        }

        private void CreateComboBoxInStackPanel(string status, string tagText, Button button, StackPanel destinationStack, bool minimal, Visibility visibility)
        {
        }

        private void Cb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ComboBox)
            {
                var cb = sender as ComboBox;
                // The selected item's Tag must be a list whose first entry is the TextBox to
                // update.
                var selectedItem = cb.Items[cb.SelectedIndex] as ComboBoxItem;
                if (selectedItem.Tag is List<object>)
                {
                    var tagList = selectedItem.Tag as List<object>;
                    TextBox tag = tagList[0] as TextBox;
                    string text = selectedItem.Content.ToString();
                    string parentName = tagList[1] as string;

                    // Only the first letter of the chosen content is shown, in upper case; for
                    // example, "active" becomes "A". The content must be non-empty for Substring
                    // to work.
                    tag.Text = text.Substring(0, 1).ToUpper();
                }
            }
        }

        private void TableCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The Tag of each TableCb item holds the quotes table name, one of the QuoteDataSource
            // keys; this name is stored whether or not a search follows.
            _QuotesTableName = ((TableCb.Items[TableCb.SelectedIndex] as ComboBoxItem).Tag.ToString());
            if (_open)
            {
                RequestSearch(1);
            }
        }

    }
}
