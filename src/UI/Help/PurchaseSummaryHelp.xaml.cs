using System.Windows;

namespace PurchaseManager.UI.Help
{
	/// <summary>
	/// Interaction logic for PurchaseSummaryHelp.xaml
	/// </summary>
	public partial class PurchaseSummaryHelp : Window
	{
		public PurchaseSummaryHelp()
		{
			InitializeComponent();
		}
	}
}
