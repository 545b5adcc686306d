using System;
using System.Collections.Generic;

namespace PlayDesignerData.ROTO
{
    /// <summary>
    /// The rotomolded sections of components as MainWindow.ReadRotoDataXML loads them from
    /// RotoData.xml (component file name -> section tag -> section), and the part numbers of
    /// tube and twister sections by section name.
    /// </summary>
    public static class RotoData
    {
        #region Properties
        public static Dictionary<String, Dictionary<String, TubeDataClass>> RotoTubeDictionary
        {
            get { return _RotoTubeDictionary; }
            set { _RotoTubeDictionary = value; }
        }
        public static Dictionary<String, Dictionary<String, TwisterDataClass>> RotoTwisterDictionary
        {
            get { return _RotoTwisterDictionary; }
            set { _RotoTwisterDictionary = value; }
        }
        /// <summary>
        /// Tube section name -> part number.
        /// </summary>
        public static Dictionary<String, String> TubePNFromName
        {
            get { return _TubePNFromName; }
            set { _TubePNFromName = value; }
        }
        /// <summary>
        /// Twister section name -> part number.
        /// </summary>
        public static Dictionary<String, String> TwisterPNFromName
        {
            get { return _TwisterPNFromName; }
            set { _TwisterPNFromName = value; }
        }
        #endregion

        #region Fields
        private static Dictionary<String, Dictionary<String, TubeDataClass>> _RotoTubeDictionary = new Dictionary<String, Dictionary<String, TubeDataClass>>();
        private static Dictionary<String, Dictionary<String, TwisterDataClass>> _RotoTwisterDictionary = new Dictionary<String, Dictionary<String, TwisterDataClass>>();
        private static Dictionary<String, String> _TubePNFromName = new Dictionary<String, String>();
        private static Dictionary<String, String> _TwisterPNFromName = new Dictionary<String, String>();
        #endregion
    }
}
