/*
 * Holds one hyperlink as four string properties with no logic, each starting as string.Empty.
 */
namespace SQLTables
{
    /// <summary>
    /// A named hyperlink attached to a proposal. Key holds the proposal number.
    /// </summary>
    public class HyperlinkType
    {
        #region Private Members

        private string _Key = string.Empty;
        private string _Name = string.Empty;
        private string _Hyperlink = string.Empty;
        private string _VisibleTo = string.Empty;

        #endregion

        #region Public Properties

        /// <summary>
        /// Nothing here makes Key unique, so several links may share one proposal number.
        /// </summary>
        public string Key
        {
            get { return _Key; }
            set { _Key = value; }
        }

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public string Hyperlink
        {
            get { return _Hyperlink; }
            set { _Hyperlink = value; }
        }

        /// <summary>
        /// VisibleTo is free text; this class neither parses it nor limits who may see the link.
        /// </summary>
        public string VisibleTo
        {
            get { return _VisibleTo; }
            set { _VisibleTo = value; }
        }

        #endregion
    }
}
