using System.Windows;

namespace PurchaseManager.UI.Help
{
	/// <summary>
	/// Interaction logic for ProjectInformationHelp.xaml
	/// </summary>
	public partial class ProjectInformationHelp : Window
	{
		public ProjectInformationHelp()
		{
			InitializeComponent();
		}
	}
}
