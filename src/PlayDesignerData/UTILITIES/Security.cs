namespace PlayDesignerData.UTILITIES
{
    /// <summary>
    /// The PlayDesigner name of the cipher. It holds no cipher of its own: each call is handed on
    /// to PurchaseManager.Utilities.Security, so both names encrypt and decrypt alike.
    /// </summary>
    public static class Security
    {
        public static string Encrypt(string text, string salt)
        {
            return PurchaseManager.Utilities.Security.Encrypt(text, salt);
        }

        public static string Decrypt(string text, string salt)
        {
            return PurchaseManager.Utilities.Security.Decrypt(text, salt);
        }
    }
}
