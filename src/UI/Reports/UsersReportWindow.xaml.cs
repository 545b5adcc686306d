/*
 * Shows PlayDesigner users from the PlayDesignerUsers table, sorted by company and then by user
 * name, and narrows the grid by company and by the active flag. The constructor loads the users
 * into _Users once. A change of the company box or the inactive check box calls ShowUsers, which
 * filters _Users into _Shown. The copy button writes the rows of _Shown as tab-separated text
 * under a header row, so the clipboard matches the grid.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;

namespace PurchaseManager.UI.Reports
{
    /// <summary>
    /// The PlayDesigner users and the computers registered to them, for all companies or one, with
    /// the list copied to the clipboard as the Purchases Dashboard's users report does.
    /// </summary>
    public partial class UsersReportWindow : Window
    {
        private const string _UsersTable = "PlayDesignerUsers";
        private MainWindow _MainWindow = null;
        private List<PlayDesignerUserExt> _Users = new List<PlayDesignerUserExt>();
        private List<PlayDesignerUserExt> _Shown = new List<PlayDesignerUserExt>();

        /// <summary>
        /// companyOnly limits the report to the company of the signed-in user.
        /// </summary>
        public UsersReportWindow(MainWindow mw, bool companyOnly)
        {
            InitializeComponent();
            _MainWindow = mw;

            // A null result becomes an empty list, so the window opens with no rows instead of
            // failing.
            Dictionary<string, PlayDesignerUserExt> users = GALMELIN_Quavivan.GetPlayDesignerUserDictionaryData(_UsersTable, "User_Name", true);
            _Users = users != null ? users.Values.OrderBy(u => u.Company_Name).ThenBy(u => u.User_Name).ToList() : new List<PlayDesignerUserExt>();

            if (companyOnly)
            {
                CompanyCb.Items.Add(_MainWindow.UserInformation.Company_Name);
                CompanyCb.IsEnabled = false;
            }
            else
            {
                CompanyCb.Items.Add("All");
                foreach (string company in _Users.Select(u => u.Company_Name).Distinct().OrderBy(c => c)) CompanyCb.Items.Add(company);
            }
            CompanyCb.SelectedIndex = 0;
        }

        private void ShowUsers()
        {
            string company = CompanyCb.SelectedItem as string ?? "All";
            // Unless the check box is ticked, only users whose Active text is exactly "1" are
            // shown; a selection that is not a string counts as "All".
            _Shown = _Users.Where(u => (company == "All" || u.Company_Name == company) && (ShowInactiveCb.IsChecked == true || u.Active == "1")).ToList();
            UsersGrid.ItemsSource = _Shown;
            StatusTb.Text = string.Format("{0} users", _Shown.Count);
        }

        private void CompanyCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ShowUsers();
        }

        private void ShowInactiveCb_Click(object sender, RoutedEventArgs e)
        {
            ShowUsers();
        }

        private void CopyBtn_Click(object sender, RoutedEventArgs e)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Join("\t", "#", "Company", "User Name", "Hardware ID", "Email", "Contact ID", "CPU ID", "CPU Name", "CPU Cores", "HDD Serial", "HDD Name", "PD Version", "PM Version", "Last Used PD"));
            int count = 0;
            foreach (PlayDesignerUserExt user in _Shown)
            {
                count++;
                // count numbers the rows from 1 in the order shown, so the # column starts again
                // at 1 after each filter change.
                sb.AppendLine(string.Join("\t", count, user.Company_Name, user.User_Name, user.HardwareID, user.Email, user.Contact_ID, user.CPU_ID, user.CPU_Name, user.CPU_Cores, user.HDD_Serial, user.HDD_Name, user.Version, user.PMVersion, user.ActivityTimeStamp));
            }
            // The whole text replaces what the clipboard held before.
            Clipboard.SetText(sb.ToString());
        }
    }
}
