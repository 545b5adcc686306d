/*
 * Lets users browse, filter, page through, edit, add, copy, delete and export purchasing parts
 * held in the main window's PurchasingPartsDictionary and stored through GALMELIN_Operations.
 * Database loads retry until they return a non-null dictionary. Each list render goes through
 * PopulatePartsList, which filters by category and manufacturer, sorts by the active header, pages
 * the result and draws rows tagged with their part. Hovering a row previews it in the edit fields;
 * clicking it, or AddNewBtn, sets _AddItemMode and locks the list until SubmitBtn_Click or
 * CancelBtn_Click. Submit rebuilds the part from the edit boxes and reads sub-item rows by child
 * index, so CreateSubItem's layout and those indices must change together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using PlayDesignerData;
using PlayDesignerData.COLOR;
using GraphicsHelper;
using PurchaseManager.Utilities;
using PurchaseManager.DataStructures;
using System.Windows.Threading;

namespace PurchaseManager.UI.Forms
{
    /// <summary>
    /// Interaction logic for ManagePurchasingParts.xaml
    /// </summary>
    public partial class ManagePurchasingParts : Window
    {
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Set once in the constructor. Gates the add, delete, copy and query buttons, and decides
        /// whether the command buttons and edit stack stay usable in edit mode.
        /// </summary>
        private bool _AdministratorRights = false;
        /// <summary>
        /// Static, so every instance of this window shares one WinForms timer. DelayTimer_Write
        /// starts it, and DelayTimer_Tick stops it and clears the status text.
        /// </summary>
        private static System.Windows.Forms.Timer DelayTimer = new System.Windows.Forms.Timer();
        /// <summary>
        /// Owner window: it supplies SupportPath, the shared parts dictionary, user permissions and
        /// user information, and this window minimizes and restores it.
        /// </summary>
        private MainWindow _MainWindow;
        /// <summary>
        /// Placeholder whose Name "N/A" is what the hover handlers test before previewing a row in
        /// the edit fields.
        /// </summary>
        private PartsTableExt _ActiveItem = new PartsTableExt() { Name = "N/A" };
        /// <summary>
        /// Part taken by CopyBtn_Click and written into the edit fields by PasteBtn_Click; until a
        /// copy happens it is a freshly constructed default object.
        /// </summary>
        private PartsTableExt _ClipboardItem = new PartsTableExt();
        /// <summary>
        /// True while the edit panel is in use, for both adding and editing. While it is set, hover
        /// previews, row clicks and row deletes are ignored. CancelBtn_Click clears it.
        /// </summary>
        private bool _AddItemMode = false;
        /// <summary>
        /// One-based; PopulatePartsList skips (_PageNumber - 1) * _PageSize records before taking a
        /// page.
        /// </summary>
        private int _PageNumber = 1;    // Start on page one
        private int _PageSize = 24;     // How many orders per page?
        /// <summary>
        /// Number of parts left after the category and manufacturer filters in the last
        /// PopulatePartsList call. The pager handlers derive the last page number from it.
        /// </summary>
        private int _RecordCount = 0;
        /// <summary>
        /// Tag of the header button that sets the sort order. PopulatePartsList sorts by it when it
        /// is PartNumber, Description or Category, and otherwise by part number alone.
        /// </summary>
        private string _ActiveSearch = "Category";
        /// <summary>
        /// Passed to every database load; ToggleInactiveBtn_Click flips it and reloads.
        /// </summary>
        private bool _ShowInactive = false;
        /// <summary>
        /// When true, the main window is minimized once this window has rendered, provided the user
        /// has some ManagePurchaseParts permission.
        /// </summary>
        private bool _AffectMain = false;
        /// <summary>
        /// "All" means no category filter. Any other value is the text of the chosen combo item,
        /// matched against each part's category with case ignored.
        /// </summary>
        private string _SelectedCategory = "All";
        /// <summary>
        /// "All" means no manufacturer filter. Any other value is matched exactly, case included,
        /// against each part's manufacturer.
        /// </summary>
        private string _SelectedManufacturer = "All";

        /// <summary>
        /// The color list is read before the first parts load. The parts load blocks construction,
        /// calling ThreadDelay between tries, until the database returns a non-null dictionary. The
        /// filter combos are filled from that dictionary before the first render, so
        /// PopulatePartsList starts from the "All" defaults.
        /// </summary>
        public ManagePurchasingParts(MainWindow mw, bool AdministratorRights, bool AffectMain)
        {
            this.InitializeComponent();

            _MainWindow = mw;
            _AffectMain = AffectMain;
            _AdministratorRights = AdministratorRights;

            // Without administrator rights the add button stays visible but is dimmed and ignores
            // clicks.
            if (!_AdministratorRights)
            {
                AddNewBtn.IsHitTestVisible = false;
                AddNewBtn.Opacity = 0.3;
            }

            // Hidden here; shown only when a row is clicked or AddNewBtn is used, and hidden again
            // by CancelBtn_Click.
            CommandButtonsStack.Visibility = Visibility.Hidden;

            string filepath = _MainWindow.SupportPath + "ColorData.xml";
            ColorManager.Instance.ReadListFromXML(filepath, false);

            // The loop has no upper bound: the window does not finish constructing until the
            // database returns a dictionary.
            _MainWindow.PurchasingPartsDictionary = GALMELIN_Operations.GetPurchasingPartsFromDatabase("PurchasingParts", _ShowInactive);
            while (_MainWindow.PurchasingPartsDictionary == null)
            {
                Utilities.Utilities.ThreadDelay();
                _MainWindow.PurchasingPartsDictionary = GALMELIN_Operations.GetPurchasingPartsFromDatabase("PurchasingParts", _ShowInactive);
            }

            // Both combos start with "All" at index 0, matching the initial _SelectedCategory and
            // _SelectedManufacturer.
            PopulateCategoryCb();
            PopulateManufacturerCb();

            UpdateHeaders();
            // The text-search boxes are empty at this point, so FilteredItems returns every loaded
            // part.
            SearchFunction(true);
        }

        /// <summary>
        /// The selection handlers are attached only now, after the constructor has filled the
        /// combos, so filling them never triggers a re-render. Pressing Enter in either search box
        /// runs the same text search as the search button.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            LinesCb.SelectionChanged += LinesCb_SelectionChanged;
            CategoryCb.SelectionChanged += CategoryCb_SelectionChanged;
            ManufacturerCb.SelectionChanged += ManufacturerCb_SelectionChanged;

            // The main window is minimized only when this window was opened to affect it and the
            // user has some ManagePurchaseParts permission. Window_Closed restores it on the
            // permission test alone.
            if (_AffectMain && this._MainWindow.UserPermissions.ManagePurchaseParts != (int)PermissionLevel.None) _MainWindow.WindowState = WindowState.Minimized;

            PartNumberTb.KeyDown += SearchTb_KeyDown;
            DescripitionSearchTb.KeyDown += SearchTb_KeyDown;
        }

        private void SearchTb_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                SearchFunction(false);
            }
        }

        /// <summary>
        /// Reads the chosen item's text into the filter and redraws the current page from the whole
        /// dictionary, so the text-box filters are not reapplied here. A selection index of -1
        /// would make the Items lookup throw, which is why ResetSearch detaches this handler while
        /// it refills the combo.
        /// </summary>
        private void CategoryCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _SelectedCategory = ((ComboBoxItem)CategoryCb.Items[CategoryCb.SelectedIndex]).Content.ToString();
            PopulatePartsList(_MainWindow.PurchasingPartsDictionary.Values.ToList(), _ActiveSearch, _PageNumber);
        }

        /// <summary>
        /// Mirrors the category handler; the current page number is kept, not reset to one.
        /// </summary>
        private void ManufacturerCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _SelectedManufacturer = ((ComboBoxItem)ManufacturerCb.Items[ManufacturerCb.SelectedIndex]).Content.ToString();
            PopulatePartsList(_MainWindow.PurchasingPartsDictionary.Values.ToList(), _ActiveSearch, _PageNumber);
        }

        /// <summary>
        /// Acts only when the last render found records. Choosing an item whose text is 50 sets 50
        /// rows per page and returns to page 1. Text that does not parse leaves n at 0, and that
        /// becomes the page size. With no records the selection is forced back to index 0. That
        /// second change lands in the else branch again without looping, because the index no
        /// longer changes.
        /// </summary>
        private void LinesCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ComboBox && _RecordCount > 0)
            {
                ComboBox comboBox = sender as ComboBox;
                string comboBoxItem = ((ComboBoxItem)comboBox.Items[comboBox.SelectedIndex]).Content.ToString();
                int n = 0;
                Int32.TryParse(comboBoxItem, out n);
                _PageSize = n;                              // Number of entries to display per page
                _PageNumber = 1;
                PopulatePartsList(_MainWindow.PurchasingPartsDictionary.Values.ToList(), _ActiveSearch, _PageNumber);
            }
            else
                LinesCb.SelectedIndex = 0;
        }
        /// <summary>
        /// Restores the main window whenever the user has any ManagePurchaseParts permission,
        /// whether or not this window minimized it.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            if (_MainWindow.UserPermissions.ManagePurchaseParts != (int)PermissionLevel.None) _MainWindow.WindowState = WindowState.Normal;
        }

        /// <summary>
        /// Builds a display-only cell for a result row. It copies width, margin and horizontal
        /// alignment from the matching header button so the columns line up. It is read-only and
        /// ignores hit testing so mouse events reach the row StackPanel, and its Tag names the
        /// column.
        /// </summary>
        private void CreateTextBoxInStackPanel(string text, string tagText, Brush foreground, Button button, StackPanel destinationStack)
        {
            TextBox tb = new TextBox()
            {
                Text = text,
                Width = button.Width,
                FontWeight = FontWeights.Normal,
                FontSize = 11,
                IsReadOnly = true,
                Margin = button.Margin,
                BorderThickness = new Thickness(0),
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
        /// Editable variant used for sub-item rows. The caller picks background, read-only state
        /// and visibility, and gets the box back so a button can point at it. Font size is left at
        /// the default here.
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
                BorderThickness = new Thickness(0),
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
        /// Builds one sub-item row whose Tag is the sub-item. The child order is fixed: ID, part
        /// number, description and material text boxes at 0 to 3, the material check button at 4,
        /// quantity at 5, the Active combo at 6 and, for administrators only, the delete button at
        /// 7. SubmitBtn_Click reads children by these indices.
        /// </summary>
        private StackPanel CreateSubItem(PurchasesPartsDetailExt subitem)
        {
            StackPanel stackPanel = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
                Background = Brushes.Transparent,
                Margin = new Thickness(0, 0, 0, 3),
                VerticalAlignment = VerticalAlignment.Top,
                Tag = subitem
            };
            // ID
            if (subitem.ID != String.Empty)
                CreateTextBoxInStackPanel(subitem.ID, "ID", Brushes.White, Brushes.Black, false, IDBtn, stackPanel, Visibility.Visible);
            else
                CreateTextBoxInStackPanel("---", "ID", Brushes.Transparent, Brushes.Black, true, IDBtn, stackPanel, Visibility.Visible);
            // PartNumber
            CreateTextBoxInStackPanel(subitem.PartNumber, "PartNumber", Brushes.White, Brushes.Black, false, PartNumberBtn, stackPanel, Visibility.Visible);
            // Description
            CreateTextBoxInStackPanel(subitem.Description, "Description", Brushes.White, Brushes.Black, false, DescriptionBtn, stackPanel, Visibility.Visible);
            // Material
            TextBox mTb = CreateTextBoxInStackPanel(subitem.Material, "Material", Brushes.White, Brushes.Black, false, MaterialBtn, stackPanel, Visibility.Visible);
            // Material check
            Button materialBtn = new Button()
            {
                Content = "\uE73E",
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
                Tag = mTb
            };
            // The button's Tag is the material box created just above, which is how
            // ChkMaterialBtn_Click finds the text to check.
            materialBtn.Click += ChkMaterialBtn_Click;
            stackPanel.Children.Add(materialBtn);
            // Qty
            CreateTextBoxInStackPanel(subitem.Qty.ToString(), "Qty", Brushes.White, Brushes.Black, false, QtyBtn, stackPanel, Visibility.Visible);
            // Active
            ComboBox subItemEditActiveCb = new ComboBox()
            {
                Name = "EditSubActiveCb",
                Width = 50,
                Margin = new Thickness(3, 0, 0, 0),
                Height = 26,
                Padding = new Thickness(3),
                Opacity = 1.0,
                Foreground = Brushes.Black,
                FontWeight = FontWeights.Normal,
                FontFamily = new FontFamily("Arial"),
                FontSize = 11,
                BorderThickness = new Thickness(0),
                Background = Brushes.WhiteSmoke,
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Right
            };
            // Yes is index 0 and No is index 1; SubmitBtn_Click maps index 0 to active.
            subItemEditActiveCb.Items.Add(new ComboBoxItem() { Content = "Yes" });
            subItemEditActiveCb.Items.Add(new ComboBoxItem() { Content = "No" });
            if (subitem.Active == true)
                subItemEditActiveCb.SelectedIndex = 0;
            else
                subItemEditActiveCb.SelectedIndex = 1;

            stackPanel.Children.Add(subItemEditActiveCb);

            // Rows built for non-administrators have seven children, which the submit loops skip.
            // Non-administrators cannot submit in any case, since SubmitBtn is disabled for them
            // in edit mode.
            if (_AdministratorRights)
            {
                Button deleteBtn = new Button()
                {
                    Content = "\uE106",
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
                // Removing a row only changes the screen. The sub-item leaves the saved part when
                // the part is next submitted, because submit rebuilds the sub-item list it sends
                // from the remaining rows.
                deleteBtn.Click += DeleteSubItemBtn_Click;
                stackPanel.Children.Add(deleteBtn);
            }

            return stackPanel;
        }

        /// <summary>
        /// Colors the linked material box black when ColorManager finds an item for the trimmed
        /// text's prefix and also a color dictionary for that item's material. It colors the box
        /// red when either lookup fails.
        /// </summary>
        private void ChkMaterialBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button && (sender as Button).Tag != null && (sender as Button).Tag is TextBox)
            {
                TextBox tb = (sender as Button).Tag as TextBox;
                string matl = tb.Text.Trim();
                ColorableItem colorableItem = ColorManager.Instance.GetColorableItemByPrefix(matl);
                Dictionary<string, MaterialColor> matlStockColors = colorableItem != null ? ColorManager.Instance.GetColorDictionaryForMaterial(colorableItem.Material) : null;
                if (colorableItem != null && matlStockColors != null)
                {
                    // You get here because you know this is an authorized material
                    tb.Foreground = Brushes.Black;
                }
                else
                    tb.Foreground = Brushes.Red;
            }
        }

        /// <summary>
        /// Bolds the header whose Tag equals _ActiveSearch exactly, case included, and tolerates
        /// buttons with no Tag.
        /// </summary>
        private void UpdateHeaderButtons()
        {
            List<Button> buttons = new List<Button>() { NumberBtn, PartNumberBtn, DescriptionBtn, CategoryBtn };
            foreach (Button btn in buttons)
            {
                if(btn.Tag != null && btn.Tag.ToString() == _ActiveSearch)
                    btn.FontWeight = FontWeights.Bold;
                else
                    btn.FontWeight = FontWeights.Normal;
            }
        }

        /// <summary>
        /// Collects distinct categories in the order the dictionary yields them, after an "All"
        /// entry at index 0. Clearing the combo drops its selection, so callers detach
        /// CategoryCb_SelectionChanged first whenever that handler is attached.
        /// </summary>
        private void PopulateCategoryCb()
        {
            CategoryCb.Items.Clear();
            List<string> categorys = new List<string>();

            foreach (PartsTableExt item in _MainWindow.PurchasingPartsDictionary.Values)
            {
                if (!categorys.Contains(item.Category))
                    categorys.Add(item.Category);
            }
            CategoryCb.Items.Add(new ComboBoxItem() { Content = "All" });
            foreach (string category in categorys)
            {
                ComboBoxItem cbItem = new ComboBoxItem() { Content = category };
                CategoryCb.Items.Add(cbItem);
            }
        }

        /// <summary>
        /// Same as PopulateCategoryCb, but for manufacturers. Duplicates are found with
        /// List.Contains, so values that differ only in case become separate entries.
        /// </summary>
        private void PopulateManufacturerCb()
        {
            ManufacturerCb.Items.Clear();
            List<string> manufacturers = new List<string>();

            foreach (PartsTableExt item in _MainWindow.PurchasingPartsDictionary.Values)
            {
                if (!manufacturers.Contains(item.Manufacturer))
                    manufacturers.Add(item.Manufacturer);
            }
            ManufacturerCb.Items.Add(new ComboBoxItem() { Content = "All" });
            foreach (string manufacturer in manufacturers)
            {
                ComboBoxItem cbItem = new ComboBoxItem() { Content = manufacturer };
                ManufacturerCb.Items.Add(cbItem);
            }
        }

        /// <summary>
        /// Renders one page: sort the whole input, narrow it by the category and manufacturer
        /// filters, store the filtered count in _RecordCount, then take the requested page and draw
        /// one row per part. OrderBy is a header Tag. When it is none of PartNumber, Description or
        /// Category, the primary key is null for every part, so the order falls through to ThenBy
        /// on part number.
        /// </summary>
        private void PopulatePartsList(List<PartsTableExt> PartsList, string OrderBy, int pageNumber)
        {
            List<PartsTableExt> sortedList = new List<PartsTableExt>();

            // Rows are rebuilt from scratch on each call, which also drops any highlight left by
            // hovering.
            PartsLineItemsStack.Children.Clear();
            UpdateHeaderButtons();

            // Default used when both filters are All; the three branches below replace it.
            var results = PartsList.OrderBy(item => OrderBy == "PartNumber" ? item.PartNumber : OrderBy == "Description" ? item.Description : OrderBy == "Category" ? item.Category : null).ThenBy(item => item.PartNumber);
            sortedList = results.ToList();
            if (_SelectedCategory != "All" && _SelectedManufacturer == "All")
            {
                // Category only, compared in upper case on both sides.
                results = PartsList.Where(item => item.Category.ToUpper() == _SelectedCategory.ToUpper()).OrderBy(item => OrderBy == "PartNumber" ? item.PartNumber : OrderBy == "Description" ? item.Description : OrderBy == "Category" ? item.Category : null).ThenBy(item => item.PartNumber);
                sortedList = results.ToList();
            }
            else if (_SelectedCategory != "All" && _SelectedManufacturer != "All")
            {
                // Both filters: category ignores case, while the manufacturer match keeps case.
                results = PartsList.Where(item => item.Category.ToUpper() == _SelectedCategory.ToUpper() && item.Manufacturer == _SelectedManufacturer).OrderBy(item => OrderBy == "PartNumber" ? item.PartNumber : OrderBy == "Description" ? item.Description : OrderBy == "Category" ? item.Category : null).ThenBy(item => item.PartNumber);
                sortedList = results.ToList();
            }
            else if (_SelectedCategory == "All" && _SelectedManufacturer != "All")
            {
                results = PartsList.Where(item => item.Manufacturer == _SelectedManufacturer).OrderBy(item => OrderBy == "PartNumber" ? item.PartNumber : OrderBy == "Description" ? item.Description : OrderBy == "Category" ? item.Category : null).ThenBy(item => item.PartNumber);
                sortedList = results.ToList();
            }

            _RecordCount = sortedList.Count();

            // With _PageSize 24 and pageNumber 3 this skips 48 and takes 24, so rows 49 to 72 of
            // the filtered list are shown, or fewer on the last page. A page past the end yields
            // no rows.
            IEnumerable<PartsTableExt> query = sortedList.Skip((pageNumber - 1) * _PageSize).Take(_PageSize);
            List<PartsTableExt> dataSlice = query.ToList();

            // Counts the rows drawn on this page. The first column shows ppCount + 1, so numbering
            // restarts at 1 on every page.
            double ppCount = 0;

            // Dispatcher.Invoke returns only after the delegate has run, so ppCount is final when
            // the count text is written below.
            Dispatcher.Invoke(() =>
            {
                foreach (PartsTableExt item in dataSlice)
                {
                    // The part in Tag is what the hover, click and button handlers read back.
                    StackPanel lineItem = new StackPanel()
                    {
                        Orientation = Orientation.Horizontal,
                        Background = Brushes.White,
                        Margin = new Thickness(0, 0, 0, 3),
                        VerticalAlignment = VerticalAlignment.Top,
                        Height = 22,
                        Tag = item
                    };

                    Brush foreground = Brushes.Black;
                    // Inactive parts, whose Active text is "0", are drawn in red, except for the
                    // part number column, which always stays black.
                    if (item.Active == "0")
                        foreground = Brushes.Red;

                    CreateTextBoxInStackPanel((ppCount + 1).ToString(), "Number", foreground, NumberBtn, lineItem);

                    CreateTextBoxInStackPanel(item.ID, "ID", foreground, IDBtn, lineItem);

                    Brush btnForeground = Brushes.Black;
                    CreateTextBoxInStackPanel(item.PartNumber, "PartNumber", btnForeground, PartNumberBtn, lineItem);

                    CreateTextBoxInStackPanel(item.Description, "Description", foreground, DescriptionBtn, lineItem);

                    CreateTextBoxInStackPanel(item.Category, "Category", foreground, CategoryBtn, lineItem);

                    CreateTextBoxInStackPanel(item.Manufacturer, "Manufacturer", foreground, ManufacturerBtn, lineItem);

                    // Shows how many sub-items the part carries, not their details; the details
                    // appear only when the row is clicked.
                    CreateTextBoxInStackPanel(item.SubItemsExt.Count().ToString(), "SubItems", foreground, SubItemsBtn, lineItem);

                    CreateTextBoxInStackPanel(item.Active, "Active", foreground, ActiveBtn, lineItem);

                    // Delete, copy and purchase-query buttons are added only for administrators,
                    // and each is tagged with the part.
                    if (_AdministratorRights)
                    {
                        Button deleteBtn = new Button()
                        {
                            Content = "\uE106",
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
                        deleteBtn.Click += DeleteBtn_Click;
                        deleteBtn.FontWeight = FontWeights.Bold;
                        deleteBtn.Foreground = Converter.GetBrushFromHexString("#FF0080C0");
                        lineItem.Children.Add(deleteBtn);
                    }
                    if (_AdministratorRights)
                    {
                        Button copyBtn = new Button()
                        {
                            Content = "\uE16F",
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
                        copyBtn.Click += CopyBtn_Click;
                        lineItem.Children.Add(copyBtn);
                    }
                    if (_AdministratorRights)
                    {
                        Button queryBtn = new Button()
                        {
                            Content = "\uE11A",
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
                            ToolTip = $"Find all Purchases with the PN# {item.PartNumber}",
                            Tag = item
                        };
                        queryBtn.Click += QueryBtn_Click;
                        lineItem.Children.Add(queryBtn);
                    }

                    // Hovering previews the part in the edit fields, and a mouse press opens it
                    // for editing. Both handlers do nothing while _AddItemMode is set.
                    lineItem.MouseEnter += LineItemStack_MouseEnter;
                    lineItem.MouseLeave += LineItemStack_MouseLeave;
                    lineItem.MouseDown += LineItemStack_MouseDown;

                    PartsLineItemsStack.Children.Add(lineItem);
                    ppCount++;
                }
            }, DispatcherPriority.ContextIdle);

            // Shows the rows on this page, then the filtered total in brackets, for example 24
            // [50].
            PP_CountTb.Text = $"{ppCount.ToString()} [{_RecordCount}]";
        }

        /// <summary>
        /// Asks the database for purchases with this part number and lists each one as its purchase
        /// ID and project name, one per line. Below five entries the dialog height is 26 per entry
        /// plus 50, so 3 purchases give 128; from five entries on it is 300. An empty result only
        /// beeps, and only when PDU.Instance.DebugBeep is set.
        /// </summary>
        private void QueryBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button && (sender as Button).Tag != null && (sender as Button).Tag is PartsTableExt)
            {
                PartsTableExt item = (sender as Button).Tag as PartsTableExt;
                Dictionary<string, PurchasesExt> purchases = GALMELIN_Operations.GetPurchasesByPartNumber("Purchases", item.PartNumber);
                if (purchases.Count > 0)
                {
                    string msg = string.Empty;
                    int i = 0;
                    foreach (PurchasesExt purchase in purchases.Values)
                    {
                        msg += $"[{purchase.PurchaseID}]\t{purchase.ProjectName}";
                        // Puts a newline between entries but not after the last one.
                        if (i < purchases.Count - 1)
                            msg += $"\n";
                        i++;
                    }
                    int maxHeight = 300;
                    int height = i < 5 ? i * 26 + 50 : maxHeight;

                    Helpers.ScrollerMsgBox scroller = new Helpers.ScrollerMsgBox("Purchases w/ Part Number", $"Purchases w/ Part Number {item.PartNumber} [{purchases.Count}]\n\n{msg}", "Arial", Converter.GetBrushFromHexString("#FFEBEBEB"), 500, height);
                    scroller.ShowDialog();
                }
                else
                {
                    if (PDU.Instance.DebugBeep) System.Console.Beep();
                }
            }
        }

        /// <summary>
        /// Replaces whatever rows the stack held with one CreateSubItem row per sub-item, in list
        /// order.
        /// </summary>
        private void PopulateSubItemsStack(List<PurchasesPartsDetailExt>SubItems, StackPanel SubItemsStack)
        {
            SubItemsStack.Children.Clear();
            foreach (PurchasesPartsDetailExt subitem in SubItems)
            {
                SubItemsStack.Children.Add(CreateSubItem(subitem));
            }
        }

        /// <summary>
        /// The Tag is the same part object drawn in the list, so clearing its ID and giving it a
        /// new ItemID changes that object too, until the next database reload. PasteBtn_Click
        /// relies on the empty ID: pasting leaves EditIDTb empty, which SubmitBtn_Click treats as a
        /// new part.
        /// </summary>
        private void CopyBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button btn = sender as Button;
                if(btn.Tag is PartsTableExt)
                {
                    PartsTableExt part = btn.Tag as PartsTableExt;
                    part.ID = string.Empty;
                    part.ItemID = Guid.NewGuid();
                    _ClipboardItem = part;
                }
            }
        }

        /// <summary>
        /// Ignored while the edit panel is in use. After confirmation the part is removed from the
        /// dictionary by part number and from the database; if the dictionary has no entry under
        /// that part number, nothing is deleted. The edit panel is then reset and the list reloaded
        /// from the database.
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
                        PartsTableExt part = btn.Tag as PartsTableExt;
                        string msg = $"Are you sure you want to delete the item '{part.PartNumber}' ?";
                        MessageBoxResult mbr = MessageBox.Show(msg, "Delete Item", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (mbr == MessageBoxResult.Yes)
                        {
                            if (_MainWindow.PurchasingPartsDictionary.ContainsKey(part.PartNumber))
                            {
                                // The dictionary is keyed by part number, the same key
                                // SubmitBtn_Click uses for edits and creates.
                                _MainWindow.PurchasingPartsDictionary.Remove(part.PartNumber);
                                GALMELIN_Operations.DeletePurchasingPart("PurchasingParts", part);
                                CancelBtn_Click(null, null);
                                RefreshSearchResults(true, false);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes the clicked row's StackPanel from SubItemsStack. Nothing is sent to the database
        /// here, so the removal takes effect only through a later submit.
        /// </summary>
        private void DeleteSubItemBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button btn = sender as Button;
                if (btn.Tag is PurchasesPartsDetailExt)
                {
                    PurchasesPartsDetailExt subitem = btn.Tag as PurchasesPartsDetailExt;
                    string msg = $"Are you sure you want to delete the subitem '{subitem.Description}' ?";
                    bool isdeloperating = false;
                    if (subitem.ID != string.Empty && isdeloperating)
                    {
                        MessageBoxResult mbr = MessageBox.Show(msg, "Delete SubItem", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (mbr == MessageBoxResult.Yes)
                        {
                            if (btn.Parent is StackPanel)
                            {
                                SubItemsStack.Children.Remove(btn.Parent as StackPanel);
                            }
                        }
                    }
                    else
                    {
                        if (btn.Parent is StackPanel)
                        {
                            SubItemsStack.Children.Remove(btn.Parent as StackPanel);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies a part into the edit fields without changing their read-only state. Active "1"
        /// selects Yes, and any other value selects No. PasteBtn_Click passes false for
        /// updateSubItemsCount, so the sub-item count box is left blank.
        /// </summary>
        private void UpdateLineItemDetailStack(PartsTableExt item, bool updateSubItemsCount)
        {
            EditNumberTb.Text = "---";
            EditIDTb.Text = item.ID;
            EditPartNumberTb.Text = item.PartNumber;
            EditDescriptionTb.Text = item.Description;
            EditMaterialTb.Text = item.Material;
            EditCategoryTb.Text = item.Category;
            EditManufacturerTb.Text = item.Manufacturer;
            if (updateSubItemsCount)
                EditSubItemsTb.Text = $"{item.SubItemsExt.Count()}";
            else
                EditSubItemsTb.Text = string.Empty;
            if (item.Active == "1")
                EditActiveCb.SelectedIndex = 0;
            else
                EditActiveCb.SelectedIndex = 1;
        }

        /// <summary>
        /// Sets the five main edit boxes in one pass. AddDashes fills them with "---", applies the
        /// background and wins over ClearField. ClearField alone empties them and leaves the
        /// background as it was. The ID box is cleared or dashed the same way. The sub-item count
        /// is touched only when MakeReadonly is true. The Active combo always loses its selection
        /// and is enabled only when the fields are editable. For example, (true, true, false,
        /// WhiteSmoke) gives the dashed, grey, read-only fields of the hover preview.
        /// </summary>
        private void ManageEditFields(bool MakeReadonly, bool AddDashes, bool ClearField, Brush background)
        {
            List<TextBox> textBoxes = new List<TextBox>() { EditPartNumberTb, EditDescriptionTb, EditMaterialTb, EditCategoryTb, EditManufacturerTb };
            foreach (TextBox tb in textBoxes)
            {
                if(AddDashes)
                {
                    tb.Text = "---";
                    tb.Background = background;
                }
                else if(ClearField)
                {
                    tb.Text = string.Empty;
                }
                tb.IsReadOnly = MakeReadonly;
            }
            if (ClearField)
                EditIDTb.Text = string.Empty;
            if (AddDashes)
                EditIDTb.Text = "---";

            if (MakeReadonly)
                EditSubItemsTb.Text = AddDashes ? "---" : string.Empty;
            EditActiveCb.SelectedIndex = -1;
            EditActiveCb.IsEnabled = !MakeReadonly;
        }

        private void PopulateTbContextmenus()
        {
        }

        private void AutoTextMenuItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (sender is MenuItem && _AddItemMode)
            {
                MenuItem mi = (MenuItem)sender;
                int sc = mi.Tag.ToString().Length;
                string txt;
                string payload = mi.Tag.ToString();
                txt = payload;
            }

        }

        /// <summary>
        /// Restores the row's white background. While _ActiveItem still has the placeholder name,
        /// the edit fields go back to their dashed read-only state so the preview does not linger.
        /// </summary>
        private void LineItemStack_MouseLeave(object sender, MouseEventArgs e)
        {
            if (!_AddItemMode)
            {
                if (sender is StackPanel)
                {
                    if(_ActiveItem.Name == "N/A")
                    {
                        ManageEditFields(true, true, false, Brushes.WhiteSmoke);
                    }
                    StackPanel sp = sender as StackPanel;
                    sp.Background = Brushes.White;
                }
            }
        }

        /// <summary>
        /// Previews the hovered part: it dashes and locks the fields first, then overwrites them
        /// with the part's values and gives the row a highlight background.
        /// </summary>
        private void LineItemStack_MouseEnter(object sender, MouseEventArgs e)
        {
            if (!_AddItemMode)
            {
                if (sender is StackPanel && _ActiveItem.Name == "N/A")
                {
                    StackPanel sp = sender as StackPanel;
                    if(sp.Tag is PartsTableExt)
                    {
                        ManageEditFields(true, true, false, Brushes.WhiteSmoke);
                        PartsTableExt item = sp.Tag as PartsTableExt;
                        UpdateLineItemDetailStack(item, true);
                        sp.Background = Converter.GetBrushFromHexString("#FF9FE6FF");
                    }
                }
            }
        }

        /// <summary>
        /// A left press alone opens the part for editing. A right press alone shows its purchases,
        /// but only for the user named by PDU.Instance.DevUser. The edit fields are made editable
        /// before the button check, whichever button is pressed.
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
                    // Left Click
                    if (e.LeftButton == MouseButtonState.Pressed && e.RightButton == MouseButtonState.Released)
                    {
                        // Hit testing is switched off on the search bar, headers, list and
                        // scroller, so no other row can be hovered or clicked until
                        // CancelBtn_Click turns it back on. Opacity stays 1.0, so nothing looks
                        // dimmed.
                        PurchasePartsSearchStack.IsHitTestVisible = false;
                        PurchasePartsSearchStack.Opacity = 1.0;
                        HeaderStack.IsHitTestVisible = false;
                        HeaderStack.Opacity = 1.0;
                        PartsLineItemsStack.IsHitTestVisible = false;
                        ResultsScroller.IsHitTestVisible = false;

                        CheckMaterialBtn.IsEnabled = true;

                        if (sp.Tag is PartsTableExt)
                        {
                            PartsTableExt item = sp.Tag as PartsTableExt;
                            // EditIDTb keeps the ID written by the hover preview of this row, and
                            // SubmitBtn_Click uses that text to tell an edit from a new part.
                            EditIDTb.IsEnabled = false;
                            EditPartNumberTb.Text = item.PartNumber;
                            EditDescriptionTb.Text = item.Description;
                            EditMaterialTb.Text = item.Material;
                            EditCategoryTb.Text = item.Category;
                            EditManufacturerTb.Text = item.Manufacturer;
                            EditSubItemsTb.Text = item.SubItemsExt.Count().ToString();

                            if (item.Active == "1")
                                EditActiveCb.SelectedIndex = 0;
                            else
                                EditActiveCb.SelectedIndex = 1;

                            // From here on, hover and clicks on rows are ignored until the panel
                            // is cancelled or submitted.
                            _AddItemMode = true;

                            EditNumberTb.IsEnabled = false;
                            EditNumberTb.IsTabStop = false;

                            AddSubPartBtn.IsEnabled = true;
                            AddSubPartBtn.Opacity = 1.0;
                            AddSubPartBtn.Tag = item;
                            SubmitBtn.IsEnabled = true;
                            CancelBtn.IsEnabled = true;
                            CancelBtn.Opacity = 1.0;

                            // When the part has sub-items, the sub-item area is 250 high and shows
                            // their rows; otherwise it is 61 high and the detail stack is
                            // collapsed.
                            if (item.SubItemsExt.Count() > 0)
                            {
                                SubItems.Height = new GridLength(250);
                                SubItemDetailStack.Visibility = Visibility.Visible;
                                PopulateSubItemsStack(item.SubItemsExt, SubItemsStack);
                                SubItemsScroller.ScrollToTop();
                                UpdateLayout();
                            }
                            else
                            {
                                SubItems.Height = new GridLength(61);
                                SubItemDetailStack.Visibility = Visibility.Collapsed;
                                UpdateLayout();
                            }

                            List<TextBox> textBoxes = new List<TextBox>() { EditDescriptionTb, EditMaterialTb, EditSubItemsTb};
                            foreach (TextBox tb in textBoxes)
                            {
                                tb.Background = Brushes.White;
                            }

                            // A part that already has an ID keeps its part number read-only, since
                            // the edit path in SubmitBtn_Click looks the part up in the dictionary
                            // by that number.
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

                            CommandButtonsStack.Visibility = Visibility.Visible;
                            // Non-administrators can view the part, but paste, add-sub-part and
                            // submit are dimmed and disabled, and both edit areas are disabled;
                            // Cancel stays usable.
                            if (!_AdministratorRights)
                            {
                                PasteBtn.Opacity = 0.5;
                                PasteBtn.IsEnabled = false;

                                AddSubPartBtn.Opacity = 0.5;
                                AddSubPartBtn.IsEnabled = false;

                                SubmitBtn.Opacity = 0.5;
                                SubmitBtn.IsEnabled = false;

                                SubItemDetailStack.IsEnabled = false;
                                EditStack.IsEnabled = false;
                            }
                            else
                            {
                                AddSubPartBtn.Opacity = 1.0;
                                AddSubPartBtn.IsEnabled = true;

                                SubmitBtn.Opacity = 1.0;
                                SubmitBtn.IsEnabled = true;
                            }

                            EditPartNumberTb.Focus();
                        }
                    }
                    // Right Click
                    else if (e.LeftButton == MouseButtonState.Released && e.RightButton == MouseButtonState.Pressed)
                    {
                        if (sp.Tag is PartsTableExt)
                        {
                            // Same purchase listing and dialog sizing as QueryBtn_Click, limited
                            // to the developer user.
                            if (_MainWindow.UserInformation.User_Name == PDU.Instance.DevUser)
                            {
                                PartsTableExt item = sp.Tag as PartsTableExt;
                                Dictionary<string, PurchasesExt> purchases = GALMELIN_Operations.GetPurchasesByPartNumber("Purchases", item.PartNumber);
                                if (purchases.Count > 0)
                                {
                                    string msg = string.Empty;
                                    int i = 0;
                                    foreach (PurchasesExt purchase in purchases.Values)
                                    {
                                        msg += $"[{purchase.PurchaseID}]\t{purchase.ProjectName}";
                                        if (i < purchases.Count - 1)
                                            msg += $"\n";
                                        i++;
                                    }

                                    int maxHeight = 300;
                                    int height = i < 5 ? i * 26 + 50 : maxHeight;

                                    Helpers.ScrollerMsgBox scroller = new Helpers.ScrollerMsgBox("Purchases w/ Part Number", $"Purchases w/ Part Number {item.PartNumber} [{purchases.Count}]\n\n{msg}", "Arial", Converter.GetBrushFromHexString("#FFEBEBEB"), 500, height);
                                    scroller.ShowDialog();
                                }
                                else
                                {
                                    if (DataStructures.PDU.Instance.DebugBeep) System.Console.Beep();
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears both text searches and refills the filter combos with their handlers detached, so
        /// emptying the combos cannot trigger the handlers. It then reloads from the database,
        /// retrying until the result is non-null, and draws page 1 from every loaded part.
        /// </summary>
        private void ResetSearch()
        {
            PartNumberTb.Text = string.Empty;
            DescripitionSearchTb.Text = string.Empty;
            CategoryCb.SelectionChanged -= CategoryCb_SelectionChanged;
            ManufacturerCb.SelectionChanged -= ManufacturerCb_SelectionChanged;
            PopulateCategoryCb();
            PopulateManufacturerCb();
            CategoryCb.SelectionChanged += CategoryCb_SelectionChanged;
            ManufacturerCb.SelectionChanged += ManufacturerCb_SelectionChanged;
            _MainWindow.PurchasingPartsDictionary = GALMELIN_Operations.GetPurchasingPartsFromDatabase("PurchasingParts", _ShowInactive);
            while (_MainWindow.PurchasingPartsDictionary == null)
            {
                Utilities.Utilities.ThreadDelay();
                _MainWindow.PurchasingPartsDictionary = GALMELIN_Operations.GetPurchasingPartsFromDatabase("PurchasingParts", _ShowInactive);
            }
            _PageNumber = 1;
            PopulatePartsList(_MainWindow.PurchasingPartsDictionary.Values.ToList(), _ActiveSearch, _PageNumber);
        }

        private void ResetBtn_Click(object sender, RoutedEventArgs e)
        {
            ResetSearch();
        }

        /// <summary>
        /// Starts adding a new part. It locks the list as a row click does, empties the edit fields
        /// including the ID, selects Active Yes and opens the part number for typing. The empty
        /// EditIDTb is what routes the later submit to the create path.
        /// </summary>
        private void AddNewBtn_Click(object sender, RoutedEventArgs e)
        {
            _AddItemMode = true;

            PurchasePartsSearchStack.IsHitTestVisible = false;
            PurchasePartsSearchStack.Opacity = 1.0;
            HeaderStack.IsHitTestVisible = false;
            HeaderStack.Opacity = 1.0;
            PartsLineItemsStack.IsHitTestVisible = false;
            ResultsScroller.IsHitTestVisible = false;

            ManageEditFields(false, false, true, Brushes.White);

            EditActiveCb.SelectedIndex = 0;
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
        /// Collapses the sub-item area, then reopens it at 250 high and scrolled to the top, before
        /// appending an empty row built from a new sub-item object; existing rows stay in place.
        /// </summary>
        private void AddSubPartBtn_Click(object sender, RoutedEventArgs e)
        {
            SubItems.Height = new GridLength(61);
            UpdateLayout();
            SubItemDetailStack.Visibility = Visibility.Collapsed;
            if (SubItemDetailStack.Visibility == Visibility.Collapsed)
            {
                SubItemDetailStack.Visibility = Visibility.Visible;
                SubItems.Height = GridLength.Auto;
                SubItems.Height = new GridLength(250);
                SubItemsScroller.ScrollToTop();
                UpdateLayout();
            }

            SubItemsStack.Children.Add(CreateSubItem(new PurchasesPartsDetailExt()));
        }

        /// <summary>
        /// Undoes edit mode. It restores hit testing, resets the material color and row
        /// backgrounds, clears _AddItemMode, dims and disables the command buttons and empties the
        /// sub-item rows. It is also called with null arguments after delete and submit, and
        /// neither argument is read.
        /// </summary>
        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            PurchasePartsSearchStack.IsHitTestVisible = true;
            PurchasePartsSearchStack.Opacity = 1.0;
            HeaderStack.IsHitTestVisible = true;
            HeaderStack.Opacity = 1.0;
            PartsLineItemsStack.IsHitTestVisible = true;
            ResultsScroller.IsHitTestVisible = true;

            CheckMaterialBtn.IsEnabled = false;
            EditMaterialTb.Foreground = Brushes.Black;

            foreach (object item in PartsLineItemsStack.Children)
            {
                if (item is StackPanel)
                {
                    if ((item as StackPanel).Background != Brushes.White)
                    {
                        StackPanel sp = item as StackPanel;
                        sp.Background = Brushes.White;
                    }
                }
            }

            _AddItemMode = false;
            // Together, the two ManageEditFields calls leave the fields dashed on a WhiteSmoke
            // background but not read-only, with the Active combo enabled; the sub-item count is
            // set to "---" by the first call only.
            ManageEditFields(true, true, false, Brushes.White);

            EditNumberTb.IsEnabled = true;
            EditNumberTb.IsTabStop = true;

            AddSubPartBtn.IsEnabled = false;
            AddSubPartBtn.Opacity = 0.5;
            AddSubPartBtn.Tag = null;
            PasteBtn.IsEnabled = false;
            PasteBtn.Opacity = 0.5;
            SubmitBtn.IsEnabled = false;
            SubmitBtn.Opacity = 0.5;
            CancelBtn.IsEnabled = false;
            CancelBtn.Opacity = 0.5;
            CommandButtonsStack.Visibility = Visibility.Hidden;

            EditPartNumberTb.IsEnabled = true;
            ManageEditFields(false, true, false, Brushes.WhiteSmoke);

            SubItems.Height = new GridLength(61);
            UpdateLayout();
            SubItemDetailStack.Visibility = Visibility.Collapsed;

            SubItemsStack.Children.Clear();
        }

        /// <summary>
        /// Fills the edit fields from the copied part and shows its sub-items as rows. The sub-item
        /// IDs on the copied object are cleared first. Because CopyBtn_Click emptied the part's ID,
        /// EditIDTb ends up empty, so submitting creates a new part, and the part number box is
        /// reopened for typing in that case.
        /// </summary>
        private void PasteBtn_Click(object sender, RoutedEventArgs e)
        {
            UpdateLineItemDetailStack(_ClipboardItem, false);

            if(_ClipboardItem.SubItemsExt.Count > 0)
            {
                for(int i = 0; i < _ClipboardItem.SubItemsExt.Count; i++)
                {
                    _ClipboardItem.SubItemsExt[i].ID = string.Empty;
                }

                SubItems.Height = new GridLength(250);
                SubItemDetailStack.Visibility = Visibility.Visible;
                PopulateSubItemsStack(_ClipboardItem.SubItemsExt, SubItemsStack);
                SubItemsScroller.ScrollToTop();
                UpdateLayout();
            }
            else
            {
                SubItems.Height = new GridLength(61);
                SubItemDetailStack.Visibility = Visibility.Collapsed;
                UpdateLayout();
            }

            if (_ClipboardItem.ID == string.Empty)
            {
                EditPartNumberTb.Background = Brushes.White;
                EditPartNumberTb.IsReadOnly = false;
            }
        }

        /// <summary>
        /// Shows the wait overlay, then reloads the dictionary, retrying until it is non-null,
        /// re-runs the current text search and hides the overlay. The work is queued at ContextIdle
        /// priority and Invoke waits for it, so the caller resumes only after the new list is
        /// drawn.
        /// </summary>
        private void RefreshSearchResults(bool GetDataFromDatabase, bool silent)
        {
            WaitTb.Text = "Please Wait...";
            WaitBorder.Visibility = Visibility.Visible;

            if (GetDataFromDatabase)
            {
                Dispatcher.Invoke(() =>
                {
                    // The retry loop runs inside the queued delegate, so the UI thread stays busy
                    // until the database answers.
                    _MainWindow.PurchasingPartsDictionary = GALMELIN_Operations.GetPurchasingPartsFromDatabase("PurchasingParts", _ShowInactive);
                    while (_MainWindow.PurchasingPartsDictionary == null)
                    {
                        Utilities.Utilities.ThreadDelay();
                        _MainWindow.PurchasingPartsDictionary = GALMELIN_Operations.GetPurchasingPartsFromDatabase("PurchasingParts", _ShowInactive);
                    }
                    SearchFunction(silent);
                    WaitBorder.Visibility = Visibility.Collapsed;
                }, DispatcherPriority.ContextIdle);
            }
        }

        private void RefreshBtn_Click(object sender, RoutedEventArgs e)
        {
            RefreshSearchResults(true, false);
        }

        /// <summary>
        /// Fires once: it stops the timer, then clears the status text and resets its color.
        /// </summary>
        private void DelayTimer_Tick(Object myObject, EventArgs myEventArgs)
        {
            DelayTimer.Stop();
            StatusTb.Foreground = Brushes.Black;
            StatusTb.Text = string.Empty;
        }

        /// <summary>
        /// Shows status text that clears when the timer fires. With command "+", the delay is added
        /// to the current interval and the text is appended after a space; an interval of 2000 and
        /// a delay of 1000 give 3000 ms. Any other command replaces both the interval and the text.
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
                if (StatusTb.Text != String.Empty)
                    StatusTb.Text += $" {text}";
                else
                    StatusTb.Text += text;
            }
            else
                StatusTb.Text = text;
        }

        /// <summary>
        /// Unlike UpdateHeaderButtons, this compares case-insensitively and calls ToString on every
        /// button's Tag, so each header button needs a Tag.
        /// </summary>
        private void UpdateHeaders()
        {
            List<Button> buttons = new List<Button>() { NumberBtn, PartNumberBtn, DescriptionBtn, CategoryBtn };
            foreach (Button btn in buttons)
            {
                if (btn.Tag.ToString().ToUpper() != _ActiveSearch.ToUpper())
                    btn.FontWeight = FontWeights.Normal;
                else
                    btn.FontWeight = FontWeights.Bold;
            }
        }

        /// <summary>
        /// Uses the clicked header's Tag as the sort key, keeps the current page number and redraws
        /// through the text search. A button without a Tag keeps the previous key.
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
        /// Applies the text boxes. Part number alone or description alone gives a case-insensitive
        /// substring match, so "ab" finds "XAB-1". Both empty returns every part, and both filled
        /// returns an empty list. The category and manufacturer filters are applied later by
        /// PopulatePartsList.
        /// </summary>
        private List<PartsTableExt> FilteredItems()
        {
            if (PartNumberTb.Text != string.Empty && DescripitionSearchTb.Text == string.Empty)
            {
                var query = _MainWindow.PurchasingPartsDictionary.Values.Where(item => item.PartNumber.ToUpper().Contains(PartNumberTb.Text.ToUpper()));
                return query.ToList();
            }
            else if (PartNumberTb.Text == string.Empty && DescripitionSearchTb.Text != string.Empty)
            {
                var query = _MainWindow.PurchasingPartsDictionary.Values.Where(item => item.Description.ToUpper().Contains(DescripitionSearchTb.Text.ToUpper()));
                return query.ToList();
            }
            else if (PartNumberTb.Text == string.Empty && DescripitionSearchTb.Text == string.Empty)
            {
                var query = _MainWindow.PurchasingPartsDictionary.Values.Select(item => item);
                return query.ToList();
            }
            else
                return new List<PartsTableExt>();

        }

        /// <summary>
        /// Runs the text filter and draws the current page. The page number is not reset, so a
        /// narrower search stays on the page it was on.
        /// </summary>
        private void SearchFunction(bool silent)
        {
            PopulatePartsList(FilteredItems(), _ActiveSearch, _PageNumber);
        }

        private void Parts_SearchBtn_Click(object sender, RoutedEventArgs e)
        {
            SearchFunction(false);
        }
        #region Pager Controls
        /// <summary>
        /// The last page is the ceiling of records over page size: 50 records at 24 per page give
        /// 3, so Next moves from page 2 to 3 and does nothing on page 3.
        /// </summary>
        private void NextBtn_Click(object sender, RoutedEventArgs e)
        {
            double cntDbl = Math.Ceiling(Convert.ToDouble(_RecordCount) / _PageSize);
            if (_PageNumber + 1 <= Convert.ToInt32(cntDbl))
            {
                _PageNumber++;
                PopulatePartsList(FilteredItems(), _ActiveSearch, _PageNumber);
            }
        }
        /// <summary>
        /// Stops at page 1.
        /// </summary>
        private void PrevBtn_Click(object sender, RoutedEventArgs e)
        {
            if (_PageNumber - 1 >= 1)
            {
                _PageNumber--;
                PopulatePartsList(FilteredItems(), _ActiveSearch, _PageNumber);
            }
        }
        private void FirstBtn_Click(object sender, RoutedEventArgs e)
        {
            if (_PageNumber != 1)
            {
                _PageNumber = 1;
                PopulatePartsList(FilteredItems(), _ActiveSearch, _PageNumber);
            }
        }
        /// <summary>
        /// Jumps to the ceiling of records over page size, so 50 records at 24 per page give page
        /// 3. It redraws only if that differs from the current page.
        /// </summary>
        private void LastBtn_Click(object sender, RoutedEventArgs e)
        {
            {
                var totalRecordsDbl = Convert.ToDouble(_RecordCount);
                var pageSizeDbl = Convert.ToDouble(_PageSize);
                var totalPagesDbl = totalRecordsDbl / pageSizeDbl;
                var lastPageNumberDbl = Math.Ceiling(totalPagesDbl);

                if (lastPageNumberDbl < totalPagesDbl)
                    lastPageNumberDbl++;

                if (_PageNumber != Convert.ToInt32(lastPageNumberDbl))
                {
                    _PageNumber = Convert.ToInt32(lastPageNumberDbl);
                    PopulatePartsList(FilteredItems(), _ActiveSearch, _PageNumber);
                }
            }

        }

        /// <summary>
        /// Flips whether inactive parts are loaded, then reloads from the database with the new
        /// flag.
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
        /// Same material check as ChkMaterialBtn_Click, applied to the main part's material box;
        /// CancelBtn_Click turns the text back to black.
        /// </summary>
        private void CheckMaterialBtn_Click(object sender, RoutedEventArgs e)
        {
            string matl = EditMaterialTb.Text.Trim();
            ColorableItem colorableItem = ColorManager.Instance.GetColorableItemByPrefix(matl);
            Dictionary<string, MaterialColor> matlStockColors = colorableItem != null ? ColorManager.Instance.GetColorDictionaryForMaterial(colorableItem.Material) : null;
            if (colorableItem != null && matlStockColors != null)
            {
                // You get here because you know this is an authorized material
                EditMaterialTb.Foreground = Brushes.Black;
            }
            else
                EditMaterialTb.Foreground = Brushes.Red;
        }

        /// <summary>
        /// Pager driven by the button's Tag: First, Previous, Next or Last. Unlike the separate
        /// pager buttons, it redraws from the whole dictionary, so the text-search boxes are not
        /// applied, although PopulatePartsList still applies the category and manufacturer filters.
        /// </summary>
        private void NavigationBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button && (sender as Button).Tag != null)
            {
                string dir = (sender as Button).Tag.ToString();
                switch (dir)
                {
                    case "First":
                        if (_PageNumber != 1)
                        {
                            _PageNumber = 1;
                            PopulatePartsList(_MainWindow.PurchasingPartsDictionary.Values.ToList(), _ActiveSearch, _PageNumber);
                        }
                        break;
                    case "Previous":
                        if (_PageNumber - 1 >= 1)
                        {
                            _PageNumber--;
                            PopulatePartsList(_MainWindow.PurchasingPartsDictionary.Values.ToList(), _ActiveSearch, _PageNumber);
                        }
                        break;
                    case "Next":
                        // Here the division is done in integers before the conversion. With 50
                        // records at 24 per page it gives 2, so from page 2 the test fails and
                        // LastEntry moves to page 3 instead.
                        double cntDbl = Math.Ceiling(Convert.ToDouble(_RecordCount / _PageSize));
                        if (_PageNumber + 1 <= Convert.ToInt32(cntDbl))
                        {
                            _PageNumber++;
                            PopulatePartsList(_MainWindow.PurchasingPartsDictionary.Values.ToList(), _ActiveSearch, _PageNumber);
                        }
                        else
                            LastEntry();
                        break;
                    case "Last":
                        LastEntry();
                        break;
                }
            }
        }

        /// <summary>
        /// Same last-page calculation as LastBtn_Click, but it redraws from the whole dictionary.
        /// </summary>
        private void LastEntry()
        {
            double totalRecordsDbl = Convert.ToDouble(_RecordCount);
            double pageSizeDbl = Convert.ToDouble(_PageSize);
            double totalPagesDbl = totalRecordsDbl / pageSizeDbl;
            double lastPageNumberDbl = Math.Ceiling(totalPagesDbl);

            if (lastPageNumberDbl < totalPagesDbl)
                lastPageNumberDbl++;

            if (_PageNumber != Convert.ToInt32(lastPageNumberDbl))
            {
                _PageNumber = Convert.ToInt32(lastPageNumberDbl);
                PopulatePartsList(_MainWindow.PurchasingPartsDictionary.Values.ToList(), _ActiveSearch, _PageNumber);
            }
        }

        /// <summary>
        /// An ID in EditIDTb other than empty or "---" means an existing part is being edited.
        /// Otherwise a new part is created, or an existing part number is overwritten after
        /// confirmation. Each path builds a fresh PartsTableExt from the trimmed edit boxes with
        /// Weight 0, Qty 1 and Selectable "False", collects sub-items from the rows, updates the
        /// dictionary and the database, reloads the list and then cancels edit mode.
        /// </summary>
        private void SubmitBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                if (EditIDTb.Text != string.Empty && EditIDTb.Text != "---")
                {
                    // We're here because it's an edit
                    if (sender is Button)
                    {
                        string partNumber = EditPartNumberTb.Text.Trim();
                        // The part number box is read-only for parts with an ID, so this lookup
                        // normally finds the entry. If it does not, nothing is saved and the panel
                        // stays open.
                        if (_MainWindow.PurchasingPartsDictionary.ContainsKey(partNumber))
                        {
                            // Name is taken from the description. Active is "1" only when Yes
                            // (index 0) is chosen; a cleared combo gives "0".
                            PartsTableExt parts = new PartsTableExt()
                            {
                                ID = EditIDTb.Text.Trim(),
                                PartNumber = partNumber,
                                Name = EditDescriptionTb.Text.Trim(),
                                Description = EditDescriptionTb.Text.Trim(),
                                Weight = 0,
                                Qty = 1,
                                Material = EditMaterialTb.Text.Trim(),
                                Category = EditCategoryTb.Text.Trim(),
                                Manufacturer = EditManufacturerTb.Text.Trim(),
                                Selectable = "False",
                                Active = EditActiveCb.SelectedIndex == 0 ? "1" : "0"
                            };

                            foreach(object obj in SubItemsStack.Children)
                            {
                                if(obj is StackPanel)
                                {
                                    StackPanel sp = obj as StackPanel;
                                    // Eight children is a row built by CreateSubItem for an
                                    // administrator. Indices 1, 2, 3, 5 and 6 hold the part
                                    // number, description, material, quantity and Active combo.
                                    if (sp.Children.Count == 8)
                                    {
                                        // A sub-item with the parent's part number stops the whole
                                        // save before the dictionary or the database is touched.
                                        string subPN = (sp.Children[1] as TextBox).Text.Trim();
                                        // Check to make sure the subPN is not the same as the 
                                        // main PN
                                        if(subPN == parts.PartNumber)
                                        {
                                            MessageBox.Show("Invalid Sub-Item PartNumber detected. You cannot have a subitem with the same part number as the parent part. Save aborted.", "Sub-Item Part Number Error", MessageBoxButton.OK, MessageBoxImage.Error);
                                            return;
                                        }
                                        string subDescription = (sp.Children[2] as TextBox).Text.Trim();
                                        string subName = subDescription;

                                        string subMatl = (sp.Children[3] as TextBox).Text.Trim();
                                        int subQty;
                                        // Quantity text that does not parse becomes 0.
                                        Int32.TryParse((sp.Children[5] as TextBox).Text.Trim(), out subQty);

                                        bool subActive = true;
                                        // A combo with no selection counts as active.
                                        if ((sp.Children[6] as ComboBox).SelectedIndex != -1)
                                        {
                                            subActive = (sp.Children[6] as ComboBox).SelectedIndex == 0 ? true : false;
                                        }

                                        PurchasesPartsDetailExt subItem = new PurchasesPartsDetailExt()
                                        {
                                            PartNumber = subPN,
                                            Name = subName,
                                            Description = subDescription,
                                            Material = subMatl,
                                            Qty = subQty,
                                            Active = subActive
                                        };
                                        parts.SubItemsExt.Add(subItem);
                                    }
                                    
                                }
                            }

                            // The dictionary entry is replaced before the database update, and
                            // RefreshSearchResults then reloads the dictionary from the database.
                            _MainWindow.PurchasingPartsDictionary[partNumber] = parts;
                            GALMELIN_Operations.UpdatePurchasingPart("PurchasingParts", parts);
                            RefreshSearchResults(true, false);
                            CancelBtn_Click(null, null);
                        }
                    }
                }
                else
                {
                    string PN = EditPartNumberTb.Text.Trim();
                    // A new part number is added to the dictionary and created in the database; an
                    // existing one leads to the overwrite prompt below.
                    if (!_MainWindow.PurchasingPartsDictionary.ContainsKey(PN))
                    {
                        PartsTableExt parts = new PartsTableExt()
                        {
                            PartNumber = PN,
                            Name = EditDescriptionTb.Text.Trim(),
                            Description = EditDescriptionTb.Text.Trim(),
                            Weight = 0,
                            Qty = 1,
                            Material = EditMaterialTb.Text.Trim(),
                            Category = EditCategoryTb.Text.Trim(),
                            Manufacturer = EditManufacturerTb.Text.Trim(),
                            Selectable = "False",
                            Active = EditActiveCb.SelectedIndex == 0 ? "1" : "0"
                        };

                        foreach (object obj in SubItemsStack.Children)
                        {
                            if (obj is StackPanel)
                            {
                                // Same row reading and parent part-number check as the edit path,
                                // again taking only rows with eight children.
                                StackPanel sp = obj as StackPanel;
                                // children count should be 8
                                if (sp.Children.Count == 8)
                                {
                                    string subPN = (sp.Children[1] as TextBox).Text.Trim();
                                    // Check to make sure the subPN is not the same as the 
                                    // main PN
                                    if (subPN == parts.PartNumber)
                                    {
                                        MessageBox.Show("Invalid Sub-Item PartNumber detected. You cannot have a subitem with the same part number as the parent part. Save aborted.", "Sub-Item Part Number Error", MessageBoxButton.OK, MessageBoxImage.Error);
                                        return;
                                    }
                                    string subDescription = (sp.Children[2] as TextBox).Text.Trim();
                                    string subName = subDescription;

                                    string subMatl = (sp.Children[3] as TextBox).Text.Trim();
                                    int subQty;
                                    Int32.TryParse((sp.Children[5] as TextBox).Text.Trim(), out subQty);

                                    bool subActive = true;
                                    if ((sp.Children[6] as ComboBox).SelectedIndex != -1)
                                    {
                                        subActive = (sp.Children[6] as ComboBox).SelectedIndex == 0 ? true : false;
                                    }

                                    PurchasesPartsDetailExt subItem = new PurchasesPartsDetailExt()
                                    {
                                        PartNumber = subPN,
                                        Name = subName,
                                        Description = subDescription,
                                        Material = subMatl,
                                        Qty = subQty,
                                        Active = subActive
                                    };
                                    parts.SubItemsExt.Add(subItem);
                                }

                            }
                        }

                        // Dictionary.Add cannot collide here because the key was just checked.
                        _MainWindow.PurchasingPartsDictionary.Add(PN, parts);
                        GALMELIN_Operations.CreatePurchasingPart("PurchasingParts", parts);
                        RefreshSearchResults(true, false);
                        CancelBtn_Click(null, null);
                    }
                    else
                    {
                        // Overwrite path: the new object carries no ID, and the stored part is
                        // deleted and then created again from it.
                        string msg = $"There is already a Purchasing Part with the part number {PN} in the database.\nOverwrite the existng Purchasing Part?";
                        MessageBoxResult mbr = MessageBox.Show(msg, "Overwrite Purchasing Part", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (mbr == MessageBoxResult.Yes)
                        {
                            PartsTableExt parts = new PartsTableExt()
                            {
                                PartNumber = PN,
                                Name = EditDescriptionTb.Text.Trim(),
                                Description = EditDescriptionTb.Text.Trim(),
                                Weight = 0,
                                Qty = 1,
                                Material = EditMaterialTb.Text.Trim(),
                                Category = EditCategoryTb.Text.Trim(),
                                Manufacturer = EditManufacturerTb.Text.Trim(),
                                Selectable = "False",
                                Active = EditActiveCb.SelectedIndex == 0 ? "1" : "0"
                            };

                            foreach (object obj in SubItemsStack.Children)
                            {
                                if (obj is StackPanel)
                                {
                                    // In this path a row is read only when it has ten children:
                                    // MSRP at 6, discount at 7 and the Active combo at 8, where
                                    // index 1 maps to true. Numbers that do not parse become 0.
                                    StackPanel sp = obj as StackPanel;
                                    // Count should be 10 w/ MSRP & Discount
                                    if (sp.Children.Count == 10)
                                    {
                                        string subPN = (sp.Children[1] as TextBox).Text.Trim();
                                        string subDescription = (sp.Children[2] as TextBox).Text.Trim();
                                        string subName = subDescription;

                                        string subMatl = (sp.Children[3] as TextBox).Text.Trim();
                                        int subQty;
                                        Int32.TryParse((sp.Children[5] as TextBox).Text.Trim(), out subQty);

                                        double subMSRP;
                                        double.TryParse((sp.Children[6] as TextBox).Text.Trim(), out subMSRP);

                                        double subDiscount;
                                        double.TryParse((sp.Children[7] as TextBox).Text.Trim(), out subDiscount);

                                        bool subActive = true;
                                        if ((sp.Children[8] as ComboBox).SelectedIndex != -1)
                                        {
                                            subActive = (sp.Children[8] as ComboBox).SelectedIndex == 1 ? true : false;
                                        }

                                        PurchasesPartsDetailExt subItem = new PurchasesPartsDetailExt()
                                        {
                                            PartNumber = subPN,
                                            Name = subName,
                                            Description = subDescription,
                                            Material = subMatl,
                                            Qty = subQty,
                                            MSRP = subMSRP,
                                            Discount = subDiscount,
                                            Active = subActive
                                        };
                                        parts.SubItemsExt.Add(subItem);
                                    }

                                }
                            }

                            _MainWindow.PurchasingPartsDictionary[PN] = parts;
                            GALMELIN_Operations.DeletePurchasingPart("PurchasingParts", parts);
                            GALMELIN_Operations.CreatePurchasingPart("PurchasingParts", parts);
                            RefreshSearchResults(true, false);
                            CancelBtn_Click(null, null);
                        }
                    }

                }
            }
        }
        #endregion

        /// <summary>
        /// Reloads from the database, then copies the parts list to the clipboard as tab-separated
        /// text with a header line. Only the category filter and the active sort are applied, not
        /// the manufacturer or text filters. Each part line is followed by one line per sub-item.
        /// </summary>
        private void ExportBtn_Click(object sender, RoutedEventArgs e)
        {
            string clipText;
            // The column order here must match the part and sub-item lines below: ID, part number,
            // name, description, material, category, sub-item count, active.
            clipText = $"ID	Part Number	Name	Description	Material	Category	SubItems	Active\n";

            // Re-read DB
            _MainWindow.PurchasingPartsDictionary = GALMELIN_Operations.GetPurchasingPartsFromDatabase("PurchasingParts", _ShowInactive);
            // Same unbounded retry as the constructor.
            while (_MainWindow.PurchasingPartsDictionary == null)
            {
                Utilities.Utilities.ThreadDelay();
                _MainWindow.PurchasingPartsDictionary = GALMELIN_Operations.GetPurchasingPartsFromDatabase("PurchasingParts", _ShowInactive);
            }

            List<PartsTableExt> sortedList = new List<PartsTableExt>();
            if (_SelectedCategory != "All")
            {
                var results = _MainWindow.PurchasingPartsDictionary.Values.Where(item => item.Category.ToUpper() == _SelectedCategory.ToUpper()).OrderBy(item => _ActiveSearch == "PartNumber" ? item.PartNumber : _ActiveSearch == "Description" ? item.Description : _ActiveSearch == "Category" ? item.Category : null).ThenBy(item => item.PartNumber);
                sortedList = results.ToList();
            }
            else
            {
                var results = _MainWindow.PurchasingPartsDictionary.Values.OrderBy(item => _ActiveSearch == "PartNumber" ? item.PartNumber : _ActiveSearch == "Description" ? item.Description : _ActiveSearch == "Category" ? item.Category : null).ThenBy(item => item.PartNumber);
                sortedList = results.ToList();
            }

            foreach (PartsTableExt item in sortedList)
            {
                clipText += $"{item.ID}	{item.PartNumber}	{item.Name}	{item.Description}	{item.Material}	{item.Category}	{item.SubItemsExt.Count()}	{item.Active}\n";
                if (item.SubItemsExt.Count() > 0)
                {
                    foreach (PurchasesPartsDetailExt subitem in item.SubItemsExt)
                    {
                        // The nested interpolation puts the sub-item ID in brackets, so ID 7
                        // becomes [7], which sets sub-item lines apart from part lines. The
                        // category and count columns are empty, and Active is written as 1 for
                        // true and 0 otherwise.
                        clipText += $"{$"[{subitem.ID}]"}	{subitem.PartNumber}	{subitem.Name}	{subitem.Description}	{subitem.Material}	{""}	{""}	{(subitem.Active.ToString().ToUpper() == "TRUE" ? "1" : "0")}\n";
                    }
                }
            }
            // Sets plain text on the WPF clipboard, then announces the export through
            // Utilities.Speech.
            System.Windows.Clipboard.SetData(DataFormats.Text, clipText);
            Utilities.Speech.Say("Top-Level and Purchase Parts List Exported to clipboard", 2);
        }
    }
}
