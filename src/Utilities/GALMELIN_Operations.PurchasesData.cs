/*
 * Loads one purchase and its parts from SQL Server tables and copies the purchase into the
 * controls of a purchase window. GetPurchasesData picks either the live tables or their ".Saved"
 * counterparts. When no purchase object is passed in, it fetches the header, line details,
 * attachments, customer, delivery, install and installer records, stores them on the main window's
 * PurchaseData and writes each value into the window's fields. GetPurchasesParts and
 * GetPurchasesPartsExt read the part rows for one purchase, then attach sub-part lists from the
 * matching parts-detail table. Several fetches are retried after a delay until they return
 * non-null, so a call can block for as long as those fetches keep failing.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using System.Windows;
using System.Windows.Media;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Windows.Controls;
using Renci.SshNet.Security;
using PdfSharp.Pdf;

using PurchaseManager;

using PurchaseManager.UI;
using PurchaseManager.DataStructures;
using System.Runtime.CompilerServices;

namespace PurchaseManager.Utilities
{
    public partial class GALMELIN_Operations
    {
		#region GetPurchases Functions

		/// <summary>
		/// Fills ppw from a purchase and returns true once the window is populated. It returns
		/// false when an exception is thrown or the customer record is missing. When PurchaseData
		/// is null the data is loaded by PurchaseID; otherwise the passed object is shown as it is
		/// and nothing is re-read. Controls are written directly, so this has to run on the thread
		/// that owns ppw.
		/// </summary>
		internal static bool GetPurchasesData(PurchaseManagerWindow ppw, MainWindow mw, PurchasesExt PurchaseData, bool saved, string PurchaseID, bool getpromocodes)
		{
			// Each table name gets the ".Saved" suffix when saved is true, so "Purchases" becomes
			// "Purchases.Saved" and one code path serves both table sets.
			string purchasesdb = "Purchases" + (saved ? ".Saved": string.Empty);
			string purchasespartsdb = "PurchasesDetail" + (saved ? ".Saved" : string.Empty);
			string purchasesattachfilesdb = "PurchasesAttachedFiles" + (saved ? ".Saved" : string.Empty);
			string purchasescustomerdb = "PurchasesCustomer" + (saved ? ".Saved" : string.Empty);
			string purchasesdeliverydb = "PurchasesDelivery" + (saved ? ".Saved" : string.Empty);
			string purchasesinstalldb = "PurchasesInstall" + (saved ? ".Saved" : string.Empty);
			string purchasesinstallerdb = "PurchasesInstaller" + (saved ? ".Saved" : string.Empty);

			try
			{
				if (PurchaseData == null)
				{
					// The header fetch is repeated after each ThreadDelay until it yields
					// non-null; there is no retry limit.
					mw.PurchaseData = GetPurchases(purchasesdb, PurchaseID, false);
					while (mw.PurchaseData == null)
					{
						Utilities.ThreadDelay();
						mw.PurchaseData = GetPurchases(purchasesdb, PurchaseID, false);
					}
				}
				else
					mw.PurchaseData = PurchaseData;

				if (mw.PurchaseData != null)
				{
					ppw.DistCompanyNameTb.Text = mw.PurchaseData.CompanyName;
					ppw.DistCompanyAbbrevTb.Text = mw.PurchaseData.CompanyAbbrev;
					ppw.DistContactNameTb.Text = mw.PurchaseData.ContactName;
					ppw.ContactPhoneTb.Text = mw.PurchaseData.ContactPhone;
					ppw.DistCompanyFaxTb.Text = mw.PurchaseData.ContactFax;
					ppw.ContactCellTb.Text = mw.PurchaseData.ContactCell;
					// An empty stored e-mail keeps whatever the textbox already holds instead of
					// clearing it.
					ppw.ContactEmailTb.Text = mw.PurchaseData.ContactEmail != string.Empty ? mw.PurchaseData.ContactEmail : ppw.ContactEmailTb.Text;

					// For a saved purchase the shown date is the current date from the SQL server
					// clock, not the stored date; it is written month/day/year with no leading
					// zeros.
					DateTime now = GetSQLServerTime();
					string serverDate = $"{now.Month}/{now.Day}/{now.Year}";
					ppw.PurchaseDateTb.Text = !saved ? mw.PurchaseData.Date : serverDate;

					ppw.ProjectNameTb.Text = mw.PurchaseData.ProjectName.ToUpper();
					ppw.ProjectNumberTb.Text = mw.PurchaseData.ProjectNumber;
					ppw.OrderHoldCb.SelectedIndex = mw.PurchaseData.OrderHold;
					ppw.ShipPrefCb.SelectedIndex = mw.PurchaseData.ShipPref;
					// The carbon-copy box is ticked when the record has either a CC list or a
					// single CC address.
					if (mw.PurchaseData.CCList.Count > 0 || mw.PurchaseData.CCEmailAddress != string.Empty)
					{
						ppw.CarbonCopyCb.IsChecked = true;					
						if (mw.PurchaseData.CCEmailAddress != string.Empty)
						{
							(string,string) pair = (mw.PurchaseData.CCEmailName, mw.PurchaseData.CCEmailAddress);
							// The single name/address pair is put at the front of CCList only if
							// no entry matches both name and address exactly. A pair with the same
							// address but a different name is still added.
							bool isDupe = false;
							foreach ((string,string) item in mw.PurchaseData.CCList)
							{
								if (item.Item1 == pair.Item1 && item.Item2 == pair.Item2)
								{
									isDupe = true;
									break;
								}
							}
							if (!isDupe)
							{
								mw.PurchaseData.CCList.Insert(0, pair);
							}
						}
						
						// The list is passed after the merge, so a newly added pair sits at index
						// 0.
						ppw.PopulateCCEmail(mw.PurchaseData.CCList, ppw.CCEmailCb1, true);
					}
					ppw.ProjectTypeCb.SelectedIndex = GetListTypeSelectedIndexFromValue(mw.UserInformation, mw.ProjectTypes, mw.PurchaseData.ProjectType);
					// An empty contract is replaced by "None" on the data object itself before the
					// index lookup, so mw.PurchaseData keeps the changed value.
					if (mw.PurchaseData.ProjectContract == string.Empty) mw.PurchaseData.ProjectContract = "None";
					ppw.PurchasingContractCb.SelectedIndex = GetListTypeSelectedIndexFromValue(mw.UserInformation, mw.ContractTypes, mw.PurchaseData.ProjectContract);
					ppw.PONumTb.Text = mw.PurchaseData.ProjectPONum;
					// Sales names come from the shared ProjectProperties instance rather than from
					// the purchase, and empty values leave those textboxes as they were.
					if (ProjectProperties.Instance.SalesResponsibleFirstName != String.Empty)
						ppw.SalesResponsibleFirstNameTb.Text = ProjectProperties.Instance.SalesResponsibleFirstName;
					if (ProjectProperties.Instance.SalesResponsibleLastName != String.Empty)
						ppw.SalesResponsibleLastNameTb.Text = ProjectProperties.Instance.SalesResponsibleLastName;
					ppw.EstShipDateTb.Text = mw.PurchaseData.ProjectEstShipDate;
					// The adjusted ship date is shown only when both the goodwill warranty and the
					// adjusted date are non-empty. A failed TryParse leaves parsedDate at
					// DateTime.MinValue, which the next check uses to skip the field.
					if (mw.PurchaseData.GoodwillWarranty != string.Empty && mw.PurchaseData.AdjShipDate != string.Empty)
					{
						DateTime parsedDate;
						DateTime.TryParse(mw.PurchaseData.AdjShipDate, out parsedDate);
						if (parsedDate != DateTime.MinValue)
							ppw.AdjShipDateTb.Text = parsedDate.ToShortDateString();
					}
					ppw.ReqHoldToDateCalendarTb.Text = mw.PurchaseData.HoldToDate;
					ppw.ReqHoldFromDateCalendarTb.Text = mw.PurchaseData.ProjectEstShipDate;
					// A non-empty hold-to date forces the hold combo to index 1 and shows the
					// calendar panel, overriding the OrderHold index set above.
					if (ppw.ReqHoldToDateCalendarTb.Text != string.Empty)
					{
						ppw.OrderHoldCb.SelectedIndex = 1;
						ppw.CalendarControlStack.Visibility = Visibility.Visible;
						ppw.ReqHoldToDateCalendarTb.Text = mw.PurchaseData.HoldToDate;
						ppw.ReqHoldFromDateCalendarTb.Text = mw.PurchaseData.ProjectEstShipDate;
					}
					ppw.GeneralNotesTb.Text = mw.PurchaseData.ProjectNotes;
					ppw.KCDFileName = mw.PurchaseData.KCDFilename;

					// The branch tests the argument, not mw.PurchaseData, so related records are
					// read from the database only for a purchase loaded by this call.
					if (PurchaseData == null)
					{
						// Details are fetched with the same unlimited retry as the header.
						// Attachments are fetched once, with no retry.
						mw.PurchaseData.Detail = GetPurchasesDetails(purchasespartsdb, PurchaseID, true, true, false, getpromocodes);
						while (mw.PurchaseData.Detail == null)
						{
							Utilities.ThreadDelay();
							mw.PurchaseData.Detail = GetPurchasesDetails(purchasespartsdb, PurchaseID, true, true, false, getpromocodes);
						}
						mw.PurchaseData.FileAttachments = GetPurchasesFileAttachments(purchasesattachfilesdb, PurchaseID);
						CustomerInformation CustomerData = GetCustomerDataByPurchaseID(purchasescustomerdb, PurchaseID);
						// A missing customer ends the call with false, unlike the other related
						// records, which are retried. The header and details already stored on mw
						// stay in place.
						if (CustomerData == null) return false;
						mw.PurchaseData.CustomerInformation = CustomerData;
						ppw.CustomerOrganizationTb.Text = CustomerData.Organization;
						ppw.CustomerNameTb.Text = CustomerData.CustomerName;
						ppw.CustomerAddressLine1Tb.Text = CustomerData.Address1;
						ppw.CustomerAddressLine2Tb.Text = CustomerData.Address2;
						ppw.CustomerCityTb.Text = CustomerData.City;
						// The state is trimmed and mapped through StateAbbrevToInt. An unknown or
						// blank abbreviation gives -1, which leaves the combo box with no
						// selection. A null State throws on Trim and ends in the catch with false.
						ppw.CustomerStateCb.SelectedIndex = Utilities.StateAbbrevToInt.ContainsKey(CustomerData.State.Trim()) ? Utilities.StateAbbrevToInt[CustomerData.State.Trim()] : -1;
						ppw.CustomerZipTb.Text = CustomerData.Zip;
						ppw.CustomerCountryTb.Text = CustomerData.Country;
						ppw.CustomerPhoneTb.Text = CustomerData.Phone;
						ppw.CustomerFaxTb.Text = CustomerData.Fax;
						ppw.CustomerEmailTb.Text = CustomerData.Email;
						PurchasesDeliveryExt deliveryData = GetDeliveryDataByPurchaseID(purchasesdeliverydb, PurchaseID);
						while (deliveryData == null)
						{
							Utilities.ThreadDelay();
							deliveryData = GetDeliveryDataByPurchaseID(purchasesdeliverydb, PurchaseID);
						}
						mw.PurchaseData.DeliveryData = deliveryData;
						// Delivery values are trimmed before display; a null field throws and
						// makes the method return false.
						ppw.DeliveryLocationNameTb.Text = deliveryData.DeliveryName.Trim();
						ppw.DeliveryAddressLine1Tb.Text = deliveryData.DeliveryAddress1.Trim();
						ppw.DeliveryAddressLine2Tb.Text = deliveryData.DeliveryAddress2.Trim();
						ppw.DeliveryCityTb.Text = deliveryData.DeliveryCity.Trim();
						ppw.DeliveryStateCb.SelectedIndex = Utilities.StateAbbrevToInt.ContainsKey(deliveryData.DeliveryState.Trim()) ? Utilities.StateAbbrevToInt[deliveryData.DeliveryState.Trim()] : -1;
						ppw.DeliveryZipTb.Text = deliveryData.DeliveryZip.Trim();
						ppw.DeliveryCountryTb.Text = deliveryData.DeliveryCountry.Trim();
						ppw.DeliveryContactNameTb.Text = deliveryData.DeliveryContactName.Trim();
						ppw.DeliveryPhoneTb.Text = deliveryData.DeliveryContactPhone.Trim();
						ppw.DeliveryInstructionsTb.Text = deliveryData.DeliveryNotes.Trim();
						// The MK fields come from the same delivery record and fill a second set
						// of delivery controls.
						ppw.MKDeliveryLocationNameTb.Text = deliveryData.MKDeliveryName.Trim();
						ppw.MKDeliveryAddressLine1Tb.Text = deliveryData.MKDeliveryAddress1.Trim();
						ppw.MKDeliveryAddressLine2Tb.Text = deliveryData.MKDeliveryAddress2.Trim();
						ppw.MKDeliveryCityTb.Text = deliveryData.MKDeliveryCity.Trim();
						ppw.MKDeliveryStateCb.SelectedIndex = Utilities.StateAbbrevToInt.ContainsKey(deliveryData.MKDeliveryState.Trim()) ? Utilities.StateAbbrevToInt[deliveryData.MKDeliveryState.Trim()] : -1;
						ppw.MKDeliveryZipTb.Text = deliveryData.MKDeliveryZip.Trim();
						ppw.MKDeliveryCountryTb.Text = deliveryData.MKDeliveryCountry.Trim();
						ppw.MKDeliveryContactNameTb.Text = deliveryData.MKDeliveryContactName.Trim();
						ppw.MKDeliveryPhoneTb.Text = deliveryData.MKDeliveryContactPhone.Trim();
						// Install and installer records are retried without limit, like the
						// delivery record.
						var installData = GetInstallDataByPurchaseID(purchasesinstalldb, PurchaseID);
						while (installData == null)
						{
							Utilities.ThreadDelay();
							installData = GetInstallDataByPurchaseID(purchasesinstalldb, PurchaseID);
						}
						mw.PurchaseData.InstallData = installData;
						ppw.InstallLocationNameTb.Text = installData.InstallName.Trim();
						ppw.InstallAddressLine1Tb.Text = installData.InstallAddress1.Trim();
						ppw.InstallAddressLine2Tb.Text = installData.InstallAddress2.Trim();
						ppw.InstallCityTb.Text = installData.InstallCity.Trim();
						ppw.InstallStateCb.SelectedIndex = Utilities.StateAbbrevToInt.ContainsKey(installData.InstallState.Trim()) ? Utilities.StateAbbrevToInt[installData.InstallState.Trim()] : -1;
						ppw.InstallZipTb.Text = installData.InstallZip.Trim();
						ppw.InstallCountryTb.Text = installData.InstallCountry.Trim();
						ppw.InstallContactNameTb.Text = installData.InstallContactName.Trim();
						ppw.InstallPhoneTb.Text = installData.InstallContactPhone.Trim();
						PurchaseInstaller installerData = GetInstallerByPurchaseID(purchasesinstallerdb, PurchaseID);
						while (installerData == null)
						{
							Utilities.ThreadDelay();
							installerData = GetInstallerByPurchaseID(purchasesinstallerdb, PurchaseID);
						}
						mw.PurchaseData.InstallerData = installerData;
						ppw.InstallerCompanyNameTb.Text = installerData.InstallerCompanyName.Trim();
						ppw.InstallerAddressLine1Tb.Text = installerData.InstallerAddress1.Trim();
						ppw.InstallerAddressLine2Tb.Text = installerData.InstallerAddress2.Trim();
						ppw.InstallerCityTb.Text = installerData.InstallerCity.Trim();
						ppw.InstallerStateCb.SelectedIndex = Utilities.StateAbbrevToInt.ContainsKey(installerData.InstallerState.Trim()) ? Utilities.StateAbbrevToInt[installerData.InstallerState.Trim()] : -1;
						ppw.InstallerZipTb.Text = installerData.InstallerZip.Trim();
						ppw.InstallerCountryTb.Text = installerData.InstallerCountry.Trim();
						ppw.InstallerContactNameTb.Text = installerData.InstallerContactName.Trim();
						ppw.InstallerPhoneTb.Text = installerData.InstallerContactPhone.Trim();
						ppw.InstallerCellTb.Text = installerData.InstallerContactPhone.Trim();
						ppw.InstallerFaxTb.Text = installerData.InstallerContactPhone.Trim();
						ppw.InstallerEmailTb.Text = installerData.InstallerContactEmail.Trim();
						// Freight shows the final amount when it is non-zero and the estimate
						// otherwise, so a final amount of exactly 0 falls back to the estimate.
						if (mw.PurchaseData.FreightFinal != 0)
							ppw.FreightTotalTb.Text = StringHelper.Numbers.ConvertToCurrencyText(mw.PurchaseData.FreightFinal);
						else
							ppw.FreightTotalTb.Text = StringHelper.Numbers.ConvertToCurrencyText(mw.PurchaseData.FreightEstimate);
					}
					else
					{
						// For a caller-supplied purchase, the nested customer, delivery, install
						// and installer objects are read from it directly. A null one ends in the
						// catch with false. Details, attachments and the freight box are not
						// touched on this path.
						CustomerInformation CustomerData = PurchaseData.CustomerInformation;
						ppw.CustomerOrganizationTb.Text = CustomerData.Organization;
						ppw.CustomerNameTb.Text = CustomerData.CustomerName;
						ppw.CustomerAddressLine1Tb.Text = CustomerData.Address1;
						ppw.CustomerAddressLine2Tb.Text = CustomerData.Address2;
						ppw.CustomerCityTb.Text = CustomerData.City;
						ppw.CustomerStateCb.SelectedIndex = Utilities.StateAbbrevToInt.ContainsKey(CustomerData.State.Trim()) ? Utilities.StateAbbrevToInt[CustomerData.State.Trim()] : -1;
						ppw.CustomerZipTb.Text = CustomerData.Zip;
						ppw.CustomerCountryTb.Text = CustomerData.Country;
						ppw.CustomerPhoneTb.Text = CustomerData.Phone;
						ppw.CustomerFaxTb.Text = CustomerData.Fax;
						ppw.CustomerEmailTb.Text = CustomerData.Email;
						PurchasesDeliveryExt deliveryData = PurchaseData.DeliveryData;
						ppw.DeliveryLocationNameTb.Text = deliveryData.DeliveryName.Trim();
						ppw.DeliveryAddressLine1Tb.Text = deliveryData.DeliveryAddress1.Trim();
						ppw.DeliveryAddressLine2Tb.Text = deliveryData.DeliveryAddress2.Trim();
						ppw.DeliveryCityTb.Text = deliveryData.DeliveryCity.Trim();
						ppw.DeliveryStateCb.SelectedIndex = Utilities.StateAbbrevToInt.ContainsKey(deliveryData.DeliveryState.Trim()) ? Utilities.StateAbbrevToInt[deliveryData.DeliveryState.Trim()] : -1;
						ppw.DeliveryZipTb.Text = deliveryData.DeliveryZip.Trim();
						ppw.DeliveryCountryTb.Text = deliveryData.DeliveryCountry.Trim();
						ppw.DeliveryContactNameTb.Text = deliveryData.DeliveryContactName.Trim();
						ppw.DeliveryPhoneTb.Text = deliveryData.DeliveryContactPhone.Trim();
						ppw.DeliveryInstructionsTb.Text = deliveryData.DeliveryNotes.Trim();
						ppw.MKDeliveryLocationNameTb.Text = deliveryData.MKDeliveryName.Trim();
						ppw.MKDeliveryAddressLine1Tb.Text = deliveryData.MKDeliveryAddress1.Trim();
						ppw.MKDeliveryAddressLine2Tb.Text = deliveryData.MKDeliveryAddress2.Trim();
						ppw.MKDeliveryCityTb.Text = deliveryData.MKDeliveryCity.Trim();
						ppw.MKDeliveryStateCb.SelectedIndex = Utilities.StateAbbrevToInt.ContainsKey(deliveryData.MKDeliveryState.Trim()) ? Utilities.StateAbbrevToInt[deliveryData.MKDeliveryState.Trim()] : -1;
						ppw.MKDeliveryZipTb.Text = deliveryData.MKDeliveryZip.Trim();
						ppw.MKDeliveryCountryTb.Text = deliveryData.MKDeliveryCountry.Trim();
						ppw.MKDeliveryContactNameTb.Text = deliveryData.MKDeliveryContactName.Trim();
						ppw.MKDeliveryPhoneTb.Text = deliveryData.MKDeliveryContactPhone.Trim();
						SQLTables.PurchasesInstall installData = PurchaseData.InstallData;
						ppw.InstallLocationNameTb.Text = installData.InstallName.Trim();
						ppw.InstallAddressLine1Tb.Text = installData.InstallAddress1.Trim();
						ppw.InstallAddressLine2Tb.Text = installData.InstallAddress2.Trim();
						ppw.InstallCityTb.Text = installData.InstallCity.Trim();
						ppw.InstallStateCb.SelectedIndex = Utilities.StateAbbrevToInt.ContainsKey(installData.InstallState.Trim()) ? Utilities.StateAbbrevToInt[installData.InstallState.Trim()] : -1;
						ppw.InstallZipTb.Text = installData.InstallZip.Trim();
						ppw.InstallCountryTb.Text = installData.InstallCountry.Trim();
						ppw.InstallContactNameTb.Text = installData.InstallContactName.Trim();
						ppw.InstallPhoneTb.Text = installData.InstallContactPhone.Trim();
						PurchaseInstaller installerData = PurchaseData.InstallerData;
						ppw.InstallerCompanyNameTb.Text = installerData.InstallerCompanyName.Trim();
						ppw.InstallerAddressLine1Tb.Text = installerData.InstallerAddress1.Trim();
						ppw.InstallerAddressLine2Tb.Text = installerData.InstallerAddress2.Trim();
						ppw.InstallerCityTb.Text = installerData.InstallerCity.Trim();
						ppw.InstallerStateCb.SelectedIndex = Utilities.StateAbbrevToInt.ContainsKey(installerData.InstallerState.Trim()) ? Utilities.StateAbbrevToInt[installerData.InstallerState.Trim()] : -1;
						ppw.InstallerZipTb.Text = installerData.InstallerZip.Trim();
						ppw.InstallerCountryTb.Text = installerData.InstallerCountry.Trim();
						ppw.InstallerContactNameTb.Text = installerData.InstallerContactName.Trim();
						ppw.InstallerPhoneTb.Text = installerData.InstallerContactPhone.Trim();
						ppw.InstallerCellTb.Text = installerData.InstallerContactPhone.Trim();
						ppw.InstallerFaxTb.Text = installerData.InstallerContactPhone.Trim();
						ppw.InstallerEmailTb.Text = installerData.InstallerContactEmail.Trim();
					}
					return true;
				}
			}
			catch
			{
				// Every exception lands here, including a null field during trimming; only a
				// console line is written and the caller gets false.
				Console.WriteLine(string.Format("Error in function GetPurchasesData"));
				return false;
			}
			return false;
		}

		/// <summary>
		/// Reads all rows of tablename for PurchaseID into PurchasesPartsExt objects, then attaches
		/// their sub-part lists. It returns null when the read throws and an empty list when no
		/// rows match, so the two cases can be told apart.
		/// </summary>
		internal static List<PurchasesPartsExt> GetPurchasesParts(string tablename, string PurchaseID)
		{
			List<PurchasesPartsExt> partsData = new List<PurchasesPartsExt>();
			try
			{
				// The new connection replaces the class-wide sqlConnection field. The using block
				// below disposes it, but the field still refers to it for the state log after the
				// try.
				sqlConnection = new SqlConnection(_SQL_Connection_String);
				if (OpenSQLConnection(sqlConnection))
				{
					using (sqlConnection)
					{
						// The database and table names are placed into the SQL text; PurchaseID is
						// sent as a parameter, and a null ID becomes an empty string.
						string cmdstr = $"SELECT * FROM [{_DBDC}].[dbo].[{tablename}] WHERE PurchaseID = @PurchaseID";
						using (SqlCommand command = new SqlCommand(cmdstr, sqlConnection))
						{
							command.Parameters.AddWithValue("@PurchaseID", PurchaseID ?? string.Empty);
							using (SqlDataReader reader = command.ExecuteReader())
							{
								if (reader != null)
								{
									while (reader.Read())
									{
										var spv = new PurchasesPartsExt();
										spv.PurchaseID = reader["PurchaseID"].ToString().Trim();
										spv.PartID = reader["PartID"].ToString().Trim();
										// A new GUID is made on every load, so the same row gets a
										// different PartGUID each time it is read.
										spv.PartGUID = Guid.NewGuid().ToString();
										spv.PartNumber = reader["PartNumber"].ToString().Trim();
										spv.PromoCode = reader["PromoCode"].ToString().Trim();
										spv.Description = reader["Description"].ToString().Trim();
										spv.Material = reader["Material"].ToString().Trim();
										spv.Color = reader["Color"].ToString().Trim();
										spv.Qty = reader["Qty"].ToString().Trim();
										spv.MSRP = reader["MSRP"].ToString().Trim();
										spv.DistributorCost = reader["DistributorCost"].ToString().Trim();
										spv.TotalCost = reader["TotalCost"].ToString().Trim();
										spv.Discount = reader["Discount"].ToString().Trim();
										// Each flag is true only when the column text is exactly
										// "1"; any other text gives false.
										spv.Custom = reader["Custom"].ToString().Trim() == "1";
										spv.ThirdParty = reader["ThirdParty"].ToString().Trim() == "1";
										spv.Backordered = reader["Backordered"].ToString().Trim() == "1";
										// The yen sign is removed from the three cost strings, so
										// "¥12.50" is stored as "12.50". An empty discount is
										// stored as "0".
										if (spv.MSRP.Contains("¥")) spv.MSRP = spv.MSRP.Replace("¥", "");
										if (spv.DistributorCost.Contains("¥")) spv.DistributorCost = spv.DistributorCost.Replace("¥", "");
										if (spv.TotalCost.Contains("¥")) spv.TotalCost = spv.TotalCost.Replace("¥", "");
										if (spv.Discount == string.Empty) spv.Discount = "0";
										spv.Manufacturer = reader["Manufacturer"].ToString().Trim();
										// The longer manufacturer spelling is normalized to the
										// short one, so both spellings end up equal.
										if (spv.Manufacturer == "Playcraft Systems") spv.Manufacturer = "Playcraft";
										// A database NULL arrives as DBNull.Value rather than
										// null, so this block runs for every row.
										if (reader["Surcharge"] != null)
										{
											string SurchargeStr = reader["Surcharge"].ToString().Trim();
											double Surcharge;
											// TryParse sets Surcharge to 0 when the text is empty
											// or not a number, so a blank or NULL surcharge is
											// stored as 0.
											double.TryParse(SurchargeStr, out Surcharge);
											spv.Surcharge = reader["Surcharge"] == null ? -1 : Surcharge;
										}
										partsData.Add(spv);
									}
								}
							}
						}
					}
				}
			}
			catch
			{
				Console.WriteLine(string.Format("Error in function GetPurchasesParts"));
				return null;
			}

			// After the using block the field holds a disposed connection, so this normally logs
			// the closed state.
			if (sqlConnection.State == ConnectionState.Closed)
				Console.WriteLine(string.Format("GetPurchasesParts > Connection Closed"));
			else if (sqlConnection.State == ConnectionState.Open) 
				Console.WriteLine(string.Format("GetPurchasesParts > Connection Open"));

			//Now get all sub parts for each main part
			if (partsData.Count > 0)
			{
				// The sub-part table follows the set chosen by the caller. A tablename containing
				// ".Saved" maps to "PurchasesPartsDetail.Saved"; any other name maps to
				// "PurchasesPartsDetail".
				string subpartdb = tablename.Contains(".Saved") ? "PurchasesPartsDetail.Saved" : "PurchasesPartsDetail";
				Dictionary<string, List<PurchasesPartsDetailExt>> DetailsDict = GetPurchasesPartsDetailsByPartID(subpartdb, PurchaseID, partsData);
				// Both sub-part lookups receive the full part list and are retried after
				// ThreadDelay until non-null, with no limit.
				while (DetailsDict == null) 
				{
					Utilities.ThreadDelay();
					DetailsDict = GetPurchasesPartsDetailsByPartID(subpartdb, PurchaseID, partsData);
				}
				Dictionary<string, List<PurchasesPartsDetailExt>> ExtDatasDict = GetPurchasesPartsExtDetails(subpartdb, PurchaseID, partsData);
				while (ExtDatasDict == null)
				{
					Utilities.ThreadDelay();
					ExtDatasDict = GetPurchasesPartsExtDetails(subpartdb, PurchaseID, partsData);
				}

				// A part with a PartID takes its sub-parts from DetailsDict by PartID. A part
				// without one falls back to ExtDatasDict by PartNumber. A part whose key is in
				// neither map keeps the SubPartsExt it had on construction.
				foreach (var part in partsData)
				{
					if (part.PartID != null && part.PartID != string.Empty)
					{
						if (DetailsDict.ContainsKey(part.PartID))
							part.SubPartsExt = DetailsDict[part.PartID];
					}
					else
					{
						if (ExtDatasDict.ContainsKey(part.PartNumber))
						{
							part.SubPartsExt = ExtDatasDict[part.PartNumber];
						}
					}
				}
			}

			return partsData;
		}

		/// <summary>
		/// Does the same read as GetPurchasesParts, except that no PartGUID is generated and the
		/// connection state is logged inside the try. Its console lines use the GetPurchasesParts
		/// name, so the log does not tell the two methods apart. It returns null on failure and an
		/// empty list when no rows match.
		/// </summary>
		internal static List<PurchasesPartsExt> GetPurchasesPartsExt(string tablename, string PurchaseID)
		{
			List<PurchasesPartsExt> partsExtData = new List<PurchasesPartsExt>();
			try
			{
				// As in GetPurchasesParts, the shared sqlConnection field is replaced and then
				// disposed by the using block.
				sqlConnection = new SqlConnection(_SQL_Connection_String);
				if (OpenSQLConnection(sqlConnection))
				{
					using (sqlConnection)
					{
						string cmdstr = $"SELECT * FROM [{_DBDC}].[dbo].[{tablename}] WHERE PurchaseID = @PurchaseID";
						using (SqlCommand command = new SqlCommand(cmdstr, sqlConnection))
						{
							// Only PurchaseID is parameterized; a null ID is sent as an empty
							// string.
							command.Parameters.AddWithValue("@PurchaseID", PurchaseID ?? string.Empty);
							using (SqlDataReader reader = command.ExecuteReader())
							{
								if (reader != null)
								{
									while (reader.Read())
									{
										var spx = new PurchasesPartsExt();
										spx.PurchaseID = reader["PurchaseID"].ToString().Trim();
										spx.PartID = reader["PartID"].ToString().Trim();
										spx.PartNumber = reader["PartNumber"].ToString().Trim();
										spx.PromoCode = reader["PromoCode"].ToString().Trim();
										spx.Description = reader["Description"].ToString().Trim();
										spx.Manufacturer = reader["Manufacturer"].ToString().Trim();
										if (spx.Manufacturer == "Playcraft Systems") spx.Manufacturer = "Playcraft";
										spx.Material = reader["Material"].ToString().Trim();
										spx.Color = reader["Color"].ToString().Trim();
										spx.Qty = reader["Qty"].ToString().Trim();
										spx.MSRP = reader["MSRP"].ToString().Trim();
										// Each cost has the yen sign removed right after it is
										// read, and an empty discount becomes "0".
										if (spx.MSRP.Contains("¥")) spx.MSRP = spx.MSRP.Replace("¥", "");
										spx.DistributorCost = reader["DistributorCost"].ToString().Trim();
										if (spx.DistributorCost.Contains("¥")) spx.DistributorCost = spx.DistributorCost.Replace("¥", "");
										spx.TotalCost = reader["TotalCost"].ToString().Trim();
										if (spx.TotalCost.Contains("¥")) spx.TotalCost = spx.TotalCost.Replace("¥", "");
										spx.Discount = reader["Discount"].ToString().Trim();
										if (spx.Discount == string.Empty) spx.Discount = "0";
										spx.Custom = reader["Custom"].ToString().Trim() == "1";
										spx.ThirdParty = reader["ThirdParty"].ToString().Trim() == "1";
										spx.Backordered = reader["Backordered"].ToString().Trim() == "1";
										// The reader gives DBNull.Value for a NULL column, so this
										// test passes and TryParse leaves Surcharge at 0.
										if (reader["Surcharge"] != null)
										{
											string SurchargeStr = reader["Surcharge"].ToString().Trim();
											double Surcharge;
											double.TryParse(SurchargeStr, out Surcharge);
											spx.Surcharge = reader["Surcharge"] == null ? -1 : Surcharge;
										}
										partsExtData.Add(spx);
									}
								}
							}
						}
					}
				}

				// This runs only when the read did not throw; a failure skips it and returns null
				// from the catch.
				if (sqlConnection.State == ConnectionState.Closed)
					Console.WriteLine(string.Format("GetPurchasesParts > Connection Closed"));
				else if (sqlConnection.State == ConnectionState.Open) 
					Console.WriteLine(string.Format("GetPurchasesParts > Connection Open"));
			}
			catch
			{
				Console.WriteLine(string.Format("Error in function GetPurchasesParts"));
				return null;
			}

			if (partsExtData.Count > 0)
			{
				// The ".Saved" marker in tablename selects the saved or live parts-detail table,
				// as in GetPurchasesParts.
				string subpartdb = tablename.Contains(".Saved") ? "PurchasesPartsDetail.Saved" : "PurchasesPartsDetail";
				// Both dictionaries are retried without limit until non-null, so a persistent
				// lookup failure blocks this call.
				Dictionary<string, List<PurchasesPartsDetailExt>> DetailsDict = GetPurchasesPartsDetailsByPartID(subpartdb, PurchaseID, partsExtData);
				while (DetailsDict == null)
				{
					Utilities.ThreadDelay();
					DetailsDict = GetPurchasesPartsDetailsByPartID(subpartdb, PurchaseID, partsExtData);
				}
				Dictionary<string, List<PurchasesPartsDetailExt>> ExtDatasDict = GetPurchasesPartsExtDetails(subpartdb, PurchaseID, partsExtData);
				while (ExtDatasDict == null)
				{
					Utilities.ThreadDelay();
					ExtDatasDict = GetPurchasesPartsExtDetails(subpartdb, PurchaseID, partsExtData);
				}

				// PartID is the key when present; otherwise PartNumber is used against the second
				// dictionary, and an unmatched part keeps its initial SubPartsExt.
				foreach (PurchasesPartsExt ppx in partsExtData)
				{
					if (ppx.PartID != null && ppx.PartID != String.Empty)
					{
						if (DetailsDict.ContainsKey(ppx.PartID))
							ppx.SubPartsExt = DetailsDict[ppx.PartID];
					}
					else
					{
						if (ExtDatasDict.ContainsKey(ppx.PartNumber))
						{
							ppx.SubPartsExt = ExtDatasDict[ppx.PartNumber];
						}
					}
				}
				
			}

			// Parts are returned in the order the reader produced them, with sub-parts already
			// attached.
			return partsExtData;
		}

		#endregion
	}
}
