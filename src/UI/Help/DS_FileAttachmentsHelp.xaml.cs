using System.Windows;

namespace PurchaseManager.UI.Help
{
	/// <summary>
	/// Interaction logic for DS_FileAttachmentsHelp.xaml
	/// </summary>
	public partial class DS_FileAttachmentsHelp : Window
	{
		public DS_FileAttachmentsHelp()
		{
			InitializeComponent();
		}
	}
}
