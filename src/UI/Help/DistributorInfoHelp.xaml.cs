using System.Windows;

namespace PurchaseManager.UI.Help
{
	/// <summary>
	/// Interaction logic for DistributorInfoHelp.xaml
	/// </summary>
	public partial class DistributorInfoHelp : Window
	{
		public DistributorInfoHelp()
		{
			InitializeComponent();
		}
	}
}
