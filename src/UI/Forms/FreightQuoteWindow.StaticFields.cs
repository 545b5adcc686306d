/*
 * Holds two static string fields shared by every FreightQuoteWindow in the process: a
 * dot-qualified table name and an account number that starts empty; neither is readonly, so either
 * can be reassigned.
 */
using System;
using MySqlX.XDevAPI;
using System.Windows;
using System.Windows.Controls;
using System.Net.Security;
using System.IO;
using System.Net;
using PurchaseManager.DataStructures;
using MySqlX.XDevAPI.Relational;
using PurchaseManager.UI.Forms;
using MySqlX.XDevAPI.CRUD;
using System.Windows.Markup;
using System.Windows.Controls.Primitives;
using static System.Windows.Forms.VisualStyles.VisualStyleElement.TrackBar;
using static System.Windows.Forms.VisualStyles.VisualStyleElement;
using static System.Net.Mime.MediaTypeNames;
using System.CodeDom.Compiler;
using PurchaseManager.Controls;
using System.Runtime.CompilerServices;
using PdfSharp;
using static System.Net.WebRequestMethods;
using File = System.IO.File;





namespace PurchaseManager.UI.Forms
{
    public partial class FreightQuoteWindow : System.Windows.Window
    {


        /// <summary>
        /// Static and not readonly, so reassigning it changes the value for all windows at once.
        /// </summary>
        private static string _NotificationsTable = "Notification.Settings";
        /// <summary>
        /// Starts as String.Empty rather than null.
        /// </summary>
        private static string _RepAccountNum = String.Empty;

    }
}
