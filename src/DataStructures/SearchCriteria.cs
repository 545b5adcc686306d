/*
 * Pairs a Name with a Value string. Both start as empty strings, so neither reads as null unless a
 * caller sets it to null.
 */
namespace PurchaseManager.DataStructures {
    public class SearchCriteria {
        public string Name {
            get {return _Name;}
            set {_Name = value;}
        }
        public string Value {
            get {return _Value;}
            set {_Value = value;}
        }

        private string _Name = string.Empty;
        private string _Value = string.Empty;
    }
}
