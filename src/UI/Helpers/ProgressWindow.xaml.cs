/*
 * A fixed-size window with a text prompt and a progress bar that other code can update from any
 * thread. The constructor fixes the size, and both update methods apply their changes on the
 * window's dispatcher thread.
 */
using System;
using System.Windows;

namespace PurchaseManager.UI.Helpers
{
    /// <summary>
    /// Interaction logic for ProgressWindow.xaml
    /// </summary>
    public partial class ProgressWindow : Window
    {
        #region Contructors
        /// <summary>
        /// ProgressWindow
        /// </summary>
        /// <param name="title"></param>
        public ProgressWindow(string title, double Width, double Height)
        {
            InitializeComponent();

            Title = title;
            this.Width = Width;
            // Setting the minimum and maximum to the same value as the size keeps the window from
            // being resized.
            this.MinWidth = Width;
            this.MaxWidth = Width;
            this.Height = Height;
            this.MinHeight = Height;
            this.MaxHeight = Height;

            // The prompt and the bar are 70 units narrower than the window, so a 400-wide window
            // gives 330-wide controls.
            TextPrompt.Width = Width - 70;
            Progressbar.Width = Width - 70;
        }
        #endregion Contructors


        #region Public Code
            
        #region Methods
        /// <summary>
        /// UpdateProgress
        /// </summary>
        /// <param name="progress"></param>
        public void UpdateProgress(int progress)
        {   
            // If the caller is already on the UI thread, the value is set directly; otherwise
            // Invoke blocks until the dispatcher thread sets it.
            if (Progressbar.Dispatcher.CheckAccess())
            {
                Progressbar.Value = progress;
            }
            else
            {
                Progressbar.Dispatcher.Invoke(new Func<double>(() => Progressbar.Value = progress));
            }
        }

        /// <summary>
        /// UpdateText
        /// </summary>
        /// <param name="text"></param>
        public void UpdateText(string text)
        {
            // This always goes through Invoke, whichever thread the caller is on.
            TextPrompt.Dispatcher.Invoke(new Func<object>(() => TextPrompt.Content = text));
        }
        #endregion Methods

        #endregion Public Code
    }
}
