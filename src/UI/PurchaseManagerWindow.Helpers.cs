using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using PurchaseManager.DataStructures;
using PurchaseManager.UI.Forms;
using PurchaseManager.UI.Helpers;
using PurchaseManager.Utilities;

namespace PurchaseManager.UI
{
    /// <summary>
    /// Interaction logic for PurchaseManagerWindow.xaml: freight, the purchase data the submit,
    /// save and back-order paths write, attachments, promo codes and the parts-row handlers.
    /// </summary>
    public partial class PurchaseManagerWindow : Window
    {
        #region Freight

        /// <summary>
        /// The freight estimate for a retail total: the freight tables of the distributor and the
        /// delivery state (the distributor's own state when none is chosen), less the design tab
        /// items with freight overrides. Returns 0 when the freight has to be quoted by hand.
        /// </summary>
        private double FreightCalculationFunction(double retailTotal)
        {
            string abbrev = _Distributor.Company_Name_Abbrev ?? string.Empty;
            string acct = _Distributor.AccountNum ?? string.Empty;
            string state = DeliveryStateCb.SelectedIndex != -1 ? GetStateAbbrev(DeliveryStateCb) : (_Distributor.Company_State ?? string.Empty);

            if (retailTotal <= 0 || state == string.Empty || (abbrev == string.Empty && acct == string.Empty))
                return 0;

            // Items with a freight override: a bare amount replaces the freight of the item (its
            // price leaves the total), "+"/"-" adds or takes off an amount, "M" marks a mound,
            // which is always quoted by hand.
            double subtractAmount = 0;
            double addAmount = 0;
            double moundsTotal = 0;
            foreach (DesignTabInformation dti in _MainWindow.PurchasesDesignTabDictionary.Values)
            {
                foreach (Component2D comp in dti.BOM)
                {
                    if (!_MainWindow.PD_Pricing.ContainsKey(comp.PartNumber)) continue;

                    PlayDesignerPricingExt part = _MainWindow.PD_Pricing[comp.PartNumber];
                    if (part.FreightOverride != "0" && !part.FreightOverride.Contains("M"))
                    {
                        if (part.FreightOverride.Contains("+"))
                        {
                            double.TryParse(part.FreightOverride.Replace("+", ""), out double val);
                            addAmount += val;
                        }
                        else if (part.FreightOverride.Contains("-"))
                        {
                            double.TryParse(part.FreightOverride.Replace("-", ""), out double val);
                            addAmount -= val;
                        }
                        else
                        {
                            double.TryParse(part.FreightOverride, out double val);
                            addAmount += val;
                            subtractAmount += part.Price;
                        }
                    }
                    else if (part.FreightOverride.Contains("M"))
                    {
                        moundsTotal += part.Price;
                        subtractAmount += part.Price;
                    }
                }
            }

            FreightQuote quote = new FreightQuote(_MainWindow, retailTotal, subtractAmount, addAmount, moundsTotal, abbrev, acct, state);

            return quote.Result.Contains("$") ? StringUtilities.GetDoubleFromCurrency(quote.Result) : 0;
        }

        /// <summary>
        /// Calculates the freight estimate for the retail total, keeps it on the purchase and
        /// shows it in the freight box ("Call" when it has to be quoted), with the cost plus
        /// freight total beside it.
        /// </summary>
        private void FreightCalculation(double retailTotal, Button freightButton, TextBox freightTb)
        {
            double freight = FreightCalculationFunction(retailTotal);
            _MainWindow.PurchaseData.FreightEstimate = freight;

            double costTotal = StringUtilities.GetDoubleFromCurrency(CostPriceTotalTb.Text.Trim());
            CostPriceFreightTotalTb.Text = StringUtilities.ConvertToCurrencyText(costTotal + freight);

            // Nothing to ship leaves the box empty; a total without an estimate is "Call".
            if (freightTb != null)
                freightTb.Text = freight > 0 ? StringUtilities.ConvertToCurrencyText(freight) : retailTotal > 0 ? "Call" : string.Empty;

            if (freightButton != null)
            {
                if (freight > 0)
                    freightButton.ToolTip = _MainWindow.UserInformation.UserClass.ToUpper() == "QUAVIVAN"
                        ? string.Format("Shipping estimate based on the retail total: {0} > {1}", StringUtilities.ConvertToCurrencyText(retailTotal), StringUtilities.ConvertToCurrencyText(freight))
                        : FreightBtnText;
                else
                    freightButton.ToolTip = null;
            }
        }

        /// <summary>
        /// Recalculates the freight of the current purchase. A freight quote already applied is
        /// kept unless the user asks to recalculate (no prompt while submitting).
        /// </summary>
        private void FreightCalcFunction()
        {
            double retailTotal = StringUtilities.GetDoubleFromCurrency(RetailPriceTotalTb.Text);

            if (_MainWindow.PurchaseData.FreightFinal == 0 && _MainWindow.PurchaseData.FQNumber == string.Empty)
            {
                FreightCalculation(retailTotal, FreightCalcBtn, FreightTotalTb);
                return;
            }

            MessageBoxResult result = MessageBoxResult.Yes;
            if (!_Submitting)
                result = MessageBox.Show("Re-calculate freight?", "Re-calculate Freight", MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (result == MessageBoxResult.Yes)
            {
                _MainWindow.PurchaseData.FreightEstimate = 0;
                _MainWindow.PurchaseData.FreightFinal = 0;
                _MainWindow.PurchaseData.FQNumber = string.Empty;
                FreightCalculation(retailTotal, FreightCalcBtn, FreightTotalTb);
            }
            else
            {
                FreightTotalTb.Text = StringHelper.Numbers.ConvertToCurrencyText(_MainWindow.PurchaseData.FreightFinal);
                FreightCalcBtn.ToolTip = string.Format("Freight Quote {0} applied", _MainWindow.PurchaseData.FQNumber);
            }
        }

        private void FreightCalcBtn_Click(object sender, RoutedEventArgs e)
        {
            FreightCalcFunction();
        }

        #endregion Freight

        #region Purchase Data

        /// <summary>
        /// Builds the purchase from the form: header, distributor contact, CC list, project,
        /// customer, delivery, install and installer data, totals, freight, promotion and
        /// attachments. With includeLineItems the design tab and part lines are built as well.
        /// </summary>
        private void CreatePurchaseData(string PurchaseID, bool includeLineItems, out PurchasesExt purchase, out List<PurchasesDetailExt> detail, out List<PurchasesPartsExt> parts)
        {
            detail = includeLineItems ? CreatePurchaseDetails() : new List<PurchasesDetailExt>();
            parts = includeLineItems ? CreatePurchasePartDetails() : new List<PurchasesPartsExt>();

            // The purchase date shown, else today by the server's clock (M/d/yyyy).
            string date = PurchaseDateTb.Text.Trim();
            if (date == string.Empty)
            {
                DateTime now = GALMELIN_Operations.GetSQLServerTime();
                date = string.Format("{0}/{1}/{2}", now.Month, now.Day, now.Year);
            }

            purchase = new PurchasesExt
            {
                PurchaseID = PurchaseID,
                PDUserName = _MainWindow.UserInformation.User_Name,
                Date = date,
                CompanyName = DistCompanyNameTb.Text.Trim(),
                CompanyAbbrev = DistCompanyAbbrevTb.Text.Trim(),
                ContactName = DistContactNameTb.Text.Trim(),
                ContactPhone = ContactPhoneTb.Text.Trim(),
                ContactFax = DistCompanyFaxTb.Text.Trim(),
                ContactCell = ContactCellTb.Text.Trim(),
                ContactEmail = ContactEmailTb.Text.Trim(),
                ProjectName = ProjectNameTb.Text.Trim().ToUpper(),
                ProjectNumber = ProjectNumberTb.Text.Trim(),
                OrderHold = OrderHoldCb.SelectedIndex != -1 ? OrderHoldCb.SelectedIndex : 0,
                ShipPref = ShipPrefCb.SelectedIndex != -1 ? ShipPrefCb.SelectedIndex : 0,
                ProjectType = GetComboBoxText(ProjectTypeCb),
                ProjectContract = GetComboBoxText(PurchasingContractCb),
                ProjectPONum = PONumTb.Text.Trim(),
                SalesResponsibleFirstName = SalesResponsibleFirstNameTb.Text.Trim(),
                SalesResponsibleLastName = SalesResponsibleLastNameTb.Text.Trim(),
                ProjectEstShipDate = EstShipDateTb.Text.Trim(),
                HoldToDate = ReqHoldToDateCalendarTb.Text.Trim(),
                AdjShipDate = AdjShipDateTb.Text.Trim(),
                ProjectNotes = GeneralNotesTb.Text.Trim(),
                KCDFilename = KCDFileName,
                IsWarrantyOrder = cbPurchaseMode.SelectedIndex == 1,
                IsGoodwillOrder = cbPurchaseMode.SelectedIndex == 2,
                GoodwillWarranty = cbPurchaseMode.SelectedIndex > 0 ? GetComboBoxText(cbPurchaseMode) : string.Empty,
                DesignTabsTotal = StringUtilities.GetDoubleFromCurrency(DesignTabsTotalTb.Text),
                DesignTabsDPTotal = StringUtilities.GetDoubleFromCurrency(DesignTabsCostTotalTb.Text),
                PartsTotal = StringUtilities.GetDoubleFromCurrency(PartsTotalTb.Text),
                PartsDPTotal = StringUtilities.GetDoubleFromCurrency(PartsCostTotalTb.Text),
                Subtotal = StringUtilities.GetDoubleFromCurrency(RetailPriceTotalTb.Text),
                PurchaseTotal = StringUtilities.GetDoubleFromCurrency(RetailPriceTotalTb.Text),
                PurchaseDPTotal = StringUtilities.GetDoubleFromCurrency(CostPriceTotalTb.Text),
                FreightEstimate = _MainWindow.PurchaseData.FreightEstimate,
                FreightFinal = _MainWindow.PurchaseData.FreightFinal,
                FQNumber = _MainWindow.PurchaseData.FQNumber,
                PromoBoxChecked = PromoBoxSwitch.IsChecked == true,
                PromoBoxSelection = PromoBoxSwitch.IsChecked == true ? GetComboBoxText(PromotionDropdownCb) : string.Empty,
                InternalNotes = _MainWindow.PurchaseData.InternalNotes,
                CustomerNotes = _MainWindow.PurchaseData.CustomerNotes,
                SurchargeAmount = 0,
                Detail = detail,
                Parts = parts
            };

            if (_MainWindow.AddSurcharge && _MainWindow.SurchargeInformation.ContainsKey("SurchargePercentage"))
                purchase.SurchargePercent = _MainWindow.SurchargeInformation["SurchargePercentage"].Value;

            // Lines the order waits for ("---") and the lines that flag the purchase.
            foreach (PurchasesPartsExt part in parts)
            {
                if (part.PartNumber == "---" && part.Manufacturer != "HEADER")
                {
                    purchase.AwaitingParts = true;
                    purchase.AwaitingPartsList.Add(part.Description);
                }
                if (part.ThirdParty) purchase.HasThirdParty = true;
                if (part.PromoCode != string.Empty) purchase.HasPromoCodes = true;
            }
            foreach (PurchasesDetailExt line in detail)
            {
                if (line.PromoCode != string.Empty) purchase.HasPromoCodes = true;
            }
            purchase.HasCustom = _ENGItemsDictionary.Count > 0;
            purchase.HasThirdParty |= _ThirdPartyItemsDictionary.Count > 0 || _LoadedThirdPartyItemsDictionary.Count > 0;

            if (purchase.AwaitingParts || SubmitBtn.Content.ToString().Contains("Pending Parts"))
                purchase.Status = "Pending Parts";
            else if (cbPurchaseMode.SelectedIndex == 0 && purchase.FreightFinal == 0 && purchase.FreightEstimate == 0)
                purchase.Status = "Pending Freight";
            else if (purchase.OrderHold == 1)
                purchase.Status = "On Hold";
            else
                purchase.Status = "Not Started";

            // CC list: every CC row with a contact chosen or an address typed in.
            if (CarbonCopyCb.IsChecked == true)
            {
                foreach (var row in CCEmailStack.Children)
                {
                    if (!(row is StackPanel)) continue;
                    ComboBox cb = (row as StackPanel).Children.OfType<ComboBox>().FirstOrDefault();
                    if (cb == null) continue;

                    if (cb.SelectedItem is ComboBoxItem cbi && cbi.Tag != null && cbi.Tag.ToString() != string.Empty)
                        purchase.CCList.Add((cbi.Content.ToString().Trim(), cbi.Tag.ToString().Trim()));
                    else if (cb.Text.Trim().Contains("@"))
                        purchase.CCList.Add((cb.Text.Trim(), cb.Text.Trim()));
                }
            }

            purchase.CustomerInformation = new CustomerInformation
            {
                PurchaseID = PurchaseID,
                Date = date,
                Organization = CustomerOrganizationTb.Text.Trim(),
                CustomerName = CustomerNameTb.Text.Trim(),
                Address1 = CustomerAddressLine1Tb.Text.Trim(),
                Address2 = CustomerAddressLine2Tb.Text.Trim(),
                City = CustomerCityTb.Text.Trim(),
                State = GetStateAbbrev(CustomerStateCb),
                Zip = CustomerZipTb.Text.Trim(),
                Country = CustomerCountryTb.Text.Trim(),
                Phone = CustomerPhoneTb.Text.Trim(),
                Fax = CustomerFaxTb.Text.Trim(),
                Email = CustomerEmailTb.Text.Trim()
            };

            purchase.DeliveryData = new PurchasesDeliveryExt
            {
                PurchaseID = PurchaseID,
                Date = date,
                DeliveryName = DeliveryLocationNameTb.Text.Trim(),
                DeliveryAddress1 = DeliveryAddressLine1Tb.Text.Trim(),
                DeliveryAddress2 = DeliveryAddressLine2Tb.Text.Trim(),
                DeliveryCity = DeliveryCityTb.Text.Trim(),
                DeliveryState = GetStateAbbrev(DeliveryStateCb),
                DeliveryZip = DeliveryZipTb.Text.Trim(),
                DeliveryCountry = DeliveryCountryTb.Text.Trim(),
                DeliveryContactName = DeliveryContactNameTb.Text.Trim(),
                DeliveryContactPhone = DeliveryPhoneTb.Text.Trim(),
                DeliveryNotes = DeliveryInstructionsTb.Text.Trim(),
                MKDeliveryName = MKDeliveryLocationNameTb.Text.Trim(),
                MKDeliveryAddress1 = MKDeliveryAddressLine1Tb.Text.Trim(),
                MKDeliveryAddress2 = MKDeliveryAddressLine2Tb.Text.Trim(),
                MKDeliveryCity = MKDeliveryCityTb.Text.Trim(),
                MKDeliveryState = GetStateAbbrev(MKDeliveryStateCb),
                MKDeliveryZip = MKDeliveryZipTb.Text.Trim(),
                MKDeliveryCountry = MKDeliveryCountryTb.Text.Trim(),
                MKDeliveryContactName = MKDeliveryContactNameTb.Text.Trim(),
                MKDeliveryContactPhone = MKDeliveryPhoneTb.Text.Trim()
            };

            purchase.InstallData = new SQLTables.PurchasesInstall
            {
                PurchaseID = PurchaseID,
                Date = date,
                InstallName = InstallLocationNameTb.Text.Trim(),
                InstallAddress1 = InstallAddressLine1Tb.Text.Trim(),
                InstallAddress2 = InstallAddressLine2Tb.Text.Trim(),
                InstallCity = InstallCityTb.Text.Trim(),
                InstallState = GetStateAbbrev(InstallStateCb),
                InstallZip = InstallZipTb.Text.Trim(),
                InstallCountry = InstallCountryTb.Text.Trim(),
                InstallContactName = InstallContactNameTb.Text.Trim(),
                InstallContactPhone = InstallPhoneTb.Text.Trim()
            };

            purchase.InstallerData = new PurchaseInstaller
            {
                PurchaseID = PurchaseID,
                Date = date,
                InstallerCompanyName = InstallerCompanyNameTb.Text.Trim(),
                InstallerAddress1 = InstallerAddressLine1Tb.Text.Trim(),
                InstallerAddress2 = InstallerAddressLine2Tb.Text.Trim(),
                InstallerCity = InstallerCityTb.Text.Trim(),
                InstallerState = GetStateAbbrev(InstallerStateCb),
                InstallerZip = InstallerZipTb.Text.Trim(),
                InstallerCountry = InstallerCountryTb.Text.Trim(),
                InstallerContactName = InstallerContactNameTb.Text.Trim(),
                InstallerContactPhone = InstallerPhoneTb.Text.Trim(),
                InstallerContactCell = InstallerCellTb.Text.Trim(),
                InstallerContactFax = InstallerFaxTb.Text.Trim(),
                InstallerContactEmail = InstallerEmailTb.Text.Trim()
            };

            purchase.FileAttachments = BuildAttachedFiles();
        }

        /// <summary>
        /// The text of the selected item of a combo box (the content of a ComboBoxItem), or an
        /// empty string when nothing is selected.
        /// </summary>
        private string GetComboBoxText(ComboBox cb)
        {
            if (cb == null || cb.SelectedIndex == -1) return string.Empty;
            object item = cb.Items[cb.SelectedIndex];
            return (item is ComboBoxItem cbi ? cbi.Content?.ToString() : item?.ToString() ?? string.Empty).Trim();
        }

        /// <summary>
        /// The state or territory a state combo box stands at, as it is stored (the abbreviation
        /// whose index StateAbbrevToInt gives), or an empty string when nothing is selected.
        /// </summary>
        private string GetStateAbbrev(ComboBox cb)
        {
            if (cb.SelectedIndex == -1) return string.Empty;
            return Utilities.Utilities.StateAbbrevToInt.FirstOrDefault(pair => pair.Value == cb.SelectedIndex).Key ?? string.Empty;
        }

        /// <summary>
        /// Checks that the fields a purchase needs are filled in: project, distributor contact and
        /// delivery (and the maintenance-kit delivery while it ships apart), plus the customer,
        /// installer and install address when asked. Missing fields are marked in red and their
        /// tab is shown.
        /// </summary>
        private bool ValidatePurchase(string PurchaseID, string ProjectNumber, string PONumber, bool checkCustomer, bool checkInstaller, bool checkInstallAddress)
        {
            GetValidationItems(out List<TextBox> ProjectInformationTB, out List<TextBox> DistributorInformationTB, out List<TextBox> CustomerInformationTB, out List<TextBox> InstallerInformationTB, out List<TextBox> DeliveryAddressTB, out List<TextBox> MKDeliveryAddressTB, out List<TextBox> InstallationAddressTB, out List<ComboBox> ProjectInformationCB, out List<ComboBox> CustomerInfoCB, out List<ComboBox> InstallerCB, out List<ComboBox> DeliveryAddressCB, out List<ComboBox> InstallAddressCB, out List<ComboBox> MKDeliveryStateCB, out List<List<TextBox>> TextBoxLists, out List<List<ComboBox>> ComboBoxLists);
            ClearValidationMarks(ProjectInformationTB, DistributorInformationTB, CustomerInformationTB, InstallerInformationTB, DeliveryAddressTB, MKDeliveryAddressTB, ProjectInformationCB, CustomerInfoCB, InstallerCB, DeliveryAddressCB, MKDeliveryStateCB, TextBoxLists, ComboBoxLists);

            // Groups to check, each with the tab that holds it.
            var groups = new List<(string Tab, List<TextBox> TextBoxes, List<ComboBox> ComboBoxes)>
            {
                ("Project Information", ProjectInformationTB, ProjectInformationCB),
                ("Project Information", DistributorInformationTB, new List<ComboBox>()),
                ("Delivery", DeliveryAddressTB, DeliveryAddressCB),
                ("Delivery", MKDeliveryAddressTB, MKDeliveryStateCB)
            };
            if (checkCustomer) groups.Add(("Customer", CustomerInformationTB, CustomerInfoCB));
            if (checkInstaller) groups.Add(("Customer", InstallerInformationTB, InstallerCB));
            if (checkInstallAddress) groups.Add(("Installation Address", InstallationAddressTB, InstallAddressCB));

            string firstTab = string.Empty;
            Brush markBrush = GraphicsHelper.Converter.GetBrushFromHexString("#FFFFC0C0");

            foreach (var group in groups)
            {
                bool groupValid = true;
                foreach (TextBox tb in group.TextBoxes)
                {
                    if (tb.Text.Trim() == string.Empty)
                    {
                        tb.Background = markBrush;
                        groupValid = false;
                    }
                }
                foreach (ComboBox cb in group.ComboBoxes)
                {
                    if (cb.SelectedIndex == -1)
                    {
                        cb.Effect = new DropShadowEffect { Color = Colors.Red, ShadowDepth = 0, BlurRadius = 8 };
                        groupValid = false;
                    }
                }
                if (!groupValid && firstTab == string.Empty) firstTab = group.Tab;
            }

            if (ProjectNumber.Trim() == string.Empty || PONumber.Trim() == string.Empty)
            {
                if (firstTab == string.Empty) firstTab = "Project Information";
            }

            // A held order needs the date it is held to.
            if (OrderHoldCb.SelectedIndex == 1 && ReqHoldToDateCalendarTb.Text.Trim() == string.Empty)
            {
                ReqHoldToDateCalendarTb.Background = markBrush;
                ReqHoldToDateCalendarTb.ToolTip = "Enter the date the order is held to";
                if (firstTab == string.Empty) firstTab = "Project Information";
            }

            // A promotion switched on needs one chosen.
            if (PromoBoxSwitch.IsChecked == true && PromotionDropdownCb.SelectedIndex == -1)
            {
                PromotionDropdownCbBorder.BorderBrush = Brushes.Red;
                if (firstTab == string.Empty) firstTab = "Freight and Promotions";
            }

            if (PurchaseID == string.Empty && firstTab == string.Empty) firstTab = "Purchase Summary";

            if (firstTab != string.Empty)
            {
                PurchaseTabControl.SelectedIndex = GetIndexForTabItemByName(firstTab);
                DelayTimer_Write(StatusTb, "Please fill in the fields marked in red.", Brushes.White, Brushes.Red, 2000);
                return false;
            }

            return true;
        }

        #endregion Purchase Data

        #region Attachments

        /// <summary>
        /// Lists one attached file: its name and size, with the file, its record and its bytes
        /// (null while the file cannot be read) in the Tag.
        /// </summary>
        private void CreateAttachmentLineItem(FileAttachmentInfoExt attachment)
        {
            string fullPath = attachment.FullPath != string.Empty ? attachment.FullPath : Path.Combine(attachment.DirectoryName, attachment.Filename);
            FileInfo file = new FileInfo(fullPath);

            byte[] fileContent = null;
            try
            {
                if (file.Exists) fileContent = File.ReadAllBytes(file.FullName);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            ListViewItem lvi = new ListViewItem
            {
                Content = attachment.FileSize != string.Empty ? string.Format("{0} ({1})", attachment.Filename, attachment.FileSize) : attachment.Filename,
                ToolTip = fullPath,
                Tag = new List<object> { file, attachment, fileContent }
            };
            // "Click on the files listed to open them for viewing" (InstTb).
            lvi.PreviewMouseLeftButtonUp += (s, e) =>
            {
                if (File.Exists(fullPath))
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(fullPath) { UseShellExecute = true });
            };

            AttachmentListView.Items.Add(lvi);
        }

        /// <summary>
        /// True when every listed attachment can be uploaded (its bytes are held or its file
        /// exists). Broken links are shown in red; verbose also lists them.
        /// </summary>
        private bool CheckAttachments(bool verbose)
        {
            string broken = string.Empty;

            foreach (var item in AttachmentListView.Items)
            {
                if (!(item is ListViewItem lvi) || !(lvi.Tag is List<object> info) || info.Count != 3) continue;

                FileInfo file = info[0] as FileInfo;
                bool ok = info[2] is byte[] || (file != null && File.Exists(file.FullName));
                lvi.Foreground = ok ? Brushes.Black : Brushes.Red;
                if (!ok) broken += string.Format("{0}\n", file != null ? file.FullName : lvi.Content.ToString());
            }

            if (verbose)
            {
                if (broken == string.Empty)
                    MessageBox.Show("All file attachments are available.", "Check Attachments", MessageBoxButton.OK, MessageBoxImage.Information);
                else
                    MessageBox.Show(string.Format("The following attachments cannot be found:\n\n{0}", broken), "Check Attachments", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }

            return broken == string.Empty;
        }

        /// <summary>
        /// The listed attachments as records for the attached files table, keyed by file name.
        /// </summary>
        private Dictionary<string, FileAttachmentInfoExt> BuildAttachedFiles()
        {
            var files = new Dictionary<string, FileAttachmentInfoExt>();

            foreach (var item in AttachmentListView.Items)
            {
                if (!(item is ListViewItem lvi) || !(lvi.Tag is List<object> info) || info.Count != 3) continue;
                if (!(info[0] is FileInfo file)) continue;

                long size = info[2] is byte[] bytes ? bytes.Length : (file.Exists ? file.Length : 0);
                FileAttachmentInfoExt record = new FileAttachmentInfoExt
                {
                    Filename = file.Name,
                    DirectoryName = file.DirectoryName,
                    FullPath = file.FullName,
                    FileSize = size.ToString(),
                    VisibleTo = info[1] is FileAttachmentInfoExt listed ? listed.VisibleTo : string.Empty
                };

                files[file.Name] = record;
            }

            return files;
        }

        #endregion Attachments

        #region Submittal Confirmation and CC

        /// <summary>
        /// Writes the submittal confirmation PDF of a submitted purchase for its distributor.
        /// </summary>
        private void CreateSubmittalConfirmation(PurchasesExt purchase, bool createToPDF)
        {
            if (createToPDF)
            {
                DistributorCompanyExt distributor = purchase.CompanyAbbrev != string.Empty ? _MainWindow.GetDistributorFromAbbrev(purchase.CompanyAbbrev) : _Distributor;
                PDFFunctions.CreateLegacySubmittalConfirmationPDF(_MainWindow, distributor ?? _Distributor, purchase);
            }
        }

        /// <summary>
        /// Shows a CC list: the first entry in the given combo box, every further one in a CC row
        /// of its own.
        /// </summary>
        public void PopulateCCEmail(List<(string, string)> ccList, ComboBox comboBox, bool disableDelete)
        {
            ClearCCList();

            bool first = true;
            foreach ((string name, string email) in ccList)
            {
                if (first)
                {
                    comboBox.Items.Clear();
                    comboBox.Items.Add(new ComboBoxItem { Content = _ReviewPurchase != null ? email : name, Tag = email });
                    comboBox.SelectedIndex = 0;
                    first = false;
                }
                else
                {
                    DistributorContactExt contact = new DistributorContactExt
                    {
                        Contact_First_Name = name,
                        Contact_Last_Name = string.Empty,
                        Contact_Email = email
                    };
                    AddCC(null, contact, disableDelete);
                }
            }
        }

        #endregion Submittal Confirmation and CC

        #region Promo Codes and Discounts

        /// <summary>
        /// Locks the promotion controls while a promo code is applied, so that a second code or
        /// promotion cannot be added on top of it; unlocks them again once none is applied.
        /// </summary>
        private void TogglePromoCodeLockdown(bool lockdown)
        {
            PromoBoxSwitch.IsEnabled = !lockdown;
            PromotionDropdownCb.IsEnabled = !lockdown;
            PromotionDropdownStack.Opacity = lockdown ? 0.5 : 1;
            PromoBoxStack.Opacity = lockdown ? 0.5 : 1;
            PromoBoxStack.ToolTip = lockdown ? string.Format("Promo Code {0} applied", _PromoCodeApplied) : null;
        }

        /// <summary>
        /// A promo code applies to the whole purchase, so the line's button applies one or offers
        /// to remove the one applied.
        /// </summary>
        private void PromoCodeBtn_Click(object sender, RoutedEventArgs e)
        {
            ApplyPromoCode(string.Empty);
        }

        /// <summary>
        /// Quick-set menu of a discount box: Tag [0] the discount box, [1] the percentage.
        /// </summary>
        private void SetDiscountAmount_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem mi && mi.Tag is List<object> values && values.Count == 2 && values[0] is TextBox discountTb)
                discountTb.Text = string.Format("{0}%", values[1]);
        }

        /// <summary>
        /// An edited line discount: Tag [0] part, [1] description, [2] quantity, [3] price,
        /// [4] extended price, [5] your cost, [6] total, [7] the design tab or part, and for a
        /// component line [8] the component. Your cost and total are recalculated and the
        /// discount is kept as an override for the purchase lines.
        /// </summary>
        private void DiscountTb_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!(sender is TextBox discountTb) || !(discountTb.Tag is List<object> values) || values.Count < 8) return;
            if (!double.TryParse(discountTb.Text.Replace("%", "").Trim(), out double discount)) return;
            if (discount < 0 || discount > 100) return;

            TextBox qtyTb = values[2] as TextBox;
            TextBox priceTb = values[3] as TextBox;
            TextBox yourCostTb = values[5] as TextBox;
            TextBox totalTb = values[6] as TextBox;

            double price = StringUtilities.GetDoubleFromCurrency(priceTb.Text);
            double.TryParse(qtyTb.Text.Trim(), out double qty);
            double yourCost = price * ((100 - discount) / 100);

            yourCostTb.Text = StringUtilities.ConvertToCurrencyText(yourCost);
            totalTb.Text = StringUtilities.ConvertToCurrencyText(yourCost * qty);

            if (values.Count > 8 && values[8] is Component2D comp)
            {
                DiscountGWOverrideDictionary[comp.ID.ToString()] = new BasicCompData { ID = comp.ID.ToString(), PartNumber = comp.PartNumber, Qty = qty, Discount = discount };
            }
            else if (values[7] is DesignTabInformation dti)
            {
                dti.Discount = discount;
                DiscountGWOverrideDictionary[dti.StructureNumber] = dti;
            }
            else if (values[7] is PartsTableExt part)
            {
                part.Discount = discount;
                DiscountGWOverrideDictionary[part.ItemID.ToString()] = part;
            }
        }

        #endregion Promo Codes and Discounts

        #region Purchase Summary and Parts Order Rows

        /// <summary>
        /// An edited quantity in a summary line: Tag [0] part, [1] description, [2] discount,
        /// [3] price, [4] extended price, [5] your cost, [6] total, [7] the design tab, and for a
        /// component line [8] the component.
        /// </summary>
        private void POS_QuantityTb_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!(sender is TextBox qtyTb) || !(qtyTb.Tag is List<object> values) || values.Count < 8) return;
            if (!int.TryParse(qtyTb.Text.Trim(), out int qty) || qty < 0) return;

            TextBox discountTb = values[2] as TextBox;
            TextBox priceTb = values[3] as TextBox;
            TextBox extendedTb = values[4] as TextBox;
            TextBox totalTb = values[6] as TextBox;

            double price = StringUtilities.GetDoubleFromCurrency(priceTb.Text);
            double.TryParse(discountTb.Text.Replace("%", "").Trim(), out double discount);

            extendedTb.Text = StringUtilities.ConvertToCurrencyText(price * qty);
            totalTb.Text = StringUtilities.ConvertToCurrencyText(price * ((100 - discount) / 100) * qty);

            if (values.Count > 8 && values[8] is Component2D comp)
                comp.QtyOverride = qty - comp.Qty;
            else if (values[7] is DesignTabInformation dti)
                dti.Qty = qty.ToString();
        }

        /// <summary>
        /// A right click on a part's quantity asks for the amount: the row's plus button carries
        /// the boxes to update.
        /// </summary>
        private void POS_QuantityTb_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is StackPanel qtyStack) || qtyStack.Children.Count == 0 || !(qtyStack.Children[0] is TextBox qtyTb) || !(qtyTb.Tag is PartsTableExt item)) return;

            var fields = new List<FieldType>
            {
                new FieldType { Name = "Qty", Description = "Quantity", FieldWidth = 110, ReadOnly = false, Value = qtyTb.Text }
            };
            UserPromptWindow upw = new UserPromptWindow("Enter Quantity", fields, false, true);
            upw.ShowDialog();

            if (upw.Cancel) return;

            int qty = 0;
            int.TryParse(upw.Fields["Qty"].Value.Trim(), out qty);
            if (qty > 0)
            {
                List<TextBox> boxes = qtyStack.Children.OfType<StackPanel>().SelectMany(sp => sp.Children.OfType<RepeatButton>()).Select(b => b.Tag as List<TextBox>).FirstOrDefault(l => l != null)
                                      ?? new List<TextBox> { qtyTb };
                SetPartQuantity(item, qty, boxes);
            }
        }

        private void PlusBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is RepeatButton btn && btn.Tag is List<TextBox> boxes && boxes[0].Tag is PartsTableExt item)
                SetPartQuantity(item, (int)item.Qty + 1, boxes);
        }

        private void MinusBtn_Click(object sender, RoutedEventArgs e)
        {
            // The quantity does not go below 1; a part is removed with its delete button.
            if (sender is RepeatButton btn && btn.Tag is List<TextBox> boxes && boxes[0].Tag is PartsTableExt item && item.Qty > 1)
                SetPartQuantity(item, (int)item.Qty - 1, boxes);
        }

        /// <summary>
        /// Sets a part's quantity and its row: boxes [0] quantity, [1] price, [2] extended price,
        /// [3] discount, [4] total. The summary follows.
        /// </summary>
        private void SetPartQuantity(PartsTableExt item, int qty, List<TextBox> boxes)
        {
            item.Qty = qty;
            if (_MainWindow.PurchasesPartsDictionary.ContainsKey(item.ItemID.ToString()))
                _MainWindow.PurchasesPartsDictionary[item.ItemID.ToString()].Qty = qty;

            boxes[0].Text = qty.ToString();
            if (boxes.Count == 5)
            {
                double price = StringUtilities.GetDoubleFromCurrency(boxes[1].Text);
                double.TryParse(boxes[3].Text.Trim(), out double discount);
                boxes[2].Text = StringUtilities.ConvertToCurrencyText(price * qty);
                if (boxes[4].Text != "---")
                    boxes[4].Text = StringUtilities.ConvertToCurrencyText(price * ((100 - discount) / 100) * qty);
            }

            CreatePurchaseSummary(true);
        }

        /// <summary>
        /// Description of a custom part row; Tag is the part's ItemID.
        /// </summary>
        private void DescriptionTb_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is TextBox tb && tb.Tag != null && _MainWindow.PurchasesPartsDictionary.ContainsKey(tb.Tag.ToString()))
                _MainWindow.PurchasesPartsDictionary[tb.Tag.ToString()].Description = tb.Text.Trim();
        }

        /// <summary>
        /// Colour of a custom part row; Tag is the part's ItemID.
        /// </summary>
        private void ColorTb_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is TextBox tb && tb.Tag != null && _MainWindow.PurchasesPartsDictionary.ContainsKey(tb.Tag.ToString()))
                _MainWindow.PurchasesPartsDictionary[tb.Tag.ToString()].Color = tb.Text.Trim();
        }

        /// <summary>
        /// Quantity of a custom part row; Tag is the part's ItemID. Text that is not a whole
        /// number leaves the quantity as it was.
        /// </summary>
        private void QuantityTb_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is TextBox tb && tb.Tag != null && _MainWindow.PurchasesPartsDictionary.ContainsKey(tb.Tag.ToString()) && int.TryParse(tb.Text.Trim(), out int qty))
            {
                _MainWindow.PurchasesPartsDictionary[tb.Tag.ToString()].Qty = qty;
                CreatePurchaseSummary(true);
            }
        }

        /// <summary>
        /// Colour chosen for a part; Tag is the part.
        /// </summary>
        private void ColorCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ComboBox cb && cb.Tag is PartsTableExt item && cb.SelectedItem is ComboBoxItem cbi)
            {
                item.Color = cbi.Content.ToString();
                if (_MainWindow.PurchasesPartsDictionary.ContainsKey(item.ItemID.ToString()))
                    _MainWindow.PurchasesPartsDictionary[item.ItemID.ToString()].Color = item.Color;
            }
        }

        /// <summary>
        /// Colour chosen for a sub-part; Tag is the sub-part.
        /// </summary>
        private void SubPartColorCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ComboBox cb && cb.Tag is PurchasesPartsDetailExt subPart && cb.SelectedItem is ComboBoxItem cbi)
                subPart.Color = cbi.Content.ToString();
        }

        /// <summary>
        /// Removes a part and its sub-part rows from the parts order (rows tagged with its
        /// ItemID), asking first when confirm is set.
        /// </summary>
        private void DeletePOP(string itemID, bool confirm)
        {
            if (!_MainWindow.PurchasesPartsDictionary.ContainsKey(itemID)) return;

            PartsTableExt part = _MainWindow.PurchasesPartsDictionary[itemID];
            if (confirm)
            {
                string name = part.PartNumber != "---" ? part.PartNumber : part.Description;
                var result = MessageBox.Show(string.Format("Are you sure you want to delete {0}?", name), "Delete Part", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result != MessageBoxResult.Yes) return;
            }

            List<UIElement> rows = PartsOrderStack.Children.Cast<UIElement>().Where(row => row is StackPanel sp && sp.Tag != null && sp.Tag.ToString() == itemID).ToList();
            foreach (UIElement row in rows)
                PartsOrderStack.Children.Remove(row);

            _MainWindow.PurchasesPartsDictionary.Remove(itemID);
            _QuotedPartsDictionary.Remove(itemID);
            DiscountGWOverrideDictionary.Remove(itemID);

            if (PartsOrderStack.Children.Count == 0)
            {
                PartsOrderHeaderStack.Visibility = Visibility.Collapsed;
                PartsInstructionsTb.Visibility = Visibility.Collapsed;
            }

            CreatePurchaseSummary(true);

            SubmitConfirmToPDF.IsEnabled = _MainWindow.PurchasesPartsDictionary.Count > 0 || _MainWindow.PurchasesDesignTabDictionary.Count > 0;
        }

        private void POP_DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button btn && btn.Tag != null)
                DeletePOP(btn.Tag.ToString(), true);
        }

        /// <summary>
        /// The delete button of a summary line: a design tab (Tag) is deleted as from its design
        /// tab, a part as from the parts order.
        /// </summary>
        private void DeleteSummaryItemBtn_Click(object sender, RoutedEventArgs e)
        {
            if (!(sender is Button btn)) return;

            if (btn.Tag is DesignTabInformation dti)
                DeleteButton_Click(new Button { Tag = dti.Tag }, e);
            else if (btn.Tag is PartsTableExt part)
                DeletePOP(part.ItemID.ToString(), true);
        }

        /// <summary>
        /// Shows the picture of a part (Tag): the full image, else the thumbnail, fetched from the
        /// parts images folder of the server when it is not cached yet.
        /// </summary>
        private void ViewImageBtn_Click(object sender, RoutedEventArgs e)
        {
            if (!(sender is Button btn) || !(btn.Tag is PartsTableExt part)) return;

            PartsTableExt catalogPart = _MainWindow.PartsDictionary.ContainsKey(part.PartNumber) ? _MainWindow.PartsDictionary[part.PartNumber] : part;
            string partsDirectory = PDU.Instance.GALREDOR_IMAGES_Path + @"PARTS\";

            bool useFullImage = catalogPart.FullImage != string.Empty && catalogPart.FullImage != "---";
            string imageName = useFullImage ? catalogPart.FullImage : part.Thumbnail;
            string directory = partsDirectory + (useFullImage ? @"FULLIMAGE\" : @"THUMBNAIL\");
            string filename = directory + imageName;

            if (!File.Exists(filename))
            {
                if (!Directory.Exists(directory))
                    Directory.CreateDirectory(directory);

                SFTPCredentials creds = new SFTPCredentials { Host = uHost, Port = 22, UserName = uName, Password = uPassword };
                GTPWEBSRV1.SFTPDownloadFile(creds, imageName, useFullImage ? "/IMAGES/PARTS/FULLIMAGE/" : "/IMAGES/PARTS/THUMBNAIL/", directory);
            }

            if (File.Exists(filename))
            {
                Image image = new Image { Source = new BitmapImage(new Uri(filename, UriKind.Absolute)) };
                ComponentRasterViewer viewer = new ComponentRasterViewer(image, part.Description);
                viewer.ShowDialog();
            }
        }

        #endregion Purchase Summary and Parts Order Rows

        #region Lead Time and Window

        /// <summary>
        /// The longest lead time (weeks) of the design tab components and parts, and the ship date
        /// it gives from the purchase date.
        /// </summary>
        private void LeadTimeCalcBtn_Click(object sender, RoutedEventArgs e)
        {
            int weeks = 0;
            foreach (DesignTabInformation dti in _MainWindow.PurchasesDesignTabDictionary.Values)
                foreach (Component2D comp in dti.BOM)
                    weeks = Math.Max(weeks, GetLeadTimeForPartNumber(comp.PartNumber));
            foreach (PartsTableExt part in _MainWindow.PurchasesPartsDictionary.Values)
                weeks = Math.Max(weeks, GetLeadTimeForPartNumber(part.PartNumber));

            if (weeks == 0)
            {
                TotalLeadTimeTb.Text = string.Empty;
                EstShipDateTb.Text = string.Empty;
                return;
            }

            if (!DateTime.TryParse(PurchaseDateTb.Text, out DateTime start))
                start = GALMELIN_Operations.GetSQLServerTime();
            DateTime shipDate = start.AddDays(weeks * 7);

            TotalLeadTimeTb.Text = string.Format("{0} weeks", weeks);
            EstShipDateTb.Text = string.Format("{0}/{1}/{2}", shipDate.Month, shipDate.Day, shipDate.Year);
        }

        /// <summary>
        /// Deletes the KCD files left in the local work folder. With keepCheckedOut the files of
        /// purchases the user has checked out of the purchase vault stay; verbose reports the count.
        /// </summary>
        private void PurgeLocalWorkFolder(bool verbose, bool keepCheckedOut)
        {
            if (!Directory.Exists(PDU.Instance.KCD_WORK_Path)) return;

            List<string> keep = new List<string>();
            if (keepCheckedOut && _PurchaseVault != null)
            {
                foreach (SQLTables.PurchaseVault entry in _PurchaseVault.Values)
                {
                    if (entry.CheckOut_User == _MainWindow.UserInformation.User_Name && entry.CheckOutDate != string.Empty && entry.Filename != string.Empty)
                        keep.Add(Path.GetFileNameWithoutExtension(entry.Filename).ToUpper());
                }
            }

            int count = 0;
            foreach (string file in Directory.GetFiles(PDU.Instance.KCD_WORK_Path, "*.kcd"))
            {
                if (keep.Contains(Path.GetFileNameWithoutExtension(file).ToUpper())) continue;
                try
                {
                    File.Delete(file);
                    count++;
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }

            if (verbose)
                MessageBox.Show(string.Format("{0} file(s) deleted from the local work folder.", count), "Purge Work Folder", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Fits the design tab and parts order scrollers to the window height left by the tool bar
        /// and summary rows.
        /// </summary>
        private void AdjustScrollViewerheights()
        {
            double height = Height - ToolBarRow.Height.Value - SummaryRow.Height.Value - 80;
            if (height > 0)
            {
                PurchaseScroller.Height = height;
                PartsOrderScroller.Height = height;
            }
        }

        #endregion Lead Time and Window
    }
}
