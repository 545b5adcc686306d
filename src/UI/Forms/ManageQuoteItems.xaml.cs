/*
 * Reads the quote items table into one flat list, filters it in memory by text, and shows the
 * result in the grid. Rows edited in the grid are collected in _ChangedItems, and Save writes each
 * field of those rows back by ID. New items are added through a prompt, after a check that their
 * part number is not already in the table. Every reload clears the collected edits, so edits that
 * were not saved are lost on Refresh or when the inactive toggle changes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PurchaseManager.DataStructures;
using PurchaseManager.UI.Helpers;
using PurchaseManager.Utilities;

namespace PurchaseManager.UI.Forms
{
    /// <summary>
    /// Lists the quote items table; edited rows are written with Save Changes and new quote items
    /// are added.
    /// </summary>
    public partial class ManageQuoteItems : Window
    {
        private MainWindow _MainWindow = null;
        /// <summary>
        /// Every item loaded, across all groups of the read. ApplyFilter only narrows this list and
        /// never reads the database.
        /// </summary>
        private List<ComponentData> _QuoteItems = new List<ComponentData>();
        /// <summary>
        /// Rows edited since the last load or save. The Contains check keeps each row in it only
        /// once, however many of its cells are edited.
        /// </summary>
        private List<ComponentData> _ChangedItems = new List<ComponentData>();

        public ManageQuoteItems(MainWindow mw)
        {
            InitializeComponent();
            _MainWindow = mw;
            LoadQuoteItems();
        }

        private void LoadQuoteItems()
        {
            // The grid is about to get a fresh list, so any edits that were collected and not yet
            // saved are dropped here.
            _ChangedItems.Clear();
            Dictionary<string, List<ComponentData>> items = GALMELIN_Quavivan.GetQuoteItemsFromDatabase(_MainWindow, PDU.Instance.QuoteItemsTableName, "All", ShowInactiveCb.IsChecked == true, false);
            // The read returns lists grouped under string keys. SelectMany joins them into one
            // list. A null result gives an empty list, so the filter and count still work.
            _QuoteItems = items != null ? items.Values.SelectMany(l => l).ToList() : new List<ComponentData>();
            ApplyFilter();
        }

        private void ApplyFilter()
        {
            string filter = FilterTb.Text.Trim().ToUpper();
            // Both sides are upper-cased, so the match ignores case. For example, the filter "val"
            // becomes "VAL" and matches the name "Ball Valve". It matches on part number, name,
            // category or manufacturer. An empty filter shows the whole loaded list.
            List<ComponentData> shown = filter == string.Empty ? _QuoteItems :
                _QuoteItems.Where(q => q.Partnumber.ToUpper().Contains(filter) || q.Name.ToUpper().Contains(filter) || q.Category.ToUpper().Contains(filter) || q.Manufacturer.ToUpper().Contains(filter)).ToList();
            QuoteItemsGrid.ItemsSource = shown;
            // For example, "12 of 340 quote items": the rows shown against all the rows loaded.
            StatusTb.Text = string.Format("{0} of {1} quote items", shown.Count, _QuoteItems.Count);
        }

        private void FilterTb_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return) ApplyFilter();
        }

        private void FilterBtn_Click(object sender, RoutedEventArgs e)
        {
            ApplyFilter();
        }

        /// <summary>
        /// The inactive flag is passed to the database read, so changing it needs a reload rather
        /// than a new filter.
        /// </summary>
        private void ShowInactiveCb_Click(object sender, RoutedEventArgs e)
        {
            LoadQuoteItems();
        }

        private void RefreshBtn_Click(object sender, RoutedEventArgs e)
        {
            LoadQuoteItems();
        }

        private void QuoteItemsGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            // The row object itself is recorded. Save reads its values later, after the edit has
            // been committed into it.
            if (e.Row.Item is ComponentData item && !_ChangedItems.Contains(item)) _ChangedItems.Add(item);
        }

        private void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            // This commits a cell that is still being edited, so its value reaches the item and,
            // through CellEditEnding, _ChangedItems before the loop reads them.
            QuoteItemsGrid.CommitEdit(DataGridEditingUnit.Row, true);
            string table = PDU.Instance.QuoteItemsTableName;
            // Each column is written with its own call keyed by ID. Partnumber is not among them,
            // so an edited part number is not written back.
            foreach (ComponentData item in _ChangedItems)
            {
                GALMELIN_Quavivan.UpdateTableField(table, "Category", item.Category, "ID", item.ID);
                GALMELIN_Quavivan.UpdateTableField(table, "Name", item.Name, "ID", item.ID);
                GALMELIN_Quavivan.UpdateTableField(table, "Manufacturer", item.Manufacturer, "ID", item.ID);
                GALMELIN_Quavivan.UpdateTableField(table, "LeadTime", item.LeadTime, "ID", item.ID);
                GALMELIN_Quavivan.UpdateTableField(table, "Price", item.Price.ToString(), "ID", item.ID);
                GALMELIN_Quavivan.UpdateTableField(table, "Discount", item.Discount.ToString(), "ID", item.ID);
                GALMELIN_Quavivan.UpdateTableField(table, "Freight", item.Freight.ToString(), "ID", item.ID);
                GALMELIN_Quavivan.UpdateTableField(table, "Surcharge", item.Surcharge.ToString(), "ID", item.ID);
                GALMELIN_Quavivan.UpdateTableField(table, "Filter", item.Filter, "ID", item.ID);
                GALMELIN_Quavivan.UpdateTableField(table, "Active", item.Active, "ID", item.ID);
            }
            // The count is the number of rows written, not the number of fields.
            StatusTb.Text = string.Format("{0} quote items saved", _ChangedItems.Count);
            _ChangedItems.Clear();
        }

        private void AddBtn_Click(object sender, RoutedEventArgs e)
        {
            // Discount, Freight and Surcharge start at "0", so an item can be added with only a
            // price.
            UserPromptWindow upw = new UserPromptWindow("Add Quote Item", new List<FieldType>()
            {
                new FieldType() { Name = "Category", Description = "Category", FieldWidth = 200 },
                new FieldType() { Name = "Partnumber", Description = "Part Number", FieldWidth = 200 },
                new FieldType() { Name = "Name", Description = "Name", FieldWidth = 300 },
                new FieldType() { Name = "Manufacturer", Description = "Manufacturer", FieldWidth = 200 },
                new FieldType() { Name = "LeadTime", Description = "Lead Time", FieldWidth = 100 },
                new FieldType() { Name = "Price", Description = "Price", FieldWidth = 100 },
                new FieldType() { Name = "Discount", Description = "Discount", FieldWidth = 100, Value = "0" },
                new FieldType() { Name = "Freight", Description = "Freight", FieldWidth = 100, Value = "0" },
                new FieldType() { Name = "Surcharge", Description = "Surcharge", FieldWidth = 100, Value = "0" },
                new FieldType() { Name = "Filter", Description = "Filter", FieldWidth = 150 }
            }, true, true);
            upw.ShowDialog();

            // The part number is trimmed. An empty one, or a cancelled prompt, adds nothing.
            string partnumber = upw.Fields["Partnumber"].Value.Trim();
            if (!upw.Cancel && partnumber != string.Empty)
            {
                // If the part number already exists, the user is told and the method returns
                // without reloading the list.
                if (GALMELIN_Quavivan.GetQuoteItemBypartNumber(PDU.Instance.QuoteItemsTableName, partnumber) != null)
                {
                    MessageBox.Show(string.Format("The quote item {0} already exists.", partnumber), "Add Quote Item", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }

                double price, discount, freight, surcharge;
                // If a value fails to parse, it is left at 0. For example, a price of "abc" is
                // stored as 0.
                double.TryParse(upw.Fields["Price"].Value, out price);
                double.TryParse(upw.Fields["Discount"].Value, out discount);
                double.TryParse(upw.Fields["Freight"].Value, out freight);
                double.TryParse(upw.Fields["Surcharge"].Value, out surcharge);
                ComponentData item = new ComponentData()
                {
                    Category = upw.Fields["Category"].Value,
                    Partnumber = partnumber,
                    Name = upw.Fields["Name"].Value,
                    Manufacturer = upw.Fields["Manufacturer"].Value,
                    LeadTime = upw.Fields["LeadTime"].Value,
                    Price = price,
                    Discount = discount,
                    Freight = freight,
                    Surcharge = surcharge,
                    Filter = upw.Fields["Filter"].Value
                };

                // The failure message is shown, but the list is reloaded either way, so the grid
                // shows what the table holds.
                if (!GALMELIN_Quavivan.CreateQuoteItem(item, PDU.Instance.QuoteItemsTableName))
                    MessageBox.Show("The quote item could not be saved.", "Add Quote Item", MessageBoxButton.OK, MessageBoxImage.Error);
                LoadQuoteItems();
            }
        }
    }
}
