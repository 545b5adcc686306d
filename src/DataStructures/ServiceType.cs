/*
 * Holds four text fields describing one service; each auto-property starts null.
 */
namespace PurchaseManager.DataStructures
{
    public class ServiceType
    {
        public string serviceName  { get; set; }
        public string serviceDisplayName  { get; set; }
        public string serviceType  { get; set; }
        public string status  { get; set; }
    }
}
