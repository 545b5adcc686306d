/*
 * Reads every user once into _Users, sorted by company and then by user name, and shows in
 * UsersGrid those that match the company, name text and active filters. Grid edits and department
 * changes alter the user objects in place and are recorded in _ChangedUsers until Save Changes
 * writes each one; LoadUsers clears that record. Permissions are handled outside that batch: they
 * are read, edited in ManagePermissionsWindow and written as soon as that window closes.
 * _AdminRights comes from the constructor that was used. It controls whether the hardware ID
 * column can be edited and is passed on to the permissions window. _Populating keeps refills and
 * programmatic selections from being taken as the user's choices.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PurchaseManager.DataStructures;
using PurchaseManager.UI.Editors;
using PurchaseManager.UI.Information;
using PurchaseManager.Utilities;
using SQLTables;

namespace PurchaseManager.UI.Forms
{
    /// <summary>
    /// The development user's PlayDesigner users manager: lists the users by company, edits their
    /// fields in the list (written with Save Changes), sets a user's department, edits the
    /// department list, and edits a user's permissions with admin rights (ManagePDUsersWindow2:
    /// without them).
    /// </summary>
    public partial class ManagePDUsersWindow : Window
    {
        private const string _UsersTable = "PlayDesignerUsers";
        /// <summary>
        /// The true default is always overwritten, because both public constructors run the
        /// protected one.
        /// </summary>
        private readonly bool _AdminRights = true;
        private MainWindow _MainWindow = null;
        private List<PlayDesignerUserExt> _Users = new List<PlayDesignerUserExt>();
        /// <summary>
        /// Users edited since the last load or save. These are the same instances the grid shows,
        /// and each appears once.
        /// </summary>
        private List<PlayDesignerUserExt> _ChangedUsers = new List<PlayDesignerUserExt>();
        /// <summary>
        /// All departments as last read, inactive ones included; only active ones go into
        /// ActiveDepartmentCb.
        /// </summary>
        private List<ListType> _Departments = new List<ListType>();
        /// <summary>
        /// Follows the grid selection. The department box and the permissions and info buttons act
        /// on this user.
        /// </summary>
        private PlayDesignerUserExt _SelectedUser = null;
        /// <summary>
        /// Passed into each permissions window and replaced by what that window returns, so a set
        /// copied there carries over to the next user while this window stays open.
        /// </summary>
        private PlayDesignerPermissionsExt _PermissionsClipboard = new PlayDesignerPermissionsExt();
        private bool _Populating = false;

        /// <summary>
        /// companyName and userName preselect the company and the user filter; null shows all.
        /// </summary>
        public ManagePDUsersWindow(MainWindow mw, string companyName, string userName) : this(mw, companyName, userName, true)
        {
        }

        protected ManagePDUsersWindow(MainWindow mw, string companyName, string userName, bool adminRights)
        {
            InitializeComponent();
            _MainWindow = mw;
            _AdminRights = adminRights;
            HardwareIDColumn.IsReadOnly = !_AdminRights;
            // Set before ShowUsers so the first list is already filtered. Matching is a substring
            // test, so "DEV" also shows "DEV2".
            UserFilterTb.Text = userName ?? string.Empty;

            // Must run before PopulateComboBoxes, which builds the company list from _Users.
            LoadUsers();
            PopulateComboBoxes(false, string.Empty);
            // The requested company is applied only if some user has it; otherwise the box stays
            // on "All".
            if (companyName != null && CompanyCb.Items.Contains(companyName)) CompanyCb.SelectedItem = companyName;
            ShowUsers();
        }

        private void LoadUsers()
        {
            _ChangedUsers.Clear();
            Dictionary<string, PlayDesignerUserExt> users = GALMELIN_Quavivan.GetPlayDesignerUserDictionaryData(_UsersTable, "ID", true);
            // A null result leaves an empty list.
            _Users = users != null ? users.Values.OrderBy(u => u.Company_Name).ThenBy(u => u.User_Name).ToList() : new List<PlayDesignerUserExt>();
        }

        /// <summary>
        /// Fills the company list (All and every company of the users) and the department list.
        /// With refresh, only the list of tableName is read again ("DepartmentType": the
        /// departments), keeping the company selection.
        /// </summary>
        public void PopulateComboBoxes(bool refresh, string tableName)
        {
            // Blocks both SelectionChanged handlers while items are cleared, added and selected.
            _Populating = true;

            if (!refresh)
            {
                CompanyCb.Items.Clear();
                CompanyCb.Items.Add("All");
                foreach (string company in _Users.Select(u => u.Company_Name).Distinct().OrderBy(c => c)) CompanyCb.Items.Add(company);
                // Resets to "All". The constructor picks the requested company after this call.
                CompanyCb.SelectedIndex = 0;
            }

            // A refresh for any other table name changes neither box.
            if (!refresh || tableName == "DepartmentType")
            {
                _Departments = GALMELIN_Quavivan.GetListTypeFromDatabase("DepartmentType") ?? new List<ListType>();
                ActiveDepartmentCb.Items.Clear();
                foreach (ListType department in _Departments.Where(d => d.Active == 1)) ActiveDepartmentCb.Items.Add(department.Type);
                // IndexOf gives -1 when the user's department is inactive or not listed, which
                // leaves the box with no selection.
                ActiveDepartmentCb.SelectedIndex = _SelectedUser != null ? ActiveDepartmentCb.Items.IndexOf(_SelectedUser.Department) : -1;
            }

            _Populating = false;
        }

        private void ShowUsers()
        {
            string company = CompanyCb.SelectedItem as string ?? "All";
            string user = UserFilterTb.Text.Trim().ToUpper();
            // A user is shown only when all three tests pass. Active is compared with the string
            // "1", so any other value counts as inactive unless Show Inactive is ticked.
            List<PlayDesignerUserExt> shown = _Users.Where(u => (company == "All" || u.Company_Name == company)
                                                             && (user == string.Empty || u.User_Name.ToUpper().Contains(user))
                                                             && (ShowInactiveCb.IsChecked == true || u.Active == "1")).ToList();
            UsersGrid.ItemsSource = shown;
            StatusTb.Text = string.Format("{0} users", shown.Count);
        }

        private void CompanyCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Skipped during refills. The constructor's own ShowUsers covers the first display.
            if (!_Populating) ShowUsers();
        }

        private void UserFilterTb_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return) ShowUsers();
        }

        private void ShowInactiveCb_Click(object sender, RoutedEventArgs e)
        {
            ShowUsers();
        }

        private void RefreshBtn_Click(object sender, RoutedEventArgs e)
        {
            LoadUsers();
            ShowUsers();
        }

        private void UsersGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _SelectedUser = UsersGrid.SelectedItem as PlayDesignerUserExt;
            SelectedUserTb.Text = _SelectedUser != null ? _SelectedUser.User_Name : "[None]";
            // Shows the user's department under _Populating, so that displaying it does not count
            // as a change and mark the user as edited.
            _Populating = true;
            ActiveDepartmentCb.SelectedIndex = _SelectedUser != null ? ActiveDepartmentCb.Items.IndexOf(_SelectedUser.Department) : -1;
            _Populating = false;
        }

        private void UsersGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            if (e.Row.Item is PlayDesignerUserExt user && !_ChangedUsers.Contains(user)) _ChangedUsers.Add(user);
        }

        private void ActiveDepartmentCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignores refills, the case of no selected user, and a cleared selection.
            if (_Populating || _SelectedUser == null || ActiveDepartmentCb.SelectedItem == null) return;

            // The department is stored as the text shown in the box, which is the department's
            // Type.
            _SelectedUser.Department = ActiveDepartmentCb.SelectedItem.ToString();
            if (!_ChangedUsers.Contains(_SelectedUser)) _ChangedUsers.Add(_SelectedUser);
            // Refreshes the grid so its department cell shows the new value. The user is written
            // only on Save Changes.
            UsersGrid.Items.Refresh();
        }

        private void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            // Commits the row still in edit so that the row is recorded before the loop writes
            // _ChangedUsers.
            UsersGrid.CommitEdit(DataGridEditingUnit.Row, true);
            foreach (PlayDesignerUserExt user in _ChangedUsers)
                GALMELIN_Quavivan.UpdatePlayDesignerUserEntry(user, _UsersTable);
            StatusTb.Text = string.Format("{0} users saved", _ChangedUsers.Count);
            // Cleared so that a second Save does not write the same users again.
            _ChangedUsers.Clear();
        }

        private void EditDepartmentsBtn_Click(object sender, RoutedEventArgs e)
        {
            EditPDListTypeWindow editWindow = new EditPDListTypeWindow(_MainWindow, this, "DepartmentType", _UsersTable);
            editWindow.ShowDialog();
        }

        /// <summary>
        /// Opens the selected user's permissions; when the window closes, the permissions that
        /// changed are written (a user without a permissions row gets one), and a copied set is
        /// kept for the next user.
        /// </summary>
        private void PermissionsBtn_Click(object sender, RoutedEventArgs e)
        {
            if (_SelectedUser == null) return;

            // A null result opens no window and writes nothing.
            PlayDesignerPermissionsExt permissions = GALMELIN_Quavivan.GetPlayDesignerPermissions(PDU.Instance.PermissionTableName, _SelectedUser.User_Name);
            if (permissions == null) return;

            ManagePermissionsWindow permissionsWindow = new ManagePermissionsWindow(_SelectedUser, permissions, _PermissionsClipboard, _AdminRights);
            permissionsWindow.ShowDialog();
            // The copied set is taken however the window was closed.
            _PermissionsClipboard = permissionsWindow.CopiedPDPermissions;

            PlayDesignerPermissionsExt edited = permissionsWindow.PlayDesignerPermissions;
            // An ID of 0 means the user has no stored row. The whole edited set is created, and
            // the per-field comparison below is skipped.
            if (permissions.ID == 0)
            {
                GALMELIN_Quavivan.CreatePlayDesignerPermissions(PDU.Instance.PermissionTableName, _SelectedUser, edited);
                return;
            }

            // Each int property except ID and User_ID is compared between the set read and the
            // edited one. Only the differing fields are written, one update per field, keyed on
            // the row ID; for example, two changed flags give two updates. Properties that are not
            // int are never written here.
            foreach (PropertyInfo property in typeof(PlayDesignerPermissionsExt).GetProperties().Where(p => p.PropertyType == typeof(int) && p.Name != "ID" && p.Name != "User_ID"))
            {
                int before = (int)property.GetValue(permissions);
                int after = (int)property.GetValue(edited);
                if (before != after)
                    GALMELIN_Quavivan.UpdateTableField(PDU.Instance.PermissionTableName, property.Name, after.ToString(), "ID", permissions.ID.ToString());
            }
        }

        private void UserInfoBtn_Click(object sender, RoutedEventArgs e)
        {
            if (_SelectedUser == null) return;

            PlayDesignerUserWindow userWindow = new PlayDesignerUserWindow(_SelectedUser);
            userWindow.ShowDialog();
        }
    }
}
