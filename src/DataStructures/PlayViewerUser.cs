/*
 * Holds one user record: contact and postal details, location fields tied to an IP, four mailing
 * opt-in flags, a message, a filename and an active flag. Each property reads and writes its own
 * backing field with no validation. String fields start empty; of the flags, Promotions and Active
 * start on and Mail, Drawings and Catalog start off. DateTime is the one computed member: it
 * parses the stored Date text through StringHelper on each read and has no setter, so changing the
 * date means assigning Date.
 */
using System;

using StringHelper;

namespace PurchaseManager.DataStructures
{
    public class PlayViewerUser
    {
        #region private string
        private string _UserID = string.Empty;
        private string _Date = string.Empty;
        private string _FirstName = string.Empty;
        private string _LastName = string.Empty;
        private string _Email = string.Empty;
        private string _Address = string.Empty;
        private string _City = string.Empty;
        private string _State = string.Empty;
        private string _ZipCode = string.Empty;
        private string _Country = string.Empty;
        private string _Cypher = string.Empty;
        private string _IP = string.Empty;
        private string _IP_HostName = string.Empty;
        private string _IP_City = string.Empty;
        private string _IP_State = string.Empty;
        private string _IP_Country = string.Empty;
        #endregion private string
        #region private bool
        /// <summary>
        /// Promotions starts true, so a new user counts as opted in to promotions until a caller
        /// sets it false; the other three flags start false.
        /// </summary>
        private bool _Promotions = true;
        private bool _Mail = false;
        private bool _Drawings = false;
        private bool _Catalog = false;
        #endregion private bool
        #region private string
        private string _Message = string.Empty;
        private string _Filename = string.Empty;
        #endregion private string
        #region private bool
        /// <summary>
        /// Active starts true, so a newly built record is active unless a caller clears it.
        /// </summary>
        private bool _Active = true;
        #endregion private bool
        #region public string
        public int ID { get; set; } // Automatically Incremented ID - made by SQLTables.
        public string UserID
        {
            get { return _UserID; }
            set { _UserID = value; }
        }
        public string Date
        {
            get { return _Date; }
            set { _Date = value; }
        }
        /// <summary>
        /// Read-only and recomputed on every get, so it follows the current Date text; no parsed
        /// value is cached.
        /// </summary>
        public DateTime DateTime
        {
            get
            {
                // An empty Date skips the converter and yields default(DateTime), which is
                // midnight on 1 January 0001. Only an exactly empty string is caught, so a null or
                // whitespace Date is still passed to Strings.ConvertStringToDateTime.
                if (Date != string.Empty) return Strings.ConvertStringToDateTime(Date);
                else return default(DateTime);
            }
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
        public string Email
        {
            get { return _Email; }
            set { _Email = value; }
        }
        public string Address
        {
            get { return _Address; }
            set { _Address = value; }
        }
        public string City
        {
            get { return _City; }
            set { _City = value; }
        }
        public string State
        {
            get { return _State; }
            set { _State = value; }
        }
        public string ZipCode
        {
            get { return _ZipCode; }
            set { _ZipCode = value; }
        }
        public string Country
        {
            get { return _Country; }
            set { _Country = value; }
        }
        /// <summary>
        /// Cypher is stored and returned exactly as assigned; this class does no encoding or
        /// checking of it.
        /// </summary>
        public string Cypher
        {
            get { return _Cypher; }
            set { _Cypher = value; }
        }
        /// <summary>
        /// IP and the IP_ fields are kept apart from the postal address fields; nothing here fills
        /// one set from the other.
        /// </summary>
        public string IP
        {
            get { return _IP; }
            set { _IP = value; }
        }
        public string IP_HostName
        {
            get { return _IP_HostName; }
            set { _IP_HostName = value; }
        }
        public string IP_City
        {
            get { return _IP_City; }
            set { _IP_City = value; }
        }
        public string IP_State
        {
            get { return _IP_State; }
            set { _IP_State = value; }
        }
        public string IP_Country
        {
            get { return _IP_Country; }
            set { _IP_Country = value; }
        }
        #endregion public string
        #region public bool
        public bool Promotions
        {
            get { return _Promotions; }
            set { _Promotions = value; }
        }
        public bool Mail
        {
            get { return _Mail; }
            set { _Mail = value; }
        }
        public bool Drawings
        {
            get { return _Drawings; }
            set { _Drawings = value; }
        }
        public bool Catalog
        {
            get { return _Catalog; }
            set { _Catalog = value; }
        }
        #endregion public bool
        #region public string
        public string Message
        {
            get { return _Message; }
            set { _Message = value; }
        }
        public string Filename
        {
            get { return _Filename; }
            set { _Filename = value; }
        }
        #endregion public string
        #region public bool
        public bool Active
        {
            get { return _Active; }
            set { _Active = value; }
        }
        #endregion public bool
    }
}
