using System.Xml.Linq;

namespace PurchaseManager.Interfaces
{
    /// <summary>
    /// Provides simple support for loading an object from xml
    /// </summary>
    internal interface IXmlSerializable
    {
        /// <summary>
        /// Load the object from an XElement
        /// </summary>
        void Load(XElement element);
    }
}
