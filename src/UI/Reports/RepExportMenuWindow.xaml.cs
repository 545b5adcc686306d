/*
 * Shows a menu of report buttons and records which one the user picked. Clicking a button stores
 * that button's Tag text in ReportName and closes the window, so the caller reads ReportName once
 * the window has closed. ReportName stays empty if the window closes without a button click.
 */
using System.Windows;
using System.Windows.Controls;

namespace PurchaseManager.UI.Reports
{
    /// <summary>
    /// Interaction logic for RepExportMenuWindow.xaml
    /// </summary>
    public partial class RepExportMenuWindow : Window
    {
        MainWindow _MainWindow = null;

        public string ReportName
        {
            get { return _ReportName; }
            set { _ReportName = value; }
        }
        private string _ReportName = string.Empty;

        public RepExportMenuWindow(MainWindow mw)
        {
            InitializeComponent();
            _MainWindow = mw;
        }

        private void ReportBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button button = (Button)sender;
                ReportName = button.Tag.ToString();

                Close();
            }
        }
    }
}
