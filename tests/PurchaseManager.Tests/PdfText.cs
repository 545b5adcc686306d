/*
 * Runs pdftotext on a saved PDF and returns what it prints, so tests can look for strings in the
 * document.
 */
using System.Diagnostics;

namespace PurchaseManager.Tests
{
    // Reads a PDF's text back with poppler's pdftotext (installed by tests/run-tests.sh).
    public static class PdfText
    {
        public static string Read(string path)
        {
            // The trailing "-" sends the text to standard output. Redirecting it needs
            // UseShellExecute false.
            var start = new ProcessStartInfo("pdftotext", $"-layout \"{path}\" -") { RedirectStandardOutput = true, UseShellExecute = false };
            using (var process = Process.Start(start))
            {
                string text = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return text;
            }
        }
    }
}
