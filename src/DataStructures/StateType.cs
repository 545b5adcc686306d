/*
 * A plain holder of three text properties, each starting as string.Empty; ID is text too, so it
 * compares as a string, not a number.
 */
namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// A US state with its abbreviation.
    /// </summary>
    public class StateType
    {
        private string _ID = string.Empty;
        public string ID { get { return _ID; } set { _ID = value; } }

        private string _State = string.Empty;
        public string State { get { return _State; } set { _State = value; } }

        private string _Abbrev = string.Empty;
        public string Abbrev { get { return _Abbrev; } set { _Abbrev = value; } }
    }
}
