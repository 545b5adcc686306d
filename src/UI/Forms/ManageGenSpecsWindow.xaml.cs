/*
 * Shows the rows of the general specifications table as a paged list, fills a detail panel from
 * the chosen row, and lets the user add, update or delete an entry after a Yes/No prompt.
 * _GenSpecsDictionary is the shared copy of the table: InitializeSQLData loads it,
 * PopulateListView builds rows from it, and every write reloads it. After each write the code
 * first resets the panel through CancelSpecBtn_Click and then rebuilds the list through
 * ApplyFilter. Paging runs on _PageNumber, _PageSize and _RecordCount, and F7 tags the chosen
 * row's name into TaggedItems.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;

namespace PurchaseManager.UI.Forms
{
    public partial class ManageGenSpecsWindow : Window
    {
        private int _ImageWidth = 640;
        private int _ImageHeight = 394;
        private double _AspectRatio = 0.0;
        private bool _EditGenSpec = false;
        /// <summary>
        /// Table name passed to every GALMELIN_Quavivan call in this window, for reads and writes
        /// alike.
        /// </summary>
        private string _GeneralSpecsTable = "Specifications.General";

        /// <summary>
        /// One-based page currently shown; the navigation buttons move it, and a non-empty filter
        /// text sets it back to 1.
        /// </summary>
        private int _PageNumber = 1;
        /// <summary>
        /// Rows per page as last used by PopulateListView, which switches it between _MaxPageSize
        /// and 10000; NextBtn_Click and LastBtn_Click divide by this value.
        /// </summary>
        private int _PageSize = 400;
        /// <summary>
        /// Page size with no filter text, and also the dictionary count at which the navigation
        /// buttons appear.
        /// </summary>
        private int _MaxPageSize = 400;
        /// <summary>
        /// Count of ordered specs from the last PopulateListView call, used to work out the last
        /// page.
        /// </summary>
        private int _RecordCount = 0;

        /// <summary>
        /// Keyed by the name shown in each row. It starts empty and each reload path ends non-null
        /// (falling back to an empty dictionary), so Count and ContainsKey can be called on it.
        /// </summary>
        private Dictionary<string, GeneralSpecType> _GenSpecsDictionary   = new Dictionary<string, GeneralSpecType>(); 
        private GeneralSpecType                     _SelectedSpec         = new GeneralSpecType();
        /// <summary>
        /// The row picked last in the current list, or null after CancelSpecBtn_Click; save and
        /// delete choose their path by whether this is set.
        /// </summary>
        private ListViewItem                        _SelectedListViewItem = null;
        private MainWindow                          _MainWindow;
        /// <summary>
        /// Names tagged with F7; the key handler adds a name only if it is absent, so each name
        /// appears at most once.
        /// </summary>
        private List<string>                        _TaggedItems          = new List<string>();
        /// <summary>
        /// Name text of the picked row; while it is empty, F7 does nothing.
        /// </summary>
        private string                              _TaggedItem           = string.Empty;

        /// <summary>
        /// Set on key down and cleared on key up by the list's key handlers.
        /// </summary>
        private bool _LeftShiftDown = false;
        private bool _LeftCTRLDown  = false;
        /// <summary>
        /// True only when the user's ManageGeneralSpecs permission equals PermissionLevel.Enabled.
        /// </summary>
        private bool _AdminRights   = false;

        /// <summary>
        /// Returns the list object itself, so a caller sees tags added later, and assigning a new
        /// list changes where F7 writes.
        /// </summary>
        public List<string> TaggedItems { get { return _TaggedItems; } set { _TaggedItems = value; } }
        public string       ErrorMessage { get; set; }

        public ManageGenSpecsWindow(MainWindow mw) 
        {
            this.InitializeComponent();

            _MainWindow = mw;
            // The button stack stays hidden and Delete stays dimmed and disabled until a row is
            // picked or Add is pressed.
            GeneralSpecBtnStack.Visibility = Visibility.Hidden;
            DeleteGenSpecBtn.Opacity = 0.5;
            DeleteGenSpecBtn.IsEnabled = false;
            if (mw.UserPermissions.ManageGeneralSpecs == (int)PermissionLevel.Enabled) _AdminRights = true;

            // First load: no prompt, and the filter buttons are left as they are.
            InitializeSQLData(false, false);
        }

        /// <summary>
        /// With confirm true the user is asked before the table is read again; hidebutton is passed
        /// on to ApplyFilter to swap the filter buttons.
        /// </summary>
        private void InitializeSQLData(bool confirm, bool hidebutton)
        {
            bool refresh = false;

            // If the user answers No, the dictionary is kept as it is, but ApplyFilter below still
            // rebuilds the list from it.
            if (confirm)
            {
                string message = string.Format("Refresh SQL Data?");
                MessageBoxResult result = MessageBox.Show(message, "Refresh SQL Data", MessageBoxButton.YesNo, MessageBoxImage.Question);

                if (result == MessageBoxResult.Yes)
                {
                    refresh = true;
                }
            }
            else refresh = true;

            if (refresh)
            {
                _GenSpecsDictionary = GALMELIN_Quavivan.GetGeneralSpecifications(_GeneralSpecsTable);

                // A null dictionary is retried once after a delay, on the calling (UI) thread. If
                // it is still null, the list is shown empty.
                if (_GenSpecsDictionary == null)
                {
                    Utilities.Utilities.ThreadDelay();
                    _GenSpecsDictionary = GALMELIN_Quavivan.GetGeneralSpecifications(_GeneralSpecsTable) ?? new Dictionary<string, GeneralSpecType>();
                }
            }

            ApplyFilter(hidebutton);
        }

        /// <summary>
        /// Rebuilds every row from _GenSpecsDictionary in SortOrder, then shows one page of them.
        /// Each call creates new ListViewItem objects, so a background set on an earlier row, such
        /// as the F7 highlight, does not carry over to the new rows.
        /// </summary>
        private void PopulateListView(string filter, int pageNumber)
        {
            GenSpecListView.Items.Clear();

            List<GeneralSpecType> specs = new List<GeneralSpecType>();

            // Example: 399 specs hide the navigation buttons; 400 or more show them and indent the
            // button stack by 9.
            if (_GenSpecsDictionary.Count < _MaxPageSize)
            {
                NavigationButtons.Visibility = Visibility.Collapsed;
                GenSpecBtnStack.Margin = new Thickness(0);
            }
            else
            {
                NavigationButtons.Visibility = Visibility.Visible;
                GenSpecBtnStack.Margin = new Thickness(9,0,0,0);
            }

            // A non-empty filter only raises the page size to 10000, so up to 10000 specs fit on
            // page 1; both branches order the same specs by SortOrder.
            if (filter != string.Empty)
            {
                _PageSize = 10000;
                var q = from gs in _GenSpecsDictionary.Values
                        orderby gs.SortOrder
                        select gs;
                specs = q.ToList();
            }
            else
            {
                _PageSize = _MaxPageSize;
                var q = from gs in _GenSpecsDictionary.Values
                        orderby gs.SortOrder
                        select gs;
                specs = q.ToList();
            }

            _RecordCount = specs.Count();

            // Numbering continues across pages: with 400 per page, page 3 starts at 400 * 2 + 1 =
            // 801.
            int rowNumber = 1;
            if (pageNumber > 1)
                rowNumber = (_PageSize * (pageNumber - 1)) + 1;

            // Example: 950 specs, page 3, size 400 skips 800 and takes the last 150.
            var Items = specs.Skip((pageNumber - 1) * _PageSize).Take(_PageSize);

            foreach (GeneralSpecType gs in Items)
            {
                // With hit testing off, clicks pass the text boxes by and land on the
                // ListViewItem, which raises the selection handlers.
                StackPanel sp = new StackPanel()
                {
                    Orientation      = Orientation.Horizontal,
                    IsHitTestVisible = false
                };

                TextBox rowNumTb = new TextBox()
                {
                    BorderThickness      = new Thickness(0),
                    Margin               = new Thickness(0),
                    FontWeight           = FontWeights.Normal,
                    FontSize             = 12,
                    Background           = Brushes.Transparent,
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left,
                    Text                 = rowNumber.ToString(),
                    Width                = 30
                };
                sp.Children.Add(rowNumTb);

                ++rowNumber;

                // The name box must stay at Children[1]; the selection, display, save and delete
                // code all read the name from that index.
                TextBox nameTb = new TextBox()
                {
                    Text                 = gs.Name,
                    BorderThickness      = new Thickness(0),
                    Margin               = new Thickness(0),
                    FontWeight           = FontWeights.Normal,
                    FontSize             = 12,
                    Background           = Brushes.Transparent,
                    Width                = 250,
                    Foreground           = Brushes.Black,
                    TextWrapping         = TextWrapping.WrapWithOverflow
                };
                sp.Children.Add(nameTb);

                ListViewItem lvi = new ListViewItem() 
                {
                    Content = sp
                };

                GenSpecListView.Items.Add(lvi);
            }
        }

        /// <summary>
        /// Picking a row turns on edit mode, enables Delete and disables Add, then fills the detail
        /// panel. Because _EditGenSpec is already true here, DisplayGenSpecData makes the text
        /// editable and shows GeneralSpecBtnStack.
        /// </summary>
        private void ListViewSelectedItemChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is ListViewItem lvi && sender is ListViewItem)
                {
                    lvi.BringIntoView();
                    // This name is what F7 tags and what save and delete later look up.
                    _TaggedItem = $"{((lvi.Content as StackPanel).Children[1] as TextBox).Text}";
                    _SelectedListViewItem = lvi;
                    _EditGenSpec = true;
                    DeleteGenSpecBtn.Opacity = 1.0;
                    DeleteGenSpecBtn.IsEnabled = true;
                    AddGenSpecBtn.Opacity = 0.5;
                    AddGenSpecBtn.IsEnabled = false;
                    ListView_KeyDown(lvi, e);
                    e.Handled = true;
                }
            }
            catch { }
        }

        /// <summary>
        /// Fills the panel without changing selection state, but only while no spec is being
        /// edited, so an entry open for editing is not overwritten.
        /// </summary>
        private void ListViewSelectedItemPreview(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is ListViewItem lvi && sender is ListViewItem)
                {
                    lvi.BringIntoView();

                    if (!_EditGenSpec)
                    {
                        ListView_KeyDown(lvi, e);
                    }

                    e.Handled = true;
                }
            }
            catch { }
        }

        /// <summary>
        /// Marks the event handled so it goes no further; nothing in the panel changes.
        /// </summary>
        private void ListViewSelectedItemPreviewClear(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is ListViewItem lvi && sender is ListViewItem)
                {
                    e.Handled = true;
                }
            }
            catch { }
        }

        /// <summary>
        /// Looks up the row's name in the dictionary and copies name, text, sort order and
        /// timestamp into the panel. Edit mode depends only on _EditGenSpec.
        /// </summary>
        private void DisplayGenSpecData(object sender, bool editItem = true)
        {
            if (sender is ListViewItem lvi)
            {
                // The key is the trimmed name text; if no entry has that key, the panel keeps
                // whatever it showed before.
                string key = ((lvi.Content as StackPanel).Children[1] as TextBox).Text.Trim();

                if (_GenSpecsDictionary.ContainsKey(key))
                {
                    GenSpecNameTb.Text = _GenSpecsDictionary[key].Name;
                    GenSpecDataTb.Text = _GenSpecsDictionary[key].Specification;

                    if (_EditGenSpec)
                    {
                        GenSpecDataTb.IsReadOnly = false;
                        GeneralSpecBtnStack.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        GenSpecDataTb.IsReadOnly = true;
                        GeneralSpecBtnStack.Visibility = Visibility.Hidden;
                    }

                    GenSpecSortOrderTb.Text = _GenSpecsDictionary[key].SortOrder.ToString();
                    GenSpecTimestampTb.Text = _GenSpecsDictionary[key].TimeStamp;
                }
            }
        }

        /// <summary>
        /// Shared by the selection handlers to display a row.
        /// </summary>
        private void ListView_KeyDown(object sender, RoutedEventArgs e)
        {
            DisplayGenSpecData(sender, false);
        }

        /// <summary>
        /// Empties the four panel fields; it does not change their read-only state or colours.
        /// </summary>
        private void ClearGenSpecData()
        {
            GenSpecNameTb.Text       = string.Empty;
            GenSpecDataTb.Text       = string.Empty;
            GenSpecSortOrderTb.Text  = string.Empty;
            GenSpecTimestampTb.Text  = string.Empty;
        }

        /// <summary>
        /// Tracks left Shift and Ctrl, and toggles the picked name's tag with F7: an untagged name
        /// is added and its row turns yellow, a tagged one is removed and its row turns
        /// transparent.
        /// </summary>
        private void GenSpecListView_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Handled) return;

            switch (e.Key)
            {
                case System.Windows.Input.Key.LeftShift:

                    _LeftShiftDown = true;
                    break;

                case System.Windows.Input.Key.LeftCtrl:

                    _LeftCTRLDown = true;
                    break;

                case System.Windows.Input.Key.F7:

                    // The first F7 on a name tags it, the second untags it; with no name picked
                    // neither branch runs.
                    if (_TaggedItem != string.Empty && !TaggedItems.Contains(_TaggedItem))
                    {
                        TaggedItems.Add(_TaggedItem);
                        if (TaggedItems.Contains(_TaggedItem))
                            _SelectedListViewItem.Background = Brushes.Yellow;

                        // Two short rising tones mark a tag and one longer tone an untag, only
                        // when the DebugBeep flag is set.
                        if (DataStructures.PDU.Instance.DebugBeep)
                        {
                            Console.Beep(1100, 40);
                            Console.Beep(1300, 40);
                        }
                    }
                    else if (_TaggedItem != string.Empty && TaggedItems.Contains(_TaggedItem))
                    {
                        TaggedItems.Remove(_TaggedItem);
                        _SelectedListViewItem.Background = Brushes.Transparent;
                        if (DataStructures.PDU.Instance.DebugBeep)
                            Console.Beep(1400, 80);
                    }

                    e.Handled = true;
                    break;
            }

            // Every key reaching this handler is marked handled, not only F7.
            e.Handled = true;
        }

        /// <summary>
        /// Clears the modifier flags set in GenSpecListView_KeyDown; other keys are only marked
        /// handled.
        /// </summary>
        private void GenSpecListView_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Handled) return;

            switch (e.Key)
            {
                case System.Windows.Input.Key.LeftShift:

                    _LeftShiftDown = false;
                    break;

                case System.Windows.Input.Key.LeftCtrl:

                    _LeftCTRLDown = false;
                    break;
            }

            e.Handled = true;
        }

        private void RefreshEdit()
        {
        }

        /// <summary>
        /// Acts only while a row is picked.
        /// </summary>
        private void RefreshBtn_Click(object sender, RoutedEventArgs e)
        {
            if (_SelectedListViewItem != null)
            {
                RefreshEdit();
            }
        }

        /// <summary>
        /// Leaves edit mode and makes the list stack clickable and fully opaque again.
        /// </summary>
        private void SaveChangesBtn_Click(object sender, RoutedEventArgs e)
        {
            SaveGenSpec();
            _EditGenSpec = false;

            GeneralSpecificationsListStack.IsHitTestVisible = true;
            GeneralSpecificationsListStack.Opacity = 1.0;
        }

        private void SaveGenSpec()
        {

        }

        /// <summary>
        /// The list is rebuilt whether or not the user confirms the reload. The two visibility
        /// settings below run after ApplyFilter(true) and undo its button swap, so Filter ends
        /// visible and Remove hidden.
        /// </summary>
        private void RefreshListViewBtn_Click(object sender, RoutedEventArgs e)
        {
            InitializeSQLData(true, true);
            ClearGenSpecData();
            FilterBtn.Visibility = Visibility.Visible;
            RemoveFilterBtn.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// A non-empty filter text always starts at page 1; an empty one keeps the current page.
        /// </summary>
        private void ApplyFilter(bool hidebutton)
        {
            if (FilterTb.Text != string.Empty) _PageNumber = 1;
            PopulateListView(FilterTb.Text, _PageNumber);

            if (hidebutton)
            {
                FilterBtn.Visibility = Visibility.Hidden;
                RemoveFilterBtn.Visibility = Visibility.Visible;
            }
        }

        private void FilterBtn_Click(object sender, RoutedEventArgs e)
        {
            ApplyFilter(true);
        }

        /// <summary>
        /// The list is rebuilt before the text box is cleared, using an empty filter, which brings
        /// the page size back to _MaxPageSize while _PageNumber stays as it was.
        /// </summary>
        private void RemoveFilterBtn_Click(object sender, RoutedEventArgs e)
        {
            PopulateListView("", _PageNumber);
            FilterTb.Text = string.Empty;
            FilterBtn.Visibility = Visibility.Visible;
            RemoveFilterBtn.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Enter in the filter box works like the Filter button.
        /// </summary>
        private void FilterTb_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                ApplyFilter(true);
            }
        }

        private void NextBtn_Click(object sender, RoutedEventArgs e)
        {
            // Example: 950 records at 400 per page gives ceil(2.375) = 3, so Next stops at page 3.
            // While a filter has set the size to 10000, up to 10000 records make a single page.
            double maxPage = Math.Ceiling(Convert.ToDouble(_RecordCount) / _PageSize);

            if ((_PageNumber + 1) <= Convert.ToInt32(maxPage))
            {
                _PageNumber = _PageNumber + 1;
                PopulateListView(FilterTb.Text, _PageNumber);
            }
        }

        /// <summary>
        /// Stops at page 1.
        /// </summary>
        private void PrevBtn_Click(object sender, RoutedEventArgs e)
        {
            if ((_PageNumber - 1) >= 1)
            {
                _PageNumber = _PageNumber - 1;
                PopulateListView(FilterTb.Text, _PageNumber);
            }
        }

        /// <summary>
        /// Rebuilds only when not already on page 1.
        /// </summary>
        private void FirstBtn_Click(object sender, RoutedEventArgs e)
        {
            if (_PageNumber != 1)
            {
                _PageNumber = 1;
                PopulateListView(FilterTb.Text, _PageNumber);
            }
        }

        private void LastBtn_Click(object sender, RoutedEventArgs e)
        {
            double totalRecordsDbl = Convert.ToDouble(_RecordCount);
            double pageSizeDbl = Convert.ToDouble(_PageSize);
            // Example: 950 / 400 = 2.375, rounded up to last page 3. The list is rebuilt only when
            // the current page is not already that page.
            double totalPagesDbl = totalRecordsDbl / pageSizeDbl;

            double lastPageNumberDbl = Math.Ceiling(totalPagesDbl);

            if (lastPageNumberDbl < totalPagesDbl) lastPageNumberDbl = lastPageNumberDbl + 1;

            if (_PageNumber != Convert.ToInt32(lastPageNumberDbl))
            {
                _PageNumber = Convert.ToInt32(lastPageNumberDbl);
                PopulateListView(FilterTb.Text, _PageNumber);
            }
        }

        /// <summary>
        /// Empties the panel and makes the list stack clickable and opaque again; selection and
        /// edit mode are left as they are.
        /// </summary>
        private void CloseGenSpec()
        {
            ClearGenSpecData();
            GeneralSpecificationsListStack.IsHitTestVisible = true;
            GeneralSpecificationsListStack.Opacity = 1.0;
        }

        private void CloseGenSpecyBtn_Click(object sender, RoutedEventArgs e)
        {
            CloseGenSpec();
        }

        /// <summary>
        /// Starts a new entry: clears the panel, shows the button stack, sets edit mode and unlocks
        /// the name, text and sort order fields with a white background.
        /// </summary>
        private void AddGenSpecBtn_Click(object sender, RoutedEventArgs e)
        {
            ClearGenSpecData();

            GeneralSpecBtnStack.Visibility      = Visibility.Visible;
            _EditGenSpec                        = true;

            GenSpecNameTb.Background      = Brushes.White;
            GenSpecNameTb.IsReadOnly      = false;
            GenSpecNameTb.IsHitTestVisible = true;

            GenSpecDataTb.Background    = Brushes.White;
            GenSpecDataTb.IsReadOnly    = false;

            GenSpecSortOrderTb.Background = Brushes.White;
            GenSpecSortOrderTb.IsReadOnly = false;
            // Suggested sort order: 12 existing specs give 13. Saving a new entry computes the
            // same count + 1 itself and does not read this box.
            GenSpecSortOrderTb.Text       = (_GenSpecsDictionary.Count() + 1).ToString();
        }

        /// <summary>
        /// Three paths: a picked row whose name is in the dictionary is updated; a picked row whose
        /// name is not found, or no picked row, creates a new entry. Each write is followed by a
        /// reload, a reset through CancelSpecBtn_Click and a list rebuild.
        /// </summary>
        private void SaveGenSpecBtn_Click(object sender, RoutedEventArgs e)
        {
            string genSpecName   = string.Empty;
            // Server time is read before any path runs and becomes the timestamp of whatever gets
            // written.
            DateTime currentTime = GALMELIN_Operations.GetSQLServerTime();

            if (_SelectedListViewItem != null)
            {
                genSpecName = ((_SelectedListViewItem.Content as StackPanel).Children[1] as TextBox).Text;

                if (_GenSpecsDictionary.ContainsKey(genSpecName))
                {
                    // ID and stored text come from the dictionary entry; sort order and timestamp
                    // come from the panel, and Convert.ToInt32 throws if the sort order box is not
                    // a whole number.
                    GeneralSpecType spec = new GeneralSpecType()
                    {
                        ID = _GenSpecsDictionary[genSpecName].ID,
                        Name = genSpecName,
                        Specification = _GenSpecsDictionary[genSpecName].Specification,
                        SortOrder = Convert.ToInt32(GenSpecSortOrderTb.Text),
                        TimeStamp = GenSpecTimestampTb.Text
                    };

                    // Only the trimmed text is compared with the stored text; if they match,
                    // nothing is written and the user is told so.
                    if (GenSpecDataTb.Text.Trim() != spec.Specification)
                    {
                        string message = string.Format("Update the General Specification - {0}?", spec.Name);
                        MessageBoxResult result = MessageBox.Show(message, "Update General Specification", MessageBoxButton.YesNo, MessageBoxImage.Question);

                        if (result == MessageBoxResult.Yes)
                        {
                            spec.Specification = GenSpecDataTb.Text.Trim();
                            // The timestamp is replaced with the server time only once the update
                            // is confirmed.
                            spec.TimeStamp = currentTime.ToString();

                            GALMELIN_Quavivan.UpdateGenSpec(_GeneralSpecsTable, spec);

                            _GenSpecsDictionary = GALMELIN_Quavivan.GetGeneralSpecifications(_GeneralSpecsTable);

                            if (_GenSpecsDictionary == null)
                            {
                                Utilities.Utilities.ThreadDelay();
                                _GenSpecsDictionary = GALMELIN_Quavivan.GetGeneralSpecifications(_GeneralSpecsTable) ?? new Dictionary<string, GeneralSpecType>();
                            }

                            // Passing nulls runs the handler as a plain reset routine: panel
                            // cleared, edit mode off, selection and tag dropped, before the list
                            // is rebuilt.
                            CancelSpecBtn_Click(null, null);
                            ApplyFilter(false);
                        }
                    }
                    else MessageBox.Show("No changes detected. The record was not saved.");
                }
                else
                {
                    // Both name and text must be non-blank after trimming, or the save is refused
                    // with an error box.
                    if (GenSpecNameTb.Text.Trim() != string.Empty && GenSpecDataTb.Text.Trim() != string.Empty)
                    {
                        GeneralSpecType spec = new GeneralSpecType()
                        {
                            Name = GenSpecNameTb.Text.Trim(),
                            Specification = GenSpecDataTb.Text.Trim(),
                            SortOrder = _GenSpecsDictionary.Count() + 1,
                            TimeStamp = currentTime.ToString()
                            
                        };

                        string message = string.Format("Save the General Specification - {0}?", spec.Name);
                        MessageBoxResult result = MessageBox.Show(message, "Save General Specification", MessageBoxButton.YesNo, MessageBoxImage.Question);

                        if (result == MessageBoxResult.Yes)
                        {
                            GALMELIN_Quavivan.CreateGenSpec(_GeneralSpecsTable, spec);

                            _GenSpecsDictionary = GALMELIN_Quavivan.GetGeneralSpecifications(_GeneralSpecsTable);

                            if (_GenSpecsDictionary == null)
                            {
                                Utilities.Utilities.ThreadDelay();
                                _GenSpecsDictionary = GALMELIN_Quavivan.GetGeneralSpecifications(_GeneralSpecsTable) ?? new Dictionary<string, GeneralSpecType>();
                            }

                            CancelSpecBtn_Click(null, null);
                            ApplyFilter(false);
                        }
                    }
                    else MessageBox.Show("The Name and Specification fields cannot be blank.", "Save Failed", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else
            {
                // No row picked, usually after AddGenSpecBtn_Click; the checks and write mirror
                // the create path above.
                if (GenSpecNameTb.Text.Trim() != string.Empty && GenSpecDataTb.Text.Trim() != string.Empty)
                {
                    GeneralSpecType spec = new GeneralSpecType()
                    {
                        Name = GenSpecNameTb.Text.Trim(),
                        Specification = GenSpecDataTb.Text.Trim(),
                        SortOrder = _GenSpecsDictionary.Count() + 1,
                        TimeStamp = currentTime.ToString()
                        
                    };

                    string message = string.Format("Save the new General Specification - {0}?", spec.Name);
                    MessageBoxResult result = MessageBox.Show(message, "Save new General Specification", MessageBoxButton.YesNo, MessageBoxImage.Question);

                    if (result == MessageBoxResult.Yes)
                    {
                        GALMELIN_Quavivan.CreateGenSpec(_GeneralSpecsTable, spec);

                        _GenSpecsDictionary = GALMELIN_Quavivan.GetGeneralSpecifications(_GeneralSpecsTable);

                        if (_GenSpecsDictionary == null)
                        {
                            Utilities.Utilities.ThreadDelay();
                            _GenSpecsDictionary = GALMELIN_Quavivan.GetGeneralSpecifications(_GeneralSpecsTable) ?? new Dictionary<string, GeneralSpecType>();
                        }

                        CancelSpecBtn_Click(null, null);
                        ApplyFilter(false);
                    }
                }
                else MessageBox.Show("The Name and Specification fields cannot be blank.", "Save Failed", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Resets the window to browse mode: empties and locks the panel fields, greys the name and
        /// sort order boxes, forgets the picked row and tag, enables Add, disables Delete and
        /// clears the list selection. The save and delete paths call it with null arguments.
        /// </summary>
        private void CancelSpecBtn_Click(object sender, RoutedEventArgs e)
        {
            ClearGenSpecData();

            _EditGenSpec = false;
            GenSpecNameTb.Background      = GraphicsHelper.Converter.GetBrushFromHexString("#FFDBDBDB");
            GenSpecNameTb.IsReadOnly      = true;
            GenSpecNameTb.IsHitTestVisible= true;
            GenSpecDataTb.IsReadOnly = true;
            GenSpecSortOrderTb.Background = GraphicsHelper.Converter.GetBrushFromHexString("#FFDBDBDB");
            GenSpecSortOrderTb.IsReadOnly = true;
            _SelectedListViewItem = null;
            _TaggedItem = string.Empty;
            DeleteGenSpecBtn.Opacity      = 0.5;
            DeleteGenSpecBtn.IsEnabled    = false;
            AddGenSpecBtn.Opacity         = 1.0;
            AddGenSpecBtn.IsEnabled       = true;
            GenSpecListView.SelectedIndex = -1;
        }

        /// <summary>
        /// Acts only on a picked row whose name is found in the dictionary; otherwise the click
        /// does nothing.
        /// </summary>
        private void DeleteGenSpecBtn_Click(object sender, RoutedEventArgs e)
        {
            if (_SelectedListViewItem != null)
            {
                string genSpecName = ((_SelectedListViewItem.Content as StackPanel).Children[1] as TextBox).Text;

                if (_GenSpecsDictionary.ContainsKey(genSpecName))
                {
                    // Built the same way as in the update path, so a non-numeric sort order box
                    // makes Convert.ToInt32 throw before the prompt appears.
                    GeneralSpecType spec = new GeneralSpecType()
                    {
                        ID = _GenSpecsDictionary[genSpecName].ID,
                        Name = genSpecName,
                        Specification = _GenSpecsDictionary[genSpecName].Specification,
                        SortOrder = Convert.ToInt32(GenSpecSortOrderTb.Text),
                        TimeStamp = GenSpecTimestampTb.Text
                    };

                    string message = string.Format("Delete the General Specification - {0}?", spec.Name);
                    MessageBoxResult result = MessageBox.Show(message, "Delete General Specification", MessageBoxButton.YesNo, MessageBoxImage.Question);

                    if (result == MessageBoxResult.Yes)
                    {
                        // After the delete, the reload, reset and rebuild run in the same order as
                        // in the save paths.
                        GALMELIN_Quavivan.DeleteGenSpec(_GeneralSpecsTable, spec);

                        _GenSpecsDictionary = GALMELIN_Quavivan.GetGeneralSpecifications(_GeneralSpecsTable);

                        if (_GenSpecsDictionary == null)
                        {
                            Utilities.Utilities.ThreadDelay();
                            _GenSpecsDictionary = GALMELIN_Quavivan.GetGeneralSpecifications(_GeneralSpecsTable) ?? new Dictionary<string, GeneralSpecType>();
                        }

                        CancelSpecBtn_Click(null, null);
                        ApplyFilter(false);
                    }
                }
            }
        }
    }
}
