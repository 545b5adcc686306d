/*
 * Edits the part list of one purchase in a WPF window and writes the result back to the database.
 * The constructor loads the purchase's parts. PopulateGlobalDictionaries turns each part into a
 * PartsTableExt and draws a row for it through CreatePartsLineItem, plus one row per subpart
 * through CreateSubPartsLineItem. Three dictionaries shared by every handler tie rows to data:
 * part models keyed by ItemID, each part row's controls, and each part's subpart rows; the plus,
 * minus, delete and add handlers keep them in step. SaveBtn_Click reads colors and quantities back
 * from those controls, recomputes totals and surcharge, replaces the stored rows, and closes the
 * window on success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using PlayDesignerData.COLOR;
using PurchaseManager.DataStructures;
using PurchaseManager.UI.Helpers;
using PurchaseManager.Utilities;

namespace PurchaseManager.UI.Forms
{
    /// <summary>
    /// Interaction logic for UpdatePartsWindow.xaml
    /// </summary>
    public partial class UpdatePartsWindow : Window
    {
        #region Accessors

        public string ErrorMessage
        {
            get;
            set;
        }

        /// <summary>
        /// Becomes true once the user answers Yes in the save confirmation dialog, and is set to
        /// false when a save is refused for missing colors or an empty part list, so it can be read
        /// after the window has closed.
        /// </summary>
        public  Boolean Save
        {
            get
            {
                return _Save;
            }
            set
            {
                _Save = value;
            }
        }

        /// <summary>
        /// Starts as the freight text passed to the constructor and is overwritten with FreightTb's
        /// text at the start of every save attempt, including attempts that are later refused.
        /// </summary>
        public string FreightFinal
        {
            get
            {
                return _FreightFinal;
            }
            set
            {
                _FreightFinal = value;
            }
        }

        #endregion
        #region Private Members


        /// <summary>
        /// Supplies permissions, the distributor companies, the color data path, pricing and the
        /// parts dictionary; AddPartBtn_Click also replaces its PartsDictionary with a freshly
        /// loaded one.
        /// </summary>
        private MainWindow _MainWindow;

        /// <summary>
        /// The purchase being edited. The constructor reloads its Parts list from the
        /// PurchasesParts table, and a successful save replaces that list with the rebuilt
        /// _UpdatedPurchasesParts.
        /// </summary>
        private PurchasesExt _Purchase;
        /// <summary>
        /// Found by the purchase's company name. CreatePartsLineItem multiplies every retail price
        /// by its PriceAdjustment, so it must be set before any row is drawn.
        /// </summary>
        private DistributorCompanyExt _Distributor;

        //Get the updated purchases parts
        private List<PurchasesPartsExt> _UpdatedPurchasesParts = new List<PurchasesPartsExt>();
        /// <summary>
        /// Editable part models keyed by the ItemID string. Part-request rows (PartNumber "---")
        /// are never added, so they take no part in saving. SaveBtn_Click only proceeds when this
        /// holds at least one entry and as many entries as _StackDictionary.
        /// </summary>
        private Dictionary<string, PartsTableExt> _UpdatedPartsTable = new Dictionary<string, PartsTableExt>();
        /// <summary>
        /// Maps an ItemID string to the controls of that part's row, always in this order: 0 row
        /// panel, 1 part number box, 2 color drop-down, 3 color text box, 4 retail price, 5
        /// discounted price, 6 discount, 7 line total, 8 quantity box. The plus, minus and save
        /// handlers read the controls by these indexes, so the order in CreatePartsLineItem must
        /// not change.
        /// </summary>
        private Dictionary<string, List<object>> _StackDictionary = new Dictionary<string, List<object>>();
        /// <summary>
        /// Maps a parent part's ItemID string to the panels of its subpart rows, so that deleting a
        /// part can remove those rows and saving can read their color choices.
        /// </summary>
        private Dictionary<string, List<StackPanel>> _SubItemStackDictionary = new Dictionary<string, List<StackPanel>>();

        /// <summary>
        /// Caps the drop-down height of every color ComboBox built for part and subpart rows.
        /// </summary>
        static int _MaxDropDownHeight = 200;

        /// <summary>
        /// Gathers one line per part loaded at startup; it becomes the "Part request(s)" section of
        /// the save confirmation.
        /// </summary>
        private string _RequestedPartsText = string.Empty;


        /// <summary>
        /// True when any loaded part has PartNumber "---". It hides the request panel when false
        /// and decides whether the original list is backed up to PartRequests before saving.
        /// </summary>
        private Boolean _HasPartRequests = false;
        private bool _Save = false;
        private string _FreightFinal = string.Empty;

        #endregion
        #region Constructors

        /// <summary>
        /// Loads the purchase's parts and builds the rows, but only for users whose
        /// ProcessPurchaseRequests permission equals Enabled. Without that permission the
        /// constructor calls Close and loads nothing.
        /// </summary>
        public UpdatePartsWindow(MainWindow mw, PurchasesExt purchase, string freightfinal)
        {
            InitializeComponent();

            _MainWindow = mw;


            _Purchase = purchase;

            _FreightFinal = freightfinal;

            FreightTb.Text = _FreightFinal.ToString();

            // Color data has to be loaded before any row is built, because the color drop-downs
            // read ColorManager.Instance.MaterialColorDictionary.
            PlayDesignerData.COLOR.ColorManager.Instance.ReadListFromXML(_MainWindow.ColorDataPath, false);
            
            if(_MainWindow.UserPermissions.ProcessPurchaseRequests == (int)PermissionLevel.Enabled)
            {

                // When the purchase's company name has no entry in the distributor dictionary,
                // only the error message below is shown and no rows are built.
                _Distributor = _MainWindow.DistributorCompanies.ContainsKey(purchase.CompanyName) ? _MainWindow.DistributorCompanies[purchase.CompanyName] : null;

                if (_Distributor != null)
                {
                    DistCompanyNameTb.Text = _Distributor.Company_Name;
                    ProjectNameTb.Text = _Purchase.ProjectName;

               
                    // A null result is treated as a failed read, and the loop below keeps delaying
                    // and retrying until a list comes back. An empty list ends the loop.
                    _Purchase.Parts = GALMELIN_Operations.GetPurchasesParts("PurchasesParts", _Purchase.PurchaseID.ToString());

                    while (_Purchase.Parts == null)
                    {
                        Utilities.Utilities.ThreadDelay();
                        _Purchase.Parts = GALMELIN_Operations.GetPurchasesParts("PurchasesParts", _Purchase.PurchaseID.ToString());
                    }

                    // Draws all rows and fills _UpdatedPartsTable, _StackDictionary and
                    // _SubItemStackDictionary before the request check below runs.
                    PopulateGlobalDictionaries();

                    // The scan stops at the first request row, since one such row is enough to set
                    // _HasPartRequests.
                    foreach (PurchasesPartsExt pp in _Purchase.Parts)
                    {
                        if (pp.PartNumber == "---") //PartNumber = "---" means part request has been made
                        {
                            _HasPartRequests = true;
                            break;
                        }
                    }

                    // With no request rows the request panel is collapsed and the first
                    // instruction's margin is reset, so the instruction text moves up into the
                    // freed space.
                    if (!_HasPartRequests)
                    {
                        PartRequestStack.Visibility = System.Windows.Visibility.Collapsed;
                        Instruction1Tb.Margin = new Thickness(5, 0, 0, 0);
                    }
                }
                else
                    MessageBox.Show("Error. Cannot determine the Distributor Company name, this window will now close.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);

                
            }
            else
                Close();
        }

        /// <summary>
        /// Converts each loaded PurchasesPartsExt into a PartsTableExt, registers it and draws its
        /// row and subpart rows. Numeric fields are parsed from strings here, so text that does not
        /// parse becomes 0 in the model.
        /// </summary>
        private void PopulateGlobalDictionaries()
        {

            PartsLineItemStack.Children.Clear();

            //MAke sure SURCHARGE is always last
            var parts = _Purchase.Parts.Where(pt => pt.PartNumber.ToUpper() != "SURCHARGE").OrderBy(pt => pt.PartNumber);
            var surcharge = _Purchase.Parts.Where(pt => pt.PartNumber.ToUpper() == "SURCHARGE").OrderBy(pt => pt.PartNumber);

            // Non-surcharge parts come first, sorted by part number, and SURCHARGE rows follow.
            // Union concatenates the two sequences but skips any item equal to one already taken.
            List<PurchasesPartsExt> sortedPurchasesParts = parts.Union(surcharge).ToList();

            foreach (PurchasesPartsExt pp in sortedPurchasesParts)
            {
                // TryParse leaves 0 when the text does not parse, so a blank Qty, Discount or MSRP
                // becomes 0 rather than throwing.
                double pp_Qty;
                double.TryParse(pp.Qty, out pp_Qty);

                double pp_Discount;
                double.TryParse(pp.Discount, out pp_Discount);

                double pp_MSRP;
                double.TryParse(pp.MSRP, out pp_MSRP);

                PartsTableExt ppNew = new PartsTableExt
                {
                    PartNumber = pp.PartNumber,
                    Description = pp.Description,
                    Qty = pp_Qty,
                    Price = pp_MSRP,
                    Discount = pp_Discount,
                    PromoCode = pp.PromoCode,
                    Color = pp.Color,
                    Material = pp.Material,

                    SubItemsExt = pp.SubPartsExt
                };

                // PartID must be empty or text that the Guid constructor accepts. An empty PartID
                // leaves ItemID at Guid.Empty, which the next block replaces.
                if (pp.PartID.ToString() != string.Empty)
                    ppNew.ItemID = new Guid(pp.PartID);

                // Request rows get no ItemID and are not registered, so they are shown but cannot
                // be edited or deleted. Every other part gets a new Guid when it has none, then is
                // added under that key. Add throws if two loaded parts share a PartID.
                if (ppNew.PartNumber != "---") // "---" indicates part request record
                {
                    if (ppNew.ItemID == Guid.Empty)
                    {
                        ppNew.ItemID = Guid.NewGuid();
                    }

                    _UpdatedPartsTable.Add(ppNew.ItemID.ToString(), ppNew);
                }

                // The subpart rows are added straight after their parent row, so in the panel each
                // part is followed by its subparts.
                CreatePartsLineItem(ppNew, PartsLineItemStack);

                if (ppNew.SubItemsExt.Count > 0)
                {
                    foreach (PurchasesPartsDetailExt ppde in ppNew.SubItemsExt)
                    {
                        CreateSubPartsLineItem(1, ppde, ppNew.ItemID, PartsLineItemStack);
                    }
                }
     

                // For example, part P1 described as Slide, with material M, color C and quantity
                // 2, adds "[P1] Slide M:C (2)".
                _RequestedPartsText += string.Format("[{0}] {1} {2}:{3} ({4})\n", pp.PartNumber, pp.Description, pp.Material, pp.Color, pp_Qty);
            }
        }

        /// <summary>
        /// Shows only the rows that belong to a part whose part number or subpart number contains
        /// PartNumberTb's text, ignoring case. The first pass gathers the matching parent ItemIDs
        /// and the second pass sets visibility, so a match on one subpart also shows its parent and
        /// sibling rows, and a match on a part shows its subparts.
        /// </summary>
        private void FilterPartsLineItemStack()
        {
            List<string> tags = new List<string>();

            foreach (object pli in PartsLineItemStack.Children)
            {
                if (pli is StackPanel)
                {
                    StackPanel pliSp = pli as StackPanel;

                    if (pliSp != null && pliSp.Children[0] is TextBox)
                    {
                        #region Parse the Item ID

                        string itemid = string.Empty;

                        // A part row's Tag is its ItemID string. A subpart row's Tag is a list
                        // whose first element is the parent ItemID, so both kinds of row resolve
                        // to the parent's key.
                        if (pliSp.Tag is string)
                            itemid = pliSp.Tag.ToString();
                        else if (pliSp.Tag is List<object>)
                        {
                            List<object> itemids = pliSp.Tag as List<object>;
                            itemid = itemids[0].ToString();
                        }

                        #endregion

                        TextBox tb = pliSp.Children[0] as TextBox;
                        string searchText = PartNumberTb.Text.Trim();

                        // Trim and ToUpper on both sides make the match ignore case and outer
                        // spaces. An empty search text matches every row.
                        if (tb.Text.Trim().ToUpper().Contains(searchText.ToUpper()))
                        {
                            if (!tags.Contains(itemid))
                                tags.Add(itemid);
                        }
                    }
                }
            }

            // When the search box is empty the second pass is skipped and every row panel is made
            // visible.
            if (PartNumberTb.Text.Trim() != string.Empty)
            {
                foreach (object pli in PartsLineItemStack.Children)
                {
                    if (pli is StackPanel)
                    {
                        StackPanel pliSp = pli as StackPanel;

                        if (pliSp != null && pliSp.Children[0] is TextBox)
                        {
                            #region Parse the Item ID

                            string itemid = string.Empty;

                            if (pliSp.Tag is string)
                                itemid = pliSp.Tag.ToString();
                            else if (pliSp.Tag is List<object>)
                            {
                                List<object> itemids = pliSp.Tag as List<object>;
                                itemid = itemids[0].ToString();
                            }

                            #endregion

                            TextBox tb = pliSp.Children[0] as TextBox;
                            string searchText = tb.Text.Trim();

                            if (tags.Contains(itemid))
                                pliSp.Visibility = System.Windows.Visibility.Visible;
                            else
                                pliSp.Visibility = System.Windows.Visibility.Collapsed;
                        }
                    }
                }
            }
            else
            {
                foreach (object pli in PartsLineItemStack.Children)
                {
                    if (pli is StackPanel)
                        (pli as StackPanel).Visibility = System.Windows.Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Adds one to a part's quantity and recomputes its displayed prices from the row's own
        /// text boxes. The button's Tag holds the ItemID, which must be present in both
        /// _UpdatedPartsTable and _StackDictionary.
        /// </summary>
        private void PlusBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is RepeatButton && (sender as RepeatButton).Tag != null)
            {
                string guid = (sender as RepeatButton).Tag.ToString();


                if (_UpdatedPartsTable.ContainsKey(guid) && _StackDictionary.ContainsKey(guid))
                {
                    List<object> stackObjects = _StackDictionary[guid];
                    StackPanel sp = stackObjects[0] as StackPanel;
                    TextBox partNumTb = stackObjects[1] as TextBox;
                    ComboBox colorCb = stackObjects[2] as ComboBox;
                    TextBox colorTb = stackObjects[3] as TextBox;
                    TextBox retailpriceTb = stackObjects[4] as TextBox;
                    TextBox discountedPriceTb = stackObjects[5] as TextBox;
                    TextBox discountTb = stackObjects[6] as TextBox;
                    TextBox AdjDistPriceTb = stackObjects[7] as TextBox;
                    TextBox quantityTb = stackObjects[8] as TextBox;

                    int quantity = 0;

                    int.TryParse(quantityTb.Text.Trim(), out quantity);

                    string color = string.Empty;

                    if (colorTb.Text.Trim() == "---" && colorCb.SelectedIndex != -1)
                        color = (colorCb.Items[colorCb.SelectedIndex] as ComboBoxItem).Content.ToString();
                    else
                        color = colorTb.Text.Trim();

                    // The retail text already includes the distributor's PriceAdjustment, because
                    // CreatePartsLineItem shows the adjusted price, so the recalculation starts
                    // from the adjusted figure.
                    double price = StringHelper.Numbers.GetDoubleFromCurrency(retailpriceTb.Text);

                    double discount = 0;

                    // The "%" sign is stripped before parsing. A discount shown as "---" does not
                    // parse, leaves 0, and so the price is not reduced.
                    double.TryParse(discountTb.Text.Replace("%", ""), out discount);

                    double disPrice = StringHelper.Numbers.GetDoubleFromCurrency(discountedPriceTb.Text);

                    double adistPrice = StringHelper.Numbers.GetDoubleFromCurrency(AdjDistPriceTb.Text);


                    quantity++;
                    quantityTb.Text = quantity.ToString();

                    // For example, retail $110 with discount "20%" gives a factor of 0.8, so the
                    // unit price becomes $88; raising quantity from 2 to 3 makes the line total
                    // $264.
                    double thisdiscount = (100 - discount) / 100;

                    discountedPriceTb.Text = StringHelper.Numbers.ConvertToCurrencyText(price * thisdiscount);
                    AdjDistPriceTb.Text = StringHelper.Numbers.ConvertToCurrencyText(price * quantity * thisdiscount);

                    // The model's Qty is updated here as well. SaveBtn_Click still reads the
                    // quantity back from the text box.
                    _UpdatedPartsTable[guid].Qty = quantity;
                }
            }
        }

        /// <summary>
        /// Same as PlusBtn_Click but takes one off the quantity, recomputing the unit price and
        /// line total in the same way.
        /// </summary>
        private void MinusBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is RepeatButton && (sender as RepeatButton).Tag != null)
            {
                string guid = (sender as RepeatButton).Tag.ToString();


                if (_UpdatedPartsTable.ContainsKey(guid) && _StackDictionary.ContainsKey(guid))
                {
                    List<object> stackObjects = _StackDictionary[guid];
                    StackPanel sp = stackObjects[0] as StackPanel;
                    TextBox partNumTb = stackObjects[1] as TextBox;
                    ComboBox colorCb = stackObjects[2] as ComboBox;
                    TextBox colorTb = stackObjects[3] as TextBox;
                    TextBox retailpriceTb = stackObjects[4] as TextBox;
                    TextBox discountedPriceTb = stackObjects[5] as TextBox;
                    TextBox discountTb = stackObjects[6] as TextBox;
                    TextBox AdjDistPriceTb = stackObjects[7] as TextBox;
                    TextBox quantityTb = stackObjects[8] as TextBox;

                    int quantity = 0;

                    int.TryParse(quantityTb.Text.Trim(), out quantity);

                    string color = string.Empty;

                    if (colorTb.Text.Trim() == "---" && colorCb.SelectedIndex != -1)
                        color = (colorCb.Items[colorCb.SelectedIndex] as ComboBoxItem).Content.ToString();
                    else
                        color = colorTb.Text.Trim();

                    double price = StringHelper.Numbers.GetDoubleFromCurrency(retailpriceTb.Text);

                    double discount = 0;

                    double.TryParse(discountTb.Text.Replace("%", ""), out discount);

                    double disPrice = StringHelper.Numbers.GetDoubleFromCurrency(discountedPriceTb.Text);

                    double adistPrice = StringHelper.Numbers.GetDoubleFromCurrency(AdjDistPriceTb.Text);
                    
                    // The quantity does not go below 1: a quantity of 3 becomes 2, while 1 stays
                    // 1.
                    if((quantity - 1) >= 1)
                        quantity--;

                    quantityTb.Text = quantity.ToString();

                    double thisdiscount = (100 - discount) / 100;

                    discountedPriceTb.Text = StringHelper.Numbers.ConvertToCurrencyText(price * thisdiscount);
                    AdjDistPriceTb.Text = StringHelper.Numbers.ConvertToCurrencyText(price * quantity * thisdiscount);

                    _UpdatedPartsTable[guid].Qty = quantity;
                }
            }
        }

        /// <summary>
        /// The sender's parent panel is expected to hold a panel at child index 3 with a TextBox
        /// first. The method then shows a topmost modal prompt with a single Qty field.
        /// </summary>
        private void POS_QuantityTb_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is StackPanel)
            {
                StackPanel sp = sender as StackPanel;

                StackPanel spparent = sp.Parent as StackPanel;

                StackPanel retailstack = spparent.Children[3] as StackPanel;

                TextBox retailpriceTb = retailstack.Children[0] as TextBox;

                UserPromptWindow upw = new UserPromptWindow("Part Quantity", new List<FieldType>()
                {
                    new FieldType()
                    {
                        Name = "Qty",
                        Description = "Enter part quantity",
                        FieldWidth = 60,
                        Value = string.Empty,
                        ReadOnly = false
                    },

                }, true, true);

                upw.Topmost = true;

                upw.ShowDialog();

                if (!upw.Cancel)
                {
                }
            }
        }

        /// <summary>
        /// Builds a read-only subpart row indented under its parent: part number, description, then
        /// either a color drop-down (when Material is set) or a "---" text box, then quantity. It
        /// also records the row under the parent's ItemID.
        /// </summary>
        private void CreateSubPartsLineItem(double ParentPartQty, PurchasesPartsDetailExt subpart, Guid ItemID, StackPanel PartsLineItemStack)
        {
            // The column header becomes visible as soon as any row with a part number is drawn.
            if (subpart.PartNumber != string.Empty && PartsOrderHeaderStack.Visibility != System.Windows.Visibility.Visible)
                PartsOrderHeaderStack.Visibility = System.Windows.Visibility.Visible;

            // Both callers pass a parent quantity of 1, so the shown value is subpart.Qty itself:
            // for example, 2 * 1 gives "2".
            string quantity = (subpart.Qty * ParentPartQty).ToString();

            StackPanel sp = new StackPanel
            {
                Orientation = this.PartsOrderTemplateStack.Orientation,
                Margin = this.PartsOrderTemplateStack.Margin
            };

            TextBox partnumTb = new TextBox
            {
                Text = string.Format("{0}", subpart.PartNumber),
                BorderThickness = this.Parts_PartNumTb1.BorderThickness,
                FontWeight = FontWeights.Normal,
                Width = this.Parts_PartNumTb1.Width - 10,
                Height = this.Parts_PartNumTb1.Height,
                Margin = new Thickness(10,0,0,0),
                Background = this.Parts_PartNumTb1.Background,
                VerticalContentAlignment = this.Parts_PartNumTb1.VerticalContentAlignment,
                IsHitTestVisible = this.Parts_PartNumTb1.IsHitTestVisible,
                IsReadOnly = true,
                IsTabStop = false
            };

            sp.Children.Add(partnumTb);

            TextBox description = new TextBox
            {
                Text = subpart.Description,
                BorderThickness = this.Parts_DescTb1.BorderThickness,
                FontWeight = this.Parts_DescTb1.FontWeight,
                Width = this.Parts_DescTb1.Width,
                Height = this.Parts_DescTb1.Height,
                Margin = this.Parts_DescTb1.Margin,
                Background = this.Parts_DescTb1.Background,
                VerticalContentAlignment = this.Parts_DescTb1.VerticalContentAlignment,
                IsHitTestVisible = this.Parts_DescTb1.IsHitTestVisible,
                IsReadOnly = true,
                IsTabStop = false
            };

            sp.Children.Add(description);

            ComboBox colorsCb = new ComboBox
            {
                BorderThickness = this.Parts_ColorTb1.BorderThickness,
                FontWeight = this.Parts_ColorTb1.FontWeight,
                Width = this.Parts_ColorTb1.Width,
                Height = this.Parts_ColorTb1.Height,
                Margin = this.Parts_ColorTb1.Margin,
                Background = this.Parts_ColorTb1.Background,
                VerticalContentAlignment = this.Parts_ColorTb1.VerticalContentAlignment,
                IsHitTestVisible = true,
                MaxDropDownHeight = _MaxDropDownHeight,
                Tag = subpart
            };

            Dictionary<string, int> colorNames = new Dictionary<string, int>();
       

            if (subpart.Material != string.Empty)
            {
                string Material = subpart.Material;

                // The material is resolved through its prefix to a colorable item, and that item's
                // Material then keys the color dictionary. The lookup assumes an entry exists for
                // that key.
                PlayDesignerData.COLOR.ColorableItem colorable = ColorManager.Instance.GetColorableItemByPrefix(Material);

                var colors = ColorManager.Instance.MaterialColorDictionary[colorable.Material].Values.ToList();

                int colorCbIndex = 0;


                foreach (PlayDesignerData.MaterialColor mc in colors)
                {
                    ComboBoxItem cbi = new ComboBoxItem
                    {
                        Content = mc.FullName
                    };

                    // Colors are listed once per full name. The index recorded in colorNames only
                    // advances when an item is added, so it stays aligned with the drop-down's
                    // Items and can be used to preselect.
                    if (!colorNames.ContainsKey(mc.FullName))
                    {
                        colorNames.Add(mc.FullName, colorCbIndex);
                        colorsCb.Items.Add(cbi);

                        colorCbIndex++;
                    }
                }

                // A saved color is preselected only when it exactly matches a listed full name;
                // otherwise the drop-down stays unselected, and SaveBtn_Click then refuses to
                // save.
                if(subpart.Color != string.Empty && colorNames.ContainsKey(subpart.Color))
                {
                    colorsCb.SelectedIndex = colorNames[subpart.Color];
                }

                

                sp.Children.Add(colorsCb);
            }
            else
            {
                TextBox colors = new TextBox
                {
                    Text = "---",
                    BorderThickness = this.Parts_ColorTb1.BorderThickness,
                    FontWeight = this.Parts_ColorTb1.FontWeight,
                    Width = this.Parts_ColorTb1.Width,
                    Height = this.Parts_ColorTb1.Height,
                    Margin = this.Parts_ColorTb1.Margin,
                    Background = this.Parts_ColorTb1.Background,
                    VerticalContentAlignment = this.Parts_ColorTb1.VerticalContentAlignment,
                    IsHitTestVisible = this.Parts_ColorTb1.IsHitTestVisible,
                    IsReadOnly = true,
                    IsTabStop = false
                };

                sp.Children.Add(colors);
            }

            Thickness dMargin = new Thickness(5, 0, 12, 0);

            TextBox quantityTb = new TextBox
            {
                Text = quantity,
                BorderThickness = this.Parts_QtyTb1.BorderThickness,
                FontWeight = this.Parts_QtyTb1.FontWeight,
                Width = this.Parts_QtyTb1.Width - 13,
                Height = this.Parts_QtyTb1.Height,
                Margin = dMargin,
                Background = this.Parts_QtyTb1.Background,
                VerticalContentAlignment = this.Parts_QtyTb1.VerticalContentAlignment,
                HorizontalContentAlignment = this.Parts_QtyTb1.HorizontalContentAlignment,
                IsHitTestVisible = this.Parts_QtyTb1.IsHitTestVisible,
                IsReadOnly = true,
                IsTabStop = false
            };

            sp.Children.Add(quantityTb);

            // Index 0 (parent ItemID) is used by the filter. Index 1 (the subpart's GUID) is used
            // by SaveBtn_Click to key the subpart's chosen color.
            sp.Tag = new List<object>() { ItemID, subpart.GUID };

            // The first subpart of a parent creates the list, and later subparts are appended to
            // it.
            if(!_SubItemStackDictionary.ContainsKey(ItemID.ToString()))
                _SubItemStackDictionary.Add(ItemID.ToString(), new List<StackPanel>() { sp });
            else
                _SubItemStackDictionary[ItemID.ToString()].Add(sp);

            // The counter shows the total number of subpart rows across all parts.
            SubStackCountTb.Text = GetSubStackCount().ToString();

            PartsLineItemStack.Children.Add(sp);
        }

        #endregion

        /// <summary>
        /// Builds one part row from template controls declared in XAML and registers its controls
        /// in _StackDictionary. Request rows (PartNumber "---") are highlighted and get no
        /// plus/minus buttons, price columns or delete button, and are not registered. Returns the
        /// part's ItemID.
        /// </summary>
        private Guid CreatePartsLineItem(PartsTableExt item, StackPanel PartsLineItemStack)
        {
            if (item.PartNumber != string.Empty && PartsOrderHeaderStack.Visibility != System.Windows.Visibility.Visible)
                PartsOrderHeaderStack.Visibility = System.Windows.Visibility.Visible;

            double discount = 1;

            // Request rows are highlighted yellow.
            System.Windows.Media.Brush requestRowBrush = Brushes.Yellow;


            string quantity = item.Qty.ToString();
            string textRetailPrice = StringUtilities.ConvertToCurrencyText(item.Price);

            StackPanel sp = new StackPanel
            {
                Orientation = this.PartsOrderTemplateStack.Orientation,
                Margin = this.PartsOrderTemplateStack.Margin
            };

            // item.Discount replaces the starting value of 1. A discount of exactly 1 is later
            // shown as "---" in the discount and discounted price columns.
            discount = item.Discount;

            // For example, a price of 100 with PriceAdjustment 1.1 gives 110; a 20 percent
            // discount then gives 110 * 0.8 = 88 per unit.
            double disPrice = item.Price * _Distributor.PriceAdjustment;
            double distPrice = disPrice * ((100 - discount) / 100);

            string partDescr = string.Empty;
            string partDescrNotes = string.Empty;

            // A description of the form "A | B" is split: A is shown in the part number column and
            // B in the description column. When A is empty the part number is shown instead, and
            // when B is empty the whole description is shown.
            if (item.Description.Contains("|"))
            {
                partDescr = item.Description.Split('|')[0].Trim();
                partDescrNotes = item.Description.Split('|')[1].Trim();

            }

            TextBox partnumTb1 = new TextBox
            {
                Text = partDescr != string.Empty ? partDescr : item.PartNumber,
                BorderThickness = this.Parts_PartNumTb1.BorderThickness,
                FontWeight = this.Parts_PartNumTb1.FontWeight,
                Width = this.Parts_PartNumTb1.Width,
                Height = this.Parts_PartNumTb1.Height,
                Margin = this.Parts_PartNumTb1.Margin,
                Background = item.PartNumber == "---" ? requestRowBrush : this.Parts_PartNumTb1.Background,
                Padding = new Thickness(3, 0, 0, 0),
                VerticalContentAlignment = this.Parts_PartNumTb1.VerticalContentAlignment,
                IsHitTestVisible = this.Parts_PartNumTb1.IsHitTestVisible,
                IsReadOnly = true
            };

            TextBox description = new TextBox
            {
                Text = partDescrNotes != string.Empty ? partDescrNotes : item.Description,
                BorderThickness = this.Parts_DescTb1.BorderThickness,
                FontWeight = FontWeights.DemiBold,
                Width = this.Parts_DescTb1.Width,
                Height = this.Parts_DescTb1.Height,
                Margin = this.Parts_DescTb1.Margin,
                Background = item.PartNumber == "---" ? requestRowBrush : this.Parts_DescTb1.Background,
                Padding = new Thickness(3, 0, 0, 0),
                VerticalContentAlignment = this.Parts_DescTb1.VerticalContentAlignment,
                IsHitTestVisible = this.Parts_DescTb1.IsHitTestVisible,
                IsReadOnly = true,
                IsTabStop = false
            };

            ComboBox colorsCb = new ComboBox
            {
                BorderThickness = this.Parts_ColorTb1.BorderThickness,
                FontWeight = this.Parts_ColorTb1.FontWeight,
                Width = this.Parts_ColorTb1.Width,
                Height = this.Parts_ColorTb1.Height,
                Margin = this.Parts_ColorTb1.Margin,
                Background = this.Parts_ColorTb1.Background,
                VerticalContentAlignment = this.Parts_ColorTb1.VerticalContentAlignment,
                IsHitTestVisible = true,
                MaxDropDownHeight = _MaxDropDownHeight,
                Tag = item
            };

            Dictionary<string, int> colorNames = new Dictionary<string, int>();

            // The drop-down is filled only for a real material. A Material of "---" on a
            // non-request row leaves it empty, although it is still placed in the row.
            if (item.Material != string.Empty && item.Material != "---")
            {
                string Material = item.Material;

                PlayDesignerData.COLOR.ColorableItem colorable = ColorManager.Instance.GetColorableItemByPrefix(Material);

                var materialColors = ColorManager.Instance.MaterialColorDictionary[colorable.Material].Values.ToList();

                int colorCbIndex = 0;

                foreach (PlayDesignerData.MaterialColor mc in materialColors)
                {
                    ComboBoxItem cbi = new ComboBoxItem
                    {
                        Content = mc.FullName
                    };

                    if (!colorNames.ContainsKey(mc.FullName))
                    {
                        colorNames.Add(mc.FullName, colorCbIndex);
                        colorsCb.Items.Add(cbi);

                        colorCbIndex++;
                    }
                }
            }

            // The saved color is preselected only when it matches a listed full name exactly.
            if (item.Color != string.Empty && colorNames.ContainsKey(item.Color))
            {
                colorsCb.SelectedIndex = colorNames[item.Color];
            }
            
            // This text box is kept in the registered controls even when the drop-down is shown.
            // Its "---" text tells the readers to take the color from the drop-down instead;
            // request rows show their requested color here.
            TextBox colors = new TextBox
            {
                Text = item.PartNumber == "---" ? item.Color : "---",
                BorderThickness = this.Parts_ColorTb1.BorderThickness,
                FontWeight = this.Parts_ColorTb1.FontWeight,
                Width = this.Parts_ColorTb1.Width,
                Height = this.Parts_ColorTb1.Height,
                Margin = this.Parts_ColorTb1.Margin,
                Background = item.PartNumber == "---" ? requestRowBrush : this.Parts_ColorTb1.Background,
                Padding = new Thickness(3, 0, 0, 0),
                VerticalContentAlignment = this.Parts_ColorTb1.VerticalContentAlignment,
                IsHitTestVisible = this.Parts_ColorTb1.IsHitTestVisible,
                IsReadOnly = true,
                IsTabStop = false
            };


            TextBox retailprice = new TextBox
            {
                Text = StringUtilities.ConvertToCurrencyText(disPrice),
                BorderThickness = this.Parts_RetailPriceTb1.BorderThickness,
                FontWeight = this.Parts_RetailPriceTb1.FontWeight,
                Width = this.Parts_RetailPriceTb1.Width,
                Height = this.Parts_RetailPriceTb1.Height,
                Margin = this.Parts_RetailPriceTb1.Margin,
                Background = item.PartNumber == "---" ? requestRowBrush : this.Parts_RetailPriceTb1.Background,
                Padding = new Thickness(3, 0, 0, 0),
                VerticalContentAlignment = this.Parts_RetailPriceTb1.VerticalContentAlignment,
                HorizontalContentAlignment = this.Parts_RetailPriceTb1.HorizontalContentAlignment,
                IsHitTestVisible = this.Parts_RetailPriceTb1.IsHitTestVisible,
                IsReadOnly = true,
                IsTabStop = false
            };

            TextBox discountTb = new TextBox();

            TextBox discouttedPriceTb = new TextBox();

            // Both boxes are built again from scratch; the empty boxes created just above are
            // discarded.
            discountTb = new TextBox
            {
                Text = discount != 1 ? string.Format("{0}%", discount) : "---",
                BorderThickness = this.Parts_DiscountTb1.BorderThickness,
                FontWeight = this.Parts_DiscountTb1.FontWeight,
                Width = this.Parts_DiscountTb1.Width,
                Height = this.Parts_DiscountTb1.Height,
                Margin = this.Parts_DiscountTb1.Margin,
                Background = this.Parts_DiscountTb1.Background,
                Padding = new Thickness(3, 0, 0, 0),
                VerticalContentAlignment = this.Parts_DiscountTb1.VerticalContentAlignment,
                HorizontalContentAlignment = this.Parts_DiscountTb1.HorizontalContentAlignment,
                IsHitTestVisible = this.Parts_DiscountTb1.IsHitTestVisible,
                IsReadOnly = true,
                IsTabStop = false
            };

            discouttedPriceTb = new TextBox
            {
                Text = discount != 1 ? StringUtilities.ConvertToCurrencyText(disPrice * ((100 - discount) / 100)) : "---",
                BorderThickness = this.Parts_DistPriceTb1.BorderThickness,
                FontWeight = this.Parts_DistPriceTb1.FontWeight,
                Width = this.Parts_DistPriceTb1.Width,
                Height = this.Parts_DistPriceTb1.Height,
                Margin = this.Parts_DistPriceTb1.Margin,
                Background = this.Parts_DistPriceTb1.Background,
                Padding = new Thickness(3, 0, 0, 0),
                VerticalContentAlignment = this.Parts_DistPriceTb1.VerticalContentAlignment,
                HorizontalContentAlignment = this.Parts_DistPriceTb1.HorizontalContentAlignment,
                IsHitTestVisible = this.Parts_DistPriceTb1.IsHitTestVisible,
                IsReadOnly = true,
                IsTabStop = false
            };

            // The line total is the discounted unit price times quantity, e.g. 88 * 2 = $176. It
            // shows "---" when that unit price is 0.
            TextBox adjDistPriceTb = new TextBox
            {
                Text = distPrice != 0 ? StringUtilities.ConvertToCurrencyText(distPrice * Convert.ToDouble(quantity)) : "---",
                BorderThickness = this.Parts_AdjDistPriceTb1.BorderThickness,
                FontWeight = this.Parts_AdjDistPriceTb1.FontWeight,
                Width = this.Parts_AdjDistPriceTb1.Width,
                Height = this.Parts_AdjDistPriceTb1.Height,
                Margin = this.Parts_AdjDistPriceTb1.Margin,
                Background = this.Parts_AdjDistPriceTb1.Background,
                Padding = new Thickness(3, 0, 0, 0),
                VerticalContentAlignment = this.Parts_AdjDistPriceTb1.VerticalContentAlignment,
                HorizontalContentAlignment = this.Parts_AdjDistPriceTb1.HorizontalContentAlignment,
                IsHitTestVisible = this.Parts_AdjDistPriceTb1.IsHitTestVisible,
                IsReadOnly = true,
                IsTabStop = false
            };

            Button deleteBtn = new Button
            {
                Content = this.DeleteTempBtn.Content,
                BorderThickness = this.DeleteTempBtn.BorderThickness,
                FontFamily = this.DeleteTempBtn.FontFamily,
                FontWeight = this.DeleteTempBtn.FontWeight,
                Width = this.DeleteTempBtn.Width,
                Height = this.DeleteTempBtn.Height,
                Margin = this.DeleteTempBtn.Margin,
                IsHitTestVisible = this.DeleteTempBtn.IsHitTestVisible,
                IsEnabled = true,
                Style = this.DeleteTempBtn.Style,
                Tag = item.ItemID.ToString()
            };

            // The delete button's Tag carries the ItemID so DeleteButton_Click can find the row's
            // entries.
            deleteBtn.Click += new RoutedEventHandler(DeleteButton_Click);

            StackPanel quantityStack = new StackPanel
            {
                Orientation = System.Windows.Controls.Orientation.Horizontal
            };

            TextBox quantityTb = new TextBox
            {
                Text = quantity,
                BorderThickness = this.Parts_QtyTb1.BorderThickness,
                FontWeight = this.Parts_QtyTb1.FontWeight,
                Width = this.Parts_QtyTb1.Width - 13,
                Height = this.Parts_QtyTb1.Height,
                Margin = this.Parts_QtyTb1.Margin,
                Background = item.PartNumber == "---" ? requestRowBrush : this.Parts_QtyTb1.Background,
                VerticalContentAlignment = this.Parts_QtyTb1.VerticalContentAlignment,
                HorizontalContentAlignment = this.Parts_QtyTb1.HorizontalContentAlignment,
                IsHitTestVisible = this.Parts_QtyTb1.IsHitTestVisible,
                IsReadOnly = true,
                Tag = item,
                IsTabStop = false
            };

            quantityStack.Children.Add(quantityTb);

            // Only editable parts get plus/minus buttons tagged with the ItemID. Request rows
            // instead widen the quantity box by the 13 units the buttons would have used.
            if (item.PartNumber != "---")
            {
                StackPanel plusMinusStack = new StackPanel
                {
                    Orientation = Orientation.Vertical,
                    Margin = new Thickness(3, 0, 0, 0)
                };

                RepeatButton plusBtn = new RepeatButton
                {
                    Content = "+",
                    FontSize = 11,
                    Width = 9,
                    Height = 9,
                    Margin = new Thickness(0, 2, 0, 0),
                    BorderThickness = new Thickness(0),
                    Style = this.plusBtnTemplate.Style,
                    Tag = item.ItemID.ToString()
                };

                plusBtn.Click += new RoutedEventHandler(PlusBtn_Click);

                plusMinusStack.Children.Add(plusBtn);

                RepeatButton minusBtn = new RepeatButton
                {
                    Content = "-",
                    FontSize = 11,
                    Width = 9,
                    Height = 9,
                    Margin = new Thickness(0, 3, 0, 0),
                    BorderThickness = new Thickness(0),
                    Style = this.minusBtnTemplate.Style,
                    Tag = item.ItemID.ToString()
                };

                minusBtn.Click += new RoutedEventHandler(MinusBtn_Click);

                plusMinusStack.Children.Add(minusBtn);

                quantityStack.Children.Add(plusMinusStack);
            }
            else
                quantityTb.Width += 13;


            sp.Children.Add(partnumTb1);
            sp.Children.Add(description);

            // Child index 2 is the drop-down only for non-request parts with a material, and the
            // text box otherwise.
            if (item.Material != string.Empty && item.PartNumber != "---")
                sp.Children.Add(colorsCb);
            else
                sp.Children.Add(colors);

            sp.Children.Add(quantityStack);




            // Price columns and the delete button exist only on editable rows.
            if (item.PartNumber != "---")
            {
                sp.Children.Add(retailprice);
                sp.Children.Add(discountTb);
                sp.Children.Add(discouttedPriceTb);
                sp.Children.Add(adjDistPriceTb);

                sp.Children.Add(deleteBtn);
            }

            // The row Tag is the ItemID string, which FilterPartsLineItemStack reads for part
            // rows.
            sp.Tag = item.ItemID.ToString();

            // Registration is skipped for request rows and for an ItemID already present, so each
            // key keeps the controls of its first row.
            if (item.PartNumber != "---" && !_StackDictionary.ContainsKey(item.ItemID.ToString()))
            {
                _StackDictionary.Add(item.ItemID.ToString(),
                                                    new List<object>() { sp,
                                                                                    partnumTb1,
                                                                                    colorsCb,
                                                                                    colors,
                                                                                    retailprice,
                                                                                    discouttedPriceTb,
                                                                                    discountTb,
                                                                                    adjDistPriceTb,
                                                                                    quantityTb });
            
                    StackCountTb.Text = _StackDictionary.Count.ToString();
            }

            PartsLineItemStack.Children.Add(sp);

            return item.ItemID;
        }

        /// <summary>
        /// Collects the uppercased colors of every part whose number matches PartNum, ignoring case
        /// and outer spaces.
        /// </summary>
        private List<string> GetColorsForPartNum(Dictionary<Guid, PartsTableExt> dictionary, string PartNum)
        {
            List<string> colorsForPartNum = new List<string>();

            foreach (KeyValuePair<Guid, PartsTableExt> pair in dictionary)
            {
                if (pair.Value.PartNumber.ToUpper().Trim() == PartNum.ToUpper().Trim() && !colorsForPartNum.Contains(pair.Value.Color))
                    colorsForPartNum.Add(pair.Value.Color.ToUpper());
            }

            return colorsForPartNum;
        }

        /// <summary>
        /// Returns true at the first part whose number matches PartNum, ignoring case and outer
        /// spaces, and false for an empty dictionary.
        /// </summary>
        private bool ExistsPartNumber(Dictionary<Guid, PartsTableExt> dictionary, string PartNum)
        {
            foreach (KeyValuePair<Guid, PartsTableExt> pair in dictionary)
            {
                if (pair.Value.PartNumber.ToUpper().Trim() == PartNum.ToUpper().Trim())
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Reloads quote items and the parts table, lets the user pick a part in AddPartWindow, and
        /// appends it as a new row with its subparts. Any exception is written to the console and
        /// the window stays as it was.
        /// </summary>
        private void AddPartBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                #region Merged stuff

                // Retail prices are requested only while the main window's PD_Pricing collection
                // is empty.
                bool getRetailPrices = _MainWindow.PD_Pricing.Count == 0;

                var POSQuoteItems = GALMELIN_Quavivan.GetQuoteItemsFromDatabase(_MainWindow, PDU.Instance.QuoteItemsTableName, "All", false, getRetailPrices);

                // A null result is retried once after a delay. If it is still null, the check
                // below aborts.
                if (POSQuoteItems == null)
                {
                    Utilities.Utilities.ThreadDelay();
                    POSQuoteItems = GALMELIN_Quavivan.GetQuoteItemsFromDatabase(_MainWindow, PDU.Instance.QuoteItemsTableName, "All", false, getRetailPrices);
                }

                _MainWindow.PartsDictionary = GALMELIN_Quavivan.GetPartsFromDatabase(false, PDU.Instance.PartsTableName);

                if (_MainWindow.PartsDictionary == null)
                {
                    Utilities.Utilities.ThreadDelay();
                    _MainWindow.PartsDictionary = GALMELIN_Quavivan.GetPartsFromDatabase(false, PDU.Instance.PartsTableName);
                }

                // Each table is retried once; if either is still unavailable nothing is added.
                if (POSQuoteItems == null || _MainWindow.PartsDictionary == null)
                {
                    MessageBox.Show("The parts table could not be loaded.", "Cannot Add Part");
                    return;
                }

                AddPartWindow apw = new AddPartWindow(_MainWindow, POSQuoteItems, true);
                apw.ShowDialog();

                if (apw.Part != null && apw.Part.PartNumber != string.Empty)
                {
                    // Every added part gets a fresh ItemID, so adding the same part twice produces
                    // two separate rows.
                    apw.Part.ItemID = Guid.NewGuid();

                    if (PartsOrderHeaderStack.Visibility != System.Windows.Visibility.Visible)
                        PartsOrderHeaderStack.Visibility = System.Windows.Visibility.Visible;

                    // Registering the model before drawing the row keeps the two dictionaries the
                    // same size, which SaveBtn_Click requires.
                    if (!_UpdatedPartsTable.ContainsKey((apw.Part.ItemID.ToString())))
                    {
                        _UpdatedPartsTable.Add(apw.Part.ItemID.ToString(), apw.Part);
                        PartCountTb.Text = _UpdatedPartsTable.Count.ToString();

                        CreatePartsLineItem(apw.Part, PartsLineItemStack);

                        if (apw.Part.SubItemsExt.Count > 0)
                        {
                            foreach (PurchasesPartsDetailExt ppde in apw.Part.SubItemsExt)
                            {
                                CreateSubPartsLineItem(1, ppde, apw.Part.ItemID, PartsLineItemStack);
                            }
                        }

                        

                        // The list scrolls to the bottom so the newly added row is visible.
                        PartsScroller.ScrollToBottom();
                    }


                }
                #endregion
                
            }
            catch(Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Opens the parts manager for users with any ManagePurchaseParts level above 0; full
        /// manager access is granted only when the level equals Enabled.
        /// </summary>
        private void ManagePartsBtn_Click(object sender, RoutedEventArgs e)
        {
            if(_MainWindow.UserPermissions.ManagePurchaseParts > 0)
            {

                WaitBorder.Visibility = Visibility.Visible;
                // The wait overlay is shown first, and the body is then run through the dispatcher
                // at ContextIdle priority, so higher-priority pending work such as rendering can
                // run before the manager window is built. The overlay is hidden again just before
                // the dialog opens.
                System.Threading.Thread.Sleep(15);

                this.Dispatcher.Invoke(() =>
                {
                    bool ManagerAccess = false;

                    if (_MainWindow.UserPermissions.ManagePurchaseParts == (int)PermissionLevel.Enabled)
                        ManagerAccess = true;

                    ManageParts mp = new ManageParts(_MainWindow, ManagerAccess, true);
                    WaitBorder.Visibility = Visibility.Collapsed;
                    mp.ShowDialog();

                }, DispatcherPriority.ContextIdle);
            }

        }

        /// <summary>
        /// Opens the pricing manager for users whose ManagePlayDesignerPricing level is above 0,
        /// using the same wait-overlay sequence as ManagePartsBtn_Click.
        /// </summary>
        private void PlayDesignerPricesBtn_Click(object sender, RoutedEventArgs e)
        {
            if (_MainWindow.UserPermissions.ManagePlayDesignerPricing > 0)
            {
                WaitBorder.Visibility = Visibility.Visible;
                System.Threading.Thread.Sleep(15);

                this.Dispatcher.Invoke(() =>
                {
                    ManagePDPricing mpdp = new ManagePDPricing(_MainWindow);
                    WaitBorder.Visibility = Visibility.Collapsed;
                    mpdp.ShowDialog();

                }, DispatcherPriority.ContextIdle);
            }
        }

        /// <summary>
        /// After a Yes confirmation, removes a part's row, its model, its registered controls and
        /// any subpart rows, then refreshes the three counters. Nothing happens unless the Tag's
        /// ItemID is present in both dictionaries.
        /// </summary>
        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            if(sender is Button)
            {
                Button b = sender as Button;

                if(b.Tag != null)
                {
                    string itemid = b.Tag.ToString();

                    if(_UpdatedPartsTable.ContainsKey(itemid) && _StackDictionary.ContainsKey(itemid))
                    {
                        PartsTableExt par = _UpdatedPartsTable[itemid];

                        string message = string.Format("Are you sure you want to delete the part {0}?", par.PartNumber);

                        MessageBoxResult mbr = MessageBox.Show(message, "Delete Part", MessageBoxButton.YesNo, MessageBoxImage.Question);

                        if(mbr == MessageBoxResult.Yes)
                        {
                            StackPanel sp = _StackDictionary[itemid][0] as StackPanel;


                            // The row panel is taken from index 0 of the registered controls, so
                            // the row is removed from the same panel it was added to.
                            PartsLineItemStack.Children.Remove(sp);
                            _UpdatedPartsTable.Remove(itemid);
                            _StackDictionary.Remove(itemid);


                            // Subpart rows are found by the parent's ItemID and removed too.
                            // Otherwise they would stay on screen with no parent row.
                            if(_SubItemStackDictionary.ContainsKey(itemid))
                            {
                                foreach (StackPanel spp in _SubItemStackDictionary[itemid])
                                    PartsLineItemStack.Children.Remove(spp);

                                _SubItemStackDictionary.Remove(itemid);
                            }
                            

                            PartCountTb.Text = _UpdatedPartsTable.Count.ToString();
                            StackCountTb.Text = _StackDictionary.Count.ToString();
                            SubStackCountTb.Text = GetSubStackCount().ToString();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds up the sizes of all subpart row lists, e.g. lists of 2 and 3 rows give 5.
        /// </summary>
        private int GetSubStackCount()
        {
            int substackCount = 0;

            foreach (List<StackPanel> spList in _SubItemStackDictionary.Values)
                substackCount += spList.Count;

            return substackCount;
        }

        /// <summary>
        /// Rebuilds the purchase's part list from the row controls, checks that every colorable
        /// part has a color, and asks for confirmation. It then backs up the request list,
        /// recomputes totals and surcharge, replaces the stored rows and optionally opens an email.
        /// The window closes only when every write succeeds.
        /// </summary>
        private void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            //first clear the filter so we can obatin all of the information
            ClearFilterBtn_Click(null, null);

            // The output list is rebuilt from scratch on each attempt, so a refused attempt leaves
            // nothing behind for the next one.
            _UpdatedPurchasesParts.Clear();

            _FreightFinal = FreightTb.Text;

            // At least one part is needed, and the count of registered row controls must equal the
            // count of models.
            if (_UpdatedPartsTable.Count > 0 && _StackDictionary.Count == _UpdatedPartsTable.Count)
            {
                Dictionary<Guid, string> subPartColorDict = new Dictionary<Guid, string>();

                string partsList = string.Empty;

                List<PartsTableExt> partsNeedingSubParts = new List<PartsTableExt>();

                // Each part's quantity, color and prices are read from the controls rather than
                // the model, so the values on screen are the ones saved.
                foreach (KeyValuePair<string, List<object>> pair in _StackDictionary)
                {
                    #region Parse Stack Panel Items


                    string color = string.Empty;
                    int quantity = 1;

                    string itemid = pair.Key;

                    #region Parse Items

                    List<object> stackObjects = _StackDictionary[itemid];
                    StackPanel sp = stackObjects[0] as StackPanel;

                    TextBox partNumTb = stackObjects[1] as TextBox;
                    ComboBox colorCb = stackObjects[2] as ComboBox;

                    TextBox colorTb = stackObjects[3] as TextBox;
                    TextBox retailpriceTb = stackObjects[4] as TextBox;
                    TextBox discountedPriceTb = stackObjects[5] as TextBox;
                    TextBox discountTb = stackObjects[6] as TextBox;
                    TextBox AdjDistPriceTb = stackObjects[7] as TextBox;
                    TextBox quantityTb = stackObjects[8] as TextBox;

                    #endregion

                    // When parsing fails TryParse sets the quantity to 0; the default of 1 only
                    // applies when the quantity box is missing.
                    if (quantityTb != null)
                        int.TryParse(quantityTb.Text.Trim(), out quantity);

                    // A color box reading "---" means the color comes from the drop-down. An
                    // unselected drop-down leaves the color as "---".
                    if (colorTb.Text.Trim() == "---" && colorCb.SelectedIndex != -1)
                        color = (colorCb.Items[colorCb.SelectedIndex] as ComboBoxItem).Content.ToString();
                    else
                        color = colorTb.Text.Trim();

                    double price = StringHelper.Numbers.GetDoubleFromCurrency(retailpriceTb.Text);

                    double discount = 0;

                    double.TryParse(discountTb.Text.Replace("%", ""), out discount);

                    double disPrice = StringHelper.Numbers.GetDoubleFromCurrency(discountedPriceTb.Text);

                    double adistPrice = StringHelper.Numbers.GetDoubleFromCurrency(AdjDistPriceTb.Text);

                    #endregion

                    if (_UpdatedPartsTable.ContainsKey(itemid))
                    {
                        PartsTableExt pte = _UpdatedPartsTable[itemid];

                        pte.Qty = quantity;
                        
                        // The model's color is set only if it was empty, so a color already stored
                        // is kept for the summary line, even though the saved row later takes the
                        // on-screen color.
                        if(pte.Color == string.Empty && color != string.Empty)
                            pte.Color = color;
                        
                        // This branch handles parts with a real material but no color chosen on
                        // their own row; their color has to come from their subparts.
                        if (pte.Material != string.Empty && pte.Material != "---" && (color == string.Empty || color == "---"))
                        {
                            string subColors = string.Empty;

                            // With no subparts there is nowhere to get a color from, so the part
                            // blocks the save.
                            if(pte.SubItemsExt.Count == 0)
                                partsNeedingSubParts.Add(pte);
                            else if(pte.SubItemsExt.Count > 0)
                            {
                                //Find out how many subitems this part has and check the color setting
                                //If there are more than 1 subitem then combine the colors for those items by comma separating them

                                foreach(PurchasesPartsDetailExt ppde in pte.SubItemsExt)
                                {
                                    string subPartColor = string.Empty;

                                    // The outer loop runs once per subpart, so the same rows are
                                    // read again each time. subPartColorDict makes sure each
                                    // subpart's color is added only once: with three subparts,
                                    // each color would otherwise appear three times.
                                    if(_SubItemStackDictionary.ContainsKey(itemid))
                                    {
                                        foreach (StackPanel spp in _SubItemStackDictionary[itemid])
                                        {
                                            string subitemid = string.Empty;

                                            if (spp.Tag is string)
                                                subitemid = spp.Tag.ToString();
                                            else if (spp.Tag is List<object>)
                                            {
                                                List<object> itemids = spp.Tag as List<object>;
                                                // Index 1 of a subpart row's Tag is the subpart's
                                                // own GUID, which keys the color dictionary.
                                                subitemid = itemids[1].ToString();
                                            }

                                            Guid subitemId = new Guid(subitemid);

                                            string subPartNumber = (spp.Children[0] as TextBox).Text;

                                            string subColor = (spp.Children[1] as TextBox).Text;
                                            if (spp.Children[2] is ComboBox)
                                            {
                                                ComboBox subItemColorCb = spp.Children[2] as ComboBox;

                                                // An unselected subpart drop-down blocks the save,
                                                // and the rest of that part's subpart rows are
                                                // skipped for this pass.
                                                if (subItemColorCb.SelectedIndex == -1)
                                                {
                                                    partsNeedingSubParts.Add(pte);
                                                    break;
                                                }
                                                else
                                                {
                                                    if(!subPartColorDict.ContainsKey(subitemId))
                                                    {
                                                        subPartColor = (subItemColorCb.Items[subItemColorCb.SelectedIndex] as ComboBoxItem).Content.ToString();
                                                        subPartColorDict.Add(subitemId, subPartColor);
                                                        subColors += string.Format("{0}, ", subPartColor);
                                                    }
                                                }
                                            }

                                            
                                        }
                                    }
                                }

                                if(subColors != string.Empty)
                                {
                                    // The trailing ", " is trimmed, e.g. "Red, Blue, " becomes
                                    // "Red, Blue".
                                    if (subColors.Substring((subColors.Length - 2), 2) == ", ")
                                        subColors = subColors.Substring(0, (subColors.Length - 2));
                                }

                                // The joined subpart colors become the part's color only when the
                                // part itself has none.
                                if(color == string.Empty || color == "---")
                                {
                                    if(subColors != string.Empty)
                                        color = subColors;
                                }
                            }

                            partsList += string.Format("[{0}] {1} ({2}) {3}\n", pte.PartNumber, pte.Description, pte.Qty, color);

                        }
                        else if (pte.Material == string.Empty || pte.Material == "---")
                        {
                            // Parts without a material can still have colored subparts. Here each
                            // entry also carries the subpart number, e.g. "[S1] Red, [S2] Blue".
                            string subColors = string.Empty;

                            if (pte.SubItemsExt.Count > 0)
                            {
                                foreach (PurchasesPartsDetailExt ppde in pte.SubItemsExt)
                                {
                                    string subPartColor = string.Empty;

                                    if (_SubItemStackDictionary.ContainsKey(itemid))
                                    {
                                        foreach (StackPanel spp in _SubItemStackDictionary[itemid])
                                        {
                                            string subitemid = string.Empty;

                                            if (spp.Tag is string)
                                                subitemid = spp.Tag.ToString();
                                            else if (spp.Tag is List<object>)
                                            {
                                                List<object> itemids = spp.Tag as List<object>;
                                                subitemid = itemids[1].ToString();
                                            }

                                            Guid subitemId = new Guid(subitemid);

                                            string subPartNumber = (spp.Children[0] as TextBox).Text;

                                            string subColor = (spp.Children[1] as TextBox).Text;
                                            if (spp.Children[2] is ComboBox)
                                            {
                                                ComboBox subItemColorCb = spp.Children[2] as ComboBox;

                                                if (subItemColorCb.SelectedIndex == -1)
                                                {
                                                    partsNeedingSubParts.Add(pte);
                                                    break;
                                                }
                                                else
                                                {
                                                    if (!subPartColorDict.ContainsKey(subitemId))
                                                    {
                                                        subPartColor = (subItemColorCb.Items[subItemColorCb.SelectedIndex] as ComboBoxItem).Content.ToString();
                                                        subPartColorDict.Add(subitemId, subPartColor);
                                                        subColors += string.Format("[{0}] {1}, ", subPartNumber, subPartColor);
                                                    }
                                                }
                                            }

                                           
                                        }
                                    }
                                }

                                if (subColors != string.Empty)
                                {
                                    if (subColors.Substring((subColors.Length - 2), 2) == ", ")
                                        subColors = subColors.Substring(0, (subColors.Length - 2));
                                }

                                if (color == string.Empty || color == "---")
                                {
                                    if (subColors != string.Empty)
                                        color = subColors;
                                }
                            }
                        }

                        // Adds the part's summary line. Material and color are shown only when
                        // both are set on the model; otherwise "---:---" is printed.
                        if (pte.Material != string.Empty && pte.Material != "---" && pte.Color != string.Empty)
                        {
                            partsList += string.Format("[{0}] {1} {2}:{3} ({4})\n", pte.PartNumber, pte.Description, pte.Material, pte.Color, pte.Qty);
                        }
                        else
                            partsList += string.Format("[{0}] {1} {2}:{3} ({4})\n", pte.PartNumber, pte.Description, "---", "---", pte.Qty);

                        // Each subpart whose GUID got a color choice above receives it, so the
                        // detail rows are saved with the colors picked on screen.
                        for (int i = 0; i <= pte.SubItemsExt.Count - 1; i++)
                        {
                            if (subPartColorDict.ContainsKey(pte.SubItemsExt[i].GUID))
                                pte.SubItemsExt[i].Color = subPartColorDict[pte.SubItemsExt[i].GUID];
                        }

                        // Every subpart is linked to its parent through the ItemID string that
                        // becomes the part row's PartID.
                        foreach(PurchasesPartsDetailExt sppe in pte.SubItemsExt)
                        {
                            sppe.ParentPartID = itemid;
                        }

                        // MSRP comes from the unadjusted model price, while DistributorCost and
                        // TotalCost are the discounted unit price and line total read from the
                        // row. The color is saved only for parts with a material.
                        PurchasesPartsExt ppe = new PurchasesPartsExt
                        {
                            PurchaseID = _Purchase.PurchaseID,
                            PartID = itemid,
                            PartNumber = pte.PartNumber,
                            PromoCode = string.Empty,
                            Description = pte.Description,
                            Material = pte.Material,
                            Color = pte.Material != string.Empty ? color : string.Empty,
                            Qty = pte.Qty.ToString(),
                            MSRP = pte.Price.ToString(),
                            Discount = pte.Discount.ToString(),
                            DistributorCost = disPrice.ToString(),
                            TotalCost = adistPrice.ToString(),
                            SubPartsExt = pte.SubItemsExt,
                            Custom = false,
                            ThirdParty = false
                        };

                        _UpdatedPurchasesParts.Add(ppe);
                    }
                }

                // One part lacking a color is enough to block the whole save.
                if (partsNeedingSubParts.Count == 0)
                {
                    string message = string.Format("Part request(s):\n{0}\n\n", _RequestedPartsText);
                    message += string.Format("Replacement Part(s):\n{0}\n\n", partsList);

                    message += string.Format("Update Part(s)?", partsList);

                    // The confirmation lists both the parts loaded at startup and the parts about
                    // to replace them, in a scrolling monospaced box.
                    ScrollerMsgBox sb = new ScrollerMsgBox("Update Parts", message, "Courier New", GraphicsHelper.Converter.GetBrushFromHexString("#FFEBEBEB"), 800, 300, MessageBoxButton.YesNo);
                    sb.ShowDialog();


                    if (sb.MessageBoxResult == MessageBoxResult.Yes)
                    {
                        _Save = true;

                        bool updateAllPurchasesParts = true;


                        if (updateAllPurchasesParts)
                        {
                            List<string> results = new List<string>();


                            // The original list, request rows included, is written to PartRequests
                            // before anything is replaced, but only when requests exist; otherwise
                            // an empty placeholder counts as success.
                            if (_HasPartRequests)
                                results.Add(GALMELIN_Operations.CreatePurchasesPartsRow(_Purchase.PurchaseID, _Purchase.Parts, "PartRequests")); // Always backup the User's Request List
                            else
                                results.Add(string.Empty);

                            // The totals update and the part replacement only run when the backup
                            // returned an empty string.
                            if (results[0] == string.Empty)
                            {
                                double partsTotal = 0;
                                double partsDPTotal = 0;

                                PurchasesPartsExt surcharge = null;

                                bool updateTotal = true;

                                if (updateTotal)
                                {

                                    #region Update Purchases Totals


                                    // The parts total adds up MSRP * quantity for every
                                    // non-surcharge part, and the distributor total applies each
                                    // part's discount. An existing SURCHARGE row is only
                                    // remembered here.
                                    foreach (PurchasesPartsExt ppe in _UpdatedPurchasesParts)
                                    {
                                        if (ppe.PartNumber.ToUpper() == "SURCHARGE")
                                        {
                                            surcharge = ppe;
                                        }
                                        else
                                        {
                                            double msrp = 0;
                                            // A Discount text of "30" keeps the 0.30 default; any
                                            // other text is parsed and divided by 100, e.g. "25"
                                            // gives 0.25. Text that does not parse gives 0, so no
                                            // discount is applied.
                                            double discount = 0.30;
                                            double quantity = 0;

                                            double.TryParse(ppe.Qty, out quantity);

                                            // A quantity of 0, or one that does not parse, counts
                                            // as 1.
                                            if (quantity == 0)
                                                quantity = 1;

                                            if (ppe.Discount != "30")
                                            {
                                                double.TryParse(ppe.Discount, out discount);
                                                discount /= 100;
                                            }

                                            // MSRP text containing "$" is parsed with
                                            // double.TryParse, and other text goes through
                                            // GetDoubleFromCurrency.
                                            if (ppe.MSRP.Contains("$"))
                                            {
                                                double.TryParse(ppe.MSRP, out msrp);
                                                msrp *= quantity;
                                            }
                                            else
                                                msrp = StringHelper.Numbers.GetDoubleFromCurrency(ppe.MSRP) * quantity;


                                            partsTotal += msrp;

                                            if (msrp > 0)
                                            {
                                                // For example, MSRP 100 and quantity 2 give 200;
                                                // with discount 0.25 the distributor price is 200 *
                                                // 0.75 = 150.
                                                double dp = discount > 0 ? msrp * (1 - discount) : msrp;
                                                partsDPTotal += dp;
                                            }
                                        }
                                    }



                                    double percentChange = 0;

                                    // The surcharge applies only when the purchase's
                                    // SurchargePercent parses to a value above 0.
                                    double.TryParse(_Purchase.SurchargePercent, out percentChange);


                                    double montagePurchaseTotal = _Purchase.DesignTabsTotal + partsTotal;
                                    double montageDPPurchaseTotal = _Purchase.DesignTabsDPTotal + partsDPTotal;

                                    double montageSurcharge = 0;

                                    string surchargeMessage = "0";
                                    string surchargeDistMessage = "0";

                                    if (percentChange > 0)
                                    {
                                        montagePurchaseTotal = _Purchase.DesignTabsTotal + partsTotal;
                                        // The surcharge is the percent of design tabs plus parts,
                                        // rounded to cents: 5 percent of 800 + 200 gives 50.
                                        montageSurcharge = Math.Round((percentChange / 100) * montagePurchaseTotal, 2);

                                        surchargeMessage = montageSurcharge.ToString();
                                        surchargeDistMessage = montageSurcharge.ToString();

                                        montageDPPurchaseTotal = _Purchase.DesignTabsDPTotal + partsDPTotal;

                                        PurchasesPartsExt surchargePPE = null;

                                        surchargePPE = new PurchasesPartsExt
                                        {
                                            PartNumber = "SURCHARGE",
                                            Description = "Material price increase surcharge",
                                            Qty = "1",
                                            MSRP = surchargeMessage,
                                            DistributorCost = surchargeDistMessage,
                                            TotalCost = surchargeDistMessage
                                        };

                                        // Any SURCHARGE row read earlier is replaced by one
                                        // carrying the new amount. When no surcharge applies, an
                                        // existing SURCHARGE row is saved unchanged.
                                        _UpdatedPurchasesParts.Remove(surcharge);
                                        _UpdatedPurchasesParts.Add(surchargePPE);
                                    }

                                    // The four totals are written only when the parts total is
                                    // above 0. The same surcharge is added to both grand totals,
                                    // e.g. 800 + 200 + 50 = 1050.
                                    if (partsTotal > 0)
                                    {
                                        GALMELIN_Operations.UpdateTableField("Purchases", "PartsTotal", partsTotal.ToString(), "PurchaseID", _Purchase.PurchaseID);
                                        GALMELIN_Operations.UpdateTableField("Purchases", "PartsDPTotal", partsDPTotal.ToString(), "PurchaseID", _Purchase.PurchaseID);

                                        GALMELIN_Operations.UpdateTableField("Purchases", "PurchaseTotal", (montagePurchaseTotal + montageSurcharge).ToString(), "PurchaseID", _Purchase.PurchaseID);
                                        GALMELIN_Operations.UpdateTableField("Purchases", "PurchaseDPTotal", (montageDPPurchaseTotal + montageSurcharge).ToString(), "PurchaseID", _Purchase.PurchaseID);
                                    }

                                    #endregion
                                }

                                // All part and detail rows for this purchase are deleted, and then
                                // the rebuilt list is written as new rows, so the stored list
                                // matches the window exactly.
                                GALMELIN_Operations.DeleteListEntriesByPurchaseID("PurchasesParts", _Purchase.PurchaseID);
                                GALMELIN_Operations.DeleteListEntriesByPurchaseID("PurchasesPartsDetail", _Purchase.PurchaseID);
                                
                                results.Add(GALMELIN_Operations.CreatePurchasesPartsRow(_Purchase.PurchaseID, _UpdatedPurchasesParts, "PurchasesParts"));
                                results.Add(GALMELIN_Operations.CreatePurchasesPartsDetailRow(_Purchase.PurchaseID, _UpdatedPurchasesParts, "PurchasesPartsDetail"));
                            }

                            int failureCount = 0;
                            string messageBox = string.Empty;

                            // An empty result string means success, so failureCount counts the
                            // failures. Zero failures allows the window to finish.
                            foreach (string r in results)
                                if (r != string.Empty)
                                    failureCount++;
                                else
                                    messageBox += string.Format("{0}\n\n", r);

                            // Only when every write succeeded does the purchase take the new list
                            // and the window close.
                            if (failureCount == 0)
                            {
                                _Purchase.Parts = _UpdatedPurchasesParts;

                                // The update email goes to the purchase contact, with every CC
                                // entry that has both a name and an address.
                                EmailData preOrderEmail = new EmailData
                                {
                                    ToList = new List<(string, string)> { (_Purchase.ContactName, _Purchase.ContactEmail) },
                                    Subject = "Purchase Parts Updated",
                                };
                                //Add cc contacts if necessary
                                if (_Purchase.CCList.Count > 0)
                                {
                                    foreach ((string, string) cc in _Purchase.CCList)
                                    {
                                        if (cc.Item1 != string.Empty && cc.Item2 != string.Empty)
                                        {
                                            preOrderEmail.CCList.Add((cc.Item1, cc.Item2));
                                        }
                                    }
                                }

                                EmailComposer ec = new EmailComposer(_MainWindow, _Purchase, preOrderEmail, false, string.Empty, false, string.Empty, string.Empty);

                                // The composer window is shown only for users whose class,
                                // uppercased, equals "QUAVIVAN". Other users close the window
                                // without it.
                                if (_MainWindow.UserInformation.UserClass.ToUpper() == "QUAVIVAN")
                                    ec.ShowDialog();

                                Close();
                            }
                        }
                    }
                }
                else
                {
                    // Save stays false, and the window stays open so the missing colors can be
                    // chosen.
                    MessageBox.Show("Cannot save because some of the parts require a color selection.", "Missing Colors Detected", MessageBoxButton.OK, MessageBoxImage.Hand);

                    Save = false;
                }
            }
            else
            {
                // Also reached when the registered row controls and the models differ in count.
                MessageBox.Show("There are no valid parts listed. Please add some valid parts to save.", "No Valid Parts Detected", MessageBoxButton.OK, MessageBoxImage.Hand);

                Save = false;
            }
        }
        private void ExitCommand_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Applies PartNumberTb's current text as the filter.
        /// </summary>
        private void FilterBtn_Click(object sender, RoutedEventArgs e)
        {
            FilterPartsLineItemStack();
        }

        /// <summary>
        /// Empties the search text and refilters, which makes every row visible again.
        /// SaveBtn_Click relies on this before reading the rows.
        /// </summary>
        private void ClearFilterBtn_Click(object sender, RoutedEventArgs e)
        {
            PartNumberTb.Text = string.Empty;
            FilterPartsLineItemStack();
        }
    }
}
