/*
 * Lets the user pick one item to add, either a purchase part (browsed by category or found by text
 * search) or a quote item grouped by category, and exposes the pick through Part. The constructor
 * loads the parts, from the main window cache or from the database, and fills the quote item
 * categories. After the first render, missing part images on disk are found and downloaded over
 * SFTP, with one progress window per file. Each selection handler builds a new PartsTableExt, so
 * the last selection before OK wins, while Cancel sets Part to null. Selecting a search result
 * sets the category and item combo boxes in turn, and their SelectionChanged handlers then do the
 * same work as a manual pick.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using PurchaseManager.DataStructures;
using PurchaseManager.UI.Helpers;
using PurchaseManager.Utilities;
using Utilities_m = PurchaseManager.Utilities.Utilities;

namespace PurchaseManager.UI
{
	/// <summary>
	/// Interaction logic for AddPartWindow.xaml
	/// </summary>
	public partial class AddPartWindow : Window
	{
		#region << Declarations >>
		// general
		public PartsTableExt Part { get { return _Part; } set { _Part = value; } }
		public string ErrorMessage { get; set; }
		// private
		private PartsTableExt _Part = new PartsTableExt();
		private MainWindow _MainWindow;
		/// <summary>
		/// Either the main window's own PartsDictionary instance or a dictionary loaded from the
		/// database. Lookups by part number scan the values instead of using the key.
		/// </summary>
		private Dictionary<string, PartsTableExt> _PurchasePartsDictionary = new();
		/// <summary>
		/// Quote item lists keyed by category name. The keys become the entries of
		/// QuoteItemsCategoryCb, so a selected entry's text is used directly as a key.
		/// </summary>
		private Dictionary<string, List<ComponentData>> _QuoteItemsDictionary = new();
		/// <summary>
		/// When false, parts whose upper-cased manufacturer is a key of _MainWindow.PQOnlyManuf are
		/// left out of category lists and searches, and the RD note stack is shown instead of the
		/// standard one.
		/// </summary>
		private bool _ShowPQOnlyParts = false;
		#endregion

		#region << Constructors >>
		/// <summary>
		/// A null qid throws when its keys are enumerated inside the try. The exception is only
		/// logged, so the quote item categories stay empty and the timing output is skipped.
		/// </summary>
		public AddPartWindow(MainWindow mw, Dictionary<string, List<ComponentData>> qid, bool showPQOnlyparts)
		{
			InitializeComponent();
			_MainWindow = mw;
			_ShowPQOnlyParts = showPQOnlyparts;
			if (!_ShowPQOnlyParts)
			{
				StandardNoteStack.Visibility = Visibility.Collapsed;
				RDNoteStack.Visibility = Visibility.Visible;
			}
			else
			{
				StandardNoteStack.Visibility = Visibility.Visible;
				RDNoteStack.Visibility = Visibility.Collapsed;
			}
			// The image column stays collapsed until PartsCb_SelectionChanged finds a local
			// thumbnail for the selected part and widens it to 300.
			ImageCol.Width = new GridLength(0);
			UpdateLayout();

			try
			{
				Stopwatch sw = new Stopwatch();
				// Timing runs only for the developer user; the same check further down stops the
				// watch and prints the elapsed seconds.
				if (mw.UserInformation.User_Name == PDU.Instance.DevUser) sw.Start();
				#region << Get Parts from Dictionary >>
				// An empty main window cache means the parts are loaded from the database. A null
				// result is retried once after a delay; if it is still null, the window opens with
				// no parts.
				if (_MainWindow.PartsDictionary.Count == 0)
				{
					_PurchasePartsDictionary = GALMELIN_Quavivan.GetPartsFromDatabase(false, PDU.Instance.PartsTableName);
					if (_PurchasePartsDictionary == null)
					{
						Utilities_m.ThreadDelay();
						// The null-coalescing fallback means a second failed load leaves an empty
						// dictionary, so later queries see no parts instead of throwing.
						_PurchasePartsDictionary = GALMELIN_Quavivan.GetPartsFromDatabase(false, PDU.Instance.PartsTableName) ?? new();
					}
				}
				else _PurchasePartsDictionary = _MainWindow.PartsDictionary;
				#endregion
				#region << Get QuoteItems from dictionary >>
				_QuoteItemsDictionary = qid;
				QuoteItemsStack.Visibility = Visibility.Collapsed;
				// Setting index 0 raises CategoryCb_SelectionChanged at once, which fills PartsCb
				// for the first category entry. That is why the parts dictionary has to be
				// assigned before this line.
				CategoryCb.SelectedIndex = 0;
				QuoteItemsCategoryCb.Items.Clear();
				foreach (string item in _QuoteItemsDictionary.Keys)
				{
					QuoteItemsCategoryCb.Items.Add(new ComboBoxItem() { Content = item, Foreground = System.Windows.Media.Brushes.DarkBlue, FontWeight = FontWeights.Normal });
				}
				// Added after the quote categories. QuoteItemsCategoryCb_SelectionChanged matches
				// its text case-insensitively and uses it to switch back to the parts view.
				QuoteItemsCategoryCb.Items.Add(new ComboBoxItem() { Content = "Purchase Parts", Foreground = System.Windows.Media.Brushes.DarkBlue, FontWeight = FontWeights.DemiBold });

				#endregion
				if (mw.UserInformation.User_Name == PDU.Instance.DevUser)
				{
					sw.Stop();
					double LoadTime = Math.Round(sw.Elapsed.TotalSeconds, 2);
					Console.WriteLine(string.Format("Opening the AddPartWindow took {0} seconds", LoadTime));
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
		}
		#endregion

		#region << Window Events >>
		/// <summary>
		/// Runs after the window is shown. GetPartsImagesAsNeeded is async void, so this handler
		/// returns at its first await while the downloads go on.
		/// </summary>
		private void Window_ContentRendered(object sender, EventArgs e)
		{
			// check for part images
			GetPartsImagesAsNeeded();
		}
		#endregion

		#region << Button Click Events >>
		/// <summary>
		/// Part is left as the last selection handler set it, or as the initial empty instance.
		/// </summary>
		private void OkBtn_Click(object sender, RoutedEventArgs e)
		{
			// keep the Part
			Close();
		}

		private void CancelBtn_Click(object sender, RoutedEventArgs e)
		{
			Part = null;
			Close();
		}
		#endregion

		#region << Quote Items combobox >>
		/// <summary>
		/// Fills QuoteItemsCb with "partnumber | name" entries for the selected category and stores
		/// each ComponentData in Tag for QuoteItemsCb_SelectionChanged. An unknown category gives
		/// an empty list, and a SelectedIndex of -1 makes the Items lookup throw, which is only
		/// logged.
		/// </summary>
		private void PopulateQuoteItemsCb()
		{
			try
			{
				QuoteItemsCb.Items.Clear();
				List<ComponentData> QuoteItems = new();
				string selection = ((QuoteItemsCategoryCb.Items[QuoteItemsCategoryCb.SelectedIndex] as ComboBoxItem).Content).ToString();
				if (QuoteItems.Count == 0 && _QuoteItemsDictionary.ContainsKey(selection))
				{
					QuoteItems = _QuoteItemsDictionary[selection];
				}
				foreach (ComponentData qi in QuoteItems)
				{
					// Entries whose part number contains "*" are never offered. The quote item
					// search applies the same filter.
					if (!qi.Partnumber.Contains("*"))
					{
						ComboBoxItem i = new ComboBoxItem()
						{
							Content = string.Format("{0} | {1}", qi.Partnumber, qi.Name),
							Tag = qi
						};
						QuoteItemsCb.Items.Add(i);
					}
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
		}

		private void QuoteItemsCategoryCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			try
			{
				if (sender is ComboBox)
				{
					var cb = sender as ComboBox;
					// Index -1 happens when the other handlers reset this combo in code, so those
					// resets re-enter here and do nothing.
					if (cb.SelectedIndex != -1)
					{
						string selection = ((cb.Items[cb.SelectedIndex] as ComboBoxItem).Content).ToString();
						CategoryCb.UpdateLayout();
						if (selection.ToUpper() != "PURCHASE PARTS") // QUOTE ITEMS
						{
							PopulateQuoteItemsCb();
						}
						else
						{
							// Setting CategoryCb to 0 refills PartsCb through its handler. Setting
							// this combo to -1 re-enters this handler, which then ignores the
							// event.
							CategoryCb.SelectedIndex = 0;
							PartsCb.SelectedIndex = -1;
							QuoteItemsCategoryCb.SelectedIndex = -1;
							QuoteItemsCb.Items.Clear();
							PartsStack.Visibility = Visibility.Visible;
							QuoteItemsStack.Visibility = Visibility.Collapsed;
						}
					}
				}

			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
		}

		/// <summary>
		/// Builds Part from the quote item's data, with an empty ID and no ItemID or sub-items.
		/// LeadTimeDays is the week count from GetLeadTimeForPartNumber times 7, e.g. 4 weeks gives
		/// 28, while LeadTime keeps the item's own text.
		/// </summary>
		private void QuoteItemsCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			try
			{
				if (sender is ComboBox)
				{
					var cb = sender as ComboBox;
					if (cb.SelectedIndex != -1)
					{
						var selItem = cb.Items[cb.SelectedIndex] as ComboBoxItem;
						if (selItem.Tag != null && selItem.Tag is ComponentData)
						{
							ComponentData selData = selItem.Tag as ComponentData;
							// set the Part
							DistributorCompanyExt distributor = _MainWindow.GetDistributorFromAbbrev(_MainWindow.UserInformation.Company_Abbrev);
							int leadTime = GetLeadTimeForPartNumber(distributor, selData.Partnumber);
							Part = new PartsTableExt()
							{
								ID = string.Empty,
								PartNumber = selData.Partnumber,
								Name = selData.Name,
								Description = selData.Name,
								Price = selData.Price,
								Weight = 0,
								Discount = selData.Discount,
								Manufacturer = selData.Manufacturer,
								Qty = 1,
								Color = string.Empty,
								Surcharge = selData.Surcharge,
								LeadTime = selData.LeadTime,
								LeadTimeDays = leadTime * 7
							};
						}
					}
				}

			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
		}
		#endregion

		#region << Part # combobox >>
		/// <summary>
		/// Any category other than "Quote Items" (compared upper-cased) fills PartsCb. "Quote
		/// Items" swaps the parts stack for the quote items stack and clears all three combo
		/// selections.
		/// </summary>
		private void CategoryCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			try
			{
				if (sender is ComboBox)
				{
					var cb = sender as ComboBox;
					if (cb.SelectedIndex != -1)
					{
						string selection = ((cb.Items[cb.SelectedIndex] as ComboBoxItem).Content).ToString();
						CategoryCb.UpdateLayout();
						if (selection.ToUpper() != "QUOTE ITEMS")
						{
							GetPartsFromDictionary(selection);
						}
						else
						{
							ImageCol.Width = new GridLength(0);
							PartsCb.SelectedIndex = -1;
							QuoteItemsCategoryCb.SelectedIndex = -1;
							// Resetting to -1 re-raises this handler, which returns at the index
							// check, so the stacks stay as set below.
							CategoryCb.SelectedIndex = -1;
							QuoteItemsCb.Items.Clear();
							PartsStack.Visibility = Visibility.Collapsed;
							QuoteItemsStack.Visibility = Visibility.Visible;
							UpdateLayout();
						}
					}
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
		}

		/// <summary>
		/// fill the parts combobox with the parts of the selected category
		/// from the parts dictionary
		/// </summary>
		/// <param name="selection">the selected category</param>
		private void GetPartsFromDictionary(string selection)
		{
			try
			{
				PartsCb.Items.Clear();
				#region << get the parts >>
				// The category match ignores case, and results are ordered by part number. If the
				// selection text contains "Sub-Items" (a case-sensitive check), the list is
				// replaced by "PARTS" category parts that have at least one sub-item.
				List<PartsTableExt> Parts = new();
				if (_ShowPQOnlyParts)
				{
					Parts = (from part in _PurchasePartsDictionary
							 where part.Value.Category.ToUpper() == selection.ToUpper()
							 orderby part.Value.PartNumber
							 select part.Value
					   ).ToList();
					// get any sub-itmes if this is a PARTS selection
					if (selection.Contains("Sub-Items"))
					{
						Parts = (from part in _PurchasePartsDictionary
								 where part.Value.Category.ToUpper() == "PARTS"
									&& part.Value.SubItemsExt.Count > 0
								 orderby part.Value.PartNumber
								 select part.Value
						   ).ToList();
					}
				}
				else
				{
					// Same queries as above, except that manufacturers found in PQOnlyManuf are
					// excluded. The manufacturer is upper-cased before the lookup.
					Parts = (from part in _PurchasePartsDictionary
							 where part.Value.Category.ToUpper() == selection.ToUpper()
								&& _MainWindow.PQOnlyManuf.ContainsKey(part.Value.Manufacturer.ToUpper()) == false
							 orderby part.Value.PartNumber
							 select part.Value
					   ).ToList();
					// get any sub-itmes if this is a PARTS selection
					if (selection.Contains("Sub-Items"))
					{
						Parts = (from part in _PurchasePartsDictionary
								 where part.Value.Category.ToUpper() == "PARTS"
									&& _MainWindow.PQOnlyManuf.ContainsKey(part.Value.Manufacturer.ToUpper()) == false
									&& part.Value.SubItemsExt.Count > 0
								 orderby part.Value.PartNumber
								 select part.Value
						   ).ToList();
					}
				}

				#endregion
				// Load the combobox
				foreach (PartsTableExt sel in Parts)
				{
					#region << StackPanel >>
					// Each entry is a horizontal StackPanel holding the part number TextBox first
					// and the description second. PartsCb_SelectionChanged reads Children[0] and
					// Children[1] by position, so this order must stay.
					StackPanel sp = new StackPanel() { Orientation = Orientation.Horizontal, Height = 24 };
					// The part number is blue when Thumbnail is neither empty nor "---", which is
					// the only marker shown for parts with an image name.
					TextBox pnTb = new TextBox()
					{
						Text = sel.PartNumber,
						IsHitTestVisible = false,
						IsReadOnly = true,
						MinWidth = 110,
						BorderThickness = new Thickness(0),
						Background = Brushes.Transparent,
						Foreground = sel.Thumbnail != string.Empty && sel.Thumbnail != "---" ? Brushes.Blue : Brushes.Black,
						HorizontalContentAlignment = HorizontalAlignment.Left
					};
					sp.Children.Add(pnTb);
					TextBox descTb = new TextBox()
					{
						Text = sel.Description,
						IsHitTestVisible = false,
						IsReadOnly = true,
						BorderThickness = new Thickness(0),
						Background = Brushes.Transparent,
						HorizontalContentAlignment = HorizontalAlignment.Left
					};
					sp.Children.Add(descTb);
					#endregion
					ComboBoxItem cbi = new ComboBoxItem() { Content = sp };
					PartsCb.Items.Add(cbi);
				}

			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
		}

		/// <summary>
		/// Finds the part by case-insensitive part number among the dictionary values. First()
		/// takes the earliest match, and no match throws, which is only logged. Each selection
		/// creates a new ItemID, and the copied sub-items point to it through ParentPartID.
		/// </summary>
		private void PartsCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			try
			{
				if (sender is ComboBox)
				{
					var cb = sender as ComboBox;
					if (cb.SelectedIndex != -1)
					{
						var selItem = cb.Items[cb.SelectedIndex] as ComboBoxItem;
						StackPanel sp = selItem.Content as StackPanel;
						string PartNumber = (sp.Children[0] as TextBox).Text;
						string Desc = (sp.Children[1] as TextBox).Text;
						IEnumerable<PartsTableExt> Parts = from part in _PurchasePartsDictionary
														   where part.Value.PartNumber.ToUpper() == PartNumber.ToUpper()
														   select part.Value;
						PartsTableExt sel = Parts.First();
						Part = new PartsTableExt()
						{
							ID = sel.ID,
							ItemID = Guid.NewGuid(),
							PartNumber = sel.PartNumber,
							Name = sel.Name,
							Description = sel.Description,
							LeadTime = sel.LeadTime,
							LeadTimeDays = sel.LeadTimeDays,
							Price = sel.Price,
							Weight = sel.Weight,
							Discount = sel.Discount,
							MaxQty = sel.MaxQty,
							Qty = 1,
							Color = string.Empty,
							Manufacturer = sel.Manufacturer,
							Material = sel.Material,
							Category = sel.Category,
							Selectable = sel.Selectable,
							Thumbnail = sel.Thumbnail,
							FullImage = sel.FullImage,
							Surcharge = sel.Surcharge,
							SubItemsExt = new()
						};
						// Folders are concatenated without separators, so KCD_IMAGES_Path needs a
						// trailing backslash. The folders are created so the File.Exists check
						// below runs against a real path.
						string imagesPartsDirectory = PDU.Instance.KCD_IMAGES_Path + @"PARTS\";
						if (!Directory.Exists(imagesPartsDirectory)) Directory.CreateDirectory(imagesPartsDirectory);
						string thumbnailDirectory = imagesPartsDirectory + @"THUMBNAIL\";
						if (!Directory.Exists(thumbnailDirectory)) Directory.CreateDirectory(thumbnailDirectory);

						#region << Display the image, if one is available >>
						string localThumbnailFile = thumbnailDirectory + sel.Thumbnail;
						bool gotImage = true;
						// An image is shown only when the thumbnail name is set, is not "---", and
						// the file is already on disk. Otherwise the image column is collapsed to
						// width 0.
						if (sel.Thumbnail != string.Empty && sel.Thumbnail != "---" && gotImage)
						{
							if (File.Exists(localThumbnailFile))
							{
								try
								{
									ImageCol.Width = new GridLength(300);
									//load the thumbnail (smaller by far)
									BitmapImage thumbnailBmp = new BitmapImage(new Uri(localThumbnailFile, UriKind.Absolute));
									PartImg.Source = thumbnailBmp;
								}
								catch (Exception ex2)
								{
									Console.WriteLine(ex2.Message);
								}
							}
							else ImageCol.Width = new GridLength(0);
						}
						else ImageCol.Width = new GridLength(0);
						#endregion

						// copy the sub-items
						foreach (PurchasesPartsDetailExt ppd in sel.SubItemsExt)
						{
							// Each sub-item is copied with PurchaseID and Color cleared and Qty
							// kept. The parent fields come from the new Part, so the copies belong
							// to this selection rather than to the dictionary entry.
							PurchasesPartsDetailExt newppd = new PurchasesPartsDetailExt()
							{
								ID = ppd.ID,
								PurchaseID = string.Empty,
								ParentPartID = Part.ItemID.ToString(),
								ParentPartNum = Part.PartNumber,
								PartNumber = ppd.PartNumber,
								Name = ppd.Name,
								Description = ppd.Description,
								Weight = ppd.Weight,
								Material = ppd.Material,
								Color = string.Empty,
								Qty = ppd.Qty,
								MSRP = ppd.MSRP,
								Discount = ppd.Discount,
								DistributorCost = ppd.DistributorCost,
								TotalCost = ppd.TotalCost
							};
							Part.SubItemsExt.Add(newppd);
						}
					}
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
		}
		#endregion

		#region << Search >>
		/// <summary>
		/// An empty search box only hides the results scroller. Otherwise the text is matched
		/// case-insensitively as a substring of category, part number, name or description, with
		/// the PQ-only manufacturer filter applied when _ShowPQOnlyParts is false.
		/// </summary>
		private void PartsSearchBtn_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (sender is Button)
				{
					// hide the scroller
					PartsSearchScroller.Visibility = Visibility.Collapsed;

					if (PartsSearchTb.Text != string.Empty)
					{
						#region << Parts List >>
						List<PartsTableExt> Parts = new();
						if (_ShowPQOnlyParts)
						{
							Parts = (from part in _PurchasePartsDictionary
									 where part.Value.Category.ToUpper().Contains(PartsSearchTb.Text.ToUpper())
												   || part.Value.PartNumber.ToUpper().Contains(PartsSearchTb.Text.ToUpper())
												   || part.Value.Name.ToUpper().Contains(PartsSearchTb.Text.ToUpper())
												   || part.Value.Description.ToUpper().Contains(PartsSearchTb.Text.ToUpper())
									 orderby part.Value.PartNumber
									 select part.Value
						   ).ToList();
						}
						else
						{
							Parts = (from part in _PurchasePartsDictionary
									 where !_MainWindow.PQOnlyManuf.ContainsKey(part.Value.Manufacturer.ToUpper()) &&
										    (part.Value.Category.ToUpper().Contains(PartsSearchTb.Text.ToUpper())
												   || part.Value.PartNumber.ToUpper().Contains(PartsSearchTb.Text.ToUpper())
												   || part.Value.Name.ToUpper().Contains(PartsSearchTb.Text.ToUpper())
											     || part.Value.Description.ToUpper().Contains(PartsSearchTb.Text.ToUpper()))
									 orderby part.Value.PartNumber
									 select part.Value
						   ).ToList();
						}
						#endregion
						if (Parts.Count > 0)
						{
							if (PDU.Instance.DebugBeep) Console.Beep();
							#region << Parts found >>
							// create a new layout for this
							ListView lv = new ListView()
							{
								Margin = new Thickness(0, 2, 0, 0),
								BorderThickness = new Thickness(0)
							};
							string formerCategory = string.Empty;
							foreach (PartsTableExt part in Parts)
							{
								// Tag holds "partnumber|category", which PartsLvi_Selected splits
								// on '|' to drive the category and parts combo boxes.
								ListViewItem lvi = new ListViewItem()
								{
									Height = 23,
									FontSize = 12,
									FontWeight = FontWeights.Normal,
									VerticalAlignment = VerticalAlignment.Top,
									Content = string.Format("[{0}] {1} - {2}\n", part.Category, part.PartNumber, part.Description),
									HorizontalAlignment = HorizontalAlignment.Left,
									VerticalContentAlignment = VerticalAlignment.Center,
									Margin = new Thickness(5, 0, 0, 0),
									Tag = string.Format("{0}|{1}", part.PartNumber, part.Category)
								};
								lvi.Selected += PartsLvi_Selected;
								lv.Items.Add(lvi);
							}
							PartsSearchScroller.Content = lv;
							PartsSearchScroller.Visibility = Visibility.Visible;
							#endregion
						}
						else
						{
							// No matches replaces the scroller content with a message instead of
							// an empty list.
							if (PDU.Instance.DebugBeep) Console.Beep(900, 40);
							#region << No parts found >>
							// create a new layout for this
							TextBox tb = new TextBox()
							{
								Text = "No parts found to match the search criteria.",
								Background = Brushes.Transparent,
								FontFamily = new FontFamily("Courier New"),
								FontWeight = FontWeights.Normal,
								FontSize = 11,
								BorderThickness = new Thickness(0),
								Foreground = Brushes.Black,
								Margin = new Thickness(5),
								HorizontalContentAlignment = HorizontalAlignment.Left,
								VerticalContentAlignment = VerticalAlignment.Top
							};
							PartsSearchScroller.Content = tb;
							PartsSearchScroller.Visibility = Visibility.Visible;
							#endregion
						}
					}
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
		}

		/// <summary>
		/// Selecting the category raises CategoryCb_SelectionChanged synchronously, which refills
		/// PartsCb. The part is then chosen only if the resulting category text equals the tag's
		/// category, so the refilled list is the correct one.
		/// </summary>
		private void PartsLvi_Selected(object sender, RoutedEventArgs e)
		{
			if (sender is ListViewItem && (sender as ListViewItem).Tag != null)
			{
				List<string> tagParts = ((sender as ListViewItem).Tag.ToString().Split(new Char[] { '|' })).ToList();
				string partNumber = tagParts[0].Trim();
				string parentCategory = tagParts[1].Trim();
				CategoryCb.SelectedIndex = Utilities_m.GetSelectedIndexFromTextValue(CategoryCb, parentCategory);
				UpdateLayout();
				string sel = ((CategoryCb.Items[CategoryCb.SelectedIndex] as ComboBoxItem).Content).ToString();
				if (sel.ToUpper() == parentCategory.ToUpper())
				{
					// Setting the index raises PartsCb_SelectionChanged, which builds Part and
					// shows the thumbnail exactly as a manual pick would.
					PartsCb.SelectedIndex = Utilities_m.GetSelectedIndexFromStackPanelValue(PartsCb, partNumber);
				}
			}
		}

		/// <summary>
		/// Searches every quote item list at once, matching category, part number or name but not
		/// description, and skips part numbers containing "*". If the dictionary holds no items,
		/// the scroller stays hidden and no message is shown.
		/// </summary>
		private void QuoteItemsSearchBtn_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (sender is Button)
				{
					// hide the scroller
					QuoteItemsSearchScroller.Visibility = Visibility.Collapsed;

					if (QuoteItemsSearchTb.Text != string.Empty)
					{
						#region << Quote Item List >>
						List<ComponentData> QuoteItems = new();

						foreach (var lst in _QuoteItemsDictionary.Values)
						{
							foreach (var qitem in lst)
							{
								QuoteItems.Add(qitem);
							}
						}
						if (QuoteItems.Count() > 0)
						{
							var items = from item in QuoteItems.Cast<ComponentData>()
											.Where(item => item.Category.ToUpper().Contains(QuoteItemsSearchTb.Text.ToUpper())
															|| item.Partnumber.ToUpper().Contains(QuoteItemsSearchTb.Text.ToUpper())
															|| item.Name.ToUpper().Contains(QuoteItemsSearchTb.Text.ToUpper()))
											.Where(item => !item.Partnumber.Contains("*"))
							   select item;
							if (items.Count() > 0)
							{
								if (PDU.Instance.DebugBeep) Console.Beep();
								// create a new layout for this
								ListView lv = new ListView()
								{
									Margin = new Thickness(0, 2, 0, 0),
									BorderThickness = new Thickness(0)
								};
								foreach (ComponentData qitem in items)
								{
									ListViewItem lvi = new ListViewItem()
									{
										Height = 23,
										FontSize = 12,
										FontWeight = FontWeights.Normal,
										VerticalAlignment = VerticalAlignment.Top,
										Content = string.Format("[{0}] {1} - {2}\n", qitem.Category, qitem.Partnumber, qitem.Name),
										HorizontalAlignment = HorizontalAlignment.Left,
										VerticalContentAlignment = VerticalAlignment.Center,
										Margin = new Thickness(5, 0, 0, 0),
										Tag = qitem
									};
									lvi.Selected += QuoteItemsLvi_Selected;
									lv.Items.Add(lvi);
								}
								QuoteItemsSearchScroller.Content = lv;
								QuoteItemsSearchScroller.Visibility = Visibility.Visible;
							}
							else
							{
								if (PDU.Instance.DebugBeep) Console.Beep(900, 40);
								// create a new layout for this
								TextBox tb = new TextBox()
								{
									Text = "No items found to match the search criteria.",
									Background = Brushes.Transparent,
									FontFamily = new FontFamily("Courier New"),
									FontWeight = FontWeights.Normal,
									FontSize = 11,
									BorderThickness = new Thickness(0),
									Foreground = Brushes.Black,
									Margin = new Thickness(5),
									HorizontalContentAlignment = HorizontalAlignment.Left,
									VerticalContentAlignment = VerticalAlignment.Top
								};
								QuoteItemsSearchScroller.Content = tb;
								QuoteItemsSearchScroller.Visibility = Visibility.Visible;
							}
						}
						#endregion
					}
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
		}

		/// <summary>
		/// Selecting the category repopulates QuoteItemsCb through its handler. Selecting the item
		/// then raises QuoteItemsCb_SelectionChanged, which sets Part.
		/// </summary>
		private void QuoteItemsLvi_Selected(object sender, RoutedEventArgs e)
		{
			if (sender is ListViewItem && (sender as ListViewItem).Tag != null)
			{
				ComponentData pSel = (sender as ListViewItem).Tag as ComponentData;
				QuoteItemsCategoryCb.SelectedIndex = Utilities_m.GetSelectedIndexFromTextValue(QuoteItemsCategoryCb, pSel.Category);
				QuoteItemsCb.SelectedIndex = Utilities_m.GetSelectedIndexFromQITextValue(QuoteItemsCb, pSel.Partnumber);
			}
		}

		private void ClearSearchBtn_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (sender is Button)
				{
					Button btn = sender as Button;
					// Tag values are set on the buttons; only "Parts" and "QuoteItems" act, and a
					// null Tag throws, which is only logged.
					switch (btn.Tag.ToString())
					{
						case "Parts":
							PartsSearchTb.Text = string.Empty;
							PartsSearchScroller.Content = null;
							PartsSearchScroller.Visibility = Visibility.Collapsed;
							break;
						case "QuoteItems":
							QuoteItemsSearchTb.Text = string.Empty;
							QuoteItemsSearchScroller.Content = null;
							QuoteItemsSearchScroller.Visibility = Visibility.Collapsed;
							break;
					}
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
		}
		#endregion

		#region << Check / Download Missing Images >>
		/// <summary>
		/// Creates the PARTS, THUMBNAIL and FULLIMAGE folders if needed, then collects a FileInfo
		/// for each named image not on disk. Returns true only when both lists are empty.
		/// </summary>
		private bool CheckPartsImages(out List<FileInfo> MissingThumbnails, out List<FileInfo> MissingFullImages)
		{
			MissingThumbnails = new List<FileInfo>();
			MissingFullImages = new List<FileInfo>();
			string imagesPartsDirectory = PDU.Instance.KCD_IMAGES_Path + @"PARTS\";
			if (!Directory.Exists(imagesPartsDirectory)) Directory.CreateDirectory(imagesPartsDirectory);
			string thumbnailDirectory = imagesPartsDirectory + @"THUMBNAIL\";
			if (!Directory.Exists(thumbnailDirectory)) Directory.CreateDirectory(thumbnailDirectory);
			string fullimageDirectory = imagesPartsDirectory + @"FULLIMAGE\";
			if (!Directory.Exists(fullimageDirectory)) Directory.CreateDirectory(fullimageDirectory);
			foreach (KeyValuePair<string, PartsTableExt> item in _PurchasePartsDictionary)
			{
				// check for empty
				if ((item.Value.Thumbnail == string.Empty || item.Value.Thumbnail == "---") &&
					 (item.Value.FullImage == string.Empty || item.Value.FullImage == "---"))
				{

				}
				else
				{
					// check for required Thumbnails and Images
					string localThumbnailFile = thumbnailDirectory + item.Value.Thumbnail;
					string localFullImageFile = fullimageDirectory + item.Value.FullImage;
					// "---" marks an image that does not exist, so it is never queued for
					// download.
					if (item.Value.Thumbnail != "---" && !File.Exists(localThumbnailFile)) MissingThumbnails.Add(new FileInfo(localThumbnailFile));
					if (item.Value.FullImage != "---" && !File.Exists(localFullImageFile)) MissingFullImages.Add(new FileInfo(localFullImageFile));
				}
			}
			if (MissingThumbnails.Count == 0 && MissingFullImages.Count == 0) return true;
			else return false;
		}

		/// <summary>
		/// Downloads the files one after another, each awaited before the next starts. Only each
		/// file's Name is passed, so it is fetched from sourcePath into destinationPath.
		/// </summary>
		private async Task DownloadFiles(List<FileInfo> FilesToDownload, string sourcePath, string destinationPath)
		{
			string _SFTP_Host = "<ENCRYPTED_SFTP_HOST>";
			// Host and login are decrypted at run time with the shared salt, and port 22 is the
			// standard SFTP port.
			SFTPCredentials creds = new SFTPCredentials()
			{
				Host = PlayDesignerData.UTILITIES.Security.Decrypt(_SFTP_Host, GALMELIN_Quavivan.Salt),
				Port = 22,
				UserName = PlayDesignerData.UTILITIES.Security.Decrypt("<ENCRYPTED_SFTP_USERNAME>", GALMELIN_Quavivan.Salt),
				Password = PlayDesignerData.UTILITIES.Security.Decrypt("<ENCRYPTED_SFTP_PASSWORD>", GALMELIN_Quavivan.Salt)
			};
			foreach (FileInfo fi in FilesToDownload)
			{
				// popup the progress window
				var progressWindow = new ProgressWindow($"Async Downloader", 520, 120)
				{
					Topmost = true
				};
				progressWindow.Show();
				progressWindow.UpdateText($"Downloading [{fi.Name}]");
				// Progress<int> is created on the UI thread, so its callback updates the progress
				// bar on that thread even when the downloader reports from elsewhere.
				Progress<int> progress = new Progress<int>((value)
					=> progressWindow.Progressbar.Value = value);

				await GTPWEBSRV1.SFTPDownloadFileAsync(creds, fi.Name, sourcePath, destinationPath, progress, progressWindow);

				// The size is logged only if the file now exists at the expected path.
				if (File.Exists(fi.FullName))
				{
					string filesize = Utilities_m.GetFileSizeTextFromLength(fi.Length);
					Console.WriteLine($"Downloading {fi.Name} ({filesize})");
				}
			}
		}

		/// <summary>
		/// Thumbnails are downloaded before full images, and the wait overlay is hidden after the
		/// last batch that ran. For example, 3 missing thumbnails and no full images hides it after
		/// the thumbnails, while no thumbnails and 2 full images hides it after the full images.
		/// </summary>
		private async void GetPartsImagesAsNeeded()
		{
			bool SpeechEnabled = false;
			if (!CheckPartsImages(out List<FileInfo> MissingThumbnails, out List<FileInfo> MissingFullImages))
			{
				#region << Download any missing images >>
				string partsDirectory = PDU.Instance.KCD_IMAGES_Path + @"PARTS\";
				string thumbnailDirectory = partsDirectory + @"THUMBNAIL\";
				string fullimageDirectory = partsDirectory + @"FULLIMAGE\";
				double LoadTime1 = 0;
				double LoadTime2 = 0;
				Stopwatch sw1 = new Stopwatch();
				Stopwatch sw2 = new Stopwatch();

				// this can be slow, so show a waiting icon
				WaitTb.Text = $"Downloading Images...\nPlease wait...";
				WaitBorder.Visibility = Visibility.Visible;
				if (SpeechEnabled) Speech.Say("Downloading images", 2);
				if (MissingThumbnails.Count != 0)
				{
					sw1.Start();
					await DownloadFiles(MissingThumbnails, "/IMAGES/PARTS/THUMBNAIL/", thumbnailDirectory);
					sw1.Stop();
					LoadTime1 = Math.Round(sw1.Elapsed.TotalSeconds, 2);
					Console.WriteLine($"Downloading Thumbnails took {LoadTime1} seconds");

					// Hide the overlay here only when no full images follow. Otherwise the full
					// image branch hides it.
					if (MissingFullImages.Count == 0)
					{
						// hide the waiting icon
						WaitTb.Text = $"Please Wait...";
						WaitBorder.Visibility = Visibility.Collapsed;
						if (SpeechEnabled) Speech.Say("Download Complete", 2);
					}
				}
				if(MissingFullImages.Count != 0)
				{
					sw2.Start();
					await DownloadFiles(MissingFullImages, "/IMAGES/PARTS/FULLIMAGE/", fullimageDirectory);
					sw2.Stop();
					LoadTime2 = Math.Round(sw2.Elapsed.TotalSeconds, 2);
					Console.WriteLine($"Downloading Full Images took {LoadTime2} seconds");
					// hide the waiting icon
					WaitTb.Text = $"Please Wait...";
					WaitBorder.Visibility = Visibility.Collapsed;
					if (SpeechEnabled) Speech.Say("Download Complete", 2);
				}
				#endregion
			}
		}
		#endregion

		#region << TextBox KeyDown Events >>
		/// <summary>
		/// Enter runs the search with the search button as sender, so the sender type check passes.
		/// The event argument is not read there, so null is enough.
		/// </summary>
		private void QuoteItemsSearchTb_KeyDown(object sender, KeyEventArgs e)
		{
			switch (e.Key)
			{
				case Key.Return:
					// call the search
					QuoteItemsSearchBtn_Click(QuoteItemsSearchBtn, null);
					e.Handled = true;
					break;
			}
		}

		private void PartsSearchTb_KeyDown(object sender, KeyEventArgs e)
		{
			switch (e.Key)
			{
				case Key.Return:
					// call the search
					PartsSearchBtn_Click(PartsSearchBtn, null);
					e.Handled = true;
					break;
			}
		}
		#endregion

		#region << Lead Times >>
		/// <summary>
		/// Returns a lead time in weeks. It looks first in PD_Pricing, then in the main window's
		/// parts, then in the main window's quote items, and otherwise returns the default. With a
		/// distributor override of 5, a part priced with the "Quavivan" description whose table
		/// value is "3" returns 5, raised to the part's MinLeadTime if that is higher.
		/// </summary>
		private int GetLeadTimeForPartNumber(DistributorCompanyExt distributor, string partNumber)
		{
			// PD_Pricing is loaded on first use, so the lookups below see the pricing entries.
			if (_MainWindow.PD_Pricing.Count == 0) Utilities.Utilities.GetPDPricing(_MainWindow);
			// The default is the "Quavivan" entry of the lead time table, converted to int. This
			// throws if that key is missing, and the caller's catch then leaves Part unchanged.
			int selectedLeadTime = Convert.ToInt32(_MainWindow.LeadTimesDictionary["Quavivan"].LeadTime);
			// -1 means the distributor has no override of its own.
			if (distributor.QuavivanLeadtime != -1) selectedLeadTime = distributor.QuavivanLeadtime;
			// check the Vault first, as this might have a different time in it
			if (_MainWindow.PD_Pricing.ContainsKey(partNumber))
			{
				int LeadTime = 0;
				string leadTimeDesc = _MainWindow.PD_Pricing[partNumber].LeadTime;
				if (_MainWindow.LeadTimesDictionary.ContainsKey(leadTimeDesc))
				{
					// A "Quavivan" lead time is replaced by the distributor value only when the
					// two differ. In both branches the part's MinLeadTime acts as a floor, e.g.
					// selected 4, min 6 gives 6.
					if (leadTimeDesc == "Quavivan" && _MainWindow.LeadTimesDictionary[leadTimeDesc].LeadTime != selectedLeadTime.ToString())
					{
						PlayDesignerPricingExt partDesc = _MainWindow.PD_Pricing[partNumber];
						LeadTime = selectedLeadTime;
						// use the Min Leadtime if needed
						if (partDesc.MinLeadTime > LeadTime) LeadTime = partDesc.MinLeadTime;
					}
					else
					{
						PlayDesignerPricingExt parentpartDesc = _MainWindow.PD_Pricing[partNumber];
						LeadTimes parentltd = _MainWindow.LeadTimesDictionary[leadTimeDesc];
						// Text that does not parse leaves LeadTime at 0, so the MinLeadTime floor
						// decides the result, e.g. min 2 gives 2.
						int.TryParse(parentltd.LeadTime, out LeadTime);
						// use the Min Leadtime if needed
						if (parentpartDesc.MinLeadTime > LeadTime) LeadTime = parentpartDesc.MinLeadTime;
					}
					return LeadTime;
				}
				else
				{
					PlayDesignerPricingExt partDesc = _MainWindow.PD_Pricing[partNumber];
					// The description is not a key of the lead time table, so it is parsed as a
					// number of weeks, e.g. "6" gives 6, then floored by MinLeadTime.
					int.TryParse(partDesc.LeadTime, out LeadTime);
					// use the Min Leadtime if needed
					if (partDesc.MinLeadTime > LeadTime) LeadTime = partDesc.MinLeadTime;
					return LeadTime;
				}
			}
			else
			{
				// set at the parent level
				if (_MainWindow.PartsDictionary.ContainsKey(partNumber))
				{
					int LeadTime = 0;
					string leadTimeDesc = _MainWindow.PartsDictionary[partNumber].LeadTime;
					double leadTimeDays = _MainWindow.PartsDictionary[partNumber].LeadTimeDays;
					if (_MainWindow.LeadTimesDictionary.ContainsKey(leadTimeDesc))
					{
						if (leadTimeDesc == "Quavivan" && _MainWindow.LeadTimesDictionary[leadTimeDesc].LeadTime != selectedLeadTime.ToString())
						{
							// The outer branch was entered because PD_Pricing lacks this key, so
							// the pricing entry is looked up without throwing and may be null.
							_MainWindow.PD_Pricing.TryGetValue(partNumber, out PlayDesignerPricingExt partDesc);
							LeadTime = selectedLeadTime;
							// use the Min Leadtime if needed
							if (partDesc != null && partDesc.MinLeadTime > LeadTime) LeadTime = partDesc.MinLeadTime;
						}
						else
						{
							// Days are converted to weeks with Convert.ToInt32, which rounds to
							// the nearest integer, e.g. 21 days gives 3 and 24 days (3.43) also
							// gives 3. Zero or fewer days returns 0.
							if (leadTimeDays > 0) LeadTime = Convert.ToInt32(leadTimeDays / 7); // weeks
						}
						return LeadTime; // weeks
					}
				}
				else
				{
					// there is a chance that this is a quoteitem, which can already have a time
					foreach (var quoteItems in _MainWindow.QuoteItemsDictionary.Values)
					{
						int LeadTime = 0;
						ComponentData cdata = null;
						foreach (var comp in quoteItems)
						{
							if (comp.Partnumber == partNumber) { cdata = comp; break; }
						}
						if (cdata != null)
						{
							string leadTimeDesc = cdata.LeadTime;
							double leadTimeDays = 0;
							if (_MainWindow.LeadTimesDictionary.ContainsKey(leadTimeDesc))
							{
								string sresult = _MainWindow.LeadTimesDictionary[leadTimeDesc].LeadTime;
								int iresult;
								Int32.TryParse(sresult, out iresult);
								// A table value that is 0 or does not parse falls back to the
								// selected default.
								if (iresult == 0) LeadTime = selectedLeadTime;
								else LeadTime = iresult;
							}
							else LeadTime = selectedLeadTime;
							return LeadTime;
						}
					}
				}
				// Reached when the part is found nowhere, or when its parts dictionary entry has a
				// lead time description missing from the table.
				return selectedLeadTime;
			}
		}
		#endregion
	}
}
