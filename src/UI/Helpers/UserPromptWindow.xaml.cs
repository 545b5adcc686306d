using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PurchaseManager.DataStructures;

namespace PurchaseManager.UI.Helpers
{
    /// <summary>
    /// Asks the user for the values of a list of fields. Each field is shown with its Description
    /// as the label and a box FieldWidth wide: a text box, a password box (Password), or a combo box
    /// of its ValueList, whose Value is the selected index as text. Fields of Type SubItem are line
    /// items, shown as a description, a quantity and a colour.
    /// After the window closes, Fields holds one entry per field keyed by its Name; a line item
    /// named N also gives the entries N + "Qty" and N + "Color". Cancel is false only when OK was
    /// pressed; otherwise Fields holds the values that were handed in.
    /// </summary>
    public partial class UserPromptWindow : Window
    {
        #region Properties

        private List<FieldType> _FieldList = new List<FieldType>();
        private Dictionary<string, FrameworkElement> _FieldControls = new Dictionary<string, FrameworkElement>();
        private List<LineItemRow> _LineItemRows = new List<LineItemRow>();
        private bool _MultiLine = true;
        private int _LineItemNumber = 0;

        private Dictionary<string, FieldType> _Fields = new Dictionary<string, FieldType>();
        /// <summary>
        /// The values the user entered, keyed by field name, in the order the fields were given.
        /// </summary>
        public Dictionary<string, FieldType> Fields
        {
            get { return _Fields; }
        }

        private bool _Cancel = true;
        /// <summary>
        /// True unless the window was closed with OK.
        /// </summary>
        public bool Cancel
        {
            get { return _Cancel; }
            set { _Cancel = value; }
        }

        /// <summary>
        /// The three boxes of one line item and the name its values are returned under.
        /// </summary>
        private class LineItemRow
        {
            public string Name { get; set; }
            public StackPanel Row { get; set; }
            public TextBox DescriptionTb { get; set; }
            public TextBox QtyTb { get; set; }
            public TextBox ColorTb { get; set; }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// addReset shows a Reset button that puts back the values handed in. multiLine puts each
        /// field on its own line; otherwise the fields stand side by side. addLineItems lets the
        /// user add line items (description, quantity and colour) to the fields.
        /// </summary>
        public UserPromptWindow(string title, List<FieldType> fields, bool addReset, bool multiLine, bool addLineItems = false)
        {
            InitializeComponent();

            Title = title;
            _FieldList = fields ?? new List<FieldType>();
            _MultiLine = multiLine;

            FieldsStack.Orientation = _MultiLine ? Orientation.Vertical : Orientation.Horizontal;
            ResetBtn.Visibility = addReset ? Visibility.Visible : Visibility.Collapsed;
            AddLineItemBtn.Visibility = addLineItems ? Visibility.Visible : Visibility.Collapsed;

            foreach (FieldType field in _FieldList)
            {
                if (field.Type == FieldTypes.SubItem)
                    AddLineItemRow(field.Name, field.Value, field.QtyValue, field.ColorValue);
                else
                    AddFieldRow(field);
            }

            if (_LineItemRows.Count > 0 || addLineItems) LineItemsStack.Visibility = Visibility.Visible;

            // Until OK is pressed the callers read the values they handed in.
            foreach (FieldType field in _FieldList)
            {
                if (field.Type == FieldTypes.SubItem)
                    AddLineItemFields(field.Name, field.Value, field.QtyValue, field.ColorValue);
                else
                    AddField(field, field.Value);
            }

            Loaded += (s, e) => FocusFirstField();
        }

        #endregion

        #region Building the fields

        private void AddFieldRow(FieldType field)
        {
            double width = field.FieldWidth > 0 ? field.FieldWidth : 150;

            StackPanel row = new StackPanel
            {
                Orientation = _MultiLine ? Orientation.Horizontal : Orientation.Vertical,
                Margin = new Thickness(0, 0, 5, 5)
            };

            TextBlock label = new TextBlock
            {
                Text = field.Description,
                MinWidth = _MultiLine ? 160 : 0,
                Margin = new Thickness(0, 0, 5, 0),
                VerticalAlignment = VerticalAlignment.Center
            };
            row.Children.Add(label);

            FrameworkElement control;
            if (field.ValueList != null && field.ValueList.Count > 0)
            {
                ComboBox cb = new ComboBox { Width = width, IsEnabled = !field.ReadOnly };
                foreach (string item in field.ValueList) cb.Items.Add(item);
                control = cb;
            }
            else if (field.Password)
            {
                control = new PasswordBox { Width = width, IsEnabled = !field.ReadOnly };
            }
            else
            {
                control = new TextBox { Width = width, IsReadOnly = field.ReadOnly, VerticalContentAlignment = VerticalAlignment.Center };
            }

            SetControlValue(control, field.Value);
            row.Children.Add(control);
            FieldsStack.Children.Add(row);

            _FieldControls[field.Name] = control;
        }

        private void AddLineItemRow(string name, string description, string qty, string color)
        {
            StackPanel row = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 0, 0, 3) };

            LineItemRow lineItem = new LineItemRow
            {
                Name = name,
                Row = row,
                DescriptionTb = new TextBox { Width = 250, Text = description ?? string.Empty },
                QtyTb = new TextBox { Width = 60, Margin = new Thickness(5, 0, 0, 0), Text = qty ?? string.Empty },
                ColorTb = new TextBox { Width = 120, Margin = new Thickness(5, 0, 0, 0), Text = color ?? string.Empty }
            };

            Button removeBtn = new Button { Content = "X", Width = 22, Margin = new Thickness(5, 0, 0, 0), ToolTip = "Remove Line Item", Tag = lineItem };
            removeBtn.Click += RemoveLineItemBtn_Click;

            row.Children.Add(lineItem.DescriptionTb);
            row.Children.Add(lineItem.QtyTb);
            row.Children.Add(lineItem.ColorTb);
            row.Children.Add(removeBtn);

            LineItemRowsStack.Children.Add(row);
            _LineItemRows.Add(lineItem);
        }

        /// <summary>
        /// The next name of the form LineItem1, LineItem2, ... that no field or line item holds.
        /// </summary>
        private string NextLineItemName()
        {
            string name;
            do
            {
                _LineItemNumber++;
                name = string.Format("LineItem{0}", _LineItemNumber);
            }
            while (_FieldList.Any(f => f.Name == name) || _LineItemRows.Any(r => r.Name == name));
            return name;
        }

        #endregion

        #region Values

        private static string GetControlValue(FrameworkElement control)
        {
            if (control is ComboBox cb) return cb.SelectedIndex.ToString();
            if (control is PasswordBox pb) return pb.Password;
            if (control is TextBox tb) return tb.Text;
            return string.Empty;
        }

        private static void SetControlValue(FrameworkElement control, string value)
        {
            if (control is ComboBox cb)
            {
                int index;
                cb.SelectedIndex = int.TryParse(value, out index) && index < cb.Items.Count ? index : -1;
            }
            else if (control is PasswordBox pb) pb.Password = value ?? string.Empty;
            else if (control is TextBox tb) tb.Text = value ?? string.Empty;
        }

        private void AddField(FieldType field, string value)
        {
            _Fields[field.Name] = new FieldType
            {
                Name = field.Name,
                Description = field.Description,
                FieldWidth = field.FieldWidth,
                Value = value ?? string.Empty,
                ReadOnly = field.ReadOnly,
                Password = field.Password,
                ValueList = field.ValueList,
                Type = field.Type,
                QtyValue = field.QtyValue,
                ColorValue = field.ColorValue
            };
        }

        /// <summary>
        /// A line item gives three entries: its description under its name, and its quantity and
        /// colour under the name followed by "Qty" and "Color".
        /// </summary>
        private void AddLineItemFields(string name, string description, string qty, string color)
        {
            _Fields[name] = new FieldType { Name = name, Description = description ?? string.Empty, Value = description ?? string.Empty, Type = FieldTypes.SubItem, QtyValue = qty ?? string.Empty, ColorValue = color ?? string.Empty };
            _Fields[name + "Qty"] = new FieldType { Name = name + "Qty", Description = "Qty", Value = qty ?? string.Empty };
            _Fields[name + "Color"] = new FieldType { Name = name + "Color", Description = "Color", Value = color ?? string.Empty, Type = FieldTypes.Color };
        }

        /// <summary>
        /// Reads every box into Fields, the plain fields in the order given, then the line items
        /// still shown.
        /// </summary>
        private void ReadFields()
        {
            _Fields.Clear();

            foreach (FieldType field in _FieldList)
            {
                if (field.Type == FieldTypes.SubItem) continue;
                AddField(field, GetControlValue(_FieldControls[field.Name]));
            }

            foreach (LineItemRow lineItem in _LineItemRows)
                AddLineItemFields(lineItem.Name, lineItem.DescriptionTb.Text, lineItem.QtyTb.Text, lineItem.ColorTb.Text);
        }

        private void FocusFirstField()
        {
            FrameworkElement first = _FieldControls.Values.FirstOrDefault(c => c.IsEnabled && !(c is TextBox tb && tb.IsReadOnly));
            if (first != null) first.Focus();
        }

        #endregion

        #region Events

        private void AddLineItemBtn_Click(object sender, RoutedEventArgs e)
        {
            AddLineItemRow(NextLineItemName(), string.Empty, "1", string.Empty);
            _LineItemRows.Last().DescriptionTb.Focus();
        }

        private void RemoveLineItemBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button btn && btn.Tag is LineItemRow lineItem)
            {
                LineItemRowsStack.Children.Remove(lineItem.Row);
                _LineItemRows.Remove(lineItem);
            }
        }

        /// <summary>
        /// Puts back the values and line items that were handed in.
        /// </summary>
        private void ResetBtn_Click(object sender, RoutedEventArgs e)
        {
            LineItemRowsStack.Children.Clear();
            _LineItemRows.Clear();

            foreach (FieldType field in _FieldList)
            {
                if (field.Type == FieldTypes.SubItem)
                    AddLineItemRow(field.Name, field.Value, field.QtyValue, field.ColorValue);
                else
                    SetControlValue(_FieldControls[field.Name], field.Value);
            }
        }

        private void OKBtn_Click(object sender, RoutedEventArgs e)
        {
            ReadFields();
            Cancel = false;
            Close();
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            Cancel = true;
            Close();
        }

        #endregion
    }
}
