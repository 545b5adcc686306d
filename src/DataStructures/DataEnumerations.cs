namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// Names used as keys into the settings read from the application table.
    /// </summary>
    public static class DataEnumerations
    {
        /// <summary>
        /// Keys of MainWindow.SurchargeInformation.
        /// </summary>
        public enum SurchargeOptions
        {
            SurchargePercentage
        }
    }
}
