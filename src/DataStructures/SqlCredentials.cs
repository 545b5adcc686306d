/*
 * Holds the SQL server connection settings as a singleton whose values are decrypted once, when
 * the type initializes. Every backing field is static, so the instance properties read and write
 * one shared copy, and a value set through any property is seen by every user of Instance.
 */
namespace PurchaseManager.DataStructures
{
    //Container for all hidden credentials necessary to access the SQL server(s)
    public class SQLCredentials
    {
        private static readonly SQLCredentials _Instance = new SQLCredentials();

        /// <summary>
        /// Static initializers run in textual order, so the salt must stay declared before the
        /// fields that pass it as their decryption key.
        /// </summary>
        private static string _Salt = PlayDesignerData.UTILITIES.Security.Decrypt("<ENCRYPTED_SALT>", "<SALT_KEY>"); 
        
        //Credentials for the primary (Database) and secondary (Internal) databases
        private static string _Server = PlayDesignerData.UTILITIES.Security.Decrypt(@"", _Salt);
        private static string _Database = PlayDesignerData.UTILITIES.Security.Decrypt(@"", _Salt);
        private static string _UID_Database = PlayDesignerData.UTILITIES.Security.Decrypt(@"", _Salt);
        private static string _Password_Database = PlayDesignerData.UTILITIES.Security.Decrypt(@"", _Salt);
        private static string _UID_Internal = PlayDesignerData.UTILITIES.Security.Decrypt(@"", _Salt);
        private static string _Password_Internal = PlayDesignerData.UTILITIES.Security.Decrypt(@"", _Salt);


        /// <summary>
        /// Private, so Instance is the only object of this class.
        /// </summary>
        private SQLCredentials()
        {
            
        }

        public static SQLCredentials Instance
        {
            get { return _Instance; }
        }

        #region Properties

        /// <summary>
        /// Setting the salt after initialization does not decrypt the other values again.
        /// </summary>
        public string Salt
        {
            get { return _Salt; }
            set { _Salt = value; }
        }

        public string Server
        {
            get { return _Server; }
            set { _Server = value; }
        }

        public string Database
        {
            get { return _Database; }
            set { _Database = value; }
        }

        public string UID_Database
        {
            get { return _UID_Database; }
            set { _UID_Database = value; }
        }

        public string Password_Database
        {
            get { return _Password_Database; }
            set { _Password_Database = value; }
        }

        public string UID_Internal
        {
            get { return _UID_Internal; }
            set { _UID_Internal = value; }
        }

        public string Password_Internal
        {
            get { return _Password_Internal; }
            set { _Password_Internal = value; }
        }
        #endregion
    }
}
