/*
 * Shows a window whose bold label, normal label and border background are set once from the
 * constructor's three arguments.
 */
using System.Windows;
using System.Windows.Media;
namespace PurchaseManager.UI
{
    /// <summary>
    /// Interaction logic for WaitWindow.xaml
    /// </summary>
    public partial class WaitWindow : Window
    {
        public WaitWindow(string BoldText, string NormalText, System.Windows.Media.Brush BackgroundColor)
        {
            InitializeComponent();

            BoldTextLbl.Content = BoldText;
            NormalTextLbl.Content = NormalText;
            WaitWindowBorder.Background = BackgroundColor;
        }
    }
}
