/*
 * Shows the notes of the QuoteNotes table sorted by SortOrder, either all of them or only the
 * active ones. Grid edits are collected per note, and Save writes each collected note's text, sort
 * order and active flag by ID, then reloads. Delete asks the user first and then removes the
 * selected note.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;

namespace PurchaseManager.UI.Forms
{
    /// <summary>
    /// Lists the notes of the QuoteNotes table; their text, sort order and active flag are edited
    /// in the list and written with Save, and a note can be deleted.
    /// </summary>
    public partial class ManageQuoteNotes : Window
    {
        private const string _TableName = "QuoteNotes";
        private MainWindow _MainWindow = null;
        /// <summary>
        /// Notes edited since the last load. Each note is kept once.
        /// </summary>
        private List<QuoteNote> _ChangedNotes = new List<QuoteNote>();

        public ManageQuoteNotes(MainWindow mw)
        {
            InitializeComponent();
            _MainWindow = mw;
            LoadNotes();
        }

        private void LoadNotes()
        {
            // Reloading replaces the grid's rows, so edits not yet saved are dropped.
            _ChangedNotes.Clear();
            // GetQuoteNotes reads only the active notes when its flag is true.
            NotesGrid.ItemsSource = GALMELIN_Quavivan.GetQuoteNotes(_TableName, ActiveOnlyCb.IsChecked == true).Values.OrderBy(n => n.SortOrder).ToList();
        }

        private void ActiveOnlyCb_Click(object sender, RoutedEventArgs e)
        {
            LoadNotes();
        }

        private void RefreshBtn_Click(object sender, RoutedEventArgs e)
        {
            LoadNotes();
        }

        private void NotesGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            if (e.Row.Item is QuoteNote note && !_ChangedNotes.Contains(note)) _ChangedNotes.Add(note);
        }

        private void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            // Commits a cell still in edit mode, so its value is recorded before the loop runs.
            NotesGrid.CommitEdit(DataGridEditingUnit.Row, true);
            foreach (QuoteNote note in _ChangedNotes)
            {
                string id = note.ID.ToString();
                GALMELIN_Quavivan.UpdateTableField(_TableName, "Note", note.Note, "ID", id);
                GALMELIN_Quavivan.UpdateTableField(_TableName, "SortOrder", note.SortOrder.ToString(), "ID", id);
                // The flag is stored as "1" or "0".
                GALMELIN_Quavivan.UpdateTableField(_TableName, "Active", note.Active ? "1" : "0", "ID", id);
            }
            // Reloading clears the change list and shows the notes in their new sort order.
            LoadNotes();
        }

        private void DeleteBtn_Click(object sender, RoutedEventArgs e)
        {
            if (NotesGrid.SelectedItem is QuoteNote note)
            {
                if (MessageBox.Show(string.Format("Delete the quote note {0}?", note.ID), "Delete Quote Note", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    GALMELIN_Quavivan.DeleteQuoteNote(_TableName, note);
                    LoadNotes();
                }
            }
        }
    }
}
