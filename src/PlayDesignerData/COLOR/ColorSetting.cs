using System;

namespace PlayDesignerData.COLOR
{
    /// <summary>
    /// One entry of a colour scheme: the colourable item (Name, Prefix, Material) and the name of
    /// the colour the scheme gives it.
    /// </summary>
    public class ColorSetting
    {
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
        public String Material
        {
            get { return _Material; }
            set { _Material = value; }
        }
        public String ColorName
        {
            get { return _ColorName; }
            set { _ColorName = value; }
        }

        private String _Name = string.Empty;
        private String _Prefix = string.Empty;
        private String _Material = string.Empty;
        private String _ColorName = string.Empty;
    }
}
