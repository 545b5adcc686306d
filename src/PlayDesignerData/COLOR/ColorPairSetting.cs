/*
 * Holds one face/core pairing as plain settable state: a name, prefix and material string for each
 * layer, plus the list of allowed colour pairs. Nothing is checked between these values.
 */
using System;
using System.Collections.Generic;

namespace PlayDesignerData.COLOR
{
    /// <summary>
    /// Ties a face colourable item to a core colourable item (a two-layer material) and lists
    /// the face/core colour pairs that are allowed.
    /// </summary>
    public class ColorPairSetting
    {
        #region Properties
        public String Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        public String FaceName
        {
            get { return _FaceName; }
            set { _FaceName = value; }
        }
        public String FaceMaterial
        {
            get { return _FaceMaterial; }
            set { _FaceMaterial = value; }
        }
        public String FacePrefix
        {
            get { return _FacePrefix; }
            set { _FacePrefix = value; }
        }
        public String CoreName
        {
            get { return _CoreName; }
            set { _CoreName = value; }
        }
        public String CoreMaterial
        {
            get { return _CoreMaterial; }
            set { _CoreMaterial = value; }
        }
        public String CorePrefix
        {
            get { return _CorePrefix; }
            set { _CorePrefix = value; }
        }
        public List<PairColors> FaceCoreList
        {
            get { return _FaceCoreList; }
            set { _FaceCoreList = value; }
        }
        #endregion

        #region Fields
        /// <summary>
        /// Every string starts empty rather than null, so a fresh instance can be read without null
        /// checks. The setters still accept null and store it as given.
        /// </summary>
        private String _Name = string.Empty;
        private String _FaceName = string.Empty;
        private String _FaceMaterial = string.Empty;
        private String _FacePrefix = string.Empty;
        private String _CoreName = string.Empty;
        private String _CoreMaterial = string.Empty;
        private String _CorePrefix = string.Empty;
        /// <summary>
        /// Starts as an empty list, so a setting with no pairs reads as empty rather than null. The
        /// getter hands out this same list, so adding to what it returns changes this object, and
        /// the setter replaces the list wholesale.
        /// </summary>
        private List<PairColors> _FaceCoreList = new List<PairColors>();
        #endregion
    }
}
