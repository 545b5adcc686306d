/*
 * Builds the sales-order XML blocks for a purchase from component dictionaries keyed by line
 * number, and handles this window's menu commands, the loading of project data and the resetting
 * of validation marks. The three Convert methods share one pattern: drop null components, order
 * the rest by Family, price each part through Utilities.GetPriceForPart, round the price to two
 * places, and append one XML item per component. Product and predefined-variant items are built
 * here, taking their delivery and date fields from one AXSalesOrderData snapshot and ending with a
 * fixed notes attachment. PCM items are produced by the component's own AX_PCMItem_Save.
 * GetProjectData copies project properties into the form and sets three read flags, while
 * GetValidationItems gathers form controls into groups that ResetValidation hands to
 * ClearValidationMarks.
 */
using PurchaseManager.DataStructures;
using PurchaseManager.UI.Help;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Linq;
using MessageBox = System.Windows.MessageBox;

namespace PurchaseManager.UI
{
    /// <summary>
    /// Interaction logic for PurchaseManagerWindow.xaml
    /// </summary>
    public partial class PurchaseManagerWindow : Window
    {
        /// <summary>
        /// Each dictionary key becomes the item's LineNumber. When comments is true, an XML comment
        /// with the component and file name goes before each item and a "Notes" comment goes inside
        /// it. An empty or all-null dictionary yields an empty ProductBlock element.
        /// </summary>
        private XElement ConvertComponent2DListToProductBlock(Dictionary<int, Component2D> productDictionary, bool comments)
        {
            // Created once per call, so every item in the block shares the same delivery address,
            // dates and delivery mode.
            AXSalesOrderData SOData = new AXSalesOrderData(_MainWindow, this);

            // Null entries are skipped rather than failing later on pair.Value. OrderBy is a
            // stable sort, so components with the same Family keep the dictionary's enumeration
            // order.
            var query = productDictionary.Where(child => child.Value != null).OrderBy(child => child.Value.Family);
            XElement ProductBlock = new XElement("ProductBlock");

            double price;
            double rounded;

            foreach (KeyValuePair<int, Component2D> pair in query)
            {
                // get price
                price = Utilities.Utilities.GetPriceForPart(_MainWindow, pair.Value);

                // Math.Round with no mode rounds an exact midpoint to the even digit, so 0.125
                // becomes 0.12, not 0.13.
                rounded = Math.Round(price, 2);

                if (comments) ProductBlock.Add(new XComment(string.Format("{0} [{1}]", pair.Value.ComponentName, pair.Value.FileName)));
                // Qty is one plus the component's QtyOverride, so an override of 2 writes 3.
                // LineAmount, LineDisc, LinePercent and DeliveryCounty are written as empty
                // elements rather than being left out.
                XElement productItem = new XElement("ProductItem",
                    new XElement("PartNumber", pair.Value.PartNumber),
                    new XElement("ExternalItemDescription", SOData.ExternalItemDescription),
                    new XElement("ReceiptDateRequested", SOData.ReceiptDateRequested),
                    new XElement("ShippingDateRequested", SOData.ShippingDateRequested),
                    new XElement("CostPrice", "0"),
                    new XElement("DlvMode", SOData.DlvMode),
                    new XElement("LineAmount", ""),
                    new XElement("LineDisc", ""),
                    new XElement("LinePercent", ""),
                    new XElement("DeliveryName", SOData.DeliveryName),
                    new XElement("DeliveryAddress", SOData.DeliveryAddress),
                    new XElement("DeliveryStreet", SOData.DeliveryStreet),
                    new XElement("DeliveryZipCode", SOData.DeliveryZipCode),
                    new XElement("DeliveryCity", SOData.DeliveryCity),
                    new XElement("DeliveryCounty", ""),
                    new XElement("DeliveryState", SOData.DeliveryState),
                    new XElement("DeliveryCountryRegionId", SOData.DeliveryCountryRegionId),
                    new XElement("SalesPrice", rounded),
                    new XElement("Qty", 1 + pair.Value.QtyOverride),
                    new XElement("Site", "GP"),
                    new XElement("Warehouse", "Ship"),
                    new XElement("LineNumber", pair.Key)
                    );
                
                // add attachements block
                if (comments) productItem.Add(new XComment("Notes"));
                // LineNumber is always "1" within each item's own attachment. CustomerReference
                // comes from ProjectProperties.Instance, not from
                // _MainWindow.ProjectPropertiesData, which GetProjectData reads.
                XElement notesBlock = new XElement("AttachmentsLines",
                    new XElement("LineNumber", "1"),
                    new XElement("CustomerReference", ProjectProperties.Instance.ProjectNumber),
                    new XElement("AttachmentType", "Notes"),
                    new XElement("AttachmentNotes", ""),
                    new XElement("AttachmentNoteRestriction", "Internal"),
                    new XElement("AttachmentNotesMemo", "quavivansystems")
                );

                // Added after the item is built, so the attachment is the item's last child, after
                // LineNumber and any "Notes" comment.
                productItem.Add(notesBlock);
                ProductBlock.Add(productItem);
            }

            return ProductBlock;
        }

        /// <summary>
        /// Produces the same item shape as ConvertComponent2DListToProductBlock, plus empty
        /// ColorID, ConfigID, Size and Style elements before LineNumber. The price is looked up by
        /// PartNumber rather than by passing the whole component.
        /// </summary>
        private XElement ConvertComponent2DToPreDefinedVariantBlock(Dictionary<int, Component2D> predefinedDictionary, bool comments)
        {
            AXSalesOrderData SOData = new AXSalesOrderData(_MainWindow, this);

            // As in the product block, null entries are dropped and the stable Family ordering
            // sets the order of the items.
            var query = predefinedDictionary.Where(child => child.Value != null).OrderBy(child => child.Value.Family);
            XElement predefinedVariantBlock = new XElement("PreDefinedVariantBlock");

            double price;
            double rounded;

            foreach (KeyValuePair<int, Component2D> pair in query)
            {
                // Get the pricing information
                price = Utilities.Utilities.GetPriceForPart(_MainWindow, pair.Value.PartNumber);
                // Rounded to two places with midpoint-to-even, the same as the product block.
                rounded = Math.Round(price, 2);

                if (comments) predefinedVariantBlock.Add(new XComment(string.Format("{0} [{1}]", pair.Value.ComponentName, pair.Value.FileName)));
                XElement predefinedVariantItem = new XElement("PreDefinedVariantItem",
                    new XElement("PartNumber", pair.Value.PartNumber),
                    new XElement("ExternalItemDescription", SOData.ExternalItemDescription),
                    new XElement("ReceiptDateRequested", SOData.ReceiptDateRequested),
                    new XElement("ShippingDateRequested", SOData.ShippingDateRequested),
                    new XElement("CostPrice", "0"),
                    new XElement("DlvMode", SOData.DlvMode),
                    new XElement("LineAmount", ""),
                    new XElement("LineDisc", ""),
                    new XElement("LinePercent", ""),
                    new XElement("DeliveryName", SOData.DeliveryName),
                    new XElement("DeliveryAddress", SOData.DeliveryAddress),
                    new XElement("DeliveryStreet", SOData.DeliveryStreet),
                    new XElement("DeliveryZipCode", SOData.DeliveryZipCode),
                    new XElement("DeliveryCity", SOData.DeliveryCity),
                    new XElement("DeliveryCounty", ""),
                    new XElement("DeliveryState", SOData.DeliveryState),
                    new XElement("DeliveryCountryRegionId", SOData.DeliveryCountryRegionId),
                    new XElement("SalesPrice", rounded),
                    new XElement("Qty", 1 + pair.Value.QtyOverride),
                    new XElement("Site", "GP"),
                    new XElement("Warehouse", "Ship"),
                    new XElement("ColorID", ""),
                    new XElement("ConfigID", ""),
                    new XElement("Size", ""),
                    new XElement("Style", ""),
                    new XElement("LineNumber", pair.Key)
                    );

                // add attachements block
                if (comments) predefinedVariantItem.Add(new XComment("Notes"));
                XElement notesBlock = new XElement("AttachmentsLines",
                        new XElement("LineNumber", "1"),
                        new XElement("CustomerReference", ProjectProperties.Instance.ProjectNumber),
                        new XElement("AttachmentType", "Notes"),
                        new XElement("AttachmentNotes", ""),
                        new XElement("AttachmentNoteRestriction", "Internal"),
                        new XElement("AttachmentNotesMemo", "quavivansystems")
                    );

                predefinedVariantItem.Add(notesBlock);
                predefinedVariantBlock.Add(predefinedVariantItem);
            }

            return predefinedVariantBlock;
        }

        /// <summary>
        /// Unlike the other two blocks, the item XML comes from the component itself. This method
        /// only supplies the rounded price, a zero cost and the dictionary key as the line number.
        /// </summary>
        private XElement ConvertComponent2DToPCMBlock(Dictionary<int, Component2D> PCMDictionary, bool comments)
        {
            Dictionary<string, Component2DCount> structureDictionary = new Dictionary<string, Component2DCount>();

            // Null components are filtered out and the rest are ordered by Family before pricing,
            // matching the other blocks.
            var query = PCMDictionary.Cast<KeyValuePair<int, Component2D>>().Where(child => child.Value != null).OrderBy(child => child.Value.Family);
            XElement PCMBlock = new XElement("PCMBlock");
            foreach (var pair in query)
            {
                // Get the pricing information
                double price = Utilities.Utilities.GetPriceForPart(_MainWindow, pair.Value);
                // Cost is fixed at zero for every PCM item.
                double cost = 0;

                // Round prices
                double SalesPrice = Math.Round(price, 2);
                // Wraps the component with its file name, zero cost and rounded price. The Count,
                // SalesCost and SalesPrice values passed below are read back from this object.
                Component2DCount count = new Component2DCount { Filename = pair.Value.FileName, Component2D = pair.Value, SalesCostValue = cost, SalesPriceValue = SalesPrice };
                
                // By now, any calculations for pricing should be complete.
                // Skip section if user selected not to print comments
                if (comments) PCMBlock.Add(new XComment(string.Format("{0} [{1}]", pair.Value.ComponentName, pair.Value.FileName)));
                // Passes the window references, the component's DesignTab, the count's values and
                // the dictionary key, which the other blocks write as LineNumber.
                XElement PCMItem = count.Component2D.AX_PCMItem_Save(_MainWindow, this, pair.Value.DesignTab, count.Count, count.SalesCost, count.SalesPrice, pair.Key);
                PCMBlock.Add(PCMItem);
            }

            return PCMBlock;
        }

        /// <summary>
        /// Fills the project fields of the form from _MainWindow.ProjectPropertiesData and records,
        /// through three flags, whether project, delivery and install data were taken from it.
        /// </summary>
        private void GetProjectData(DistributorCompanyExt repCompany, bool askForConfirmation)
        {
            try
            {
                // This method collects project data for the current purchase from the project properties.

                MessageBoxResult popupResult = (!askForConfirmation) ? MessageBoxResult.Yes : MessageBoxResult.No;
                string projectInformationMessage = string.Format("Would you like to use the Project Properties of this KCD file to populate the Project Information in this purchase?");
                // When no confirmation is asked for, the result is preset to Yes and the fields
                // are copied without a prompt. Otherwise the preset No is replaced by the user's
                // answer.
                if (askForConfirmation)
                    popupResult = MessageBox.Show(projectInformationMessage, "Project Information", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (popupResult == MessageBoxResult.Yes)
                {
                    // All three flags are set together on Yes and cleared together on No.
                    _ReadProjectProperties = true;
                    _ReadDeliveryAddressData = true;
                    _ReadInstallAddressData = true;
                    // An empty PurchaseID leaves whatever is already in PurchaseIDTb.
                    if (_MainWindow.PurchaseData.PurchaseID != string.Empty) PurchaseIDTb.Text = _MainWindow.PurchaseData.PurchaseID;
                    ProjectNameTb.Text = _MainWindow.ProjectPropertiesData.ProjectName;
                    // The date comes from the SQL server's clock, not the local one. It is
                    // formatted as month/day/year without zero padding, so month 3 and day 5 give
                    // "3/5/" followed by the year.
                    DateTime sqlDate = Utilities.GALMELIN_Operations.GetSQLServerTime();
                    string dateString = string.Format("{0}/{1}/{2}", sqlDate.Month, sqlDate.Day, sqlDate.Year);
                    PurchaseDateTb.Text = dateString;

                    ProjectNumberTb.Text = _MainWindow.ProjectPropertiesData.ProjectNumber;
                    GeneralNotesTb.Text = _MainWindow.ProjectPropertiesData.ProjectNotes;

                    // The project type string is matched against the combo items' text to find the
                    // index to select.
                    ProjectTypeCb.SelectedIndex = GetSelectedIndexFromValue(ProjectTypeCb, _MainWindow.ProjectPropertiesData.ProjectType);
                    SalesResponsibleFirstNameTb.Text = _MainWindow.ProjectPropertiesData.SalesResponsibleFirstName;
                    SalesResponsibleLastNameTb.Text = _MainWindow.ProjectPropertiesData.SalesResponsibleLastName;
                }
                else
                {
                    _ReadProjectProperties = false;
                    _ReadDeliveryAddressData = false;
                    _ReadInstallAddressData = false;
                }
            }
            catch (Exception e)
            {
                // Errors are only written to the console, so the flags and fields may be left
                // partly updated.
                Console.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// Opens the purchases dashboard modally. When its flag allows, it first reads project
        /// properties from a chosen KCD file and creates a purchase entry for that file.
        /// </summary>
        private void LoadPurchase(bool saved)
        {
            // This method can open the Purchases dashboard, or read the project properties from a KCD file and pass them
            // to the Dashboard.
            try
            {
                bool readfromKCD = false;
                if (readfromKCD)
                {
                    // Distributor data is loaded only when none is held yet.
                    if (_MainWindow.DistributorCompanies.Count == 0) _MainWindow.LoadDistributorData(); //load subdistributors

                    DateTime date = Utilities.GALMELIN_Operations.GetSQLServerTime();
                    System.Windows.Forms.OpenFileDialog KCDFile = new System.Windows.Forms.OpenFileDialog
                    {
                        Multiselect = false,
                        Filter = "KCD Files |*.kcd",
                        RestoreDirectory = true
                    };

                    KCDFile.ShowDialog();
                    // A cancelled dialog leaves FileName empty, so nothing is loaded or created.
                    if (KCDFile.FileName != string.Empty)
                    {
                        // The user is asked before overwriting only when the form already holds
                        // project data. If every project field is blank, the project type is
                        // unselected or first, and the KCD has a project name, the data is copied
                        // silently.
                        _MainWindow.ProjectPropertiesData = LoadProjectPropertiesFromKCD(KCDFile.FileName);
                        //if there is no data entered for project name, project number and notes use project properties info from kcd
                        if (ProjectNameTb.Text == string.Empty && ProjectNumberTb.Text == string.Empty
                            && GeneralNotesTb.Text == string.Empty && (ProjectTypeCb.SelectedIndex == 0 || ProjectTypeCb.SelectedIndex == -1)
                            && (SalesResponsibleFirstNameTb.Text == string.Empty && SalesResponsibleLastNameTb.Text == string.Empty)
                            && _MainWindow.ProjectPropertiesData.ProjectName != string.Empty)
                        { 
                            GetProjectData(Distributor, false);
                        }
                        else GetProjectData(Distributor, true);
                        FileInfo f = new FileInfo(KCDFile.FileName);

                        // The directory is passed with a trailing backslash, separately from the
                        // bare file name.
                        CreatePurchaseDataEntry(date, f.DirectoryName + "\\", f.Name, false, false);
                    }
                }

                // The saved flag is passed through to the dashboard, which is shown modally and
                // kept on top.
                PurchasesDashboard dashboard = new PurchasesDashboard(this, _MainWindow, saved);
                dashboard.Topmost = true;
                dashboard.ShowDialog();

                // The form is cleared only if the dashboard asked for it on closing.
                if (dashboard.ResetForm) ResetForm();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

        }



        #region UI Commands

        #region Menu Item Commands

        #region LoadFormCommand_Click

        /// <summary>
        /// A menu item whose Tag is "Saved" opens the dashboard in saved mode. A button always
        /// opens it in unsaved mode, and any other sender does nothing.
        /// </summary>
        private void LoadFormCommand_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem menuItem)
            {
                bool saved = false;
                if (menuItem.Tag != null && menuItem.Tag.ToString() == "Saved") saved = true;
                LoadPurchase(saved);
            }
            else if (sender is Button)
            {
                LoadPurchase(false);
            }
        }

        #endregion

        #region SettingsCommand_Click

        /// <summary>
        /// Opens the company settings modally. Any failure is only logged to the console.
        /// </summary>
        private void CompanySettingsCommand_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CompanySettingsWindow popupCBWindow = new CompanySettingsWindow(this, _MainWindow);
                popupCBWindow.ShowDialog();
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception.Message);
            }
        }

        #endregion

        #region HelpCommand_Click

        /// <summary>
        /// Shows the help window modally. Any failure is only logged to the console.
        /// </summary>
        private void HelpCommand_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                HelpWindow helpWindow = new HelpWindow();
                helpWindow.ShowDialog();
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception.Message);
            }
        }

        #endregion

        #region AboutCommand_Click

        private void AboutCommand_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                
                // The version shown is the file version of the assembly containing this code, read
                // from its file on disk.
                Assembly curAssembly = Assembly.GetExecutingAssembly();
                FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(curAssembly.Location);
                string version = fileVersionInfo.FileVersion;
                MessageBox.Show(string.Format("Quavivan Purchase Manager\nVersion {0}\nStatus: Beta", version), "Program Information", MessageBoxButton.OK, MessageBoxImage.Information);

            }
            catch (Exception exception)
            {
                Console.WriteLine(exception.Message);
            }
        }
        #endregion

        #endregion

        /// <summary>
        /// Returns the form controls grouped by section for validation. The maintenance kit
        /// delivery groups are empty unless MaintenanceKitShipsWithStructureCb is checked, and an
        /// indeterminate (null) check state counts as unchecked.
        /// </summary>
        private void GetValidationItems(out List<TextBox> ProjectInformationTB, out List<TextBox> DistributorInformationTB, out List<TextBox> CustomerInformationTB, out List<TextBox> InstallerInformationTB, out List<TextBox> DeliveryAddressTB, out List<TextBox> MKDeliveryAddressTB, out List<TextBox> InstallationAddressTB, out List<ComboBox> ProjectInformationCB, out List<ComboBox> CustomerInfoCB, out List<ComboBox> InstallerCB, out List<ComboBox> DeliveryAddressCB, out List<ComboBox> InstallAddressCB, out List<ComboBox> MKDeliveryStateCB, out List<List<TextBox>> TextBoxLists, out List<List<ComboBox>> ComboBoxLists)
        {
            ProjectInformationTB = new List<TextBox>() { ProjectNameTb, ProjectNumberTb, PONumTb, SalesResponsibleFirstNameTb, SalesResponsibleLastNameTb };
            CustomerInformationTB = new List<TextBox>() { CustomerOrganizationTb, CustomerNameTb, CustomerAddressLine1Tb, CustomerCityTb, CustomerZipTb, CustomerCountryTb, CustomerPhoneTb, CustomerEmailTb };
            DistributorInformationTB = new List<TextBox>() { DistCompanyNameTb, DistContactNameTb, ContactPhoneTb, ContactEmailTb };
            DeliveryAddressTB = new List<TextBox>() { DeliveryLocationNameTb, DeliveryAddressLine1Tb, DeliveryCityTb, DeliveryZipTb, DeliveryCountryTb, DeliveryContactNameTb, DeliveryPhoneTb };
            if (MaintenanceKitShipsWithStructureCb.IsChecked.GetValueOrDefault())
                MKDeliveryAddressTB = new List<TextBox>() { MKDeliveryLocationNameTb, MKDeliveryAddressLine1Tb, MKDeliveryCityTb, MKDeliveryZipTb, MKDeliveryCountryTb };
            else
                MKDeliveryAddressTB = new List<TextBox>();
            InstallationAddressTB = new List<TextBox>() { InstallLocationNameTb, InstallAddressLine1Tb, InstallCityTb, InstallZipTb, InstallCountryTb, InstallContactNameTb, InstallPhoneTb };
            InstallerInformationTB = new List<TextBox>() { InstallerCompanyNameTb, InstallerContactNameTb, InstallerAddressLine1Tb, InstallerCityTb, InstallerZipTb, InstallerCountryTb, InstallerPhoneTb, InstallerCellTb, InstallerEmailTb };

            InstallAddressCB = new List<ComboBox>() { InstallStateCb };
            ProjectInformationCB = new List<ComboBox>() { ProjectTypeCb, PurchasingContractCb, OrderHoldCb };
            DeliveryAddressCB = new List<ComboBox>() { ShipPrefCb, DeliveryStateCb };
            if (MaintenanceKitShipsWithStructureCb.IsChecked.GetValueOrDefault())
                MKDeliveryStateCB = new List<ComboBox>() { MKDeliveryStateCb };
            else
                MKDeliveryStateCB = new List<ComboBox>();
            CustomerInfoCB = new List<ComboBox>() { CustomerStateCb };
            InstallerCB = new List<ComboBox>() { InstallerStateCb };

            // Seven text box groups are listed here. The combo box list below holds five groups,
            // so InstallStateCb is reached only through InstallAddressCB.
            TextBoxLists = new List<List<TextBox>>() { ProjectInformationTB, DistributorInformationTB, CustomerInformationTB, DeliveryAddressTB, MKDeliveryAddressTB, InstallerInformationTB, InstallationAddressTB };
            ComboBoxLists = new List<List<ComboBox>>() { ProjectInformationCB, DeliveryAddressCB, MKDeliveryStateCB, InstallerCB, CustomerInfoCB };
        }

        /// <summary>
        /// Clears the validation highlighting from the grouped fields, the promotion and multi-ship
        /// borders, and the call-back section.
        /// </summary>
        private void ResetValidation()
        {
            List<TextBox> ProjectInformationTB, DistributorInformationTB, CustomerInformationTB, InstallerInformationTB, DeliveryAddressTB, MKDeliveryAddressTB, InstallationAddressTB;
            List<ComboBox> ProjectInformationCB, CustomerInfoCB, InstallerCB, DeliveryAddressCB, InstallAddressCB, MKDeliveryStateCB;
            List<List<TextBox>> TextBoxLists;
            List<List<ComboBox>> ComboBoxLists;
            // The groups are rebuilt on each call, so the maintenance kit fields are included only
            // if that box is checked at reset time.
            GetValidationItems(out ProjectInformationTB, out DistributorInformationTB, out CustomerInformationTB, out InstallerInformationTB, out DeliveryAddressTB, out MKDeliveryAddressTB, out InstallationAddressTB, out ProjectInformationCB, out CustomerInfoCB, out InstallerCB, out DeliveryAddressCB, out InstallAddressCB, out MKDeliveryStateCB, out TextBoxLists, out ComboBoxLists);

            ClearValidationMarks(ProjectInformationTB, DistributorInformationTB, CustomerInformationTB, InstallerInformationTB, DeliveryAddressTB, MKDeliveryAddressTB, ProjectInformationCB, CustomerInfoCB, InstallerCB, DeliveryAddressCB, MKDeliveryStateCB, TextBoxLists, ComboBoxLists) ;

            PromotionDropdownCbBorder.BorderBrush = Brushes.Transparent;
            ConfirmMultiShipBorder.BorderBrush = Brushes.Transparent;

            // CallBack Fields
            List<TextBox> CallBackTBs = new List<TextBox>() { CAB_CustomerOrgNameTb, CAB_AddressLine1Tb, CAB_CityTb, CAB_ZipTb, CAB_CountryTb, CAB_CustomerNameTb, CAB_CustomerPhoneTb, CAB_CustomerEmailTb };
            // Call-back fields are restored to black text on a white background instead of going
            // through ClearValidationMarks.
            foreach (TextBox tb in CallBackTBs)
            {
                tb.Foreground = Brushes.Black;
                tb.Background = Brushes.White;
            }
            CAB_StateCb.Effect = null;

        }

        /// <summary>
        /// Returns the position of the item whose text matches value, counting only ComboBoxItem
        /// entries, so other item types in Items do not advance the index. If nothing matches, the
        /// result equals the number of ComboBoxItem entries scanned.
        /// </summary>
        private int GetSelectedIndexFromValue(ComboBox cb, string value)
        {
            int index = 0;
            try
            {
                // For the two state combos, only the part of value before the first '-' is
                // compared, trimmed. For example, "CA - California" matches an item whose text is
                // "CA".
                if (cb.Name == "DeliveryStateCb" || cb.Name == "InstallStateCb")
                {
                    foreach(var item in cb.Items)
                    {
                        if(item is ComboBoxItem)
                        {
                            ComboBoxItem cbitem = item as ComboBoxItem;
                            if (cbitem.Content.ToString() == value.Split('-').ToList()[0].Trim()) return index;
                            index++;
                        }
                    }
                }
                else
                {
                    foreach(var item in cb.Items)
                    {
                        if(item is ComboBoxItem)
                        {
                            ComboBoxItem cbitem = item as ComboBoxItem;
                            if (cbitem.Content.ToString() == value) return index;
                            index++;
                        }
                    }
                        
                }

            }
            catch (Exception e)
            {
                // A null value in the state branch, or an item with null Content, throws here, and
                // the method then returns the count reached so far.
                Console.WriteLine(e.Message);
            }
            return index;
        }
        #endregion
    }

}
