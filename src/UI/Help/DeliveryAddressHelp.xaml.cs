using System.Windows;

namespace PurchaseManager.UI.Help
{
	/// <summary>
	/// Interaction logic for DeliveryAddressHelp.xaml
	/// </summary>
	public partial class DeliveryAddressHelp : Window
	{
		public DeliveryAddressHelp()
		{
			InitializeComponent();
		}
	}
}
