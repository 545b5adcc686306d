/*
 * Holds one distributor contact as plain get/set string properties over private fields, with no
 * behaviour or checks. It links to its company through both Company_ID and Company_Name, kept as
 * separate values that this class never reconciles. It also carries a main address block and a
 * mail-to block side by side. Every field starts as string.Empty, so a fresh contact has no
 * company link and an Active that is neither "1" nor "0".
 */
namespace SQLTables
{
    /// <summary>
    /// Contact person of a distributor company (DistributorContacts table). Active is "1" or "0".
    /// </summary>
    public class DistributorContact
    {
        #region Private Members

        private string _ID = string.Empty;
        private string _Contact_First_Name = string.Empty;
        private string _Contact_Last_Name = string.Empty;
        /// <summary>
        /// Company_Name and Company_ID are set independently, and changing one leaves the other as
        /// it was, so the two can disagree.
        /// </summary>
        private string _Company_Name = string.Empty;
        private string _Company_ID = string.Empty;
        private string _Territory = string.Empty;
        private string _Contact_Address = string.Empty;
        /// <summary>
        /// The second address line carries a Tb suffix, unlike the Line2 fields of
        /// DistributorCompany, so code that maps between the two classes must use each name as it
        /// stands.
        /// </summary>
        private string _Contact_AddressLine2Tb = string.Empty;
        private string _Contact_City = string.Empty;
        private string _Contact_State = string.Empty;
        private string _Contact_Zip = string.Empty;
        private string _Contact_Country = string.Empty;
        /// <summary>
        /// The mail-to block starts empty and is never filled from the main address fields above.
        /// </summary>
        private string _Contact_MailTo_Address = string.Empty;
        private string _Contact_MailTo_AddressLine2Tb = string.Empty;
        private string _Contact_MailTo_City = string.Empty;
        private string _Contact_MailTo_State = string.Empty;
        private string _Contact_MailTo_Zip = string.Empty;
        private string _Contact_MailTo_Country = string.Empty;
        private string _Contact_Phone = string.Empty;
        private string _Contact_Fax = string.Empty;
        private string _Contact_Cell = string.Empty;
        private string _Contact_Email = string.Empty;
        private string _Contact_Position = string.Empty;
        private string _Contact_Notes = string.Empty;
        /// <summary>
        /// Department and Contact_Position are separate free-text fields, and neither is checked
        /// against a fixed list.
        /// </summary>
        private string _Department = string.Empty;
        /// <summary>
        /// AuthCode is stored and returned exactly as given, with no format or length check.
        /// </summary>
        private string _AuthCode = string.Empty;
        /// <summary>
        /// Active starts as string.Empty, so a test for "1" and a test for "0" both fail until a
        /// caller sets it.
        /// </summary>
        private string _Active = string.Empty;

        #endregion

        #region Public Properties

        public string ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        public string Contact_First_Name
        {
            get { return _Contact_First_Name; }
            set { _Contact_First_Name = value; }
        }

        public string Contact_Last_Name
        {
            get { return _Contact_Last_Name; }
            set { _Contact_Last_Name = value; }
        }

        public string Company_Name
        {
            get { return _Company_Name; }
            set { _Company_Name = value; }
        }

        public string Company_ID
        {
            get { return _Company_ID; }
            set { _Company_ID = value; }
        }

        public string Territory
        {
            get { return _Territory; }
            set { _Territory = value; }
        }

        public string Contact_Address
        {
            get { return _Contact_Address; }
            set { _Contact_Address = value; }
        }

        public string Contact_AddressLine2Tb
        {
            get { return _Contact_AddressLine2Tb; }
            set { _Contact_AddressLine2Tb = value; }
        }

        public string Contact_City
        {
            get { return _Contact_City; }
            set { _Contact_City = value; }
        }

        public string Contact_State
        {
            get { return _Contact_State; }
            set { _Contact_State = value; }
        }

        public string Contact_Zip
        {
            get { return _Contact_Zip; }
            set { _Contact_Zip = value; }
        }

        public string Contact_Country
        {
            get { return _Contact_Country; }
            set { _Contact_Country = value; }
        }

        public string Contact_MailTo_Address
        {
            get { return _Contact_MailTo_Address; }
            set { _Contact_MailTo_Address = value; }
        }

        public string Contact_MailTo_AddressLine2Tb
        {
            get { return _Contact_MailTo_AddressLine2Tb; }
            set { _Contact_MailTo_AddressLine2Tb = value; }
        }

        public string Contact_MailTo_City
        {
            get { return _Contact_MailTo_City; }
            set { _Contact_MailTo_City = value; }
        }

        public string Contact_MailTo_State
        {
            get { return _Contact_MailTo_State; }
            set { _Contact_MailTo_State = value; }
        }

        public string Contact_MailTo_Zip
        {
            get { return _Contact_MailTo_Zip; }
            set { _Contact_MailTo_Zip = value; }
        }

        public string Contact_MailTo_Country
        {
            get { return _Contact_MailTo_Country; }
            set { _Contact_MailTo_Country = value; }
        }

        public string Contact_Phone
        {
            get { return _Contact_Phone; }
            set { _Contact_Phone = value; }
        }

        public string Contact_Fax
        {
            get { return _Contact_Fax; }
            set { _Contact_Fax = value; }
        }

        public string Contact_Cell
        {
            get { return _Contact_Cell; }
            set { _Contact_Cell = value; }
        }

        public string Contact_Email
        {
            get { return _Contact_Email; }
            set { _Contact_Email = value; }
        }

        public string Contact_Position
        {
            get { return _Contact_Position; }
            set { _Contact_Position = value; }
        }

        public string Contact_Notes
        {
            get { return _Contact_Notes; }
            set { _Contact_Notes = value; }
        }

        /// <summary>
        /// This is a plain pass-through, with no effect on any other field.
        /// </summary>
        public string Department
        {
            get { return _Department; }
            set { _Department = value; }
        }

        public string AuthCode
        {
            get { return _AuthCode; }
            set { _AuthCode = value; }
        }

        /// <summary>
        /// This returns whatever text was stored, so readers must handle the empty default as well
        /// as "1" and "0".
        /// </summary>
        public string Active
        {
            get { return _Active; }
            set { _Active = value; }
        }

        #endregion
    }
}
