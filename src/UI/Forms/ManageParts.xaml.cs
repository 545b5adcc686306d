/*
 * Provides a window for browsing, filtering, paging, editing, copying and deleting the parts held
 * in MainWindow.PartsDictionary, along with each part's sub-items and its thumbnail and full
 * images. The constructor loads colors, parts and surcharge data and fills the filter combos.
 * Window_ContentRendered then offers to download missing images and attaches the filter handlers.
 * The text search (FilteredItems), the sort key (_ActiveSearch), the combo filters and the page
 * fields all feed PopulatePartsList, which rebuilds one row of read-only cells per part. Hovering
 * a row previews it in the edit fields, and clicking it sets _AddItemMode and unlocks editing.
 * SubmitBtn_Click turns the fields and sub-item rows back into a part that is updated, created or
 * overwritten before the list is reloaded and CancelBtn_Click restores browse mode.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using PlayDesignerData.COLOR;
using PurchaseManager.DataStructures;
using PurchaseManager.UI.Helpers;
using PurchaseManager.Utilities;
using GraphicsHelper;
using System.Diagnostics;
using System.Windows.Media.Imaging;
using System.Windows.Input;

namespace PurchaseManager.UI.Forms
{
    /// <summary>
    /// Interaction logic for ManageParts.xaml
    /// </summary>
    public partial class ManageParts : Window
    {
        #region ErrorMessage
        public string ErrorMessage { get; set; }
        #endregion ErrorMessage

        /// <summary>
        /// Supplies the shared parts dictionary, surcharge data, user permissions, user name and
        /// support path. The window reads and replaces MainWindow.PartsDictionary directly, so
        /// every load, delete or submit done here changes the collection the main window holds as
        /// well.
        /// </summary>
        private MainWindow _MainWindow = null;

        #region Properties
        /// <summary>
        /// Set once in the constructor. When false, AddNewBtn is dimmed, no trash, copy or query
        /// buttons are built on list rows or sub-item rows, and opening a row disables paste,
        /// submit, upload and the edit stacks.
        /// </summary>
        private bool _AdministratorRights = false;
        /// <summary>
        /// The hover handlers compare Name with "N/A": while it still holds that starting value,
        /// hovering previews a row and leaving it re-dashes the edit fields.
        /// </summary>
        private PartsTableExt _ActiveItem = new PartsTableExt() { Name = "N/A" };
        /// <summary>
        /// Holds the part most recently marked by CopyBtn_Click; PasteBtn_Click fills the edit
        /// fields and sub-item rows from it.
        /// </summary>
        private PartsTableExt _ClipboardItem = new PartsTableExt();
        /// <summary>
        /// True while the edit panel is open for a new part or for a clicked existing part. While
        /// it is set, hover previews, row clicks and part deletes are ignored, and the surcharge
        /// context-menu entry is allowed to write its value.
        /// </summary>
        private bool _AddItemMode = false;

        /// <summary>
        /// One-based page index into the filtered, sorted list. PopulatePartsList skips (page - 1)
        /// * _PageSize records.
        /// </summary>
        private int _PageNumber = 1;
        /// <summary>
        /// Rows per page. It starts at 24 and is replaced by the number chosen in LinesCb.
        /// </summary>
        private int _PageSize = 24;
        /// <summary>
        /// Number of records that passed the category and manufacturer filters on the last
        /// PopulatePartsList call, counted across all pages. The paging buttons use it to find the
        /// last page.
        /// </summary>
        private int _RecordCount = 0;

        /// <summary>
        /// Sort key matched against the header buttons' Tag text. PopulatePartsList recognizes
        /// "PartNumber", "Description" and "Category"; any other value leaves ordering to part
        /// number alone.
        /// </summary>
        private string _ActiveSearch = "Category";

        /// <summary>
        /// Passed to every GetPartsFromDatabase call in this window; ToggleInactiveBtn_Click flips
        /// it and reloads.
        /// </summary>
        private bool _ShowInactive = false;
        /// <summary>
        /// When true, and the user's ManagePurchaseParts permission is not None, the main window is
        /// minimized while this window is shown and restored when it closes.
        /// </summary>
        private bool _AffectMain;

        /// <summary>
        /// "All" means no filter. Any other value is the Content text of the selected CategoryCb or
        /// ManufacturerCb item.
        /// </summary>
        private string _SelectedCategory = "All";
        private string _SelectedManufacturer = "All";
        #endregion Properties

        #region Constructor
        /// <summary>
        /// Setup runs in a fixed order: controls, access rights, colors, then parts, then surcharge
        /// data, then the filter combos and the first page. Each later step reads what the earlier
        /// ones loaded.
        /// </summary>
        public ManageParts(MainWindow mw, bool AdministratorRights, bool AffectMain)
        {
            InitializeComponent();
            _MainWindow = mw;
            _AffectMain = AffectMain;
            _AdministratorRights = AdministratorRights;

            // Without administrator rights the add button stays visible but dimmed to 30% and
            // cannot be clicked.
            if (!_AdministratorRights)
            {
                AddNewBtn.IsHitTestVisible = false;
                AddNewBtn.Opacity = 0.30;
            }

            // The command buttons and the image column stay hidden until a row is clicked or
            // AddNewBtn_Click opens the editor. CancelBtn_Click hides them again.
            CommandButtonsStack.Visibility = Visibility.Hidden;
            ImageCol.Width = new GridLength(0);

            this.UpdateLayout();

            PartImageBorder.Background = Brushes.Transparent;

            #region Load Colors
            // SupportPath is joined by plain concatenation, so it must already end with a path
            // separator. The loaded color data is what ChkMaterialBtn_Click and
            // CheckMaterialBtn_Click test material prefixes against.
            string FilePath = _MainWindow.SupportPath + "ColorData.xml";
#pragma warning disable CS0618 // Type or member is obsolete
            ColorManager.Instance.ReadListFromXML(FilePath, false);
#pragma warning restore CS0618 // Type or member is obsolete
            #endregion Load Colors

            #region Temporary!

            // The parts dictionary is keyed by part number; DeleteBtn_Click and SubmitBtn_Click
            // look parts up with ContainsKey on the part number. _ShowInactive is passed through
            // unchanged.
            _MainWindow.PartsDictionary = GALMELIN_Quavivan.GetPartsFromDatabase(_ShowInactive, PDU.Instance.PartsTableName);

            // A null result is treated as not yet available. The query is repeated after each
            // Utilities.ThreadDelay until it returns a dictionary, with no limit on attempts, and
            // all of this runs on the UI thread.
            while (_MainWindow.PartsDictionary == null)
            {
                // Program FREEZES HERE when user has NO refresh data and tries to load this Window.
                // "Wait, Pretty Please!"
                Utilities.Utilities.ThreadDelay();
                _MainWindow.PartsDictionary = GALMELIN_Quavivan.GetPartsFromDatabase(_ShowInactive, PDU.Instance.PartsTableName);
            }
            #endregion Temporary!

            // Surcharge data is fetched only when the main window has none yet.
            // PopulateTbContextmenus later reads its "SurchargePercentage" entry.
            if (_MainWindow.SurchargeInformation.Count == 0)
            {
                _MainWindow.SurchargeInformation = GALMELIN_Quavivan.GetSurchargeInformation(PDU.Instance.PlayDesignerApplicationTableName);

                // Dispatcher.Invoke returns only after the delegate has run, so the retry loop
                // inside has produced non-null surcharge data before the constructor continues.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    while (_MainWindow.SurchargeInformation == null)
                    {
                        // Program FREEZES HERE when user has NO refresh data and tries to load this Window.
                        // "Wait, Pretty Please!"
                        Utilities.Utilities.ThreadDelay();
                        _MainWindow.SurchargeInformation = GALMELIN_Quavivan.GetSurchargeInformation(PDU.Instance.PlayDesignerApplicationTableName);
                    }
                }), System.Windows.Threading.DispatcherPriority.ContextIdle, null);
            }

            // The combos are filled before any SelectionChanged handlers exist, because those are
            // attached in Window_ContentRendered. Adding these items therefore triggers no list
            // refresh.
            PopulateCategoryCb();
            PopulateManufacturerCb();

            // UpdateHeaders bolds the header whose Tag matches the starting sort key "Category",
            // and SearchFunction draws page 1 using the still-empty search boxes.
            UpdateHeaders();
            SearchFunction(true);
        }
        #endregion Constructor

        #region EventListeners

        /// <summary>
        /// This function will retrieve any parts images that are currently missing from the user's local directory
        /// and download them from the SFTP server.  This routine is called when the window content is rendered.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // GetPartsImagesAsNeeded is async void. It runs synchronously up to its first await,
            // which comes after the modal download question, so the handler attachments below wait
            // until the user answers. When no image is missing, it returns at once.
            GetPartsImagesAsNeeded();

            // The filter handlers are attached only once the content has rendered, so the combo
            // fills done by the constructor do not trigger list refreshes.
            LinesCb.SelectionChanged += new SelectionChangedEventHandler(LinesCb_SelectionChanged);
            CategoryCb.SelectionChanged += new SelectionChangedEventHandler(CategoryCb_SelectionChanged);
            ManufacturerCb.SelectionChanged += new SelectionChangedEventHandler(ManufacturerCb_SelectionChanged);

            // This is paired with the identical test in Window_Closed, so the main window is
            // minimized and restored under the same condition.
            if (_AffectMain && _MainWindow.UserPermissions.ManagePurchaseParts != (int)PermissionLevel.None)
                _MainWindow.WindowState = WindowState.Minimized;

            // Both search boxes share one KeyDown handler.
            PartNumberTb.KeyDown += new System.Windows.Input.KeyEventHandler(SearchTb_KeyDown);
            DescripitionSearchTb.KeyDown += new System.Windows.Input.KeyEventHandler(SearchTb_KeyDown);
        }

        /// <summary>
        /// Only the Return key starts a search. It uses the current text boxes, sort key and page
        /// number.
        /// </summary>
        private void SearchTb_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                SearchFunction(false);
            }
        }

        /// <summary>
        /// Reads the selected item's text into the filter field and redraws from all dictionary
        /// values. The part-number and description boxes are not applied here, unlike in
        /// SearchFunction, and the page number is kept.
        /// </summary>
        private void CategoryCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _SelectedCategory = (CategoryCb.Items[CategoryCb.SelectedIndex] as ComboBoxItem).Content.ToString();
            PopulatePartsList(_MainWindow.PartsDictionary.Values.ToList(), _ActiveSearch, _PageNumber);
        }

        private void ManufacturerCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _SelectedManufacturer = (ManufacturerCb.Items[ManufacturerCb.SelectedIndex] as ComboBoxItem).Content.ToString();
            PopulatePartsList(_MainWindow.PartsDictionary.Values.ToList(), _ActiveSearch, _PageNumber);
        }

        /// <summary>
        /// Uses the selected item's text as the new page size and returns to page 1. For example,
        /// choosing "48" with 130 matching records shows records 1 to 48. Before any records exist,
        /// the selection is forced back to the first entry instead.
        /// </summary>
        private void LinesCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ComboBox && _RecordCount > 0)
            {
                ComboBox cb = sender as ComboBox;
                string resultsPerPage = (cb.Items[cb.SelectedIndex] as ComboBoxItem).Content.ToString();

                int pageSize = 0;
                int.TryParse(resultsPerPage, out pageSize);
                _PageSize = pageSize;
                _PageNumber = 1;

                PopulatePartsList(_MainWindow.PartsDictionary.Values.ToList(), _ActiveSearch, _PageNumber);
            }
            else
                LinesCb.SelectedIndex = 0;
        }

        /// <summary>
        /// window unloaded.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            // Restores the main window using the same condition that minimized it in
            // Window_ContentRendered.
            if (_AffectMain && _MainWindow.UserPermissions.ManagePurchaseParts != (int)PermissionLevel.None)
                _MainWindow.WindowState = WindowState.Normal;
        }

        #endregion EventListeners

        #region Functions
        /// <summary>
        /// Builds one read-only list cell. Its width, margin and horizontal alignment are copied
        /// from the column's header button so the cell sits under that header. It is not
        /// hit-testable, so mouse events reach the row panel behind it, and its Tag names the field
        /// it shows.
        /// </summary>
        private void CreateTextBoxInStackPanel(string text, string tagText, Brush foreground, Button button, StackPanel destinationStack)
        {
            TextBox tb = new TextBox()
            {
                Text = text,
                Width = button.Width,
                FontWeight = FontWeights.Normal,
                FontSize = 11.0,
                IsReadOnly = true,
                Margin = button.Margin,
                BorderThickness = new Thickness(0.0),
                HorizontalContentAlignment = button.HorizontalContentAlignment,
                VerticalContentAlignment = VerticalAlignment.Center,
                Background = Brushes.Transparent,
                Foreground = foreground,
                IsHitTestVisible = false,
                Tag = tagText
            };

            destinationStack.Children.Add(tb);
        }

        /// <summary>
        /// Builds an editable sub-item cell with a chosen background, read-only state and
        /// visibility, and returns the TextBox so the caller can keep a reference to it.
        /// </summary>
        private TextBox CreateTextBoxInStackPanel(string text, string tagText, Brush background, Brush foreground, bool isreadonly, Button button, StackPanel destinationStack, Visibility vis)
        {
            TextBox tb = new TextBox()
            {
                Text = text,
                Width = button.Width,
                FontWeight = FontWeights.Normal,
                IsReadOnly = isreadonly,
                Margin = button.Margin,
                BorderThickness = new Thickness(0.0),
                HorizontalContentAlignment = button.HorizontalContentAlignment,
                VerticalContentAlignment = VerticalAlignment.Center,
                Background = background,
                Foreground = foreground,
                Visibility = vis,
                Tag = tagText
            };

            destinationStack.Children.Add(tb);

            return tb;
        }

        /// <summary>
        /// Builds one sub-item row whose children keep a fixed order: ID, part number, description,
        /// material, material check button, quantity, price, discount, active combo and, for
        /// administrators only, a trash button. SubmitBtn_Click reads children by these positions
        /// and only from rows that have exactly 10 children.
        /// </summary>
        private StackPanel CreateSubItem(PurchasesPartsDetailExt subitem)
        {
            StackPanel panel = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
                Background = Brushes.Transparent,
                Margin = new Thickness(0, 0, 0, 3),
                VerticalAlignment = VerticalAlignment.Top,
                Tag = subitem
            };

            // A sub-item with an empty ID shows a read-only "---" placeholder, while a stored ID
            // stays in an editable white box.
            if (subitem.ID != string.Empty)
                CreateTextBoxInStackPanel(subitem.ID, "ID", Brushes.White, Brushes.Black, false, IDBtn, panel, Visibility.Visible);
            else
                CreateTextBoxInStackPanel("---", "ID", Brushes.Transparent, Brushes.Black, true, IDBtn, panel, Visibility.Visible);

            CreateTextBoxInStackPanel(subitem.PartNumber, "PartNumber", Brushes.White, Brushes.Black, false, PartNumberBtn, panel, Visibility.Visible);
            CreateTextBoxInStackPanel(subitem.Description, "Description", Brushes.White, Brushes.Black, false, DescriptionBtn, panel, Visibility.Visible);
            // The material box is kept so that the check button built next can reach it through
            // its Tag.
            var material = CreateTextBoxInStackPanel(subitem.Material, "Material", Brushes.White, Brushes.Black, false, MaterialBtn, panel, Visibility.Visible);

            #region Check Material Button
            // The button's Tag is the material TextBox of this same row, so ChkMaterialBtn_Click
            // recolors only that row's material text.
            Button chkMaterialBtn = new Button()
            {
                Content = "\xE73E",
                FontFamily = new FontFamily("Segoe MDL2 Assets"),
                FontWeight = FontWeights.Normal,
                Background = Brushes.Transparent,
                BorderThickness = new Thickness(0),
                Margin = new Thickness(5, 0, 0, 0),
                HorizontalContentAlignment = HorizontalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                Width = 20,
                Height = 22,
                Tag = material
            };

            chkMaterialBtn.Click += new RoutedEventHandler(ChkMaterialBtn_Click);

            panel.Children.Add(chkMaterialBtn);
            #endregion Check Material Button

            CreateTextBoxInStackPanel(subitem.Qty.ToString(), "Qty", Brushes.White, Brushes.Black, false, QtyBtn, panel, Visibility.Visible);
            // Price and discount are created hidden but still occupy children 6 and 7, which
            // SubmitBtn_Click parses into MSRP and Discount.
            CreateTextBoxInStackPanel(subitem.MSRP.ToString(), "Price", Brushes.White, Brushes.Black, false, MSRPBtn, panel, Visibility.Hidden);
            CreateTextBoxInStackPanel(subitem.Discount.ToString(), "Discount", Brushes.White, Brushes.Black, false, DiscountBtn, panel, Visibility.Hidden);

            #region Add ActiveCb
            // Index 0 is "Yes" and index 1 is "No". SubmitBtn_Click maps index 0 to Active true
            // and index 1 to false.
            ComboBox EditSubActiveCb = new ComboBox()
            {
                Name = "EditSubActiveCb",
                Width = 50.0,
                Margin = new Thickness(3, 0, 0, 0),
                Height = 26.0,
                Padding = new Thickness(3),
                Opacity = 1.0,
                Foreground = Brushes.Black,
                FontWeight = FontWeights.Normal,
                FontFamily = new FontFamily("Arial"),
                FontSize = 11,
                BorderThickness = new Thickness(0.0),
                Background = Brushes.WhiteSmoke,
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Right
            };

            EditSubActiveCb.Items.Add(new ComboBoxItem() { Content = "Yes" });
            EditSubActiveCb.Items.Add(new ComboBoxItem() { Content = "No" });

            if (subitem.Active == true)
                EditSubActiveCb.SelectedIndex = 0;
            else
                EditSubActiveCb.SelectedIndex = 1;

            panel.Children.Add(EditSubActiveCb);
            #endregion Add ActiveCb

            // The trash button is the tenth child. Without administrator rights a row has nine
            // children, and SubmitBtn_Click skips it.
            if (_AdministratorRights)
            {
                #region Trash Line Item Button
                Button TrashBtn = new Button()
                {
                    Content = "\xE106",
                    FontFamily = new FontFamily("Segoe MDL2 Assets"),
                    FontWeight = FontWeights.Normal,
                    Background = Brushes.Transparent,
                    BorderThickness = new Thickness(0),
                    Margin = new Thickness(5, 0, 0, 0),
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    Width = 20,
                    Height = 22,
                    Tag = subitem
                };

                TrashBtn.Click += new RoutedEventHandler(DeleteSubItemBtn_Click);

                panel.Children.Add(TrashBtn);
                #endregion Trash Line Item Button
            }

            return panel;
        }

        /// <summary>
        /// Material check button uses Playdesigner 
        /// the C# API to check the tbx.Text in both 
        /// edit and add modes of this dialog.
        /// </summary>
        private void ChkMaterialBtn_Click(object sender, RoutedEventArgs e)
        {
            // Acts only when the button's Tag is a TextBox. The trimmed text must match a
            // colorable item by prefix, and that item's material must have a color dictionary;
            // otherwise the text turns red. For example, text that matches no prefix skips the
            // dictionary lookup and goes straight to red.
            if (sender is Button && (sender as Button).Tag != null && (sender as Button).Tag is TextBox)
            {
                TextBox tbx = (sender as Button).Tag as TextBox;
                string text = tbx.Text.Trim();

                ColorableItem ci = ColorManager.Instance.GetColorableItemByPrefix(text);
                Dictionary<string, PlayDesignerData.MaterialColor> d = ci != null ? ColorManager.Instance.GetColorDictionaryForMaterial(ci.Material) : null;

                if (ci != null && d != null)
                    tbx.Foreground = Brushes.Black;
                else
                    tbx.Foreground = Brushes.Red;
            }
        }

        /// <summary>
        /// Bolds the sort header whose Tag text equals _ActiveSearch exactly, with matching case.
        /// Buttons with a null Tag stay normal. PopulatePartsList calls it on every redraw.
        /// </summary>
        private void UpdateHeaderButtons()
        {
            List<Button> btns = new List<Button>
            {
                NumberBtn,
                PartNumberBtn,
                DescriptionBtn,
                CategoryBtn
            };

            foreach (Button btn in btns)
            {
                if (btn.Tag != null && btn.Tag.ToString() == _ActiveSearch)
                    btn.FontWeight = FontWeights.Bold;
                else
                    btn.FontWeight = FontWeights.Normal;
            }
        }

        /// <summary>
        /// Lists each distinct category in dictionary order after a leading "All" at index 0.
        /// Duplicates are detected case-sensitively, so "Slides" and "SLIDES" become two entries.
        /// Because the filter compares upper-cased text, either entry then selects both groups of
        /// parts.
        /// </summary>
        private void PopulateCategoryCb()
        {
            CategoryCb.Items.Clear();

            List<string> Category = new List<string>();

            foreach (PartsTableExt parts in _MainWindow.PartsDictionary.Values)
            {
                if (!Category.Contains(parts.Category))
                    Category.Add(parts.Category);
            }

            CategoryCb.Items.Add(new ComboBoxItem() { Content = "All" });
            foreach (string Cat in Category)
            {
                ComboBoxItem item = new ComboBoxItem() { Content = Cat };
                CategoryCb.Items.Add(item);
            }
        }

        /// <summary>
        /// Lists each distinct manufacturer after a leading "All". The manufacturer filter in
        /// PopulatePartsList compares text exactly, so each entry matches only parts spelled the
        /// same way.
        /// </summary>
        private void PopulateManufacturerCb()
        {
            ManufacturerCb.Items.Clear();

            List<string> Manufacturer = new List<string>();

            foreach (PartsTableExt parts in _MainWindow.PartsDictionary.Values)
            {
                if (!Manufacturer.Contains(parts.Manufacturer))
                    Manufacturer.Add(parts.Manufacturer);
            }

            ManufacturerCb.Items.Add(new ComboBoxItem() { Content = "All" });
            foreach (string Manu in Manufacturer)
            {
                ComboBoxItem item = new ComboBoxItem() { Content = Manu };
                ManufacturerCb.Items.Add(item);
            }
        }

        /// <summary>
        /// Sorts the given list, applies the category and manufacturer selections, keeps only the
        /// requested page, and rebuilds one row per part in PartsLineItemsStack. The caller decides
        /// whether text search has already been applied: SearchFunction and the page buttons pass
        /// FilteredItems, while the combo and navigation handlers pass every dictionary value.
        /// </summary>
        private void PopulatePartsList(List<PartsTableExt> PartsList, string OrderBy, int pageNumber)
        {
            List<PartsTableExt> items = new List<PartsTableExt>();

            PartsLineItemsStack.Children.Clear();

            UpdateHeaderButtons();

            // Each item gets the field named by OrderBy as its sort key, and ThenBy orders ties by
            // part number. Any other OrderBy gives every item a null key, which leaves part number
            // as the only order.
            var filteredQuery = PartsList.OrderBy(item =>
            OrderBy == "PartNumber" ? item.PartNumber
            : OrderBy == "Description" ? item.Description
            : OrderBy == "Category" ? item.Category
            : null).ThenBy(item => item.PartNumber);

            // This unfiltered result is kept only when both combo selections are "All"; each
            // branch below replaces it.
            items = filteredQuery.ToList();

            //Filter by Category and by Manufacturer
            if (_SelectedCategory != "All" && _SelectedManufacturer == "All")
            {
                // Category alone is compared upper-cased, so the match ignores case.
                filteredQuery = PartsList.Where(item => item.Category.ToUpper() == _SelectedCategory.ToUpper()).OrderBy(item =>
                OrderBy == "PartNumber" ? item.PartNumber
                : OrderBy == "Description" ? item.Description
                : OrderBy == "Category" ? item.Category
                : null).ThenBy(item => item.PartNumber);

                items = filteredQuery.ToList();
            }
            else if (_SelectedCategory != "All" && _SelectedManufacturer != "All")
            {
                // Category ignores case, while the manufacturer must match exactly.
                filteredQuery = PartsList.Where(item => item.Category.ToUpper() == _SelectedCategory.ToUpper() && item.Manufacturer == _SelectedManufacturer).OrderBy(item =>
                OrderBy == "PartNumber" ? item.PartNumber
                : OrderBy == "Description" ? item.Description
                : OrderBy == "Category" ? item.Category
                : null).ThenBy(item => item.PartNumber);

                items = filteredQuery.ToList();
            }
            else if (_SelectedCategory == "All" && _SelectedManufacturer != "All")
            {
                // The manufacturer must match exactly; category is not filtered.
                filteredQuery = PartsList.Where(item => item.Manufacturer == _SelectedManufacturer).OrderBy(item =>
                OrderBy == "PartNumber" ? item.PartNumber
                : OrderBy == "Description" ? item.Description
                : OrderBy == "Category" ? item.Category
                : null).ThenBy(item => item.PartNumber);

                items = filteredQuery.ToList();
            }

            // This counts every matching record across all pages, not just the rows drawn.
            _RecordCount = items.Count();
            int recordIndex = 1;

            if (pageNumber > 1)
                recordIndex = _PageSize * (pageNumber - 1) + 1;

            // Page 3 with 24 rows per page skips 48 records and takes the next 24, which shows
            // records 49 to 72.
            var dataSlice = items.Skip((pageNumber - 1) * _PageSize).Take(_PageSize);
            List<PartsTableExt> dataSliceList = dataSlice.ToList();

            // Counts the rows drawn on this page. It feeds both the Number column and the count
            // label.
            double ppCount = 0;

            #region Items
            // Dispatcher.Invoke returns only after the delegate finishes, so every row exists
            // before PP_CountTb is written below.
            this.Dispatcher.Invoke(new Action(() =>
            {
                foreach (PartsTableExt item in dataSliceList)
                {
                    StackPanel panel = new StackPanel
                    {
                        Orientation = Orientation.Horizontal,
                        Background = Brushes.White,
                        Margin = new Thickness(0, 0, 0, 3),
                        VerticalAlignment = VerticalAlignment.Top,
                        Tag = item
                    };

                    // Inactive parts (Active "0") are drawn with red text in every cell except the
                    // part number.
                    Brush fg = Brushes.Black;

                    if (item.Active == "0")
                        fg = Brushes.Red;
                    // The part number is black when the part names no image. It is blue when a
                    // named thumbnail or full image exists in the local PARTS folders, and red
                    // when images are named but neither file is present.
                    Brush branding = Brushes.Black;

                    // Numbering comes from ppCount, so it restarts at 1 on every page.
                    CreateTextBoxInStackPanel(((double)ppCount + 1).ToString(), "Number", fg, NumberBtn, panel);
                    CreateTextBoxInStackPanel(item.ID, "ID", fg, IDBtn, panel);

                    // An image name counts as set when it is neither empty nor the "---"
                    // placeholder.
                    if ((item.Thumbnail != string.Empty && item.Thumbnail != "---") || (item.FullImage != string.Empty && item.FullImage != "---"))
                    {
                        // Path to the GALREDOR_IMAGES folder we are checking
                        string partsDirectory = PDU.Instance.GALREDOR_IMAGES_Path + @"PARTS\";
                        string thumbnailDirectory = partsDirectory + @"THUMBNAIL\";
                        string fullimageDirectory = partsDirectory + @"FULLIMAGE\";

                        if ((item.Thumbnail != "---" && File.Exists(thumbnailDirectory + item.Thumbnail)) ||
                            (item.FullImage != "---" && File.Exists(fullimageDirectory + item.FullImage)))
                        {
                            branding = Brushes.Blue;
                        }
                        else
                            branding = Brushes.Red;
                    }

                    // The part number alone uses the image color chosen above; the remaining cells
                    // use the active or inactive color.
                    CreateTextBoxInStackPanel(item.PartNumber, "PartNumber", branding, PartNumberBtn, panel);

                    CreateTextBoxInStackPanel(item.Description, "Description", fg, DescriptionBtn, panel);
                    CreateTextBoxInStackPanel(item.Category, "Category", fg, CategoryBtn, panel);
                    CreateTextBoxInStackPanel(item.Manufacturer, "Manufacturer", fg, ManufacturerBtn, panel);
                    CreateTextBoxInStackPanel(item.LeadTime, "LeadTime", fg, LeadTimeBtn, panel);
                    CreateTextBoxInStackPanel(item.Price.ToString(), "MSRP", fg, MSRPBtn, panel);
                    CreateTextBoxInStackPanel(item.Discount.ToString(), "Discount", fg, DiscountBtn, panel);
                    CreateTextBoxInStackPanel(item.Surcharge.ToString(), "Surcharge", fg, SurchargeBtn, panel);
                    // The sub-items column shows how many sub-items the part has, not their
                    // contents.
                    CreateTextBoxInStackPanel(item.SubItemsExt.Count().ToString(), "SubItems", fg, SubItemsBtn, panel);
                    CreateTextBoxInStackPanel(item.Active.ToString(), "Active", fg, ActiveBtn, panel);

                    #region Add Part's Trash button.
                    // The trash, copy and query buttons are added only for administrators, and
                    // each carries the part in its Tag for its click handler.
                    if (_AdministratorRights)
                    {
                        Button trashbtn = new Button
                        {
                            Content = "\xE106",
                            FontFamily = new FontFamily("Segoe MDL2 Assets"),
                            FontWeight = FontWeights.Normal,
                            Background = Brushes.Transparent,
                            BorderThickness = new Thickness(0),
                            Margin = new Thickness(5, 0, 0, 0),
                            HorizontalContentAlignment = HorizontalAlignment.Center,
                            VerticalContentAlignment = VerticalAlignment.Center,
                            VerticalAlignment = VerticalAlignment.Center,
                            Width = 20,
                            Height = 22,
                            Tag = item
                        };

                        // DeleteBtn_Click asks for confirmation and removes the part from both the
                        // dictionary and the database.
                        trashbtn.Click += new RoutedEventHandler(this.DeleteBtn_Click);
                        trashbtn.FontWeight = FontWeights.Bold;
                        trashbtn.Foreground = Converter.GetBrushFromHexString("#FF0080C0");

                        panel.Children.Add(trashbtn);
                    }
                    #endregion Add Part's Trash button

                    #region Add Part's Copy button.
                    if (_AdministratorRights)
                    {
                        Button copyBtn = new Button
                        {
                            Content = "\xE16F",
                            FontFamily = new FontFamily("Segoe MDL2 Assets"),
                            FontWeight = FontWeights.Bold,
                            Background = Brushes.Transparent,
                            Foreground = Converter.GetBrushFromHexString("#FF0080C0"),
                            BorderThickness = new Thickness(0),
                            Margin = new Thickness(5, 0, 0, 0),
                            HorizontalContentAlignment = HorizontalAlignment.Center,
                            VerticalContentAlignment = VerticalAlignment.Center,
                            VerticalAlignment = VerticalAlignment.Center,
                            Width = 20,
                            Height = 22,
                            Tag = item
                        };

                        // CopyBtn_Click prepares the tagged part to be pasted as a new part.
                        copyBtn.Click += new RoutedEventHandler(this.CopyBtn_Click);

                        panel.Children.Add(copyBtn);
                    }
                    #endregion Add Part's Copy button

                    #region Add Part Query button for all Purchases containing this Part.
                    if (_AdministratorRights)
                    {
                        // QueryBtn_Click lists the purchases that contain this part number.
                        Button queryBtn = new Button
                        {
                            Content = "\xE11A",
                            FontFamily = new FontFamily("Segoe MDL2 Assets"),
                            FontWeight = FontWeights.Bold,
                            Background = Brushes.Transparent,
                            Foreground = Converter.GetBrushFromHexString("#FF0080C0"),
                            BorderThickness = new Thickness(0),
                            Margin = new Thickness(5, 0, 0, 0),
                            HorizontalContentAlignment = HorizontalAlignment.Center,
                            VerticalContentAlignment = VerticalAlignment.Center,
                            VerticalAlignment = VerticalAlignment.Center,
                            Width = 20,
                            Height = 22,
                            ToolTip = string.Format("Find all Purchases with the PN# {0}", item.PartNumber),
                            Tag = item
                        };

                        queryBtn.Click += new RoutedEventHandler(this.QueryBtn_Click);

                        panel.Children.Add(queryBtn);
                    }
                    #endregion Add Part Query button for all Purchases containing this Part

                    // These handlers give the row its hover preview and its click-to-edit
                    // behavior. The cells are not hit-testable, so the panel receives the events.
                    panel.MouseEnter += new MouseEventHandler(this.LineItemStack_MouseEnter);
                    panel.MouseLeave += new MouseEventHandler(this.LineItemStack_MouseLeave);
                    panel.MouseDown += new System.Windows.Input.MouseButtonEventHandler(this.LineItemStack_MouseDown);

                    PartsLineItemsStack.Children.Add(panel);

                    ppCount++;
                }
            }), System.Windows.Threading.DispatcherPriority.ContextIdle, null);
            #endregion ItemsStack

            // Shows rows on this page followed by the total matches in brackets. For example, the
            // last page of 130 matches at 24 per page shows "10 [130]".
            this.PP_CountTb.Text = string.Format("{0} [{1}]", ppCount.ToString(), _RecordCount);
        }

        /// <summary>
        /// Creates a MessageWindow and lists the Purchases that have at least one of this Part number within it.
        /// </summary>
        private void QueryBtn_Click(object sender, RoutedEventArgs e)
        {
            // Acts only when the button's Tag is a part. If no purchase contains the part number,
            // the window optionally beeps and shows nothing.
            if (sender is Button && (sender as Button).Tag != null && (sender as Button).Tag is PartsTableExt)
            {
                PartsTableExt PartItem = (sender as Button).Tag as PartsTableExt;

                // The purchases are looked up by this part's number in the "Purchases" table.
                Dictionary<string, PurchasesExt> purchasesDict = GALMELIN_Operations.GetPurchasesByPartNumber("Purchases", PartItem.PartNumber);

                if (purchasesDict.Count() > 0)
                {
                    string listOfPurchases = string.Empty;
                    int n = 0;

                    // Each purchase becomes "[PurchaseID]<tab>ProjectName", and every line except
                    // the last ends with a newline.
                    foreach (PurchasesExt project in purchasesDict.Values)
                    {
                        listOfPurchases += string.Format("[{0}]\t{1}", project.PurchaseID, project.ProjectName);

                        if (n < purchasesDict.Count() - 1)
                            listOfPurchases += string.Format("\n");

                        n++;
                    }

                    // With fewer than 5 purchases the box height is n * 26 + 50, so 3 purchases
                    // give 128. Five or more purchases use a fixed 300 and rely on the box's
                    // scrolling.
                    int largesize = 300;
                    int minlines = 5;
                    int height;
                    double lineheightadj = 26;
                    if (n < minlines)
                        height = (int)(n * lineheightadj + 50);
                    else
                        height = largesize;

                    var mb = new ScrollerMsgBox("Purchases w/ Part Number",
                                                 string.Format("Purchases w/ Part Number {0} [{1}]\n\n{2}",
                                                                              PartItem.PartNumber, purchasesDict.Count(), listOfPurchases),
                                                                              "Arial",
                                                                              Converter.GetBrushFromHexString("#FFEBEBEB"),
                                                                                                   500,
                                                                                                             height);

                    // The message box is modal, so the parts list is blocked until it is closed.
                    mb.ShowDialog();
                }
                else
                    if (PDU.Instance.DebugBeep)
                    Console.Beep();
            }
        }

        /// <summary>
        /// Replaces the rows of the given stack with one CreateSubItem row per sub-item, keeping
        /// the list order.
        /// </summary>
        private void PopulateSubItemsStack(List<PurchasesPartsDetailExt> SubItems, StackPanel SubItemsStack)
        {
            SubItemsStack.Children.Clear();

            foreach (PurchasesPartsDetailExt subitem in SubItems)
            {
                SubItemsStack.Children.Add(CreateSubItem(subitem));
            }
        }

        private void UpdateSubComponentsList(Dictionary<string, List<ComponentData>> QuoteItemsDictionary, string OrderBy, double moreAmount)
        {
        }

        /// <summary>
        /// Clears the part's ID, gives it a fresh Guid for ItemID and marks it active before
        /// storing it as the copy. With an empty ID, a pasted copy leads SubmitBtn_Click into its
        /// new-part or overwrite path instead of the update path.
        /// </summary>
        private void CopyBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button btn = sender as Button;

                if (btn.Tag is PartsTableExt)
                {
                    PartsTableExt item = btn.Tag as PartsTableExt;

                    item.ID = string.Empty;
                    item.ItemID = Guid.NewGuid();

                    item.Active = "1";
                    _ClipboardItem = item;
                }
            }
        }

        /// <summary>
        /// Ignored while the edit panel is open. After a Yes answer, the part is removed only when
        /// its part number is a dictionary key.
        /// </summary>
        private void DeleteBtn_Click(object sender, RoutedEventArgs e)
        {
            if (!_AddItemMode)
            {
                if (sender is Button)
                {
                    Button btn = sender as Button;

                    if (btn.Tag is PartsTableExt)
                    {
                        PartsTableExt item = btn.Tag as PartsTableExt;

                        string PartNum = item.PartNumber;

                        string question = string.Format("Are you sure you want to delete the item '{0}' ?", PartNum);
                        MessageBoxResult answer = MessageBox.Show(question, "Delete Item", MessageBoxButton.YesNo, MessageBoxImage.Question);

                        if (answer == MessageBoxResult.Yes)
                        {
                            if (_MainWindow.PartsDictionary.ContainsKey(item.PartNumber))
                            {
                                // The dictionary entry is removed before the database delete, and
                                // RefreshSearchResults below reloads the dictionary from the
                                // database in any case.
                                _MainWindow.PartsDictionary.Remove(item.PartNumber);
                                GALMELIN_Quavivan.DeletePart("Parts", item);

                                // CancelBtn_Click ignores its arguments, so null is passed. It
                                // closes any editor state before the list is reloaded and redrawn.
                                CancelBtn_Click(null, null);
                                RefreshSearchResults(true, false);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes the clicked sub-item row from SubItemsStack on screen only. The stored part
        /// changes when SubmitBtn_Click rebuilds the sub-item list from the rows that remain.
        /// </summary>
        private void DeleteSubItemBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button btn = sender as Button;

                if (btn.Tag is PurchasesPartsDetailExt)
                {
                    PurchasesPartsDetailExt subitem = btn.Tag as PurchasesPartsDetailExt;

                    string description = subitem.Description;

                    bool UsingAlgolia = false;

                    string question = string.Format("Are you sure you want to delete the subitem '{0}' ?", description);

                    if (subitem.ID != string.Empty && UsingAlgolia == true)
                    {
                        MessageBoxResult answer = MessageBox.Show(question, "Delete SubItem", MessageBoxButton.YesNo, MessageBoxImage.Question);

                        if (answer == MessageBoxResult.Yes)
                        {
                            if (btn.Parent is StackPanel)
                            {
                                SubItemsStack.Children.Remove(btn.Parent as StackPanel);
                            }
                        }
                    }
                    else if (btn.Parent is StackPanel)
                    {
                        SubItemsStack.Children.Remove(btn.Parent as StackPanel);
                    }
                }
            }
        }

        /// <summary>
        /// Copies every displayed field of the part into the edit panel. EditNumberTb shows "---"
        /// because list numbers are positions on a page, not stored values.
        /// </summary>
        private void UpdateLineItemDetailStack(PartsTableExt item, bool updateSubItemsCount)
        {
            EditNumberTb.Text = "---";
            EditIDTb.Text = item.ID;
            EditPartNumberTb.Text = item.PartNumber;
            ParentPartNumTb.Text = item.TopLevelPN;
            EditDescriptionTb.Text = item.Description;
            EditMaterialTb.Text = item.Material;
            EditCategoryTb.Text = item.Category;
            EditManufacturerTb.Text = item.Manufacturer;
            EditLeadTimeTb.Text = item.LeadTime;
            EditMaxQtyTb.Text = item.MaxQty.ToString();
            EditMSRPTb.Text = item.Price.ToString();
            EditDiscountTb.Text = item.Discount.ToString();
            EditSurchargeTb.Text = item.Surcharge.ToString();

            // Passing false leaves the sub-item count blank; PasteBtn_Click does this and then
            // shows the rows themselves.
            if (updateSubItemsCount)
                EditSubItemsTb.Text = item.SubItemsExt.Count().ToString();
            else
                EditSubItemsTb.Text = string.Empty;

            // Only the value "1" selects "Yes"; any other Active text selects "No".
            if (item.Active == "1")
                EditActiveCb.SelectedIndex = 0;
            else
                EditActiveCb.SelectedIndex = 1;
        }

        /// <summary>
        /// Sets the edit fields' state from three flags. AddDashes writes "---" and the given
        /// background. ClearField empties the text only when AddDashes is false. MakeReadonly is
        /// applied to every listed box either way. The ID box, the sub-item count box and the
        /// active combo are handled after the loop.
        /// </summary>
        private void ManageEditFields(bool MakeReadonly, bool AddDashes, bool ClearField, Brush background)
        {
            List<TextBox> TBs = new List<TextBox>()
            {
                EditPartNumberTb,
                EditDescriptionTb,
                EditMaterialTb,
                EditCategoryTb,
                EditManufacturerTb,
                EditLeadTimeTb,
                EditMaxQtyTb,
                EditMSRPTb,
                EditDiscountTb,
                EditSurchargeTb,
                ParentPartNumTb
            };

            foreach (TextBox tb in TBs)
            {
                // AddDashes takes precedence over ClearField, and the background argument is
                // applied only together with the dashes.
                if (AddDashes)
                {
                    tb.Text = "---";
                    tb.Background = background;
                }
                else if (ClearField)
                {
                    tb.Text = string.Empty;
                }

                tb.IsReadOnly = MakeReadonly;
            }

            // When both flags are set, the ID is cleared and then overwritten with "---".
            if (ClearField)
                EditIDTb.Text = string.Empty;

            if (AddDashes)
                EditIDTb.Text = "---";

            // The sub-item count box changes only when the fields are made read-only: it gets
            // "---" with dashes and is emptied otherwise.
            if (MakeReadonly)
                EditSubItemsTb.Text = AddDashes ? "---" : string.Empty;

            // Every call leaves no Active choice selected. A part saved before one is picked is
            // stored as inactive, because SubmitBtn_Click maps any index other than 0 to "0".
            EditActiveCb.SelectedIndex = -1;
            EditActiveCb.IsEnabled = !MakeReadonly;
        }

        /// <summary>
        /// Rebuilds the surcharge box's context menu on each row click, with one entry showing the
        /// current surcharge percentage.
        /// </summary>
        private void PopulateTbContextmenus()
        {
            #region EditSurchargeTb

            ContextMenu surchargeCm = new ContextMenu();

            // The header is the value of the "SurchargePercentage" entry, and its Tag "Surcharge"
            // routes the click in AutoTextMenuItem_Click.
            MenuItem surchargeMi = new MenuItem
            {
                Header = _MainWindow.SurchargeInformation["SurchargePercentage"].Value,
                HorizontalAlignment = HorizontalAlignment.Left,
                FontWeight = FontWeights.Normal,
                Tag = "Surcharge"
            };

            surchargeMi.Click += new RoutedEventHandler(AutoTextMenuItem_Click);

            surchargeCm.Items.Add(surchargeMi);

            EditSurchargeTb.ContextMenu = surchargeCm;
            #endregion EditSurchargeTb

        }

        /// <summary>
        /// Writes the menu entry's header into the matching edit box, and only while the edit panel
        /// is open.
        /// </summary>
        private void AutoTextMenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem && _AddItemMode)
            {
                MenuItem mi = (MenuItem)sender;

                // The caret offset is the length of the Tag text, not of the inserted value:
                // "Surcharge" has 9 characters, so the caret is set to 9.
                int caretOffset = mi.Tag.ToString().Length;

                switch (mi.Tag.ToString())
                {
                    case "Surcharge":
                        EditSurchargeTb.Text = mi.Header.ToString().Trim();
                        EditSurchargeTb.CaretIndex = caretOffset;
                        break;
                }
            }
        }

        /// <summary>
        /// Restores the row's white background. When no item has been pinned, it also puts the edit
        /// panel back to read-only "---" fields.
        /// </summary>
        private void LineItemStack_MouseLeave(object sender, MouseEventArgs e)
        {
            if (!_AddItemMode)
            {
                if (sender is StackPanel)
                {
                    if (_ActiveItem.Name == "N/A")
                    {
                        ManageEditFields(true, true, false, Brushes.WhiteSmoke);
                    }

                    StackPanel sp = sender as StackPanel;
                    sp.Background = Brushes.White;
                }
            }
        }

        /// <summary>
        /// Previews the hovered part in the edit panel and highlights its row, but only outside
        /// edit mode and while no item is pinned.
        /// </summary>
        private void LineItemStack_MouseEnter(object sender, MouseEventArgs e)
        {
            if (!_AddItemMode)
            {
                if (sender is StackPanel)
                {
                    if (_ActiveItem.Name == "N/A")
                    {
                        StackPanel sp = sender as StackPanel;

                        if (sp.Tag is PartsTableExt)
                        {
                            PartsTableExt item = sp.Tag as PartsTableExt;

                            // The fields are dashed and made read-only first, then overwritten
                            // with the part's values, so a field the part lacks still shows its
                            // dash state.
                            ManageEditFields(true, true, false, Brushes.WhiteSmoke);

                            UpdateLineItemDetailStack(item, true);

                            sp.Background = Converter.GetBrushFromHexString("#FF9FE6FF");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Outside edit mode, any click first makes the edit fields writable and rebuilds the
        /// surcharge menu. A plain left click then opens the part for editing. A plain right click
        /// lists its purchases, and only for the developer user.
        /// </summary>
        private void LineItemStack_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!_AddItemMode)
            {
                ManageEditFields(false, false, false, Brushes.White);
                PopulateTbContextmenus();

                if (sender is StackPanel)
                {
                    StackPanel sp = sender as StackPanel;

                    // Only a left click with the right button released opens the editor; chords of
                    // both buttons do nothing further.
                    if (e.LeftButton == MouseButtonState.Pressed && e.RightButton == MouseButtonState.Released)
                    {
                        #region Keeps HighLighting the LeftDown Clicked item.
                        // Turning off hit-testing on the search bar, headers and list stops the
                        // hover handlers from overwriting the details and keeps the clicked row
                        // highlighted until CancelBtn_Click turns hit-testing back on.
                        PurchasePartsSearchStack.IsHitTestVisible = false;
                        PurchasePartsSearchStack.Opacity = 1.0;

                        HeaderStack.IsHitTestVisible = false;
                        HeaderStack.Opacity = 1;

                        PartsLineItemsStack.IsHitTestVisible = false;

                        ResultsScroller.IsHitTestVisible = false;

                        // The material check button works only while an item is open;
                        // CancelBtn_Click disables it again.
                        CheckMaterialBtn.IsEnabled = true;
                        #endregion Keeps HighLighting the Displayed item.

                        #region LineItemStack info
                        if (sp.Tag is PartsTableExt)
                        {
                            PartsTableExt item = sp.Tag as PartsTableExt;

                            // The ID box is not filled here. It keeps the ID that the preceding
                            // MouseEnter wrote through UpdateLineItemDetailStack, and
                            // SubmitBtn_Click uses that ID to choose its update path.
                            EditIDTb.IsEnabled = false;
                            EditPartNumberTb.Text = item.PartNumber;
                            ParentPartNumTb.Text = item.TopLevelPN;
                            EditDescriptionTb.Text = item.Description;
                            EditMaterialTb.Text = item.Material;
                            EditCategoryTb.Text = item.Category;
                            EditManufacturerTb.Text = item.Manufacturer;
                            EditLeadTimeTb.Text = item.LeadTime.ToString();
                            EditMaxQtyTb.Text = item.MaxQty.ToString();
                            EditMSRPTb.Text = item.Price.ToString();
                            EditDiscountTb.Text = item.Discount.ToString();
                            EditSurchargeTb.Text = item.Surcharge.ToString();
                            // The surcharge box is tinted light yellow to mark it, though the loop
                            // below resets it to white.
                            EditSurchargeTb.Background = Brushes.LightYellow;
                            EditSubItemsTb.Text = item.SubItemsExt.Count().ToString();

                            if (item.Active == "1")
                                EditActiveCb.SelectedIndex = 0;
                            else
                                EditActiveCb.SelectedIndex = 1;

                            #region Turn On "Add" mode Editing
                            // Existing parts are edited under the same flag as new ones, so hover
                            // previews, further row clicks and deletes stay blocked until Cancel
                            // or Submit.
                            _AddItemMode = true;

                            EditNumberTb.IsEnabled = false;
                            EditNumberTb.IsTabStop = false;

                            AddSubPartBtn.IsEnabled = true;
                            AddSubPartBtn.Opacity = 1.0;
                            // The open part is stored on the add-sub-part button; CancelBtn_Click
                            // clears it.
                            AddSubPartBtn.Tag = item;

                            SubmitBtn.IsEnabled = true;

                            CancelBtn.IsEnabled = true;
                            CancelBtn.Opacity = 1;
                            #endregion Turn On "Add" mode Editing

                            // When the part has sub-items, the sub-item area grows to 250 and
                            // shows one row per sub-item. Otherwise it shrinks to 61 and its stack
                            // is hidden.
                            if (item.SubItemsExt.Count() > 0)
                            {
                                SubItems.Height = new GridLength(250);
                                SubItemDetailStack.Visibility = Visibility.Visible;
                                PopulateSubItemsStack(item.SubItemsExt, SubItemsStack);
                                SubItemsScroller.ScrollToTop();
                                this.UpdateLayout();
                            }
                            else
                            {
                                SubItems.Height = new GridLength(61);
                                SubItemDetailStack.Visibility = Visibility.Hidden;
                                this.UpdateLayout();
                            }

                            // Opens the main editable boxes with a white background; the
                            // part-number box is handled separately below.
                            List<TextBox> TBs = new List<TextBox>()
                            {
                                EditDescriptionTb,
                                EditMaterialTb,
                                EditMSRPTb,
                                EditDiscountTb,
                                EditSurchargeTb,
                                EditSubItemsTb,
                                ParentPartNumTb
                            };

                            foreach (TextBox tb in TBs)
                            {
                                tb.Background = Brushes.White;
                            }

                            // A part that has an ID keeps its part number read-only, so an update
                            // saves under the same dictionary key. A part without an ID may be
                            // given a new number.
                            if (item.ID != string.Empty)
                            {
                                EditPartNumberTb.Background = Converter.GetBrushFromHexString("#FFEBEBEB");
                                EditPartNumberTb.IsReadOnly = true;
                            }
                            else
                            {
                                EditPartNumberTb.Background = Brushes.White;
                                EditPartNumberTb.IsReadOnly = false;
                            }

                            #region Thumbnail / Part Image
                            BitmapImage image = null;

                            #region Credential Info
                            // The host, user name and password are decrypted with
                            // GALMELIN_Quavivan.Salt each time a row is clicked; port 22 is the
                            // standard SFTP port.
                            string _SFTP_Host = @"ENCRYPTED_SFTP_HOST";

                            SFTPCredentials creds = new SFTPCredentials()
                            {
                                Host = Security.Decrypt(_SFTP_Host, GALMELIN_Quavivan.Salt),
                                Port = 22,
                                UserName = Security.Decrypt("ENCRYPTED_SFTP_USERNAME", GALMELIN_Quavivan.Salt),
                                Password = Security.Decrypt("ENCRYPTED_SFTP_PASSWORD", GALMELIN_Quavivan.Salt)
                            };
                            #endregion Credential Info

                            #region Image Download
                            // The image panel is driven by the thumbnail name; a part with only a
                            // full image shows no picture here.
                            if (item.Thumbnail != string.Empty && item.Thumbnail != "---")
                            {
                                // Path to the GALREDOR_IMAGES folder we are checking
                                string partsDirectory = PDU.Instance.GALREDOR_IMAGES_Path + @"PARTS\";

                                // The local PARTS, THUMBNAIL and FULLIMAGE folders are created on
                                // demand, so the paths below exist even on a first run.
                                if (!Directory.Exists(partsDirectory))
                                    Directory.CreateDirectory(partsDirectory);

                                string thumbnailDirectory = partsDirectory + @"THUMBNAIL\";

                                if (!Directory.Exists(thumbnailDirectory))
                                    Directory.CreateDirectory(thumbnailDirectory);

                                string fullimageDirectory = partsDirectory + @"FULLIMAGE\";

                                if (!Directory.Exists(fullimageDirectory))
                                    Directory.CreateDirectory(fullimageDirectory);

                                string filename = thumbnailDirectory + item.Thumbnail;

                                //Create the full URI path to the file
                                if (File.Exists(filename))
                                {
                                    image = new BitmapImage(new Uri(filename, UriKind.Absolute));
                                    PartImg.Source = image;
                                }
                                else
                                {
                                    // A missing thumbnail is downloaded synchronously from the
                                    // remote THUMBNAIL folder into the local one. The check that
                                    // follows tests whether that download produced the file.
                                    GTPWEBSRV1.SFTPDownloadFile(creds, item.Thumbnail, "/IMAGES/PARTS/THUMBNAIL/", thumbnailDirectory);
                                    Console.WriteLine("Downloading Thumbnail...");
                                }

                                // The filename boxes show "---" until one of the branches below
                                // fills in the part's names.
                                ThumbnailFilenameTb.Text = "---";
                                FullImageFilenameTb.Text = "---";

                                // This second existence check covers both a file that was already
                                // present and one the download just created.
                                if (File.Exists(filename))
                                {
                                    PartNameTb.Text = item.Name;
                                    ImageCol.Width = new GridLength(300);
                                    this.UpdateLayout();

                                    image = new BitmapImage(new Uri(filename, UriKind.Absolute));
                                    PartImg.Source = image;

                                    // PartImg.Tag is set only when the full image is already on
                                    // disk. PartImg_MouseDown opens the full-size viewer only when
                                    // Tag holds a part.
                                    string fullfilename = fullimageDirectory + item.FullImage;
                                    if (File.Exists(fullfilename))
                                        PartImg.Tag = item;

                                    // Only the Text is set. The Tag stays unset until a new file
                                    // is picked, so SubmitBtn_Click does not re-upload images the
                                    // part already had.
                                    ThumbnailFilenameTb.Text = item.Thumbnail;
                                    FullImageFilenameTb.Text = item.FullImage;
                                }
                                else
                                {
                                    // The download produced no file, so the column still opens
                                    // with the part name while the picture and its click target
                                    // are cleared.
                                    PartNameTb.Text = item.Name;
                                    ImageCol.Width = new GridLength(300);
                                    this.UpdateLayout();

                                    PartImg.Source = null;
                                    PartImg.Tag = null;

                                    ThumbnailFilenameTb.Text = item.Thumbnail;
                                    FullImageFilenameTb.Text = item.FullImage;
                                }
                            }
                            else
                            {
                                // With no thumbnail named, the column shows only the part name and
                                // whatever filenames the part holds.
                                PartNameTb.Text = item.Name;
                                ImageCol.Width = new GridLength(300);
                                this.UpdateLayout();

                                PartImg.Source = null;
                                PartImg.Tag = null;

                                ThumbnailFilenameTb.Text = item.Thumbnail;
                                FullImageFilenameTb.Text = item.FullImage;
                            }
                            #endregion Image Download
                            #endregion Thumbnail / Part Image

                            // The command buttons become visible only after all fields are filled.
                            CommandButtonsStack.Visibility = Visibility.Visible;

                            // For users without administrator rights, the part is shown read-only:
                            // paste, sub-part, submit and image controls are dimmed and disabled,
                            // and the edit stacks are disabled.
                            if (!_AdministratorRights)
                            {
                                PasteBtn.Opacity = 0.50;
                                PasteBtn.IsEnabled = false;

                                AddSubPartBtn.Opacity = 0.50;
                                AddSubPartBtn.IsEnabled = false;

                                SubmitBtn.Opacity = 0.50;
                                SubmitBtn.IsEnabled = false;

                                ThumbnailFilenameTb.Opacity = 0.50;
                                ThumbnailFilenameTb.IsReadOnly = true;

                                UploadThumbnailBtn.Opacity = 0.50;
                                UploadThumbnailBtn.IsEnabled = false;

                                FullImageFilenameTb.Opacity = 0.50;
                                FullImageFilenameTb.IsReadOnly = true;

                                UploadFullImageBtn.Opacity = 0.50;
                                UploadFullImageBtn.IsEnabled = false;

                                SubItemDetailStack.IsEnabled = false;
                                EditStack.IsEnabled = false;
                            }
                            else
                            {
                                AddSubPartBtn.Opacity = 1;
                                AddSubPartBtn.IsEnabled = true;

                                SubmitBtn.Opacity = 1;
                                SubmitBtn.IsEnabled = true;
                            }

                            // Focus goes to the part-number box, which is read-only when the part
                            // has an ID.
                            EditPartNumberTb.Focus();
                        }
                        #endregion LineItemStack info
                    }
                    else if (e.LeftButton == MouseButtonState.Released && e.RightButton == MouseButtonState.Pressed)
                    {
                        // A plain right click lists the purchases that contain this part, but only
                        // when the current user name equals PDU.Instance.DevUser.
                        if (sp.Tag is PartsTableExt)
                        {
                            if (_MainWindow.UserInformation.User_Name == PDU.Instance.DevUser)
                            {
                                PartsTableExt item = sp.Tag as PartsTableExt;

                                Dictionary<string, PurchasesExt> purchasesDict = GALMELIN_Operations.GetPurchasesByPartNumber("Purchases", item.PartNumber);

                                // The list, height rule and empty-result beep match
                                // QueryBtn_Click.
                                if (purchasesDict.Count() > 0)
                                {
                                    string listOfPurchases = string.Empty;
                                    int n = 0;

                                    foreach (PurchasesExt project in purchasesDict.Values)
                                    {
                                        listOfPurchases += string.Format("[{0}]\t{1}", project.PurchaseID, project.ProjectName);

                                        if (n < purchasesDict.Count() - 1)
                                            listOfPurchases += string.Format("\n");

                                        n++;
                                    }

                                    int largesize = 300;
                                    int minlines = 5;
                                    int height;
                                    double lineheightadj = 26;
                                    if (n < minlines)
                                        height = (int)(n * lineheightadj + 50);
                                    else
                                        height = largesize;

                                    var mb = new ScrollerMsgBox("Purchases w/ Part Number",
                                                                 string.Format("Purchases w/ Part Number {0} [{1}]\n\n{2}",
                                                                                              item.PartNumber, purchasesDict.Count(), listOfPurchases),
                                                                                              "Arial",
                                                                                              Converter.GetBrushFromHexString("#FFEBEBEB"),
                                                                                                                   500,
                                                                                                                             height);

                                    mb.ShowDialog();
                                }
                                else
                                    if (PDU.Instance.DebugBeep)
                                    Console.Beep();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears both search boxes, rebuilds the filter combos, reloads parts from the database
        /// and redraws page 1 with no text search applied.
        /// </summary>
        private void ResetSearch()
        {
            PartNumberTb.Text = string.Empty;
            DescripitionSearchTb.Text = string.Empty;

            // Clearing a combo that has a selection raises SelectionChanged with SelectedIndex -1,
            // which the handlers would use as an index. Detaching them around the rebuild avoids
            // that, and it also resets both filters' lists to "All" without triggering a redraw.
            CategoryCb.SelectionChanged -= new SelectionChangedEventHandler(CategoryCb_SelectionChanged);
            ManufacturerCb.SelectionChanged -= new SelectionChangedEventHandler(ManufacturerCb_SelectionChanged);
            // The combos are rebuilt from the dictionary as it was before the reload below.
            PopulateCategoryCb();
            PopulateManufacturerCb();
            CategoryCb.SelectionChanged += new SelectionChangedEventHandler(CategoryCb_SelectionChanged);
            ManufacturerCb.SelectionChanged += new SelectionChangedEventHandler(ManufacturerCb_SelectionChanged);

            _MainWindow.PartsDictionary = GALMELIN_Quavivan.GetPartsFromDatabase(_ShowInactive, PDU.Instance.PartsTableName);

            while (_MainWindow.PartsDictionary == null)
            {
                // Program FREEZES HERE when user has NO refresh data and tries to load this Window.
                // "Wait, Pretty Please!"
                Utilities.Utilities.ThreadDelay();
                _MainWindow.PartsDictionary = GALMELIN_Quavivan.GetPartsFromDatabase(_ShowInactive, PDU.Instance.PartsTableName);
            }

            // The page resets to 1 because the reloaded list may have fewer pages than before.
            _PageNumber = 1;

            PopulatePartsList(_MainWindow.PartsDictionary.Values.ToList(), _ActiveSearch, _PageNumber);
        }

        /// <summary>
        /// Runs ResetSearch.
        /// </summary>
        private void ResetBtn_Click(object sender, RoutedEventArgs e)
        {
            ResetSearch();
        }

        /// <summary>
        /// Opens the edit panel for a brand-new part. The list is locked and the fields are emptied
        /// and made writable.
        /// </summary>
        private void AddNewBtn_Click(object sender, RoutedEventArgs e)
        {
            _AddItemMode = true;

            PurchasePartsSearchStack.IsHitTestVisible = false;
            PurchasePartsSearchStack.Opacity = 1.0;

            HeaderStack.IsHitTestVisible = false;
            HeaderStack.Opacity = 1;

            PartsLineItemsStack.IsHitTestVisible = false;

            ResultsScroller.IsHitTestVisible = false;

            // Clearing also empties the ID box. SubmitBtn_Click then takes its new-part or
            // overwrite path, decided by whether the typed part number already exists.
            ManageEditFields(false, false, true, Brushes.White);

            EditNumberTb.IsEnabled = false;
            EditNumberTb.IsTabStop = false;

            CommandButtonsStack.Visibility = Visibility.Visible;

            AddSubPartBtn.IsEnabled = true;
            AddSubPartBtn.Opacity = 1.0;

            PasteBtn.IsEnabled = true;
            PasteBtn.Opacity = 1.0;

            SubmitBtn.IsEnabled = true;
            SubmitBtn.Opacity = 1.0;

            CancelBtn.IsEnabled = true;
            CancelBtn.Opacity = 1.0;

            // The image column opens at 300 so thumbnail and full-image files can be chosen before
            // the part is saved.
            ImageCol.Width = new GridLength(300);
            this.UpdateLayout();

            AddSubPartBtn.IsEnabled = true;
            AddSubPartBtn.Opacity = 1.0;

            SubmitBtn.IsEnabled = true;
            SubmitBtn.Opacity = 1.0;

            CancelBtn.IsEnabled = true;
            CancelBtn.Opacity = 1.0;

            if (_AddItemMode)
            {
                EditPartNumberTb.IsReadOnly = false;
                EditPartNumberTb.Background = Brushes.White;
            }

            EditPartNumberTb.Focus();
        }

        /// <summary>
        /// Collapses the sub-item area to its small height and appends one blank sub-item row.
        /// SubmitBtn_Click reads that row only when the user has administrator rights, which give
        /// it the tenth child.
        /// </summary>
        private void AddSubPartBtn_Click(object sender, RoutedEventArgs e)
        {
            SubItems.Height = new GridLength(61);
            this.UpdateLayout();
            SubItemDetailStack.Visibility = Visibility.Hidden;

            if (SubItemDetailStack.Visibility == Visibility.Collapsed)
            {
                SubItemDetailStack.Visibility = Visibility.Visible;
                SubItems.Height = GridLength.Auto;
                SubItems.Height = new GridLength(250);
                SubItemsScroller.ScrollToTop();
                this.UpdateLayout();
            }

            // The new row comes from a default PurchasesPartsDetailExt, and its values are read
            // from the TextBoxes when the part is submitted.
            SubItemsStack.Children.Add(CreateSubItem(new PurchasesPartsDetailExt()));
        }

        /// <summary>
        /// Returns the window to browse mode. It unlocks the search bar, headers and list, clears
        /// row highlights and the sub-item rows, hides the command buttons and image column, and
        /// resets the edit fields. Delete and Submit call it with null arguments, which it never
        /// reads.
        /// </summary>
        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            PurchasePartsSearchStack.IsHitTestVisible = true;
            PurchasePartsSearchStack.Opacity = 1.0;

            HeaderStack.IsHitTestVisible = true;
            HeaderStack.Opacity = 1;

            PartsLineItemsStack.IsHitTestVisible = true;

            ResultsScroller.IsHitTestVisible = true;

            CheckMaterialBtn.IsEnabled = false;
            EditMaterialTb.Foreground = Brushes.Black;

            // Any row left tinted by a hover or click is returned to white.
            foreach (object o in PartsLineItemsStack.Children)
            {
                if (o is StackPanel && (o as StackPanel).Background != Brushes.White)
                {
                    StackPanel sp = o as StackPanel;
                    sp.Background = Brushes.White;
                }
            }

            // Clearing the flag re-enables hover previews, row clicks and part deletes.
            _AddItemMode = false;

            // Together with the second ManageEditFields call below, this leaves every field
            // showing "---" on WhiteSmoke, not read-only, with no Active choice selected. The
            // sub-item count box also gets "---", from this first call. The next hover makes the
            // fields read-only again.
            ManageEditFields(true, true, false, Brushes.White);

            EditNumberTb.IsEnabled = true;
            EditNumberTb.IsTabStop = true;

            AddSubPartBtn.IsEnabled = false;
            AddSubPartBtn.Opacity = 0.50;
            AddSubPartBtn.Tag = null;

            PasteBtn.IsEnabled = false;
            PasteBtn.Opacity = 0.50;

            SubmitBtn.IsEnabled = false;
            SubmitBtn.Opacity = 0.50;

            CancelBtn.IsEnabled = false;
            CancelBtn.Opacity = 0.50;

            CommandButtonsStack.Visibility = Visibility.Hidden;
            EditPartNumberTb.IsEnabled = true;

            ManageEditFields(false, true, false, Brushes.WhiteSmoke);

            SubItems.Height = new GridLength(61);
            this.UpdateLayout();

            SubItemDetailStack.Visibility = Visibility.Hidden;
            // Discards every sub-item row, so unsaved sub-item edits are lost.
            SubItemsStack.Children.Clear();

            PartNameTb.Text = string.Empty;
            PartImg.Source = null;
            ImageCol.Width = new GridLength(0);

        }

        /// <summary>
        /// Fills the edit fields from the copied part with a blank sub-item count, then shows its
        /// sub-items as editable rows.
        /// </summary>
        private void PasteBtn_Click(object sender, RoutedEventArgs e)
        {
            UpdateLineItemDetailStack(_ClipboardItem, false);

            if (_ClipboardItem.SubItemsExt.Count > 0)
            {
                // The sub-item IDs are cleared on the copied object so that the pasted rows show
                // the "---" placeholder.
                for (int i = 0; i < _ClipboardItem.SubItemsExt.Count; i++)
                {
                    _ClipboardItem.SubItemsExt[i].ID = string.Empty;
                }

                SubItems.Height = new GridLength(250);
                SubItemDetailStack.Visibility = Visibility.Visible;
                PopulateSubItemsStack(_ClipboardItem.SubItemsExt, SubItemsStack);
                SubItemsScroller.ScrollToTop();
                this.UpdateLayout();
            }
            else
            {
                SubItems.Height = new GridLength(61);
                SubItemDetailStack.Visibility = Visibility.Hidden;
                this.UpdateLayout();
            }

            // A copy made by CopyBtn_Click has an empty ID, so its part number is unlocked and can
            // be changed before saving.
            if (_ClipboardItem.ID == string.Empty)
            {
                EditPartNumberTb.Background = Brushes.White;
                EditPartNumberTb.IsReadOnly = false;
            }
        }

        /// <summary>
        /// Shows the wait overlay, reloads the parts dictionary from the database, reapplies the
        /// current search and hides the overlay. Every caller in this window passes true for
        /// GetDataFromDatabase.
        /// </summary>
        private void RefreshSearchResults(bool GetDataFromDatabase, bool silent)
        {
            WaitTb.Text = "Please Wait...";
            WaitBorder.Visibility = Visibility.Visible;

            if (GetDataFromDatabase)
            {
                // Invoke returns only after the reload and redraw have run.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    _MainWindow.PartsDictionary = GALMELIN_Quavivan.GetPartsFromDatabase(_ShowInactive, PDU.Instance.PartsTableName);

                    while (_MainWindow.PartsDictionary == null)
                    {
                        // Program FREEZES HERE when user has NO refresh data and tries to load this Window.
                        // "Wait, Pretty Please!"
                        Utilities.Utilities.ThreadDelay();
                        _MainWindow.PartsDictionary = GALMELIN_Quavivan.GetPartsFromDatabase(_ShowInactive, PDU.Instance.PartsTableName);
                    }

                    // SearchFunction keeps the text filters, sort key and page number.
                    SearchFunction(silent);

                    WaitBorder.Visibility = Visibility.Hidden;

                }), System.Windows.Threading.DispatcherPriority.ContextIdle, null);
            }
        }

        /// <summary>
        /// Reloads parts from the database and redraws with the current filters.
        /// </summary>
        private void RefreshBtn_Click(object sender, RoutedEventArgs e)
        {
            RefreshSearchResults(true, false);
        }

        /// <summary>
        /// Static, so one timer is shared by every ManageParts window.
        /// </summary>
        private static System.Windows.Forms.Timer DelayTimer = new System.Windows.Forms.Timer();
        /// <summary>
        /// Fires once per start: it stops the timer and clears the status text back to black.
        /// </summary>
        private void DelayTimer_Tick(object myObject, EventArgs myEventArgs)
        {
            DelayTimer.Stop();
            StatusTb.Foreground = Brushes.Black;
            StatusTb.Text = string.Empty;
        }

        /// <summary>
        /// Shows status text that the timer clears later. With command "+", the delay is added to
        /// the current interval and the text is appended after a space: an interval of 2000 with
        /// delay 1500 becomes 3500. Any other command replaces both.
        /// </summary>
        private void DelayTimer_Write(string text, string command, Brush colorBrush, int delay)
        {
            StatusTb.Foreground = colorBrush;
            DelayTimer.Enabled = true;

            if (command == "+")
                DelayTimer.Interval += delay;
            else
                DelayTimer.Interval = delay;

            DelayTimer.Start();
            DelayTimer.Tick += new EventHandler(DelayTimer_Tick);

            if (command == "+")
            {
                if (StatusTb.Text != string.Empty)
                    StatusTb.Text += " " + text;
                else
                    StatusTb.Text += text;
            }
            else
                StatusTb.Text = text;
        }

        /// <summary>
        /// Bolds the sort header whose Tag matches _ActiveSearch ignoring case, and sets the others
        /// to normal.
        /// </summary>
        private void UpdateHeaders()
        {
            List<Button> btns = new List<Button>
            {
                NumberBtn,
                PartNumberBtn,
                DescriptionBtn,
                CategoryBtn
            };

            foreach (Button btn in btns)
            {
                if (btn.Tag.ToString().ToUpper() != _ActiveSearch.ToUpper())
                    btn.FontWeight = FontWeights.Normal;
                else
                    btn.FontWeight = FontWeights.Bold;
            }
        }

        /// <summary>
        /// A header button's Tag becomes the new sort key, and the list is redrawn with the current
        /// text filters and page number. A button with no Tag only re-sorts by the existing key.
        /// </summary>
        private void SortBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button btn = (Button)sender;

                if (btn.Tag != null)
                    _ActiveSearch = btn.Tag.ToString();

                UpdateHeaders();

                SearchFunction(true);
            }
        }

        /// <summary>
        /// Applies at most one text filter: the part-number box or the description box, each as a
        /// case-insensitive substring match. Both empty returns every part. When both boxes hold
        /// text, none of the branches runs and the list is empty.
        /// </summary>
        private List<PartsTableExt> FilteredItems()
        {
            List<PartsTableExt> itemsFiltered = new List<PartsTableExt>();

            if (PartNumberTb.Text != string.Empty && DescripitionSearchTb.Text == string.Empty)
            {
                var filteredQuery = _MainWindow.PartsDictionary.Values.Where(item => item.PartNumber.ToUpper().Contains(PartNumberTb.Text.ToUpper()));

                itemsFiltered = filteredQuery.ToList();
            }
            else if (PartNumberTb.Text == string.Empty && DescripitionSearchTb.Text != string.Empty)
            {
                var filteredQuery = _MainWindow.PartsDictionary.Values.Where(item => item.Description.ToUpper().Contains((DescripitionSearchTb.Text.ToUpper())));

                itemsFiltered = filteredQuery.ToList();
            }
            else if (PartNumberTb.Text == string.Empty && DescripitionSearchTb.Text == string.Empty)
            {
                var filteredQuery = _MainWindow.PartsDictionary.Values.Select(item => item);

                itemsFiltered = filteredQuery.ToList();
            }

            return itemsFiltered;
        }

        /// <summary>
        /// Runs the text filter and then the sort, combo filters and paging in PopulatePartsList.
        /// </summary>
        private void SearchFunction(bool silent)
        {
            PopulatePartsList(FilteredItems(), _ActiveSearch, _PageNumber);
        }

        private void Parts_SearchBtn_Click(object sender, RoutedEventArgs e)
        {
            SearchFunction(false);
        }

        /// <summary>
        /// Moves forward one page within the text-filtered results, unless the next page number is
        /// past the page count computed from _RecordCount and _PageSize.
        /// </summary>
        private void NextBtn_Click(object sender, RoutedEventArgs e)
        {
            double totalPagesDbl = Math.Ceiling(Convert.ToDouble(_RecordCount / _PageSize));

            if (_PageNumber + 1 > Convert.ToInt32(totalPagesDbl))
            { }
            else
            {
                _PageNumber++;
                PopulatePartsList(FilteredItems(), _ActiveSearch, _PageNumber);
            }
        }

        /// <summary>
        /// Moves back one page within the text-filtered results. Page 1 stays put.
        /// </summary>
        private void PrevBtn_Click(object sender, RoutedEventArgs e)
        {
            if (_PageNumber - 1 < 1)
            { }
            else
            {
                _PageNumber--;
                PopulatePartsList(FilteredItems(), _ActiveSearch, _PageNumber);
            }
        }

        /// <summary>
        /// Returns to page 1 of the text-filtered results, and does nothing when already there.
        /// </summary>
        private void FirstBtn_Click(object sender, RoutedEventArgs e)
        {
            if (_PageNumber == 1)
            { }
            else
            {
                _PageNumber = 1;
                PopulatePartsList(FilteredItems(), _ActiveSearch, _PageNumber);
            }
        }

        /// <summary>
        /// The last page is the record count divided by the page size, rounded up. For example, 130
        /// records at 24 per page give 5.42, rounded to page 6, which shows records 121 to 130.
        /// </summary>
        private void LastBtn_Click(object sender, RoutedEventArgs e)
        {
            double totalRecordsDbl = Convert.ToDouble(_RecordCount);
            double pageSizeDbl = Convert.ToDouble(_PageSize);
            double totalPagesDbl = totalRecordsDbl / pageSizeDbl;

            double lastPageNumberDbl = Math.Ceiling(totalPagesDbl);
            if (lastPageNumberDbl < totalPagesDbl)
                lastPageNumberDbl++;

            if (_PageNumber == Convert.ToInt32(lastPageNumberDbl))
            { }
            else
            {
                _PageNumber = Convert.ToInt32(lastPageNumberDbl);
                PopulatePartsList(FilteredItems(), _ActiveSearch, _PageNumber);
            }
        }

        /// <summary>
        /// Opens the full image in a modal viewer. It acts only when PartImg.Tag holds a part,
        /// which LineItemStack_MouseDown sets only when the full image is already on disk.
        /// </summary>
        private void PartImg_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is Image)
            {
                Image image = sender as Image;

                if (image.Tag is PartsTableExt)
                {
                    PartsTableExt item = image.Tag as PartsTableExt;

                    #region GetPartImage
                    #region Credential Info
                    string _SFTP_Host = @"ENCRYPTED_SFTP_HOST";

                    SFTPCredentials creds = new SFTPCredentials()
                    {
                        Host = Security.Decrypt(_SFTP_Host, GALMELIN_Quavivan.Salt),
                        Port = 22,
                        UserName = Security.Decrypt("ENCRYPTED_SFTP_USERNAME", GALMELIN_Quavivan.Salt),
                        Password = Security.Decrypt("ENCRYPTED_SFTP_PASSWORD", GALMELIN_Quavivan.Salt)
                    };
                    #endregion Credential Info

                    #region Image Download
                    // Path to the GALREDOR_IMAGES folder we are checking
                    string partsDirectory = PDU.Instance.GALREDOR_IMAGES_Path + @"PARTS\";

                    if (!Directory.Exists(partsDirectory))
                        Directory.CreateDirectory(partsDirectory);

                    string fullimageDirectory = partsDirectory + @"FULLIMAGE\";

                    if (!Directory.Exists(fullimageDirectory))
                        Directory.CreateDirectory(fullimageDirectory);

                    // The local file name is the full-image name joined to the FULLIMAGE folder.
                    string filename = fullimageDirectory + item.FullImage;

                    //Create the full URI path to the file
                    if (!File.Exists(filename))
                    {
                        // A missing full image is downloaded synchronously first, and the viewer
                        // opens only if the download produced the file.
                        GTPWEBSRV1.SFTPDownloadFile(creds, item.FullImage, "/IMAGES/PARTS/FULLIMAGE/", fullimageDirectory);
                        Console.WriteLine("Downloading Full Image...");

                        if (File.Exists(filename))
                        {
                            BitmapImage fullImg = new BitmapImage(new Uri(filename, UriKind.Absolute));

                            Image fullImage = new Image
                            {
                                Source = fullImg
                            };

                            ComponentRasterViewer screen = new ComponentRasterViewer(fullImage, item.Name);
                            screen.ShowDialog();
                        }
                    }
                    else
                    {
                        BitmapImage fullImg = new BitmapImage(new Uri(filename, UriKind.Absolute));

                        Image fullImage = new Image
                        {
                            Source = fullImg
                        };

                        ComponentRasterViewer screen = new ComponentRasterViewer(fullImage, item.Name);
                        screen.ShowDialog();
                    }
                    #endregion Image Download
                    #endregion GetPartImage
                }
            }
        }

        /// <summary>
        /// After a Yes answer, lets the user pick one image file as the part's new thumbnail.
        /// </summary>
        private void UploadThumbnailBtn_Click(object sender, RoutedEventArgs e)
        {
            var answer = MessageBox.Show(string.Format("Upload a new Thumbnail Part Image to replace the current\nThumbnail Image: {0} ?", ThumbnailFilenameTb.Text), "Update Thumnail Image", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (answer == MessageBoxResult.Yes)
            {
                Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();

                dlg.Filter = "JPG (*.jpg,*.jpeg)|*.jpg;*.png|PNG (*.png)|*.png";
                dlg.DefaultExt = ".jpg";
                dlg.Multiselect = false;

                dlg.ShowDialog();

                // A cancelled dialog leaves FileName empty, and nothing changes.
                if (dlg.FileName != null && dlg.FileName != string.Empty)
                {
                    FileInfo fi = new FileInfo(dlg.FileName);

                    // Files up to 1,000,000 bytes are accepted. Larger files are refused with a
                    // warning, and the current thumbnail is kept.
                    if (fi.Length <= 1000000)
                    {
                        ThumbnailFilenameTb.Text = fi.Name;
                        // The Text holds only the file name, which is saved with the part. The Tag
                        // holds the full path, which SubmitBtn_Click needs in order to copy and
                        // upload the file.
                        ThumbnailFilenameTb.Tag = fi.FullName;

                        // The picked file is previewed only when no picture is shown yet.
                        if (PartImg.Source == null && File.Exists(fi.FullName))
                        {
                            BitmapImage image = new BitmapImage(new Uri(fi.FullName, UriKind.Absolute));
                            PartImg.Source = image;
                        }
                    }
                    else
                    {
                        MessageBox.Show(string.Format("Cannot add upload the file {0} ({1}) because\ndoing so will exceed the 1MB file limit.", fi.Name, Utilities.Utilities.GetFileSizeTextFromLength(fi.Length)), "File Limit Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
            }
        }

        /// <summary>
        /// The same flow as the thumbnail upload, but for the full image.
        /// </summary>
        private void UploadFullImageBtn_Click(object sender, RoutedEventArgs e)
        {
            var answer = MessageBox.Show(string.Format("Upload a new Full Part Image to replace the current\nFull Image: {0} ?", FullImageFilenameTb.Text), "Update Full Image Image", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (answer == MessageBoxResult.Yes)
            {
                Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();

                dlg.Filter = "JPG (*.jpg,*.jpeg)|*.jpg;*.png|PNG (*.png)|*.png";
                dlg.DefaultExt = ".jpg";
                dlg.Multiselect = false;

                dlg.ShowDialog();

                if (dlg.FileName != null && dlg.FileName != string.Empty)
                {
                    FileInfo fi = new FileInfo(dlg.FileName);

                    // The full image limit is 3,000,000 bytes.
                    if (fi.Length <= 3000000)
                    {
                        FullImageFilenameTb.Text = fi.Name;
                        FullImageFilenameTb.Tag = fi.FullName;

                        if (PartImg.Source == null && File.Exists(fi.FullName))
                        {
                            BitmapImage image = new BitmapImage(new Uri(fi.FullName, UriKind.Absolute));
                            PartImg.Source = image;
                        }
                    }
                    else
                    {
                        MessageBox.Show(string.Format("Cannot add upload the file {0} ({1}) because\ndoing so will exceed the 3MB file limit.", fi.Name, Utilities.Utilities.GetFileSizeTextFromLength(fi.Length)), "File Limit Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
            }
        }

        /// <summary>
        /// Builds lists of the thumbnail and full-image files that are named by some part but
        /// absent from the local folders, and returns true only when both lists are empty. The
        /// folders are created first.
        /// </summary>
        private bool CheckPartsImages(out List<FileInfo> MissingThumbnails, out List<FileInfo> MissingFullImages)
        {
            MissingThumbnails = new List<FileInfo>();
            MissingFullImages = new List<FileInfo>();

            // Path to the GALREDOR_IMAGES folder we are checking
            string partsDirectory = PDU.Instance.GALREDOR_IMAGES_Path + @"PARTS\";

            if (!Directory.Exists(partsDirectory))
                Directory.CreateDirectory(partsDirectory);

            string thumbnailDirectory = partsDirectory + @"THUMBNAIL\";

            if (!Directory.Exists(thumbnailDirectory))
                Directory.CreateDirectory(thumbnailDirectory);

            string fullimageDirectory = partsDirectory + @"FULLIMAGE\";

            if (!Directory.Exists(fullimageDirectory))
                Directory.CreateDirectory(fullimageDirectory);


            foreach (KeyValuePair<string, PartsTableExt> kvp in _MainWindow.PartsDictionary)
            {
                // A part whose two image names are both empty or "---" has nothing to check.
                if ((kvp.Value.Thumbnail == string.Empty || kvp.Value.Thumbnail == "---") && (kvp.Value.FullImage == string.Empty || kvp.Value.FullImage == "---"))
                { }
                else
                {
                    string thumbnailPath = thumbnailDirectory + kvp.Value.Thumbnail;
                    string fullimagePath = fullimageDirectory + kvp.Value.FullImage;

                    // Each image name is checked on its own, so a part can add to one list, both,
                    // or neither.
                    if (kvp.Value.Thumbnail != "---" && !File.Exists(thumbnailPath))
                        MissingThumbnails.Add(new FileInfo(thumbnailPath));

                    if (kvp.Value.FullImage != "---" && !File.Exists(fullimagePath))
                        MissingFullImages.Add(new FileInfo(fullimagePath));
                }
            }

            if (MissingThumbnails.Count() == 0 && MissingFullImages.Count() == 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Downloads each listed file by name from sourcePath into destinationPath, one at a time,
        /// with a topmost progress window for each file.
        /// </summary>
        private async Task DownloadFiles(List<FileInfo> FilesToDownload, string sourcePath, string destinationPath)
        {
            string _SFTP_Host = @"ENCRYPTED_SFTP_HOST";

            SFTPCredentials creds = new SFTPCredentials()
            {
                Host = Security.Decrypt(_SFTP_Host, GALMELIN_Quavivan.Salt),
                Port = 22,
                UserName = Security.Decrypt("ENCRYPTED_SFTP_USERNAME", GALMELIN_Quavivan.Salt),
                Password = Security.Decrypt("ENCRYPTED_SFTP_PASSWORD", GALMELIN_Quavivan.Salt)
            };



            foreach (FileInfo fi in FilesToDownload)
            {
                ProgressWindow pw = new ProgressWindow(string.Format("Async Downloader"), 520, 120);
                pw.Topmost = true;
                pw.Show();
                pw.UpdateText($"Downloading [{fi.Name}]");

                // Progress is created on the UI thread, so the reported values update the progress
                // bar on that thread.
                var progress = new Progress<int>(value => pw.Progressbar.Value = value);

                // Each download is awaited before the next one starts.
                await GTPWEBSRV1.SFTPDownloadFileAsync(creds, fi.Name, sourcePath, destinationPath, progress, pw);

                // The size is logged only when the file is present afterwards.
                if (File.Exists(fi.FullName))
                {
                    string filesize = Utilities.Utilities.GetFileSizeTextFromLength(fi.Length);

                    Console.WriteLine($"Downloading {fi.Name} ({filesize})");
                }
            }
        }

        /// <summary>
        /// Asks whether to download missing part images, downloads the thumbnails and then the full
        /// images, and reloads the list so the part-number colors reflect the new files.
        /// </summary>
        private async void GetPartsImagesAsNeeded()
        {
            if (!CheckPartsImages(out List<FileInfo> MissingThumbnails, out List<FileInfo> MissingFullImages))
            {
                string partsDirectory = PDU.Instance.GALREDOR_IMAGES_Path + @"PARTS\";
                string thumbnailDirectory = partsDirectory + @"THUMBNAIL\";
                string fullimageDirectory = partsDirectory + @"FULLIMAGE\";

                string p1 = "are";
                string p2 = "s";
                string p3 = "Download all of the missing part images?";

                // The wording follows the total count: one gives "There is 1 missing part image.",
                // while 3 give "There are 3 missing parts images." followed by the "all" question.
                if (MissingThumbnails.Count() + MissingFullImages.Count() == 1)
                {
                    p1 = "is";
                    p2 = string.Empty;
                    p3 = "Download the missing part image?";
                }

                string message = string.Format("There {0} {1} missing part{2} image{2}.\n{3}", p1, MissingThumbnails.Count() + MissingFullImages.Count(), p2, p3);

                MessageBoxResult confirm = MessageBox.Show(message, "Download Part Images", MessageBoxButton.YesNo, MessageBoxImage.Question);

                if (confirm == MessageBoxResult.Yes)
                {
                    // Two stopwatches time the thumbnail and full-image downloads separately for
                    // the console log.
                    double LoadTime1 = 0.0;
                    double LoadTime2 = 0.0;
                    System.Diagnostics.Stopwatch sw1 = new System.Diagnostics.Stopwatch();
                    System.Diagnostics.Stopwatch sw2 = new System.Diagnostics.Stopwatch();

                    // The wait overlay covers the window during the downloads.
                    WaitTb.Text = "Downloading Images...";
                    WaitBorder.Visibility = Visibility.Visible;
                    Speech.Say("Downloading images", 2);

                    if (MissingThumbnails.Count() != 0)
                    {
                        sw1.Start();
                        await DownloadFiles(MissingThumbnails, "/IMAGES/PARTS/THUMBNAIL/", thumbnailDirectory);
                        sw1.Stop();
                        LoadTime1 = Math.Round(sw1.Elapsed.TotalSeconds, 2);
                        Console.WriteLine($"Downloading Thumbnails took {LoadTime1} seconds");

                        // When no full images are missing, the overlay is removed as soon as the
                        // thumbnails finish.
                        if (MissingFullImages.Count() == 0)
                        {
                            WaitTb.Text = "Please Wait...";
                            WaitBorder.Visibility = Visibility.Hidden;
                            Speech.Say("Download Complete", 2);
                        }
                    }

                    if (MissingFullImages.Count() != 0)
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            sw2.Start();
                            DownloadFiles(MissingFullImages, "/IMAGES/PARTS/FULLIMAGE/", fullimageDirectory);
                            sw2.Stop();
                            LoadTime2 = Math.Round(sw2.Elapsed.TotalSeconds, 2);
                            Console.WriteLine($"Downloading Full Images took {LoadTime2} seconds");

                            WaitTb.Text = "Please Wait...";
                            WaitBorder.Visibility = Visibility.Hidden;
                            Speech.Say("Download Complete", 2);
                        }), System.Windows.Threading.DispatcherPriority.ContextIdle, null);
                    }

                    // Reloads from the database and redraws, so rows whose images now exist are
                    // drawn in blue.
                    RefreshSearchResults(true, false);
                }
            }
        }

        /// <summary>
        /// After a Yes answer, the saved thumbnail name becomes "---" and its picked path is
        /// dropped, so SubmitBtn_Click uploads nothing for it.
        /// </summary>
        private void ClearThumbnailBtn_Click(object sender, RoutedEventArgs e)
        {
            var answer = MessageBox.Show(string.Format("Clear the Thumbnail Image filename?"), "Clear Thumbnail Image", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (answer == MessageBoxResult.Yes)
            {
                ThumbnailFilenameTb.Text = "---";
                ThumbnailFilenameTb.Tag = null;

                // The preview is cleared only when neither image name remains.
                if (ThumbnailFilenameTb.Text == "---" && FullImageFilenameTb.Text == "---")
                    PartImg.Source = null;
            }
        }

        /// <summary>
        /// The same as clearing the thumbnail, but for the full image name.
        /// </summary>
        private void ClearFullImageBtn_Click(object sender, RoutedEventArgs e)
        {
            var answer = MessageBox.Show(string.Format("Clear the Full Image filename?"), "Clear Full Image", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (answer == MessageBoxResult.Yes)
            {
                FullImageFilenameTb.Text = "---";
                FullImageFilenameTb.Tag = null;

                if (ThumbnailFilenameTb.Text == "---" && FullImageFilenameTb.Text == "---")
                    PartImg.Source = null;
            }
        }

        /// <summary>
        /// Flips _ShowInactive and reloads from the database, keeping the current search, sort and
        /// page.
        /// </summary>
        private void ToggleInactiveBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is ToggleButton)
            {
                _ShowInactive = !_ShowInactive;

                RefreshSearchResults(true, true);
            }
        }

        /// <summary>
        /// Checks the edit panel's material text with the same prefix and color-dictionary test as
        /// the sub-item check button: black when both are found, red otherwise.
        /// </summary>
        private void CheckMaterialBtn_Click(object sender, RoutedEventArgs e)
        {
            string text = EditMaterialTb.Text.Trim();

            ColorableItem ci = ColorManager.Instance.GetColorableItemByPrefix(text);
            Dictionary<string, PlayDesignerData.MaterialColor> d = ci != null ? ColorManager.Instance.GetColorDictionaryForMaterial(ci.Material) : null;

            if (ci != null && d != null)
                EditMaterialTb.Foreground = Brushes.Black;
            else
                EditMaterialTb.Foreground = Brushes.Red;
        }

        /// <summary>
        /// Pages by the button's Tag: "First", "Previous", "Next" or "Last". Unlike FirstBtn_Click
        /// and the other page buttons, it redraws from every dictionary value, so the text filters
        /// are not applied.
        /// </summary>
        private void NavigationBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button && (sender as Button).Tag != null)
            {
                Button btn = sender as Button;

                string op = btn.Tag.ToString();

                switch (op)
                {
                    case "First":
                        #region First
                        if (_PageNumber == 1)
                        { }
                        else
                        {
                            _PageNumber = 1;
                            PopulatePartsList(_MainWindow.PartsDictionary.Values.ToList(), _ActiveSearch, _PageNumber);
                        }
                        #endregion First
                        break;
                    case "Previous":
                        #region Previous
                        if (_PageNumber - 1 < 1)
                        { }
                        else
                        {
                            _PageNumber--;
                            PopulatePartsList(_MainWindow.PartsDictionary.Values.ToList(), _ActiveSearch, _PageNumber);
                        }
                        #endregion Previous
                        break;
                    case "Next":
                        #region Next
                        double totalPagesDbl = Math.Ceiling(Convert.ToDouble(_RecordCount / _PageSize));

                        // A next-page request past the computed page count jumps to the last page
                        // instead.
                        if (_PageNumber + 1 > Convert.ToInt32(totalPagesDbl))
                        {
                            LastEntry();
                        }
                        else
                        {
                            _PageNumber++;
                            PopulatePartsList(_MainWindow.PartsDictionary.Values.ToList(), _ActiveSearch, _PageNumber);
                        }
                        #endregion Next
                        break;
                    case "Last":
                        LastEntry();
                        break;
                }
            }
        }

        /// <summary>
        /// Jumps to the last page of every dictionary value, using the same rounding-up rule as
        /// LastBtn_Click. It does nothing when already there.
        /// </summary>
        private void LastEntry()
        {
            double totalRecordsDbl = Convert.ToDouble(_RecordCount);
            double pageSizeDbl = Convert.ToDouble(_PageSize);
            double totalPagesDbl = totalRecordsDbl / pageSizeDbl;

            double lastPageNumberDbl = Math.Ceiling(totalPagesDbl);
            if (lastPageNumberDbl < totalPagesDbl)
                lastPageNumberDbl++;

            if (_PageNumber == Convert.ToInt32(lastPageNumberDbl))
            { }
            else
            {
                _PageNumber = Convert.ToInt32(lastPageNumberDbl);
                PopulatePartsList(_MainWindow.PartsDictionary.Values.ToList(), _ActiveSearch, _PageNumber);
            }
        }

        /// <summary>
        /// Saves the edit panel in one of three ways. A real ID updates an existing part. With no
        /// ID, a part number not yet in the dictionary creates a new part, and one already present
        /// is overwritten after confirmation. Each saving path reloads the list and then calls
        /// CancelBtn_Click.
        /// </summary>
        private void SubmitBtn_Click(object sender, RoutedEventArgs e)
        {
            #region SFTP Credentials
            // The SFTP credentials here come from a fresh PlayDesignerData.PlayDesignerConfig,
            // whose SFTP_Host and Salt are decrypted, rather than from the values the other
            // methods use.
            PlayDesignerData.PlayDesignerConfig config = new PlayDesignerData.PlayDesignerConfig();

            SFTPCredentials creds = new SFTPCredentials()
            {
                Host = Security.Decrypt(config.SFTP_Host, config.Salt),
                Port = 22,
                UserName = Security.Decrypt("ENCRYPTED_SFTP_USERNAME", config.Salt),
                Password = Security.Decrypt("ENCRYPTED_SFTP_PASSWORD", config.Salt)
            };
            #endregion SFTP Credentials

            if (sender is Button)
            {
                // An ID other than empty or "---" selects the update path. That ID comes from the
                // row that was clicked.
                if (EditIDTb.Text != string.Empty && EditIDTb.Text != "---")
                {
                    if (sender is Button)
                    {
                        string partnumber = EditPartNumberTb.Text.Trim();
                        int leadtime = 28;

                        // Because MouseDown makes the part-number box read-only for parts with an
                        // ID, the number normally still matches a dictionary key. If it does not,
                        // nothing is saved and no message is shown.
                        if (_MainWindow.PartsDictionary.ContainsKey(partnumber))
                        {
                            // A blank MSRP is written back into the box as "99999" before it is
                            // converted.
                            if (EditMSRPTb.Text.Trim() == string.Empty)
                            {
                                EditMSRPTb.Text = "99999";
                            }

                            #region Verify and Calculate LeadTime Section
                            double LeadTimeTest;
                            double.TryParse(EditLeadTimeTb.Text.Trim(), out LeadTimeTest);

                            // A blank lead time, or text that does not parse to a nonzero number
                            // such as "two weeks", is replaced with "4" and 28 days.
                            if (EditLeadTimeTb.Text.Trim() == string.Empty || LeadTimeTest == 0)
                            {
                                EditLeadTimeTb.Text = "4";

                                leadtime = 28;
                            }
                            else if (LeadTimeTest == 0 && EditLeadTimeTb.Text.Trim() != string.Empty)
                            {
                                // Check QuaviVanSQL.LeadTimes first for this string-version of Leadtime:
                                LeadTimes LT = GALMELIN_Quavivan.GetLeadTimeByName("LeadTimes", EditLeadTimeTb.Text.Trim());

                                while (LT == null)
                                {
                                    // Program FREEZES HERE when user has NO refresh data and tries to load this Window.
                                    // "Wait, Pretty Please!"
                                    Utilities.Utilities.ThreadDelay();
                                    LT = GALMELIN_Quavivan.GetLeadTimeByName("LeadTimes", EditLeadTimeTb.Text.Trim());
                                }

                                if (LT != null)
                                {
                                    int.TryParse(LT.LeadTime, out leadtime);   // Get the LeadTime from LeadTimes table
                                    leadtime *= 7;                             // Convert to Days from weeks
                                }
                                else
                                {
                                    int.TryParse(EditLeadTimeTb.Text.Trim(), out leadtime);
                                    leadtime *= 7;                                          // Convert to Days from weeks
                                }
                            }
                            #endregion Verify and Calculate LeadTime Section

                            // Blank max quantity, discount and surcharge are written back as "0"
                            // so the conversions below see a number.
                            if (EditMaxQtyTb.Text.Trim() == string.Empty)
                            {
                                EditMaxQtyTb.Text = "0";
                            }

                            if (EditDiscountTb.Text.Trim() == string.Empty)
                            {
                                EditDiscountTb.Text = "0";
                            }

                            if (EditSurchargeTb.Text.Trim() == string.Empty)
                            {
                                EditSurchargeTb.Text = "0";
                            }

                            double surcharge;
                            // A surcharge that is not a number is parsed as 0 instead of stopping
                            // the save.
                            double.TryParse(EditSurchargeTb.Text, out surcharge);

                            // Name is taken from the description, and Weight, Qty and Selectable
                            // get fixed values. Active is "1" only when "Yes" (index 0) is
                            // selected.
                            PartsTableExt item = new PartsTableExt
                            {
                                ID = EditIDTb.Text.Trim(),
                                PartNumber = partnumber,
                                TopLevelPN = ParentPartNumTb.Text.Trim(),
                                Name = EditDescriptionTb.Text.Trim(),
                                Description = EditDescriptionTb.Text.Trim(),
                                Price = Convert.ToDouble(EditMSRPTb.Text.Trim()),
                                LeadTimeDays = leadtime,
                                Weight = 0.00,
                                Discount = Convert.ToDouble(EditDiscountTb.Text.Trim()),
                                LeadTime = EditLeadTimeTb.Text.Trim(),
                                MaxQty = Convert.ToDouble(EditMaxQtyTb.Text.Trim()),
                                Qty = 1,
                                Material = EditMaterialTb.Text.Trim(),
                                Category = EditCategoryTb.Text.Trim(),
                                Manufacturer = EditManufacturerTb.Text.Trim(),
                                Selectable = "False",
                                Thumbnail = ThumbnailFilenameTb.Text.Trim(),
                                FullImage = FullImageFilenameTb.Text.Trim(),
                                Surcharge = surcharge,
                                Active = EditActiveCb.SelectedIndex == 0 ? "1" : "0"
                            };

                            // Rebuilds the sub-item list from the rows on screen, so deleted rows
                            // are dropped and new rows are added.
                            foreach (object o in SubItemsStack.Children)
                            {
                                if (o is StackPanel)
                                {
                                    StackPanel sp = o as StackPanel;

                                    // Rows are read by child position. Only rows with exactly 10
                                    // children, which have the administrator trash button, are
                                    // included.
                                    if (sp.Children.Count == 10)
                                    {
                                        string pn = (sp.Children[1] as TextBox).Text.Trim();

                                        // A sub-item with the parent's own part number aborts the
                                        // whole save before anything is written.
                                        if (pn == item.PartNumber)
                                        {
                                            MessageBox.Show("Invalid Sub-Item PartNumber detected. You cannot have a subitem with the same part number as the parent part. Save aborted.", "Sub-Item Part Number Error", MessageBoxButton.OK, MessageBoxImage.Error);
                                            return;
                                        }

                                        string description = (sp.Children[2] as TextBox).Text.Trim();
                                        string name = description;
                                        string mat = (sp.Children[3] as TextBox).Text.Trim();
                                        int qty;
                                        // TryParse leaves qty at 0 for blank or non-numeric text,
                                        // and msrp and disc below behave the same way. A bad sub-item
                                        // entry is therefore saved as zero and never aborts the
                                        // save.
                                        int.TryParse((sp.Children[5] as TextBox).Text.Trim(), out qty);
                                        double msrp;
                                        double.TryParse((sp.Children[6] as TextBox).Text.Trim(), out msrp);
                                        double disc;
                                        double.TryParse((sp.Children[7] as TextBox).Text.Trim(), out disc);

                                        // A sub-item with no Active selection counts as active.
                                        bool Act = true;
                                        if (!((sp.Children[8] as ComboBox).SelectedIndex == -1))
                                        {
                                            Act = (sp.Children[8] as ComboBox).SelectedIndex == 0 ? true : false;
                                        }

                                        PurchasesPartsDetailExt SubItem = new PurchasesPartsDetailExt
                                        {
                                            PartNumber = pn,
                                            Name = name,
                                            Description = description,
                                            Material = mat,
                                            Qty = qty,
                                            MSRP = msrp,
                                            Discount = disc,
                                            Active = Act
                                        };

                                        item.SubItemsExt.Add(SubItem);
                                    }
                                }
                            }

                            #region Thumbnail Image Code
                            string temp = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Temp\";

                            // An image is uploaded only when a file was picked in this session,
                            // since only then does the Tag hold a path to an existing local file.
                            if (ThumbnailFilenameTb.Text != string.Empty && ThumbnailFilenameTb.Text != "---" && ThumbnailFilenameTb.Tag != null && File.Exists(ThumbnailFilenameTb.Tag.ToString()))
                            {
                                #region Thumbnail Check and Copy Local file
                                string newThumbnailPath = "\\IMAGES\\PARTS\\THUMBNAIL\\";
                                FileInfo fiThumbnail;
                                bool thumbnailimageinsftpfolder = false;
                                fiThumbnail = new FileInfo(ThumbnailFilenameTb.Tag.ToString());

                                // The remote THUMBNAIL folder is checked first, and nothing is
                                // copied or uploaded when a file of that name is already there.
                                thumbnailimageinsftpfolder = GTPWEBSRV1.ExistsSFTPFile(creds, fiThumbnail.Name, newThumbnailPath);

                                if (!thumbnailimageinsftpfolder)
                                {
                                    // Empty files are skipped. Otherwise the picked file is copied
                                    // into the local THUMBNAIL folder and uploaded from there, so
                                    // the local copy and the remote copy share a name.
                                    if (File.Exists(fiThumbnail.FullName) && new FileInfo(fiThumbnail.FullName).Length > 0)
                                    {
                                        string orgThumbnailDirectory = PDU.Instance.GALREDOR_IMAGES_Path + @"PARTS\THUMBNAIL\";
                                        string orgThumbnailFilePath = orgThumbnailDirectory + fiThumbnail.Name;

                                        // An existing local file of that name is deleted and
                                        // replaced. A failure in that replacement only triggers
                                        // the optional beep, and the upload still runs.
                                        if (!File.Exists(orgThumbnailFilePath))
                                        {
                                            File.Copy(fiThumbnail.FullName, orgThumbnailFilePath);
                                        }
                                        else
                                        {
                                            try
                                            {
                                                File.Delete(orgThumbnailFilePath);
                                                File.Copy(fiThumbnail.FullName, orgThumbnailFilePath);
                                            }
                                            catch
                                            {
                                                if (PDU.Instance.DebugBeep)
                                                    Console.Beep();
                                            }
                                        }

                                        GTPWEBSRV1.SFTPUploadFile(creds, fiThumbnail.Name, orgThumbnailDirectory, newThumbnailPath);
                                    }
                                }
                                #endregion Thumbnail Check and Copy Local file
                            }
                            #endregion Thumbnail Image Code

                            #region FullImage Image Code
                            // The full image follows the same pick, check, copy and upload steps
                            // as the thumbnail, using the FULLIMAGE folders.
                            if (FullImageFilenameTb.Text != string.Empty && FullImageFilenameTb.Text != "---" && FullImageFilenameTb.Tag != null && File.Exists(FullImageFilenameTb.Tag.ToString()))
                            {
                                #region FullImage Check and Copy Local file
                                string newFullImagePath = "\\IMAGES\\PARTS\\FULLIMAGE\\";
                                FileInfo fiFullImage;
                                bool fullimageinsftpfolder = false;
                                fiFullImage = new FileInfo(FullImageFilenameTb.Tag.ToString());

                                fullimageinsftpfolder = GTPWEBSRV1.ExistsSFTPFile(creds, fiFullImage.Name, newFullImagePath);

                                if (!fullimageinsftpfolder)
                                {
                                    if (File.Exists(fiFullImage.FullName) && new FileInfo(fiFullImage.FullName).Length > 0)
                                    {
                                        string orgThumbnailDirectory = PDU.Instance.GALREDOR_IMAGES_Path + @"PARTS\FULLIMAGE\";
                                        string orgThumbnailFilePath = orgThumbnailDirectory + fiFullImage.Name;

                                        if (!File.Exists(orgThumbnailFilePath))
                                        {
                                            File.Copy(fiFullImage.FullName, orgThumbnailFilePath);
                                        }
                                        else
                                        {
                                            try
                                            {
                                                File.Delete(orgThumbnailFilePath);
                                                File.Copy(fiFullImage.FullName, orgThumbnailFilePath);
                                            }
                                            catch
                                            {
                                                if (PDU.Instance.DebugBeep)
                                                    Console.Beep();
                                            }
                                        }

                                        GTPWEBSRV1.SFTPUploadFile(creds, fiFullImage.Name, orgThumbnailDirectory, newFullImagePath);
                                    }
                                }
                                #endregion FullImage Check and Copy Local file
                            }
                            #endregion FullImage Image Code

                            // The old price is read before the dictionary entry is replaced, so a
                            // price change can be logged.
                            double origPrice = _MainWindow.PartsDictionary[partnumber].Price;

                            // The dictionary entry is replaced before the database update, and
                            // RefreshSearchResults reloads the dictionary afterwards.
                            _MainWindow.PartsDictionary[partnumber] = item;

                            GALMELIN_Quavivan.UpdatePart(PDU.Instance.PartsTableName, PDU.Instance.PartsSubTableName, item);

                            // A changed price is logged with its new value, for example "part|135"
                            // when 120 becomes 135. An unchanged price logs "part".
                            if (origPrice != item.Price)
                                GALMELIN_Quavivan.CreatePlayDesignerSQLLogEntry("UPDATE", item.PartNumber.Trim(), string.Format("part|{0}", item.Price), PDU.Instance.User_Name, PDU.Instance.PartsTableName);
                            else
                                GALMELIN_Quavivan.CreatePlayDesignerSQLLogEntry("UPDATE", item.PartNumber.Trim(), "part", PDU.Instance.User_Name, PDU.Instance.PartsTableName);

                            // The list is reloaded first, and then the editor is closed.
                            RefreshSearchResults(true, false);
                            CancelBtn_Click(null, null);
                        }
                    }
                }
                else
                {
                    // With no ID, the typed part number decides between creating a new part and
                    // overwriting an existing one.
                    string search = EditPartNumberTb.Text.Trim();

                    if (!_MainWindow.PartsDictionary.ContainsKey(search))
                    {
                        int leadtime = 28;

                        if (EditMSRPTb.Text.Trim() == string.Empty)
                        {
                            EditMSRPTb.Text = "99999";
                        }

                        #region Verify and Calculate LeadTime Section
                        double LeadTimeTest;
                        double.TryParse(EditLeadTimeTb.Text.Trim(), out LeadTimeTest);

                        if (EditLeadTimeTb.Text.Trim() == string.Empty || LeadTimeTest == 0)
                        {
                            EditLeadTimeTb.Text = "4";

                            leadtime = 28;
                        }
                        else if (LeadTimeTest == 0 && EditLeadTimeTb.Text.Trim() != string.Empty)
                        {
                            // Check QuaviVanSQL.LeadTimes first for this string-version of Leadtime:
                            LeadTimes LT = GALMELIN_Quavivan.GetLeadTimeByName("LeadTimes", EditLeadTimeTb.Text.Trim());

                            while (LT == null)
                            {
                                // Program FREEZES HERE when user has NO refresh data and tries to load this Window.
                                // "Wait, Pretty Please!"
                                Utilities.Utilities.ThreadDelay();
                                LT = GALMELIN_Quavivan.GetLeadTimeByName("LeadTimes", EditLeadTimeTb.Text.Trim());
                            }

                            if (LT != null)
                            {
                                int.TryParse(LT.LeadTime, out leadtime);   // Get the LeadTime from LeadTimes table
                                leadtime *= 7;                             // Convert to Days from weeks
                            }
                            else
                            {
                                int.TryParse(EditLeadTimeTb.Text.Trim(), out leadtime);
                                leadtime *= 7;                                          // Convert to Days from weeks
                            }
                        }
                        #endregion Verify and Calculate LeadTime Section

                        if (EditMaxQtyTb.Text.Trim() == string.Empty)
                        {
                            EditMaxQtyTb.Text = "0";
                        }

                        if (EditDiscountTb.Text.Trim() == string.Empty)
                        {
                            EditDiscountTb.Text = "0";
                        }

                        if (EditSurchargeTb.Text.Trim() == string.Empty)
                        {
                            EditSurchargeTb.Text = "0";
                        }

                        double surcharge;
                        double.TryParse(EditSurchargeTb.Text, out surcharge);

                        // The new part is built with the same defaults as in the update path but
                        // without an ID.
                        PartsTableExt item = new PartsTableExt
                        {
                            PartNumber = search,
                            TopLevelPN = ParentPartNumTb.Text.Trim(),
                            Name = EditDescriptionTb.Text.Trim(),
                            Description = EditDescriptionTb.Text.Trim(),
                            Price = Convert.ToDouble(EditMSRPTb.Text.Trim()),
                            LeadTimeDays = leadtime,
                            Weight = 0.00,
                            Discount = Convert.ToDouble(EditDiscountTb.Text.Trim()),
                            MaxQty = Convert.ToDouble(EditMaxQtyTb.Text.Trim()),
                            Qty = 1,
                            Material = EditMaterialTb.Text.Trim(),
                            Category = EditCategoryTb.Text.Trim(),
                            Manufacturer = EditManufacturerTb.Text.Trim(),
                            Selectable = "False",
                            Thumbnail = ThumbnailFilenameTb.Text.Trim(),
                            FullImage = FullImageFilenameTb.Text.Trim(),
                            LeadTime = EditLeadTimeTb.Text.Trim(),
                            Surcharge = surcharge,
                            Active = EditActiveCb.SelectedIndex == 0 ? "1" : "0"
                        };

                        // Sub-item rows are read the same way as in the update path, including the
                        // abort when a sub-item repeats the parent's part number.
                        foreach (object o in SubItemsStack.Children)
                        {
                            if (o is StackPanel)
                            {
                                StackPanel sp = o as StackPanel;

                                if (sp.Children.Count == 10)
                                {
                                    string pn = (sp.Children[1] as TextBox).Text.Trim();

                                    if (pn == item.PartNumber)
                                    {
                                        MessageBox.Show("Invalid Sub-Item PartNumber detected. You cannot have a subitem with the same part number as the parent part. Save aborted.", "Sub-Item Part Number Error", MessageBoxButton.OK, MessageBoxImage.Error);
                                        return;
                                    }

                                    string description = (sp.Children[2] as TextBox).Text.Trim();
                                    string name = description;
                                    string mat = (sp.Children[3] as TextBox).Text.Trim();
                                    int qty;
                                    int.TryParse((sp.Children[5] as TextBox).Text.Trim(), out qty);
                                    double msrp;
                                    double.TryParse((sp.Children[6] as TextBox).Text.Trim(), out msrp);
                                    double disc;
                                    double.TryParse((sp.Children[7] as TextBox).Text.Trim(), out disc);

                                    bool Act = true;

                                    if (!((sp.Children[8] as ComboBox).SelectedIndex == -1))
                                    {
                                        Act = (sp.Children[8] as ComboBox).SelectedIndex == 0 ? true : false;
                                    }

                                    PurchasesPartsDetailExt SubItem = new PurchasesPartsDetailExt
                                    {
                                        PartNumber = pn,
                                        Name = name,
                                        Description = description,
                                        Material = mat,
                                        Qty = qty,
                                        MSRP = msrp,
                                        Discount = disc,
                                        Active = Act
                                    };

                                    item.SubItemsExt.Add(SubItem);
                                }
                            }
                        }

                        #region Thumbnail Image Code
                        string temp = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Temp\";

                        if (ThumbnailFilenameTb.Text != string.Empty && ThumbnailFilenameTb.Text != "---" && ThumbnailFilenameTb.Tag != null && File.Exists(ThumbnailFilenameTb.Tag.ToString()))
                        {
                            #region Thumbnail Check and Copy Local file
                            string newThumbnailPath = "\\IMAGES\\PARTS\\THUMBNAIL\\";
                            FileInfo fiThumbnail;
                            bool thumbnailimageinsftpfolder = false;
                            fiThumbnail = new FileInfo(ThumbnailFilenameTb.Tag.ToString());

                            thumbnailimageinsftpfolder = GTPWEBSRV1.ExistsSFTPFile(creds, fiThumbnail.Name, temp);

                            if (!thumbnailimageinsftpfolder)
                            {
                                if (File.Exists(fiThumbnail.FullName) && new FileInfo(fiThumbnail.FullName).Length > 0)
                                {
                                    string orgThumbnailDirectory = PDU.Instance.GALREDOR_IMAGES_Path + @"PARTS\THUMBNAIL\";
                                    string orgThumbnailFilePath = orgThumbnailDirectory + fiThumbnail.Name;

                                    // In this path an existing local image of the same name is
                                    // kept rather than replaced, and the picked file is still
                                    // uploaded.
                                    if (!File.Exists(orgThumbnailFilePath))
                                    {
                                        File.Copy(fiThumbnail.FullName, orgThumbnailFilePath);
                                    }

                                    GTPWEBSRV1.SFTPUploadFile(creds, fiThumbnail.Name, orgThumbnailDirectory, newThumbnailPath);
                                }
                            }
                            #endregion Thumbnail Check and Copy Local file
                        }
                        #endregion Thumbnail Image Code

                        #region FullImage Image Code
                        if (FullImageFilenameTb.Text != string.Empty && FullImageFilenameTb.Text != "---" && FullImageFilenameTb.Tag != null && File.Exists(FullImageFilenameTb.Tag.ToString()))
                        {
                            #region FullImage Check and Copy Local file
                            string newFullImagePath = "\\IMAGES\\PARTS\\FULLIMAGE\\";
                            FileInfo fiFullImage;
                            bool fullimageinsftpfolder = false;
                            fiFullImage = new FileInfo(FullImageFilenameTb.Tag.ToString());

                            fullimageinsftpfolder = GTPWEBSRV1.ExistsSFTPFile(creds, fiFullImage.Name, temp);

                            if (!fullimageinsftpfolder)
                            {
                                if (File.Exists(fiFullImage.FullName) && new FileInfo(fiFullImage.FullName).Length > 0)
                                {
                                    string orgThumbnailDirectory = PDU.Instance.GALREDOR_IMAGES_Path + @"PARTS\FULLIMAGE\";
                                    string orgThumbnailFilePath = orgThumbnailDirectory + fiFullImage.Name;

                                    if (!File.Exists(orgThumbnailFilePath))
                                    {
                                        File.Copy(fiFullImage.FullName, orgThumbnailFilePath);
                                    }

                                    GTPWEBSRV1.SFTPUploadFile(creds, fiFullImage.Name, orgThumbnailDirectory, newFullImagePath);
                                }
                            }
                            #endregion FullImage Check and Copy Local file
                        }
                        #endregion FullImage Image Code

                        // The dictionary is keyed by the typed part number. The ContainsKey test
                        // above ensures that Add does not find a duplicate key.
                        _MainWindow.PartsDictionary.Add(search, item);
                        GALMELIN_Quavivan.CreatePart("Parts", item);

                        RefreshSearchResults(true, false);
                        CancelBtn_Click(null, null);
                    }
                    else
                    {
                        // The typed part number already exists in the dictionary, so saving asks
                        // before replacing that part.
                        string message = string.Format("There is already a part with the part number {0} in the database.\nOverwrite the existng part?", search);
                        MessageBoxResult confirm = MessageBox.Show(message, "Overwrite Part", MessageBoxButton.YesNo, MessageBoxImage.Question);

                        if (confirm == MessageBoxResult.Yes)
                        {
                            // This path fills only a blank lead time and a blank surcharge with
                            // defaults; MSRP, discount and max quantity are converted as typed.
                            int leadtime = 28;

                            #region Verify and Calculate LeadTime Section
                            double LeadTimeTest;
                            double.TryParse(EditLeadTimeTb.Text.Trim(), out LeadTimeTest);

                            if (EditLeadTimeTb.Text.Trim() == string.Empty || LeadTimeTest == 0)
                            {
                                EditLeadTimeTb.Text = "4";

                                leadtime = 28;
                            }
                            else if (LeadTimeTest == 0 && EditLeadTimeTb.Text.Trim() != string.Empty)
                            {
                                // Check QuaviVanSQL.LeadTimes first for this string-version of Leadtime:
                                LeadTimes LT = GALMELIN_Quavivan.GetLeadTimeByName("LeadTimes", EditLeadTimeTb.Text.Trim());

                                while (LT == null)
                                {
                                    // Program FREEZES HERE when user has NO refresh data and tries to load this Window.
                                    // "Wait, Pretty Please!"
                                    Utilities.Utilities.ThreadDelay();
                                    LT = GALMELIN_Quavivan.GetLeadTimeByName("LeadTimes", EditLeadTimeTb.Text.Trim());
                                }

                                if (LT != null)
                                {
                                    int.TryParse(LT.LeadTime, out leadtime);   // Get the LeadTime from LeadTimes table
                                    leadtime *= 7;                             // Convert to Days from weeks
                                }
                                else
                                {
                                    int.TryParse(EditLeadTimeTb.Text.Trim(), out leadtime);
                                    leadtime *= 7;                                          // Convert to Days from weeks
                                }
                            }
                            #endregion Verify and Calculate LeadTime Section

                            if (EditSurchargeTb.Text.Trim() == string.Empty)
                            {
                                EditSurchargeTb.Text = "0";
                            }

                            double surcharge;
                            double.TryParse(EditSurchargeTb.Text, out surcharge);

                            PartsTableExt item = new PartsTableExt
                            {
                                PartNumber = search,
                                TopLevelPN = ParentPartNumTb.Text.Trim(),
                                Name = EditDescriptionTb.Text.Trim(),
                                Description = EditDescriptionTb.Text.Trim(),
                                Price = Convert.ToDouble(EditMSRPTb.Text.Trim()),
                                LeadTimeDays = leadtime,
                                Weight = 0.00,
                                Discount = Convert.ToDouble(EditDiscountTb.Text.Trim()),
                                MaxQty = Convert.ToDouble(EditMaxQtyTb.Text.Trim()),
                                Qty = 1,
                                Material = EditMaterialTb.Text.Trim(),
                                Category = EditCategoryTb.Text.Trim(),
                                Manufacturer = EditManufacturerTb.Text.Trim(),
                                Selectable = "False",
                                Thumbnail = ThumbnailFilenameTb.Text.Trim(),
                                FullImage = FullImageFilenameTb.Text.Trim(),
                                LeadTime = EditLeadTimeTb.Text.Trim(),
                                Surcharge = surcharge,
                                Active = EditActiveCb.SelectedIndex == 0 ? "1" : "0"
                            };

                            // Sub-item rows are read as in the other paths, but without the parent
                            // part-number check.
                            foreach (object o in SubItemsStack.Children)
                            {
                                if (o is StackPanel)
                                {
                                    StackPanel sp = o as StackPanel;

                                    if (sp.Children.Count == 10)
                                    {
                                        string pn = (sp.Children[1] as TextBox).Text.Trim();
                                        string description = (sp.Children[2] as TextBox).Text.Trim();
                                        string name = description;
                                        string mat = (sp.Children[3] as TextBox).Text.Trim();
                                        int qty;
                                        int.TryParse((sp.Children[5] as TextBox).Text.Trim(), out qty);
                                        double msrp;
                                        double.TryParse((sp.Children[6] as TextBox).Text.Trim(), out msrp);
                                        double disc;
                                        double.TryParse((sp.Children[7] as TextBox).Text.Trim(), out disc);

                                        bool Act = true;

                                        if (!((sp.Children[8] as ComboBox).SelectedIndex == -1))
                                        {
                                            Act = (sp.Children[8] as ComboBox).SelectedIndex == 0 ? true : false;
                                        }

                                        PurchasesPartsDetailExt SubItem = new PurchasesPartsDetailExt
                                        {
                                            PartNumber = pn,
                                            Name = name,
                                            Description = description,
                                            Material = mat,
                                            Qty = qty,
                                            MSRP = msrp,
                                            Discount = disc,
                                            Active = Act
                                        };

                                        item.SubItemsExt.Add(SubItem);
                                    }
                                }
                            }

                            // The replacement is saved by deleting and then recreating the part
                            // under the same number.
                            _MainWindow.PartsDictionary[search] = item;
                            GALMELIN_Quavivan.DeletePart("Parts", item);
                            GALMELIN_Quavivan.CreatePart("Parts", item);

                            RefreshSearchResults(true, false);
                            CancelBtn_Click(null, null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies a tab-separated table of parts to the clipboard. It reloads from the database
        /// first, applies only the category selection and the current sort key, and writes each
        /// part's sub-items on the lines below it.
        /// </summary>
        private void ExportBtn_Click(object sender, RoutedEventArgs e)
        {
            string cpy;
            // The header row names 17 columns, in the same order as the values written for each
            // part.
            cpy = string.Format("ID\tPart Number\tTop-Lvl PN\tName\tDescription\tMaterial\tCategory\tManufacturer\tLeadtime\tMax. Qty\tMSRP\tDiscount\tSurcahrge\tSubItems\tThumbnail Image\tFull Image\tActive\n");

            #region show me the database!
            // A fresh load makes the export reflect the database and replaces the dictionary the
            // list uses.
            _MainWindow.PartsDictionary = GALMELIN_Quavivan.GetPartsFromDatabase(_ShowInactive, PDU.Instance.PartsTableName);

            while (_MainWindow.PartsDictionary == null)
            {
                // Program FREEZES HERE when user has NO refresh data and tries to load this Window.
                // "Wait, Pretty Please!"
                Utilities.Utilities.ThreadDelay();
                _MainWindow.PartsDictionary = GALMELIN_Quavivan.GetPartsFromDatabase(_ShowInactive, PDU.Instance.PartsTableName);
            }
            #endregion

            List<PartsTableExt> itemsFiltered = new List<PartsTableExt>();

            // Only the category combo filters the export; the manufacturer combo and the search
            // boxes are not applied.
            if (_SelectedCategory != "All")
            {
                var filteredQuery = _MainWindow.PartsDictionary.Values.Where(item => item.Category.ToUpper() == _SelectedCategory.ToUpper()).
                            OrderBy(item =>
                            _ActiveSearch == "PartNumber" ? item.PartNumber
                            : _ActiveSearch == "Description" ? item.Description
                            : _ActiveSearch == "Category" ? item.Category
                            : null).ThenBy(item => item.PartNumber);

                itemsFiltered = filteredQuery.ToList();
            }
            else
            {
                var filteredQuery = _MainWindow.PartsDictionary.Values.
                        OrderBy(item =>
                        _ActiveSearch == "PartNumber" ? item.PartNumber
                        : _ActiveSearch == "Description" ? item.Description
                        : _ActiveSearch == "Category" ? item.Category
                        : null).ThenBy(item => item.PartNumber);

                itemsFiltered = filteredQuery.ToList();
            }

            // One line per part, with the sub-item count in the SubItems column.
            foreach (PartsTableExt item in itemsFiltered)
            {
                cpy += string.Format("{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}\t{8}\t{9}\t{10}\t{11}\t{12}\t{13}\t{14}\t{15}\t{16}\n",
                                                  item.ID,
                                                            item.PartNumber,
                                                                  item.TopLevelPN,
                                                                            item.Name,
                                                                                     item.Description,
                                                                                                item.Material,
                                                                                                          item.Category,
                                                                                                                    item.Manufacturer,
                                                                                                                                 item.LeadTime,
                                                                                                                                           item.MaxQty,
                                                                                                                                                     item.Price,
                                                                                                                                                                  item.Discount,
                                                                                                                                                                            item.Surcharge,
                                                                                                                                                                                       item.SubItemsExt.Count(),
                                                                                                                                                                                                              item.Thumbnail,
                                                                                                                                                                                                                           item.FullImage,
                                                                                                                                                                                                                                     item.Active);

                if (item.SubItemsExt.Count() > 0)
                {
                    foreach (PurchasesPartsDetailExt subItem in item.SubItemsExt)
                    {
                        // Sub-item lines show their ID in brackets so they stand apart from part
                        // lines. Active is written as "1" when its text reads "true" in any case,
                        // and "0" otherwise.
                        cpy += string.Format("{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}\t{8}\t{9}\t{10}\t{11}\t{12}\t{13}\t{14}\n", string.Format("[{0}]", subItem.ID), subItem.PartNumber, subItem.Name, subItem.Description, subItem.Material, "", "", "", subItem.MSRP, subItem.Discount, "", "", "", "", subItem.Active.ToString().ToUpper() == "TRUE" ? "1" : "0");
                    }
                }
            }

            // The text is placed on the clipboard and a spoken message announces it.
            Clipboard.SetData(DataFormats.Text, cpy);
            Speech.Say("Parts List Exported to clipboard", 2);
        }
        #endregion Functions
    }
}
