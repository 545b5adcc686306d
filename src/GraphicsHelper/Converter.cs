using System;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace GraphicsHelper
{
    /// <summary>
    /// Conversions between colour texts, brushes, colours and image bytes.
    /// </summary>
    public static class Converter
    {
        /// <summary>
        /// Returns the solid brush of a colour text such as "#FF0080C0" (also "#RGB", "#RRGGBB" or a colour name).
        /// </summary>
        public static Brush GetBrushFromHexString(string hexString)
        {
            return new SolidColorBrush(GetColorFromHexString(hexString));
        }

        /// <summary>
        /// Returns the colour of a colour text such as "#FF0080C0" (also "#RGB", "#RRGGBB" or a colour name).
        /// </summary>
        public static Color GetColorFromHexString(string hexString)
        {
            return (Color)ColorConverter.ConvertFromString(hexString.Trim());
        }

        /// <summary>
        /// Returns the System.Drawing colour of a solid brush; any other brush gives transparent.
        /// </summary>
        public static System.Drawing.Color Convert_Brush_To_Color(Brush brush)
        {
            if (brush is SolidColorBrush solid)
                return System.Drawing.Color.FromArgb(solid.Color.A, solid.Color.R, solid.Color.G, solid.Color.B);

            return System.Drawing.Color.Transparent;
        }

        /// <summary>
        /// Decodes image bytes (PNG, JPEG, BMP...) into an image source; null or empty bytes give null.
        /// </summary>
        public static ImageSource ByteToImage(byte[] imageData)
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
    }

    /// <summary>
    /// The extension form of the Converter methods: "#FF0080C0".GetBrushFromHexString().
    /// </summary>
    public static class ConverterExtensions
    {
        public static Brush GetBrushFromHexString(this string hexString)
        {
            return Converter.GetBrushFromHexString(hexString);
        }
    }
}
