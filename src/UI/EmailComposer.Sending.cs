using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace PurchaseManager.UI
{
    public partial class EmailComposer : Window
    {
        /// <summary>
        /// Sends what the window shows: the recipient rows, subject, body and attachments, through
        /// the SMTP server of the notification settings. The sender is the one the e-mail data
        /// names, else the SMTP account. TLS is read from the TLS button's label, which starts from NS.TLS.
        /// </summary>
        private void Send()
        {
            EmailData data = new EmailData()
            {
                ToList = GetRecipients(ToNameVertStack),
                CCList = GetRecipients(CCNameVertStack),
                BCCList = GetRecipients(BCCNameVertStack),
                Subject = SubjectTb.Text,
                Message = MessageTb.Text,
                Server = _MainWindow.NS.ServerHostName,
                Port = _MainWindow.NS.ServerPort,
                Username = _MainWindow.NS.SMTPUsername,
                Password = _MainWindow.NS.SMTPPassword,
                TLS = UseTLSBtn.Content.ToString() == "TLS On"
            };

            if (_EmailData != null && _EmailData.FromList.Count > 0)
                data.FromList = _EmailData.FromList;
            else
                data.FromList = new List<(string, string)>() { ("Quavivan Systems", _MainWindow.NS.SMTPUsername) };

            string result = MailKitFunctions.MailKitSendEmail(data, _AttachedFilesDictionary.Values);

            if (result == string.Empty)
            {
                if (closeAfterSend)
                    Close();
            }
            else
            {
                MessageBox.Show($"The email could not be sent.\n{result}", "Email Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Reads the name and address of each recipient row that AddRecipient made.
        /// </summary>
        private List<(string Name, string Email)> GetRecipients(StackPanel nameStack)
        {
            List<(string Name, string Email)> recipients = new List<(string Name, string Email)>();

            foreach (StackPanel sp in nameStack.Children)
            {
                recipients.Add(((sp.Children[0] as TextBox).Text, (sp.Children[1] as TextBox).Text));
            }

            return recipients;
        }

        private void SendBtn_Click(object sender, RoutedEventArgs e)
        {
            Send();
        }
    }
}
