/*
 * Code-behind for a help window that shows one help topic at a time in a stack panel and can read
 * some topics aloud with a speech synthesizer. The constructor builds the release-notes text and
 * shows it as the first topic. Topic buttons share Help_Click, which either fills a plain
 * read-only text box or borrows the content panel from a separate help view. The play, pause and
 * stop buttons share one synthesizer, the Paused flag and the _HelpSelection key. StopVoice swaps
 * in a new synthesizer, so every reader must use the _Voice field as it currently stands and never
 * hold on to an older instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Speech.Synthesis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using PurchaseManager.UI.Information;
using PurchaseManager.Utilities;

namespace PurchaseManager.UI.Help
{
    /// <summary>
    /// Interaction logic for HelpWindow.xaml
    /// </summary>
    public partial class HelpWindow : Window
    {
        /// <summary>
        /// Shared by play, pause and stop, and replaced by StopVoice each time speech is stopped.
        /// </summary>
        private SpeechSynthesizer _Voice;

        /// <summary>
        /// Support contact text, both shown by the SUPPORT topic and read aloud; it has no format
        /// placeholders, so string.Format returns it unchanged.
        /// </summary>
        private string _ContactUs = string.Format("Quavivan Systems\n" +
                                                  "100 Example Road\n" +
                                                  "Springfield, ST 00000\n" +
                                                  "USA\n\n" +

                                                  "Tel: (555) 010-0100\n" +
                                                  "Toll - Free: (555) 010-0101\n" +
                                                  "Fax: (555) 010-0102\n\n" +

                                                  "Contact: info@quavivansystems.example");
        private string _Funny1 = "Hello and thank you for calling The State Mental Hospital. " + Environment.NewLine +
                                 "Please select from the following options menu. " + Environment.NewLine + Environment.NewLine +
                                 "If you are obsessive-compulsive, press 1 repeatedly. " + Environment.NewLine +
                                 "If you are co-dependent, please ask someone to press 2 for you. " + Environment.NewLine +
                                 "If you have multiple personalities, press 3, 4, 5 and 6. " + Environment.NewLine +
                                 "If you are paranoid, we know who you are and what you want, stay on the line so we can trace your call. " + Environment.NewLine +
                                 "If you are delusional, press 7 and your call will be forwarded to the Mother Ship. " + Environment.NewLine +
                                 "If you are schizophrenic, listen carefully and a little voice will tell you which number to press. " + Environment.NewLine +
                                 "If you are manic-depressive, it doesn't matter which number you press, nothing will make you happy anyway. " + Environment.NewLine +
                                 "If you are bipolar, please leave a message after the beep or before the beep or after the beep. " + Environment.NewLine +
                                 "Please wait for the beep. " + Environment.NewLine +
                                 "If you have short-term memory loss, call back later. " + Environment.NewLine +
                                 "If you have low self-esteem, please hang up our operators are too busy to talk with you. ";

        /// <summary>
        /// Supplies the WhatsNewLog entries that GetWhatsNew joins into _WhatsNew.
        /// </summary>
        PurchaseManager.UI.Information.WhatsNew whatsnew = new PurchaseManager.UI.Information.WhatsNew();
        private string _WhatsNew = string.Empty;
        /// <summary>
        /// Upper-cased name of the last plain-text topic chosen, which PlayBtn_Click uses to pick
        /// what to read; it starts as "WHATSNEW" so Play works before any topic button is clicked.
        /// </summary>
        private string _HelpSelection = string.Empty;
        /// <summary>
        /// True only between a pause click and the next play or stop, and makes the next play
        /// resume instead of starting over.
        /// </summary>
        private bool Paused = false;

        public HelpWindow()
        {
            InitializeComponent();

            // Must run before the text box below is built, because that box copies _WhatsNew when
            // it is created.
            GetWhatsNew();

            TextBox InitialContent = new TextBox()
            {
                Name = "HelpContent",
                Text = _WhatsNew,
                Width = 1425,
                Margin = new Thickness(3),
                Padding = new Thickness(3),
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalContentAlignment = VerticalAlignment.Top,
                BorderThickness = new Thickness(0),
                FontSize = 12,
                TextWrapping = TextWrapping.WrapWithOverflow,
                IsReadOnly = true,
            };

            HelpContentStack.Children.Add(InitialContent);
            _HelpSelection = "WHATSNEW";

            // The synthesizer is created after the UI is set up; no button handler can run before
            // the constructor returns.
            _Voice = new SpeechSynthesizer();
        }

        private void GetWhatsNew()
        {
            // Reset first, so a second call rebuilds the text instead of adding the log to itself
            // twice.
            _WhatsNew = string.Empty;
            foreach (string s in whatsnew.WhatsNewLog)
            {
                // Entries are joined with no separator, so any line breaks must already be part of
                // each entry.
                _WhatsNew += s;
            }
        }

        /// <summary>
        /// Greys the pause button and sets its opacity and clickability; with stop true it first
        /// calls StopVoice, which greys and disables the button itself, and the values passed here
        /// are applied after that.
        /// </summary>
        private void SetPauseButtonToGray(double opacity, bool hitTestVisible, bool stop)
        {
            if (stop) StopVoice();
            PauseBtn.Background = Brushes.LightGray;
            PauseBtn.Opacity = opacity;
            PauseBtn.IsHitTestVisible = hitTestVisible;
        }

        private void PlayBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A paused voice is resumed where it stopped, whatever topic is selected now.
                if (Paused)
                {
                    Paused = false;
                    PauseBtn.Background = Brushes.LightGray;
                    _Voice.Resume();
                }
                else
                {
                    if (sender is Button)
                    {
                        if (_HelpSelection != string.Empty)
                        {
                            // Only "WHATSNEW" and "SUPPORT" have text to read; any other selection
                            // matches no case and Play does nothing.
                            switch (_HelpSelection)
                            {
                                case "WHATSNEW":
                                    // Trace: StopVoice cancels any current speech, resets Paused
                                    // and sets the pause button to 0.4 opacity and not clickable;
                                    // control then returns here and sets opacity 1 and clickable,
                                    // so pause is enabled for the new reading.
                                    SetPauseButtonToGray(1, true, true);
                                    // Reads from the current _Voice, which is the fresh
                                    // synthesizer StopVoice has just created.
                                    Speech.Read(_WhatsNew, _Voice, 1);
                                    break;
                                case "SUPPORT":
                                    SetPauseButtonToGray(1, true, true);
                                    Speech.Read(_ContactUs, _Voice, 1);
                                    break;
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        private void StopVoice()
        {
            try
            {
                // Pending speech is cancelled before disposal; the new synthesizer then starts
                // with no queued speech and no paused state.
                _Voice.SpeakAsyncCancelAll();
                _Voice.Dispose();
                _Voice = new SpeechSynthesizer();
                Paused = false;
                // Passes stop false so this call does not run StopVoice again.
                SetPauseButtonToGray(0.4, false, false);
            }
            catch
            {
            }
        }

        private void StopBtn_Click(object sender, RoutedEventArgs e)
        {
            StopVoice();
        }

        private void PauseBtn_Click(object sender, RoutedEventArgs e)
        {
            // Pause is called before the flag is set; PlayBtn_Click checks the flag to choose
            // Resume over a fresh read.
            _Voice.Pause();
            Paused = true;
            PauseBtn.Background = Brushes.Orange;
        }

        private void Help_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button button = sender as Button;
                // Every topic click first clears the previous content, so only one topic is shown
                // at a time.
                HelpContentStack.Children.Clear();

                // Names of buttons whose content comes from a separate help view; matching is
                // case-sensitive, unlike the upper-cased names used for the plain-text topics.
                List<string> HelpWindows = new List<string>() { "Interface",
                                                                "Announcements",
                                                                "DesignTabs",
                                                                "Parts",
                                                                "ProjectInformation",
                                                                "DistributorInformation",
                                                                "DeliveryAddress",
                                                                "InstallationAddress",
                                                                "FileAttachments",
                                                                "PurchaseSummary"
                                                               };
                // Any button not in the list gets a plain read-only text box styled like the
                // initial one.
                if (!HelpWindows.Contains(button.Name.ToString()))
                {
                    TextBox HelpContent = new TextBox()
                    {
                        Name = "HelpContent",
                        Width = 1425,
                        Margin = new Thickness(3),
                        Padding = new Thickness(3),
                        HorizontalAlignment = HorizontalAlignment.Left,
                        VerticalContentAlignment = VerticalAlignment.Top,
                        BorderThickness = new Thickness(0),
                        FontSize = 12,
                        TextWrapping = TextWrapping.WrapWithOverflow,
                        IsReadOnly = true,
                    };

                    // Stored even for names with no matching case below, so Play then has nothing
                    // to read for that topic.
                    _HelpSelection = button.Name.ToString().ToUpper();

                    // Play is re-enabled for each plain-text topic; the text box stays empty for
                    // names other than WHATSNEW and SUPPORT.
                    PlayBtn.Opacity = 1;
                    PlayBtn.IsHitTestVisible = true;

                    switch (button.Name.ToString().ToUpper())
                    {
                        case "WHATSNEW":
                            HelpContent.Text = _WhatsNew;
                            break;
                        case "SUPPORT":
                            HelpContent.Text = _ContactUs;
                            break;
                    }
                    // A button named "Attachments" in any casing gets no text box, so the panel
                    // stays empty for it.
                    if (button.Name.ToString().ToUpper() != "ATTACHMENTS")
                        HelpContentStack.Children.Add(HelpContent);
                }
                else
                {
                    // Each case builds a new help view, takes its InterfaceHelpStack panel, sets a
                    // 10-unit margin and moves the panel here.
                    switch (button.Name.ToString())
                    {
                        case "Interface":
                            PurchaseManager.UI.Help.InterfaceHelp interfaceHelp = new PurchaseManager.UI.Help.InterfaceHelp();
                            StackPanel interfaceHelpStack = interfaceHelp.InterfaceHelpStack;
                            interfaceHelpStack.Margin = new Thickness(10);
                            // The panel has to leave the view's grid first, since a WPF element
                            // can have only one logical parent and adding it while it is still
                            // attached throws.
                            interfaceHelp.MainGrid.Children.Remove(interfaceHelpStack);
                            HelpContentStack.Children.Add(interfaceHelpStack);
                            break;
                        case "Announcements":
                            // This view and each other view below expose their content as
                            // InterfaceHelpStack, so the same steps are repeated for every topic.
                            PurchaseManager.UI.Help.AnnoucementsHelp AnnoucementsHelp = new PurchaseManager.UI.Help.AnnoucementsHelp();
                            StackPanel AnnouncementsStack = AnnoucementsHelp.InterfaceHelpStack;
                            AnnouncementsStack.Margin = new Thickness(10);
                            AnnoucementsHelp.MainGrid.Children.Remove(AnnouncementsStack);
                            HelpContentStack.Children.Add(AnnouncementsStack);
                            break;
                        case "DesignTabs":
                            PurchaseManager.UI.Help.DesignTabsHelp DesignTabsHelp = new PurchaseManager.UI.Help.DesignTabsHelp();
                            StackPanel DesignTabsStack = DesignTabsHelp.InterfaceHelpStack;
                            DesignTabsStack.Margin = new Thickness(10);
                            DesignTabsHelp.MainGrid.Children.Remove(DesignTabsStack);
                            HelpContentStack.Children.Add(DesignTabsStack);
                            break;
                        case "Parts":
                            PurchaseManager.UI.Help.PartsHelp PartsHelp = new PurchaseManager.UI.Help.PartsHelp();
                            StackPanel PartsStack = PartsHelp.InterfaceHelpStack;
                            PartsStack.Margin = new Thickness(10);
                            PartsHelp.MainGrid.Children.Remove(PartsStack);
                            HelpContentStack.Children.Add(PartsStack);
                            break;
                        case "ProjectInformation":
                            PurchaseManager.UI.Help.ProjectInformationHelp ProjectInformationHelp = new PurchaseManager.UI.Help.ProjectInformationHelp();
                            StackPanel ProjectInformationStack = ProjectInformationHelp.InterfaceHelpStack;
                            ProjectInformationStack.Margin = new Thickness(10);
                            ProjectInformationHelp.MainGrid.Children.Remove(ProjectInformationStack);
                            HelpContentStack.Children.Add(ProjectInformationStack);
                            break;
                        case "DistributorInformation":
                            PurchaseManager.UI.Help.DistributorInfoHelp DistributorInfoHelp = new PurchaseManager.UI.Help.DistributorInfoHelp();
                            StackPanel DistributorInfoStack = DistributorInfoHelp.InterfaceHelpStack;
                            DistributorInfoStack.Margin = new Thickness(10);
                            DistributorInfoHelp.MainGrid.Children.Remove(DistributorInfoStack);
                            HelpContentStack.Children.Add(DistributorInfoStack);
                            break;
                        case "DeliveryAddress":
                            PurchaseManager.UI.Help.DeliveryAddressHelp DeliveryAddressHelp = new PurchaseManager.UI.Help.DeliveryAddressHelp();
                            StackPanel DeliveryAddressStack = DeliveryAddressHelp.InterfaceHelpStack;
                            DeliveryAddressStack.Margin = new Thickness(10);
                            DeliveryAddressHelp.MainGrid.Children.Remove(DeliveryAddressStack);
                            HelpContentStack.Children.Add(DeliveryAddressStack);
                            break;
                        case "InstallationAddress":
                            PurchaseManager.UI.Help.InstallationAddressHelp InstallationAddressHelp = new PurchaseManager.UI.Help.InstallationAddressHelp();
                            StackPanel InstallationAddressStack = InstallationAddressHelp.InterfaceHelpStack;
                            InstallationAddressStack.Margin = new Thickness(10);
                            InstallationAddressHelp.MainGrid.Children.Remove(InstallationAddressStack);
                            HelpContentStack.Children.Add(InstallationAddressStack);
                            break;
                        case "FileAttachments":
                            PurchaseManager.UI.Help.FileAttachmentsHelp FileAttachmentsHelp = new PurchaseManager.UI.Help.FileAttachmentsHelp();
                            StackPanel FileAttachmentsStack = FileAttachmentsHelp.InterfaceHelpStack;
                            FileAttachmentsStack.Margin = new Thickness(10);
                            FileAttachmentsHelp.MainGrid.Children.Remove(FileAttachmentsStack);
                            HelpContentStack.Children.Add(FileAttachmentsStack);
                            break;
                        case "PurchaseSummary":
                            PurchaseManager.UI.Help.PurchaseSummaryHelp PurchaseSummaryHelp = new PurchaseManager.UI.Help.PurchaseSummaryHelp();
                            StackPanel PurchaseSummaryStack = PurchaseSummaryHelp.InterfaceHelpStack;
                            PurchaseSummaryStack.Margin = new Thickness(10);
                            PurchaseSummaryHelp.MainGrid.Children.Remove(PurchaseSummaryStack);
                            HelpContentStack.Children.Add(PurchaseSummaryStack);
                            break;
                    }
                }
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Speech is cancelled when the window closes, so reading does not go on after the
            // window is gone.
            StopVoice();
        }

        private void MakingaPurchase_Click(object sender, RoutedEventArgs e)
        {
            // Opens a fixed web address with the system's default handler; UseShellExecute must be
            // true for a URL to start in a browser.
            Process.Start(new ProcessStartInfo("https://youtu.be/DUdqUxt8GXM") { UseShellExecute = true });
        }
    }
}
