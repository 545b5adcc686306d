/*
 * Supports the promo code window: looking up part prices, loading component drawings from XAML
 * files, importing promo line items from a KCD file, applying a discount percent to rows by
 * category, filtering and paging the promo code list, editing expiration fields, and charting
 * promo code counts per company. Most handlers read the window's text boxes and check boxes and
 * write results back into them. RefreshListView replaces the shared promo code dictionary and
 * repaints one page of it. GraphPromoData builds a separate modal window of bars through
 * CreateBarforPromoItem and keeps the bar panel and zoom label in fields.
 */
using Newtonsoft.Json;
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xaml;
using static System.Net.Mime.MediaTypeNames;

namespace PurchaseManager.UI.Forms
{
    /// <summary>
    /// Interaction logic for ManagePromoCodes2.xaml
    /// </summary>
    public partial class ManagePromoCodes2 : Window
    {
        public double GetPriceForPart(string partnumber)
        {
            // 99999 is returned when the part number is not in PD_Pricing or the lookup throws, so
            // callers always get a number.
            double ret = 99999;

            try
            {
                if (_MainWindow.PD_Pricing.ContainsKey(partnumber))
                    ret = _MainWindow.PD_Pricing[partnumber].Price;

            }
            catch (Exception ex) { Console.WriteLine($"GetPriceForPart (partnumber) Error: {ex.Message}"); }

            return ret;
        }

        public Component2D LoadComponent2D(string fileName, string LibraryPath)
        {
            try
            {
                string sCategory = String.Empty;
                // An empty file name or one not in ComponentDataDictionary returns null without
                // touching the disk.
                if ((fileName != string.Empty) && (ComponentDataDictionary.Instance.ContainsKey(fileName)))
                {
                    sCategory = ComponentDataDictionary.Instance[fileName].Family;
                    // LibraryPath is joined by plain concatenation, so it must end with a
                    // separator: "C:\Lib\" with family "Slides" and file "S100" gives
                    // "C:\Lib\Slides\S100\S100.xaml".
                    string path = (LibraryPath) + string.Format(@"{0}\{1}\{1}.xaml", sCategory, fileName);
                    if (System.IO.File.Exists(path))
                    {
                        string xml = System.IO.File.ReadAllText(path);

                        // The two whole-word replacements rewrite older namespace names in the
                        // XAML so XamlReader can resolve the types in
                        // PurchaseManager.DataStructures; the second replacement relies on the
                        // first having already renamed Data_Structures.
                        string namespace1 = SafeReplace(xml, "Data_Structures", "DataStructures", true);
                        string namespace2 = SafeReplace(namespace1, "clr-namespace:PlayDesigner.DataStructures;assembly=PlayDesigner", "clr-namespace:PurchaseManager.DataStructures;assembly=PurchaseManager", true);
                        byte[] byteArray = Encoding.UTF8.GetBytes(namespace2);
                        System.IO.MemoryStream stream = new System.IO.MemoryStream(byteArray);
                        // The cast assumes the file's root element is a Component2D; any other
                        // root, or bad XAML, throws and the catch returns null.
                        Component2D component = (Component2D)System.Windows.Markup.XamlReader.Load(stream);

                        // Each positive support length is lengthened by 3, for example "12"
                        // becomes "15"; zero or negative lengths stay as they are, and a
                        // non-numeric length throws, so the whole load returns null.
                        foreach (FootingPoint fp in component.FootingPoints)
                        {
                            double SupportHeight = System.Convert.ToDouble(fp.SupportLength);
                            if (SupportHeight > 0)
                                fp.SupportLength = (SupportHeight + 3).ToString();
                        }

                        // FileName is set from the argument, so it overrides any value stored in
                        // the file.
                        component.FileName = fileName;
                        return component;
                    }
                    else
                        return null;
                }
                else
                    return null;
            }
            catch (Exception ex)
            {
                Console.WriteLine($@"{"LoadComponent2D"}" + "\n" + $@"{ex.Message}"); 
                return null;
            }
        }

        public static string SafeReplace(string input, string find, string replace, bool matchWholeWord)
        {
            try
            {
                // With matchWholeWord the pattern is wrapped in \b boundaries, so
                // "Data_Structures" matches only as a whole word and not inside a longer
                // identifier.
                string textToFind = matchWholeWord ? string.Format(@"\b{0}\b", find) : find;
                return System.Text.RegularExpressions.Regex.Replace(input, textToFind, replace);
            }
            catch (Exception ex)
            {
                // On a regex failure the result is an empty string rather than the input, so a
                // caller such as LoadComponent2D gets text that XamlReader cannot load and ends up
                // returning null.
                Console.WriteLine($@"{"SafeReplace"}" + "\n" + $@"{ex.Message}"); 
                return string.Empty;
            }
        }

        private void ImportFromKCDBtn_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new System.Windows.Forms.OpenFileDialog()
            {
                Multiselect = false,
                Filter = "KCD Files |*.kcd",
                RestoreDirectory = true
            };
            // The dialog result is ignored; a cancelled dialog leaves FileName empty, and the
            // check below uses that instead.
            dialog.ShowDialog();

            if (dialog.FileName != string.Empty)
            {
                string fName = dialog.FileName;
                List<PromoLineItem> lineItems = ReadKCDFile(fName);

                if (lineItems != null && lineItems.Count > 0)
                {
                    foreach (PromoLineItem li in lineItems)
                    {
                        // Each imported item is added as its own promo line, passing null as the
                        // second argument.
                        CreatePromoLineitem(li, null);
                    }
                }
            }
        }

        private void ApplyDiscountBtn_Click(object sender, RoutedEventArgs e)
        {
            // The discount TextBox is assumed to be the fifth child of every row StackPanel in
            // PromoItemsStack; changing the row layout means changing this index.
            int ItemDiscountIndex = 4;

            //All Items Selected
            if (StructuresChkBox.IsChecked == true && FreestandingChkBox.IsChecked == true && FitnessEquipmentChkBox.IsChecked == true && SwingsChkBox.IsChecked == true && SiteFurnishingsChkBox.IsChecked == true)
            {
                foreach (var sp in PromoItemsStack.Children)
                {
                    StackPanel itemStack = sp as StackPanel;
                    TextBox tbDiscount = itemStack.Children[ItemDiscountIndex] as TextBox;
                    // The percent is trimmed and suffixed, so " 15 " is written as "15%".
                    tbDiscount.Text = ApplyPercentTb.Text.Trim() + "%";
                }
            }
            //No Items Selected
            else if (StructuresChkBox.IsChecked == false && FreestandingChkBox.IsChecked == false && FitnessEquipmentChkBox.IsChecked == false && SwingsChkBox.IsChecked == false && SiteFurnishingsChkBox.IsChecked == false)
            {
                foreach (var sp in PromoItemsStack.Children)
                {
                    StackPanel itemStack = sp as StackPanel;
                    TextBox tbDiscount = itemStack.Children[ItemDiscountIndex] as TextBox;
                    // With no category checked, every row's discount is cleared rather than left
                    // as it was.
                    tbDiscount.Text = "";
                }
            }
            //Else Some Checked
            else
            {
                // Only rows tagged with a PromoLineItem are updated, matched case-insensitively on
                // ItemType against the checked categories; rows of an unchecked category keep
                // their current discount.
                foreach (var sp in PromoItemsStack.Children)
                {
                    if (sp is StackPanel && (sp as StackPanel).Tag is PromoLineItem && ((sp as StackPanel).Tag as PromoLineItem).ItemType.ToUpper() == "STRUCTURE" && StructuresChkBox.IsChecked == true)
                    {
                        StackPanel itemStack = sp as StackPanel;
                        TextBox tbDiscount = itemStack.Children[ItemDiscountIndex] as TextBox;
                        tbDiscount.Text = ApplyPercentTb.Text.Trim() + "%";
                    }
                    if (sp is StackPanel && (sp as StackPanel).Tag is PromoLineItem && ((sp as StackPanel).Tag as PromoLineItem).ItemType.ToUpper() == "FREESTANDING" && FreestandingChkBox.IsChecked == true)
                    {
                        StackPanel itemStack = sp as StackPanel;
                        TextBox tbDiscount = itemStack.Children[ItemDiscountIndex] as TextBox;
                        tbDiscount.Text = ApplyPercentTb.Text.Trim() + "%";
                    }
                    if (sp is StackPanel && (sp as StackPanel).Tag is PromoLineItem && ((sp as StackPanel).Tag as PromoLineItem).ItemType.ToUpper() == "FITNESS_EQUIPMENT" && FitnessEquipmentChkBox.IsChecked == true)
                    {
                        StackPanel itemStack = sp as StackPanel;
                        TextBox tbDiscount = itemStack.Children[ItemDiscountIndex] as TextBox;
                        tbDiscount.Text = ApplyPercentTb.Text.Trim() + "%";
                    }
                    if (sp is StackPanel && (sp as StackPanel).Tag is PromoLineItem && ((sp as StackPanel).Tag as PromoLineItem).ItemType.ToUpper() == "SWINGS" && SwingsChkBox.IsChecked == true)
                    {
                        StackPanel itemStack = sp as StackPanel;
                        TextBox tbDiscount = itemStack.Children[ItemDiscountIndex] as TextBox;
                        tbDiscount.Text = ApplyPercentTb.Text.Trim() + "%";
                    }
                    if (sp is StackPanel && (sp as StackPanel).Tag is PromoLineItem && ((sp as StackPanel).Tag as PromoLineItem).ItemType.ToUpper() == "SITE_FURNISHINGS" && SiteFurnishingsChkBox.IsChecked == true)
                    {
                        StackPanel itemStack = sp as StackPanel;
                        TextBox tbDiscount = itemStack.Children[ItemDiscountIndex] as TextBox;
                        tbDiscount.Text = ApplyPercentTb.Text.Trim() + "%";
                    }
                }
            }
        }

        private void ToggleSelectionsBtn_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag picks the action, so one handler can serve both buttons; any other
            // Tag does nothing.
            if (sender is Button && (sender as Button).Tag != null && (sender as Button).Tag.ToString() == "CheckAll")
            {
                //Check all boxes
                SetDiscountCheckboxes(true);
            }
            else if (sender is Button && (sender as Button).Tag != null && (sender as Button).Tag.ToString() == "UnCheckAll")
            {
                //Uncheck all boxes
                SetDiscountCheckboxes(false);
            }
        }

        private void SearchBtn_Click(object sender, RoutedEventArgs e)
        {
            // A new search starts on page 1, because the earlier page number may not exist in the
            // new result set.
            _PageNumber = 1;
            RefreshListView(_PageNumber);
        }

        private void RefreshListView(int pageNumber)
        {
            // SelectionBoxItem is the text currently shown in the status combo box and is passed
            // on as the status filter.
            string promoStatus = StatusFilterCb.SelectionBoxItem.ToString();
            string distributor = "None";
            // The test is on Company_Name but the abbreviation is what gets sent; without a
            // distributor the filter becomes "All", so the initial "None" is always overwritten.
            if (_Distributor != null && _Distributor.Company_Name != string.Empty) { distributor = _Distributor.Company_Name_Abbrev; }
            else { distributor = "All"; }

            var promos = GALMELIN_Operations.GetPromoCodesFromDatabase2("PromoCodes", ProjectNameSearchTb.Text.Trim(), PromoCodeSearchTb.Text.Trim(), StructureNumSearchTb.Text.Trim(), distributor, promoStatus, false);

            // A null result keeps the previous dictionary and the list on screen unchanged.
            if (promos != null)
            {
                _PromoCodeDictionary = promos;
                PopulatePromoCodesData(pageNumber); 
            }
        }


        private void RefreshBtn_Click(object sender, RoutedEventArgs e)
        {
            // Unlike a search, a refresh keeps the current page and the current filters.
            RefreshListView(_PageNumber);
        }

        private void ExpirePromoBtn_Click(object sender, RoutedEventArgs e)
        {
            string Message = String.Format("Set this promo code to expire?");
            MessageBoxResult result = MessageBox.Show(Message, "Expire Promo Code", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                // The time comes from the SQL Server clock rather than the local machine, so
                // expirations match server timestamps; only the text box is set here and nothing
                // is written to the database.
                string currentDateTime = GALMELIN_Operations.GetSQLServerTime().ToString();
                DateExpiredTb.Text = currentDateTime;
            }
        }

        private void RemoveExpirationBtn_Click(object sender, RoutedEventArgs e)
        {
            string Message = String.Format("Remove the expiration on this promo code?");
            MessageBoxResult result = MessageBox.Show(Message, "Remove Expiration", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                // "---" is the text shown for a promo code with no expiration.
                DateExpiredTb.Text = "---";
            }
        }

        private void CalcExpirationDateBtn_Click(object sender, RoutedEventArgs e)
        {
            DateTime dateCreated = new DateTime();
            // If either parse fails, TryParse leaves the default value, DateTime.MinValue or 0
            // days, so bad input yields a date instead of an error; 30 days adds thirty days to
            // the created date, and a negative count moves it earlier.
            DateTime.TryParse(DateCreatedTb.Text.Trim(), out dateCreated);
            
            double expiratioNDays = 0;
            double.TryParse(ExpirationDaysTb.Text.Trim(), out expiratioNDays);

            ExpirationDateTb.Text = dateCreated.AddDays(expiratioNDays).ToShortDateString();
        }

        private void InfoGraphBtn_Click(object sender, RoutedEventArgs e)
        {
            GraphPromoData();
        }

        private void GraphPromoData(string projectName = "", string promoCode = "", string structureNum = "")
        {

            // The chart ignores the window's filters: all distributors, an empty status and the
            // given optional filters, which InfoGraphBtn leaves empty.
            var promoData = GALMELIN_Operations.GetPromoCodesFromDatabase2("PromoCodes", projectName.Trim(), promoCode.Trim(), structureNum.Trim(), "All", "", false).Values.ToList();
            if (promoData.Any())
            {
                var colors = new List<Brush> { Brushes.Red, Brushes.Orange, Brushes.Yellow, Brushes.LawnGreen, Brushes.LightGreen, Brushes.LightBlue, Brushes.SkyBlue, Brushes.DeepSkyBlue, Brushes.CornflowerBlue, Brushes.MediumPurple, Brushes.Violet, Brushes.Pink, Brushes.Aquamarine };

                // The bar panel is kept in a field, not a local, so other members of the class can
                // reach the chart after it is built.
                _hStack = new StackPanel{Orientation = Orientation.Horizontal};
                double highestCount = 0;

                // This is a deferred query, so each foreach below regroups the data; the groups
                // come out in descending count order.
                var groupedData = promoData.GroupBy(p => p.CompanyAbbrev)
                                           .OrderByDescending(g => g.Count())
                                           .Select(g => new { Company = g.Key, Count = g.Count() });


                foreach (var group in groupedData)
                {
                    // Because there is at least one promo, highestCount is at least 1, which keeps
                    // the bar height division in CreateBarforPromoItem from dividing by zero.
                    if (group.Count > highestCount) highestCount = group.Count;
                }

                int colorIndex = 0;
                foreach (var group in groupedData)
                {
                    // Companies with fewer than 10 codes are gray; colorIndex still advances for
                    // them, so the colored bars skip palette entries, and the 14th bar wraps back
                    // to red.
                    var barColor = group.Count >= 10 ? colors[colorIndex % colors.Count] : Brushes.Gray;
                    CreateBarforPromoItem(group, _hStack, highestCount, barColor);
                    colorIndex++;
                }

                Grid parentGrid = new Grid
                {
                    Margin = new Thickness(5)
                };

                parentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                parentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                // Bars sit side by side in the horizontal panel, so many companies scroll
                // sideways; height is capped at 650.
                ScrollViewer scrollViewer = new ScrollViewer
                {
                    HorizontalScrollBarVisibility = ScrollBarVisibility.Visible,
                    VerticalScrollBarVisibility = ScrollBarVisibility.Hidden,
                    MaxHeight = 650
                };

                scrollViewer.Content = _hStack;

                Grid.SetRow(scrollViewer, 0);
                parentGrid.Children.Add(scrollViewer);

                // Zoom controls
                StackPanel zoomControls = new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    Margin = new Thickness(10)
                };
                RepeatButton zoomInButton = new RepeatButton
                {
                    Content = "\xE109",
                    FontFamily = new FontFamily("Segoe MDL2 Assets"),
                    Foreground = Brushes.Black,
                    BorderThickness = new Thickness(0),
                    Width = 25,
                    Height = 26,
                    Margin = new Thickness(15, 0, 0, 0),
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    FontSize = 11,
                    ToolTip = "Zoom In"
                };
                zoomInButton.Style = CreateButtonStyle();
                zoomInButton.Click += ZoomInBtn_Click;

                RepeatButton zoomOutButton = new RepeatButton
                {
                    Content = "\xE108",
                    FontFamily = new FontFamily("Segoe MDL2 Assets"),
                    Foreground = Brushes.Black,
                    BorderThickness = new Thickness(0),
                    Width = 25,
                    Height = 26,
                    Margin = new Thickness(5, 0, 0, 0),
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    FontSize = 11,
                    ToolTip = "Zoom Out"
                };
                zoomOutButton.Style = CreateButtonStyle();
                zoomOutButton.Click += ZoomOutBtn_Click;

                // The zoom label starts at 100% and is kept in a field so that other members can
                // update it.
                _zoomLabel = new Label
                {
                    Content = "100%",
                    Margin = new Thickness(10, 0, 0, 0),
                    VerticalAlignment = VerticalAlignment.Center
                };
                zoomControls.Children.Add(zoomInButton);
                zoomControls.Children.Add(zoomOutButton);
                zoomControls.Children.Add(_zoomLabel);
                Grid.SetRow(zoomControls, 1);
                parentGrid.Children.Add(zoomControls);

                // New window
                Window barChartWindow = new Window
                {
                    Width = 1000,
                    MaxWidth = 1000,
                    MinWidth = 880,
                    Height = Math.Min(highestCount * 20 + 110, 700),
                    MaxHeight = 700,
                    MinHeight = 300,
                    WindowStartupLocation = WindowStartupLocation.CenterScreen,
                    Title = "Promo Codes by Company",
                    Topmost = true
                };

                barChartWindow.Content = parentGrid;
                // ShowDialog blocks this handler until the chart window closes.
                barChartWindow.ShowDialog();
            }
            else
            {
                MessageBox.Show("No promo code data found with the specified filters.");
            }
        }
       
        /// <summary>
        /// company is an anonymous-type group from GraphPromoData, read through dynamic for its
        /// Company and Count members.
        /// </summary>
        private void CreateBarforPromoItem(dynamic company, StackPanel stackPanel, double highestCount, Brush color)
        {
            // The fixed 600 height gives every bar the same baseline, so bars of different lengths
            // line up at the bottom of the chart.
            var stackPanelGrid = new Grid { Margin = new Thickness(5), Height = 600 };
            stackPanelGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            stackPanelGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var bar = new Rectangle
            {
                Width = 50,
                Height = ((company.Count / highestCount) * 550),
                Fill = color,
                Stroke = Brushes.Black,
                StrokeThickness = 1,
                VerticalAlignment = VerticalAlignment.Bottom
            };

            // The label shows the company abbreviation and its count on two lines, wrapped to the
            // bar's 50 width.
            var textBlock = new TextBlock
            {
                Text = $"{company.Company}\n{company.Count}",
                TextAlignment = TextAlignment.Center,
                Width = 50,
                TextWrapping = TextWrapping.Wrap
            };
            Grid.SetRow(bar, 0);
            stackPanelGrid.Children.Add(bar);

            // Set grid row and add to parent grid
            Grid.SetRow(textBlock, 1);
            stackPanelGrid.Children.Add(textBlock);

            stackPanel.Children.Add(stackPanelGrid);
        }
    }
}
