using System.Windows;

namespace PurchaseManager.UI.Help
{
	/// <summary>
	/// Interaction logic for FileAttachmentsHelp.xaml
	/// </summary>
	public partial class FileAttachmentsHelp : Window
	{
		public FileAttachmentsHelp()
		{
			InitializeComponent();
		}
	}
}
