using System;

namespace PlayDesignerData.COLOR
{
    /// <summary>
    /// One part of a model that takes a colour. Meshes whose names begin with Prefix belong to it,
    /// Material names the palette its colours come from, and ColorValue holds the name of the
    /// colour it has (the item's default in ColorData.xml, the chosen colour in a design tab's
    /// scheme).
    /// </summary>
    public class ColorableItem
    {
        #region Properties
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
        public String ColorValue
        {
            get { return _ColorValue; }
            set { _ColorValue = value; }
        }
        /// <summary>
        /// The file of the component that brought this item into a colour tally.
        /// </summary>
        public String Filename
        {
            get { return _Filename; }
            set { _Filename = value; }
        }
        #endregion

        #region Fields
        private String _Name = string.Empty;
        private String _Prefix = string.Empty;
        private String _Material = string.Empty;
        private String _ColorValue = string.Empty;
        private String _Filename = string.Empty;
        #endregion
    }
}
