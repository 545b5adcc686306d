/*
 * Lets a user browse, add, edit and delete the installers of one distributor in a WPF window. The
 * constructor loads the distributor's installers from the "Distributor.Installers" target into a
 * combo box whose items carry each PurchaseInstaller in their Tag, and picking an item copies that
 * record into the text boxes through PopulateFields. Save reads the installers again and looks up
 * the trimmed company name: an unknown name creates a record, a known one has its columns
 * rewritten by ID. Delete, a successful create, an update and refresh each rebuild the combo box
 * afterwards, so the list shows what was read back rather than what is in the form.
 */
namespace PurchaseManager.UI.Forms
{
	using PurchaseManager.DataStructures;
	using PurchaseManager.Utilities;

	using PurchaseManager.UI;

	using System;
    using System.Collections.Generic;
    using System.Linq;

	using System.Windows;
	using System.Windows.Controls;

	/// <summary>
	/// Interaction logic for InstallersWindow.xaml
	/// </summary>
	public partial class InstallersWindow : Window
	{
		private MainWindow _MainWindow;
		/// <summary>
		/// Kept unchanged for every lookup, create, update and delete, so the display name swap in
		/// the constructor never reaches storage.
		/// </summary>
		private DistributorCompanyExt _Distributor;

        public string ErrorMessage { get; set; }

        private DistributorContactExt _Contact = new DistributorContactExt();

        public InstallersWindow(MainWindow mw, DistributorCompanyExt distributor)
		{
			this.InitializeComponent();

			this._MainWindow = mw;
			this._Distributor = distributor;

			TextBoxList = new List<TextBox> { InstallersCompanyNameTb, InstallerAddressLine1Tb, InstallerAddressLine2Tb, InstallerCityTb, InstallerZipTb, InstallerCountryTb, InstallerContactNameTb, InstallerPhoneTb, InstallerCellTb, InstallerFaxTb, InstallerEmailTb };

			// Only the header box may show a different display name for one specific distributor;
			// _Distributor itself keeps the original name.
			this.CompanyNameTb.Text = distributor.Company_Name;

            if (distributor.Company_Name == "Krauss Craft, Inc.")
            {
                this.CompanyNameTb.Text = "Quavivan Systems";
            }

            // Runs before the selection handler is attached in Window_ContentRendered, so filling
            // the list here cannot trigger PopulateFields.
            this.PopulateInstallersCb(this._Distributor);
		}

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Attached here rather than in the constructor so that selection changes during the
            // first load are ignored; later rebuilds clear the list, which fires the handler with
            // index -1, and that case is filtered out there.
            InstallersCb.SelectionChanged += InstallersCb_SelectionChanged;
        }

        private void PopulateInstallersCb(DistributorCompanyExt distributor)
        {
            if (InstallersCb != null)
            {
                // Clearing first lets this method serve as the refresh after save and delete
                // without duplicating items.
                InstallersCb.Items.Clear();

                // The result is used as a dictionary of installers; Save looks it up by trimmed
                // company name, so the keys are taken to be company names.
                var installers = GALMELIN_Quavivan.GetDistributorInstallers("Distributor.Installers", distributor);
                // A null result is treated as not ready yet, and the lookup is retried once after a
                // delay on the UI thread; if it is still null the list is left empty. An empty
                // dictionary counts as a result.
                if (installers == null)
                {
                    Utilities.ThreadDelay();
                    installers = GALMELIN_Quavivan.GetDistributorInstallers("Distributor.Installers", distributor);
                }

                // A second null return leaves the list cleared and the count box showing its
                // previous value.
                if (installers == null) return;

                if (installers.Count > 0)
                {
                    foreach (var installer in installers.Values)
                    {
                        // The whole record rides along in Tag so a selection can fill the form
                        // without another lookup.
                        ComboBoxItem cbi = new ComboBoxItem
                        {
                            Content = installer.InstallerCompanyName,
                            Tag = installer
                        };

                        this.InstallersCb.Items.Add(cbi);
                    }
                }

                // Shows the number read back, for example three installers give "[3]"; an empty
                // dictionary gives "[0]".
                this.InstallersCountTb.Text = string.Format("[{0}]", installers.Count.ToString());
            }
        }

        private void PopulateFields(PurchaseInstaller InstallerData)
        {
            // Each ternary yields the source value either way, so every field is copied as it is
            // and an empty value leaves an empty box.
            this.InstallersCompanyNameTb.Text = (InstallerData.InstallerCompanyName != string.Empty) ? InstallerData.InstallerCompanyName : string.Empty;
            this.InstallerAddressLine1Tb.Text = (InstallerData.InstallerAddress1 != string.Empty) ? InstallerData.InstallerAddress1 : string.Empty;
            this.InstallerAddressLine2Tb.Text = (InstallerData.InstallerAddress2 != string.Empty) ? InstallerData.InstallerAddress2 : string.Empty;
            this.InstallerCityTb.Text = (InstallerData.InstallerCity != string.Empty) ? InstallerData.InstallerCity : string.Empty;

            // Maps the stored abbreviation to a position in the state combo box, or -1 when the
            // abbreviation is not in the table.
            var index = (Utilities.StateAbbrevToInt.ContainsKey(InstallerData.InstallerState)) ? Utilities.StateAbbrevToInt[InstallerData.InstallerState] : -1;

            // An empty state always clears the selection, whatever the table holds.
            this.InstallerStateCb.SelectedIndex = (InstallerData.InstallerState != string.Empty) ? index : -1;
            this.InstallerZipTb.Text = (InstallerData.InstallerZip != string.Empty) ? InstallerData.InstallerZip : string.Empty;
            this.InstallerCountryTb.Text = (InstallerData.InstallerCountry != string.Empty) ? InstallerData.InstallerCountry : string.Empty;
            this.InstallerContactNameTb.Text = (InstallerData.InstallerContactName != string.Empty) ? InstallerData.InstallerContactName : string.Empty;
            this.InstallerPhoneTb.Text = (InstallerData.InstallerContactPhone != string.Empty) ? InstallerData.InstallerContactPhone : string.Empty;
            this.InstallerCellTb.Text = (InstallerData.InstallerContactCell != string.Empty) ? InstallerData.InstallerContactCell : string.Empty;
            this.InstallerFaxTb.Text = (InstallerData.InstallerContactFax != string.Empty) ? InstallerData.InstallerContactFax : string.Empty;
            this.InstallerEmailTb.Text = (InstallerData.InstallerContactEmail != string.Empty) ? InstallerData.InstallerContactEmail : string.Empty;
        }

		private void AddInstallerBtn_Click(object sender, RoutedEventArgs e)
		{
            string confirmMsg = string.Format("Are you sure you want to clear all fields to enter a new Installer\n(All data will be lost)?");
            var result = MessageBox.Show(confirmMsg, "New Installer", MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (result == MessageBoxResult.Yes)
            {
                // Only the form is reset; nothing is written to storage and the combo box
                // selection is left as it was.
                this.PopulateFields(new PurchaseInstaller());
            }
		}

		private void DeleteInstallerBtn_Click(object sender, RoutedEventArgs e)
		{
            string confirmMsg = string.Format("Are you sure you want to delete the Installer: {0}?", InstallersCompanyNameTb.Text.Trim());
            var result = MessageBox.Show(confirmMsg, "Delete Installer", MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (result == MessageBoxResult.Yes)
            {
                // The record is matched on the name typed in the box plus the distributor
                // abbreviation, not on the combo box selection, so editing the name before
                // deleting changes which record is targeted.
                GALMELIN_Quavivan.DeleteInstallerByNameAndAbbrev("Distributor.Installers", InstallersCompanyNameTb.Text.Trim(), this._Distributor.Company_Name_Abbrev);
                this.PopulateFields(new PurchaseInstaller()); //repopulate with empty installer to clear it
                this.PopulateInstallersCb(this._Distributor);
            }
		}

		private void CloseBtn_Click(object sender, RoutedEventArgs e)
		{
            this.Close();
		}

		private void SaveBtn_Click(object sender, RoutedEventArgs e)
		{
			// Fixed to true, so every outcome below is announced.
			var speechOn = true;

			// The untrimmed check lets a name of only spaces through; the trimmed checks further
			// down then skip both create and update without any announcement.
			if (InstallersCompanyNameTb.Text != string.Empty)
			{
                // Read fresh rather than reusing the combo box items, so the create-or-update
                // choice follows what storage holds now.
                var installers = GALMELIN_Quavivan.GetDistributorInstallers("Distributor.Installers", this._Distributor);
                if (installers == null)
                {
                    Utilities.ThreadDelay();
                    installers = GALMELIN_Quavivan.GetDistributorInstallers("Distributor.Installers", this._Distributor);
                }

                if (installers == null) return;

                PurchaseInstaller NewInstaller;

                // create new...
                if (!installers.ContainsKey(InstallersCompanyNameTb.Text.Trim()))
				{
					NewInstaller = new PurchaseInstaller
					{
						InstallerCompanyName = InstallersCompanyNameTb.Text.Trim(),
						InstallerAddress1 = InstallerAddressLine1Tb.Text.Trim(),
						InstallerAddress2 = InstallerAddressLine2Tb.Text.Trim(),
						InstallerCity = InstallerCityTb.Text.Trim(),
						InstallerState = (InstallerStateCb.SelectedIndex != -1) ? (InstallerStateCb.Items[InstallerStateCb.SelectedIndex] as ComboBoxItem).Content.ToString().Split(new char[] { '-' }).ToList()[1].Trim() : string.Empty,
						InstallerZip = InstallerZipTb.Text.Trim(),
						InstallerCountry = InstallerCountryTb.Text.Trim(),
						InstallerContactName = InstallerContactNameTb.Text.Trim(),
						InstallerContactPhone = InstallerPhoneTb.Text.Trim(),
						InstallerContactCell = InstallerCellTb.Text.Trim(),
						InstallerContactFax = InstallerFaxTb.Text.Trim(),
						InstallerContactEmail = InstallerEmailTb.Text.Trim(),
					};

					// A distributor without an abbreviation gets no create call and no
					// announcement.
					if (this._Distributor.Company_Name_Abbrev != string.Empty && InstallersCompanyNameTb.Text.Trim() != string.Empty)
					{
						var created = GALMELIN_Quavivan.CreateInstaller("Distributor.Installers", NewInstaller, this._Distributor);
						// The announcement and the list reload happen only when CreateInstaller
						// reports success.
						if (created)
						{
							if (speechOn) Speech.Say("New Installer Saved", 1);

                            this.PopulateInstallersCb(this._Distributor);
                        }
					}
				}
				// update...
				else
				{
					NewInstaller = new PurchaseInstaller
					{
						InstallerCompanyName = InstallersCompanyNameTb.Text.Trim(),
						InstallerAddress1 = InstallerAddressLine1Tb.Text.Trim(),
						InstallerAddress2 = InstallerAddressLine2Tb.Text.Trim(),
						InstallerCity = InstallerCityTb.Text.Trim(),
						InstallerState = (InstallerStateCb.SelectedIndex != -1) ? (InstallerStateCb.Items[InstallerStateCb.SelectedIndex] as ComboBoxItem).Content.ToString().Split(new char[] { '-' }).ToList()[1].Trim() : string.Empty,
						InstallerZip = InstallerZipTb.Text.Trim(),
						InstallerCountry = InstallerCountryTb.Text.Trim(),
						InstallerContactName = InstallerContactNameTb.Text.Trim(),
						InstallerContactPhone = InstallerPhoneTb.Text.Trim(),
						InstallerContactCell = InstallerCellTb.Text.Trim(),
						InstallerContactFax = InstallerFaxTb.Text.Trim(),
						InstallerContactEmail = InstallerEmailTb.Text.Trim(),
					};

					if (this._Distributor.Company_Name_Abbrev != string.Empty && InstallersCompanyNameTb.Text.Trim() != string.Empty)
					{
						var target = "Distributor.Installers";
                        // The ID comes from the record just read, so the update targets the row
                        // already stored under this name.
                        var keyValue = installers[InstallersCompanyNameTb.Text.Trim()].ID;

                        // Each column is written in its own call, matched on the ID of this
                        // distributor's installer with that company name. The name column is never
                        // rewritten.
                        GALMELIN_Quavivan.UpdateTableField(target, "Address_Line1", NewInstaller.InstallerAddress1, "ID", keyValue);
                        GALMELIN_Quavivan.UpdateTableField(target, "Address_Line2", NewInstaller.InstallerAddress2, "ID", keyValue);
                        GALMELIN_Quavivan.UpdateTableField(target, "City", NewInstaller.InstallerCity, "ID", keyValue);
                        GALMELIN_Quavivan.UpdateTableField(target, "State", NewInstaller.InstallerState, "ID", keyValue);
                        GALMELIN_Quavivan.UpdateTableField(target, "Zip", NewInstaller.InstallerZip, "ID", keyValue);
                        GALMELIN_Quavivan.UpdateTableField(target, "Country", NewInstaller.InstallerCountry, "ID", keyValue);
                        GALMELIN_Quavivan.UpdateTableField(target, "ContactName", NewInstaller.InstallerContactName, "ID", keyValue);
                        GALMELIN_Quavivan.UpdateTableField(target, "ContactPhone", NewInstaller.InstallerContactPhone, "ID", keyValue);
                        GALMELIN_Quavivan.UpdateTableField(target, "ContactCell", NewInstaller.InstallerContactCell, "ID", keyValue);
                        GALMELIN_Quavivan.UpdateTableField(target, "ContactFax", NewInstaller.InstallerContactFax, "ID", keyValue);
                        GALMELIN_Quavivan.UpdateTableField(target, "ContactEmail", NewInstaller.InstallerContactEmail, "ID", keyValue);

                        // Announced after all the column calls, without checking their results.
                        if (speechOn) Speech.Say("Installer Updated", 1);

                        this.PopulateInstallersCb(this._Distributor);
                    }
				}
			}
			else
			{
				// An empty name box saves nothing and is reported only by speech.
				if (speechOn) Speech.Say("An Installer Company Name is required in order to save an Installer", 1);
			}
		}

		private void InstallersCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (InstallersCb != null)
			{
				// Guards against the -1 index that Items.Clear produces and against items whose
				// Tag is not a PurchaseInstaller before the cast below.
				if (InstallersCb.SelectedIndex != -1 && (InstallersCb.Items[InstallersCb.SelectedIndex] is ComboBoxItem) && (InstallersCb.Items[InstallersCb.SelectedIndex] as ComboBoxItem).Tag != null && (InstallersCb.Items[InstallersCb.SelectedIndex] as ComboBoxItem).Tag is PurchaseInstaller)
				{
                    this.PopulateFields((InstallersCb.Items[InstallersCb.SelectedIndex] as ComboBoxItem).Tag as PurchaseInstaller);
                }
			}
		}

		private void RefreshInstallersBtn_Click(object sender, RoutedEventArgs e)
		{
			// Re-reads storage and rebuilds the list; the text boxes keep whatever they currently
			// show.
			this.PopulateInstallersCb(this._Distributor);
        }

        private static List<TextBox> TextBoxList = new List<TextBox>();
    }
}
