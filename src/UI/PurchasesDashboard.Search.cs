/*
 * Drives the purchases search dashboard. Its event handlers read the search, date, company,
 * status, sort and page controls and pass them to ProjectSearch or PopulateReportScroller, sharing
 * page state in _PageNumber, _PageSize and _RecordCount. Loading a purchase runs through three
 * steps. LoadPurchaseData calls GetPurchaseKCDRevision, which reads the vault status held in
 * _PurchaseVault, and then DownloadPurchaseKCD, which fetches the KCD file over SFTP into the work
 * folder before the purchase form is filled. RefreshPurchasesBtn_Click reloads the vault and the
 * report lines before searching again. The export handlers turn the loaded lines, or the
 * distributor's users, into tab-separated text on the clipboard. Database reads here retry after a
 * delay until they return a non-null result, so they hold the calling thread until data arrives.
 */
#region USING DIRECTIVES
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PlayDesignerData;
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;
using SQLTables;
using System.Windows.Media;
using System.Windows.Threading;
using System.IO;
using Renci.SshNet;
using System.Windows.Input;
using System.Net.NetworkInformation;
using PurchaseManager.UI.Reports;
using System.ComponentModel;
using PurchaseManager.UI.Helpers;
using System.Globalization;
using Calendar = System.Windows.Controls.Calendar;
#endregion

namespace PurchaseManager.UI
{
	/// <summary>
	/// Interaction logic for PurchasesDashboard.xaml
	/// </summary>
	public partial class PurchasesDashboard : Window
	{
		#region METHODS.PRIVATE
		/// <summary>
		/// Loads one purchase into the purchase manager form. It refuses purchases holding
		/// restricted parts, then clears the form. On the UI dispatcher it picks the KCD source
		/// from the local flag and the filename, and fills the form through
		/// CreatePurchaseDataEntry. targetRow is the dashboard row that is tinted to mark the
		/// selection.
		/// </summary>
		private void LoadPurchaseData(PurchasesExt purchase, bool local, StackPanel targetRow)
		{
			LoadingKCDBorder.Visibility = Visibility.Visible;

			// Parts are fetched before anything is reset, so a rejected purchase leaves the
			// current form untouched. The loop repeats the read after a delay for as long as it
			// returns null.
			List<PurchasesPartsExt> parts = PurchaseManager.Utilities.GALMELIN_Operations.GetPurchasesParts("PurchasesParts", purchase.PurchaseID);
			while (parts == null)
			{
				Utilities.Utilities.ThreadDelay();
				parts = PurchaseManager.Utilities.GALMELIN_Operations.GetPurchasesParts("PurchasesParts", purchase.PurchaseID);
			}

			// A part blocks the load when its number is in PartsDictionary and its manufacturer,
			// upper-cased and trimmed, is a key of PQOnlyManuf. Parts missing from PartsDictionary
			// are not checked.
			foreach (PurchasesPartsExt pp in parts)
			{
				if (_MainWindow.PartsDictionary.ContainsKey(pp.PartNumber))
				{
					string manuf = _MainWindow.PartsDictionary[pp.PartNumber].Manufacturer;
					if (_MainWindow.PQOnlyManuf.ContainsKey(manuf.ToUpper().Trim()))
					{
						MessageBox.Show("Cannot Load this Purchase because it contains unauthorized parts.");
						return;
					}
				}
			}

			_PurchaseManagerWindow.ResetForm();

			// Invoke runs the delegate synchronously on the window's dispatcher, so the form is
			// filled before LoadPurchaseData returns.
			this.Dispatcher.Invoke(delegate ()
			{
				Purchase_SelectionTb.Text = string.Format("Loading > {0} ({1})", purchase.ProjectName.Trim(), purchase.PurchaseID.Trim());
				targetRow.Background = Brushes.SkyBlue;

				// The timestamp comes from the SQL server clock rather than the local machine and
				// is handed to CreatePurchaseDataEntry.
				DateTime oDateTime = GALMELIN_Operations.GetSQLServerTime();
				string dateStamp = oDateTime.ToString();

				// GetPurchaseKCDRevision returns either "Original" or a revision number as text,
				// which DownloadPurchaseKCD turns into a server folder.
				string revision = GetPurchaseKCDRevision(_MainWindow, _PurchaseVault, purchase);

				// Local load: the file already in the work folder is used as is. If it is missing
				// or zero bytes, no entry is created and the form stays as reset.
				if (purchase.KCDFilename.Trim() != string.Empty && local == true)
				{
					string strLocalFile = string.Format(@"{0}\{1}.kcd", PDU.Instance.KCD_WORK_Path, purchase.KCDFilename.Trim());

					if (File.Exists(strLocalFile) && new FileInfo(strLocalFile).Length > 0)
					{
						_PurchaseManagerWindow.CreatePurchaseDataEntry(oDateTime, PDU.Instance.KCD_WORK_Path, purchase.KCDFilename.Trim(), purchase, true, true, local);
					}
				}
				else if (purchase.KCDFilename.Trim() != string.Empty && local == false)
				{
					string strLocalFile = string.Format(@"{0}\{1}.kcd", PDU.Instance.KCD_WORK_Path, purchase.KCDFilename.Trim());

					// Remote load: the file is downloaded into the same work folder path first,
					// then the same existence and non-zero size check decides whether the form is
					// filled.
					DownloadPurchaseKCD(purchase, revision);

					if (File.Exists(strLocalFile) && new FileInfo(strLocalFile).Length > 0)
					{
						// Only QUAVIVAN-class users get LoadedPurchase set, and only on this
						// remote branch.
						if (_MainWindow.UserInformation.UserClass.ToUpper() == "QUAVIVAN")
							_PurchaseManagerWindow.LoadedPurchase = purchase;

						_PurchaseManagerWindow.CreatePurchaseDataEntry(oDateTime, PDU.Instance.KCD_WORK_Path, purchase.KCDFilename.Trim(), purchase, true, true, local);
					}
				}
				else if (purchase.KCDFilename.Trim() == string.Empty)
				{
					// With no KCD filename the purchase is loaded without any file, whatever the
					// local flag.
					_PurchaseManagerWindow.CreatePurchaseDataEntry(oDateTime, PDU.Instance.KCD_WORK_Path, purchase.KCDFilename.Trim(), purchase, true, true, local);
				}

				// Hides the loading border, then opens DesignTabs when
				// PurchasesDesignTabDictionary has entries, else the Parts tab. Any exception here
				// is swallowed, so the distributor step below still runs.
				try
				{
					LoadingKCDBorder.Visibility = Visibility.Collapsed;
					if (_MainWindow.PurchasesDesignTabDictionary.Count > 0)
					{
						_PurchaseManagerWindow.PurchaseTabControl.SelectedIndex = _PurchaseManagerWindow.GetIndexForTabItemByName("DesignTabs");
					}
					else
					{
						_PurchaseManagerWindow.PurchaseTabControl.SelectedIndex = _PurchaseManagerWindow.GetIndexForTabItemByName("Parts");
					}
				}
				catch { }

				// The distributor is looked up by the purchase's company abbreviation, and the
				// combo box is filled with that company and the saved contact name.
				DistributorCompanyExt dist = _MainWindow.GetDistributorFromAbbrev(purchase.CompanyAbbrev);
				_PurchaseManagerWindow.PopulateCbDistributors(false, dist, purchase.ContactName);

			}, DispatcherPriority.Normal);
		}

		/// <summary>
		/// The purchase's KCD revision to fetch: the highest when the vault has the purchase
		/// CHECKED-IN, else "Original".
		/// </summary>
		public static string GetPurchaseKCDRevision(MainWindow mw, Dictionary<string, PurchaseVault> purchaseVault, PurchasesExt purchase)
		{
			/// set this to true if you need to allow a programmer to bypass the revision selection prompt for testing purposes.
			bool _DevOverride = false;

			// This default is returned when the vault entry's status is not CHECKED-IN. A purchase
			// with no vault entry is checked against a new, default PurchaseVault.
			string revision = "Original";

			/// get vault entry if service running
			PurchaseVault entry = purchaseVault.ContainsKey(purchase.PurchaseID) ? purchaseVault[purchase.PurchaseID] : new PurchaseVault();

			/// only get available revision listing if the purchase is currently in CHECKED-IN
			if (entry.Status.ToUpper() == "CHECKED-IN")
			{
				// The revision list is stored on the purchase itself and reread after a delay
				// until it is non-null.
				purchase.RevisionsList = PurchaseManager.Utilities.GALMELIN_Operations.GetRevisionsByPurchaseID(PDU.Instance.RevTableName, purchase.PurchaseID);
				while (purchase.RevisionsList == null)
				{
					Utilities.Utilities.ThreadDelay();
					purchase.RevisionsList = PurchaseManager.Utilities.GALMELIN_Operations.GetRevisionsByPurchaseID(PDU.Instance.RevTableName, purchase.PurchaseID);
				}

				// With revisions 1 and 2, the loop builds listStr "0, 1, 2" and maxRev 2. With no
				// revisions, listStr stays "0" and maxRev stays 0, so the method returns "0"
				// rather than "Original".
				int maxRev = 0;
				List<int> versionList = new List<int>();
				string listStr = "0";
				if (purchase.RevisionsList.Count > 0)
				{
					foreach (Revisions rev in purchase.RevisionsList)
					{
						versionList.Add(rev.Revision);
						if (listStr == "0") listStr += ", ";
						listStr += rev.Revision.ToString();
						if (rev != purchase.RevisionsList.Last()) listStr += ", ";
						if (rev.Revision > maxRev) maxRev = rev.Revision;
					}
				}


				// The prompt appears only when the user is PDU.Instance.DevUser and _DevOverride
				// is true. Cancelling it keeps "Original", otherwise the typed RevSelection text
				// is returned. Everyone else gets the highest revision.
				if ((mw.UserInformation.User_Name == PDU.Instance.DevUser) && (_DevOverride))
				{
					List<FieldType> fields = new List<FieldType>()
					{
						new FieldType(){ Name = "AvailableRevs", Description = "Available Revisions", FieldWidth = 300, Value = listStr, ReadOnly = true },
						new FieldType() { Name = "RevSelection", Description = "Rev. Selection", FieldWidth = 60, Value = maxRev.ToString() }
					};
					UserPromptWindow upw = new UserPromptWindow("Select Revision", fields, true, true);
					upw.Topmost = true;
					upw.ShowDialog();
					if (upw.Cancel == false)
					{
						revision = upw.Fields["RevSelection"].Value;
					}
				}
				else
					revision = maxRev.ToString();
			}

			return revision;
		}

		/// <summary>
		/// Downloads the purchase's KCD (the given revision, else the original) into the work folder.
		/// </summary>
		public static void DownloadPurchaseKCD(PurchasesExt purchase, string revision)
		{
			// Host, user name and password are decrypted with config.Salt on every call. Port 22
			// is the SSH port that SFTP runs over.
			PlayDesignerConfig config = new PlayDesignerConfig();
			SFTPCredentials credentials = new SFTPCredentials
			{
				Host = Security.Decrypt(config.SFTP_Host, config.Salt),
				Port = 22,
				UserName = Security.Decrypt("l9m78wFy3SKAQGn1f/dDWqLVBGAgbdFpI82wmbsIHa4=", config.Salt),
				Password = Security.Decrypt("SVu6iEHVgWWL6sq+l2qqbI==", config.Salt)
			};

			// For purchase ID P100 and revision 3, the paths are /KCD/P100/ORIGINAL/ and
			// /KCD/P100/REVISIONS/3/. With "Original", the revision path stays the bare REVISIONS/
			// folder.
			string filename = string.Format("{0}.kcd", purchase.KCDFilename.Trim());
			string basePath = string.Format("/KCD/{0}/", purchase.PurchaseID);
			string originalPath = string.Format("{0}ORIGINAL/", basePath);
			string revisionPath = string.Format("{0}REVISIONS/", basePath);

			if (revision != "Original")
			{
				revisionPath = string.Format("{0}REVISIONS/{1}/", basePath, revision);
			}

			/// download 'original' version of the file
			if (PurchaseManager.Utilities.GTPWEBSRV1.ExistsSFTPFile(credentials, filename, originalPath) && (!PurchaseManager.Utilities.GTPWEBSRV1.ExistsSFTPFile(credentials, filename, revisionPath)))
			{
				// The original copy is taken only when the revision path has no file of that name.
				PurchaseManager.Utilities.GTPWEBSRV1.SFTPDownloadFile(credentials, filename, originalPath, PDU.Instance.KCD_WORK_Path);
			}
			else if (PurchaseManager.Utilities.GTPWEBSRV1.ExistsSFTPFile(credentials, filename, originalPath) && PurchaseManager.Utilities.GTPWEBSRV1.ExistsSFTPFile(credentials, filename, revisionPath))
			{
				// When both exist, the revision copy wins. When the original is missing, nothing
				// is downloaded, even if a revision exists.
				PurchaseManager.Utilities.GTPWEBSRV1.SFTPDownloadFile(credentials, filename, revisionPath, PDU.Instance.KCD_WORK_Path);
			}
		}
		#endregion

		#region EVENT FUNCTIONS
		/// <summary>
		/// Enter in the search box runs the same search as the search button.
		/// </summary>
		private void ProjectSearchTb_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				ProjectSearch();
			}
		}

		private void Project_SearchBtn_Click(object sender, RoutedEventArgs e)
		{
			// ProjectSearch runs with the button disabled; this handler does not re-enable it.
			Project_SearchBtn.IsEnabled = false;
			ProjectSearch();
		}

		private void FromDateCalendarBtn_Click(object sender, RoutedEventArgs e)
		{
			// Each calendar button toggles its calendar between collapsed and visible. A calendar
			// set to Hidden is left alone.
			if (Purchased_From_Calendar.Visibility == Visibility.Collapsed)
				Purchased_From_Calendar.Visibility = Visibility.Visible;
			else if (Purchased_From_Calendar.Visibility == Visibility.Visible)
				Purchased_From_Calendar.Visibility = Visibility.Collapsed;
		}

		private void ToDateCalendarBtn_Click(object sender, RoutedEventArgs e)
		{
			if (Purchased_To_Calendar.Visibility == Visibility.Collapsed)
				Purchased_To_Calendar.Visibility = Visibility.Visible;
			else if (Purchased_To_Calendar.Visibility == Visibility.Visible)
				Purchased_To_Calendar.Visibility = Visibility.Collapsed;
		}

		private void Purchased_From_Calendar_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
		{
			// Both branches write month/day/year. en-US relies on ToShortDateString, and other
			// cultures build the text by hand so the text box keeps the same order: month 3 and
			// day 5 become 3/5/ followed by the year. The calendar then closes.
			if (sender is Calendar)
			{
				CultureInfo culInfo = CultureInfo.CurrentCulture;
				Calendar cal = sender as Calendar;
				if (culInfo.ToString().ToUpper() == "EN-US")
				{
					FromDateTb.Text = cal.SelectedDate.Value.ToShortDateString();
					cal.Visibility = Visibility.Collapsed;
				}
				else
				{
					DateTime date = cal.SelectedDate.Value;
					FromDateTb.Text = string.Format("{0}/{1}/{2}", date.Month, date.Day, date.Year);
					cal.Visibility = Visibility.Collapsed;
				}
			}
		}

		private void Purchased_To_Calendar_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
		{
			// Mirrors the From handler, writing into ToDateTb instead.
			if (sender is Calendar)
			{
				CultureInfo culInfo = CultureInfo.CurrentCulture;
				Calendar cal = sender as Calendar;
				if (culInfo.ToString().ToUpper() == "EN-US")
				{
					ToDateTb.Text = cal.SelectedDate.Value.ToShortDateString();
					cal.Visibility = Visibility.Collapsed;
				}
				else
				{
					DateTime date = cal.SelectedDate.Value;
					ToDateTb.Text = string.Format("{0}/{1}/{2}", date.Month, date.Day, date.Year);
					cal.Visibility = Visibility.Collapsed;
				}
			}
		}

		private void DateSearchCb_Checked(object sender, RoutedEventArgs e)
		{
			// Full opacity and hit testing turn the date range controls back on. Unchecking greys
			// them to half opacity and stops them taking mouse input.
			DateStack.Opacity = 1;
			DateStack.IsHitTestVisible = true;
		}

		private void DateSearchCb_Unchecked(object sender, RoutedEventArgs e)
		{
			DateStack.Opacity = 0.5;
			DateStack.IsHitTestVisible = false;
		}

		private void RefreshBtn_Click(object sender, RoutedEventArgs e)
		{
			ProjectSearch();
		}

		private void ResetBtn_Click(object sender, RoutedEventArgs e)
		{
			// Reset clears every search filter, then searches once, with the button disabled for
			// the duration.
			ResetBtn.IsEnabled = false;

			DateSearchCb.IsChecked = false;

			/// pre-fill the date parameters with the current year range
			string curYear = GALMELIN_Operations.GetSQLServerTime().Year.ToString();
			// The year comes from the SQL server clock, so the range follows the server's current
			// year rather than the local one.
			FromDateTb.Text = string.Format("01/01/{0}", curYear);
			ToDateTb.Text = string.Format("12/31/{0}", curYear);

			ProjectNameTb.Text = string.Empty;
			PurchaseIDSearchTb.Text = string.Empty;
			RepNameSearchTb.Text = string.Empty;
			PONumSearchTb.Text = string.Empty;
			StatusFilterCb.SelectedIndex = 0;

			/// only reset the Company dropdown if the user class is QUAVIVAN.
			if (_MainWindow.UserInformation.UserClass.ToUpper() == "QUAVIVAN")
			{
				// The handler is detached while the index changes, so
				// CompanyNameCb_SelectionChanged does not run its own page-one load before
				// ProjectSearch below. It is attached again straight after.
				CompanyNameCb.SelectionChanged -= CompanyNameCb_SelectionChanged;

				CompanyNameCb.SelectedIndex = 0;

				CompanyNameCb.SelectionChanged += CompanyNameCb_SelectionChanged;
			}
			ProjectSearch();
			ResetBtn.IsEnabled = true;
		}

		private void FirstBtn_Click(object sender, RoutedEventArgs e)
		{
			// The paging handlers share one pattern: change _PageNumber, read the status text from
			// the selected StatusFilterCb item, and reload the grid with the current filter boxes
			// and an empty fifth argument.
			if (_PageNumber != 1)
			{
				_PageNumber = 1;

				string status = (StatusFilterCb.Items[StatusFilterCb.SelectedIndex] as ComboBoxItem).Content.ToString();

				PopulateReportScroller(ProjectNameTb.Text, PurchaseIDSearchTb.Text, RepNameSearchTb.Text, PONumSearchTb.Text, "", status, _PageNumber);
			}
		}

		private void PrevBtn_Click(object sender, RoutedEventArgs e)
		{
			// Page 1 is the floor; at page 1, Prev does nothing.
			if ((_PageNumber - 1) >= 1)
			{
				_PageNumber -= 1;

				string status = (StatusFilterCb.Items[StatusFilterCb.SelectedIndex] as ComboBoxItem).Content.ToString();

				PopulateReportScroller(ProjectNameTb.Text, PurchaseIDSearchTb.Text, RepNameSearchTb.Text, PONumSearchTb.Text, "", status, _PageNumber);
			}
		}

		private void NextBtn_Click(object sender, RoutedEventArgs e)
		{
			// When the next page is beyond the computed count, the handler falls through to
			// LastEntry, which jumps to the last page if it is not already there.
			double pages = Math.Ceiling((Convert.ToDouble(_RecordCount / _PageSize)));

			if ((_PageNumber + 1) <= (Convert.ToInt32(pages)))
			{
				_PageNumber += 1;

				string status = (StatusFilterCb.Items[StatusFilterCb.SelectedIndex] as ComboBoxItem).Content.ToString();

				PopulateReportScroller(ProjectNameTb.Text, PurchaseIDSearchTb.Text, RepNameSearchTb.Text, PONumSearchTb.Text, "", status, _PageNumber);
			}
			else
				LastEntry();
		}

		private void LastEntry()
		{
			// Division is done in doubles so a partial page counts: 45 records at 20 per page
			// gives 2.25, rounded up to page 3.
			double newCount = Convert.ToDouble(_RecordCount);
			double newSize = Convert.ToDouble(_PageSize);
			double newPageNum = newCount / newSize;

			double pages = Math.Ceiling(newPageNum);
			if (pages < newPageNum) pages++;

			// Reloads only when the page actually changes.
			if (_PageNumber != Convert.ToInt32(pages))
			{
				_PageNumber = (Convert.ToInt32(pages));

				string status = (StatusFilterCb.Items[StatusFilterCb.SelectedIndex] as ComboBoxItem).Content.ToString();

				PopulateReportScroller(ProjectNameTb.Text, PurchaseIDSearchTb.Text, RepNameSearchTb.Text, PONumSearchTb.Text, "", status, _PageNumber);
			}
		}

		private void LastBtn_Click(object sender, RoutedEventArgs e)
		{
			LastEntry();
		}

		private void LinesCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// With no records loaded, the box is forced back to its first item instead of
			// reloading.
			if (sender is ComboBox && _RecordCount > 0)
			{
				ComboBox box = sender as ComboBox;

				string strSelection = (box.Items[box.SelectedIndex] as ComboBoxItem).Content.ToString();

				int newIntSelection = 0;
				// A non-numeric item text leaves the page size at 0.
				_ = int.TryParse(strSelection, out newIntSelection);
				_PageSize = newIntSelection;

				string status = (StatusFilterCb.Items[StatusFilterCb.SelectedIndex] as ComboBoxItem).Content.ToString();

				// Results reload from page 1 after the page size changes.
				PopulateReportScroller(ProjectNameTb.Text, PurchaseIDSearchTb.Text, RepNameSearchTb.Text, PONumSearchTb.Text, "", status, 1);
			}
			else
			{
				LinesCb.SelectedIndex = 0;
			}
		}

		private void CompanyNameCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Company changes reload from page 1, but only once records have been counted.
			if (sender is ComboBox && _RecordCount > 0)
			{
				string status = (StatusFilterCb.Items[StatusFilterCb.SelectedIndex] as ComboBoxItem).Content.ToString();

				PopulateReportScroller(ProjectNameTb.Text, PurchaseIDSearchTb.Text, RepNameSearchTb.Text, PONumSearchTb.Text, "", status, 1);
			}
		}

		private void TableCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (sender is ComboBox)
			{
				ComboBox box = (ComboBox)sender;

				// The item's Tag names the source table. A Tag other than Purchases or
				// Purchases.Saved leaves _Saved as it was.
				_SourceTable = (box.Items[box.SelectedIndex] as ComboBoxItem).Tag.ToString();
				if (_SourceTable == "Purchases")
					_Saved = false;
				else if (_SourceTable == "Purchases.Saved")
					_Saved = true;
				box.UpdateLayout();

				// A new table restarts at page 1 before searching.
				_PageNumber = 1;
				ProjectSearch();
			}
		}

		private void SortOrderCb_Checked(object sender, RoutedEventArgs e)
		{
			// Checked means ascending and unchecked means descending. The change takes effect only
			// on the next search, since this handler starts none.
			_SortOrder = "ascending";
		}

		private void SortOrderCb_Unchecked(object sender, RoutedEventArgs e)
		{
			_SortOrder = "descending";
		}

		private void SortBtn_Click(object sender, RoutedEventArgs e)
		{
			// Buttons without a Tag are ignored. The Tag text becomes _SortBy before searching.
			if (sender is Button && (sender as Button).Tag != null)
			{
				Button btn = sender as Button;

				_SortBy = btn.Tag.ToString();

				ProjectSearch();
			}
		}

		private void CloseBtn_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Builds a tab-separated report of the given purchases, one header line then one numbered
		/// line per purchase, and puts it on the clipboard as text.
		/// </summary>
		internal static void PurchaseDataReport(List<PurchasesExt> purchases)
		{
			List<string> headerList = new List<string>() { "ID", "PDUserName", "PurchaseID", "ProjectName", "Date", "CompanyName", "CompanyAbbrev", "ContactName", "ContactPhone", "ContactFax", "ContactCell", "ContactEmail", "SalesResponsibleFirstName", "SalesResponsibleLastName", "CCEmailName", "CCEmailAddress", "ProjectNumber", "OrderHold", "ShipPref", "ProjectStandard", "ProjectType", "CustomerType", "ProjectContract", "ProjectPONum", "ProjectEstShipDate", "HoldToDate", "AdjShipDate", "StatusStart", "StatusFinish", "AcceptTimestamp", "DesignReviewStart", "DesignReviewFinish", "OrderReviewStart", "OrderReviewFinish", "ReleaseDateTime", "OnDockDateTime", "ShipDateTime", "ProjectNotes", "LockTotal", "DesignTabsTotal", "DesignTabsDPTotal", "PartsTotal", "PartsDPTotal", "FreightEstimate", "FreightFinal", "PurchaseTotal", "PurchaseDPTotal", "KCDFilename", "HasCustom", "HasThirdParty", "HasPromoCodes", "PromoBoxSelection", "InternalNotes", "GeneralNotes", "ShippingCompany", "TrackingNumber", "Status" };
			string reportData = string.Format("{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}\t{8}\t{9}\t{10}\t{11}\t{12}\t{13}\t{14}\t{15}\t{16}\t{17}\t{18}\t{19}\t{20}\t{21}\t{22}\t{23}\t{24}\t{25}\t{26}\t{27}\t{28}\t{29}\t{30}\t{31}\n", "#", "Date", "PDUserName", "ContactName", "SalesPerson", "CompanyAbbrev", "PurchaseID", "SO#", "ProjectType", "ProjectName", "ProjectNumber", "ProjectEstShipDate", "HoldToDate", "AdjShipDate", "ShipDate", "DesignTabsTotal", "DesignTabsDPTotal", "PartsTotal", "PartsDPTotal", "FreightEstimate", "FreightFinal", "InstallCity", "InstallState", "InstallZip", "PurchaseTotal", "PurchaseDPTotal", "KCDFilename", "HasCustom", "HasThirdParty", "HasPromoCodes", "PromoBoxSelection", "ShippingCompany", "TrackingNumber", "Status");

			// Install data for every purchase is loaded once, keyed by PurchaseID, and reread
			// after a delay until it is non-null.
			Dictionary<string, PurchasesInstall> purchaseInstallDict = GALMELIN_Operations.GetAllInstallDataForPurchases("PurchasesInstall");
			while (purchaseInstallDict == null)
			{
				Utilities.Utilities.ThreadDelay();
				purchaseInstallDict = GALMELIN_Operations.GetAllInstallDataForPurchases("PurchasesInstall");
			}

			int count = 0;
			foreach (PurchasesExt purchase in purchases)
			{
				count++;

				/// format the Sales Rep. name.
				string SalesPerson = string.Format("---");
				// Both names give "First Last", a single name gives just that name, and no names
				// leave "---".
				if (purchase.SalesResponsibleFirstName != string.Empty && purchase.SalesResponsibleLastName != string.Empty)
					SalesPerson = string.Format("{0} {1}", purchase.SalesResponsibleFirstName, purchase.SalesResponsibleLastName);
				else if (purchase.SalesResponsibleFirstName != string.Empty && purchase.SalesResponsibleLastName == string.Empty)
					SalesPerson = string.Format("{0}", purchase.SalesResponsibleFirstName);
				else if (purchase.SalesResponsibleFirstName == string.Empty && purchase.SalesResponsibleLastName != string.Empty)
					SalesPerson = string.Format("{0}", purchase.SalesResponsibleLastName);

				/// format installation data.
				string installCity = string.Empty;
				string installState = string.Empty;
				string installZip = string.Empty;
				// Purchases without install data get empty city, state and zip columns.
				if (purchaseInstallDict.ContainsKey(purchase.PurchaseID))
				{
					PurchasesInstall install = purchaseInstallDict[purchase.PurchaseID];
					installCity = (install.InstallCity != string.Empty) ? install.InstallCity : string.Empty;
					installState = (install.InstallState != string.Empty) ? install.InstallState : string.Empty;
					installZip = (install.InstallZip != string.Empty) ? install.InstallZip : string.Empty;
				}

				/// format timestamps date only
				string ProjectEstShipDate = purchase.ProjectEstShipDate.Split(' ')[0].Trim();
				// Each timestamp keeps only the text before its first space, so a date followed by
				// a time keeps just the date.
				string HoldToDate = purchase.HoldToDate.Split(' ')[0].Trim();
				string AdjShipDate = purchase.AdjShipDate.Split(' ')[0].Trim();
				// 1/1/1900 is treated as no date and blanked.
				if (AdjShipDate == "1/1/1900") AdjShipDate = string.Empty;
				string ShipDateTime = purchase.ShipDateTime.Split(' ')[0].Trim();
				// The ship date is shown only when Status is exactly "Shipped".
				if (ShipDateTime == "1/1/1900" || purchase.Status != "Shipped") ShipDateTime = string.Empty;

				// Flags print as X when true and empty otherwise. The row counter starts at 1.
				reportData += string.Format("{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}\t{8}\t{9}\t{10}\t{11}\t{12}\t{13}\t{14}\t{15}\t{16}\t{17}\t{18}\t{19}\t{20}\t{21}\t{22}\t{23}\t{24}\t{25}\t{26}\t{27}\t{28}\t{29}\t{30}\t{31}\t{32}\t{33}\n",
				count,
				purchase.Date,
				purchase.PDUserName,
				purchase.ContactName,
				SalesPerson,
				purchase.CompanyAbbrev,
				purchase.PurchaseID,
				purchase.SONumber,
				purchase.ProjectType,
				purchase.ProjectName,
				purchase.ProjectNumber,
				ProjectEstShipDate,
				HoldToDate,
				AdjShipDate,
				ShipDateTime,
				purchase.DesignTabsTotal,
				purchase.DesignTabsDPTotal,
				purchase.PartsTotal,
				purchase.PartsDPTotal,
				purchase.FreightEstimate,
				purchase.FreightFinal,
				installCity,
				installState,
				installZip,
				purchase.PurchaseTotal,
				purchase.PurchaseDPTotal,
				purchase.KCDFilename,
				purchase.HasCustom == true ? "X" : string.Empty,
				purchase.HasThirdParty == true ? "X" : string.Empty,
				purchase.HasPromoCodes == true ? "X" : string.Empty,
				purchase.PromoBoxSelection,
				purchase.ShippingCompany,
				purchase.TrackingNumber,
				purchase.Status);
			}
			// The report replaces the clipboard's text and is announced by speech.
			Clipboard.SetData(DataFormats.Text, reportData);
			Speech.Say("Data Exported to clipboard", 2);
		}

		private void ExportBtn_Click(object sender, RoutedEventArgs e)
		{
			// An empty ReportName means no report was chosen. Names other than the two cases below
			// are ignored.
			RepExportMenuWindow menu = new RepExportMenuWindow(_MainWindow);
			menu.ShowDialog();

			if (menu.ReportName != string.Empty)
			{
				switch (menu.ReportName)
				{
					case "PurchasesDataReport":
						// The export uses _ReportLinetems, the lines last loaded from the
						// database.
						PurchaseDataReport(_ReportLinetems);
						break;
					case "PlayDesignerUserReport":
						PlayDesignerUsersReport();
						break;
				}
			}
		}

		private void PlayDesignerUsersReport()
		{
			string exportData = string.Format(
			"{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}\t{8}\t{9}\t{10}\t{11}\t{12}\n",
			"#", "User Name", "Hardware ID", "Email", "Contact ID", "CPU ID", "CPU Name", "CPU Cores", "HDD Serial", "HDD Name", "PD Version", "PM Version", "Last Used PD");

			string companyName = string.Empty;
			// Users are listed only for the company of the purchase manager's current distributor,
			// matched on Company_Name.
			companyName = _PurchaseManagerWindow.Distributor.Company_Name;

			List<PlayDesignerUserExt> users = PurchaseManager.Utilities.GALMELIN_Quavivan.GetPlayDesignerUserExtDictionary("PlayDesignerUsers", companyName, "Company_Name");
			int count = 0;
			foreach (PlayDesignerUserExt user in users)
			{
				count++;
				// Each user gives one numbered tab-separated row in the header's 13-column order.
				exportData += string.Format(
					"{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}\t{8}\t{9}\t{10}\t{11}\t{12}\n",
					count, user.User_Name, user.HardwareID, user.Email, user.Contact_ID, user.CPU_ID, user.CPU_Name, user.CPU_Cores, user.HDD_Serial, user.HDD_Name, user.Version, user.PMVersion, user.ActivityTimeStamp);
			}
			Clipboard.SetData(DataFormats.Text, exportData);
			Speech.Say("Data Exported to clipboard", 2);
		}

		private void RefreshPurchasesBtn_Click(object sender, RoutedEventArgs e)
		{
			// Refresh reloads the vault entries, the attachment lists and the report lines, then
			// searches from page 1.
			ClearInformationStack();

			// _PurchaseVault is the dictionary GetPurchaseKCDRevision reads, so a refresh changes
			// which revision later loads fetch.
			_PurchaseVault = GALMELIN_Operations.GetPurchaseVaultEntries(PDU.Instance.VaultTableName);
			while (_PurchaseVault == null)
			{
				Utilities.Utilities.ThreadDelay();

				/// get vault entry if service is running
				_PurchaseVault = GALMELIN_Operations.GetPurchaseVaultEntries(PDU.Instance.VaultTableName);
			}

			/// priming the attach dictionary coming from the Utilities.cs method too
			Dictionary<string, Dictionary<string, FileAttachmentInfoExt>> _AttachmentDictionary = PurchaseManager.Utilities.GALMELIN_Operations.GetAllPurchasesFileAttachments("PurchasesAttachedFiles");
			while (_AttachmentDictionary == null)
			{
				Utilities.Utilities.ThreadDelay();
				_AttachmentDictionary = PurchaseManager.Utilities.GALMELIN_Operations.GetAllPurchasesFileAttachments("PurchasesAttachedFiles");
			}

			UpdateReportLinesFromDatabase();

			/// even though we updated the report lines above, the call here makes it easier to handle null results w/error message.
			if (_ReportLinetems == null)
			{
				ErrorMessage = "GetPurchaseByCompanyName Error. Unable to connect to the Quavivan database server.";
				return;
			}

			/// reset to first page
			_PageNumber = 1;
			ProjectSearch();
		}

		private void UpdateReportLinesFromDatabase()
		{
			string companyName = string.Empty;
			bool Filter = true;

			// Users outside the QUAVIVAN class are always limited to their own distributor and
			// cannot see the company filter. QUAVIVAN users see every company unless the dropdown
			// is past its first item.
			if (this._MainWindow.UserInformation.UserClass.ToUpper() != "QUAVIVAN")
			{
				companyName = _PurchaseManagerWindow.Distributor.Company_Name;
				CompanyStack.Visibility = Visibility.Hidden;
				CompanyBtn.Visibility = Visibility.Collapsed;
			}
			else
			{
				CompanyStack.Visibility = Visibility.Visible;

				/// if there other than the default value in the distributor dropdown, get productquote results filtered by that company only.
				if (CompanyNameCb.SelectedIndex != 0)
				{
					companyName = (CompanyNameCb.Items[CompanyNameCb.SelectedIndex] as ComboBoxItem).Content.ToString();
				}
			}

			// Lines are read from _SourceTable, which TableCb_SelectionChanged sets, sorted by
			// "Date" and limited to companyName when it is not empty. The read repeats after a
			// delay until it is non-null.
			_ReportLinetems = GALMELIN_Operations.GetPurchaseByCompanyName(_SourceTable, "Date", companyName, showTestPurchases, "", "", "", "", "", "", "", "", new DateTime(), new DateTime(), "", false, Filter);
			while (_ReportLinetems == null)
			{
				Utilities.Utilities.ThreadDelay();
				_ReportLinetems = GALMELIN_Operations.GetPurchaseByCompanyName(_SourceTable, "Date", companyName, showTestPurchases, "", "", "", "", "", "", "", "", new DateTime(), new DateTime(), "", false, Filter);
			}
		}
		#endregion
	}
}
