using System.Windows;

namespace PurchaseManager.UI
{
	/// <summary>
	/// Interaction logic for AutoUpdatePurchaseManager.xaml
	/// </summary>
	public partial class AutoUpdatePurchaseManager : Window
	{
		/// <summary>Gets if an update was refused.  If an update wasn't refused then the app will be updated and restarted</summary>
		public bool UpdateRefused { get { return _UpdateRefused; } set { _UpdateRefused = value; } }

		/// <summary>
		/// Starts true so that closing the window any way other than the Yes button counts as a
		/// refusal.
		/// </summary>
		private bool _UpdateRefused = true;

		private string _CurrentVersion;
		MainWindow _MainWindow;

		/// <summary>CTOR</summary>
		public AutoUpdatePurchaseManager(MainWindow mw, string currentVersion)
		{
			InitializeComponent();
			_MainWindow = mw;
			_CurrentVersion = currentVersion;
			Q2.Content = string.Format("{0}", currentVersion);
		}

		private void YesBtn_Click(object sender, RoutedEventArgs e)
		{
			_UpdateRefused = false;
			// Cleared before the download starts so the main window does not prompt again during
			// the update.
			_MainWindow.UpdateReminder = false;
			_MainWindow.DownloadUpdate();
			Close();
		}
		private void NoBtn_Click(object sender, RoutedEventArgs e)
		{
			_UpdateRefused = true;
			// Set before KillApp so the main window's close guard lets the shutdown through.
			_MainWindow.CanClose = true;
         _MainWindow.KillApp("Update Refused");
		}
	}
}
