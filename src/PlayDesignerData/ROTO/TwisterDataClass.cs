using System;

namespace PlayDesignerData.ROTO
{
    /// <summary>
    /// One twister section of a rotomolded component (a TwisterSection of RotoData.xml): the
    /// component's file, the section's name and mesh prefix, and its place (1, 2, ...) among the
    /// component's sections.
    /// </summary>
    public class TwisterDataClass
    {
        #region Properties
        public String Filename
        {
            get { return _Filename; }
            set { _Filename = value; }
        }
        public String Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        public String Prefix
        {
            get { return _Prefix; }
            set { _Prefix = value; }
        }
        public Int32 Tag
        {
            get { return _Tag; }
            set { _Tag = value; }
        }
        #endregion

        #region Fields
        private String _Filename = string.Empty;
        private String _Name = string.Empty;
        private String _Prefix = string.Empty;
        private Int32 _Tag = 0;
        #endregion
    }
}
