/*
 * Holds one quote line as three plain properties with no checks; the strings start empty and Qty
 * starts at 0.
 */
namespace SQLTables
{
    /// <summary>
    /// One item line (part number, description and quantity) of a freight quote.
    /// </summary>
    public class ListItemDetail
    {
        #region Private Members

        private string _PartNumber = string.Empty;
        private string _Description = string.Empty;
        /// <summary>
        /// Qty is a double, so fractional quantities are kept as given, and nothing here rejects
        /// zero or negative values.
        /// </summary>
        private double _Qty = 0;

        #endregion

        #region Public Properties

        public string PartNumber
        {
            get { return _PartNumber; }
            set { _PartNumber = value; }
        }

        public string Description
        {
            get { return _Description; }
            set { _Description = value; }
        }

        public double Qty
        {
            get { return _Qty; }
            set { _Qty = value; }
        }

        #endregion
    }
}
