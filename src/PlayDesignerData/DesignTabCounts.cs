using System;

namespace PlayDesignerData
{
    /// <summary>
    /// The counts of one design tab as its KCD file gives them (StructureProperties and
    /// ColorCounts), with the tab's names and types.
    /// </summary>
    public class DesignTabCounts
    {
        #region Properties
        public String DesignTabName
        {
            get { return _DesignTabName; }
            set { _DesignTabName = value; }
        }
        public String StructureNumber
        {
            get { return _StructureNumber; }
            set { _StructureNumber = value; }
        }
        public String KCDFilename
        {
            get { return _KCDFilename; }
            set { _KCDFilename = value; }
        }
        public String SystemType
        {
            get { return _SystemType; }
            set { _SystemType = value; }
        }
        public String ProductType
        {
            get { return _ProductType; }
            set { _ProductType = value; }
        }
        public Int32 CollarCount
        {
            get { return _CollarCount; }
            set { _CollarCount = value; }
        }
        /// <summary>
        /// Deck to deck hardware counts.
        /// </summary>
        public Int32 DTD_HW2_Count
        {
            get { return _DTD_HW2_Count; }
            set { _DTD_HW2_Count = value; }
        }
        public Int32 DTD_HW3_Count
        {
            get { return _DTD_HW3_Count; }
            set { _DTD_HW3_Count = value; }
        }
        public Int32 ETE_HW_Count
        {
            get { return _ETE_HW_Count; }
            set { _ETE_HW_Count = value; }
        }
        /// <summary>
        /// Extra hardware: the computed count, and the count added to it by hand.
        /// </summary>
        public Int32 EHW
        {
            get { return _EHW; }
            set { _EHW = value; }
        }
        public Int32 EHW_Override
        {
            get { return _EHW_Override; }
            set { _EHW_Override = value; }
        }
        /// <summary>
        /// The numbers of powdercoat and PlayTuff colours the design tab uses.
        /// </summary>
        public Int32 Powdercoat_Colors
        {
            get { return _Powdercoat_Colors; }
            set { _Powdercoat_Colors = value; }
        }
        public Int32 PlayTuff_Colors
        {
            get { return _PlayTuff_Colors; }
            set { _PlayTuff_Colors = value; }
        }
        #endregion

        #region Fields
        private String _DesignTabName = string.Empty;
        private String _StructureNumber = string.Empty;
        private String _KCDFilename = string.Empty;
        private String _SystemType = string.Empty;
        private String _ProductType = string.Empty;
        private Int32 _CollarCount = 0;
        private Int32 _DTD_HW2_Count = 0;
        private Int32 _DTD_HW3_Count = 0;
        private Int32 _ETE_HW_Count = 0;
        private Int32 _EHW = 0;
        private Int32 _EHW_Override = 0;
        private Int32 _Powdercoat_Colors = 0;
        private Int32 _PlayTuff_Colors = 0;
        #endregion
    }
}
