/*
 * Saves, submits and back-orders purchases from the purchase window, and picks which summary
 * components to apply points to. The points methods read each row of PurchaseSummaryStack, turn
 * its tagged design-tab data into PointsData, and pass that list to FindBestCombinationOfPoints, a
 * 0/1 knapsack that uses as many points as possible without going over the total. SavePurchase and
 * SubmitBackorder both build a PurchasesExt through CreatePurchaseData and write it across a fixed
 * set of SQL tables, one insert call per table. Each call's error text is kept in call order, and
 * an empty string means success. Saves go to tables with a ".Saved" suffix and must have a unique
 * project number; a backorder writes to the live tables and marks its reference purchase "Shipped
 * with Backorder".
 */
using System;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Image = System.Windows.Controls.Image;

using Newtonsoft.Json;
using Renci.SshNet;
using PurchaseManager.Utilities;
using Utilities = PurchaseManager.Utilities.Utilities;
using PurchaseManager.DataStructures;
using MySql.Data.MySqlClient;
using System.Windows.Controls;
using PurchaseManager.UI.Helpers;
using Renci.SshNet.Messages;

namespace PurchaseManager.UI {
   /// <summary>
   /// Interaction logic for PurchaseManagerWindow.xaml
   /// </summary>
   public partial class PurchaseManagerWindow : Window {

      /// <summary>
      /// Builds one PointsData per summary row and returns the combination chosen by
      /// FindBestCombinationOfPoints for the total points. It returns null when the total points
      /// text does not parse to a positive number or when no row produces a component. With verbose
      /// set, it also shows the suggestion or a "no solution" message.
      /// </summary>
      private List<PointsData> GetBestPointsCombination(bool verbose) {
         // Stays null when the points total is not positive or no row yields a component, so
         // callers must check for null.
         List<PointsData> ReturnValue = null;
         // Grows as rows are read: each GetPointsDataFromDesignTabInfo call gets the current list
         // and hands back the one the next row will use.
         List<Guid> ignoreList = new();
         // A failed parse leaves 0, so non-numeric or empty text in the total box takes the "No
         // Points available" branch.
         int.TryParse(TotalPointsTb.Text.Trim(), out int totalPoints);
         int.TryParse(PointsAvailableTb.Text.Trim(), out int availPoints);
         int.TryParse(SpentPointsTb.Text.Trim(), out int usedPoints);
         double totalSavings = StringHelper.Numbers.GetDoubleFromCurrency(SavingsTb.Text.Trim());

         if (totalPoints > 0) {
            List<PointsData> componentsList = new();

            // Each summary row is a StackPanel; only rows whose eleventh child (index 10) is a
            // ToggleButton are read.
            foreach (var child in PurchaseSummaryStack.Children) {
               if (child is StackPanel && (child as StackPanel).Children[10] is System.Windows.Controls.Primitives.ToggleButton) {
                  var ctrl = (child as StackPanel).Children[10] as System.Windows.Controls.Primitives.ToggleButton;

                  // The toggle's Tag carries the row's data as a list: index 0 is the
                  // DesignTabInformation and index 1 its dictionary key string.
                  if (ctrl.Tag is List<object>) {
                     var data = ctrl.Tag as List<object>;
                     DesignTabInformation designTabInfo = data[0] as DesignTabInformation;
                     string dictionaryKey = data[1] as string;

                     if (designTabInfo != null) {
                        // The out argument replaces ignoreList, so IDs gathered from earlier rows
                        // carry into every later call.
                        PointsData componentInfo = GetPointsDataFromDesignTabInfo(designTabInfo, dictionaryKey, ignoreList, out ignoreList);

                        if (componentInfo != null) {
                           componentsList.Add(componentInfo);
                        }
                     }
                  }
               }
            }

            // FindBestCombinationOfPoints is only run when at least one row produced a component.
            if (componentsList.Count > 0) {
               ReturnValue = FindBestCombinationOfPoints(componentsList, totalPoints);

               if (verbose) {
                  if (ReturnValue != null && ReturnValue.Count > 0) {
                     // Sorts largest PointsApplied first, which is the order the suggestion lists
                     // them in.
                     ReturnValue.Sort((p1, p2) => p2.PointsApplied.CompareTo(p1.PointsApplied));
                     string answer = string.Empty;
                     int tP = 0;
                     // tP adds up each chosen PointValue, so the last line compares points
                     // actually used with the total.
                     foreach (var item in ReturnValue) {
                        string currencyValue = StringHelper.Numbers.ConvertToCurrencyText(item.TotalDiscountedValue);
                        tP += item.PointValue;
                        answer += $"{item.ComponentName} [{item.PointValue}] \n";
                     }
                     // For example, chosen items of 40 and 25 points against a 70-point total end
                     // with "65 out of 70 points".
                     answer += $"\n{tP} out of {totalPoints} points" ;
                     // Show is modeless, so the method returns the list while the suggestion
                     // window stays open.
                     ScrollerMsgBox smb = new ScrollerMsgBox("Points Suggestion", answer, "Courier New", Brushes.WhiteSmoke, 500, 250);
                     smb.Show();
                  }
                  else {
                     // Reached when the knapsack picks nothing, for instance when every
                     // component's PointValue exceeds the total.
                     MessageBox.Show($"No solution found");
                  }
               }
            }
         }
         else {
            if (verbose)
               MessageBox.Show($"No Points available");
         }

         // The verbose path has already sorted any non-empty result, so both paths return the list
         // largest PointsApplied first.
         if (!verbose && ReturnValue != null)
            ReturnValue.Sort((p1,p2) => p2.PointsApplied.CompareTo(p1.PointsApplied));

         return ReturnValue;
      }

      /// <summary>
      /// Collects components exactly as GetBestPointsCombination does, then keys the chosen
      /// combination by ComponentID. It returns an empty dictionary, not null, when the total is
      /// not positive or no component is found.
      /// </summary>
      private Dictionary<Guid, PointsData> GetBestPointsCombinationDictionary() {
         Dictionary<Guid, PointsData> ReturnValue = new();
         List<Guid> ignoreList = new();
         int.TryParse(TotalPointsTb.Text.Trim(), out int totalPoints);
         int.TryParse(PointsAvailableTb.Text.Trim(), out int availPoints);
         int.TryParse(SpentPointsTb.Text.Trim(), out int usedPoints);
         double totalSavings = StringHelper.Numbers.GetDoubleFromCurrency(SavingsTb.Text.Trim());

         if (totalPoints > 0) {
            List<PointsData> componentsList = new();

            foreach (var child in PurchaseSummaryStack.Children) {
               if (child is StackPanel && (child as StackPanel).Children[10] is System.Windows.Controls.Primitives.ToggleButton) {
                  var ctrl = (child as StackPanel).Children[10] as System.Windows.Controls.Primitives.ToggleButton;

                  if (ctrl.Tag is List<object>) {
                     var data = ctrl.Tag as List<object>;
                     DesignTabInformation designTabInfo = data[0] as DesignTabInformation;
                     string dictionaryKey = data[1] as string;

                     if (designTabInfo != null) {
                        PointsData componentInfo = GetPointsDataFromDesignTabInfo(designTabInfo, dictionaryKey, ignoreList, out ignoreList);

                        if (componentInfo != null) {
                           componentsList.Add(componentInfo);
                        }
                     }
                  }
               }
            }

            if (componentsList.Count > 0) {
               // FindBestCombinationOfPoints always returns a list, possibly empty, so the sort
               // needs no null check.
               var bestComboList = FindBestCombinationOfPoints(componentsList, totalPoints);
               bestComboList.Sort((p1, p2) => p2.PointsApplied.CompareTo(p1.PointsApplied));

               // When two chosen items share a ComponentID, the first one in sorted order, the one
               // with the higher PointsApplied, is kept.
               foreach(var item in bestComboList) {
                  if (!ReturnValue.ContainsKey(item.ComponentID))
                     ReturnValue.Add(item.ComponentID, item);
               }
            }
         }

         return ReturnValue;

      }

      /// <summary>
      /// The button reads "Submit\nBackorder" while the form holds a back-order; otherwise it
      /// submits the purchase. The multi-ship box only has to be checked while it is shown.
      /// </summary>
      private async void SubmitBtn_Click(object sender, RoutedEventArgs e) {
         // Only a true IsChecked counts; a null (indeterminate) check box reads as unconfirmed.
         bool colorsConfirmed = ConfirmColorsCb.IsChecked == true;
         // A hidden multi-ship box counts as confirmed; a visible one must be checked.
         bool multishipChecked = ConfirmMultiShipBorder.Visibility != Visibility.Visible || ConfirmMultiShipChkbox.IsChecked == true;

         // The button caption chooses the path. The backorder path does not use either
         // confirmation flag.
         if (SubmitBtn.Content.ToString().Contains("Backorder"))
            SubmitBackorder();
         else
            await SubmitPurchaseAsync(colorsConfirmed, multishipChecked);
      }

      /// <summary>
      /// Submits the purchase and writes its submittal confirmation PDF.
      /// </summary>
      private void SubmitConfirmToPDF_Click(object sender, RoutedEventArgs e) {
         bool colorsConfirmed = ConfirmColorsCb.IsChecked == true;
         bool multishipChecked = ConfirmMultiShipBorder.Visibility != Visibility.Visible || ConfirmMultiShipChkbox.IsChecked == true;

         // Runs the synchronous SubmitPurchase, unlike SubmitBtn_Click, which awaits
         // SubmitPurchaseAsync, and never takes the backorder path.
         SubmitPurchase(colorsConfirmed, multishipChecked);
      }

      private void SavePurchaseCommand_Click(object sender, RoutedEventArgs e) {
         SavePurchase();
      }

      /// <summary>
      /// Writes _BackorderPurchase to the live tables as a new purchase, logs and updates its
      /// release time, and marks the purchase it refers to as "Shipped with Backorder". It returns
      /// true only when every insert reports no error; the form is then reset after the
      /// confirmation and email steps.
      /// </summary>
      public bool SubmitBackorder() {
         try {
            // Resets the status line before any outcome is shown.
            StatusTb.Foreground = Brushes.Black;
            StatusTb.Text = "Ok";
            // flag1 becomes true as soon as any table insert returns error text, and it blocks the
            // success steps.
            bool flag1 = false;
            string currencyTextEquivalent = PurchaseManager.Utilities.StringUtilities.ConvertToCurrencyText(0.0);
            // Allows the submit when the main window holds any design-tab entries, parts or
            // backorder items, or when the backorder itself has items; only when all four are
            // empty is the submit refused.
            bool flag2 = !(_MainWindow.PurchasesDesignTabDictionary.Count <= 0 && _MainWindow.PurchasesPartsDictionary.Count <= 0 && _MainWindow.PurchaseData.BackorderItems.Count <= 0) || _BackorderPurchase.BackorderItems.Count > 0;

            if (flag2) {
               // Validation uses the backorder's own PurchaseID. If it fails, the method falls
               // through and returns false.
               bool isDataValid = ValidatePurchase(_BackorderPurchase.PurchaseID,
                                                   ProjectNumberTb.Text, 
                                                   PONumTb.Text, 
                                                   false, 
                                                   false, false);
               bool attachmentAnswer = CheckAttachments(false);

               if (isDataValid) {
                  // Moves the user to the summary tab before the writes begin.
                  PurchaseTabControl.SelectedIndex = GetIndexForTabItemByName("Purchase Summary");
                  string caption = "Validation Passed. Processing Backorder...";
                  DelayTimer_Write(StatusTb, caption, Brushes.Black, Brushes.Gray, 1200);
                  PurchasesExt purchasesExt1 = new PurchasesExt();
                  // Builds the purchase, detail rows and parts rows from the form. The identity
                  // fields are then overwritten from _BackorderPurchase so the new rows carry the
                  // backorder's IDs and link to its reference purchase.
                  CreatePurchaseData(_BackorderPurchase.PurchaseID, true, out purchasesExt1, out List<PurchasesDetailExt> rows1, out List<PurchasesPartsExt> rows2);
                  purchasesExt1.IsBackorder = true;
                  purchasesExt1.KCDFilename = _BackorderPurchase.KCDFilename;
                  purchasesExt1.PurchaseID = _BackorderPurchase.PurchaseID;
                  purchasesExt1.SONumber = _BackorderPurchase.SONumber;
                  purchasesExt1.BONumber = _BackorderPurchase.BONumber;
                  purchasesExt1.BackorderItems = _BackorderPurchase.BackorderItems;
                  purchasesExt1.ReferencePurchaseID = _BackorderPurchase.ReferencePurchaseID;
                  purchasesExt1.Status = _BackorderPurchase.Status;
                  purchasesExt1.CustomerNotes = _BackorderPurchase.CustomerNotes;
                  bool insertData = true;
                  
                     if (insertData) {
                        List<string> insertErrors = new List<string>();
                        purchasesExt1.Parts = rows2;
                        purchasesExt1.Detail = rows1;
                        // Finds the surcharge among the parts by a trimmed, case-insensitive part
                        // number; when several match, the last one's MSRP wins.
                        string str2 = "0";
                        foreach (PurchasesPartsExt row in purchasesExt1.Parts) {
                           if (row.PartNumber.ToUpper().Trim() == "SURCHARGE")
                              str2 = row.MSRP;
                        }
                        // The parts surcharge is only used when none was set. Text that does not
                        // parse leaves 0.
                        if (purchasesExt1.SurchargeAmount == 0.0) {
                           double.TryParse(str2, out double result);
                           purchasesExt1.SurchargeAmount = result;
                        }
                        // Nine inserts run in a fixed order, and the index checks below depend on
                        // that order: 0 Purchases through 8 PurchasesBackorder.
                        insertErrors.Add(
                           GALMELIN_Operations.CreatePurchasesRow(purchasesExt1, DataStructures.PDU.Instance.TableDictionary["Purchases"]));
                        insertErrors.Add(
                           GALMELIN_Operations.CreatePurchasesInstallRow(purchasesExt1.InstallData, DataStructures.PDU.Instance.TableDictionary["PurchasesInstall"]));
                        insertErrors.Add(
                           GALMELIN_Operations.CreatePurchasesInstallerRow(purchasesExt1.InstallerData, DataStructures.PDU.Instance.TableDictionary["PurchasesInstaller"]));
                        insertErrors.Add(
                           GALMELIN_Operations.CreatePurchasesCustomerRow(purchasesExt1.CustomerInformation, "PurchasesCustomer"));
                        insertErrors.Add(
                           GALMELIN_Operations.CreatePurchasesDeliveryRow(purchasesExt1.DeliveryData, DataStructures.PDU.Instance.TableDictionary["PurchasesDelivery"], true));
                        insertErrors.Add(
                           GALMELIN_Operations.CreatePurchasesDetailRow(purchasesExt1.PurchaseID, rows1, true, DataStructures.PDU.Instance.TableDictionary["PurchasesDetail"]));
                        insertErrors.Add(
                           GALMELIN_Operations.CreatePurchasesPartsRow(purchasesExt1.PurchaseID, rows2, DataStructures.PDU.Instance.TableDictionary["PurchasesParts"]));
                        insertErrors.Add(
                           GALMELIN_Operations.CreatePurchasesPartsDetailRow(purchasesExt1.PurchaseID, rows2, DataStructures.PDU.Instance.TableDictionary["PurchasesPartsDetail"]));
                        // Flattens the backorder groups into one row list, stamping each item with
                        // its group key so the grouping survives in the PurchasesBackorder rows.
                        List<BasicCompData> rows3 = new List<BasicCompData>();
                        foreach (KeyValuePair<string, List<BasicCompData>> backorderItem in purchasesExt1.BackorderItems) {
                           foreach (BasicCompData basicCompData in backorderItem.Value) {
                              basicCompData.DictionaryKey = backorderItem.Key;
                              rows3.Add(basicCompData);
                           }
                        }
                        insertErrors.Add(
                           GALMELIN_Operations.CreatePurchasesBackorder(purchasesExt1.ReferencePurchaseID, purchasesExt1.PurchaseID, rows3, DataStructures.PDU.Instance.TableDictionary["PurchasesBackorder"]));
                        // Each non-empty error is shown in its own message box captioned with its
                        // table, so several failures produce several boxes.
                        if (insertErrors[0] != string.Empty) {
                           flag1 = true;
                           string caption1 = string.Format("Error Writing to SQL Table: {0}", DataStructures.PDU.Instance.TableDictionary["Purchases"]);
                           MessageBox.Show(insertErrors[0], caption1);
                        }
                        if (insertErrors[1] != string.Empty) {
                           flag1 = true;
                           string caption2 = string.Format("Error Writing to SQL Table: {0}", DataStructures.PDU.Instance.TableDictionary["PurchasesInstall"]);
                           MessageBox.Show(insertErrors[1], caption2);
                        }
                        if (insertErrors[2] != string.Empty) {
                           flag1 = true;
                           string caption2 = string.Format("Error Writing to SQL Table: {0}", DataStructures.PDU.Instance.TableDictionary["PurchasesInstaller"]);
                           MessageBox.Show(insertErrors[2], caption2);
                        }
                        if (insertErrors[3] != string.Empty) {
                           flag1 = true;
                           string caption2 = string.Format("Error Writing to SQL Table: {0}", DataStructures.PDU.Instance.TableDictionary["PurchasesCustomer"]);
                           MessageBox.Show(insertErrors[3], caption2);
                        }
                        if (insertErrors[4] != string.Empty) {
                           flag1 = true;
                           string caption2 = string.Format("Error Writing to SQL Table: {0}", DataStructures.PDU.Instance.TableDictionary["PurchasesDelivery"]);
                           MessageBox.Show(insertErrors[4], caption2);
                        }
                        if (insertErrors[5] != string.Empty) {
                           flag1 = true;
                           string caption2 = string.Format("Error Writing to SQL Table: {0}", DataStructures.PDU.Instance.TableDictionary["PurchasesDetail"]);
                           MessageBox.Show(insertErrors[5], caption2);
                        }
                        if (insertErrors[6] != string.Empty) {
                           flag1 = true;
                           string caption2 = string.Format("Error Writing to SQL Table: {0}", DataStructures.PDU.Instance.TableDictionary["PurchasesParts"]);
                           MessageBox.Show(insertErrors[6], caption2);
                        }
                        if (insertErrors[7] != string.Empty) {
                           flag1 = true;
                           string caption2 = string.Format("Error Writing to SQL Table: {0}", DataStructures.PDU.Instance.TableDictionary["PurchasesPartsDetail"]);
                           MessageBox.Show(insertErrors[7], caption2);
                        }
                        if (insertErrors[8] != string.Empty) {
                           flag1 = true;
                           string caption2 = string.Format("Error Writing to SQL Table: {0}", DataStructures.PDU.Instance.TableDictionary["PurchasesBackorder"]);
                           MessageBox.Show(insertErrors[8], caption2);
                        }

                        // After a 30 ms pause, the release-time log and update and the reference
                        // purchase's status change run whether or not an insert reported an error.
                        System.Threading.Thread.Sleep(30);
                        string logEntryText = string.Format("The ReleaseDateTime changed to {0}.", purchasesExt1.Date);
                        GALMELIN_Operations.CreateChangeLogEntries(purchasesExt1.PurchaseID, logEntryText, _MainWindow);
                        GALMELIN_Operations.UpdateTableField(DataStructures.PDU.Instance.TableDictionary["Purchases"], "ReleaseDateTime", purchasesExt1.Date, "PurchaseID", purchasesExt1.PurchaseID);
                        // The change-log entry and status update target ReferencePurchaseID, the
                        // purchase this backorder came from, not the new row.
                        string logEntryText1 = $"The Status changed to {"Shipped with Backorder"}.";
                        GALMELIN_Operations.CreateChangeLogEntries(purchasesExt1.ReferencePurchaseID, logEntryText1, _MainWindow);
                        GALMELIN_Operations.UpdateTableField("Purchases", "Status", "Shipped with Backorder", "PurchaseID", purchasesExt1.ReferencePurchaseID);
                        bool speak = false;
                        if (speak)
                           Utilities.Speech.Say("Creating Purchase entry in the SQL database", 1);
                     }
                  // Cleared on every path that gets this far, including when inserts failed.
                  _Submitting = false;
                  if (!flag1) {
                     // The quoted-parts dictionaries are cleared only after a fully successful
                     // write.
                     _PQ_Dictionary.Clear();
                     _QuotedPartsDictionary.Clear();
                     bool say = true;
                     DelayTimer_Write(StatusTb, "Backorder submitted to Quavivan", Brushes.White, Brushes.Green, 4000);
                     if (say) {
                        Utilities.Speech.Say("Backorder submitted to Quavivan", 1);
                        Utilities.Speech.Say("Generating Backorder Confirmation", 1);
                     }

                     // Reattaches the detail and parts rows before the confirmation is generated
                     // from purchasesExt1.
                     purchasesExt1.Detail = rows1;
                     purchasesExt1.Parts = rows2;
                     CreateSubmittalConfirmation(purchasesExt1, true);
                     // Addresses the email to the purchase contact; CC and BCC entries are added
                     // below.
                     EmailData data = new EmailData() {
                        ToList = new List<(string Name, string Email)>() { (purchasesExt1.ContactName, purchasesExt1.ContactEmail) },
                        Subject = "Quavivan Backorder Created",
                     };

                     // Copies only CC entries that have both a name and an email.
                     if (purchasesExt1.CCList.Count > 0) {
                        foreach ((string Name, string Email) cc in purchasesExt1.CCList) {
                           if (cc.Name != string.Empty && cc.Email != string.Empty) {
                              data.CCList.Add(new(cc.Name, cc.Email));
                           }
                        }
                     }

                     // Blind-copies the notification contact only when that notification setting
                     // is on.
                     if (_MainWindow.NS.OF_Notification) {
                        data.BCCList.Add(new(_MainWindow.NS.OFName, _MainWindow.NS.OFEmail));
                     }

                     EmailComposer em = new EmailComposer(_MainWindow, purchasesExt1, data);

                     // The compose dialog opens only for users whose class is QUAVIVAN in any
                     // letter case; other users get no email step.
                     if (_MainWindow.UserInformation.UserClass.ToUpper() == "QUAVIVAN")
                        em.ShowDialog();

                     // Resets the form only on success, so after a failure the entered data stays
                     // for another try.
                     ResetForm();
                     StatusTb.Foreground = Brushes.Black;
                     return true;
                  }
               }
            }
            else {
               // Reached when there is nothing at all to submit.
               string caption = "Submit Error. Your backorder was not submitted.";
               DelayTimer_Write(StatusTb, caption, Brushes.White, Brushes.Red, 2000);
               Utilities.Speech.Say("Submit Error. Your backorder was not submitted.", 1);
            }
         }

         catch (Exception ex) {
            // Any exception is shown in red on the status line, spoken and written to the console,
            // and the method returns false.
            string msg = ex.Message;
            DelayTimer_Write(StatusTb, msg, Brushes.White, Brushes.Red, 2000);
            Utilities.Speech.Say("Submit Error. Your backorder was not submitted.", 1);
            Console.WriteLine(msg);
            Utilities.Speech.Say(msg, 1);
         }

         return false;
      }

      /// <summary>
      /// Saves the form as a draft in the ".Saved" tables under a new ID made from the SQL server
      /// time. A project number may have only one saved draft; if one exists, the user can replace
      /// it. Exceptions are written to the console and nothing else.
      /// </summary>
      public void SavePurchase() {
         try {
            StatusTb.Foreground = Brushes.Black;
            StatusTb.Text = "Ok";
            // The server clock, not the local one, is the seed for the new PurchaseID.
            DateTime sqlServerTime = PurchaseManager.Utilities.GALMELIN_Operations.GetSQLServerTime();
            string uniqueValue = PurchaseManager.Utilities.StringUtilities.ReturnUniqueValue(sqlServerTime);
            bool flag1 = false;
            bool canSave = true;
            string currencyTextEquivalent = PurchaseManager.Utilities.StringUtilities.ConvertToCurrencyText(0.0);
            // A retail total that differs from the zero-currency text takes the "Full" save; a
            // zero total goes to "NumSubItems", which refuses to save.
            switch (RetailPriceTotalTb.Text != currencyTextEquivalent ? "Full" : "NumSubItems") {
               case "Full":
                  bool validPurchase1 = ValidatePurchase(uniqueValue, ProjectNumberTb.Text, PONumTb.Text, false, false, false);
                  if (validPurchase1) {
                     // Shows the last tab while saving.
                     PurchaseTabControl.SelectedIndex = PurchaseTabControl.Items.Count - 1;
                     string caption1 = "Validation Passed. Saving Purchase...";
                     DelayTimer_Write(StatusTb, caption1, Brushes.Black, Brushes.Gray, 1200);
                     PurchasesExt purchasesExt1 = new PurchasesExt();

                        bool performPreSaveChecks = false;
                        bool preSaveChecksSuccess = false;
                        CreatePurchaseData(uniqueValue, true, out purchasesExt1, out List<PurchasesDetailExt> rows1, out List<PurchasesPartsExt> rows2);
                        // SaveKCD returns the file name that is stored on the saved purchase.
                        string kcdFileName = SaveKCD(false, uniqueValue);
                        purchasesExt1.KCDFilename = kcdFileName;
                        bool flag2 = true;
                        // This suffix is appended to every table name, so the save touches only
                        // the draft tables.
                        string writePurchaseName = ".Saved";
                        purchasesExt1.Status = "Saved";
                        string purchaseWithProjectNumber = string.Empty;
                        if (flag2) {
                           // Loads the existing saved purchases to check the project number.
                           List<PurchasesExt> purchases = GALMELIN_Operations.GetPurchaseByCompanyName(DataStructures.PDU.Instance.TableDictionary["Purchases"] + writePurchaseName, "Date", "", showTestPurchases);

                           // Retries with ThreadDelay until a list comes back, so this blocks the
                           // calling thread for as long as the server gives none.
                           while (purchases == null) {
                              PurchaseManager.Utilities.Utilities.ThreadDelay();
                              purchases = GALMELIN_Operations.GetPurchaseByCompanyName(DataStructures.PDU.Instance.TableDictionary["Purchases"] + writePurchaseName, "Date", "", showTestPurchases);
                           }
                           

                           if (purchases == null) {
                              ErrorMessage = "GetPurchaseByCompanyName Error. Unable to connect to the Quavivan database server.";
                              return;
                           }

                           // Compares project numbers case-insensitively; for example "ab-12" and
                           // "AB-12" clash.
                           foreach (PurchasesExt purchase in purchases) {
                              if (purchase.ProjectNumber.ToUpper() == purchasesExt1.ProjectNumber.ToUpper()) {
                                 canSave = false;
                                 purchaseWithProjectNumber = purchase.PurchaseID;
                                 break;
                              }
                           }
                           // On a clash the user chooses: Yes deletes the old draft and saves
                           // again, No leaves canSave false and ends in the not-unique message.
                           if (!canSave) {
                              string msg = $"There is already a Saved Project with the Project Number {purchasesExt1.ProjectNumber} [{purchaseWithProjectNumber}].\nWould you like to delete the existing Save and Replace it with the current project?";
                              MessageBoxResult result = MessageBox.Show(msg, "Replace Save", MessageBoxButton.YesNo, MessageBoxImage.Question);

                              if (result == MessageBoxResult.Yes) {
                                 string projectNumber = purchasesExt1.ProjectNumber;
                                 // Deletes the old draft's rows from each ".Saved" table, passing
                                 // an empty string for one table slot.
                                 GALMELIN_Operations.DeleteRecordsforProductID(purchaseWithProjectNumber, "Purchases.Saved", "PurchasesDetail.Saved", "PurchasesInstall.Saved", "PurchasesInstaller.Saved", "PurchasesDelivery.Saved",
                                                                    "PurchasesParts.Saved", "PurchasesPartsDetail.Saved", string.Empty,
                                                                    "PurchasesAttachedFiles.Saved", "PurchasesCustomer.Saved");
                                 canSave = true;

                                 // Re-reads the saved purchases; if the project number is still
                                 // there, canSave goes back to false and the save is refused.
                                 purchases = GALMELIN_Operations.GetPurchaseByCompanyName(DataStructures.PDU.Instance.TableDictionary["Purchases"] + writePurchaseName, "Date", "", showTestPurchases);

                                 while (purchases == null) {
                                    PurchaseManager.Utilities.Utilities.ThreadDelay();
                                    purchases = GALMELIN_Operations.GetPurchaseByCompanyName(DataStructures.PDU.Instance.TableDictionary["Purchases"] + writePurchaseName, "Date", "", showTestPurchases);
                                 }
                           
                                 if (purchases == null) {
                                    ErrorMessage = "GetPurchaseByCompanyName Error. Unable to connect to the Quavivan database server.";
                                    return;
                                 }

                                 foreach (PurchasesExt purchase in purchases) {
                                    if (purchase.ProjectNumber.ToUpper() == purchasesExt1.ProjectNumber.ToUpper()) {
                                       canSave = false;
                                       break;
                                    }
                                 }
                              }
                           }
                           
                           // Eight inserts run in a fixed order, and insertErrors indexes 0 to 7
                           // follow that order.
                           if (canSave) {
                              List<string> insertErrors = new List<string>();
                              insertErrors.Add(GALMELIN_Operations.CreatePurchasesRow(purchasesExt1, DataStructures.PDU.Instance.TableDictionary["Purchases"] + writePurchaseName));
                              insertErrors.Add(GALMELIN_Operations.CreatePurchasesInstallRow(purchasesExt1.InstallData, DataStructures.PDU.Instance.TableDictionary["PurchasesInstall"] + writePurchaseName));
                              insertErrors.Add(GALMELIN_Operations.CreatePurchasesInstallerRow(purchasesExt1.InstallerData, DataStructures.PDU.Instance.TableDictionary["PurchasesInstaller"] + writePurchaseName));
                              insertErrors.Add(GALMELIN_Operations.CreatePurchasesCustomerRow(purchasesExt1.CustomerInformation, DataStructures.PDU.Instance.TableDictionary["PurchasesCustomer"] + writePurchaseName));
                              insertErrors.Add(GALMELIN_Operations.CreatePurchasesDeliveryRow(purchasesExt1.DeliveryData, DataStructures.PDU.Instance.TableDictionary["PurchasesDelivery"] + writePurchaseName, true));
                              // Passes false here where SubmitBackorder passes true for its detail
                              // rows.
                              insertErrors.Add(GALMELIN_Operations.CreatePurchasesDetailRow(purchasesExt1.PurchaseID, rows1, false, DataStructures.PDU.Instance.TableDictionary["PurchasesDetail"] + writePurchaseName));
                              insertErrors.Add(GALMELIN_Operations.CreatePurchasesPartsRow(purchasesExt1.PurchaseID, rows2, DataStructures.PDU.Instance.TableDictionary["PurchasesParts"] + writePurchaseName));
                              insertErrors.Add(GALMELIN_Operations.CreatePurchasesPartsDetailRow(purchasesExt1.PurchaseID, rows2, DataStructures.PDU.Instance.TableDictionary["PurchasesPartsDetail"] + writePurchaseName));
                              
                              // Any non-empty result sets flag1 and gets its own message box; the
                              // success message is then skipped.
                              if (insertErrors[0] != string.Empty) {
                                 flag1 = true;
                                 string caption = string.Format("Error Writing to SQL Table: {0}", DataStructures.PDU.Instance.TableDictionary["Purchases"] + writePurchaseName);
                                 MessageBox.Show(insertErrors[0], caption);
                              }
                              if (insertErrors[1] != string.Empty) {
                                 flag1 = true;
                                 string caption = string.Format("Error Writing to SQL Table: {0}", DataStructures.PDU.Instance.TableDictionary["PurchasesInstall"] + writePurchaseName);
                                 MessageBox.Show(insertErrors[1], caption);
                              }
                              if (insertErrors[2] != string.Empty) {
                                 flag1 = true;
                                 string caption = string.Format("Error Writing to SQL Table: {0}", DataStructures.PDU.Instance.TableDictionary["PurchasesInstaller"] + writePurchaseName);
                                 MessageBox.Show(insertErrors[2], caption);
                              }
                              // This caption names the plain PurchasesCustomer table, without the
                              // lookup or suffix.
                              if (insertErrors[3] != string.Empty) {
                                 flag1 = true;
                                 string caption = string.Format("Error Writing to SQL Table: {0}", "PurchasesCustomer");
                                 MessageBox.Show(insertErrors[3], caption);
                              }
                              if (insertErrors[4] != string.Empty) {
                                 flag1 = true;
                                 string caption = string.Format("Error Writing to SQL Table: {0}", DataStructures.PDU.Instance.TableDictionary["PurchasesDelivery"] + writePurchaseName);
                                 MessageBox.Show(insertErrors[4], caption);
                              }
                              if (insertErrors[5] != string.Empty) {
                                 flag1 = true;
                                 string caption = string.Format("Error Writing to SQL Table: {0}", DataStructures.PDU.Instance.TableDictionary["PurchasesDetail"] + writePurchaseName);
                                 MessageBox.Show(insertErrors[5], caption);
                              }
                              if (insertErrors[6] != string.Empty) {
                                 flag1 = true;
                                 string caption = string.Format("Error Writing to SQL Table: {0}", DataStructures.PDU.Instance.TableDictionary["PurchasesParts"] + writePurchaseName);
                                 MessageBox.Show(insertErrors[6], caption);
                              }
                              if (insertErrors[7] != string.Empty) {
                                 flag1 = true;
                                 string caption = string.Format("Error Writing to SQL Table: {0}", DataStructures.PDU.Instance.TableDictionary["PurchasesPartsDetail"] + writePurchaseName);
                                 MessageBox.Show(insertErrors[7], caption);
                              }
                           }
                           else {
                              // Sends the user to the Project Information tab so the project
                              // number can be changed; the red message stays for 10 seconds.
                              flag1 = true;
                              caption1 = "It is not possible to save a because the Project Number is not unique. Please change the Project Number and click Save again.";
                              PurchaseTabControl.SelectedIndex = GetIndexForTabItemByName("Project Information");
                              DelayTimer_Write(StatusTb, caption1, Brushes.White, Brushes.Red, 10000);
                           }
                        }
                     // The green message appears only when every insert succeeded and the project
                     // number was unique.
                     if (!flag1) {
                        DelayTimer_Write(StatusTb, "Purchase saved", Brushes.White, Brushes.Green, 4000);

                        // In debug mode, two short tones, high then low, mark a finished save.
                        if (DataStructures.PDU.Instance.DebugBeep) {
                           Console.Beep(1200, 40);
                           Console.Beep(100, 40);
                        }
                     }
                  }
                  break;
               // Only reached when the retail total equals the zero text, so the inner test always
               // holds here.
               case "NumSubItems":
                  if (RetailPriceTotalTb.Text == currencyTextEquivalent) {
                     string caption = "It is not possible to save a blank purchase.";
                     DelayTimer_Write(StatusTb, caption, Brushes.White, Brushes.Red, 2000);
                  }
                  break;
            }
         }
         catch (Exception ex) {
            // Errors are written only to the console; the status line keeps whatever it last
            // showed.
            Console.WriteLine(ex.Message);
         }
      }

      /// <summary>
      /// Solves a 0/1 knapsack: it picks a subset of the components whose PointValue sum is as
      /// large as possible without going over targetPointValue. It returns an empty list when
      /// nothing fits. PointValue must not be negative, since values index columns of the table.
      /// The table holds (n + 1) × (target + 1) ints, so memory grows with the points total.
      /// </summary>
      public static List<PointsData> FindBestCombinationOfPoints(List<PointsData> pointsDataList, int targetPointValue) {
         int n = pointsDataList.Count;
         // dp[i, j] is the largest PointValue sum reachable from the first i components with at
         // most j points.
         int[,] dp = new int[n + 1, targetPointValue + 1];

         for (int i = 0; i <= n; i++) {
            for (int j = 0; j <= targetPointValue; j++) {
               // With no components or no points the best sum is 0.
               if (i == 0 || j == 0) {
                  dp[i, j] = 0;
               }
               else if (pointsDataList[i - 1].PointValue <= j) {
                  dp[i, j] = Math.Max(pointsDataList[i - 1].PointValue + dp[i - 1, j - pointsDataList[i - 1].PointValue], dp[i - 1, j]);
               }
               else {
                  dp[i, j] = dp[i - 1, j];
               }
            }
         }

         // Walks back from the last component. For values 5, 4, 3 and target 7: dp[3,7] = 7 but
         // dp[2,7] = 5, so 3 is taken (w = 4, 4 points left); dp[1,4] = 0 differs from 4, so 4 is
         // taken (w = 0) and the loop stops.
         List<PointsData> selectedPointsDataList = new();
         int w = dp[n, targetPointValue];
         int remainingPoints = targetPointValue;
         for (int i = n; i > 0 && w > 0; i--) {
            // A change from the row above means component i-1 was taken. Components with a
            // PointValue of 0 never change it, so they are never selected.
            if (w != dp[i - 1, remainingPoints]) {
               selectedPointsDataList.Add(pointsDataList[i - 1]);
               w -= pointsDataList[i - 1].PointValue;
               remainingPoints -= pointsDataList[i - 1].PointValue;
            }
         }

         // Selected items come out in reverse input order; callers sort them afterwards.
         return selectedPointsDataList;
      }
   }
}
