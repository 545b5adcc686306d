/*
 * Holds the four text values that name one MySQL server, database and sign-in; each starts empty,
 * and the class neither checks them nor builds a connection string.
 */
namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// Server, database and sign-in of one MySQL connection.
    /// </summary>
    public class MySQLConnectionData
    {
        private string _Server = string.Empty;
        public string Server { get { return _Server; } set { _Server = value; } }

        private string _Database = string.Empty;
        public string Database { get { return _Database; } set { _Database = value; } }

        private string _UID = string.Empty;
        public string UID { get { return _UID; } set { _UID = value; } }

        private string _Password = string.Empty;
        public string Password { get { return _Password; } set { _Password = value; } }
    }
}
