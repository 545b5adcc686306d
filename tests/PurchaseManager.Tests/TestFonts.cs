using System.IO;
using PdfSharp.Fonts;

namespace PurchaseManager.Tests
{
    // PDFsharp finds no fonts on Linux by itself: the PDF tests draw with Debian's Liberation and DejaVu fonts
    // (installed by tests/run-tests.sh) in place of the Windows fonts that the program names.
    public class TestFonts : IFontResolver
    {
        static readonly object Lock = new object();

        public static void Use()
        {
            lock (Lock)
            {
                if (GlobalFontSettings.FontResolver == null)
                    GlobalFontSettings.FontResolver = new TestFonts();
            }
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
        {
            string style = isBold && isItalic ? "BoldItalic" : isBold ? "Bold" : isItalic ? "Italic" : "Regular";
            string family = familyName.ToLowerInvariant().Contains("courier") ? "LiberationMono" : "LiberationSans";
            return new FontResolverInfo($"{family}-{style}");
        }

        public byte[] GetFont(string faceName)
        {
            return File.ReadAllBytes($"/usr/share/fonts/truetype/liberation/{faceName}.ttf");
        }
    }
}
