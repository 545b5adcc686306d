/*
 * Holds the version, file and path settings as auto-properties with no logic. Every string starts
 * as string.Empty and the two multipliers start at 0. The same kinds of value repeat under a base
 * name, an Internal name and an IT name, each a separate property. Versions, dates and sizes are
 * all text, so comparing them as strings orders them by characters: with ordinal comparison "10"
 * sorts before "9".
 */
namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// The application and data-file versions, update paths and points settings of the PlayDesigner application table.
    /// </summary>
    public class VersionType
    {
        public string ColorDataVersion { get; set; } = string.Empty;
        /// <summary>
        /// The multipliers are the only numeric members; left unset at 0, multiplying a price by
        /// one gives 0 rather than the price.
        /// </summary>
        public double SiteFurnishings_Multiplier { get; set; }
        public double Freestanding_Multiplier { get; set; }
        public string Points { get; set; } = string.Empty;
        public string Application_Updated { get; set; } = string.Empty;
        /// <summary>
        /// DevForceUpdate and RemoteForceUpdate are strings, not bools, so which text counts as set
        /// is up to the caller; when unset they read as an empty string.
        /// </summary>
        public string DevForceUpdate { get; set; } = string.Empty;
        /// <summary>
        /// File sizes are text too; compare them as numbers only after parsing, since as text "900"
        /// sorts after "1200".
        /// </summary>
        public string IT_Application_FileSize { get; set; } = string.Empty;
        public string Rep_Application_Filename { get; set; } = string.Empty;
        public string ComponentDataITVersion { get; set; } = string.Empty;
        public string FillerDataITVersion { get; set; } = string.Empty;
        public string ColorDataITVersion { get; set; } = string.Empty;
        public string Rep_Application_FileSize { get; set; } = string.Empty;
        public string MateTypeRulesITVersion { get; set; } = string.Empty;
        public string ReplacementLogITVersion { get; set; } = string.Empty;
        public string ComponentDataVersion { get; set; } = string.Empty;
        public string RevisionNotesVersion { get; set; } = string.Empty;
        public string CustomDataITVersion { get; set; } = string.Empty;
        public string RotoDataITVersion { get; set; } = string.Empty;
        public string FreightDataVersion { get; set; } = string.Empty;
        public string AXDataITVersion { get; set; } = string.Empty;
        public string FillerDataVersion { get; set; } = string.Empty;
        /// <summary>
        /// The four Launcher members describe one file together; nothing here keeps the version,
        /// date, name and size consistent with each other.
        /// </summary>
        public string Launcher_Version { get; set; } = string.Empty;
        public string Launcher_Date { get; set; } = string.Empty;
        public string Launcher_Filename { get; set; } = string.Empty;
        public string Launcher_FileSize { get; set; } = string.Empty;
        public string MateTypeRulesVersion { get; set; } = string.Empty;
        /// <summary>
        /// Paths are stored as given; no separator is added, so joining one with a filename is left
        /// to the caller.
        /// </summary>
        public string Internal_XML_Path { get; set; } = string.Empty;
        public string IT_XML_Path { get; set; } = string.Empty;
        public string Update_Path_Internal { get; set; } = string.Empty;
        public string ReplacementLogVersion { get; set; } = string.Empty;
        public string Update_Path_IT { get; set; } = string.Empty;
        public string AXDataVersion { get; set; } = string.Empty;
        /// <summary>
        /// Setting an Internal or IT member leaves the matching base member and the other variant
        /// untouched.
        /// </summary>
        public string Internal_Application_Version { get; set; } = string.Empty;
        public string Internal_Alpha { get; set; } = string.Empty;
        public string Rep_Application_Version { get; set; } = string.Empty;
        public string Application_Alpha { get; set; } = string.Empty;
        public string Rep_Application_Date { get; set; } = string.Empty;
        public string Internal_Application_Date { get; set; } = string.Empty;
        public string Internal_Application_Filename { get; set; } = string.Empty;
        public string Internal_Application_FileSize { get; set; } = string.Empty;
        public string ComponentDataInternalVersion { get; set; } = string.Empty;
        public string FreightDataInternalVersion { get; set; } = string.Empty;
        public string FillerDataInternalVersion { get; set; } = string.Empty;
        public string ColorDataInternalVersion { get; set; } = string.Empty;
        public string MateTypeRulesInternalVersion { get; set; } = string.Empty;
        public string ReplacementLogInternalVersion { get; set; } = string.Empty;
        public string CustomDataInternalVersion { get; set; } = string.Empty;
        public string RotoDataInternalVersion { get; set; } = string.Empty;
        public string IT_Application_Version { get; set; } = string.Empty;
        public string IT_Alpha { get; set; } = string.Empty;
        public string IT_Application_Date { get; set; } = string.Empty;
        public string IT_Application_Filename { get; set; } = string.Empty;
        public string FreightDataITVersion { get; set; } = string.Empty;
        public string RemoteForceUpdate { get; set; } = string.Empty;
        public string AXDataInternalVersion { get; set; } = string.Empty;
        /// <summary>
        /// Application_Version and Application_Alpha have no Rep prefix and are separate from the
        /// Rep_ members of the same kind.
        /// </summary>
        public string Application_Version { get; set; } = string.Empty;
        public string CustomDataVersion { get; set; } = string.Empty;
        public string RotoDataVersion { get; set; } = string.Empty;
        public string Library_Version { get; set; } = string.Empty;
        public string Library_Filename { get; set; } = string.Empty;
        public string Library_Date { get; set; } = string.Empty;
        /// <summary>
        /// Library_Update_Size and LibraryUpdate_Update_Size are different properties that differ
        /// only in their underscores; binding to the wrong one reads the other value without any
        /// error.
        /// </summary>
        public string Library_Update_Size { get; set; } = string.Empty;
        public string LibraryUpdate_Version { get; set; } = string.Empty;
        public string LibraryUpdate_Filename { get; set; } = string.Empty;
        public string LibraryUpdate_Date { get; set; } = string.Empty;
        public string LibraryUpdate_Update_Size { get; set; } = string.Empty;
    }
}
