/*
 * Holds the search criteria and search results as one shared object for the whole run. Callers
 * reach it only through Instance, because the constructor is private and the single object is
 * built once when the type is first used. Most setters store the value and then raise
 * PropertyChanged with the property's name, so a bound view can refresh. Three string filters
 * replace an empty string with an enum member's name, and both collections start out empty rather
 * than null.
 */
namespace PurchaseManager.DataStructures
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    //This class will use the Singleton Design Pattern
    //to keep search results throughout the run time
    //of the program.
    public class SearchInformation : INotifyPropertyChanged
    {
        private string _rootDirectory = string.Empty;
        private bool _searchSubDirectories = false;
        private string _projectName = string.Empty;
        private string _projectNumber = string.Empty;
        private string _structureNumber = string.Empty;
        private string _HeaderName = string.Empty;
        private double _maxPrice = 0.00;
        private double _minPrice = 0.00;
        private double _maxUseZoneLength = 0.0;
        private double _maxUseZoneWidth = 0.0;

        /// <summary>
        /// "Any" is only the starting value: assigning an empty string later through the setters
        /// stores an enum member's name instead, so clearing a field this way does not bring "Any"
        /// back.
        /// </summary>
        private string _ageRange = "Any";
        private string _type = "Any";
        /// <summary>
        /// Starts as the same string the ProductType setter substitutes for an empty value.
        /// </summary>
        private string _ptype = pType.Structure.ToString();
        private string _LockState = "Any";

        private int _elevatedCount = 0;
        private int _accessibleCount = 0;
        private int _rampAccessibleCount = 0;
        private int _groundCount = 0;
        private int _typeCount = 0;

        /// <summary>
        /// Created with the object, so callers can enumerate or add to it straight away without a
        /// null check.
        /// </summary>
        List<string> _foundFiles = new List<string>();
        private Dictionary<string,ComponentData> _specificEventsList = new Dictionary<string,ComponentData>();
        private SearchInformation() { }
        /// <summary>
        /// The static readonly initializer runs once, so every read of Instance returns this same
        /// object and its values last until the process ends.
        /// </summary>
        private static readonly SearchInformation _Instance = new SearchInformation();

        public string ProjectName { get { return _projectName; } set { _projectName = value; NotifyPropertyChanged("ProjectName"); } }
        public string ProjectNumber { get { return _projectNumber; } set { _projectNumber = value; NotifyPropertyChanged("ProjectNumber"); } }
        public string LockState { get { return _LockState; } set { _LockState = value; NotifyPropertyChanged("LockState"); } }
        public string RootDirectory { get { return _rootDirectory; } set { _rootDirectory = value; NotifyPropertyChanged("RootDirectory"); } }
        /// <summary>
        /// Unlike its neighbours, this setter raises no PropertyChanged, so listeners are not told
        /// when the flag changes.
        /// </summary>
        public bool SearchSubDirectories { get { return _searchSubDirectories; } set { _searchSubDirectories = value; } }
        public string StructureNumber { get { return _structureNumber; } set { _structureNumber = value; NotifyPropertyChanged("StructureNumber"); } }
        public string HeaderName { get { return _HeaderName; } set { _HeaderName = value; NotifyPropertyChanged("HeaderName"); } }
        public double MaxPrice { get { return _maxPrice; } set { _maxPrice = value; NotifyPropertyChanged("MaxPrice");} }
        public double MinPrice { get { return _minPrice; } set { _minPrice = value; NotifyPropertyChanged("MinPrice");} }
        public double MaxUseZoneLength { get { return _maxUseZoneLength; } set { _maxUseZoneLength = value; NotifyPropertyChanged("MaxUseZoneLength"); } }
        public double MaxUseZoneWidth { get { return _maxUseZoneWidth; } set { _maxUseZoneWidth = value; NotifyPropertyChanged("MaxUseZoneWidth"); } }
        /// <summary>
        /// Only an exact empty string triggers the substitution: assigning "" stores the name of
        /// eAgeRange.Age5_12, while null is stored as it is, and the event is raised in both cases.
        /// </summary>
        public string AgeRange { get { return _ageRange; } set { if (value == string.Empty) _ageRange = eAgeRange.Age5_12.ToString(); else _ageRange = value; NotifyPropertyChanged("AgeRange"); } }
        public string SystemType { get { return _type; } set { if (value == string.Empty) _type = eType.R5.ToString(); else _type = value; NotifyPropertyChanged("SystemType"); } }
        public string ProductType { get { return _ptype; } set { if (value == string.Empty) _ptype = pType.Structure.ToString(); else _ptype = value; NotifyPropertyChanged("ProductType"); } }
        public int ElevatedCount { get { return _elevatedCount; } set { _elevatedCount = value; NotifyPropertyChanged("ElevatedCount"); } }
        public int AccessibleCount { get { return _accessibleCount; } set { _accessibleCount = value; NotifyPropertyChanged("AccessibleCount"); } }
        public int RampAccessibleCount { get { return _rampAccessibleCount; } set { _rampAccessibleCount = value; NotifyPropertyChanged("RampAccessibleCount"); } }
        public int GroundCount { get { return _groundCount; } set { _groundCount = value; NotifyPropertyChanged("GroundCount"); } }
        public int TypeCount { get { return _typeCount; } set { _typeCount = value; NotifyPropertyChanged("TypeCount"); } }
        /// <summary>
        /// Here and in FoundFiles, the event fires only when the whole collection is replaced;
        /// adding or removing entries in the existing one raises nothing.
        /// </summary>
        public Dictionary<string,ComponentData> SpecificEventsList { get { return _specificEventsList; } set { _specificEventsList = value; NotifyPropertyChanged("SpecificEventsList"); } }
        public List<string> FoundFiles { get { return _foundFiles; } set { _foundFiles = value; NotifyPropertyChanged("FoundFiles"); } }

        public static SearchInformation Instance
        {
            get { return _Instance; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Property names are passed as string literals, so renaming a property means updating its
        /// string too, or listeners will look for a name that no longer exists.
        /// </summary>
        private void NotifyPropertyChanged(String info)
        {
            // The event is null while nobody has subscribed, so calling it without this check
            // would throw a NullReferenceException.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
