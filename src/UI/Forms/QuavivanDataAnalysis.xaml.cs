/*
 * Collects the options for a data analysis run: a data source mode, which reports to show, a
 * report year, a set of months and the data folder path. The three mode checkboxes act as mutually
 * exclusive choices. Each mode handler sets the mode and Get* flags, unchecks the other two modes,
 * and enables, disables and checks the sub-option checkboxes to match. Handlers are attached only
 * in Window_ContentRendered, so checkbox states in place before the first render trigger none of
 * them. Submit validates the year, gathers the checked months and closes with SubmitPressed set;
 * closing any other way leaves SubmitPressed at its default of false.
 */
using PurchaseManager.DataStructures;
using PurchaseManager.UI.Helpers;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace PurchaseManager.UI.Forms {
	/// <summary>
	/// Interaction logic for QuavivanDataAnalysis.xaml
	/// </summary>
	public partial class QuavivanDataAnalysis : Window {
		/// <summary>
		/// Used only to call SavePMConfig after the data folder path is changed through the
		/// settings prompt.
		/// </summary>
		private MainWindow _MainWindow;

		/// <summary>
		/// Becomes true only in SubmitBtn_Click, after the year has passed validation and the
		/// months have been collected.
		/// </summary>
		private bool _SubmitPressed = false;
		/// <summary>
		/// The three mode flags start with only ReadFromXML true. After any mode handler runs, at
		/// most one of them is true, and unchecking a mode leaves all three false.
		/// </summary>
		private bool _RefreshXMLFromDatabase = false;
		private bool _ReadFromDatabase = false;
		private bool _ReadFromXML = true;
		private bool _DisplayReports = true;
		/// <summary>
		/// The four Get* flags are written only by the mode handlers. Nothing in this class reads
		/// the sub-option checkboxes back into them, so their values can differ from what those
		/// checkboxes show.
		/// </summary>
		private bool _GetPurchaseDataFromDatabase = false;
		private bool _GetQuoteDataFromDatabase = false;
		private bool _GetPurchaseDataFromXML = false;
		private bool _GetQuoteDataFromXML = false;
		/// <summary>
		/// The constructor always replaces this default with its reportyear argument.
		/// </summary>
		private string _ReportYear = "2024";
		/// <summary>
		/// The constructor also overwrites this initializer, so the PDU value matters only if the
		/// field is read before construction finishes.
		/// </summary>
		private string _DataFolderPath = PDU.Instance.DataFolderPath;

		/// <summary>
		/// Month numbers taken from the Tag of each checked month checkbox. The list is rebuilt on
		/// every successful submit.
		/// </summary>
		private List<int> _ReportMonths = new List<int>();

		public bool SubmitPressed { get => _SubmitPressed; set => _SubmitPressed = value; }
		public bool RefreshXMLFromDatabase { get => _RefreshXMLFromDatabase; set => _RefreshXMLFromDatabase = value; }
		public bool ReadFromDatabase { get => _ReadFromDatabase; set => _ReadFromDatabase = value; }
		public bool ReadFromXML { get => _ReadFromXML; set => _ReadFromXML = value; }
		public bool DisplayReports { get => _DisplayReports; set => _DisplayReports = value; }

		public bool GetPurchaseDataFromDatabase { get => _GetPurchaseDataFromDatabase; set => _GetPurchaseDataFromDatabase = value; }
		public bool GetQuoteDataFromDatabase { get => _GetQuoteDataFromDatabase; set => _GetQuoteDataFromDatabase = value; }
		public bool GetPurchaseDataFromXML { get => _GetPurchaseDataFromXML; set => _GetPurchaseDataFromXML = value; }
		public bool GetQuoteDataFromXML { get => _GetQuoteDataFromXML; set => _GetQuoteDataFromXML = value; }
		public string ReportYear { get => _ReportYear; set => _ReportYear = value; }
		public string DataFolderPath { get => _DataFolderPath; set => _DataFolderPath = value; }

		public List<int> ReportMonths { get => _ReportMonths; set => _ReportMonths = value; }
		/// <summary>
		/// These four properties expose the generated report checkboxes, so code outside the window
		/// can read or replace the report selections.
		/// </summary>
		public CheckBox ItemDetailByFamilyCb { get => ItemDetailByFamily_Cb; set => ItemDetailByFamily_Cb = value; }
		public CheckBox TotalsByFamilyCb { get => TotalsByFamily_Cb; set => TotalsByFamily_Cb = value; }
		public CheckBox TotalsByRepAndFamilyCb { get => TotalsByRepAndFamily_Cb; set => TotalsByRepAndFamily_Cb = value; }
		public CheckBox TotalItemsByRepCb { get => TotalItemsByRep_Cb; set => TotalItemsByRep_Cb = value; }

		/// <summary>
		/// The report year is copied into YearTb, and the text box (not the field) is what
		/// SubmitBtn_Click validates.
		/// </summary>
		public QuavivanDataAnalysis(MainWindow mw, string reportyear, string datafolderpath) {
			InitializeComponent();
			_MainWindow = mw;
			ReportYear = reportyear;
			_DataFolderPath = datafolderpath;

			YearTb.Text = this.ReportYear;
		}

		/// <summary>
		/// Subscribing here rather than in the constructor means the initial IsChecked values of
		/// these controls raise no Checked or Unchecked handlers.
		/// </summary>
		private void Window_ContentRendered(object sender, EventArgs e) {
			this.RefreshXMLFromDatabaseCb.Checked += RefreshXMLFromDatabaseCb_Checked;
			this.RefreshXMLFromDatabaseCb.Unchecked += RefreshXMLFromDatabaseCb_Unchecked;

			this.ReadFromDatabaseCb.Checked += ReadFromDatabaseCb_Checked;
			this.ReadFromDatabaseCb.Unchecked += ReadFromDatabaseCb_Unchecked;

			this.ReadFromXMLCb.Checked += ReadFromXMLCb_Checked;
			this.ReadFromXMLCb.Unchecked += ReadFromXMLCb_Unchecked;

			this.DisplayReportsCb.Checked += DisplayReportsCb_Checked;
			this.DisplayReportsCb.Unchecked += DisplayReportsCb_Unchecked;

			this.SelectAllMonthsBtn.Click += SelectAllMonthsBtn_Click;
			this.DeselectAllMonthsBtn.Click += DeselectAllMonthsBtn_Click;
		}

		/// <summary>
		/// Refresh mode enables both database sub-options and buildXMLFiles, checks them, and greys
		/// out and clears the XML sub-options.
		/// </summary>
		private void RefreshXMLFromDatabaseCb_Checked(object sender, RoutedEventArgs e) {
			this.RefreshXMLFromDatabase = true;
			this.ReadFromDatabase = false;
			this.ReadFromXML = false;

			this.GetPurchaseDataFromDatabase = false;
			// Only GetQuoteDataFromDatabase becomes true here, even though both database
			// sub-option checkboxes are checked below.
			this.GetQuoteDataFromDatabase = true;
			this.GetPurchaseDataFromXML = false;
			this.GetQuoteDataFromXML = false;

			// Each sibling's handlers are detached before it is unchecked and reattached
			// afterwards. Without this, setting IsChecked would raise the sibling's Unchecked
			// handler, which resets every flag and disables every sub-option, wiping out the state
			// set above.
			this.ReadFromDatabaseCb.Checked -= ReadFromDatabaseCb_Checked;
			this.ReadFromDatabaseCb.Unchecked -= ReadFromDatabaseCb_Unchecked;
			this.ReadFromDatabaseCb.IsChecked = false;
			this.ReadFromDatabaseCb.Checked += ReadFromDatabaseCb_Checked;
			this.ReadFromDatabaseCb.Unchecked += ReadFromDatabaseCb_Unchecked;

			this.ReadFromXMLCb.Checked -= ReadFromXMLCb_Checked;
			this.ReadFromXMLCb.Unchecked -= ReadFromXMLCb_Unchecked;
			this.ReadFromXMLCb.IsChecked = false;
			this.ReadFromXMLCb.Checked += ReadFromXMLCb_Checked;
			this.ReadFromXMLCb.Unchecked += ReadFromXMLCb_Unchecked;

			// Disabled sub-options are also shown at 0.40 opacity; enabled ones are restored to 1.
			this.getPurchaseDataFromDatabaseCb.IsEnabled = true;
			this.getPurchaseDataFromDatabaseCb.Opacity = 1;

			this.getQuoteDataFromDatabaseCb.IsEnabled = true;
			this.getQuoteDataFromDatabaseCb.Opacity = 1;

			this.getPurchaseDataFromXMLCb.IsEnabled = false;
			this.getPurchaseDataFromXMLCb.Opacity = 0.40;

			this.getQuoteDataFromXMLCb.IsEnabled = false;
			this.getQuoteDataFromXMLCb.Opacity = 0.40;

			this.buildXMLFilesCb.IsEnabled = true;
			this.buildXMLFilesCb.Opacity = 1;

			// The sub-option checkboxes have no handlers attached in this class, so checking them
			// here causes no further changes.
			this.getPurchaseDataFromDatabaseCb.IsChecked = true;
			this.getQuoteDataFromDatabaseCb.IsChecked = true;
			this.getPurchaseDataFromXMLCb.IsChecked = false;
			this.getQuoteDataFromXMLCb.IsChecked = false;
			this.buildXMLFilesCb.IsChecked = true;
		}

		/// <summary>
		/// Unchecking the active mode leaves no mode selected: all flags go false and every
		/// sub-option is disabled and cleared. The sibling modes are unchecked again with their
		/// handlers detached, for the same reason as in the Checked handler.
		/// </summary>
		private void RefreshXMLFromDatabaseCb_Unchecked(object sender, RoutedEventArgs e) {
			this.RefreshXMLFromDatabase = false;
			this.ReadFromDatabase = false;
			this.ReadFromXML = false;

			this.GetPurchaseDataFromDatabase = false;
			this.GetQuoteDataFromDatabase = false;
			this.GetPurchaseDataFromXML = false;
			this.GetQuoteDataFromXML = false;

			this.ReadFromDatabaseCb.Checked -= ReadFromDatabaseCb_Checked;
			this.ReadFromDatabaseCb.Unchecked -= ReadFromDatabaseCb_Unchecked;
			this.ReadFromDatabaseCb.IsChecked = false;
			this.ReadFromDatabaseCb.Checked += ReadFromDatabaseCb_Checked;
			this.ReadFromDatabaseCb.Unchecked += ReadFromDatabaseCb_Unchecked;

			this.ReadFromXMLCb.Checked -= ReadFromXMLCb_Checked;
			this.ReadFromXMLCb.Unchecked -= ReadFromXMLCb_Unchecked;
			this.ReadFromXMLCb.IsChecked = false;
			this.ReadFromXMLCb.Checked += ReadFromXMLCb_Checked;
			this.ReadFromXMLCb.Unchecked += ReadFromXMLCb_Unchecked;

			this.getPurchaseDataFromDatabaseCb.IsEnabled = false;
			this.getPurchaseDataFromDatabaseCb.Opacity = 0.40;

			this.getQuoteDataFromDatabaseCb.IsEnabled = false;
			this.getQuoteDataFromDatabaseCb.Opacity = 0.40;

			this.getPurchaseDataFromXMLCb.IsEnabled = false;
			this.getPurchaseDataFromXMLCb.Opacity = 0.40;

			this.getQuoteDataFromXMLCb.IsEnabled = false;
			this.getQuoteDataFromXMLCb.Opacity = 0.40;

			this.buildXMLFilesCb.IsEnabled = false;
			this.buildXMLFilesCb.Opacity = 0.40;

			this.getPurchaseDataFromDatabaseCb.IsChecked = false;
			this.getQuoteDataFromDatabaseCb.IsChecked = false;
			this.getPurchaseDataFromXMLCb.IsChecked = false;
			this.getQuoteDataFromXMLCb.IsChecked = false;
			this.buildXMLFilesCb.IsChecked = false;
		}

		/// <summary>
		/// Database mode enables and checks both database sub-options. Unlike refresh mode, it
		/// disables and clears buildXMLFiles.
		/// </summary>
		private void ReadFromDatabaseCb_Checked(object sender, RoutedEventArgs e) {
			this.RefreshXMLFromDatabase = false;
			this.ReadFromDatabase = true;
			this.ReadFromXML = false;
			
			// Only GetPurchaseDataFromDatabase becomes true here, although both database
			// sub-option checkboxes are checked below.
			this.GetPurchaseDataFromDatabase = true;
			this.GetQuoteDataFromDatabase = false;
			this.GetPurchaseDataFromXML = false;
			this.GetQuoteDataFromXML = false;

			// The handlers are detached for the same reason as in
			// RefreshXMLFromDatabaseCb_Checked: the sibling's Unchecked handler must not run and
			// reset this mode's state.
			this.RefreshXMLFromDatabaseCb.Checked -= RefreshXMLFromDatabaseCb_Checked;
			this.RefreshXMLFromDatabaseCb.Unchecked -= RefreshXMLFromDatabaseCb_Unchecked;
			this.RefreshXMLFromDatabaseCb.IsChecked = false;
			this.RefreshXMLFromDatabaseCb.Checked += RefreshXMLFromDatabaseCb_Checked;
			this.RefreshXMLFromDatabaseCb.Unchecked += RefreshXMLFromDatabaseCb_Unchecked;

			this.ReadFromXMLCb.Checked -= ReadFromXMLCb_Checked;
			this.ReadFromXMLCb.Unchecked -= ReadFromXMLCb_Unchecked;
			this.ReadFromXMLCb.IsChecked = false;
			this.ReadFromXMLCb.Checked += ReadFromXMLCb_Checked;
			this.ReadFromXMLCb.Unchecked += ReadFromXMLCb_Unchecked;

			this.getPurchaseDataFromDatabaseCb.IsEnabled = true;
			this.getPurchaseDataFromDatabaseCb.Opacity = 1.00;
			
			this.getQuoteDataFromDatabaseCb.IsEnabled = true;
			this.getQuoteDataFromDatabaseCb.Opacity = 1.00;
			
			this.getPurchaseDataFromXMLCb.IsEnabled = false;
			this.getPurchaseDataFromXMLCb.Opacity = 0.40;
			
			this.getQuoteDataFromXMLCb.IsEnabled = false;
			this.getQuoteDataFromXMLCb.Opacity = 0.40;
			
			this.buildXMLFilesCb.IsEnabled = false;
			this.buildXMLFilesCb.Opacity = 0.40;

			this.getPurchaseDataFromDatabaseCb.IsChecked = true;
			this.getQuoteDataFromDatabaseCb.IsChecked = true;
			this.getPurchaseDataFromXMLCb.IsChecked = false;
			this.getQuoteDataFromXMLCb.IsChecked = false;
			this.buildXMLFilesCb.IsChecked = false;
		}

		/// <summary>
		/// Same end state as RefreshXMLFromDatabaseCb_Unchecked: no mode, all flags false, and all
		/// sub-options disabled and unchecked.
		/// </summary>
		private void ReadFromDatabaseCb_Unchecked(object sender, RoutedEventArgs e) {
			this.RefreshXMLFromDatabase = false;
			this.ReadFromDatabase = false;
			this.ReadFromXML = false;

			this.GetPurchaseDataFromDatabase = false;
			this.GetQuoteDataFromDatabase = false;
			this.GetPurchaseDataFromXML = false;
			this.GetQuoteDataFromXML = false;

			this.RefreshXMLFromDatabaseCb.Checked -= RefreshXMLFromDatabaseCb_Checked;
			this.RefreshXMLFromDatabaseCb.Unchecked -= RefreshXMLFromDatabaseCb_Unchecked;
			this.RefreshXMLFromDatabaseCb.IsChecked = false;
			this.RefreshXMLFromDatabaseCb.Checked += RefreshXMLFromDatabaseCb_Checked;
			this.RefreshXMLFromDatabaseCb.Unchecked += RefreshXMLFromDatabaseCb_Unchecked;

			this.ReadFromXMLCb.Checked -= ReadFromXMLCb_Checked;
			this.ReadFromXMLCb.Unchecked -= ReadFromXMLCb_Unchecked;
			this.ReadFromXMLCb.IsChecked = false;
			this.ReadFromXMLCb.Checked += ReadFromXMLCb_Checked;
			this.ReadFromXMLCb.Unchecked += ReadFromXMLCb_Unchecked;

			this.getPurchaseDataFromDatabaseCb.IsEnabled = false;
			this.getPurchaseDataFromDatabaseCb.Opacity = 0.40;

			this.getQuoteDataFromDatabaseCb.IsEnabled = false;
			this.getQuoteDataFromDatabaseCb.Opacity = 0.40;

			this.getPurchaseDataFromXMLCb.IsEnabled = false;
			this.getPurchaseDataFromXMLCb.Opacity = 0.40;

			this.getQuoteDataFromXMLCb.IsEnabled = false;
			this.getQuoteDataFromXMLCb.Opacity = 0.40;

			this.buildXMLFilesCb.IsEnabled = false;
			this.buildXMLFilesCb.Opacity = 0.40;

			this.getPurchaseDataFromDatabaseCb.IsChecked = false;
			this.getQuoteDataFromDatabaseCb.IsChecked = false;
			this.getPurchaseDataFromXMLCb.IsChecked = false;
			this.getQuoteDataFromXMLCb.IsChecked = false;
			this.buildXMLFilesCb.IsChecked = false;
		}

		/// <summary>
		/// XML mode enables and checks both XML sub-options and disables the database ones and
		/// buildXMLFiles.
		/// </summary>
		private void ReadFromXMLCb_Checked(object sender, RoutedEventArgs e) {
			this.RefreshXMLFromDatabase = false;
			this.ReadFromDatabase = false;
			this.ReadFromXML = true;

			this.GetPurchaseDataFromDatabase = false;
			this.GetQuoteDataFromDatabase = false;
			// GetQuoteDataFromXML stays false, although getQuoteDataFromXMLCb is checked below.
			this.GetPurchaseDataFromXML = true;
			this.GetQuoteDataFromXML = false;

			this.RefreshXMLFromDatabaseCb.Checked -= RefreshXMLFromDatabaseCb_Checked;
			this.RefreshXMLFromDatabaseCb.Unchecked -= RefreshXMLFromDatabaseCb_Unchecked;
			this.RefreshXMLFromDatabaseCb.IsChecked = false;
			this.RefreshXMLFromDatabaseCb.Checked += RefreshXMLFromDatabaseCb_Checked;
			this.RefreshXMLFromDatabaseCb.Unchecked += RefreshXMLFromDatabaseCb_Unchecked;

			this.ReadFromDatabaseCb.Checked -= ReadFromDatabaseCb_Checked;
			this.ReadFromDatabaseCb.Unchecked -= ReadFromDatabaseCb_Unchecked;
			this.ReadFromDatabaseCb.IsChecked = false;
			this.ReadFromDatabaseCb.Checked += ReadFromDatabaseCb_Checked;
			this.ReadFromDatabaseCb.Unchecked += ReadFromDatabaseCb_Unchecked;

			this.getPurchaseDataFromDatabaseCb.IsEnabled = false;
			this.getPurchaseDataFromDatabaseCb.Opacity = 0.40;

			this.getQuoteDataFromDatabaseCb.IsEnabled = false;
			this.getQuoteDataFromDatabaseCb.Opacity = 0.40;

			this.getPurchaseDataFromXMLCb.IsEnabled = true;
			this.getPurchaseDataFromXMLCb.Opacity = 1.00;

			this.getQuoteDataFromXMLCb.IsEnabled = true;
			this.getQuoteDataFromXMLCb.Opacity = 1.00;

			this.buildXMLFilesCb.IsEnabled = false;
			this.buildXMLFilesCb.Opacity = 0.40;

			this.getPurchaseDataFromDatabaseCb.IsChecked = false;
			this.getQuoteDataFromDatabaseCb.IsChecked = false;
			this.getPurchaseDataFromXMLCb.IsChecked = true;
			this.getQuoteDataFromXMLCb.IsChecked = true;
			this.buildXMLFilesCb.IsChecked = false;
		}

		/// <summary>
		/// Same end state as the other Unchecked handlers, so which mode was last unchecked makes
		/// no difference.
		/// </summary>
		private void ReadFromXMLCb_Unchecked(object sender, RoutedEventArgs e) {
			this.RefreshXMLFromDatabase = false;
			this.ReadFromDatabase = false;
			this.ReadFromXML = false;

			this.GetPurchaseDataFromDatabase = false;
			this.GetQuoteDataFromDatabase = false;
			this.GetPurchaseDataFromXML = false;
			this.GetQuoteDataFromXML = false;

			this.RefreshXMLFromDatabaseCb.Checked -= RefreshXMLFromDatabaseCb_Checked;
			this.RefreshXMLFromDatabaseCb.Unchecked -= RefreshXMLFromDatabaseCb_Unchecked;
			this.RefreshXMLFromDatabaseCb.IsChecked = false;
			this.RefreshXMLFromDatabaseCb.Checked += RefreshXMLFromDatabaseCb_Checked;
			this.RefreshXMLFromDatabaseCb.Unchecked += RefreshXMLFromDatabaseCb_Unchecked;

			this.ReadFromDatabaseCb.Checked -= ReadFromDatabaseCb_Checked;
			this.ReadFromDatabaseCb.Unchecked -= ReadFromDatabaseCb_Unchecked;
			this.ReadFromDatabaseCb.IsChecked = false;
			this.ReadFromDatabaseCb.Checked += ReadFromDatabaseCb_Checked;
			this.ReadFromDatabaseCb.Unchecked += ReadFromDatabaseCb_Unchecked;

			this.getPurchaseDataFromDatabaseCb.IsEnabled = false;
			this.getPurchaseDataFromDatabaseCb.Opacity = 0.40;

			this.getQuoteDataFromDatabaseCb.IsEnabled = false;
			this.getQuoteDataFromDatabaseCb.Opacity = 0.40;

			this.getPurchaseDataFromXMLCb.IsEnabled = false;
			this.getPurchaseDataFromXMLCb.Opacity = 0.40;

			this.getQuoteDataFromXMLCb.IsEnabled = false;
			this.getQuoteDataFromXMLCb.Opacity = 0.40;

			this.buildXMLFilesCb.IsEnabled = false;
			this.buildXMLFilesCb.Opacity = 0.40;

			this.getPurchaseDataFromDatabaseCb.IsChecked = false;
			this.getQuoteDataFromDatabaseCb.IsChecked = false;
			this.getPurchaseDataFromXMLCb.IsChecked = false;
			this.getQuoteDataFromXMLCb.IsChecked = false;
			this.buildXMLFilesCb.IsChecked = false;
		}

		/// <summary>
		/// The window grows from 330 to 390 pixels high to make room for the reports panel, and all
		/// four report checkboxes are checked.
		/// </summary>
		private void DisplayReportsCb_Checked(object sender, RoutedEventArgs e) {
			this.Height = 390;
			ReportsStack.Visibility = Visibility.Visible;

			ItemDetailByFamily_Cb.IsChecked = true;
			TotalsByFamily_Cb.IsChecked = true;
			TotalsByRepAndFamily_Cb.IsChecked = true;
			TotalItemsByRep_Cb.IsChecked = true;

			this.DisplayReports = true;
		}

		/// <summary>
		/// Collapsing the panel also clears all four report checkboxes. Rechecking DisplayReports
		/// turns all four on again rather than restoring the earlier choices.
		/// </summary>
		private void DisplayReportsCb_Unchecked(object sender, RoutedEventArgs e) {
			this.Height = 330;
			ReportsStack.Visibility = Visibility.Collapsed;

			ItemDetailByFamily_Cb.IsChecked = false;
			TotalsByFamily_Cb.IsChecked = false;
			TotalsByRepAndFamily_Cb.IsChecked = false;
			TotalItemsByRep_Cb.IsChecked = false;

			this.DisplayReports = false;
		}

		/// <summary>
		/// The year is accepted if it is "ALL" in any case after trimming, or if the raw text is
		/// four characters and parses to 2020 or later. For example, "all" is stored as "All",
		/// "2023" passes, and "2019" parses but is rejected. "abc1" fails TryParse, so year stays 0
		/// and the text is rejected.
		/// </summary>
		private void SubmitBtn_Click(object sender, RoutedEventArgs e) {
			int year;
			int.TryParse(YearTb.Text.Trim(), out year);
			// The length test uses the untrimmed text, while the parse and the stored value use
			// the trimmed text.
			if(YearTb.Text.Trim().ToUpper() == "ALL" || (YearTb.Text.Length == 4 && year >= 2020)) {
				if(YearTb.Text.Trim().ToUpper() == "ALL") { 
					this.ReportYear = "All";
				} else
					this.ReportYear = YearTb.Text.Trim();

				// Clearing first means the list reflects only the months checked at this submit.
				this.ReportMonths.Clear();

				// Months are appended in child order, MonthsStack1 first and then MonthsStack2.
				// Non-checkbox children are skipped. If no month is checked, submit still succeeds
				// with an empty list.
				foreach (var ss in MonthsStack1.Children) {
					if (ss is CheckBox) {
						CheckBox cb = ss as CheckBox;
						// Convert.ToInt32 on the Tag throws if a checked month checkbox has a Tag
						// that cannot be converted to an integer.
						if (cb.IsChecked == true) this.ReportMonths.Add(Convert.ToInt32(cb.Tag));
					}
				}

				foreach (var ss in MonthsStack2.Children) {
					if (ss is CheckBox) {
						CheckBox cb = ss as CheckBox;
						if (cb.IsChecked == true) this.ReportMonths.Add(Convert.ToInt32(cb.Tag));
					}
				}

				this.SubmitPressed = true;
				this.Close();
			} else { 
				// On a rejected year the window stays open and SubmitPressed stays false.
				MessageBox.Show("Please correct the Report Year to continue. The year must be four characters long and must be greater than or equal to 2020.", "Report Year", MessageBoxButton.OK);
			}
		}

		/// <summary>
		/// Shell execution opens the folder with the system's default handler instead of trying to
		/// run the path as a program.
		/// </summary>
		private void OpenDataFolderBtn_Click(object sender, RoutedEventArgs e) {
			if (Directory.Exists(_DataFolderPath)) {
				Process.Start(new ProcessStartInfo(_DataFolderPath) { UseShellExecute = true });
			} else {
				MessageBox.Show("The directory " + _DataFolderPath + " does not exist.", "Directory not found", MessageBoxButton.OK);
			}
		}

		/// <summary>
		/// Checks every checkbox child of both month panels; other child types are left alone.
		/// </summary>
		private void SelectAllMonthsBtn_Click(object sender, RoutedEventArgs e) {
			foreach (var ss in MonthsStack1.Children) { 
				if(ss is CheckBox) {
					CheckBox cb = ss as CheckBox;
					cb.IsChecked = true;
				}
			}

			foreach (var ss in MonthsStack2.Children) {
				if (ss is CheckBox) {
					CheckBox cb = ss as CheckBox;
					cb.IsChecked = true;
				}
			}
		}

		/// <summary>
		/// Mirror of SelectAllMonthsBtn_Click: clears every checkbox child of both month panels.
		/// </summary>
		private void DeselectAllMonthsBtn_Click(object sender, RoutedEventArgs e) {
			foreach (var ss in MonthsStack1.Children) {
				if (ss is CheckBox) {
					CheckBox cb = ss as CheckBox;
					cb.IsChecked = false;
				}
			}

			foreach (var ss in MonthsStack2.Children) {
				if (ss is CheckBox) {
					CheckBox cb = ss as CheckBox;
					cb.IsChecked = false;
				}
			}
		}

		/// <summary>
		/// Shows a single editable field preloaded with the current path. The path is changed only
		/// when the dialog is not cancelled and the entered directory exists.
		/// </summary>
		private void OpenDataFolderSettingsBtn_Click(object sender, RoutedEventArgs e) {
			List<FieldType> fields = new List<FieldType>();

			FieldType ft = new FieldType() {
				Name = "DataFolderPath",
				Description = "Data Folder Path",
				FieldWidth = 400,
				Value = _DataFolderPath,
				ReadOnly = false
			};

			fields.Add(ft);

			// Topmost keeps the prompt above this window while it is shown modally.
			UserPromptWindow upw = new UserPromptWindow ("Data Folder Settings", fields, true, true);
			upw.Topmost = true;
			upw.ShowDialog ();

			if(upw.Cancel == false) {
				// The value is looked up by the same key given as the field's Name above, so those
				// two strings must stay in step.
				string folderPath = upw.Fields["DataFolderPath"].Value;
				if(Directory.Exists(folderPath)) {
					_DataFolderPath = folderPath;
					// SavePMConfig is called on the main window after the new path has been stored
					// only in this window's field.
					_MainWindow.SavePMConfig();
				} else {
					// The message shows PDU.Instance.DataFolderPath, which may differ from this
					// window's _DataFolderPath. On failure the window's path is left unchanged.
					MessageBox.Show ("The directory " + folderPath + " does not exist.\n[Data Folder Path: " + PDU.Instance.DataFolderPath + "]", "Directory not found", MessageBoxButton.OK);
				}
			}
		}
	}
}
