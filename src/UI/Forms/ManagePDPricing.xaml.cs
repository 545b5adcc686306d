/*
 * Reads the pricing rows once into _PricingList, sorted by part number, and shows a filtered list
 * of them in PricingGrid. A filter change rebuilds that list from _PricingList and does not read
 * the store again. Grid edits change the listed objects in place and are recorded in _ChangedItems
 * until Save Changes writes each one. LoadPricing clears that record, so a refresh, an add or an
 * annual increase first drops any edits not yet saved. Export and the annual increase act only on
 * the rows the grid shows, so the filter decides which items they touch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PurchaseManager.DataStructures;
using PurchaseManager.UI.Helpers;
using PurchaseManager.Utilities;

namespace PurchaseManager.UI.Forms
{
    /// <summary>
    /// Lists the PlayDesigner pricing table, filtered by text and manufacturer, and exports it.
    /// Edited items are written with Save Changes, new items are added, and the annual price
    /// increase raises every listed price by a percentage, keeping the old price as the legacy
    /// price.
    /// </summary>
    public partial class ManagePDPricing : Window
    {
        private MainWindow _MainWindow = null;
        /// <summary>
        /// The full list as last read; every filter pass starts from this list and never from the
        /// rows the grid shows.
        /// </summary>
        private List<PlayDesignerPricingExt> _PricingList = new List<PlayDesignerPricingExt>();
        /// <summary>
        /// Edited items since the last load or save. These are the same instances the grid shows,
        /// so the edited values are already on them, and each item appears once.
        /// </summary>
        private List<PlayDesignerPricingExt> _ChangedItems = new List<PlayDesignerPricingExt>();
        /// <summary>
        /// True while LoadPricing refills ManufacturerCb, so the selection events raised by Clear,
        /// Add and the reselect do not filter a half-built box.
        /// </summary>
        private bool _Populating = false;

        public ManagePDPricing(MainWindow mw)
        {
            InitializeComponent();
            _MainWindow = mw;
            LoadPricing();
        }

        private void LoadPricing()
        {
            // New objects replace the edited ones, so a record of pending edits would point at
            // items no longer listed.
            _ChangedItems.Clear();
            // A null result leaves an empty list instead of failing on .Values.
            Dictionary<string, PlayDesignerPricingExt> pricing = GALMELIN_Quavivan.GetUpdatedPricing(PDU.Instance.PricingTableName);
            _PricingList = pricing != null ? pricing.Values.OrderBy(p => p.Part_Number).ToList() : new List<PlayDesignerPricingExt>();

            // The current choice is saved before the box is cleared so that a refresh keeps it. On
            // the first load nothing is selected, so this gives "All".
            string manufacturer = ManufacturerCb.SelectedItem as string ?? "All";
            _Populating = true;
            ManufacturerCb.Items.Clear();
            ManufacturerCb.Items.Add("All");
            // Items with an empty manufacturer get no entry of their own and show only under
            // "All".
            foreach (string name in _PricingList.Select(p => p.Manufacturer).Where(m => m != string.Empty).Distinct().OrderBy(m => m)) ManufacturerCb.Items.Add(name);
            // Falls back to "All" when the saved manufacturer no longer has any items.
            ManufacturerCb.SelectedItem = ManufacturerCb.Items.Contains(manufacturer) ? manufacturer : "All";
            _Populating = false;

            ApplyFilter();
        }

        private void ApplyFilter()
        {
            // The filter text is upper-cased, and so are the fields below, so matching ignores
            // case. For example, "sl" matches a part number "SL-100".
            string filter = FilterTb.Text.Trim().ToUpper();
            string manufacturer = ManufacturerCb.SelectedItem as string ?? "All";
            // An item must pass both tests: an exact manufacturer match (unless "All" is chosen),
            // and the filter text found in its part number, name or category. An empty filter
            // passes every item.
            List<PlayDesignerPricingExt> shown = _PricingList.Where(p => (manufacturer == "All" || p.Manufacturer == manufacturer)
                                                                      && (filter == string.Empty || p.Part_Number.ToUpper().Contains(filter) || p.Name.ToUpper().Contains(filter) || p.ItemCategory.ToUpper().Contains(filter))).ToList();
            // Each pass gives the grid a new list. Export and the annual increase read this list
            // back through ItemsSource.
            PricingGrid.ItemsSource = shown;
            // For example, "12 of 340 items": rows shown out of rows loaded.
            StatusTb.Text = string.Format("{0} of {1} items", shown.Count, _PricingList.Count);
        }

        private void FilterTb_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return) ApplyFilter();
        }

        private void FilterBtn_Click(object sender, RoutedEventArgs e)
        {
            ApplyFilter();
        }

        private void ManufacturerCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Skips events raised during the refill and before the window has loaded; LoadPricing
            // calls ApplyFilter itself.
            if (!_Populating && IsLoaded) ApplyFilter();
        }

        /// <summary>
        /// Copies the listed items to the clipboard as tab-separated lines with a header line.
        /// </summary>
        private void ExportBtn_Click(object sender, RoutedEventArgs e)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Join("\t", "Part Number", "Name", "Category", "Price", "Legacy Price", "Weight", "Discount", "Discount Type", "Manufacturer", "Lead Time", "Min. Lead Time", "Freight Override", "Surcharge", "Eng."));
            // If ItemsSource is not a list of pricing items, only the header line is copied.
            // EngFlag is written as Y or N.
            foreach (PlayDesignerPricingExt p in (PricingGrid.ItemsSource as List<PlayDesignerPricingExt>) ?? new List<PlayDesignerPricingExt>())
                sb.AppendLine(string.Join("\t", p.Part_Number, p.Name, p.ItemCategory, p.Price, p.LegacyPrice, p.Weight, p.Discount, p.DiscountType, p.Manufacturer, p.LeadTime, p.MinLeadTime, p.FreightOverride, p.Surcharge, p.EngFlag ? "Y" : "N"));
            Clipboard.SetText(sb.ToString());
        }

        private void RefreshBtn_Click(object sender, RoutedEventArgs e)
        {
            LoadPricing();
        }

        private void PricingGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            // Contains keeps each item once, however many of its cells are edited.
            if (e.Row.Item is PlayDesignerPricingExt item && !_ChangedItems.Contains(item)) _ChangedItems.Add(item);
        }

        private void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            // Commits the row still in edit so that its last value reaches the object and that row
            // is recorded before the loop reads _ChangedItems.
            PricingGrid.CommitEdit(DataGridEditingUnit.Row, true);
            foreach (PlayDesignerPricingExt item in _ChangedItems)
                GALMELIN_Quavivan.UpdatePlayDesignerPricing(item, PDU.Instance.PricingTableName);
            StatusTb.Text = string.Format("{0} items saved", _ChangedItems.Count);
            // Cleared so that a second Save does not write the same items again.
            _ChangedItems.Clear();
        }

        private void AddBtn_Click(object sender, RoutedEventArgs e)
        {
            UserPromptWindow upw = new UserPromptWindow("Add Pricing Item", new List<FieldType>()
            {
                new FieldType() { Name = "Part_Number", Description = "Part Number", FieldWidth = 200 },
                new FieldType() { Name = "Name", Description = "Name", FieldWidth = 300 },
                new FieldType() { Name = "ItemCategory", Description = "Category", FieldWidth = 200 },
                new FieldType() { Name = "Price", Description = "Price", FieldWidth = 100 },
                new FieldType() { Name = "Weight", Description = "Weight", FieldWidth = 100 },
                new FieldType() { Name = "Manufacturer", Description = "Manufacturer", FieldWidth = 200 },
                new FieldType() { Name = "LeadTime", Description = "Lead Time", FieldWidth = 100 }
            }, true, true);
            upw.ShowDialog();

            // A cancelled prompt or a blank part number adds nothing. The part number is trimmed
            // before every use.
            if (!upw.Cancel && upw.Fields["Part_Number"].Value.Trim() != string.Empty)
            {
                // The check runs against all loaded items, not only the listed ones, and is
                // case-sensitive, so "ab-1" and "AB-1" are treated as different part numbers.
                if (_PricingList.Any(p => p.Part_Number == upw.Fields["Part_Number"].Value.Trim()))
                {
                    MessageBox.Show(string.Format("The part number {0} is already priced.", upw.Fields["Part_Number"].Value.Trim()), "Add Pricing Item", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }

                // A price or weight that does not parse stays 0, because TryParse sets its out
                // value to 0 on failure.
                double price, weight;
                double.TryParse(upw.Fields["Price"].Value, out price);
                double.TryParse(upw.Fields["Weight"].Value, out weight);
                // The legacy price starts equal to the price. Fields not in the prompt keep their
                // defaults.
                PlayDesignerPricingExt item = new PlayDesignerPricingExt()
                {
                    Part_Number = upw.Fields["Part_Number"].Value.Trim(),
                    Name = upw.Fields["Name"].Value,
                    ItemCategory = upw.Fields["ItemCategory"].Value,
                    Price = price,
                    LegacyPrice = price,
                    Weight = weight,
                    Manufacturer = upw.Fields["Manufacturer"].Value,
                    LeadTime = upw.Fields["LeadTime"].Value
                };

                if (!GALMELIN_Quavivan.CreatePlayDesignerPricing(item, PDU.Instance.PricingTableName))
                    MessageBox.Show("The item could not be saved.", "Add Pricing Item", MessageBoxButton.OK, MessageBoxImage.Error);
                // The reload runs whether or not the create succeeded, so the list always shows
                // what the store now holds.
                LoadPricing();
            }
        }

        /// <summary>
        /// Each listed item's price becomes its legacy price and is raised by the percentage
        /// entered, rounded to cents.
        /// </summary>
        private void AnnualIncreaseBtn_Click(object sender, RoutedEventArgs e)
        {
            UserPromptWindow upw = new UserPromptWindow("Annual Price Increase", new List<FieldType>()
            {
                new FieldType() { Name = "Percent", Description = "Increase (%)", FieldWidth = 80 }
            }, false, true);
            upw.ShowDialog();

            double percent;
            // A cancel, a value that is not a number, or zero leaves prices as they are. A
            // negative percent is accepted and lowers prices.
            if (upw.Cancel || !double.TryParse(upw.Fields["Percent"].Value, out percent) || percent == 0) return;

            // Only the rows currently listed are raised, so set the filter first to limit the
            // increase.
            List<PlayDesignerPricingExt> items = (PricingGrid.ItemsSource as List<PlayDesignerPricingExt>) ?? new List<PlayDesignerPricingExt>();
            string msg = string.Format("Raise the price of the {0} listed items by {1}%?", items.Count, percent);
            if (MessageBox.Show(msg, "Annual Price Increase", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes) return;

            foreach (PlayDesignerPricingExt item in items)
            {
                // Set before the raise so that it holds the price from before this increase. A
                // second run overwrites it with the price from the first increase.
                item.LegacyPrice = item.Price;
                // For example, 129.99 at 3% gives 129.99 × 1.03 = 133.8897, rounded to 133.89.
                item.Price = Math.Round(item.Price * (1 + percent / 100.0), 2);
                // Each item is written at once with its own call, apart from the Save Changes
                // batch.
                GALMELIN_Quavivan.UpdateAnnualPlayDesignerPricing(item, PDU.Instance.PricingTableName);
            }
            // Reloads so the grid shows the stored values. This also clears any grid edits not yet
            // saved.
            LoadPricing();
        }
    }
}
