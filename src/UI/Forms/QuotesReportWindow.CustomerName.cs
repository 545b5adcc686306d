/*
 * Declares two text fields on the report window for a customer's first and last name, both
 * starting as empty strings.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Security.Cryptography;
using System.Windows.Markup;
using System.Printing;
using Microsoft.Win32;

using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using System.Windows.Forms;

using PurchaseManager.DataStructures;
using MySql.Data;
using MySql.Data.MySqlClient;
using System.Drawing.Printing;
using Renci.SshNet;

using Path = System.IO.Path;
using ListView = System.Windows.Controls.ListView;
using System.Linq.Expressions;
using MailKit;


namespace PurchaseManager.UI.Forms
{
    /// <summary>
    /// Interaction logic for QuotesReportWindow.xaml
    /// </summary>
    public partial class QuotesReportWindow : Window
    {
        /// <summary>
        /// Being static, one value is shared by every instance of this window, so a name set
        /// through one window is seen by all others.
        /// </summary>
        static string _CustomerFirstname = string.Empty;
        /// <summary>
        /// Starts as an empty string rather than null, so it can be read before any assignment.
        /// </summary>
        static string _CustomerLastname = string.Empty;
       

    }
}
