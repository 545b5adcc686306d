using System.Collections.Generic;

namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// A freight group (ListType row) with its price rows and the distributors assigned to it. ID
    /// stays -1 until the group is read from or written to the table.
    /// </summary>
    public class FreightData
    {
        private int _ID = -1;
        public int ID { get { return _ID; } set { _ID = value; } }

        private string _GroupName = string.Empty;
        public string GroupName { get { return _GroupName; } set { _GroupName = value; } }

        private int _Active = 0;
        public int Active { get { return _Active; } set { _Active = value; } }

        private int _UserDeletable = 0;
        public int UserDeletable { get { return _UserDeletable; } set { _UserDeletable = value; } }

        private int _UserModifiable = 0;
        public int UserModifiable { get { return _UserModifiable; } set { _UserModifiable = value; } }

        private List<FreightGroupData> _Rows = new List<FreightGroupData>();
        public List<FreightGroupData> Rows { get { return _Rows; } set { _Rows = value; } }

        private Dictionary<string, FreightRepData> _Distributors = new Dictionary<string, FreightRepData>();
        public Dictionary<string, FreightRepData> Distributors { get { return _Distributors; } set { _Distributors = value; } }
    }
}
