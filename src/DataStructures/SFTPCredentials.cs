namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// Host and sign-in for one SFTP connection; callers fill it from their (hidden) settings.
    /// </summary>
    public class SFTPCredentials
    {
        private string _Host = string.Empty;
        public string Host { get { return _Host; } set { _Host = value; } }

        private int _Port = 22;
        public int Port { get { return _Port; } set { _Port = value; } }

        private string _UserName = string.Empty;
        public string UserName { get { return _UserName; } set { _UserName = value; } }

        private string _Password = string.Empty;
        public string Password { get { return _Password; } set { _Password = value; } }
    }
}
