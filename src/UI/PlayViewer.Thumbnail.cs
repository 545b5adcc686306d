/*
 * Builds an image of the 3D viewport as a byte array. The use-zone size is read from the XML and
 * used to frame the camera. The user is asked whether to keep the current view; if they answer No,
 * the camera is moved to a fixed preset view and zoomed to fit. The viewport is then painted
 * through a VisualBrush onto a white rectangle sized from the primary screen, and that brush is
 * handed to GraphicsHelper.Imaging.SaveByteArray to produce the bytes.
 */
using PurchaseManager.DataStructures;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using System.Xml.Linq;
using Microsoft.Win32;

namespace PurchaseManager.UI
{
    /// <summary>
    /// Interaction logic for PlayViewer.xaml
    /// </summary>
    public partial class PlayViewer : Window
    {

        /// <summary>
        /// Returns the bytes from SaveByteArray, scaled to imageWidth by imageHeight at the given
        /// quality. Returns an empty array if any step throws.
        /// </summary>
        public byte[] GetThumbnailImage(XElement dt, int imageWidth, int imageHeight, int multiplier, double quality)
        {
            byte[] result = new byte[0];

            try
            {
                int width = 0;
                int height = 0;

                VisualBrush brush = new VisualBrush();
                String[] CameraInfor = { };

                double tZoneWidth = System.Convert.ToDouble(dt.Element("StructureProperties").Attribute("UseZoneWidth").Value);
                double tZoneLength = System.Convert.ToDouble(dt.Element("StructureProperties").Attribute("UseZoneLength").Value);

                CameraInfor = CalculateCameraZoom(tZoneWidth, tZoneLength, _quavivanViewport3D.CameraAngle, _quavivanViewport3D.RotationAngle);


                //Show active views thumbnail
                MessageBoxResult ThumbView = MessageBox.Show("Use current view to create thumbnail?", "Thumbnail", MessageBoxButton.YesNo);

                
                // Only on No is the camera changed: the preset supplies the angle and rotation,
                // and CalculateCameraZoom supplies the distance and target for those angles.
                if (ThumbView == MessageBoxResult.No)
                {
                    ViewInformation viewInformation = ViewInformation.Parse("SW View;0,0,0;1000;20;125");
                    Point3D target = _quavivanViewport3D.Center;
                    double zoom = _quavivanViewport3D.CameraDistance;
                    double angle = _quavivanViewport3D.CameraAngle;
                    double rotation = _quavivanViewport3D.RotationAngle;

                    _quavivanViewport3D.UpdateLayout();

                    CameraInfor = CalculateCameraZoom(tZoneWidth, tZoneLength, viewInformation.CameraAngle, viewInformation.RotationAngle);
                    _quavivanViewport3D.Target = Point3D.Parse(CameraInfor[1]); // Center of Structure
                    _quavivanViewport3D.CameraDistance = double.Parse(CameraInfor[0]); //Camera distance
                    _quavivanViewport3D.CameraAngle = viewInformation.CameraAngle;
                    _quavivanViewport3D.RotationAngle = viewInformation.RotationAngle;

                    ZoomToExtents3DForThumbnail();
                }

                double ScreenWidth = SystemParameters.PrimaryScreenWidth;
                double ScreenHeight = SystemParameters.PrimaryScreenHeight;

                // For example, a 1920×1080 screen gives a 1617×897 rectangle.
                int width2 = System.Convert.ToInt32(System.Math.Ceiling(ScreenWidth - 303.0));
                int height2 = System.Convert.ToInt32(System.Math.Ceiling(ScreenHeight - 183.0));

                double dpiX = 96;
                double dpiY = 96;
                // With multiplier 2, the DPI is 192 and the bitmap is 3234×1794 pixels. That is
                // still 1617×897 device-independent units, so the rectangle fills it at double
                // resolution.
                int RenderDpiX = (int)dpiX * multiplier;
                int RenderDpiY = (int)dpiY * multiplier;

                //Set Render target to a larger image size
                var RenderTarget = new RenderTargetBitmap(width2 * multiplier, height2 * multiplier, 
                    RenderDpiX, RenderDpiY, PixelFormats.Pbgra32);

                //Visual brush to act like a pen
                VisualBrush VBrush = new VisualBrush(_quavivanViewport3D);
                // Uniform keeps the viewport's aspect ratio inside the rectangle.
                VBrush.Stretch = Stretch.Uniform;
                VBrush.TileMode = TileMode.None;

                //Create rectangle to draw image onto
                Rectangle Rectangle = new Rectangle();
                Rectangle.Width = width2;
                Rectangle.Height = height2;

                System.Windows.Media.Brush Background = System.Windows.Media.Brushes.White;
                Rectangle.Fill = Background;
                // The rectangle is not in a visual tree, so Arrange must give it a size before it
                // can render.
                Rectangle.Arrange(new Rect(0, 0, width2, height2));
                // The white pass is drawn first so that areas the brush leaves uncovered stay
                // white.
                RenderTarget.Render(Rectangle);

                //fill with paintbrush and render to target
                Rectangle.Fill = (VBrush);
                Rectangle.Arrange(new Rect(0, 0, width2, height2));
                RenderOptions.SetEdgeMode(RenderTarget, EdgeMode.Aliased);
                RenderOptions.SetBitmapScalingMode(RenderTarget, BitmapScalingMode.HighQuality);
                RenderTarget.Render(Rectangle);

                brush = VBrush;
                width = width2;
                height = height2;
                // The bytes come from the brush, not from RenderTarget.
                result = GraphicsHelper.Imaging.SaveByteArray(brush, width, height, imageWidth, imageHeight, quality);

                return result;

            }
            catch (Exception error)
            {
                // Failures are only written to the console.
                Console.WriteLine(string.Format("{0}\n{1}", "GetThumbnailImage", error.Message));
                return result;
            }

        }


    }


}
