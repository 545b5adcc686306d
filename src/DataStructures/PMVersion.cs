/*
 * Holds one application version row as plain settable values, with each text column starting as
 * empty text and ID as 0 until assigned.
 */
namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// A Purchase Manager application version row.
    /// </summary>
    public class PMVersion
    {
        public string Application_Version { get; set; } = string.Empty;
        public int ID { get; set; }
        public string User { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
        public string Alpha { get; set; } = string.Empty;
        /// <summary>
        /// Dates, file names and sizes are kept as text, so nothing here parses or checks them.
        /// </summary>
        public string Application_Updated { get; set; } = string.Empty;
        public string Previous_Filename { get; set; } = string.Empty;
        public string Application_Filename { get; set; } = string.Empty;
        public string Application_Update_Size { get; set; } = string.Empty;
    }
}
