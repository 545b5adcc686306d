using System.Collections.Generic;

namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// A MySQL table to create: its name, columns and first AUTO_INCREMENT value.
    /// </summary>
    public class MySQLTable
    {
        private string _Name = string.Empty;
        public string Name { get { return _Name; } set { _Name = value; } }

        private List<MySQLFieldData> _Fields = new List<MySQLFieldData>();
        public List<MySQLFieldData> Fields { get { return _Fields; } set { _Fields = value; } }

        private int _AutoIncrement = 0;
        public int AutoIncrement { get { return _AutoIncrement; } set { _AutoIncrement = value; } }
    }
}
