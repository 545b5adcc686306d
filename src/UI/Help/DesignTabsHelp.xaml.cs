using System.Windows;

namespace PurchaseManager.UI.Help
{
	/// <summary>
	/// Interaction logic for DesignTabsHelp.xaml
	/// </summary>
	public partial class DesignTabsHelp : Window
	{
		public DesignTabsHelp()
		{
			InitializeComponent();
		}
	}
}
