/*
 * Holds the delivery details of one purchase as two parallel sets of strings: the main delivery
 * name, address and contact with notes, and a second set with the same fields under an MK prefix.
 * Every backing field is public as well as its property. Because each property only passes the
 * value through, writing the field and writing the property have the same effect. All fields start
 * as empty strings and are stored without trimming or checks.
 */
namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// Delivery address of a purchase (PurchasesDelivery), with the second (MK) delivery location
    /// beside it.
    /// </summary>
    public class PurchasesDeliveryExt
    {
        /// <summary>
        /// ID and PurchaseID are separate text values, and nothing here keeps them in step.
        /// </summary>
        public string _ID = string.Empty;
        public string ID
        {
            get { return _ID; }
            set { _ID = value; }
        }
        public string _PurchaseID = string.Empty;
        public string PurchaseID
        {
            get { return _PurchaseID; }
            set { _PurchaseID = value; }
        }
        /// <summary>
        /// Date is text and is never parsed here, so any date format a caller writes is kept as is.
        /// </summary>
        public string _Date = string.Empty;
        public string Date
        {
            get { return _Date; }
            set { _Date = value; }
        }
        public string _DeliveryName = string.Empty;
        public string DeliveryName
        {
            get { return _DeliveryName; }
            set { _DeliveryName = value; }
        }
        /// <summary>
        /// Like the customer and installer records, the address uses two free-text lines plus city,
        /// state, zip and country, with no joining or validation.
        /// </summary>
        public string _DeliveryAddress1 = string.Empty;
        public string DeliveryAddress1
        {
            get { return _DeliveryAddress1; }
            set { _DeliveryAddress1 = value; }
        }
        public string _DeliveryAddress2 = string.Empty;
        public string DeliveryAddress2
        {
            get { return _DeliveryAddress2; }
            set { _DeliveryAddress2 = value; }
        }
        public string _DeliveryCity = string.Empty;
        public string DeliveryCity
        {
            get { return _DeliveryCity; }
            set { _DeliveryCity = value; }
        }
        public string _DeliveryState = string.Empty;
        public string DeliveryState
        {
            get { return _DeliveryState; }
            set { _DeliveryState = value; }
        }
        public string _DeliveryZip = string.Empty;
        public string DeliveryZip
        {
            get { return _DeliveryZip; }
            set { _DeliveryZip = value; }
        }
        public string _DeliveryCountry = string.Empty;
        public string DeliveryCountry
        {
            get { return _DeliveryCountry; }
            set { _DeliveryCountry = value; }
        }
        public string _DeliveryContactName = string.Empty;
        public string DeliveryContactName
        {
            get { return _DeliveryContactName; }
            set { _DeliveryContactName = value; }
        }
        /// <summary>
        /// The phone number is stored exactly as entered.
        /// </summary>
        public string _DeliveryContactPhone = string.Empty;
        public string DeliveryContactPhone
        {
            get { return _DeliveryContactPhone; }
            set { _DeliveryContactPhone = value; }
        }
        /// <summary>
        /// Only the main delivery has a notes field; the MK set below has none.
        /// </summary>
        public string _DeliveryNotes = string.Empty;
        public string DeliveryNotes
        {
            get { return _DeliveryNotes; }
            set { _DeliveryNotes = value; }
        }
        /// <summary>
        /// The MK fields mirror the main delivery fields one for one, except for notes. No method
        /// here copies one set into the other, so code that does must map each pair by name.
        /// </summary>
        public string _MKDeliveryName = string.Empty;
        public string MKDeliveryName
        {
            get { return _MKDeliveryName; }
            set { _MKDeliveryName = value; }
        }
        public string _MKDeliveryAddress1 = string.Empty;
        public string MKDeliveryAddress1
        {
            get { return _MKDeliveryAddress1; }
            set { _MKDeliveryAddress1 = value; }
        }
        public string _MKDeliveryAddress2 = string.Empty;
        public string MKDeliveryAddress2
        {
            get { return _MKDeliveryAddress2; }
            set { _MKDeliveryAddress2 = value; }
        }
        public string _MKDeliveryCity = string.Empty;
        public string MKDeliveryCity
        {
            get { return _MKDeliveryCity; }
            set { _MKDeliveryCity = value; }
        }
        public string _MKDeliveryState = string.Empty;
        public string MKDeliveryState
        {
            get { return _MKDeliveryState; }
            set { _MKDeliveryState = value; }
        }
        public string _MKDeliveryZip = string.Empty;
        public string MKDeliveryZip
        {
            get { return _MKDeliveryZip; }
            set { _MKDeliveryZip = value; }
        }
        public string _MKDeliveryCountry = string.Empty;
        public string MKDeliveryCountry
        {
            get { return _MKDeliveryCountry; }
            set { _MKDeliveryCountry = value; }
        }
        public string _MKDeliveryContactName = string.Empty;
        public string MKDeliveryContactName
        {
            get { return _MKDeliveryContactName; }
            set { _MKDeliveryContactName = value; }
        }
        /// <summary>
        /// Like the main contact phone, this is free text with no checks.
        /// </summary>
        public string _MKDeliveryContactPhone = string.Empty;
        public string MKDeliveryContactPhone
        {
            get { return _MKDeliveryContactPhone; }
            set { _MKDeliveryContactPhone = value; }
        }
    }
}
