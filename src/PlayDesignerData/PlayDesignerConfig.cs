using System;

namespace PlayDesignerData
{
    /// <summary>
    /// The PlayDesigner settings the program reads: the SFTP host and the specifications server's
    /// account, each encrypted, the salt they are decrypted with, and the hardware text that
    /// Hardware.GetHardwareInfo writes in. The encrypted values stay hidden; nothing here decodes
    /// them.
    /// </summary>
    public class PlayDesignerConfig
    {
        #region Properties
        /// <summary>
        /// The encrypted SFTP host, the same cipher text the launcher decrypts with this salt.
        /// </summary>
        public String SFTP_Host
        {
            get { return _SFTP_Host; }
            set { _SFTP_Host = value; }
        }
        public String SPECS_SFTP_Username
        {
            get { return _SPECS_SFTP_Username; }
            set { _SPECS_SFTP_Username = value; }
        }
        public String SPECS_SFTP_Password
        {
            get { return _SPECS_SFTP_Password; }
            set { _SPECS_SFTP_Password = value; }
        }
        /// <summary>
        /// The salt of the encrypted settings: unless one is set, the program's own
        /// (GALMELIN_Quavivan.Salt), with which the same cipher texts are decrypted elsewhere.
        /// </summary>
        public String Salt
        {
            get { return _Salt ?? PurchaseManager.Utilities.GALMELIN_Quavivan.Salt; }
            set { _Salt = value; }
        }
        public String CPUproperties
        {
            get { return _CPUproperties; }
            set { _CPUproperties = value; }
        }
        public String HDDproperties
        {
            get { return _HDDproperties; }
            set { _HDDproperties = value; }
        }
        #endregion

        #region Fields
        private String _SFTP_Host = "MB/cdhtu4ZmdUf7TDBcRV2LEu7l9IzoPGyJLylkBDy4=";
        private String _SPECS_SFTP_Username = "<ENCRYPTED_SFTP_USERNAME>";
        private String _SPECS_SFTP_Password = "<ENCRYPTED_SFTP_PASSWORD>";
        private String _Salt = null;
        private String _CPUproperties = string.Empty;
        private String _HDDproperties = string.Empty;
        #endregion
    }
}
