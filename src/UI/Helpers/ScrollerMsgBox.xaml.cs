using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Collections;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Threading;
using System.Windows.Documents;

namespace PurchaseManager.UI.Helpers
{
    /// <summary>
    /// Replaces classic Windows messagebox and allows you to scroll text and use it as a STRING for assignment to variables.
    /// Mimics MessageBoxButtons.OK, Cancel, Yes and No, and control their visibility.
    /// Operates on 3 main three panels: ScrollerMsgBoxTb (used exclusively for text display), UserInputStack (for localizations and other user selections)
    ///     and ScrollerMsgBoxStack (for displaying StackPanels)
    /// </summary>
    public partial class ScrollerMsgBox : Window
    {
        /// <summary>
        /// Text put on the clipboard by CopyToClipbrdBtn. Only the table and stack constructors
        /// fill it; the others leave it empty.
        /// </summary>
        private string _ClipbrdText = string.Empty;
        #region Timed Message
        /// <summary>
        /// A governor to close the timed message after x minutes and y seconds
        /// </summary>
        private System.Windows.Forms.Timer DelayTimer = new System.Windows.Forms.Timer();
        private string _TimedMessage = string.Empty;
        private int _TimerMinutes = 0;
        private int _TimerSeconds = 0;
        private Boolean _Timed = false;
        #endregion
        #region Properties
        /// <summary>
        /// Defaults to Cancel, so closing the window without pressing a button, or by Submit, a
        /// thumbnail or the timer, reports Cancel.
        /// </summary>
        private MessageBoxResult _MessageBoxResult = MessageBoxResult.Cancel;
        /// <summary>
        /// Determine which button was selected
        /// </summary>
        public MessageBoxResult MessageBoxResult
        {
            get { return _MessageBoxResult; }
            set { _MessageBoxResult = value; }
        }
        
        /// <summary>
        /// Keys are field positions from 0 in the order of the fields list. Each value starts as
        /// the text after "|" and is kept up to date by FieldTb_TextChanged.
        /// </summary>
        private Dictionary<int, string> _FieldDictionary = new Dictionary<int, string>();
        /// <summary>
        /// <para>A dictionary to pass multiple fields to the calling class when using user localization constructors.
        /// Only useful when passing Key Value Pairs via "|" (SiteNumber|1111), from the
        /// calling class.</para>
        /// </summary>
        public Dictionary<int, string> FieldDictionary
        {
            get { return _FieldDictionary; }
            set { _FieldDictionary = value; }
        }
        /// <summary>
        /// Keys are field positions from 0 in the order of fieldlimits, so limit n applies to field
        /// n. A field with no entry has no length limit.
        /// </summary>
        private Dictionary<int, int> _FieldLimits = new Dictionary<int, int>();
        /// <summary>
        /// Limits the input length of the child string in the user field
        /// </summary>
        public Dictionary<int, int> FieldLimits
        {
            get { return _FieldLimits; }
            set { _FieldLimits = value; }
        }
        #endregion
        
        #region Constructors
        /// <summary>
        /// Mimics the legacy Windows messagebox, but allows users to copy the text as a string.
        /// It operates as if the MessageBox has been standardized to a fixed width and variable height adaptable to Scrollers dimensions would need.
        /// </summary>
        /// <param name="title"></param>
        /// <param name="text"></param>
        /// <param name="BottomText"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="button"></param>
        public ScrollerMsgBox(string title, string text, string BottomText, int width, int height, MessageBoxButton button)
        {
            InitializeComponent();

            ScrollerMsgBoxTb.Visibility = System.Windows.Visibility.Visible;
            ScrollerVertStack.Visibility = System.Windows.Visibility.Visible;
            ScrollerTopStack.Visibility = System.Windows.Visibility.Collapsed;
            ScrollerMsgBoxStack.Visibility = System.Windows.Visibility.Collapsed;
            CopyToClipbrdBtn.Visibility = Visibility.Collapsed;

            SetButtons(button);
            
            ScrollerMsgBoxTb.Text = text;
            ScrollerMsgBoxTb.Width = width;
            ScrollerMsgBoxTb.Background = Brushes.White;
            ScrollerMsgBoxTb.FontWeight = FontWeights.Normal;
            ScrollerMsgBoxTb.TextWrapping = TextWrapping.WrapWithOverflow;
            ScrollerMsgBoxTb.IsReadOnly = true;
            ScrollerMsgBoxTb.FontFamily = new System.Windows.Media.FontFamily("Lucinda Console");
            Title = title;
            this.Width = width;
            this.Margin = new Thickness(5);
            Scroller.Height = height;
            // Only an exact empty string hides the bottom box. Any other text is shown wrapped
            // below the scroller.
            if (BottomText == string.Empty) BottomTextTb.Visibility = System.Windows.Visibility.Collapsed;
            else
            {
                BottomTextTb.Text = BottomText;
                BottomTextTb.TextWrapping = TextWrapping.WrapWithOverflow;
            }
        }
        
        /// <summary>
        /// Mimics the legacy Windows messagebox, but allows users to copy the text as a string
        /// 
        /// Accepts string input, but cannot use controls that use their own button sets (no messagebox header)
        /// 
        /// Does not display any MessageBox header buttons.
        /// </summary>
        /// <param name="title"></param>
        /// <param name="text"></param>
        /// <param name="font"></param>
        /// <param name="backgroundcolor">brush like Brushes.Cornsilk</param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public ScrollerMsgBox(string title, string text, string font, Brush backgroundcolor, int width, int height)
        {
            InitializeComponent();
            ScrollerTopStack.Visibility = System.Windows.Visibility.Collapsed;
            BottomTextTb.Visibility = System.Windows.Visibility.Collapsed;
            CopyToClipbrdBtn.Visibility = Visibility.Collapsed;

            Scroller.MaxHeight = height;
            Scroller.MaxWidth = width;
            this.Background = backgroundcolor;
            TextBox tb = new TextBox() { Text = text, TextWrapping = TextWrapping.Wrap, FontWeight = FontWeights.Normal, BorderThickness = new Thickness(0), Padding = new Thickness(5), Margin = new Thickness(5), Background = backgroundcolor, HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, IsReadOnly = true };
            // An empty font falls back to the default family name used throughout this class. A
            // null font skips this and goes to the constructor, which rejects null.
            if (font == string.Empty) tb.FontFamily = new System.Windows.Media.FontFamily("Lucinda Console");
            else tb.FontFamily = new System.Windows.Media.FontFamily(font);
            Scroller.Content = tb;
            Title = title;
            this.Width = width;
            this.Margin = new Thickness(5);
            YesBtn.Visibility = System.Windows.Visibility.Collapsed;
            NoBtn.Visibility = System.Windows.Visibility.Collapsed;
            CancelBtn.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Mimics the legacy Windows messagebox, but allows users to copy the text as a string
        /// 
        /// Accepts string input, but cannot use controls that use their own button sets (no messagebox header)
        /// 
        /// Does not display any MessageBox header buttons.
        /// </summary>
        /// <param name="title"></param>
        /// <param name="text"></param>
        /// <param name="font"></param>
        /// <param name="backgroundcolor">brush like Brushes.Cornsilk</param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="enforceSize">forces the messagebox to maintain a constant width/size</param>
        public ScrollerMsgBox(string title, string text, string font, Brush backgroundcolor, int width, int height, bool enforceSize)
        {
            InitializeComponent();
            ScrollerTopStack.Visibility = System.Windows.Visibility.Collapsed;
            BottomTextTb.Visibility = System.Windows.Visibility.Collapsed;
            CopyToClipbrdBtn.Visibility = Visibility.Collapsed;

            Scroller.MaxHeight = height;
            Scroller.MaxWidth = width;
            // Equal min and max sizes fix the Scroller at width by height, whatever the amount of
            // text.
            if (enforceSize)
            {
                Scroller.MinHeight = height;
                Scroller.MinWidth = width;
            }
            this.Background = backgroundcolor;
            TextBox tb = new TextBox() { Text = text, TextWrapping = TextWrapping.Wrap, FontWeight = FontWeights.Normal, BorderThickness = new Thickness(0), Padding = new Thickness(5), Margin = new Thickness(5), Background = backgroundcolor, HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, IsReadOnly = true };
            if (font == string.Empty) tb.FontFamily = new System.Windows.Media.FontFamily("Lucinda Console");
            else tb.FontFamily = new System.Windows.Media.FontFamily(font);
            Scroller.Content = tb;
            Title = title;
            this.Width = width;
            this.Margin = new Thickness(5);
            YesBtn.Visibility = System.Windows.Visibility.Collapsed;
            NoBtn.Visibility = System.Windows.Visibility.Collapsed;
            CancelBtn.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Useful for swapping the Content of the Scroller to a Stack, Grid or Wrap panel with multiple controls or images for users
        /// to select their image or button. Does not allow for setting "read only" (use MessageWindow instead)
        /// </summary>
        /// <param name="title">Title of the MessageBox</param>
        /// <param name="content">Stackpanel containing other controls or images</param>
        /// <param name="backgroundcolor"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public ScrollerMsgBox(string title, StackPanel content, Brush backgroundcolor, int width, int height)
        {
            InitializeComponent();
            ScrollerTopStack.Visibility = System.Windows.Visibility.Collapsed;
            BottomTextTb.Visibility = System.Windows.Visibility.Collapsed;
            CopyToClipbrdBtn.Visibility = Visibility.Collapsed;

            Scroller.MaxHeight = height;
            Scroller.MaxWidth = width;
            Scroller.Content = content;
            Title = title;
            // Topmost keeps the picker panel above the other windows of the app while the user
            // chooses.
            Topmost = true;
            this.Width = width;
            this.Margin = new Thickness(5);
            this.Background = backgroundcolor;
            YesBtn.Visibility = System.Windows.Visibility.Collapsed;
            NoBtn.Visibility = System.Windows.Visibility.Collapsed;
            CancelBtn.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// This allows a window that auto-sizes to the content, unless a height and width are specified.
        /// </summary>
        /// <param name="title"></param>
        /// <param name="text"></param>
        /// <param name="font"></param>
        /// <param name="backgroundcolor"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public ScrollerMsgBox(string title, string text, string font, double fontsize, Brush backgroundcolor, int width, int height)
        {
            InitializeComponent();
            ScrollerTopStack.Visibility = System.Windows.Visibility.Collapsed;
            BottomTextTb.Visibility = System.Windows.Visibility.Collapsed;
            CopyToClipbrdBtn.Visibility = Visibility.Collapsed;
            // Fixed size only when both width and height are non-zero. The Scroller gets the
            // height minus 45 to leave room for the buttons. Otherwise the window sizes to its
            // content.
            if (width != 0 && height != 0)
            {
                this.Width = width;
                this.Height = height;
                Scroller.Margin = new Thickness(5, 3, 5, 0);
                Scroller.Height = height - 45;
                SizeToContent = System.Windows.SizeToContent.Manual;
            }
            else
            {
                // size the window to contents
                this.MaxWidth = 300;
                SizeToContent = System.Windows.SizeToContent.WidthAndHeight;
            }
            TextBox tb = new TextBox() { Text = text, FontWeight = FontWeights.Normal, FontSize = fontsize, BorderThickness = new Thickness(0), Padding = new Thickness(5), Margin = new Thickness(5), Background = backgroundcolor, HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, TextWrapping = TextWrapping.WrapWithOverflow, IsReadOnly = true };
            if (font == string.Empty) tb.FontFamily = new System.Windows.Media.FontFamily("Lucinda Console");
            else tb.FontFamily = new System.Windows.Media.FontFamily(font);
            Scroller.Content = tb;
            Title = title;
            // This runs after the branch above, so a non-zero width sets Width and MaxWidth even
            // in the sizing-to-content case. A width of 0 keeps the earlier MaxWidth of 300.
            if (width != 0)
            {
                this.Width = width;
                this.MaxWidth = width;
            }
            this.Margin = new Thickness(5);
            YesBtn.Visibility = System.Windows.Visibility.Collapsed;
            NoBtn.Visibility = System.Windows.Visibility.Collapsed;
            CancelBtn.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// This allows a window that auto-sizes to the content, unless a height and width are specified.
        /// </summary>
        /// <param name="title"></param>
        /// <param name="text"></param>
        /// <param name="font"></param>
        /// <param name="backgroundcolor"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public ScrollerMsgBox(string title, string text, string font, VerticalAlignment vertContentAlign, Brush backgroundcolor, int width, int height)
        {
            InitializeComponent();
            ScrollerTopStack.Visibility = System.Windows.Visibility.Collapsed;
            BottomTextTb.Visibility = System.Windows.Visibility.Collapsed;
            CopyToClipbrdBtn.Visibility = Visibility.Collapsed;
            if (width != 0 && height != 0)
            {
                this.Width = width;
                this.Height = height;
                Scroller.Margin = new Thickness(5, 3, 5, 0);
                Scroller.Height = height - 45;
                SizeToContent = System.Windows.SizeToContent.Manual;
            }
            else
            {
                // size the window to contents
                this.MaxWidth = 300;
                SizeToContent = System.Windows.SizeToContent.WidthAndHeight;
            }
            TextBox tb = new TextBox() { Text = text, FontWeight = FontWeights.Normal, FontSize = 12, BorderThickness = new Thickness(0), Padding = new Thickness(5), Margin = new Thickness(5), Background = backgroundcolor, HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = vertContentAlign, TextWrapping = TextWrapping.WrapWithOverflow, IsReadOnly = true };
            if (font == string.Empty) tb.FontFamily = new System.Windows.Media.FontFamily("Lucinda Console");
            else tb.FontFamily = new System.Windows.Media.FontFamily(font);
            Scroller.Content = tb;
            Title = title;
            // Same as the font-size variant: a non-zero width overrides the earlier 300 cap, even
            // when sizing to content.
            if (width != 0)
            {
                this.Width = width;
                this.MaxWidth = width;
            }
            this.Margin = new Thickness(5);
            YesBtn.Visibility = System.Windows.Visibility.Collapsed;
            NoBtn.Visibility = System.Windows.Visibility.Collapsed;
            CancelBtn.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Displays read-only text with a selectable set of buttons.
        /// </summary>
        /// <param name="title"></param>
        /// <param name="text"></param>
        /// <param name="font"></param>
        /// <param name="backgroundcolor"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public ScrollerMsgBox(string title, string text, string font, Brush backgroundcolor, int width, int height, MessageBoxButton button)
        {
            InitializeComponent();
            ScrollerTopStack.Visibility = System.Windows.Visibility.Collapsed;
            BottomTextTb.Visibility = System.Windows.Visibility.Collapsed;
            CopyToClipbrdBtn.Visibility = Visibility.Collapsed;

            SetButtons(button);
            TextBox tb = new TextBox() { Text = text, FontWeight = FontWeights.Normal, BorderThickness = new Thickness(0), Padding = new Thickness(5), Margin = new Thickness(5), Background = backgroundcolor, HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, IsReadOnly = true };
            if (font == string.Empty) tb.FontFamily = new System.Windows.Media.FontFamily("Lucinda Console");
            else tb.FontFamily = new System.Windows.Media.FontFamily(font);
            Scroller.Content = tb;
            Title = title;
            this.Width = width;
            this.Margin = new Thickness(5);
        }

        public ScrollerMsgBox(string title, string MessagePrompt, string font, Brush backgroundcolor, int width, int height, int FieldNameWidth, int FieldWidth, List<string> fields, List<int> fieldlimits, bool readonlyFields)
        {
            InitializeComponent();
            ScrollerTopStack.Visibility = System.Windows.Visibility.Collapsed;
            BottomTextTb.Visibility = System.Windows.Visibility.Collapsed;
            CopyToClipbrdBtn.Visibility = Visibility.Collapsed;
            ButtonStack1.Visibility = System.Windows.Visibility.Collapsed;

            if (readonlyFields) ButtonStack2.Visibility = System.Windows.Visibility.Collapsed;
            else ButtonStack2.Visibility = System.Windows.Visibility.Visible;
            // change Scroller from TextBox to StackPanel to allow adding rows of fields
            StackPanel sp = new StackPanel() { Orientation = Orientation.Vertical, Margin = new Thickness(5) };
            TextBox tb = new TextBox() { Text = MessagePrompt, FontWeight = FontWeights.Normal, BorderThickness = new Thickness(0), Padding = new Thickness(5), Margin = new Thickness(0, 0, 0, 5), Background = backgroundcolor, HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, IsReadOnly = true };
            if (font == string.Empty) tb.FontFamily = new System.Windows.Media.FontFamily("Lucinda Console");
            else tb.FontFamily = new System.Windows.Media.FontFamily(font);
            sp.Children.Add(tb);

            int num = 0;
            foreach (int i in fieldlimits)
            {
                // Limits are paired with fields by position. A shorter list leaves the later
                // fields unlimited. Calling this constructor a second time would fail on duplicate
                // keys, but each instance starts with an empty dictionary.
                FieldLimits.Add(num, i);
                num++;
            }

            // Placeholder so Focus below works even when fields is empty. In that case focus goes
            // to a TextBox that is not in the window.
            TextBox FirstTb = new TextBox(); // focus this control
            num = 0;
            foreach (string s in fields)
            {
                StackPanel sps = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 0, 0, 3) };
                string fieldname = s;
                string fieldvalue = string.Empty;
                string color = string.Empty;
                // "Name|Value|#Color" becomes a label, an editable value and a shared background
                // color. A third part also pulls the row up by 7 so colored rows join into a band.
                // Parts after the third are ignored, and an empty part leaves the value empty.
                if (s.Contains("|"))
                {
                    List<string> fieldinfo = s.Split('|').ToList();
                    fieldname = fieldinfo[0];
                    fieldvalue = fieldinfo[1];
                    if (fieldinfo.Count == 3)
                    {
                        color = fieldinfo[2];
                        // The -7 top margin offsets the 3-unit bottom margin of the row above, so
                        // adjacent colored rows overlap without a gap.
                        sps.Margin = new Thickness(0, -7, 0, 0);
                    }
                }
                TextBox field = new TextBox()
                {
                    Text = fieldname,
                    FontWeight = FontWeights.DemiBold,
                    Width = FieldNameWidth,
                    BorderThickness = new Thickness(0),
                    Padding = new Thickness(5),
                    Margin = new Thickness(0, 0, 0, 0),
                    Background = color != string.Empty ? GraphicsHelper.Converter.GetBrushFromHexString(color) : backgroundcolor,
                    HorizontalContentAlignment = HorizontalAlignment.Left,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    IsHitTestVisible = false

                };
                sps.Children.Add(field);
                TextBox fieldValue = new TextBox()
                {
                    Text = fieldvalue,
                    FontWeight = FontWeights.Normal,
                    BorderThickness = new Thickness(0),
                    MinWidth = FieldWidth,
                    Padding = new Thickness(5),
                    Margin = new Thickness(5, 0, 0, 0),
                    Background = color != string.Empty ? GraphicsHelper.Converter.GetBrushFromHexString(color) : GraphicsHelper.Converter.GetBrushFromHexString("#FFEBEBEB"),
                    HorizontalContentAlignment = HorizontalAlignment.Left,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    IsReadOnly = readonlyFields,
                    Tag = num
                };
                fieldValue.TextChanged += FieldTb_TextChanged;
                sps.Children.Add(fieldValue);
                // Only the first value box is kept for initial focus. In the picker constructors
                // it is also the box a clicked thumbnail writes to.
                if (num == 0) FirstTb = fieldValue;
                FieldDictionary.Add(num, fieldvalue);
                sp.Children.Add(sps);
                num++;
            }

            Scroller.Content = sp;
            Title = title;
            this.Width = width;
            this.Margin = new Thickness(5);
            // The caret is put at the end of any prefilled value so typing appends to it.
            FirstTb.Focus();
            FirstTb.SelectionStart = FirstTb.Text.Length;
        }
        /// <summary>
        /// Allows selection of an image from a WrapPanel, which assigns the image's value to the first field entry.
        /// </summary>
        public ScrollerMsgBox(string title, WrapPanel wrapPanel, Brush backgroundcolor, int width, int height, int FieldNameWidth, int FieldWidth, List<string> fields, List<int> fieldlimits)
        {
            InitializeComponent();
            ScrollerTopStack.Visibility = Visibility.Collapsed;
            BottomTextTb.Visibility = Visibility.Collapsed;
            CopyToClipbrdBtn.Visibility = Visibility.Collapsed;
            ButtonStack1.Visibility = Visibility.Collapsed;
            ButtonStack2.Visibility = Visibility.Visible;
            int num = 0;
            foreach (int i in fieldlimits)
            {
                FieldLimits.Add(num, i);
                num++;
            }

            TextBox FirstTb = new TextBox(); // focus this control
            num = 0;
            foreach (string s in fields)
            {
                StackPanel sps = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Center, Margin = new Thickness(0, 0, 0, 5) };
                // if the string.Split creates more than 1 entry, display as second entry that can be edited.
                // field name on left of "|" and field value on right.  if more than 2 entries, disregard the rest
                string fieldname = s;
                string fieldvalue = string.Empty;
                if (s.Contains("|"))
                {
                    List<string> fieldinfo = s.Split('|').ToList();
                    fieldname = fieldinfo[0];
                    fieldvalue = fieldinfo[1];
                }
                TextBox field = new TextBox()
                {
                    Text = fieldname,
                    FontWeight = FontWeights.DemiBold,
                    Width = FieldNameWidth,
                    BorderThickness = new Thickness(0),
                    Padding = new Thickness(5),
                    Margin = new Thickness(0, 0, 0, 0),
                    Background = backgroundcolor,
                    HorizontalContentAlignment = HorizontalAlignment.Left,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    IsHitTestVisible = false

                };
                sps.Children.Add(field);
                TextBox fieldValue = new TextBox()
                {
                    Text = fieldvalue,
                    FontWeight = FontWeights.Normal,
                    BorderThickness = new Thickness(0),
                    MinWidth = FieldWidth,
                    Padding = new Thickness(5),
                    Margin = new Thickness(5, 0, 0, 0),
                    Background = GraphicsHelper.Converter.GetBrushFromHexString("#FFEBEBEB"),
                    HorizontalContentAlignment = HorizontalAlignment.Left,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Tag = num
                };
                fieldValue.TextChanged += FieldTb_TextChanged;
                sps.Children.Add(fieldValue);
                if (num == 0) FirstTb = fieldValue;
                FieldDictionary.Add(num, fieldvalue);
                UserInputStack.Children.Add(sps);
                num++;
            }

            // Each StackPanel child must hold a Border wrapping an Image, then a TextBox. The
            // casts throw if it does not, and Image.Tag must be non-null. Children that are not
            // StackPanels are skipped.
            foreach (UIElement u in wrapPanel.Children)
            {
                // inside is a stackpanel with two children of a border and textbox entry
                if (u is StackPanel)
                {
                    StackPanel sp = (StackPanel)u;
                    Border b = (Border)sp.Children[0];
                    Image img = (Image)b.Child;
                    TextBox tb = (TextBox)sp.Children[1];
                    string VarString = img.Tag.ToString();
                    // Tag is replaced by [path string, target field, caption TextBox, Border]. The
                    // thumbnail handlers index into this list by position, so the order must stay
                    // fixed.
                    img.Tag = new List<object>() { VarString, FirstTb, tb, b };
                    img.MouseDown += Thumbnail_MouseDown;
                    img.MouseEnter += Thumbnail_MouseEnter;
                    img.MouseLeave += Thumbnail_MouseLeave;

                }
            }

            Scroller.Content = wrapPanel;
            UserInputStack.Visibility = Visibility.Visible;

            Title = title;
            this.Width = width;
            this.Margin = new Thickness(5);
            FirstTb.Focus();
            FirstTb.SelectionStart = FirstTb.Text.Length;
        }

        /// <summary>
        /// Allows [Timed] tag on a message window to close only itself after x minutes and y seconds<para />
        /// If both minutes and seconds are 0, the message is shown without a timer.
        /// </summary>
        /// <param name="title"></param>
        /// <param name="message"></param>
        /// <param name="backgroundColor"></param>
        /// <param name="minutes"></param>
        /// <param name="seconds"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public ScrollerMsgBox(string title, string message, Brush backgroundColor, int minutes, int seconds, int width, int height)
        {
            InitializeComponent();
            Title = title;
            if (width != 0 && height != 0)
            {
                this.Width = width;
                this.Height = height;
                SizeToContent = System.Windows.SizeToContent.Manual;
            }
            else
            {
                // size the window to contents
                this.MaxWidth = 300;
                SizeToContent = System.Windows.SizeToContent.WidthAndHeight;
            }
            // There is no title bar and every button stack is collapsed, so a timed notice is
            // closed only by its timer. An untimed notice from this constructor has no button to
            // close it.
            WindowStyle = WindowStyle.None;
            ScrollerTopStack.Visibility = System.Windows.Visibility.Collapsed;
            ScrollerMsgBoxStack.Visibility = System.Windows.Visibility.Collapsed;
            BottomTextTb.Visibility = System.Windows.Visibility.Collapsed;
            UserInputStack.Visibility = System.Windows.Visibility.Collapsed;
            ButtonStack1.Visibility = System.Windows.Visibility.Collapsed;
            ButtonStack2.Visibility = System.Windows.Visibility.Collapsed;
            ScrollerMsgBoxTb.Text = string.Empty;
            ScrollerMsgBoxTb.Foreground = Brushes.Black;
            ScrollerMsgBoxTb.FontWeight = FontWeights.Normal;
            ScrollerMsgBoxTb.Visibility = System.Windows.Visibility.Visible;
            ScrollerMsgBoxTb.TextWrapping = TextWrapping.Wrap;
            ScrollerMsgBoxTb.VerticalAlignment = VerticalAlignment.Center;
            ScrollerMsgBoxTb.HorizontalAlignment = HorizontalAlignment.Left;
            ScrollerMsgBoxTb.Background = Brushes.Transparent;
            this.Background = Brushes.Transparent;
            TimeBorder.Background = backgroundColor;
            TimeBorder.CornerRadius = new CornerRadius(6);
            TimeBorder.Margin = new Thickness(5);
            MainStack.VerticalAlignment = VerticalAlignment.Center;



            // AllowsTransparency must be set before the window is shown, and WPF requires
            // WindowStyle.None when it is true. WindowStyle is set above so the rounded TimeBorder
            // can be drawn on a transparent window.
            AllowsTransparency = true;



            // A timed notice is only stored here. The text and the timer are applied in
            // Window_ContentRendered, so ScrollerMsgBoxTb stays empty until the window first
            // renders. With both values 0 the text is shown at once and no timer is used.
            if (minutes != 0 || seconds != 0)
            {
                _Timed = true;
                _TimerMinutes = minutes;
                _TimerSeconds = seconds;
                _TimedMessage = message;
            }
            else if (minutes == 0 && seconds == 0)
            {
                ScrollerMsgBoxTb.Text = message;
            }
        }

        /// <summary>
        /// Allows selection of images or other content via a child stackpanel, but also provides the capability to show the filedvalue entries
        /// or hide them.
        /// </summary>
        public ScrollerMsgBox(string title, WrapPanel wrapPanel, Brush backgroundcolor, int width, int height, int FieldNameWidth, int FieldWidth, List<string> fields, List<int> fieldlimits, System.Windows.Visibility fieldVisibility, System.Windows.Visibility buttonVisibility)
        {
            InitializeComponent();
            ScrollerTopStack.Visibility = Visibility.Collapsed;
            BottomTextTb.Visibility = Visibility.Collapsed;
            CopyToClipbrdBtn.Visibility = Visibility.Collapsed;
            ButtonStack1.Visibility = Visibility.Collapsed;
            ButtonStack2.Visibility = Visibility.Visible; 
            int num = 0;
            foreach (int i in fieldlimits)
            {
                FieldLimits.Add(num, i);
                num++;
            }

            TextBox FirstTb = new TextBox(); // focus this control
            num = 0;
            foreach (string s in fields)
            {
                StackPanel sps = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Center, Margin = new Thickness(0, 0, 0, 5) };
                string fieldname = s;
                string fieldvalue = string.Empty;
                if (s.Contains("|"))
                {
                    List<string> fieldinfo = s.Split('|').ToList();
                    fieldname = fieldinfo[0];
                    fieldvalue = fieldinfo[1];
                }
                TextBox field = new TextBox()
                {
                    Text = fieldname,
                    FontWeight = FontWeights.DemiBold,
                    Width = FieldNameWidth,
                    BorderThickness = new Thickness(0),
                    Padding = new Thickness(5),
                    Margin = new Thickness(0, 0, 0, 0),
                    Background = backgroundcolor,
                    HorizontalContentAlignment = HorizontalAlignment.Left,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    IsHitTestVisible = false

                };
                sps.Children.Add(field);
                TextBox fieldValue = new TextBox()
                {
                    Text = fieldvalue,
                    FontWeight = FontWeights.Normal,
                    BorderThickness = new Thickness(0),
                    MinWidth = FieldWidth,
                    Padding = new Thickness(5),
                    Margin = new Thickness(5, 0, 0, 0),
                    Background = GraphicsHelper.Converter.GetBrushFromHexString("#FFEBEBEB"),
                    HorizontalContentAlignment = HorizontalAlignment.Left,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Tag = num
                };
                fieldValue.TextChanged += FieldTb_TextChanged;
                sps.Children.Add(fieldValue);
                if (num == 0) FirstTb = fieldValue;
                FieldDictionary.Add(num, fieldvalue);
                UserInputStack.Children.Add(sps);
                num++;
            }

            // Same thumbnail contract as the picker constructor above: StackPanel(Border(Image),
            // TextBox), with a non-null Image.Tag that is replaced by a four-item list.
            foreach (UIElement u in wrapPanel.Children)
            {
                // inside is a stackpanel with two children of a border and textbox entry
                if (u is StackPanel)
                {
                    StackPanel sp = (StackPanel)u;
                    Border b = (Border)sp.Children[0];
                    Image img = (Image)b.Child;
                    TextBox tb = (TextBox)sp.Children[1];
                    string VarString = img.Tag.ToString();
                    img.Tag = new List<object>() { VarString, FirstTb, tb, b };
                    img.MouseDown += Thumbnail_MouseDown;
                    img.MouseEnter += Thumbnail_MouseEnter;
                    img.MouseLeave += Thumbnail_MouseLeave;

                }
            }

            Scroller.Content = wrapPanel;

            UserInputStack.Visibility = fieldVisibility;
            // Set after the earlier Visible so the caller's choice wins. Hiding it leaves a
            // thumbnail click or the window close as the only way out.
            ButtonStack2.Visibility = buttonVisibility;
            Title = title;
            this.Width = width;
            this.Margin = new Thickness(5);
            FirstTb.Focus();
            FirstTb.SelectionStart = FirstTb.Text.Length;
        }
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // The timer starts only after the first render, so the countdown begins once the
            // window is on screen and not while it is being built. The message text is set here
            // for the same reason.
            if (_Timed)
            {
                DelayTimer.Enabled = true;
                // Interval in milliseconds: minutes*60000 plus seconds*1000, e.g. 1 min 30 s gives
                // 90000. The Interval is assigned after Enabled is set to true, so the timer
                // restarts with this value.
                DelayTimer.Interval = _TimerMinutes * 60 * 1000 + _TimerSeconds * 1000;// convert minutes to seconds to ms
                // Each timed window has its own DelayTimer, so a tick closes only this window.
                DelayTimer.Tick += DelayTimer_Tick;
                ScrollerMsgBoxTb.Text = _TimedMessage;
                DelayTimer.Start();
            }
        }
        private void DelayTimer_Tick(Object myObject, EventArgs myEventArgs)
        {
            // The timer is stopped before Close so it does not tick again for this window.
            DelayTimer.Stop();
            Close();
        }
        /// <summary>
        /// image mouse out for image content
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Thumbnail_MouseLeave(object sender, MouseEventArgs e)
        {
            if (sender is Image)
            {
                Image img = (Image)sender;

                List<object> li = img.Tag as List<object>;
                // Item 3 of the Tag list is the thumbnail's Border. The highlight is shown by
                // changing its brush.
                Border bt = li[3] as Border;
                bt.BorderBrush = Brushes.Transparent;
            }
        }
        /// <summary>
        /// image mouse in for image content
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Thumbnail_MouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is Image)
            {
                Image img = (Image)sender;

                List<object> li = img.Tag as List<object>;
                Border bt = li[3] as Border;
                bt.BorderBrush = Brushes.SkyBlue;
            }
        }
        /// <summary>
        /// assign image to textbox for new entry
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Thumbnail_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is Image)
            {
                Image img = (Image)sender;

                List<object> li = img.Tag as List<object>;
                // Item 0 is the original Image.Tag text and item 1 is the first field's TextBox,
                // both set when the picker was built.
                string filesubdir = li[0] as string;
                TextBox tb = li[1] as TextBox;
                // Writing to the first field raises TextChanged, so the field's length limit and
                // FieldDictionary apply to the picked value too.
                tb.Text = filesubdir;
                Close();
            }
        }
        #endregion
        /// <summary>
        /// Trims the text to the limit for the field index held in Tag, then mirrors the text into
        /// FieldDictionary. When text is assigned here the event fires again, but the second pass
        /// finds the text within the limit and stops.
        /// </summary>
        private void FieldTb_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is TextBox)
            {

                TextBox tb = (TextBox)sender;
                Int32 fieldnum = 0;
                // A TextBox without an int Tag falls back to index 0, so it would be limited by
                // field 0's limit. The dictionary update below still needs an int Tag.
                if (tb.Tag is Int32) fieldnum = Convert.ToInt32(tb.Tag.ToString());
                if (FieldLimits.ContainsKey(fieldnum) && tb.Text.Length > FieldLimits[fieldnum])
                {
                    // With a limit of 4, pasting "123456" leaves "1234". The caret is moved to the
                    // end because replacing Text resets the selection.
                    tb.Text = tb.Text.Substring(0, FieldLimits[fieldnum]);
                    tb.Focus();
                    tb.SelectionStart = tb.Text.Length;
                }
                if (tb.Tag is Int32 && FieldDictionary.ContainsKey(fieldnum))
                {
                    FieldDictionary[Convert.ToInt32(tb.Tag.ToString())] = tb.Text;
                }
            }
        }
        /// <summary>
        /// For non-text (stackpanel) content only
        /// </summary>
        /// <param name="title"></param>
        /// <param name="text"></param>
        /// <param name="stack"></param>
        /// <param name="BottomText"></param>
        /// <param name="BottomTextBold"></param>
        /// <param name="WindowWidth"></param>
        /// <param name="MiddleScrollerHeight"></param>
        /// <param name="button"></param>
        public ScrollerMsgBox(string title, string text, StackPanel stack, string BottomText, Boolean BottomTextBold, int WindowWidth, int MiddleScrollerHeight, MessageBoxButton button)
        {
            InitializeComponent();
            ScrollerMsgBoxTb.Visibility = System.Windows.Visibility.Visible;
            ScrollerMsgBoxTb.Text = text;
            ScrollerTopStack.Visibility = System.Windows.Visibility.Collapsed;
            ScrollerMsgBoxStack.Visibility = System.Windows.Visibility.Visible;
            CopyToClipbrdBtn.Visibility = Visibility.Collapsed;

            SetButtons(button);

            int ScrollerMsgBoxStackItemCount = 0;
            // Children are copied to an array before being moved because a UIElement can have only
            // one logical parent. They are removed from the caller's stack first, and that stack
            // is left empty.
            if (stack.Children != null && stack.Children.Count > 0)
            {
                ScrollerMsgBoxStackItemCount = stack.Children.Count;
                UIElement[] ScrollerMsgBoxStackXaml = new UIElement[ScrollerMsgBoxStackItemCount];
                stack.Children.CopyTo(ScrollerMsgBoxStackXaml, 0);
                stack.Children.Clear();
                foreach (UIElement uie in ScrollerMsgBoxStackXaml)
                {
                    ScrollerMsgBoxStack.Children.Add(uie);
                }

                // Title, size and bottom text are applied only when the stack has children. An
                // empty stack leaves the window with its XAML defaults.
                Title = title;
                this.Width = WindowWidth;
                this.Margin = new Thickness(5);
                Scroller.Height = MiddleScrollerHeight;
                if (BottomText == string.Empty) BottomTextTb.Visibility = System.Windows.Visibility.Collapsed;
                // The text is assigned even when empty; the box was already collapsed by the check
                // above.
                BottomTextTb.Text = BottomText;
                if (BottomTextBold) BottomTextTb.FontWeight = FontWeights.Bold;
            }
        }
        /// <summary>
        /// for simple headered columns of data, with centered (or right-justified) header covering left-justified columns
        /// below it.
        /// <para/> I opted not to use DataGrid to allow user copy/paste only.
        /// </summary>
        /// <param name="title"></param>
        /// <param name="headerstack"></param>
        /// <param name="datastack"></param>
        public ScrollerMsgBox(string title, StackPanel headerstack, StackPanel datastack, string text, int width, MessageBoxButton button)
        {
            InitializeComponent();

            ScrollerTopStack.Visibility = Visibility.Collapsed;
            ScrollerMsgBoxTb.Visibility = Visibility.Collapsed;
            ScrollerMsgBoxStack.Visibility = Visibility.Visible;
            BottomTextTb.Visibility = Visibility.Collapsed;
            // The copy button is offered only when the header holds nested column panels.
            if (headerstack != null && headerstack.Children.Count > 0 && headerstack.Children[0] is StackPanel) CopyToClipbrdBtn.Visibility = Visibility.Visible;
            else CopyToClipbrdBtn.Visibility = Visibility.Collapsed;
            _ClipbrdText = text; // entire data for CopytoClipbrdBtn
            Title = title;
            this.Margin = new Thickness(5);


            // Table height is 20 units per data row plus 70 for header and padding, e.g. 30 rows
            // give 30*20+70 = 670. The count is read before the rows are moved out of datastack,
            // so datastack must not be null here even though a later check tests it.
            double nextheight = datastack.Children.Count * 20;
            double columnheight = nextheight + 70;

            Scroller.Width = width;
            Scroller.Height = columnheight;
            ScrollerMsgBoxStack.Background = Brushes.White;
            SetButtons(button);

            int ScrollerMsgBoxStackItemCount = 0;
            if (datastack.Children != null && datastack.Children.Count > 0)
            {
                if (headerstack != null && headerstack.Children.Count > 0)
                {
                    // check one level deeper for multiple stack columns to display that match data columns
                    if (headerstack.Children[0] is StackPanel)
                    {
                        StackPanel sdeep = headerstack.Children[0] as StackPanel;
                        // The nested header panel is taken from headerstack before it is inserted,
                        // because it cannot have two parents. It goes to index 0 so it sits above
                        // the data rows.
                        headerstack.Children.Remove(sdeep);
                        ScrollerMsgBoxStack.Children.Insert(0, sdeep);
                    }
                    else ScrollerMsgBoxStack.Children.Insert(0, headerstack);
                }
                if (datastack != null && datastack.Children.Count > 0)
                {
                    ScrollerMsgBoxStackItemCount = datastack.Children.Count;
                    UIElement[] ScrollerMsgBoxStackUI = new UIElement[ScrollerMsgBoxStackItemCount];
                    datastack.Children.CopyTo(ScrollerMsgBoxStackUI, 0);
                    datastack.Children.Clear();
                    foreach (UIElement uie in ScrollerMsgBoxStackUI)
                    {
                        ScrollerMsgBoxStack.Children.Add(uie);
                    }
                }
            }
        }
        /// <summary>
        /// Changed Scroller.  Now it and the middle stack are equal sizes
        /// <para/> Stack height = 70 + table row height (20) * row count  - 
        /// <para/> Extra white table height in window appears as children increase in height
        /// <para/> on an 800x600 sceen, 45-50 rows looks the best.
        /// </summary>
        /// <param name="title"></param>
        /// <param name="headerstack"></param>
        /// <param name="datastack"></param>
        /// <param name="backgroundColor"></param>
        public ScrollerMsgBox(string title, StackPanel headerstack, StackPanel datastack, Brush backgroundColor, string text, int width, int height, MessageBoxButton button)
        {
            InitializeComponent();

            ScrollerTopStack.Visibility = Visibility.Collapsed;
            ScrollerMsgBoxTb.Visibility = Visibility.Collapsed;
            ScrollerMsgBoxStack.Visibility = Visibility.Visible;
            BottomTextTb.Visibility = Visibility.Collapsed;
            CopyToClipbrdBtn.Visibility = Visibility.Collapsed;
            this.BorderThickness = new Thickness(0);
            _ClipbrdText = text; // entire data for CopytoClipbrdBtn
            Title = title;
            this.Margin = new Thickness(5);


            // Same sizing rule as the plain table: 20 per row plus 70, so 10 rows give a Scroller
            // height of 270. The count must be taken before datastack is emptied below.
            double nextheight = datastack.Children.Count * 20;
            double columnheight = nextheight + 70;
            Scroller.Width = width;
            Scroller.Height = columnheight;
            this.Background = backgroundColor;
            ScrollerMsgBoxStack.Background = Brushes.Transparent;
            SetButtons(button);

            int ScrollerMsgBoxStackItemCount = 0;
            if (datastack.Children != null && datastack.Children.Count > 0)
            {
                if (headerstack != null && headerstack.Children.Count > 0)
                {
                    // check one level deeper for multiple stack columns to display that match data columns
                    if (headerstack.Children[0] is StackPanel)
                    {
                        StackPanel sdeep = headerstack.Children[0] as StackPanel;
                        headerstack.Children.Remove(sdeep);
                        ScrollerMsgBoxStack.Children.Insert(0, sdeep);
                    }
                    else ScrollerMsgBoxStack.Children.Insert(0, headerstack);
                }
                if (datastack != null && datastack.Children.Count > 0)
                {
                    ScrollerMsgBoxStackItemCount = datastack.Children.Count;
                    UIElement[] ScrollerMsgBoxStackUI = new UIElement[ScrollerMsgBoxStackItemCount];
                    datastack.Children.CopyTo(ScrollerMsgBoxStackUI, 0);
                    datastack.Children.Clear();
                    foreach (UIElement uie in ScrollerMsgBoxStackUI)
                    {
                        ScrollerMsgBoxStack.Children.Add(uie);
                    }
                }
            }
        }

        /// <summary>
        /// Displays any Stackpanel in a Scroller of the given width and height
        /// </summary>
        /// <param name="title"></param>
        /// <param name="contentstack"></param>
        /// <param name="text"></param>
        public ScrollerMsgBox(string title, StackPanel contentstack, string text, int width, int height, MessageBoxButton button)
        {
            InitializeComponent();
            ScrollerTopStack.Visibility = Visibility.Collapsed;
            ScrollerMsgBoxTb.Visibility = Visibility.Collapsed;
            ScrollerMsgBoxStack.Visibility = Visibility.Visible;
            BottomTextTb.Visibility = Visibility.Collapsed;
            CopyToClipbrdBtn.Visibility = Visibility.Collapsed;
            _ClipbrdText = text; // entire data for CopytoClipbrdBtn
            Title = title;
            this.Margin = new Thickness(5);


            Scroller.Width = width;
            Scroller.Height = height;
            ScrollerMsgBoxStack.Background = Brushes.White;
            SetButtons(button);

            int ScrollerMsgBoxStackItemCount = 0;
            // contentstack is dereferenced here before the null check on the next line, so a null
            // stack throws. Its children are moved out and it is left empty.
            if (contentstack.Children != null && contentstack.Children.Count > 0)
            {
                if (contentstack != null && contentstack.Children.Count > 0)
                {
                    ScrollerMsgBoxStackItemCount = contentstack.Children.Count;
                    UIElement[] ScrollerMsgBoxStackUI = new UIElement[ScrollerMsgBoxStackItemCount];
                    contentstack.Children.CopyTo(ScrollerMsgBoxStackUI, 0);
                    contentstack.Children.Clear();
                    foreach (UIElement uie in ScrollerMsgBoxStackUI)
                    {
                        ScrollerMsgBoxStack.Children.Add(uie);
                    }
                }
            }
        }

        /// <summary>
        /// Only the four MessageBoxButton values are handled. Any other value leaves the buttons as
        /// they are in the XAML, with all four visible.
        /// </summary>
        private void SetButtons(MessageBoxButton button)
        {
            switch (button)
            {
                case MessageBoxButton.OK:
                    OKBtn.Visibility = System.Windows.Visibility.Visible;
                    YesBtn.Visibility = System.Windows.Visibility.Collapsed;
                    NoBtn.Visibility = System.Windows.Visibility.Collapsed;
                    CancelBtn.Visibility = System.Windows.Visibility.Collapsed;
                    break;
                case MessageBoxButton.OKCancel:
                    OKBtn.Visibility = System.Windows.Visibility.Visible;
                    YesBtn.Visibility = System.Windows.Visibility.Collapsed;
                    NoBtn.Visibility = System.Windows.Visibility.Collapsed;
                    CancelBtn.Visibility = System.Windows.Visibility.Visible;
                    break;
                case MessageBoxButton.YesNo:
                    OKBtn.Visibility = System.Windows.Visibility.Collapsed;
                    YesBtn.Visibility = System.Windows.Visibility.Visible;
                    NoBtn.Visibility = System.Windows.Visibility.Visible;
                    CancelBtn.Visibility = System.Windows.Visibility.Collapsed;
                    break;
                case MessageBoxButton.YesNoCancel:
                    OKBtn.Visibility = System.Windows.Visibility.Collapsed;
                    YesBtn.Visibility = System.Windows.Visibility.Visible;
                    NoBtn.Visibility = System.Windows.Visibility.Visible;
                    CancelBtn.Visibility = System.Windows.Visibility.Visible;
                    break;
            }
        }

        private void YesBtn_Click(object sender, RoutedEventArgs e)
        {
            _MessageBoxResult = MessageBoxResult.Yes;
            Close();
        }

        private void NoBtn_Click(object sender, RoutedEventArgs e)
        {
            _MessageBoxResult = MessageBoxResult.No;
            Close();
        }

        private void OKBtn_Click(object sender, RoutedEventArgs e)
        {
            _MessageBoxResult = MessageBoxResult.OK;
            Close();
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            _MessageBoxResult = MessageBoxResult.Cancel;
            Close();
        }
        private void CopyToClipbrdBtn_Click(object sender, RoutedEventArgs e)
        {
            // Copies the text passed to the table or stack constructors. It is empty for the other
            // layouts.
            Clipboard.SetData(System.Windows.DataFormats.Text, _ClipbrdText);
        }

        /// <summary>
        /// Submit sets no result, so MessageBoxResult stays Cancel. Callers read the edited values
        /// from FieldDictionary instead.
        /// </summary>
        private void SubmitBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
