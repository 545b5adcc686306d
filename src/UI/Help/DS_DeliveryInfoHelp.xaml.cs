using System.Windows;

namespace PurchaseManager.UI.Help
{
	/// <summary>
	/// Interaction logic for DS_DeliveryInfoHelp.xaml
	/// </summary>
	public partial class DS_DeliveryInfoHelp : Window
	{
		public DS_DeliveryInfoHelp()
		{
			InitializeComponent();
		}
	}
}
