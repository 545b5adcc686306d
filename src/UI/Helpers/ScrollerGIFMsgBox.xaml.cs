/*
 * Shows a scrollable message box with optional question text, an optional animated image and a
 * chosen set of buttons, and records the clicked button in MessageBoxResult before closing. When
 * an image path is given but the file is absent, the constructor shows a "Loading..." label,
 * builds SFTP credentials from values decrypted with a shared salt, and runs a download through
 * the window's dispatcher before putting the media element back. When the file exists at
 * construction time it becomes the media source, and MediaEnded replays it from one second in so
 * it loops.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;

namespace PurchaseManager.UI.Helpers
{
    /// <summary>
    /// Interaction logic for ScrollerGIFMsgBox.xaml
    /// </summary>
    public partial class ScrollerGIFMsgBox : Window
    {
        /// <summary>
        /// The salt is built once, when the type is first used, from the first two '!'-separated
        /// parts of sbase (the trailing empty part is ignored). Each part has its first character
        /// replaced, and the second part comes first. Every Decrypt call in this class uses this
        /// salt.
        /// </summary>
        private static string sbase = $"SALT_PART_ONE!SALT_PART_TWO!";
        private static string[] sb1 = sbase.Split('!');
        private static string sb2 = $"k{sb1[0].Substring(1, sb1[0].Length - 1)}";
        private static string sb3 = $"{'c'}{sb1[1].Substring(1, sb1[1].Length - 1)}";
        private static string salt = $"{sb3}{sb2}";
        private static string suDC = PlayDesignerData.UTILITIES.Security.Decrypt("", salt);
        private static string spDC = PlayDesignerData.UTILITIES.Security.Decrypt("", salt);
        private static string uri = $@"ftp://{"files.example"}";

        /// <summary>
        /// This is stored encrypted and is decrypted only when a download is needed. The
        /// constructor reads it, so a value assigned after construction has no effect on that
        /// download.
        /// </summary>
        private string _SFTP_Host = "MB/cdhtu4ZmdUf7TDBcRV2LEu7l9IzoPGyJLylkBDy4=";

        public string SFTP_Host
        {
            get { return _SFTP_Host; }
            set { _SFTP_Host = value; }
        }

		/// <summary>
		/// Starts as Cancel, so a window closed without any button reports Cancel.
		/// </summary>
		private MessageBoxResult _MessageBoxResult = MessageBoxResult.Cancel;

		public MessageBoxResult MessageBoxResult
		{
			get { return _MessageBoxResult; }
			set { _MessageBoxResult = value; }
		}


		public ScrollerGIFMsgBox(string text, string title, string Question, int width, int height, string imageFilename, MessageBoxButton button)
        {
            InitializeComponent();
            ScrollerMsgBoxTb.Text = text;
            Title = title;
            this.Width = width;
            this.MinWidth = width;
            // The extra 100 leaves room below the scroller for the question and the buttons. For
            // example, a height of 300 gives a 400-high window with a 300-high scroller.
            this.Height = height + 100;
            Scroller.Height = height;
            QuestionTb.Text = Question;
            if (QuestionTb.Text == string.Empty) QuestionTb.Visibility = Visibility.Collapsed;
            if (imageFilename != string.Empty && !File.Exists(imageFilename))
            {
                // Keeps the XAML media element so it can be restored after the temporary label
                // replaces it.
                MediaElement myMediaElement = GIFBorder.Child as MediaElement;
                Label tempLbl = new Label();
                tempLbl.Content = "Loading...";
                tempLbl.FontWeight = FontWeights.Normal;
                tempLbl.HorizontalAlignment = HorizontalAlignment.Center;
                tempLbl.VerticalAlignment = VerticalAlignment.Center;

                GIFBorder.Child = tempLbl;

                SFTPCredentials credentials = new DataStructures.SFTPCredentials
                {
                    Host = PlayDesignerData.UTILITIES.Security.Decrypt(SFTP_Host, salt),
                    Port = 22,
                    UserName = suDC,
                    Password = spDC
                };

                // Dispatcher.Invoke is synchronous, so the constructor continues only after the
                // download action has finished.
                Dispatcher.Invoke(new Action(() =>
                {
                    FileInfo fInfo = new FileInfo(imageFilename);
                    string filename = fInfo.Name;
                    // Asks for a file with the same name as the local path from the remote root
                    // "/". The trailing backslash makes the download target the local file's
                    // directory.
                    bool didWork = GTPWEBSRV1.SFTPDownloadFile(credentials, filename, "/", $@"{fInfo.DirectoryName}\");

                    // The beep happens only on success, but the media element is restored either
                    // way.
                    if (didWork) Utilities.Utilities.TripleBeep(1400, 1200, 1000);
                    GIFBorder.Child = myMediaElement;
                }), System.Windows.Threading.DispatcherPriority.Background);

            }
            // File.Exists is checked again here, so a file fetched by the download above is picked
            // up.
            if (imageFilename != string.Empty && File.Exists(imageFilename))
            {
                GIFBorder.Visibility = Visibility.Visible;
                GIFImage.Source = new Uri(imageFilename);
                FileInfo fInfo = new FileInfo(imageFilename);
                string special = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                string temp = special + $@"\Temp\";
                string dir = temp + $@"PlayDesigner\";
                string tempImagePath = dir + fInfo.Name;
                // A source that is already set is kept. Only a null source falls back to the copy
                // under LocalApplicationData\Temp\PlayDesigner, or to null when that copy does not
                // exist either.
                GIFImage.Source = GIFImage.Source == null ? File.Exists(tempImagePath) ? new Uri(tempImagePath) : null : GIFImage.Source;
                RenderOptions.SetBitmapScalingMode(GIFImage, BitmapScalingMode.HighQuality);
            }

            // Each case hides the buttons outside the requested set. For example, YesNo leaves
            // only Yes and No visible. Any value without a case leaves all four buttons visible.
            switch (button)
            {
                case MessageBoxButton.OK:
                    YesBtn.Visibility = Visibility.Collapsed;
                    NoBtn.Visibility = Visibility.Collapsed;
                    CancelBtn.Visibility = Visibility.Collapsed;
                    break;
                case MessageBoxButton.OKCancel:
                    YesBtn.Visibility = Visibility.Collapsed;
                    NoBtn.Visibility = Visibility.Collapsed;
                    break;
                case MessageBoxButton.YesNo:
                    OKBtn.Visibility = Visibility.Collapsed;
                    CancelBtn.Visibility = Visibility.Collapsed;
                    break;
                case MessageBoxButton.YesNoCancel:
                    OKBtn.Visibility = Visibility.Collapsed;
                    break;
            }
        }

        private void YesBtn_Click(object sender, RoutedEventArgs e)
        {
            // Each handler stores its result before Close, so the caller can read MessageBoxResult
            // once the window has closed.
            _MessageBoxResult = MessageBoxResult.Yes;
            Close();
		}

        private void NoBtn_Click(object sender, RoutedEventArgs e)
        {
            _MessageBoxResult = MessageBoxResult.No;
            Close();
		}

        private void OKBtn_Click(object sender, RoutedEventArgs e)
        {
            _MessageBoxResult = MessageBoxResult.OK;
            Close();
		}

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            _MessageBoxResult = MessageBoxResult.Cancel;
            Close();
		}

        private void GIFImage_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

        }

        private void GIFImage_MediaEnded(object sender, RoutedEventArgs e)
        {
            // The cast is guarded so that only a MediaElement sender is rewound.
            if (sender is MediaElement)
            {
                MediaElement me = sender as MediaElement;
                // Playback restarts at one second rather than zero, and Play resumes the loop.
                me.Position = new TimeSpan(0, 0, 1);
                me.Play();
            }
        }

		private void GIFImage_MediaOpened(object sender, RoutedEventArgs e)
        {

        }

        private void GIFImage_MediaFailed(object sender, ExceptionRoutedEventArgs e)
        {

        }
    }
}
