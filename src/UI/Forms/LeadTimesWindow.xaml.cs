/*
 * Shows and edits lead times per category in a WPF window. GetData loads pricing items grouped by
 * lead time category and makes a case-insensitive, de-duplicated copy of the main window's lead
 * times. PopulateHeaders and PopulateLeadTimes then build matching columns: one header button and
 * one text box row per category. Text edits and the plus/minus buttons change only the window's
 * copy, through FieldTb_TextChanged, and only after the window has rendered. SubmitBtn_Click
 * compares that copy with the main window's dictionary, sends an update or new entries through
 * GALMELIN_Quavivan, and on success gives the copy to the main window. GetData must run before
 * either populate method, because both read PriceItems and _CurrentLeadTimes.
 */
using PurchaseManager.DataStructures;
using PurchaseManager.UI.Helpers;
using PurchaseManager.Utilities;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace PurchaseManager.UI.Forms
{
    /// <summary>
    /// Interaction logic for LeadTimesWindow.xaml
    /// </summary>
    public partial class LeadTimesWindow : Window
    {
        /// <summary>
        /// Lower bound for the minus button in AdjustValue: a decrement is applied only if the
        /// result stays at or above this value. The field is static, so every LeadTimesWindow
        /// instance shares it.
        /// </summary>
        private static int _MinimumValue;

        /// <summary>
        /// mw supplies permissions, the user name and the shared lead time dictionary. canmodify,
        /// together with the user's LeadTimes permission, decides whether editing controls are
        /// shown.
        /// </summary>
        public LeadTimesWindow(MainWindow mw, bool canmodify)
        {
            InitializeComponent();
            _MainWindow = mw;
            _CanModify = canmodify;

            // Loads pricing and lead times and builds the grid before the permission check, so the
            // rows already exist whatever the user's rights.
            GetData(true, true);

            // Editing is hidden when the caller disallows it or the permission is None or Denied.
            // PopulateLeadTimes applies the same test to each row's read-only state and plus/minus
            // buttons.
            if (!canmodify || _MainWindow.UserPermissions.LeadTimes == (int)PermissionLevel.None || _MainWindow.UserPermissions.LeadTimes == (int)PermissionLevel.Denied)
            {
                SubmitBtn.Visibility = Visibility.Collapsed;
                LeadTimeButtons.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The window's working copy of the lead times, keyed by the name as stored. Edits land
        /// here and reach the main window only on a successful submit.
        /// </summary>
        Dictionary<string, LeadTimes> _CurrentLeadTimes = new Dictionary<string, LeadTimes>();
        /// <summary>
        /// Pricing items grouped by lead time category name. The keys decide which header and row
        /// columns come first.
        /// </summary>
        Dictionary<string, List<PlayDesignerPricingExt>> PriceItems = new Dictionary<string, List<PlayDesignerPricingExt>>();
        /// <summary>
        /// Set once the window has rendered; FieldTb_TextChanged ignores text changes until then.
        /// </summary>
        bool _Ready = false;
        bool _CanModify = false;
        MainWindow _MainWindow;

        #region DataMethods

        /// <summary>
        /// Rebuilds the _CurrentLeadTimes dictionary and optionally reloads the pricing categories and refreshes the interface.
        /// </summary>
        /// <param name="getPricing">Reload the pricing items grouped by lead time category.</param>
        /// <param name="refreshInterface">Rebuild the headers and lead time fields.</param>
        private void GetData(bool getPricing, bool refreshInterface)
        {
            #region pricinginfo

            // Pricing is reloaded only when asked. AddLeadTimeBtn_Click and the constructor pass
            // true; otherwise the previous PriceItems are kept.
            if (getPricing)
            {
                Stopwatch sw = new Stopwatch();
                sw.Start();

                PriceItems = GALMELIN_Quavivan.GetPlayDesignerPricingByLeadTimeCategory(PDU.Instance.PricingTableName);

                // Retries once after a delay. If the lookup still returns null, an empty
                // dictionary is used so the window does not wait indefinitely.
                if (PriceItems == null)
                {
                    Utilities.Utilities.ThreadDelay();
                    PriceItems = GALMELIN_Quavivan.GetPlayDesignerPricingByLeadTimeCategory(PDU.Instance.PricingTableName);
                }
                if (PriceItems == null)
                    PriceItems = new Dictionary<string, List<PlayDesignerPricingExt>>();

                sw.Stop();
                // The time is rounded to two decimals before the minutes conversion, so 90.5
                // seconds is printed as 1.50833333333333 minutes rather than a rounded value.
                double sec = Math.Round(sw.Elapsed.TotalSeconds, 2);
                string dimension = "seconds";
                if (sec > 60)
                {
                    sec /= 60;
                    dimension = "minutes";
                }
                Console.WriteLine(string.Format("GetPlayDesignerPricingByLeadTimeCategory took {0} {1}\n", sec, dimension));
            }

            #endregion
            #region leadtimes

            // Clearing first means any unsubmitted edits in the working copy are discarded on
            // every call. GetLeadTimes then reloads the main window's dictionary that the loop
            // below reads.
            _CurrentLeadTimes.Clear();
            Utilities.Utilities.GetLeadTimes(_MainWindow);

            // Tracks names in upper case, so "Steel" and "STEEL" count as one lead time; only the
            // first one met is kept.
            List<string> keypairsdupecheck = new List<string>();
            foreach (KeyValuePair<string, LeadTimes> kvp in _MainWindow.LeadTimesDictionary)
            {
                if (!keypairsdupecheck.Contains(kvp.Value.Name.ToUpper()))
                {
                    keypairsdupecheck.Add(kvp.Value.Name.ToUpper());

                    // A new object is built instead of reusing the main window's entry, so edits
                    // in this window do not change the dictionary that SubmitBtn_Click compares
                    // against.
                    LeadTimes lt = new LeadTimes()
                    {
                        ID = kvp.Value.ID,
                        Name = kvp.Value.Name,
                        LeadTime = kvp.Value.LeadTime,
                        Manufacturer = kvp.Value.Manufacturer,
                        DateModified = kvp.Value.DateModified,
                        ModifiedBy = kvp.Value.ModifiedBy
                    };

                    // The working copy is keyed by the original-case name, which is the form the
                    // row text box Tags and SubmitBtn_Click's lookups use.
                    if (!_CurrentLeadTimes.ContainsKey(lt.Name))
                        _CurrentLeadTimes.Add(lt.Name, lt);
                }
                else
                {
                    // The duplicate is reported only to the configured developer user; other users
                    // see nothing, and the later entry is silently dropped.
                    if (_MainWindow.UserInformation.User_Name == PDU.Instance.DevUser)
                        MessageBox.Show(string.Format("Duplicate Key {0} Detected", kvp.Value.Name.ToUpper()), "Duplicate Leadtime Key", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }

            #endregion
            #region populateinterface

            // Callers that only need the data refreshed can pass false and keep the current
            // controls.
            if (refreshInterface)
            {
                PopulateHeaders();
                PopulateLeadTimes();
            }
            #endregion
        }
        #endregion
        #region members

        /// <summary>
        /// Header buttons are display-only: IsHitTestVisible is false and they are not tab stops. A
        /// style of "Blue" picks BlueBtnTemplate's style, and any other value picks the gray one.
        /// The name passes through ToElementName, so "Quavivan Parts" + "btn" becomes
        /// "QuavivanPartsbtn".
        /// </summary>
        private Button CreateHeaderButton(string name, string content, double width, double height, Thickness margin, string style)
        {
            return new Button()
            {
                Name = ToElementName(name),
                Content = content,
                Width = width,
                Height = height,
                Margin = margin,
                Padding = new Thickness(3),
                Opacity = 1,
                IsHitTestVisible = false,
                Foreground = Brushes.Black,
                FontWeight = FontWeights.DemiBold,
                FontFamily = new FontFamily("Arial"),
                FontSize = 11,
                BorderThickness = new Thickness(0),
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Left,
                HorizontalContentAlignment = HorizontalAlignment.Left,
                VerticalContentAlignment = VerticalAlignment.Center,
                IsTabStop = false,
                Style = style == "Blue" ? BlueBtnTemplate.Style : GrayBtnTemplate.Style
            };
        }

        /// <summary>
        /// Makes a key usable as a WPF element name. Spaces are dropped, other characters that
        /// are not letters, digits or underscores become underscores, and a leading digit gets
        /// an underscore prefix.
        /// </summary>
        private static string ToElementName(string key)
        {
            // Worked example: "3-Day Ship" keeps '3', turns '-' into '_', keeps the letters and
            // drops the space, giving "3_DayShip". The leading digit then adds a prefix, giving
            // "_3_DayShip". An empty key gives an empty string.
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (char c in key)
            {
                if (char.IsLetterOrDigit(c) || c == '_')
                    sb.Append(c);
                else if (c != ' ')
                    sb.Append('_');
            }
            if (sb.Length > 0 && char.IsDigit(sb[0]))
                sb.Insert(0, '_');
            return sb.ToString();
        }

        private void PopulateHeaders()
        {
            // The first header has no left margin; every later one gets 5, which matches the
            // 5-unit right margin on each data row.
            Thickness m = new Thickness(0, 0, 0, 0);
            HeaderStack.Children.Clear();

            // Ordering puts QUAVIVAN first (-9999), then any key containing FRIENDSHIP (-9998),
            // and every other key at -1. OrderBy is stable, so the other keys keep the order the
            // query returned them in. Empty keys get no column.
            var primaryheaders = from key in PriceItems.Keys where key != string.Empty orderby key.ToUpper() == "QUAVIVAN" ? -9999 : key.ToUpper().Contains("FRIENDSHIP") ? -9998 : -1 select key;
            // Guards against adding the same category header twice. The second loop also uses it
            // to skip lead times that already have a pricing column.
            List<string> added = new List<string>();
            foreach (string key in primaryheaders)
            {
                string color = "Gray";
                // QUAVIVAN and FRIENDSHIP categories use the same test as the ordering, so the
                // blue headers are always the leading ones.
                if (key.ToUpper() == "QUAVIVAN" || key.ToUpper().Contains("FRIENDSHIP")) color = "Blue";

                if (!added.Contains(key))
                {
                    added.Add(key);
                    HeaderStack.Children.Add(CreateHeaderButton(key + "btn", key, 70, 40, m, color));
                }

                // Set after the first key whether or not that key was added, so only the very
                // first header sits flush left.
                m = new Thickness(5, 0, 0, 0);
            }

            // Lead times with no pricing category still get a gray header, placed after all
            // pricing categories in dictionary order. PopulateLeadTimes adds their rows in the
            // same order, so headers and rows stay aligned.
            foreach (KeyValuePair<string, LeadTimes> kvp in _CurrentLeadTimes)
            {
                if (added.Contains(kvp.Value.Name))
                    continue;

                HeaderStack.Children.Add(CreateHeaderButton(kvp.Value.Name + "btn", kvp.Value.Name, 70, 40, m, "Gray"));
                m = new Thickness(5, 0, 0, 0);
            }
        }

        private void PopulateLeadTimes()
        {
            // Same permission test as the constructor; it decides per row whether the text box is
            // editable and whether the plus/minus panel is attached.
            bool showbuttons = true;
            if (!_CanModify || _MainWindow.UserPermissions.LeadTimes == (int)PermissionLevel.None || _MainWindow.UserPermissions.LeadTimes == (int)PermissionLevel.Denied)
                showbuttons = false;

            // This margin is never changed in this method, so every text box has a zero margin;
            // spacing comes from each row panel's right margin.
            Thickness m = new Thickness(0, 0, 0, 0);

            DataStack1.Children.Clear();
            List<string> added = new List<string>();
            // Uses the same filter and ordering as PopulateHeaders, so row n sits under header n.
            var primarydata = from si in PriceItems where si.Key != string.Empty orderby si.Key.ToUpper() == "QUAVIVAN" ? -9999 : si.Key.ToUpper().Contains("FRIENDSHIP") ? -9998 : -1 select si;
            foreach (KeyValuePair<string, List<PlayDesignerPricingExt>> kvp in primarydata)
            {
                int leadtimeint = 0;
                // A category with no entry in the working copy shows 0. Edits to that box are also
                // not recorded, because FieldTb_TextChanged only updates keys that are present.
                if (_CurrentLeadTimes.ContainsKey(kvp.Key))
                {
                    // A category with no lead time keeps 0. A null string or text that is not a
                    // whole number also gives 0.
                    if (leadtimeint == 0) int.TryParse(_CurrentLeadTimes[kvp.Key].LeadTime, out leadtimeint);
                }

                // Recorded so the second loop does not add a row for a lead time already shown
                // under its pricing category.
                added.Add(kvp.Key);

                // With buttons, a row is 56 (text box) + 2 (panel margin) + 12 (button panel) = 70
                // wide, matching the 70-wide header. Without buttons, the text box is widened to
                // 70 to fill the same space.
                StackPanel sp_all = new StackPanel()
                {
                    Orientation = Orientation.Horizontal,
                    Margin = new Thickness(0, 0, 5, 0)
                };

                // The Name is turned into a valid WPF element name. The Tag
                // keeps the raw key, which is what FieldTb_TextChanged uses to find the dictionary
                // entry.
                TextBox leadtime_tb = new TextBox()
                {
                    Name = ToElementName(kvp.Key) + "Tb",
                    Text = leadtimeint.ToString(),
                    Width = 56.0,
                    Height = 26.0,
                    Margin = m,
                    Padding = new Thickness(3),
                    Opacity = 1,
                    Foreground = System.Windows.Media.Brushes.Black,
                    FontSize = 11,
                    FontWeight = FontWeights.Normal,
                    FontFamily = new System.Windows.Media.FontFamily("Arial"),
                    BorderThickness = new Thickness(0),
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    IsReadOnly = !showbuttons,
                    IsTabStop = false,
                    Tag = kvp.Key
                };
                // The handler is attached after the initial Text is set in the initializer, so the
                // initial value does not raise a change.
                leadtime_tb.TextChanged += new TextChangedEventHandler(FieldTb_TextChanged);
                sp_all.Children.Add(leadtime_tb);

                StackPanel sp_plusminus = new StackPanel()
                {
                    Orientation = Orientation.Vertical,
                    Margin = new Thickness(2, 0, 0, 0),
                    Width = 12,
                    Tag = "Buttons",
                };

                // Each button's Tag is the text box's element name plus the operation. For key
                // "Foo Bar", the tag is "FooBarTb+", which Button_Click splits into "FooBarTb" and
                // "+".
                Button add_btn = new Button()
                {
                    Name = string.Format("{0}Btn_Plus", ToElementName(kvp.Key)),
                    Content = "\xE010",
                    FontFamily = new System.Windows.Media.FontFamily("Segoe MDL2 Assets"),
                    Height = 12,
                    Margin = new Thickness(0, 0, 0, 0),
                    BorderThickness = new Thickness(0, 0, 0, 0),
                    Style = PlusBtnTemplate.Style,
                    Tag = string.Format("{0}Tb+", ToElementName(kvp.Key))
                };
                add_btn.Click += new RoutedEventHandler(Button_Click);
                sp_plusminus.Children.Add(add_btn);

                Button subtract_btn = new Button()
                {
                    Name = string.Format("{0}Btn_Minus", ToElementName(kvp.Key)),
                    Content = "\xE099",
                    FontFamily = new System.Windows.Media.FontFamily("Segoe MDL2 Assets"),
                    Height = 12,
                    Margin = new Thickness(0, 2, 0, 0),
                    BorderThickness = new Thickness(0, 0, 0, 0),
                    Style = PlusBtnTemplate.Style,
                    Tag = string.Format("{0}Tb-", ToElementName(kvp.Key))
                };
                subtract_btn.Click += new RoutedEventHandler(Button_Click);
                sp_plusminus.Children.Add(subtract_btn);

                // Both buttons are always created and wired, but they are only placed in the row
                // when editing is allowed.
                if (showbuttons)
                    sp_all.Children.Add(sp_plusminus);
                else
                {
                    leadtime_tb.Width = 70;
                }

                DataStack1.Children.Add(sp_all);

            }

            // Adds rows for lead times that have no pricing category, in the same order as the
            // matching headers from PopulateHeaders.
            foreach (KeyValuePair<string, LeadTimes> kvp in _CurrentLeadTimes)
            {
                if (added.Contains(kvp.Key))
                    continue;

                StackPanel sp_all = new StackPanel()
                {
                    Orientation = Orientation.Horizontal,
                    Margin = new Thickness(0, 0, 5, 0)
                };

                // Unlike the pricing rows, the stored LeadTime text is shown as it is, without
                // parsing it to an integer.
                TextBox leadtime_tb = new TextBox()
                {
                    Name = ToElementName(kvp.Key) + "Tb",
                    Text = kvp.Value.LeadTime,
                    Width = 56.0,
                    Height = 26.0,
                    Margin = m,
                    Padding = new Thickness(3),
                    Opacity = 1,
                    Foreground = Brushes.Black,
                    FontSize = 11,
                    FontWeight = FontWeights.Normal,
                    FontFamily = new System.Windows.Media.FontFamily("Arial"),
                    BorderThickness = new Thickness(0),
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    IsReadOnly = !showbuttons,
                    IsTabStop = false,
                    Tag = kvp.Key
                };
                leadtime_tb.TextChanged += new TextChangedEventHandler(FieldTb_TextChanged);
                sp_all.Children.Add(leadtime_tb);

                StackPanel sp_plusminus = new StackPanel()
                {
                    Orientation = Orientation.Vertical,
                    Margin = new Thickness(2, 0, 0, 0),
                    Width = 12,
                    Tag = "Buttons",
                };

                Button add_btn = new Button()
                {
                    Name = string.Format("{0}Btn_Plus", ToElementName(kvp.Key)),
                    Content = "\xE010",
                    FontFamily = new System.Windows.Media.FontFamily("Segoe MDL2 Assets"),
                    Height = 12,
                    Margin = new Thickness(0, 0, 0, 0),
                    BorderThickness = new Thickness(0, 0, 0, 0),
                    Style = PlusBtnTemplate.Style,
                    Tag = string.Format("{0}Tb+", ToElementName(kvp.Key))
                };
                add_btn.Click += new RoutedEventHandler(Button_Click);
                sp_plusminus.Children.Add(add_btn);

                Button subtract_btn = new Button()
                {
                    Name = string.Format("{0}Btn_Minus", ToElementName(kvp.Key)),
                    Content = "\xE099",
                    FontFamily = new System.Windows.Media.FontFamily("Segoe MDL2 Assets"),
                    Height = 12,
                    Margin = new Thickness(0, 2, 0, 0),
                    BorderThickness = new Thickness(0, 0, 0, 0),
                    Style = PlusBtnTemplate.Style,
                    Tag = string.Format("{0}Tb-", ToElementName(kvp.Key))
                };
                subtract_btn.Click += new RoutedEventHandler(Button_Click);
                sp_plusminus.Children.Add(subtract_btn);


                if (showbuttons)
                    sp_all.Children.Add(sp_plusminus);
                else
                {
                    leadtime_tb.Width = 70;
                }


                DataStack1.Children.Add(sp_all);
            }
        }
        #endregion
        #region events

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            _Ready = true;
        }
        #endregion
        #region helpers

        /// <summary>
        /// Only the Enabled permission level shows the buttons; every other level hides them.
        /// </summary>
        private void PopulateFields()
        {
            bool enabled = false;
            if (_MainWindow.UserPermissions.LeadTimes == (int)PermissionLevel.Enabled)
                enabled = true;

            ToggleButtons(enabled);
        }

        /// <summary>
        /// Looks only at the direct children of DataStack1. A StackPanel tagged "Buttons" is shown
        /// or collapsed, and a TextBox is resized to leave room for the buttons or to fill the
        /// 70-wide column. Hiding also clears the text box tooltips.
        /// </summary>
        private void ToggleButtons(bool enabled)
        {
            if (enabled)
            {
                foreach (object o in DataStack1.Children)
                {
                    if (o is StackPanel && (o as StackPanel).Tag != null && (o as StackPanel).Tag.ToString() == "Buttons")
                    {
                        StackPanel sp = o as StackPanel;
                        sp.Visibility = Visibility.Visible;
                    }

                    if (o is TextBox)
                    {
                        TextBox tb = o as TextBox;
                        tb.Width = 56.1;
                    }
                }
            }
            else
            {
                foreach (object o in DataStack1.Children)
                {
                    if (o is StackPanel && (o as StackPanel).Tag != null && (o as StackPanel).Tag.ToString() == "Buttons")
                    {
                        StackPanel sp = o as StackPanel;
                        sp.Visibility = Visibility.Collapsed;
                    }

                    if (o is TextBox)
                    {
                        TextBox tb = o as TextBox;
                        tb.Width = 70;
                        tb.ToolTip = null;
                    }
                }
            }
        }

        /// <summary>
        /// Reloads pricing with the same retry-then-empty fallback as GetData and reloads the main
        /// window's lead times. The working copy is not rebuilt, so the rows show the window's
        /// current, possibly edited values. The timing printed also covers the GetLeadTimes call.
        /// </summary>
        private void RefreshBtn_Click(object sender, RoutedEventArgs e)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();

            PriceItems = GALMELIN_Quavivan.GetPlayDesignerPricingByLeadTimeCategory(PDU.Instance.PricingTableName);
            
            if (PriceItems == null)
            {
                Utilities.Utilities.ThreadDelay();
                PriceItems = GALMELIN_Quavivan.GetPlayDesignerPricingByLeadTimeCategory(PDU.Instance.PricingTableName);
            }
            if (PriceItems == null)
                PriceItems = new Dictionary<string, List<PlayDesignerPricingExt>>();

            Utilities.Utilities.GetLeadTimes(_MainWindow);
            
            sw.Stop();
            double sec = Math.Round(sw.Elapsed.TotalSeconds, 2);
            string dimension = "seconds";
            if (sec > 60)
            {
                sec /= 60;
                dimension = "minutes";
            }
            Console.WriteLine(string.Format("GetPlayDesignerPricingByLeadTimeCategory took {0} {1}\n", sec, dimension));

            PopulateHeaders();
            PopulateLeadTimes();
        }
        #endregion
        #region events

        /// <summary>
        /// btnName is the text box element name, such as "FooBarTb". Every row whose first child is
        /// a TextBox with that name is adjusted. Text that does not parse counts as 0, so pressing
        /// plus on "abc" gives "1". Setting Text raises FieldTb_TextChanged, which records the new
        /// value in the working copy.
        /// </summary>
        private void AdjustValue(string btnName, string operation)
        {
            foreach (object o in DataStack1.Children)
            {
                if (o is StackPanel && (o as StackPanel).Children[0] is TextBox && ((o as StackPanel).Children[0] as TextBox).Name == btnName)
                {
                    TextBox tb = (o as StackPanel).Children[0] as TextBox;
                    int val;
                    int.TryParse(tb.Text, out val);
                    // A minus press from 0 leaves 0 when _MinimumValue is 0, because -1 would be
                    // below the bound. Any operation other than "+" or "-" leaves the value
                    // unchanged but still rewrites the text.
                    if (operation == "+")
                        val += 1;
                    else if (operation == "-")
                        if (val - 1 >= _MinimumValue) val -= 1;

                    tb.Text = val.ToString();
                }
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button && (sender as Button).Tag != null)
            {
                Button btn = sender as Button;
                string tag = btn.Tag.ToString();
                // Example: tag "FooBarTb-" yields operation "-" and control name "FooBarTb".
                string operation = tag.Substring(tag.Length - 1, 1); // get the operation (either '+' or '-');
                string btnName = tag.Substring(0, tag.Length - 1); // remove the operation from the tag to get the control name;

                AdjustValue(btnName, operation);
            }
        }

        /// <summary>
        /// The Tag holds the raw lead time name, so the lookup works even when ToElementName
        /// changed the element name. LeadTime stores the trimmed text. LeadTimeValue stores the
        /// parsed number, or 0 when the text is not a whole number. The modification date is
        /// today's short date in the current culture.
        /// </summary>
        private void FieldTb_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_Ready && sender is TextBox && (sender as TextBox).Tag != null)
            {
                TextBox tb = sender as TextBox;

                string tag = tb.Tag.ToString();
                int val;
                int.TryParse(tb.Text, out val);

                if (_CurrentLeadTimes.ContainsKey(tag))
                {
                    _CurrentLeadTimes[tag].LeadTime = tb.Text.Trim();
                    _CurrentLeadTimes[tag].LeadTimeValue = val;
                    _CurrentLeadTimes[tag].DateModified = DateTime.Today.ToShortDateString();
                    _CurrentLeadTimes[tag].ModifiedBy = _MainWindow.UserInformation.User_Name;

                   // Any TextBox directly inside DataStack2 with the same key as its Tag is
                   // updated to show the new modification date.
                   foreach (object o in DataStack2.Children)
                    {
                        if (o is TextBox)
                        {
                            TextBox tboxRef = o as TextBox;
                            if (tboxRef.Tag != null && tboxRef.Tag.ToString() == tag)
                                tboxRef.Text = _CurrentLeadTimes[tag].DateModified;
                        }
                    }
                }

            }
        }

        private void SubmitBtn_Click(object sender, RoutedEventArgs e)
        {
            // Each working entry is compared with the main window's entry by LeadTime,
            // DateModified and ModifiedBy. The first difference sets bChanged, marks that entry
            // Updated and ends the loop, because one full-table update covers every change.
            bool bChanged = false;
            List<LeadTimes> addVals = new List<LeadTimes>();

            foreach (KeyValuePair<string, LeadTimes> kvp in _CurrentLeadTimes)
            {
                if (kvp.Value.LeadTime != _MainWindow.LeadTimesDictionary[kvp.Key].LeadTime || kvp.Value.DateModified != _MainWindow.LeadTimesDictionary[kvp.Key].DateModified ||
                    kvp.Value.ModifiedBy != _MainWindow.LeadTimesDictionary[kvp.Key].ModifiedBy)
                {
                    bChanged = true;
                    kvp.Value.Updated = true;
                    break; // if we're updating anything, we can just do an update query for the whole table.
                }
                else
                {
                    // Entries compared before the first difference that are not in the main
                    // dictionary are queued for creation.
                    if (!_MainWindow.LeadTimesDictionary.ContainsKey(kvp.Key))
                        addVals.Add(kvp.Value);
                }
            }

            bool result1 = false;
            List<bool> results2 = new List<bool>();
            if (bChanged)
            {
                // a value has changed, we need to update all of the lead times values in the database;
                result1 = GALMELIN_Quavivan.UpdateLeadTimes(_CurrentLeadTimes, "LeadTimes", _MainWindow.UserInformation.User_Name);
            }

            if (addVals.Count > 0)
            {
                foreach (LeadTimes lt in addVals)
                {
                    // A queued entry with an empty name or a LeadTimeValue of 0 is not created; it
                    // only triggers a beep when DebugBeep is set.
                    if (lt.Name == string.Empty || lt.LeadTimeValue == 0)
                    {
                        if (PDU.Instance.DebugBeep)
                            Console.Beep();
                    }
                    else 
                        results2.Add(GALMELIN_Quavivan.CreateLeadTime(_MainWindow.UserInformation, lt, "LeadTimes"));
                }
            }

            // Stays true when nothing was queued. It becomes false as soon as one CreateLeadTime
            // call returns false.
            bool results2result = true;
            if (results2.Count > 0)
            {
                foreach (bool b in results2)
                {
                    if (b)
                        continue;
                    else
                    {
                        results2result = false;
                        break;
                    }
                }
            }

            // When changes were found but the update or any create failed, no message
            // is shown and the window stays open.
            if (!bChanged && addVals.Count == 0)
            {
                MessageBox.Show("No changes detected. Lead Times not updated.", "Submit", MessageBoxButton.OK, MessageBoxImage.Information);
                Close();
            }
            else if ((!bChanged || result1) && results2result)
            {
                // The main window now refers to this window's dictionary object itself, so both
                // share the same instance after the window closes.
                _MainWindow.LeadTimesDictionary = _CurrentLeadTimes;
                MessageBox.Show("Lead Times updated successfully.", "Submit", MessageBoxButton.OK, MessageBoxImage.Information);
                Close();
            }
        }

        /// <summary>
        /// Prompts for a name, a manufacturer and a value in weeks. The value is stored as entered
        /// in LeadTime, without parsing.
        /// </summary>
        private void AddLeadTimeBtn_Click(object sender, RoutedEventArgs e)
        {
            FieldType ftName = new FieldType()
            {
                Name = "Name",
                Description = "LeadTime Name",
            };
            FieldType ftMan = new FieldType()
            {
                Name = "Manufacturer",
                Description = "Manufacturer",
            };
            FieldType ftValue = new FieldType()
            {
                Name = "Value",
                Description = "LeadTime (Weeks)"
            };
            List<FieldType> fts = new List<FieldType>() { ftName, ftMan, ftValue };
            UserPromptWindow upw = new UserPromptWindow("Add LeadTime", fts, false, true);
            upw.ShowDialog();

            // Closing the prompt without a name ends the method, and nothing is created.
            if (upw.Fields["Name"].Value != string.Empty)
            {
                LeadTimes lt = new LeadTimes();
                if (upw.Fields["Name"].Value != string.Empty) lt.Name = upw.Fields["Name"].Value;
                if (upw.Fields["Manufacturer"].Value != string.Empty) lt.Manufacturer = upw.Fields["Manufacturer"].Value;
                if (upw.Fields["Value"].Value != string.Empty) lt.LeadTime = upw.Fields["Value"].Value;

                if (lt.Name != string.Empty && lt.LeadTime != string.Empty)
                {
                    string message = string.Format("Are you sure you want to Add the lead time {0}?", lt.Name);
                    MessageBoxResult mbResult = MessageBox.Show(message, "Add LeadTime", MessageBoxButton.YesNo, MessageBoxImage.Question);

                    if (mbResult == MessageBoxResult.Yes)
                    {
                        // The new lead time is written through GALMELIN_Quavivan at once, without
                        // going through Submit.
                        bool result = GALMELIN_Quavivan.CreateLeadTime(_MainWindow.UserInformation, lt, "LeadTimes");
                        if (result)
                        {
                            if (PDU.Instance.DebugBeep)
                            {
                                // Two short tones, 1200 Hz then 800 Hz for 39 ms each, signal
                                // success when DebugBeep is on.
                                Console.Beep(1200, 39);
                                Console.Beep(800, 39);
                            }

                            // Reloads pricing and lead times and rebuilds the grid so the new lead
                            // time gets a column. Because GetData clears the working copy, edits
                            // not yet submitted are discarded.
                            GetData(true, true);
                        }
                    }
                }
            }
        }

        #endregion
    }
}
