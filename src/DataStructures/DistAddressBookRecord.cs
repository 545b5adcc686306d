/*
 * Holds one address-book contact, pairing a company's identity with a person's name, role and
 * contact numbers, as plain get/set properties over private backing fields. No property validates,
 * trims or transforms what it stores, so whatever a caller assigns, including null, is read back
 * unchanged.
 */
namespace PurchaseManager.DataStructures
{
    public class DistAddressBookRecord
    {
        public int ID
        {
            get { return _ID; }
            set { _ID = value; }
        }
        public string CompanyID
        {
            get { return _CompanyID; }
            set { _CompanyID = value; }
        }
        public string CompanyName
        {
            get { return _CompanyName; }
            set { _CompanyName = value; }
        }
        public string UserName
        {
            get { return _UserName; }
            set { _UserName = value; }
        }
        public string Position
        {
            get { return _Position; }
            set { _Position = value; }
        }
        public string FirstName
        {
            get { return _FirstName; }
            set { _FirstName = value; }
        }
        public string LastName
        {
            get { return _LastName; }
            set { _LastName = value; }
        }
        public string Phone
        {
            get { return _Phone; }
            set { _Phone = value; }
        }
        public string Cell
        {
            get { return _Cell; }
            set { _Cell = value; }
        }
        public string Email
        {
            get { return _Email; }
            set { _Email = value; }
        }

        /// <summary>
        /// ID starts at -1 and every string starts at string.Empty, so a newly constructed record
        /// never returns null until a caller assigns null.
        /// </summary>
        private int _ID = -1;
        private string _CompanyID = string.Empty;
        private string _CompanyName = string.Empty;
        private string _UserName = string.Empty;
        private string _Position = string.Empty;
        private string _FirstName = string.Empty;
        private string _LastName = string.Empty;
        private string _Phone = string.Empty;
        private string _Cell = string.Empty;
        private string _Email = string.Empty;
    }
}
