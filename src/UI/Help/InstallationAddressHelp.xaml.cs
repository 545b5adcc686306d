using System.Windows;

namespace PurchaseManager.UI.Help
{
	/// <summary>
	/// Interaction logic for InstallationAddressHelp.xaml
	/// </summary>
	public partial class InstallationAddressHelp : Window
	{
		public InstallationAddressHelp()
		{
			InitializeComponent();
		}
	}
}
