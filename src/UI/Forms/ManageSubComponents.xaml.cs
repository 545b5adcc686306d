/*
 * Reads the subcomponents table into a list sorted by part number and filters it in memory by
 * text. Rows edited in the grid are collected, and Save writes each collected row as a whole
 * entry. Add creates an active entry from a prompt. Users whose ManageSubComponents permission is
 * not Enabled get a read-only grid, with Save and Add dimmed and not clickable. Each reload clears
 * the collected edits.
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
    /// Lists the PlayDesigner subcomponents table; edited rows are written with Save Changes and
    /// new subcomponents are added (with a ManageSubComponents permission of 1; otherwise view-only).
    /// </summary>
    public partial class ManageSubComponents : Window
    {
        private MainWindow _MainWindow = null;
        /// <summary>
        /// Every subcomponent loaded, sorted by PartNumber. ApplyFilter narrows this list without
        /// reading the table again.
        /// </summary>
        private List<PlayDesignerSubComponents> _SubComponents = new List<PlayDesignerSubComponents>();
        /// <summary>
        /// Rows edited since the last load or save. Each row is kept once.
        /// </summary>
        private List<PlayDesignerSubComponents> _ChangedItems = new List<PlayDesignerSubComponents>();

        public ManageSubComponents(MainWindow mw)
        {
            InitializeComponent();
            _MainWindow = mw;
            // Only a ManageSubComponents permission of exactly 1 grants editing. Any other value
            // opens view-only.
            if (mw.UserPermissions.ManageSubComponents != (int)PermissionLevel.Enabled)
            {
                Title = "View SubComponents";
                SubComponentsGrid.IsReadOnly = true;
                // The buttons keep their place but stop taking mouse clicks. They are dimmed to
                // 30% opacity to show this.
                SaveBtn.IsHitTestVisible = false;
                SaveBtn.Opacity = 0.3;
                AddBtn.IsHitTestVisible = false;
                AddBtn.Opacity = 0.3;
            }
            LoadSubComponents();
        }

        private void LoadSubComponents()
        {
            // The grid is getting a fresh list, so edits not yet saved are dropped.
            _ChangedItems.Clear();
            Dictionary<string, PlayDesignerSubComponents> subcomponents = GALMELIN_Quavivan.GetPlayDesignerSubComponents(PDU.Instance.SubcomponentsTable);
            // A null read gives an empty list, so the filter and count still work.
            _SubComponents = subcomponents != null ? subcomponents.Values.OrderBy(s => s.PartNumber).ToList() : new List<PlayDesignerSubComponents>();
            ApplyFilter();
        }

        private void ApplyFilter()
        {
            string filter = FilterTb.Text.Trim().ToUpper();
            // The match ignores case and looks in the part number, the PD and AX part numbers and
            // the description. For example, "ab" matches "XAB-12".
            List<PlayDesignerSubComponents> shown = filter == string.Empty ? _SubComponents :
                _SubComponents.Where(s => s.PartNumber.ToUpper().Contains(filter) || s.PD_PartNumber.ToUpper().Contains(filter) || s.AX_PartNumber.ToUpper().Contains(filter) || s.Description.ToUpper().Contains(filter)).ToList();
            SubComponentsGrid.ItemsSource = shown;
            // For example, "5 of 80 subcomponents".
            StatusTb.Text = string.Format("{0} of {1} subcomponents", shown.Count, _SubComponents.Count);
        }

        private void FilterTb_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return) ApplyFilter();
        }

        private void FilterBtn_Click(object sender, RoutedEventArgs e)
        {
            ApplyFilter();
        }

        private void RefreshBtn_Click(object sender, RoutedEventArgs e)
        {
            LoadSubComponents();
        }

        private void SubComponentsGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            // The row object is recorded, and Save reads its committed values later.
            if (e.Row.Item is PlayDesignerSubComponents item && !_ChangedItems.Contains(item)) _ChangedItems.Add(item);
        }

        private void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            // Commits a cell still in edit mode, so its value reaches the row and the change list
            // before they are written.
            SubComponentsGrid.CommitEdit(DataGridEditingUnit.Row, true);
            foreach (PlayDesignerSubComponents item in _ChangedItems)
                GALMELIN_Quavivan.UpdateSubcomponentEntry(item, PDU.Instance.SubcomponentsTable);
            StatusTb.Text = string.Format("{0} subcomponents saved", _ChangedItems.Count);
            _ChangedItems.Clear();
        }

        private void AddBtn_Click(object sender, RoutedEventArgs e)
        {
            UserPromptWindow upw = new UserPromptWindow("Add SubComponent", new List<FieldType>()
            {
                new FieldType() { Name = "PartNumber", Description = "Part Number", FieldWidth = 200 },
                new FieldType() { Name = "PD_PartNumber", Description = "PD Part Number", FieldWidth = 200 },
                new FieldType() { Name = "AX_PartNumber", Description = "AX Part Number", FieldWidth = 200 },
                new FieldType() { Name = "Description", Description = "Description", FieldWidth = 300 },
                new FieldType() { Name = "SystemType", Description = "System Type", FieldWidth = 100 },
                new FieldType() { Name = "Category", Description = "Category", FieldWidth = 200 },
                new FieldType() { Name = "PrefixList", Description = "Prefix List", FieldWidth = 300 }
            }, true, true);
            upw.ShowDialog();

            // The part number is trimmed and required. A cancelled prompt or a blank part number
            // adds nothing.
            if (!upw.Cancel && upw.Fields["PartNumber"].Value.Trim() != string.Empty)
            {
                // The three part numbers are trimmed. The other fields are stored as typed. The
                // new entry starts with Active set to 1.
                PlayDesignerSubComponents item = new PlayDesignerSubComponents()
                {
                    PartNumber = upw.Fields["PartNumber"].Value.Trim(),
                    PD_PartNumber = upw.Fields["PD_PartNumber"].Value.Trim(),
                    AX_PartNumber = upw.Fields["AX_PartNumber"].Value.Trim(),
                    Description = upw.Fields["Description"].Value,
                    SystemType = upw.Fields["SystemType"].Value,
                    Category = upw.Fields["Category"].Value,
                    PrefixList = upw.Fields["PrefixList"].Value,
                    Active = 1
                };

                // A failed save is reported, but the list is reloaded either way.
                if (!GALMELIN_Quavivan.CreateSubcomponentEntry(item, PDU.Instance.SubcomponentsTable))
                    MessageBox.Show("The subcomponent could not be saved.", "Add SubComponent", MessageBoxButton.OK, MessageBoxImage.Error);
                LoadSubComponents();
            }
        }
    }
}
