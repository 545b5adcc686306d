/*
 * Runs a WPF window that prices freight for an entered amount and lets privileged roles edit the
 * price bands and distributors behind each freight group. Three tables are read into maps keyed by
 * group name, and each group's band rows and distributors are then attached to its FreightData
 * entry, which all later display, editing and pricing read. Edits change only that in-memory map,
 * while group and distributor removals are queued in lists. SaveChangesToDatabase later re-reads
 * the tables, matches rows and distributors by ID, writes what differs and then runs the queued
 * deletes. Both calculators match a price against a group's Min and Max bands and show a flat
 * amount, a rounded multiplier result or a prompt to call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PurchaseManager.UI.Forms
{
    using PurchaseManager.DataStructures;
    using PurchaseManager.Utilities;

    public partial class FreightCalculator : Window
    {
        #region DataMembers

        public string ErrorMessage { get; set; }
        private MainWindow _MainWindow;
        /// <summary>
        /// Working copy keyed by group name; the two combo boxes list its keys in enumeration
        /// order, so a combo index is used as the position of a key here, and every handler guards
        /// that index with Count before reading Items.
        /// </summary>
        private Dictionary<string, FreightData> _FreightData = new Dictionary<string, FreightData>();
        /// <summary>
        /// Band rows per group name as read from the group table; it is used only while loading, to
        /// fill each group's Rows.
        /// </summary>
        private Dictionary<string, List<FreightGroupData>> _FreightGroupData = new Dictionary<string, List<FreightGroupData>>();
        /// <summary>
        /// Distributors per group name, then per abbreviation; besides filling Distributors at
        /// load, the simulator lookups search this map directly rather than _FreightData.
        /// </summary>
        private Dictionary<string, Dictionary<string, FreightRepData>> _FreightRepData = new Dictionary<string, Dictionary<string, FreightRepData>>();
        /// <summary>
        /// Removals waiting for SaveChangesToDatabase; a list is cleared there only when its delete
        /// call reports success, and RefreshBtn_Click empties all of them.
        /// </summary>
        private List<FreightData> _FreightDataToDelete = new List<FreightData>();
        private List<FreightGroupData> _FreightGroupDataToDelete = new List<FreightGroupData>();
        private List<FreightRepData> _FreightRepDataToDelete = new List<FreightRepData>();
        /// <summary>
        /// Role that decides which controls the constructor hides; the constructor compares it
        /// exactly, while the pricing and selection code compares it upper-cased against "REP".
        /// </summary>
        private string _Credentials = "Administrator";  // Administrator, Developer, Rep, Internal
        /// <summary>
        /// One-based group number for the Rep role; the constructor subtracts one to get a combo
        /// index, so "1" selects the first item.
        /// </summary>
        private string _RepGroup = "1";
        /// <summary>
        /// Table names passed to every load, create, update and delete call, so each of the three
        /// tables is addressed only through these fields.
        /// </summary>
        private string _FreightDataTableName = "FreightData";
        private string _FreightGroupDataTableName = "FreightGroupData";
        private string _FreightRepDataTableName = "FreightRepData";
        private static string _AppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

        #endregion DataMembers

        #region Constructor

        public FreightCalculator(MainWindow mw)
        {
            InitializeComponent();
            this._MainWindow = mw;

            // Rep hides the group editors and the GroupCb selector and widens the remaining
            // fields; Internal keeps the group view but hides editing; Administrator and Developer
            // open the group expander; any other value leaves the layout as declared in XAML.
            switch(_Credentials)
            {
                case "Rep":
                    this.ViewEditGroupsExp.Visibility = Visibility.Hidden;
                    this.EditBtn.Visibility = Visibility.Hidden;
                    this.AddFreightGroupBtn.Visibility = Visibility.Hidden;
                    this.SaveChangesBtn.Visibility = Visibility.Hidden;
                    this.FreightGroupCb.Width += 90;
                    // Convert.ToInt32 throws FormatException here if _RepGroup is not a whole
                    // number.
                    this.FreightGroupCb.SelectedIndex = Convert.ToInt32(_RepGroup) - 1;
                    this.GroupCb.SelectedIndex = this.FreightGroupCb.SelectedIndex;
                    this.GroupCb.Visibility = Visibility.Hidden;
                    this.PriceTb.Width += 42;
                    this.ResultTb.Width += 43;
                    break;
                case "Internal":
                    this.EditBtn.Visibility = Visibility.Hidden;
                    this.AddFreightGroupBtn.Visibility = Visibility.Hidden;
                    this.SaveChangesBtn.Visibility = Visibility.Hidden;
                    this.FreightGroupCb.Width += 90;
                    break;
                case "Administrator":
                case "Developer":
                    this.ViewEditGroupsExp.IsExpanded = true;
                    break;
            }

            // Loading must come before PopulateComboBoxes, which builds the items from the loaded
            // keys; setting index 0 afterwards raises the selection handlers that draw the first
            // group.
            GetFreightDataFromDatabase();

            PopulateComboBoxes();
            this.FreightGroupCb.SelectedIndex = 0;
            this.GroupCb.SelectedIndex = 0;
        }
        #endregion Constructor

        #region Combo Boxes
        /// <summary>
        /// Both selectors get one item per group in the same order, which keeps their indexes
        /// interchangeable; GroupCb_SelectionChanged and the simulator copy an index from one to
        /// the other on that basis.
        /// </summary>
        private void PopulateComboBoxes()
        {
            // Clearing drops each selection to -1, which FreightGroupCb_SelectionChanged ignores,
            // so nothing is redrawn until a caller sets an index again.
            this.FreightGroupCb.Items.Clear();
            this.GroupCb.Items.Clear();

            foreach (var cat in _FreightData)
            {
                this.FreightGroupCb.Items.Add(new ComboBoxItem() { Content = cat.Key });
                this.GroupCb.Items.Add(new ComboBoxItem() { Content = cat.Key });
            }
        }

        #endregion Combo Boxes

        #region Button Events
        /// <summary>
        /// Puts the group panel in edit mode: hides the group buttons, shows Save and Cancel, and
        /// rebuilds FreightRowDataStack as the header followed by one editable line per row of the
        /// selected group. SaveBtn_Click reads those lines back by position, so the header has to
        /// stay the first child.
        /// </summary>
        private void EditBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                this.EditBtn.Visibility = Visibility.Hidden;
                this.AddFreightGroupBtn.Visibility = Visibility.Hidden;
                this.DeleteGroupBtn.Visibility = Visibility.Hidden;
                this.SaveChangesBtn.Visibility = Visibility.Hidden;

                this.SaveBtn.Visibility = Visibility.Visible;
                this.CancelBtn.Visibility = Visibility.Visible;

                int index = FreightGroupCb.SelectedIndex;
                if(index != -1 && this.FreightRowDataStack != null)
                {
                    this.FreightRowDataStack.Children.Clear();
                    CreateFreightGroupHeader(this.FreightRowDataStack);
                    int count = 1;

                    // The index is used only while it is within the group count; the item's text,
                    // not the index, then picks the group from the map.
                    if(index < this._FreightData.Count)
                    {
                        // The cast assumes every item is a ComboBoxItem, as PopulateComboBoxes and
                        // AddFreightGroupBtn_Click add them.
                        var name = (this.FreightGroupCb.Items[index] as ComboBoxItem).Content.ToString();
                        if (this._FreightData.ContainsKey(name))
                        {
                            foreach(var row in this._FreightData[name].Rows)
                            {
                                // Each editable line carries its row ID in Tag, which
                                // SaveBtn_Click turns back into FreightGroupData.ID.
                                this.FreightRowDataStack.Children.Add(this.CreateEditLineStack(count, row));
                                count++;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Rebuilds the selected group's Rows from the edit lines, redraws the read-only view, can
        /// copy the band limits onto all groups, and can write everything to the database.
        /// Answering No to the last prompt keeps the edits in memory only, to be written by a later
        /// Save Changes.
        /// </summary>
        private void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            this.EditBtn.Visibility = Visibility.Visible;
            this.AddFreightGroupBtn.Visibility = Visibility.Visible;
            this.DeleteGroupBtn.Visibility = Visibility.Visible;
            this.SaveBtn.Visibility = Visibility.Hidden;
            this.CancelBtn.Visibility = Visibility.Hidden;
            var name = (this.FreightGroupCb.Items[this.FreightGroupCb.SelectedIndex] as ComboBoxItem).Content.ToString();
            int index = 0;
            List<FreightGroupData> newdata = new List<FreightGroupData>();

            // Child 0 is the header added by CreateFreightGroupHeader; index serves only to skip
            // it.
            foreach(var fdi in this.FreightRowDataStack.Children)
            {
                // Exclude the headers.
                if(index == 0)
                {
                    index++;
                }
                else
                {
                    if (fdi is StackPanel)
                    {
                        FreightGroupData freightGroupDataRow;

                        var freightRow = fdi as StackPanel;
                        double min = 0.00;
                        // TryParse sets its out value to 0 when the text does not parse, so a
                        // blank or mistyped limit is saved as 0; for example "abc" in the Min box
                        // gives Min = 0.
                        double.TryParse((freightRow.Children[0] as TextBox).Text, out min);
                        double max = 0.00;
                        double.TryParse((freightRow.Children[1] as TextBox).Text, out max);

                        // The ID from the line's Tag keeps the row's identity, so
                        // SaveChangesToDatabase can find its stored copy by ID; the quote text is
                        // kept exactly as typed.
                        freightGroupDataRow = new FreightGroupData
                        {
                            ID = Convert.ToInt32(freightRow.Tag.ToString()),
                            FreightGroup = name,
                            Min = min,
                            Max = max,
                            FreightQuote = (freightRow.Children[2] as TextBox).Text
                        };

                        newdata.Add(freightGroupDataRow);
                    }
                }
            }

            // Edit mode builds one line per existing row and adds none, so the new list has the
            // same length and IDs as the old one.
            this._FreightData[name].Rows = newdata;
            // Redrawing with read-only lines replaces the edit lines on screen.
            UpdateFreightGroupStack(this.FreightGroupCb, this.FreightGroupCb.SelectedIndex);

            MessageBoxResult result2 = MessageBox.Show("Apply any range changes to the other groups?", "Save Ranges to all groups", MessageBoxButton.YesNo);
            if (result2 == MessageBoxResult.Yes)
            {
                // Only Min and Max are copied, so every group keeps its own quotes;
                // SaveChangesToDatabase later finds the changed rows of other groups by ID like
                // any other edit.
                foreach (var key in this._FreightData.Keys)
                {
                    int ix = 0;
                    // The ranges of the edited group are copied position by position onto every
                    // group. Rows past the end of the edited group keep their own ranges.
                    // For example, if the edited group has 11 rows, row 3 of every group takes
                    // that group's row-3 Min and Max.
                    foreach(var fd in this._FreightData[key].Rows)
                    {
                        // A group with fewer rows than the edited one stops here and gains no
                        // rows.
                        if (ix >= newdata.Count) break;
                        fd.Min = newdata[ix].Min;
                        fd.Max = newdata[ix].Max;
                        ix++;
                    }
                }
            }


            // Unlike SaveChangesBtn_Click, this path does not call RefreshData afterwards, so the
            // in-memory map is not reloaded.
            MessageBoxResult result = MessageBox.Show("Save the changes?", "Save Changes", MessageBoxButton.YesNo);
            if (result == MessageBoxResult.Yes)
            {
                // Save freight group data to table,
                // Set Changes to database immediately.
                SaveChangesToDatabase();
            }
        }
        /// <summary>
        /// Adds the next numbered group after the last key and gives it a copy of the first group's
        /// bands, each with the quote Manual. For example, a last key "Group 7" yields digits "7"
        /// and a new group "Group 8"; a last key with no digits gives 0, and nothing is added. At
        /// least one group must exist, because Last and First throw on an empty collection.
        /// </summary>
        private void AddFreightGroupBtn_Click(object sender, RoutedEventArgs e)
        {
            var groupNames = this._FreightData.Keys.Select(g => g);
            var lastgroup = groupNames.Last();
            // Match takes the first run of digits, so a key such as "Group 12b3" yields 12 and a
            // new group "Group 13".
            var groupnums = System.Text.RegularExpressions.Regex.Match(lastgroup, @"\d+").Value;
            double newgroupnum = groupnums != string.Empty ? Convert.ToDouble(groupnums) + 1 : 0;

            if (newgroupnum != 0)
            {
                string newgroup = string.Format("Group {0}", newgroupnum);
                MessageBoxResult addresult = MessageBox.Show(string.Format("Add [{0}] after [{1}]?", newgroup, lastgroup), "Add new Freight Group", MessageBoxButton.YesNo);
                if (addresult == MessageBoxResult.Yes)
                {
                    // No ID is set here; SaveChangesToDatabase treats a key missing from the
                    // stored main table as new, creating it with its rows and distributors when
                    // its ID equals -1 and calling UpdateFreightData otherwise.
                    FreightData fgdata = new FreightData
                    {
                        GroupName = newgroup,
                        Active = 1,
                        UserDeletable = 1,
                        UserModifiable = 1
                    };

                    List<FreightGroupData> newrows = new List<FreightGroupData>();
                    // Bands come from the first group in enumeration order, and the copies are
                    // built without the source rows' IDs.
                    foreach (var row in this._FreightData.Values.First().Rows)
                    {
                        FreightGroupData newrow = new FreightGroupData
                        {
                            FreightGroup = newgroup,
                            Min = row.Min,
                            Max = row.Max,
                            FreightQuote = "Manual"
                        };
                        newrows.Add(newrow);
                    }
                    fgdata.Rows = newrows;

                    // The map and both combo boxes grow together, so the new group's position in
                    // the map matches the new last item index selected below.
                    this._FreightData.Add(newgroup, fgdata);
                    this.FreightGroupCb.Items.Add(new ComboBoxItem() { Content = newgroup });
                    this.GroupCb.Items.Add(new ComboBoxItem() { Content = newgroup });
                    this.FreightGroupCb.SelectedIndex = this._FreightData.Count - 1;
                    this.GroupCb.SelectedIndex = this.FreightGroupCb.SelectedIndex;
                    UpdateFreightGroupStack(this.FreightGroupCb, this.GroupCb.SelectedIndex);
                }
            }
        }
        /// <summary>
        /// Asks for an abbreviation and a territory list in a ScrollerMsgBox and adds the result to
        /// the selected group as a distributor marked New. The account number is looked up from the
        /// abbreviation. An abbreviation already in the group is not added and only beeps when
        /// PDU.Instance.DebugBeep is set.
        /// </summary>
        private void AddDistBtn_Click(object sender, RoutedEventArgs e)
        {
            // A group must be selected, because the item indexer throws for -1.
            var name = (this.FreightGroupCb.Items[this.FreightGroupCb.SelectedIndex] as ComboBoxItem).Content.ToString();
            string msgtext = string.Format("Enter the 3-letter abbreviation for the distributor.\nTerritories must be separated by a comma with no spaces.");
            string title = string.Format("Add Distributor to {0}", name);
            int width = 400;
            int height = 300;
            int top = 70;
            int left = 120; ;
            var fieldlist = new List<string>() { "Abbrev", "Territories" };
            // The length values pair with the field names by position: 3 for Abbrev and 255 for
            // Territories.
            var length = new List<int>() { 3, 255 };
            var dlgmb = new Helpers.ScrollerMsgBox(title, msgtext, "Lucinda Console", Brushes.Transparent, width, height, top, left, fieldlist, length, false);
            dlgmb.ShowDialog();

            string dist = string.Empty;
            // An empty first field means no abbreviation was entered, and nothing is added.
            if (dlgmb.FieldDictionary[0] != string.Empty)
            {
                dist = dlgmb.FieldDictionary[0];
                // New marks a distributor with no stored row yet; DeleteBtn_Click checks it so
                // that removing such a distributor queues no database delete.
                FreightRepData newdist = new FreightRepData() // new distributor
                {
                    New = true,
                    Abbrev = dist,
                    AccountNum = this.GetAccountNumFromAbbrev(dist),
                    Territories = dlgmb.FieldDictionary[1],
                    FreightGroup = name
                };

                if (this._FreightData.ContainsKey(name))
                {
                    if (!this._FreightData[name].Distributors.ContainsKey(newdist.Abbrev))
                    {
                        this._FreightData[name].Distributors.Add(newdist.Abbrev, newdist);
                        this.UpdateDistributorsStack(name);
                    }
                    else if (PDU.Instance.DebugBeep) Console.Beep();
                }
            }
        }
        /// <summary>
        /// Compares the abbreviation with each distributor company of the main window, ignoring
        /// case and surrounding spaces, and returns the first match's account number; with no match
        /// it returns an empty string after an optional beep.
        /// </summary>
        string GetAccountNumFromAbbrev(string newDistAbbrev)
        {
            // The company list is loaded on the main window only when it is empty, so later
            // lookups reuse it.
            if (this._MainWindow.DistributorCompanies.Count == 0) this._MainWindow.LoadDistributorData();

            foreach (var row in this._MainWindow.DistributorCompanies)
            {
                if (row.Value.Company_Name_Abbrev.ToUpper().Trim() == newDistAbbrev.ToUpper().Trim()) return row.Value.AccountNum;
            }
            if (PDU.Instance.DebugBeep) Console.Beep(1400, 40);
            return string.Empty;
        }
        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            // No undo step is needed: edit lines reach Rows only through SaveBtn_Click, so
            // redrawing from the unchanged Rows discards whatever was typed.
            MessageBoxResult result = MessageBox.Show("Cancel?", "Cancel Changes", MessageBoxButton.YesNo);
            if (result == MessageBoxResult.Yes)
            {
                this.EditBtn.Visibility = Visibility.Visible;
                this.AddFreightGroupBtn.Visibility = Visibility.Visible;
                this.DeleteGroupBtn.Visibility = Visibility.Visible;
                this.SaveBtn.Visibility = Visibility.Hidden;
                this.CancelBtn.Visibility = Visibility.Hidden;
                this.SaveChangesBtn.Visibility = Visibility.Visible;

                // Recover data from memory.
                UpdateFreightGroupStack(this.FreightGroupCb, this.FreightGroupCb.SelectedIndex);
            }
        }
        /// <summary>
        /// Reloading replaces every in-memory edit with database contents. The combo items
        /// are rebuilt from the reloaded groups.
        /// </summary>
        private void RefreshData()
        {
            GetFreightDataFromDatabase();
            PopulateComboBoxes();

            // With no groups loaded, UpdateFreightGroupStack still gets index 0, but its Count
            // check skips reading Items, leaving only the header.
            this.FreightGroupCb.SelectedIndex = 0;
            this.GroupCb.SelectedIndex = 0;
            UpdateFreightGroupStack(this.FreightGroupCb, 0);
        }
        private void RefreshBtn_Click(object sender, RoutedEventArgs e)
        {
            // Refresh also discards the pending deletes; after Save Changes they are kept for retry.
            this._FreightDataToDelete.Clear();
            this._FreightGroupDataToDelete.Clear();
            this._FreightRepDataToDelete.Clear();
            RefreshData();
        }
        /// <summary>
        /// Redraws only for a real selection: -1 arrives while Items is cleared, and the null check
        /// covers events raised before FreightRowDataStack is assigned.
        /// </summary>
        private void FreightGroupCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ComboBox)
            {
                var cb = sender as ComboBox;
                int index = cb.SelectedIndex;
                if(index != -1 && this.FreightRowDataStack != null)
                {
                    UpdateFreightGroupStack(cb, index);
                }
            }
        }

        #endregion Button Events

        #region Data Handlers
        /// <summary>
        /// Replaces all three maps and then hangs each group's rows and distributors onto its
        /// FreightData. Entries in the row or distributor tables whose group has no main entry are
        /// skipped, and a main entry with no rows or distributors keeps the values the loader gave
        /// it.
        /// </summary>
        private void GetFreightDataFromDatabase()
        {
            // Global Item 
            this._FreightData = GALMELIN_Quavivan.GetFreightData(_FreightDataTableName);
            // Each read that returns null is retried once after a delay. If the database is still
            // unreachable, the window opens with an empty list.
            if (this._FreightData == null)
            {
                Utilities.ThreadDelay();
                this._FreightData = GALMELIN_Quavivan.GetFreightData(_FreightDataTableName) ?? new Dictionary<string, FreightData>();
            }

            // Category Item
            this._FreightGroupData = GALMELIN_Quavivan.GetFreightGroupData(this._FreightGroupDataTableName);
            if (this._FreightGroupData == null)
            {
                Utilities.ThreadDelay();
                // The same single retry applies to rows and distributors; if either read fails
                // twice, the empty map leaves every group without attached rows or distributors.
                this._FreightGroupData = GALMELIN_Quavivan.GetFreightGroupData(this._FreightGroupDataTableName) ?? new Dictionary<string, List<FreightGroupData>>();
            }

            // Group Item
            this._FreightRepData = GALMELIN_Quavivan.GetFreightRepData(this._FreightRepDataTableName);
            if (this._FreightRepData == null)
            {
                Utilities.ThreadDelay();
                this._FreightRepData = GALMELIN_Quavivan.GetFreightRepData(this._FreightRepDataTableName) ?? new Dictionary<string, Dictionary<string, FreightRepData>>();
            }

            // Consolidate the data.
            foreach (var fg in this._FreightGroupData)
            {
                if (this._FreightData.ContainsKey(fg.Key))  // If there is data in the freight group.
                    this._FreightData[fg.Key].Rows = fg.Value;
            }
            foreach (var fs in this._FreightRepData)
            {
                if (this._FreightData.ContainsKey(fs.Key))  // If there is data in the freight group.
                    this._FreightData[fs.Key].Distributors = fs.Value;
            }
        }
        /// <summary>
        /// Adds one header line that cannot be clicked or focused, with column widths 80, 80 and
        /// 110 like the read-only lines, so the columns line up. It has to be the first child,
        /// because SaveBtn_Click skips child 0.
        /// </summary>
        private void CreateFreightGroupHeader(StackPanel FreightRowDataStack)
        {
            // Stacks
            StackPanel HeaderStack = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(0.0), Background = GraphicsHelper.Converter.GetBrushFromHexString("#FF444444") };

            // Minimum
            TextBox MinHeader = new TextBox()
            {
                Text = "Min",
                Width = 80,
                Height = 26.0,
                Background = Brushes.Transparent,
                Foreground = Brushes.WhiteSmoke,
                FontWeight = FontWeights.Bold,
                HorizontalAlignment = HorizontalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                VerticalContentAlignment = VerticalAlignment.Center,
                BorderThickness = new Thickness(0.0),
                IsHitTestVisible = false
            };

            HeaderStack.Children.Add(MinHeader);

            // Maximum
            TextBox MaxHeader = new TextBox()
            {
                Text = "Max",
                Width = 80,
                Height = 26.0,
                Background = Brushes.Transparent,
                Foreground = Brushes.WhiteSmoke,
                FontWeight = FontWeights.Bold,
                HorizontalAlignment = HorizontalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                VerticalContentAlignment = VerticalAlignment.Center,
                BorderThickness = new Thickness(0.0),
                IsHitTestVisible = false
            };

            HeaderStack.Children.Add(MaxHeader);

            TextBox QuoteHeader = new TextBox()
            {
                Text = "Freight Quote*",
                Width = 110,
                Height = 26.0,
                Background = Brushes.Transparent,
                Foreground = Brushes.WhiteSmoke,
                FontWeight = FontWeights.Bold,
                HorizontalAlignment = HorizontalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                VerticalContentAlignment = VerticalAlignment.Center,
                BorderThickness = new Thickness(0.0),
                IsHitTestVisible = false
            };

            HeaderStack.Children.Add(QuoteHeader);
            FreightRowDataStack.Children.Add(HeaderStack);
        }
        /// <summary>
        /// Redraws the read-only view of the group at index in cb, then its distributor list. The
        /// index is checked against the group count before Items is read, and a name missing from
        /// the map leaves only the header and the previous distributor list on screen.
        /// </summary>
        private void UpdateFreightGroupStack(ComboBox cb, int index)
        {
            this.FreightRowDataStack.Children.Clear();
            this.CreateFreightGroupHeader(this.FreightRowDataStack);
            // count starts at 1 and feeds CreateLineStack, whose odd or even test alternates the
            // line shades.
            int count = 1;

            if (index < this._FreightData.Count)
            {
                var name = (cb.Items[index] as ComboBoxItem).Content.ToString();
                if (this._FreightData.ContainsKey(name))
                {
                    foreach (var row in this._FreightData[name].Rows)
                    {
                        this.FreightRowDataStack.Children.Add(this.CreateLineStack(count, row));
                        count++;
                    }

                    this.UpdateDistributorsStack(name); 
                }
            }
        }
        /// <summary>
        /// Rebuilds the distributor list of group key, one line per distributor with a read-only
        /// abbreviation box that shows the territories as a tooltip, an edit button and a delete
        /// button. Both buttons carry the distributor object and the group key in Tag, which the
        /// click handlers unpack by position. key must exist in _FreightData, because the indexer
        /// throws otherwise, so every caller checks ContainsKey first.
        /// </summary>
        private void UpdateDistributorsStack(string key)
        {
            this.DistributorsStack.Children.Clear();
            foreach (var dist in this._FreightData[key].Distributors)
            {
                StackPanel distStack = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 2, 0, 2) };

                TextBox distText = new TextBox()
                {
                    Text = dist.Value.Abbrev,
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
                if (dist.Value.Territories != string.Empty) distText.ToolTip = dist.Value.Territories;
                distStack.Children.Add(distText);

                // Edit
                Button fdEditBtn = new Button()
                {
                    Content = "\xE104",
                    FontSize = 10, FontFamily = new FontFamily("Segoe MDL2 Assets"),
                    FontWeight = FontWeights.Normal,
                    Background = GraphicsHelper.Converter.GetBrushFromHexString("#FFEBEBEB"),
                    BorderThickness = new Thickness(0),
                    Margin = new Thickness(15, 0, 0, 0),
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    Width = 20,
                    Height = 22,
                    Tag = new List<Object>() { dist.Value, key }
                };
                // The old buttons are dropped by Children.Clear on each rebuild, and the handlers
                // are attached to the new ones.
                fdEditBtn.Click += this.EditDistBtn_Click;
                distStack.Children.Add(fdEditBtn);

                // Delete
                Button fdDeleteBtn = new Button()
                {
                    Content = "\xE106",
                    FontSize = 10,
                    FontFamily = new FontFamily("Segoe MDL2 Assets"),
                    FontWeight = FontWeights.Normal,
                    Background = GraphicsHelper.Converter.GetBrushFromHexString("#FFEBEBEB"),
                    BorderThickness = new Thickness(0),
                    Margin = new Thickness(5, 0, 0, 0),
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    Width = 20,
                    Height = 22,
                    Tag = new List<Object>() { dist.Value, key }
                };
                fdDeleteBtn.Click += this.DeleteBtn_Click;
                distStack.Children.Add(fdDeleteBtn);
                // Children.Count is 0 only before the first line is added, so only that line gets
                // a top margin of 4 instead of 2.
                if (this.DistributorsStack.Children.Count == 0) distStack.Margin = new Thickness(0, 4, 0, 2);
                this.DistributorsStack.Children.Add(distStack);
            }
        }
        /// <summary>
        /// Opens a one-field dialog filled with the current territories and stores the returned
        /// text on the distributor found by abbreviation in the group named in the Tag. The field
        /// entry joins the label and the current value with a vertical bar.
        /// </summary>
        private void EditDistBtn_Click(object sender, RoutedEventArgs e)
        {
            if(sender is Button)
            {
                Button b = (Button)sender;
                // Tag order is distributor first, group name second, as UpdateDistributorsStack
                // builds it.
                var objlist = b.Tag as List<Object>;
                var distrow = objlist[0] as FreightRepData;
                var groupname = objlist[1] as string;
                string msgtext = string.Format("Territories must be separated by a comma with no spaces.");
                string title = string.Format("Edit Distributor in {0}", groupname);
                var fieldlist = new List<string>() { string.Format("Territories|{0}", distrow.Territories) };
                var length = new List<int>() { 255 };
                var dlgmb = new Helpers.ScrollerMsgBox(title, msgtext, "Lucinda Console", Brushes.Transparent, 400, 300, 70, 240, fieldlist, length, false);
                dlgmb.ShowDialog();

                if (this._FreightData.ContainsKey(groupname))
                {
                    if (this._FreightData[groupname].Distributors.ContainsKey(distrow.Abbrev))
                    {
                        // The change stays in memory; SaveChangesToDatabase detects it by
                        // comparing Territories with the stored row of the same ID.
                        this._FreightData[groupname].Distributors[distrow.Abbrev].Territories = dlgmb.FieldDictionary[0];
                        this.UpdateDistributorsStack(groupname);
                    }
                    else if (PDU.Instance.DebugBeep) Console.Beep();
                }
            }
        }
        /// <summary>
        /// Removes a distributor from its group after confirmation. Only distributors not marked
        /// New, that is ones that came from the database, are queued for a database delete; a new
        /// one is only dropped from memory.
        /// </summary>
        private void DeleteBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button b = sender as Button;
                var objlist = b.Tag as List<Object>;
                var distrow = objlist[0] as FreightRepData;
                var groupname = objlist[1] as string;

                MessageBoxResult result = MessageBox.Show(string.Format("Remove {0} from {1}?", distrow.Abbrev, groupname), "Remove Distributor", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    if (this._FreightData.ContainsKey(groupname))
                    {
                        if(!distrow.New) this._FreightRepDataToDelete.Add(distrow);

                        this._FreightData[groupname].Distributors.Remove(distrow.Abbrev);
                        this.UpdateDistributorsStack(groupname);
                    }
                }
            }
        }
        /// <summary>
        /// Deletes the selected group after confirmation when its UserDeletable flag is 1. The
        /// group, its distributors and its rows are queued and the key is removed from the map, so
        /// the database is untouched until SaveChangesToDatabase runs.
        /// </summary>
        private void DeleteGroupBtn_Click(object sender, RoutedEventArgs e)
        {
            var name = (this.FreightGroupCb.Items[this.FreightGroupCb.SelectedIndex] as ComboBoxItem).Content.ToString();
            if (this._FreightData.ContainsKey(name))
            {
                // UserDeletable is an int flag; only 1 permits deletion, and any other value shows
                // the refusal message.
                if (this._FreightData[name].UserDeletable == 1)
                {
                    MessageBoxResult result = MessageBox.Show(string.Format("This operation will delete the Freight Group and all data\nassociated with it when the user saves the changes.\nDelete {0}?", name), "Delete Freight Group", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (result == MessageBoxResult.Yes)
                    {
                        // Mark items for deleting
                        this._FreightDataToDelete.Add(this._FreightData[name]);
                        foreach (var reps in this._FreightData[name].Distributors.Values) this._FreightRepDataToDelete.Add(reps);
                        foreach (var rows in this._FreightData[name].Rows) this._FreightGroupDataToDelete.Add(rows);

                        // The key has to go before PopulateComboBoxes so the deleted group is left
                        // out of both selectors.
                        this._FreightData.Remove(name);

                        // Refresh everything, repopulate the boxes, getting data and reset ui
                        this.PopulateComboBoxes();
                        // After a delete, both selectors return to the first remaining group, if
                        // any remains; Items is empty after the last group is deleted.
                        this.FreightGroupCb.SelectedIndex = 0;
                        this.GroupCb.SelectedIndex = 0;
                        if (this.FreightGroupCb.Items.Count > 0)
                        {
                            name = (this.FreightGroupCb.Items[this.FreightGroupCb.SelectedIndex] as ComboBoxItem).Content.ToString();
                            this.UpdateFreightGroupStack(this.FreightGroupCb, this.GroupCb.SelectedIndex);
                        }
                    }
                }
                else MessageBox.Show(string.Format("Cannot delete {0} because this Freight Group is not user-deleteable", name));
            }
        }

        /// <summary>
        /// Builds one read-only line: Min and Max as whole-dollar text, and the quote as a
        /// percentage when it is a bare decimal. Odd and even index values pick different shades,
        /// so consecutive lines alternate.
        /// </summary>
        private StackPanel CreateLineStack(int index, FreightGroupData row)
        {
            StackPanel HStack = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(0), Background = index % 2 == 0 ? GraphicsHelper.Converter.GetBrushFromHexString("#FF909090") : GraphicsHelper.Converter.GetBrushFromHexString("#FF777777") };

            // Min
            string min = string.Format("${0}", row.Min);
            // A zero limit stays "$0"; other values go through ConvertToCurrencyText and lose
            // their last three characters, so if that returns "$1,000.00" the line shows "$1,000".
            if (min != "$0")
            {
                min = StringUtilities.ConvertToCurrencyText(row.Min);
                min = min.Substring(0, min.Length - 3);
            }

            TextBox MinTb = new TextBox()
            {
                Text = min,
                Width = 80,
                Height = 26.0,
                Background = Brushes.Transparent,
                Foreground = Brushes.WhiteSmoke,
                FontWeight = FontWeights.Normal,
                HorizontalAlignment = HorizontalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                VerticalContentAlignment = VerticalAlignment.Center,
                BorderThickness = new Thickness(0.0),
                IsReadOnly = true
            };

            HStack.Children.Add(MinTb);

            // Max
            string max = string.Format("${0}", row.Max);
            if (max != "$0")
            {
                max = StringUtilities.ConvertToCurrencyText(row.Max);
                max = max.Substring(0, max.Length - 3);
            }

            TextBox MaxTb = new TextBox()
            {
                Text = max,
                Width = 80,
                Height = 26.0,
                Background = Brushes.Transparent,
                Foreground = Brushes.WhiteSmoke,
                FontWeight = FontWeights.Normal,
                HorizontalAlignment = HorizontalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                VerticalContentAlignment = VerticalAlignment.Center,
                BorderThickness = new Thickness(0.0),
                IsReadOnly = true
            };

            HStack.Children.Add(MaxTb);

            string quote = row.FreightQuote;
            if(row.FreightQuote.Contains(".") && !row.FreightQuote.Contains("$"))
            {
                quote = StringUtilities.ConvertToPercentText(Convert.ToDouble(row.FreightQuote), 3);
            }
            TextBox QuoteTb = new TextBox()
            {
                Text = quote,
                Width = 110,
                Height = 26.0,
                Background = Brushes.Transparent,
                Foreground = Brushes.WhiteSmoke,
                FontWeight = FontWeights.Normal,
                HorizontalAlignment = HorizontalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                VerticalContentAlignment = VerticalAlignment.Center,
                BorderThickness = new Thickness(0.0),
                IsReadOnly = true
            };

            // Manual in any letter case is tinted salmon and flat amounts light green; multipliers
            // keep the WhiteSmoke foreground.
            if (quote.ToUpper() == "MANUAL") QuoteTb.Foreground = Brushes.Salmon;
            else if (quote.ToUpper().Contains("$")) QuoteTb.Foreground = Brushes.LightGreen;

            HStack.Children.Add(QuoteTb);

            return HStack;
        }

        /// <summary>
        /// Builds an editable line holding the raw stored values, Min and Max via ToString and the
        /// quote as stored, and puts the row ID in Tag. SaveBtn_Click reads children 0, 1 and 2 as
        /// Min, Max and quote, so the order of the three Add calls must be kept.
        /// </summary>
        private StackPanel CreateEditLineStack(int index, FreightGroupData row)
        {
            StackPanel HStack = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 0, 0, 1), Background = index % 2 == 0 ? GraphicsHelper.Converter.GetBrushFromHexString("#FF909090") : GraphicsHelper.Converter.GetBrushFromHexString("#FF777777") };

            // Min
            TextBox MinTb = new TextBox()
            {
                Text = row.Min.ToString(),
                Width = 80,
                Height = 25.0,
                Margin = new Thickness(0, 0, 0, 0),
                Background = Brushes.WhiteSmoke,
                Foreground = Brushes.Black,
                FontWeight = FontWeights.Normal,
                HorizontalAlignment = HorizontalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                VerticalContentAlignment = VerticalAlignment.Center,
                BorderThickness = new Thickness(0.0),
                IsReadOnly = false
            };

            HStack.Children.Add(MinTb);

            // Max
            TextBox MaxTb = new TextBox()
            {
                Text = row.Max.ToString(),
                Width = 79,
                Height = 25.0,
                Margin = new Thickness(1, 0, 0, 0),
                Background = Brushes.WhiteSmoke,
                Foreground = Brushes.Black,
                FontWeight = FontWeights.Normal,
                HorizontalAlignment = HorizontalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                VerticalContentAlignment = VerticalAlignment.Center,
                BorderThickness = new Thickness(0.0),
                IsReadOnly = false
            };


            HStack.Children.Add(MaxTb);

            TextBox QuoteTb = new TextBox()
            {
                Text = row.FreightQuote,
                Width = 119,
                Height = 25.0,
                Margin = new Thickness(1, 0, 0, 0),
                Padding = new Thickness(0, 0, 10, 0),
                Background = Brushes.WhiteSmoke,
                Foreground = Brushes.Black,
                FontWeight = FontWeights.Normal,
                HorizontalAlignment = HorizontalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                VerticalContentAlignment = VerticalAlignment.Center,
                BorderThickness = new Thickness(0.0),
                IsReadOnly = false
            };

            HStack.Children.Add(QuoteTb);

            // SaveBtn_Click converts this back with Convert.ToInt32(Tag.ToString()), so it has to
            // stay a whole number.
            HStack.Tag = row.ID;

            return HStack;
        }

        #endregion Data Handlers

        #region Calculation

        /// <summary>
        /// Takes the first band of the GroupCb group whose inclusive Min to Max range holds the
        /// price and whose quote is not Manual, then shows Call, the flat amount, or the price
        /// times the multiplier after RoundtoNearestHundred. For example, with bands 0 to 500
        /// Manual and 501 to 1000 ".014", a price of 800 gives 800 × 0.014 = 11.2 before rounding,
        /// while 500.5 falls in no band and shows Call. A price of 0 clears both boxes; a negative
        /// price leaves them unchanged.
        /// </summary>
        private void CalculateFreight()
        {
            double price = 0.00;
            // TryParse accepts digits with thousands separators but no currency symbol, so "$800"
            // fails, counts as 0 and clears the boxes.
            double.TryParse(this.PriceTb.Text, out price);
            if (price > 0.00 && this.GroupCb.SelectedIndex > -1)
            {
                var name = (this.GroupCb.Items[this.GroupCb.SelectedIndex] as ComboBoxItem).Content.ToString();
                if (this._FreightData.ContainsKey(name))
                {
                    // Get freight from boundary information.
                    string freight = "Manual";
                    foreach(var a in this._FreightData[name].Rows)
                    {
                        // Rows are scanned in order and the first match wins, so overlapping bands
                        // resolve to the earlier row; Manual bands are skipped rather than
                        // matched, so a later band covering the same price can still apply.
                        if(price >= a.Min && price <= a.Max && a.FreightQuote.ToUpper() != "MANUAL")
                        {
                            freight = a.FreightQuote;
                            break;
                        }
                    }

                    // The three checks are separate ifs: "$12.50" contains both "$" and ".", so
                    // the third test needs the missing "$" to stay out, and a quote with neither
                    // character, such as "50", leaves ResultTb as it was.
                    if(freight == "Manual")
                    {
                        this.ResultTb.Text = string.Format("Call");
                        this.ResultTb.ToolTip = string.Format("{0}", name);
                        this.ResultTb.Foreground = Brushes.Red;
                    }
                    if(freight.Contains("$"))
                    {
                        this.ResultTb.Text = freight;
                        this.ResultTb.Foreground = Brushes.Black;
                        if (this._Credentials.ToUpper() != "REP")
                        {
                            this.ResultTb.ToolTip = string.Format("Flat Rate: {0} {1}", freight, name);
                        }
                    }
                    if(freight.Contains(".") && !freight.Contains("$"))
                    {
                        /* if there is a decimal it is meant for multiplication */
                        double calcresult = price * Convert.ToDouble(freight);
                        // calcresult is the unrounded amount, shown only in the tooltip; ResultTb
                        // gets the rounded figure.
                        double roundtohund = Utilities.RoundtoNearestHundred(calcresult);
                        this.ResultTb.Text = roundtohund.FormatCurrency();
                        this.ResultTb.Foreground = Brushes.Black;
                        if(this._Credentials.ToUpper() != "REP")
                        {
                            this.ResultTb.ToolTip = string.Format("{0} of {1} = {2} (Rounded up to the nearest $100 = {3}) {4}",
                                StringUtilities.ConvertToPercentText(Convert.ToDouble(freight), 2), price, calcresult.FormatCurrency(), this.ResultTb.Text, name);
                        }
                    }
                }
                else return;
            }
            else
            {
                if (price == 0.00)
                {
                    this.PriceTb.Text = string.Empty;
                    this.ResultTb.Text = string.Empty;
                }
            }
        }
        private void CalcBtn_Click(object sender, RoutedEventArgs e)
        {
            CalculateFreight();
        }
        /// <summary>
        /// Returns the group holding the first distributor, in map order, whose abbreviation
        /// matches ignoring case, and writes that distributor's account number into
        /// SimAccountNumTb. With a state given, a distributor qualifies when its TerritoryList
        /// contains the upper-cased state, or when it has no territories at all, which also clears
        /// SimTerritoryTb; the first qualifying distributor wins, so one without territories found
        /// earlier beats a territory match later. Without a state any abbreviation match qualifies,
        /// and no match returns an empty string.
        /// </summary>
        private string GetGroupFromAbbrev(string abbrev, string state)
        {
            string result = string.Empty;
            foreach(var reps in this._FreightRepData)
            {
                foreach(var rep in reps.Value)
                {
                    if(state != string.Empty)
                    {
                        if(rep.Value.Abbrev.ToUpper() == abbrev.ToUpper() && rep.Value.TerritoryList.Count > 0 && rep.Value.TerritoryList.Contains(state.ToUpper()))
                        {
                            this.SimAccountNumTb.Text = rep.Value.AccountNum;
                            return reps.Key;
                        }
                        else if(rep.Value.Abbrev.ToUpper() == abbrev.ToUpper() && rep.Value.TerritoryList.Count == 0)
                        {
                            this.SimAccountNumTb.Text = rep.Value.AccountNum;
                            this.SimTerritoryTb.Text = string.Empty;
                            return reps.Key;
                        }
                    }
                    else
                    {
                        if (rep.Value.Abbrev.ToUpper() == abbrev.ToUpper())
                        {
                            this.SimAccountNumTb.Text = rep.Value.AccountNum;
                            return reps.Key;
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Same search keyed on account number: a territory match or a match with no state writes
        /// the distributor's abbreviation into SimAbbrevTb, while a match on a distributor with no
        /// territories rewrites SimAccountNumTb and clears SimTerritoryTb instead.
        /// </summary>
        private string GetGroupFromAccountNum(string accountnum, string state)
        {
            string result = string.Empty;
            foreach (var reps in this._FreightRepData)
            {
                foreach (var rep in reps.Value)
                {
                    if (state != string.Empty)
                    {
                        if (rep.Value.AccountNum.ToUpper() == accountnum.ToUpper() && rep.Value.TerritoryList.Count > 0 && rep.Value.TerritoryList.Contains(state.ToUpper()))
                        {
                            this.SimAbbrevTb.Text = rep.Value.Abbrev;
                            return reps.Key;
                        }
                        else if (rep.Value.AccountNum.ToUpper() == accountnum.ToUpper() && rep.Value.TerritoryList.Count == 0)
                        {
                            this.SimAccountNumTb.Text = rep.Value.AccountNum;
                            this.SimTerritoryTb.Text = string.Empty;
                            return reps.Key;
                        }
                    }
                    else
                    {
                        if (rep.Value.AccountNum.ToUpper() == accountnum.ToUpper())
                        {
                            this.SimAbbrevTb.Text = rep.Value.Abbrev;
                            return reps.Key;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Resolves a group from the abbreviation box, or from the account number box when the
        /// abbreviation is empty, with the territory box as the state, then prices it the same way
        /// as CalculateFreight and moves both selectors to that group. The lookup runs before the
        /// price check, so it fills the linked boxes even when the price is zero.
        /// </summary>
        private void SimCalculateFreight()
        {
            double price = 0.00;
            double.TryParse(this.SimPriceTb.Text, out price);
            string gtext = string.Empty;
            if (this.SimAbbrevTb.Text != string.Empty) gtext = GetGroupFromAbbrev(this.SimAbbrevTb.Text, this.SimTerritoryTb.Text);
            else if(this.SimAbbrevTb.Text == string.Empty && this.SimAccountNumTb.Text != string.Empty) gtext = GetGroupFromAccountNum(this.SimAccountNumTb.Text, this.SimTerritoryTb.Text);
            // A positive price with no resolved group changes nothing; only a zero price clears
            // the price and result boxes.
            if (price > 0.00 && gtext != string.Empty)
            {
                if (this._FreightData.ContainsKey(gtext))
                {
                    // Get freight from boundary information.
                    string freight = "Manual";
                    foreach (var a in this._FreightData[gtext].Rows)
                    {
                        if (price >= a.Min && price <= a.Max && a.FreightQuote.ToUpper() != "MANUAL")
                        {
                            freight = a.FreightQuote;
                            break;
                        }
                    }

                    if (freight == "Manual")
                    {
                        this.SimResultTb.Text = string.Format("Call");
                        this.SimResultTb.ToolTip = string.Format("{0}", gtext);
                        this.SimResultTb.Foreground = Brushes.Red;
                    }
                    if (freight.Contains("$"))
                    {
                        this.SimResultTb.Text = freight;
                        this.SimResultTb.Foreground = Brushes.Black;
                        if (this._Credentials.ToUpper() != "REP")
                        {
                            this.SimResultTb.ToolTip = string.Format("Flat Rate: {0} {1}", freight, gtext);
                        }
                    }
                    if (freight.Contains(".") && !freight.Contains("$"))
                    {
                        /* if there is a decimal it is meant for multiplication */
                        double calcresult = price * Convert.ToDouble(freight);
                        double roundtohund = Utilities.RoundtoNearestHundred(calcresult);
                        this.SimResultTb.Text = roundtohund.FormatCurrency();
                        this.SimResultTb.Foreground = Brushes.Black;
                        if (this._Credentials.ToUpper() != "REP")
                        {
                            this.SimResultTb.ToolTip = string.Format("{0} of {1} = {2} (Rounded up to the nearest $100 = {3}) {4}",
                                StringUtilities.ConvertToPercentText(Convert.ToDouble(freight), 2), price, calcresult.FormatCurrency(), this.SimResultTb.Text, gtext);
                        }
                    }

                    // Change the group box index
                    int simix = 0;
                    // Names are compared ignoring case. A changed index raises the selection
                    // handlers, which redraw the group and, for non-Rep roles with a result
                    // showing, rerun CalculateFreight.
                    foreach (ComboBoxItem item in FreightGroupCb.Items)
                    {
                        if (item.Content.ToString().ToUpper() == gtext.ToUpper())
                        {
                            FreightGroupCb.SelectedIndex = simix;
                            GroupCb.SelectedIndex = simix;
                            break;
                        }
                        simix++;
                    }
                }
                else return;
            }
            else
            {
                if (price == 0.00)
                {
                    this.SimPriceTb.Text = string.Empty;
                    this.SimResultTb.Text = string.Empty;
                }
            }
        }
        private void SimCalcBtn_Click(object sender, RoutedEventArgs e)
        {
            SimCalculateFreight();
        }
        #endregion Calculation

        #region Saving Data Methods
        /// <summary>
        /// For non-Rep roles FreightGroupCb follows GroupCb to the same index, which redraws that
        /// group, and the price is recalculated when a result is already showing, so the result
        /// matches the newly chosen group.
        /// </summary>
        private void GroupCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if(this._Credentials.ToUpper() != "REP")
            {
                this.FreightGroupCb.SelectedIndex = this.GroupCb.SelectedIndex;
                if(this.ResultTb.Text != string.Empty)
                {
                    CalculateFreight();
                }
            }
        }

        /// <summary>
        /// Reads the layout that EncryptXDocument and WriteXML produce. Decrypting the fixed string
        /// with SQLCredentials.Instance.Salt gives the key for the last line; the last line yields
        /// the key for all other lines, which are decrypted one by one and joined with newlines
        /// before parsing. A null, empty or missing path leaves result empty, and XDocument.Parse
        /// throws on empty text.
        /// </summary>
        private System.Xml.Linq.XDocument DecryptXML(string FilePath)
        {
            string result = string.Empty;
            if (FilePath != null && FilePath != string.Empty && System.IO.File.Exists(FilePath))
            {
                System.IO.FileInfo fi = new System.IO.FileInfo(FilePath);
                string oldfilename = fi.Name;
                List<string> decryptedcontents = new List<string>();
                List<string> encryptedcontents = new List<string>();
                encryptedcontents = System.IO.File.ReadAllLines(FilePath).ToList();
                // Last throws on an empty file, so the file needs at least the key line.
                string lastLine = encryptedcontents.Last();
                string salt = PlayDesignerData.UTILITIES.Security.Decrypt("PHLrHiMT4n4VSevwOFgxZh==", DataStructures.SQLCredentials.Instance.Salt);
                string tempContent = PlayDesignerData.UTILITIES.Security.Decrypt(lastLine, salt);
                string testResult = PlayDesignerData.UTILITIES.Security.Decrypt(lastLine, salt);
                if (testResult == tempContent)
                {
                    encryptedcontents.Remove(lastLine);
                    foreach (string las in encryptedcontents)
                    {
                        string decontent = PlayDesignerData.UTILITIES.Security.Decrypt(las, tempContent);
                        decryptedcontents.Add(decontent);
                        result += string.Format("{0}\n", decontent);
                    }
                }
            }
            return System.Xml.Linq.XDocument.Parse(result);
        }
        /// <summary>
        /// Splits the document text on any line-break form and encrypts each line separately with
        /// SQLCredentials.Instance.Salt, ending each with a newline. The key line that DecryptXML
        /// expects last is added by WriteXML, not here.
        /// </summary>
        private string EncryptXDocument(System.Xml.Linq.XDocument xdocument)
        {
            string result = string.Empty;
            List<string> xdocentries = new List<string>();
            List<string> encryptedentries = new List<string>();
            xdocentries = System.Text.RegularExpressions.Regex.Split(xdocument.ToString(), "\r\n|\r|\n").ToList();
            foreach (string entry in xdocentries)
            {
                string encryptedentry = PlayDesignerData.UTILITIES.Security.Encrypt(entry, DataStructures.SQLCredentials.Instance.Salt);
                encryptedentries.Add(encryptedentry);
                result += string.Format("{0}\n", encryptedentry);
            }
            return result;
        }
        /// <summary>
        /// Writes the text followed by the salt, encrypted under the key recovered from the fixed
        /// string, as the final line that DecryptXML decrypts first. Empty text writes nothing. The
        /// writer is opened in append mode, so the content goes after anything already in the file.
        /// </summary>
        private void WriteXML(string text, string FilePath)
        {
            if (text.Length != 0)
            {
                string plsalt = PlayDesignerData.UTILITIES.Security.Decrypt("PHLrHiMT4n4VSevwOFgxZh==", DataStructures.SQLCredentials.Instance.Salt);
                string plsaltencrypted = PlayDesignerData.UTILITIES.Security.Encrypt(DataStructures.SQLCredentials.Instance.Salt, plsalt);
                text = text + string.Format("{0}", plsaltencrypted);
                using (System.IO.StreamWriter fileTowrite = new System.IO.StreamWriter(FilePath, true))
                {
                    fileTowrite.Write(text);
                }
            }
        }

        #endregion Saving Data Methods

        #region Saving Data Methods

        /// <summary>
        /// Writes all groups in one pass and then reloads, which replaces the in-memory map with
        /// the stored state and redraws the first group.
        /// </summary>
        private void SaveChangesBtn_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = MessageBox.Show("Save the changes?", "Save Changes", MessageBoxButton.YesNo);
            if (result == MessageBoxResult.Yes)
            {
                // Save freight group data to table,
                // Set Changes to database immediately.
                SaveChangesToDatabase();

                // Then Refresh the data in memory to account for deletes or additions
                RefreshData();
            }
        }

        /// <summary>
        /// Writes the in-memory state in four passes against fresh copies of the three tables:
        /// groups missing from the main table, changed band rows, changed or new distributors, and
        /// finally the queued deletes. Rows and distributors are matched to stored ones by ID, so a
        /// row whose ID is not stored is written only as part of a new group. Each table read is
        /// retried until it returns non-null.
        /// </summary>
        private void SaveChangesToDatabase()
        {
            /*  
                Get the database info first.
             */
            // Main Data
            var fmain = GALMELIN_Quavivan.GetFreightData(_FreightDataTableName);
            // A blocking retry with no limit. The save waits for a fresh copy to compare
            // against.
            while (fmain == null)
            {
                Utilities.ThreadDelay();
                fmain = GALMELIN_Quavivan.GetFreightData(_FreightDataTableName);
            }

            // Group Data
            var fgroupdata = GALMELIN_Quavivan.GetFreightGroupData_List(_FreightGroupDataTableName);    // Returns a list containing the freight group and rows like 1000.00, 501.00, .014
            // Rows and distributors are read here as flat lists rather than the grouped maps used
            // when loading, so they can be indexed by ID below.
            while (fgroupdata == null)
            {
                Utilities.ThreadDelay();
                fgroupdata = GALMELIN_Quavivan.GetFreightGroupData_List(_FreightGroupDataTableName);    // Returns a list containing the freight group and rows like 1000.00, 501.00, .014
            }
            Dictionary<int, FreightGroupData> fgdatadic = new Dictionary<int, FreightGroupData>();  // Creates a dictionary from a list using the ID as the key.
            Dictionary<int, FreightGroupData> fgchangedata = new Dictionary<int, FreightGroupData>();  // Add only the actual changes here.
            foreach (var fgo in fgroupdata)
            {
                // A duplicate ID keeps its first occurrence.
                if (!fgdatadic.ContainsKey(fgo.ID)) fgdatadic.Add(fgo.ID, fgo);
            }

            // Rep Data
            var frepdata = GALMELIN_Quavivan.GetFreightRepData_List(_FreightRepDataTableName);
            while (frepdata == null)
            {
                Utilities.ThreadDelay();
                frepdata = GALMELIN_Quavivan.GetFreightRepData_List(_FreightRepDataTableName);
            }
            Dictionary<int, FreightRepData> frepdatadic = new Dictionary<int, FreightRepData>();  // Creates a dictionary from a list using the ID as the key.
            Dictionary<int, FreightRepData> frepchangedata = new Dictionary<int, FreightRepData>();  // Add only the actual changes here.
            foreach (var repo in frepdata)
            {
                if (!frepdatadic.ContainsKey(repo.ID)) frepdatadic.Add(repo.ID, repo);
            }

            /*  
                Changes at the Freight Group level.
             */
            Dictionary<string, FreightData> newdata = new Dictionary<string, FreightData>();
            // A group counts as new when its key is missing from the freshly read main table; its
            // ID then chooses between create and update below.
            foreach (var freightGroup in this._FreightData)
            {
                if (!fmain.ContainsKey(freightGroup.Key))
                {
                    newdata.Add(freightGroup.Key, freightGroup.Value);
                }
            }

            // Check for changes in groups.
            Dictionary<string, List<FreightGroupData>> grouprows = new Dictionary<string, List<FreightGroupData>>();
            Dictionary<string, List<FreightRepData>> reprows = new Dictionary<string, List<FreightRepData>>();

            foreach (var grp in this._FreightData)
            {
                foreach (var row in grp.Value.Rows)
                {
                    // Rows are compared with the stored copy field by field; Min and Max are
                    // doubles compared exactly, so 500 and 500.0001 count as different.
                    if(fgdatadic.ContainsKey(row.ID))
                    {
                        if((fgdatadic[row.ID].FreightGroup != grp.Key) || (fgdatadic[row.ID].Min != row.Min) || (fgdatadic[row.ID].Max != row.Max)
                            || (fgdatadic[row.ID].FreightQuote != row.FreightQuote) && !fgchangedata.ContainsKey(row.ID))
                        {
                            fgchangedata.Add(row.ID, row);
                        }
                    }
                }

                // Rep Section.
                foreach (var rep in grp.Value.Distributors)
                {
                    // A distributor found by ID is compared on group, abbreviation, account number
                    // and territories. One with ID -1 is keyed -1 minus the current count, which
                    // falls as entries are added and never equals a positive ID already in the
                    // map; it is skipped for new groups, whose distributors are created together
                    // with the group.
                    if (frepdatadic.ContainsKey(rep.Value.ID))
                    {
                        if((frepdatadic[rep.Value.ID].FreightGroup != rep.Value.FreightGroup) || (frepdatadic[rep.Value.ID].Abbrev != rep.Value.Abbrev) || (frepdatadic[rep.Value.ID].AccountNum != rep.Value.AccountNum)
                            || (frepdatadic[rep.Value.ID].Territories != rep.Value.Territories) && !frepchangedata.ContainsKey(rep.Value.ID))
                        {
                            frepchangedata.Add(rep.Value.ID, rep.Value);
                        }
                    }
                    else if(rep.Value.ID == -1 && !newdata.ContainsKey(grp.Key))
                    {
                        frepchangedata.Add(-1 - frepchangedata.Count, rep.Value);
                    }
                }
            }

            // Save new stuff overall
            if(newdata.Count != 0)
            {
                // A new group with ID -1 is created together with each of its rows and
                // distributors, which already carry the group name set when they were made.
                foreach (var newvals in newdata.Values)
                {
                    if(newvals.ID == -1)
                    {
                        // New
                        GALMELIN_Quavivan.CreateFreightData(newvals, this._FreightDataTableName);

                        // Now Create Groups and Reps
                        foreach (var row in newvals.Rows)
                        {
                            GALMELIN_Quavivan.CreateFreightGroupData(row, this._FreightGroupDataTableName);
                        }
                        foreach (var rep in newvals.Distributors.Values)
                        {
                            GALMELIN_Quavivan.CreateFreightRepData(rep, this._FreightRepDataTableName);
                        }
                    }
                    else
                    {
                        // Update
                        GALMELIN_Quavivan.UpdateFreightData(newvals, this._FreightDataTableName);
                    }
                }
            }

            // Save changes to the database
            if (fgchangedata.Count != 0)
            {
                foreach (var val in fgchangedata.Values)
                {
                    if(val.ID == -1)
                    {
                        // New
                        GALMELIN_Quavivan.CreateFreightGroupData(val, this._FreightGroupDataTableName);
                    }
                    else
                    {
                        // Update
                        GALMELIN_Quavivan.UpdateFreightGroupData(val, this._FreightGroupDataTableName);
                    }
                }

                if (PDU.Instance.DebugBeep) Console.Beep(1400, 40);
            }
            if(frepchangedata.Count != 0)
            {
                foreach (var val in frepchangedata.Values)
                {
                    if (val.ID == -1)
                    {
                        // New
                        GALMELIN_Quavivan.CreateFreightRepData(val, this._FreightRepDataTableName);
                    }
                    else
                    {
                        // Update
                        GALMELIN_Quavivan.UpdateFreightRepData(val, this._FreightRepDataTableName);
                    }
                }
                if (PDU.Instance.DebugBeep) Console.Beep(1200, 40);
            }

            /*  Now the deletes
             *  Fold any requested deletes into a single action.
             */
            // Rep Delete first
            if(this._FreightRepDataToDelete.Count > 0)
            {
                // The whole queued list goes in one call.
                bool result3 = GALMELIN_Quavivan.DeleteFreightRepData(this._FreightRepDataToDelete, this._FreightRepDataTableName);
                if(result3) this._FreightRepDataToDelete.Clear();
            }

            // Now delete the freightdatatodelete
            if (this._FreightDataToDelete.Count > 0)
            {
                bool result = false;
                bool result2 = false;
                // Each queued group is removed by name from all three tables, which also removes
                // the rows and distributors queued for it by DeleteGroupBtn_Click.
                foreach (var fd in this._FreightDataToDelete)
                {
                    var deletefreight = GALMELIN_Quavivan.DeleteFreightDatabyGroupName(fd.GroupName, this._FreightDataTableName);
                    result = GALMELIN_Quavivan.DeleteFreightGroupDataByGroup(fd.GroupName, this._FreightGroupDataTableName);
                    result2 = GALMELIN_Quavivan.DeleteFreightRepDataByGroup(fd.GroupName, this._FreightRepDataTableName);
                }
                if (result && result2) this._FreightDataToDelete.Clear();
                if (PDU.Instance.DebugBeep) Console.Beep(1000, 40);
            }
        }

        #endregion Saving Methods

        #region Init

        // Kill Method
        public static void KillApp()
        {
            // Kill ends the process at once, so no window closing or application exit handlers run
            // and the calls after it may never execute.
            Process.GetCurrentProcess().Kill();
            GC.Collect();
            Application.Current.Shutdown();
        }

        #endregion Init
    }
}
