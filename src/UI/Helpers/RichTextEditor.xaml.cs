using System;
using System.Windows;
using System.Windows.Controls;

namespace PurchaseManager.UI.Helpers
{
    /// <summary>
    /// A rich text box with a formatting bar. Its text is read from RichTextControl. As an
    /// announcement editor it also asks for a title and a date, read from AnnouncementHeader and
    /// AnnouncementDate. Done closes the window that holds the editor.
    /// </summary>
    public partial class RichTextEditor : UserControl
    {
        /// <summary>
        /// The title typed for the announcement.
        /// </summary>
        public string AnnouncementHeader
        {
            get { return HeaderTb.Text; }
            set { HeaderTb.Text = value; }
        }

        /// <summary>
        /// The announcement's date, today's date unless changed.
        /// </summary>
        public string AnnouncementDate
        {
            get { return DateTb.Text; }
            set { DateTb.Text = value; }
        }

        /// <summary>
        /// announcement shows the title and date boxes.
        /// </summary>
        public RichTextEditor(bool announcement)
        {
            InitializeComponent();

            AnnouncementStack.Visibility = announcement ? Visibility.Visible : Visibility.Collapsed;
            DateTb.Text = DateTime.Now.ToShortDateString();
        }

        private void DoneBtn_Click(object sender, RoutedEventArgs e)
        {
            Window host = Window.GetWindow(this);
            if (host != null) host.Close();
        }
    }
}
