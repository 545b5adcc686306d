/*
 * Carries one spec link row as plain get/set properties with no behaviour or checks. The two
 * integer keys start at 0 and the text fields start as empty strings.
 */
using System;

namespace PlayDesignerData
{
    /// <summary>
    /// A specification link: a row of the spec links table tying a part number to a specification
    /// assembly.
    /// </summary>
    public class SpecLookupData
    {
        #region Properties
        /// <summary>
        /// ID and SpecID both default to 0, which this class does not set aside, so an unset key
        /// looks the same as a real key of 0.
        /// </summary>
        public Int32 ID
        {
            get { return _ID; }
            set { _ID = value; }
        }
        /// <summary>
        /// ItemID, SpecAssemblyNum and PartNumber are separate strings, and nothing here derives
        /// one from another or checks that they agree.
        /// </summary>
        public String ItemID
        {
            get { return _ItemID; }
            set { _ItemID = value; }
        }
        public String SpecAssemblyNum
        {
            get { return _SpecAssemblyNum; }
            set { _SpecAssemblyNum = value; }
        }
        public String PartNumber
        {
            get { return _PartNumber; }
            set { _PartNumber = value; }
        }
        public Int32 SpecID
        {
            get { return _SpecID; }
            set { _SpecID = value; }
        }
        public String Description
        {
            get { return _Description; }
            set { _Description = value; }
        }
        public Boolean Active
        {
            get { return _Active; }
            set { _Active = value; }
        }
        #endregion

        #region Fields
        private Int32 _ID = 0;
        private String _ItemID = string.Empty;
        private String _SpecAssemblyNum = string.Empty;
        private String _PartNumber = string.Empty;
        private Int32 _SpecID = 0;
        private String _Description = string.Empty;
        /// <summary>
        /// Active starts true, unlike every other field here, so a newly built link counts as
        /// active until a caller sets it false.
        /// </summary>
        private Boolean _Active = true;
        #endregion
    }
}
