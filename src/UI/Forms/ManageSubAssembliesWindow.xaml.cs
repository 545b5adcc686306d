/*
 * Shows PlayDesigner subassemblies as a paged list and lets a user with the ManageSubAssemblies
 * permission edit, add and delete their sub-component rows. InitializeSQLData loads the component
 * XML, the roto data and the two database tables into dictionaries, then ApplyFilter and
 * PopulateComponentsListView build one ListViewItem per priced subassembly. Selecting a row runs
 * DisplaySubComponentData, which fills the details pane and builds one editable StackPanel per
 * sub-component through CreateLineItem. The save and delete handlers read those panels back by
 * child index, so the panel layout is state they share. After every database write the
 * dictionaries are reloaded from the tables and the list is rebuilt.
 */
using GraphicsHelper;
using Newtonsoft.Json;
using PlayDesignerData.ROTO;
using PurchaseManager.DataStructures;
using PurchaseManager.UI.Helpers;
using PurchaseManager.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;

namespace PurchaseManager.UI.Forms
{
	/// <summary>
	/// Interaction logic for ManageSubAssembliesWindow.xaml
	/// </summary>
	public partial class ManageSubAssembliesWindow : Window
	{
		/// <summary>
		/// These static paths are defaults shared by every instance of the window. The constructor
		/// overwrites _SupportPath with the main window's support path, so the instance paths below
		/// are recomputed there.
		/// </summary>
		private static string ApplicationDataLocal = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
		private static string _SupportPath = ApplicationDataLocal + @"PlayDesigner\SUPPORT\";
		/// <summary>
		/// Maps a logical name to an XML file name under the support folder. The field initializer
		/// and the constructor both read the ComponentData entry.
		/// </summary>
		private static Dictionary<string, string> XML_Filenames = new Dictionary<string, string> { { "ComponentData", "ComponentData.xml" }, { "ColorData", "ColorData.xml" } };

		/// <summary>
		/// Built from the static default when the instance is created, before the constructor
		/// replaces _SupportPath. That is why the constructor rebuilds this path and _LibraryPath.
		/// </summary>
		private string _ComponentDataPath = _SupportPath + XML_Filenames["ComponentData"];
		/// <summary>
		/// Root of the component library. Pictures and 3D files are looked up beneath it as
		/// Family\FileName\FileName.jpg and Family\FileName\FileName-3D.XAML.
		/// </summary>
		private string _LibraryPath = _SupportPath + @"LIBRARY\";
		/// <summary>
		/// Flat list from GetPlayDesignerSubAssembliesList. Deletes search it by exact
		/// SubAssemblyPN and remove each entry once its delete succeeds.
		/// </summary>
		private List<PlayDesignerSubAssemblies> _PD_SubAssemblies = new List<PlayDesignerSubAssemblies>();
		/// <summary>
		/// The filtered, sorted list behind the current list view. Paging takes slices of it, and
		/// _RecordCount holds its size.
		/// </summary>
		private List<PlayDesignerSubAssemblies> _SubAssembliesList = new List<PlayDesignerSubAssemblies>();
		/// <summary>
		/// Subassemblies with their SubComponentList, keyed by part number. It supplies the list
		/// rows and the details pane, and on save it decides between replacing an existing
		/// subassembly and inserting a new one.
		/// </summary>
		private Dictionary<string, PlayDesignerSubAssemblies> PD_SubAssembliesDictionary = new Dictionary<string, PlayDesignerSubAssemblies>();
		/// <summary>
		/// Sub-components keyed by part number. Lookups in this window try AX_PartNumber first and
		/// PartNumber second.
		/// </summary>
		private Dictionary<string, PlayDesignerSubComponents> PD_SubComponentsDictionary = new Dictionary<string, PlayDesignerSubComponents>();
		private BitmapImage _SourceImage = new BitmapImage();
		private int _ImageWidth = 640;
		private int _ImageHeight = 394;
		private double _AspectRatio = 0;
		/// <summary>
		/// Restored onto SubDataScroller whenever edit mode ends. Edit mode paints the scroller
		/// light blue.
		/// </summary>
		private Brush SubDataScrollerBackground = Converter.GetBrushFromHexString("#FFDCDCDC");
		/// <summary>
		/// The component whose picture was last loaded. ComponentImage_MouseDown opens it in the
		/// raster viewer.
		/// </summary>
		private ComponentData _SelectedComponent = new ComponentData();
		/// <summary>
		/// The last row chosen in the list, or a synthetic item made by NewAssemblySubmitBtn_Click.
		/// The Edit menu, RefreshEdit and the F7 highlight all act on it, and its Tag holds
		/// [SubAssemblyPN, AX_SubAssemblyPN].
		/// </summary>
		private ListViewItem _SelectedListViewItem;
		private MainWindow _MainWindow;
		/// <summary>
		/// Part numbers toggled with F7. While this list has any entries, the delete button works
		/// on all of them instead of on the subassembly shown in the pane.
		/// </summary>
		private List<string> _TaggedItems = new List<string>();
		public List<string> TaggedItems { get { return _TaggedItems; } set { _TaggedItems = value; } }
		/// <summary>
		/// The SubAssemblyPN text of the selected row, which is the value F7 adds or removes.
		/// </summary>
		private string _TaggedItem = string.Empty;
		private bool _LeftShiftDown = false;
		private bool _LeftCTRLDown = false;
		/// <summary>
		/// True only when the main window's permission level for ManageSubAssemblies is Enabled. It
		/// gates the Edit menu item and the per-row delete buttons.
		/// </summary>
		private bool _AdminRights = false;
		public string ErrorMessage { get; set; }

		/// <summary>
		/// Drives SubDataStack.IsHitTestVisible, so sub-component rows accept input only while this
		/// flag is true.
		/// </summary>
		private bool _EditSubComponents = false;
		//Navigation
		private int _PageNumber = 1;
		/// <summary>
		/// Switches to 10,000 while a text filter is active and back to _MaxPageSize without one,
		/// so filtered results usually fit on one page.
		/// </summary>
		private int _PageSize = 400;
		/// <summary>
		/// Also the threshold below which the navigation buttons are collapsed.
		/// </summary>
		private int _MaxPageSize = 400;
		/// <summary>
		/// The size of _SubAssembliesList from the last populate. NextBtn_Click and LastBtn_Click
		/// derive the page count from it.
		/// </summary>
		private int _RecordCount = 0;

		//SubAssemblies
		private Dictionary<string, List<PlayDesignerSubComponents>> _NewSubAssembly = new Dictionary<string, List<PlayDesignerSubComponents>>();

		/// <summary>
		/// Takes the support paths and permissions from the main window and sets the title and
		/// button states for manage or view mode. It then loads all data without prompting. The
		/// title shows the two table names from PDU.Instance.
		/// </summary>
		public ManageSubAssembliesWindow(MainWindow mw)
		{
			InitializeComponent();
			_MainWindow = mw;
			// This assigns the static field, so the new path applies to every instance of this
			// window.
			_SupportPath = mw.SupportPath;
			_ComponentDataPath = _SupportPath + XML_Filenames["ComponentData"];
			_LibraryPath = _SupportPath + @"LIBRARY\";
			if (mw.UserPermissions.ManageSubAssemblies == (int)PermissionLevel.Enabled) _AdminRights = true;
			if (_AdminRights)
			{
				Title = string.Format("Manage SubAssemblies ({0}, {1})", PDU.Instance.SubcomponentsTable, PDU.Instance.SubAssembliesTable);
			}
			else
			{
				Title = string.Format("View SubAssemblies ({0}, {1})", PDU.Instance.SubcomponentsTable, PDU.Instance.SubAssembliesTable);
				SubComponentsBtn.Content = "View Sub-Components";
				// View-only users keep the list but cannot add or delete. Throughout this window,
				// a button is disabled by dimming it to 0.3 opacity and turning off hit testing.
				AddSubAssemblyBtn.IsHitTestVisible = false;
				AddSubAssemblyBtn.Opacity = 0.3;
				DeleteSubAssemblyBtn.IsHitTestVisible = false;
				DeleteSubAssemblyBtn.Opacity = 0.3;
			}
			// With confirm false every source is loaded. With hidebutton false the Filter button
			// stays available.
			InitializeSQLData(false, false);
		}

		/// <summary>
		/// Reloads any mix of component XML, roto XML and database tables, then repopulates the
		/// list. With confirm false all three are loaded. With confirm true each is asked about
		/// separately, and a No keeps the data already in memory. hidebutton is passed on to
		/// ApplyFilter.
		/// </summary>
		private void InitializeSQLData(bool confirm, bool hidebutton)
		{
			bool componentData = false;
			bool rotoData = false;
			bool SQLData = false;
			if (confirm)
			{
				string message = string.Format("Refresh ComponentData XML?");
				MessageBoxResult result = MessageBox.Show(message, "Refresh ComponentData XML", MessageBoxButton.YesNo, MessageBoxImage.Question);
				if (result == MessageBoxResult.Yes)
				{
					componentData = true;
				}

				message = string.Format("Refresh RotoData?");
				result = MessageBox.Show(message, "Refresh RotoData", MessageBoxButton.YesNo, MessageBoxImage.Question);
				if (result == MessageBoxResult.Yes)
				{
					rotoData = true;
				}

				message = string.Format("Refresh SQL Data?");
				result = MessageBox.Show(message, "Refresh SQL Data", MessageBoxButton.YesNo, MessageBoxImage.Question);
				if (result == MessageBoxResult.Yes)
				{
					SQLData = true;
				}
			}
			else
			{
				componentData = true;
				rotoData = true;
				SQLData = true;
			}

			if(componentData)
			{
				// The main ComponentData XML is read first. Then each name in the singleton's
				// FamilyNames is read from its own family XML.
				ComponentDataDictionary.Instance.ReadComponentDataXML(_ComponentDataPath);
				foreach (string family in ComponentDataDictionary.Instance.FamilyNames)
					ComponentDataDictionary.Instance.ReadFamilyFromXML(family);
			}
			if(rotoData)
			{
				// Roto data is read through the main window from RotoData.xml in its support path.
				_MainWindow.ReadRotoDataXML(_MainWindow.SupportPath + "RotoData.xml");
			}
			if(SQLData)
			{
				// Each GALMELIN_Quavivan call is repeated after Utilities.ThreadDelay until it
				// returns non-null. There is no attempt limit, so this method returns only once
				// data arrives.
				_PD_SubAssemblies = GALMELIN_Quavivan.GetPlayDesignerSubAssembliesList(PDU.Instance.SubAssembliesTable);
				//Retry if null because the table is locked
				while (_PD_SubAssemblies == null)
				{
					Utilities.Utilities.ThreadDelay();
					_PD_SubAssemblies = GALMELIN_Quavivan.GetPlayDesignerSubAssembliesList(PDU.Instance.SubAssembliesTable);
				}
				// Sub-components load before subassemblies because GetPlayDesignerSubAssemblies
				// takes this dictionary as input.
				PD_SubComponentsDictionary = GALMELIN_Quavivan.GetPlayDesignerSubComponents(PDU.Instance.SubcomponentsTable);
				//Retry if null because the table is locked
				while (PD_SubComponentsDictionary == null)
				{
					Utilities.Utilities.ThreadDelay();
					PD_SubComponentsDictionary = GALMELIN_Quavivan.GetPlayDesignerSubComponents(PDU.Instance.SubcomponentsTable);
					//Retry if null because the table is locked
					while (PD_SubComponentsDictionary == null)
					{
						Utilities.Utilities.ThreadDelay();
						PD_SubComponentsDictionary = GALMELIN_Quavivan.GetPlayDesignerSubComponents(PDU.Instance.SubcomponentsTable);
					}
				}
				PD_SubAssembliesDictionary = GALMELIN_Quavivan.GetPlayDesignerSubAssemblies(PDU.Instance.SubAssembliesTable, PD_SubComponentsDictionary);
				//Retry if null because the table is locked
				while (PD_SubAssembliesDictionary == null)
				{
					Utilities.Utilities.ThreadDelay();
					PD_SubAssembliesDictionary = GALMELIN_Quavivan.GetPlayDesignerSubAssemblies(PDU.Instance.SubAssembliesTable, PD_SubComponentsDictionary);
				}
			}
			// Rebuilds the list from the new data using whatever text is in FilterTb.
			ApplyFilter(hidebutton);
		}
		

		/// <summary>
		/// Rebuilds the list view for one page. A subassembly is shown only if its AX_SubAssemblyPN
		/// has a PD_Pricing entry whose price is not 99999, and rows are sorted by
		/// AX_SubAssemblyPN. The filter value TubesAndTwisters is turned into an empty filter and a
		/// flag. With that flag set both queries are skipped, so _SubAssembliesList stays the new
		/// empty list.
		/// </summary>
		private void PopulateComponentsListView(string filter, int pageNumber)
		{
			bool tubesAndTwisters = false;
			if (filter == "TubesAndTwisters")
			{
				tubesAndTwisters = true;
				filter = string.Empty;
			}
			// Pricing is loaded on demand because both queries below and the description column
			// depend on it.
			if (_MainWindow.PD_Pricing.Count == 0) Utilities.Utilities.GetPDPricing(_MainWindow);
			ComponentsListView.Items.Clear();
			_SubAssembliesList = new List<DataStructures.PlayDesignerSubAssemblies>();
			// With fewer than 400 subassemblies in total, everything fits on one page, so the
			// paging buttons are collapsed.
			if (PD_SubAssembliesDictionary.Count < _MaxPageSize)NavigationButtons.Visibility = Visibility.Collapsed;
			int ListViewCounter;
			IEnumerable<PlayDesignerSubAssemblies> DisplayList;
			if (!tubesAndTwisters)
			{
				if (filter != string.Empty)
				{
					_PageSize = 10000; //Page size overriden with 10,000 objects in memory
					// Matching is a case-insensitive substring test on AX_SubAssemblyPN. For
					// example, the filter "ab1" keeps "XAB12" and "AB100".
					IEnumerable<PlayDesignerSubAssemblies> query = PD_SubAssembliesDictionary.Values.Where(sa => _MainWindow.PD_Pricing.ContainsKey(sa.AX_SubAssemblyPN) && _MainWindow.PD_Pricing[sa.AX_SubAssemblyPN].Price != 99999 && sa.AX_SubAssemblyPN.ToUpper().Contains(filter.ToUpper())).OrderBy(sa => sa.AX_SubAssemblyPN).Select(sa => sa);
					_SubAssembliesList = query.ToList();
				}
				else
				{
					_PageSize = _MaxPageSize; //Page size is back to normal after filter reset. i.e.: 400 objects in memory
					IEnumerable<PlayDesignerSubAssemblies> query = PD_SubAssembliesDictionary.Values.Where(sa => _MainWindow.PD_Pricing.ContainsKey(sa.AX_SubAssemblyPN) && !(_MainWindow.PD_Pricing[sa.AX_SubAssemblyPN].Price == 99999)).OrderBy(sa => sa.AX_SubAssemblyPN).Select(sa => sa);
					_SubAssembliesList = query.ToList();
				}
			}
			_RecordCount = _SubAssembliesList.Count();
			ListViewCounter = 1;
			// Row numbers continue across pages. Page 3 at 400 per page starts at 400 × 2 + 1 =
			// 801, and Skip(800).Take(400) shows records 801 to 1200.
			if (pageNumber > 1) ListViewCounter = (_PageSize * (pageNumber - 1)) + 1;
			DisplayList = _SubAssembliesList.Skip((pageNumber - 1) * _PageSize).Take(_PageSize);
			foreach (PlayDesignerSubAssemblies sa in DisplayList)
			{
				// Turning off hit testing on the panel lets clicks and hovers land on the
				// ListViewItem, whose handlers read its Content and Tag.
				StackPanel lineItemStackPanel = new StackPanel()
				{
					Orientation = Orientation.Horizontal,
					IsHitTestVisible = false,
				};

				TextBox indexTb = new TextBox()
				{
					BorderThickness = new Thickness(0),
					Margin = new Thickness(0, 0, 0, 0),
					FontWeight = FontWeights.Normal,
					FontSize = 12,
					Background = Brushes.Transparent,
					HorizontalContentAlignment = HorizontalAlignment.Left,
					Text = ListViewCounter.ToString(),
					Width = 40,
				};
				lineItemStackPanel.Children.Add(indexTb);
				ListViewCounter++;
				// Red marks a subassembly whose SubAssemblyPN and AX_SubAssemblyPN differ.
				// ListViewSelectedItemChanged reads this box as child 1 of the panel.
				TextBox pnTb = new TextBox()
				{
					Text = sa.SubAssemblyPN,
					BorderThickness = new Thickness(0),
					Margin = new Thickness(0, 0, 0, 0),
					FontWeight = FontWeights.Normal,
					FontSize = 12,
					Background = Brushes.Transparent,
					Width = 140,
					Foreground = sa.AX_SubAssemblyPN == sa.SubAssemblyPN ? Brushes.Black : Brushes.Red
				};
				lineItemStackPanel.Children.Add(pnTb);

				// The text stays "---" when there is no pricing entry. With the filters above,
				// every shown row has one.
				string DescriptionString = "---";
				if (_MainWindow.PD_Pricing.ContainsKey(sa.AX_SubAssemblyPN))DescriptionString = _MainWindow.PD_Pricing[sa.AX_SubAssemblyPN].Name;
				TextBox descriptionTb = new TextBox()
				{
					BorderThickness = new Thickness(0),
					Margin = new Thickness(5, 0, 0, 0),
					FontWeight = FontWeights.Normal,
					FontSize = 12,
					Background = Brushes.Transparent,
					Text = DescriptionString,
					Width = 300
				};
				lineItemStackPanel.Children.Add(descriptionTb);

				ContextMenu componentsListContextMenu = new ContextMenu();
				// Only admins get the Edit item, which opens the details pane in edit mode for the
				// selected row.
				if (_AdminRights)
				{
					MenuItem editMenuItem = new MenuItem();
					editMenuItem.Header = "Edit";
					editMenuItem.HorizontalAlignment = HorizontalAlignment.Left;
					editMenuItem.FontWeight = FontWeights.Normal;
					editMenuItem.Click += new RoutedEventHandler(EditMenuItem_Click);
					componentsListContextMenu.Items.Add(editMenuItem);
				}
				MenuItem isolateMenuItem = new MenuItem();
				isolateMenuItem.Header = "Isolate";
				isolateMenuItem.HorizontalAlignment = HorizontalAlignment.Left;
				isolateMenuItem.FontWeight = FontWeights.Normal;
				// Tag holds [SubAssemblyPN, AX_SubAssemblyPN]. Isolate filters on index 1.
				isolateMenuItem.Tag = new List<string> { sa.SubAssemblyPN, sa.AX_SubAssemblyPN };
				isolateMenuItem.Click += new RoutedEventHandler(IsolateMenuItem_Click);
				componentsListContextMenu.Items.Add(isolateMenuItem);

				// The item's Tag uses the same order as the menu item's. DisplaySubComponentData
				// and ListViewSelectedItemPreview read it by index.
				ListViewItem newLVI = new ListViewItem
				{
					Content = lineItemStackPanel,
					ContextMenu = componentsListContextMenu,
					Tag = new List<string> { sa.SubAssemblyPN, sa.AX_SubAssemblyPN }
				};
				ComponentsListView.Items.Add(newLVI);
			}
		}

		/// <summary>
		/// Puts the row's AX_SubAssemblyPN into the filter box and applies it with the box locked.
		/// Only rows whose AX part number contains that text are left.
		/// </summary>
		private void IsolateMenuItem_Click(object sender, RoutedEventArgs e)
		{
			if(sender is MenuItem)
			{
				MenuItem miSender = (MenuItem)sender;
				if(miSender.Tag is List<string>)
					FilterTb.Text = (miSender.Tag as List<string>)[1].ToString();
				ApplyFilter(true);
			}
		}

		/// <summary>
		/// Works on _SelectedListViewItem, the row last passed through ListViewSelectedItemChanged.
		/// It does not read the menu item's own Tag.
		/// </summary>
		private void EditMenuItem_Click(object sender, RoutedEventArgs e)
		{
			if(sender is MenuItem)
			{
				MenuItem miSender = (MenuItem)sender;
				DisplaySubComponentData(_SelectedListViewItem, true);
			}
		}

		/// <summary>
		/// Records the clicked row's SubAssemblyPN for F7 tagging, stores the row as the selection
		/// and shows it in view mode. Any exception is swallowed, for example from a row whose
		/// content differs from the panel built in PopulateComponentsListView.
		/// </summary>
		private void ListViewSelectedItemChanged(object sender, RoutedEventArgs e)
		{
			try
			{
				if (sender is ListViewItem)
				{
					if (sender is ListViewItem)
					{
						ListViewItem clickedItem = sender as ListViewItem;
						clickedItem.BringIntoView();
						_TaggedItem = string.Format("{0}",
							((clickedItem.Content as StackPanel).Children[1] as TextBox).Text);
						_SelectedListViewItem = clickedItem;
						ListView_KeyDown(clickedItem, e);
						e.Handled = true;
						return;
					}
				}
			}
			catch { }
		}
		/// <summary>
		/// Shows both part numbers from the item's Tag in SelectedItemTb. Index 0 is SubAssemblyPN
		/// and index 1 is AX_SubAssemblyPN.
		/// </summary>
		private void ListViewSelectedItemPreview(object sender, RoutedEventArgs e)
		{
			try
			{
				if (sender is ListViewItem)
				{
					if (sender is ListViewItem)
					{
						ListViewItem clickedItem = sender as ListViewItem;
						clickedItem.BringIntoView();
						List<string> PNs = clickedItem.Tag as List<string>;
						SelectedItemTb.Text = string.Format("PN:\t{0}\nAX PN:\t{1}", PNs[0], PNs[1]); //Reversed for display purposes
						e.Handled = true;
						return;
					}
				}
			}
			catch { }
		}
		/// <summary>
		/// Empties the text that ListViewSelectedItemPreview filled in.
		/// </summary>
		private void ListViewSelectedItemPreviewClear(object sender, RoutedEventArgs e)
		{
			try
			{
				if (sender is ListViewItem)
				{
					if (sender is ListViewItem)
					{
						SelectedItemTb.Text = string.Empty;
						e.Handled = true;
						return;
					}
				}
			}
			catch { }
		}
		/// <summary>
		/// Fills the details pane for a list item and builds its sub-component rows. editItem
		/// chooses Edit mode, which locks the list and enables the options, or View mode. The
		/// subassembly is found by Tag[1] first, falling back to Tag[0]. The component record,
		/// picture, price, rows and roto groups are then derived from whichever part number
		/// matched. A sender that is not a ListViewItem leaves the pane untouched.
		/// </summary>
		private void DisplaySubComponentData(object sender, bool editItem)
		{
			if (sender is ListViewItem)
			{
				if (editItem)
				{
					ModeLbl.Content = "Edit";
					ModeLbl.Background = "#FFFFCE29".GetBrushFromHexString();
					ComponentsListView.Opacity = 0.5;
					ComponentsListView.IsHitTestVisible = false;
					CopyFilename.IsHitTestVisible = true;
					CopyPN.IsHitTestVisible = true;
					// Add and Delete are dimmed while editing. CloseSubAssembly turns them back
					// on.
					AddSubAssemblyBtn.Opacity = 0.3;
					AddSubAssemblyBtn.IsHitTestVisible = false;
					DeleteSubAssemblyBtn.Opacity = 0.3;
					DeleteSubAssemblyBtn.IsHitTestVisible = false;
					CloseSubAssemblyBtn.Opacity = 1;
					CloseSubAssemblyBtn.IsHitTestVisible = true;
					SubComponentOptionsStack.IsHitTestVisible = true;
					SubComponentOptionsStack.IsEnabled = true;
					SubComponentOptionsStack.Opacity = 1;
				}
				else
				{
					ModeLbl.Content = "View";
					ModeLbl.Background = "#FFD0D0D0".GetBrushFromHexString();
					ComponentsListView.Opacity = 1;
					ComponentsListView.IsHitTestVisible = true;
					CopyFilename.IsHitTestVisible = false;
					CopyPN.IsHitTestVisible = false;
					CloseSubAssemblyBtn.Opacity = 0.3;
					CloseSubAssemblyBtn.IsHitTestVisible = false;
					SubComponentOptionsStack.IsHitTestVisible = false;
					SubComponentOptionsStack.IsEnabled = false;
					SubComponentOptionsStack.Opacity = 0.3;
				}
				ComponentDataResultsBorder.Background = Brushes.White;
				// Rows accept input only while _EditSubComponents is true, which EditBtn_Click or
				// AddSubAssemblyBtn_Click set. Passing editItem true does not change the flag.
				SubDataStack.IsHitTestVisible = _EditSubComponents;
				SubDataStack.Children.Clear();
				PD_ComponentNameCb.Items.Clear();
				PD_ComponentNameTb.Text = string.Empty;
				PD_InfoStack.Visibility = Visibility.Visible;
				try
				{
					double TotalPrice = 0;
					ListViewItem clickedItem = sender as ListViewItem;
					_SelectedListViewItem = clickedItem;
					string temp_PN = string.Empty;
					// The variable names follow the Tag order as stored: AX_Parent_PN gets Tag[0]
					// and Parent_PN gets Tag[1].
					string AX_Parent_PN = (clickedItem.Tag as List<string>)[0];
					string Parent_PN = (clickedItem.Tag as List<string>)[1];
					PlayDesignerSubAssemblies sa = new PlayDesignerSubAssemblies();
					// Parent_PN is preferred whenever it is a key. If only AX_Parent_PN is a key,
					// Parent_PN is switched to it and its old value goes to temp_PN, so the
					// component lookup below can try both. Example: Tag ["P1", "A1"] with only
					// "P1" in the dictionary gives Parent_PN "P1" and temp_PN "A1".
					if (PD_SubAssembliesDictionary.ContainsKey(Parent_PN) || PD_SubAssembliesDictionary.ContainsKey(AX_Parent_PN))
					{
						if (PD_SubAssembliesDictionary.ContainsKey(Parent_PN) && PD_SubAssembliesDictionary.ContainsKey(AX_Parent_PN))
						{
							sa = PD_SubAssembliesDictionary[Parent_PN];
						}
						else if (PD_SubAssembliesDictionary.ContainsKey(Parent_PN) && !PD_SubAssembliesDictionary.ContainsKey(AX_Parent_PN))
						{
							sa = PD_SubAssembliesDictionary[Parent_PN];
						}
						else if (!PD_SubAssembliesDictionary.ContainsKey(Parent_PN) && PD_SubAssembliesDictionary.ContainsKey(AX_Parent_PN))
						{
							temp_PN = Parent_PN.ToString();
							Parent_PN = AX_Parent_PN;
							sa = PD_SubAssembliesDictionary[Parent_PN];
						}
						// Contains is a coarse prefilter on non-obsolete components, and the loop
						// below keeps only exact part-number matches. For "AB12", an "AB12X" entry
						// passes here but is dropped there.
						IEnumerable<KeyValuePair<string,ComponentData>> componentsDictionaryList = ComponentDataDictionary.Instance.Where(comp => comp.Value.Partnumber.Contains(Parent_PN) && comp.Value.Obsolete == "No");
						IEnumerable<KeyValuePair<string, ComponentData>> componentsDictionaryListTemp = ComponentDataDictionary.Instance.Where(comp => comp.Value.Partnumber.Contains(temp_PN) && comp.Value.Obsolete == "No");
						//Try to get from the temp PN if other dictionary returns none
						bool picOnTemp = false;
						// The component record under the other part number is used only when the
						// chosen one finds none. picOnTemp then makes every later comparison, the
						// price lookup and the red colouring use temp_PN.
						if(componentsDictionaryList.Count() == 0 && componentsDictionaryListTemp.Count() > 0)
						{
							componentsDictionaryList = componentsDictionaryListTemp;
							picOnTemp = true;
						}
						List<ComponentData> l_componentsDictionaryList = new List<ComponentData>();
						foreach (KeyValuePair<string, ComponentData> kvp in componentsDictionaryList)
						{
							if (kvp.Value.Partnumber == (picOnTemp? temp_PN : Parent_PN))
								l_componentsDictionaryList.Add(kvp.Value);
						}
						ComponentData component = new ComponentData();
						string componentName = string.Empty;
						// One match shows a plain name. Several matches fill the combo box, and
						// the first is used for every other field. With none, the pane is cleared
						// and the method continues with an empty ComponentData.
						if (l_componentsDictionaryList.Count == 1)
						{
							componentName = l_componentsDictionaryList[0].Name;
							component = l_componentsDictionaryList[0];
							PD_ComponentNameTb.Text = componentName;
							PD_ComponentNameTb.Visibility = Visibility.Visible;
							PD_ComponentNameCb.Visibility = Visibility.Collapsed;
						}
						else if (l_componentsDictionaryList.Count > 1)
						{
							foreach (ComponentData cd in l_componentsDictionaryList)
							{
								ComboBoxItem cbi = new ComboBoxItem { Content = cd.Name };
								PD_ComponentNameCb.Items.Add(cbi);
							}
							PD_ComponentNameTb.Visibility = Visibility.Collapsed;
							PD_ComponentNameCb.Visibility = Visibility.Visible;
							PD_ComponentNameCb.SelectedIndex = 0;
							component = l_componentsDictionaryList[0];
						}
						else ClearDetailsPane();
						
						PD_FilenameTb.Text = component.FileName;
						// The 3D button is enabled only when the component has a file name and its
						// -3D.XAML file exists. The button's Tag carries the component to
						// ViewXAML3DBtn_Click.
						string mainImagePath = _LibraryPath + string.Format(@"{0}\{1}\{1}-3D.XAML", component.Family, component.FileName);
						if(component.FileName != string.Empty && File.Exists(mainImagePath))
						{
							ViewXAML3DBtn.Tag = component;
							ViewXAML3DBtn.Opacity = 1;
							ViewXAML3DBtn.IsEnabled = true;
							ViewXAML3DBtn.IsHitTestVisible = true;
						}
						else
						{
							ViewXAML3DBtn.Tag = null;
							ViewXAML3DBtn.Opacity = 0.3;
							ViewXAML3DBtn.IsEnabled = false;
							ViewXAML3DBtn.IsHitTestVisible = false;
						}
						// A box turns red when its part number differs from the one the component
						// was matched on. DeleteSubAssemblyBtn_Click reads this colour to choose
						// which box holds the part number to delete.
						PD_PartNumberTb.Text = (clickedItem.Tag as List<string>)[0];
						if (PD_PartNumberTb.Text != (picOnTemp? temp_PN : Parent_PN)) PD_PartNumberTb.Foreground = Brushes.Red;
						else PD_PartNumberTb.Foreground = Brushes.Black;
						PD_AXPartNumberTb.Text = (clickedItem.Tag as List<string>)[1];
						if (PD_AXPartNumberTb.Text != (picOnTemp ? temp_PN : Parent_PN)) PD_AXPartNumberTb.Foreground = Brushes.Red;
						else PD_AXPartNumberTb.Foreground = Brushes.Black;
						FamilyTb.Text = component.Family;
						RevisionTb.Text = component.Revision;
						string filePath = _LibraryPath + string.Format(@"{0}\{1}\{1}.jpg", component.Family, component.FileName);
						if (component.FileName != null && File.Exists(filePath))
						{
							// _SelectedComponent is updated only when a picture loads. When no
							// picture loads, the raster viewer keeps the last pictured component.
							_SourceImage = new BitmapImage(new Uri(filePath, UriKind.Absolute));
							System.Drawing.Rectangle mainScreen = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
							_SelectedComponent = component;
							_AspectRatio = _ImageWidth / _ImageHeight;
							ComponentImage.Source = _SourceImage;
							RenderOptions.SetBitmapScalingMode(ComponentImage, BitmapScalingMode.HighQuality);
						}
						else ComponentImage.Source = null;
						// The price comes from PD_Pricing under the matched part number, and "N/A"
						// is shown when there is no entry.
						if (_MainWindow.PD_Pricing.ContainsKey(picOnTemp? temp_PN : Parent_PN)) PD_PriceTb.Text = string.Format("{0}", (_MainWindow.PD_Pricing[picOnTemp ? temp_PN : Parent_PN].Price).ConvertToCurrencyText());
						else PD_PriceTb.Text = "N/A";

						// Each sub-component is resolved by AX_PartNumber, then by PartNumber. One
						// found under neither gets no row and adds nothing to the total. A
						// quantity of zero or less counts as 1. Example: a price of 10 with qty 2
						// and a price of 2.5 with qty 0 give 20 + 2.5 = 22.5.
						foreach (PlayDesignerSubComponents subcomponent in sa.SubComponentList)
						{
							double qty = subcomponent.Qty > 0 ? subcomponent.Qty : 1;
							PlayDesignerSubComponents psc = new PlayDesignerSubComponents();
							if (PD_SubComponentsDictionary.ContainsKey(subcomponent.AX_PartNumber))
							{
								psc = PD_SubComponentsDictionary[subcomponent.AX_PartNumber];
								if(subcomponent.AX_PartNumber != string.Empty)
								{
									SubDataStack.Children.Add(CreateLineItem(psc, sa.AX_SubAssemblyPN, qty));
									TotalPrice += (psc.Price * qty);
								}
							}
							else if (!PD_SubComponentsDictionary.ContainsKey(subcomponent.AX_PartNumber) && PD_SubComponentsDictionary.ContainsKey(subcomponent.PartNumber))
							{
								psc = PD_SubComponentsDictionary[subcomponent.PartNumber];
								if (psc.PartNumber != string.Empty)
								{
									SubDataStack.Children.Add(CreateLineItem(psc, sa.AX_SubAssemblyPN, qty));
									TotalPrice += (psc.Price * qty);
								}
							}
						}
						TotalPriceTb.Text = string.Format("{0}", (TotalPrice).ConvertToCurrencyText());
						///
						///ROTO Data
						///
						RotoDataStack.Children.Clear();
						// Roto data is read through the main window when the twister dictionary is
						// empty, then looked up by the trimmed component file name. Twisters take
						// precedence: tubes are listed only when there is no twister entry for
						// that file.
						Dictionary<string, TwisterDataClass> twisterData = new Dictionary<string, TwisterDataClass>();
						if (RotoData.RotoTwisterDictionary.Count == 0 || RotoData.RotoTwisterDictionary.Count == 0)
						{
							_MainWindow.ReadRotoDataXML(_MainWindow.SupportPath + @"RotoData.xml");
						}
						if (RotoData.RotoTwisterDictionary.ContainsKey(PD_FilenameTb.Text.Trim())) twisterData = RotoData.RotoTwisterDictionary[PD_FilenameTb.Text.Trim()];
						Dictionary<string, TubeDataClass> tubeData = new Dictionary<string, TubeDataClass>();
						if (RotoData.RotoTubeDictionary.ContainsKey(PD_FilenameTb.Text.Trim())) tubeData = RotoData.RotoTubeDictionary[PD_FilenameTb.Text.Trim()];
						if (twisterData.Count > 0)
						{
							Label rotoLabel = new Label()
							{
								Content = "[RotoData] - Twisters",
								FontWeight = FontWeights.DemiBold,
								FontSize = 12,
								Margin = new Thickness(0, 0, 0, 5),
								HorizontalContentAlignment = HorizontalAlignment.Left,
								VerticalContentAlignment = VerticalAlignment.Center
							};
							RotoDataStack.Children.Add(rotoLabel);
							foreach (TwisterDataClass twisterItem in twisterData.Values) RotoDataStack.Children.Add(CreateTwisterLineItem(twisterItem));
						}
						else if (tubeData.Count > 0)
						{
							Label rotoLabel = new Label()
							{
								Content = "[RotoData] - Tubes",
								FontWeight = FontWeights.DemiBold,
								FontSize = 12,
								Margin = new Thickness(0, 0, 0, 5)
							};
							RotoDataStack.Children.Add(rotoLabel);
							foreach (TubeDataClass tubeItem in tubeData.Values) RotoDataStack.Children.Add(CreateTubeLineItem(tubeItem));
						}



					}
					else
					{
						ClearDetailsPane();
					}
				}
				catch (Exception)
				{

				}//Invalid PN. Will go with the PN
			}
		}
		/// <summary>
		/// Shows the item in View mode. ListViewSelectedItemChanged routes here.
		/// </summary>
		private void ListView_KeyDown(object sender, RoutedEventArgs e)
		{
			DisplaySubComponentData(sender, false);
		}

		/// <summary>
		/// F7 toggles the selected row's SubAssemblyPN in TaggedItems. Adding paints the row yellow
		/// and removing paints it transparent, with beeps when PDU.Instance.DebugBeep is set. Left
		/// Shift and Left Ctrl only set flags. Every key that reaches this handler is marked
		/// handled.
		/// </summary>
		private void ComponentsListView_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			if (e.Handled) return; // already processed by an other control (for example a TextBox)
			switch (e.Key)
			{
				case System.Windows.Input.Key.LeftShift:
					_LeftShiftDown = true;
					break;
				case System.Windows.Input.Key.LeftCtrl:
					_LeftCTRLDown = true;
					break;
				case System.Windows.Input.Key.F7:
					// Nothing happens until a row has been selected, because _TaggedItem starts
					// empty.
					if (_TaggedItem != string.Empty && !TaggedItems.Contains(_TaggedItem))
					{
						TaggedItems.Add(_TaggedItem);
						if (TaggedItems.Contains(_TaggedItem)) _SelectedListViewItem.Background = Brushes.Yellow;
						if (PDU.Instance.DebugBeep)Console.Beep(1100, 40);
						if (PDU.Instance.DebugBeep)Console.Beep(1300, 40);
					}
					else if (_TaggedItem != string.Empty && TaggedItems.Contains(_TaggedItem))
					{
						TaggedItems.Remove(_TaggedItem);
						_SelectedListViewItem.Background = Brushes.Transparent;
						if (PDU.Instance.DebugBeep)Console.Beep(1400, 80);
					}
					e.Handled = true;
					break;

			}
			e.Handled = true;
		}

		/// <summary>
		/// Clears the modifier flags set on key down. Like the KeyDown handler, it marks every key
		/// handled.
		/// </summary>
		private void ComponentsListView_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
		{
			if (e.Handled) return; // already processed by an other control (for example a TextBox)
			switch (e.Key)
			{
				case System.Windows.Input.Key.LeftShift:
					_LeftShiftDown = false;
					break;
				case System.Windows.Input.Key.LeftCtrl:
					_LeftCTRLDown = false;
					break;

			}
			e.Handled = true;
		}

		/// <summary>
		/// Builds one editable sub-component row, with column widths copied from the header text
		/// boxes so rows line up. The child order is fixed and read by index elsewhere: 0 AX part
		/// number, 1 part number (hidden), 2 description, 3 system type, 4 prefix list, 5 category,
		/// 6 quantity, 7 unit price (hidden), 8 line price (hidden) and, for admins only, 9 the
		/// delete button. SaveSubcomponentData saves only 10-child rows, so rows built without
		/// admin rights are skipped there.
		/// </summary>
		private StackPanel CreateLineItem(PlayDesignerSubComponents subcomponent, string key, double qty)
		{
			Brush background = Converter.GetBrushFromHexString("#FFEBEBEB");
			Brush backgroundLight = Brushes.White;
			VerticalAlignment verticalAlignment = VerticalAlignment.Center;
			StackPanel lineItemStackPanel = new StackPanel()
			{
				Orientation = Orientation.Horizontal,
				Margin = new Thickness(0, 0, 0, 3)
			};

			TextBox axPartNumberTb = new TextBox()
			{
				Text = subcomponent.AX_PartNumber,
				BorderThickness = new Thickness(0),
				Margin = new Thickness(0, 0, 0, 0),
				FontWeight = FontWeights.Normal,
				FontSize = 12,
				Background = Brushes.White,
				VerticalContentAlignment = verticalAlignment,
				Width = PartNumHeaderTb.Width,
			};
			// Typing here re-resolves the sub-component and refreshes the cells listed in this
			// box's Tag.
			axPartNumberTb.TextChanged += new TextChangedEventHandler(AXPartNumberTb_TextChanged);
			lineItemStackPanel.Children.Add(axPartNumberTb);

			TextBox partNumberTb = new TextBox()
			{
				Text = subcomponent.PartNumber,
				BorderThickness = new Thickness(0),
				Margin = new Thickness(0, 0, 0, 0),
				FontWeight = FontWeights.Normal,
				FontSize = 12,
				Background = background,
				VerticalContentAlignment = verticalAlignment,
				Width = PartNumHeaderTb.Width,
				IsHitTestVisible = false,
				IsTabStop = false,
				Visibility = Visibility.Collapsed
			};
			partNumberTb.TextChanged += new TextChangedEventHandler(PartNumberTb_TextChanged);
			lineItemStackPanel.Children.Add(partNumberTb);

			// Read-only cells are not hit-testable, so in edit mode only the AX part number and
			// the quantity can be changed.
			TextBox descriptionTb = new TextBox()
			{
				Text = subcomponent.Description,
				BorderThickness = new Thickness(0),
				Margin = new Thickness(5, 0, 0, 0),
				IsHitTestVisible = false,
				FontWeight = FontWeights.Normal,
				FontSize = 12,
				Background = background,
				VerticalContentAlignment = verticalAlignment,
				Width = DescHeaderTb.Width
			};
			lineItemStackPanel.Children.Add(descriptionTb);

			TextBox systemTypeTb = new TextBox()
			{
				Text = subcomponent.SystemType,
				BorderThickness = new Thickness(0),
				Margin = new Thickness(5, 0, 0, 0),
				IsHitTestVisible = false,
				FontWeight = FontWeights.Normal,
				FontSize = 12,
				Background = background,
				VerticalContentAlignment = verticalAlignment,
				Width = SystemTypeHeaderTb.Width
			};
			lineItemStackPanel.Children.Add(systemTypeTb);

			TextBox prefixListTb = new TextBox()
			{
				Text = subcomponent.PrefixList,
				BorderThickness = new Thickness(0),
				Margin = new Thickness(5, 0, 0, 0),
				IsHitTestVisible = false,
				FontWeight = FontWeights.Normal,
				FontSize = 12,
				Background = background,
				VerticalContentAlignment = verticalAlignment,
				Width = CategoryHeaderTb.Width
			};
			lineItemStackPanel.Children.Add(prefixListTb);

			TextBox categoryTb = new TextBox()
			{
				Text = subcomponent.Category,
				BorderThickness = new Thickness(0),
				Margin = new Thickness(5, 0, 0, 0),
				IsHitTestVisible = false,
				FontWeight = FontWeights.Normal,
				FontSize = 12,
				Background = background,
				VerticalContentAlignment = verticalAlignment,
				Width = CategoryHeaderTb.Width
			};
			lineItemStackPanel.Children.Add(categoryTb);

			// A change to the quantity recomputes the line price from the hidden unit price. An
			// emptied box becomes 1 when it loses focus.
			TextBox qtyTb = new TextBox()
			{
				Text = qty.ToString(),
				BorderThickness = new Thickness(0),
				Margin = new Thickness(5, 0, 0, 0),
				FontWeight = FontWeights.Normal,
				HorizontalContentAlignment = HorizontalAlignment.Center,
				FontSize = 12,
				Background = Brushes.White,
				VerticalContentAlignment = verticalAlignment,
				Width = QtyHeaderTb.Width
			};
			qtyTb.TextChanged += new TextChangedEventHandler(QtyTb_TextChanged);
			qtyTb.LostFocus += new RoutedEventHandler(QtyTb_LostFocus);
			lineItemStackPanel.Children.Add(qtyTb);

			TextBox priceTb = new TextBox()
			{
				Text = subcomponent.Price.ConvertToCurrencyText(),
				BorderThickness = new Thickness(0),
				Margin = new Thickness(5, 0, 0, 0),
				IsHitTestVisible = false,
				FontWeight = FontWeights.Normal,
				FontSize = 12,
				Background = background,
				VerticalContentAlignment = verticalAlignment,
				Width = PriceHeaderTb.Width,
				Visibility = Visibility.Collapsed
			};
			lineItemStackPanel.Children.Add(priceTb);

			// Line price is unit price × quantity. A unit price of 12.5 with qty 3 shows 37.5.
			TextBox adjPriceTb = new TextBox()
			{
				Text = (subcomponent.Price * qty).ConvertToCurrencyText(),
				BorderThickness = new Thickness(0),
				Margin = new Thickness(5, 0, 0, 0),
				IsHitTestVisible = false,
				FontWeight = FontWeights.Normal,
				FontSize = 12,
				Background = background,
				VerticalContentAlignment = verticalAlignment,
				Width = AdjPriceHeaderTb.Width,
				Visibility = Visibility.Collapsed
			};
			lineItemStackPanel.Children.Add(adjPriceTb);

			if (_AdminRights)
			{
				// The glyph comes from Segoe MDL2 Assets. The Tag points at the whole row so the
				// click handler can remove it from SubDataStack.
				Button deleteBtn = new Button
				{
					Content = "\xE106",
					FontFamily = new FontFamily("Segoe MDL2 Assets"),
					FontWeight = FontWeights.Normal,
					Background = Brushes.Transparent,
					BorderThickness = new Thickness(0),
					Margin = new Thickness(5, 0, 0, 0),
					HorizontalContentAlignment = HorizontalAlignment.Center,
					VerticalContentAlignment = VerticalAlignment.Center,
					VerticalAlignment = VerticalAlignment.Center,
					Width = 20,
					Height = 22,
					Tag = lineItemStackPanel
				};
				deleteBtn.Click += new RoutedEventHandler(DeleteSubComponentBtn_Click);
				deleteBtn.FontWeight = FontWeights.Bold;
				deleteBtn.Foreground = "#FF0080C0".GetBrushFromHexString();

				lineItemStackPanel.Children.Add(deleteBtn);
			}

			// Six cells in the order AXPartNumberTb_TextChanged indexes them: description, system
			// type, category, quantity, unit price and line price. The prefix list cell is not in
			// the list, so it keeps its text when the part number changes.
			axPartNumberTb.Tag = new List<UIElement>
			{
				descriptionTb,
				systemTypeTb,
				categoryTb,
				qtyTb,
				priceTb,
				adjPriceTb
			};

			partNumberTb.Tag = new List<UIElement>
			{
				descriptionTb,
				systemTypeTb,
				categoryTb,
				qtyTb,
				priceTb,
				adjPriceTb
			};

			// Two cells, unit price then line price, in the order QtyTb_TextChanged expects.
			qtyTb.Tag = new List<UIElement>
			{
				priceTb,
				adjPriceTb
			};
			return lineItemStackPanel;
		}

		/// <summary>
		/// Looks up the typed AX part number and refreshes its row. A "?" in the text opens a
		/// search first: every "?" is removed, and sub-components whose AX or plain part number
		/// contains the rest are listed in a scroller box. Then an exact AX_PartNumber match fills
		/// description, system type, category, unit price and line price and paints them yellow. No
		/// match blanks those cells and zeroes both prices.
		/// </summary>
		private void AXPartNumberTb_TextChanged(object sender, TextChangedEventArgs e)
		{
			if (sender is TextBox)
			{
				TextBox tb = sender as TextBox;
				string partNumber = tb.Text;
				if(partNumber.Contains("?"))
				{
					string lookupstring = partNumber.Replace("?", "");
					IEnumerable<PlayDesignerSubComponents> returnList = PD_SubComponentsDictionary.Values.Where(
						scomp => scomp.AX_PartNumber.Contains(lookupstring)
						|| scomp.PartNumber.Contains(lookupstring)
						);
					string resultsText = string.Empty;
					int stringSize = 0;
					foreach(PlayDesignerSubComponents psc in returnList)
					{
						string message = string.Format("{0} - {1}", psc.AX_PartNumber, psc.Description);
						// The box width is the length of the longest result line plus 50.
						int messageWidth = message.Length + 50;
						if (stringSize < messageWidth) stringSize = messageWidth;
						resultsText += message;
						if(psc != returnList.Last()) resultsText += string.Format("\n", message);
					}
					// The height is 23 per result, capped at 300 and floored at 40. For example, 5
					// results give 115, 1 gives 40 and 20 give 300.
					int msgHeight = 300;
					if(returnList.Count() * 23 < 300)
					{
						msgHeight = returnList.Count() * 23;
						if (msgHeight < 40) msgHeight = 40;
					}
					ScrollerMsgBox sMsgBox = new ScrollerMsgBox("Search Results", resultsText, string.Empty, stringSize, msgHeight, MessageBoxButton.OK);
					sMsgBox.ShowDialog();
				}
				// While the "?" is still present, this compares the full text including the "?".
				// The lookup on the bare number happens on the second pass raised below.
				IEnumerable<PlayDesignerSubComponents> pscQuery = PD_SubComponentsDictionary.Values.Where(
						scomp => scomp.AX_PartNumber == partNumber);
				PlayDesignerSubComponents subComponent = null;
				if(pscQuery.Count() > 0)subComponent = pscQuery.First();
				if (subComponent != null)
				{
					if (tb.Tag != null)
					{
						List<UIElement> tbList = tb.Tag as List<UIElement>;
						if (tbList.Count == 6)
						{
							Brush background = Converter.GetBrushFromHexString("#FFFFFF7B");
							tb.Background = background;
							(tbList[0] as TextBox).Text = subComponent.Description;
							(tbList[0] as TextBox).Background = background;
							(tbList[1] as TextBox).Text = subComponent.SystemType;
							(tbList[1] as TextBox).Background = background;
							(tbList[2] as TextBox).Text = subComponent.Category;
							(tbList[2] as TextBox).Background = background;
							// The quantity cell's current text is parsed here so the line price
							// matches the new unit price.
							double itemQty = Convert.ToDouble((tbList[3] as TextBox).Text);
							(tbList[4] as TextBox).Text = (subComponent.Price).ConvertToCurrencyText();
							(tbList[4] as TextBox).Background = background;
							(tbList[5] as TextBox).Text = ((subComponent.Price * itemQty)).ConvertToCurrencyText();
							(tbList[5] as TextBox).Background = background;
						}
					}
				}
				else
				{
					List<UIElement> tbList = tb.Tag as List<UIElement>;
					if (tbList.Count == 6)
					{
						Brush background = Converter.GetBrushFromHexString("#FFFFFF7B");
						tb.Background = background;
						(tbList[0] as TextBox).Text = string.Empty;
						(tbList[0] as TextBox).Background = background;
						(tbList[1] as TextBox).Text = string.Empty;
						(tbList[1] as TextBox).Background = background;
						(tbList[2] as TextBox).Text = string.Empty;
						(tbList[2] as TextBox).Background = background;
						(tbList[4] as TextBox).Text = (0d).ConvertToCurrencyText();
						(tbList[4] as TextBox).Background = background;
						(tbList[5] as TextBox).Text = (0d).ConvertToCurrencyText();
						(tbList[5] as TextBox).Background = background;
					}
				}
				// Dropping the final character removes a "?" typed at the end. Assigning Text
				// raises TextChanged again, and that pass runs the exact lookup on the bare text.
				// The caret is then placed at the end.
				if (tb.Text.Contains("?"))
				{
					tb.Text = tb.Text.Substring(0, tb.Text.Length - 1);
					tb.SelectionStart = tb.Text.Length;
					tb.SelectionLength = 0;
				}
			}
		}

		/// <summary>
		/// Builds a display row for one roto tube entry. The part number comes from
		/// RotoData.TubePNFromName by name, or "---" when there is none. The row has six children:
		/// part number, description with trim drill, prefix, quantity, price and line price. The
		/// price cells hold "---", so quantity edits leave them unchanged.
		/// </summary>
		private StackPanel CreateTubeLineItem(TubeDataClass tubedata)
		{
			Brush background = Converter.GetBrushFromHexString("#FFEBEBEB");
			Brush backgroundLight = Brushes.White;
			VerticalAlignment verticalAlignment = VerticalAlignment.Center;
			StackPanel lineItemStackPanel = new StackPanel()
			{
				Orientation = Orientation.Horizontal,
				Margin = new Thickness(0, 0, 0, 3)
			};

			TextBox partNumberTb = new TextBox()
			{
				BorderThickness = new Thickness(0),
				Margin = new Thickness(0, 0, 0, 0),
				FontWeight = FontWeights.Normal,
				FontSize = 12,
				Background = Brushes.White,
				Text = RotoData.TubePNFromName.ContainsKey(tubedata.Name) ? RotoData.TubePNFromName[tubedata.Name] : "---",
				VerticalContentAlignment = verticalAlignment,
				Width = PartNumHeaderTb.Width,
			};
			partNumberTb.TextChanged += new TextChangedEventHandler(PartNumberTb_TextChanged);
			lineItemStackPanel.Children.Add(partNumberTb);

			TextBox descriptionTb = new TextBox()
			{
				BorderThickness = new Thickness(0),
				Margin = new Thickness(5, 0, 0, 0),
				IsHitTestVisible = false,
				FontWeight = FontWeights.Normal,
				FontSize = 12,
				Background = background,
				Text = string.Format("{0} ({1})", tubedata.Name, tubedata.TrimDrill),
				VerticalContentAlignment = verticalAlignment,
				Width = DescHeaderTb.Width
			};
			lineItemStackPanel.Children.Add(descriptionTb);

			TextBox prefixListTb = new TextBox()
			{
				BorderThickness = new Thickness(0),
				Margin = new Thickness(5, 0, 0, 0),
				IsHitTestVisible = false,
				FontWeight = FontWeights.Normal,
				FontSize = 12,
				Background = background,
				Text = tubedata.Prefix,
				VerticalContentAlignment = verticalAlignment,
				Width = CategoryHeaderTb.Width + SystemTypeHeaderTb.Width + 5,
			};
			lineItemStackPanel.Children.Add(prefixListTb);

			TextBox qtyTb = new TextBox()
			{
				BorderThickness = new Thickness(0),
				Margin = new Thickness(5, 0, 0, 0),
				FontWeight = FontWeights.Normal,
				HorizontalContentAlignment = HorizontalAlignment.Center,
				FontSize = 12,
				Background = Brushes.White,
				Text = "1",
				VerticalContentAlignment = verticalAlignment,
				Width = QtyHeaderTb.Width
			};
			qtyTb.TextChanged += new TextChangedEventHandler(QtyTb_TextChanged);
			qtyTb.LostFocus += new RoutedEventHandler(QtyTb_LostFocus);
			lineItemStackPanel.Children.Add(qtyTb);

			TextBox priceTb = new TextBox()
			{
				BorderThickness = new Thickness(0),
				Margin = new Thickness(5, 0, 0, 0),
				IsHitTestVisible = false,
				FontWeight = FontWeights.Normal,
				FontSize = 12,
				Background = background,
				Text = "---",
				VerticalContentAlignment = verticalAlignment,
				Width = PriceHeaderTb.Width,
				Visibility = Visibility.Collapsed
			};
			lineItemStackPanel.Children.Add(priceTb);

			TextBox adjPriceTb = new TextBox()
			{
				BorderThickness = new Thickness(0),
				Margin = new Thickness(5, 0, 0, 0),
				IsHitTestVisible = false,
				FontWeight = FontWeights.Normal,
				FontSize = 12,
				Background = background,
				Text = "---",
				VerticalContentAlignment = verticalAlignment,
				Width = AdjPriceHeaderTb.Width,
				Visibility = Visibility.Collapsed
			};
			lineItemStackPanel.Children.Add(adjPriceTb);

			Button deleteBtn = new Button
			{
				Content = "\xE106",
				FontFamily = new FontFamily("Segoe MDL2 Assets"),
				FontWeight = FontWeights.Normal,
				Background = Brushes.Transparent,
				BorderThickness = new Thickness(0),
				Margin = new Thickness(5, 0, 0, 0),
				HorizontalContentAlignment = HorizontalAlignment.Center,
				VerticalContentAlignment = VerticalAlignment.Center,
				VerticalAlignment = VerticalAlignment.Center,
				Width = 20,
				Height = 22,
				Tag = lineItemStackPanel,
				IsEnabled = false
			};

			// Five cells for the part-number box. The PartNumberTb_TextChanged handler wired to it
			// has an empty body.
			partNumberTb.Tag = new List<UIElement>
			{
				descriptionTb,
				prefixListTb,
				qtyTb,
				priceTb,
				adjPriceTb
			};

			qtyTb.Tag = new List<UIElement>
			{
				priceTb,
				adjPriceTb
			};

			return lineItemStackPanel;
		}

		/// <summary>
		/// Twister counterpart of CreateTubeLineItem, with the same six-child layout. The
		/// description is just the name, and the part number is also read from
		/// RotoData.TubePNFromName.
		/// </summary>
		private StackPanel CreateTwisterLineItem(TwisterDataClass twisterdata)
		{
			Brush background = Converter.GetBrushFromHexString("#FFEBEBEB");
			Brush backgroundLight = Brushes.White;
			VerticalAlignment verticalAlignment = VerticalAlignment.Center;
			StackPanel lineItemStackPanel = new StackPanel()
			{
				Orientation = Orientation.Horizontal,
				Margin = new Thickness(0, 0, 0, 3)
			};

			TextBox partNumberTb = new TextBox()
			{
				BorderThickness = new Thickness(0),
				Margin = new Thickness(0, 0, 0, 0),
				FontWeight = FontWeights.Normal,
				FontSize = 12,
				Background = Brushes.White,
				Text = RotoData.TubePNFromName.ContainsKey(twisterdata.Name) ? RotoData.TubePNFromName[twisterdata.Name] : "---",
				VerticalContentAlignment = verticalAlignment,
				Width = PartNumHeaderTb.Width,
			};
			partNumberTb.TextChanged += new TextChangedEventHandler(PartNumberTb_TextChanged);
			lineItemStackPanel.Children.Add(partNumberTb);

			TextBox descriptionTb = new TextBox()
			{
				BorderThickness = new Thickness(0),
				Margin = new Thickness(5, 0, 0, 0),
				IsHitTestVisible = false,
				FontWeight = FontWeights.Normal,
				FontSize = 12,
				Background = background,
				Text = string.Format("{0}", twisterdata.Name),
				VerticalContentAlignment = verticalAlignment,
				Width = DescHeaderTb.Width
			};
			lineItemStackPanel.Children.Add(descriptionTb);

			TextBox prefixListTb = new TextBox()
			{
				BorderThickness = new Thickness(0),
				Margin = new Thickness(5, 0, 0, 0),
				IsHitTestVisible = false,
				FontWeight = FontWeights.Normal,
				FontSize = 12,
				Background = background,
				Text = twisterdata.Prefix,
				VerticalContentAlignment = verticalAlignment,
				Width = CategoryHeaderTb.Width + SystemTypeHeaderTb.Width + 5,
			};
			lineItemStackPanel.Children.Add(prefixListTb);

			TextBox qtyTb = new TextBox()
			{
				BorderThickness = new Thickness(0),
				Margin = new Thickness(5, 0, 0, 0),
				FontWeight = FontWeights.Normal,
				HorizontalContentAlignment = HorizontalAlignment.Center,
				FontSize = 12,
				Background = Brushes.White,
				Text = "1",
				VerticalContentAlignment = verticalAlignment,
				Width = QtyHeaderTb.Width
			};
			qtyTb.TextChanged += new TextChangedEventHandler(QtyTb_TextChanged);
			qtyTb.LostFocus += new RoutedEventHandler(QtyTb_LostFocus);
			lineItemStackPanel.Children.Add(qtyTb);

			TextBox priceTb = new TextBox()
			{
				BorderThickness = new Thickness(0),
				Margin = new Thickness(5, 0, 0, 0),
				IsHitTestVisible = false,
				FontWeight = FontWeights.Normal,
				FontSize = 12,
				Background = background,
				Text = "---",
				VerticalContentAlignment = verticalAlignment,
				Width = PriceHeaderTb.Width,
				Visibility = Visibility.Collapsed
			};
			lineItemStackPanel.Children.Add(priceTb);

			TextBox adjPriceTb = new TextBox()
			{
				BorderThickness = new Thickness(0),
				Margin = new Thickness(5, 0, 0, 0),
				IsHitTestVisible = false,
				FontWeight = FontWeights.Normal,
				FontSize = 12,
				Background = background,
				Text = "---",
				VerticalContentAlignment = verticalAlignment,
				Width = AdjPriceHeaderTb.Width,
				Visibility = Visibility.Collapsed
			};
			lineItemStackPanel.Children.Add(adjPriceTb);

			Button deleteBtn = new Button
			{
				Content = "\xE106",
				FontFamily = new FontFamily("Segoe MDL2 Assets"),
				FontWeight = FontWeights.Normal,
				Background = Brushes.Transparent,
				BorderThickness = new Thickness(0),
				Margin = new Thickness(5, 0, 0, 0),
				HorizontalContentAlignment = HorizontalAlignment.Center,
				VerticalContentAlignment = VerticalAlignment.Center,
				VerticalAlignment = VerticalAlignment.Center,
				Width = 20,
				Height = 22,
				Tag = lineItemStackPanel,
				IsEnabled = false
			};

			partNumberTb.Tag = new List<UIElement>
			{
				descriptionTb,
				prefixListTb,
				qtyTb,
				priceTb,
				adjPriceTb
			};

			qtyTb.Tag = new List<UIElement>
			{
				priceTb,
				adjPriceTb
			};

			return lineItemStackPanel;
		}


		/// <summary>
		/// Asks before removing a row from SubDataStack. Nothing is written to the database until
		/// SaveSubcomponentData runs. The part number appears in the prompt only for a 10-child
		/// row, read from child 0.
		/// </summary>
		private void DeleteSubComponentBtn_Click(object sender, RoutedEventArgs e)
		{
			if(sender is Button)
			{
				Button deleteBtn = sender as Button;
				string itemPN = string.Empty;
				if (deleteBtn.Tag is StackPanel && (deleteBtn.Tag as StackPanel).Children.Count == 10)
				{
					StackPanel sp = deleteBtn.Tag as StackPanel;
					itemPN = string.Format(" ({0})", ((sp.Children[0] as TextBox).Text));
				}
				
				string message = string.Format("Delete the item{0}?", itemPN);
				MessageBoxResult result = MessageBox.Show(message, "Delete", MessageBoxButton.YesNo, MessageBoxImage.Question);
				if (result == MessageBoxResult.Yes)
				{
					SubDataStack.Children.Remove(deleteBtn.Tag as StackPanel);
				}
			}
		}

		/// <summary>
		/// An emptied quantity becomes 1. Setting Text raises QtyTb_TextChanged, which recomputes
		/// the line price.
		/// </summary>
		private void QtyTb_LostFocus(object sender, RoutedEventArgs e)
		{
			if(sender is TextBox)
			{
				TextBox tb = sender as TextBox;
				if (tb.Text == string.Empty) tb.Text = "1";
			}
		}

		/// <summary>
		/// Recomputes the line price from the unit price cell whenever the quantity changes. An
		/// empty box counts as 1 because TryParse is skipped. A non-number leaves everything as it
		/// was. Example: quantity "3" with a unit price of 12.50 shows 37.50.
		/// </summary>
		private void QtyTb_TextChanged(object sender, TextChangedEventArgs e)
		{
			if(sender is TextBox)
			{
				TextBox tb = sender as TextBox;
				double qty = 1;
				if (tb.Text != string.Empty && !double.TryParse(tb.Text, out qty)) return;
				if (tb.Tag != null)
				{
					List<UIElement> tbList = tb.Tag as List<UIElement>;
					if (tbList.Count == 2)
					{
						Brush background = Converter.GetBrushFromHexString("#FFFFFF7B");
						tb.Background = background;
						// The price cell's currency text is parsed back by stripping "$" and ",".
						// Roto rows hold "---" here, so their total is left as it is.
						double unitPrice;
						if (!double.TryParse((tbList[0] as TextBox).Text.Replace("$", "").Replace(",", "").Trim(), out unitPrice)) return;
						double totalPrice = unitPrice * qty;
						(tbList[1] as TextBox).Text = (totalPrice).ConvertToCurrencyText();
					}
				}
			}
		}

		private void PartNumberTb_TextChanged(object sender, TextChangedEventArgs e)
		{
		}

		/// <summary>
		/// Re-renders the current subassembly in Edit mode from the in-memory dictionaries, which
		/// drops unsaved row changes. The Edit and Refresh buttons come back in place of Save, Add
		/// and Cancel.
		/// </summary>
		private void RefreshEdit()
		{
			DisplaySubComponentData(_SelectedListViewItem, true);
			SubDataScroller.Background = SubDataScrollerBackground;
			SaveChangesBtn.Visibility = Visibility.Collapsed;
			AddSubComponentBtn.Visibility = Visibility.Collapsed;
			CancelBtn.Visibility = Visibility.Collapsed;
			EditBtn.Visibility = Visibility.Visible;
			RefreshBtn.Visibility = Visibility.Visible;
		}

		/// <summary>
		/// Needs a selection, because RefreshEdit re-displays _SelectedListViewItem.
		/// </summary>
		private void RefreshBtn_Click(object sender, RoutedEventArgs e)
		{
			if(_SelectedListViewItem != null)
			{
				RefreshEdit();
			}
		}

		/// <summary>
		/// Turns on row editing. It locks the assembly list and the Add, Delete and Close buttons,
		/// enables SubDataStack, and swaps in Save, Add and Cancel. CancelBtn_Click or
		/// SaveChangesBtn_Click undo these states.
		/// </summary>
		private void EditBtn_Click(object sender, RoutedEventArgs e)
		{
			_EditSubComponents = true;
			AssemblyListStack.IsHitTestVisible = false;
			AddSubAssemblyBtn.IsHitTestVisible = false;
			AddSubAssemblyBtn.Opacity = 0.3;
			DeleteSubAssemblyBtn.IsHitTestVisible = false;
			DeleteSubAssemblyBtn.Opacity = 0.3;
			CloseSubAssemblyBtn.IsHitTestVisible = false;
			CloseSubAssemblyBtn.Opacity = 0.3;
			AssemblyListStack.Opacity = 0.3;
			SubDataStack.IsHitTestVisible = _EditSubComponents;
			SubDataScroller.Background = Brushes.LightBlue;
			if (SubDataStack.Children.Count > 0) SubDataStack.Children[0].Focus();
			AddSubComponentBtn.Visibility = Visibility.Visible;
			SaveChangesBtn.Visibility = Visibility.Visible;
			CancelBtn.Visibility = Visibility.Visible;
			EditBtn.Visibility = Visibility.Collapsed;
			RefreshBtn.Visibility = Visibility.Collapsed;
		}

		/// <summary>
		/// Saves, then leaves edit mode whatever the save did. SaveSubcomponentData may already
		/// have called CloseSubAssembly while _EditSubComponents was still true. Clearing the flag
		/// and SubDataStack's hit testing here is what finally makes the rows inert.
		/// </summary>
		private void SaveChangesBtn_Click(object sender, RoutedEventArgs e)
		{
			SaveSubcomponentData();
			_EditSubComponents = false;
			SubDataStack.IsHitTestVisible = _EditSubComponents;
			SubDataScroller.Background = SubDataScrollerBackground;
			CloseSubAssemblyBtn.IsHitTestVisible = true;
			CloseSubAssemblyBtn.Opacity = 1;
			AddSubComponentBtn.Visibility = Visibility.Collapsed;
			SaveChangesBtn.Visibility = Visibility.Collapsed;
			CancelBtn.Visibility = Visibility.Collapsed;
			EditBtn.Visibility = Visibility.Visible;
			RefreshBtn.Visibility = Visibility.Visible;
			AssemblyListStack.IsHitTestVisible = true;
			AssemblyListStack.Opacity = 1;
		}

		/// <summary>
		/// Reads every 10-child row in SubDataStack into PlayDesignerSubAssemblies records and
		/// writes them. If the AX part number already keys a subassembly, the rows replace the old
		/// set after a before-and-after confirmation, but only when the two sets differ. Otherwise
		/// the rows are inserted as a new subassembly after confirmation. Once the user answers
		/// either prompt, the pane is closed, both dictionaries are reloaded and the list is
		/// repopulated. With no rows at all, an error is shown and nothing is written.
		/// </summary>
		private void SaveSubcomponentData()
		{
			List<PlayDesignerSubAssemblies> subAssemblyList = new List<PlayDesignerSubAssemblies>();
			if (SubDataStack != null && SubDataStack.Children.Count > 0)
			{
				foreach (object obj in SubDataStack.Children)
				{
					if (obj is StackPanel)
					{
						StackPanel lineItemSP = obj as StackPanel;
						if (lineItemSP.Children.Count == 10)
						{
							// Each record takes its header from the two part-number boxes and uses
							// the row's child 0 text for all three sub-component part numbers. The
							// quantity comes from child 6.
							PlayDesignerSubAssemblies psaAxPN = new PlayDesignerSubAssemblies
							{
								SubAssemblyPN = PD_PartNumberTb.Text,
								AX_SubAssemblyPN = PD_AXPartNumberTb.Text,
								Active = 1,
							};
							string partNumberString = (lineItemSP.Children[0] as TextBox).Text;
							psaAxPN.SubComponentPN = partNumberString;
							psaAxPN.PD_SubComponentPN = partNumberString;
							psaAxPN.AX_SubComponentPN = partNumberString;
							psaAxPN.SubComponentQty = Convert.ToDouble((lineItemSP.Children[6] as TextBox).Text);
							(lineItemSP.Children[1] as TextBox).Text = (lineItemSP.Children[0] as TextBox).Text;
							subAssemblyList.Add(psaAxPN);
						}
					}
				}
			}
			if (subAssemblyList.Count > 0)
			{
				SubDataScroller.Background = SubDataScrollerBackground;
				PlayDesignerSubAssemblies psa = new PlayDesignerSubAssemblies();

				// The trimmed AX part number decides between replacing and inserting.
				if (PD_SubAssembliesDictionary.ContainsKey(PD_AXPartNumberTb.Text.Trim()))
				{
					psa = PD_SubAssembliesDictionary[PD_AXPartNumberTb.Text.Trim()];
					// originalValues and thisValues feed the confirmation text, one "ID - AX PN -
					// description [qty]" line per row, with "Unknown" when no description is
					// found.
					string originalValues = string.Empty;
					foreach (PlayDesignerSubComponents psc in psa.SubComponentList)
					{
						string desc = "Unknown";
						if (PD_SubComponentsDictionary.ContainsKey(psc.AX_PartNumber)) desc = PD_SubComponentsDictionary[psc.AX_PartNumber].Description;
						originalValues += string.Format("{0} - {1} - {2} [{3}]\n",
							PD_SubComponentsDictionary.ContainsKey(psc.PartNumber) ? PD_SubComponentsDictionary[psc.PartNumber].ID.ToString() :
							PD_SubComponentsDictionary.ContainsKey(psc.AX_PartNumber) ? PD_SubComponentsDictionary[psc.AX_PartNumber].ID.ToString() : "???",
							psc.AX_PartNumber, desc, psc.Qty);
					}
					string thisValues = string.Format("\n");
					foreach (PlayDesignerSubAssemblies tempPsa in subAssemblyList)
					{
						string desc = "Unknown";
						if (PD_SubComponentsDictionary.ContainsKey(tempPsa.AX_SubComponentPN)) desc = PD_SubComponentsDictionary[tempPsa.AX_SubComponentPN].Description;
						thisValues += string.Format("{0} - {1} - {2} [{3}]\n",
														tempPsa.ID,
														tempPsa.AX_SubComponentPN,
														desc, tempPsa.SubComponentQty);
					}
					// Equality ignores order. Each old row scores once for every new row with the
					// same AX part number and quantity. Old [A×2, B×1] and new [B×1, A×2] give
					// pnGood 2 with equal counts, so sameList is true and the method does nothing
					// more.
					bool sameList = false;
					int pnGood = 0;
					foreach (PlayDesignerSubComponents tempPsc in psa.SubComponentList)
					{
						foreach (PlayDesignerSubAssemblies tempPsa in subAssemblyList)
						{
							if (tempPsc.AX_PartNumber == tempPsa.AX_SubComponentPN && tempPsc.Qty == tempPsa.SubComponentQty)
							{
								pnGood++;
							}
						}
					}
					if (psa.SubComponentList.Count == subAssemblyList.Count && pnGood == psa.SubComponentList.Count) sameList = true;

					// Only a changed set is confirmed and written. An unchanged set returns with
					// the pane still open.
					if ((psa.SubComponentList.Count != subAssemblyList.Count) || (psa.SubComponentList.Count == subAssemblyList.Count && !sameList))
					{
						string errorMessage = string.Empty;
						string message = string.Format("Are you sure you want to delete/replace:\n\n{0}\nReplace them with these?\n\n{1}", originalValues, thisValues);
						MessageBoxResult result = MessageBox.Show(message, "Delete Subassemblies", MessageBoxButton.YesNo, MessageBoxImage.Question);
						if (result == MessageBoxResult.Yes)
						{
							using var scope = new System.Transactions.TransactionScope();
							// Replacement deletes every existing row first, then inserts the new
							// ones, in one transaction. When any delete or insert fails, all are
							// undone and the old rows are kept; the error text lists only what failed.
							foreach (PlayDesignerSubComponents psc in psa.SubComponentList)
							{
								// Old rows are deleted by their sub-component ID under the trimmed
								// AX part number, with the user name from the main window.
								if(!GALMELIN_Quavivan.DeleteSubAssembly(PDU.Instance.SubAssembliesTable, PD_AXPartNumberTb.Text.Trim(), psc.ID, _MainWindow.UserInformation.User_Name))
								{
									errorMessage += string.Format("Cannot Delete {0} - {1}", PD_AXPartNumberTb.Text.Trim(), psc.ID);
								}
							}
							foreach (PlayDesignerSubAssemblies tempPsa in subAssemblyList)
							{
								if (!GALMELIN_Quavivan.CreateSubAssemblyEntry(PD_AXPartNumberTb.Text.Trim(), tempPsa, PDU.Instance.SubAssembliesTable))
								{
									errorMessage += string.Format("Cannot Create {0} - {1}", PD_AXPartNumberTb.Text.Trim(), tempPsa.ID);
								}
							}
							if (errorMessage == string.Empty) scope.Complete();
						}
						else RefreshEdit();
						// Any collected errors are shown in one box after the transaction scope
						// has been disposed at the end of the Yes block.
						if (errorMessage != string.Empty)
						{
							MessageBox.Show(errorMessage, "Errors", MessageBoxButton.OK, MessageBoxImage.Hand);
						}

						// The pane is closed and the data reloaded on Yes and No alike. On No,
						// RefreshEdit first re-renders the pane, and CloseSubAssembly then clears
						// it.
						CloseSubAssembly();
						//Dictionaries update
						PD_SubComponentsDictionary = GALMELIN_Quavivan.GetPlayDesignerSubComponents(PDU.Instance.SubcomponentsTable);
						//Retry if null because the table is locked
						while (PD_SubComponentsDictionary == null)
						{
							Utilities.Utilities.ThreadDelay();
							PD_SubComponentsDictionary = GALMELIN_Quavivan.GetPlayDesignerSubComponents(PDU.Instance.SubcomponentsTable);
						}
						// Subassemblies are reloaded after sub-components because they are built
						// from the fresh sub-component dictionary.
						PD_SubAssembliesDictionary = GALMELIN_Quavivan.GetPlayDesignerSubAssemblies(PDU.Instance.SubAssembliesTable, PD_SubComponentsDictionary);
						while (PD_SubAssembliesDictionary == null)
						{
							Utilities.Utilities.ThreadDelay();
							PD_SubAssembliesDictionary = GALMELIN_Quavivan.GetPlayDesignerSubAssemblies(PDU.Instance.SubAssembliesTable, PD_SubComponentsDictionary);
						}
						ApplyFilter(false);
					}
				}
				else
				{
					PlayDesignerSubAssemblies psaAX = new PlayDesignerSubAssemblies
					{
						AX_SubAssemblyPN = PD_AXPartNumberTb.Text.Trim(),
					};

					// Confirmation text for a new subassembly, in the same line format as the
					// replace path.
					string valuesString = string.Format("\n");
					foreach (PlayDesignerSubAssemblies tempPsa in subAssemblyList)
					{
						string desc = "Unknown";
						if (PD_SubComponentsDictionary.ContainsKey(tempPsa.AX_SubComponentPN)) desc = PD_SubComponentsDictionary[tempPsa.AX_SubComponentPN].Description;
						valuesString += string.Format("{0} - {1} - {2} [{3}]\n",
														tempPsa.ID,
														tempPsa.AX_SubComponentPN,
														desc, tempPsa.SubComponentQty);
					}
					string totalErrorMessages = string.Empty;
					string message = string.Format("Are you sure you want to Add the new SubAssembly {0}\n\n{1}", PD_AXPartNumberTb.Text.Trim(), valuesString);
					MessageBoxResult result = MessageBox.Show(message, "Add SubAssembly", MessageBoxButton.YesNo, MessageBoxImage.Question);
					if (result == MessageBoxResult.Yes)
					{
						// Each row is inserted separately and failures are collected. Every record
						// is appended to _PD_SubAssemblies, the list that deletes search.
						foreach(PlayDesignerSubAssemblies tempPsa in subAssemblyList)
						{
							if(!GALMELIN_Quavivan.CreateSubAssemblyEntry(PD_AXPartNumberTb.Text.Trim(), tempPsa, PDU.Instance.SubAssembliesTable))
							{
								totalErrorMessages += string.Format("Cannot Create {0} - {1}", PD_AXPartNumberTb.Text.Trim(), tempPsa.ID);
							}
							_PD_SubAssemblies.Add(tempPsa);
						}
						
					}
					else RefreshEdit();
					if (totalErrorMessages != string.Empty)
					{
						MessageBox.Show(totalErrorMessages, "Errors", MessageBoxButton.OK, MessageBoxImage.Hand);
					}
					CloseSubAssembly();
					//Dictionaries update
					PD_SubComponentsDictionary = GALMELIN_Quavivan.GetPlayDesignerSubComponents(PDU.Instance.SubcomponentsTable);
					//Retry if null because the table is locked
					while (PD_SubComponentsDictionary == null)
					{
						Utilities.Utilities.ThreadDelay();
						PD_SubComponentsDictionary = GALMELIN_Quavivan.GetPlayDesignerSubComponents(PDU.Instance.SubcomponentsTable);
					}
					PD_SubAssembliesDictionary = GALMELIN_Quavivan.GetPlayDesignerSubAssemblies(PDU.Instance.SubAssembliesTable, PD_SubComponentsDictionary);
					while (PD_SubAssembliesDictionary == null)
					{
						Utilities.Utilities.ThreadDelay();
						PD_SubAssembliesDictionary = GALMELIN_Quavivan.GetPlayDesignerSubAssemblies(PDU.Instance.SubAssembliesTable, PD_SubComponentsDictionary);
					}
					ApplyFilter(false);
				}
			}
			else MessageBox.Show("It is not possible to save a Sub-Assembly with no sub-components. Please add at least one sub-component in order to save", "Save Error", MessageBoxButton.OK, MessageBoxImage.Exclamation);
		}

		/// <summary>
		/// Leaves edit mode without reverting row edits. The rows keep what was typed until
		/// RefreshEdit or a new selection redraws them. Add and Delete stay dimmed while Close is
		/// enabled, so CloseSubAssembly is the way back to them.
		/// </summary>
		private void CancelBtn_Click(object sender, RoutedEventArgs e)
		{
			_EditSubComponents = false;
			AssemblyListStack.IsHitTestVisible = true;
			AssemblyListStack.Opacity = 1;
			AddSubAssemblyBtn.IsHitTestVisible = false;
			AddSubAssemblyBtn.Opacity = 0.3;
			DeleteSubAssemblyBtn.IsHitTestVisible = false;
			DeleteSubAssemblyBtn.Opacity = 0.3;
			CloseSubAssemblyBtn.IsHitTestVisible = true;
			CloseSubAssemblyBtn.Opacity = 1;
			SubDataStack.IsHitTestVisible = false;
			SubDataScroller.Background = SubDataScrollerBackground;
			AddSubComponentBtn.Visibility = Visibility.Collapsed;
			SaveChangesBtn.Visibility = Visibility.Collapsed;
			CancelBtn.Visibility = Visibility.Collapsed;
			EditBtn.Visibility = Visibility.Visible;
			RefreshBtn.Visibility = Visibility.Visible;
		}

		/// <summary>
		/// Opens the raster viewer modally on the last component whose picture loaded.
		/// </summary>
		private void ComponentImage_MouseDown(object sender, MouseButtonEventArgs e)
		{
			ComponentRasterViewer crv = new ComponentRasterViewer(_LibraryPath, _SelectedComponent);
			crv.ShowDialog();
		}

		private void CopyFilename_Click(object sender, RoutedEventArgs e)
		{
			// CopyFilename is hit-testable only while the pane is in Edit mode.
			Clipboard.SetData(DataFormats.Text, PD_FilenameTb.Text);
		}

		private void CopyPN_Click(object sender, RoutedEventArgs e)
		{
			Clipboard.SetData(DataFormats.Text, PD_AXPartNumberTb.Text);
		}

		/// <summary>
		/// Prompts for each source to reload, then clears the pane. InitializeSQLData ends in
		/// ApplyFilter(true), which locks the filter box and hides the Filter button. The next two
		/// lines show Filter again and hide Remove Filter.
		/// </summary>
		private void RefreshListViewBtn_Click(object sender, RoutedEventArgs e)
		{
			InitializeSQLData(true, true);
			ClearDetailsPane();
			FilterBtn.Visibility = Visibility.Visible;
			RemoveFilterBtn.Visibility = Visibility.Collapsed;
		}

		/// <summary>
		/// Repopulates the list from FilterTb. A non-empty filter resets to page 1, since filtered
		/// results use one large page. hidebutton locks the filter box and swaps Filter for Remove
		/// Filter until RemoveFilterBtn_Click.
		/// </summary>
		private void ApplyFilter(bool hidebutton)
		{
			if (FilterTb.Text != string.Empty) _PageNumber = 1;
			PopulateComponentsListView(FilterTb.Text, _PageNumber);
			if (hidebutton)
			{
				FilterBtn.Visibility = Visibility.Hidden;
				RemoveFilterBtn.Visibility = Visibility.Visible;
				FilterTb.IsReadOnly = true;
				FilterTb.Background = Brushes.LightGray;
			}
		}

		private void FilterBtn_Click(object sender, RoutedEventArgs e)
		{
			ApplyFilter(true);
		}

		/// <summary>
		/// Repopulates without a filter at the current page and unlocks the filter box.
		/// </summary>
		private void RemoveFilterBtn_Click(object sender, RoutedEventArgs e)
		{
			PopulateComponentsListView(string.Empty, _PageNumber);
			FilterTb.Text = string.Empty;
			FilterBtn.Visibility = Visibility.Visible;
			RemoveFilterBtn.Visibility = Visibility.Collapsed;
			FilterTb.IsReadOnly = false;
			FilterTb.Background = Brushes.White;
		}

		private void FilterTb_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			// Enter applies the filter the same way as the Filter button.
			if (e.Key == System.Windows.Input.Key.Return)
			{
				ApplyFilter(true);
			}
		}

		/// <summary>
		/// Advances only while a later page exists. With 950 records at 400 per page, ceil(950 /
		/// 400) = 3 pages, so from page 3 a move to page 4 is ignored.
		/// </summary>
		private void NextBtn_Click(object sender, RoutedEventArgs e)
		{
			double pages = Math.Ceiling(Convert.ToDouble(_RecordCount) / _PageSize);
			if (!(_PageNumber + 1 > Convert.ToInt32(pages)))
			{
				_PageNumber++;
				PopulateComponentsListView(FilterTb.Text, _PageNumber);
			}
		}

		/// <summary>
		/// Stops at page 1.
		/// </summary>
		private void PrevBtn_Click(object sender, RoutedEventArgs e)
		{
			if (!(_PageNumber - 1 < 1))
			{
				_PageNumber--;
				PopulateComponentsListView(FilterTb.Text, _PageNumber);
			}
		}

		private void FirstBtn_Click(object sender, RoutedEventArgs e)
		{
			if (!(_PageNumber == 1))
			{
				_PageNumber = 1;
				PopulateComponentsListView(FilterTb.Text, _PageNumber);
			}
		}

		/// <summary>
		/// Jumps to ceil(records / page size). For example, 950 / 400 = 2.375 gives page 3.
		/// </summary>
		private void LastBtn_Click(object sender, RoutedEventArgs e)
		{
			double totalRecordsDbl = Convert.ToDouble(_RecordCount);
			double pageSizeDbl = Convert.ToDouble(_PageSize);
			double totalPagesDbl = totalRecordsDbl / pageSizeDbl;
			double lastPageNumberDbl = Math.Ceiling(totalPagesDbl);
			// Math.Ceiling never returns less than its input, so this increment does not run. With
			// zero records lastPageNumberDbl is 0 and the page becomes 0.
			if (lastPageNumberDbl < totalPagesDbl) lastPageNumberDbl += 1;

			if (!(_PageNumber == Convert.ToInt32(lastPageNumberDbl)))
			{
				_PageNumber = Convert.ToInt32(lastPageNumberDbl);
				PopulateComponentsListView(FilterTb.Text, _PageNumber);
			}
		}

		/// <summary>
		/// Resets the details pane to a blank view. It clears the picture, names and part numbers
		/// (both part-number boxes are made read-only), clears the sub-component and roto rows, and
		/// shows zero prices. The combo box items are cleared by DisplaySubComponentData, not here.
		/// </summary>
		private void ClearDetailsPane()
		{
			ComponentImage.Source = null;
			PD_ComponentNameTb.Text = string.Empty;
			PD_ComponentNameTb.Visibility = Visibility.Visible;
			PD_ComponentNameCb.Visibility = Visibility.Collapsed;
			FamilyTb.Text = string.Empty;
			RevisionTb.Text = string.Empty;
			PD_FilenameTb.Text = string.Empty;
			PD_PartNumberTb.Text = string.Empty;
			PD_PartNumberTb.IsReadOnly = true;
			PD_AXPartNumberTb.Text = string.Empty;
			PD_AXPartNumberTb.IsReadOnly = true;
			SubComponentOptionsStack.IsEnabled = false;
			SubComponentOptionsStack.Opacity = 0.3;
			SubDataStack.Children.Clear();
			TotalPriceTb.Text = "$ 0.00";
			PD_PriceTb.Text = "$ 0.00";
			//RotoData TwisterData
			RotoDataStack.Children.Clear();
		}

		/// <summary>
		/// Deletes either every F7-tagged subassembly or, with none tagged, the one shown in the
		/// pane. Matching is exact on SubAssemblyPN within _PD_SubAssemblies, and every matching
		/// record is deleted one by one. A failed delete is spoken and printed to the console. A
		/// successful one removes the record from the list and its key from
		/// PD_SubAssembliesDictionary.
		/// </summary>
		private void DeleteSubAssemblyBtn_Click(object sender, RoutedEventArgs e)
		{
			
			if (_TaggedItems.Count > 0)
			{
				string msgBoxMessage = string.Empty;
				foreach(string partnumber in _TaggedItems)
				{
					msgBoxMessage += string.Format("{0}\n", partnumber);
				}
				// The dialog height is 14 per tagged item, capped at 500. For example, 10 items
				// give 140 and 40 items give 500.
				int lines = _TaggedItems.Count * 14;
				if (lines > 500) lines = 500;
				ScrollerMsgBox sMsgBox = new ScrollerMsgBox("Delete Subassemblies",
							msgBoxMessage,
							"Are you sure you want to delete these subassemblies?",
							300, lines, MessageBoxButton.YesNo);
				sMsgBox.ShowDialog();
				if (sMsgBox.MessageBoxResult == MessageBoxResult.Yes)
				{
					foreach (string subassemblyPN in _TaggedItems)
					{
						IEnumerable<PlayDesignerSubAssemblies> qList = _PD_SubAssemblies.Where
							(subAssy => subAssy.SubAssemblyPN == subassemblyPN);//Strict here
						// Copied to a list so that removing from _PD_SubAssemblies inside the loop
						// does not change the sequence being enumerated.
						List<PlayDesignerSubAssemblies> queryList = qList.ToList();
						if (queryList.Count > 0)
						{
							foreach (PlayDesignerSubAssemblies psa in queryList)
							{
								bool isDeleted = GALMELIN_Quavivan.DeleteSubAssembly(PDU.Instance.SubAssembliesTable, psa, _MainWindow.UserInformation.User_Name);
								if (!isDeleted)
								{
									Speech.Say(string.Format("Delete Failed for SubAssembly {0}", psa.SubAssemblyPN), 2);
									Console.WriteLine(string.Format("Delete Failed for SubAssembly {0}", psa.SubAssemblyPN));
								}
								else
								{
									_PD_SubAssemblies.Remove(psa);
									if (PD_SubAssembliesDictionary.ContainsKey(psa.SubAssemblyPN)) PD_SubAssembliesDictionary.Remove(psa.SubAssemblyPN);
								}
							}
						}
					}
					// Tags are cleared after a confirmed batch, and the list is rebuilt with the
					// current filter and page.
					ClearDetailsPane();
					_TaggedItems.Clear();
					_TaggedItem = string.Empty;
					PopulateComponentsListView(FilterTb.Text, _PageNumber);
				}
			}
			else if(_TaggedItems.Count == 0)
			{
				// The AX box is used unless DisplaySubComponentData coloured the part-number box
				// red because it differs from the matched part number. In that case the
				// part-number box is used.
				string PN_ToDelete = PD_AXPartNumberTb.Text;
				if (PD_PartNumberTb.Foreground == Brushes.Red) PN_ToDelete = PD_PartNumberTb.Text;
				if (PN_ToDelete != string.Empty)
				{
					string message = string.Format("Are you sure you want to delete the subassembly {0}?", PN_ToDelete);
					MessageBoxResult result = MessageBox.Show(message, "Delete SubAssembly", MessageBoxButton.YesNo, MessageBoxImage.Question);
					if (result == MessageBoxResult.Yes)
					{
						IEnumerable<PlayDesignerSubAssemblies> qList = _PD_SubAssemblies.Where(subAssy => subAssy.SubAssemblyPN == PN_ToDelete); //Strict here
						List<PlayDesignerSubAssemblies> queryList = qList.ToList();
						if (queryList.Count > 0)
						{
							foreach (PlayDesignerSubAssemblies psa in queryList)
							{
								bool isDeleted = GALMELIN_Quavivan.DeleteSubAssembly(PDU.Instance.SubAssembliesTable, psa, _MainWindow.UserInformation.User_Name);
								if (!isDeleted)
								{
									Speech.Say(string.Format("Delete Failed for SubAssembly {0}", psa.SubAssemblyPN), 2);
									Console.WriteLine(string.Format("Delete Failed for SubAssembly {0}", psa.SubAssemblyPN));
								}
								else
								{
									_PD_SubAssemblies.Remove(psa);
									if (PD_SubAssembliesDictionary.ContainsKey(psa.SubAssemblyPN)) PD_SubAssembliesDictionary.Remove(psa.SubAssemblyPN);
								}
							}
						}
						ClearDetailsPane();
						// This path rebuilds the list with an empty filter.
						PopulateComponentsListView(string.Empty, _PageNumber);
					}
				}
				else
				{
					// With no part number shown, the AX box is unlocked so a number can be typed
					// before pressing the button again.
					PD_AXPartNumberTb.IsReadOnly = false;
				}
			}
		}

		/// <summary>
		/// Starts a new subassembly. It clears the pane, enters row-editing mode, dims the
		/// component fields and makes the AX box editable for the new part number, with Submit and
		/// Cancel shown. NewAssemblySubmitBtn_Click checks the number, and rows are then added and
		/// saved through the insert path of SaveSubcomponentData.
		/// </summary>
		private void AddSubAssemblyBtn_Click(object sender, RoutedEventArgs e)
		{
			ClearDetailsPane();
			_EditSubComponents = true;
			SubDataStack.IsHitTestVisible = _EditSubComponents;
			SubDataScroller.Background = Brushes.LightBlue;
			if (SubDataStack.Children.Count > 0) SubDataStack.Children[0].Focus();
			AddSubComponentBtn.Visibility = Visibility.Visible;
			SaveChangesBtn.Visibility = Visibility.Visible;
			CancelBtn.Visibility = Visibility.Visible;
			EditBtn.Visibility = Visibility.Collapsed;
			RefreshBtn.Visibility = Visibility.Collapsed;
			AddSubAssemblyBtn.Opacity = 0.3;
			AddSubAssemblyBtn.IsHitTestVisible = false;
			DeleteSubAssemblyBtn.Opacity = 0.3;
			DeleteSubAssemblyBtn.IsHitTestVisible = false;
			CloseSubAssemblyBtn.Opacity = 1;
			CloseSubAssemblyBtn.IsHitTestVisible = true;
			_NewSubAssembly.Clear();
			ModeLbl.Content = "Edit";
			ModeLbl.Background = "#FFFFCE29".GetBrushFromHexString();
			PD_ComponentNameTb.Opacity = 0.3;
			FamilyTb.Opacity = 0.3;
			RevisionTb.Opacity = 0.3;
			PD_FilenameTb.Opacity = 0.3;
			PD_PartNumberTb.Opacity = 0.3;
			PD_PartNumberTb.Width = 160;
			PD_AXPartNumberTb.Width = 160;
			PD_AXPartNumberTb.IsReadOnly = false;
			PD_AXPartNumberTb.Background = Brushes.LightBlue;
			NewAssemblyCancelBtn.Visibility = Visibility.Visible;
			NewAssemblySubmitBtn.Visibility = Visibility.Visible;
			PD_AXPartNumberTb.Focus();
		}

		/// <summary>
		/// Appends a blank row with price 0 and quantity 1. Nothing is added until an AX part
		/// number is present.
		/// </summary>
		private void AddSubComponentBtn_Click(object sender, RoutedEventArgs e)
		{
			if(PD_AXPartNumberTb.Text != string.Empty)
			{
				PlayDesignerSubComponents psc = new PlayDesignerSubComponents { Price = 0 };
				SubDataStack.Children.Add(CreateLineItem(psc, PD_AXPartNumberTb.Text, 1));
			}
		}

		/// <summary>
		/// Returns the window to view mode. It clears the pane and unlocks the list, re-enables Add
		/// and Delete, and dims Close and the options. It also restores the part-number box widths
		/// and read-only state and hides the new-assembly buttons. SubDataStack follows
		/// _EditSubComponents, so a caller must clear that flag before or after this call to leave
		/// the rows inert.
		/// </summary>
		private void CloseSubAssembly()
		{
			ClearDetailsPane();
			ComponentsListView.Opacity = 1;
			ComponentsListView.IsHitTestVisible = true;
			ComponentsListView.Opacity = 1;
			ComponentsListView.IsHitTestVisible = true;
			ModeLbl.Content = "View";
			ModeLbl.Background = "#FFD0D0D0".GetBrushFromHexString();
			CopyFilename.IsHitTestVisible = false;
			CopyPN.IsHitTestVisible = false;
			AddSubAssemblyBtn.Opacity = 1;
			AddSubAssemblyBtn.IsHitTestVisible = true;
			DeleteSubAssemblyBtn.Opacity = 1;
			DeleteSubAssemblyBtn.IsHitTestVisible = true;
			CloseSubAssemblyBtn.Opacity = 0.3;
			CloseSubAssemblyBtn.IsHitTestVisible = false;
			SubComponentOptionsStack.IsHitTestVisible = false;
			SubComponentOptionsStack.IsEnabled = false;
			SubComponentOptionsStack.Opacity = 0.3;
			ComponentsListView.SelectedIndex = -1;
			PD_PartNumberTb.Width = 235;
			PD_AXPartNumberTb.Width = 240;
			PD_AXPartNumberTb.IsReadOnly = true;
			PD_AXPartNumberTb.Background = Brushes.WhiteSmoke;
			NewAssemblyCancelBtn.Visibility = Visibility.Collapsed;
			NewAssemblySubmitBtn.Visibility = Visibility.Collapsed;

			SubDataStack.IsHitTestVisible = _EditSubComponents;
			SubDataScroller.Background = SubDataScrollerBackground;
			AddSubComponentBtn.Visibility = Visibility.Collapsed;
			SaveChangesBtn.Visibility = Visibility.Collapsed;
			CancelBtn.Visibility = Visibility.Collapsed;
			EditBtn.Visibility = Visibility.Visible;
			RefreshBtn.Visibility = Visibility.Visible;
			AssemblyListStack.IsHitTestVisible = true;
			AssemblyListStack.Opacity = 1;
			PD_ComponentNameTb.Opacity = 1;
			FamilyTb.Opacity = 1;
			RevisionTb.Opacity = 1;
			PD_FilenameTb.Opacity = 1;
			PD_PartNumberTb.Opacity = 1;
		}

		private void CloseSubAssemblyBtn_Click(object sender, RoutedEventArgs e)
		{
			CloseSubAssembly();
		}

		/// <summary>
		/// Checks a new subassembly part number. An unused number gets its component record,
		/// picture, price and roto groups filled as in DisplaySubComponentData, but matched only on
		/// the exact number, with a total of zero and no rows. A synthetic _SelectedListViewItem is
		/// made with the same Tag order as list items, so RefreshEdit can re-display it. A number
		/// that already exists shows an error and leaves the form as it is.
		/// </summary>
		private void NewAssemblySubmitBtn_Click(object sender, RoutedEventArgs e)
		{
			// Both boxes take the trimmed AX text, so a new subassembly starts with identical part
			// numbers in both boxes.
			PD_PartNumberTb.Text = PD_AXPartNumberTb.Text.Trim();
			PD_AXPartNumberTb.Text = PD_AXPartNumberTb.Text.Trim();
			string Parent_PN = PD_AXPartNumberTb.Text;
			double TotalPrice = 0;
			PD_ComponentNameTb.Opacity = 1;
			FamilyTb.Opacity = 1;
			RevisionTb.Opacity = 1;
			PD_FilenameTb.Opacity = 1;
			PD_PartNumberTb.Opacity = 1;
			PD_PartNumberTb.Width = 160;
			PD_AXPartNumberTb.Width = 160;
			PD_AXPartNumberTb.IsReadOnly = false;
			PD_AXPartNumberTb.Background = Brushes.WhiteSmoke;

			PlayDesignerSubAssemblies psa = new PlayDesignerSubAssemblies();
			if (!PD_SubAssembliesDictionary.ContainsKey(Parent_PN))
			{
				psa.SubAssemblyPN = Parent_PN;
				IEnumerable<KeyValuePair<string, ComponentData>> componentsDictionaryList = ComponentDataDictionary.Instance.Where(comp => 
					comp.Value.Partnumber.Contains(Parent_PN) 
					&& comp.Value.Obsolete == "No");//Do not return results of obsolete subassemblies
				List<ComponentData> l_componentsDictionaryList = new List<ComponentData>();
				foreach (KeyValuePair<string, ComponentData> kvp in componentsDictionaryList)
				{
					if (kvp.Value.Partnumber == Parent_PN) //Meaning that family and description become available only if the name is in ComponentData class
						l_componentsDictionaryList.Add(kvp.Value);
				}
				ComponentData component = new ComponentData();
				string componentName = string.Empty;
				if (l_componentsDictionaryList.Count == 1)
				{
					componentName = l_componentsDictionaryList[0].Name;
					component = l_componentsDictionaryList[0];
					PD_ComponentNameTb.Text = componentName;
					PD_ComponentNameTb.Visibility = Visibility.Visible;
					PD_ComponentNameCb.Visibility = Visibility.Collapsed;
				}
				else if (l_componentsDictionaryList.Count > 1)
				{
					foreach (ComponentData cd in l_componentsDictionaryList)
					{
						ComboBoxItem cbi = new ComboBoxItem { Content = cd.Name };
						PD_ComponentNameCb.Items.Add(cbi);
					}
					PD_ComponentNameTb.Visibility = Visibility.Collapsed;
					PD_ComponentNameCb.Visibility = Visibility.Visible;
					PD_ComponentNameCb.SelectedIndex = 0;
					component = l_componentsDictionaryList[0];
				}
				
				PD_FilenameTb.Text = component.FileName;
				// When a component matched exactly, its Partnumber equals Parent_PN and the box
				// keeps its value.
				PD_AXPartNumberTb.Text = component.Partnumber;
				FamilyTb.Text = component.Family;
				RevisionTb.Text = component.Revision;
				PD_ComponentNameTb.Text = component.Name;
				string filePath = _LibraryPath + string.Format(@"{0}\{1}\{1}.jpg", component.Family, component.FileName);
				if (component.FileName != null && File.Exists(filePath))
				{
					_SourceImage = new BitmapImage(new Uri(filePath, UriKind.Absolute));
					System.Drawing.Rectangle mainScreen = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
					_SelectedComponent = component;
					_AspectRatio = _ImageWidth / _ImageHeight;
					ComponentImage.Source = _SourceImage;
					RenderOptions.SetBitmapScalingMode(ComponentImage, BitmapScalingMode.HighQuality);
				}
				else ComponentImage.Source = null;
				if (_MainWindow.PD_Pricing.ContainsKey(Parent_PN)) PD_PriceTb.Text = string.Format("{0}", (_MainWindow.PD_Pricing[Parent_PN].Price).ConvertToCurrencyText());
				else PD_PriceTb.Text = "N/A";
				TotalPriceTb.Text = string.Format("{0}", (TotalPrice).ConvertToCurrencyText());
				///
				///ROTO Data
				///
				RotoDataStack.Children.Clear();
				Dictionary<string, TwisterDataClass> twisterData = new Dictionary<string, TwisterDataClass>();
				if (RotoData.RotoTwisterDictionary.Count == 0 || RotoData.RotoTwisterDictionary.Count == 0)
				{
					_MainWindow.ReadRotoDataXML(_MainWindow.SupportPath + @"RotoData.xml");
				}
				if (RotoData.RotoTwisterDictionary.ContainsKey(PD_FilenameTb.Text.Trim())) twisterData = RotoData.RotoTwisterDictionary[PD_FilenameTb.Text.Trim()];
				Dictionary<string, TubeDataClass> tubeData = new Dictionary<string, TubeDataClass>();
				if (RotoData.RotoTubeDictionary.ContainsKey(PD_FilenameTb.Text.Trim())) tubeData = RotoData.RotoTubeDictionary[PD_FilenameTb.Text.Trim()];
				if (twisterData.Count > 0)
				{
					Label rotoLabel = new Label()
					{
						Content = "[RotoData] - Twisters",
						FontWeight = FontWeights.DemiBold,
						FontSize = 12,
						Margin = new Thickness(0, 0, 0, 5),
						HorizontalContentAlignment = HorizontalAlignment.Left,
						VerticalContentAlignment = VerticalAlignment.Center
					};
					RotoDataStack.Children.Add(rotoLabel);
					foreach (TwisterDataClass twisterItem in twisterData.Values) RotoDataStack.Children.Add(CreateTwisterLineItem(twisterItem));
				}
				else if (tubeData.Count > 0)
				{
					Label rotoLabel = new Label()
					{
						Content = "[RotoData] - Tubes",
						FontWeight = FontWeights.DemiBold,
						FontSize = 12,
						Margin = new Thickness(0, 0, 0, 5)
					};
					RotoDataStack.Children.Add(rotoLabel);
					foreach (TubeDataClass tubeItem in tubeData.Values) RotoDataStack.Children.Add(CreateTubeLineItem(tubeItem));
				}
				_SelectedListViewItem = new ListViewItem { Tag = new List<string> { PD_PartNumberTb.Text.Trim() , PD_AXPartNumberTb.Text.Trim()} };
				ModeLbl.Content = "Edit";
				ModeLbl.Background = "#FFFFCE29".GetBrushFromHexString();
				ComponentsListView.Opacity = 0.5;
				ComponentsListView.IsHitTestVisible = false;
				CopyFilename.IsHitTestVisible = true;
				CopyPN.IsHitTestVisible = true;
				AddSubAssemblyBtn.Opacity = 0.3;
				AddSubAssemblyBtn.IsHitTestVisible = false;
				DeleteSubAssemblyBtn.Opacity = 0.3;
				DeleteSubAssemblyBtn.IsHitTestVisible = false;
				CloseSubAssemblyBtn.Opacity = 1;
				CloseSubAssemblyBtn.IsHitTestVisible = true;
				SubComponentOptionsStack.IsHitTestVisible = true;
				SubComponentOptionsStack.IsEnabled = true;
				SubComponentOptionsStack.Opacity = 1;
			}
			else
			{
				MessageBox.Show(string.Format("The SubAssembly Part Number {0} already exists in the database. " +
					"Please enter a new Part Number and Submit again.", Parent_PN), "New SubAssembly", MessageBoxButton.OK, MessageBoxImage.Hand);
			}
		}

		/// <summary>
		/// Clears the editing flag before CloseSubAssembly so the rows end up inert.
		/// </summary>
		private void NewAssemblyCancelBtn_Click(object sender, RoutedEventArgs e)
		{
			_EditSubComponents = false;
			CloseSubAssembly();
		}

		private void SubComponentsBtn_Click(object sender, RoutedEventArgs e)
		{
			// Opens the sub-component manager modally over this window.
			ManageSubComponents mscWindow = new ManageSubComponents(_MainWindow);
			mscWindow.ShowDialog();
		}

		/// <summary>
		/// Clears the text filter and passes TubesAndTwisters, the value PopulateComponentsListView
		/// checks for.
		/// </summary>
		private void TubeTwisterFilterBtn_Click(object sender, RoutedEventArgs e)
		{
			FilterTb.Text = string.Empty;
			FilterBtn.Visibility = Visibility.Visible;
			RemoveFilterBtn.Visibility = Visibility.Collapsed;
			PopulateComponentsListView("TubesAndTwisters", _PageNumber);
		}

		/// <summary>
		/// Launches XAMLModelViewer.exe from the binaries path on the component's 3D XAML file,
		/// only when both the viewer and the file exist. The path is quoted so that spaces survive.
		/// </summary>
		private void ViewXAML3DBtn_Click(object sender, RoutedEventArgs e)
		{
			if(sender is Button)
			{
				if((sender as Button).Tag != null)
				{
					Button xamlBtn = sender as Button;
					ComponentData cd = xamlBtn.Tag is ComponentData ? (xamlBtn.Tag as ComponentData) : null;
					string xamlViewerPath = PDU.Instance.BinariesPath + @"XAMLModelViewer.exe";
					if (cd != null && File.Exists(xamlViewerPath))
					{
						string p3dFile = _LibraryPath + string.Format(@"{0}\{1}\{1}-3D.xaml", cd.Family, cd.FileName);
						if (File.Exists(p3dFile))Utilities.Utilities.Run(xamlViewerPath, false, false, string.Format("\"{0}\"", p3dFile));
					}
				}
			}
		}
	}
}
