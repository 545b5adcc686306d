/*
 * Holds one state's freight-by-state row: an ID, the state abbreviation and three integer flags,
 * all starting at 0 or empty.
 */
namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// A state that has freight by state (FreightByState row).
    /// </summary>
    public class FreightByStateData
    {
        private int _ID = 0;
        public int ID { get { return _ID; } set { _ID = value; } }

        private string _StateAbbrev = string.Empty;
        public string StateAbbrev { get { return _StateAbbrev; } set { _StateAbbrev = value; } }

        /// <summary>
        /// Active, UserDeletable and UserModifiable are ints, not bools, so any value other than 0
        /// or 1 is kept as it is.
        /// </summary>
        private int _Active = 0;
        public int Active { get { return _Active; } set { _Active = value; } }

        private int _UserDeletable = 0;
        public int UserDeletable { get { return _UserDeletable; } set { _UserDeletable = value; } }

        private int _UserModifiable = 0;
        public int UserModifiable { get { return _UserModifiable; } set { _UserModifiable = value; } }
    }
}
