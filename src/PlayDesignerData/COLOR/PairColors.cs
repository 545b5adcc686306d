using System;

namespace PlayDesignerData.COLOR
{
    /// <summary>
    /// A face colour and a core colour that may be used together.
    /// </summary>
    public class PairColors
    {
        public String Face
        {
            get { return _Face; }
            set { _Face = value; }
        }
        public String Core
        {
            get { return _Core; }
            set { _Core = value; }
        }

        private String _Face = string.Empty;
        private String _Core = string.Empty;
    }
}
