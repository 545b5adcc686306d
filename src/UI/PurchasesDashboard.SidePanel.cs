/*
 * Handles the purchases dashboard's side panel: cancelling a purchase from a row button, showing a
 * hovered row's details, and drawing the status progression bar. Cancelling loads every related
 * record for the purchase, copies each one into a matching ".Cancelled" table, and only when all
 * nine copies succeed deletes the live rows, writes a change log, opens an email dialog and reruns
 * the search. Hovering a row fills the information panel and colors the progression through
 * UpdateStatusProgression. Leaving the row clears the panel and redraws the bar with an empty
 * status. The handlers share the window's TableCb, _ReportLinetems, _FileAttachmentsByPurchaseID
 * and the named panel controls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

using StringHelper;

using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;

namespace PurchaseManager.UI {
    /// <summary>
    /// Interaction logic for PurchasesDashboard.xaml
    /// </summary>
    public partial class PurchasesDashboard : Window
    {
        /// <summary>
        /// Click handler for a row's cancel button; the button's Tag must carry the PurchasesExt
        /// for that row, and any other sender or Tag type makes the handler do nothing.
        /// </summary>
        private void CancelPurchaseBtn_Click(object sender, RoutedEventArgs e) {
            if (sender is Button) {
                // Read before the slow loads below, so the table chosen when the button was
                // clicked decides whether the cancellation is written; index 0 counts as the
                // purchases table.
                var purchasesTableSelected = TableCb.SelectedIndex == 0;

                var button = sender as Button;
                if(button.Tag is PurchasesExt) {
                    var purchase = button.Tag as PurchasesExt;

                    // Each related record set is loaded in turn and fetched again after
                    // Utilities.ThreadDelay for as long as the call returns null, so null means
                    // not yet available and the handler does not move on until every set has been
                    // loaded.
                    purchase.Detail = GALMELIN_Operations.GetPurchasesDetails("PurchasesDetail", purchase.PurchaseID, true, true, false, false);
                    while(purchase.Detail == null) {
                        Utilities.Utilities.ThreadDelay();
                        purchase.Detail = GALMELIN_Operations.GetPurchasesDetails("PurchasesDetail", purchase.PurchaseID, true, true, false, false);
                    }

                    purchase.DeliveryData = GALMELIN_Operations.GetDeliveryDataByPurchaseID("PurchasesDelivery", purchase.PurchaseID);
                    while(purchase.DeliveryData == null) {
                        Utilities.Utilities.ThreadDelay();
                        purchase.DeliveryData = GALMELIN_Operations.GetDeliveryDataByPurchaseID("PurchasesDelivery", purchase.PurchaseID);
                    }

                    purchase.CustomerInformation = GALMELIN_Operations.GetCustomerDataByPurchaseID("PurchasesCustomer", purchase.PurchaseID);
                    while(purchase.CustomerInformation == null) {
                        Utilities.Utilities.ThreadDelay();
                        purchase.CustomerInformation = GALMELIN_Operations.GetCustomerDataByPurchaseID("PurchasesCustomer", purchase.PurchaseID);
                    }

                    purchase.InstallData = GALMELIN_Operations.GetInstallDataByPurchaseID("PurchasesInstall", purchase.PurchaseID);
                    while(purchase.InstallData == null) {
                        Utilities.Utilities.ThreadDelay();
                        purchase.InstallData = GALMELIN_Operations.GetInstallDataByPurchaseID("PurchasesInstall", purchase.PurchaseID);
                    }

                    purchase.InstallerData = GALMELIN_Operations.GetInstallerByPurchaseID("PurchasesInstaller", purchase.PurchaseID);
                    while(purchase.InstallerData == null) {
                        Utilities.Utilities.ThreadDelay();
                        purchase.InstallerData = GALMELIN_Operations.GetInstallerByPurchaseID("PurchasesInstaller", purchase.PurchaseID);
                    }

                    // Parts are loaded once but feed two cancelled tables further down,
                    // PurchasesParts and PurchasesPartsDetail.
                    purchase.Parts = GALMELIN_Operations.GetPurchasesParts("PurchasesParts", purchase.PurchaseID);
                    while(purchase.Parts == null) {
                        Utilities.Utilities.ThreadDelay();
                        purchase.Parts = GALMELIN_Operations.GetPurchasesParts("PurchasesParts", purchase.PurchaseID);
                    }

                    purchase.FileAttachments = GALMELIN_Operations.GetPurchasesFileAttachments("PurchasesAttachedFiles", purchase.PurchaseID);
                    while(purchase.FileAttachments == null) {
                        Utilities.Utilities.ThreadDelay();
                        purchase.FileAttachments = GALMELIN_Operations.GetPurchasesFileAttachments("PurchasesAttachedFiles", purchase.PurchaseID);
                    }

                    // The check is case-sensitive and matches any status containing "Pending":
                    // "Pending", "Pending Freight" and "Pending Parts" pass, while "Accepted" or
                    // "Shipped" take the else branch.
                    if(purchase.Status.Contains("Pending")) {
                        var msg = string.Format("Are you sure you want to cancel the purchase {0} ({1})?", purchase.ProjectName, purchase.PurchaseID);
                        var result = MessageBox.Show(msg, "Cancel Purchase", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if(result == MessageBoxResult.Yes) {
                            // When the saved table is selected instead, confirming with Yes writes
                            // nothing and the handler ends here.
                            if(purchasesTableSelected) {
                                var tableErrors = new List<string>();
                                var purchaseID = purchase.PurchaseID;

                                // The cancellation stamp comes from the SQL server clock rather
                                // than the local machine's.
                                var datetime = GALMELIN_Operations.GetSQLServerTime();

                                // The old status is kept after the pipe, so "Pending Parts"
                                // becomes "Cancelled <server time>|Pending Parts" and the prior
                                // state is still readable in the cancelled row.
                                purchase.Status = string.Format("Cancelled {0}|{1}", datetime.ToString(), purchase.Status);

                                // The nine writes run in a fixed order and all of them run even if
                                // one fails; each result's list index (0 for Purchases through 8
                                // for PurchasesAttachedFiles) is what the checks below rely on, so
                                // a new write must be added both here and to the checks in
                                // matching position.
                                tableErrors.Add(GALMELIN_Operations.CreatePurchasesRow(purchase, "Purchases.Cancelled"));
                                tableErrors.Add(GALMELIN_Operations.CreatePurchasesInstallRow(purchase.InstallData, "PurchasesInstall.Cancelled"));
                                tableErrors.Add(GALMELIN_Operations.CreatePurchasesInstallerRow(purchase.InstallerData, "PurchasesInstaller.Cancelled"));
                                tableErrors.Add(GALMELIN_Operations.CreatePurchasesCustomerRow(purchase.CustomerInformation, "PurchasesCustomer.Cancelled"));
                                tableErrors.Add(GALMELIN_Operations.CreatePurchasesDeliveryRow(purchase.DeliveryData, "PurchasesDelivery.Cancelled", true));
                                tableErrors.Add(GALMELIN_Operations.CreatePurchasesDetailRow(purchaseID, purchase.Detail, false, "PurchasesDetail.Cancelled"));
                                tableErrors.Add(GALMELIN_Operations.CreatePurchasesPartsRow(purchaseID, purchase.Parts, "PurchasesParts.Cancelled"));
                                tableErrors.Add(GALMELIN_Operations.CreatePurchasesPartsDetailRow(purchaseID, purchase.Parts, "PurchasesPartsDetail.Cancelled"));
                                tableErrors.Add(GALMELIN_Operations.CreatePurchasesAttachedFilesRow(purchaseID, purchase.FileAttachments, "PurchasesAttachedFiles.Cancelled"));

                                // The checks below treat an empty result string as a successful
                                // write; any other text is the error and is shown in its own
                                // message box, so several failing tables give several boxes one
                                // after another.
                                var errors = false;

                                if(tableErrors[0] != string.Empty) {
                                    errors = true;
                                    var msgHeader = string.Format("Error Writing to SQL Table: {0}", "Purchases.Cancelled");
                                    var messageBoxResult = MessageBox.Show(tableErrors[0], msgHeader);
                                }

                                if(tableErrors[1] != string.Empty) {
                                    errors = true;
                                    var msgHeader = string.Format("Error Writing to SQL Table: {0}", "PurchasesInstall.Cancelled");
                                    var messageBoxResult = MessageBox.Show(tableErrors[1], msgHeader);
                                }

                                if(tableErrors[2] != string.Empty) {
                                    errors = true;
                                    var msgHeader = string.Format("Error Writing to SQL Table: {0}", "PurchasesInstaller.Cancelled");
                                    var messageBoxResult = MessageBox.Show(tableErrors[2], msgHeader);
                                }

                                if(tableErrors[3] != string.Empty) {
                                    errors = true;
                                    var msgHeader = string.Format("Error Writing to SQL Table: {0}", "PurchasesCustomer.Cancelled");
                                    var messageBoxResult = MessageBox.Show(tableErrors[3], msgHeader);
                                }

                                if(tableErrors[4] != string.Empty) {
                                    errors = true;
                                    var msgHeader = string.Format("Error Writing to SQL Table: {0}", "PurchasesDelivery.Cancelled");
                                    var messageBoxResult = MessageBox.Show(tableErrors[4], msgHeader);
                                }

                                if(tableErrors[5] != string.Empty) {
                                    errors = true;
                                    var msgHeader = string.Format("Error Writing to SQL Table: {0}", "PurchasesDetail.Cancelled");
                                    var messageBoxResult = MessageBox.Show(tableErrors[5], msgHeader);
                                }

                                if(tableErrors[6] != string.Empty) {
                                    errors = true;
                                    var msgHeader = string.Format("Error Writing to SQL Table: {0}", "PurchasesParts.Cancelled");
                                    var messageBoxResult = MessageBox.Show(tableErrors[6], msgHeader);
                                }

                                if(tableErrors[7] != string.Empty) {
                                    errors = true;
                                    var msgHeader = string.Format("Error Writing to SQL Table: {0}", "PurchasesPartsDetail.Cancelled");
                                    var messageBoxResult = MessageBox.Show(tableErrors[7], msgHeader);
                                }

                                if(tableErrors[8] != string.Empty) {
                                    errors = true;
                                    var msgHeader = string.Format("Error Writing to SQL Table: {0}", "PurchasesAttachedFiles.Cancelled");
                                    var messageBoxResult = MessageBox.Show(tableErrors[8], msgHeader);
                                }

                                // The live rows are deleted only when all nine cancelled copies
                                // reported success, so a failed copy never leaves a purchase with
                                // neither a live row nor a cancelled one.
                                if(!errors) {
                                    // The purchase ID is trimmed before deletion, so IDs stored
                                    // with padding still match; the same call clears every live
                                    // table that a cancelled copy was written for above.
                                    GALMELIN_Operations.DeleteRecordsforProductID(purchase.PurchaseID.Trim(), "Purchases", "PurchasesDetail", "PurchasesInstall", "PurchasesInstaller", "PurchasesDelivery", "PurchasesParts", "PurchasesPartsDetail", string.Empty, "PurchasesAttachedFiles", "PurchasesCustomer");

                                    // The log line names the purchase, its project and the
                                    // signed-in user's name taken from the main window.
                                    var log = string.Format("{0} ({1}) was Cancelled by {2} using the Purchases Dashboard.", purchase.PurchaseID, purchase.ProjectName, _MainWindow.UserInformation.User_Name);
                                    GALMELIN_Operations.CreateChangeLogEntries(purchase.PurchaseID, log, _MainWindow);

                                    // Removal from _ReportLinetems is attempted and any exception
                                    // it throws is ignored, so the email and refresh steps still
                                    // run.
                                    try {
                                        _ReportLinetems.Remove(purchase);
                                    }catch { }

                                    // The signed-in user's contact record is fetched by Contact_ID
                                    // and retried after a delay while it is null, giving the To
                                    // address for the notice.
                                    var cu = GALMELIN_Quavivan.GetDistributorContactByID(PDU.Instance.DistributorContactsTable, _MainWindow.UserInformation.Contact_ID);
                                    while(cu == null) {
                                        Utilities.Utilities.ThreadDelay();
                                        cu = GALMELIN_Quavivan.GetDistributorContactByID(PDU.Instance.DistributorContactsTable, _MainWindow.UserInformation.Contact_ID);
                                    }

                                    var fullName = string.Format("{0} {1}", cu.Contact_First_Name, cu.Contact_Last_Name);
                                    var email = cu.Contact_Email;

                                    // The notice goes to the user who cancelled, using the
                                    // contact's first and last name joined with a space.
                                    var ed = new EmailData {
                                        ToList = new List<(string, string)> { (fullName, email) },
                                        Subject = "Quavivan Purchase Cancelled"
                                    };

                                    // The CC entry is added after the object is built, so the
                                    // composer receives both the To and CC lists.
                                    ed.CCList.Add((_MainWindow.NS.OFName, _MainWindow.NS.OFEmail));

                                    // ShowDialog is modal, so ProjectSearch below runs only after
                                    // the email window closes and then reloads the list without
                                    // the cancelled purchase.
                                    var emailWindow = new EmailComposer(_MainWindow, purchase, ed, false, string.Empty, false, string.Empty, string.Empty);
                                    emailWindow.ShowDialog();

                                    ProjectSearch();
                                }
                                else {
                                    // This branch runs when at least one write failed; the delete,
                                    // change log and search refresh are skipped, so the live rows
                                    // stay in place next to whichever cancelled copies did get
                                    // written, and the error list goes with the purchase into the
                                    // email data.
                                    var emailData = new EmailData {
                                        ToList = new List<(string name, string Email)> { ("Alex Morgan", "alex.morgan@mail.example") }
                                    };

                                    emailData.Subject = "Purchase Manager Dashboard Error";
                                    var emailWindow = new EmailComposer(_MainWindow, tableErrors, purchase, emailData);
                                }
                            }
                        }
                    }
                    else {
                        var msg = string.Format("You cannot cancel the purchase {0} ({1}) because the status is no longer Pending. Please contact Quavivan so that it can be cancelled properly.", purchase.ProjectName, purchase.PurchaseID);
                    }
                }
            }
        }

        /// <summary>
        /// Empties the information panel's text fields and hides it; background colors set during
        /// hover are left as they are and are set again on the next hover.
        /// </summary>
        private void ClearInformationStack() {
            InformationStack.Visibility = Visibility.Hidden;

            PRNameTb.Text = string.Empty;
            PurchaseIDTb.Text = string.Empty;
            ContactNameTb.Text = string.Empty;
            ProjectNumberTb.Text = string.Empty;
            KCDFilenameTb.Text = string.Empty;
            CustomComponentsTb.Text = string.Empty;
            RevisionsTb.Text = string.Empty;
            ThirdPartyTb.Text = string.Empty;
            PromoCodesTb.Text = string.Empty;
            AwaitingPartsTb.Text = string.Empty;
            PromotionTb.Text = string.Empty;
            EstShipDateTb.Text = string.Empty;
            HoldToDateTb.Text = string.Empty;
            AdjShipDateTb.Text = string.Empty;
            ShipDateTb.Text = string.Empty;
            ShipperTb.Text = string.Empty;
            TrackingNumTb.Text = string.Empty;
            DesignTabsTotalTb.Text = string.Empty;
            PartsTotalTb.Text = string.Empty;
            FreightEstTb.Text = string.Empty;
            FreightFinalTb.Text = string.Empty;
            FileCountTb.Text = string.Empty;
            FileAttachmentsTb.Text = string.Empty;
            PurchaseNotesTb.Text = string.Empty;
        }

        /// <summary>
        /// Fills the side panel for a hovered row and marks that row light blue; the row itself is
        /// turned back to white by LineItemStack_MouseLeave.
        /// </summary>
        private void UpdateGraySideColumn(PurchasesExt purchase, StackPanel targetRow) {
            targetRow.Background = System.Windows.Media.Brushes.LightBlue;

            // Cached attachments for this purchase ID replace the purchase's own list when
            // present, so the count and filenames below come from the cache first.
            if(_FileAttachmentsByPurchaseID.ContainsKey(purchase.PurchaseID))
                purchase.FileAttachments = _FileAttachmentsByPurchaseID[purchase.PurchaseID];

            InformationStack.Visibility = Visibility.Visible;

            ContactNameTb.Text = purchase.ContactName;
            PRNameTb.Text = purchase.ProjectName;
            PurchaseIDTb.Text = purchase.PurchaseID;
            SONumberTb.Text = purchase.SONumber;
            PONumberTb.Text = purchase.ProjectPONum;
            ProjectNumberTb.Text = purchase.ProjectNumber;
            KCDFilenameTb.Text = purchase.KCDFilename;
            // Yes/No flags use a color code: red on white for items that need attention (custom
            // components, third party, backorder), green for favourable ones (promo codes,
            // awaiting parts), and transparent on black for No.
            CustomComponentsTb.Text = (purchase.HasCustom) ? "Yes" : "No";
            if(CustomComponentsTb.Text == "Yes") {
                CustomComponentsTb.Background = System.Windows.Media.Brushes.Red;
                CustomComponentsTb.Foreground = System.Windows.Media.Brushes.White;
            }
            else {
                CustomComponentsTb.Background = System.Windows.Media.Brushes.Transparent;
                CustomComponentsTb.Foreground = System.Windows.Media.Brushes.Black;
            }
            // Shows the number of revisions; an empty list shows "0".
            RevisionsTb.Text = (purchase.RevisionsList.Count > 0) ? purchase.RevisionsList.Count.ToString() : "0";
            if(RevisionsTb.Text == "Yes") {
                RevisionsTb.Background = System.Windows.Media.Brushes.Green;
                RevisionsTb.Foreground = System.Windows.Media.Brushes.White;
            }
            else {
                RevisionsTb.Background = System.Windows.Media.Brushes.Transparent;
                RevisionsTb.Foreground = System.Windows.Media.Brushes.Black;
            }

            ThirdPartyTb.Text = (purchase.HasThirdParty) ? "Yes" : "No";
            if(ThirdPartyTb.Text == "Yes") {
                ThirdPartyTb.Background = System.Windows.Media.Brushes.Red;
                ThirdPartyTb.Foreground = System.Windows.Media.Brushes.White;
            }
            else {
                ThirdPartyTb.Background = System.Windows.Media.Brushes.Transparent;
                ThirdPartyTb.Foreground = System.Windows.Media.Brushes.Black;
            }

            // Backorder takes precedence over awaiting parts: a backordered purchase gets the
            // label "B/O" with a red "Yes", otherwise the label becomes "A/P" and shows
            // AwaitingParts in green or "No".
            if(purchase.IsBackorder) {
                AwaitingPartsLblTb.Text = "B/O";
                AwaitingPartsTb.Text = (purchase.IsBackorder) ? "Yes" : "No";

                if(AwaitingPartsTb.Text == "Yes") {
                    AwaitingPartsTb.Background = System.Windows.Media.Brushes.Red;
                    AwaitingPartsTb.Foreground = System.Windows.Media.Brushes.White;
                }
                else {
                    AwaitingPartsTb.Background = System.Windows.Media.Brushes.Transparent;
                    AwaitingPartsTb.Foreground = System.Windows.Media.Brushes.Black;
                }
            }
            else {
                AwaitingPartsLblTb.Text = "A/P";
                AwaitingPartsTb.Text = (purchase.AwaitingParts) ? "Yes" : "No";
                if(AwaitingPartsTb.Text == "Yes") {
                    AwaitingPartsTb.Background = System.Windows.Media.Brushes.Green;
                    AwaitingPartsTb.Foreground = System.Windows.Media.Brushes.White;
                }
                else {
                    AwaitingPartsTb.Background = System.Windows.Media.Brushes.Transparent;
                    AwaitingPartsTb.Foreground = System.Windows.Media.Brushes.Black;
                }
            }

            PromoCodesTb.Text = (purchase.HasPromoCodes) ? "Yes" : "No";
            if(PromoCodesTb.Text == "Yes") {
                PromoCodesTb.Background = System.Windows.Media.Brushes.Green;
                PromoCodesTb.Foreground = System.Windows.Media.Brushes.White;
            }
            else {
                PromoCodesTb.Background = System.Windows.Media.Brushes.Transparent;
                PromoCodesTb.Foreground = System.Windows.Media.Brushes.Black;
            }

            // An empty promotion selection shows "---"; any other value is shown as it stands.
            PromotionTb.Text = (purchase.PromoBoxSelection == string.Empty) ? "---" : purchase.PromoBoxSelection;
            EstShipDateTb.Text = (purchase.ProjectEstShipDate != string.Empty) ? purchase.ProjectEstShipDate : "---";
            // Date text containing "1900" is treated as an unset date, so a stored value such as
            // "1/1/1900 12:00:00 AM" shows "---" just like an empty string.
            HoldToDateTb.Text = (purchase.HoldToDate != string.Empty && !purchase.HoldToDate.Contains("1900")) ? purchase.HoldToDate : "---";
            // Only the part before the first space is kept, so a value of the form "<date> <time>"
            // shows just "<date>".
            AdjShipDateTb.Text = (purchase.AdjShipDate != string.Empty && !purchase.AdjShipDate.Contains("1900")) ? string.Format(purchase.AdjShipDate.Split(' ')[0]) : "---";
            // A ship date is shown only when the status is Shipped, compared without regard to
            // case; any other status shows "---" even if a ship time is stored.
            if(purchase.Status.ToUpper() == "SHIPPED")
                ShipDateTb.Text = (purchase.ShipDateTime != string.Empty && !purchase.ShipDateTime.Contains("1900")) ? string.Format(purchase.ShipDateTime.Split(' ')[0]) : "---";
            else
                ShipDateTb.Text = "---";

            ShipperTb.Text = (purchase.ShippingCompany != string.Empty) ? purchase.ShippingCompany : "---";
            TrackingNumTb.Text = (purchase.TrackingNumber != string.Empty) ? purchase.TrackingNumber : "---";
            // Money fields are shown through Numbers.ConvertToCurrencyText, not as raw numbers.
            DesignTabsTotalTb.Text = Numbers.ConvertToCurrencyText(purchase.DesignTabsTotal);
            PartsTotalTb.Text = Numbers.ConvertToCurrencyText(purchase.PartsTotal);
            FreightEstTb.Text = Numbers.ConvertToCurrencyText(purchase.FreightEstimate);
            FreightFinalTb.Text = Numbers.ConvertToCurrencyText(purchase.FreightFinal);
            // FileAttachments must not be null here, since its Count is read; each entry's Value
            // supplies a filename.
            FileCountTb.Text = purchase.FileAttachments.Count.ToString();
            FileAttachmentsTb.Text = "---";
            // With attachments, each filename is added on its own line followed by a newline; with
            // none the field keeps "---".
            if(purchase.FileAttachments.Count > 0) {
                FileAttachmentsTb.Text = string.Empty;
                foreach(var attachment in purchase.FileAttachments) {
                    FileAttachmentsTb.Text += string.Format("{0}\n", attachment.Value.Filename);
                }
            }

            // Customer notes take priority and are highlighted yellow at 12 point; when they are
            // empty the project notes are shown instead, transparent at 9 point, at the same 180
            // height.
            if(purchase.CustomerNotes != string.Empty) {
                PurchaseNotesTb.Text = purchase.CustomerNotes;
                if(purchase.CustomerNotes != string.Empty) {
                    PurchaseNotesTb.Background = System.Windows.Media.Brushes.Yellow;
                    PurchaseNotesTb.FontSize = 12.0;
                    PurchaseNotesTb.Height = 180;
                }
            }
            else {
                PurchaseNotesTb.Text = purchase.ProjectNotes;
                PurchaseNotesTb.Background = System.Windows.Media.Brushes.Transparent;
                PurchaseNotesTb.FontSize = 9.0;
                PurchaseNotesTb.Height = 180;
            }

            // The status is trimmed first, because the progression switches compare whole strings
            // and padding would match no stage.
            UpdateStatusProgression(purchase.Status.Trim());
        }

        /// <summary>
        /// Undoes the hover: the row goes back to white, the selection text is cleared, and the
        /// notes box returns to 9 point, transparent and height 105 before the panel is cleared.
        /// </summary>
        private void LineItemStack_MouseLeave(object sender, MouseEventArgs e) {
            if(sender is StackPanel) {
                var stack = sender as StackPanel;

                stack.Background = System.Windows.Media.Brushes.White;

                Purchase_SelectionTb.Text = string.Empty;

                PurchaseNotesTb.Background = System.Windows.Media.Brushes.Transparent;
                PurchaseNotesTb.FontSize = 9.0;
                PurchaseNotesTb.Height = 105;
                
                ClearInformationStack();

                // An empty status resets every stage to gray, shows the default pending stack and
                // puts back the default accepted label.
                UpdateStatusProgression(string.Empty);
            }
        }

        /// <summary>
        /// Hovering a row whose Tag holds a PurchasesExt fills the side panel for it; rows with any
        /// other Tag are ignored.
        /// </summary>
        private void LineItemStack_MouseEnter(object sender, MouseEventArgs e) {
            if(sender is StackPanel) {
                var stack = sender as StackPanel;
                if(stack != null) {
                    if(stack.Tag is PurchasesExt) {
                        var stackPurchase = stack.Tag as PurchasesExt;
                        UpdateGraySideColumn(stackPurchase, stack);
                    }
                }
            }
        }

        /// <summary>
        /// Pressing a row copies its purchase ID into the ID search box, leaving the search itself
        /// to whatever acts on that box.
        /// </summary>
        private void LineItemStack_MouseDown(object sender, MouseButtonEventArgs e) {
            if(sender is StackPanel) {
                var savedTableSelected = TableCb.SelectedIndex == 1;
                var stack = sender as StackPanel;
                if(stack.Tag is PurchasesExt) {
                    var stackPurchase = stack.Tag as PurchasesExt;
                    PurchaseIDSearchTb.Text = stackPurchase.PurchaseID;
                }
            }
        }

        /// <summary>
        /// Redraws the status progression bar: every stage is first reset to gray at 0.7 opacity,
        /// then three separate switches each light up at most one stage at full opacity. The status
        /// is upper-cased before each switch, so matching ignores case but needs the whole text to
        /// match; "Pending Freight" lights the pending stage orange, leaves the accepted label at
        /// its default and matches no stage in the third switch.
        /// </summary>
        private void UpdateStatusProgression(string status) {
            var yellow = GraphicsHelper.Converter.GetBrushFromHexString("#FFFFD02B");
            var lightGreen = System.Windows.Media.Brushes.LightGreen;
            var lightBlue = System.Windows.Media.Brushes.LightBlue;
            var orange = System.Windows.Media.Brushes.Orange;
            var salmon = System.Windows.Media.Brushes.Salmon;
            var gray = System.Windows.Media.Brushes.Gray;

            var polys = new List<Polygon> { SubmitPoly, PendingPoly, AcceptedPoly, DesignRevStartPoly, DesignRevCompletePoly, OrderRevStartPoly, OrderRevCompletePoly, ReleasedPoly, OnDockPoly, ShippedPoly };

            // The reset is needed because stage colors from the previous hover persist on the
            // shared controls.
            foreach(var poly in polys) {
                poly.Stroke = gray;
                poly.Fill = gray;
            }

            var grids = new List<Grid> { SubmitGrid, PendingGrid, AcceptedGrid, DesignRevStartGrid, DesignRevCompleteGrid, OrderRevStartGrid, OrderRevCompleteGrid, ReleasedGrid, OnDockGrid, ShippedGrid };
            foreach(var grid in grids)
                grid.Opacity = 0.7;

            // The pending stage's text block is shown only for the three pending variants, plain
            // pending in yellow and the freight or parts variants in orange; every other status
            // shows PengingStack in its place.
            switch(status.ToUpper()) {
                case "PENDING":
                    PendingTb.Visibility = Visibility.Visible;
                    PendingTb.Text = "Pending";
                    PengingStack.Visibility = Visibility.Hidden;
                    PendingPoly.Stroke = yellow;
                    PendingPoly.Fill = yellow;
                    PendingGrid.Opacity = 1.0;
                    break;
                case "PENDING FREIGHT":
                    PendingTb.Visibility = Visibility.Visible;
                    PendingTb.Text = string.Format("Pending\nFreight");
                    PengingStack.Visibility = Visibility.Hidden;
                    PendingPoly.Stroke = orange;
                    PendingPoly.Fill = orange;
                    PendingGrid.Opacity = 1.0;
                    break;
                case "PENDING PARTS":
                    PendingTb.Visibility = Visibility.Visible;
                    PendingTb.Text = string.Format("Pending\nParts");
                    PengingStack.Visibility = Visibility.Hidden;
                    PendingPoly.Stroke = orange;
                    PendingPoly.Fill = orange;
                    PendingGrid.Opacity = 1.0;
                    break;
                default:
                    PendingTb.Visibility = Visibility.Hidden;
                    PengingStack.Visibility = Visibility.Visible;
                    break;
            }

            // Rejected, On Hold and Cancelled all use salmon and differ only in label; the default
            // sets the label text again because an earlier call may have left "Rejected" or
            // another label on the shared text block.
            switch(status.ToUpper()) {
                case "ACCEPTED":
                    AcceptedTb.Text = string.Format("Accepted");
                    AcceptedPoly.Stroke = lightGreen;
                    AcceptedPoly.Fill = lightGreen;
                    AcceptedGrid.Opacity = 1.0;
                    break;
                case "REJECTED":
                    AcceptedTb.Text = string.Format("Rejected");
                    AcceptedPoly.Stroke = salmon;
                    AcceptedPoly.Fill = salmon;
                    AcceptedGrid.Opacity = 1.0;
                    break;
                case "ON HOLD":
                    AcceptedTb.Text = string.Format("On Hold");
                    AcceptedPoly.Stroke = salmon;
                    AcceptedPoly.Fill = salmon;
                    AcceptedGrid.Opacity = 1.0;
                    break;
                case "CANCELLED":
                    AcceptedTb.Text = string.Format("Cancelled");
                    AcceptedPoly.Stroke = salmon;
                    AcceptedPoly.Fill = salmon;
                    AcceptedGrid.Opacity = 1.0;
                    break;
                default:
                    AcceptedTb.Text = string.Format("Accepted\nor\nRejected");
                    break;
            }

            // Each later stage lights only on its exact status, with no default, so a status such
            // as "ON DOCK" highlights only that one stage and earlier stages stay gray.
            switch(status.ToUpper()) {
                case "DESIGN REVIEW IN-PROCESS":
                    DesignRevStartPoly.Stroke = lightBlue;
                    DesignRevStartPoly.Fill = lightBlue;
                    DesignRevStartGrid.Opacity = 1.0;
                    break;
                case "DESIGN REVIEW COMPLETE":
                    DesignRevCompletePoly.Stroke = lightBlue;
                    DesignRevCompletePoly.Fill = lightBlue;
                    DesignRevCompleteGrid.Opacity = 1.0;
                    break;
                case "ORDER REVIEW IN-PROCESS":
                    OrderRevStartPoly.Stroke = yellow;
                    OrderRevStartPoly.Fill = yellow;
                    OrderRevStartGrid.Opacity = 1.0;
                    break;
                case "ORDER REVIEW COMPLETE":
                    OrderRevCompletePoly.Stroke = yellow;
                    OrderRevCompletePoly.Fill = yellow;
                    OrderRevCompleteGrid.Opacity = 1.0;
                    break;
                case "RELEASED":
                    ReleasedPoly.Stroke = yellow;
                    ReleasedPoly.Fill = yellow;
                    ReleasedGrid.Opacity = 1.0;
                    break;
                case "ON DOCK":
                    OnDockPoly.Stroke = yellow;
                    OnDockPoly.Fill = yellow;
                    OnDockGrid.Opacity = 1.0;
                    break;
                case "SHIPPED":
                    ShippedPoly.Stroke = yellow;
                    ShippedPoly.Fill = yellow;
                    ShippedGrid.Opacity = 1.0;
                    break;
            }
        }
    }
}
