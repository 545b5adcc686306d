/*
 * Shows the rows of one list-type lookup table in active and inactive panels, and lets the user
 * select, add, delete and activate or deactivate them. Each constructor chooses a schema. The
 * first reads the list from MainWindow's cached lists and gathers the types used by purchases. The
 * second loads the list from the "Operations" database and gathers the carriers in use.
 * PopulateStacks and CreateLineItem draw the rows, and clicks add rows to or remove them from
 * _SelectedItems. Each button handler sends its change through the data class that matches
 * _Schema, then calls RefreshListTypeAndSetComboBox to reload and redraw.
 */
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;
using SQLTables;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PurchaseManager.UI.Editors
{
	/// <summary>
	/// Interaction logic for EditListTypeWindow.xaml
	/// </summary>
	public partial class EditListTypeWindow : Window
	{
		/// <summary>
		/// The list currently drawn; in "Quavivan" mode it is the list object MainWindow exposes,
		/// in "Operations" mode the result of a database query.
		/// </summary>
		private List<ListType> _ListTypeList = new List<ListType>();
		/// <summary>
		/// Items the user has clicked, in click order; the delete and move-selected handlers act
		/// only on these.
		/// </summary>
		private List<ListType> _SelectedItems = new List<ListType>();
		private string _TableName = string.Empty;
		private MainWindow _MainWindow;
		private PurchaseManagerWindow _PurchaseManagerWindow;
		private List<PurchasesExt> _Purchases = new List<PurchasesExt>();
		/// <summary>
		/// Types found in the purchase query; CanBeDeleted refuses a type found in the set that
		/// matches _TableName.
		/// </summary>
		private List<string> _UsedProjectTypes = new List<string>();
		private List<string> _UsedCustomerTypes = new List<string>();
		private List<string> _UsedContractTypes = new List<string>();
		private List<string> _UsedInstallTypes = new List<string>();
		/// <summary>
		/// Carrier names taken from part-request ship data; only ListTypeCanBeDeleted reads them,
		/// so they matter only in "Operations" mode.
		/// </summary>
		private List<string> _UsedCarriers = new List<string>();
		/// <summary>
		/// Selects which data class every save and reload goes through; the first constructor keeps
		/// "Quavivan" and the second sets "Operations".
		/// </summary>
		private string _Schema = "Quavivan";
		/// <summary>
		/// Set when a load returns null, in place of throwing; the constructor or refresh then
		/// returns before drawing new rows.
		/// </summary>
		public string ErrorMessage { get; set; }
		/// <summary>
		/// When true, the purchase query includes test purchases, so the types they use also count
		/// as in use.
		/// </summary>
		private bool showTestPurchases = false;
		/// <summary>
		/// Constructor for the Purchase Manager tables; ppw is kept because
		/// RefreshListTypeAndSetComboBox repopulates its combo boxes.
		/// </summary>
		public EditListTypeWindow(PurchaseManagerWindow ppw, MainWindow mw, string TableName)
		{
			InitializeComponent();

			_PurchaseManagerWindow = ppw;
			_MainWindow = mw;

			// Only the developer user name turns on test purchases.
			if (_MainWindow.UserInformation.User_Name == PDU.Instance.DevUser)
				showTestPurchases = true;

			// Takes the cached list from MainWindow instead of querying the database; an
			// unrecognised table name yields an empty list and empty panels.
			_ListTypeList = GetListTypeFromTableName(TableName);
			_TableName = TableName;

			// Purchases is needed to determine which ProjectTypes and
			//  ContractTypes are used and cannot be deleted
			_Purchases = GALMELIN_Operations.GetPurchaseByCompanyName("Purchases", "Date", string.Empty, showTestPurchases, string.Empty, string.Empty, string.Empty, string.Empty,
															  string.Empty, string.Empty, string.Empty, string.Empty, default(DateTime), default(DateTime), string.Empty, false, false);
			// Retries after a delay until the query returns a list, so the constructor blocks
			// until the data arrives.
			while (_Purchases == null)
			{
				Utilities.Utilities.ThreadDelay();
				_Purchases = GALMELIN_Operations.GetPurchaseByCompanyName("Purchases", "Date", string.Empty, showTestPurchases, string.Empty, string.Empty, string.Empty, string.Empty,
													  string.Empty, string.Empty, string.Empty, string.Empty, default(DateTime), default(DateTime), string.Empty, false, false);
			}

			if (_Purchases == null)
			{
				ErrorMessage = "GetPurchaseByCompanyName Error. Unable to connect to the Quavivan database server.";
				return;
			}
			else
			{
				// Put all the types used in the Purchases DB Table into a List so they
				//  cannot be deleted
				foreach (PurchasesExt purchase in _Purchases)
				{
					// Contains checks keep each type once per set, e.g. purchases with project
					// types A, A, B give [A, B].
					if (!_UsedProjectTypes.Contains(purchase.ProjectType))
						_UsedProjectTypes.Add(purchase.ProjectType);

					if (!_UsedContractTypes.Contains(purchase.ProjectContract))
						_UsedContractTypes.Add(purchase.ProjectContract);

					if (!_UsedInstallTypes.Contains(purchase.InstallData.InstallType))
						_UsedInstallTypes.Add(purchase.InstallData.InstallType);
				}

				// Any table name outside these four cases keeps the title set in XAML.
				switch (TableName)
				{
					case "ProjectType":
						Title = "Edit Project Types";
						break;
					case "CustomerType":
						Title = "Edit Customer Types";
						break;
					case "ContractType":
						Title = "Edit Contract Types";
						break;
					case "InstallType":
						Title = "Edit Install Types";
						break;
				}
				
				PopulateStacks();
			}
		}

		/// <summary>
		/// Constructor for the "Operations" schema; it stores no PurchaseManagerWindow, and refresh
		/// touches that window only under "Quavivan".
		/// </summary>
		public EditListTypeWindow(MainWindow mw, string TableName)
		{
			InitializeComponent();

			_MainWindow = mw;
			_Schema = "Operations";

			// PartRequest items are need to determine which Carriers are used and cannot be deleted
			_UsedCarriers = GALMELIN_Operations.GetCarriersFromPQs("PartRequestShipData");
			// Blocks and retries in the same way as the purchase query in the other constructor.
			while (_UsedCarriers == null)
			{
				Utilities.Utilities.ThreadDelay();
				_UsedCarriers = GALMELIN_Operations.GetCarriersFromPQs("PartRequestShipData");
			}

			if (_UsedCarriers == null)
			{
				ErrorMessage = "Database operation timeout. Unable to connect to the Quavivan database server.";
				return;
			}
			else
			{
				// When the result is null, ErrorMessage is set and the panels stay empty because
				// PopulateStacks is never reached.
				_ListTypeList = GALMELIN_Operations.GetListTypesFromDatabase(new List<ListType>(), TableName);
				if (_ListTypeList == null)
				{
					ErrorMessage = "GetListTypesFromDatabase Error. Unable to connect to the Quavivan database server.";
					return;
				}
				else
				{
					_TableName = TableName;
					Topmost = true;
					PopulateStacks();
				}
			}
		}

		/// <summary>
		/// Refresh calls this again after the owner repopulates, so it picks up whatever list
		/// MainWindow holds at that point.
		/// </summary>
		private List<ListType> GetListTypeFromTableName(string tableName)
		{
			switch (tableName)
			{
				case "ProjectType":
					return _MainWindow.ProjectTypes;
				case "CustomerType":
					return _MainWindow.CustomerTypes;
				case "ContractType":
					return _MainWindow.ContractTypes;
				case "InstallType":
					return _MainWindow.InstallTypes;
				default:
					return new List<ListType>();
			}
		}

		/// <summary>
		/// Both panels are cleared first so repeated calls redraw rows rather than duplicate them.
		/// </summary>
		private void PopulateStacks()
		{
			ActiveItemsStack.Children.Clear();
			InactiveItemsStack.Children.Clear();

			foreach (ListType item in _ListTypeList)
			{
				CreateLineItem(item);
			}
		}

		/// <summary>
		/// Rebuilds the text from scratch on each call, e.g. selecting A then B shows "A, B", and
		/// clearing the selection shows "[None]".
		/// </summary>
		private void UpdateSelectedItems()
		{
			SelectedItemTb.Text = _SelectedItems.Count == 0 ? "[None]" : string.Empty;

			foreach (ListType item in _SelectedItems)
			{
				SelectedItemTb.Text += item.Type;
				
				if (item != _SelectedItems.Last() && _SelectedItems.Count > 1)
				{
					SelectedItemTb.Text += ", ";
				}
				else if (item == _SelectedItems.Last())
				{
					SelectedItemTb.Text = !String.IsNullOrEmpty(SelectedItemTb.Text) ? SelectedItemTb.Text : "";
				}
			}
		}

		/// <summary>
		/// Builds one row: a horizontal panel tagged with its ListType and holding a borderless
		/// text box showing the type name.
		/// </summary>
		private void CreateLineItem(ListType item)
		{
			var stack = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(5, 0, 0, 0), Background = Brushes.Transparent, IsHitTestVisible = true };
			// Only user-modifiable items get hover and click handlers, so other items cannot be
			// selected and never reach the delete or move-selected handlers.
			if (item.UserModifiable == 1)
			{
				stack.MouseEnter += Selection_MouseEnter;
				stack.MouseLeave += Selection_MouseLeave;
				stack.MouseDown += Selection_MouseDown;
			}

			// The text box ignores hit tests so clicks reach the panel underneath; bold marks
			// non-deletable items and gray marks non-modifiable ones.
			var label = new TextBox()
			{
				Text = item.Type,
				BorderThickness = new Thickness(0),
				FontWeight = item.UserDeletable == 0 ? FontWeights.Bold : FontWeights.Normal,
				Foreground = item.UserModifiable == 0 ? Brushes.Gray : Brushes.Black,
				Width = 120,
				Height = 26,
				Margin = new Thickness(0, 0, 0, 0),
				Background = Brushes.Transparent,
				HorizontalContentAlignment = HorizontalAlignment.Left,
				VerticalContentAlignment = VerticalAlignment.Center,
				IsHitTestVisible = false
			};

			stack.Children.Add(label);
			// The tag is how Selection_MouseDown gets from the clicked panel back to its item.
			stack.Tag = item;

			// Any Active value other than 1 places the row in the inactive panel.
			if (item.Active == 1)
				ActiveItemsStack.Children.Add(stack);
			else
				InactiveItemsStack.Children.Add(stack);
		}

		/// <summary>
		/// Toggles selection: the first click highlights the row sky blue and adds the item, and a
		/// second click clears both.
		/// </summary>
		private void Selection_MouseDown(object sender, MouseButtonEventArgs e)
		{
			if (sender is StackPanel)
			{
				var stack = sender as StackPanel;
				if (stack.Tag != null)
				{
					var item = stack.Tag as ListType;
					if (!_SelectedItems.Contains(item))
					{
						stack.Background = Brushes.SkyBlue;
						_SelectedItems.Add(item);
						UpdateSelectedItems();
					}
					else
					{
						stack.Background = Brushes.Transparent;
						_SelectedItems.Remove(item);
						UpdateSelectedItems();
					}
				}
			}
		}

		/// <summary>
		/// Selected rows keep their sky-blue highlight; only the hover tint is removed.
		/// </summary>
		private void Selection_MouseLeave(object sender, MouseEventArgs e)
		{
			if (sender is StackPanel)
			{
				var stack = sender as StackPanel;
				if (stack.Background != Brushes.SkyBlue)
					stack.Background = Brushes.Transparent;
			}
		}

		/// <summary>
		/// Applies a light blue hover tint unless the row is already selected.
		/// </summary>
		private void Selection_MouseEnter(object sender, MouseEventArgs e)
		{
			if (sender is StackPanel)
			{
				var stack = sender as StackPanel;
				if (stack.Background != Brushes.SkyBlue)
					stack.Background = new SolidColorBrush(Color.FromRgb(216, 244, 255));
			}
		}
		/// <summary>
		/// Returns false only when the type is listed for the current table; a table name outside
		/// the four cases always returns true.
		/// </summary>
		private bool CanBeDeleted(string Type)
		{
			switch (_TableName)
			{
				case "ProjectType":
					if (_UsedProjectTypes.Contains(Type))
						return false;
					break;
				case "CustomerType":
					if (_UsedCustomerTypes.Contains(Type))
						return false;
					break;
				case "ContractType":
					if (_UsedContractTypes.Contains(Type))
						return false;
					break;
				case "InstallType":
					if (_UsedInstallTypes.Contains(Type))
						return false;
					break;
			}

			return true;
		}

		/// <summary>
		/// Check used by the "Operations" schema; it ignores the table name and tests only the
		/// carrier list.
		/// </summary>
		private bool ListTypeCanBeDeleted(string Type)
		{
			if (_UsedCarriers.Contains(Type))
				return false;

			return true;
		}

		private void DeleteBtn_Click(object sender, RoutedEventArgs e)
		{
			if (_SelectedItems.Count > 0)
			{
				List<ListType> deletedItems = new List<ListType>();
				List<ListType> undeletedItems = new List<ListType>();
				string listTypes = string.Empty;

				foreach (ListType item in _SelectedItems)
				{
					bool canBeDeleted = true;

					switch (_Schema)
					{
						case "Quavivan":
							canBeDeleted = CanBeDeleted(item.Type);
							break;
						case "Operations":
							canBeDeleted = ListTypeCanBeDeleted(item.Type);
							break;
					}

					// An item is deleted only if it is both user-deletable and not in use, e.g.
					// selecting an unused X and an in-use Y puts X in deletedItems and Y in
					// undeletedItems.
					if (item.UserDeletable == 1 && canBeDeleted)
					{
						deletedItems.Add(item);
						listTypes += item.Type + " ";
					}
					else
						undeletedItems.Add(item);

					// The message appears only for in-use items; an item held back only by
					// UserDeletable == 0 is skipped without a message.
					if (!canBeDeleted)
						MessageBox.Show($"Cannot delete the Type {item.Type} because it is used in a recorded Purchase.", "Cannot Delete Used Type", MessageBoxButton.OK, MessageBoxImage.Error);
				}

				if (deletedItems.Count > 0)
				{
					// listTypes holds the names separated by spaces, with a trailing space before
					// the question mark.
					MessageBoxResult result = MessageBox.Show($"Are you sure you want to delete the following:\n{listTypes}?", "Delete", MessageBoxButton.YesNo, MessageBoxImage.Question);
					if (result == MessageBoxResult.Yes)
					{
						// Stays false when _Schema matches neither case, and then nothing is
						// reported or refreshed.
						bool sucess = false;

						switch (_Schema)
						{
							case "Quavivan":
								sucess = GALMELIN_Quavivan.DeleteListTypeFromTable(deletedItems, _TableName, PDU.Instance.DevUser);
								break;
							case "Operations":
								sucess = GALMELIN_Operations.DeleteListTypeFromTable(deletedItems, _TableName, PDU.Instance.DevUser);
								break;
						}

						if (sucess)
						{
							string deletedNames = string.Empty;
							// Joins the names with ", " and adds no separator after the last one.
							foreach (ListType item in deletedItems)
							{
								deletedNames += item.Type;
								if (item != deletedItems.Last())
									deletedNames += ", ";
							}

							MessageBox.Show(deletedNames, "Deleted Type(s)", MessageBoxButton.OK, MessageBoxImage.Information);

							// The selection is cleared because the deleted items no longer exist
							// in the reloaded list.
							RefreshListTypeAndSetComboBox(true);
						}
					}
				}
			}
		}

		/// <summary>
		/// The button name decides the direction; items already in the target state, or not
		/// user-modifiable, are skipped.
		/// </summary>
		private void MoveToBtn_Click(object sender, RoutedEventArgs e)
		{
			if (sender is Button)
			{
				Button button = sender as Button;

				if (_SelectedItems.Count > 0)
				{
					switch (button.Name)
					{
						case "MoveToActiveBtn":
							foreach (ListType item in _SelectedItems)
							{
								if (item.UserModifiable == 1 && item.Active == 0)
								{
									// Copies the item with only Active flipped and passes the
									// original item alongside it to the update.
									ListType newitem = new ListType() { ID = item.ID, Type = item.Type, Active = 1, UserDeletable = item.UserDeletable, UserModifiable = item.UserModifiable };
									switch (_Schema)
									{
										case "Quavivan":
											GALMELIN_Quavivan.UpdateListType(newitem, item, _TableName);
											break;
										case "Operations":
											GALMELIN_Operations.UpdateListType(newitem, item, _TableName);
											break;
									}
								}
							}
							break;
						case "MoveToInactiveBtn":
							foreach (ListType item in _SelectedItems)
							{
								if (item.UserModifiable == 1 && item.Active == 1)
								{
									ListType newitem = new ListType() { ID = item.ID, Type = item.Type, Active = 0, UserDeletable = item.UserDeletable, UserModifiable = item.UserModifiable };
									switch (_Schema)
									{
										case "Quavivan":
											GALMELIN_Quavivan.UpdateListType(newitem, item, _TableName);
											break;
										case "Operations":
											GALMELIN_Operations.UpdateListType(newitem, item, _TableName);
											break;
									}
								}
							}
							break;
					}
				}

				// Refresh runs even when nothing is selected, and it always clears the selection.
				RefreshListTypeAndSetComboBox(true);
			}
		}
		/// <summary>
		/// Same as the move-selected handler, but it walks every item in _ListTypeList rather than
		/// the selection.
		/// </summary>
		private void MoveAllToBtn_Click(object sender, RoutedEventArgs e)
		{
			if (sender is Button)
			{
				Button button = sender as Button;

				switch (button.Name)
				{
					case "MoveAllToActiveBtn":
						foreach (ListType item in _ListTypeList)
						{
							if (item.UserModifiable == 1 && item.Active == 0)
							{
								ListType newitem = new ListType() { ID = item.ID, Type = item.Type, Active = 1, UserDeletable = item.UserDeletable, UserModifiable = item.UserModifiable };
								switch (_Schema)
								{
									case "Quavivan":
										GALMELIN_Quavivan.UpdateListType(newitem, item, _TableName);
										break;
									case "Operations":
										GALMELIN_Operations.UpdateListType(newitem, item, _TableName);
										break;
								}
							}
						}
						break;
					case "MoveAllToInactiveBtn":
						foreach (ListType item in _ListTypeList)
						{
							if (item.UserModifiable == 1 && item.Active == 1)
							{
								ListType newitem = new ListType() { ID = item.ID, Type = item.Type, Active = 0, UserDeletable = item.UserDeletable, UserModifiable = item.UserModifiable };
								switch (_Schema)
								{
									case "Quavivan":
										GALMELIN_Quavivan.UpdateListType(newitem, item, _TableName);
										break;
									case "Operations":
										GALMELIN_Operations.UpdateListType(newitem, item, _TableName);
										break;
								}
							}
						}
						break;
				}

				RefreshListTypeAndSetComboBox(true);
			}
		}

		/// <summary>
		/// Opens the entry form only when it is hidden, and disables Add so the form cannot be
		/// reset while it is open.
		/// </summary>
		private void AddNewBtn_Click(object sender, RoutedEventArgs e)
		{
			if (AddNewItemStack.Visibility == Visibility.Hidden)
			{
				NewTypeTb.Text = string.Empty;
				// Index 0 means active: Submit maps index 0 to Active = 1 and any other index to
				// 0.
				ActiveCb.SelectedIndex = 0;
				AddNewItemStack.Visibility = Visibility.Visible;
				AddNewBtn.IsEnabled = false;
				NewTypeTb.Focus();
			}
		}

		/// <summary>
		/// Submit also acts as cancel: with empty text it only hides the form and re-enables Add.
		/// </summary>
		private void SubmitBtn_Click(object sender, RoutedEventArgs e)
		{
			if (AddNewItemStack.Visibility == Visibility.Visible && NewTypeTb.Text != string.Empty)
			{
				var newItem = new ListType()
				{
					Type = NewTypeTb.Text,
					Active = ActiveCb.SelectedIndex == 0 ? 1 : 0,
					UserDeletable = 1,
					UserModifiable = 1
				};

				bool canBeAdded = true;
				// The duplicate check ignores case through ToUpper, so "freight" is rejected when
				// "Freight" exists.
				foreach (ListType type in _ListTypeList)
				{
					if (type.Type.ToUpper() == newItem.Type.ToUpper())
					{
						canBeAdded = false;
						break;
					}
				}

				if (canBeAdded)
				{
					switch (_Schema)
					{
						case "Quavivan":
							GALMELIN_Quavivan.CreateListTypeRow(newItem, _TableName);
							break;
						case "Operations":
							GALMELIN_Operations.CreateListTypeRow(newItem, _TableName);
							break;
					}
					AddNewItemStack.Visibility = Visibility.Hidden;
					AddNewBtn.IsEnabled = true;
					// The redraw comes from the reloaded list, so the new row appears only if the
					// reload returns it.
					RefreshListTypeAndSetComboBox(true);
				}
				else
				{
					MessageBox.Show($"Cannot add the type {newItem.Type} because it already exists.", "Create Error", MessageBoxButton.OK, MessageBoxImage.Error);

					AddNewItemStack.Visibility = Visibility.Hidden;
					AddNewBtn.IsEnabled = true;
				}
			}
			else
			{
				AddNewItemStack.Visibility = Visibility.Hidden;
				AddNewBtn.IsEnabled = true;
			}
		}

		/// <summary>
		/// Reloads the list after a save and redraws both stacks; for "Quavivan" it also
		/// repopulates the owner's combo boxes for this table.
		/// </summary>
		private void RefreshListTypeAndSetComboBox(bool ClearSelected)
		{
			// Every caller in this window passes true.
			if (ClearSelected)
			{
				_SelectedItems.Clear();
				SelectedItemTb.Text = "[None]";
			}

			// Saves the owner's combo box index before repopulating and restores it afterwards;
			// only ProjectType and ContractType are saved and restored.
			int ItemIndex = 0;

			if (_Schema == "Quavivan")
			{
				switch (_TableName)
				{
					case "ProjectType":
						ItemIndex = _PurchaseManagerWindow.ProjectTypeCb.SelectedIndex;
						break;
					case "ContractType":
						ItemIndex = _PurchaseManagerWindow.PurchasingContractCb.SelectedIndex;
						break;
				}

				_PurchaseManagerWindow.PopulateComboBoxes(true, _TableName);

				switch (_TableName)
				{
					case "ProjectType":
						_PurchaseManagerWindow.ProjectTypeCb.SelectedIndex = ItemIndex;
						break;
					case "ContractType":
						_PurchaseManagerWindow.PurchasingContractCb.SelectedIndex = ItemIndex;
						break;
				}

				// Re-read after PopulateComboBoxes so the panels match the owner's reloaded list.
				_ListTypeList = GetListTypeFromTableName(_TableName);
			}
			else if (_Schema == "Operations")
			{
				// Reloads from the database; on null, ErrorMessage is set and the panels keep
				// their previous rows.
				_ListTypeList = GALMELIN_Operations.GetListTypesFromDatabase(new List<ListType>(), _TableName);
				if (_ListTypeList == null)
				{
					ErrorMessage = "GetListTypesFromDatabase Error. Unable to connect to the Quavivan database server.";
					return;
				}
			}
			
			PopulateStacks();
		}

		/// <summary>
		/// Only closes the window, because each add, delete and move has already been written when
		/// its button ran.
		/// </summary>
		private void OkBtn_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}
	}
}
