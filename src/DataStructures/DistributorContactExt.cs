/*
 * Extends the distributor contact record with a contact ID and admin and sales flags, held only in
 * this class. The ID starts at -1 and both flags start false.
 */
namespace PurchaseManager.DataStructures
{
    public class DistributorContactExt : SQLTables.DistributorContact
    {
        private int _ContactID = -1;
        public int ContactID
        {
            get { return _ContactID; }
            set { _ContactID = value; }
        }

        private bool _Admin = false;
        public bool Admin
        {
            get { return _Admin; }
            set { _Admin = value; }
        }

        private bool _Sales = false;
        public bool Sales
        {
            get { return _Sales; }
            set { _Sales = value; }
        }
    }
}
