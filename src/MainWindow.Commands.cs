/*
 * Handles the main window's menu and button commands. These cover per-user permissions on
 * controls, launching helper executables from the binaries path, running updates, opening report
 * and management windows, centering the window, creating desktop shortcuts and ending the process.
 * ApplyPermissions reads the user's class and a permission record, then turns each permission
 * value into an enabled or dimmed control through SetButton. Every exit path here goes through
 * KillApp, which ends the process only when _CanClose or _KillSwitch is set, so several callers
 * set _CanClose just before calling it. Some handlers show a wait overlay and queue their loading
 * work on the dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Dynamic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using PurchaseManager.DataStructures;
using PurchaseManager.UI;
using PurchaseManager.UI.Forms;
using PurchaseManager.UI.Help;
using PurchaseManager.UI.Helpers;
using PurchaseManager.UI.Information;
using PurchaseManager.UI.Reports;
using PurchaseManager.Utilities;
using SQLTables;

namespace PurchaseManager
{
 //###################################################################################################################################
    public partial class MainWindow : Window
    { // MainWindow
        // Take action based on user's level of Permissions        
        private void ApplyPermissions(PlayDesignerUser userinformation)
        {
            // Permissions for Dev Tools
            List<string> AllowDevList = new List<string>() { "Developer2", "Developer.Asus", "Developer.PC" };

            // Dev tools open for any of three matches: the configured developer user, one fixed
            // hardware ID, or a name in AllowDevList. A user who matches none of them gets the
            // menu collapsed and the AX data button dimmed.
            if ((UserInformation.User_Name == PDU.Instance.DevUser || UserInformation.HardwareID == "6E3FEBF6CD9840FFBFF") || AllowDevList.Contains(UserInformation.User_Name))
            {
                ManagePlayDesignerMenu.Visibility = Visibility.Visible;
                // SetButton treats any value above zero as enabled, so 1 here enables the button
                // and 0 in the else branch dims it.
                SetButton(ManageAXDataBtn, 1);
            }
            else
            { // No Dev tools
                ManagePlayDesignerMenu.Visibility = Visibility.Collapsed;
                SetButton(ManageAXDataBtn, 0);
            }
            // Permissions for PlayView Report
            if (UserInformation.UserClass.ToUpper() != "QUAVIVAN")
            {
                // The class test uses ToUpper, so it ignores case; "rep" and "REP" behave the
                // same. The two user report commands appear only for the one privileged class.
                PDUsersReportCmd.Visibility = Visibility.Collapsed;
                PVUsersReportCmd.Visibility = Visibility.Collapsed;
            }
            else
            {
                PDUsersReportCmd.Visibility = Visibility.Visible;
                PVUsersReportCmd.Visibility = Visibility.Visible;
            }
            // Permissions for Application Functions
            if (UserInformation.UserClass.ToUpper() == "QUAVIVAN")
            {
                // Get Permissions
                UserPermissions = Utilities.GALMELIN_Quavivan.GetPlayDesignerPermissions(PDU.Instance.PermissionTableName, UserInformation.User_Name);
                // Set application global permissions
                if (PDU.Instance.User_Name == UserInformation.User_Name) PDU.Instance.Permissions = UserPermissions;
                // GetPlayDesignerPermissions can return null, so this loop waits and retries with
                // no upper limit. Nothing below runs until a record arrives, and the global PDU
                // copy is refreshed on each attempt.
                while (UserPermissions == null)
                {
                    // Each retry pauses with ThreadDelay first, so the permission source is not
                    // polled in a tight loop.
                    Utilities.Utilities.ThreadDelay();
                    UserPermissions = Utilities.GALMELIN_Quavivan.GetPlayDesignerPermissions(PDU.Instance.PermissionTableName, UserInformation.User_Name);
                    // The shared PDU.Instance.Permissions is only overwritten when the signed-in
                    // instance user is the same user whose permissions were fetched.
                    if (PDU.Instance.User_Name == UserInformation.User_Name) PDU.Instance.Permissions = UserPermissions;
                }
                // Define the buttons to manage permissions
                List<System.Windows.Controls.Button> Buttons = new List<System.Windows.Controls.Button>()
                    { OpenPurchaseManagerBtn, ManagePurchaseRequestsBtn, PlayDesignerPricingBtn, SpecLinksBtn, GenSpecsBtn,
                      SpecificationsBtn, ManageFreightQuoteDataBtn, ManageFreightQuoteDataMoundsBtn, FreightQuoteBtn,
                      ManageAssembliesBtn, ManageSubComponentsBtn, ManageQuoteItemsBtn,
                      ManagePartsBtn, NotificationsBtn, PartRequestBtn, PlayViewerBtn, ManagePVQuoteRequestsBtn, ManagePVUsersBtn,
                      ManageDistributorDataBtn, ManageLeadTimesBtn, DesignServicesBtn,
                      ManagePurchasingDashBtn, ManagePurchasingPartsBtn };
                // Define the permission for each button
                Dictionary<string, int> ButtonPermission = new Dictionary<string, int>()
                    { {"PartRequestBtn", UserPermissions.ManagePartsQuotes},
                      {"OpenPurchaseManagerBtn", UserPermissions.PurchaseManager},  {"ManagePurchaseRequestsBtn", UserPermissions.ManagePurchaseRequests},
                      {"PlayDesignerPricingBtn", UserPermissions.ManagePlayDesignerPricing}, {"SpecLinksBtn", UserPermissions.ManageSpecLinks},
                      {"GenSpecsBtn", UserPermissions.ManageGeneralSpecs},
                      {"SpecificationsBtn", UserPermissions.ManageSpecifications},
                      {"ManageFreightQuoteDataBtn", UserPermissions.ManageFreight}, {"ManageFreightQuoteDataMoundsBtn", UserPermissions.ManageFreight}, {"FreightQuoteBtn", UserPermissions.QuoteFreight},
                      {"ManageAssembliesBtn", UserPermissions.ManageSubAssemblies}, {"ManageSubComponentsBtn", UserPermissions.ManageSubComponents}, {"ManageQuoteItemsBtn", UserPermissions.ManageQuoteItems},
                      {"ManagePartsBtn", UserPermissions.ManagePurchaseParts}, {"PlayViewerBtn", UserPermissions.PlayViewer}, {"ManagePVQuoteRequestsBtn", UserPermissions.PlayViewerQuoteRequests},
                      {"ManagePVUsersBtn", UserPermissions.PlayViewerUsers}, {"ManageDistributorDataBtn", UserPermissions.ManageDistributorData}, {"ManageLeadTimesBtn", UserPermissions.LeadTimes},
                      {"NotificationsBtn",UserPermissions.EditTables}, {"DesignServicesBtn", UserPermissions.DesignServices}, {"ProcessPurchaseBtn", UserPermissions.ProcessPurchaseRequests},
                      {"ManagePurchasingDashBtn", UserPermissions.ManagePurchasing}, {"ManagePurchasingPartsBtn", UserPermissions.ManagePurchasing} };

                // Apply permissions SetButton(button, permission number) enabled buttons by setting Opacity = 1 and IsHitTest to true.
                foreach (System.Windows.Controls.Button button in Buttons)
                {
                    // Buttons are matched to the dictionary by their Name, so a renamed control or
                    // key leaves that button in whatever state it had. Dictionary keys with no
                    // button in the list are simply never read.
                    if (ButtonPermission.ContainsKey(button.Name)) SetButton(button, ButtonPermission[button.Name]);
                }
                // Special Buttons
                if (UserPermissions.DesignServices == 0) // True = all Design Services Disabled
                {
                    // When DesignServices is 0, the separate database button is removed and the
                    // main Design Services button is set to a width of 164.
                    DS_DBBtn.Visibility = Visibility.Collapsed;
                    DesignServicesBtn.Width = 164;
                }
                // Menu Items
                if (UserPermissions.ManagePlayDesignerVersionData > 0)
                {
                    // The version-data menu commands are enabled and dimmed by hand, using the
                    // same opacity and hit-test pair that SetButton uses for buttons.
                    PDVersionDataCommand.Opacity = 1;
                    PDVersionDataCommand.IsHitTestVisible = true;
                    PVVersionDataCommand.Opacity = 1;
                    PVVersionDataCommand.IsHitTestVisible = true;
                }
                else
                {
                    // An opacity of 0.3 with hit testing off makes the command look disabled and
                    // stops mouse clicks reaching it.
                    PDVersionDataCommand.Opacity = .3;
                    PDVersionDataCommand.IsHitTestVisible = false;
                    PVVersionDataCommand.Opacity = .3;
                    PVVersionDataCommand.IsHitTestVisible = false;
                }
                // ManagePlayDesignerUsers works like the other values: anything above zero enables
                // the users command.
                if (UserPermissions.ManagePlayDesignerUsers > 0)
                {
                    ManagePDUsersCommand.Opacity = 1;
                    ManagePDUsersCommand.IsHitTestVisible = true;
                }
                else
                {
                    ManagePDUsersCommand.Opacity = .3;
                    ManagePDUsersCommand.IsHitTestVisible = false;
                }
                // The Functions menu shows if either promo codes or quote reminders is allowed;
                // inside it, each of the two commands is shown or collapsed on its own.
                if (UserPermissions.ManagePromoCodes > 0 || UserPermissions.ManageQuoteReminders > 0)
                {
                    FunctionsMenu.Visibility = Visibility.Visible;
                    if (UserPermissions.ManagePromoCodes > 0) ManagePromoCodesCmd.Visibility = Visibility.Visible; else ManagePromoCodesCmd.Visibility = Visibility.Collapsed;
                    if (UserPermissions.ManageQuoteReminders > 0) QuoteRemindersCmd.Visibility = Visibility.Visible; else QuoteRemindersCmd.Visibility = Visibility.Collapsed;
                }
                else
                { // no permissions
                    // With neither permission, the whole menu is collapsed and the two inner
                    // commands keep their previous visibility.
                    FunctionsMenu.Visibility = Visibility.Collapsed;
                }
            }
        } // ApplyPermissions
        /// <summary>
        /// Reapplies permissions on demand using the current UserInformation. This lets the
        /// controls be refreshed after the permission record changes.
        /// </summary>
        private void ApplyPermissionsCommand_Click(object sender, RoutedEventArgs e)
        {
            ApplyPermissions(UserInformation);
        } // ApplyPermissionsCommand_Click
        //====================================================================================
        private void SetButton(Button btn, int Permission)
        { // SetButton
            // The permission value is an int, and only values above zero enable the button. A
            // value of 0 or any negative number dims it.
            if (Permission > 0)
            {
                // Opacity alone would only change the look; IsHitTestVisible is what decides
                // whether mouse clicks reach the button.
                btn.Opacity = 1;
                btn.IsHitTestVisible = true;
            }
            else
            {
                btn.Opacity = .3;
                btn.IsHitTestVisible = false;
            }
        } // SetButton
        /// <summary>
        /// The menu item's Tag holds an executable name that is added directly to BinariesPath.
        /// That path must therefore end with a separator: "C:\Bin\" plus "Tool.exe" gives
        /// "C:\Bin\Tool.exe".
        /// </summary>
        private void LaunchApplicationCmd_Click(object sender, RoutedEventArgs e)
        { // LaunchApplicationCmd_Click
            if (sender is MenuItem && (sender as MenuItem).Tag != null)
            {
                string File_Name = PDU.Instance.BinariesPath + (sender as MenuItem).Tag.ToString();
                // When the file is not there, the click does nothing at all and shows no message.
                if (System.IO.File.Exists(File_Name))
                {
                    Utilities.Utilities.Run(File_Name, false, false, "");
                }
            }
        } // LaunchApplicationCmd_Click
        /// <summary>
        /// Launches the composer from a fixed absolute path, and only if that file exists.
        /// </summary>
        private void LaunchPDFComposerCmd_Click(object sender, RoutedEventArgs e)
        {
            string File_Name = @"D:\Visual Studio 2022\Projects\Misc\MySourceCode\PDFComposer\PDFComposer.exe";
            if (System.IO.File.Exists(File_Name))
            {
                Utilities.Utilities.Run(File_Name, false, false, "");
            }
        }
        /// <summary>
        /// Only collapses menu items and never makes them visible, so each launcher keeps its
        /// existing visibility unless its executable is missing from BinariesPath.
        /// </summary>
        private void HideShowApplications()
        {
            string BinariesPath = PDU.Instance.BinariesPath;
            string File_Name = BinariesPath + "ComponentDataManager.exe";
            if (!System.IO.File.Exists(File_Name))
            {
                // The component data separator is collapsed together with its launcher, so no
                // separator is left standing alone in the menu.
                LaunchComponentDataManagerCmd.Visibility = Visibility.Collapsed;
                ComponentDataSep.Visibility = Visibility.Collapsed;
            }
            File_Name = BinariesPath + "QuavivanDesigner.exe";
            if (!System.IO.File.Exists(File_Name))
            {
                LaunchPlayDesignerCmd.Visibility = Visibility.Collapsed;
            }
            File_Name = BinariesPath + "LibraryManager.exe";
            if (!System.IO.File.Exists(File_Name))
            {
                LaunchLibraryManagerCmd.Visibility = Visibility.Collapsed;
            }
            File_Name = BinariesPath + "ColorDataTool.exe";
            if (!System.IO.File.Exists(File_Name))
            {
                LaunchColorDataToolCmd.Visibility = Visibility.Collapsed;
            }
            File_Name = BinariesPath + "XAMLModelViewer.exe";
            if (!System.IO.File.Exists(File_Name))
            {
                LaunchXAMLModelViewerCmd.Visibility = Visibility.Collapsed;
            }
            File_Name = @"D:\Visual Studio 2022\Projects\Misc\MySourceCode\PDFComposer\PDFComposer\bin\Debug\PDFComposer.exe";
            // The composer entry needs two things: the current user must be the developer user,
            // and the file must exist at this fixed path.
            if (UserInformation.User_Name != PDU.Instance.DevUser || !System.IO.File.Exists(File_Name))
            {
                LaunchPDFComposerCmd.Visibility = Visibility.Collapsed;
            }
            File_Name = BinariesPath + "ProcessCloser.exe";
            if (!System.IO.File.Exists(File_Name))
            {
                LaunchProcessCloserCmd.Visibility = Visibility.Collapsed;
            }
            File_Name = BinariesPath + "HardwareID.exe";
            if (!System.IO.File.Exists(File_Name))
            {
                LaunchHardwareIDCmd.Visibility = Visibility.Collapsed;
            }
            File_Name = BinariesPath + "Quavivan_TV_QS.exe";
            // This condition is reversed from the composer one. The entry is hidden for the
            // developer user, and for everyone when the executable is missing.
            if (UserInformation.User_Name == PDU.Instance.DevUser || !System.IO.File.Exists(File_Name))
            {
                LaunchTeamViewerCmd.Visibility = Visibility.Collapsed;
            }
        } // HideShowApplications()
        /// <summary>
        /// Opens the development log as a modal dialog that belongs to this window.
        /// </summary>
        private void DevelopmentCmd_Click(object sender, RoutedEventArgs e)
        {
            DevelopmentLog DevLogReport = new DevelopmentLog(this);
            DevLogReport.ShowDialog();
        } // DevelopmentCmd_Click
        private void GotoFolderCommand_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem)
            {
                // Opens the PurchaseManager folder under the local application data path, and only
                // when that folder exists.
                string Folder_Path = PDU.Instance.LocalApplicationDataPath + "\\PurchaseManager";
                if (System.IO.Directory.Exists(Folder_Path))
                {
                    Utilities.Utilities.Run(Folder_Path, false, false, "");
                }
            }
        }
        //####################################################################################
        //  AUTOUPDATE SECTION
        public void DownloadUpdate()
        {
            // Starts the forced updater with the -SILENT argument, then asks the app to close.
            // KillApp only exits when _CanClose or _KillSwitch is already set.
            Utilities.Utilities.Run(PDU.Instance.BinariesPath + "PDU\\PMForceUpdate.exe", false, false, "-SILENT");
            KillApp("Closed to run update");
        } // DownloadUpdate
        private void AutoUpdatePurchaseManagerWindow()
        { // AutoUpdatePurchaseManagerWindow
            try
            {
                // _UpdateWindowOpen stops a second update dialog from opening while one is already
                // showing.
                if (!_UpdateWindowOpen)
                {
                    _UpdateWindowOpen = true;
                    AutoUpdatePurchaseManager UpdateWindow = new AutoUpdatePurchaseManager(this, PMV.Application_Version);
                    // ShowDialog blocks here until the update window closes. The lines that follow
                    // therefore run only after the user is done with it.
                    UpdateWindow.ShowDialog();
                    _UpdateWindowOpen = false;
                    // _CanClose is set before KillApp so that the process really ends once the
                    // update has been started.
                    _CanClose = true;
                    KillApp("Update Initialized");
                } // if (!_UpdateWindowOpen)
            }
            catch (Exception e)
            {
                // Errors from creating or showing the update window are only written to the
                // console and are not passed on to the caller.
                Console.WriteLine(string.Format("AutoUpdatePurchaseManager Error:\n{0}", e.Message));
            }
        } // AutoUpdatePurchaseManagerWindow
        private void ManualUpdateBtn_Click(object sender, RoutedEventArgs e)
        {
            // Hands off to UpdatePurchaseManager; the update flow is the same as for any other
            // trigger.
            UpdatePurchaseManager();
        } // ManualUpdateBtn_Click
          //####################################################################################
        private void QuotesReportCommand_Click(object sender, RoutedEventArgs e)
        {
            // Opens the quotes report modally with the "PDQuotes" key and a true flag, as the
            // QuotesReportWindow constructor takes them.
            QuotesReportWindow QuotesReport = new QuotesReportWindow(this, "PDQuotes",true);
            QuotesReport.ShowDialog();
        } // QuotesReportCommand_Click 
        private void EmailComposerCommand_Click(object sender, RoutedEventArgs e)
        {
            // Only the configured developer user can open the email composer; for any other user
            // the click does nothing.
            if (UserInformation.User_Name == PDU.Instance.DevUser)
            {
                EmailComposer Toy = new EmailComposer(this);
                Toy.ShowDialog();
            }
        } // EmailComposerCommand_Click
        //=================================================================
        private void NotificationsBtn_Click(object sender, RoutedEventArgs e)
        {
            // Needs EditTables to be exactly 1. Other parts of the code enable on any value above
            // zero, so a value of 2 opens the window elsewhere but not here. Without it, the click
            // can produce a short debug beep.
            if (UserPermissions.EditTables == 1)
            {
                NotificationsWindow NW = new NotificationsWindow(this);
                NW.ShowDialog();
                // Notifications 
                bool result = Utilities.GALMELIN_Operations.UpdateNotificationSettings(PDU.Instance.NotificationsTable, NW, eNotif, UserInformation.User_Name);
                // If saving fails, the in-memory eNotif stays as it was and the failure is only
                // written to the console.
                if (!result) Console.WriteLine("Error updating Notification Settings");
                else
                {
                    // After a successful save, eNotif is rebuilt from the window's values so that
                    // it matches what was just stored.
                    eNotif = new NotificationSettings
                    {
                        DEVName = NW.DEVName,
                        DEVEmail = NW.DEVEmail,
                        DEV_Notification = NW.DEV_Notification,
                        DRName = NW.DRName,
                        DREmail = NW.DREmail,
                        DR_Notification = NW.DR_Notification,
                        OP1Name = NW.OP1Name,
                        OP1Email = NW.OP1Email,
                        OP2Name = NW.OP2Name,
                        OP2Email = NW.OP2Email,
                        OP3Name = NW.OP3Name,
                        OP3Email = NW.OP3Email,
                        OP_Notification = NW.OP_Notification,
                        ENG1Name = NW.ENG1Name,
                        ENG1Email = NW.ENG1Email,
                        ENG2Name = NW.ENG2Name,
                        ENG2Email = NW.ENG2Email,
                        ENG_Notification = NW.ENG_Notification,
                        OFName = NW.OFName,
                        OFEmail = NW.OFEmail,
                        OF_Notification = NW.OF_Notification,
                        PNGName = NW.PNGName,
                        PNGEmail = NW.PNGEmail,
                        PNG_Notification = NW.PNG_Notification,
                        ACTName = NW.ACTName,
                        ACTEmail = NW.ACTEmail,
                        ACT_Notification = NW.ACT_Notification,
                        SHP1Name = NW.SHP1Name,
                        SHP1Email = NW.SHP1Email,
                        SHP2Name = NW.SHP2Name,
                        SHP2Email = NW.SHP2Email,
                        SHP_Notification = NW.SHP_Notification,
                        FRName = NW.FRName,
                        FREmail = NW.FREmail,
                        FR_Notification = NW.FR_Notification
                    };      // eNotification                
                }
            }
            else if (PDU.Instance.DebugBeep) Console.Beep(400, 39);
        } // NotificationsBtn_Click
        private void QuoteRemindersCmd_Click(object sender, RoutedEventArgs e)
        {
            ManageQuoteReminders MQR = new ManageQuoteReminders(this);
            // Opened without blocking, so this window and the promo codes window can be used at
            // the same time.
            MQR.Show(); // Use Show so it can be open simutaneously with the promo codess window
        }
        private void ManagePromoCodesCmd_Click(object sender, RoutedEventArgs e)
        {
            // The wait overlay is shown before the slow work is queued on the dispatcher.
            this.WaitBorder.Visibility = Visibility.Visible;
            Thread.Sleep(15);
            // The delegate is queued at ContextIdle priority. Higher-priority work, such as
            // drawing the overlay that was just made visible, runs before the data load starts.
            this.Dispatcher.Invoke(new Action(() => { // Must use Invoke to porvide to the UI thread
                // Loads the data with the flags true, false, true before the promo codes window is
                // built from it.
                GetData(true, false, true);
                ManagePromoCodes2 MPC = new ManagePromoCodes2(this);
                // The overlay is hidden after loading and before the window is shown, so it does
                // not stay over the main window.
                this.WaitBorder.Visibility = Visibility.Collapsed;
                MPC.Show();
            }), System.Windows.Threading.DispatcherPriority.ContextIdle);
        } // ManagePromoCodes_Click
        //======================================================================
        private void SetPermissionsTo_Click(object sender, RoutedEventArgs e)
        {
            // The menu item's Tag chooses the target role and is compared in upper case. A missing
            // Tag, or a value other than DEV or REP, does nothing.
            if (sender is MenuItem mnu && mnu.Tag != null)
            {
                mnu = sender as MenuItem;
                string Function = mnu.Tag.ToString();
                switch (Function.ToUpper())
                {
                    // Before anything changes, the user must confirm, because a full application
                    // restart is needed.
                    case "DEV": // From Dev to Rep
                        string message = string.Format("Changing permissions requires a total application restart. Continue?");
                        MessageBoxResult result = System.Windows.MessageBox.Show(message, "Set Dev Permissions", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (result == MessageBoxResult.Yes)
                        {
                            // UserInfo is taken from the current UserInformation. Its fields are
                            // set below and then written to the user record.
                            PlayDesignerUserExt UserInfo = UserInformation;
                            // Class "Quavivan" keeps the permission-table path in ApplyPermissions
                            // while the type is "Rep". TrueUserType keeps "Developer" so the real
                            // role is still recorded.
                            UserInfo.UserClass = "Quavivan";
                            UserInfo.UserType = "Rep"; // Testing as a Rep
                            UserInfo.TrueUserType = "Developer"; // Who I really am
                            UserInfo.UserFeatures = "Dev";
                            UserInfo.UserLibrary = "Local"; // Use Local Library only
                            // The changed user record is written to the "PlayDesignerUsers" table.
                            // It is written before the process ends, so the next start reads the
                            // new role.
                            GALMELIN_Quavivan.UpdatePlayDesignerUserEntry(UserInfo, "PlayDesignerUsers");
                            Utilities.Speech.Say("Record Updated.", 2);
                            // _CanClose is set before KillApp. Without it, KillApp would return
                            // and the app would keep running with the old permissions.
                            _CanClose = true;
                            KillApp("Changed Permissions");
                        }
                        break;
                    // Same confirmation and restart steps as the DEV case, but every role field is
                    // set to Rep.
                    case "REP":
                        message = string.Format("Changing permissions requires a total application restart. Continue?");
                        result = System.Windows.MessageBox.Show(message, "Set Rep Permissions", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (result == MessageBoxResult.Yes)
                        {
                            PlayDesignerUserExt UserInfo = UserInformation;
                            // Class "Rep" is not "QUAVIVAN", so after the restart ApplyPermissions
                            // skips the permission-table block for this user.
                            UserInfo.UserClass = "Rep";
                            UserInfo.UserType = "Rep"; // Testing as a Rep
                            UserInfo.TrueUserType = "Rep";
                            UserInfo.UserFeatures = "Rep";
                            UserInfo.UserLibrary = "Local"; // Use Local Library only
                            // As in the DEV case, the record is saved, a spoken confirmation
                            // plays, and then the app closes so the change takes effect on the
                            // next start.
                            GALMELIN_Quavivan.UpdatePlayDesignerUserEntry(UserInfo, "PlayDesignerUsers");
                            Utilities.Speech.Say("Record Updated.", 2);
                            _CanClose = true;
                            KillApp("Changed Permissions");
                        }
                        break;
                }
            }
        }
        //===================================================
        // Screen Management
        public void CenterWindow()
        {
            // Picks a monitor from the current Left position. A Left of 1920 or less counts as the
            // left screen, and anything larger counts as the right.
            if (Left <= 1920) CenterWindowOnLeftScreen();
            else CenterWindowOnRightScreen();
        }
        public void CenterWindowOnLeftScreen()
        {
            // Get the screen width and height
            double screenWidth = SystemParameters.PrimaryScreenWidth;
            // Both values come from the primary screen, so the window is centered on that screen's
            // size whichever monitor it is on.
            double screenHeight = SystemParameters.PrimaryScreenHeight;

            // Calculate the DPI scaling factor
            double dpiScalingFactor = 1.0;

            // Calculate the scaled window width and height
            double scaledWidth = this.Width * dpiScalingFactor;
            // The scaling factor is fixed at 1.0, so the scaled size is the same as Width and
            // Height.
            double scaledHeight = this.Height * dpiScalingFactor;

            // Calculate the center position of the window
            Left = screenWidth / 2 - scaledWidth / 2;
            // For a 1920 by 1080 screen and a 1200 by 800 window: Left = 960 - 600 = 360 and Top =
            // 540 - 400 = 140.
            Top = screenHeight / 2 - scaledHeight / 2;
            // UpdateLayout applies the new position at once instead of waiting for the next layout
            // pass.
            this.UpdateLayout();
        } // CenterWindowOnLeftScreen
        public void CenterWindowOnRightScreen() // Horiz only, vertical same as Left Window. use this for Quavivan PlayDesigner posting
        {
            double screenWidth = SystemParameters.PrimaryScreenWidth;
            double screenHeight = SystemParameters.PrimaryScreenHeight;

            double scaledWidth = this.Width;
            double scaledHeight = this.Height;
            // Does nothing unless Full_Screen_Width is more than 1920, which means there is room
            // to the right of the primary screen.
            if (Full_Screen_Width > 1920)
            {
                // With a 1920-wide primary screen and an 800-wide window: Left = 2880 - 400 =
                // 2480, which centers the window at x = 2880 on the second screen. Top is worked
                // out as in the left-screen version.
                Left = (screenWidth * 1.5) - scaledWidth / 2;  // 1.5 is the division between the 2 monitors first screenWidth + half so left of col 2
                Top = screenHeight / 2 - scaledHeight / 2;
                this.UpdateLayout();
            }
        }
        private void CenterButton_Click(object sender, RoutedEventArgs e)
        {
            // Always centers on the primary screen, whatever the current position is.
            CenterWindowOnLeftScreen();
        } // CenterButton_Click
        private void CenterRightButton_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing when Full_Screen_Width is not larger than 1920.
            CenterWindowOnRightScreen();
        } // CenterButton_Click
        //==================================================================================
        // standard window event triggers
        //==================================================================================
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Lets the user drag the window from any area that passes this mouse-down event up to
            // the window, but only with the left button pressed.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        } // Window_MouseDown
        private void Window_StateChanged(object sender, EventArgs e)
        {
        } // Window_StateChanged
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        } // Window_SizeChanged
        private void ExitCommand_Click(object sender, RoutedEventArgs e)
        { // ClosePurchaseManagerWindow
            // Goes through KillApp, so the exit only happens if _CanClose or _KillSwitch has
            // already been set.
            KillApp("Exit Command");
        } // ClosePurchaseManagerWindow            
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        } // Window_Closing
        private void Window_Closed(object sender, EventArgs e)
        { // Window_Closed works from X button
            // Runs when the window closes, including through the title bar X. It ends the process
            // under the same flag rule as the other exit paths.
            KillApp("Window Closed normally");
        }
        public void KillApp(string message)
        {
            // If neither flag is set, KillApp logs nothing and returns, and the process keeps
            // running.
            if (_CanClose || _KillSwitch)
            {
                Console.WriteLine(message);
                // The current process is ended directly. The message is written to the console
                // first so that it is not lost.
                Process.GetCurrentProcess().Kill();
                GC.Collect();
                Application.Current.Shutdown();
            } // if (_CanClose)
        } // KillApp
        //==================================================================================
        private void ForceUpdateCmd_Click(object sender, RoutedEventArgs e)
        { // ForceUpdateCmd_Click LAUNCH PMForceUpdate.exe
            // Asks for confirmation first. Choosing No leaves the application untouched.
            MessageBoxResult result = System.Windows.MessageBox.Show(string.Format("Close PurchaseManager and Force Update?"), "Force Update", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                string FileName = PDU.Instance.BinariesPath + "PDU\\PMForceUpdate.exe";
                if (File.Exists(FileName))
                {
                    // Runs the updater with the -SILENT argument, then calls KillApp. The app only
                    // closes if one of the close flags is set.
                    Utilities.Utilities.Run(FileName, false, false, "-SILENT");
                    KillApp("Closed to run PDForceUpdate");
                }
                else 
                { 
                   // If the updater file is missing, the user sees an error and the application
                   // stays open.
                   System.Windows.MessageBox.Show("PurchaseManager Update Software not found. Please contact Quavivan IT for assistance.", "Update Software Error", MessageBoxButton.OK, MessageBoxImage.Error); 
                }
            }
        } // ForceUpdateCmd_Click
        //==================================================================================
        // Quavivan Extra functions and apps
        private void TeamViewerCmd_Click(object sender, RoutedEventArgs e)
        {
            // Starts this executable from the binaries path only if it exists; otherwise the click
            // does nothing.
            string FileName = PDU.Instance.BinariesPath + "Quavivan_TV_QS.exe";
            if (File.Exists(FileName)) Utilities.Utilities.Run(FileName, false, false, "");
        } // TeamViewerCmd_Click
        //==================================================================================
        // Documentation
        private void DocumentationCmd_Click(object sender, RoutedEventArgs e)
        {

        } // DocumentationCmd_Click
          //=============================================
        private void ProposalLookupWindowCommand_Click(object sender, RoutedEventArgs e)
        { // ProposalLookupWindowCommand_Click
            // Only the configured developer user can open the proposal lookup window.
            if (UserInformation.User_Name == PDU.Instance.DevUser)
            {
                ProposalLookupWindow Toy = new ProposalLookupWindow(this);
                Toy.ShowDialog();
            }
        } // ProposalLookupWindowCommand_Click
        private void ProposalLogCommand_Click(object sender, RoutedEventArgs e)
        {
            if (UserInformation.User_Name == PDU.Instance.DevUser)
            {
                // The log viewer is given an empty string and is only opened for the developer
                // user.
                ProposalsLogViewer PLV = new ProposalsLogViewer("");
                PLV.ShowDialog();
            }
        }
        private void QuoteNotesCmd_Click(object sender, RoutedEventArgs e)
        {
            // Open to the developer user and to any name in DesignMgrs. The window is not modal,
            // so the main window stays usable.
            if (UserInformation.User_Name == PDU.Instance.DevUser || DesignMgrs.Contains(UserInformation.User_Name))
            {
                ManageQuoteNotes QuoteNotesWindow = new ManageQuoteNotes(this);
                QuoteNotesWindow.Show();
            }
        } // QuoteNotesCmd_Click
        // This Icon cread code is a terrible hack the IDE would not update until after the next build
        private void CreateIcon_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem)
            {
                MenuItem MenuIconItem = sender as MenuItem;
                // The switch matches the menu item's Header text exactly. Any change to a header's
                // wording in the markup means that item no longer creates a shortcut.
                string FileCreation = MenuIconItem.Header.ToString();
                switch (FileCreation)
                {
                    case "Create PlayDesigner Desktop Icon":
                        string desktopDirectoryPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + "\\";
                        // Remove previous versions
                        string ApplicationsFile = desktopDirectoryPath + "PlayDesigner.lnk"; // Quavivan Applications Shortcut
                        // Any existing shortcut is deleted first, because CreatePDShortcut skips
                        // creation and beeps if the file is still there.
                        if (System.IO.File.Exists(ApplicationsFile)) System.IO.File.Delete(ApplicationsFile);
                        // Define parameters for PlayDesigner
                        CreatePDShortcut();
                        break;
                    case "Create Purchase Manager Desktop Icon":
                        desktopDirectoryPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + "\\";
                        // Remove previous versions
                        ApplicationsFile = desktopDirectoryPath + "Purchase Manager.lnk"; // Quavivan Applications Shortcut
                        string ApplicationsFile2 = desktopDirectoryPath + "PurchaseManager.lnk"; // Quavivan Applications Shortcut
                        // Both the spaced and unspaced shortcut names are removed, so only one
                        // shortcut is left after the new one is created.
                        if (System.IO.File.Exists(ApplicationsFile)) System.IO.File.Delete(ApplicationsFile);
                        if (System.IO.File.Exists(ApplicationsFile2)) System.IO.File.Delete(ApplicationsFile2);
                        CreatePMShortcut();
                        break;
                    case "Create Design Services Desktop Icon":
                        desktopDirectoryPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + "\\";
                        // Remove previous versions
                        ApplicationsFile = desktopDirectoryPath + "Design Services.lnk"; // Quavivan Applications Shortcut
                        // Removes the old Design Services shortcut; CreateDSShortcut then creates
                        // a new one that points to this application with an argument.
                        if (System.IO.File.Exists(ApplicationsFile)) System.IO.File.Delete(ApplicationsFile);
                        CreateDSShortcut();
                        break;
                    case "Create Kerkythea Desktop Icon":
                        desktopDirectoryPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + "\\";
                        // Remove previous versions
                        ApplicationsFile = desktopDirectoryPath + "Kerkythea.lnk"; // Quavivan Applications Shortcut
                        // Deletes the old shortcut so that CreateKTShortcut is not stopped by its
                        // own check that the file exists.
                        if (System.IO.File.Exists(ApplicationsFile)) System.IO.File.Delete(ApplicationsFile);
                        CreateKTShortcut();
                        break;
                }    
            }
        } // CreateIcon_Click
        public static void CreateIcon(string Description, string ShortcutPath, string TargetPath, string IconPath, string WorkingDirectory, string Arguments)
        {
            // A shortcut needs both a target and a description; without either one, the method
            // logs the reason and returns without creating anything.
            if (string.IsNullOrEmpty(TargetPath) || string.IsNullOrEmpty(Description))
            {
                Console.WriteLine("Target path or description is empty. Shortcut creation aborted.");
                return;
            }
            // Creates the Windows Script Host shell through COM, using its class ID. That shell
            // object builds and saves the .lnk file.
            IWshRuntimeLibrary.WshShell shell = (IWshRuntimeLibrary.WshShell)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8")));
            IWshRuntimeLibrary.IWshShortcut shortcut = (IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(ShortcutPath);
            shortcut.TargetPath = TargetPath;
            shortcut.Description = Description;
            string iconFile = string.Empty;
            // Check if the icon path is provided and valid
            if (!string.IsNullOrEmpty(IconPath) && (IconPath.ToUpper().EndsWith(".ICO") || IconPath.ToUpper().EndsWith(".EXE")))
            {
                shortcut.IconLocation = IconPath;
            }
            // Fallback to a default icon if necessary
            else if (!string.IsNullOrEmpty(IconPath) && System.IO.File.Exists(IconPath))
            {
                shortcut.IconLocation = IconPath; // Use executable for default icon
            }
            // Handle shortcut creation
            if (!string.IsNullOrEmpty(Arguments))
            {
                shortcut.Arguments = Arguments;
            }
            if (!string.IsNullOrEmpty(WorkingDirectory))
            {
                shortcut.WorkingDirectory = WorkingDirectory;
            }
            // Save writes the .lnk file to ShortcutPath; until then, the shortcut exists only in
            // memory.
            shortcut.Save();
            Console.WriteLine("Shortcut created successfully.");
        } // CreateIcon
        private static Icon ExtractIcon(string filePath, int size)
        { // doesn't work
            // Asks for the first icon, index 0, in the file. A zero handle means no icon was
            // found.
            IntPtr hIcon = NativeMethods.ExtractIcon(IntPtr.Zero, filePath, 0);
            if (hIcon != IntPtr.Zero)
            {
                Icon icon = System.Drawing.Icon.FromHandle(hIcon);
                // Returns a new Icon built from the extracted one at the requested square size.
                return new Icon(icon, size, size);
            }
            // Throws when no icon handle was returned, so callers have to handle the exception.
            throw new Exception("Failed to extract icon from file.");
        } // ExtractIcon
        private void CreatePDShortcut()
        {
            string desktopDirectoryPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + "\\";
            string ShortcutName = desktopDirectoryPath + "PlayDesigner.lnk";
            string LocalApplicationsDirectory = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\";
            string TargetPath = PDU.Instance.BinariesPath + "QuavivanDesigner.exe";
            string WorkingDirectory = string.Empty;
            string Arguments = string.Empty;
            // The target executable also serves as the icon source, so the shortcut shows the
            // program's own icon.
            string IconPath = TargetPath;
            // Creates the shortcut only when it does not exist yet. If one is already there, it
            // beeps instead of overwriting it.
            if (!File.Exists(ShortcutName))
            {
                CreateIcon("PlayDesigner", ShortcutName, TargetPath, IconPath, WorkingDirectory, Arguments);
            }
            else Console.Beep();
        } // CreatePDShortcut()
        private void CreatePMShortcut()
        {
            string desktopDirectoryPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + "\\";
            string ShortcutName = desktopDirectoryPath + "Purchase Manager.lnk";
            string LocalApplicationsDirectory = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\";
            // The target is PurchaseManager.exe in the binaries path, with no arguments, so the
            // shortcut starts the application normally.
            string TargetPath = PDU.Instance.BinariesPath + "PurchaseManager.exe";
            string WorkingDirectory = string.Empty;
            string Arguments = string.Empty;
            string IconPath = TargetPath; 
            if (!File.Exists(ShortcutName))
            {
                CreateIcon("Purchase Manager", ShortcutName, TargetPath, IconPath, WorkingDirectory, Arguments);
            }
            else Console.Beep();
        } // CreatePMShortcut()
        private void CreateDSShortcut()
        {
            string desktopDirectoryPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + "\\";
            string ShortcutName = desktopDirectoryPath + "Design Services.lnk";
            string LocalApplicationsDirectory = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\";
            // Points to the same PurchaseManager.exe as the main shortcut. What makes it different
            // is the argument on the next line.
            string TargetPath = PDU.Instance.BinariesPath + "PurchaseManager.exe";
            string WorkingDirectory = string.Empty;
            // This argument token is passed to the application at startup each time it is opened
            // from this shortcut.
            string Arguments = "**[PROPOSAL_REQUEST]";
            string IconPath = TargetPath;
            if (!File.Exists(ShortcutName))
            {
                CreateIcon("Design Services", ShortcutName, TargetPath, IconPath, WorkingDirectory, Arguments);
            }
            else Console.Beep();
        } // CreateDSShortcut()
        private void CreateKTShortcut()
        {
            string desktopDirectoryPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + "\\";
            string ShortcutName = desktopDirectoryPath + "Kerkythea.lnk";
            string LocalApplicationsDirectory = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\";
            // Targets an executable in the binaries path, and uses that same file as the icon.
            string TargetPath = PDU.Instance.BinariesPath + "Kerkythea.exe";
            string WorkingDirectory = string.Empty;
            string Arguments = string.Empty;
            string IconPath = TargetPath;
            // Skips creation and beeps when the shortcut file is already on the desktop.
            if (!File.Exists(ShortcutName))
            {
                CreateIcon("Kerkythea", ShortcutName, TargetPath, IconPath, WorkingDirectory, Arguments);
            }
            else Console.Beep();
        } // CreateKTShortcut()
        private void FreestandingPointsReport_Click(object sender, RoutedEventArgs e)
        {
            // Follows the same pattern as the promo codes handler: show the overlay, then queue
            // the work at ContextIdle so the overlay is drawn before loading starts.
            this.WaitBorder.Visibility = Visibility.Visible;
            Thread.Sleep(15);
            this.Dispatcher.Invoke(new Action(() => { // Must use Invoke to porvide to the UI thread
                // Loads the data with the flags false, true, true before the freestanding points
                // list is built.
                GetData(false, true, true);
                PointsReports.FreestandingList(this, false, false);
                // Hides the overlay after the report call returns. It stays visible for as long as
                // the report takes.
                this.WaitBorder.Visibility = Visibility.Collapsed;
            }), System.Windows.Threading.DispatcherPriority.ContextIdle);
        }
        private void SwingsPointsReport_Click(object sender, RoutedEventArgs e)
        {
            this.WaitBorder.Visibility = Visibility.Visible;
            Thread.Sleep(15);
            this.Dispatcher.Invoke(new Action(() => { // Must use Invoke to porvide to the UI thread
                // Uses the same flags as the freestanding report, then builds the swings list
                // instead.
                GetData(false, true, true);
                PointsReports.SwingsList(this, false, false);
                this.WaitBorder.Visibility = Visibility.Collapsed;
            }), System.Windows.Threading.DispatcherPriority.ContextIdle);
        } // SwingsPointsReport_Click
    } // MainWindow
} // PurchaseManager
