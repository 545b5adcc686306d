/*
 * Handlers for the main window's tool menu commands. The site furnishings points report runs on
 * the UI thread behind a wait overlay. The toolbox opens only for one user name, the feedback
 * program is started only if its executable exists, and the hardware acceleration switch asks for
 * confirmation before it flips the flag and saves the configuration.
 */
using PurchaseManager.DataStructures;
using PurchaseManager.UI.Reports;
using PurchaseManager.Utilities;
using System;
using System.Net.Mail;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using MySql.Data.MySqlClient;
using Renci.SshNet.Common;
using MimeKit;
using MailKit.Net.Smtp;
using System.Windows.Threading;
using System.IO;
using Action = System.Action;
using Microsoft.Win32;
using MenuItem = System.Windows.Controls.MenuItem;
using PurchaseManager.UI.Tools;

namespace PurchaseManager
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        private void SiteFurnishingsPointsReport_Click(object sender, RoutedEventArgs e)
        {
            WaitBorder.Visibility = Visibility.Visible;
            // The overlay is made visible before the report work starts.
            Thread.Sleep(15);

            // On the UI thread, Invoke at ContextIdle queues the work below Render priority, so
            // the overlay can be drawn before the blocking report work runs.
            Dispatcher.Invoke(() =>
            {
                GetData(false, true, true);
                PointsReports.SiteFurnishingsList(this, false, false);
                WaitBorder.Visibility = Visibility.Hidden;

            }, DispatcherPriority.ContextIdle);

        }

        private void ToolboxCommand_Click(object sender, RoutedEventArgs e)
        {
            // The toolbox opens only when the current user name equals DevUser; for any other user
            // the click does nothing.
            if (UserInformation.User_Name == PDU.Instance.DevUser)
            {
                var toolbox = new Toolbox(this);
                toolbox.Show();
            }
        }

        private void BugReportCommand_Click(object sender, RoutedEventArgs e)
        {
            {
                // The path is built by plain concatenation, so BinariesPath must already end with
                // a directory separator.
                string bugReportPath = PDU.Instance.BinariesPath + "PCFeedback.exe";

                if (File.Exists(bugReportPath))
                    Utilities.Utilities.Run(bugReportPath, false, false, "Quavivan_Operations");
                else
                    System.Windows.MessageBox.Show("Cannot find the [User Feedback / Report Bug] application in your PlayDesigner folder. Please contact the Quavivan Software Development Department to resolve this issue.");
            }
        }

        private void ToggleHWCommand_Click(object sender, RoutedEventArgs e)
        {
            // The prompt quotes the header as it is before the toggle, so it names the action
            // about to happen.
            string prompt = $"Are you sure you want to {ToggleHWCommand.Header.ToString()}?";
            var result = System.Windows.MessageBox.Show(prompt, ToggleHWCommand.Header.ToString(), MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (result == MessageBoxResult.Yes)
            { 
                HWAcceleration = !HWAcceleration;

                // The header always names the next action: after acceleration is turned on, it
                // reads "Disable Hardware Acceleration".
                if (HWAcceleration)
                {
                    ToggleHWCommand.Header = "Disable Hardware Acceleration";
                }
                else
                {
                    ToggleHWCommand.Header = "Enable Hardware Acceleration";
                }
                // The setting is saved only after a Yes answer; a No leaves the flag and the
                // header unchanged.
                SavePMConfig();
            }
        }
    }
}
