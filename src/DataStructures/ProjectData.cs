namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// The project of an opened KCD file: its name, number, company, sales contact, whether it is a
    /// Playground Adventures project, and its total price.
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
    }
}
