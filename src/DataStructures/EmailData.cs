/*
 * Bundles one outgoing message with the server settings and credentials used to send it, and
 * reports through CanSend whether the minimum fields are filled. The sender and recipients are
 * lists of (Name, Email) tuples that callers set directly, with no parsing. CanSend reads Subject,
 * FromList and ToList afresh each time it is queried.
 */
using System.Collections.Generic;
using System.Linq;

namespace PurchaseManager.DataStructures
{
    public class EmailData
    {
        /// <summary>
        /// Each entry is a (Name, Email) value tuple; the getter returns the stored list, so adding
        /// to it changes this object.
        /// </summary>
        public List<(string Name, string Email)> ToList
        {
            get { return _ToList; }
            set { _ToList = value; }
        }
        public List<(string Name, string Email)> CCList
        {
            get { return _CCList; }
            set { _CCList = value; }
        }
        public List<(string Name, string Email)> BCCList
        {
            get { return _BCCList; }
            set { _BCCList = value; }
        }
        public List<(string Name, string Email)> FromList
        {
            get { return _FromList; }
            set { _FromList = value; }
        }
        public string Subject
        {
            get { return _Subject; }
            set { _Subject = value; }
        }
        public string Message
        {
            get { return _Message; }
            set { _Message = value; }
        }
        public bool TLS
        {
            get { return _TLS; }
            set { _TLS = value; }
        }
        public string Server
        {
            get { return _Server; }
            set { _Server = value; }
        }
        public int Port
        {
            get { return _Port; }
            set { _Port = value; }
        }
        public string Username
        {
            get { return _Username; }
            set { _Username = value; }
        }
        public string RequestingUsername
        {
            get { return _RequestingUsername; }
            set { _RequestingUsername = value; }
        }
        public string RequestingCompanyName
        {
            get { return _RequestingCompanyName; }
            set { _RequestingCompanyName = value; }
        }
        public string Password
        {
            get { return _Password; }
            set { _Password = value; }
        }
        public string Addendum
        {
            get { return _Addendum; }
            set { _Addendum = value; }
        }
        /// <summary>
        /// True only when Subject is non-empty, FromList holds exactly one entry with a non-empty
        /// Email, and the first entry of ToList has a non-empty Email; Message, CC and BCC are not
        /// checked. For example, a valid subject and ToList with two From entries still gives
        /// false.
        /// </summary>
        public bool CanSend
        {
            get
            {
                bool isComposed = false;
                if (
                    Subject != string.Empty &&
                    FromList.Count == 1 &&
                    FromList.First().Email != string.Empty &&
                    ToList.Count >= 1 &&
                    ToList.First().Email != string.Empty
                ) isComposed = true;

                return isComposed;
            }
        }

        private List<(string Name, string Email)> _ToList = new List<(string Name, string Email)>();
        private List<(string Name, string Email)> _CCList = new List<(string Name, string Email)>();
        private List<(string Name, string Email)> _BCCList = new List<(string Name, string Email)>();
        private List<(string Name, string Email)> _FromList = new List<(string Name, string Email)>();
        private string _Subject = string.Empty;
        private string _Message = string.Empty;
        /// <summary>
        /// TLS defaults to on and Port to 587, the standard SMTP submission port, while Server,
        /// Username and Password start empty.
        /// </summary>
        private bool _TLS = true;
        private string _Server = string.Empty;
        private int _Port = 587;
        private string _Username = string.Empty;
        private string _RequestingUsername = string.Empty;
        private string _RequestingCompanyName = string.Empty;
        private string _Password = string.Empty;
        private string _Addendum = string.Empty;
    }
}
