namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// The project of an opened KCD file: its name, number, company, sales contact, whether it is a
    /// Playground Adventures project, its total price, notes, type, sales responsible and standard.
    /// </summary>
    public class ProjectData
    {
        private string _ProjectName = string.Empty;
        public string ProjectName { get { return _ProjectName; } set { _ProjectName = value; } }

        private string _ProjectNumber = string.Empty;
        public string ProjectNumber { get { return _ProjectNumber; } set { _ProjectNumber = value; } }

        private string _CompanyName = string.Empty;
        public string CompanyName { get { return _CompanyName; } set { _CompanyName = value; } }

        private string _SalesContactName = string.Empty;
        public string SalesContactName { get { return _SalesContactName; } set { _SalesContactName = value; } }

        private bool _PlaygroundAdventure = false;
        public bool PlaygroundAdventure { get { return _PlaygroundAdventure; } set { _PlaygroundAdventure = value; } }

        private double _ProjectPrice = 0;
        public double ProjectPrice { get { return _ProjectPrice; } set { _ProjectPrice = value; } }

        private string _ProjectNotes = string.Empty;
        public string ProjectNotes { get { return _ProjectNotes; } set { _ProjectNotes = value; } }

        private string _ProjectType = string.Empty;
        public string ProjectType { get { return _ProjectType; } set { _ProjectType = value; } }

        private string _SalesResponsibleFirstName = string.Empty;
        public string SalesResponsibleFirstName { get { return _SalesResponsibleFirstName; } set { _SalesResponsibleFirstName = value; } }

        private string _SalesResponsibleLastName = string.Empty;
        public string SalesResponsibleLastName { get { return _SalesResponsibleLastName; } set { _SalesResponsibleLastName = value; } }

        /// <summary>
        /// The play standard the design was drawn to; "ASTM" when the file uses the ASTM use zone.
        /// </summary>
        private string _Standard = string.Empty;
        public string Standard { get { return _Standard; } set { _Standard = value; } }
    }
}
