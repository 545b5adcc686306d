/*
 * Handles the main window's menu. Each button or command checks the signed-in user's levels in
 * UserPermissions or fields of UserInformation, then opens the matching tool window, usually as a
 * modal dialog. Most launches follow one sequence: show the WaitBorder overlay, pause briefly,
 * build the window inside Dispatcher.Invoke at ContextIdle priority so the overlay is processed
 * for display before the slower work, hide the overlay, then call ShowDialog, which blocks until
 * the tool closes. Some launches call GetData first, and a few check internet availability around
 * that load. MainMenuButton_Click routes many buttons by Name through one switch, while other
 * buttons have their own handlers, and the user-administration commands re-apply the current
 * user's permissions after their dialog closes.
 */
using Newtonsoft.Json;
using PurchaseManager.DataStructures;
using PurchaseManager.UI;
using PurchaseManager.UI.Forms;
using PurchaseManager.UI.Information;
using PurchaseManager.Utilities;
using SQLTables;
using StringHelper;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.InteropServices.ComTypes;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using IO = System.IO;
using PM = PurchaseManager;
using PurchaseManager.UI.Reports;

namespace PurchaseManager
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Shows the FileVersion resource of the file the executing assembly was loaded from, not
        /// the assembly version attribute, in an information box.
        /// </summary>
        private void VersionInfoCmd_Click(object sender, RoutedEventArgs e)
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            FileVersionInfo FVI = FileVersionInfo.GetVersionInfo(assembly.Location);
            string Version = FVI.FileVersion;

            MessageBox.Show(string.Format("Quavivan Operations\nVersion {0}\nStatus: Beta", Version), "Program Information", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Opens the purchase manager only when all three conditions hold: connectivity is
        /// available, PurchaseManagerOpen is false, and the user's PurchaseManager level is above
        /// zero. If any of them fails, the click does nothing and shows no message.
        /// </summary>
        private void OpenPurchaseManagerBtn_Click(object sender, RoutedEventArgs e)
        {
            if (Utilities.Utilities.IsInternetAvailable && !PurchaseManagerOpen && UserPermissions.PurchaseManager > 0)
            {
                // The overlay is made visible before the queued work, so a busy indicator covers
                // the window while data loads and the tool window is built.
                WaitBorder.Visibility = Visibility.Visible;

                Thread.Sleep(15);
                // Invoking from the UI thread at ContextIdle priority lets the dispatcher first
                // process queued work of higher priority, such as layout and rendering of the
                // overlay just made visible. The call still returns only after the lambda has
                // finished.
                Dispatcher.Invoke(new Action(() =>
                {
                    // Data is loaded before the flag is set and before the window is constructed,
                    // so the window is built from freshly loaded data.
                    GetData(false, true, true);

                    // The flag is set before the connectivity recheck, so it becomes true even
                    // when no window opens. While it is true, the guard at the top of this handler
                    // makes later clicks do nothing.
                    PurchaseManagerOpen = true;

                    // Connectivity is checked again after the data load. If it dropped, the
                    // overlay is hidden and no window opens.
                    if (Utilities.Utilities.IsInternetAvailable)
                    {
                        PurchaseManagerWindow PurchaseManagerWindow = new PurchaseManagerWindow(this, null, true, null);
                        // The overlay is hidden before ShowDialog because ShowDialog blocks until
                        // the purchase manager closes. Hiding it afterwards would leave the
                        // overlay on screen for the whole session.
                        WaitBorder.Visibility = Visibility.Collapsed;
                        PurchaseManagerWindow.ShowDialog();
                    }
                    else WaitBorder.Visibility = Visibility.Collapsed;
                }), DispatcherPriority.ContextIdle, null);
            }
        }

        /// <summary>
        /// Opens ManagePurchaseRequests with the mode string "Manage". ProcessPurchaseBtn_Click
        /// opens the same form class with "Process", so the mode string and the permission checked
        /// are the only differences between the two entries.
        /// </summary>
        private void ManagePurchaseRequestsBtn_Click(object sender, RoutedEventArgs e)
        {
            if (UserPermissions.ManagePurchaseRequests > 0)
            {
                WaitBorder.Visibility = Visibility.Visible;

                Thread.Sleep(15);
                Dispatcher.Invoke(new Action(() =>
                {
                    UI.Forms.ManagePurchaseRequests ManagePurchaseRequests = new UI.Forms.ManagePurchaseRequests(this, "Manage");
                    WaitBorder.Visibility = Visibility.Collapsed;
                    ManagePurchaseRequests.ShowDialog();
                }), DispatcherPriority.ContextIdle, null);
            }

        }

        /// <summary>
        /// Shows a button's Tag text as the menu description while the pointer is over it. Senders
        /// that are not buttons, and buttons without a Tag, leave the text that was already there.
        /// </summary>
        private void MenuItem_MouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is Button)
            {
                Button context = sender as Button;
                if(context.Tag != null) MenuItemDescriptionTb.Text = context.Tag.ToString();
            }
        }
        /// <summary>
        /// Clearing on leave keeps one button's description from lingering after the pointer moves
        /// off it.
        /// </summary>
        private void MenuItem_MouseLeave(object sender, MouseEventArgs e)
        {
            MenuItemDescriptionTb.Text = string.Empty;
        }

        private void MinimizeButton_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// This entry is gated by ProcessPurchaseRequests, a separate permission from
        /// ManagePurchaseRequests, so a user may reach one mode of the form and not the other.
        /// </summary>
        private void ProcessPurchaseBtn_Click(object sender, RoutedEventArgs e)
        {
            if (UserPermissions.ProcessPurchaseRequests > 0)
            {
                WaitBorder.Visibility = Visibility.Visible;

                Thread.Sleep(15);
                Dispatcher.Invoke(new Action(() =>
                {
                    UI.Forms.ManagePurchaseRequests PurchasingWindow = new UI.Forms.ManagePurchaseRequests(this, "Process");
                    WaitBorder.Visibility = Visibility.Collapsed;
                    PurchasingWindow.ShowDialog();
                }), DispatcherPriority.ContextIdle, null);
            }
        }


        /// <summary>
        /// None of the three app-control launchers (PD, PV, PM) checks a permission here; any user
        /// who can click the button opens the window.
        /// </summary>
        private void CheckPDVersionDataBtn_Click(object sender, RoutedEventArgs e)
        {
            WaitBorder.Visibility = Visibility.Visible;

            Thread.Sleep(15);
            Dispatcher.Invoke(new Action(() =>
            {
                UI.AppControl.PDAppControlWindow PDAppControlWindow = new UI.AppControl.PDAppControlWindow(this);
                WaitBorder.Visibility = Visibility.Collapsed;
                PDAppControlWindow.ShowDialog();
            }), DispatcherPriority.ContextIdle, null);
        }

        /// <summary>
        /// Same launch sequence as CheckPDVersionDataBtn_Click, for the PV app-control window.
        /// </summary>
        private void CheckPVVersionDataBtn_Click(object sender, RoutedEventArgs e)
        {
            WaitBorder.Visibility = Visibility.Visible;

            Thread.Sleep(15);
            Dispatcher.Invoke(new Action(() =>
            {

                UI.AppControl.PVAppControlWindow PVAppControlWindow = new UI.AppControl.PVAppControlWindow(this);
                WaitBorder.Visibility = Visibility.Collapsed;
                PVAppControlWindow.ShowDialog();
            }), DispatcherPriority.ContextIdle, null);
        }

        /// <summary>
        /// Same launch sequence as CheckPDVersionDataBtn_Click, for the PM app-control window.
        /// </summary>
        private void CheckPMVersionDataBtn_Click(object sender, RoutedEventArgs e)
        {
            WaitBorder.Visibility = Visibility.Visible;

            Thread.Sleep(15);
            Dispatcher.Invoke(new Action(() =>
            {

                UI.AppControl.PMAppControlWindow PMAppControlWindow = new UI.AppControl.PMAppControlWindow(this);
                WaitBorder.Visibility = Visibility.Collapsed;
                PMAppControlWindow.ShowDialog();
            }), DispatcherPriority.ContextIdle, null);
        }

        /// <summary>
        /// Shared click handler that dispatches on the sender's Name. Each case label must equal
        /// the Name of a button wired to this handler. A name that matches no case falls to default
        /// and does nothing, as does any sender that is not a Button.
        /// </summary>
        private void MainMenuButton_Click(object sender, RoutedEventArgs e)
        {
            if(sender is Button)
            {
                Button btn = (Button)sender;

                switch (btn.Name.ToString())
                {
                    // No permission check: any user who reaches this button opens ManageBOMs.
                    case "ViewAXBOMDataBtn":

                        WaitBorder.Visibility = Visibility.Visible;

                        Thread.Sleep(15);
                        Dispatcher.Invoke(new Action(() =>
                        {
                            UI.Forms.ManageBOMs ManageBOMWindow = new UI.Forms.ManageBOMs(this);
                            WaitBorder.Visibility = Visibility.Collapsed;
                            ManageBOMWindow.ShowDialog();
                        }), DispatcherPriority.ContextIdle, null);
                        break;
                    case "PlayDesignerPricingBtn":

                        if (UserPermissions.ManagePlayDesignerPricing > 0)
                        {
                            WaitBorder.Visibility = Visibility.Visible;

                            Thread.Sleep(15);
                            Dispatcher.Invoke(new Action(() =>
                            {
                                UI.Forms.ManagePDPricing ManagePDPricingWindow = new UI.Forms.ManagePDPricing(this);
                                WaitBorder.Visibility = Visibility.Collapsed;
                                ManagePDPricingWindow.ShowDialog();

                            }), DispatcherPriority.ContextIdle, null);
                        }

                        break;
                    case "SpecLinksBtn":

                        if (UserPermissions.ManageSpecLinks > 0)
                        {
                            WaitBorder.Visibility = Visibility.Visible;

                            Thread.Sleep(15);
                            Dispatcher.Invoke(new Action(() =>
                            {
                                UI.Forms.ManageSpecLinksWindow ManageSpecLinksWindow = new UI.Forms.ManageSpecLinksWindow(this);
                                WaitBorder.Visibility = Visibility.Collapsed;
                                ManageSpecLinksWindow.ShowDialog();

                            }), DispatcherPriority.ContextIdle, null);
                        }

                        break;
                    case "GenSpecsBtn":

                        // Passes either for the account named by PDU.Instance.DevUser or for a
                        // ManageGeneralSpecs level above zero, so that account needs no permission
                        // entry.
                        if (UserInformation.User_Name == PDU.Instance.DevUser || UserPermissions.ManageGeneralSpecs > 0)
                        {
                            WaitBorder.Visibility = Visibility.Visible;

                            Thread.Sleep(15);
                            Dispatcher.Invoke(new Action(() =>
                            {
                                UI.Forms.ManageGenSpecsWindow ManageSpecLinksWindow = new UI.Forms.ManageGenSpecsWindow(this);
                                WaitBorder.Visibility = Visibility.Collapsed;
                                ManageSpecLinksWindow.ShowDialog();

                            }), DispatcherPriority.ContextIdle, null);
                        }

                        break;
                    case "SpecificationsBtn":

                        break;
                    case "ManageAssembliesBtn":

                        // Each gated case below follows the same rule: a level of zero or less
                        // skips the whole block, so the click shows no overlay and no message.
                        if (UserPermissions.ManageSubAssemblies > 0)
                        {
                            WaitBorder.Visibility = Visibility.Visible;

                            Thread.Sleep(15);
                            Dispatcher.Invoke(new Action(() =>
                            {
                                UI.Forms.ManageSubAssembliesWindow SubAssemblyWindow = new UI.Forms.ManageSubAssembliesWindow(this);
                                WaitBorder.Visibility = Visibility.Collapsed;
                                SubAssemblyWindow.ShowDialog();
                            }), DispatcherPriority.ContextIdle, null);
                        }

                        break;
                    case "ManageSubComponentsBtn":

                        if (UserPermissions.ManageSubComponents > 0)
                        {
                            WaitBorder.Visibility = Visibility.Visible;

                            Thread.Sleep(15);
                            Dispatcher.Invoke(new Action(() =>
                            {
                                UI.Forms.ManageSubComponents ManageSubComponentsWindow = new UI.Forms.ManageSubComponents(this);
                                WaitBorder.Visibility = Visibility.Collapsed;
                                ManageSubComponentsWindow.ShowDialog();
                            }), DispatcherPriority.ContextIdle, null);
                        }

                        break;
                    case "ManageQuoteItemsBtn":

                        if(UserPermissions.ManageQuoteItems > 0)
                        {
                            WaitBorder.Visibility = Visibility.Visible;

                            Thread.Sleep(15);
                            Dispatcher.Invoke(new Action(() =>
                            {
                                UI.Forms.ManageQuoteItems ManageQuoteItemsWindow = new UI.Forms.ManageQuoteItems(this);
                                WaitBorder.Visibility = Visibility.Collapsed;
                                ManageQuoteItemsWindow.ShowDialog();
                            }), DispatcherPriority.ContextIdle, null);
                        }

                        break;
                    case "ManagePartsBtn":


                        if(UserPermissions.ManagePurchaseParts > 0)
                        {
                            WaitBorder.Visibility = Visibility.Visible;

                            Thread.Sleep(15);
                            Dispatcher.Invoke(new Action(() =>
                            {
                                // Only level 1 shows the initiate-purchase-request button. Any
                                // other positive level, for example 2, opens the same window
                                // without it.
                                bool InitiatePurchaseRequestBtn = false;
                                if(UserPermissions.ManagePurchaseParts == 1)
                                    InitiatePurchaseRequestBtn = true;

                                UI.Forms.ManageParts ManagePartsWindow = new UI.Forms.ManageParts(this, InitiatePurchaseRequestBtn, true);
                                WaitBorder.Visibility = Visibility.Collapsed;
                                ManagePartsWindow.ShowDialog();
                            }), DispatcherPriority.ContextIdle, null);
                        }

                        break;
                    case "PartRequestBtn":

                        // No permission check: any user can open the parts quote request form.
                        WaitBorder.Visibility = Visibility.Visible;

                        Thread.Sleep(15);
                        Dispatcher.Invoke(new Action(() =>
                        {
                            UI.Forms.PartsQuoteRequest PartsQuoteRequest = new UI.Forms.PartsQuoteRequest(this);
                            WaitBorder.Visibility = Visibility.Collapsed;
                            PartsQuoteRequest.ShowDialog();
                        }), DispatcherPriority.ContextIdle, null);

                        break;
                    case "ManageDistributorDataBtn":

                        if(UserPermissions.ManageDistributorData > 0)
                        {
                            WaitBorder.Visibility = Visibility.Visible;

                            Thread.Sleep(15);
                            Dispatcher.Invoke(new Action(() =>
                            {
                                UI.Forms.ManageDistributorData ManageDistributorDataWindow = new UI.Forms.ManageDistributorData(this);
                                WaitBorder.Visibility = Visibility.Collapsed;
                                ManageDistributorDataWindow.ShowDialog();
                            }), DispatcherPriority.ContextIdle, null);
                        }


                        break;
                    case "ManageAXDataBtn":

                        // Gated by the general EditTables level rather than by a permission of its
                        // own.
                        if(UserPermissions.EditTables > 0)
                        {
                            WaitBorder.Visibility = Visibility.Visible;

                            Thread.Sleep(15);
                            Dispatcher.Invoke(new Action(() =>
                            {
                                UI.Forms.ManageAXDataWindow ManageAXDataWindow = new UI.Forms.ManageAXDataWindow(this);
                                WaitBorder.Visibility = Visibility.Collapsed;
                                ManageAXDataWindow.ShowDialog();
                            }), DispatcherPriority.ContextIdle, null);
                        }

                        break;
                    case "PlayViewerBtn":

                        // The order inside the lambda matters: the permission kill runs first,
                        // then the connectivity check, then the data load, and the viewer is built
                        // only after all of them.
                        if (UserPermissions.PlayViewer > 0)
                        {
                            WaitBorder.Visibility = Visibility.Visible;

                            Thread.Sleep(15);
                            Dispatcher.Invoke(new Action(() =>
                            {
                                // A non-Quavivan user without PM rights ends the application here,
                                // before any viewer is built.
                                if (UserInformation.PM == "0" && UserInformation.UserClass != "Quavivan")
                                {
                                    // _KillSwitch is set before KillApp is called, so the flag
                                    // already reads true while KillApp runs.
                                    _KillSwitch = true;
                                    KillApp("Permission Issue - Main Window Hard Kill");
                                }

                                // The data is loaded and the viewer opened only when connectivity
                                // is available; otherwise the overlay is just hidden.
                                if (Utilities.Utilities.IsInternetAvailable)
                                {
                                    GetData(true, false, true);

                                    // This PurchaseManagerWindow is constructed but never shown
                                    // here. It is handed to PlayViewer as its second argument,
                                    // with false as its third argument where the purchase-manager
                                    // launch passes true.
                                    PurchaseManagerWindow PurchaseManagerWindow = new PurchaseManagerWindow(this, null, false, null);

                                    PlayViewer PlayViewer = new PlayViewer(this, PurchaseManagerWindow, "", "", new DesignTabInformation(), true);
                                    WaitBorder.Visibility = Visibility.Collapsed;
                                    PlayViewer.ShowDialog();
                                }
                                else WaitBorder.Visibility = Visibility.Collapsed;
                            }), DispatcherPriority.ContextIdle, null);
                        }


                        break;
                    case "DesignServicesBtn":

                        if (UserPermissions.DesignServices > 0)
                        {
                            WaitBorder.Visibility = Visibility.Visible;

                            Thread.Sleep(15);
                            Dispatcher.Invoke(new Action(() =>
                            {
                                // GetData runs before the form is built, inside the idle-priority
                                // call, so the overlay stays up during the load.
                                GetData(true, false, false);

                                DesignServicesForm2 designServicesWindow = new DesignServicesForm2(this, null, string.Empty, new List<FileInfo>(), false);
                                WaitBorder.Visibility = Visibility.Collapsed;
                                // Quavivan users get a modeless window, so control returns at
                                // once. Everyone else gets a modal one, and the code below runs
                                // only after they close it.
                                if (UserInformation.UserClass != "Quavivan")
                                    designServicesWindow.ShowDialog();
                                else
                                    designServicesWindow.Show();

                                // The PM check runs after the form has been used. A non-Quavivan
                                // user with PM "0" can complete the design-services form, and the
                                // application closes when it is dismissed.
                                if (UserInformation.UserClass != "Quavivan")
                                {
                                    if (UserInformation.PM == "0")
                                    {
                                        _KillSwitch = true;
                                        KillApp("No PM Permission");
                                    }
                                }

                            }), DispatcherPriority.ContextIdle, null);
                        }

                        break;
                    case "DS_DBBtn":

                        if (UserPermissions.DesignServices > 0)
                        {
                            WaitBorder.Visibility = Visibility.Visible;

                            Thread.Sleep(15);
                            Dispatcher.Invoke(new Action(() =>
                            {
                                GetData(true, false, false);
                                // The dashboard reports its result through its own state. OpenPR
                                // and SelectedProposal are read only after ShowDialog returns.
                                ProposalsDashboard pd = new ProposalsDashboard(this, "Proposals", true, false);
                                WaitBorder.Visibility = Visibility.Collapsed;
                                pd.ShowDialog();

                                if (pd.OpenPR)
                                {
                                    DesignServicesData opr = pd.SelectedProposal;
                                    // Graphics is cleared on the selected proposal object before
                                    // that object populates the new form.
                                    opr.Graphics = false;
                                    string TabToOpen = string.Empty;
                                    // Maps the proposal's DesignService text to a tab name; for
                                    // example, "Audit/Re-Lock" opens the "AuditRelock" tab. Any
                                    // other text leaves TabToOpen empty, the same value the plain
                                    // design-services launch passes.
                                    switch(opr.DesignService)
                                    {
                                        case "Proposal Request":
                                            TabToOpen = "Proposal";
                                            break;
                                        case "Graphics Request":
                                            TabToOpen = "Graphics";
                                            break;
                                        case "Audit/Re-Lock":
                                            TabToOpen = "AuditRelock";
                                            break;
                                        default:
                                            break;
                                    }

                                    DesignServicesForm2 DSWindow_PR = new DesignServicesForm2(this, null, TabToOpen, new List<FileInfo>(), false);

                                    // LoadingPR is true only while PopulateDesignServicesData runs
                                    // and is reset before the window is shown.
                                    DSWindow_PR.LoadingPR = true;
                                    DSWindow_PR.PopulateDesignServicesData(opr, false);
                                    DSWindow_PR.LoadingPR = false;

                                    // Same split as the plain design-services launch: modeless for
                                    // Quavivan users, modal for everyone else.
                                    if(UserInformation.UserClass != "Quavivan")
                                        DSWindow_PR.ShowDialog();
                                    else
                                        DSWindow_PR.Show();
                                }

                            }), DispatcherPriority.ContextIdle, null);
                        }

                        break;
                    case "ManageLeadTimesBtn":

                        if(UserPermissions.LeadTimes > 0)
                        {
                            WaitBorder.Visibility = Visibility.Visible;

                            Thread.Sleep(15);
                            Dispatcher.Invoke(new Action(() =>
                            {
                                UI.Forms.LeadTimesWindow ManageLeadTimesWindow = new UI.Forms.LeadTimesWindow(this, true);
                                WaitBorder.Visibility = Visibility.Collapsed;
                                ManageLeadTimesWindow.ShowDialog();
                            }), DispatcherPriority.ContextIdle, null);
                        }

                        break;
                    case "ManagePVQuoteRequestsBtn":


                        if (UserPermissions.PlayViewerQuoteRequests > 0)
                        {
                            WaitBorder.Visibility = Visibility.Visible;

                            Thread.Sleep(15);
                            Dispatcher.Invoke(new Action(() =>
                            {
                                UI.Forms.PVQuoteRequestsWindow PVQRMW = new UI.Forms.PVQuoteRequestsWindow(this);
                                WaitBorder.Visibility = Visibility.Collapsed;
                                PVQRMW.ShowDialog();
                            }), DispatcherPriority.ContextIdle, null);
                         }

                        break;
                    case "ManageFreightQuoteDataBtn":

                        // Both freight calculators, the standard one and the mounds one, are gated
                        // by the same ManageFreight level.
                        if(UserPermissions.ManageFreight > 0)
                        {
                            WaitBorder.Visibility = Visibility.Visible;

                            Thread.Sleep(15);
                            Dispatcher.Invoke(new Action(() =>
                            {
                                UI.Forms.FreightCalculator ManageFreightQuoteDataWindow = new UI.Forms.FreightCalculator(this);
                                WaitBorder.Visibility = Visibility.Collapsed;
                                ManageFreightQuoteDataWindow.ShowDialog();
                            }), DispatcherPriority.ContextIdle, null);
                        }

                        break;
                    case "ManageFreightQuoteDataMoundsBtn":

                        if (UserPermissions.ManageFreight > 0)
                        {
                            WaitBorder.Visibility = Visibility.Visible;

                            Thread.Sleep(15);
                            Dispatcher.Invoke(new Action(() =>
                            {
                                UI.Forms.FreightCalculatorMounds ManageFreightQuoteDataMoundsWindow = new UI.Forms.FreightCalculatorMounds(this);
                                WaitBorder.Visibility = Visibility.Collapsed;
                                ManageFreightQuoteDataMoundsWindow.ShowDialog();
                            }), DispatcherPriority.ContextIdle, null);
                        }

                        break;
                    case "FreightQuoteBtn":

                        // Quoting freight uses QuoteFreight, a separate level from ManageFreight,
                        // and is the only freight entry that loads data before opening.
                        if(UserPermissions.QuoteFreight > 0)
                        {
                            WaitBorder.Visibility = Visibility.Visible;

                            Thread.Sleep(15);
                            Dispatcher.Invoke(new Action(() =>
                            {
                                GetData(true, false, true);

                                UI.Forms.FreightQuoteWindow FreightQuoteWindow = new UI.Forms.FreightQuoteWindow(this);
                                WaitBorder.Visibility = Visibility.Collapsed;
                                FreightQuoteWindow.ShowDialog();
                            }), DispatcherPriority.ContextIdle, null);
                        }


                        break;
                    case "ManagePVUsersBtn":

                        if(UserPermissions.PlayViewerUsers > 0)
                        {
                            WaitBorder.Visibility = Visibility.Visible;

                            Thread.Sleep(15);
                            Dispatcher.Invoke(new Action(() =>
                            {
                                UI.Forms.PVUsersWindow PVUW = new UI.Forms.PVUsersWindow(this);
                                WaitBorder.Visibility = Visibility.Collapsed;
                                PVUW.ShowDialog();
                            }), DispatcherPriority.ContextIdle, null);
                        }

                        break;
                    case "ManagePurchasingPartsBtn":

                        if(UserPermissions.ManagePurchasing > 0)
                        {
                            WaitBorder.Visibility = Visibility.Visible;

                            Thread.Sleep(15);
                            Dispatcher.Invoke(new Action(() =>
                            {
                                bool InitiatePurchaseRequestBtn = false;
                                // Traced cases: ManagePurchasing 1 gives true. ManagePurchasing 2
                                // with ManagePurchaseParts 1 gives true. ManagePurchasing 2 with
                                // ManagePurchaseParts 2 gives false. ManagePurchasing 3 gives
                                // false whatever the parts level is.
                                if(UserPermissions.ManagePurchasing == 1 || (UserPermissions.ManagePurchasing == 2 && UserPermissions.ManagePurchaseParts == 1))
                                    InitiatePurchaseRequestBtn = true;

                                UI.Forms.ManagePurchasingParts PurchasingWindow = new UI.Forms.ManagePurchasingParts(this, InitiatePurchaseRequestBtn, true);
                                WaitBorder.Visibility = Visibility.Collapsed;
                                PurchasingWindow.ShowDialog();
                            }), DispatcherPriority.ContextIdle, null);
                        }



                        break;
                    case "ManagePurchasingDashBtn":

                        if(UserPermissions.ManagePurchasing > 0)
                        {
                            WaitBorder.Visibility = Visibility.Visible;

                            Thread.Sleep(15);
                            Dispatcher.Invoke(new Action(() =>
                            {
                                // Only ManagePurchasing level 1 opens the dashboard as a
                                // purchaser. Any other positive level opens it with IsPurchaser
                                // false.
                                bool IsPurchaser = false;
                                if (UserPermissions.ManagePurchasing == 1)
                                    IsPurchaser = true;

                                GetData(true, false, false);

                                UI.PurchasingDashboard PurchasingDashboardWindow = new UI.PurchasingDashboard(this, IsPurchaser);
                                WaitBorder.Visibility = Visibility.Collapsed;
                                PurchasingDashboardWindow.ShowDialog();
                            }), DispatcherPriority.ContextIdle, null);
                        }

                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// A public entry that repeats the steps of the DesignServicesBtn case but checks no
        /// DesignServices permission itself, so the caller decides whether the user may reach it.
        /// </summary>
        public void DesignServices()
        {
            WaitBorder.Visibility = Visibility.Visible;

            Thread.Sleep(15);
            Dispatcher.Invoke(new Action(() =>
            {
                GetData(true, false, false);

                DesignServicesForm2 designServicesWindow = new DesignServicesForm2(this, null, string.Empty, new List<FileInfo>(), false);
                WaitBorder.Visibility = Visibility.Collapsed;
                if (UserInformation.UserClass != "Quavivan")
                    designServicesWindow.ShowDialog();
                else
                    designServicesWindow.Show();

                // This check runs after the form is closed or, for the in-house user class, right
                // after it is shown. Only users outside that class are affected, and for them a PM
                // value of "0" ends the application.
                if (UserInformation.UserClass != "Quavivan")
                {
                    if (UserInformation.PM == "0")
                    {
                        KillApp("No PM Permission");
                    }
                }
            }), DispatcherPriority.ContextIdle, null);
        }
        /// <summary>
        /// This handler opens PVUsersWindow without checking any permission, while the
        /// "ManagePVUsersBtn" case in MainMenuButton_Click requires a PlayViewerUsers level above
        /// zero.
        /// </summary>
        private void ManagePVUsersBtn_Click(object sender, RoutedEventArgs e)
        {
            WaitBorder.Visibility = Visibility.Visible;

            Thread.Sleep(15);
            Dispatcher.Invoke(new Action(() =>
            {

                UI.Forms.PVUsersWindow PVUW = new UI.Forms.PVUsersWindow(this);
                WaitBorder.Visibility = Visibility.Collapsed;
                PVUW.ShowDialog();
            }), DispatcherPriority.ContextIdle, null);
        }

        private void PDUserReportBtn_Click(object sender, RoutedEventArgs e)
        {
            // ToUpper makes this user-class comparison case-insensitive, unlike the exact-match
            // UserClass checks elsewhere in this file.
            if (UserInformation.UserClass.ToUpper() == "QUAVIVAN")
            {
                WaitBorder.Visibility = Visibility.Visible;

                Thread.Sleep(15);
                Dispatcher.Invoke(new Action(() =>
                {

                    UsersReportWindow uw = new UsersReportWindow(this, false);
                    WaitBorder.Visibility = Visibility.Collapsed;
                    uw.ShowDialog();
                }), DispatcherPriority.ContextIdle, null);
            }
        }

        private void AXItemsReportBtn_Click(object sender, RoutedEventArgs e)
        {
            bool IsInternet = true;
            if (IsInternet)
            {
                // The report opens directly as a modal dialog, without the wait overlay or the
                // dispatcher step the menu launches use.
                UI.Reports.AXItemsReportWindow w = new UI.Reports.AXItemsReportWindow(this);

                w.ShowDialog();

            }
        }
        private void AXCustomersReportBtn_Click(object sender, RoutedEventArgs e)
        {
            bool IsInternet = true;
            if (IsInternet)
            {
                // Unlike the items report, this window is constructed without a reference to the
                // main window.
                UI.Reports.AXCustReportWindow w = new UI.Reports.AXCustReportWindow();
                w.ShowDialog();

            }
        }
        private void UserInfoCommand_Click(object sender, RoutedEventArgs e)
        {
            // Shows the current user's UserInformation in a modal window.
            PlayDesignerUserWindow PDUW = new PlayDesignerUserWindow(UserInformation);
            PDUW.ShowDialog();
        }
        /// <summary>
        /// Chooses between two user-management windows. The developer account gets
        /// ManagePDUsersWindow. Otherwise, a user whose name equals the decrypted admin name gets
        /// ManagePDUsersWindow2. Anyone else gets nothing and no message.
        /// </summary>
        private void ManagePDUsersCommand_Click(object sender, RoutedEventArgs e)
        {
            bool AdminSpoofing = false;

            bool UserIsDev = UserInformation.User_Name == PDU.Instance.DevUser;
            // The name is decrypted with the shared salt on every click and then compared exactly
            // with User_Name.
            string AdminUserName = Security.Decrypt("d3vQt9AbqMVXLDGqAFADmA==", GALMELIN_Quavivan.Salt);

            // While AdminSpoofing is false, the developer account always takes this first branch
            // and never reaches ManagePDUsersWindow2 through this command.
            if (UserIsDev && !AdminSpoofing)
            {
                ManagePDUsersWindow MPDUW = new ManagePDUsersWindow(this, null, null);
                MPDUW.ShowDialog();
                // Runs after ShowDialog returns, so permissions edited in the dialog are
                // re-applied to the current user's menu straight away.
                ApplyPermissions(UserInformation);
            }
            else if (UserInformation.User_Name == AdminUserName || (AdminSpoofing && UserIsDev))
            {
                ManagePDUsersWindow2 MPDUW2 = new ManagePDUsersWindow2(this, null, null);

                MPDUW2.ShowDialog();
                ApplyPermissions(UserInformation);
            }
        }
        /// <summary>
        /// Looks up the authorized administrator in the DistributorContacts table instead of using
        /// a fixed name. The row found by the search pairs supplies Contact_Username, and either
        /// that user or the developer account may open ManagePDUsersWindow2.
        /// </summary>
        private void AdminPDUsersCommand_Click(object sender, RoutedEventArgs e)
        {
            // Field and value pairs passed as the search clause to GetTableData.
            List<(string Field, string Value)> SearchClause = new List<(string Field, string Value)>()
            {
                ("ID", "482"),
                ("Company_Name", "Quavivan Systems"),
                ("AuthCode", "AUTH_CODE_PLACEHOLDER"),
                ("Contact_Last_Name", "Example")
            };
            // Only these two columns are requested, and the result comes back keyed by column
            // name.
            List<string> Columns = new List<string>()
            {
                "Contact_Username",
                "ID"
            };

            // A missing Contact_Username key is treated as a failed database read, not as "no
            // matching user", and produces the read-error message.
            Dictionary<string, List<string>> Tables = Utilities.GALMELIN_Quavivan.GetTableData("DistributorContacts", SearchClause, Columns);
            if (Tables.ContainsKey("Contact_Username"))
            {
                string User = string.Empty;
                List<string> UserNames = Tables["Contact_Username"];
                // User is set only when exactly one username came back. Zero or several matches
                // leave User unset.
                if (UserNames.Count == 1)
                    User = UserNames.First();

                bool UserIsDev = UserInformation.User_Name == PDU.Instance.DevUser;
                // The name comparison is exact. The developer account passes whatever the lookup
                // returned.
                if (UserInformation.User_Name == User || UserIsDev)
                {
                    ManagePDUsersWindow2 MPDUW2 = new ManagePDUsersWindow2(this, null, null);

                    MPDUW2.ShowDialog();
                    // Permissions are re-applied after the dialog closes, as in
                    // ManagePDUsersCommand_Click.
                    ApplyPermissions(UserInformation);
                }
                else
                {
                    MessageBox.Show("You are not authorized to administer PlayDesigner user accounts.", "Access Denied", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else
            {
                MessageBox.Show("Error reading from the Quavivan Database", "Read Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
