namespace SQLTables
{
    /// <summary>
    /// One row of a list table (project types, carriers, statuses, departments...): the type
    /// text and its flags. The flags are stored as 0 or 1.
    /// </summary>
    public class ListType
    {
        #region Private Members

        private string _ID = string.Empty;
        private string _Type = string.Empty;
        private int _Active = 0;
        private int _UserDeletable = 0;
        private int _UserModifiable = 0;

        #endregion

        #region Public Properties

        public string ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        public string Type
        {
            get { return _Type; }
            set { _Type = value; }
        }

        public int Active
        {
            get { return _Active; }
            set { _Active = value; }
        }

        public int UserDeletable
        {
            get { return _UserDeletable; }
            set { _UserDeletable = value; }
        }

        public int UserModifiable
        {
            get { return _UserModifiable; }
            set { _UserModifiable = value; }
        }

        #endregion
    }
}
