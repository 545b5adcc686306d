/*
 * Lets a user maintain a list of type entries. It shows them as clickable rows split into active
 * and inactive panels, tracks a multi-row selection, and sends add, delete and activate/deactivate
 * changes to the database through GALMELIN_Quavivan. The constructor loads purchases first, so
 * that types whose text matches a purchase Status can be refused deletion. Moves, adds and
 * successful deletes each end the same way: they refill the owning PurchaseManagerWindow's combo
 * boxes with the selected index kept, reload _ListTypeList from MainWindow by _TableName, and
 * rebuild both panels. Selection state lives in _SelectedItems and is mirrored by row backgrounds
 * and by SelectedItemTb.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;


using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;

using SQLTables;

namespace PurchaseManager.UI.Editors
{
    /// <summary>
    /// Interaction logic for EditStatusTypeWindow.xaml
    /// </summary>
    public partial class EditStatusTypeWindow : Window
    {
        /// <summary>
        /// Source of the current user's name and of the ProjectTypes, ContractTypes and
        /// InstallTypes lists read by GetListTypeFromTableName.
        /// </summary>
        private MainWindow _MainWindow;
        /// <summary>
        /// Owner window whose ProjectTypeCb and PurchasingContractCb are refilled after each
        /// change.
        /// </summary>
        private PurchaseManagerWindow _PurchaseManagerWindow = null;
        /// <summary>
        /// Entries currently drawn in the two panels. It is replaced on each refresh and is the
        /// source for the move-all buttons.
        /// </summary>
        List<ListType> _ListTypeList = new List<ListType>();
        /// <summary>
        /// Rows the user has clicked; toggling finds them with Contains on the ListType stored in
        /// the clicked row's Tag.
        /// </summary>
        List<ListType> _SelectedItems = new List<ListType>();
        /// <summary>
        /// Key that chooses both the MainWindow list and the table name passed to
        /// GALMELIN_Quavivan. Names other than ProjectType, ContractType and InstallType give an
        /// empty list.
        /// </summary>
        string _TableName = string.Empty;
        List<PurchasesExt> _Purchases = new List<PurchasesExt>();
        /// <summary>
        /// Distinct Status values taken from _Purchases; a type whose text appears here counts as
        /// in use.
        /// </summary>
        List<string> _UsedStatusTypes = new List<string>();
        /// <summary>
        /// Text for the caller to read after construction, set when purchases could not be loaded.
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// True only when the logged-in user name equals PDU.Instance.DevUser; passed as the fourth
        /// argument of the purchase query.
        /// </summary>
        bool showTestPurchases = false;

        public EditStatusTypeWindow(PurchaseManagerWindow ppw, MainWindow mw)
        {
            InitializeComponent();

            _MainWindow = mw;
            if (_MainWindow.UserInformation.User_Name == PDU.Instance.DevUser) showTestPurchases = true;

            _PurchaseManagerWindow = ppw;

            // Loads the purchases whose Status values guard deletion; only the test-purchase flag
            // varies between calls.
            _Purchases = GALMELIN_Operations.GetPurchaseByCompanyName("Purchases", "Date", "", showTestPurchases, "", "", "", "", "", "", "", "", default(DateTime), default(DateTime), "", false, false);

            // Retries after a delay until the query returns a list, so the constructor does not
            // return while the query keeps giving null.
            while (_Purchases == null)
            {
                Utilities.Utilities.ThreadDelay();
                _Purchases = GALMELIN_Operations.GetPurchaseByCompanyName("Purchases", "Date", "", showTestPurchases, "", "", "", "", "", "", "", "", default(DateTime), default(DateTime), "", false, false);
            }

            if (_Purchases == null)
            {
                ErrorMessage = "GetPurchaseByCompanyName Error. Unable to connect to the Quavivan database server.";
            }
            else
            {
                // Collects each status once; Contains keeps duplicates out, e.g. statuses Open,
                // Open, Closed give Open, Closed.
                foreach (PurchasesExt p in _Purchases)
                {
                    if (!_UsedStatusTypes.Contains(p.Status)) _UsedStatusTypes.Add(p.Status);
                }

                // Draws whatever _ListTypeList holds at this point.
                PopulateStacks();
            }
        }

        /// <summary>
        /// Maps a table name to MainWindow's matching list. Unknown names fall to the default
        /// branch, which returns a fresh empty list rather than null.
        /// </summary>
        private List<ListType> GetListTypeFromTableName(string tableName)
        {
            switch (tableName)
            {
                case "ProjectType":
                    {
                        return _MainWindow.ProjectTypes;
                    }
                case "ContractType":
                    {
                        return _MainWindow.ContractTypes;
                    }
                case "InstallType":
                    {
                        return _MainWindow.InstallTypes;
                    }
                default:
                    {
                        return new List<ListType>();
                    }
            }
        }

        /// <summary>
        /// Clears both panels before redrawing so repeated refreshes don't stack duplicate rows.
        /// New rows start transparent, which is why callers clear _SelectedItems alongside a redraw
        /// to keep highlight and selection in step.
        /// </summary>
        private void PopulateStacks()
        {
            ActiveItemsStack.Children.Clear();
            InactiveItemsStack.Children.Clear();
            
            foreach (ListType l in _ListTypeList)
            {
                CreateLineItem(l);
            }
        }
        /// <summary>
        /// Rebuilds the summary text from scratch. An empty selection shows "[None]"; otherwise the
        /// Type values are joined by ", ", e.g. A, B, C gives "A, B, C", with no separator after
        /// the item equal to Last().
        /// </summary>
        private void UpdateSelectedItems()
        {
            SelectedItemTb.Text = _SelectedItems.Count == 0 ? "[None]" : string.Empty;
            foreach (ListType l in _SelectedItems)
            {
                SelectedItemTb.Text += l.Type;
                if (l != _SelectedItems.Last() && _SelectedItems.Count > 1)
                    SelectedItemTb.Text += ", ";
                else if (l == _SelectedItems.Last()) SelectedItemTb.Text += "";
            }
        }

        /// <summary>
        /// Builds one row: a horizontal panel holding a TextBox that shows the Type. Only rows with
        /// UserModifiable 1 get mouse handlers, so other rows cannot be selected, and therefore
        /// cannot be moved or deleted from the selection.
        /// </summary>
        private void CreateLineItem(ListType item)
        {
            StackPanel s = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
                Margin = new Thickness(5, 0, 0, 0),
                Background = Brushes.Transparent,
                IsHitTestVisible = true,
            };
            
            if (item.UserModifiable == 1)
            {
                s.MouseEnter += Selection_MouseEnter;
                s.MouseLeave += Selection_MouseLeave;
                s.MouseDown += Selection_MouseDown;
            }

            // IsHitTestVisible false on the TextBox lets mouse events reach the panel instead of
            // the text box. Bold marks rows with UserDeletable 0; gray marks rows with
            // UserModifiable 0.
            TextBox t = new TextBox()
            {
                Text = item.Type,
                BorderThickness = new Thickness(0),
                FontWeight = item.UserDeletable == 0 ? FontWeights.Bold : FontWeights.Normal,
                Foreground = item.UserModifiable == 0 ? Brushes.Gray : Brushes.Black,
                Width = 120,
                Height = 26,
                Margin = new Thickness(0, 0, 0, 0),
                Background = Brushes.Transparent,
                HorizontalContentAlignment = HorizontalAlignment.Left,
                VerticalContentAlignment = VerticalAlignment.Center,
                IsHitTestVisible = false,
            };

            s.Children.Add(t);
            // Tag carries the entry back to the mouse handlers.
            s.Tag = item;

            // Active 1 goes to the active panel; any other value goes to the inactive panel.
            if (item.Active == 1)
                ActiveItemsStack.Children.Add(s);
            else
                InactiveItemsStack.Children.Add(s);
        }

        /// <summary>
        /// Toggles the clicked row. If absent from _SelectedItems it turns SkyBlue and is added; if
        /// present it turns transparent and is removed. The summary text is refreshed either way.
        /// </summary>
        private void Selection_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is StackPanel)
            {
                StackPanel s = sender as StackPanel;

                if (s.Tag != null)
                {
                    // CreateLineItem always puts a ListType in Tag, so the cast yields the row's
                    // entry.
                    ListType l = s.Tag as ListType;

                    if (!_SelectedItems.Contains(l))
                    {
                        s.Background = Brushes.SkyBlue;
                        _SelectedItems.Add(l);
                        UpdateSelectedItems();
                    }
                    else
                    {
                        s.Background = Brushes.Transparent;
                        _SelectedItems.Remove(l);
                        UpdateSelectedItems();
                    }
                }
            }
        }
        /// <summary>
        /// A SkyBlue background doubles as the selected flag, so hover handling leaves selected
        /// rows as they are.
        /// </summary>
        private void Selection_MouseLeave(object sender, MouseEventArgs e)
        {
            if (sender is StackPanel)
            {
                StackPanel s = sender as StackPanel;

                if (s.Background != Brushes.SkyBlue)
                    s.Background = Brushes.Transparent;
            }
        }

        /// <summary>
        /// Light blue hover highlight, applied to unselected rows only.
        /// </summary>
        private void Selection_MouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is StackPanel)
            {
                StackPanel s = sender as StackPanel;

                if (s.Background != Brushes.SkyBlue)
                    s.Background = new SolidColorBrush(Color.FromRgb(216, 244, 255));
            }
        }

        /// <summary>
        /// In use means some loaded purchase has a Status exactly equal to this Type text;
        /// List&lt;string&gt;.Contains compares case-sensitively.
        /// </summary>
        private bool CanBeDeleted(string Type)
        {
            if (_UsedStatusTypes.Contains(Type))
                return false;
            else
                return true;
        }

        /// <summary>
        /// Splits the selection: an entry is deleted only when UserDeletable is 1 and it is not in
        /// use. Each in-use entry gets its own warning box; entries refused only because
        /// UserDeletable is 0 get no message.
        /// </summary>
        private void DeleteBtn_Click(object sender, RoutedEventArgs e)
        {
            if (_SelectedItems.Count > 0)
            {
                List<ListType> deletables = new List<ListType>();
                List<ListType> rejected = new List<ListType>();
                string message = string.Empty;

                foreach (ListType i in _SelectedItems)
                {
                    bool b = CanBeDeleted(i.Type);
                    if (i.UserDeletable == 1 && b)
                    {
                        deletables.Add(i);
                        // The confirmation lists names separated by spaces, e.g. "A B ".
                        message += i.Type + " ";
                    }
                    else
                    {
                        rejected.Add(i);
                    }
                    if(!b) MessageBox.Show(string.Format("Cannot delete the Type {0} because it is used in a recorded Purchase.", i.Type), "Cannot Delete Used Type", MessageBoxButton.OK, MessageBoxImage.Hand);
                }

                if (deletables.Count > 0)
                {
                    // One confirmation covers all deletable entries; answering No leaves the
                    // selection and panels unchanged.
                    MessageBoxResult result = MessageBox.Show(string.Format("Are you sure you want to delete the following:\n{0}?", message), "Delete", MessageBoxButton.YesNo, MessageBoxImage.Question);

                    if (result == MessageBoxResult.Yes)
                    {
                        // Sends the whole batch together with PDU.Instance.DevUser. A false result
                        // shows nothing and skips the refresh.
                        bool check = GALMELIN_Quavivan.DeleteListTypeFromTable(deletables, _TableName, PDU.Instance.DevUser);

                        if (check)
                        {
                            string itemsDeleted = string.Empty;
                            foreach (ListType l in deletables)
                            {
                                itemsDeleted += l.Type;
                                if (l != deletables.Last())
                                    itemsDeleted += ", ";
                            }

                            MessageBox.Show(itemsDeleted, "Deleted Type(s)", MessageBoxButton.OK, MessageBoxImage.Asterisk);

                            // The refresh also clears the selection, since the deleted entries'
                            // rows are gone.
                            RefreshListTypeAndSetComboBox(true);
                        }
                    }
                }
                
            }
        }

        /// <summary>
        /// Flips Active for the selected entries in the direction named by the clicked button.
        /// Entries that are not modifiable or already on the target side are skipped.
        /// </summary>
        private void MoveToBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button b = sender as Button;
               
                // With nothing selected no update is sent, but the refresh below still runs.
                if (_SelectedItems.Count > 0)
                {
                    switch (b.Name)
                    {
                        case "MoveToActiveBtn":
                            {
                                foreach (ListType l in _SelectedItems)
                                {
                                    if (l.UserModifiable == 1 && l.Active == 0)
                                    {
                                        // A copy is built rather than editing l, so the original
                                        // values can be passed alongside the new ones with only
                                        // Active changed.
                                        ListType mod = new ListType()
                                        {
                                            ID = l.ID,
                                            Type = l.Type,
                                            Active = 1,
                                            UserDeletable = l.UserDeletable,
                                            UserModifiable = l.UserModifiable,
                                        };

                                        GALMELIN_Quavivan.UpdateListType(mod, l, _TableName);
                                    }
                                }
                                break;
                            }
                        case "MoveToInactiveBtn":
                            {
                                foreach (ListType l in _SelectedItems)
                                {
                                    if (l.UserModifiable == 1 && l.Active == 1)
                                    {
                                        ListType mod = new ListType()
                                        {
                                            ID = l.ID,
                                            Type = l.Type,
                                            Active = 0,
                                            UserDeletable = l.UserDeletable,
                                            UserModifiable = l.UserModifiable,
                                        };

                                        GALMELIN_Quavivan.UpdateListType(mod, l, _TableName);
                                    }
                                }
                                break;
                            }
                    }
                }

                // These steps repeat RefreshListTypeAndSetComboBox(true).
                _SelectedItems.Clear();
                SelectedItemTb.Text = "[None]";

                // The owner's combo box index is saved before PopulateComboBoxes refills it and
                // written back afterwards. The index is restored by position, so if the refilled
                // list changes order or length, the same index can point at a different entry.
                // Only ProjectType and ContractType have a combo box handled here; other names
                // save and restore nothing.
                int SelectedIndex = 0;
                switch (_TableName)
                {
                    case "ProjectType":
                        {
                            SelectedIndex = _PurchaseManagerWindow.ProjectTypeCb.SelectedIndex;
                            break;
                        }
                    case "ContractType":
                        {
                            SelectedIndex = _PurchaseManagerWindow.PurchasingContractCb.SelectedIndex;
                            break;
                        }
                }

                _PurchaseManagerWindow.PopulateComboBoxes(true, _TableName);

                switch (_TableName)
                {
                    case "ProjectType":
                        {
                            _PurchaseManagerWindow.ProjectTypeCb.SelectedIndex = SelectedIndex;
                            break;
                        }
                    case "ContractType":
                        {
                            _PurchaseManagerWindow.PurchasingContractCb.SelectedIndex = SelectedIndex;
                            break;
                        }
                }

                _ListTypeList = GetListTypeFromTableName(_TableName);
                PopulateStacks();
            }
        }

        /// <summary>
        /// Works like MoveToBtn_Click but walks every entry in _ListTypeList instead of the
        /// selection, with the same modifiable and direction checks; the selection is cleared
        /// afterwards either way.
        /// </summary>
        private void MoveAllToBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button b = sender as Button;
                switch (b.Name)
                {
                    case "MoveAllToActiveBtn":
                        {
                            foreach (ListType l in _ListTypeList)
                            {
                                if (l.UserModifiable == 1 && l.Active == 0)
                                {
                                    ListType mod = new ListType()
                                    {
                                        ID = l.ID,
                                        Type = l.Type,
                                        Active = 1,
                                        UserDeletable = l.UserDeletable,
                                        UserModifiable = l.UserModifiable,
                                    };

                                    GALMELIN_Quavivan.UpdateListType(mod, l, _TableName);
                                }
                            }
                            break;
                        }
                    case "MoveAllToInactiveBtn":
                        {
                            foreach (ListType l in _ListTypeList)
                            {
                                if (l.UserModifiable == 1 && l.Active == 1)
                                {
                                    ListType mod = new ListType()
                                    {
                                        ID = l.ID,
                                        Type = l.Type,
                                        Active = 0,
                                        UserDeletable = l.UserDeletable,
                                        UserModifiable = l.UserModifiable,
                                    };

                                    GALMELIN_Quavivan.UpdateListType(mod, l, _TableName);
                                }
                            }
                            break;
                        }
                }

                _SelectedItems.Clear();
                SelectedItemTb.Text = "[None]";

                int SelectedIndex = 0;
                switch (_TableName)
                {
                    case "ProjectType":
                        {
                            SelectedIndex = _PurchaseManagerWindow.ProjectTypeCb.SelectedIndex;
                            break;
                        }
                    case "ContractType":
                        {
                            SelectedIndex = _PurchaseManagerWindow.PurchasingContractCb.SelectedIndex;
                            break;
                        }
                }

                _PurchaseManagerWindow.PopulateComboBoxes(true, _TableName);

                switch (_TableName)
                {
                    case "ProjectType":
                        {
                            _PurchaseManagerWindow.ProjectTypeCb.SelectedIndex = SelectedIndex;
                            break;
                        }
                    case "ContractType":
                        {
                            _PurchaseManagerWindow.PurchasingContractCb.SelectedIndex = SelectedIndex;
                            break;
                        }
                }

                _ListTypeList = GetListTypeFromTableName(_TableName);
                PopulateStacks();
            }
        }

        /// <summary>
        /// Opens the add form only if it is hidden, clearing the text and choosing the first Active
        /// option. The Add button stays disabled until SubmitBtn_Click hides the form again.
        /// </summary>
        private void AddNewBtn_Click(object sender, RoutedEventArgs e)
        {
            if (AddNewItemStack.Visibility == Visibility.Hidden)
            {
                NewTypeTb.Text = string.Empty;
                ActiveCb.SelectedIndex = 0;
                AddNewItemStack.Visibility = Visibility.Visible;
                AddNewBtn.IsEnabled = false;
                NewTypeTb.Focus();
            }
        }

        /// <summary>
        /// Serves as both save and cancel: with the form visible and non-empty text it creates the
        /// row, otherwise it only hides the form.
        /// </summary>
        private void SubmitBtn_Click(object sender, RoutedEventArgs e)
        {
            if (AddNewItemStack.Visibility == Visibility.Visible && NewTypeTb.Text != string.Empty)
            {
                // Active option index 0 maps to Active 1 and any other index to 0. New entries are
                // always user deletable and modifiable, and ID is not set here.
                ListType newItem = new ListType()
                {
                    Type = NewTypeTb.Text,
                    Active = ActiveCb.SelectedIndex == 0 ? 1 : 0,
                    UserDeletable = 1,
                    UserModifiable = 1,
                };

                // The refresh below runs whatever this call does.
                GALMELIN_Quavivan.CreateListTypeRow(newItem, _TableName);

                AddNewItemStack.Visibility = Visibility.Hidden;
                AddNewBtn.IsEnabled = true;
                RefreshListTypeAndSetComboBox(true);
            }
            else
            {
                AddNewItemStack.Visibility = Visibility.Hidden;
                AddNewBtn.IsEnabled = true;
            }
        }
        /// <summary>
        /// Shared refresh: optionally clears the selection, refills the owner's combo boxes with
        /// the index kept, reloads _ListTypeList and redraws both panels.
        /// </summary>
        private void RefreshListTypeAndSetComboBox(bool ClearSelected)
        {
            if (ClearSelected)
            {
                _SelectedItems.Clear();
                SelectedItemTb.Text = "[None]";
            }

            int SelectedIndex = 0;
            switch (_TableName)
            {
                case "ProjectType":
                    {
                        SelectedIndex = _PurchaseManagerWindow.ProjectTypeCb.SelectedIndex;
                        break;
                    }
                case "ContractType":
                    {
                        SelectedIndex = _PurchaseManagerWindow.PurchasingContractCb.SelectedIndex;
                        break;
                    }
            }

            _PurchaseManagerWindow.PopulateComboBoxes(true, _TableName);

            switch (_TableName)
            {
                case "ProjectType":
                    {
                        _PurchaseManagerWindow.ProjectTypeCb.SelectedIndex = SelectedIndex;
                        break;
                    }
                case "ContractType":
                    {
                        _PurchaseManagerWindow.PurchasingContractCb.SelectedIndex = SelectedIndex;
                        break;
                    }
            }

            _ListTypeList = GetListTypeFromTableName(_TableName);
            PopulateStacks();
        }

        /// <summary>
        /// Closes only; each change was already sent when its button was used, so nothing is saved
        /// here.
        /// </summary>
        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
