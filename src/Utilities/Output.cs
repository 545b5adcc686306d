/*
 * Keeps one shared instance holding a fixed document, writes that document to a file as XPS
 * through Generator, and formats amounts as currency text. Each conversion call writes the same
 * document.
 */
using System;
using System.IO;
using System.Windows;


namespace PurchaseManager.Utilities
{
	public class Output
	{
        private System.Windows.Documents.FixedDocument _outputDocument = new System.Windows.Documents.FixedDocument();
        /// <summary>
        /// Created once when the type is initialized, so every caller reaches this same instance
        /// and document.
        /// </summary>
        private static readonly Output _Instance = new Output();

        //  Flags singleton class as private
        private Output() { }

		#region Accessor Methods

        public static Output Instance
        {
            get { return _Instance; }
        }

		#endregion Accessor Methods

        #region XPS Methods

        public bool ConvertOutputDocToXPS(string outputPath)
        {
            //  Convert all FixedPages to XPS
            try
            {
                // File.Create replaces an existing file; if it is locked, the exception reaches
                // the outer catch and its in-use message.
                using (FileStream fs = File.Create(outputPath))
                {
                    // Errors raised during conversion are logged here, and the method returns
                    // false after a failed conversion.
                    try
                    {
	                    Generator.ConvertToXps(_outputDocument, fs);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(string.Format("{0}", ex.Message));
                        return false;
                    }
                }
            }
            catch (Exception)
            {
                MessageBox.Show("Please ensure the XPS file is not in use.", "Error Writing XPS File");
                return false;
            }

            return true;
        }
        
        #endregion XPS Methods
        
        #region Format methods
        public string FormatCurrency(double currency)
        {
	        // The 0.00 format rounds to two places and keeps them, so 3.456 gives "$ 3.46" plus a
	        // newline, and -2.5 gives "$ -2.50".
	        return $"$ {currency:0.00}\n";
        }
        #endregion
    }
}
