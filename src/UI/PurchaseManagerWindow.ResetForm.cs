/*
 * Clears and rebuilds the purchase form, and handles several of its buttons and checkboxes.
 * ResetForm puts every flag, dictionary, input, total and panel back to its starting state,
 * including the shared dictionaries on _MainWindow, and leaves Submit disabled. AddPartBtn_Click
 * makes sure there is a project number, reloads parts data by polling until it arrives, shows
 * AddPartWindow, rejects duplicates, then adds line items and recomputes the summary and freight.
 * The maintenance-kit checkbox handlers and the export check all read the same
 * _MainWindow.PurchasesPartsDictionary and PurchasesDesignTabDictionary that ResetForm empties.
 */
using Renci.SshNet;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceProcess;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Linq;
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;

namespace PurchaseManager.UI
{
	/// <summary>
	/// Interaction logic for PurchaseManagerWindow.xaml
	/// </summary>
	public partial class PurchaseManagerWindow : Window
	{
		/// <summary>
		/// Runs every reset step inside one try block, so an exception in any step skips all later
		/// steps and is only written to the console.
		/// </summary>
		public void ResetForm()
		{
			try
			{
				// Submission and parts-only flags go back to false so the next purchase starts
				// from a fresh state.
				_PQOnlyPurchase = false;
				_Submitting = false;
                KCDFileName = string.Empty;
				ClearAttachments();
                ClearCCList();

                CarbonCopyCb.IsChecked = false;

                // Local item, third-party and points caches are emptied before the controls, since
                // the summary and totals are built from them.
                _ENGItemsDictionary.Clear();
				_ThirdPartyItemsDictionary.Clear();
				_LoadedThirdPartyItemsDictionary.Clear();
				PointsDictionary.Clear();

				InstallerSelectionStack.Visibility = Visibility.Hidden;
				CustomerInformationTab.Visibility = Visibility.Collapsed;

				// Any new text box on the form must be added to this list, or it will keep its old
				// text and colours across resets.
				List<TextBox> textboxlist = new List<TextBox>()
				{
					ProjectNameTb, ProjectNumberTb, PONumTb, GeneralNotesTb, SalesResponsibleFirstNameTb, SalesResponsibleLastNameTb,
					CustomerOrganizationTb, CustomerNameTb, CustomerAddressLine1Tb, CustomerAddressLine2Tb, CustomerCityTb, CustomerZipTb,
					CustomerCountryTb, CustomerPhoneTb, CustomerFaxTb, CustomerEmailTb, DeliveryLocationNameTb, DeliveryAddressLine1Tb,
					DeliveryAddressLine2Tb, DeliveryCityTb, DeliveryZipTb, DeliveryCountryTb, DeliveryContactNameTb, DeliveryPhoneTb,
					DeliveryInstructionsTb, MKDeliveryLocationNameTb, MKDeliveryAddressLine1Tb, MKDeliveryAddressLine2Tb, MKDeliveryCityTb,
					MKDeliveryZipTb, MKDeliveryCountryTb, MKDeliveryContactNameTb, MKDeliveryPhoneTb, InstallLocationNameTb, InstallAddressLine1Tb,
					InstallAddressLine2Tb, InstallCityTb, InstallZipTb, InstallCountryTb, InstallContactNameTb, InstallPhoneTb, InstallerCompanyNameTb,
					InstallerContactNameTb, InstallerAddressLine1Tb, InstallerCityTb, InstallerZipTb, InstallerCountryTb, InstallerPhoneTb, 
					InstallerCellTb, InstallerEmailTb
				};

				List<ComboBox> cbList = new List<ComboBox>()
				{
					ProjectTypeCb, PurchasingContractCb, DeliveryLocationsCb, ShipPrefCb, InstallLocationsCb, CustomerStateCb, DeliveryStateCb,
					MKDeliveryStateCb, InstallerStateCb, InstallersCb
				};

				// Reset TextBoxes
				foreach (TextBox textbox in textboxlist)
				{
					// Black on white is restored as well as the text, so any colouring applied to
					// a field earlier does not carry over.
					textbox.Text = string.Empty;
					textbox.Foreground = Brushes.Black;
					textbox.Background = Brushes.White;
				}

				// Reset ComboBoxes
				foreach (ComboBox cb in cbList)
				{
					// An index of -1 leaves the combo with no selection; PurchasingContractCb is
					// in this list but is set back to index 0 just below, so that line must stay
					// after this loop.
					cb.SelectedIndex = -1;
					cb.Foreground = Brushes.Black;
					cb.Background = Brushes.White;
				}

				// Reset Purchasing Contract to Estimate Only
				PurchasingContractCb.SelectedIndex = 0;
				// Forces a layout pass so the combo shows its new selection at once.
				PurchasingContractCb.UpdateLayout();

				// Reset Adjusted Ship Date
				AdjShipDateTb.Text = string.Empty;
				// The ship date can be edited only when the purchase mode combo is not at index 0.
				if (cbPurchaseMode.SelectedIndex == 0)
					AdjShipDateTb.IsReadOnly = true;
				else
					AdjShipDateTb.IsReadOnly = false;

				// Reset Promotion Code Entry
				PromoBoxSwitch.IsChecked = false;
				PromotionDropdownCb.SelectedIndex = -1;

				ShippingPrefStack.Visibility = Visibility.Collapsed;
				ConfirmMultiShipBorder.Visibility = Visibility.Collapsed;
				ShipPrefCb.SelectedIndex = 0;
				ShipPrefCb.Effect = null;

				// Reset Purchase Date to today's date
				DateTime dt = GALMELIN_Operations.GetSQLServerTime();
				// Builds month/day/year with no zero padding, e.g. 5 March 2024 gives "3/5/2024".
				string dtString = string.Format("{0}/{1}/{2}", dt.Month, dt.Day, dt.Year);

				OrderHoldCb.SelectedIndex = 0;
				// Only a new purchase (no _ReviewPurchase) gets today's server date; a reviewed
				// purchase leaves the date blank.
				PurchaseDateTb.Text = _ReviewPurchase == null ? dtString : string.Empty;

				_PromoCodeApplied = string.Empty;
				_AppliedPromoCodes.Clear();

				TotalLeadTimeTb.Text = string.Empty;
				EstShipDateTb.Text = string.Empty;
				ReqHoldFromDateCalendarTb.Text = string.Empty;
				ReqHoldToDateCalendarTb.Text = string.Empty;
				CalendarControlStack.Visibility = Visibility.Collapsed;

				FQNumberTb.Text = string.Empty;
				FQStack.Visibility = Visibility.Collapsed;

				PurchasingContractCb.Foreground = Brushes.Black;
				PurchasingContractCb.Background = Brushes.White;

				TogglePromoCodeLockdown(false);

				// Freight values live on the shared PurchaseData object, so they must be zeroed
				// here or the next purchase would inherit them.
				_MainWindow.PurchaseData.FreightFinal = 0;
				_MainWindow.PurchaseData.FreightEstimate = 0;
				_MainWindow.PurchaseData.FQNumber = string.Empty;

				#region Clear Structure (Design Tab Data)

				// Remove children objects
				PurchaseDataStack.Children.Clear();

				// AXSalesOrderExport_Click and AddPartBtn_Click count these dictionaries, so after
				// this they see an empty purchase.
				_MainWindow.PurchasesDesignTabDictionary.Clear();
				_MainWindow.PurchasesDesignTabDictionaryTemp.Clear();

				#endregion

				#region Clear Hardware

				_MainWindow.PurchasesPartsDictionary.Clear();

				#endregion

				PurchaseSummaryStack.Children.Clear();

				// Totals are reset through the same currency formatter that fills them, so zero
				// shows in the same format as computed values.
				DesignTabsTotalTb.Text = StringUtilities.ConvertToCurrencyText(0);
				DesignTabsCostTotalTb.Text = StringUtilities.ConvertToCurrencyText(0);
				PartsTotalTb.Text = StringUtilities.ConvertToCurrencyText(0);
				PartsCostTotalTb.Text = StringUtilities.ConvertToCurrencyText(0);
				RetailPriceTotalTb.Text = StringUtilities.ConvertToCurrencyText(0);
				CostPriceTotalTb.Text = StringUtilities.ConvertToCurrencyText(0);
				CostPriceFreightTotalTb.Text = StringUtilities.ConvertToCurrencyText(0);

				FreightTotalTb.Text = string.Empty;
				FreightCalcBtn.ToolTip = null;

				DesignTabsCountTb.Text = "0";
				PartsCountTb.Text = "0";
				TotalPointsTb.Text = "0";
				PointsAvailableTb.Text = "0";
				SpentPointsTb.Text = "0";
				SavingsTb.Text = "$0.00";
				CostPriceFreightPointsTotalTb.Text = "$0.00";

				CAB_CustomerOrgNameTb.Text = string.Empty;
				CAB_AddressLine1Tb.Text = string.Empty;
				CAB_AddressLine2Tb.Text = string.Empty;
				CAB_CityTb.Text = string.Empty;
				CAB_StateCb.SelectedIndex = -1;
				CAB_ZipTb.Text = string.Empty;
				CAB_CountryTb.Text = string.Empty;
				CAB_CustomerNameTb.Text = string.Empty;
				CAB_CustomerPhoneTb.Text = string.Empty;
				CAB_CustomerEmailTb.Text = string.Empty;

				PurchaseTabControl.SelectedIndex = 0;
				// Unchecking raises MaintenanceKitShipsWithStructureCb_Unchecked if the box was
				// checked; by then the parts dictionary is already empty, so that handler only
				// rebuilds an empty summary and hides the kit panels.
				MaintenanceKitShipsWithStructureCb.IsChecked = false;
				MKSameAsShipToChkb.IsChecked = false;

				PartsOrderStack.Children.Clear();
				_QuotedPartsDictionary.Clear();
				_PQ_Dictionary.Clear();
				_FQ_DesignTab_Dictionary.Clear();
				_FQ_Parts_Dictionary.Clear();

				BOPartsOrderStack.Children.Clear();

				ClearAttachments();

				PartsOrderHeaderStack.Visibility = Visibility.Collapsed;
				PurchaseSummaryMainStack.Visibility = Visibility.Collapsed;

                ConfirmMultiShipChkbox.IsChecked = false;
                ConfirmMultiShipBorder.Visibility = Visibility.Collapsed;

                _PromoCodeApplied = string.Empty;
                _AppliedPromoCodes.Clear();

                TogglePromoCodeLockdown(false);

				// Buttons
				SubmitBtn.Content = string.Format("Submit Purchase");
				// Submit is dimmed and disabled after every reset; it stays that way until other
				// code enables it again.
				SubmitBtn.Opacity = 0.5;
				SubmitBtn.IsEnabled = false;
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
		}

		private void ResetFormCommand_Click(object sender, RoutedEventArgs e)
		{
			string messageBoxText = string.Format("Are you sure you want to clear all information in the purchase?");
			// The form is reset only on Yes; No just returns and nothing is changed.
			MessageBoxResult result = MessageBox.Show(messageBoxText, "Reset", MessageBoxButton.YesNo, MessageBoxImage.Question);

			if (result == MessageBoxResult.Yes)
			{
				ResetForm();

				string statusMessage = "The purchase has been reset.";
				// Shows a green status confirmation in StatusTb, with 2000 passed as the timer
				// value.
				DelayTimer_Write(StatusTb, statusMessage, Brushes.White, Brushes.Green, 2000);
			}
			else
				return;
		}

		private void AXSalesOrderExport_Click(object sender, RoutedEventArgs e)
		{
			// The check is whether the purchase holds at least one design tab or at least one
			// part.
			if ((_MainWindow.PurchasesDesignTabDictionary.Count > 0) || (_MainWindow.PurchasesPartsDictionary.Count > 0))
			{
			}
			else
				MessageBox.Show(string.Format("Cannot export Sales Order XML because there are no items to export."));
		}
		
		private void RunSQLScript_Click(object sender, RoutedEventArgs e)
		{
			SQLToolsWindow win = new SQLToolsWindow();
			// Opens the SQL tools window modally, so this window waits until it closes.
			win.ShowDialog();
		}

		private void SameAsDeliveryAddressCb_Checked(object sender, RoutedEventArgs e)
		{
			// Copies the delivery fields once, at the moment of checking; later edits to the
			// delivery fields are not mirrored to the install fields.
			InstallLocationNameTb.Text = DeliveryLocationNameTb.Text;
			InstallAddressLine1Tb.Text = DeliveryAddressLine1Tb.Text;
			InstallAddressLine2Tb.Text = DeliveryAddressLine2Tb.Text;
			InstallCityTb.Text = DeliveryCityTb.Text;
			// The state is copied by index, which is only correct while both state combos list the
			// same items in the same order.
			InstallStateCb.SelectedIndex = DeliveryStateCb.SelectedIndex;
			InstallZipTb.Text = DeliveryZipTb.Text;
			InstallCountryTb.Text = DeliveryCountryTb.Text;
			InstallContactNameTb.Text = DeliveryContactNameTb.Text;
			InstallPhoneTb.Text = DeliveryPhoneTb.Text;
		}

		private void SameAsDeliveryAddressCb_Unchecked(object sender, RoutedEventArgs e)
		{

		}

		private void MaintenanceKitShipsWithStructureCb_Checked(object sender, RoutedEventArgs e)
		{
			// Rebuilds the purchase summary before showing the kit label and kit delivery panel.
			CreatePurchaseSummary(true);
			CreatePurchaseSummary(true);

			MKCheckedLabel.Visibility = Visibility.Visible;
			MKDeliveryStack.Visibility = Visibility.Visible;
		}

		private void MaintenanceKitShipsWithStructureCb_Unchecked(object sender, RoutedEventArgs e)
		{
			// Matching parts are collected first and removed in a second loop, because removing
			// from a Dictionary while enumerating it throws InvalidOperationException.
			List<PartsTableExt> removeList = new List<PartsTableExt>();

			foreach (KeyValuePair<string, PartsTableExt> kvp in _MainWindow.PurchasesPartsDictionary)
			{
				PartsTableExt part = kvp.Value;
				// Only parts whose PartNumber is exactly "MaintKitShip" are taken out; every other
				// part stays.
				if (part.PartNumber == "MaintKitShip")
					removeList.Add(part);
			}

			foreach (PartsTableExt part in removeList)
			{
				// Removes by the ItemID string, the same key AddPartBtn_Click uses when it adds a
				// part.
				_MainWindow.PurchasesPartsDictionary.Remove(part.ItemID.ToString());
			}

			CreatePurchaseSummary(true);

			MKCheckedLabel.Visibility = Visibility.Hidden;
			MKDeliveryStack.Visibility = Visibility.Hidden;
		}

		private void EditListTypeBtn_Click(object sender, RoutedEventArgs e)
		{			
			try
			{
				Button btn = sender as Button;
				string tag = string.Empty;

				// The button's Tag names the list type handed to the editor; a null or empty Tag,
				// or a sender that is not a Button, opens nothing.
				if (btn != null && btn.Tag != null && btn.Tag.ToString() != string.Empty)
				{
					tag = btn.Tag.ToString();
					UI.Editors.EditListTypeWindow win = new UI.Editors.EditListTypeWindow(this, _MainWindow, tag);
					win.ShowDialog();
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
		}

		/// <summary>
		/// Writes each candidate into the text box it is given, then compares it with every project
		/// number already stored, and loops until it finds one that is not in use.
		/// </summary>
		private void GenerateUniqueProjectNumber(TextBox ProjectNumberTb)
		{
			bool isUnused = false;
			while (!isUnused)
			{
				// Generate new project number
				double randomNum = Utilities.Utilities.GetRandomNumber(10000, 99999);
				DateTime dt = GALMELIN_Operations.GetSQLServerTime();
				// Number is abbreviation + two-digit year + random value, e.g. "ABC", 2024 and
				// 53817 give "ABC2453817".
				ProjectNumberTb.Text = string.Format("{0}{1}{2}", _Distributor.Company_Name_Abbrev, dt.Year.ToString().Substring(2, 2), randomNum);

				// Check DB to see if it is unique
				PurchaseUniqueKeys purchaseUniqueKeys = GALMELIN_Operations.GetPurchaseUniqueKeys(PDU.Instance.TableDictionary["Purchases"]);
				// A null result is treated as "not ready yet": the call is repeated after a delay
				// with no limit, and this method does not return until keys come back.
				while (purchaseUniqueKeys == null)
				{
					Utilities.Utilities.ThreadDelay();
					purchaseUniqueKeys = GALMELIN_Operations.GetPurchaseUniqueKeys(PDU.Instance.TableDictionary["Purchases"]);
				}

				isUnused = !purchaseUniqueKeys.ExistingProjectNumbers.Contains(ProjectNumberTb.Text);
			}
		}

		private void AddPartBtn_Click(object sender, RoutedEventArgs e)
		{
			// With no internet connection the click does nothing and shows no message.
			if (Utilities.Utilities.IsInternetAvailable)
			{
				try
				{
					// A project number is generated only when the field is empty, so a typed or
					// loaded number is kept.
					if (ProjectNumberTb.Text == string.Empty)
					{
						GenerateUniqueProjectNumber(ProjectNumberTb);
					}

					// After adding a part the user has the option to change the purchasing contract dropdown so until we properly reset
					// the freight we have to reset it here
					_MainWindow.PurchaseData.FreightFinal = 0;
					_MainWindow.PurchaseData.FQNumber = string.Empty;

					// Quote items are loaded once and handed to AddPartWindow, which builds its
					// own part and returns it through win.Part.
					Dictionary<string, List<ComponentData>> quoteItemsDictionary =
						GALMELIN_Quavivan.GetQuoteItemsFromDatabase(_MainWindow, PDU.Instance.QuoteItemsTableName, "All", false, false);

					// Like the project-key lookup, both parts loads poll with a delay until the
					// call returns something other than null.
					_MainWindow.PartsDictionary = GALMELIN_Quavivan.GetPartsFromDatabase(false, PDU.Instance.PartsTableName);
					while (_MainWindow.PartsDictionary == null)
					{
						Utilities.Utilities.ThreadDelay();
						_MainWindow.PartsDictionary = GALMELIN_Quavivan.GetPartsFromDatabase(false, PDU.Instance.PartsTableName);
					}

					// This line has to be after the _MainWindow.PartsDictionary is setup
					_MainWindow.DisabledPartsDictionary = GALMELIN_Quavivan.GetDisabledPartsFromDatabase(PDU.Instance.PartsTableName);
					while (_MainWindow.DisabledPartsDictionary == null)
					{
						Utilities.Utilities.ThreadDelay();
						_MainWindow.DisabledPartsDictionary = GALMELIN_Quavivan.GetDisabledPartsFromDatabase(PDU.Instance.PartsTableName);
					}

					// Show the dialog first. The AddPart dialog and all controls on it know nothing about the purchase so it should set it's own data
					// and return it to us
					AddPartWindow win = new AddPartWindow(_MainWindow, quoteItemsDictionary, false);
					win.ShowDialog();

					// If no part was returned from the AddPartWindow Control then the user cancelled out so we're done
					if (win.Part != null && win.Part.PartNumber != string.Empty)
					{
						// Starts as true and is turned off by either of the two checks below.
						bool addPart = true;
						// Check to see if the part exists as Hardware in the purchase already
						foreach (PartsTableExt part in _MainWindow.PurchasesPartsDictionary.Values)
						{
							// A part counts as already present only if its number matches and its
							// MaxQty is non-zero, so a matching part with MaxQty 0 does not block
							// a second copy.
							if (part.MaxQty != 0 && part.PartNumber == win.Part.PartNumber)
							{
								addPart = false;
								break;					// From FOR loop
							}
						}

						// Check to see if the user is trying to add a Playground Adventures sign and subscription
						if (win.Part.PartNumber == "A2-1313-SUB" && _MainWindow.PurchasesDesignTabDictionary.Count > 0)
						{
							foreach (DesignTabInformation dt in _MainWindow.PurchasesDesignTabDictionary.Values)
							{
								XElement structProps = dt.DesignTabXElement.Element("StructureProperties");
								// A design tab blocks the subscription sign when its PlayGrndAdv
								// attribute exists and is not "0"; a missing attribute or "0"
								// means none is allocated.
								if (structProps.Attribute("PlayGrndAdv") != null && structProps.Attribute("PlayGrndAdv").Value != "0")
								{
									addPart = false;
									MessageBox.Show("Cannot add another Playground Adventures Sign w/ Subscription\nbecause a sign and subscription are already allocated in this Project.", "Add Part Cancelled");
									break;
								}
							}
						}

						if (addPart)
						{
							// The parts header and instructions are shown only when the first part
							// is added; later parts find them already visible.
							if (PartsOrderHeaderStack.Visibility != Visibility.Visible)
							{
								PartsOrderHeaderStack.Visibility = Visibility.Visible;
								PartsInstructionsTb.Visibility = Visibility.Visible;
							}


							// The parent line is created first, then one sub-line for each sub
							// item, each linked to the parent through its ItemID.
							CreatePartsLineItem(win.Part, false);

							bool useSubAssembly = true;
							if (useSubAssembly)
							{
								foreach (PurchasesPartsDetailExt detail in win.Part.SubItemsExt)
								{
									CreateSubPartsLineItem(1, detail, win.Part.ItemID, true);
								}
							}

							PartsOrderScroller.ScrollToBottom();

							// The part enters the dictionary after its line items are drawn, keyed
							// by its ItemID string.
							_MainWindow.PurchasesPartsDictionary.Add(win.Part.ItemID.ToString(), win.Part);

							// We need to redo the summary
							CreatePurchaseSummary(true);

							// After a part has been added the parts count is above zero, so this
							// enables the PDF confirm option.
							if (_MainWindow.PurchasesPartsDictionary.Count > 0 || _MainWindow.PurchasesDesignTabDictionary.Count > 0)
								SubmitConfirmToPDF.IsEnabled = true;
							else if (_MainWindow.PurchasesPartsDictionary.Count == 0 && _MainWindow.PurchasesDesignTabDictionary.Count == 0)
								SubmitConfirmToPDF.IsEnabled = false;

							// Freight is worked out from the retail total shown on screen, so this
							// must come after CreatePurchaseSummary has refreshed that field.
							double retailTotal = StringUtilities.GetDoubleFromCurrency(RetailPriceTotalTb.Text);
							FreightCalculation(retailTotal, FreightCalcBtn, FreightTotalTb);
						}
					}
				}
				catch (Exception ex)
				{
					Console.WriteLine(ex.Message);
				}
			}
		}
	}
}
