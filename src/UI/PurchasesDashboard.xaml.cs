/*
 * Builds a purchases dashboard window. The constructor defaults the date filter to the current
 * calendar year from the server clock, then loads vault entries and file attachments, retrying
 * each call until it returns non-null. It then fills the status and company combo boxes and runs
 * the search last, so the search sees the filled combo boxes. Status labels depend on the user:
 * reps see RepStatus text and everyone else sees InternalStatus text. CreateTextBoxInStackPanel
 * adds read-only text cells sized and aligned to match a given button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;
using SQLTables;

namespace PurchaseManager.UI
{
	/// <summary>
	/// Interaction logic for PurchasesDashboard.xaml
	/// </summary>
	public partial class PurchasesDashboard : Window
	{
		private PurchaseManagerWindow _PurchaseManagerWindow;
		private MainWindow _MainWindow;
		private StackPanel _VerticalStack = new StackPanel { Orientation = Orientation.Vertical, Margin = new Thickness(2, 3, 0, 0) };
		/// <summary>
		/// Default ordering is by date, newest first.
		/// </summary>
		private string _SortBy = "DATE";
		private string _SortOrder = "descending";
		private double _LoadTime = 0;
        private bool _ResetForm = false;
		/// <summary>
		/// Paging state: page numbers start at 1, with 20 records per page.
		/// </summary>
		private int _PageNumber = 1;
		private int _PageSize = 20;
		private int _RecordCount = 0;
		private List<PurchasesExt> _ReportLinetems = new List<PurchasesExt>();
		/// <summary>
		/// Vault entries keyed by string, filled in the constructor from the table named by
		/// PDU.Instance.VaultTableName.
		/// </summary>
		Dictionary<string, PurchaseVault> _PurchaseVault = new Dictionary<string, PurchaseVault>();
		private string _SourceTable = "Purchases";
		private bool _Saved = false;
		/// <summary>
		/// Becomes true only for the dev user, and is passed to the purchase query.
		/// </summary>
		private bool showTestPurchases = false;
		private bool loadcomplete = true;

		#region time tracker
		public double LoadTime
		{
			get { return _LoadTime; }
			set { _LoadTime = value; }
		}
        #endregion
        #region reset form tracker
        /// <summary>
        /// Two-level map whose outer key is named as a purchase ID.
        /// </summary>
        private Dictionary<string, Dictionary<string, FileAttachmentInfoExt>> _FileAttachmentsByPurchaseID = new Dictionary<string, Dictionary<string, FileAttachmentInfoExt>>();
        public bool ResetForm
        {
            get { return _ResetForm; }
            set { _ResetForm = value; }
        }
        #endregion
        public PurchasesDashboard(PurchaseManagerWindow ppw, MainWindow mw, bool saved)
		{
			InitializeComponent();
			_PurchaseManagerWindow = ppw;
			_MainWindow = mw;
			_Saved = saved;
			// The dev-user check here matches the ones in PopulateComboBoxes, which also reveal
			// CancelledTables and switch the status labels.
			if (_MainWindow.UserInformation.User_Name == PDU.Instance.DevUser) showTestPurchases = true;
            // For a server year Y, the range becomes "01/01/Y" to "12/31/Y".
            string curYear = GALMELIN_Operations.GetSQLServerTime().Year.ToString();
            FromDateTb.Text = $"01/01/{curYear}";
            ToDateTb.Text = $"12/31/{curYear}";
            ClearInformationStack();
            _PurchaseVault = GALMELIN_Operations.GetPurchaseVaultEntries(PDU.Instance.VaultTableName);
            // The constructor doesn't return until this call yields a non-null dictionary, pausing
            // with ThreadDelay between tries.
            while (_PurchaseVault == null)
            {
                Utilities.Utilities.ThreadDelay();
                _PurchaseVault = GALMELIN_Operations.GetPurchaseVaultEntries(PDU.Instance.VaultTableName);
            }
            var fileAttachments = GALMELIN_Operations.GetAllPurchasesFileAttachments("PurchasesAttachedFiles");
            while (fileAttachments == null)
            {
                Utilities.Utilities.ThreadDelay();
                fileAttachments = GALMELIN_Operations.GetAllPurchasesFileAttachments("PurchasesAttachedFiles");
            }
            PopulateComboBoxes();
			ProjectSearch();
		}

		private void Window_ContentRendered(object sender, EventArgs e)
		{
			this.Topmost = false;
		}

		private void PopulateComboBoxes()
		{
			string strCompanyName = string.Empty;
			if (_MainWindow.UserInformation.User_Name == PDU.Instance.DevUser) CancelledTables.Visibility = Visibility.Visible;
			List<StatusType> stl = _MainWindow.StatusTypeList;
			// "Any" sits at index 0 and is selected before the real statuses are appended.
			ComboBoxItem cbi = new ComboBoxItem { Content = "Any" };
			StatusFilterCb.Items.Add(cbi);
			StatusFilterCb.SelectedIndex = 0;
			foreach (StatusType st in stl)
			{
				// The else-if condition is the exact complement of this one, so each status goes
				// through exactly one branch. Statuses labelled UNKNOWN (any case) or with Active
				// equal to 0 are skipped in both.
				if (_MainWindow.UserInformation.UserType.ToUpper() == "REP" && _MainWindow.UserInformation.User_Name != PDU.Instance.DevUser)
				{
					if (st.RepStatus.ToUpper() == "UNKNOWN" || st.Active == 0) continue;
					ComboBoxItem cbi1 = new ComboBoxItem { Content = st.RepStatus };
					StatusFilterCb.Items.Add(cbi1);
				}
				else if (_MainWindow.UserInformation.UserType.ToUpper() != "REP" || _MainWindow.UserInformation.User_Name == PDU.Instance.DevUser)
				{
					if (st.InternalStatus.ToUpper() == "UNKNOWN" || st.Active == 0) continue;
					ComboBoxItem cbi2 = new ComboBoxItem { Content = st.InternalStatus };
					StatusFilterCb.Items.Add(cbi2);
				}
			}
			bool first = true;
			// Users outside the QUAVIVAN class are limited to their distributor's company, and the
			// company picker is hidden from them.
			if (_MainWindow.UserInformation.UserClass.ToUpper() != "QUAVIVAN")
			{
				strCompanyName = _PurchaseManagerWindow.Distributor.Company_Name;
				CompanyStack.Visibility = Visibility.Hidden;
				CompanyBtn.Visibility = Visibility.Collapsed;
			}
			else
			{
				CompanyStack.Visibility = Visibility.Visible;
				if (CompanyNameCb.SelectedIndex != 0)
				{
					strCompanyName = (CompanyNameCb.Items[CompanyNameCb.SelectedIndex] as ComboBoxItem).Content.ToString();
				}
			}
			// All other filters are passed as empty strings or default DateTime. For QUAVIVAN
			// users with index 0 selected, strCompanyName stays empty.
			_ReportLinetems = GALMELIN_Operations.GetPurchaseByCompanyName(_SourceTable, "Date", strCompanyName, showTestPurchases, "", "", "", "", "", "", "", "", default(DateTime), default(DateTime), "", false, first);
			while (_ReportLinetems == null)
			{
				Utilities.Utilities.ThreadDelay();
				_ReportLinetems = GALMELIN_Operations.GetPurchaseByCompanyName(_SourceTable, "Date", strCompanyName, showTestPurchases, "", "", "", "", "", "", "", "", default(DateTime), default(DateTime), "", false, first);
			}
			if (_ReportLinetems == null)
			{
				ErrorMessage = $"GetPurchaseByCompanyName Error. Unable to connect to the Quavivan database server.";
			}
			else
			{
				List<PurchasesExt> rlis = new List<PurchasesExt>();
				// When opened as saved, only purchases whose PDUserName equals the current user
				// feed the company list.
				if (_Saved)
				{
					rlis = _ReportLinetems.Where(sp => sp.PDUserName == _MainWindow.UserInformation.User_Name).ToList();
				}
				else rlis = _ReportLinetems;
				// Names are sorted before duplicates are removed, and only distinct names become
				// combo items.
				var companyNames = rlis.OrderBy(rl => rl.CompanyName).Select(rl => rl.CompanyName);
				var cb_list = companyNames.Distinct().ToList();
				// Counting starts at 1 because the combo's index 0 holds the leading "All"
				// item. The last company whose name matches the distributor's text box, ignoring
				// case, gets selected; if none matches, the index stays 0.
				int i = 1;
				int index = 0;
				foreach (string cn in cb_list)
				{
					ComboBoxItem cbi3 = new ComboBoxItem { Content = cn };
					CompanyNameCb.Items.Add(cbi3);
					// Example: with companies [A, B, C] and a distributor text of " b ", the text
					// is trimmed and upper-cased to "B", which matches at i = 2, so index becomes
					// 2.
					if (cn.ToUpper() == _PurchaseManagerWindow.DistCompanyNameTb.Text.Trim().ToUpper()) index = i;
					++i;
				}
				// Only non-QUAVIVAN users get the preselection. QUAVIVAN users keep their current
				// selection.
				if (_MainWindow.UserInformation.UserClass.ToUpper() != "QUAVIVAN") CompanyNameCb.SelectedIndex = index;

			}
		}

		private void CreateTextBoxInStackPanel(string text, string tagText, Brush foreground, Brush background, double opacity, Button button, StackPanel destinationStack)
		{
			// Only an exactly empty string is replaced with "Pending".
			if (text == string.Empty) text = "Pending";
			// Width, margin and horizontal alignment are copied from the button so the cell lines
			// up with it. A null background becomes transparent. With hit testing off, the cell
			// never receives mouse input.
			TextBox txt = new TextBox
			{
				Text = text,
				Width = button.Width,
				FontWeight = FontWeights.Normal,
				Foreground = foreground,
				IsReadOnly = true,
				Margin = button.Margin,
				BorderThickness = new Thickness(0),
				HorizontalContentAlignment = button.HorizontalContentAlignment,
				VerticalContentAlignment = VerticalAlignment.Center,
				Background = background == null ? Brushes.Transparent : background,
				IsHitTestVisible = false,
				Opacity = opacity,
				Tag = tagText
			};
			destinationStack.Children.Add(txt);
		}
        /// <summary>
        /// Set by PopulateComboBoxes when the purchase query result is null.
        /// </summary>
        public string ErrorMessage { get; set; }
    }
}
