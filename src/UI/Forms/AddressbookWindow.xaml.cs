/*
 * A WPF window for browsing, editing, saving, deleting and picking the contacts of one distributor
 * company, loaded from the "Distributor.AddressBook" table through GALMELIN_Operations for
 * PDU.Instance.User_Name. Each load fills both a name-keyed dictionary and the combo box, and
 * choosing an entry copies its record into the text boxes. Saving builds a record from those
 * boxes, reloads the list and picks create or update by a case-insensitive first and last name
 * match, and each successful write reloads the list, dictionary and combo box. A failed load sets
 * ErrorMessage instead of throwing, and the CC button appends a name and email pair to CCList and
 * closes the window, leaving CCList readable through its property.
 */
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace PurchaseManager.UI.Forms
{
    /// <summary>
    /// Interaction logic for AddressbookWindow.xaml
    /// </summary>
    public partial class AddressbookWindow : Window
    {
        private MainWindow _MainWindow = null!;
        private DistributorCompanyExt _Company = null!;
        /// <summary>
        /// Set once in the constructor; it decides whether the fields are editable and whether Add
        /// saves before clearing.
        /// </summary>
        private bool _AdminRights = false;
        /// <summary>
        /// Copied from PDU.Instance.DebugBeep in the constructor; when true, saves and load errors
        /// sound short tones.
        /// </summary>
        private static bool _debugBeep = false;
        /// <summary>
        /// Reset at the start of each SaveContactInformation call and set only after a create or
        /// update returns an empty string; SaveAndCloseBtn_Click closes the window only when it is
        /// true.
        /// </summary>
        private bool _SaveSucceeded = false;

        /// <summary>
        /// Current snapshot of the contacts, replaced on every reload; a failed load assigns null
        /// here.
        /// </summary>
        private List<DistAddressBookRecord> _AddressBook = new();
        /// <summary>
        /// Keyed by "First Last" exactly as stored, e.g. "Ann Lee"; only the first record for each
        /// key is kept, and keys are case-sensitive, unlike the matching in SaveContactInformation.
        /// </summary>
        private Dictionary<string, DistAddressBookRecord> _AddressBookDictionary = new();

        /// <summary>
        /// Static list of the six editable text boxes (the ID box is not among them); the
        /// constructor rebuilds it and uses it to make the boxes read-only.
        /// </summary>
        private static List<TextBox> TextBoxList = new();
        /// <summary>
        /// Name and email pairs picked for carbon copy; the public setter lets the opener supply or
        /// replace the list before the window is shown.
        /// </summary>
        private List<(string,string)> _CCList = new();
        public List<(string, string)> CCList { get { return _CCList; } set { _CCList = value; } }

        /// <summary>
        /// Set only when a load of the address book fails; the constructor itself shows no message
        /// for it.
        /// </summary>
        public string ErrorMessage { set; get; } = null!;

        /// <summary>
        /// The address book is loaded first; on a null result only ErrorMessage is set, and
        /// everything inside the else, including the list of boxes and the read-only setup, is
        /// skipped.
        /// </summary>
        public AddressbookWindow(MainWindow mw, DistributorCompanyExt company, bool admin)
        {
            InitializeComponent();

            _MainWindow = mw;
            _Company = company;
            _AdminRights = admin;
            _debugBeep = PDU.Instance.DebugBeep;
            _AddressBook = GALMELIN_Operations.GetAddressBookForCompanyUser("Distributor.AddressBook", _Company.Company_Name, PDU.Instance.User_Name)!;
            if (_AddressBook == null) { ErrorMessage = "GetAddressBookForCompany Error. Unable to connect to the Quavivan database server."; }
            else
            {
                // Both the dictionary and the combo box are filled from the same freshly loaded
                // list.
                PopulateAddressBookDictionary(_AddressBook);
                PopulateAddressBookCb();

                TextBoxList = new() { PositionTb, FirstNameTb, LastNameTb, PhoneTb, CellTb, EmailTb };
                // Without admin rights the fields become read-only and both save buttons and the
                // delete button are hidden. Add and Clear remain visible.
                if (!_AdminRights) // disable controls to prevent changes to database
                {
                    foreach (TextBox tb in TextBoxList) tb.IsReadOnly = true;

                    SaveAndCloseBtn.Visibility = Visibility.Collapsed;
                    SaveBtn.Visibility = Visibility.Collapsed;
                    DeleteContactBtn.Visibility = Visibility.Collapsed;
                }
            }
        }
        /// <summary>
        /// Subscribes the selection handler here, after the window's content has rendered, rather
        /// than in the constructor.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            AddressBookCb.SelectionChanged += this.AddressBookCb_SelectionChanged;
        }
        /// <summary>
        /// Each combo item carries its record in Tag; a selection whose value is not a ComboBoxItem
        /// tagged with a DistAddressBookRecord, such as the -1 selection set by Clear, leaves the
        /// fields untouched.
        /// </summary>
        private void AddressBookCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ComboBox)
            {
                if (AddressBookCb.SelectedValue is ComboBoxItem cbi)
                {
                    if (cbi.Tag is DistAddressBookRecord record)
                    {
                        PopulateDistAddressBookRecord(cbi.Tag as DistAddressBookRecord);
                    }
                }
            }
        }
        /// <summary>
        /// Copies one record into the text boxes; an ID of 42 shows "42", while an ID of -1 leaves
        /// the ID box empty.
        /// </summary>
        private void PopulateDistAddressBookRecord(DistAddressBookRecord _Contact)
        {
            IDTb.Text = _Contact.ID != -1 ? _Contact.ID.ToString() : string.Empty;
            // Every field, like the ID, is replaced by the record's value, so an empty field in the
            // record blanks its text box.
            PositionTb.Text = _Contact.Position;
            FirstNameTb.Text = _Contact.FirstName;
            LastNameTb.Text = _Contact.LastName;
            PhoneTb.Text = _Contact.Phone;
            CellTb.Text = _Contact.Cell;
            EmailTb.Text = _Contact.Email;
        }
        /// <summary>
        /// Blanks all seven boxes, the ID included; SaveContactInformation never reads the ID box,
        /// as it finds the ID by name.
        /// </summary>
        private void ClearDistAddressBookRecord()
        {
            IDTb.Text = string.Empty;
            PositionTb.Text = string.Empty;
            FirstNameTb.Text = string.Empty;
            LastNameTb.Text = string.Empty;
            PhoneTb.Text = string.Empty;
            CellTb.Text = string.Empty;
            EmailTb.Text = string.Empty;
        }
        /// <summary>
        /// Rebuilds the items from _AddressBook in list order, one per record even when two share a
        /// name, and shows the count in brackets, e.g. three contacts give "[3]".
        /// </summary>
        private void PopulateAddressBookCb()
        {
            AddressBookCb.Items.Clear();
            foreach (DistAddressBookRecord _Contact in _AddressBook)
            {
                ComboBoxItem cbi = new()
                {
                    Content = $"{_Contact.FirstName} {_Contact.LastName}",
                    Tag = _Contact
                };
                AddressBookCb.Items.Add(cbi);
            }
            ContactsCountTb.Text = $"[{AddressBookCb.Items.Count}]";
        }
        /// <summary>
        /// A record whose key was already seen is skipped, so the first record with a given name
        /// wins.
        /// </summary>
        private void PopulateAddressBookDictionary(List<DistAddressBookRecord> addressBook)
        {
            _AddressBookDictionary.Clear();
            foreach (DistAddressBookRecord _Contact in addressBook)
            {
                string _FirstLastKey = $"{_Contact.FirstName} {_Contact.LastName}";
                if (!_AddressBookDictionary.ContainsKey(_FirstLastKey))
                {
                    _AddressBookDictionary.Add(_FirstLastKey, _Contact);
                }
            }
        }
        /// <summary>
        /// Requires non-empty first and last name text, then builds a record from the trimmed
        /// boxes, reloads the address book and compares by name to choose between creating and
        /// updating; the ID box plays no part in that choice.
        /// </summary>
        private void SaveContactInformation()
        {
            _SaveSucceeded = false;
            if (FirstNameTb.Text != string.Empty && LastNameTb.Text != string.Empty)
            {
                // ID is left unset here; it is copied from a matching record below, and the create
                // branch also requires it to equal -1.
                DistAddressBookRecord _Contact = new()
                {
                    CompanyID = _Company.AccountNum,
                    CompanyName = _Company.Company_Name,
                    Position = PositionTb.Text.Trim(),
                    FirstName = FirstNameTb.Text.Trim(),
                    LastName = LastNameTb.Text.Trim(),
                    Phone = PhoneTb.Text.Trim(),
                    Cell = CellTb.Text.Trim(),
                    Email = EmailTb.Text.Trim()
                };
                // Reloaded from the server rather than taken from the cached list, so the match
                // below runs against the current rows.
                _AddressBook = GALMELIN_Operations.GetAddressBookForCompanyUser("Distributor.AddressBook", _Company.Company_Name, PDU.Instance.User_Name)!;
                if (_AddressBook == null)
                {
                    ErrorMessage = "GetAddressBookForCompany Error. Unable to connect to the Quavivan database server.";
                    if (_debugBeep) Console.Beep();
                    MessageBox.Show(ErrorMessage, "Save Contact");
                }
                else
                {
                    // Keeps the dictionary in step with the reloaded list before the match and the
                    // write.
                    PopulateAddressBookDictionary(_AddressBook);
                    bool _NewContact = true;
                    foreach (DistAddressBookRecord record in _AddressBook)
                    {
                        // Matching ignores case, e.g. "ann LEE" matches a stored "Ann Lee"; the
                        // first match supplies the ID and stops the loop.
                        if (record.FirstName.ToUpper() == _Contact.FirstName.ToUpper() && record.LastName.ToUpper() == _Contact.LastName.ToUpper())
                        {
                            _NewContact = false;
                            _Contact.ID = record.ID;
                            break;
                        }
                    }
                    // Creates only when no name matched and the ID is still -1.
                    if (_NewContact && _Contact.ID == -1)
                    {
                        // The operations return an empty string on success; any other string
                        // counts as failure and brings up the error box.
                        bool success = GALMELIN_Operations.CreateDistAddressBookRecord(_Contact, "Distributor.AddressBook") == string.Empty;
                        if (success)
                        {
                            _SaveSucceeded = true;
                            if (_debugBeep)
                            {
                                Console.Beep(1000, 40);
                                Console.Beep(1200, 40);
                            }
                            // After the write the list is reloaded and the ID is looked up by the
                            // exact trimmed "First Last" key; if the stored casing differs from
                            // the typed one, the ID box keeps its previous text.
                            RefreshAddressBook();
                            string contactKey = $"{FirstNameTb.Text.Trim()} {LastNameTb.Text.Trim()}";
                            if (_AddressBookDictionary.ContainsKey(contactKey)) IDTb.Text = _AddressBookDictionary[contactKey].ID.ToString();
                        }
                        else MessageBox.Show("The contact could not be saved to the database.", "Save Contact");
                    }
                    else if (!_NewContact && _Contact.ID != -1)
                    {
                        // Reached when a name matched; the record with the matched ID is
                        // overwritten with the box values only on Yes, and No leaves
                        // _SaveSucceeded false.
                        MessageBoxResult result = MessageBox.Show(
                            $"A contact with that first and last name already exists. Overwrite?", 
                            "Overwrite Contact", 
                            MessageBoxButton.YesNo, 
                            MessageBoxImage.Question
                            );
                        if (result == MessageBoxResult.Yes)
                        {
                            // Sends the record with the matched ID, so the stored contact with
                            // that ID takes every field from the boxes, blanks included.
                            bool success = GALMELIN_Operations.UpdateDistAddressBookRecord(_Contact, "Distributor.AddressBook") == string.Empty;
                            if (success)
                            {
                                _SaveSucceeded = true;
                                if (_debugBeep)
                                {
                                    Console.Beep(1200, 40);
                                    Console.Beep(1400, 40);
                                }
                                RefreshAddressBook();
                                string contactKey = $"{FirstNameTb.Text.Trim()} {LastNameTb.Text.Trim()}";
                                if (_AddressBookDictionary.ContainsKey(contactKey)) IDTb.Text = _AddressBookDictionary[contactKey].ID.ToString();
                            }
                            else MessageBox.Show("The contact could not be saved to the database.", "Save Contact");
                        }
                    }
                }
            }
            else
            {
                MessageBox.Show(
                    $"It is not possible to save a contact unless the first and last name have been filled out.",
                    "Missing Required Information"
                    );
            }
        }
        /// <summary>
        /// Asks first; the window closes only if the save succeeded, so a missing name, a failed
        /// write or a declined overwrite keeps it open.
        /// </summary>
        private void SaveAndCloseBtn_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = MessageBox.Show(
                $"Save and Exit?",
                "Save and Exit",
                MessageBoxButton.YesNo,
                MessageBoxImage.Question
                );
            if (result == MessageBoxResult.Yes)
            {
                SaveContactInformation();
                if (_SaveSucceeded) Close();
            }
        }
        private void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            // The prompt shows the trimmed name even when it is empty; the required-name check
            // happens inside SaveContactInformation.
            string fullName = $"{FirstNameTb.Text.Trim()} {LastNameTb.Text.Trim()}";
            MessageBoxResult result = MessageBox.Show(
                $"Save the contact: {fullName}?", 
                "Save Contact", 
                MessageBoxButton.YesNo, 
                MessageBoxImage.Question
                );
            if (result == MessageBoxResult.Yes)
            {
                SaveContactInformation();
            }
        }
        /// <summary>
        /// Reload used after writes, deletes and the Refresh button; on failure it sets
        /// ErrorMessage and leaves the combo box showing its previous items, with no message box.
        /// </summary>
        private void RefreshAddressBook()
        {
            _AddressBook = GALMELIN_Operations.GetAddressBookForCompanyUser("Distributor.AddressBook", _Company.Company_Name, PDU.Instance.User_Name)!;
            if (_AddressBook == null)
            {
                ErrorMessage = "GetAddressBookForCompany Error. Unable to connect to the Quavivan database server.";
                if (_debugBeep) Console.Beep();
            }
            else
            {
                PopulateAddressBookDictionary(_AddressBook);
                PopulateAddressBookCb();
            }
        }
        private void RefreshAddressbookBtn_Click(object sender, RoutedEventArgs e)
        {
            // Confirmation only; Yes reloads from the server, and the text boxes keep whatever
            // they hold.
            MessageBoxResult result = MessageBox.Show(
                $"Refresh the Address Book?",
                "Refresh Address Book",
                MessageBoxButton.YesNo,
                MessageBoxImage.Question
                );
            if (result == MessageBoxResult.Yes)
            {
                RefreshAddressBook();
            }
        }
        /// <summary>
        /// When the fields hold any text and the user chooses Yes, the entries are saved as an
        /// update or new contact and left in the fields; clearing happens only when the user chooses No or when
        /// every field is already empty.
        /// </summary>
        private void AddContactBtn_Click(object sender, RoutedEventArgs e) // Clear and save old data if modified
        {
            // Raw text is checked, so a field holding only spaces counts as filled.
            bool anyFilled =
                PositionTb.Text != string.Empty ||
                FirstNameTb.Text != string.Empty ||
                LastNameTb.Text != string.Empty ||
                PhoneTb.Text != string.Empty ||
                CellTb.Text != string.Empty ||
                EmailTb.Text != string.Empty;
            if (anyFilled)
            {
                MessageBoxResult result = MessageBox.Show(
                    $"Save changes before Adding a new contact?",
                    "Save Changes",
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question
                    );
                if (result == MessageBoxResult.Yes)
                {
                    // Saved the same way as the Save button: the names are required, the ID is
                    // looked up by name and an existing contact is overwritten only on confirmation.
                    // Without admin rights the fields are read-only and nothing is saved.
                    if (_AdminRights) SaveContactInformation();
                }
                else ClearDistAddressBookRecord();
            }
            else
            {
                ClearDistAddressBookRecord();
            }
        }
        /// <summary>
        /// Deletes by the trimmed text of the ID box, not by the selected combo item, then reloads
        /// the list and clears the fields whatever the delete call returned.
        /// </summary>
        private void DeleteContactBtn_Click(object sender, RoutedEventArgs e)
        {
            string fullName = $"{FirstNameTb.Text} {LastNameTb.Text}";
            string contactID = IDTb.Text.Trim();
            MessageBoxResult result = MessageBox.Show(
                $"Delete the contact [{fullName}]?",
                "Delete Contact",
                MessageBoxButton.YesNo,
                MessageBoxImage.Question
                );
            if (result == MessageBoxResult.Yes)
            {
                GALMELIN_Operations.DeleteAddressBookEntry("Distributor.AddressBook", contactID);
                RefreshAddressBook();
                ClearDistAddressBookRecord();
            }
        }
        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            // Closes only on Yes; field edits not yet saved go away with the window.
            MessageBoxResult result = MessageBox.Show(
                $"Close the Address Book and Exit?\n(All unsaved changes will be lost)",
                "Close Address Book",
                MessageBoxButton.YesNo,
                MessageBoxImage.Question
                );
            if (result == MessageBoxResult.Yes)
            {
                Close();
            }
        }
        private void AddRecipientBtn_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag names the recipient type and is upper-cased first, so "cc" and "CC"
            // behave alike.
            if (sender is Button btn)
            {
                if (btn.Tag != null)
                {
                    string recipientType = btn.Tag.ToString()!.ToUpper();
                    MessageBoxResult result = MessageBox.Show(
                        $"Add this contact to the {recipientType} recipients?",
                        "Add Carbon-Copy Recipient",
                        MessageBoxButton.YesNo,
                        MessageBoxImage.Question
                        );
                    if (result == MessageBoxResult.Yes)
                    {
                        if (_debugBeep) Console.Beep();
                        switch (recipientType)
                        {
                            case "TO":
                                break;
                            case "CC":
                                // The trimmed name and email are taken from the boxes as they
                                // stand, saved or not, and closing right after hands CCList back
                                // through its property.
                                string fullName = $"{FirstNameTb.Text.Trim()} {LastNameTb.Text.Trim()}";
                                CCList.Add((fullName, EmailTb.Text.Trim()));
                                Close(); // Close the Window with the new CCList
                                break;
                            case "BCC":
                                break;
                        }
                    }
                }
            }
        }
        private void ClearBtn_Click(object sender, RoutedEventArgs e)
        {
            // Besides blanking the fields, Yes resets the combo selection to -1, which the
            // selection handler ignores, so the fields stay empty.
            MessageBoxResult result = MessageBox.Show(
               $"Clear all contact fields?",
               "Clear Fields",
               MessageBoxButton.YesNo,
               MessageBoxImage.Question
               );
            if (result == MessageBoxResult.Yes)
            {
                ClearDistAddressBookRecord();
                AddressBookCb.SelectedIndex = -1;
            }
        }
    }
}
