/*
 * Code-behind for a WPF help window that builds its XAML-defined content on construction and
 * closes itself when F1 is pressed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PurchaseManager.UI
{
    public partial class QuickHelpWindow : Window
    {
        public QuickHelpWindow()
        {
            InitializeComponent();
        }
        
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                switch (e.Key)
                {
                    // Only F1 is handled; every other key passes through the switch with no
                    // effect.
                    case Key.F1: Close(); break;
                }
            }
            catch { }
        }
    }
}
