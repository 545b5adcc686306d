using System.Windows;

namespace PurchaseManager.UI.Help
{
	/// <summary>
	/// Interaction logic for DS_DistributorInfoHelp.xaml
	/// </summary>
	public partial class DS_DistributorInfoHelp : Window
	{
		public DS_DistributorInfoHelp()
		{
			InitializeComponent();
		}
	}
}
