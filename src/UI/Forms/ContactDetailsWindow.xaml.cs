/*
 * Edits one distributor contact in a WPF window. The constructor stores the owning window,
 * company, contact and signed-in user, then picks edit mode (non-empty contact ID, with fields
 * loaded from the record) or new mode, and locks or unlocks controls by permission. Button
 * handlers fill the text boxes from the company record, the clipboard or the street address, and
 * toggle the active state and the notes panel. Between loading and saving, the controls hold the
 * working state; save rebuilds a record from them and updates or creates it through
 * GALMELIN_Quavivan, and delete asks for confirmation first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

using PurchaseManager.Utilities;
using PurchaseManager.DataStructures;

namespace PurchaseManager.UI.Forms
{
    /// <summary>
    /// Interaction logic for ContactDetailsWindow.xaml
    /// </summary>
    public partial class ContactDetailsWindow : Window
    {
        /// <summary>
        /// Static, so it is shared by every open instance of this window; each constructor replaces
        /// it with that window's own text boxes. It lists the fields that the permission checks
        /// lock and unlock together; PositionTb and AuthCodeTb are not in it.
        /// </summary>
        private static List<System.Windows.Controls.TextBox> TextBoxList = new List<System.Windows.Controls.TextBox>();

        /// <summary>
        /// Static as well; each constructor refreshes it from PDU.Instance.DebugBeep, and the save
        /// handler reads it to decide whether to beep.
        /// </summary>
        private static bool _debugBeep = false;

        private MainWindow                                 _MainWindow    = null;
        private DistributorCompanyExt                      _Company       = null;
        /// <summary>
        /// The constructor overwrites this with the contact argument. ActiveBtn_Click also writes
        /// this record's Active value directly.
        /// </summary>
        private DistributorContactExt                      _Contact       = new DistributorContactExt();
        private DistributorContactExt                      _UserContact   = null;
        /// <summary>
        /// Exposes the signed-in user's contact record, whose Admin flag the constructor checks.
        /// </summary>
        public DistributorContactExt                       UserContact
        {
            get                                            { return _UserContact; }
            set                                            { _UserContact = value; }
        }
        /// <summary>
        /// True only when the main window's ManageDistributorData permission equals
        /// PermissionLevel.Enabled.
        /// </summary>
        private bool                                       _AdminRights   = false;

        /// <summary>
        /// mw, contact and user are all dereferenced here, so each must be non-null; company is
        /// used only by ImportFromCompanyBtn_Click.
        /// </summary>
        public ContactDetailsWindow(MainWindow mw, DistributorCompanyExt company, DistributorContactExt contact, DistributorContactExt user)
        {
            InitializeComponent();

            _MainWindow = mw;
            _Contact    = contact;
            _Company    = company;
            _UserContact = user;
            // The comparison casts the enum to int because the permission value is stored as an
            // int.
            if (_MainWindow.UserPermissions.ManageDistributorData == (int)PermissionLevel.Enabled) _AdminRights = true;

            _debugBeep  = PDU.Instance.DebugBeep;

            // Both start hidden; the notes panel opens only through NotesBtn, and the save button
            // appears only if the user-admin check below passes.
            NotesStack.Visibility       = Visibility.Collapsed;
            SaveAndExitBtn.Visibility   = Visibility.Collapsed;

            TextBoxList = new List<System.Windows.Controls.TextBox>
            {
                FirstNameTb, LastNameTb,
                PhoneTb, FaxTb, CellTb, EmailTb,
                AddressTb, CityTb, StateTb, ZipTb, CountryTb,
                MailingAddressTb, MailingCityTb, MailingStateTb, MailingZipTb, MailingCountryTb,
                ContactNotesTb
            };

            // An empty ID means an unsaved contact, and SaveAndExitBtn_Click makes the same test
            // to choose create over update.
            if (contact.ID != String.Empty)
            {
                // The title nests two formats, so company "Acme" with contact Ann Lee becomes
                // "Acme [Ann Lee]".
                Title = string.Format("{0} [{1}]", contact.Company_Name, string.Format("{0} {1}", contact.Contact_First_Name, contact.Contact_Last_Name));
                PopulateFields();
            }
            else
            {
                Title = string.Format("New Contact");
                // A new contact has nothing to delete, so the delete button is hidden but keeps
                // its layout space.
                DeleteContactBtn.Visibility = Visibility.Hidden;
                FirstNameTb.Focus();
            }

            // Alter UI according to rights levels
            if (!_AdminRights)
            {
                // Without admin rights these buttons still show but ignore clicks, and the lower
                // opacity marks them as inactive.
                ActiveBtn.IsHitTestVisible      = false;
                ActiveBtn.Opacity               = 0.6;
                DeleteContactBtn.IsHitTestVisible = false;
                DeleteContactBtn.Opacity        = 0.3;
 
                AuthCodeTb.IsReadOnly           = true;
                PositionTb.IsReadOnly           = true;
                CopyFromBtn.Visibility          = Visibility.Hidden;
                // CopyFromBtn is hidden just above, and Cancel gets a fixed 560 left margin.
                CancelBtn.Margin = new Thickness(560, 0, 0, 0);

                NotesBtn.IsEnabled              = false;
                NotesBtn.Opacity                = 0.30;

                // Every listed text box becomes read-only here; the user-admin block below can
                // undo this.
                foreach (System.Windows.Controls.TextBox tb in TextBoxList) tb.IsReadOnly = true;
            }

            // This block runs after the rights block, so it alone decides NotesBtn's final state:
            // enabled only for admin rights together with that user class, disabled for everyone
            // else.
            if (_AdminRights && PDU.Instance.UserClass.ToUpper() == "QUAVIVAN")
            {
                NotesBtn.IsEnabled = true;
                NotesBtn.Opacity = 1.0;
            }
            else
            {
                NotesBtn.IsEnabled = false;
                NotesBtn.Opacity = 0.30;
            }
            // Runs last, so a user whose contact record is flagged Admin gets the text boxes in
            // TextBoxList writable again even without admin rights. AuthCodeTb, PositionTb,
            // ActiveBtn and DeleteContactBtn keep their earlier locked state in that case.
            if (_UserContact.Admin || _AdminRights)
            {
                SaveAndExitBtn.Visibility = Visibility.Visible;
                foreach (System.Windows.Controls.TextBox tb in TextBoxList) tb.IsReadOnly = false;
            }

        }

        /// <summary>
        /// Copies the loaded contact into the controls. An empty source value leaves whatever text
        /// the control already holds, so empty record fields do not clear defaults set in the XAML.
        /// </summary>
        private void PopulateFields()
        {
            PositionTb.Text         = (_Contact.Contact_Position        != String.Empty) ? _Contact.Contact_Position        : PositionTb.Text;
            AuthCodeTb.Text         = (_Contact.AuthCode                != String.Empty) ? _Contact.AuthCode                : AuthCodeTb.Text;
            FirstNameTb.Text        = (_Contact.Contact_First_Name      != String.Empty) ? _Contact.Contact_First_Name      : FirstNameTb.Text;
            LastNameTb.Text         = (_Contact.Contact_Last_Name       != String.Empty) ? _Contact.Contact_Last_Name       : LastNameTb.Text;
            PhoneTb.Text            = (_Contact.Contact_Phone           != String.Empty) ? _Contact.Contact_Phone           : PhoneTb.Text;
            FaxTb.Text              = (_Contact.Contact_Fax             != String.Empty) ? _Contact.Contact_Fax             : FaxTb.Text;
            CellTb.Text             = (_Contact.Contact_Cell            != String.Empty) ? _Contact.Contact_Cell            : CellTb.Text;
            EmailTb.Text            = (_Contact.Contact_Email           != String.Empty) ? _Contact.Contact_Email           : EmailTb.Text;
            AddressTb.Text          = (_Contact.Contact_Address         != String.Empty) ? _Contact.Contact_Address         : AddressTb.Text;            
            CityTb.Text             = (_Contact.Contact_City            != String.Empty) ? _Contact.Contact_City            : CityTb.Text;
            StateTb.Text            = (_Contact.Contact_State           != String.Empty) ? _Contact.Contact_State           : StateTb.Text;
            ZipTb.Text              = (_Contact.Contact_Zip             != String.Empty) ? _Contact.Contact_Zip             : ZipTb.Text;
            CountryTb.Text          = (_Contact.Contact_Country         != String.Empty) ? _Contact.Contact_Country         : CountryTb.Text;
            MailingAddressTb.Text   = (_Contact.Contact_MailTo_Address  != String.Empty) ? _Contact.Contact_MailTo_Address  : MailingAddressTb.Text;
            MailingCityTb.Text      = (_Contact.Contact_MailTo_City     != String.Empty) ? _Contact.Contact_MailTo_City     : MailingCityTb.Text;            
            MailingStateTb.Text     = (_Contact.Contact_MailTo_State    != String.Empty) ? _Contact.Contact_MailTo_State    : MailingStateTb.Text;
            MailingZipTb.Text       = (_Contact.Contact_MailTo_Zip      != String.Empty) ? _Contact.Contact_MailTo_Zip      : MailingZipTb.Text;
            MailingCountryTb.Text   = (_Contact.Contact_MailTo_Country  != String.Empty) ? _Contact.Contact_MailTo_Country  : MailingCountryTb.Text;            
            ContactNotesTb.Text     = (_Contact.Contact_Notes           != String.Empty) ? _Contact.Contact_Notes           : ContactNotesTb.Text;
            
            // Only the string "1" counts as active; "0", empty or any other value shows InActive
            // in salmon. The button's Content string is what later handlers read back.
            ActiveBtn.Content       = (_Contact.Active                  == "1")          ? "Active"                          : "InActive";
            ActiveBtn.Background    = (_Contact.Active                  == "1")          ? Brushes.LightGreen                 : Brushes.Salmon;
        }

        /// <summary>
        /// The name in the prompt comes from the text boxes, so it reflects unsaved edits, while
        /// the delete uses the stored _Contact.ID.
        /// </summary>
        private void DeleteContactBtn_Click(object sender, RoutedEventArgs e)
        {
            string name = String.Format("{0} {1}", FirstNameTb.Text, LastNameTb.Text);
            MessageBoxResult messageBoxResult = System.Windows.MessageBox.Show(String.Format("Delete the contact [{0}]?", name), "Delete Contact", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (messageBoxResult == MessageBoxResult.Yes)
            {
                bool bSuccess = GALMELIN_Quavivan.DeleteRepContact(PDU.Instance.DistributorContactsTable, _Contact.ID);
                // The window closes only on a successful delete; on failure it stays open with no
                // message.
                if (bSuccess) Close();
            }
        }

        /// <summary>
        /// The toggle reads the button's displayed text, so any content other than exactly "Active"
        /// or "InActive" leaves everything unchanged.
        /// </summary>
        private void ActiveBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is System.Windows.Controls.Button)
            {
                System.Windows.Controls.Button btn = (System.Windows.Controls.Button)sender;
                if (btn.Content.ToString() == "Active")
                {
                    btn.Content = "InActive";
                    btn.Background = Brushes.Salmon;
                    // The save handler builds Active from ActiveBtn.Content rather than from this
                    // field, so the button text is what gets saved.
                    _Contact.Active = "0";
                }
                else if (btn.Content.ToString() == "InActive")
                {
                    btn.Content = "Active";
                    btn.Background = Brushes.LightGreen;
                    _Contact.Active = "1";
                }                
            }
        }

        /// <summary>
        /// Builds a fresh record from the form rather than editing _Contact in place. Company,
        /// company ID and territory are carried over from the loaded contact, and Department is
        /// always cleared. The beeps only signal success in debug mode; the window closes only
        /// when the database call succeeded, otherwise an error is shown and the form stays open.
        /// </summary>
        private void SaveAndExitBtn_Click(object sender, RoutedEventArgs e)
        {
            DistributorContactExt newContact = new DistributorContactExt
            {
                Contact_First_Name      = FirstNameTb.Text,
                Contact_Last_Name       = LastNameTb.Text,                
                Company_Name            = _Contact.Company_Name,
                Company_ID              = _Contact.Company_ID,
                Territory               = _Contact.Territory,
                Contact_Address         = AddressTb.Text,
                Contact_City            = CityTb.Text,
                Contact_State           = StateTb.Text,
                Contact_Zip             = ZipTb.Text,
                Contact_Country         = CountryTb.Text,
                Contact_MailTo_Address  = MailingAddressTb.Text,
                Contact_MailTo_City     = MailingCityTb.Text,
                Contact_MailTo_State    = MailingStateTb.Text,
                Contact_MailTo_Zip      = MailingZipTb.Text,
                Contact_MailTo_Country  = MailingCountryTb.Text,
                Contact_Phone           = PhoneTb.Text,
                Contact_Fax             = FaxTb.Text,
                Contact_Cell            = CellTb.Text,
                Contact_Email           = EmailTb.Text,
                Contact_Position        = PositionTb.Text,
                Contact_Notes           = ContactNotesTb.Text,
                Department              = String.Empty,
                AuthCode                = AuthCodeTb.Text,
                Active                  = (ActiveBtn.Content.ToString() == "Active") ? "1" : "0"
            };

            // The stored ID selects the update path and is copied into the rebuilt record so the
            // update targets the same row.
            if (_Contact.ID != String.Empty)
            {
                newContact.ID = _Contact.ID;
                bool bSuccess = GALMELIN_Quavivan.UpdateDistributorContact(PDU.Instance.DistributorContactsTable, newContact);
                if (bSuccess)
                {
                    if (_debugBeep)
                    {
                        Console.Beep(1000, 40);
                        Console.Beep(1200, 40);
                    }
                }
                // A failed update keeps the window open, so the user's edits survive for a retry.
                if (bSuccess) this.Close();
                else MessageBox.Show("The Distributor Contact could not be saved.", "Save Contact", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else
            {
                // The first- and last-name check applies only to new contacts; an update goes
                // through even with both names blank.
                if (FirstNameTb.Text != string.Empty && LastNameTb.Text != string.Empty)
                {
                    // On success the window closes; the new record's ID is not read back, and
                    // newContact keeps whatever ID its constructor gives it.
                    bool bSuccess = GALMELIN_Quavivan.CreateDistributorContact(PDU.Instance.DistributorContactsTable, newContact);
                    if (bSuccess)
                    {
                        if (_debugBeep)
                        {
                            Console.Beep(1000, 40);
                            Console.Beep(1200, 40);
                        }
                    }
                    if (bSuccess) this.Close();
                    else MessageBox.Show("The Distributor Contact could not be created.", "Create Contact", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else MessageBox.Show("A Distributor Contact cannot created unless at least the first and last name fields are properly filled out.", "Create Contact", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            // Closes without saving; edits to _Contact.Active from ActiveBtn_Click stay on the
            // in-memory record that was passed in.
            Close();
        }

        /// <summary>
        /// Copies the contact's own street-address text boxes on this form into the mailing fields
        /// after a Yes answer; the company record is not read here.
        /// </summary>
        private void CopyFromBtn_Click(object sender, RoutedEventArgs e)
        {
            string prompt       = String.Format("Copy Company Address Information to Mailing Address Fields?");
            MessageBoxResult messageBoxResult = System.Windows.MessageBox.Show(prompt, "Copy Fields", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (messageBoxResult == MessageBoxResult.Yes)
            {
                MailingAddressTb.Text = AddressTb.Text;
                MailingCityTb.Text = CityTb.Text;
                MailingStateTb.Text = StateTb.Text;
                MailingZipTb.Text = ZipTb.Text;
                MailingCountryTb.Text = CountryTb.Text;
            }
        }

        /// <summary>
        /// Switches only between Visible and Collapsed; if the panel were ever Hidden, neither
        /// branch would match and a click would do nothing.
        /// </summary>
        private void NotesBtn_Click(object sender, RoutedEventArgs e)
        {
            if (NotesStack.Visibility == Visibility.Visible)
            {
                NotesStack.Visibility = Visibility.Collapsed;
            }
            else if (NotesStack.Visibility == Visibility.Collapsed)
            {
                NotesStack.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// After confirmation, overwrites phone, fax and both address blocks with the company's
        /// values, even empty ones, which clears those fields. Names, cell, email, position and
        /// notes are left alone.
        /// </summary>
        private void ImportFromCompanyBtn_Click(object sender, RoutedEventArgs e)
        {
            string prompt = String.Format("Fill in fields using the company information?");
            MessageBoxResult messageBoxResult = System.Windows.MessageBox.Show(prompt, "Copy from Company", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (messageBoxResult == MessageBoxResult.Yes)
            {
                PhoneTb.Text = _Company.Company_Phone;
                FaxTb.Text = _Company.Company_Fax; 
                AddressTb.Text = _Company.Company_Address;
                CityTb.Text = _Company.Company_City;
                StateTb.Text = _Company.Company_State;
                ZipTb.Text = _Company.Company_Zip;
                CountryTb.Text = _Company.Company_Country;
                MailingAddressTb.Text = _Company.Company_MailTo_Address;
                MailingCityTb.Text = _Company.Company_MailTo_City;
                MailingStateTb.Text = _Company.Company_MailTo_State;
                MailingZipTb.Text = _Company.Company_MailTo_Zip;
                MailingCountryTb.Text = _Company.Company_MailTo_Country;
            }
        }

        /// <summary>
        /// Parses a tab-separated clipboard copy of the sign-up form where each label cell is
        /// followed by its value cell. Only the first match per key is kept. Matching uses Contains
        /// on the upper-cased label, so a broad label such as STATE also matches a label like
        /// STATEMENT (EMAIL labels are not taken as ADDRESS); whichever label comes first in the text
        /// wins. With 27 cells or fewer, nothing on the form changes.
        /// </summary>
        private void ImportFromNewUserFormBtn_Click(object sender, RoutedEventArgs e)
        {
            string prompt = String.Format("Fill in fields using the clipboard selection of the new user form?");
            MessageBoxResult messageBoxResult = System.Windows.MessageBox.Show(prompt, "Copy from New User Form", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (messageBoxResult == MessageBoxResult.Yes)
            {
                // Reads plain text only; when the clipboard holds no text this is an empty string,
                // which splits into a single item and fails the count check below.
                string clipboardText    = System.Windows.Clipboard.GetText(System.Windows.TextDataFormat.Text);
                // Builds the tab character used as the cell separator from a one-character string.
                char tab                = String.Format("\t").ToCharArray().First();
                // Splitting only on tabs keeps line breaks inside the cells, so the last cell of
                // one row and the first cell of the next end up as one item.
                List<string> items      = clipboardText.Split(tab).ToList();
                
                // Selections of 27 cells or fewer are ignored, leaving the form untouched and
                // showing no message.
                if (items.Count > 27)
                {
                    // i tracks the position of the current item inside the foreach so the
                    // following cell can be read as its value.
                    int i                       = 0;
                    Dictionary<string, string>  contact = new Dictionary<string, string>();

                    foreach (string item in items)
                    {
                        // Each label test is run against every item, values included, and the
                        // value stored is the raw next cell, untrimmed. For example, items "First
                        // Name", "Ann", "Last Name", "Lee" store Ann when i is 0 and Lee when i is
                        // 2. The items.Count check stops a label in the final cell from reading
                        // past the end.
                        if (item.ToUpper().Trim().Contains("COMPANY NAME")      && items.Count > (i + 1)) if (!contact.ContainsKey("Company Name"))    contact.Add("Company Name", items[i + 1]);
                        if (item.ToUpper().Trim().Contains("FIRST NAME")        && items.Count > (i + 1)) if (!contact.ContainsKey("First Name"))      contact.Add("First Name", items[i + 1]);
                        if (item.ToUpper().Trim().Contains("LAST NAME")         && items.Count > (i + 1)) if (!contact.ContainsKey("Last Name"))       contact.Add("Last Name", items[i + 1]);
                        if (item.ToUpper().Trim().Contains("POSITION/TITLE")    && items.Count > (i + 1)) if (!contact.ContainsKey("Position"))        contact.Add("Position", items[i + 1]);
                        if (item.ToUpper().Trim().Contains("ADDRESS") && !item.ToUpper().Trim().Contains("EMAIL") && items.Count > (i + 1)) if (!contact.ContainsKey("Address"))         contact.Add("Address", items[i + 1]);
                        if (item.ToUpper().Trim().Contains("CITY")              && items.Count > (i + 1)) if (!contact.ContainsKey("City"))            contact.Add("City", items[i + 1]);
                        // STATE is a plain substring test, so any earlier cell containing those
                        // letters claims the State key before the real label does.
                        if (item.ToUpper().Trim().Contains("STATE")             && items.Count > (i + 1)) if (!contact.ContainsKey("State"))           contact.Add("State", items[i + 1]);
                        if (item.ToUpper().Trim().Contains("ZIP CODE")          && items.Count > (i + 1)) if (!contact.ContainsKey("Zip"))             contact.Add("Zip", items[i + 1]);
                        if (item.ToUpper().Trim().Contains("COUNTRY")           && items.Count > (i + 1)) if (!contact.ContainsKey("Country"))         contact.Add("Country", items[i + 1]);
                        if (item.ToUpper().Trim().Contains("EMAIL ADDRESS")     && items.Count > (i + 1)) if (!contact.ContainsKey("Email"))           contact.Add("Email", items[i + 1]);
                        if (item.ToUpper().Trim().Contains("PHONE #")           && items.Count > (i + 1)) if (!contact.ContainsKey("Phone"))           contact.Add("Phone", items[i + 1]);
                        if (item.ToUpper().Trim().Contains("CELL #")            && items.Count > (i + 1)) if (!contact.ContainsKey("Cell"))            contact.Add("Cell", items[i + 1]);
                        if (item.ToUpper().Trim().Contains("FAX #")             && items.Count > (i + 1)) if (!contact.ContainsKey("Fax"))             contact.Add("Fax", items[i + 1]);
                        
                        // Must run on every pass, matched or not, or the next cell would stop
                        // lining up with items[i + 1].
                        i++;
                    }

                    // Every field is assigned, so a key the parse did not find clears that text
                    // box instead of keeping its old text. The collected company name is not
                    // written to any control.
                    FirstNameTb.Text        = (contact.ContainsKey("First Name"))   ? contact["First Name"] : string.Empty;
                    LastNameTb.Text         = (contact.ContainsKey("Last Name"))    ? contact["Last Name"] : string.Empty;
                    PositionTb.Text         = (contact.ContainsKey("Position"))     ? contact["Position"] : string.Empty;
                    PhoneTb.Text            = (contact.ContainsKey("Phone"))        ? contact["Phone"] : string.Empty;
                    FaxTb.Text              = (contact.ContainsKey("Fax"))          ? contact["Fax"] : string.Empty;
                    CellTb.Text             = (contact.ContainsKey("Cell"))         ? contact["Cell"] : string.Empty;
                    EmailTb.Text            = (contact.ContainsKey("Email"))        ? contact["Email"] : string.Empty;
                    AddressTb.Text          = (contact.ContainsKey("Address"))      ? contact["Address"] : string.Empty;
                    CityTb.Text             = (contact.ContainsKey("City"))         ? contact["City"] : string.Empty;
                    StateTb.Text            = (contact.ContainsKey("State"))        ? contact["State"] : string.Empty;
                    ZipTb.Text              = (contact.ContainsKey("Zip"))          ? contact["Zip"] : string.Empty;
                    CountryTb.Text          = (contact.ContainsKey("Country"))      ? contact["Country"] : string.Empty;
                    // The mailing fields reuse the street values, because the parse collects only
                    // one address block.
                    MailingAddressTb.Text   = (contact.ContainsKey("Address"))      ? contact["Address"] : string.Empty;
                    MailingCityTb.Text      = (contact.ContainsKey("City"))         ? contact["City"] : string.Empty;
                    MailingStateTb.Text     = (contact.ContainsKey("State"))        ? contact["State"] : string.Empty;
                    MailingZipTb.Text       = (contact.ContainsKey("Zip"))          ? contact["Zip"] : string.Empty;
                    MailingCountryTb.Text   = (contact.ContainsKey("Country"))      ? contact["Country"] : string.Empty;
                }
            }
        }
    }
}
