/*
 * A WPF dialog for choosing which US states, by name, count as a distributor's territories, with
 * the choices shown as two stacks of clickable rows. On opening, the saved territories for the
 * company's account go into the active stack and the remaining states into the inactive stack, all
 * held in one name-keyed dictionary of ListType entries. Clicking rows builds a selection, and the
 * move buttons flip the Active flag on entries. Every move rebuilds both stacks from the
 * dictionary. OK turns the active entries into TerritoryType records and hands them to
 * GALMELIN_Quavivan.UpdateTerritoriesByCompany before closing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using SQLTables;
using PurchaseManager.Utilities;
using PurchaseManager.DataStructures;

namespace PurchaseManager.UI.Editors
{
    /// <summary>
    /// Interaction logic for EditTerritoriesWindow.xaml
    /// </summary>
    public partial class EditTerritoriesWindow : Window
    {
        public string ErrorMessage { get; set; }
        private MainWindow _MainWindow;
        /// <summary>
        /// The single source of truth for both stacks: keyed by territory or state name, with
        /// Active 1 meaning the territory stack and 0 meaning the inactive stack.
        /// </summary>
        private Dictionary<string, ListType> _ListTypeList = new Dictionary<string, ListType>();
        /// <summary>
        /// Holds the ListType objects of the rows the user has clicked; MouseDown toggles
        /// membership by reference.
        /// </summary>
        private List<ListType> _SelectedItems = new List<ListType>();
        private Dictionary<string, StateType> _US_States = new Dictionary<string, StateType>();
        private Dictionary<string, TerritoryType> TerritoryList = new Dictionary<string, TerritoryType>();
        private DistributorCompanyExt _Distributor = null;
        private string _TableName = "DistributorTerritory";
        /// <summary>
        /// GetData must run before PopulateStacks, because the stacks are drawn only from the
        /// _ListTypeList that GetData fills.
        /// </summary>
        public EditTerritoriesWindow(MainWindow mw, string companyAbbrev)
        {
            InitializeComponent();
            _MainWindow = mw;
            GetData(companyAbbrev);
            PopulateStacks();
        }

        /// <summary>
        /// Fills _ListTypeList keyed by name. US states with no saved territory go in as inactive.
        /// Each saved territory goes in as active, whether or not its name is a key in _US_States.
        /// Dictionary.Add throws on a duplicate key, so a name may enter
        /// only once.
        /// </summary>
        private void GetData(string companyAbbrev)
        {
            // Loads the distributor list on demand so the abbreviation lookup below has data to
            // search.
            if (_MainWindow.DistributorCompanies.Count == 0)
                _MainWindow.LoadDistributorData();

            _Distributor = _MainWindow.GetDistributorFromAbbrev(companyAbbrev);
            CompanyNameLbl.Content = _Distributor.Company_Name;
            _US_States = GALMELIN_Quavivan.GetDistributorTerritoryStatesDict("DistributorTerritoryStates");
            TerritoryList = GALMELIN_Quavivan.GetDistributorTerritoryList("DistributorTerritory", _Distributor.AccountNum);
            foreach (KeyValuePair<string, StateType> st in _US_States)
            {
                // A state that already has a saved territory is skipped here, so that the second
                // loop adds it once, as active.
                if (TerritoryList.ContainsKey(st.Value.State))
                {
                    continue; // avoid creating list types twice
                }
                else
                _ListTypeList.Add(st.Value.State, new ListType() { Type = st.Value.State, Active = 0, UserDeletable = 0, UserModifiable = 1 });
            }
            foreach (KeyValuePair<string, TerritoryType> territory in TerritoryList)
            {
                _ListTypeList.Add(territory.Value.TerritoryName, new ListType() { Type = territory.Value.TerritoryName, UserDeletable = 0, UserModifiable = 1, Active = 1 });
            }
        }
        /// <summary>
        /// Rebuilds both panels from scratch and empties the selection, so every row starts
        /// unhighlighted and no selected item refers to a replaced ListType.
        /// </summary>
        private void PopulateStacks()
        {
            TerritoryStack.Children.Clear();
            InactiveItemsStack.Children.Clear();
            _SelectedItems.Clear();
            foreach (ListType type in _ListTypeList.Values)
            {
                CreateLineItem(type);
            }
        }
        /// <summary>
        /// Writes the selected names as a comma-separated list; for example, selecting Ohio and
        /// then Utah gives "Ohio, Utah", and an empty selection shows "[None]".
        /// </summary>
        private void UpdateSelectedItems()
        {
            SelectedItemTb.Text = _SelectedItems.Count == 0 ? "[None]" : string.Empty;
            foreach (ListType type in _SelectedItems)
            {
                SelectedItemTb.Text += type.Type;
                // The comparison with Last() is by reference; MouseDown never adds the same object
                // twice, so only the final name gets no trailing comma.
                if (type != _SelectedItems.Last() && _SelectedItems.Count > 1)
                {
                    SelectedItemTb.Text += ", ";
                }
                else if (type == _SelectedItems.Last())
                {
                    SelectedItemTb.Text = SelectedItemTb.Text ?? "";
                }
            }
        }
        private void CreateLineItem(ListType item)
        {
            // The row panel carries the click and hover handlers, and only modifiable entries get
            // them, so other rows cannot be selected or moved.
            StackPanel sp = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(5, 0, 0, 0), Background = Brushes.Transparent, IsHitTestVisible = true };
            if (item.UserModifiable == 1)
            {
                sp.MouseEnter += Selection_MouseEnter;
                sp.MouseLeave += Selection_MouseLeave;
                sp.MouseDown += Selection_MouseDown;
            }
            // Hit testing is off on the text box so clicks and hover fall through to the row
            // panel. Bold marks user-deletable entries and gray marks non-modifiable ones.
            TextBox tb = new TextBox() { Text = item.Type, BorderThickness = new Thickness(0), FontFamily = new FontFamily("Courier New"), FontWeight = item.UserDeletable == 0 ? FontWeights.Normal : FontWeights.DemiBold, Foreground = item.UserModifiable == 0 ? Brushes.Gray : Brushes.Black, Width = 120, Height = 26, Margin = new Thickness(0, 0, 0, 0), Background = Brushes.Transparent, HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, IsHitTestVisible = false };
            sp.Children.Add(tb);
            // The Tag links the row back to its ListType so the mouse handlers can find the entry
            // that was clicked.
            sp.Tag = item;
            if (item.Active == 1)
                TerritoryStack.Children.Add(sp);
            else InactiveItemsStack.Children.Add(sp);
        }
        /// <summary>
        /// A click toggles the row: if it is not selected, it is highlighted sky blue and added; if
        /// it is already selected, the highlight is cleared and it is removed.
        /// </summary>
        private void Selection_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is StackPanel)
            {
                StackPanel item = sender as StackPanel;
                if (item.Tag != null)
                {
                    ListType li = item.Tag as ListType;
                    if (!_SelectedItems.Contains(li))
                    {
                        item.Background = Brushes.SkyBlue;
                        _SelectedItems.Add(li);
                        UpdateSelectedItems();
                    }
                    else
                    {
                        item.Background = Brushes.Transparent;
                        _SelectedItems.Remove(li);
                        UpdateSelectedItems();
                    }
                }
            }
        }
        private void Selection_MouseLeave(object sender, MouseEventArgs e)
        {
            if (sender is StackPanel)
            {
                StackPanel sp = sender as StackPanel;
                // The selection colour is checked by reference, so hovering off a selected row
                // keeps its highlight and only hover shading is cleared.
                if (sp.Background != Brushes.SkyBlue)
                    sp.Background = Brushes.Transparent;
            }
        }
        private void Selection_MouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is StackPanel)
            {
                StackPanel sp = sender as StackPanel;
                // This light blue is the hover shade, so it stays distinct from the sky blue used
                // for selected rows.
                if (sp.Background != Brushes.SkyBlue)
                    sp.Background = new SolidColorBrush(Color.FromRgb(216, 244, 255));
            }
        }
        private void MoveToBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button btn = sender as Button;
                if (_SelectedItems.Count > 0)
                {
                    switch (btn.Name)
                    {
                        case "MoveToActiveBtn":
                            if (_SelectedItems.Count > 0)
                            {
                                foreach (ListType s in _SelectedItems)
                                {
                                    if (s.UserModifiable == 1 && s.Active == 0)
                                    {
                                        // A new ListType replaces the dictionary entry instead of
                                        // editing the selected object; PopulateStacks then
                                        // discards the old rows and the selection.
                                        ListType newItem = new ListType() { ID = s.ID, Type = s.Type, Active = 1, UserDeletable = s.UserDeletable, UserModifiable = s.UserModifiable };
                                        if (_ListTypeList.ContainsKey(s.Type))
                                        {
                                            _ListTypeList[s.Type] = newItem;
                                        }
                                    }
                                }
                            }
                            break;
                        case "MoveToInactiveBtn":
                            if (_SelectedItems.Count > 0)
                            {
                                foreach (ListType s in _SelectedItems)
                                {
                                    // Only modifiable, currently active entries are flipped;
                                    // selected entries that are already inactive are left as they
                                    // are.
                                    if (s.UserModifiable == 1 && s.Active == 1)
                                    {
                                        ListType newItem = new ListType() { ID = s.ID, Type = s.Type, Active = 0, UserDeletable = s.UserDeletable, UserModifiable = s.UserModifiable };
                                        if (_ListTypeList.ContainsKey(s.Type))
                                        {
                                            _ListTypeList[s.Type] = newItem;
                                        }
                                    }
                                }
                            }
                            break;
                    }
                }
                // Redraws even when nothing was selected, which clears any hover shading.
                PopulateStacks();
            }
        }
        private void MoveAllToBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button btn = sender as Button;
                switch (btn.Name)
                {
                    case "MoveAllToActiveBtn":
                        // Builds a new dictionary so the one being enumerated is not changed
                        // during the loop. For example, with Ohio active and Utah and Iowa
                        // inactive, all three end up with Active 1.
                        Dictionary<string, ListType> st = new Dictionary<string, ListType>();
                        foreach (KeyValuePair<string, ListType> s in _ListTypeList)
                        {
                            if (s.Value.UserModifiable == 1 && s.Value.Active == 0)
                            {
                                ListType newItem = new ListType() { ID = s.Value.ID, Type = s.Value.Type, Active = 1, UserDeletable = s.Value.UserDeletable, UserModifiable = s.Value.UserModifiable };
                                // Keys stay the same as in the old dictionary because each entry's
                                // Type equals the key it was added under in GetData.
                                st.Add(newItem.Type, newItem);

                            }
                            else
                                st.Add(s.Key, s.Value);
                        }
                        _ListTypeList = st;
                        break;
                    case "MoveAllToInactiveBtn":
                        // This mirrors the active branch: each modifiable active entry is copied
                        // with Active 0, and every other entry is carried over unchanged.
                        Dictionary<string, ListType> st2 = new Dictionary<string, ListType>();
                        foreach (KeyValuePair<string, ListType> s in _ListTypeList)
                        {
                            if (s.Value.UserModifiable == 1 && s.Value.Active == 1)
                            {
                                ListType newItem = new ListType() { ID = s.Value.ID, Type = s.Value.Type, Active = 0, UserDeletable = s.Value.UserDeletable, UserModifiable = s.Value.UserModifiable };
                                st2.Add(newItem.Type, newItem);
                            }
                            else
                                st2.Add(s.Key, s.Value);
                        }
                        _ListTypeList = st2;
                        break;
                }
                PopulateStacks();
            }
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            // Collects only the active entries, keyed by name, as the complete set of territories
            // to save for this distributor.
            Dictionary<string, TerritoryType> territories = new Dictionary<string, TerritoryType>();
            foreach (var type in _ListTypeList)
            {
                if (type.Value.Active == 1)
                {
                    TerritoryType tt = new TerritoryType()
                    {
                        TerritoryName = type.Value.Type,
                        AccountNum = _Distributor.AccountNum,
                        TerritoryKey = _US_States.ContainsKey(type.Value.Type) ? _US_States[type.Value.Type].ID : "0",
                        DistKey = "0",
                        Company_Name = _Distributor.Company_Name
                    };
                    // This guards against adding the same name twice, since Dictionary.Add throws
                    // on a duplicate key.
                    if (!territories.ContainsKey(tt.TerritoryName)) territories.Add(tt.TerritoryName, tt);
                }
            }

            // Passes the company and the full set of active territories to
            // GALMELIN_Quavivan.UpdateTerritoriesByCompany.
            GALMELIN_Quavivan.UpdateTerritoriesByCompany("DistributorTerritory", _Distributor, territories);

            // The window closes only after the update call returns; closing by other means never
            // calls this update.
            this.Close();
        }
    }
}
