/*
 * Shows a dialog with a title and message and records which button closed it. Either constructor
 * can turn it into a single-OK dialog by relabelling the cancel button and hiding Yes and No. The
 * first constructor also sets a width and hides the remember-answer checkbox; the second shows
 * that checkbox on request. Each click handler stores Result and the checkbox state before
 * closing, so callers read both properties after the window closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace PurchaseManager.UI.Helpers {
    /// <summary>
    /// Interaction logic for MessageWindow.xaml
    /// </summary>
    public partial class MessageWindow : Window {
        public MessageWindow(string title, string message, int width, bool okButton) {
            InitializeComponent();
            Title = title;
            tbMessage.Text = message;
            Width = width;
            if (okButton) {
                btnCancel.Content = "OK";
                // Hidden keeps the buttons' layout space, unlike Collapsed.
                btnNo.Visibility = Visibility.Hidden;
                btnYes.Visibility = Visibility.Hidden;
            }
            cbRememberAnswer.Visibility = Visibility.Hidden;
        }

        public MessageWindow(string title, string message, bool okButton, bool rememberAnswerVisible) {
            InitializeComponent();
            Title = title;
            tbMessage.Text = message;
            if (okButton) {
                btnCancel.Content = "OK";
                btnNo.Visibility = Visibility.Hidden;
                btnYes.Visibility = Visibility.Hidden;
            }
            if (rememberAnswerVisible)
                cbRememberAnswer.Visibility = Visibility.Visible;
            else
                cbRememberAnswer.Visibility = Visibility.Hidden;
        }

        public enum MessageWindowResult {
            True, False, Cancel
        }

        /// <summary>
        /// Starts as Cancel, so closing the window without pressing a button also reports Cancel.
        /// </summary>
        MessageWindowResult _result = MessageWindowResult.Cancel;
        bool _rememberAnswer = false;
        public MessageWindowResult Result {
            get { return _result; }
            set { _result = value; }
        }
        public bool RememberAnswer {
            get { return _rememberAnswer; }
            set { _rememberAnswer = value; }
        }

        private void btnYes_Click(object sender, RoutedEventArgs e) {
            Result = MessageWindowResult.True;
            // IsChecked is a nullable bool; Convert.ToBoolean turns null into false.
            _rememberAnswer = Convert.ToBoolean(cbRememberAnswer.IsChecked);
            Close();
        }

        private void btnNo_Click(object sender, RoutedEventArgs e) {
            Result = MessageWindowResult.False;
            _rememberAnswer = Convert.ToBoolean(cbRememberAnswer.IsChecked);
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e) {
            // In OK-only mode the OK button runs this handler, so OK reports Cancel.
            Result = MessageWindowResult.Cancel;
            _rememberAnswer = Convert.ToBoolean(cbRememberAnswer.IsChecked);
            Close();
        }
    }
}
