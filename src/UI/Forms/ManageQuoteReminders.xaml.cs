/*
 * Shows the QuoteReminders rows for the rep abbreviation typed in the box, or for all reps when
 * the box is empty, optionally only the active ones. Add builds a reminder from a prompt, marks it
 * active and saves it. Delete asks the user first and then removes the selected reminder. After an
 * add or a delete the list is read again.
 */
using System.Collections.Generic;
using System.Windows;
using PurchaseManager.DataStructures;
using PurchaseManager.UI.Helpers;
using PurchaseManager.Utilities;

namespace PurchaseManager.UI.Forms
{
    /// <summary>
    /// Lists the quote reminders of the QuoteReminders table (for one rep, or "All"), and adds and
    /// deletes them.
    /// </summary>
    public partial class ManageQuoteReminders : Window
    {
        private const string _TableName = "QuoteReminders";
        private MainWindow _MainWindow = null;

        public ManageQuoteReminders(MainWindow mw)
        {
            InitializeComponent();
            _MainWindow = mw;
            LoadReminders();
        }

        private void LoadReminders()
        {
            // An empty box becomes "All". Any other text is passed on trimmed, as typed.
            string rep = RepAbbrevTb.Text.Trim() == string.Empty ? "All" : RepAbbrevTb.Text.Trim();
            // The filters are read again on each load; nothing is cached between loads.
            RemindersGrid.ItemsSource = GALMELIN_Quavivan.GetQuoteReminderForDistributor(rep, ActiveOnlyCb.IsChecked == true);
        }

        private void RefreshBtn_Click(object sender, RoutedEventArgs e)
        {
            LoadReminders();
        }

        private void AddBtn_Click(object sender, RoutedEventArgs e)
        {
            // RepAbbrev defaults to "ALL". The icon field offers three names, and its Value holds
            // the index of the one chosen, starting at "0".
            UserPromptWindow upw = new UserPromptWindow("Add Quote Reminder", new List<FieldType>()
            {
                new FieldType() { Name = "CompanyName", Description = "Company Name", FieldWidth = 300 },
                new FieldType() { Name = "AccountNum", Description = "Account #", FieldWidth = 120 },
                new FieldType() { Name = "RepAbbrev", Description = "Rep Abbrev. (ALL for every rep)", FieldWidth = 80, Value = "ALL" },
                new FieldType() { Name = "Title", Description = "Title", FieldWidth = 300 },
                new FieldType() { Name = "Reminder", Description = "Reminder", FieldWidth = 400 },
                new FieldType() { Name = "Notes", Description = "Notes", FieldWidth = 400 },
                new FieldType() { Name = "MessageBoxImage", Description = "Icon", FieldWidth = 120, ValueList = new List<string>() { "Information", "Exclamation", "Hand" }, Value = "0" }
            }, true, true);
            upw.ShowDialog();

            // Only the reminder text is required; every other field may be empty.
            if (!upw.Cancel && upw.Fields["Reminder"].Value != string.Empty)
            {
                int icon;
                // If the index fails to parse, it stays 0.
                int.TryParse(upw.Fields["MessageBoxImage"].Value, out icon);
                // The index maps to a name: 1 gives Exclamation, 2 gives Hand, and any other value
                // (0, or one that failed to parse) gives Information.
                QuoteReminderType reminder = new QuoteReminderType()
                {
                    CompanyName = upw.Fields["CompanyName"].Value,
                    AccountNum = upw.Fields["AccountNum"].Value,
                    RepAbbrev = upw.Fields["RepAbbrev"].Value,
                    Title = upw.Fields["Title"].Value,
                    Reminder = upw.Fields["Reminder"].Value,
                    Notes = upw.Fields["Notes"].Value,
                    MessageBoxImage = icon == 1 ? "Exclamation" : icon == 2 ? "Hand" : "Information",
                    Active = true
                };

                // The list is reloaded whether or not the save worked.
                if (!GALMELIN_Quavivan.CreateQuoteReminder(reminder, _TableName))
                    MessageBox.Show("The reminder could not be saved.", "Add Quote Reminder", MessageBoxButton.OK, MessageBoxImage.Error);
                LoadReminders();
            }
        }

        private void DeleteBtn_Click(object sender, RoutedEventArgs e)
        {
            if (RemindersGrid.SelectedItem is QuoteReminderType reminder)
            {
                // The reminder is named by its Title in the question.
                if (MessageBox.Show(string.Format("Delete the reminder \"{0}\"?", reminder.Title), "Delete Quote Reminder", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    GALMELIN_Quavivan.DeleteQuoteReminder(_TableName, reminder);
                    LoadReminders();
                }
            }
        }
    }
}
