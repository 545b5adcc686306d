/*
 * Holds one recipient as a name and an email address, both starting as empty strings.
 */
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Windows.Controls.Primitives;
using Renci.SshNet;
namespace PurchaseManager.DataStructures
{
    //A set of recipients and policies for where to send cancellation requests
    public class RecipientType
    {
        private string _Name = string.Empty;
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        /// <summary>
        /// Free text: nothing here checks the format, and an empty value is kept as is.
        /// </summary>
        private string _Email = string.Empty;
        public string Email
        {
            get { return _Email; }
            set { _Email = value; }
        }
    }
}
