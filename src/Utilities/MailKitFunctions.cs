using MailKit.Net.Smtp;
using MailKit.Security;
using MimeKit;
using PurchaseManager.DataStructures;
using System;
using System.Collections.Generic;

namespace PurchaseManager.Utilities
{
    public class MailKitFunctions
    {
        /// <summary>
        /// Builds the message from the e-mail data: sender, To, CC and BCC as (Name, Email)
        /// pairs, the subject, the body as plain text and the attachments from their bytes.
        /// Entries without an address are left out.
        /// </summary>
        public static MimeMessage CreateMimeMessage(EmailData data, IEnumerable<AttachmentData> attachments)
        {
            MimeMessage message = new MimeMessage();

            foreach ((string Name, string Email) from in data.FromList)
            {
                if (from.Email != string.Empty)
                    message.From.Add(new MailboxAddress(from.Name, from.Email));
            }

            foreach ((string Name, string Email) to in data.ToList)
            {
                if (to.Email != string.Empty)
                    message.To.Add(new MailboxAddress(to.Name, to.Email));
            }

            foreach ((string Name, string Email) cc in data.CCList)
            {
                if (cc.Email != string.Empty)
                    message.Cc.Add(new MailboxAddress(cc.Name, cc.Email));
            }

            foreach ((string Name, string Email) bcc in data.BCCList)
            {
                if (bcc.Email != string.Empty)
                    message.Bcc.Add(new MailboxAddress(bcc.Name, bcc.Email));
            }

            message.Subject = data.Subject;

            BodyBuilder body = new BodyBuilder()
            {
                TextBody = data.Message
            };

            if (attachments != null)
            {
                foreach (AttachmentData att in attachments)
                {
                    body.Attachments.Add(att.Filename, att.ByteArray);
                }
            }

            message.Body = body.ToMessageBody();

            return message;
        }

        /// <summary>
        /// Sends the message through the SMTP server named in the data (STARTTLS when TLS is on),
        /// signing in with its user name and password. Returns an empty string on success, or the
        /// error text.
        /// </summary>
        public static string MailKitSendEmail(EmailData data, IEnumerable<AttachmentData> attachments = null)
        {
            try
            {
                MimeMessage message = CreateMimeMessage(data, attachments);

                using (SmtpClient client = new SmtpClient())
                {
                    client.Connect(data.Server, data.Port, data.TLS ? SecureSocketOptions.StartTls : SecureSocketOptions.None);

                    if (data.Username != string.Empty)
                        client.Authenticate(data.Username, data.Password);

                    client.Send(message);
                    client.Disconnect(true);
                }

                return string.Empty;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
    }
}
