using System;

namespace PlayDesignerData
{
    /// <summary>
    /// One colour of a material's palette: its short Name (the key the palette and the design
    /// files use), the FullName shown to users, and its Value as a hex colour string.
    /// </summary>
    public class MaterialColor
    {
        #region Properties
        public String Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        public String FullName
        {
            get { return _FullName; }
            set { _FullName = value; }
        }
        public String Value
        {
            get { return _Value; }
            set { _Value = value; }
        }
        #endregion

        #region Fields
        private String _Name = string.Empty;
        private String _FullName = string.Empty;
        private String _Value = string.Empty;
        #endregion
    }
}
