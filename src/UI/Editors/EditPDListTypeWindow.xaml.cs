/*
 * Lets a user manage the rows of a lookup table of named types, shown in two columns of active and
 * inactive entries, from a window opened by one of two user-management windows. Each constructor
 * loads the table rows and collects the departments already assigned to users, then builds one
 * clickable row panel per entry, tagged with its ListType. Clicks toggle entries in a shared
 * selection list that the delete and move buttons read. Each change is written through
 * GALMELIN_Quavivan and then followed by RefreshListTypeAndSetComboBox, which clears the
 * selection, repopulates the owner window's combo boxes and rebuilds both columns from a fresh
 * load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using SQLTables;
using PurchaseManager.Utilities;
using PurchaseManager.UI.Forms;
using System.Windows.Media;
using GraphicsHelper;

namespace PurchaseManager.UI.Editors
{
    public partial class EditPDListTypeWindow : Window
    {
        private MainWindow _MainWindow;
        /// <summary>
        /// Rows as last loaded; it is replaced on each refresh and feeds the columns, the
        /// duplicate-name check and the move-all buttons.
        /// </summary>
        private List<ListType> _ListTypeList = new List<ListType>();
        /// <summary>
        /// Entries the user has clicked, in click order; it holds the same objects stored in the
        /// row panels' Tag, so Contains and Remove find them by those references.
        /// </summary>
        private List<ListType> _SelectedItems = new List<ListType>();
        private string _TableName = string.Empty;
        /// <summary>
        /// Only one of these two owner windows is set, depending on which constructor ran; the
        /// other stays null and the refresh step skips it.
        /// </summary>
        private ManagePDUsersWindow _PlayDesignerUsersWindow = null;
        private ManagePDUsersWindow2 _PlayDesignerUsersAdminWindow = null;
        private List<DataStructures.PlayDesignerUserExt> _Users = new List<DataStructures.PlayDesignerUserExt>();
        /// <summary>
        /// Distinct department names assigned to users, read by CanBeDeleted to block deleting a
        /// department type that is still in use.
        /// </summary>
        private List<string> _UsedDepartmentTypes = new List<string>();

        private string _UsersTable = string.Empty;

        /// <summary>
        /// Opens the editor for a ManagePDUsersWindow owner; the table name selects which rows load
        /// and is passed back to the owner on each refresh.
        /// </summary>
        public EditPDListTypeWindow(MainWindow mw, ManagePDUsersWindow puw, string TableName, string UsersTable)
        {
            InitializeComponent();
            _MainWindow = mw;
            _PlayDesignerUsersWindow = puw;
            _ListTypeList = GetListTypeFromTableName(TableName);
            _TableName = TableName;
            _UsersTable = UsersTable;
            // The user table is read only here, so departments assigned after the window opens do
            // not affect the delete check.
            _Users = GALMELIN_Quavivan.GetPlayDesignerUserExtDictionary(_UsersTable, "").Values.ToList();
            foreach (PlayDesignerUser user in _Users)
            {
                // Adds each department once; for example users in Sales, Sales and Art give the
                // list Sales, Art.
                if (!_UsedDepartmentTypes.Contains(user.Department)) _UsedDepartmentTypes.Add(user.Department);
            }
            // Only DepartmentType sets a title; any other table name keeps the window's existing
            // title.
            switch (TableName)
            {
                case "DepartmentType":
                    this.Title = "Edit Department Types";
                    break;
                
            }
            // Must run after _ListTypeList is loaded, because the columns are built from it.
            PopulateStacks();
        }

        /// <summary>
        /// Same setup as the other constructor, but the owner is a ManagePDUsersWindow2 and is
        /// stored in the admin field.
        /// </summary>
        public EditPDListTypeWindow(MainWindow mw, ManagePDUsersWindow2 auw, string TableName, string UsersTable)
        {
            InitializeComponent();
            _MainWindow = mw;
            _PlayDesignerUsersAdminWindow = auw;
            _ListTypeList = GetListTypeFromTableName(TableName);
            _TableName = TableName;
            _UsersTable = UsersTable;
            _Users = GALMELIN_Quavivan.GetPlayDesignerUserExtDictionary(_UsersTable, "").Values.ToList();
            foreach (PlayDesignerUser user in _Users)
            {
                if (!_UsedDepartmentTypes.Contains(user.Department)) _UsedDepartmentTypes.Add(user.Department);
            }

            switch (TableName)
            {
                case "DepartmentType":
                    this.Title = "Edit Department Types";
                    break;
            }
            PopulateStacks();
        }

        /// <summary>
        /// Any name other than DepartmentType yields an empty list, so both columns stay empty and
        /// the move-all buttons find nothing to change.
        /// </summary>
        private List<ListType> GetListTypeFromTableName(string tableName)
        {
            switch(tableName)
            {
                case "DepartmentType":
                    return GALMELIN_Quavivan.GetListTypeFromDatabase("DepartmentType");
                default:
                    return new List<ListType>();
            }
        }

        private void PopulateStacks()
        {
            // Clearing both columns first keeps a refresh from leaving duplicate rows behind.
            ActiveItemsStack.Children.Clear();
            InactiveItemsStack.Children.Clear();

            foreach (ListType type in _ListTypeList)
            {
                CreateLineItem(type);
            }

        }

        /// <summary>
        /// Rebuilds the selection label as names joined by commas in click order; for example
        /// clicking Art then Sales gives "Art, Sales", and an empty selection shows [None].
        /// </summary>
        private void UpdateSelectedItems()
        {
            SelectedItemTb.Text = (_SelectedItems.Count == 0) ? "[None]" : string.Empty;

            foreach(ListType type in _SelectedItems)
            {
                SelectedItemTb.Text += type.Type;
                // The separator is skipped after the last entry so the label has no trailing
                // comma.
                if (type != _SelectedItems.Last() && _SelectedItems.Count > 1)
                {
                    SelectedItemTb.Text += ", ";
                }
                else if (type == _SelectedItems.Last())
                {
                    SelectedItemTb.Text = (SelectedItemTb.Text != null ? SelectedItemTb.Text : "");
                }
            }
        }

        private void CreateLineItem(ListType item)
        {
            // A Transparent background, unlike a null one, lets WPF hit-test the whole panel, so
            // clicks beside the text still reach the handlers.
            StackPanel originStack = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
                Margin = new Thickness(5, 0, 0, 0),
                Background = Brushes.Transparent,
                IsHitTestVisible = true
            };

            // Only rows with UserModifiable set get mouse handlers, so other rows cannot be
            // hovered or selected and therefore cannot be moved or deleted from here.
            if (item.UserModifiable == 1)
            {
                originStack.MouseEnter += Selection_MouseEnter;
                originStack.MouseLeave += Selection_MouseLeave;
                originStack.MouseDown += Selection_MouseDown;
            }

            // Bold marks entries users cannot delete and gray marks entries they cannot modify;
            // hit testing is off so clicks pass through the text box to its panel instead of
            // placing a caret.
            TextBox itemText = new TextBox()
            {
                Text = item.Type,
                BorderThickness = new Thickness(0),
                FontWeight = (item.UserDeletable == 0) ? FontWeights.Bold : FontWeights.Normal,
                Foreground = (item.UserModifiable == 0) ? Brushes.Gray : Brushes.Black,
                Width = 200,
                Height = 26,
                Margin = new Thickness(0, 0, 0, 0),
                Background = Brushes.Transparent,
                HorizontalContentAlignment = HorizontalAlignment.Left,
                VerticalContentAlignment = VerticalAlignment.Center,
                IsHitTestVisible = false
            };

            originStack.Children.Add(itemText);
            // The Tag carries the item so the mouse handlers can recover it from the panel.
            originStack.Tag = item;

            // Active equal to 1 puts the row in the active column; any other value puts it in the
            // inactive one.
            if (item.Active == 1) ActiveItemsStack.Children.Add(originStack);
            else InactiveItemsStack.Children.Add(originStack);
        }

        /// <summary>
        /// Toggles the clicked row: a first click highlights it and adds it to the selection, a
        /// second click clears the highlight and removes it, and the label is rebuilt either way.
        /// </summary>
        private void Selection_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (sender is StackPanel)
            {
                StackPanel origin = sender as StackPanel;
                if (origin.Tag != null)
                {
                    ListType type = origin.Tag as ListType;
                    if (!_SelectedItems.Contains(type))
                    {
                        origin.Background = Converter.GetBrushFromHexString("#FF9FE6FF");
                        _SelectedItems.Add(type);
                        UpdateSelectedItems();
                    }
                    else
                    {
                        origin.Background = Brushes.Transparent;
                        _SelectedItems.Remove(type);
                        UpdateSelectedItems();
                    }
                }
            }
        }

        private void Selection_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (sender is StackPanel)
            {
                StackPanel origin = sender as StackPanel;
                // A selected row keeps its selection colour when the pointer leaves.
                if (!_SelectedItems.Contains(origin.Tag as ListType)) origin.Background = Brushes.Transparent;
            }
        }

        private void Selection_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (sender is StackPanel)
            {
                StackPanel origin = sender as StackPanel;
                // The lighter hover colour is applied only to unselected rows so it never
                // overwrites the selection highlight.
                if (!_SelectedItems.Contains(origin.Tag as ListType)) origin.Background = new SolidColorBrush(Color.FromRgb(216, 244, 255));
            }
        }

        /// <summary>
        /// Returns false only for the DepartmentType table when some user is assigned that
        /// department; every other table allows deletion here.
        /// </summary>
        private bool CanBeDeleted(string Type)
        {
            switch(_TableName)
            {
                case "DepartmentType":
                    if (_UsedDepartmentTypes.Contains(Type)) return false;
                    break;             
            }

            return true;
        }

        /// <summary>
        /// Splits the selection into rows that may be deleted, meaning UserDeletable is 1 and the
        /// type is not in use, and the rest, then asks once for confirmation and deletes them in
        /// one call.
        /// </summary>
        private void DeleteBtn_Click(object sender, RoutedEventArgs e)
        {
            if (_SelectedItems.Count > 0)
            {
                List<ListType> typesToDelete = new List<ListType>();
                List<ListType> typesToProtect = new List<ListType>();
                string toDelete = string.Empty;
                //Check to make sure that the Item can be deleted before deleting...
                foreach (ListType type in _SelectedItems)
                {
                    bool CanDelete = CanBeDeleted(type.Type);

                    if (type.UserDeletable == 1 && CanDelete)
                    {
                        typesToDelete.Add(type);
                        toDelete += type.Type + " ";
                    }
                    else
                    {
                        typesToProtect.Add(type);
                    }

                    // An error box appears for each in-use item; items blocked only because
                    // UserDeletable is 0 are skipped without a message.
                    if (!CanDelete) MessageBox.Show(string.Format("Cannot delete the Type {0} because it is used in a recorded Purchase.", type.Type),"Cannot Delete Used Type", MessageBoxButton.OK, MessageBoxImage.Error);
                }

                if (typesToDelete.Count > 0)
                {
                    // The prompt lists names separated by spaces, so deleting Art and Sales shows
                    // "Art Sales ?".
                    MessageBoxResult dr = System.Windows.MessageBox.Show(string.Format("Are you sure you want to delete the following:\n{0}?", toDelete),
                    "Delete", MessageBoxButton.YesNo, MessageBoxImage.Question);

                    switch (dr)
                    {
                        // Any answer other than Yes leaves everything unchanged.
                        case MessageBoxResult.Yes:
                            bool check = GALMELIN_Quavivan.DeleteListTypeFromTable(typesToDelete, _TableName, _MainWindow.UserInformation.User_Name);

                            // The window refreshes only when the delete call returns true;
                            // otherwise the selection and columns are left as they were.
                            if (check)
                            {
                                string deleted = string.Empty;
                                foreach(ListType type in typesToDelete)
                                {
                                    deleted += type.Type;
                                    if (type != typesToDelete.Last()) deleted += ", ";
                                }

                                System.Windows.MessageBox.Show(string.Format("{0}", deleted), "Deleted Type(s)", MessageBoxButton.OK, MessageBoxImage.Information);
                                RefreshListTypeAndSetComboBox(true);
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Dispatches on the button's Name, so the XAML names MoveToActiveBtn and MoveToInactiveBtn
        /// must match these cases.
        /// </summary>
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
                            foreach (ListType type in _SelectedItems)
                            {
                                // Rows already in the target column or not modifiable are skipped;
                                // each remaining row is sent as a copy with only Active changed,
                                // alongside the original row.
                                if (type.UserModifiable == 1 && type.Active == 0)
                                {
                                    ListType newType = new ListType
                                    {
                                        ID = type.ID,
                                        Type = type.Type,
                                        Active = 1,
                                        UserDeletable = type.UserDeletable,
                                        UserModifiable = type.UserModifiable
                                    };
                                    GALMELIN_Quavivan.UpdateListType(newType, type, _TableName);
                                }
                            }
                            break;
                        case "MoveToInactiveBtn":
                            foreach (ListType type in _SelectedItems)
                            {
                                if (type.UserModifiable == 1 && type.Active == 1)
                                {
                                    ListType newType = new ListType
                                    {
                                        ID = type.ID,
                                        Type = type.Type,
                                        Active = 0,
                                        UserDeletable = type.UserDeletable,
                                        UserModifiable = type.UserModifiable
                                    };
                                    GALMELIN_Quavivan.UpdateListType(newType, type, _TableName);
                                }
                            }
                            break;
                    }
                }
                // The refresh runs even when nothing is selected, which also repopulates the owner
                // window's combo boxes.
                RefreshListTypeAndSetComboBox(true);
            }
        }

        /// <summary>
        /// Same copy-and-update step as the selected-row move, but over every loaded row rather
        /// than the selection; rows that are not modifiable are still skipped.
        /// </summary>
        private void MoveAllToBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button btn = sender as Button;
                switch (btn.Name)
                {
                    case "MoveAllToActiveBtn":
                        foreach (ListType type in _ListTypeList)
                        {
                            if (type.UserModifiable == 1 && type.Active == 0)
                            {
                                ListType newType = new ListType
                                {
                                    ID = type.ID,
                                    Type = type.Type,
                                    Active = 1,
                                    UserDeletable = type.UserDeletable,
                                    UserModifiable = type.UserModifiable
                                };
                                GALMELIN_Quavivan.UpdateListType(newType, type, _TableName);
                            }
                        }
                        break;
                    case "MoveAllToInactiveBtn":
                        foreach (ListType type in _ListTypeList)
                        {
                            if (type.UserModifiable == 1 && type.Active == 1)
                            {
                                ListType newType = new ListType
                                {
                                    ID = type.ID,
                                    Type = type.Type,
                                    Active = 0,
                                    UserDeletable = type.UserDeletable,
                                    UserModifiable = type.UserModifiable
                                };
                                GALMELIN_Quavivan.UpdateListType(newType, type, _TableName);
                            }
                        }
                        break;
                }
                RefreshListTypeAndSetComboBox(true);
            }
        }

        /// <summary>
        /// Reveals the entry form with an empty name and the first ActiveCb option, and disables
        /// Add until Submit hides the form again.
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
        /// Every path through here hides the entry form and re-enables Add, so submitting an empty
        /// name acts as a cancel.
        /// </summary>
        private void SubmitBtn_Click(object sender, RoutedEventArgs e)
        {
            if (AddNewItemStack.Visibility == Visibility.Visible && NewTypeTb.Text != string.Empty)
            {
                // SelectedIndex 0 maps to Active 1 and any other index to Active 0; rows created
                // here are always deletable and modifiable.
                ListType type = new ListType
                {
                    Type = NewTypeTb.Text,
                    Active = (ActiveCb.SelectedIndex != 0) ? 0 : 1,
                    UserDeletable = 1,
                    UserModifiable = 1
                };

                bool canBeAdded = true;
                // The duplicate check ignores case, so with Sales already loaded, entering SALES
                // or sales is rejected.
                foreach (ListType listType in _ListTypeList)
                {
                    if (listType.Type.ToUpper() == type.Type.ToUpper())
                    {
                        canBeAdded = false;
                        break;
                    }
                }

                if (canBeAdded)
                {
                    GALMELIN_Quavivan.CreateListTypeRow(type, _TableName);

                    AddNewItemStack.Visibility = Visibility.Hidden;
                    AddNewBtn.IsEnabled = true;
                    RefreshListTypeAndSetComboBox(true);
                }
                else
                {
                    System.Windows.MessageBox.Show(string.Format("Cannot add the type {0} because it already exists.", type.Type), "Create Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    AddNewItemStack.Visibility = Visibility.Hidden;
                    AddNewBtn.IsEnabled = true;
                }
            }
            else
            {
                AddNewItemStack.Visibility = Visibility.Hidden;
                AddNewBtn.IsEnabled = true;
            }
        }

        /// <summary>
        /// Every caller here passes true, so the selection is emptied before the rows are reloaded.
        /// </summary>
        private void RefreshListTypeAndSetComboBox(bool ClearSelected)
        {
            if (ClearSelected)
            {
                _SelectedItems.Clear();
                SelectedItemTb.Text = "[None]";
            }

            // Saves the owner's department combo index, repopulates its combo boxes for this
            // table, then restores the index so its position survives the reload; for other tables
            // the index stays 0 and nothing is restored.
            if (_PlayDesignerUsersWindow != null)
            {
                int index = 0;
                switch (_TableName)
                {
                    case "DepartmentType":
                        index = _PlayDesignerUsersWindow.ActiveDepartmentCb.SelectedIndex;
                        break;
                }
                _PlayDesignerUsersWindow.PopulateComboBoxes(true, _TableName);
                switch (_TableName)
                {
                    case "DepartmentType":
                        _PlayDesignerUsersWindow.ActiveDepartmentCb.SelectedIndex = index;
                        break;                    
                }
            }

            if (_PlayDesignerUsersAdminWindow != null)
            {
                int index = 0;
                switch (_TableName)
                {
                    case "DepartmentType":
                        index = _PlayDesignerUsersAdminWindow.ActiveDepartmentCb.SelectedIndex;
                        break;
                }
                _PlayDesignerUsersAdminWindow.PopulateComboBoxes(true, _TableName);
                switch (_TableName)
                {
                    case "DepartmentType":
                        _PlayDesignerUsersAdminWindow.ActiveDepartmentCb.SelectedIndex = index;
                        break;                    
                }
            }

            // The reload comes last so the columns reflect whatever the calling handler just
            // wrote.
            _ListTypeList = GetListTypeFromTableName(_TableName);
            PopulateStacks();
        }
        /// <summary>
        /// Closes the window; each change was written when its button was used, so there is nothing
        /// left to save here.
        /// </summary>
        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
