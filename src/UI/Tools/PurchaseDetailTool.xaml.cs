/*
 * Shows purchase line items from the PurchasesDetail table in a paged list that can be filtered by
 * part number and purchase ID. The constructor loads every purchase into _AllPurchaseDetails,
 * keyed by purchase ID. PopulatePurchaseDetails derives _PurchaseDetails from that set using the
 * two search boxes, then rebuilds one row of read-only text boxes per line item on the requested
 * page. The paging buttons change _PageNumber and call PopulatePurchaseDetails again, which also
 * refreshes _RecordCount for the page math. A per-row button fills blank component fields, writes
 * each line item's Components field back to the database, and reloads the data.
 */
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PurchaseManager.UI.Tools
{
    /// <summary>
    /// Interaction logic for PurchaseDetailTool.xaml
    /// </summary>
    public partial class PurchaseDetailTool : Window
    {
        /// <summary>
        /// Owner window, which supplies the user name for the dev check and the path used to load
        /// component data.
        /// </summary>
        private MainWindow _MainWindow;

        /// <summary>
        /// Current filtered view, mapping purchase ID to its line items, and the source
        /// PopulatePurchaseDetails pages through.
        /// </summary>
        private Dictionary<string, List<PurchasesDetailExt>> _PurchaseDetails = new Dictionary<string, List<PurchasesDetailExt>>();

        /// <summary>
        /// Full data set loaded from the database; every filter starts from this dictionary.
        /// </summary>
        private Dictionary<string, List<PurchasesDetailExt>> _AllPurchaseDetails = new Dictionary<string, List<PurchasesDetailExt>>();

        private Brush _TextColor = Brushes.Black;

        /// <summary>
        /// Number of purchases (dictionary keys, not line items) in the last filtered view; the
        /// page count in NextBtn_Click and LastEntry comes from it.
        /// </summary>
        private int _RecordCount = 0;

        /// <summary>
        /// One-based page index into the purchases of _PurchaseDetails.
        /// </summary>
        private int _PageNumber = 1;

        /// <summary>
        /// Purchases per page, not line items; LinesCb sets it.
        /// </summary>
        private int _PageSize = 20;

        /// <summary>
        /// True only for the dev user, which enables the Components update button on rows with '^'
        /// and '#' in their components string.
        /// </summary>
        private bool _Dev = false;

        public PurchaseDetailTool(MainWindow mw)
        {
            InitializeComponent();

            _MainWindow = mw;

            _Dev = ( _MainWindow.UserInformation.User_Name == PDU.Instance.DevUser );

            // A null result is treated as not ready, so the loop below retries with a delay and
            // has no limit; the window does not finish constructing until data arrives.
            _AllPurchaseDetails = GALMELIN_Operations.GetAllPurchasesDetailsFromDatabase("PurchasesDetail", false, false, false);

            while ( _AllPurchaseDetails == null )
            {
                Utilities.Utilities.ThreadDelay();

                _AllPurchaseDetails = GALMELIN_Operations.GetAllPurchasesDetailsFromDatabase("PurchasesDetail", false, false, false);
            }

            // Both fields now refer to the same dictionary until a filter builds a new one.
            _PurchaseDetails = _AllPurchaseDetails;

            PopulatePurchaseDetails(_PageNumber);
        }

        /// <summary>
        /// Matches part numbers case-insensitively through ToUpper and regroups hits by PurchaseID
        /// in input order. Purchases with no match are dropped, so a purchase with three lines of
        /// which one matches comes back with a one-item list.
        /// </summary>
        private Dictionary<string, List<PurchasesDetailExt>> GetPurchaseDetailsByPart(Dictionary<string, List<PurchasesDetailExt>> purchaseDetails, string partnumber)
        {
            Dictionary<string, List<PurchasesDetailExt>> localList = new Dictionary<string, List<PurchasesDetailExt>>();

            foreach ( List<PurchasesDetailExt> list in purchaseDetails.Values)
            {
                foreach ( PurchasesDetailExt pde in list)
                {
                    if (pde.PartNumber.ToUpper() == partnumber.ToUpper())
                    {
                        if (!localList.ContainsKey(pde.PurchaseID))
                            localList.Add(pde.PurchaseID, new List<PurchasesDetailExt>() { pde } );
                        else
                            localList[pde.PurchaseID].Add(pde);
                    }
                }
            }

            return localList;
        }

        private void PopulatePurchaseDetails(int pageNumber)
        {
            // Trimmed box text; an empty box means no filter on that field.
            string pn = PartNumberTb.Text.Trim();
            string pid = PurchaseIDTb.Text.Trim();

            if (pn != string.Empty || pid != string.Empty)
            {
                if (pn != string.Empty && pid == string.Empty)
                {
                    _PurchaseDetails = GetPurchaseDetailsByPart(_AllPurchaseDetails, pn);
                }
                else if (pn == string.Empty && pid != string.Empty)
                {
                    // If the purchase ID is not found, _PurchaseDetails keeps whatever view it
                    // held before.
                    if (_AllPurchaseDetails.ContainsKey(pid))
                    {
                        _PurchaseDetails = new Dictionary<string, List<PurchasesDetailExt>>()
                        {
                            { pid, _AllPurchaseDetails[pid] }
                        };
                    }
                }
                else if (pn != string.Empty && pid != string.Empty)
                {
                    if (_AllPurchaseDetails.ContainsKey(pid))
                    {
                        _PurchaseDetails = new Dictionary<string, List<PurchasesDetailExt>>()
                        {
                            { pid, _AllPurchaseDetails[pid] }
                        };

                        // With both filters, the view is first narrowed to the one purchase, then
                        // to its lines with that part number.
                        _PurchaseDetails = GetPurchaseDetailsByPart(_PurchaseDetails, pn);
                    }
                }
            }
            else
                _PurchaseDetails = _AllPurchaseDetails;

            PurchaseDetailsStack.Children.Clear();

            // Counts purchases, so paging never splits one purchase's line items across pages.
            _RecordCount = _PurchaseDetails.Count();

            // For example, page 3 with a page size of 20 skips 40 purchases and takes the next 20,
            // showing all of their line items.
            IEnumerable<KeyValuePair<string, List<PurchasesDetailExt>>> results =
                _PurchaseDetails.Skip((pageNumber - 1) * _PageSize).Take(_PageSize);

            // Counts line items on this page; it numbers rows from 1 on every page and becomes the
            // displayed count.
            double linesFound = 0;
            foreach (KeyValuePair<string, List<PurchasesDetailExt>> kvp in results)
            {
                foreach (PurchasesDetailExt pde in kvp.Value)
                {
                    // The Tag keeps the line item so LineItemStack_MouseDown can read its part
                    // number.
                    StackPanel lineItemStack = new StackPanel()
                    {
                        Orientation = Orientation.Horizontal,
                        Background = Brushes.White,
                        Margin = new Thickness(0, 0, 0, 3),
                        VerticalAlignment = VerticalAlignment.Top,
                        Tag = pde
                    };

                    Brush tc = _TextColor;
                    // Each cell copies its width, margin and alignment from the matching header
                    // button, which keeps the row columns lined up with the headers.
                    CreateTextBoxInStackPanel((linesFound + 1).ToString(), "Number", NumberBtn, lineItemStack, tc);
                    CreateTextBoxInStackPanel(pde.ID, "ID", IDBtn, lineItemStack, tc);
                    CreateTextBoxInStackPanel(pde.PurchaseID, "PurchaseID", PurchaseIDBtn, lineItemStack, tc);
                    CreateTextBoxInStackPanel(pde.PartNumber, "PartNumber", PartNumberBtn, lineItemStack, tc);
                    CreateTextBoxInStackPanel(pde.Description, "Description", DescriptionBtn, lineItemStack, tc);
                    CreateTextBoxInStackPanel(pde.Qty.ToString(), "Qty", QtyBtn, lineItemStack, tc);
                    CreateTextBoxInStackPanel(pde.MSRP.ToString(), "MSRP", MSRPBtn, lineItemStack, tc);

                    // Since && binds tighter than ||, _Dev only gates the '^' and '#' test; the
                    // button also shows for anyone when the components string holds an empty
                    // Description or PartNumber value.
                    if (_Dev && pde.ComponentsString.Contains("^") && pde.ComponentsString.Contains("#") ||
                        pde.ComponentsString.Contains(string.Format(@"Description"":""""")) || pde.ComponentsString.Contains(string.Format(@"PartNumber"":""""")))
                    {
                        // The Tag carries the purchase ID and all of its line items, so one click
                        // updates the whole purchase, not just this row.
                        Button updateBtn = new Button()
                        {
                            Content = "\xE1CE",
                            FontFamily = new FontFamily("Segoe MDL2 Assets"),
                            FontWeight = FontWeights.Bold,
                            Background = Brushes.Transparent,
                            Foreground = Brushes.Blue,
                            BorderThickness = new Thickness(0),
                            Margin = new Thickness(10, 0, 0, 0),
                            HorizontalContentAlignment = HorizontalAlignment.Center,
                            VerticalContentAlignment = VerticalAlignment.Center,
                            VerticalAlignment = VerticalAlignment.Center,
                            Width = 20,
                            Height = 22,
                            Tag = new List<object>() { kvp.Key, kvp.Value }
                        };
                        updateBtn.Click += UpdateBtn_Click;
                        lineItemStack.Children.Add(updateBtn);
                    }

                    lineItemStack.MouseEnter += LineItemStack_MouseEnter;
                    lineItemStack.MouseLeave += LineItemStack_MouseLeave;
                    lineItemStack.MouseDown += LineItemStack_MouseDown;
                    PurchaseDetailsStack.Children.Add(lineItemStack);

                    linesFound++;
                }
            }
            // Shows the line items on this page, not the total for the filter.
            PDT_CountTb.Text = linesFound.ToString();
        }

        private void UpdateBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button && (sender as Button).Tag is List<object>)
            {
                // Component data is read from disk only the first time it is needed.
                if (ComponentDataDictionary.Instance.Count == 0)
                {
                    ComponentDataDictionary.Instance.ReadComponentDataXML(_MainWindow.ComponentDataPath);
                }

                List<object> tagList = ( sender as Button ).Tag as List<object>;

                if (tagList.Count == 2 && tagList[0] is string && tagList[1] is List<PurchasesDetailExt>)
                {
                    List<PurchasesDetailExt> pdeList = tagList[1] as List<PurchasesDetailExt>;

                    if (pdeList != null)
                    {
                        MessageBoxResult result = MessageBox.Show($@"Update Components field to Json?", "Json Conversion",
                            MessageBoxButton.YesNo, MessageBoxImage.Question);

                        if (result == MessageBoxResult.Yes)
                        {
                            foreach (PurchasesDetailExt pde in pdeList)
                            {
                                // Blank part numbers or descriptions are filled from
                                // ComponentDataDictionary by Filename; entries whose filename is
                                // not there stay blank.
                                foreach (BasicCompData bcd in pde.ComponentsDictionary.Values)
                                {
                                    if (bcd.PartNumber == string.Empty || bcd.Description == string.Empty)
                                    {
                                        if (ComponentDataDictionary.Instance.Count == 0)
                                        {
                                            ComponentDataDictionary.Instance.ReadComponentDataXML(_MainWindow.ComponentDataPath);
                                        }

                                        if (ComponentDataDictionary.Instance.Count > 0 && ComponentDataDictionary.Instance.ContainsKey(bcd.Filename))
                                        {
                                            ComponentData cd = ComponentDataDictionary.Instance[bcd.Filename];
                                            bcd.PartNumber = cd.Partnumber;
                                            bcd.Description = cd.Name;
                                        }
                                    }
                                }

                                // Writes ComponentsListString for each line item by its ID, once
                                // per item, even when nothing in it changed.
                                GALMELIN_Operations.UpdateTableField("PurchasesDetail", "Components", pde.ComponentsListString, "ID", pde.ID);
                            }

                            // The reload goes into _PurchaseDetails with the same unbounded
                            // null-retry loop; PopulatePurchaseDetails then rebuilds the view from
                            // the filters and draws page 1 without changing _PageNumber.
                            _PurchaseDetails = GALMELIN_Operations.GetAllPurchasesDetailsFromDatabase("PurchasesDetail", false, false, false);

                            while (_PurchaseDetails == null)
                            {
                                Utilities.Utilities.ThreadDelay();

                                _PurchaseDetails = GALMELIN_Operations.GetAllPurchasesDetailsFromDatabase("PurchasesDetail", false, false, false);
                            }

                            PopulatePurchaseDetails(1);
                        }

                    }
                }
            }
        }

        private void LineItemStack_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is StackPanel && (sender as StackPanel).Tag is PurchasesDetailExt)
            {
                PurchasesDetailExt pde = (sender as StackPanel).Tag as PurchasesDetailExt;
                // Clicking a row only fills the part number box; the list changes on the next
                // search.
                PartNumberTb.Text = pde.PartNumber;
                PartNumberTb.Focus();
            }
        }

        private void LineItemStack_MouseLeave(object sender, MouseEventArgs e)
        {
            if (sender is StackPanel)
            {
                StackPanel localStack = sender as StackPanel;
                localStack.Background = Brushes.White;
            }
        }

        private void LineItemStack_MouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is StackPanel)
            {
                StackPanel localStack = sender as StackPanel;
                // Hover highlight; MouseLeave sets the row back to white, its creation colour.
                localStack.Background = GraphicsHelper.Converter.GetBrushFromHexString("#FF9FE6FF");
            }
        }

        /// <summary>
        /// The text box is not hit-test visible, so clicks and hover pass through to the row
        /// StackPanel and reach its mouse handlers.
        /// </summary>
        private void CreateTextBoxInStackPanel(string text, string tagText, Button button, StackPanel destinationStack, Brush textColor)
        {
            TextBox newTb = new TextBox()
            {
                Text = text,
                Width = button.Width,
                FontWeight = FontWeights.Normal,
                IsReadOnly = true,
                Margin = button.Margin,
                BorderThickness = new Thickness(0),
                HorizontalContentAlignment = button.HorizontalContentAlignment,
                VerticalContentAlignment = VerticalAlignment.Center,
                Background = Brushes.Transparent,
                Foreground = textColor,
                IsHitTestVisible = false,
                Tag = tagText
            };
            destinationStack.Children.Add(newTb);
        }

        private void PDT_SearchBtn_Click(object sender, RoutedEventArgs e)
        {
            // Searches keep the current _PageNumber instead of returning to page 1.
            PopulatePurchaseDetails(_PageNumber);
        }

        private void ResetBtn_Click(object sender, RoutedEventArgs e)
        {
            PartNumberTb.Text = string.Empty;
            DescriptionTb.Text = string.Empty;
            PurchaseIDTb.Text = string.Empty;
            _PageNumber = 1;
            // Reset clears every search box and shows page 1 of the unfiltered data.
            PopulatePurchaseDetails(_PageNumber);
        }

        private void RefreshBtn_Click(object sender, RoutedEventArgs e)
        {
            // Redraws from the cached data without going back to the database.
            PopulatePurchaseDetails(_PageNumber);
        }

        private void SubmitBtn_Click(object sender, RoutedEventArgs e)
        {

        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {

        }

        private void FirstBtn_Click(object sender, RoutedEventArgs e)
        {
            if (_PageNumber != 1)
            {
                _PageNumber = 1;
                PopulatePurchaseDetails(_PageNumber);
            }
        }

        private void PrevBtn_Click(object sender, RoutedEventArgs e)
        {
            if ((_PageNumber - 1) >= 1)
            {
                _PageNumber--;
                PopulatePurchaseDetails(_PageNumber);
            }
        }

        private void NextBtn_Click(object sender, RoutedEventArgs e)
        {
            // The integer division happens before the conversion, so 45 records at 20 per page
            // gives 2; from page 2 the else branch calls LastEntry, which computes 3 pages and
            // moves there.
            double totalPages = Math.Ceiling(Convert.ToDouble(_RecordCount / _PageSize));

            if ((_PageNumber + 1) <= Convert.ToInt32(totalPages))
            {
                _PageNumber++;
                PopulatePurchaseDetails(_PageNumber);
            }
            else
                LastEntry();
        }

        /// <summary>
        /// Uses floating-point division, so 45 records at 20 per page gives 2.25, which rounds up
        /// to page 3. The list is redrawn only when the page actually changes.
        /// </summary>
        private void LastEntry()
        {
            double recordCount = Convert.ToDouble(_RecordCount);
            double pageSize = Convert.ToDouble(_PageSize);
            double division = recordCount / pageSize;
            double totalPages = Math.Ceiling(division);

            if (totalPages < division)
                totalPages++;

            if (_PageNumber != Convert.ToInt32(totalPages))
            {
                _PageNumber = Convert.ToInt32(totalPages);
                PopulatePurchaseDetails(_PageNumber);
            }
        }

        private void LastBtn_Click(object sender, RoutedEventArgs e)
        {
            LastEntry();
        }

        private void LinesCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Reads the selected item's text as the new page size; the new size applies at the
            // next populate, since nothing is redrawn here.
            string selectedtext = ( LinesCb.Items[LinesCb.SelectedIndex] as ComboBoxItem).Content.ToString();
            int i;
            int.TryParse(selectedtext, out i);

            if (i != 0)
                _PageSize = i;
            else
            {
                _PageSize = 20;

                // The handler is detached while the index is reset so that setting SelectedIndex
                // does not re-enter this method.
                LinesCb.SelectionChanged -= LinesCb_SelectionChanged;
                LinesCb.SelectedIndex = 0;
                LinesCb.SelectionChanged += LinesCb_SelectionChanged;
            }
        }

        private void RefreshDataBtn_Click(object sender, RoutedEventArgs e)
        {
            // Reloads everything from the database with the same unbounded retry loop, then
            // redraws the current page with the current filters.
            _AllPurchaseDetails = GALMELIN_Operations.GetAllPurchasesDetailsFromDatabase("PurchasesDetail", false, false, false);

            while (_AllPurchaseDetails == null)
            {
                Utilities.Utilities.ThreadDelay();

                _AllPurchaseDetails = GALMELIN_Operations.GetAllPurchasesDetailsFromDatabase("PurchasesDetail", false, false, false);
            }

            _PurchaseDetails = _AllPurchaseDetails;

            PopulatePurchaseDetails(_PageNumber);
        }

        private void ClearPartNumberTbBtn_Click(object sender, RoutedEventArgs e)
        {
            // Only clears the box; the list keeps its current filter until the next search.
            PartNumberTb.Text = string.Empty;
        }

        private void ClearPurchaseIDTbBtn_Click(object sender, RoutedEventArgs e)
        {
            PurchaseIDTb.Text = string.Empty;
        }
    }
}
