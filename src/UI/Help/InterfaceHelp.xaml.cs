using System.Windows;

namespace PurchaseManager.UI.Help
{
	/// <summary>
	/// Interaction logic for InterfaceHelp.xaml
	/// </summary>
	public partial class InterfaceHelp : Window
	{
		public InterfaceHelp()
		{
			InitializeComponent();
		}
	}
}
