/*
 * Code-behind for a WPF window that builds its layout from XAML and closes when its exit button
 * handler runs.
 */
using System.Windows;

namespace PurchaseManager.Utilities
{
    /// <summary>
    /// Interaction logic for SQLToolsWindow.xaml
    /// </summary>
    public partial class SQLToolsWindow : Window
    {
        public SQLToolsWindow()
        {
            // This must run before any named XAML control is used.
            InitializeComponent();
        }

        private void RunSQLScript_Click(object sender, RoutedEventArgs e)
        {

        }

        private void ExitBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
