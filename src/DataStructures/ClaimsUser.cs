namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// A user allowed to make warranty and goodwill claims, and whether that user is an admin.
    /// </summary>
    public class ClaimsUser
    {
        private int _ID = 0;
        public int ID { get { return _ID; } set { _ID = value; } }

        private string _User_Name = string.Empty;
        public string User_Name { get { return _User_Name; } set { _User_Name = value; } }

        private bool _Warranty = false;
        public bool Warranty { get { return _Warranty; } set { _Warranty = value; } }

        private bool _Goodwill = false;
        public bool Goodwill { get { return _Goodwill; } set { _Goodwill = value; } }

        private bool _Admin = false;
        public bool Admin { get { return _Admin; } set { _Admin = value; } }

        private bool _Active = false;
        public bool Active { get { return _Active; } set { _Active = value; } }
    }
}
