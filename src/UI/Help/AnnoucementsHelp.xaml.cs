using System.Windows;

namespace PurchaseManager.UI.Help
{
	/// <summary>
	/// Interaction logic for AnnoucementsHelp.xaml
	/// </summary>
	public partial class AnnoucementsHelp : Window
	{
		public AnnoucementsHelp()
		{
			InitializeComponent();
		}
	}
}
