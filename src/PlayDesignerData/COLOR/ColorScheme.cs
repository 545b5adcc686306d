using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace PlayDesignerData.COLOR
{
    /// <summary>
    /// A named colour scheme: the colour setting of each colourable item. Default is the text of
    /// the scheme's Default attribute in ColorData.xml ("True" or "False").
    /// </summary>
    public class ColorScheme : List<ColorSetting>, ICloneable
    {
        #region Properties
        public String Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        public String Default
        {
            get { return _Default; }
            set { _Default = value; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Copies the scheme and each of its settings, so changes to the copy leave this scheme as
        /// it is.
        /// </summary>
        public object Clone()
        {
            ColorScheme cs = new ColorScheme();
            cs.Name = this.Name;
            cs.Default = this.Default;
            foreach (ColorSetting setting in this)
            {
                cs.Add(new ColorSetting()
                {
                    Name = setting.Name,
                    Prefix = setting.Prefix,
                    Material = setting.Material,
                    ColorName = setting.ColorName
                });
            }
            return cs;
        }

        /// <summary>
        /// Gives the setting for the prefix the colour name. A prefix the scheme doesn't hold yet
        /// is added, with the name and material of its colourable item when ColorManager knows it.
        /// </summary>
        public void UpdateScheme(string prefix, string colorName)
        {
            foreach (ColorSetting setting in this)
            {
                if (setting.Prefix == prefix)
                {
                    setting.ColorName = colorName;
                    return;
                }
            }

            ColorSetting newSetting = new ColorSetting() { Prefix = prefix, ColorName = colorName };
            ColorableItem item = ColorManager.Instance.GetColorableItemByPrefix(prefix);
            if (item != null)
            {
                newSetting.Name = item.Name;
                newSetting.Material = item.Material;
            }
            this.Add(newSetting);
        }

        /// <summary>
        /// The brush of the colour this scheme gives the prefix. The setting whose prefix equals
        /// the one asked for is taken, else the first whose prefix begins with it; with none, the
        /// brush is transparent.
        /// </summary>
        public SolidColorBrush GetBrushFromPrefix(string prefix)
        {
            ColorSetting found = this.Find(s => s.Prefix == prefix);
            if (found == null)
                found = this.Find(s => s.Prefix != null && s.Prefix.StartsWith(prefix));

            if (found == null)
                return new SolidColorBrush(Colors.Transparent);

            return ColorManager.Instance.GetBrushFromColorName(found.Prefix, found.ColorName);
        }
        #endregion

        #region Fields
        private String _Name = string.Empty;
        private String _Default = "False";
        #endregion
    }
}
