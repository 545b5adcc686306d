/*
 * Part of a WPF promo code window. It builds and edits rows of promo line items, jumps to the last
 * page of results, restores a used promo code, fills the market type list, and reads an encrypted
 * XML file into memory. Each line item row is a horizontal StackPanel whose Tag holds the
 * PromoLineItem it edits. Each control in the row points back to that panel through its own Tag,
 * so the shared handlers can find sibling controls and the data object. Rows exist only as
 * children of PromoItemsStack. Whether a row can be edited is fixed when the row is built, from
 * the promo's DateUsed value.
 */
using PlayDesignerData.XML;
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;
using SQLTables;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Net.Mail;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Linq;

namespace PurchaseManager.UI.Forms
{
    /// <summary>
    /// Interaction logic for ManagePromoCodes2.xaml
    /// </summary>
    public partial class ManagePromoCodes2 : Window
    {
        /// <summary>
        /// Moves to the final page by dividing the record count by the page size and rounding up.
        /// For example, 45 records with a page size of 20 give 2.25, which rounds up to page 3. The
        /// list is refreshed only when the page actually changes, so calling this while already on
        /// the last page does nothing.
        /// </summary>
        private void LastEntry()
        {
            // Working in doubles keeps the fractional part of the division, which Math.Ceiling
            // needs in order to count a partly filled last page.
            double dRecordCount = Convert.ToDouble(_RecordCount);
            double dPageSize = Convert.ToDouble(_PageSize);
            // With zero records the target page is 0. A page size of zero makes the result
            // infinite, or NaN when the count is also zero, and the Convert.ToInt32 calls below
            // then throw.
            double results = dRecordCount / dPageSize;
            double final = Math.Ceiling(results);
            if (final < results)
            {
                final++;
            }

            if (_PageNumber != Convert.ToInt32(final))
            {
                _PageNumber = Convert.ToInt32(final);
                RefreshListView(_PageNumber);
            }
        }

        /// <summary>
        /// Acts only when RestorePromoBtn.Tag is set, and only after the user confirms. It writes
        /// "---" into the usage columns of the promo's row. CreatePromoLineitem treats that same
        /// marker as unused, so the promo's line items become editable again.
        /// </summary>
        private void RestorePromoBtn_Click(object sender, RoutedEventArgs e)
        {
            if (RestorePromoBtn.Tag != null)
            {
                // promo may be null. In that case the prompt shows an empty code and no database
                // update is made, but DateUsedTb is still cleared on Yes.
                PromoCodeDataExt promo = GetPromoCodeDataFromDetails(true);
                string strMsg = string.Format("Are you sure you want to Restore the\nPromo Code {0} ?", promo?.PromoCode);
                MessageBoxResult result = MessageBox.Show(strMsg, "Restore Promo Code", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    DateUsedTb.Text = string.Empty;
                    if (promo != null)
                    {
                        // Each column is updated by its own call, matching the row on its
                        // PromoCode column. CancelDetail runs only after all three calls have
                        // returned.
                        Utilities.GALMELIN_Operations.UpdateTableField("PromoCodes", "UsedBy", "---", "PromoCode", promo.PromoCode);
                        Utilities.GALMELIN_Operations.UpdateTableField("PromoCodes", "DateUsed", "---", "PromoCode", promo.PromoCode);
                        Utilities.GALMELIN_Operations.UpdateTableField("PromoCodes", "PurchaseID", "---", "PromoCode", promo.PromoCode);
                        CancelDetail();
                    }
                }
            }
        }

        /// <summary>
        /// Builds one editable row and appends it to PromoItemsStack. Column widths and alignments
        /// are copied from the header controls so the rows line up under them. A row is editable
        /// when promo is null (a newly added item) or when its DateUsed is empty or "---". A null
        /// DateUsed counts as used. Non-editable rows are read-only, ignore the mouse, and get no
        /// delete button.
        /// </summary>
        private void CreatePromoLineitem(PromoLineItem lineitem, PromoCodeDataExt promo)
        {
            bool enabled = promo == null || promo.DateUsed == string.Empty || promo.DateUsed == "---";

            // The panel's Tag is the link from every control in the row back to the PromoLineItem
            // being edited.
            StackPanel sp = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
                Margin = new Thickness(5, 0, 0, 0),
                Tag = lineitem
            };

            // Name tells TextItem_TextChanged which field changed, and Tag = sp lets that handler
            // reach the row.
            TextBox tb1 = new TextBox()
            {
                Name = "itemNumber",
                Text = lineitem.ItemNumber,
                Width = ItemNumberTb.Width,
                Height = 23,
                FontSize = 11.0,
                FontWeight = FontWeights.Normal,
                FontFamily = new FontFamily(_LineItemFont),
                Foreground = System.Windows.Media.Brushes.Black,
                Margin = new Thickness(0, 0, 0, 0),
                BorderBrush = Brushes.LightGray,
                BorderThickness = new Thickness(1),
                HorizontalContentAlignment = ItemNumberTb.HorizontalContentAlignment,
                VerticalContentAlignment = VerticalAlignment.Center,
                IsReadOnly = !enabled,
                IsHitTestVisible = enabled,
                Tag = sp
            };
            tb1.TextChanged += TextItem_TextChanged;
            // The order in which children are added matters. TextItem_TextChanged reads them by
            // position: 0 item number, 1 description, 2 quantity, 3 type, 4 percent, 5 amount.
            sp.Children.Add(tb1);

            // A left margin of -1 overlaps this box's border with the previous box's border, so
            // neighbouring boxes share a single line.
            TextBox tb2 = new TextBox()
            {
                Name = "itemDescription",
                Text = lineitem.ItemDescription,
                Width = ItemDescriptionTb.Width,
                Height = 23,
                FontSize = 11.0,
                FontWeight = FontWeights.Normal,
                FontFamily = new FontFamily(_LineItemFont),
                Foreground = System.Windows.Media.Brushes.Black,
                Margin = new Thickness(-1, 0, 0, 0),
                BorderBrush = Brushes.LightGray,
                BorderThickness = new Thickness(1),
                HorizontalContentAlignment = ItemDescriptionTb.HorizontalContentAlignment,
                VerticalContentAlignment = VerticalAlignment.Center,
                Background = System.Windows.Media.Brushes.Transparent,
                IsReadOnly = !enabled,
                IsHitTestVisible = enabled,
                Tag = sp
            };
            tb2.TextChanged += TextItem_TextChanged;
            sp.Children.Add(tb2);

            // A quantity of zero or less is shown as an empty box rather than "0".
            TextBox tb3 = new TextBox()
            {
                Name = "itemQty",
                Text = (lineitem.ItemQty > 0 ? lineitem.ItemQty.ToString() : ""),
                Width = ItemQtyTb.Width,
                Height = 23,
                FontSize = 11.0,
                FontWeight = FontWeights.Normal,
                FontFamily = new FontFamily(_LineItemFont),
                Foreground = System.Windows.Media.Brushes.Black,
                Margin = new Thickness(-1, 0, 0, 0),
                BorderBrush = Brushes.LightGray,
                BorderThickness = new Thickness(1),
                HorizontalContentAlignment = ItemQtyTb.HorizontalContentAlignment,
                VerticalContentAlignment = VerticalAlignment.Center,
                Background = System.Windows.Media.Brushes.Transparent,
                IsReadOnly = !enabled,
                IsHitTestVisible = enabled,
                Tag = sp
            };
            tb3.TextChanged += TextItem_TextChanged;
            sp.Children.Add(tb3);

            // The type combo has no Name and does not use TextItem_TextChanged. Its edits go
            // through ItemTypeCb_SelectionChanged instead.
            ComboBox cb1 = new ComboBox()
            {
                Width = ItemTypeTb.Width,
                Height = 23,
                FontSize = 11.0,
                FontWeight = FontWeights.Normal,
                FontFamily = new FontFamily(_LineItemFont),
                Foreground = System.Windows.Media.Brushes.Black,
                Margin = new Thickness(-1, 0, 0, 0),
                BorderBrush = Brushes.LightGray,
                BorderThickness = new Thickness(1),
                HorizontalContentAlignment = ItemTypeTb.HorizontalContentAlignment,
                VerticalContentAlignment = VerticalAlignment.Center,
                Background = System.Windows.Media.Brushes.Transparent,
                IsReadOnly = !enabled,
                IsHitTestVisible = enabled,
                Tag = sp
            };

            List<string> lstTypes = new List<string>() { "STRUCTURE", "FREESTANDING", "FITNESS_EQUIPMENT", "SWINGS", "SITE_FURNISHINGS" };
            foreach (string type in lstTypes)
            {
                cb1.Items.Add(new ComboBoxItem() { Content = type });
            }
            // ItemType is upper-cased to match the list entries, and a null ItemType throws here.
            // The selection handler is attached only after this initial selection, so setting it
            // does not write back into the item.
            cb1.SelectedIndex = Utilities.Utilities.GetSelectedIndexFromTextValue(cb1, lineitem.ItemType.ToUpper());
            cb1.SelectionChanged += ItemTypeCb_SelectionChanged;
            sp.Children.Add(cb1);

            TextBox tb4 = new TextBox()
            {
                Name = "itemPercent",
                Text = lineitem.ItemDiscountPercent,
                Width = ItemPercentTb.Width,
                Height = 23,
                FontSize = 11.0,
                FontWeight = FontWeights.Normal,
                FontFamily = new FontFamily(_LineItemFont),
                Foreground = System.Windows.Media.Brushes.Black,
                Margin = new Thickness(-1, 0, 0, 0),
                BorderBrush = Brushes.LightGray,
                BorderThickness = new Thickness(1),
                HorizontalContentAlignment = ItemPercentTb.HorizontalContentAlignment,
                VerticalContentAlignment = VerticalAlignment.Center,
                Background = System.Windows.Media.Brushes.Transparent,
                IsReadOnly = !enabled,
                IsHitTestVisible = enabled,
                Tag = sp
            };
            tb4.TextChanged += TextItem_TextChanged;
            sp.Children.Add(tb4);

            TextBox tb5 = new TextBox()
            {
                Name = "itemAmount",
                Text = lineitem.ItemDiscountAmount,
                Width = ItemAmountTb.Width,
                Height = 23,
                FontSize = 11.0,
                FontWeight = FontWeights.Normal,
                FontFamily = new FontFamily(_LineItemFont),
                Foreground = System.Windows.Media.Brushes.Black,
                Margin = new Thickness(-1, 0, 0, 0),
                BorderBrush = Brushes.LightGray,
                BorderThickness = new Thickness(1),
                HorizontalContentAlignment = ItemAmountTb.HorizontalContentAlignment,
                VerticalContentAlignment = VerticalAlignment.Center,
                Background = System.Windows.Media.Brushes.Transparent,
                IsReadOnly = !enabled,
                IsHitTestVisible = enabled,
                Tag = sp
            };
            tb5.TextChanged += TextItem_TextChanged;
            sp.Children.Add(tb5);

            if (enabled)
            {
                // The button's Tag is a two-element list, panel first and item second, which
                // DeleteItemBtn_Click reads by index.
                Button db = new Button()
                {
                    Content = DeleteItemBtn.Content,
                    Margin = new Thickness(5, 0, 0, 0),
                    FontSize = DeleteItemBtn.FontSize,
                    FontFamily = new FontFamily("Segoe MDL2 Assets"),
                    Width = DeleteItemBtn.Width,
                    Height = DeleteItemBtn.Height,
                    Style = DeleteItemBtn.Style,
                    ToolTip = DeleteItemBtn.ToolTip,
                    Tag = new List<object>() { sp, lineitem }
                };
                db.Click += DeleteItemBtn_Click;
                sp.Children.Add(db);
            }

            PromoItemsStack.Children.Add(sp);
        }

        /// <summary>
        /// Writes the chosen type's text into the PromoLineItem held by the combo's row. It expects
        /// an item to be selected, since cb.Items is indexed by SelectedIndex.
        /// </summary>
        private void ItemTypeCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ComboBox)
            {
                ComboBox cb = sender as ComboBox;
                if (cb != null)
                {
                    // The combo was added directly to the row panel's Children, so its Parent is
                    // that panel.
                    StackPanel sp = cb.Parent is StackPanel ? cb.Parent as StackPanel : null;
                    if (sp != null && sp.Tag is PromoLineItem)
                    {
                        PromoLineItem lineitem = (sp.Tag as PromoLineItem);
                        lineitem.ItemType = (cb.Items[cb.SelectedIndex] as ComboBoxItem).Content.ToString();
                    }
                }
            }
        }

        /// <summary>
        /// After confirmation, removes the row panel from PromoItemsStack. The PromoLineItem is
        /// referenced only through that panel and the button, so it leaves the list along with the
        /// row.
        /// </summary>
        private void DeleteItemBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                if ((sender as Button).Tag != null && (sender as Button).Tag is List<object>)
                {
                    List<object> tag = (sender as Button).Tag as List<object>;
                    StackPanel sp = tag[0] as StackPanel;
                    PromoLineItem lineitem = tag[1] as PromoLineItem;
                    string strMsg = string.Format("Are you sure you want to delete {0}?", lineitem.ItemNumber);
                    MessageBoxResult result = MessageBox.Show(strMsg, "Delete Promo Item", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (result == MessageBoxResult.Yes)
                    {
                        PromoItemsStack.Children.Remove(sp);
                    }
                }
            }
        }

        /// <summary>
        /// Shared by the five text boxes of every row. It finds the row through the box's Tag,
        /// picks the field from the box's Name, and writes the cleaned text into the row's
        /// PromoLineItem.
        /// </summary>
        private void TextItem_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is TextBox)
            {
                TextBox tb = sender as TextBox;

                StackPanel sp = tb.Tag as StackPanel;
                // Sibling controls are found by the position in which CreatePromoLineitem added
                // them.
                TextBox tbItemNumber = (sp.Children[0] as TextBox);
                TextBox tbItemDescription = (sp.Children[1] as TextBox);
                TextBox tbItemQty = (sp.Children[2] as TextBox);
                ComboBox cbItemType = (sp.Children[3] as ComboBox);
                TextBox tbPercent = (sp.Children[4] as TextBox);
                TextBox tbAmount = (sp.Children[5] as TextBox);

                PromoLineItem lineitem = sp.Tag as PromoLineItem;

                string itemNumber = string.Empty;
                string itemDesc = string.Empty;
                string itemQty = string.Empty;
                string itemPercent = string.Empty;
                string itemAmount = string.Empty;

                switch (tb.Name)
                {
                    case "itemNumber":
                        itemNumber = tb.Text;
                        lineitem.ItemNumber = itemNumber;
                        break;
                    case "itemDescription":
                        itemDesc = tb.Text;
                        lineitem.ItemDescription = itemDesc;
                        break;
                    case "itemQty":
                        // When int.TryParse rejects the cleaned text, for example an empty string
                        // or a value beyond the int range, the quantity is stored as 0.
                        itemQty = Utilities.StringUtilities.RemoveNonNumericCharacters(tb.Text);
                        if (!int.TryParse(itemQty, out int qty)) { qty = 0; }
                        lineitem.ItemQty = qty;
                        // Replaces what the user typed with the cleaned text.
                        tb.Text = itemQty.ToString();
                        tb.UpdateLayout();
                        break;
                    case "itemPercent":
                        itemPercent = Utilities.StringUtilities.RemoveNonNumericCharacters(tb.Text, "%");
                        lineitem.ItemDiscountPercent = itemPercent;
                        // Percent and amount are alternatives, so typing a percent clears the
                        // amount box. The handler is detached during the clear; otherwise the
                        // amount case would run and in turn clear the percent box being typed in.
                        tbAmount.TextChanged -= TextItem_TextChanged;
                        tbAmount.Text = string.Empty;
                        tbAmount.TextChanged += TextItem_TextChanged;
                        tb.Text = itemPercent;
                        tb.UpdateLayout();
                        // Replacing Text moves the caret. After the first character it is put back
                        // at the end so the next keystroke appends.
                        if (tb.Text.Length == 1)
                        {
                            tb.SelectionStart = tb.Text.Length;
                            tb.SelectionLength = 0;
                        }
                        break;
                    case "itemAmount":
                        itemAmount = Utilities.StringUtilities.RemoveNonNumericCharacters(tb.Text, "$");
                        lineitem.ItemDiscountAmount = itemAmount;
                        // Same exclusivity as the percent case, in the other direction: typing an
                        // amount clears the percent box without re-entering this handler.
                        tbPercent.TextChanged -= TextItem_TextChanged;
                        tbPercent.Text = string.Empty;
                        tbPercent.TextChanged += TextItem_TextChanged;
                        tb.Text = itemAmount;
                        tb.UpdateLayout();
                        if (tb.Text.Length == 1)
                        {
                            tb.SelectionStart = tb.Text.Length;
                            tb.SelectionLength = 0;
                        }
                        tb.UpdateLayout();
                        break;
                    default:
                        break;
                }
                // lineitem is the same object read from sp.Tag, so the panel keeps holding the
                // edited item.
                sp.Tag = lineitem;
            }
        }

        private void AddStructureBtn_Click(object sender, RoutedEventArgs e)
        {
            // A null promo makes the new row editable and gives it a delete button.
            CreatePromoLineitem(new PromoLineItem(), null);
        }

        /// <summary>
        /// After confirmation, removes every row at once, together with the line items held in the
        /// panels' Tags.
        /// </summary>
        private void DeleteAllItemsBtn_Click(object sender, RoutedEventArgs e)
        {
            string strMsg = string.Format("Are you sure you want to delete all items?", 0);
            MessageBoxResult result = MessageBox.Show(strMsg, "Delete Promo Items", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                PromoItemsStack.Children.Clear();
            }
        }

        /// <summary>
        /// Rebuilds the market type list. When loadFromDatabase is true, it first reloads the main
        /// window's ProjectTypes list, which is shared with that window; otherwise it reuses
        /// whatever that list already holds. Only types with Active equal to 1 are offered.
        /// </summary>
        private void PopulatecbMarketType(bool loadFromDatabase)
        {
            cbMarketType.Items.Clear();
            if (loadFromDatabase) _MainWindow.ProjectTypes = PurchaseManager.Utilities.GALMELIN_Quavivan.GetAllListTypesFromDatabase("ProjectType");

            foreach (ListType listtype in _MainWindow.ProjectTypes)
            {
                if (listtype.Active == 1)
                {
                    ComboBoxItem item = new ComboBoxItem()
                    {
                        Content = listtype.Type
                    };
                    cbMarketType.Items.Add(item);
                }
            }
        }

        private void cbMarketType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
        /// <summary>
        /// These properties pass straight through to their backing fields, with no copying or
        /// validation.
        /// </summary>
        public System.Xml.Linq.XDocument XMLxDocument { get => _XMLxDocument; set => _XMLxDocument = value; }

        public List<PlayDesignerData.DesignTabCounts> DesignTabCountsList { get => _DesignTabCountsList; set => _DesignTabCountsList = value; }

        public Dictionary<string, ReplacementLogData> ReplacementLogXML { get => _ReplacementLogXML; set => _ReplacementLogXML = value; }
        public List<Dictionary<string, PurchaseManager.DataStructures.Component2D>> DesignTabComponentList { get => _DesignTabComponentList; set => _DesignTabComponentList = value; }

        private List<string> ReadTxtListFromFile(string filepath)
        {
            // Reads every line of the file into a new list. This throws if the file cannot be
            // opened.
            return File.ReadAllLines(filepath).ToList();
        }

        /// <summary>
        /// Decrypts the file with Rijndael and parses the plaintext as XML, all in memory.
        /// UnicodeEncoding yields two bytes per character of salt, and the same byte array is
        /// passed as both key and IV. The IV must match the default 128-bit block, which an
        /// 8-character salt (16 bytes) does. A wrong salt typically shows up as a
        /// CryptographicException while the last block is read.
        /// </summary>
        private XDocument DecryptKCDToMemory(string filename, string salt)
        {
            var unicode = new UnicodeEncoding();
            byte[] key = unicode.GetBytes(salt);

            using (var fsInput = new FileStream(filename, FileMode.Open))
            {
                var rmCrypto = new RijndaelManaged();

                var cs = new CryptoStream(fsInput,
                    rmCrypto.CreateDecryptor(key, key),
                    CryptoStreamMode.Read);

                // The decrypted bytes are copied one at a time into a MemoryStream, so the XML can
                // be parsed after the file is closed.
                MemoryStream stream = new MemoryStream();
                int data;
                while ((data = cs.ReadByte()) != -1)
                    stream.WriteByte((byte)data);

                cs.Close();
                fsInput.Close();

                // Rewinding is needed because XDocument.Load reads from the stream's current
                // position, which is at the end after the copy.
                stream.Position = 0;
                return XDocument.Load(stream);
            }
        }

    }
}
