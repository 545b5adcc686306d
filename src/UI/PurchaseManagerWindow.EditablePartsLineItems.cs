/*
 * Builds the rows of the parts order panel at run time and starts a purchase entry from a saved
 * file. Two methods add an editable row for one parts item: they give the item a fresh Guid, copy
 * sizes and styles from template controls in the window, tag each editable box and the delete
 * button with that Guid, and add the item to the main window's PurchasesPartsDictionary under the
 * Guid string. The row, the control Tags and the stored item therefore share one key. A third
 * method adds a read-only sub-part row whose quantity is the item quantity times the parent
 * quantity, and it offers a color ComboBox when the material matches a colorable item. The last
 * method reads an XML file from the desktop. When tab data comes back, it loads the design file,
 * processes each tab in turn, clears the temporary tab dictionary and rebuilds the purchase
 * summary.
 */
using Microsoft.Win32;
using MimeKit;
using MimeKit.Utils;
using Newtonsoft.Json;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PlayDesignerData;
using PlayDesignerData.COLOR;
using PurchaseManager.DataStructures;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Media;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.ServiceProcess;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Xml.Linq;
using System.Xaml;
using Renci.SshNet;
using System.Xml.Schema;

namespace PurchaseManager.UI
{
    /// <summary>
    /// Interaction logic for PurchaseManagerWindow.xaml
    /// </summary>
    public partial class PurchaseManagerWindow : Window
    {
        /// <summary>
        /// Adds an editable row for a free-text part and returns the new Guid that keys both the
        /// row and the stored item. The item passed in has its ItemID, Category, PartNumber, Price,
        /// Discount and Manufacturer overwritten. A "HEADER" description is also replaced.
        /// </summary>
        private Guid CreateEditablePartsLineItem(PartsTableExt item)
        {
            // The header and instructions are shown when the first row is added; later calls find
            // them visible and skip this step.
            if (PartsOrderHeaderStack.Visibility != Visibility.Visible)
            {
                PartsOrderHeaderStack.Visibility = Visibility.Visible;
                PartsInstructionsTb.Visibility = Visibility.Visible;
            }
            // Orientation and margin come from PartsOrderTemplateStack, so generated rows are laid
            // out the same way as the template row.
            var itemStack = new StackPanel
            {
                Orientation = PartsOrderTemplateStack.Orientation,
                Margin = PartsOrderTemplateStack.Margin
            };
            // A new Guid is made on each call. It becomes the Tag of every editable control and of
            // the delete button, and, as a string, the row Tag and the dictionary key.
            item.ItemID = Guid.NewGuid();
            Brush lightGrayBrush = GraphicsHelper.Converter.GetBrushFromHexString("#FFEBEBEB");
            // The part number column is a fixed "---" placeholder. It is not hit-testable, is
            // read-only and is skipped by Tab, so the user cannot focus or change it.
            var PartsPartNumber = new TextBox
            {
                Text = "---"
                 ,
                BorderThickness = Parts_PartNumLblTb1.BorderThickness
                 ,
                FontWeight = Parts_PartNumLblTb1.FontWeight
                 ,
                Width = Parts_PartNumLblTb1.Width
                 ,
                Height = Parts_PartNumLblTb1.Height
                 ,
                Margin = Parts_PartNumLblTb1.Margin
                 ,
                Background = Parts_PartNumLblTb1.Background
                 ,
                VerticalContentAlignment = Parts_PartNumLblTb1.VerticalContentAlignment
                 ,
                IsHitTestVisible = false
                 ,
                IsReadOnly = true
                 ,
                IsTabStop = false
            };
            // Width comes from POParts_DescLblTb, while the other sizing and alignment values come
            // from Parts_DescLblTb1.
            var PartsDescription = new TextBox
            {
                Text = String.Empty,
                BorderThickness = Parts_DescLblTb1.BorderThickness,
                FontWeight = FontWeights.DemiBold,
                Width = POParts_DescLblTb.Width,
                Height = Parts_DescLblTb1.Height,
                Margin = Parts_DescLblTb1.Margin,
                Background = lightGrayBrush,
                VerticalContentAlignment = Parts_DescLblTb1.VerticalContentAlignment,
                IsHitTestVisible = true,
                IsReadOnly = false,
                IsTabStop = true,
                Tag = item.ItemID
            };
            // The handler is attached before Text is set. A non-empty description therefore raises
            // TextChanged once, because the box starts empty. That event fires before the item is
            // added to PurchasesPartsDictionary at the end of this method.
            PartsDescription.TextChanged += DescriptionTb_TextChanged;
            // The box shows the incoming description, while a "HEADER" item.Description is replaced
            // further down, so for that marker the box and the stored item can differ until the
            // user edits the text.
            PartsDescription.Text = item.Description;

            // Color is assigned in the initializer, before its handler is attached, so the
            // starting value raises no ColorTb_TextChanged call.
            var PartsColor = new TextBox
            {
                Text = item.Color,
                BorderThickness = Parts_ColorLblTb1.BorderThickness,
                FontWeight = Parts_ColorLblTb1.FontWeight,
                Width = Parts_ColorLblTb1.Width,
                Height = Parts_ColorLblTb1.Height,
                Margin = Parts_ColorLblTb1.Margin,
                Background = lightGrayBrush,
                VerticalContentAlignment = Parts_ColorLblTb1.VerticalContentAlignment,
                IsHitTestVisible = true,
                IsReadOnly = false,
                IsTabStop = true,
                Tag = item.ItemID
            };
            PartsColor.TextChanged += ColorTb_TextChanged;

            // Every new row starts with quantity 1. The box can be edited but is left out of the
            // Tab order.
            var PartsQty = new TextBox
            {
                Text = "1",
                BorderThickness = Parts_QtyLblTb1.BorderThickness,
                FontWeight = FontWeights.Normal,
                Width = Parts_QtyLblTb1.Width,
                Height = Parts_QtyLblTb1.Height,
                Margin = new Thickness(5, 0, 0, 0),
                Background = lightGrayBrush,
                VerticalContentAlignment = Parts_QtyLblTb1.VerticalContentAlignment,
                HorizontalContentAlignment = Parts_QtyLblTb1.HorizontalContentAlignment,
                IsHitTestVisible = true,
                IsReadOnly = false,
                IsTabStop = false,
                Tag = item.ItemID
            };
            PartsQty.TextChanged += QuantityTb_TextChanged;

            // The order of the children sets the column order: part number, description, color,
            // quantity, then the delete button when one is added.
            itemStack.Children.Add(PartsPartNumber);
            itemStack.Children.Add(PartsDescription);
            itemStack.Children.Add(PartsColor);
            itemStack.Children.Add(PartsQty);
            // The delete button copies the template DeletePartBtn but always has a red foreground.
            // Its Tag carries the row's Guid.
            var btn = new Button
            {
                Content = DeletePartBtn.Content,
                Style = DeletePartBtn.Style,
                BorderThickness = DeletePartBtn.BorderThickness,
                FontWeight = DeletePartBtn.FontWeight,
                Foreground = Brushes.Red,
                Width = DeletePartBtn.Width,
                Height = DeletePartBtn.Height,
                Margin = DeletePartBtn.Margin,
                Background = DeletePartBtn.Background,
                IsHitTestVisible = true,
                IsTabStop = false,
                Tag = item.ItemID
            };
            btn.Click += POP_DeleteButton_Click;
            // In review mode (_ReviewPurchase not null) the button is still built and wired, but
            // the row does not get it.
            if (_ReviewPurchase == null) itemStack.Children.Add(btn);
            // The row Tag is the Guid string, which is the same text used as the dictionary key
            // below.
            itemStack.Tag = item.ItemID.ToString();
            PartsOrderStack.Children.Add(itemStack);
            // Free-text rows get no catalogue data: category and part number become "---", and
            // price and discount become zero, whatever the caller passed.
            item.Category = "---";
            item.PartNumber = "---";
            // "HEADER" is a marker value. It is stored as "Part Request", and any other
            // description is kept.
            item.Description = item.Description == "HEADER" ? "Part Request" : item.Description;
            item.Price = 0;
            item.Discount = 0;
            // Manufacturer is always set to a fixed name here, while the question-row method
            // copies the label text into it.
            item.Manufacturer = "Contoso";
            // Dictionary.Add throws on a duplicate key. A fresh Guid on each call keeps the keys
            // distinct.
            _MainWindow.PurchasesPartsDictionary.Add(item.ItemID.ToString(), item);

            return item.ItemID;
        }

        /// <summary>
        /// Adds a question-style row whose layout depends on item.Description. "HEADER" gives a row
        /// of fixed Question, Answer, Color and Qty captions. "Part Number and Description:" gives
        /// a label, an editable answer box, a color box and a quantity box. Any other text gives
        /// only a label and an answer box. Returns the new Guid.
        /// </summary>
        private Guid CreateNewEditablePartsLineItem(PartsTableExt item)
        {
            if (PartsOrderHeaderStack.Visibility != Visibility.Visible)
            {
                PartsOrderHeaderStack.Visibility = Visibility.Visible;
                PartsInstructionsTb.Visibility = Visibility.Visible;
            }
            var itemStack = new StackPanel
            {
                Orientation = PartsOrderTemplateStack.Orientation,
                Margin = PartsOrderTemplateStack.Margin
            };
            item.ItemID = Guid.NewGuid();
            Brush lightGrayBrush = GraphicsHelper.Converter.GetBrushFromHexString("#FFEBEBEB");
            // The part number box is built as in the other method but Hidden, so it keeps its
            // column width and the later columns stay aligned with the header.
            var PartsPartNumber = new TextBox
            {
                Text = "---"
                ,
                BorderThickness = Parts_PartNumLblTb1.BorderThickness
                ,
                FontWeight = Parts_PartNumLblTb1.FontWeight
                ,
                Width = Parts_PartNumLblTb1.Width
                ,
                Height = Parts_PartNumLblTb1.Height
                ,
                Margin = Parts_PartNumLblTb1.Margin
                ,
                Background = Parts_PartNumLblTb1.Background
                ,
                VerticalContentAlignment = Parts_PartNumLblTb1.VerticalContentAlignment
                ,
                IsHitTestVisible = false
                ,
                IsReadOnly = true
                ,
                IsTabStop = false
                ,
                Visibility = Visibility.Hidden
            };
            // Here the description is a read-only label that shows the question text. It has no
            // Tag and no handler.
            var PartsDescription = new TextBox
            {
                Text = item.Description,
                BorderThickness = new Thickness(0),
                FontWeight = FontWeights.DemiBold,
                Width = 310,
                Height = 26,
                Margin = new Thickness(5, 0, 0, 0),
                Background = lightGrayBrush,
                HorizontalContentAlignment = HorizontalAlignment.Left,
                VerticalContentAlignment = VerticalAlignment.Center,
                IsHitTestVisible = false,
                IsReadOnly = true,
                IsTabStop = false
            };
            // The editable answer box starts empty and carries the row Guid. It uses
            // DescriptionTb_TextChanged, the same handler the description box uses in the other
            // method.
            var PartsManufacturer = new TextBox
            {
                Text = String.Empty,
                BorderThickness = new Thickness(0),
                FontWeight = FontWeights.Normal,
                Width = 400,
                Height = 26,
                Margin = new Thickness(5, 0, 0, 0),
                Background = lightGrayBrush,
                HorizontalContentAlignment = HorizontalAlignment.Left,
                VerticalContentAlignment = VerticalAlignment.Center,
                IsHitTestVisible = true,
                IsReadOnly = false,
                IsTabStop = true,
                Tag = item.ItemID
            };
            PartsManufacturer.TextChanged += DescriptionTb_TextChanged;

            // Color starts from item.Color and is set before its handler is attached, so the
            // starting value raises no handler call.
            var PartsColor = new TextBox
            {
                Text = item.Color
                ,
                BorderThickness = new Thickness(0)
                ,
                FontWeight = FontWeights.Normal
                ,
                Width = 100
                ,
                Height = 26
                ,
                Margin = new Thickness(5, 0, 0, 0)
                ,
                Background = lightGrayBrush
                ,
                HorizontalContentAlignment = HorizontalAlignment.Left
                ,
                VerticalContentAlignment = VerticalAlignment.Center
                ,
                IsHitTestVisible = true
                ,
                IsReadOnly = false
                ,
                IsTabStop = true
                ,
                Tag = item.ItemID
            };
            PartsColor.TextChanged += ColorTb_TextChanged;

            // Quantity starts at "1" and, like the color box, is added to the row only for the
            // part-number question.
            var PartsQty = new TextBox
            {
                Text = "1",
                BorderThickness = Parts_QtyLblTb1.BorderThickness,
                FontWeight = FontWeights.Normal,
                Width = Parts_QtyLblTb1.Width,
                Height = Parts_QtyLblTb1.Height,
                Margin = new Thickness(5, 0, 0, 0),
                Background = lightGrayBrush,
                VerticalContentAlignment = Parts_QtyLblTb1.VerticalContentAlignment,
                HorizontalContentAlignment = Parts_QtyLblTb1.HorizontalContentAlignment,
                IsHitTestVisible = true,
                IsReadOnly = false,
                IsTabStop = false,
                Tag = item.ItemID
            };
            PartsQty.TextChanged += QuantityTb_TextChanged;

            // Example: the description "Part Number and Description:" gives the columns part
            // number, label, answer, color and quantity. "Size:" gives only part number, label and
            // answer. "HEADER" takes the else branch instead.
            if (item.Description != "HEADER")
            {
                itemStack.Children.Add(PartsPartNumber);
                itemStack.Children.Add(PartsDescription);
                itemStack.Children.Add(PartsManufacturer);
                if(PartsDescription.Text == "Part Number and Description:"){
                    itemStack.Children.Add(PartsColor);
                    itemStack.Children.Add(PartsQty);
                }
            }
            else
            {
                // For a "HEADER" item the row is a caption line. Its four boxes are not
                // interactive and use widths that match the label, answer, color and quantity
                // columns (310, 400, 100 and the template quantity width).
                var PartsQuestion = new TextBox
                {
                    Text = "Question",
                    BorderThickness = new Thickness(0),
                    FontWeight = FontWeights.DemiBold,
                    Width = 310,
                    Height = 26,
                    Margin = new Thickness(5, 0, 0, 0),
                    Background = Brushes.LightGray,
                    HorizontalContentAlignment = HorizontalAlignment.Left,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    IsHitTestVisible = false,
                    IsReadOnly = true,
                    IsTabStop = false
                };
                itemStack.Children.Add(PartsQuestion);
                var PartsAnswer = new TextBox
                {
                    Text = "Answer",
                    BorderThickness = new Thickness(0),
                    FontWeight = FontWeights.DemiBold,
                    Width = 400,
                    Height = 26,
                    Margin = new Thickness(5, 0, 0, 0),
                    Background = Brushes.LightGray,
                    HorizontalContentAlignment = HorizontalAlignment.Left,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    IsHitTestVisible = false,
                    IsReadOnly = true,
                    IsTabStop = false
                };
                itemStack.Children.Add(PartsAnswer);
                var PartsColorL = new TextBox
                {
                    Text = "Color",
                    BorderThickness = new Thickness(0),
                    FontWeight = FontWeights.DemiBold,
                    Width = 100,
                    Height = 26,
                    Margin = new Thickness(5, 0, 0, 0),
                    Background = Brushes.LightGray,
                    HorizontalContentAlignment = HorizontalAlignment.Left,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    IsHitTestVisible = false,
                    IsReadOnly = true,
                    IsTabStop = false
                };
                itemStack.Children.Add(PartsColorL);
                var PartsQtyL = new TextBox
                {
                    Text = "Qty",
                    BorderThickness = new Thickness(0),
                    FontWeight = FontWeights.DemiBold,
                    Width = Parts_QtyLblTb1.Width,
                    Height = Parts_QtyLblTb1.Height,
                    Margin = new Thickness(5, 0, 0, 0),
                    Background = Brushes.LightGray,
                    VerticalContentAlignment = Parts_QtyLblTb1.VerticalContentAlignment,
                    HorizontalContentAlignment = Parts_QtyLblTb1.HorizontalContentAlignment,
                    IsHitTestVisible = false,
                    IsReadOnly = true,
                    IsTabStop = false
                };
                itemStack.Children.Add(PartsQtyL);
            }
            // The delete button is red only on the part-number row; every other row, including a
            // "HEADER" row, gets a black button.
            var btn = new Button
            {
                Content = DeletePartBtn.Content,
                Style = DeletePartBtn.Style,
                BorderThickness = DeletePartBtn.BorderThickness,
                FontWeight = DeletePartBtn.FontWeight,
                Foreground = (PartsDescription.Text == "Part Number and Description:") ? Brushes.Red : Brushes.Black,
                Width = DeletePartBtn.Width,
                Height = DeletePartBtn.Height,
                Margin = DeletePartBtn.Margin,
                Background = DeletePartBtn.Background,
                IsHitTestVisible = true,
                IsTabStop = false,
                Tag = item.ItemID
            };
            btn.Click += POP_DeleteButton_Click;
            // The review-mode rule is the same as in the other method: the button is built but not
            // added.
            if (_ReviewPurchase == null) itemStack.Children.Add(btn);
            itemStack.Tag = item.ItemID.ToString();
            PartsOrderStack.Children.Add(itemStack);
            item.Category = "---";
            item.PartNumber = "---";
            // Here a "HEADER" item is stored as "Part Request" and
            // any other description is cleared.
            item.Description = item.Description == "HEADER" ? "Part Request" : String.Empty;
            item.Price = 0;
            item.Discount = 0;
            // The label text becomes Manufacturer. For a "HEADER" item, Manufacturer is therefore
            // "HEADER" while Description becomes "Part Request". For "Size:", Manufacturer is
            // "Size:" and Description is empty.
            item.Manufacturer = PartsDescription.Text;
            // Each call registers a new Guid key, so Add does not meet a duplicate.
            _MainWindow.PurchasesPartsDictionary.Add(item.ItemID.ToString(), item);

            return item.ItemID;
        }

        /// <summary>
        /// Adds a read-only row for a sub-part. It creates no Guid and registers nothing. The row
        /// Tag is the ItemID passed in, so several rows can share one Tag. The plusminus flag only
        /// narrows the quantity box.
        /// </summary>
        private void CreateSubPartsLineItem(Double ParentPartQty, PurchasesPartsDetailExt item, Guid ItemID, bool plusminus)
        {
            // An item with an empty part number does not reveal the header. Any other part number
            // reveals it if it is not already visible.
            if (item.PartNumber != String.Empty && PartsOrderHeaderStack.Visibility != Visibility.Visible)
            {
                PartsOrderHeaderStack.Visibility = Visibility.Visible;
                PartsInstructionsTb.Visibility = Visibility.Visible;
            }
            // The shown quantity is the item quantity times ParentPartQty. For example, Qty 2 with
            // ParentPartQty 3 gives "6". The text comes from the double's ToString, so it follows
            // the current culture.
            var LineItemQty = (item.Qty * ParentPartQty).ToString();
            var itemStack = new StackPanel
            {
                Orientation = PartsOrderTemplateStack.Orientation,
                Margin = PartsOrderTemplateStack.Margin
            };
            // The part number box is indented by 10 and made 10 narrower, so the row's total width
            // matches the template column.
            var PartsPartNumber = new TextBox
            {
                Text = String.Format("{0}", item.PartNumber),
                BorderThickness = Parts_PartNumLblTb1.BorderThickness,
                FontWeight = FontWeights.Normal,
                Width = Parts_PartNumLblTb1.Width - 10,
                Height = Parts_PartNumLblTb1.Height,
                Margin = new Thickness(10, 0, 0, 0),
                Background = Parts_DescLblTb1.Background,
                VerticalContentAlignment = Parts_PartNumLblTb1.VerticalContentAlignment,
                IsHitTestVisible = Parts_PartNumLblTb1.IsHitTestVisible,
                IsReadOnly = true,
                IsTabStop = false
            };
            itemStack.Children.Add(PartsPartNumber);
            var PartsDescription = new TextBox
            {
                Text = item.Description,
                BorderThickness = Parts_DescLblTb1.BorderThickness,
                FontWeight = Parts_DescLblTb1.FontWeight,
                Width = POParts_DescLblTb.Width,
                Height = Parts_DescLblTb1.Height,
                Margin = Parts_DescLblTb1.Margin,
                Background = Parts_DescLblTb1.Background,
                VerticalContentAlignment = Parts_DescLblTb1.VerticalContentAlignment,
                IsHitTestVisible = Parts_DescLblTb1.IsHitTestVisible,
                IsReadOnly = true,
                IsTabStop = false
            };
            itemStack.Children.Add(PartsDescription);

            // The color picker's Tag holds the whole sub-part item rather than a Guid.
            var PartsColorcb = new ComboBox
            {
                BorderThickness = Parts_ColorLblTb1.BorderThickness,
                FontWeight = Parts_ColorLblTb1.FontWeight,
                Width = Parts_ColorLblTb1.Width,
                Height = Parts_ColorLblTb1.Height,
                Margin = Parts_ColorLblTb1.Margin,
                Background = Parts_ColorLblTb1.Background,
                VerticalContentAlignment = Parts_ColorLblTb1.VerticalContentAlignment,
                IsHitTestVisible = true,
                Tag = item
            };
            // In review mode the picker is shown but disabled.
            if (_ReviewPurchase != null) PartsColorcb.IsEnabled = false;
            Dictionary<string, int> matcolor = new Dictionary<string, int>();
            // A material that is neither empty nor "---" is looked up by prefix. If no colorable
            // item matches, no color control is added at all, and that row has one column fewer
            // than the others.
            if (item.Material != String.Empty && item.Material != "---")
            {
                var material = item.Material;
                
                var colorableItem = ColorManager.Instance.GetColorableItemByPrefix(material);

                if (colorableItem != null)
                {
                    // Colors are listed in the order of the dictionary's values. matcolor maps
                    // each FullName to its index in the list so that a stored color can be
                    // preselected. A FullName that appears twice would make Add throw.
                    var materialcolors = ColorManager.Instance.MaterialColorDictionary[colorableItem.Material].Values.ToList();
                    int i = 0;
                    foreach (MaterialColor color in materialcolors)
                    {
                        var PartsColorcbi = new ComboBoxItem
                        {
                            Content = color.FullName
                        };
                        matcolor.Add(color.FullName, i);
                        PartsColorcb.Items.Add(PartsColorcbi);
                        i++;
                    }

                    // The indexer throws KeyNotFoundException if a non-empty item.Color is not one
                    // of the listed names.
                    if (item.Color != String.Empty)
                    {
                        PartsColorcb.SelectedIndex = matcolor[item.Color];
                    }
                    // The handler is attached after the preselection, so setting the starting
                    // SelectedIndex does not reach SubPartColorCb_SelectionChanged.
                    PartsColorcb.SelectionChanged += SubPartColorCb_SelectionChanged;
                    itemStack.Children.Add(PartsColorcb);
                }
            }
            else
            {
                // Without a usable material, the color column is a read-only box that shows "---"
                // by default.
                var PartsColor = new TextBox
                {
                    Text = "---",
                    BorderThickness = Parts_ColorLblTb1.BorderThickness,
                    FontWeight = Parts_ColorLblTb1.FontWeight,
                    Width = Parts_ColorLblTb1.Width,
                    Height = Parts_ColorLblTb1.Height,
                    Margin = Parts_ColorLblTb1.Margin,
                    Background = Parts_ColorLblTb1.Background,
                    VerticalContentAlignment = Parts_ColorLblTb1.VerticalContentAlignment,
                    IsHitTestVisible = Parts_ColorLblTb1.IsHitTestVisible,
                    IsReadOnly = true,
                    IsTabStop = false
                };
                // The item's own color replaces "---" only when its Name contains "LineItem" or
                // its part number is empty.
                if (item.Name.Contains("LineItem") || item.PartNumber == String.Empty) PartsColor.Text = item.Color;
                itemStack.Children.Add(PartsColor);
            }

            // The right margin of 12 applies whether or not plusminus narrows the box.
            var PartsQtyMargin = new Thickness(5, 0, 12, 0);
            var PartsQty = new TextBox
            {
                Text = LineItemQty,
                BorderThickness = Parts_QtyLblTb1.BorderThickness,
                FontWeight = Parts_QtyLblTb1.FontWeight,
                Width = Parts_QtyLblTb1.Width,
                Height = Parts_QtyLblTb1.Height,
                Margin = PartsQtyMargin,
                Background = Parts_QtyLblTb1.Background,
                VerticalContentAlignment = Parts_QtyLblTb1.VerticalContentAlignment,
                HorizontalContentAlignment = Parts_QtyLblTb1.HorizontalContentAlignment,
                IsHitTestVisible = Parts_QtyLblTb1.IsHitTestVisible,
                IsReadOnly = true,
                IsTabStop = false
            };
            // With plusminus the quantity box is 13 narrower. For example, a template width of 60
            // becomes 47.
            if (plusminus) PartsQty.Width -= 13;
            itemStack.Children.Add(PartsQty);
            // The row Tag is the ItemID passed in as a string, the same form the editable rows use
            // for their own Guid.
            itemStack.Tag = ItemID.ToString();
            PartsOrderStack.Children.Add(itemStack);
        }

        /// <summary>
        /// Reads bedrockxelem.txt from the current user's desktop and parses its text as XML. If
        /// the file does not exist, nothing happens.
        /// </summary>
        public void CreatePurchaseDataEntry(DateTime timestamp, DataStructures.Component2D component2d)
        {
            var appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            var ordersFilePath = System.IO.Path.Combine(appDataPath, "bedrockxelem.txt");
            if (System.IO.File.Exists(ordersFilePath))
            {
                var plyJson = System.IO.File.ReadAllText(ordersFilePath);
                var purchaseOrderElems = XElement.Parse(plyJson);
                var purchaseOrderDict = new Dictionary<string, XElement>();
                var purchaseOrderElemsList = purchaseOrderDict.Values.ToList();
                var poIdsList = purchaseOrderDict.Keys.ToList();
                var planName = String.Format(poIdsList.First() + "|" + timestamp.ToString());
                var tabinfoDict = AddXElementToPurchase(planName, purchaseOrderDict.First().Value);
                // The tabs are processed only when at least one tab entry came back and the first
                // entry has a non-empty key.
                if (tabinfoDict.Count > 0 && tabinfoDict.First().Key != string.Empty)
                {
                    // The design file is loaded before the tab loop, and each tab pass is then
                    // given the same KCDFileName.
                    LoadFile(timestamp, KCDFileName, false, false);
                    var index = 0;
                    // Tabs are processed in the dictionary's enumeration order, with index
                    // counting up from 0 alongside each entry.
                    foreach (var tabinfo in tabinfoDict)
                    {
                        processDesignTabs(KCDFileName, index, timestamp, tabinfo, purchaseOrderElemsList, purchaseOrderDict);
                        index++;
                    }
                    // The temporary design-tab dictionary is cleared only after every tab has been
                    // processed, and then the summary is rebuilt.
                    _MainWindow.PurchasesDesignTabDictionaryTemp.Clear();
                    CreatePurchaseSummary(true);
                    // The height is raised by one and set back, so the window ends the same size
                    // before the scroller moves to the end.
                    this.Height += 1.0;
                    this.Height -= 1.0;
                    PurchaseScroller.ScrollToEnd();
                }
            }
        }
    }
}
