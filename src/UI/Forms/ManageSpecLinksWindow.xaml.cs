/*
 * Shows spec link records, each linking a part number to a spec assembly number, in paged rows
 * built in code, and lets users with ManageSpecLinks permission add, edit, delete and copy/paste
 * them through an edit panel. GetData reloads two record dictionaries from the SpecLinks table and
 * fills component lookups. SearchFunction filters by part number or component description into
 * TempPartNumberDictionary. It passes the result to PopulateSpecAssemblyList, which draws one page
 * and sets _RecordCount, which the paging buttons read. While _AddItemMode is set, hover preview,
 * row clicks and deletes are ignored. Row PDF buttons fetch the spec PDF over SFTP into a local
 * work folder and open it.
 */
using GraphicsHelper;
using PlayDesignerData;
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Printing;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Serialization;
//
namespace PurchaseManager.UI.Forms
{
    /// <summary>
    /// Interaction logic for ManageSpecLinksWindow.xaml
    /// </summary>
    public partial class ManageSpecLinksWindow : Window
    {
        #region VARIABLE DECLARATIONS
        /// <summary>
        /// Owner window. It supplies UserPermissions, the PD_Pricing lookup used for fallback
        /// names, and ComponentDataPath.
        /// </summary>
        MainWindow _MainWindow;

        static String ApplicationDataLocal = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        /// <summary>
        /// Static, so one timer is shared by every instance of this window. DelayTimer_Write starts
        /// it, and its tick clears StatusTb.
        /// </summary>
        static System.Windows.Forms.Timer DelayTimer = new System.Windows.Forms.Timer();

        /// <summary>
        /// Set once in the constructor. It decides whether rows get delete and copy buttons and
        /// whether clicking a row opens it for editing.
        /// </summary>
        bool _AdministratorRights = false;
        /// <summary>
        /// A PartNumber of "N/A" means no item is pinned. Hover preview, and clearing the panel on
        /// mouse leave, only run while it holds "N/A".
        /// </summary>
        SpecLookupData _ActiveItem = new SpecLookupData() { PartNumber = "N/A" };
        /// <summary>
        /// Holds the record last chosen with a row's copy button. PasteBtn loads it into the edit
        /// fields, and it starts as an empty SpecLookupData.
        /// </summary>
        SpecLookupData _ClipboardItem = new SpecLookupData();
        //
        bool _AddItemMode = false;
        //
        string _SpecLinksTableName = "PlayDesigner.SpecLinks";
        /// <summary>
        /// Tag of the last clicked sort button. It is static, so the choice carries over to later
        /// instances of the window.
        /// </summary>
        static string _ActiveSearch = "SpecAssembly";
        //
        int _PageSize = 23;
        /// <summary>
        /// Total number of records in the filtered list, before paging. Each populate updates it,
        /// and NextBtn and LastEntry compute the last page from it.
        /// </summary>
        int _RecordCount = 0;
        /// <summary>
        /// One-based page index. Searches and page-size changes reset it to 1.
        /// </summary>
        int _PageNumber = 1;
        //
        public string ErrorMessage { get; set; } = null;

        /// <summary>
        /// Maps each part number to every spec link record with that part number. It is the source
        /// for searches, deletes and exports.
        /// </summary>
        Dictionary<string, List<SpecLookupData>> SpecDataByPartNumber = new Dictionary<string, List<SpecLookupData>>();
        /// <summary>
        /// Same records as SpecDataByPartNumber, but keyed by spec assembly number.
        /// </summary>
        Dictionary<string, List<SpecLookupData>> SpecDataBySpecAssemNum = new Dictionary<string, List<SpecLookupData>>();

        /// <summary>
        /// Maps part number to component name. Rows and the export show this name in the
        /// description column.
        /// </summary>
        Dictionary<string, string> ComponentNamesDictionary = new Dictionary<string, string>();
        /// <summary>
        /// Maps component description to part number. The description search matches typed text
        /// against these keys.
        /// </summary>
        Dictionary<string, string> ComponentPartNumberDictionary = new Dictionary<string, string>();
        /// <summary>
        /// Maps part number to whether the component has any allowed attachments. A true entry
        /// draws the row's name in blue.
        /// </summary>
        Dictionary<string, bool> ComponentAttachmentsDictionary = new Dictionary<string, bool>();
        //
        Dictionary<string, List<SpecLookupData>> TempPartNumberDictionary = new Dictionary<string, List<SpecLookupData>>();
        //
        bool _ShowInactive = false;
        /// <summary>
        /// Lets GetData run one extra search only the first time its component lookups are filled.
        /// </summary>
        bool _ComponentDataLoaded = false;
        //
        static Brush _TextColor = Brushes.Black;
        #endregion
        //
        #region MAIN WINDOW INITIALIZE FUNCTIONS
        //
        public ManageSpecLinksWindow(MainWindow mw)
        {
            // Builds the XAML controls, which must exist before the permission code below touches
            // AddNewBtn.
            InitializeComponent();
            _MainWindow = mw;

            // Only the Enabled level grants edit rights. Other users keep a dimmed AddNewBtn that
            // ignores clicks, because hit testing is turned off.
            if (_MainWindow.UserPermissions.ManageSpecLinks == (int)PermissionLevel.Enabled) _AdministratorRights = true;
            else
            {
                _AdministratorRights = false;
                AddNewBtn.IsHitTestVisible = false;
                AddNewBtn.Opacity = 0.3;
            }

            // GetData is async void. It runs synchronously up to its first await and then returns,
            // so the search below usually runs before the component lookups are filled. GetData's
            // own tail search then redraws the list.
            GetData();
            SearchFunction(true);
        }
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Both search boxes share one Enter handler, so pressing Return in either runs a
            // search from page 1.
            PartNumberTb.KeyDown += PartNumberTb_KeyDown;
            DescriptionTb.KeyDown += PartNumberTb_KeyDown;
            //
            LinesCb.SelectionChanged += LinesCb_SelectionChanged;
            //
            PartNumberTb.TextChanged += PartNumberTb_TextChanged;
            // Typing in one search box empties the other, so normally only one filter is set.
            // SearchFunction returns no rows if both are filled.
            DescriptionTb.TextChanged += DescriptionTb_TextChanged;
        }

        /// <summary>
        /// Clears the part number filter whenever the description text changes.
        /// </summary>
        private void DescriptionTb_TextChanged(object sender, TextChangedEventArgs e)
        {
            PartNumberTb.Text = String.Empty;
        }

        /// <summary>
        /// Clears the description filter whenever the part number text changes.
        /// </summary>
        private void PartNumberTb_TextChanged(object sender, TextChangedEventArgs e)
        {
            DescriptionTb.Text = String.Empty;
        }

        private void LinesCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Reads the selected ComboBoxItem's content. Setting SelectedIndex back to 0 in the
            // "No" branch raises this event again, and that pass parses item 0 and searches.
            String itemContent = ((ComboBoxItem)LinesCb.Items[LinesCb.SelectedIndex]).Content.ToString();
            if (itemContent.ToUpper() == "ALL")
            {
                // Fallback text for when no count is known yet (_RecordCount is 0).
                string message = string.Format("Loading all SpecLink records may take a long time.\nAre you sure you wish to load all records?");
                // Once a page has been drawn, the prompt includes the known total, for example
                // "Loading all (140) SpecLink records".
                if (_RecordCount > 0) message = string.Format("Loading all ({0}) SpecLink records may take a long time.\nAre you sure you wish to load all records?", _RecordCount);
                MessageBoxResult result = System.Windows.MessageBox.Show(message, "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    _PageNumber = 1;
                    // 99999 stands for "all". Values above 1000 make PopulateSpecAssemblyList
                    // start row numbers at 1 and show the count without the page size.
                    _PageSize = 99999;
                    SearchFunction(false);
                }
                else
                {
                    LinesCb.SelectedIndex = 0;
                    // Declining restores the default page size. The reset to index 0 above has
                    // already triggered a search.
                    _PageSize = 23;
                }
            }
            else
            {
                // A non-numeric entry parses to 0. Any value below 23 is raised to 23, so "10"
                // gives 23 and "50" gives 50.
                int result; int.TryParse(itemContent, out result);
                if (result < 23) result = 23;
                _PageNumber = 1;
                _PageSize = result;
                SearchFunction(false);
            }

        }

        /// <summary>
        /// Only Return triggers a search, and it always starts from page 1.
        /// </summary>
        private void PartNumberTb_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                _PageNumber = 1;
                SearchFunction(false);
            }
        }
        /// <summary>
        /// Reloads both record dictionaries with the current _ShowInactive flag, refreshes pricing,
        /// loads component data if the shared dictionary is empty, and then fills the three
        /// component lookups. The first completed run triggers a silent search.
        /// </summary>
        private async void GetData()
        {
            SpecDataByPartNumber = GALMELIN_Quavivan.GetSpecLinksDictionaryByPartNumber(_SpecLinksTableName, _ShowInactive, "PartNumber");
            // A null result is retried after ThreadDelay until the call returns a dictionary. This
            // loop runs on the calling thread and has no retry limit.
            while (SpecDataByPartNumber == null)
            {
                // Waits between attempts so the retries are spaced out.
                Utilities.Utilities.ThreadDelay();
                SpecDataByPartNumber = GALMELIN_Quavivan.GetSpecLinksDictionaryByPartNumber(_SpecLinksTableName, _ShowInactive, "PartNumber");
            }
            //
            SpecDataBySpecAssemNum = GALMELIN_Quavivan.GetSpecLinksDictionaryByPartNumber(_SpecLinksTableName, _ShowInactive, "SpecAssemNum");
            // Same retry loop, this time for the dictionary keyed by spec assembly number.
            while (SpecDataBySpecAssemNum == null)
            {
                Utilities.Utilities.ThreadDelay();
                SpecDataBySpecAssemNum = GALMELIN_Quavivan.GetSpecLinksDictionaryByPartNumber(_SpecLinksTableName, _ShowInactive, "SpecAssemNum");
            }
            //
            await Task.Run(() =>
            {
                // The task at once marshals pricing back onto the UI thread. The await still
                // returns control to GetData's caller before the lines below run.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // Refreshes _MainWindow.PD_Pricing, which rows use for fallback names.
                    Utilities.Utilities.GetPDPricing(_MainWindow);
                });
            });
            //
            if (ComponentDataDictionary.Instance.Count == 0)
                ComponentDataDictionary.Instance.ReadComponentDataXML(_MainWindow.ComponentDataPath);

            // Walks the shared component data. Lookup entries are added but never replaced, so
            // existing entries from earlier calls stay.
            foreach (KeyValuePair<string, ComponentData> kvp in ComponentDataDictionary.Instance)
            {
                // With duplicate part numbers, the first component seen supplies the name.
                if (!ComponentNamesDictionary.ContainsKey(kvp.Value.Partnumber))
                    ComponentNamesDictionary.Add(kvp.Value.Partnumber, kvp.Value.Name);
                // True when the component lists at least one allowed attachment.
                if (!ComponentAttachmentsDictionary.ContainsKey(kvp.Value.Partnumber))
                    ComponentAttachmentsDictionary.Add(kvp.Value.Partnumber, (kvp.Value.AllowedAttachments.Count > 0));
                // With duplicate descriptions, the first part number seen is kept.
                if (!ComponentPartNumberDictionary.ContainsKey(kvp.Value.Description))
                    ComponentPartNumberDictionary.Add(kvp.Value.Description, kvp.Value.Partnumber);
            }
            // The first load redraws the list once the component lookups are filled.
            if (!_ComponentDataLoaded)
            {
                _ComponentDataLoaded = true;
                SearchFunction(true);
            }
        }

        /// <summary>
        /// Adds one read-only cell to a row. The cell copies its width, margin and alignment from
        /// the column's header button so it lines up under it, ignores hit testing so the row gets
        /// the mouse, and uses Tag to record its column name.
        /// </summary>
        private void CreateTextBoxInStackPanel(String text, String tagText, Button button, StackPanel destinationStack, Brush textColor)
        {
            TextBox tb = new TextBox
            {
                Text = text,
                Width = button.Width,
                FontWeight = FontWeights.Normal,
                IsReadOnly = true,
                Margin = button.Margin,
                BorderThickness = new Thickness(0),
                HorizontalContentAlignment = button.HorizontalContentAlignment,
                VerticalContentAlignment = VerticalAlignment.Center,
                Background = Brushes.Transparent,
                Foreground = textColor,
                IsHitTestVisible = false,
                Tag = tagText,
            };
            // The cell becomes the next child of the row, so cells must be added in header order.
            destinationStack.Children.Add(tb);
        }
        /// <summary>
        /// Flattens the dictionary into one list sorted by key, takes the requested page and builds
        /// one horizontal StackPanel per record. OrderBy and limit are accepted here, but paging
        /// uses _PageSize.
        /// </summary>
        private void PopulateSpecAssemblyList(Dictionary<string, List<SpecLookupData>> SpecDataByPartNumber, int pageNumber, string OrderBy, Double limit)
        {
            // Clears the old rows before the wait border shows, so stale rows never sit under it.
            this.LineItemsStack.Children.Clear();
            //
            this.WaitBorder.Visibility = Visibility.Visible;
            // Pauses the UI thread briefly before the row building is dispatched.
            Thread.Sleep(15);
            //
            this.Dispatcher.Invoke(new System.Action(() =>
            {
                // Work runs at ContextIdle priority. The wait border is hidden at the end of this
                // block, including after a caught exception.
                try
                {
                    // Records from all keys in one flat list. A part number with three records
                    // adds three rows in a row.
                    List<SpecLookupData> tempList = new List<SpecLookupData>();
                    // Keys sort ascending with the default string comparer. Records under one key
                    // keep their stored order.
                    var sorted = from item in SpecDataByPartNumber orderby item.Key ascending select item;
                    //
                    foreach (KeyValuePair<string, List<SpecLookupData>> kvp in sorted)
                    {
                        foreach (SpecLookupData specData in kvp.Value)
                        {
                            tempList.Add(specData);
                        }
                    }
                    //
                    int index = 0;
                    // Sets the first row number shown. With _PageSize 23 and page 3, index is 69 −
                    // 23 = 46, so rows are numbered from 47. In "all" mode it stays 0.
                    if (!(_PageSize > 1000))
                    {
                        if (_PageNumber > 1)
                        {
                            index = ((_PageSize * _PageNumber) - _PageSize);
                        }
                    }
                    //
                    _RecordCount = tempList.Count();
                    //
                    int resultCount = 1;
                    if (pageNumber > 1) resultCount = (_PageSize * (pageNumber - 1)) + 1;
                    // Skips earlier pages. With 50 records, size 23 and page 3, it skips 46 and
                    // takes the last 4. A page number of 0 gives a negative skip, which skips
                    // nothing.
                    var range = tempList.Skip((pageNumber - 1) * _PageSize).Take(_PageSize);
                    foreach (var item in range)
                    {
                        StackPanel lineItem = new StackPanel()
                        {
                            Orientation = Orientation.Horizontal,
                            Background = Brushes.White,
                            Margin = new Thickness(0, 0, 0, 3),
                            VerticalAlignment = VerticalAlignment.Top,
                            Tag = item,
                        };
                        // Every cell uses the same default brush, except the name, which can
                        // switch to blue.
                        Brush bTextColor = _TextColor;
                        // Running row number across pages.
                        CreateTextBoxInStackPanel((index + 1).ToString(), "Number", NumberBtn, lineItem, bTextColor);
                        CreateTextBoxInStackPanel(item.ID.ToString(), "ID", IDBtn, lineItem, bTextColor);
                        CreateTextBoxInStackPanel(item.PartNumber, "PartNumber", PartNumberBtn, lineItem, bTextColor);
                        CreateTextBoxInStackPanel(item.SpecAssemblyNum, "SpecAssemblyNum", SpecAssemblyNumBtn, lineItem, bTextColor);
                        // The IPEMA column always shows a placeholder.
                        CreateTextBoxInStackPanel("---", "IPEMANum", IPEMANumBtn, lineItem, bTextColor);

                        bool attachments = false;
                        // Part numbers missing from component data count as having no attachments.
                        if (ComponentAttachmentsDictionary.ContainsKey(item.PartNumber)) attachments = ComponentAttachmentsDictionary[item.PartNumber];

                        String description = "---";
                        // The component name wins. Otherwise the pricing name is used, but only
                        // when the record's own Description is empty. If neither applies, "---" is
                        // shown.
                        if (ComponentNamesDictionary.ContainsKey(item.PartNumber))
                        {
                            description = ComponentNamesDictionary[item.PartNumber];
                        }
                        else
                        {
                            if (_MainWindow.PD_Pricing.ContainsKey(item.PartNumber) && item.Description == string.Empty) description = _MainWindow.PD_Pricing[item.PartNumber].Name;
                        }


                        CreateTextBoxInStackPanel(description, "Name", DescriptionBtn, lineItem, (attachments) ? Brushes.Blue : bTextColor);
                        CreateTextBoxInStackPanel((item.Active == true) ? "Yes" : "No", "Active", ActiveBtn, lineItem, bTextColor);

                        // Only administrators get the delete and copy buttons. Each carries its
                        // record in Tag for the click handlers.
                        if (_AdministratorRights)
                        {
                            Button delBtn = new Button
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
                            // Deleting is further blocked in DeleteBtn_Click while the edit panel
                            // is active.
                            delBtn.Click += DeleteBtn_Click;
                            delBtn.FontWeight = FontWeights.Bold;
                            delBtn.Foreground = Converter.GetBrushFromHexString("#FF0080C0");
                            lineItem.Children.Add(delBtn);
                        }
                        if (_AdministratorRights)
                        {
                            Button copyBtn = new Button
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
                            // Copying only remembers the record. PasteBtn puts it in the edit
                            // fields.
                            copyBtn.Click += CopyBtn_Click;
                            lineItem.Children.Add(copyBtn);
                        }
                        //
                        Button pdfBtn = new Button
                        {
                            Content = "\uEA90",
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
                            ToolTip = "Open Linked PDF",
                            Tag = item.SpecAssemblyNum.Trim()
                        };
                        // Tag holds the trimmed spec assembly number, which PDFBtn_Click passes to
                        // FTPLinkDownload as the PDF file's base name.
                        pdfBtn.Click += PDFBtn_Click;
                        //
                        lineItem.Children.Add(pdfBtn);
                        //
                        lineItem.MouseEnter += LineItemStack_MouseEnter;
                        // Rows start with a white background, and leaving a row restores it.
                        lineItem.MouseLeave += LineItemStack_MouseLeave;
                        // Only administrators can click a row to load it into the edit panel.
                        if (_AdministratorRights) lineItem.MouseDown += LineItemStack_MouseDown;

                        // Rows are appended in list order, matching the row numbers in the first
                        // cell.
                        this.LineItemsStack.Children.Add(lineItem);
                        index++;
                    }

                    //
                    if (!(_PageSize > 1000))
                    {
                        // Paged mode shows "[page size] total", for example "[23] 140". "All" mode
                        // shows just the total.
                        Link_CountTb.Text = string.Format("[{0}] {1}", _PageSize, _RecordCount);
                    }
                    else
                    {
                        Link_CountTb.Text = string.Format("{0}", _RecordCount);
                    }
                }
                catch (Exception ex)
                {
                    // Errors are only written to the console, and the list stays as far as it was
                    // built.
                    Console.WriteLine(ex.Message);
                }
                //
                this.WaitBorder.Visibility = Visibility.Hidden;
            }), System.Windows.Threading.DispatcherPriority.ContextIdle);
        }
        //
        private void PDFBtn_Click(object sender, RoutedEventArgs e)
        {
            // A PDF button with an empty or missing tag does nothing.
            try
            {
                if (sender is Button && (sender as Button).Tag != null)
                {
                    String SelectedText = (sender as Button).Tag.ToString();
                    // Passes true so the file opens once it is available locally.
                    if (SelectedText != null && SelectedText != string.Empty) FTPLinkDownload(SelectedText, true);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Keeps a reference to the row's record, not a copy of it.
        /// </summary>
        private void CopyBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button Btn = (sender as Button);
                if (Btn.Tag is SpecLookupData)
                {
                    _ClipboardItem = (Btn.Tag as SpecLookupData);
                }
            }
        }
        /// <summary>
        /// Asks for confirmation, then deletes through GALMELIN_Quavivan and reloads. Clicks are
        /// ignored while the edit panel is active.
        /// </summary>
        private void DeleteBtn_Click(object sender, RoutedEventArgs e)
        {
            if (!_AddItemMode)
            {
                if (sender is Button)
                {
                    Button Btn = (sender as Button);
                    if (Btn.Tag is SpecLookupData)
                    {
                        SpecLookupData specLink = (Btn.Tag as SpecLookupData);
                        // The prompt shows the record as "spec assembly number[part number]".
                        String question = string.Format("Are you sure you want to delete the item '{0}[{1}]' ?", specLink.SpecAssemblyNum, specLink.PartNumber);

                        MessageBoxResult result = System.Windows.MessageBox.Show(question, "Delete Item", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (result == MessageBoxResult.Yes)
                        {
                            // Deletes only when the record's part number is still a key in the
                            // loaded dictionary.
                            if (SpecDataByPartNumber.ContainsKey(specLink.PartNumber))
                            {
                                GALMELIN_Quavivan.DeleteSpecLink(_SpecLinksTableName, specLink);
                                // The beep sequence is only audible feedback and only runs when
                                // debug beeps are on.
                                if (PDU.Instance.DebugBeep)
                                {
                                    Console.Beep(1100, 40);
                                    Console.Beep(800, 40);
                                    Console.Beep(500, 40);
                                }
                                // Reload and search both run so the deleted row disappears from
                                // the current filter.
                                GetData();
                                SearchFunction(false);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Loads the clicked record into the edit panel and enters edit mode. Because EditIDTb then
        /// holds a number, SubmitBtn_Click takes the update branch.
        /// </summary>
        private void LineItemStack_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!_AddItemMode)
            {
                if (sender is StackPanel)
                {
                    StackPanel sStack = sender as StackPanel;
                    if (sStack.Tag is SpecLookupData)
                    {
                        SpecLookupData pnData = sStack.Tag as SpecLookupData;
                        //
                        EditIDTb.Text = pnData.ID.ToString();
                        // The ID cannot be edited, since it picks which record an update writes
                        // to.
                        EditIDTb.IsEnabled = false;
                        //
                        EditPartNumberTb.Text = pnData.PartNumber;
                        EditSpecAssemblyNumTb.Text = pnData.SpecAssemblyNum;
                        //
                        EditIPEMANumTb.Text = "---";
                        EditSpecIDTb.Text = pnData.SpecID.ToString();
                        // Index 0 means active and 1 means inactive. SubmitBtn_Click reads the
                        // same mapping.
                        EditActiveCb.SelectedIndex = (pnData.Active) ? 0 : 1;
                        //
                        _AddItemMode = true;
                        // Number is display-only in edit mode.
                        EditNumberTb.IsEnabled = false; EditNumberTb.IsTabStop = false;
                        SubmitBtn.IsEnabled = true; SubmitBtn.Opacity = 1;
                        ViewLinkBtn.IsEnabled = true; ViewLinkBtn.Opacity = 1;
                        CancelBtn.IsEnabled = true; CancelBtn.Opacity = 1;
                        // Makes these fields editable and white. SpecID stays read-only in this
                        // mode.
                        List<TextBox> addToActiveList = new List<TextBox> { EditPartNumberTb, EditSpecAssemblyNumTb, EditIPEMANumTb };
                        foreach (TextBox tb in addToActiveList) { tb.Background = Brushes.White; tb.IsReadOnly = false; }
                        EditActiveCb.IsEnabled = true;
                        //
                        this.EditPartNumberTb.Focus();
                    }
                }
            }
        }
        /// <summary>
        /// Restores the row's background. It clears the panel to dashes only while no item is
        /// pinned.
        /// </summary>
        private void LineItemStack_MouseLeave(object sender, MouseEventArgs e)
        {
            if (!_AddItemMode)
            {
                if (sender is StackPanel)
                {
                    if (_ActiveItem.PartNumber == "N/A")
                    {
                        ClearLineItemDetailStack(true);
                    }

                    StackPanel sStack = sender as StackPanel;
                    sStack.Background = Brushes.White;
                    //
                }
            }
        }
        /// <summary>
        /// Previews the hovered record in the edit panel and highlights its row. This runs only
        /// outside edit mode and while no item is pinned.
        /// </summary>
        private void LineItemStack_MouseEnter(object sender, MouseEventArgs e)
        {
            if (!_AddItemMode)
            {
                if (sender is StackPanel && _ActiveItem.PartNumber == "N/A")
                {
                    StackPanel sStack = sender as StackPanel;
                    if (sStack.Tag is SpecLookupData)
                    {
                        // Resets the panel first, so fields the preview does not fill (such as
                        // IPEMA) show dashes.
                        ClearLineItemDetailStack(true);
                        SpecLookupData pnData = sStack.Tag as SpecLookupData;
                        UpdateLineItemDetailStack(pnData, true);
                        sStack.Background = Converter.GetBrushFromHexString("#FF9FE6FF");
                    }
                }
            }
        }
        /// <summary>
        /// Copies a record into the edit fields. AddDescription true fills Number with a dash and
        /// shows the ID. False empties both, so a later submit sees no ID and creates a new record.
        /// </summary>
        private void UpdateLineItemDetailStack(SpecLookupData item, bool AddDescription)
        {
            this.EditPartNumberTb.Text = item.PartNumber;
            if (AddDescription)
            {
                this.EditNumberTb.Text = "---";
                this.EditIDTb.Text = item.ID.ToString();
            }
            else
            {
                this.EditNumberTb.Text = string.Empty;
                this.EditIDTb.Text = string.Empty;
            }
            this.EditSpecAssemblyNumTb.Text = item.SpecAssemblyNum;
            //
            this.EditSpecIDTb.Text = item.SpecID.ToString();
            // Index 0 means active and 1 means inactive, the same mapping SubmitBtn_Click reads.
            this.EditActiveCb.SelectedIndex = (item.Active) ? 0 : 1;
        }
        /// <summary>
        /// Pasting always clears the ID. After a row click, a paste then turns the submit into an
        /// add instead of an update.
        /// </summary>
        private void PasteBtn_Click(object sender, RoutedEventArgs e)
        {
            UpdateLineItemDetailStack(_ClipboardItem, false);
        }
        /// <summary>
        /// Reloads from the table, then reapplies the current filters and page.
        /// </summary>
        private void RefreshSearchResults()
        {
            GetData();
            SearchFunction(false);
        }
        private void RefreshBtn_Click(object sender, RoutedEventArgs e)
        {
            RefreshSearchResults();
        }
        /// <summary>
        /// Stops the shared timer and resets StatusTb to empty black text.
        /// </summary>
        private void DelayTimer_Tick(Object myObject, EventArgs myEventArgs)
        {
            DelayTimer.Stop();
            StatusTb.Foreground = Brushes.Black;
            StatusTb.Text = string.Empty;
        }
        /// <summary>
        /// Shows text in StatusTb until the timer ticks. Command "+" appends the text with a space
        /// and extends the interval, so 2000 plus a delay of 1000 gives 3000. Any other command
        /// replaces both the text and the interval.
        /// </summary>
        private void DelayTimer_Write(String text, String command, Brush colorBrush, int delay)
        {
            StatusTb.Foreground = colorBrush;
            DelayTimer.Enabled = true;
            if (command == "+") DelayTimer.Interval += delay;
            else
                DelayTimer.Interval = delay;
            DelayTimer.Start();
            DelayTimer.Tick += new EventHandler(DelayTimer_Tick);
            if (command == "+")
            {
                if (StatusTb.Text != string.Empty) StatusTb.Text += " " + text;
                else StatusTb.Text += text;
            }
            else
                StatusTb.Text = text;
        }
        #endregion
        //
        #region SORT BUTTONS
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Sizes are rounded to whole pixels before they are compared and used.
            Double newWidth = Math.Round(this.ActualWidth, 0);
            Double newHeight = Math.Round(this.ActualHeight, 0);

            // The scroller grows by as much as the window exceeds its minimum, minus 10. With
            // window MinHeight 600, scroller MinHeight 400 and height 800, this gives 400 + 800 −
            // 600 − 10 = 590.
            double diff = ResultsScroller.MinHeight + newHeight - this.MinHeight - 10;
            if (newHeight <= this.MaxHeight && newHeight >= this.MinHeight)
            {
                ResultsScroller.Height = diff;
                ResultsScroller.MaxHeight = diff;
            }

            // At the window's minimum height, the scroller returns to its own minimum.
            if (Math.Round(this.Height, 0) == Math.Round(this.MinHeight, 0))
            {
                ResultsScroller.Height = ResultsScroller.MinHeight; ResultsScroller.UpdateLayout();
            }
        }

        /// <summary>
        /// The clicked button's Tag becomes _ActiveSearch. The list is then redrawn without a beep.
        /// </summary>
        private void SortBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button && (sender as Button).Tag != null)
            {
                Button Btn = (sender as Button);
                _ActiveSearch = Btn.Tag.ToString();
                SearchFunction(true);
            }
        }
        //
        #endregion
        //
        #region SEARCH FUNCTION
        private void SearchFunction(bool silent)
        {
            // Builds TempPartNumberDictionary from the search boxes and draws the current page.
            // Both boxes empty shows everything. Only part number filters keys by a
            // case-insensitive substring. Only description matches component descriptions. Both
            // filled leaves the result empty.
            try
            {
                TempPartNumberDictionary = new Dictionary<string, List<SpecLookupData>>();
                // With no filter, the full dictionary itself is used, not a copy.
                if (PartNumberTb.Text == string.Empty && DescriptionTb.Text == string.Empty) TempPartNumberDictionary = SpecDataByPartNumber;
                else if (PartNumberTb.Text != string.Empty && DescriptionTb.Text == string.Empty)
                {
                    foreach (KeyValuePair<string, List<SpecLookupData>> kvp in SpecDataByPartNumber)
                    {
                        // The text is trimmed and uppercased on both sides, so "abc" matches the
                        // key "XABC-1".
                        if (kvp.Key.ToUpper().Contains(PartNumberTb.Text.Trim().ToUpper()))
                        {
                            if (!TempPartNumberDictionary.ContainsKey(kvp.Key))
                            {
                                TempPartNumberDictionary.Add(kvp.Key, kvp.Value);
                            }
                        }
                    }
                }
                else if (PartNumberTb.Text == string.Empty && DescriptionTb.Text != string.Empty)
                {
                    foreach (KeyValuePair<string, string> kvp in ComponentPartNumberDictionary)
                    {
                        if (kvp.Key.ToUpper().Contains(DescriptionTb.Text.Trim().ToUpper()))
                        {
                            // A description match only counts if that part number has spec links
                            // loaded. Two matching descriptions for one part add it once.
                            if (!TempPartNumberDictionary.ContainsKey(kvp.Value) && SpecDataByPartNumber.ContainsKey(kvp.Value))
                            {
                                TempPartNumberDictionary.Add(kvp.Value, SpecDataByPartNumber[kvp.Value]);
                            }
                        }
                    }
                }
                //
                PopulateSpecAssemblyList(TempPartNumberDictionary, _PageNumber, _ActiveSearch, _PageSize);
                // Silent searches skip the debug beep.
                if (!silent)
                {
                    if (PDU.Instance.DebugBeep) Console.Beep(1100, 39);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged to the console, and the list keeps its previous rows.
                Console.WriteLine(ex.Message);
            }
        }
        private void SearchBtn_Click(object sender, RoutedEventArgs e)
        {
            _PageNumber = 1;
            SearchFunction(false);
        }
        /// <summary>
        /// Blanks every edit field and clears the Active selection. Dashes are used for the idle
        /// display, and empty text for a new entry.
        /// </summary>
        private void ClearLineItemDetailStack(bool dashes)
        {
            List<TextBox> fields = new List<TextBox> { EditIDTb, EditNumberTb, EditPartNumberTb, EditSpecAssemblyNumTb, EditIPEMANumTb, EditSpecIDTb };
            EditActiveCb.SelectedIndex = -1;
            foreach (TextBox tb in fields)
            {
                if (dashes) tb.Text = "---";
                else tb.Text = string.Empty;
            }
        }
        //
        private void ResetSearch()
        {
            // Clears both filters and returns to page 1 before reloading.
            _PageNumber = 1;
            this.PartNumberTb.Text = string.Empty;
            this.DescriptionTb.Text = string.Empty;
            GetData();
            // Reset redraws page 1 from the full dictionary and points TempPartNumberDictionary at
            // it, so the paging buttons move through the full list.
            TempPartNumberDictionary = SpecDataByPartNumber;
            // Draws page 1 from the full dictionary.
            PopulateSpecAssemblyList(SpecDataByPartNumber, 1, _ActiveSearch, _PageSize);
        }
        //
        #endregion
        //
        #region BUTTONS/LABELS
        private void ResetBtn_Click(object sender, RoutedEventArgs e)
        {
            ResetSearch();
        }
        /// <summary>
        /// Opens the panel for a new record. The fields are emptied rather than dashed, so
        /// SubmitBtn_Click sees no ID and takes the add branch.
        /// </summary>
        private void AddNewBtn_Click(object sender, RoutedEventArgs e)
        {
            _AddItemMode = true;
            ClearLineItemDetailStack(false);
            // ID and Number are assigned elsewhere, so they cannot be edited or tabbed into.
            EditIDTb.IsEnabled = false; EditIDTb.IsTabStop = false;
            EditNumberTb.IsEnabled = false; EditNumberTb.IsTabStop = false;
            //
            PasteBtn.IsEnabled = true; PasteBtn.Opacity = 1;
            ViewLinkBtn.IsEnabled = true; ViewLinkBtn.Opacity = 1;
            SubmitBtn.IsEnabled = true; SubmitBtn.Opacity = 1;
            CancelBtn.IsEnabled = true; CancelBtn.Opacity = 1;
            //
            List<TextBox> addToActiveList = new List<TextBox> { EditPartNumberTb, EditSpecAssemblyNumTb, EditSpecIDTb };
            foreach (TextBox tb in addToActiveList) { tb.Background = Brushes.White; tb.IsReadOnly = false; }
            // New records default to active.
            EditActiveCb.IsEnabled = true; EditActiveCb.SelectedIndex = 0;
            //
            this.EditPartNumberTb.Focus();
        }
        //
        private void CancelSave()
        {
            // Leaves edit mode and returns the panel to its idle state: dashed fields, dimmed
            // action buttons and read-only white-smoke inputs.
            _AddItemMode = false;
            ClearLineItemDetailStack(true);
            EditNumberTb.IsEnabled = true; EditNumberTb.IsTabStop = true;
            PasteBtn.IsEnabled = false; PasteBtn.Opacity = 0.5;
            SubmitBtn.IsEnabled = false; SubmitBtn.Opacity = 0.5;
            ViewLinkBtn.IsEnabled = false; ViewLinkBtn.Opacity = 0.5;
            CancelBtn.IsEnabled = false; CancelBtn.Opacity = 0.5;
            //
            EditPartNumberTb.IsEnabled = true;
            List<TextBox> addToReadOnlyList = new List<TextBox> { EditPartNumberTb, EditSpecAssemblyNumTb, EditSpecIDTb };
            foreach (TextBox tb in addToReadOnlyList) { tb.Background = Brushes.WhiteSmoke; tb.IsReadOnly = true; }

            EditActiveCb.IsEnabled = false;
        }
        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            CancelSave();
        }
        /// <summary>
        /// An ID other than empty or "---" means update. Otherwise a new record is added. Both
        /// paths require a part number and a spec assembly number longer than one character. If
        /// that check fails, nothing is saved and the panel stays in edit mode.
        /// </summary>
        private void SubmitBtn_Click(object sender, RoutedEventArgs e)
        {
            //UPDATE EXISTING
            if (EditIDTb.Text != string.Empty && EditIDTb.Text != "---")
            {
                // ItemID is left empty. SpecID starts at 0 and is replaced by the parsed field
                // below.
                SpecLookupData saveItem = new SpecLookupData()
                {
                    ItemID = string.Empty,
                    SpecID = 0,
                    SpecAssemblyNum = this.EditSpecAssemblyNumTb.Text.Trim(),
                    PartNumber = this.EditPartNumberTb.Text.Trim()
                };
                //
                int id; int.TryParse(this.EditIDTb.Text.Trim(), out id);
                // An ID that fails to parse becomes 0.
                saveItem.ID = id;
                int specID; int.TryParse(this.EditSpecIDTb.Text.Trim(), out specID);
                // SpecID text that fails to parse becomes 0.
                saveItem.SpecID = specID;
                //
                if (this.EditActiveCb.SelectedIndex == 0) saveItem.Active = true;
                else saveItem.Active = false;
                //
                if (saveItem.PartNumber.Length > 1 && saveItem.SpecAssemblyNum.Length > 1)
                {
                    // Writes the changed record, and on success the panel returns to idle.
                    GALMELIN_Quavivan.UpdateSpecLinkByPartNumber(_SpecLinksTableName, saveItem);
                    if (PDU.Instance.DebugBeep)
                    {
                        Console.Beep(1200, 40);
                        Console.Beep(1000, 40);
                    }
                    ClearLineItemDetailStack(true);
                    EditNumberTb.IsEnabled = true; EditNumberTb.IsTabStop = true;
                    PasteBtn.IsEnabled = false; PasteBtn.Opacity = 0.5;
                    SubmitBtn.IsEnabled = false; SubmitBtn.Opacity = 0.5;
                    ViewLinkBtn.IsEnabled = false; ViewLinkBtn.Opacity = 0.5;
                    CancelBtn.IsEnabled = false; CancelBtn.Opacity = 0.5;
                    // Leaving edit mode here turns hover preview and row clicks back on.
                    _AddItemMode = false;
                    //
                    GetData();
                    // Reloads so the list shows the saved values.
                    SearchFunction(false);
                }
            }
            //ADD NEW ITEM
            else
            {
                // The new record takes the panel's part number, spec assembly number, SpecID and
                // Active choice.
                SpecLookupData newItem = new SpecLookupData()
                {
                    ItemID = string.Empty,
                    SpecID = 0,
                    SpecAssemblyNum = this.EditSpecAssemblyNumTb.Text.Trim(),
                    PartNumber = this.EditPartNumberTb.Text
                };
                int specID; int.TryParse(this.EditSpecIDTb.Text.Trim(), out specID);
                newItem.SpecID = specID;
                //
                if (this.EditActiveCb.SelectedIndex == 0) newItem.Active = true;
                else newItem.Active = false;
                //
                if (newItem.PartNumber.Length > 1 && newItem.SpecAssemblyNum.Length > 1)
                {
                    // Creates the record, then resets the panel the same way the update branch
                    // does.
                    GALMELIN_Quavivan.CreateSpecLink(_SpecLinksTableName, newItem);
                    if (PDU.Instance.DebugBeep)
                    {
                        Console.Beep(1200, 40);
                        Console.Beep(1000, 40);
                    }
                    ClearLineItemDetailStack(true);
                    EditNumberTb.IsEnabled = true; EditNumberTb.IsTabStop = true;
                    PasteBtn.IsEnabled = false; PasteBtn.Opacity = 0.5;
                    SubmitBtn.IsEnabled = false; SubmitBtn.Opacity = 0.5;
                    ViewLinkBtn.IsEnabled = false; ViewLinkBtn.Opacity = 0.5;
                    CancelBtn.IsEnabled = false; CancelBtn.Opacity = 0.5;
                    _AddItemMode = false;
                    //
                    GetData();
                    // Reloads so the new record appears if it matches the current filter.
                    SearchFunction(false);
                }
            }
        }
        /// <summary>
        /// Adds ".PDF" to the name and builds the local path by plain concatenation, so
        /// KCD_WORK_Path must end in a separator. A missing file is downloaded and opened. A
        /// zero-length file is deleted so the next call downloads it again. Any other existing file
        /// is opened directly.
        /// </summary>
        private void FTPLinkDownload(String url, bool Open)
        {
            url += ".PDF";
            String destinationDir = PDU.Instance.KCD_WORK_Path;
            String destinationPath = destinationDir + url;
            try
            {
                if (!Directory.Exists(destinationDir))
                {
                    // Creates the work folder on first use so the existence checks below can pass.
                    Directory.CreateDirectory(destinationDir);
                }
                //
                PlayDesignerData.PlayDesignerConfig pdc = new PlayDesignerData.PlayDesignerConfig();
                // Host, user name and password are decrypted from the PlayDesigner config with its
                // Salt. The port is fixed at 22.
                SFTPCredentials creds = new SFTPCredentials
                {
                    Host = PlayDesignerData.UTILITIES.Security.Decrypt(pdc.SFTP_Host, pdc.Salt),
                    Port = 22,
                    UserName = PlayDesignerData.UTILITIES.Security.Decrypt(pdc.SPECS_SFTP_Username, pdc.Salt),
                    Password = PlayDesignerData.UTILITIES.Security.Decrypt(pdc.SPECS_SFTP_Password, pdc.Salt),
                };
                //
                if (Directory.Exists(destinationDir) && !File.Exists(destinationPath))
                {
                    // The download is queued on the dispatcher at Render priority, so this method
                    // returns before the file arrives.
                    Dispatcher.BeginInvoke(new System.Action(() =>
                    {
                        // Fetches the file from the server's root path into the work folder.
                        Utilities.GTPWEBSRV1.SFTPDownloadSpecLink(creds, url, "/", destinationDir);
                        FileInfo file = new FileInfo(destinationPath);
                        // Opens the file only if the download produced a non-empty file and Open
                        // is true.
                        if (File.Exists(destinationPath) && file.Length > 0 && Open == true) Utilities.Utilities.Run(destinationPath);
                    }), System.Windows.Threading.DispatcherPriority.Render);
                }
                //A zero-length local copy is deleted so it can be downloaded again
                else if (Directory.Exists(destinationDir) && File.Exists(destinationPath))
                {
                    //
                    bool zeroLength = false;
                    // FileShare.ReadWrite lets the length check succeed even while another handle
                    // has the file open for writing.
                    using (FileStream fs = System.IO.File.Open(destinationPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        Int32 fileLength = (int)fs.Length;
                        if (fileLength == 0) zeroLength = true;
                    }
                    //
                    if (zeroLength)
                    {
                        // Delete errors are swallowed. A file that cannot be deleted stays
                        // zero-length, and later calls try again.
                        try { System.IO.File.Delete(destinationPath); }
                        catch { }

                        if (PDU.Instance.DebugBeep) Console.Beep();
                    }
                    else
                    {
                        FileInfo file = new FileInfo(destinationPath);
                        // An existing non-empty copy is opened without contacting the server.
                        if (File.Exists(destinationPath) && file.Length > 0 && Open == true) Utilities.Utilities.Run(destinationPath);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        private void ViewLinkBtn_Click(object sender, RoutedEventArgs e)
        {
            // Uses whatever spec assembly number is in the edit field, including one typed but not
            // yet saved.
            FTPLinkDownload(EditSpecAssemblyNumTb.Text.Trim(), true);
        }
        private void ToggleInactiveBtn_Click(object sender, RoutedEventArgs e)
        {
            // Flips the inactive filter, then reloads both dictionaries with the new flag and
            // redraws silently.
            _ShowInactive = !_ShowInactive;
            GetData();
            SearchFunction(true);
        }
        /// <summary>
        /// Copies every loaded record, not just the current filter, to the clipboard as
        /// tab-separated text with a header row. Nothing is copied when no records are loaded.
        /// </summary>
        private void ExportAllSpecLinks_Click(object sender, RoutedEventArgs e)
        {
            if (SpecDataByPartNumber.Count > 0)
            {
                String csvString; csvString = string.Format("Part_Number\tDescription\tSpec. Assembly #\tActive\n");
                foreach (KeyValuePair<string, List<SpecLookupData>> kvp in SpecDataByPartNumber)
                {
                    foreach (SpecLookupData item in kvp.Value)
                    {
                        // Parts with no component entry get an empty description.
                        String description = (ComponentNamesDictionary.ContainsKey(item.PartNumber)) ? ComponentNamesDictionary[item.PartNumber] : string.Empty;
                        // Active is written as "True" or "False".
                        csvString += String.Format("{0}\t{1}\t{2}\t{3}\n", item.PartNumber, description, item.SpecAssemblyNum, item.Active.ToString());
                    }
                }
                Clipboard.SetData(DataFormats.Text, csvString);
                Utilities.Speech.Say("Specification Links added to clipboard", 2);
            }
        }
        private void ExportUnlisted_Click(object sender, RoutedEventArgs e)
        {
            // Lists components that have no spec link, so they can be copied to the clipboard.
            List<ComponentData> parts = new List<ComponentData>();
            //
            foreach (KeyValuePair<string, ComponentData> kvp in ComponentDataDictionary.Instance)
            {
                // Keeps components whose Obsolete is exactly "No". It skips part numbers
                // containing "TOOL-" (case-sensitive) or "BERM", families containing "POSTS" or
                // "POST CAPS", and file names containing "_Contour_PlaySystem".
                if (kvp.Value.Obsolete == "No" && !kvp.Value.Partnumber.Contains("TOOL-")
                    && !kvp.Value.Partnumber.ToUpper().Contains("BERM") && !kvp.Value.Family.ToUpper().Contains("POSTS")
                    && !kvp.Value.Family.ToUpper().Contains("POST CAPS") && !kvp.Value.FileName.Contains("_Contour_PlaySystem"))
                {
                    //
                    if (!SpecDataByPartNumber.ContainsKey(kvp.Value.Partnumber)) parts.Add(kvp.Value);
                }
            }
            //
            String csvString; csvString = string.Format("Result Count: {0}\n\n", parts.Count);
            //
            csvString += string.Format("Part_Number\tFilename\tName\n");
            // The output starts with a result count line and a header row, followed by one
            // tab-separated line per component.
            foreach (ComponentData cd in parts)
            {
                csvString += String.Format("{0}\t{1}\t{2}\n", cd.Partnumber, cd.FileName, cd.Name);
            }
            Clipboard.SetData(DataFormats.Text, csvString);
            Utilities.Speech.Say("Component Data Items without Specification Links added to clipboard", 2);
        }
        #endregion
        //
        #region NAVIGATION
        //
        //
        private void FirstBtn_Click(object sender, RoutedEventArgs e)
        {
            // Redraws only when not already on page 1, using the last search's filtered
            // dictionary.
            if (_PageNumber != 1)
            {
                _PageNumber = 1;
                PopulateSpecAssemblyList(TempPartNumberDictionary, _PageNumber, _ActiveSearch, _PageSize);
            }
        }
        private void PrevBtn_Click(object sender, RoutedEventArgs e)
        {
            // Stops at page 1.
            if ((_PageNumber - 1) >= 1)
            {
                _PageNumber--;
                PopulateSpecAssemblyList(TempPartNumberDictionary, _PageNumber, _ActiveSearch, _PageSize);
            }
        }
        private void NextBtn_Click(object sender, RoutedEventArgs e)
        {
            // _RecordCount / _PageSize is integer division, so this counts only full pages. With
            // 50 records and size 23 it gives 2. From page 2 the else branch calls LastEntry,
            // which moves to page 3.
            double lastPage = Math.Ceiling(Convert.ToDouble(_RecordCount / _PageSize));
            if ((_PageNumber + 1) <= Convert.ToInt32(lastPage))
            {
                _PageNumber++;
                PopulateSpecAssemblyList(TempPartNumberDictionary, _PageNumber, _ActiveSearch, _PageSize);
            }
            else LastEntry();
        }
        /// <summary>
        /// Finds the last page by real division rounded up, so 50 records at 23 per page gives
        /// ceiling(2.17) = 3. With zero records the page number becomes 0.
        /// </summary>
        private void LastEntry()
        {
            double totalRecordsDbl = Convert.ToDouble(_RecordCount);
            double pageSizeDbl = Convert.ToDouble(_PageSize);
            double totalPagesDbl = totalRecordsDbl / pageSizeDbl;
            double last = Math.Ceiling(totalPagesDbl);
            if (last < totalPagesDbl) last++;
            // Redraws only when not already on the last page.
            if (_PageNumber != Convert.ToInt32(last))
            {
                _PageNumber = Convert.ToInt32(last);
                PopulateSpecAssemblyList(TempPartNumberDictionary, _PageNumber, _ActiveSearch, _PageSize);
            }
        }
        /// <summary>
        /// Goes to the last page of the last search's filtered list.
        /// </summary>
        private void LastBtn_Click(object sender, RoutedEventArgs e)
        {
            LastEntry();
        }
        #endregion
    }
}
