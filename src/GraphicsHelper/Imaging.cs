using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace GraphicsHelper
{
    /// <summary>
    /// Loading and saving of images as bytes.
    /// </summary>
    public static class Imaging
    {
        /// <summary>
        /// Decodes image bytes into a bitmap; null or empty bytes give null.
        /// </summary>
        public static BitmapSource LoadImage(byte[] imageData)
        {
            if (imageData == null || imageData.Length == 0)
                return null;

            BitmapImage image = new BitmapImage();
            using (MemoryStream stream = new MemoryStream(imageData))
            {
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
            }
            image.Freeze();
            return image;
        }

        /// <summary>
        /// Renders the brush over a width x height area, scales the result to imageWidth x imageHeight
        /// and returns it as JPEG bytes; quality runs from 0 to 1 (0.4 = JPEG quality 40).
        /// </summary>
        public static byte[] SaveByteArray(Brush brush, int width, int height, int imageWidth, int imageHeight, double quality)
        {
            Rectangle rectangle = new Rectangle() { Width = width, Height = height, Fill = brush };
            rectangle.Measure(new Size(width, height));
            rectangle.Arrange(new Rect(0, 0, width, height));

            RenderTargetBitmap render = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            render.Render(rectangle);

            BitmapSource scaled = new TransformedBitmap(render, new ScaleTransform((double)imageWidth / width, (double)imageHeight / height));

            JpegBitmapEncoder encoder = new JpegBitmapEncoder();
            encoder.QualityLevel = Math.Max(1, Math.Min(100, (int)Math.Round(quality * 100)));
            encoder.Frames.Add(BitmapFrame.Create(scaled));

            using (MemoryStream stream = new MemoryStream())
            {
                encoder.Save(stream);
                return stream.ToArray();
            }
        }
    }
}
