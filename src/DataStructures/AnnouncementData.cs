using System.IO;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Xml;
using PurchaseManager.Utilities;

namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// Class to hold the attributes of an announcement
    /// </summary>
    public class AnnouncementData
    {
        private string _AnnouncementID = string.Empty;
        private int _SortOrder = 0;
        private string _Date = string.Empty;
        private string _Title = string.Empty;
        /// <summary>
        /// Starts as an empty document, so Content is an empty string until blocks are added.
        /// </summary>
        private FlowDocument _ContentFD = new FlowDocument();

        public AnnouncementData() { }

        /// <summary>
        /// Unique ID of the announcement
        /// </summary>
        public string AnnouncementID
        {
            get { return _AnnouncementID; }
            set { _AnnouncementID = value; }
        }

        /// <summary>
        /// Sorting order of the announcements
        /// </summary>
        public int SortOrder
        {
            get { return _SortOrder; }
            set { _SortOrder = value; }
        }

        /// <summary>
        /// Date the annoucnement was made
        /// </summary>
        public string Date
        {
            get { return _Date; }
            set { _Date = value; }
        }

        /// <summary>
        /// Title of the annoucement
        /// </summary>
        public string Title
        {
            get { return _Title; }
            set { _Title = value; }
        }

        /// <summary>
        /// Content of the annoucement, as a flow document
        /// </summary>
        public FlowDocument ContentFD
        {
            get { return _ContentFD; }
            set { _ContentFD = value; }
        }

        /// <summary>
        /// Content of the announcement, serialized as XAML
        /// </summary>
        public string Content { get { return SerializeFD(ContentFD); } }

        /// <summary>
        /// This runs on every read of Content, so the XAML always reflects the current state of
        /// ContentFD rather than a cached copy.
        /// </summary>
        private string SerializeFD(FlowDocument FD)
        {
            // A null document or one with no blocks serializes to an empty string, which
            // DeSerializeFD turns back into a new empty document.
            if (FD != null && FD.Blocks.Count > 0)
            {
                // Serialize to XAML
                string fcXaml = XamlWriter.Save(FD);

                // Replace apostrophes (MySQL doesn't like apostrophes)
                return StringUtilities.SafeReplace(fcXaml, "'", "`", true);
            }
            else
                return string.Empty;
        }

        public FlowDocument DeSerializeFD(string xaml)
        {
            // Only the exact empty string takes the fallback; any other text is parsed as XAML.
            if(xaml != string.Empty)
            {
                StringReader sr = new StringReader(xaml);
                XmlTextReader xtr = new XmlTextReader(sr);
                // The cast throws if the root element of the XAML is not a FlowDocument.
                return (FlowDocument)XamlReader.Load(xtr);
            }
            else
                return new FlowDocument();
        }
    }
}
