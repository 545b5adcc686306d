using System.Windows;

namespace PurchaseManager.UI.Help
{
	/// <summary>
	/// Interaction logic for DS_InstallationInfoHelp.xaml
	/// </summary>
	public partial class DS_InstallationInfoHelp : Window
	{
		public DS_InstallationInfoHelp()
		{
			InitializeComponent();
		}
	}
}
