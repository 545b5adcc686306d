/*
 * Holds one freight entry for a purchase, linked to it by PurchaseID. Every value, including the
 * date and the quoted amount, is kept as a string that starts empty.
 */
namespace PurchaseManager.Tables
{
    public class PurchasesFreight
    {
		/// <summary>
		/// The backing fields are public, so callers can read or write either the field or its
		/// property and get the same value.
		/// </summary>
		public string _ID = string.Empty;
		public string ID { get { return _ID; } set { _ID = value; } }


		public string _PurchaseID = string.Empty;
		public string PurchaseID { get { return _PurchaseID; } set { _PurchaseID = value; } }


		public string _Carrier = string.Empty;
		public string Carrier { get { return _Carrier; } set { _Carrier = value; } }


		public string _Date = string.Empty;
		public string Date { get { return _Date; } set { _Date = value; } }


		/// <summary>
		/// The amount is stored as text, so its format is whatever the setter receives.
		/// </summary>
		public string _QuotedAmount = string.Empty;
		public string QuotedAmount { get { return _QuotedAmount; } set { _QuotedAmount = value; } }


		public string _Notes = string.Empty;
		public string Notes { get { return _Notes; } set { _Notes = value; } }
	}
}
