using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Drawing;
using System.Windows.Controls;
using System.IO;

using PurchaseManager.DataStructures;

namespace PurchaseManager.UI.Helpers
{
    /// <summary>
    /// Interaction logic for ComponentRasterViewer.xaml
    /// </summary>
    public partial class ComponentRasterViewer : Window
    {
        // Instance variables
        private string _LibraryPath;
        /// <summary>
        /// These start at the window's design size of 640 by 394.
        /// </summary>
        int _ImageWidth = 640, _ImageHeight = 394;
        double _AspectRatio = 0.0;
        BitmapImage _SourceImage = new BitmapImage();

        #region Constructors
        /// <summary>
        /// ComponentWindow
        /// </summary>
        /// <param name="libraryPath"></param>
        /// <param name="SelectedComponent"></param>
        public ComponentRasterViewer(string libraryPath, ComponentData SelectedComponent)
        {
            InitializeComponent();

            // Assemble the library path and the selected component's JPEG image path.
            _LibraryPath = libraryPath;
            string imagePath = string.Format(@"{0}{1}\{2}\{2}.jpg", _LibraryPath, SelectedComponent.Family, SelectedComponent.FileName);

            // Verify the JPEG file exists on the filesystem.
            if (File.Exists(imagePath))
            {
                // Instantiate the source image and open it for viewing at the designated path.
                _SourceImage = new BitmapImage(new System.Uri(imagePath, UriKind.Absolute));

                // Acquire the primary screen's bounds.
                Rectangle rect = System.Windows.Forms.Screen.PrimaryScreen.Bounds;

                // set the window and image's title bar to the component name
                Title = SelectedComponent.Name;

                // Calculate the image aspect ratio
                _AspectRatio = _ImageWidth / _ImageHeight;

                // Display the JPEG image
                this.ComponentImage.Source = _SourceImage;
                // High-quality scaling keeps the picture smooth as the window is resized.
                RenderOptions.SetBitmapScalingMode(ComponentImage, BitmapScalingMode.HighQuality);
            }
        }

        /// <summary>
        /// ComponentRasterViewer - displays the given image, optionally labelled with its name
        /// </summary>
        /// <param name="image"></param>
        /// <param name="imageName"></param>
        public ComponentRasterViewer(System.Windows.Controls.Image image, string imageName = null)
        {

            InitializeComponent();

            // The name label is only set for a non-empty name, leaving it blank otherwise.
            if (imageName != null && imageName != string.Empty) ImageNameLbl.Content = imageName;

            // Acquire the primary screen's bounds.
            Rectangle rect = System.Windows.Forms.Screen.PrimaryScreen.Bounds;

            // Calculate the image aspect ratio
            _AspectRatio = image.Width / image.Height;

            // Display the JPEG image
            this.ComponentImage.Source = image.Source;
            RenderOptions.SetBitmapScalingMode(ComponentImage, BitmapScalingMode.HighQuality);
        }
        #endregion

        #region Event Handlers


        /// <summary>
        /// Window_SizeChanged 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // adjust the scale for the raster border to fit the size of the window
            RasterBorder.Width = this.Width - 16;
            // The 16 and 38 subtractions leave room for the window frame and title bar around the
            // border.
            RasterBorder.Height = this.Height - 38;

            // this sizes the status bar to match the raster border
            StatusBottomBar.Width = RasterBorder.Width;
            StatusGrid.Width = RasterBorder.Width;

            // Inform the user of the new size
            WindowSizeWidthTb.Content = string.Format("{0}", Math.Round(Width));
            // Sizes are rounded to whole units for the status bar.
            WindowSizeHeightTb.Content = string.Format("{0}", Math.Round(Height));
        }

        /// <summary>
        /// Window_StateChanged - fires when the window state changes.
        /// We call the InvokeSizeChanged method to change the size
        /// for the new window state.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_StateChanged(object sender, EventArgs e)
        {
            // Restoring and maximizing both go through one method that sets an explicit size for
            // the new state.
            InvokeSizeChanged(this.WindowState);
        }

        /// <summary>
        /// InvokeSizeChanged
        /// </summary>
        /// <param name="windowState"></param>
        private void InvokeSizeChanged(WindowState windowState)
        {
            // Minimized is not handled, so minimizing leaves the sizes unchanged.
            switch (windowState)
            {
                case WindowState.Normal:
                    // Restoring always returns to the 640 by 394 design size, discarding any size
                    // the user had before maximizing.
                    this.Width = 640;
                    this.Height = 394;
                    Title = string.Format("{0} x {1}", Math.Round(Width), Math.Round(Height));
                    break;
                case WindowState.Maximized:
                    // Get the screen size
                    double D_WIDTH = SystemParameters.PrimaryScreenWidth;
                    // Thirty units are taken off the screen height to leave space for the taskbar.
                    double D_HEIGHT = SystemParameters.PrimaryScreenHeight - 30;

                    // Get the matrix
                    Matrix toDevice;
                    var source = PresentationSource.FromVisual(this);
                    // PresentationSource is null before the window is shown, so this throws if the
                    // state changes first.
                    toDevice = source.CompositionTarget.TransformToDevice;
                    var scaleTransform = new ScaleTransform(1 / toDevice.M11, 1 / toDevice.M22);

                    double displayMagn = toDevice.M11 * 100;

                    // Set the deltas for the scaling
                    double logicalWidth = D_WIDTH - 300;
                    // On a 1920 by 1080 screen these give a 1620 by 865 window.
                    double logicalHeight = D_HEIGHT - 185;

                    // Assign to the various WPF objects
                    this.Width = logicalWidth;
                    // Setting the size while maximized raises SizeChanged, which resizes the
                    // border again from these values.
                    this.Height = logicalHeight;

                    RasterBorder.Width = logicalWidth - 16;
                    RasterBorder.Height = logicalHeight - 38;

                    // Report the new size
                    Title = string.Format("{0} x {1}", Math.Round(Width), Math.Round(Height));
                    break;
            }
        }

        #endregion Event Handlers
    }
}
