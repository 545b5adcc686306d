/*
 * Handles the purchase manager window's permissions button and its Customer Appreciation Box (CAB)
 * buttons. The permissions handler loads the claim users first, then opens the management dialog
 * only for an admin claim user or for the dev user named by the PDU singleton. The two copy
 * handlers check the CAB text boxes for text and ask before overwriting any of it, then hand the
 * copy to a match method. The clear handler blanks the CAB boxes and the state selection once the
 * user confirms.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace PurchaseManager.UI
{
    public partial class PurchaseManagerWindow
    {
        private async void ManagePermissionsBtn_Click(object sender, RoutedEventArgs e)
        {
            Forms.ManageClaimUsers manageClaimUsers = new Forms.ManageClaimUsers(_MainWindow, null);
            // ClaimUsers is read only after InitializeAsync completes, so the permission check
            // sees the loaded claim users.
            await manageClaimUsers.InitializeAsync();

            string UN = _MainWindow.UserInformation.User_Name;
            // ContainsKey guards the indexer, so a user name missing from ClaimUsers yields false
            // instead of throwing KeyNotFoundException.
            bool AdminUser = manageClaimUsers.ClaimUsers.ContainsKey(UN) && manageClaimUsers.ClaimUsers[UN].Admin;
            bool DevUser = DataStructures.PDU.Instance.DevUser == UN;
            
            // Either flag is enough, so the dev user gets in even without a claim-user entry.
            if (AdminUser | DevUser) manageClaimUsers.ShowDialog();
            else MessageBox.Show("You do not have permission to access this feature.", "Access Denied", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        private void CopyCustomerAddressBtn_Click(object sender, RoutedEventArgs e)
        {
            List<TextBox> cab_Addresses = new List<TextBox>() { CAB_CustomerOrgNameTb, CAB_AddressLine1Tb, CAB_CityTb, CAB_ZipTb, CAB_CountryTb, CAB_CustomerNameTb, CAB_CustomerPhoneTb, CAB_CustomerEmailTb };
            bool CAB_Existing = false;

            foreach (TextBox textBox in cab_Addresses)
            {
                if (textBox.Text != String.Empty) { CAB_Existing = true; break; }
            }

            if (CAB_Existing)
            {
                string message = $"Replace existing Customer Appreciation Box Information with the Customer Information?";
                MessageBoxResult MsgBoxResult = MessageBox.Show(message, "Update Customer Appreciation Box Information", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (MsgBoxResult == MessageBoxResult.Yes)
                {
                    MatchCustomerAddressInfo();
                }
            }
            else
            {
                // With every checked box empty there is nothing to overwrite, so the copy runs
                // without asking.
                MatchCustomerAddressInfo();
            }
        }

        private void CopyDeliveryAddressBtn_Click(object sender, RoutedEventArgs e)
        {
            List<TextBox> cab_Addresses = new List<TextBox>() { CAB_CustomerOrgNameTb, CAB_AddressLine1Tb, CAB_CityTb, CAB_ZipTb, CAB_CountryTb, CAB_CustomerNameTb, CAB_CustomerPhoneTb, CAB_CustomerEmailTb };
            bool CAB_Existing = false;

            // Same check as the customer copy handler; only the source that
            // MatchCABDeliverAddressInfo copies from differs.
            foreach(TextBox textBox in cab_Addresses)
            {
                if(textBox.Text != String.Empty) { CAB_Existing = true;  break; }
            }

            if(CAB_Existing)
            {
                string message = $"Replace existing Customer Appreciation Box Information with the Purchase Delivery Information?";
                MessageBoxResult MsgBoxResult = MessageBox.Show(message, "Update Customer Appreciation Box Information", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if(MsgBoxResult == MessageBoxResult.Yes)
                {
                    MatchCABDeliverAddressInfo();
                }
            }
            else
            {
                MatchCABDeliverAddressInfo();
            }
        }

        private void ClearCABInfoBtn_Click(object sender, RoutedEventArgs e)
        {
            List<TextBox> cab_Addresses = new List<TextBox>() { CAB_CustomerOrgNameTb, CAB_AddressLine1Tb, CAB_AddressLine2Tb, CAB_CityTb, CAB_ZipTb, CAB_CountryTb, CAB_CustomerNameTb, CAB_CustomerPhoneTb, CAB_CustomerEmailTb };

            string message = $"Clear Customer Appreciation Box Information?";
            // The prompt always appears, even when every box is already empty.
            MessageBoxResult MsgBoxResult = MessageBox.Show(message, "Clear CAB Information", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if(MsgBoxResult == MessageBoxResult.Yes)
            {
                foreach (TextBox textBox in cab_Addresses) { textBox.Text = string.Empty; }
                // Setting -1 leaves the state combo box with no selection rather than picking its
                // first entry.
                CAB_StateCb.SelectedIndex = -1;
            }
        }
    }
}
