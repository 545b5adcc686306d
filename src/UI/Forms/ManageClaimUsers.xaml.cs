/*
 * Shows the claims users as one row per user and lets the user create, edit and delete them.
 * InitializeAsync loads the user dictionary from GALMELIN_Operations on a worker thread when none
 * was passed in, then PopulateUserLineItemsStackAsync builds the rows from ClaimUsers. Each row is
 * a horizontal StackPanel whose Tag holds its ClaimsUser, and clicking an enabled row opens a
 * UserPromptWindow to edit it. The add, edit and delete paths all write through
 * GALMELIN_Operations, then reload the dictionary and rebuild every row, in that order, so the
 * screen shows what was stored. Cell widths and margins are copied from header buttons so each
 * cell lines up under its column.
 */
using PurchaseManager.DataStructures;
using PurchaseManager.UI.Helpers;
using PurchaseManager.Utilities;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;


namespace PurchaseManager.UI.Forms
{
    /// <summary>
    /// Interaction logic for ManageClaimUsers.xaml
    /// </summary>
    public partial class ManageClaimUsers : Window
    {
        #region Properties
        MainWindow _MainWindow;

        /// <summary>
        /// Keyed by string and replaced as a whole each time GetClaimUsers runs, so a dictionary
        /// passed to the constructor is dropped on the first reload.
        /// </summary>
        private Dictionary<string, ClaimsUser> _ClaimUsers = new Dictionary<string, ClaimsUser>();
        public Dictionary<string, ClaimsUser> ClaimUsers
        {
            get { return _ClaimUsers; }
            set { _ClaimUsers = value; }
        }
        /// <summary>
        /// Font family for the combo box cells only; text box cells keep the default font.
        /// </summary>
        private string _LineItemFont = "Calibri";
        /// <summary>
        /// The order matters: index 0 is "True" and index 1 is "False". Row combo boxes select by
        /// flag ? 0 : 1, and the edit prompt stores and reads back "0" as true, so reordering this
        /// list would invert every flag shown and saved.
        /// </summary>
        private List<string> TrueFalseList = new List<string>()
        {
            { "True" },
            { "False" }
       };
        #endregion
        public ManageClaimUsers(MainWindow mw, Dictionary<string, ClaimsUser> claimUsers)
        {
            InitializeComponent();
            _MainWindow = mw;
            // A null argument becomes an empty dictionary, which makes InitializeAsync fetch users
            // from the database instead of using the caller's data.
            this.ClaimUsers = claimUsers ?? new Dictionary<string, ClaimsUser>();
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }
        #region Data
        /// <summary>
        /// The constructor builds no rows, so this must be awaited to fill the window. With a
        /// passed dictionary of 3 users it skips the fetch and builds 3 rows; with an empty one it
        /// fetches first, and if the fetch also returns none the row stack is left untouched.
        /// </summary>
        public async Task InitializeAsync()
        {
            if (ClaimUsers == null || ClaimUsers.Count == 0)
            {
                await GetClaimUsers();
            }

            if (ClaimUsers.Count > 0)
            {
                await PopulateUserLineItemsStackAsync();
            }
        }
        private async Task GetClaimUsers()
        {
            // The query runs on the thread pool so the window stays responsive; the assignment
            // happens after the await, back on the calling thread.
            ClaimUsers = await Task.Run(() =>
            {
                return GALMELIN_Operations.GetPurchasesClaimsUsers(PDU.Instance.ClaimUsersTable);
            });
        }
        private async Task PopulateUserLineItemsStackAsync()
        {
            // Clearing first makes a rebuild replace the rows; without it every refresh, add, edit
            // or delete would append a second copy of all rows.
            UserLineItemsStack.Children.Clear(); // Clear existing items if needed
            foreach (ClaimsUser user in ClaimUsers.Values)
            {
                // Yields between rows so the dispatcher can draw them as they are added; this
                // costs about 15 ms per user, so 40 users take at least 0.6 s.
                await Task.Delay(15);
                StackPanel HStack = new StackPanel()
                {
                    Orientation = Orientation.Horizontal,
                    IsHitTestVisible = true,
                    Background = Brushes.WhiteSmoke,
                    Margin = new Thickness(0, 3, 0, 0),
                    Tag = user
                };
                string UN = user.User_Name;
                // The admin state is read from the dictionary entry stored under the user's name,
                // and is false when no key matches that name.
                bool AdminUser = ClaimUsers.ContainsKey(UN) && ClaimUsers[UN].Admin;
                bool DevUser = PDU.Instance.DevUser == UN;
                // Admin rows are dimmed and disabled unless their name equals
                // PDU.Instance.DevUser; a disabled WPF element raises no mouse events, so such a
                // row gets no hover colour, no edit click and no usable delete button.
                if (AdminUser && !DevUser) { HStack.Opacity = 0.7; HStack.IsEnabled = false; }
                else
                { HStack.Opacity = 1.0; HStack.IsEnabled = true; }
                // Text boxes are created with IsHitTestVisible false, so clicks on a cell fall
                // through to the row's MouseDown handler.
                TextBox IDTB = CreateTextBoxInStackPanel(user.ID.ToString(), "ID", Brushes.WhiteSmoke, Brushes.Black, true,
                    IDBtn, HStack, Visibility.Visible);

                TextBox User_NameTB = CreateTextBoxInStackPanel(user.User_Name.ToString(), "User_Name", Brushes.Transparent, Brushes.Black, true,
                    User_NameBtn, HStack, Visibility.Visible);
                // Converts each flag to a TrueFalseList index: true gives 0 ("True"), false gives
                // 1 ("False").
                int wsi = user.Warranty ? 0 : 1;
                int gsi = user.Goodwill ? 0 : 1;
                int adsi = user.Admin ? 0 : 1;
                int acsi = user.Active ? 0 : 1;
                // From here on DevUser is false, so the branch below depends only on AdminUser and
                // the check before the delete button always passes.
                DevUser = false;
                // Admin rows show their flags as plain read-only text; all other rows show
                // True/False combo boxes.
                if (AdminUser && !DevUser)
                {
                    TextBox WarrantyTB = CreateTextBoxInStackPanel(user.Warranty.ToString(), "Warranty", Brushes.Transparent, Brushes.Black, true,
                        WarrantyBtn, HStack, Visibility.Visible);
                    TextBox GoodwillTB = CreateTextBoxInStackPanel(user.Goodwill.ToString(), "Goodwill", Brushes.Transparent, Brushes.Black, true,
                        GoodwillBtn, HStack, Visibility.Visible);
                    TextBox AdminTB = CreateTextBoxInStackPanel(user.Admin.ToString(), "Admin", Brushes.Transparent, Brushes.Black, true,
                        AdminBtn, HStack, Visibility.Visible);
                    TextBox ActiveTB = CreateTextBoxInStackPanel(user.Active.ToString(), "Active", Brushes.Transparent, Brushes.Black, true,
                        ActiveBtn, HStack, Visibility.Visible);
                }
                else
                {
                    // hitTestVisible is false, so the combo box cannot be opened in place; flag
                    // changes go through the row's edit prompt.
                    ComboBox WarrantyCB = CreateComboBoxInStackPanel(TrueFalseList, WarrantyBtn, HStack, wsi, Brushes.Transparent, true, false, Visibility.Visible);
                    ComboBox GoodwillCB = CreateComboBoxInStackPanel(TrueFalseList, GoodwillBtn, HStack, gsi, Brushes.Transparent, true, false, Visibility.Visible);
                    ComboBox AdminCB = CreateComboBoxInStackPanel(TrueFalseList, AdminBtn, HStack, adsi, Brushes.Transparent, true, false, Visibility.Visible);
                    ComboBox ActiveCB = CreateComboBoxInStackPanel(TrueFalseList, ActiveBtn, HStack, acsi, Brushes.Transparent, true, false, Visibility.Visible);
                }
                if (!DevUser)
                {
                    // Copies its look and size from ExampleBtn in the XAML; Tag carries the user
                    // so the click handler knows which record to delete.
                    Button DeleteBtn = new Button
                    {
                        Content = "\uE106",
                        IsEnabled = true,
                        FontFamily = ExampleBtn.FontFamily,
                        FontWeight = ExampleBtn.FontWeight,
                        Background = ExampleBtn.Background,
                        BorderThickness = ExampleBtn.BorderThickness,
                        Margin = new Thickness(5, 0, 5, 0),
                        HorizontalContentAlignment = ExampleBtn.HorizontalContentAlignment,
                        VerticalContentAlignment = ExampleBtn.VerticalContentAlignment,
                        VerticalAlignment = ExampleBtn.VerticalAlignment,
                        Style = ExampleBtn.Style,
                        Width = ExampleBtn.Width,
                        Height = ExampleBtn.Height,
                        Tag = user
                    };
                    DeleteBtn.Click += DeleteBtn_Click;
                    HStack.Children.Add(DeleteBtn);
                }
                // Handlers are attached to each new row on every rebuild; the previous rows were
                // removed by the Clear above.
                HStack.MouseEnter += HStack_MouseEnter;
                HStack.MouseLeave += HStack_MouseLeave;
                HStack.MouseDown += HStack_MouseDown;
                UserLineItemsStack.Children.Add(HStack);
            }
        }
        /// <summary>
        /// Deletes by the user's ID as a string, then reloads and rebuilds the rows. Answering No
        /// leaves both the database and the rows untouched. The delete call itself runs on the UI
        /// thread.
        /// </summary>
        private async void DeleteBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button btn
                && btn.Tag is ClaimsUser CU)
            {
                MessageBoxResult confirm = MessageBox.Show($"Delete the user {CU.User_Name}?",
                    "Delete User", MessageBoxButton.YesNo);
                if (confirm == MessageBoxResult.Yes)
                {
                    GALMELIN_Operations.DeleteClaimsUser(PDU.Instance.ClaimUsersTable, CU.ID.ToString());
                    await GetClaimUsers();
                    await PopulateUserLineItemsStackAsync();
                }
            }
        }

        private async void HStack_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is StackPanel sp && sp.Tag is ClaimsUser CU)
            {
                // Flag fields offer TrueFalseList as choices and carry the selected index as a
                // string, so a user with Warranty true starts at "0", which is "True".
                UserPromptWindow upw = new UserPromptWindow("Create User",
                    new List<FieldType>{ new FieldType()
                {
                    Name = "UserName",
                    Description = "User Name",
                    FieldWidth = 200.0,
                    Value = CU.User_Name,
                    ReadOnly = false
                },
                new FieldType()
                {
                    Name = "Warranty",
                    Description = "Warranty",
                    FieldWidth = 65.0,
                    ValueList = TrueFalseList,
                    Value = CU.Warranty ? "0" : "1"
                },
                new FieldType()
                {
                    Name = "Goodwill",
                    Description = "Goodwill",
                    FieldWidth = 65.0,
                    ValueList = TrueFalseList,
                    Value = CU.Goodwill ? "0" : "1"
                },
                new FieldType()
                {
                    Name = "Admin",
                    Description = "Admin",
                    FieldWidth = 65.0,
                    ValueList = TrueFalseList,
                    Value = CU.Admin ? "0" : "1"
                },
                new FieldType()
                {
                    Name = "Active",
                    Description = "Active",
                    FieldWidth = 65.0,
                    ValueList = TrueFalseList,
                    Value = CU.Active ? "0" : "1"
                }
                }, true, true);
                upw.Topmost = true;
                // ShowDialog blocks until the prompt closes, so Cancel is read only after the user
                // is done.
                upw.ShowDialog();
                if (!upw.Cancel)
                {
                    string username = upw.Fields["UserName"].Value;
                    // Only "0", the first list entry, gives true; "1" or any other value gives
                    // false.
                    bool warranty = upw.Fields["Warranty"].Value == "0" ? true : false;
                    bool goodwill = upw.Fields["Goodwill"].Value == "0" ? true : false;
                    bool admin = upw.Fields["Admin"].Value == "0" ? true : false;
                    bool active = upw.Fields["Active"].Value == "0" ? true : false;
                    // Keeps CU.ID so the update targets the same record; every other field comes
                    // from the prompt, unchanged ones included.
                    ClaimsUser updatedClaimsUser = new ClaimsUser()
                    {
                        ID = CU.ID,
                        User_Name = username,
                        Warranty = warranty,
                        Goodwill = goodwill,
                        Admin = admin,
                        Active = active
                    };
                    MessageBoxResult confirm = MessageBox.Show($"Update the user {updatedClaimsUser.User_Name}?",
                    "Update User", MessageBoxButton.YesNo);
                    if (confirm == MessageBoxResult.Yes)
                    {
                        // The update is written only after this second confirmation; answering No
                        // discards the prompt's edits.
                        GALMELIN_Operations.UpdateClaimUser(PDU.Instance.ClaimUsersTable, updatedClaimsUser);
                        await GetClaimUsers();
                        await PopulateUserLineItemsStackAsync();
                    }
                }

            }
        }

        private void HStack_MouseLeave(object sender, MouseEventArgs e)
        {
            if (sender is StackPanel)
            {
                StackPanel pb = sender as StackPanel;
                if (pb.Tag is ClaimsUser)
                {
                    // Restores WhiteSmoke, the same background the row was created with.
                    pb.Background = Brushes.WhiteSmoke;
                }
            }

        }

        private void HStack_MouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is StackPanel)
            {
                StackPanel pb = sender as StackPanel;
                if (pb.Tag is ClaimsUser)
                {
                    // Highlight colour while the pointer is over the row; MouseLeave undoes it.
                    pb.Background = GraphicsHelper.Converter.GetBrushFromHexString("#FF9FE6FF");
                }
            }

        }

        /// <summary>
        /// Unlike the edit prompt, the flag fields here have no ValueList, so they are free text
        /// prefilled with "True" or "False".
        /// </summary>
        private async void AddNewBtn_Click(object sender, RoutedEventArgs e)
        {
            UserPromptWindow upw = new UserPromptWindow("Create User",
                new List<FieldType>{ new FieldType()
                {
                    Name = "UserName",
                    Description = "User Name",
                    FieldWidth = 200.0,
                    Value = "",
                    ReadOnly = false
                },
                new FieldType()
                {
                    Name = "Warranty",
                    Description = "Warranty",
                    FieldWidth = 65.0,
                    Value = "True"
                },
                new FieldType()
                {
                    Name = "Goodwill",
                    Description = "Goodwill",
                    FieldWidth = 65.0,
                    Value = "True"
                },
                new FieldType()
                {
                    Name = "Admin",
                    Description = "Admin",
                    FieldWidth = 65.0,
                    Value = "False"
                },
                new FieldType()
                {
                    Name = "Active",
                    Description = "Active",
                    FieldWidth = 65.0,
                    Value = "True"
                }
                }, true, true);
            upw.Topmost = true;
            upw.ShowDialog();
            if (!upw.Cancel)
            {
                string username = upw.Fields["UserName"].Value;
                // Exact, case-sensitive comparison: "True" gives true, while "true", "yes" or an
                // empty field give false.
                bool warranty = upw.Fields["Warranty"].Value == "True" ? true : false;
                bool goodwill = upw.Fields["Goodwill"].Value == "True" ? true : false;
                bool admin = upw.Fields["Admin"].Value == "True" ? true : false;
                bool active = upw.Fields["Active"].Value == "True" ? true : false;
                // No ID is set here; the row shown afterwards comes from the reload, not from this
                // object.
                ClaimsUser newClaimsUser = new ClaimsUser()
                {
                    User_Name = username,
                    Warranty = warranty,
                    Goodwill = goodwill,
                    Admin = admin,
                    Active = active
                };
                MessageBoxResult confirm = MessageBox.Show($"Create the user {newClaimsUser.User_Name}?",
                "Create User", MessageBoxButton.YesNo);
                if (confirm == MessageBoxResult.Yes)
                {
                    GALMELIN_Operations.CreateClaimUser(PDU.Instance.ClaimUsersTable, newClaimsUser);
                    await GetClaimUsers();
                    await PopulateUserLineItemsStackAsync();
                }
            }
        }

        private async void RefreshBtn_Click(object sender, RoutedEventArgs e)
        {
            // Refresh always reloads users from the database, then rebuilds the rows once.
            await GetClaimUsers();
            await PopulateUserLineItemsStackAsync();

        }
        /// <summary>
        /// Width and margin come from the header button so the cell aligns with its column. The box
        /// is added to destinationStack and also returned; the callers in this window ignore the
        /// return value. Tag stores the column name.
        /// </summary>
        private TextBox CreateTextBoxInStackPanel(string text, string tagText, Brush background, Brush foreground, bool isreadonly,
            Button button, StackPanel destinationStack, Visibility vis)
        {
            TextBox textBox = new TextBox
            {
                Text = text,
                Width = button.Width,
                FontWeight = FontWeights.Normal,
                IsReadOnly = isreadonly,
                Margin = button.Margin,
                BorderThickness = new Thickness(0),
                HorizontalContentAlignment = button.HorizontalContentAlignment,
                VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                Background = background,
                Foreground = foreground,
                Visibility = vis,
                IsHitTestVisible = false,
                Tag = tagText
            };
            destinationStack.Children.Add(textBox);
            return textBox;
        }
        /// <summary>
        /// Adds one ComboBoxItem per entry in cbItems, selects selectedIndex unless it is -1, and
        /// falls back to a transparent background when background is null. Width and margin come
        /// from the header button, as for text cells.
        /// </summary>
        private ComboBox CreateComboBoxInStackPanel(List<string> cbItems, Button button, StackPanel destinationStack, int selectedIndex, Brush background,
            bool isreadonly, bool hitTestVisible, Visibility visibility)
        {
            ComboBox comboBox = new ComboBox
            {
                Width = button.Width,
                Height = 23,
                FontSize = 11,
                FontWeight = FontWeights.Normal,
                FontFamily = new FontFamily(_LineItemFont),
                IsHitTestVisible = hitTestVisible,
                IsReadOnly = isreadonly,
                Margin = button.Margin,
                BorderThickness = new Thickness(0),
                HorizontalContentAlignment = button.HorizontalContentAlignment,
                VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                Background = background != null ? background : Brushes.Transparent,
                Visibility = visibility
            };
            // A right click asks whether to clear the selection; see Cb_MouseRightButtonDown.
            comboBox.PreviewMouseRightButtonDown += Cb_MouseRightButtonDown;
            foreach (string field in cbItems)
            {
                ComboBoxItem fieldItem = new ComboBoxItem
                {
                    Content = field
                };
                comboBox.Items.Add(fieldItem);
            }
            // -1 leaves the box with no selection, so it shows blank.
            if (selectedIndex != -1) comboBox.SelectedIndex = selectedIndex;
            destinationStack.Children.Add(comboBox);
            return comboBox;
        }
        /// <summary>
        /// On Yes, setting SelectedIndex to -1 removes the selection and leaves the box blank; on
        /// No nothing changes.
        /// </summary>
        private void Cb_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is ComboBox)
            {
                ComboBox cbox = sender as ComboBox;
                string message = $"Clear selection?";
                MessageBoxResult mr = MessageBox.Show(message, "Clear ComboBox", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (mr == MessageBoxResult.Yes)
                {
                    cbox.SelectedIndex = -1;
                }
            }
        }
        #endregion

    }
}
