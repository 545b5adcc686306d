namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// Enumerations whose names are used as keys, e.g. into MainWindow.SurchargeInformation.
    /// </summary>
    public static class DataEnumerations
    {
        public enum SurchargeOptions { SurchargePercentage }
    }
}
