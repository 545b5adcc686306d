/*
 * Holds one quote as plain data: its number, type, origin and date, the company, sales contact and
 * designer, the project's name, number, type and place, notes, five money figures and an active
 * marker, plus the list of line items. Every value other than ID and LineItems is a string that
 * starts empty, and no member parses or checks it. LineItems starts as an empty list, so a quote
 * built without items still has a list to loop over.
 */
using System.Collections.Generic;

namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// One PlayDesigner quote (PDQuotes row) with its line items. Amounts are kept as text.
    /// </summary>
    public class PDQuotesType
    {
        /// <summary>
        /// Starts at 0 rather than -1, so a new quote's ID reads as 0 until set.
        /// </summary>
        private int _ID = 0;
        public int ID { get { return _ID; } set { _ID = value; } }

        private string _QuoteNumber = string.Empty;
        public string QuoteNumber { get { return _QuoteNumber; } set { _QuoteNumber = value; } }

        private string _QuoteType = string.Empty;
        public string QuoteType { get { return _QuoteType; } set { _QuoteType = value; } }

        private string _QuoteOrigin = string.Empty;
        public string QuoteOrigin { get { return _QuoteOrigin; } set { _QuoteOrigin = value; } }

        private string _QuoteDate = string.Empty;
        public string QuoteDate { get { return _QuoteDate; } set { _QuoteDate = value; } }

        private string _CompanyName = string.Empty;
        public string CompanyName { get { return _CompanyName; } set { _CompanyName = value; } }

        private string _SalesContactResponsible = string.Empty;
        public string SalesContactResponsible { get { return _SalesContactResponsible; } set { _SalesContactResponsible = value; } }

        private string _Designer = string.Empty;
        public string Designer { get { return _Designer; } set { _Designer = value; } }

        private string _ProjectName = string.Empty;
        public string ProjectName { get { return _ProjectName; } set { _ProjectName = value; } }

        private string _ProjectNumber = string.Empty;
        public string ProjectNumber { get { return _ProjectNumber; } set { _ProjectNumber = value; } }

        private string _ProjectType = string.Empty;
        public string ProjectType { get { return _ProjectType; } set { _ProjectType = value; } }

        private string _City = string.Empty;
        public string City { get { return _City; } set { _City = value; } }

        private string _State = string.Empty;
        public string State { get { return _State; } set { _State = value; } }

        private string _Zip = string.Empty;
        public string Zip { get { return _Zip; } set { _Zip = value; } }

        private string _Notes = string.Empty;
        public string Notes { get { return _Notes; } set { _Notes = value; } }

        /// <summary>
        /// The five amounts are not tied together here: TotalCost and TotalRetail are stored as
        /// given rather than summed from the others, so changing OrderCost or Freight leaves the
        /// totals as they were.
        /// </summary>
        private string _OrderRetail = string.Empty;
        public string OrderRetail { get { return _OrderRetail; } set { _OrderRetail = value; } }

        private string _OrderCost = string.Empty;
        public string OrderCost { get { return _OrderCost; } set { _OrderCost = value; } }

        private string _Freight = string.Empty;
        public string Freight { get { return _Freight; } set { _Freight = value; } }

        private string _TotalCost = string.Empty;
        public string TotalCost { get { return _TotalCost; } set { _TotalCost = value; } }

        private string _TotalRetail = string.Empty;
        public string TotalRetail { get { return _TotalRetail; } set { _TotalRetail = value; } }

        /// <summary>
        /// Active is text rather than a bool, so testing it means comparing text, and its empty
        /// starting value matches neither an on nor an off word.
        /// </summary>
        private string _Active = string.Empty;
        public string Active { get { return _Active; } set { _Active = value; } }

        private List<OrderDetail> _LineItems = new List<OrderDetail>();
        public List<OrderDetail> LineItems { get { return _LineItems; } set { _LineItems = value; } }
    }
}
