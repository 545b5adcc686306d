/*
 * Declares a SendEncryptedEmail type nested in SecureEmail; its parameterless SendEmail method has
 * an empty body and returns without doing anything.
 */
using MailKit.Security;
using MailKit.Net.Smtp;
using MimeKit;
using Renci.SshNet;

namespace PurchaseManager.Utilities
{
    class SecureEmail
    {
        public class SendEncryptedEmail
        {
            public void SendEmail()
            {
            }
        }
    }
}
