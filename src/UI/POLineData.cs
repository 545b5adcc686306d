/*
 * Holds one purchase order line as a set of string properties. Each property is backed by a
 * private field that starts empty, so unset values read as empty strings, not null.
 */
namespace PurchaseManager.UI
{
	/// <summary>class to hold PO Line info</summary>
	public class POLineData
	{
		/// <summary>
		/// The empty constructor lets callers create a line and then fill it through the property
		/// setters.
		/// </summary>
		public POLineData() { }

		/// <summary>
		/// The property is named ModifiedDateTimeTxt while its field is _ModifiedDateTime, so code
		/// that refers to the property must use the Txt name.
		/// </summary>
		private string _ModifiedDateTime = string.Empty;
		public string ModifiedDateTimeTxt { get { return _ModifiedDateTime; } set { _ModifiedDateTime = value; } }
		private string _ItemNumber = string.Empty;
		public string ItemNumber { get { return _ItemNumber; } set { _ItemNumber = value; } }
		private string _Qty = string.Empty;
		public string Qty { get { return _Qty; } set { _Qty = value; } }
		private string _Color = string.Empty;
		public string Color { get { return _Color; } set { _Color = value; } }
		private string _DeliveryDate = string.Empty;
		public string DeliveryDate { get { return _DeliveryDate; } set { _DeliveryDate = value; } }
		private string _LineStatus = string.Empty;
		public string LineStatus { get { return _LineStatus; } set { _LineStatus = value; } }
		private string _VendorAccount = string.Empty;
		public string VendorAccount { get { return _VendorAccount; } set { _VendorAccount = value; } }
		private string _PONumber = string.Empty;
		public string PONumber { get { return _PONumber; } set { _PONumber = value; } }
		private string _Warehouse = string.Empty;
		public string Warehouse { get { return _Warehouse; } set { _Warehouse = value; } }
		/// <summary>
		/// This is kept apart from DeliveryDate, so one line can hold both dates at once.
		/// </summary>
		private string _ConfirmedDeliveryDate = string.Empty;
		public string ConfirmedDeliveryDate { get { return _ConfirmedDeliveryDate; } set { _ConfirmedDeliveryDate = value; } }

	}
}
