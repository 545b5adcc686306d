/*
 * Handles a group of menu and button events on the purchase window. These events switch the stored
 * user permissions and restart, list third-party and engineering items, and open helper forms
 * behind a wait overlay. They also fill the distributor and contact fields, manage rows of CC
 * e-mail addresses, and apply a freight quote to the current purchase. Several handlers show
 * WaitBorder, sleep briefly, then build their form inside a Dispatcher.Invoke at ContextIdle
 * priority and hide the overlay just before showing it. Many database reads are repeated after
 * Utilities.ThreadDelay until they return a non-null result. CC rows live in CCEmailStack as
 * horizontal StackPanels, each holding an editable ComboBox and a remove button whose Tag points
 * back to its own row.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Threading;
using System.Net.Mail;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;

using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;
using StringHelper;
using PurchaseManager.UI.Forms;
using GraphicsHelper;
using PurchaseManager.UI.Helpers;

namespace PurchaseManager.UI
{
   public partial class PurchaseManagerWindow : Window
   {
      /// <summary>
      /// Only a Yes answer changes anything. The shared user record gets five new field values and
      /// is written back to the PlayDesignerUsers table, a spoken confirmation plays, and the
      /// application is ended through KillApp with _CanClose already set to true.
      /// </summary>
      private void SetPermToDev()
      {
         string msg = string.Format("Changing permissions requires a total application restart. Continue?");
         MessageBoxResult result = MessageBox.Show(msg, "Set Dev Permissions", MessageBoxButton.YesNo, MessageBoxImage.Question);

         if (result == MessageBoxResult.Yes)
         {
            PlayDesignerUserExt currUser = _MainWindow.UserInformation;
            currUser.UserClass = "Quavivan";
            currUser.UserType = "Rep";
            currUser.TrueUserType = "Developer";
            currUser.UserFeatures = "Dev";
            currUser.UserLibrary = "Local";

            // The record must be saved before KillApp runs, because the new permissions take
            // effect only on the next start.
            GALMELIN_Quavivan.UpdatePlayDesignerUserEntry(currUser, "PlayDesignerUsers");
            Speech.Say("Record Updated.", 2);
            _CanClose = true;
            KillApp("Changed Permissions");
         }
      }

      /// <summary>
      /// Mirrors SetPermToDev but sets every field except UserLibrary to "Rep". The resulting
      /// UserClass therefore no longer equals the class that DesignServicesCommand_Click tests for
      /// modeless display.
      /// </summary>
      private void SetPermToRep()
      {
         string msg = string.Format("Changing permissions requires a total application restart. Continue?");
         MessageBoxResult result = MessageBox.Show(msg, "Set Rep Permissions", MessageBoxButton.YesNo, MessageBoxImage.Question);

         if (result == MessageBoxResult.Yes)
         {
            PlayDesignerUserExt currUser = _MainWindow.UserInformation;
            currUser.UserClass = "Rep";
            currUser.UserType = "Rep";
            currUser.TrueUserType = "Rep";
            currUser.UserFeatures = "Rep";
            currUser.UserLibrary = "Local";

            GALMELIN_Quavivan.UpdatePlayDesignerUserEntry(currUser, "PlayDesignerUsers");
            Speech.Say("Record Updated.", 2);
            _CanClose = true;
            KillApp("Changed Permissions");
         }
      }

      private void SetPermissionsTo_Click(object sender, RoutedEventArgs e)
      {
         MenuItem menuItem = sender as MenuItem;
         if (menuItem != null && menuItem.Tag != null)
         {
            string tag = menuItem.Tag.ToString();

            // The tag is upper-cased first, so "dev", "Dev" and "DEV" all reach SetPermToDev. Any
            // other tag, a null tag, or a sender that is not a MenuItem does nothing.
            switch (tag.ToUpper())
            {
               case "DEV": SetPermToDev(); break;
               case "REP": SetPermToRep(); break;
            }

         }
      }

      private void ResetValidationCommand_Click(object sender, RoutedEventArgs e)
      {
         ResetValidation();
      }

      /// <summary>
      /// Does nothing when both dictionaries are empty. Otherwise placed components are listed
      /// first, then loaded components, each on one line as part number, four spaces, name.
      /// </summary>
      private void ThirdPartyListBtn_Click(object sender, RoutedEventArgs e)
      {
         if (_ThirdPartyItemsDictionary.Count > 0 || _LoadedThirdPartyItemsDictionary.Count > 0)
         {
            string results = string.Empty;

            // Component2D exposes PartNumber and ComponentName, while ComponentData below uses
            // Partnumber and Description. This is why the two loops read different members.
            foreach (Component2D part in _ThirdPartyItemsDictionary.Values)
            {
               results += string.Format("{0}    {1}\n", part.PartNumber, part.ComponentName);
            }

            foreach (ComponentData part in _LoadedThirdPartyItemsDictionary.Values)
            {
               results += string.Format("{0}    {1}\n", part.Partnumber, part.Description);
            }

            ScrollerMsgBox btw = new ScrollerMsgBox("3rd-Party Items", results, "Microsoft Sans Serif", Converter.GetBrushFromHexString("#FFEBEBEB"), 450, 330);
            btw.ShowDialog();
         }
      }

      private void EngItemsListBtn_Click(object sender, RoutedEventArgs e)
      {
         if (_ENGItemsDictionary.Count > 0)
         {
            string results = string.Empty;

            // TopViewText is shown in the parentheses before "weeks". For example, part "A1" with
            // description "Slide" and TopViewText "6" produces "A1    Slide    (6 weeks)".
            foreach (ComponentData part in _ENGItemsDictionary.Values)
            {
               results += string.Format("{0}    {1}    ({2} weeks)\n", part.Partnumber, part.Description, part.TopViewText);
            }

            // Same dialog as the third-party list, but 700 is passed where that list passes 450,
            // to suit the longer lines.
            ScrollerMsgBox btw = new ScrollerMsgBox("Custom/Engineering Items", results, "Microsoft Sans Serif", Converter.GetBrushFromHexString("#FFEBEBEB"), 700, 330);
            btw.ShowDialog();
         }
      }

      /// <summary>
      /// Only a Yes answer replaces the number. The text box itself, not its text, is handed to
      /// GenerateUniqueProjectNumber after being emptied.
      /// </summary>
      private void GenerateProjectNumber_Click(object sender, RoutedEventArgs e)
      {
         string msg = string.Format("Generate a new Project Number and replace the existing Project Number?");
         MessageBoxResult result = MessageBox.Show(msg, "Generate Project Number", MessageBoxButton.YesNo, MessageBoxImage.Question);
         if (result == MessageBoxResult.Yes)
         {
            ProjectNumberTb.Text = string.Empty;
            GenerateUniqueProjectNumber(ProjectNumberTb);
         }
      }

      private void EditDeliveryLocationsBtn_Click(object sender, RoutedEventArgs e)
      {
         DeliveryLocationsWindow btw = new PurchaseManager.UI.Forms.DeliveryLocationsWindow(_MainWindow, _Distributor);
         btw.ShowDialog();
         // Runs after the modal dialog closes, so locations added or edited there appear in the
         // combo box.
         PopulateDeliveryLocationsCb();
      }

      private void RefreshDeliveryLocationsBtn_Click(object sender, RoutedEventArgs e)
      {
         PopulateDeliveryLocationsCb();
      }

     private void ToggleAnnouncementsControls_Click(object sender, RoutedEventArgs e)
      {
         // Only users whose Announcements permission equals 1 can toggle the admin buttons.
         // Everyone else always gets them hidden and the flag forced to false.
         if (_MainWindow.UserPermissions.Announcements == 1)
         {
            _EnableAnnoucementsControls = !_EnableAnnoucementsControls;
            if (_EnableAnnoucementsControls)
            {
               AnnoucementsAdminButtons.Visibility = Visibility.Visible;
               // Both branches reload the announcements so the list is redrawn for the mode just
               // chosen.
               ReloadAnnoucements();
            }
            else
            {
               AnnoucementsAdminButtons.Visibility = Visibility.Hidden;
               ReloadAnnoucements();
            }
         }
         else
         {
            AnnoucementsAdminButtons.Visibility = Visibility.Hidden;
            _EnableAnnoucementsControls = false;
            ReloadAnnoucements();
         }

      }

      private void DesignServicesCommand_Click(object sender, RoutedEventArgs e)
      {
         // The overlay is made visible before the slower form construction below.
         WaitBorder.Visibility = Visibility.Visible;
         System.Threading.Thread.Sleep(15);

         // Invoking at ContextIdle from the UI thread lets higher-priority work, such as
         // rendering, run first. The WaitBorder can therefore appear before the form is built.
         Dispatcher.Invoke(
           new Action(
           delegate()
              {
                   PurchaseManager.UI.Forms.DesignServicesForm2 btw = new PurchaseManager.UI.Forms.DesignServicesForm2(_MainWindow, null, "Proposal", new List<FileInfo>(), false);
                 WaitBorder.Visibility = Visibility.Hidden;
                // Users of every other class get a modal dialog, so the permission check below
                // waits for the form to close. Users of this class get a modeless window and skip
                // the check.
                if (_MainWindow.UserInformation.UserClass != "Quavivan") btw.ShowDialog();
                else btw.Show();

                // Users other than Quavivan see the form as a modal dialog, so this line runs only
                // after they close it. Those without PM permission then have the application shut
                // down.
                if(_MainWindow.UserInformation.UserClass != "Quavivan" && _MainWindow.UserInformation.PM == "0")
                {
                    _CanClose = true;
                    KillApp("No PM Permission");
                }
         }), System.Windows.Threading.DispatcherPriority.ContextIdle);
      }

      private void TeamViewerHelp_Click(object sender, RoutedEventArgs e)
      {
         // GetDirectoryName returns the folder containing BinariesPath, and the executable is
         // expected there. If the file is absent, nothing happens and no message is shown.
         string root = Path.GetDirectoryName(PDU.Instance.BinariesPath);
         string file = root + "\\Quavivan_TV_QS.exe";
         if (File.Exists(file)) PurchaseManager.Utilities.Utilities.Run(file, false, false, string.Empty);
      }

      private void RequestPartQuoteBtn_Click(object sender, RoutedEventArgs e)
      {
         List<string> testUsers = new List<string>() { "TestUser2", "TestUser.Laptop", "TestUser.PC" };
         // Access needs an EditTables permission above zero, or a user name in the fixed list
         // above. Anyone else clicking gets no response.
         if (_MainWindow.UserPermissions.EditTables > 0 || testUsers.Contains(_MainWindow.UserInformation.User_Name))
         {
            WaitBorder.Visibility = Visibility.Visible;
            System.Threading.Thread.Sleep(15);

            Dispatcher.Invoke(
              new Action(
              delegate ()
              {
                 PurchaseManager.UI.Forms.PartsQuoteRequest btw = new PurchaseManager.UI.Forms.PartsQuoteRequest(_MainWindow);
                 WaitBorder.Visibility = Visibility.Hidden;
                 btw.ShowDialog();
              }), System.Windows.Threading.DispatcherPriority.ContextIdle);

         }

      }

      /// <summary>
      /// Opens the same PartsQuoteRequest form as RequestPartQuoteBtn_Click, using the same overlay
      /// sequence but with no permission check.
      /// </summary>
      private void PartsRequestBtn_Click(object sender, RoutedEventArgs e)
      {
         WaitBorder.Visibility = Visibility.Visible;
         System.Threading.Thread.Sleep(15);

         Dispatcher.Invoke(
           new Action(
           delegate ()
           {
              PurchaseManager.UI.Forms.PartsQuoteRequest btw = new PurchaseManager.UI.Forms.PartsQuoteRequest(_MainWindow);
              WaitBorder.Visibility = Visibility.Hidden;
              btw.ShowDialog();
           }), System.Windows.Threading.DispatcherPriority.ContextIdle);

      }

      private void DistributorDataViewer_Click(object sender, RoutedEventArgs e)
      {
         // Looks up the user's contact row by Contact_ID and retries after ThreadDelay for as long
         // as the lookup returns null.
         DistributorContactExt currContact = GALMELIN_Quavivan.GetDistributorContactByID(PDU.Instance.DistributorContactsTable, _MainWindow.UserInformation.Contact_ID);

         while (currContact == null)
         {
            Utilities.Utilities.ThreadDelay();
            currContact = GALMELIN_Quavivan.GetDistributorContactByID(PDU.Instance.DistributorContactsTable, _MainWindow.UserInformation.Contact_ID);
         }

         // A second lookup by the contact's ID supplies the Admin and Sales flags, which are then
         // copied onto currContact.
         DistributorContactExt distContact = GALMELIN_Quavivan.GetDistributorContactExt(currContact.ID);

         while (distContact == null)
         {
            Utilities.Utilities.ThreadDelay();
            distContact = GALMELIN_Quavivan.GetDistributorContactExt(currContact.ID);
         }

         if (currContact != null && distContact != null)
         {
            currContact.Admin = distContact.Admin;
            currContact.Sales = distContact.Sales;

            // Contact admins, and users with ManageDistributorData equal to 1, get the manager
            // form; all other users get the viewer. The DevUser alone is asked which one to open,
            // and answering No opens the viewer.
            if (currContact.Admin || _MainWindow.UserInformation.Permissions.ManageDistributorData == 1)
            {
               if (_MainWindow.UserInformation.User_Name == PDU.Instance.DevUser)
               {
                  string msg = string.Format("Launch the Distributor Data Manager?");
                  MessageBoxResult result = MessageBox.Show(msg, "Distributor Data Manager", MessageBoxButton.YesNo, MessageBoxImage.Question);
                  if (result == MessageBoxResult.Yes)
                  {
                     ManageDistributorData btw2 = new PurchaseManager.UI.Forms.ManageDistributorData(_MainWindow);
                     btw2.ShowDialog();
                  }
                  else
                  {
                     DistributorDataViewer btw2 = new PurchaseManager.UI.Forms.DistributorDataViewer(_MainWindow, Distributor.Company_Name);
                     btw2.ShowDialog();
                  }
               }
               else
               {
                  ManageDistributorData btw2 = new PurchaseManager.UI.Forms.ManageDistributorData(_MainWindow);
                  btw2.ShowDialog();
               }


            }
            else
            {
               DistributorDataViewer btw2 = new PurchaseManager.UI.Forms.DistributorDataViewer(_MainWindow, Distributor.Company_Name);
               btw2.ShowDialog();
            }
         }
      }

      /// <summary>
      /// Lists the active distributors by name and selects the given one, then lists that
      /// distributor's contacts and selects the one named contactName. With loadFromDatabase the
      /// distributors and contacts are read again first.
      /// </summary>
      public void PopulateCbDistributors(bool loadFromDatabase, DistributorCompanyExt distributor, string contactName)
      {
         // With loadFromDatabase true, the main window reloads its distributor dictionaries before
         // the lists are rebuilt from them.
         if (loadFromDatabase) _MainWindow.LoadDistributorData();

         cbDistributors.Items.Clear();
         int index = -1;
         // Companies are sorted by name and inactive ones skipped, so a company's index is the
         // count of items already added. For example, with active A, B, C and distributor B, index
         // becomes 1. A distributor that is not listed leaves index at -1, which clears the
         // selection.
         foreach (DistributorCompanyExt company in _MainWindow.DistributorCompanies.Values.OrderBy(c => c.Company_Name))
         {
            if (company.Active == "1")
            {
               // distributor must not be null: its abbreviation is read here and its Company_Name
               // below. The combo box matches on the abbreviation, but contacts are keyed by the
               // full company name.
               if (company.Company_Name_Abbrev == distributor.Company_Name_Abbrev) index = cbDistributors.Items.Count;
               cbDistributors.Items.Add(company.Company_Name);
            }
         }
         cbDistributors.SelectedIndex = index;

         cbDistributorContact.Items.Clear();
         // If the dictionary has no entry for this company, the contact box stays empty.
         if (_MainWindow.DistributorContacts.ContainsKey(distributor.Company_Name))
         {
            int contactIndex = -1;
            foreach (DistributorContactExt contact in _MainWindow.DistributorContacts[distributor.Company_Name])
            {
               string name = string.Format("{0} {1}", contact.Contact_First_Name, contact.Contact_Last_Name);
               // The name is built as first name, a space and last name, so contactName must use
               // that form. For example, "Ann Lee" matches a contact with first "Ann" and last
               // "Lee".
               if (name == contactName) contactIndex = cbDistributorContact.Items.Count;
               cbDistributorContact.Items.Add(name);
            }
            cbDistributorContact.SelectedIndex = contactIndex;
         }
      }

      public void RefreshCompaniesBtn_Click(object sender, RoutedEventArgs e)
      {
         // Reloads from the database while keeping the current distributor and the contact name
         // now shown in DistContactNameTb selected.
         PopulateCbDistributors(true, Distributor, DistContactNameTb.Text);
      }

      /// <summary>
      /// Fills the distributor fields of pmw with the user's company and contact.
      /// </summary>
      public void PopulateCompanyContactFields(PurchaseManagerWindow pmw, SQLTables.PlayDesignerUser user)
      {
         // Company fields are copied straight from the user record; only the contact needs a
         // lookup by Contact_ID, retried until it returns a record.
         PopulateCompanyFields(pmw, user);

         DistributorContactExt contact = GALMELIN_Quavivan.GetDistributorContactByID(PDU.Instance.DistributorContactsTable, user.Contact_ID);
         while (contact == null)
         {
            Utilities.Utilities.ThreadDelay();
            contact = GALMELIN_Quavivan.GetDistributorContactByID(PDU.Instance.DistributorContactsTable, user.Contact_ID);
         }

         PopulateContactFields(pmw, contact);
      }

      public void PopulateCompanyFields(PurchaseManagerWindow pmw, SQLTables.PlayDesignerUser user)
      {
         pmw.DistCompanyNameTb.Text = user.Company_Name;
         pmw.DistCompanyAbbrevTb.Text = user.Company_Abbrev;
         pmw.DistCustAccountTb.Text = user.AccountNum;
      }

      public void PopulateContactFields(PurchaseManagerWindow pmw, DistributorContactExt contact)
      {
         // The "First Last" format matches the one PopulateCbDistributors compares against, so
         // this text can be used to reselect the contact after a refresh.
         pmw.DistContactNameTb.Text = string.Format("{0} {1}", contact.Contact_First_Name, contact.Contact_Last_Name);
         pmw.ContactPhoneTb.Text = contact.Contact_Phone;
         pmw.DistCompanyFaxTb.Text = contact.Contact_Fax;
         pmw.ContactCellTb.Text = contact.Contact_Cell;
         pmw.ContactEmailTb.Text = contact.Contact_Email;
      }

      /// <summary>
      /// One entry per contact, showing the name (the e-mail address in review mode) with the
      /// e-mail address in the Tag, as AddCC does for a single contact.
      /// </summary>
      private void PopulateContactsDropDown(ComboBox comboBox, List<DistributorContactExt> contacts)
      {
         // Cleared first so that repeated calls do not duplicate entries.
         comboBox.Items.Clear();
         foreach (DistributorContactExt contact in contacts)
         {
            ComboBoxItem item = new ComboBoxItem() { Content = string.Format("{0} {1}", contact.Contact_First_Name, contact.Contact_Last_Name), Tag = contact.Contact_Email };
            // When a purchase is under review, the visible text becomes the e-mail address, while
            // the Tag still holds the address in every case.
            if (_ReviewPurchase != null)
               item.Content = contact.Contact_Email;

            comboBox.Items.Add(item);
         }
      }

      /// <summary>
      /// Appends one CC row to CCEmailStack. Given a non-empty list and no contact, the row gets a
      /// drop-down of all contacts with nothing selected. Given a contact, the list is ignored and
      /// that single contact is added and selected. Given neither, the row is an empty editable
      /// box. disableDelete hides the row's remove button.
      /// </summary>
      public void AddCC(List<DistributorContactExt> Contacts, DistributorContactExt contact, bool disableDelete)
      {
         StackPanel stackPanel = new StackPanel()
         {
            Orientation = System.Windows.Controls.Orientation.Horizontal,
            Margin = new Thickness(5, 0, 0, 3)
         };

         ComboBox comboBox = new ComboBox()
         {
            BorderThickness = new Thickness(1),
            BorderBrush = Brushes.LightGray,
            Margin = new Thickness(0),
            Padding = new Thickness(5, 0, 0, 0),
            FontWeight = System.Windows.FontWeights.Normal,
            HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
            HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left,
            VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
            Width = 270,
            Height = 26,
            IsEditable = true,
            IsTabStop = false
         };

         // A contact passed together with a list takes the else-if branch, so the list is not
         // shown.
         if (Contacts != null && Contacts.Count > 0 && contact == null) PopulateContactsDropDown(comboBox, Contacts);
         else if (contact != null)
         {
            ComboBoxItem item = new ComboBoxItem() { Content = string.Format("{0} {1}", contact.Contact_First_Name, contact.Contact_Last_Name), Tag = contact.Contact_Email };
            if(_ReviewPurchase != null)
            {
               item.Content = contact.Contact_Email;
            }

            comboBox.Items.Add(item);
            comboBox.SelectedIndex = 0;
         }


         stackPanel.Children.Add(comboBox);

         // Copying RemoveCCBtn1's style makes added rows match the fixed first row. The Tag holds
         // this row's StackPanel, which RemoveCCBtn_Click removes.
         System.Windows.Controls.Button button = new System.Windows.Controls.Button()
         {
            Content = "\xE10A",
            FontFamily = new System.Windows.Media.FontFamily("Segoe MDL2 Assets"),
            Style = RemoveCCBtn1.Style,
            Width = 25,
            Height = 23,
            Margin = new Thickness(5, 0, 0, 0),
            Padding = new Thickness(5, 0, 5, 0),
            VerticalAlignment = System.Windows.VerticalAlignment.Center,
            HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
            HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
            VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
            IsTabStop = false,
            BorderBrush = Brushes.Transparent,
            BorderThickness = new Thickness(0),
            Foreground = Brushes.Black,
            FontWeight = System.Windows.FontWeights.Normal,
            FontSize = 12,
            ToolTip = "Remove CC",
            Tag = stackPanel
         };

         // The click handler is attached only when deletion is allowed. The disabled button is
         // collapsed, so it takes no space in the row.
         if (!disableDelete)
         {
            button.Click += new RoutedEventHandler(RemoveCCBtn_Click);
            button.Opacity = 1;
            button.IsEnabled = true;
            button.Visibility = Visibility.Visible;
         }
         else
         {
            button.Opacity = 0.40;
            button.IsEnabled = false;
            button.Visibility = Visibility.Collapsed;
         }

         stackPanel.Children.Add(button);

         CCEmailStack.Children.Add(stackPanel);

      }

      private void AddCCBtn_Click(object sender, RoutedEventArgs e)
      {
         string tableName = PDU.Instance.DistributorContactsTable;
         // Contacts are fetched fresh for the current distributor on each click, and the new row
         // starts with no selection.
         List<DistributorContactExt> contacts = GALMELIN_Quavivan.GetDistributorContactsListByCompany(tableName, _Distributor.Company_Name);
         AddCC(contacts, null, false);
      }

      private void RemoveCCBtn1_Click(object sender, RoutedEventArgs e)
      {
         // The first, fixed CC box is only cleared, never removed.
         CCEmailCb1.Text = string.Empty;
         CCEmailCb1.SelectedIndex = -1;
      }

      private void RemoveCCBtn_Click(object sender, RoutedEventArgs e)
      {
         // The type checks mean only buttons whose Tag is a StackPanel, as AddCC sets it, remove
         // anything. Other senders are ignored.
         if (sender != null && sender is Button && (sender as Button).Tag != null && (sender as Button).Tag is StackPanel)
         {
            StackPanel panel = ((sender as Button).Tag as StackPanel);
            CCEmailStack.Children.Remove(panel);
         }
      }

      private void AddressBookBtn_Click(object sender, RoutedEventArgs e)
      {
         AddressbookWindow window = new PurchaseManager.UI.Forms.AddressbookWindow(_MainWindow, _Distributor, true);
         window.ShowDialog();

         // Each (name, e-mail) pair chosen in the address book becomes a new deletable CC row.
         if (window.CCList.Count > 0)
         {
            List<(string, string)> list = window.CCList;

            foreach ((string, string) tuple in list)
            {
               string fname = string.Empty;
               string lname = string.Empty;
               string email = string.Empty;

               // "Ann Lee" gives first "Ann" and last "Lee", and "Ann" alone gives first "Ann". A
               // name of three or more words, such as "Ann Marie Lee", leaves both parts empty,
               // though the e-mail is still kept.
               if (tuple.Item1.Contains(" "))
               {
                  List<string> parts = tuple.Item1.Split(' ').ToList();
                  if (parts.Count == 2)
                  {
                     fname = parts[0];
                     lname = parts[1];
                  }
               }
               else fname = tuple.Item1;

               email = tuple.Item2;

               // The contact is built only to carry the name and address into AddCC; it is not
               // saved anywhere.
               DistributorContactExt contact = new DistributorContactExt();
               contact.Contact_First_Name = fname;
               contact.Contact_Last_Name = lname;
               contact.Contact_Email = email;

               AddCC(null, contact, false);
            }
         }
      }

      private void ClearCCList()
      {
         StackPanel cbPanel = null;
         List<StackPanel> stackPanels = new List<StackPanel>();

         int i = 0;
         // The first child of CCEmailStack is kept as the fixed row. Every later StackPanel child
         // is collected for removal.
         foreach (var control in CCEmailStack.Children)
         {
            if (i == 0)
            {
               cbPanel = control as StackPanel;
               i++;
            }
            else
            {
               if (control is StackPanel)
               {
                  stackPanels.Add(control as StackPanel);
               }
               i++;
            }
         }

         // Removal happens after the loop, so the Children collection is not changed while it is
         // being enumerated.
         foreach (var item in stackPanels)
         {
            CCEmailStack.Children.Remove(item);
         }

         // The fixed row's first child must itself be a StackPanel whose first child is a
         // ComboBox. Only then is that box's selection cleared; with any other layout nothing is
         // cleared.
         if (cbPanel != null && cbPanel.Children.Count > 0 && cbPanel.Children[0] is StackPanel)
         {
            StackPanel cbStack = cbPanel.Children[0] as StackPanel;
            if (cbStack.Children.Count > 0 && cbStack.Children[0] is ComboBox)
            {
               ComboBox cb = cbStack.Children[0] as ComboBox;
               cb.SelectedIndex = -1;
            }
         }

      }

      private void ClearCCListBtn_Click(object sender, RoutedEventArgs e)
      {
         ClearCCList();
      }

      private void CarbonCopyCb_Checked(object sender, RoutedEventArgs e)
      {
         // Re-enables the CC button strip, the rows and the fixed remove button, restoring full
         // opacity.
         CCButtonStack.IsEnabled = true;
         CCButtonStack.IsHitTestVisible = true;
         CCButtonStack.Opacity = 1;

         CCEmailStack.IsEnabled = true;
         RemoveCCBtn1.IsEnabled = true;
         RemoveCCBtn1.Opacity = 1;

      }

      private void CarbonCopyCb_Unchecked(object sender, RoutedEventArgs e)
      {
         // Added rows stay in place but are disabled through CCEmailStack. Only the fixed first
         // box has its text and selection cleared.
         CCButtonStack.IsEnabled = false;
         CCButtonStack.IsHitTestVisible = false;
         CCButtonStack.Opacity = 0.40;
         CCEmailStack.IsEnabled = false;

         CCEmailCb1.Text = string.Empty;
         CCEmailCb1.SelectedIndex = -1;
         RemoveCCBtn1.IsEnabled = false;
         // The fixed button is dimmed to 0.50, while the button strip uses 0.40.
         RemoveCCBtn1.Opacity = 0.50;
      }

      private void PromotionSw_Checked(object sender, RoutedEventArgs e)
      {
         // Acts only when the switch exists and the drop-down has items. The switch's own state
         // decides between showing and hiding, so the same handler can serve both checking and
         // unchecking.
         if (PromoBoxSwitch != null && PromotionDropdownCb.Items.Count > 0)
         {
            if (PromoBoxSwitch.IsChecked.GetValueOrDefault())
            {
               PromotionDropdownStack.Visibility = Visibility.Visible;
            }
            else
            {
               // Hiding also clears the chosen promotion and its border highlight, so no hidden
               // selection is left behind.
               PromotionDropdownCb.SelectedIndex = -1;
               PromotionDropdownCbBorder.BorderBrush = Brushes.Transparent;

               PromotionDropdownStack.Visibility = Visibility.Hidden;
            }
         }
      }

      private void FreightRequestBtn_Click(object sender, RoutedEventArgs e)
      {
         // Requires a QuoteFreight permission above zero; otherwise the click does nothing.
         if (_MainWindow.UserPermissions.QuoteFreight > 0)
         {
            // The SQL server's clock, not the local one, is the source for the unique ID passed to
            // CreatePurchaseData.
            DateTime sqlServerTime = GALMELIN_Operations.GetSQLServerTime();
            string uniqueID = StringUtilities.ReturnUniqueValue(sqlServerTime);
            PurchasesExt purchase = new PurchasesExt();
            List<PurchasesDetailExt> PurchasesDetailList;
            List<PurchasesPartsExt> PurchasesPartDetailList;
            // The purchase, its detail rows and its part rows are built before the overlay
            // appears. All three are then handed to FreightQuoteWindow.
            CreatePurchaseData(uniqueID, true, out purchase, out PurchasesDetailList, out PurchasesPartDetailList);

            WaitBorder.Visibility = Visibility.Visible;
            System.Threading.Thread.Sleep(15);

            Dispatcher.Invoke(
              new Action(
              delegate ()
              {
                 // Main-window data is refreshed inside the deferred call, after the overlay has
                 // had a chance to draw.
                 _MainWindow.GetData(true, false, true);

                 FreightQuoteWindow freightQuote = new PurchaseManager.UI.Forms.FreightQuoteWindow(_MainWindow, purchase, PurchasesDetailList, PurchasesPartDetailList);

                 WaitBorder.Visibility = Visibility.Hidden;
                 freightQuote.ShowDialog();
              }), System.Windows.Threading.DispatcherPriority.ContextIdle);

         }
      }

      /// <summary>
      /// Prompts for a freight quote number and validates it. A valid quote is loaded with its
      /// parts, shipping data and design tabs, then compared with the current purchase. Only if
      /// both the design tabs and the parts match are the quote's freight figures applied.
      /// Cancelling falls back to the calculated freight instead.
      /// </summary>
      private void FreightQuoteBtn_Click(object sender, RoutedEventArgs e)
      {
         WaitTb.Text = "Please wait..";
         WaitBorder.Visibility = Visibility.Visible;

         UserPromptWindow btw = new UserPromptWindow("Enter Freight Quote Number",
                                                     new List<FieldType>()
                                                     { new FieldType() {Name = "FQNum", Description = "Enter FQ#", FieldWidth = 110, Value = string.Empty, ReadOnly = false } }, true, true);

         btw.Topmost = true;
         btw.ShowDialog();

         // A blank number without cancelling reaches neither branch; the overlay is simply hidden
         // and the summary rebuilt at the end.
         if (!btw.Cancel && btw.Fields["FQNum"].Value != string.Empty)
         {
            WaitBorder.Visibility = Visibility.Hidden;

            string fqNum = btw.Fields["FQNum"].Value;

            // Only the results "Valid", "Applied", "Invalid" and "Expired" lead to an action or
            // message. Any other result shows nothing.
            string result = GALMELIN_Operations.ValidateFQNumber("FreightQuotes", fqNum, DistCompanyAbbrevTb.Text);

            if (result == "Valid")
            {
               // Each read below is retried after ThreadDelay until it returns something other
               // than null.
               FreightQuoteRecordExt fqRecord = GALMELIN_Operations.GetFreightQuoteByID("FreightQuotes", "FQNumber", fqNum, false);
               while (fqRecord == null)
               {
                  Utilities.Utilities.ThreadDelay();
                  fqRecord = GALMELIN_Operations.GetFreightQuoteByID("FreightQuotes", "FQNumber", fqNum, false);
               }

               // Parts, shipping data and design tabs are all keyed by the record's FRNumber, not
               // the FQNumber the user typed.
               fqRecord.PurchasesPartsList = GALMELIN_Operations.GetFreightQuotesDetails("FreightQuotesDetails", "Key", fqRecord.FRNumber);
               while (fqRecord.PurchasesPartsList == null)
               {
                  Utilities.Utilities.ThreadDelay();
                  fqRecord.PurchasesPartsList = GALMELIN_Operations.GetFreightQuotesDetails("FreightQuotesDetails", "Key", fqRecord.FRNumber);
               }

               if (fqRecord.PurchasesPartsList == null)
               {
                  ErrorMessage = "GetFreightQuotesDetails Error. Unable to connect to the Quavivan database server.";
                  return;
               }

               fqRecord.ShippingData = GALMELIN_Operations.GetFreightQuotesShipData("FreightQuotesShipData", "Key", fqRecord.FRNumber);
               while (fqRecord.ShippingData == null)
               {
                  Utilities.Utilities.ThreadDelay();
                  fqRecord.ShippingData = GALMELIN_Operations.GetFreightQuotesShipData("FreightQuotesShipData", "Key", fqRecord.FRNumber);
               }

               if (fqRecord.ShippingData == null)
               {
                  ErrorMessage = "GetFreightQuotesShipData Error. Unable to connect to the Quavivan database server.";
                  return;
               }


               fqRecord.DesignTabInfoList = GALMELIN_Operations.GetFreightQuotesDesignTabs("FreightQuotesDesignTabs", "FreightQuotesComponents", "Key", fqRecord.FRNumber);
               while (fqRecord.DesignTabInfoList == null)
               {
                  Utilities.Utilities.ThreadDelay();
                  fqRecord.DesignTabInfoList = GALMELIN_Operations.GetFreightQuotesDesignTabs("FreightQuotesDesignTabs", "FreightQuotesComponents", "Key", fqRecord.FRNumber);
               }

               if (fqRecord.DesignTabInfoList == null)
               {
                  ErrorMessage = "GetFreightQuotesDesignTabs Error. Unable to connect to the Quavivan database server.";
                  return;
               }

               bool designTabCheck = false;
               bool partsCheck = false;

               // The tab check runs only when both sides have the same non-zero number of tabs.
               // Each quote tab adds one match per current tab with the same price value and
               // component count. For example, quote tabs priced 100 and 200 match current tabs
               // priced 100 and 200 with equal component counts, giving 2, which equals the count
               // of 2.
               if (_MainWindow.PurchasesDesignTabDictionary.Count > 0 && fqRecord.DesignTabInfoList.Count > 0 && _MainWindow.PurchasesDesignTabDictionary.Count == fqRecord.DesignTabInfoList.Count)
               {
                  int matchCounter = 0;
                  foreach (DesignTabInformation fqDT in fqRecord.DesignTabInfoList)
                  {
                     foreach (DesignTabInformation currDT in _MainWindow.PurchasesDesignTabDictionary.Values)
                     {
                        if (currDT.CurrentPriceValue == fqDT.CurrentPriceValue)
                        {
                           if (fqDT.DesignTabComponentList.Count == currDT.DesignTabComponentList.Count) matchCounter++;
                        }
                     }
                  }

                  if (matchCounter == _MainWindow.PurchasesDesignTabDictionary.Count) designTabCheck = true;
               }
               else if (_MainWindow.PurchasesDesignTabDictionary.Count == 0 && fqRecord.DesignTabInfoList.Count == 0)
               {
                  designTabCheck = true;
               }
               else
               {
                  MessageBox.Show("The DesignTabs in your purchase do not match\nthe DesignTabs in the Freight Quote.", "Unable to Apply Freight Quote");
                  return;
               }


               int partsCount = _MainWindow.PurchasesPartsDictionary.Count;

               string missingParts = string.Empty;

               // A SURCHARGE row does not count as a part, and break stops after the first one
               // found. For example, 5 rows including a surcharge give partsCount 4.
               foreach (PartsTableExt part in _MainWindow.PurchasesPartsDictionary.Values)
               {
                  if (part.PartNumber == "SURCHARGE")
                  {
                     partsCount--;
                     break;
                  }
               }

               if (partsCount > 0 || fqRecord.PurchasesPartsList.Count > 0)
               {
                  int matchCounter = 0;
                  List<string> partsList = new List<string>();

                  Dictionary<string, PurchasesPartsExt> fqParts = new Dictionary<string, PurchasesPartsExt>();
                  // Quote rows with an MSRP of "0" are left out. Duplicate part numbers are
                  // merged: numeric quantities add, so "2" and "3" become "5", while non-numeric
                  // ones are joined as text, so "2" and "x" become "2x".
                  foreach (PurchasesPartsExt part in fqRecord.PurchasesPartsList)
                  {
                     if (part.MSRP == "0")
                     {
                        // Do not add
                     }
                     else
                     {
                        if (!fqParts.ContainsKey(part.PartNumber)) fqParts.Add(part.PartNumber, part);
                        else
                        {
                           int existingQty, addedQty;
                           if (int.TryParse(fqParts[part.PartNumber].Qty, out existingQty) && int.TryParse(part.Qty, out addedQty))
                              fqParts[part.PartNumber].Qty = (existingQty + addedQty).ToString();
                           else fqParts[part.PartNumber].Qty += part.Qty;
                        }
                     }
                  }

                  foreach (PartsTableExt part in _MainWindow.PurchasesPartsDictionary.Values)
                  {
                     // Surcharge rows and zero-price rows in the purchase are skipped. A match
                     // needs the same part number, with price and quantity equal to the quote's
                     // MSRP and Qty as text, so 12.5 does not match "12.50".
                     if (part.PartNumber == "SURCHARGE" || part.Price == 0)
                     {
                        // Do nothing. Do not count the Surcharge row.
                        // Do not count parts with 0 price (obsolete parts)
                     }
                     else if (fqParts.ContainsKey(part.PartNumber) &&
                              part.Price.ToString() == fqParts[part.PartNumber].MSRP &&
                              part.Qty.ToString() == fqParts[part.PartNumber].Qty)
                     {
                        matchCounter++;
                        partsList.Add(part.PartNumber);
                     }

                  }

                  // The check passes when every merged quote part found a match. Purchase parts
                  // missing from the quote do not make it fail. Otherwise each unmatched quote
                  // part number is added to missingParts on its own line.
                  if (matchCounter == fqParts.Count) partsCheck = true;
                  else
                  {
                     foreach (string part in fqParts.Keys)
                     {
                        if (partsList.Contains(part))
                        {
                           // Do nothing
                        }
                        else missingParts += string.Format("{0}\n", part);
                     }
                  }
               }
               else partsCheck = true;

               // Applying the quote shows its FinalFreight, adds it to the cost total, and stores
               // it with the FQNumber on the purchase data. For example, a cost of 1000 plus a
               // freight of 150 shows 1150. The estimate is recomputed from the current retail
               // total.
               if (designTabCheck && partsCheck)
               {
                  // The two short tones sound only when the DebugBeep setting is on.
                  if (PDU.Instance.DebugBeep)
                  {
                     Console.Beep(800, 40);
                     Console.Beep(600, 40);
                  }

                  FreightTotalTb.Text = Numbers.ConvertToCurrencyText(fqRecord.FinalFreight);

                  double costPriceTotal = Numbers.GetDoubleFromCurrency(CostPriceTotalTb.Text.Trim());
                  CostPriceFreightTotalTb.Text = StringUtilities.ConvertToCurrencyText(costPriceTotal + fqRecord.FinalFreight);

                  FreightCalcBtn.ToolTip = string.Format("Shipping based on the Freight Quote {0}", fqRecord.FQNumber);

                  _MainWindow.PurchaseData.FreightFinal = fqRecord.FinalFreight;

                  double totalRetail = StringUtilities.GetDoubleFromCurrency(RetailPriceTotalTb.Text);
                  _MainWindow.PurchaseData.FreightEstimate = FreightCalculationFunction(totalRetail);
                  _MainWindow.PurchaseData.FQNumber = fqRecord.FQNumber;
               }
               else if (designTabCheck && !partsCheck)
               {
                  MessageBox.Show(string.Format("DesignTabs:\tMatch\nParts:\t\tMismatch", fqNum), "Unable to Apply Freight Quote", MessageBoxButton.OK, MessageBoxImage.Asterisk);

                  // The missing-parts list is shown only if at least one quote part went
                  // unmatched.
                  if (missingParts != string.Empty)
                  {
                     string missingPartsMsg = string.Format("The following parts are missing:\n\n{0}", missingParts);

                     ScrollerMsgBox scrollerMsgBox = new ScrollerMsgBox("Missing Parts", missingPartsMsg, "Courier New", Brushes.WhiteSmoke, 800, 600);
                     scrollerMsgBox.ShowDialog();
                  }
               }
               else if (!designTabCheck && partsCheck)
                  MessageBox.Show(string.Format("DesignTabs:\tMismatch\nParts:\t\tMatch", fqNum), "Unable to Apply Freight Quote", MessageBoxButton.OK, MessageBoxImage.Asterisk);

               else if (!designTabCheck && !partsCheck)
               {
                  MessageBox.Show(string.Format("DesignTabs:\tMismatch\nParts:\t\tMismatch"), "Unable to Apply Freight Quote", MessageBoxButton.OK, MessageBoxImage.Asterisk);

                  if (missingParts != string.Empty)
                  {
                     string missingPartsMsg = string.Format("The following parts are missing:\n\n{0}", missingParts);

                     ScrollerMsgBox scrollerMsgBox = new ScrollerMsgBox("Missing Parts", missingPartsMsg, "Courier New", Brushes.WhiteSmoke, 800, 600);
                     scrollerMsgBox.ShowDialog();
                  }
               }
            }
            else
            {
               // Explains why a number that failed validation cannot be used.
               switch (result)
               {
                  case "Applied": MessageBox.Show(string.Format("The FQ# {0} has already been applied to a purchase and is no longer available.", fqNum), "Unable to Apply Freight Quote", MessageBoxButton.OK, MessageBoxImage.Asterisk); break;
                  case "Invalid": MessageBox.Show(string.Format("The FQ# {0} is invalid.", fqNum), "Unable to Apply Freight Quote", MessageBoxButton.OK, MessageBoxImage.Asterisk); break;
                  case "Expired": MessageBox.Show(string.Format("The FQ# {0} is expired.", fqNum), "Unable to Apply Freight Quote", MessageBoxButton.OK, MessageBoxImage.Asterisk); break;
               }

            }
         }
         else if (btw.Cancel)
         {
            // Cancelling the prompt recalculates freight the usual way instead of using a quote.
            FreightCalcFunction();
         }

         WaitBorder.Visibility = Visibility.Hidden;
         // Reached after every path except the early returns above. The purchase summary is
         // rebuilt so any freight change is reflected.
         CreatePurchaseSummary(true);
      }


   }
}
