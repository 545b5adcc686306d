/*
 * Lets users view, edit, price and save freight groups, where each group has price-range rows with
 * a freight quote and a list of distributors. GetFreightDataFromDatabase fills _FreightDataMounds,
 * keyed by group name, and attaches each group's rows and distributors. Both combo boxes list
 * those keys in enumeration order, and handlers turn a selected item's text back into a key. Edits
 * change only this in-memory state and queue deletions, until SaveChangesToDatabase compares it
 * with a fresh read and sends deletes, creates and updates. Two calculators look up a price in a
 * group's ranges, and separate helpers encrypt and decrypt XML files line by line.
 */
using Newtonsoft.Json.Linq;
using PurchaseManager.DataStructures;
using PurchaseManager.UI.Helpers;
using PurchaseManager.Utilities;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Xml.Linq;
using GraphicsHelper;

namespace PurchaseManager.UI.Forms
{
    /// <summary>
    /// Interaction logic for FreightCalculatorMounds.xaml
    /// </summary>
    public partial class FreightCalculatorMounds : Window
    {
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Holds the distributor company list that GetAccountNumFromAbbrev searches; that method
        /// loads the list on first use when it is empty.
        /// </summary>
        private MainWindow _MainWindow;
        /// <summary>
        /// Central in-memory model, keyed by group name. Handlers turn a combo box index back into
        /// a key by reading the item's text, so PopulateComboBoxes must rebuild both boxes whenever
        /// keys are removed.
        /// </summary>
        private Dictionary<string, FreightData> _FreightDataMounds = new Dictionary<string, FreightData>();
        /// <summary>
        /// Rows per group name, as last loaded. GetFreightDataFromDatabase attaches each list to
        /// the matching group's Rows. Entries whose name has no group stay here but are not shown.
        /// </summary>
        private Dictionary<string, List<FreightGroupData>> _FreightGroupDataMounds = new Dictionary<string, List<FreightGroupData>>();
        /// <summary>
        /// Distributors per group name, then per abbreviation, as last loaded. Besides feeding each
        /// group's Distributors, this is the dictionary that GetGroupFromAbbrev and
        /// GetGroupFromAccountNum search, including groups absent from _FreightDataMounds.
        /// </summary>
        private Dictionary<string, Dictionary<string, FreightRepData>> _FreightRepDataMounds = new Dictionary<string, Dictionary<string, FreightRepData>>();
        /// <summary>
        /// Pending deletions, gathered by DeleteGroupBtn_Click and DeleteBtn_Click.
        /// SaveChangesToDatabase clears the group and distributor lists only when its delete calls
        /// report success, and RefreshBtn_Click empties all three.
        /// </summary>
        private List<FreightData> _FreightDataToDelete = new List<FreightData>();
        private List<FreightGroupData> _FreightGroupDataToDelete = new List<FreightGroupData>();
        private List<FreightRepData> _FreightRepDataToDelete = new List<FreightRepData>();


        /// <summary>
        /// Role that decides which editing controls the constructor hides, and later whether
        /// calculation tooltips are set. The switch compares it case-sensitively, while the
        /// calculators compare its upper-cased form with REP.
        /// </summary>
        private string _Credentials = "Administrator";
        /// <summary>
        /// One-based group number used by the Rep role. The constructor subtracts one to get a
        /// combo box index, so 1 gives index 0.
        /// </summary>
        private string _RepGroup = "1";
        /// <summary>
        /// Table names passed to every load, create, update and delete call, so all three tables
        /// are read and written under these names.
        /// </summary>
        private string _FreightDataTableName = "FreightData.Mounds";
        private string _FreightGroupDataTableName = "FreightGroupData.Mounds";
        private string _FreightRepDataTableName = "FreightRepData.Mounds";

        /// <summary>
        /// The role switch runs before any data exists, and the load then blocks until all three
        /// reads return. Populating the combo boxes resets their selection, so index 0 is selected
        /// afterwards, which raises SelectionChanged and lets the handlers draw the first group.
        /// </summary>
        public FreightCalculatorMounds(MainWindow mw)
        {
            InitializeComponent();
            _MainWindow = mw;

            // Rep hides the group panel, the editing buttons and the group picker, and widens the
            // remaining controls into the freed space. Internal hides only the editing buttons.
            // Administrator and Developer open the group panel. Any other value keeps the XAML
            // layout.
            switch (_Credentials)
            {
                case "Rep":
                    {
                        ViewEditGroupsExp.Visibility = Visibility.Hidden;
                        EditBtn.Visibility = Visibility.Hidden;
                        AddFreightGroupBtn.Visibility = Visibility.Hidden;
                        SaveChangesBtn.Visibility = Visibility.Hidden;
                        FreightGroupCb.Width += 90;
                        FreightGroupCb.SelectedIndex = Convert.ToInt32(_RepGroup) - 1;
                        GroupCb.SelectedIndex = FreightGroupCb.SelectedIndex;
                        GroupCb.Visibility = Visibility.Hidden;
                        PriceTb.Width += 42;
                        ResultTb.Width += 43;
                        break;
                    }
                case "Internal":
                    {
                        EditBtn.Visibility = Visibility.Hidden;
                        AddFreightGroupBtn.Visibility = Visibility.Hidden;
                        SaveChangesBtn.Visibility = Visibility.Hidden;
                        FreightGroupCb.Width += 90; //Account for the removal of EditBtn & AddFreightGroupBtn on the FreightGroupViewStack
                        break;
                    }
                case "Administrator":
                    {
                        ViewEditGroupsExp.IsExpanded = true;
                        break;
                    }
                case "Developer":
                    {
                        ViewEditGroupsExp.IsExpanded = true;
                        break;
                    }
                default:
                    break;
            }

            GetFreightDataFromDatabase();

            PopulateComboBoxes();

            FreightGroupCb.SelectedIndex = 0;
            GroupCb.SelectedIndex = 0;
        }

        /// <summary>
        /// Clearing Items resets SelectedIndex to -1, which is why callers select index 0
        /// afterwards. One item per key is added to each box in the same order, so an index names
        /// the same group in FreightGroupCb and GroupCb.
        /// </summary>
        private void PopulateComboBoxes()
        {
            FreightGroupCb.Items.Clear();
            GroupCb.Items.Clear();

            foreach(KeyValuePair<string, FreightData> kvp in _FreightDataMounds)
            {
                FreightGroupCb.Items.Add(new ComboBoxItem() { Content = kvp.Key });
                GroupCb.Items.Add(new ComboBoxItem() { Content = kvp.Key });
            }
        }
        /// <summary>
        /// Switches the selected group to edit mode by rebuilding FreightRowDataStack with editable
        /// lines: the header first, then one line per row. SaveBtn_Click reads this layout back by
        /// position.
        /// </summary>
        private void EditBtn_Click(object sender, RoutedEventArgs e)
        {
            //Replace the FreightRowDataStack from the selected Cb using TextBoxes instead of the other control type

            if (sender is Button)
            {
                EditBtn.Visibility = Visibility.Hidden;
                AddFreightGroupBtn.Visibility = Visibility.Hidden;
                DeleteGroupBtn.Visibility = Visibility.Hidden;
                SaveChangesBtn.Visibility = Visibility.Hidden;
                SaveBtn.Visibility = Visibility.Visible;
                CancelBtn.Visibility = Visibility.Visible;

                int index = FreightGroupCb.SelectedIndex;

                if (index == - 1 || FreightRowDataStack == null) return;

                // The header goes in as child 0, and SaveBtn_Click skips that first child when it
                // reads the lines back.
                FreightRowDataStack.Children.Clear();
                CreateFreightGroupHeader(FreightRowDataStack);
                // Numbering starts at 1, so the first data line gets the odd-index shade and the
                // shading alternates from there.
                int count = 1;

                // The index check keeps Items[index] within the groups, and ContainsKey guards
                // against an item whose text no longer names a group.
                if (index < _FreightDataMounds.Count)
                {
                    string key = (FreightGroupCb.Items[index] as ComboBoxItem).Content.ToString();

                    if (_FreightDataMounds.ContainsKey(key))
                    {
                        foreach (FreightGroupData row in _FreightDataMounds[key].Rows)
                        {
                            FreightRowDataStack.Children.Add(CreateEditLineStack(count, row));
                            count++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads each edited line back into new row objects, replaces the group's Rows and redraws
        /// the read-only view. It then offers to copy the ranges to every group and asks whether to
        /// write to the database. SelectedIndex must be valid here, because Items is indexed
        /// directly.
        /// </summary>
        private void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            EditBtn.Visibility = Visibility.Visible;
            AddFreightGroupBtn.Visibility = Visibility.Visible;
            DeleteGroupBtn.Visibility = Visibility.Visible;
            SaveBtn.Visibility = Visibility.Hidden;
            CancelBtn.Visibility = Visibility.Hidden;

            string key = (FreightGroupCb.Items[FreightGroupCb.SelectedIndex] as ComboBoxItem).Content.ToString();
            int count = 0;
            List<FreightGroupData> editedList = new List<FreightGroupData>();

            foreach (UIElement ele in FreightRowDataStack.Children)
            {
                if (count == 0)
                {
                    count++;
                    continue;
                }
                else if (ele is StackPanel)
                {
                    StackPanel sp = ele as StackPanel;

                    // Double.TryParse sets its out value to 0 on failure, so the starting values
                    // do not survive. For example, Min text 1000 and Max text abc give min 1000
                    // and max 0, and an empty field also becomes 0.
                    double min = 0;
                    Double.TryParse((sp.Children[0] as TextBox).Text, out min);
                    double max = min;

                    Double.TryParse((sp.Children[1] as TextBox).Text, out max);

                    // The row ID comes from the line's Tag, set by CreateEditLineStack, so
                    // SaveChangesToDatabase can match the row to its live copy by ID. The quote
                    // text is stored exactly as typed.
                    FreightGroupData fgd = new FreightGroupData()
                    {
                        ID = Convert.ToInt32(sp.Tag.ToString()),
                        FreightGroup = key,
                        Min = min,
                        Max = max,
                        FreightQuote = (sp.Children[2] as TextBox).Text
                    };

                    editedList.Add(fgd);
                    
                }
            }

            // Rows is set to the new list before the redraw, so the read-only view shows the
            // values as parsed, with unparseable fields shown as 0.
            _FreightDataMounds[key].Rows = editedList;
            UpdateFreightGroupStack(FreightGroupCb, FreightGroupCb.SelectedIndex);

            // The copy runs over every group, including the edited one, whose rows already hold
            // these values. Example: with 3 edited rows, a 5-row group takes the new Min and Max
            // on its first 3 rows, and a 2-row group on both of its rows. Quotes are not touched
            // here.
            MessageBoxResult result2 = MessageBox.Show("Apply any range changes to the other groups?", "Save Ranges to all groups", MessageBoxButton.YesNo);
            if (result2 == MessageBoxResult.Yes)
            {
                foreach (string groupKey in _FreightDataMounds.Keys)
                {
                    int count2 = 0;
                    foreach (FreightGroupData row in _FreightDataMounds[groupKey].Rows)
                    {
                        // The ranges are copied to each group by position. Rows past the end of
                        // the edited list keep their own ranges.
                        if (count2 >= editedList.Count)
                            break;
                        row.Min = editedList[count2].Min;
                        row.Max = editedList[count2].Max;
                        count2++;
                    }
                }
            }

            // Unlike SaveChangesBtn_Click, this path does not call RefreshData, so the in-memory
            // data is not reloaded after writing.
            MessageBoxResult result = MessageBox.Show("Save the changes?", "Save Changes", MessageBoxButton.YesNo);
            if (result == MessageBoxResult.Yes)
            {
                SaveChangesToDatabase();
            }
        }

        /// <summary>
        /// Builds the next group name from the first run of digits in the last key, then adds a
        /// group that copies the first group's ranges. Example: last key Group 7 gives 8 and the
        /// name Group 8; Group 08 gives Group 9. At least one group must exist, since Last and
        /// First need a non-empty sequence.
        /// </summary>
        private void AddFreightGroupBtn_Click(object sender, RoutedEventArgs e)
        {
            IEnumerable<string> Keys = _FreightDataMounds.Keys.Select(g => g);
            string lastKey = Keys.Last();

            string matchingText = Regex.Match(lastKey, @"\d+").Value;

            // A key with no digits gives 0, and the method returns without adding anything. A key
            // such as Group 0 gives 1 and proceeds, so 0 here means only that no digits were
            // found.
            double num = (matchingText != string.Empty) ? Convert.ToDouble(matchingText) + 1 : 0;
            if (num == 0)
                return;

            string key = string.Format("Group {0}", num);

            MessageBoxResult result = MessageBox.Show(string.Format("Add [{0}] after [{1}]?", key, lastKey), "Add new Freight Group", MessageBoxButton.YesNo);
            if (result == MessageBoxResult.Yes)
            {
                FreightData newData = new FreightData()
                {
                    GroupName = key,
                    Active = 1,
                    UserDeletable = 1,
                    UserModifiable = 1
                };

                List<FreightGroupData> fgdList = new List<FreightGroupData>();
                // Ranges come from the first group in enumeration order. Every quote starts as
                // Manual, which the calculators skip, so prices in this group show Call until
                // quotes are entered.
                FreightData firstData = _FreightDataMounds.Values.First();
                
                foreach (FreightGroupData row in firstData.Rows)
                {
                    FreightGroupData fgd = new FreightGroupData()
                    {
                        FreightGroup = key,
                        Min = row.Min,
                        Max = row.Max,
                        FreightQuote = "Manual"
                    };

                    fgdList.Add(fgd);
                }

                newData.Rows = fgdList;
                // Dictionary.Add throws if the generated name already exists, for example when
                // Group 8 is present but is not the last key.
                _FreightDataMounds.Add(key, newData);

                FreightGroupCb.Items.Add(new ComboBoxItem() { Content = key });
                GroupCb.Items.Add(new ComboBoxItem() { Content = key });
                // The new key is appended to both boxes and selected, and the explicit redraw
                // follows the selection change.
                FreightGroupCb.SelectedIndex = _FreightDataMounds.Count - 1;
                GroupCb.SelectedIndex = FreightGroupCb.SelectedIndex;

                UpdateFreightGroupStack(FreightGroupCb, GroupCb.SelectedIndex);
            }
        }

        /// <summary>
        /// Asks for an abbreviation of up to 3 characters and territories of up to 255. A
        /// distributor is added to the selected group only when the abbreviation field is not
        /// empty.
        /// </summary>
        private void AddDistBtn_Click(object sender, RoutedEventArgs e)
        {
            string key = (FreightGroupCb.Items[FreightGroupCb.SelectedIndex] as ComboBoxItem).Content.ToString();
            string msg = string.Format("Enter the 3-letter abbreviation for the distributor.\nTerritories must be separated by a comma with no spaces.");
            string caption = string.Format("Add Distributor to {0}", key);

            ScrollerMsgBox smb = new ScrollerMsgBox(caption, msg, "Lucinda Console", Brushes.Transparent, 400, 300, 70, 120, new List<string>() { "Abbrev", "Territories" }, new List<int>() { 3, 255 }, false);
            smb.ShowDialog();

            string newDistAbbrev = string.Empty;

            if (smb.FieldDictionary[0] != string.Empty)
            {
                newDistAbbrev = smb.FieldDictionary[0];

                // New marks the distributor as never stored, so DeleteBtn_Click removes it from
                // memory without queueing a database delete. The account number is empty when no
                // company matches the abbreviation.
                FreightRepData newDistData = new FreightRepData()
                {
                    New = true,
                    Abbrev = newDistAbbrev,
                    AccountNum = GetAccountNumFromAbbrev(newDistAbbrev),
                    Territories = smb.FieldDictionary[1],
                    FreightGroup = key
                };

                if (_FreightDataMounds.ContainsKey(key))
                {
                    // An abbreviation already in the group is not added again. The duplicate only
                    // produces a beep, and only when PDU.Instance.DebugBeep is set.
                    if (!_FreightDataMounds[key].Distributors.ContainsKey(newDistData.Abbrev))
                    {
                        _FreightDataMounds[key].Distributors.Add(newDistData.Abbrev, newDistData);
                        UpdateDistributorsStack(key);
                    }
                    else
                        if (PDU.Instance.DebugBeep) Console.Beep();
                }
            }
        }

        /// <summary>
        /// Loads the company list on first use, then compares upper-cased, trimmed abbreviations,
        /// so abc matches ABC with surrounding spaces. The first match in enumeration order wins.
        /// No match returns an empty string, after an optional debug beep.
        /// </summary>
        private string GetAccountNumFromAbbrev(string newDistAbbrev)
        {
            if (_MainWindow.DistributorCompanies.Count == 0)
                _MainWindow.LoadDistributorData();

            foreach (KeyValuePair<string, DistributorCompanyExt> dist in _MainWindow.DistributorCompanies)
            {
                if (dist.Value.Company_Name_Abbrev.ToUpper().Trim() == newDistAbbrev.ToUpper().Trim())
                    return dist.Value.AccountNum;
            }

            if (PDU.Instance.DebugBeep) Console.Beep(1400, 40);
            return string.Empty;
        }

        /// <summary>
        /// On Yes, restores the view-mode buttons and redraws from the in-memory rows. Typed values
        /// are discarded, because only SaveBtn_Click copies them back. On No, edit mode stays.
        /// </summary>
        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = MessageBox.Show("Cancel?", "Cancel Changes", MessageBoxButton.YesNo);
            if (result == MessageBoxResult.Yes)
            {
                EditBtn.Visibility = Visibility.Visible;
                AddFreightGroupBtn.Visibility = Visibility.Visible;
                DeleteGroupBtn.Visibility = Visibility.Visible;
                SaveBtn.Visibility = Visibility.Hidden;
                CancelBtn.Visibility = Visibility.Hidden;
                SaveChangesBtn.Visibility = Visibility.Visible;
                UpdateFreightGroupStack(FreightGroupCb, FreightGroupCb.SelectedIndex);
            }
        }

        /// <summary>
        /// A refresh discards unsaved in-memory edits and rebuilds the combo boxes from the
        /// reloaded data. The Refresh button also empties the pending delete lists; after Save
        /// Changes they are kept, so deletes that failed are sent again by the next save.
        /// </summary>
        private void RefreshData()
        {
            GetFreightDataFromDatabase();
            PopulateComboBoxes();

            // If no groups were loaded, the index check in UpdateFreightGroupStack skips the item
            // lookup and only the header is drawn.
            FreightGroupCb.SelectedIndex = 0;
            GroupCb.SelectedIndex = 0;
            UpdateFreightGroupStack(FreightGroupCb, 0);
        }

        private void RefreshBtn_Click(object sender, RoutedEventArgs e)
        {
            _FreightDataToDelete.Clear();
            _FreightGroupDataToDelete.Clear();
            _FreightRepDataToDelete.Clear();
            RefreshData();
        }

        /// <summary>
        /// Index -1 occurs while the boxes are cleared and refilled. The null check covers the
        /// event firing before the row panel field is set.
        /// </summary>
        private void FreightGroupCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ComboBox)
            {
                ComboBox cb = sender as ComboBox;
                int index = cb.SelectedIndex;

                if (index == -1 || FreightRowDataStack == null) return;

                UpdateFreightGroupStack(cb, index);
            }
        }

        /// <summary>
        /// Each of the three reads is retried after Utilities.ThreadDelay until it returns
        /// non-null, with no retry limit. The calling thread waits for as long as a read keeps
        /// returning null.
        /// </summary>
        private void GetFreightDataFromDatabase()
        {
            //These 3 tables & 3 collections hold all the freight data
            _FreightDataMounds = GALMELIN_Quavivan.GetFreightData(_FreightDataTableName);
            while(_FreightDataMounds == null)
            {
                Utilities.Utilities.ThreadDelay();
                _FreightDataMounds = GALMELIN_Quavivan.GetFreightData(_FreightDataTableName);
            }

            _FreightGroupDataMounds = GALMELIN_Quavivan.GetFreightGroupData(_FreightGroupDataTableName);
            while (_FreightGroupDataMounds == null)
            {
                Utilities.Utilities.ThreadDelay();
                _FreightGroupDataMounds = GALMELIN_Quavivan.GetFreightGroupData(_FreightGroupDataTableName);
            }

            _FreightRepDataMounds = GALMELIN_Quavivan.GetFreightRepData(_FreightRepDataTableName);
            while (_FreightRepDataMounds == null)
            {
                Utilities.Utilities.ThreadDelay();
                _FreightRepDataMounds = GALMELIN_Quavivan.GetFreightRepData(_FreightRepDataTableName);
            }

            // Rows and distributors are attached to groups by name. Entries whose group name has
            // no FreightData entry stay only in their own dictionaries.
            foreach (KeyValuePair<string, List<FreightGroupData>> kvp in _FreightGroupDataMounds)
            {
                if(_FreightDataMounds.ContainsKey(kvp.Key))
                    _FreightDataMounds[kvp.Key].Rows = kvp.Value;
            }

            foreach(KeyValuePair<string, Dictionary<string, FreightRepData>> kvp in _FreightRepDataMounds)
            {
                if (_FreightDataMounds.ContainsKey(kvp.Key))
                    _FreightDataMounds[kvp.Key].Distributors = kvp.Value;
            }
        }

        /// <summary>
        /// The header's column widths of 80, 80 and 110 match the read-only lines from
        /// CreateLineStack. IsHitTestVisible false keeps the labels from being clicked or edited.
        /// </summary>
        private void CreateFreightGroupHeader(StackPanel FreightRowDataStack)
        {
            StackPanel header = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
                Margin = new Thickness(0),
                Background = Converter.GetBrushFromHexString("#FF444444")
            };

            TextBox tb1 = new TextBox()
            {
                Text = "Min",
                Width = 80,
                Height = 26,
                Background = Brushes.Transparent,
                Foreground = Brushes.WhiteSmoke,
                FontWeight = FontWeights.Bold,
                HorizontalAlignment = HorizontalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                VerticalContentAlignment = VerticalAlignment.Center,
                BorderThickness = new Thickness(0),
                IsHitTestVisible = false
            };

            header.Children.Add(tb1);

            TextBox tb2 = new TextBox()
            {
                Text = "Max",
                Width = 80,
                Height = 26,
                Background = Brushes.Transparent,
                Foreground = Brushes.WhiteSmoke,
                FontWeight = FontWeights.Bold,
                HorizontalAlignment = HorizontalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                VerticalContentAlignment = VerticalAlignment.Center,
                BorderThickness = new Thickness(0),
                IsHitTestVisible = false
            };

            header.Children.Add(tb2);

            TextBox tb3 = new TextBox()
            {
                Text = "Freight Quote*",
                Width = 110,
                Height = 26,
                Background = Brushes.Transparent,
                Foreground = Brushes.WhiteSmoke,
                FontWeight = FontWeights.Bold,
                HorizontalAlignment = HorizontalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                VerticalContentAlignment = VerticalAlignment.Center,
                BorderThickness = new Thickness(0),
                IsHitTestVisible = false
            };

            header.Children.Add(tb3);
            FreightRowDataStack.Children.Add(header);
        }

        /// <summary>
        /// Redraws the read-only rows of the group named by cb's item at index, then that group's
        /// distributors. cb must hold the same keys as _FreightDataMounds, because the item text is
        /// used as the key. When the key is not found, DistributorsStack is not redrawn and keeps
        /// the previous group's list.
        /// </summary>
        private void UpdateFreightGroupStack(ComboBox cb, int index)
        {
            FreightRowDataStack.Children.Clear();
            CreateFreightGroupHeader(FreightRowDataStack);

            int count = 1;
            if (index < _FreightDataMounds.Count)
            {
                string key = (cb.Items[index] as ComboBoxItem).Content.ToString();
                if (_FreightDataMounds.ContainsKey(key))
                {
                    foreach (FreightGroupData row in _FreightDataMounds[key].Rows)
                    {
                        FreightRowDataStack.Children.Add(CreateLineStack(count, row));
                        count++;
                    }

                    UpdateDistributorsStack(key);
                }
            }
        }

        /// <summary>
        /// Draws one line per distributor: a read-only abbreviation with its territories as
        /// tooltip, then edit and delete buttons. Each button's Tag is a two-item list, the
        /// FreightRepData and then the group key, which EditDistBtn_Click and DeleteBtn_Click
        /// unpack in that order. The key must exist in _FreightDataMounds; every caller checks
        /// ContainsKey first.
        /// </summary>
        private void UpdateDistributorsStack(string key)
        {
            DistributorsStack.Children.Clear();

            foreach (KeyValuePair<string, FreightRepData> kvp in _FreightDataMounds[key].Distributors)
            {
                StackPanel line = new StackPanel()
                {
                    Orientation = Orientation.Horizontal,
                    Margin = new Thickness(0, 2, 0, 2)
                };

                TextBox tb = new TextBox()
                {
                    Text = kvp.Value.Abbrev,
                    Width = 45,
                    Height = 22,
                    BorderThickness = new Thickness(0),
                    Background = Brushes.WhiteSmoke,
                    FontWeight = FontWeights.Normal,
                    IsReadOnly = true,
                    Margin = new Thickness(0, 0, 0, 0),
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    HorizontalContentAlignment = HorizontalAlignment.Center
                };

                if (kvp.Value.Territories != string.Empty)
                    tb.ToolTip = kvp.Value.Territories;

                line.Children.Add(tb);

                Button editBtn = new Button()
                {
                    Content = "\uE104",
                    FontSize = 10,
                    FontFamily = new FontFamily("Segoe MDL2 Assets"),
                    FontWeight = FontWeights.Normal,
                    Background = Converter.GetBrushFromHexString("#FFEBEBEB"),
                    BorderThickness = new Thickness(0),
                    Margin = new Thickness(15, 0, 0, 0),
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    Width = 20,
                    Height = 22,
                    Tag = new List<object>() { kvp.Value, key }
                };

                editBtn.Click += EditDistBtn_Click;
                line.Children.Add(editBtn);

                Button deleteBtn = new Button()
                {
                    Content = "\uE106",
                    FontSize = 10,
                    FontFamily = new FontFamily("Segoe MDL2 Assets"),
                    FontWeight = FontWeights.Normal,
                    Background = Converter.GetBrushFromHexString("#FFEBEBEB"),
                    BorderThickness = new Thickness(0),
                    Margin = new Thickness(5, 0, 0, 0),
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    Width = 20,
                    Height = 22,
                    Tag = new List<object>() { kvp.Value, key }
                };

                deleteBtn.Click += DeleteBtn_Click;

                line.Children.Add(deleteBtn);

                // The first line gets a top margin of 4 instead of 2, setting the list off from
                // the top of the stack.
                if (DistributorsStack.Children.Count == 0)
                    line.Margin = new Thickness(0, 4, 0, 2);

                DistributorsStack.Children.Add(line);
            }
        }

        /// <summary>
        /// Edits a distributor's territories through the dialog. The entry is looked up again by
        /// abbreviation rather than changed through frd, so a distributor removed from the group
        /// since the list was drawn is left alone, apart from a debug beep.
        /// </summary>
        private void EditDistBtn_Click(object sender, RoutedEventArgs e)
        {
            if(sender is Button)
            {
                Button b = (Button)sender;
                List<object> objects = b.Tag as List<object>;
                FreightRepData frd = objects[0] as FreightRepData;
                string key = objects[1] as string;

                string msg = string.Format("Territories must be separated by a comma with no spaces.");
                string caption = string.Format("Edit Distributor in {0}", key);

                ScrollerMsgBox smb = new ScrollerMsgBox(caption, msg, "Lucinda Console", Brushes.Transparent, 400, 300, 70, 240, new List<string>() { string.Format("Territories|{0}", frd.Territories) }, new List<int>() { 255 }, false);
                smb.ShowDialog();

                if (_FreightDataMounds.ContainsKey(key))
                {
                    if (_FreightDataMounds[key].Distributors.ContainsKey(frd.Abbrev))
                    {
                        _FreightDataMounds[key].Distributors[frd.Abbrev].Territories = smb.FieldDictionary[0];
                        UpdateDistributorsStack(key);
                    }
                    else
                        if (PDU.Instance.DebugBeep) Console.Beep();
                }
            }
        }

        /// <summary>
        /// Removes a distributor from its group after confirmation. A distributor not yet stored
        /// (New) is only removed from memory; a stored one is also queued for SaveChangesToDatabase
        /// to delete.
        /// </summary>
        private void DeleteBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button b = sender as Button;
                List<object> objects = b.Tag as List<object>;
                FreightRepData frd = objects[0] as FreightRepData;
                string key = objects[1] as string;

                MessageBoxResult result = MessageBox.Show(string.Format("Remove {0} from {1}?", frd.Abbrev, key), "Remove Distributor", MessageBoxButton.YesNo, MessageBoxImage.Question);

                if (result == MessageBoxResult.Yes)
                {
                    if (_FreightDataMounds.ContainsKey(key))
                    {
                        if (!frd.New)
                            _FreightRepDataToDelete.Add(frd);

                        _FreightDataMounds[key].Distributors.Remove(frd.Abbrev);
                        UpdateDistributorsStack(key);
                    }
                }
            }
        }

        /// <summary>
        /// Deletion is allowed only when UserDeletable is 1. The group, its distributors and its
        /// rows are queued, and the group is removed from memory. The combo boxes are then rebuilt,
        /// because the positions after the removed group shift.
        /// </summary>
        private void DeleteGroupBtn_Click(object sender, RoutedEventArgs e)
        {
            string key = (FreightGroupCb.Items[FreightGroupCb.SelectedIndex] as ComboBoxItem).Content.ToString();

            if (_FreightDataMounds.ContainsKey(key))
            {
                if (_FreightDataMounds[key].UserDeletable == 1)
                {
                    MessageBoxResult result = MessageBox.Show(string.Format("This operation will delete the Freight Group and all data\nassociated with it when the user saves the changes.\nDelete {0}?", key), "Delete Freight Group", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (result == MessageBoxResult.Yes)
                    {
                        _FreightDataToDelete.Add(_FreightDataMounds[key]);

                        foreach (FreightRepData rep in _FreightDataMounds[key].Distributors.Values)
                            _FreightRepDataToDelete.Add(rep);

                        foreach (FreightGroupData row in _FreightDataMounds[key].Rows)
                            _FreightGroupDataToDelete.Add(row);

                        _FreightDataMounds.Remove(key);
                        PopulateComboBoxes();

                        FreightGroupCb.SelectedIndex = 0;
                        GroupCb.SelectedIndex = 0;

                        // This re-read of key is not used afterwards. It is done only while a
                        // group remains, because Items is empty after the last group is deleted.
                        if (FreightGroupCb.Items.Count > 0)
                        {
                            key = (FreightGroupCb.Items[FreightGroupCb.SelectedIndex] as ComboBoxItem).Content.ToString();
                            UpdateFreightGroupStack(FreightGroupCb, GroupCb.SelectedIndex);
                        }
                    }
                }
                else
                {
                    MessageBox.Show(string.Format("Cannot delete {0} because this Freight Group is not user-deleteable", key));
                }
            }
        }

        private StackPanel CreateLineStack(int index, FreightGroupData row)
        {
            Brush back;

            if (index % 2 == 0)
                back = Converter.GetBrushFromHexString("#FF909090");
            else
                back = Converter.GetBrushFromHexString("#FF777777");

            StackPanel line = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
                Margin = new Thickness(0),
                Background = back
            };

            // A zero Min formats as $0 and is shown as is. Any other value goes through the
            // currency converter with its last three characters dropped, such as a .00 cents part
            // if the text ends with one. A Min of 0.5 formats as $0.5, so it takes the converter
            // path.
            string min = string.Format("${0}", row.Min);
            if (min != "$0")
            {
                min = StringUtilities.ConvertToCurrencyText(row.Min);
                min = min.Substring(0, min.Length - 3);
            }

            TextBox minTb = new TextBox()
            {
                Text = min,
                Width = 80,
                Height = 26,
                Background = Brushes.Transparent,
                Foreground = Brushes.WhiteSmoke,
                FontWeight = FontWeights.Normal,
                HorizontalAlignment = HorizontalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                VerticalContentAlignment = VerticalAlignment.Center,
                BorderThickness = new Thickness(0),
                IsReadOnly = true
            };

            line.Children.Add(minTb);

            // Max follows the same rule as Min.
            string max = string.Format("${0}", row.Max);
            if (max != "$0")
            {
                max = StringUtilities.ConvertToCurrencyText(row.Max);
                max = max.Substring(0, max.Length - 3);
            }
            TextBox maxTb = new TextBox()
            {
                Text = max,
                Width = 80,
                Height = 26,
                Background = Brushes.Transparent,
                Foreground = Brushes.WhiteSmoke,
                FontWeight = FontWeights.Normal,
                HorizontalAlignment = HorizontalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                VerticalContentAlignment = VerticalAlignment.Center,
                BorderThickness = new Thickness(0),
                IsReadOnly = true

            };

            line.Children.Add(maxTb);

            string FreightQuote = row.FreightQuote;

            if (row.FreightQuote.Contains(".") && !row.FreightQuote.Contains("$"))
            {
                FreightQuote = StringUtilities.ConvertToPercentText(Convert.ToDouble(row.FreightQuote), 3);
            }

            TextBox quoteTb = new TextBox()
            {
                Text = FreightQuote,
                Width = 110,
                Height = 26,
                Background = Brushes.Transparent,
                Foreground = Brushes.WhiteSmoke,
                FontWeight = FontWeights.Normal,
                HorizontalAlignment = HorizontalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                VerticalContentAlignment = VerticalAlignment.Center,
                BorderThickness = new Thickness(0),
                IsReadOnly = true
            };

            // Manual quotes show in salmon and flat-rate quotes in green. Rate quotes keep the
            // WhiteSmoke foreground.
            if (FreightQuote.ToUpper() == "MANUAL") quoteTb.Foreground = Brushes.Salmon;
            else if (FreightQuote.ToUpper().Contains("$")) quoteTb.Foreground = Brushes.LightGreen;

            line.Children.Add(quoteTb);

            return line;
        }

        /// <summary>
        /// Builds an editable line whose children are the Min, Max and quote TextBoxes, in the
        /// order SaveBtn_Click reads by index. Values are raw ToString output rather than currency
        /// or percent text, so TryParse can read them back. The quote appears as stored, for
        /// example 0.035 rather than a percent.
        /// </summary>
        private StackPanel CreateEditLineStack(int index, FreightGroupData row)
        {
            Brush back;

            if (index % 2 == 0)
                back = Converter.GetBrushFromHexString("#FF909090");
            else
                back = Converter.GetBrushFromHexString("#FF777777");

            StackPanel line = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
                Margin = new Thickness(0,0,0,1),
                Background = back
            };

            string min = row.Min.ToString();

            TextBox minTb = new TextBox()
            {
                Text = min,
                Width = 80,
                Height = 25,
                Margin = new Thickness(0, 0, 0, 0),
                Background = Brushes.WhiteSmoke,
                Foreground = Brushes.Black,
                FontWeight = FontWeights.Normal,
                HorizontalAlignment = HorizontalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                VerticalContentAlignment = VerticalAlignment.Center,
                BorderThickness = new Thickness(0),
                IsReadOnly = false
            };

            line.Children.Add(minTb);

            TextBox maxTb = new TextBox()
            {
                Text = row.Max.ToString(),
                Width = 79,
                Height = 25,
                Margin = new Thickness(1,0,0,0),
                Background = Brushes.WhiteSmoke,
                Foreground = Brushes.Black,
                FontWeight = FontWeights.Normal,
                HorizontalAlignment = HorizontalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                VerticalContentAlignment = VerticalAlignment.Center,
                BorderThickness = new Thickness(0),
                IsReadOnly = false
            };

            line.Children.Add(maxTb);

            string FreightQuote = row.FreightQuote;

            TextBox quoteTb = new TextBox()
            {
                Text = FreightQuote,
                Width = 119,
                Height = 25,
                Margin = new Thickness(1, 0, 0, 0),
                Padding = new Thickness(0,0,10,0),
                Background = Brushes.WhiteSmoke,
                Foreground = Brushes.Black,
                FontWeight = FontWeights.Normal,
                HorizontalAlignment = HorizontalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                VerticalContentAlignment = VerticalAlignment.Center,
                BorderThickness = new Thickness(0),
                IsReadOnly = false
            };

            line.Children.Add(quoteTb);
            // SaveBtn_Click converts this Tag back to the row ID with Convert.ToInt32.
            line.Tag = row.ID;
            return line;
        }

        /// <summary>
        /// Prices the amount in PriceTb for the group chosen in GroupCb. Rows are scanned in list
        /// order, and the first one with Min &lt;= price &lt;= Max and a non-Manual quote wins. So
        /// a price equal to one row's Max and the next row's Min takes the earlier row.
        /// </summary>
        private void CalculateFreight()
        {
            //first get the text in PriceTb & GroupCb if valid
            double price = 0;

            Double.TryParse(PriceTb.Text, out price);

            if (price > 0 && GroupCb.SelectedIndex > -1)
            {
                string key2 = (GroupCb.Items[GroupCb.SelectedIndex] as ComboBoxItem).Content.ToString(); //find the selected group
                if (_FreightDataMounds.ContainsKey(key2))
                {
                    string quote = "Manual";
                    foreach (FreightGroupData fgd in _FreightDataMounds[key2].Rows) //and then find the FreightQuote based on the value in PriceTb
                    {
                        if (price >= fgd.Min && price <= fgd.Max && fgd.FreightQuote.ToUpper() != "MANUAL")
                        {
                            quote = fgd.FreightQuote;
                            break;
                        }
                    }

                    // The loop skips Manual rows in any letter case, so quote still equals Manual
                    // here only when no row matched. The result then reads Call in red, with the
                    // group name as tooltip.
                    if (quote == "Manual")
                    {
                        ResultTb.Text = string.Format("Call");
                        ResultTb.ToolTip = string.Format("{0}", key2);
                        ResultTb.Foreground = Brushes.Red;
                    }

                    // A quote containing $ is a flat rate and is shown verbatim. For the Rep role,
                    // the tooltip with the rate and group is not set.
                    if (quote.Contains("$"))
                    {
                        ResultTb.Text = quote;
                        ResultTb.Foreground = Brushes.Black;

                        if (_Credentials.ToUpper() != "REP")
                        {
                            ResultTb.ToolTip = string.Format("Flat Rate: {0} {1}", quote, key2);
                        }
                    }

                    // A quote with a dot and no $ is a rate: cost = price × rate, for example
                    // 12000 × 0.035 = 420, which is passed to RoundtoNearestHundred before
                    // display. A quote that fits none of the three branches, such as 5, leaves
                    // ResultTb unchanged.
                    if (quote.Contains(".") && !quote.Contains("$"))
                    {
                        double cost = price * Convert.ToDouble(quote);
                        double RoundedUpCost = Utilities.Utilities.RoundtoNearestHundred(cost);
                        ResultTb.Text = StringUtilities.FormatCurrency(RoundedUpCost, false);
                        ResultTb.Foreground = Brushes.Black;

                        if (_Credentials.ToUpper() != "REP")
                        {
                            ResultTb.ToolTip = string.Format("{0} of {1} = {2} (Rounded up to the nearest $100 = {3}) {4}", StringUtilities.ConvertToPercentText(Convert.ToDouble(quote), 2), price, StringUtilities.FormatCurrency(cost, false), ResultTb.Text, key2);
                        }
                    }
                }
                else return;
            }
            else
            {
                // TryParse yields 0 for empty or unparseable text, so both boxes are cleared. A
                // negative price, or a positive price with no group selected, changes nothing.
                if (price == 0)
                {
                    PriceTb.Text = string.Empty;
                    ResultTb.Text = string.Empty;
                }
            }
        }
        private void CalcBtn_Click(object sender, RoutedEventArgs e)
        {
            CalculateFreight();
        }

        /// <summary>
        /// Returns the group of the first distributor, in enumeration order, whose abbreviation
        /// matches case-insensitively. When a state is given, the distributor must either list that
        /// state, upper-cased, in TerritoryList or have an empty TerritoryList; the latter also
        /// clears SimTerritoryTb. So a distributor with no territories in an earlier group wins
        /// over a territory match in a later group. The match's account number is written to
        /// SimAccountNumTb, and no match returns an empty string.
        /// </summary>
        private string GetGroupFromAbbrev(string abbrev, string state)
        {
                string retval = string.Empty;

                foreach (KeyValuePair<string, Dictionary<string, FreightRepData>> kvp in _FreightRepDataMounds)
                {
                    foreach (KeyValuePair<string, FreightRepData> kvp2 in kvp.Value)
                    {
                        if (state != string.Empty)
                        {
                            if (kvp2.Value.Abbrev.ToUpper() == abbrev.ToUpper() && kvp2.Value.TerritoryList.Count > 0 && kvp2.Value.TerritoryList.Contains(state.ToUpper()))
                            {
                                SimAccountNumTb.Text = kvp2.Value.AccountNum;
                                return kvp.Key;
                            }
                            else if (kvp2.Value.Abbrev.ToUpper() == abbrev.ToUpper() && kvp2.Value.TerritoryList.Count == 0)
                            {
                                SimAccountNumTb.Text = kvp2.Value.AccountNum;
                                SimTerritoryTb.Text = string.Empty;
                                return kvp.Key;
                            }
                        }
                        else
                        {
                            if (kvp2.Value.Abbrev.ToUpper() == abbrev.ToUpper())
                            {
                                SimAccountNumTb.Text = kvp2.Value.AccountNum;
                                return kvp.Key;
                            }
                        }
                    }
                }
            
            return retval;
        }

        /// <summary>
        /// Mirrors GetGroupFromAbbrev, but matches on account number and writes the match's
        /// abbreviation to SimAbbrevTb.
        /// </summary>
        private string GetGroupFromAccountNum(string accountnum, string state)
        {
            string retval = string.Empty;

            foreach (KeyValuePair<string, Dictionary<string, FreightRepData>> kvp in _FreightRepDataMounds)
            {
                foreach (KeyValuePair<string, FreightRepData> kvp2 in kvp.Value)
                {
                    if (state != string.Empty)
                    {
                        if (kvp2.Value.AccountNum.ToUpper() == accountnum.ToUpper() && kvp2.Value.TerritoryList.Count > 0 && kvp2.Value.TerritoryList.Contains(state.ToUpper()))
                        {
                            SimAbbrevTb.Text = kvp2.Value.Abbrev;
                            return kvp.Key;
                        }
                        else if (kvp2.Value.AccountNum.ToUpper() == accountnum.ToUpper() && kvp2.Value.TerritoryList.Count == 0)
                        {
                            SimAbbrevTb.Text = kvp2.Value.Abbrev;
                            SimTerritoryTb.Text = string.Empty;
                            return kvp.Key;
                        }
                    }
                    else
                    {
                        if (kvp2.Value.AccountNum.ToUpper() == accountnum.ToUpper())
                        {
                            SimAbbrevTb.Text = kvp2.Value.Abbrev;
                            return kvp.Key;
                        }
                    }
                }
            }

            return retval;
        }

        /// <summary>
        /// Prices SimPriceTb for the group found from the distributor details. A non-empty
        /// abbreviation takes priority, and the account number is used only when the abbreviation
        /// is empty. Because a match fills the other field, later runs keep using the abbreviation.
        /// </summary>
        private void SimCalculateFreight()
        {
            double price = 0;

            Double.TryParse(SimPriceTb.Text, out price);

            string key2 = string.Empty;

            if (SimAbbrevTb.Text != string.Empty)
                key2 = GetGroupFromAbbrev(SimAbbrevTb.Text, SimTerritoryTb.Text);
            else if(SimAbbrevTb.Text == string.Empty && SimAccountNumTb.Text != string.Empty)
                key2 = GetGroupFromAccountNum(SimAccountNumTb.Text, SimTerritoryTb.Text);

            if (price > 0 && key2 != string.Empty) //find the selected group
            {
                if (_FreightDataMounds.ContainsKey(key2))
                {
                    string quote = "Manual";
                    foreach (FreightGroupData fgd in _FreightDataMounds[key2].Rows) //and then find the FreightQuote based on the value in SimPriceTb
                    {
                        if (price >= fgd.Min && price <= fgd.Max && fgd.FreightQuote.ToUpper() != "MANUAL")
                        {
                            quote = fgd.FreightQuote;
                            break;
                        }
                    }

                    if (quote == "Manual")
                    {
                        SimResultTb.Text = string.Format("Call");
                        SimResultTb.ToolTip = string.Format("{0}", key2);
                        SimResultTb.Foreground = Brushes.Red;
                    }

                    if (quote.Contains("$"))
                    {
                        SimResultTb.Text = quote;
                        SimResultTb.Foreground = Brushes.Black;

                        if (_Credentials.ToUpper() != "REP")
                        {
                            SimResultTb.ToolTip = string.Format("Flat Rate: {0} {1}", quote, key2);
                        }
                    }

                    if (quote.Contains(".") && !quote.Contains("$"))
                    {
                        double cost = price * Convert.ToDouble(quote);
                        double RoundedUpCost = Utilities.Utilities.RoundtoNearestHundred(cost);
                        SimResultTb.Text = StringUtilities.FormatCurrency(RoundedUpCost, false);
                        SimResultTb.Foreground = Brushes.Black;

                        if (_Credentials.ToUpper() != "REP")
                        {
                            SimResultTb.ToolTip = string.Format("{0} of {1} = {2} (Rounded up to the nearest $100 = {3}) {4}", StringUtilities.ConvertToPercentText(Convert.ToDouble(quote), 2), price, StringUtilities.FormatCurrency(cost, false), SimResultTb.Text, key2);
                        }
                    }

                    // Selects the found group in both boxes by case-insensitive text match, which
                    // raises their SelectionChanged events and redraws that group's rows.
                    int count = 0;
                    foreach (object item in FreightGroupCb.Items)
                    {
                        if ((item as ComboBoxItem).Content.ToString().ToUpper() == key2.ToUpper())
                        {
                            FreightGroupCb.SelectedIndex = count;
                            GroupCb.SelectedIndex = count;
                            break;
                        }
                        count++;
                    }
                }
                else return;
            }
            else
            {
                if (price == 0)
                {
                    SimPriceTb.Text = string.Empty;
                    SimResultTb.Text = string.Empty;
                }
            }
        }
        private void SimCalcBtn_Click(object sender, RoutedEventArgs e)
        {
            SimCalculateFreight();
        }

        /// <summary>
        /// For roles other than Rep, keeps FreightGroupCb on the same index as GroupCb. It
        /// recalculates only when a result is already shown, so changing the group alone does not
        /// fill an empty result box.
        /// </summary>
        private void GroupCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_Credentials.ToUpper() != "REP")
            {
                FreightGroupCb.SelectedIndex = GroupCb.SelectedIndex;

                if(ResultTb.Text != string.Empty)
                {
                    CalculateFreight();
                }
            }
        }

        private static string _AppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        /// <summary>
        /// Reads a file whose last line holds an encrypted key and whose other lines are encrypted
        /// XML lines. A fixed value decrypted with SQLCredentials.Instance.Salt gives the key for
        /// that last line, and the decrypted last line in turn decrypts each other line. The
        /// results are joined with newlines and parsed. A missing path leaves content empty, and
        /// XDocument.Parse throws on empty text.
        /// </summary>
        private XDocument DecryptXML(string FilePath)
        {
            string content = string.Empty;

            if (FilePath != null && FilePath != "" && File.Exists(FilePath))
            {
                FileInfo fi = new FileInfo(FilePath);
                string file = fi.Name;

                List<string> lines = new List<string>();
                List<string> lines2 = new List<string>();

                lines2 = File.ReadAllLines(FilePath).ToList();
                string enc2 = lines2.Last();

                string dec = Security.Decrypt("ENCRYPTED_KEY_PLACEHOLDER", SQLCredentials.Instance.Salt);

                string decKey = Security.Decrypt(enc2, dec);

                if (Security.Decrypt(enc2, dec) == decKey)
                {
                    // List.Remove deletes the first line equal to the key line. If an earlier line
                    // has the same text, that earlier line is removed and the key line stays in
                    // the loop.
                    lines2.Remove(enc2);

                    foreach (string var in lines2)
                    {
                        string s = Security.Decrypt(var, decKey);
                        lines.Add(s);
                        content += string.Format("{0}\n", s);
                    }
                }
            }

            return XDocument.Parse(content);
        }

        /// <summary>
        /// Splits the document's text on any line ending and encrypts each line separately, with
        /// the Salt as key. Each encrypted line is followed by a newline, so the result ends with
        /// one.
        /// </summary>
        private string EncryptXDocument(XDocument xdocument)
        {
            string encrypted = string.Empty;
            List<string> unenc = new List<string>();
            List<string> enc = new List<string>();
            unenc = Regex.Split(xdocument.ToString(), "\r\n|\r|\n").ToList();

            foreach (string var in unenc)
            {
                string s = Security.Encrypt(var, SQLCredentials.Instance.Salt);
                enc.Add(s);
                encrypted += string.Format("{0}\n", s);
            }

            return encrypted;
        }

        /// <summary>
        /// Appends the encrypted text, then the Salt encrypted under the same decrypted value that
        /// DecryptXML computes, as the final line with no trailing newline. DecryptXML decrypts
        /// that line to get its per-line key, which matches EncryptXDocument's use of the Salt.
        /// Empty text writes nothing, and the writer appends after any existing content.
        /// </summary>
        private void WriteXML(string text, string FilePath)
        {
            if (text.Length == 0)
                return;

            string dec = Security.Decrypt("ENCRYPTED_KEY_PLACEHOLDER", SQLCredentials.Instance.Salt);
            string enc = Security.Encrypt(SQLCredentials.Instance.Salt, dec);

            text += string.Format("{0}", enc);

            using (StreamWriter outputFile = new StreamWriter(FilePath, true))
            {
                outputFile.Write(text);
            }
        }

        /// <summary>
        /// Saves, then reloads everything through RefreshData, so the screen shows what the
        /// database holds after the save.
        /// </summary>
        private void SaveChangesBtn_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = MessageBox.Show("Save the changes?", "Save Changes", MessageBoxButton.YesNo);
            if (result == MessageBoxResult.Yes)
            {
                SaveChangesToDatabase();
                RefreshData();
            }
        }

        /// <summary>
        /// Runs in a fixed order. Queued group deletes come first, then a fresh read of all three
        /// tables. The in-memory groups, rows and distributors are then compared with that read by
        /// name and ID, the resulting creates and updates are sent, and the queued distributor
        /// deletes run last.
        /// </summary>
        private void SaveChangesToDatabase()
        {
            //for FreightData & FreightGroupData delete all rows and data where the FreightGroup matches those in _FreightDataToDelete,
            //before the live data is read, so a new group that reuses a deleted group's name is created and not deleted
            if(_FreightDataToDelete.Count > 0)
            {
                // These flags keep only the results for the last group in the list. The queue
                // clears when that group's row and distributor deletes both report true; the
                // result of DeleteFreightDatabyGroupName is not checked.
                bool deletedFgd = false;
                bool deletedFrd = false;

                foreach (FreightData fd in _FreightDataToDelete)
                {
                    GALMELIN_Quavivan.DeleteFreightDatabyGroupName(fd.GroupName, _FreightDataTableName);
                    deletedFgd = GALMELIN_Quavivan.DeleteFreightGroupDataByGroup(fd.GroupName, _FreightGroupDataTableName);
                    deletedFrd = GALMELIN_Quavivan.DeleteFreightRepDataByGroup(fd.GroupName, _FreightRepDataTableName);
                }

                if (deletedFgd & deletedFrd)
                    _FreightDataToDelete.Clear();

                if (PDU.Instance.DebugBeep) Console.Beep(1000, 40);
            }

            //first retrieve all the existing live data from the database
            Dictionary<string, FreightData> freightData = GALMELIN_Quavivan.GetFreightData(_FreightDataTableName);
            while(freightData == null)
            {
                Utilities.Utilities.ThreadDelay();
                freightData = GALMELIN_Quavivan.GetFreightData(_FreightDataTableName);
            }

            List<FreightGroupData> freightGroupData = GALMELIN_Quavivan.GetFreightGroupData_List(_FreightGroupDataTableName);
            while (freightGroupData == null)
            {
                Utilities.Utilities.ThreadDelay();
                freightGroupData = GALMELIN_Quavivan.GetFreightGroupData_List(_FreightGroupDataTableName);
            }
            // FgdLive indexes the live rows by ID, keeping the first row when an ID repeats.
            // FgdLiveMod collects the in-memory rows that differ from their live copy.
            Dictionary<int, FreightGroupData> FgdLive = new Dictionary<int, FreightGroupData>();
            Dictionary<int, FreightGroupData> FgdLiveMod = new Dictionary<int, FreightGroupData>();
            foreach (FreightGroupData fgd in freightGroupData)
            {
                if(!FgdLive.ContainsKey(fgd.ID))
                    FgdLive.Add(fgd.ID, fgd);
            }

            List<FreightRepData> freightRepData = GALMELIN_Quavivan.GetFreightRepData_List(_FreightRepDataTableName);
            while (freightRepData == null)
            {
                Utilities.Utilities.ThreadDelay();
                freightRepData = GALMELIN_Quavivan.GetFreightRepData_List(_FreightRepDataTableName);
            }
            Dictionary<int, FreightRepData> FrdLive = new Dictionary<int, FreightRepData>();
            Dictionary<int, FreightRepData> FrdLiveMod = new Dictionary<int, FreightRepData>();
            foreach (FreightRepData frd in freightRepData)
            {
                if(!FrdLive.ContainsKey(frd.ID))
                    FrdLive.Add(frd.ID, frd);
            }
            //second get only the rows that are modified or added
            Dictionary<string, FreightData> FreightDataMod = new Dictionary<string, FreightData>();
            // A group counts as new when its name is absent from the live table. Groups whose
            // names already exist there are not added to FreightDataMod.
            foreach(KeyValuePair<string, FreightData> kvp in _FreightDataMounds)
            {
                if (!freightData.ContainsKey(kvp.Key))
                {
                    FreightDataMod.Add(kvp.Key, kvp.Value);
                }
            }

            Dictionary<string, List<FreightGroupData>> FreightGroupDataMod = new Dictionary<string, List<FreightGroupData>>();
            Dictionary<string, List<FreightRepData>> FreightRepDataMod = new Dictionary<string, List<FreightRepData>>();

            foreach (KeyValuePair<string, FreightData> kvp in _FreightDataMounds)
            {
                foreach(FreightGroupData fgd in kvp.Value.Rows)
                {
                    if(FgdLive.ContainsKey(fgd.ID))
                    {
                        // A row is queued when its group, Min or Max differs from the live copy,
                        // or when its quote differs and its ID is not yet queued. Example:
                        // changing Min from 1000 to 1500 queues an update. Rows whose ID is absent
                        // from the live table are not compared.
                        if (!(FgdLive[fgd.ID].FreightGroup == kvp.Key && FgdLive[fgd.ID].Min == fgd.Min && FgdLive[fgd.ID].Max == fgd.Max) || (FgdLive[fgd.ID].FreightQuote != fgd.FreightQuote && !FgdLiveMod.ContainsKey(fgd.ID)))
                        {
                            FgdLiveMod.Add(fgd.ID, fgd);
                        }
                    }
                }

                // A distributor with no live copy and ID -1 is created immediately, unless its
                // group is new with ID -1; in that case it is created together with the group
                // further down.
                foreach(KeyValuePair<string, FreightRepData> kvp2 in kvp.Value.Distributors)
                {
                    if (FrdLive.ContainsKey(kvp2.Value.ID))
                    {
                        // Distributors are compared the same way as rows: on group, abbreviation
                        // and account number, then on territories.
                        if(!(FrdLive[kvp2.Value.ID].FreightGroup == kvp2.Value.FreightGroup && FrdLive[kvp2.Value.ID].Abbrev == kvp2.Value.Abbrev && FrdLive[kvp2.Value.ID].AccountNum == kvp2.Value.AccountNum) || (FrdLive[kvp2.Value.ID].Territories != kvp2.Value.Territories && !FrdLiveMod.ContainsKey(kvp2.Value.ID)))
                        {
                            FrdLiveMod.Add(kvp2.Value.ID, kvp2.Value);
                        }
                    }
                    else if(kvp2.Value.ID == -1 && !(FreightDataMod.ContainsKey(kvp.Key) && kvp.Value.ID == -1))
                        GALMELIN_Quavivan.CreateFreightRepData(kvp2.Value, _FreightRepDataTableName);
                }
            }

            //Do the modifications
            if (FreightDataMod.Count != 0)
            {
                // New groups with ID -1 are created together with all their rows and distributors.
                // A new name that carries any other ID is sent as an update.
                foreach (FreightData fd in FreightDataMod.Values)
                {
                    if (fd.ID == -1)
                    {
                        GALMELIN_Quavivan.CreateFreightData(fd, _FreightDataTableName);
                        foreach (FreightGroupData row in fd.Rows)
                        {
                            GALMELIN_Quavivan.CreateFreightGroupData(row, _FreightGroupDataTableName);
                        }
                        foreach (FreightRepData rep in fd.Distributors.Values)
                        {
                            GALMELIN_Quavivan.CreateFreightRepData(rep, _FreightRepDataTableName);
                        }
                    }
                    else
                        GALMELIN_Quavivan.UpdateFreightData(fd, _FreightDataTableName);
                }
            }

            if (FgdLiveMod.Count != 0)
            {
                foreach (FreightGroupData fgd in FgdLiveMod.Values)
                {
                    if (fgd.ID == -1) 
                        GALMELIN_Quavivan.CreateFreightGroupData(fgd, _FreightGroupDataTableName);
                    else
                        GALMELIN_Quavivan.UpdateFreightGroupData(fgd, _FreightGroupDataTableName);
                }

                if (PDU.Instance.DebugBeep) Console.Beep(1400, 40);
            }

            if (FrdLiveMod.Count != 0)
            {
                foreach (FreightRepData frd in FrdLiveMod.Values)
                {
                    if (frd.ID == -1)
                        GALMELIN_Quavivan.CreateFreightRepData(frd, _FreightRepDataTableName);
                    else
                        GALMELIN_Quavivan.UpdateFreightRepData(frd, _FreightRepDataTableName);
                }

                if (PDU.Instance.DebugBeep) Console.Beep(1200, 40);
            }

            //delete any rows specified, for FreightRepData only
            if(_FreightRepDataToDelete.Count > 0)
            {
                // Distributor deletes go out in one call, and the queue clears only when that call
                // reports success, so a failed delete is sent again on the next save.
                bool deleted = GALMELIN_Quavivan.DeleteFreightRepData(_FreightRepDataToDelete, _FreightRepDataTableName);

                if (deleted)
                    _FreightRepDataToDelete.Clear();
            }
        }

        /// <summary>
        /// Ends the current process immediately through Process.Kill.
        /// </summary>
        public static void KillApp()
        {
            Process.GetCurrentProcess().Kill();
            GC.Collect();
            Application.Current.Shutdown();
        }
    }
}
