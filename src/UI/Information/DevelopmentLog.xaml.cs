/*
 * Shows a read-only "what's new" text and can read it, or a fixed description, aloud through a
 * speech synthesizer. The constructor joins the log entries into one string, puts it in a text box
 * built in code, and marks that text as the current selection. Play, pause and stop share one
 * synthesizer field and a paused flag. Play resumes when paused; otherwise it stops, replaces the
 * synthesizer and starts reading from the beginning. Stop and window closing dispose the
 * synthesizer and replace it, and another button starts a feedback program from the binaries
 * folder if the file exists.
 */
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PurchaseManager.UI.Information
{
    /// <summary>
    /// Interaction logic for DevelopmentLog.xaml
    /// </summary>
    public partial class DevelopmentLog : Window
    {
        /// <summary>
        /// StopVoice replaces this with a new instance each time it runs, so no reference to it
        /// should be kept past a stop.
        /// </summary>
        private System.Speech.Synthesis.SpeechSynthesizer _Voice;
        private MainWindow _MainWindow;
        /// <summary>
        /// Chooses what PlayBtn_Click reads, either "ABOUT" or "WHATSNEW"; any other value, or an
        /// empty one, makes a play click that isn't resuming do nothing.
        /// </summary>
        private string _InformationSelection = string.Empty;

        /// <summary>
        /// True only between a pause click and the next play or stop; while true, the next play
        /// click resumes instead of restarting.
        /// </summary>
        private bool Paused = false;
        /// <summary>
        /// Fixed text read aloud when the selection is "ABOUT"; the format call has no arguments,
        /// so the text is used as written.
        /// </summary>
        private string _About = string.Format("Quavivan Operations is suite of management applications designed to allow internal" +
                                              " staff to manage PlayDesigner and PlayDesigner-based software. Assigned users can manage" +
                                              " everything from PlayDesigner pricing to incoming purchase requests." +
                                              " A complete functionality list as well as tutorials and documentation will be provided" +
                                              " closer to release. ", Array.Empty<object>());

        private WhatsNew whatsnew = new WhatsNew();
        /// <summary>
        /// Joined log text built by GetWhatsNew; it is both what the text box shows and what play
        /// reads for "WHATSNEW".
        /// </summary>
        private string _WhatsNew = string.Empty;

// ············································································································

        public DevelopmentLog(MainWindow mw)
        {
            InitializeComponent();
            _MainWindow = mw;

            // Has to run before the text box is built, because the box copies _WhatsNew once and
            // doesn't follow later changes.
            GetWhatsNew();
            TextBox InfoContent = new TextBox()
            {
                Name = "InformationContent",
                Text = _WhatsNew,
                Width = 715,
                Margin = new Thickness(3),
                Padding = new Thickness(3),
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalContentAlignment = VerticalAlignment.Top,
                BorderThickness = new Thickness(0),
                FontSize = 12,
                TextWrapping = TextWrapping.WrapWithOverflow,
                IsReadOnly = true
            };

            InformationContentStack.Children.Add(InfoContent);
            _InformationSelection = "WHATSNEW";

            // Created last; play and pause use this instance until StopVoice swaps it for a fresh
            // one.
            _Voice = new System.Speech.Synthesis.SpeechSynthesizer();
        }

  // ············································································································

        private void GetWhatsNew()
        {
            // Reset first so that a repeat call rebuilds the text instead of appending a second
            // copy.
            _WhatsNew = string.Empty;

            foreach (var item in whatsnew.WhatsNewLog)
            {
                // Entries are joined with no separator, so any line breaks between them must
                // already be in the items.
                _WhatsNew += item;
            }
        }

// ············································································································

        private void SetPauseButtonToGray(double opacity, bool hitTestVisible, bool stop)
        {
            // StopVoice calls back here with stop false, so the two never loop. A caller passing
            // true gets the stop's gray, disabled state first and then the values given here.
            if (stop) StopVoice();

            PauseBtn.Background = Brushes.LightGray;
            PauseBtn.Opacity = opacity;
            PauseBtn.IsHitTestVisible = hitTestVisible;
        }

// ············································································································

        private void PlayBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A paused voice is resumed in place and the selection isn't checked again, so the
                // same text continues from where it stopped.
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
                        if (_InformationSelection != string.Empty)
                        {
                            switch (_InformationSelection)
                            {
                                case "ABOUT":
                                    // This stops and replaces the synthesizer and then sets the
                                    // pause button to full opacity and clickable. Reading
                                    // therefore always starts from the beginning on a fresh
                                    // instance.
                                    SetPauseButtonToGray(1, true, true);
                                    // Reads the field after the swap above, so the new synthesizer
                                    // is passed and not the disposed one.
                                    Utilities.Speech.Read(_About, _Voice, 1);
                                    break;

                                case "WHATSNEW":
                                    SetPauseButtonToGray(1, true, true);
                                    Utilities.Speech.Read(_WhatsNew, _Voice, 1);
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

// ············································································································

        private void StopVoice()
        {
            try
            {
                // Queued speech is cancelled before disposal, and a new synthesizer takes its
                // place so that later play and pause calls have a live one.
                _Voice.SpeakAsyncCancelAll();                              
                _Voice.Dispose();
                _Voice = new System.Speech.Synthesis.SpeechSynthesizer();
                Paused = false;
                // Sets the pause button to 0.4 opacity and makes it unclickable until the next
                // play click enables it again.
                SetPauseButtonToGray(0.4, false, false);
            }
            catch { }
        }

// ············································································································

        private void StopBtn_Click(object sender, RoutedEventArgs e)
        {
            StopVoice();
        }

// ············································································································

        private void PauseBtn_Click(object sender, RoutedEventArgs e)
        {
            // The orange background marks the paused state until play resumes or stop runs.
            _Voice.Pause();
            Paused = true;
            PauseBtn.Background = Brushes.Orange;
        }

// ············································································································

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Cancels and disposes any speech so it doesn't keep playing after the window closes.
            StopVoice();
        }

// ············································································································

        private void Information_Click(object sender, RoutedEventArgs e)
        {

        }

// ············································································································

        private void SubmitBugReportBtn_Click(object sender, RoutedEventArgs e)
        {
            // The path is joined by plain concatenation, so BinariesPath must end with a directory
            // separator for the file check to find the program.
            string fn = PDU.Instance.BinariesPath + "PCFeedback.exe";

            // Starts the program only when the file exists; otherwise a message box tells the user
            // it can't be found.
            if (File.Exists(fn))
                Utilities.Utilities.Run(fn, false, false, "Quavivan_Operations");
            else MessageBox.Show("Cannot find the [User Feedback / Report Bug] application in your PlayDesigner folder. Please contact the Quavivan Software Development Department to resolve this issue.");
        }
    }
}
