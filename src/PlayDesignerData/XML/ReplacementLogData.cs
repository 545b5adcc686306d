/*
 * Holds one replacement entry as five string properties with no logic. Each starts as
 * string.Empty, and any value, null included, is stored exactly as given.
 */
using System;

namespace PlayDesignerData.XML
{
    /// <summary>
    /// A component of ReplacementLog.xml: a component file (Name, PartNumber, Family, FileName)
    /// and the file that replaces it.
    /// </summary>
    public class ReplacementLogData
    {
        #region Properties
        public String Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        public String PartNumber
        {
            get { return _PartNumber; }
            set { _PartNumber = value; }
        }
        public String Family
        {
            get { return _Family; }
            set { _Family = value; }
        }
        public String FileName
        {
            get { return _FileName; }
            set { _FileName = value; }
        }
        /// <summary>
        /// NewFileName is independent of FileName, and nothing here checks that it is set or that
        /// it differs from the file it replaces.
        /// </summary>
        public String NewFileName
        {
            get { return _NewFileName; }
            set { _NewFileName = value; }
        }
        #endregion

        #region Fields
        private String _Name = string.Empty;
        private String _PartNumber = string.Empty;
        private String _Family = string.Empty;
        private String _FileName = string.Empty;
        private String _NewFileName = string.Empty;
        #endregion
    }
}
