using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using PurchaseManager.DataStructures;

namespace PurchaseManager.UI.Forms
{
    /// <summary>
    /// Interaction logic for DesignServicesForm2.xaml
    /// </summary>
    public partial class DesignServicesForm2 : Window
    {
        #region Button Row

        // The tool-bar buttons do what the menu commands of the same name do.
        private void NewBtn_Click(object sender, RoutedEventArgs e)
        {
            MenuItem_Click(new MenuItem { Tag = "New" }, e);
        }

        private void OpenBtn_Click(object sender, RoutedEventArgs e)
        {
            MenuItem_Click(new MenuItem { Tag = "Open Proposal" }, e);
        }

        private void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            MenuItem_Click(new MenuItem { Tag = "Save Proposal" }, e);
        }

        private void LoadProposalBtn_Click(object sender, RoutedEventArgs e)
        {
            MenuItem_Click(new MenuItem { Tag = "Load Proposal" }, e);
        }

        private void SaveDesignTabsBtn_Click(object sender, RoutedEventArgs e)
        {
            MenuItem_Click(new MenuItem { Tag = "Save KCD" }, e);
        }

        private void ProposalRequestPDFBtn_Click(object sender, RoutedEventArgs e)
        {
            MenuItem_Click(new MenuItem { Tag = "Print KCD to PDF" }, e);
        }

        /// <summary>
        /// Shows or hides the distributor and contact pickers; they are filled from the cached
        /// lists each time they are shown.
        /// </summary>
        private void DistributorDropdownBtn_Click(object sender, RoutedEventArgs e)
        {
            if (DistributorSelectionStack.Visibility == Visibility.Visible)
                DistributorSelectionStack.Visibility = Visibility.Collapsed;
            else
            {
                DistributorSelectionStack.Visibility = Visibility.Visible;
                PopulateCbDistributors(false, Distributor);
            }
        }

        private void ValidateBtn_Click(object sender, RoutedEventArgs e)
        {
            ValidateForm(true);
        }

        /// <summary>
        /// Writes the design-services (DC) PDF of the request on the form. The form data comes
        /// from GetDesignServicesDataFromForm, which validates the form first, so nothing is
        /// written while the form is not valid.
        /// </summary>
        private void CreateDesignServiceOutputPDF(bool validate)
        {
            DesignServicesData FormData = GetDesignServicesDataFromForm();
            if (FormData != null)
                ProposalConvertor.CreateDesignServiceOutputPDF(_MainWindow, FormData, _ActiveTitle);
        }

        #endregion

        #region Menu Commands

        private void TeamViewerCmd_Click(object sender, RoutedEventArgs e)
        {
            string FileName = PDU.Instance.BinariesPath + "Quavivan_TV_QS.exe";
            if (File.Exists(FileName)) Utilities.Utilities.Run(FileName, false, false, "");
        }

        private void ForceUpdateCmd_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = MessageBox.Show("Close PurchaseManager and Force Update?", "Force Update", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                string FileName = PDU.Instance.BinariesPath + "PDU\\PMForceUpdate.exe";
                if (File.Exists(FileName))
                {
                    Utilities.Utilities.Run(FileName, false, false, "-SILENT");
                    KillApp();
                }
                else
                    MessageBox.Show("PurchaseManager Update Software not found. Please contact Quavivan IT for assistance.", "Update Software Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #endregion

        #region Distributor Information

        private void RefreshDistributorsBtn_Click(object sender, RoutedEventArgs e)
        {
            PopulateCbDistributors(true, Distributor);
        }

        /// <summary>
        /// The chosen distributor becomes the request's distributor and its contacts fill the
        /// contact picker. Clearing the list also raises this, with nothing selected.
        /// </summary>
        private void CbDistributors_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cbDistributors.SelectedItem != null && _MainWindow.DistributorCompanies.ContainsKey(cbDistributors.SelectedItem.ToString()))
            {
                Distributor = _MainWindow.DistributorCompanies[cbDistributors.SelectedItem.ToString()];
                CompanyNameTb.Text = Distributor.Company_Name;
                CompanyAbbrevTb.Text = Distributor.Company_Name_Abbrev;
                PopulateCbContacts(Distributor.Company_Name);
            }
        }

        /// <summary>
        /// Fills the contact fields from the chosen contact, found by "First Last" as the picker
        /// lists it.
        /// </summary>
        private void CbDistributorContact_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cbDistributorContact.SelectedItem != null && _MainWindow.DistributorContacts.ContainsKey(Distributor.Company_Name))
            {
                string selectedContact = cbDistributorContact.SelectedItem.ToString();
                foreach (DistributorContactExt c in _MainWindow.DistributorContacts[Distributor.Company_Name])
                {
                    if (string.Format("{0} {1}", c.Contact_First_Name, c.Contact_Last_Name) == selectedContact)
                    {
                        FirstNameTb.Text = c.Contact_First_Name;
                        LastNameTb.Text = c.Contact_Last_Name;
                        PhoneTb.Text = c.Contact_Phone;
                        FaxTb.Text = c.Contact_Fax;
                        EmailTb.Text = c.Contact_Email;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Names are compared and written with only letters, digits, spaces, hyphens, periods and
        /// apostrophes kept, e.g. "Jo (Sales)" gives "Jo Sales".
        /// </summary>
        private static string ScrubString(string text)
        {
            return Regex.Replace(text, "[^0-9a-zA-Z .'-]+", string.Empty);
        }

        #endregion

        #region Project Information

        /// <summary>
        /// An OPTION request asks for the option number and a PHASE request for the phase, so
        /// only the matching picker is shown.
        /// </summary>
        private void RequestTypeCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            OptionCbStack.Visibility = Visibility.Collapsed;
            PhaseCbStack.Visibility = Visibility.Collapsed;

            if (RequestTypeCb.SelectedItem is ComboBoxItem item && item.Content != null)
            {
                if (item.Content.ToString().ToUpper() == "OPTION") OptionCbStack.Visibility = Visibility.Visible;
                if (item.Content.ToString().ToUpper() == "PHASE") PhaseCbStack.Visibility = Visibility.Visible;
            }
        }

        private void S1SystemTypeCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TriggerSystemTypeChanges(S1SystemTypeCb, StackH3);
        }

        /// <summary>
        /// A system type changes nothing on the form: a Revolution system only needs no post
        /// material when the form is validated (ValidateForm), so the post material row stays.
        /// </summary>
        private void TriggerSystemTypeChanges(ComboBox systemTypeCb, StackPanel postMaterialStack)
        {
        }

        /// <summary>
        /// Loose fill is measured in its own depths (the SurfacingDepthLF list), every other
        /// surfacing type in SurfacingDepth; the depth picker is shown once a type is chosen.
        /// A structure tab's type picker carries its depth picker and label in its Tag; the
        /// first structure uses S1SurfacingDepthCb.
        /// </summary>
        private void SurfacingTypeCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox surfacingTypeCb = sender as ComboBox;
            ComboBox depthCb = S1SurfacingDepthCb;
            TextBox depthLbl = S1SurfacingDepthLbl;
            if (surfacingTypeCb.Tag is List<object> depthControls)
            {
                depthCb = depthControls[0] as ComboBox;
                depthLbl = depthControls[1] as TextBox;
            }

            if (surfacingTypeCb.SelectedItem is ComboBoxItem item && item.Content != null)
            {
                if (item.Content.ToString() == "Loose Fill") GetComboBoxItemsFromDatabase("SurfacingDepthLF", depthCb);
                else GetComboBoxItemsFromDatabase("SurfacingDepth", depthCb);

                depthLbl.Visibility = Visibility.Visible;
                depthCb.Visibility = Visibility.Visible;
            }
        }

        #endregion

        #region Attachments

        private void CheckAttachmentsBtn_Click(object sender, RoutedEventArgs e)
        {
            if (CheckAttachments(false))
                MessageBox.Show("All attached files were found and stay within the 20MB limit.", "File Attachments", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// True when every attached file can still be read from where it was attached (as the
        /// submit uploads it from there) and the total stays within the 20MB limit. Unless silent,
        /// the files that fail are listed.
        /// </summary>
        private bool CheckAttachments(bool silent)
        {
            List<string> missingFiles = new List<string>();
            foreach (FileAttachmentInfoExt fi in AttachedFiles.Values)
            {
                string attachmentFullPath = $"{fi.DirectoryName}\\{fi.Filename}";
                if (!File.Exists(attachmentFullPath)) missingFiles.Add(attachmentFullPath);
            }
            bool withinLimit = _TotalAttachmentSize <= (20 * 1e+6);

            if (!silent && (missingFiles.Count > 0 || !withinLimit))
            {
                string message = string.Empty;
                if (missingFiles.Count > 0) message += $"These attached files cannot be found:\n{string.Join("\n", missingFiles)}\n\n";
                if (!withinLimit) message += $"The attachments ({Utilities.Utilities.GetFileSizeTextFromLength(_TotalAttachmentSize)}) exceed the 20MB file limit.";
                MessageBox.Show(message, "File Attachments", MessageBoxButton.OK, MessageBoxImage.Warning);
            }

            return missingFiles.Count == 0 && withinLimit;
        }

        #endregion
    }
}
