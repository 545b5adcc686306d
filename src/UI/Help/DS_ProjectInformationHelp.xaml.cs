using System.Windows;

namespace PurchaseManager.UI.Help
{
	/// <summary>
	/// Interaction logic for DS_ProjectInformationHelp.xaml
	/// </summary>
	public partial class DS_ProjectInformationHelp : Window
	{
		public DS_ProjectInformationHelp()
		{
			InitializeComponent();
		}
	}
}
