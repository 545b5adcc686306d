namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// One column of a MySQL table to create: its name, SQL type and default.
    /// </summary>
    public class MySQLFieldData
    {
        private string _Name = string.Empty;
        public string Name { get { return _Name; } set { _Name = value; } }

        private string _Type = string.Empty;
        public string Type { get { return _Type; } set { _Type = value; } }

        private string _Default = string.Empty;
        public string Default { get { return _Default; } set { _Default = value; } }
    }
}
