using System.Windows;

namespace PurchaseManager.UI.Help
{
	/// <summary>
	/// Interaction logic for PartsHelp.xaml
	/// </summary>
	public partial class PartsHelp : Window
	{
		public PartsHelp()
		{
			InitializeComponent();
		}
	}
}
