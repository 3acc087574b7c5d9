/*
 * Converts between the XDocument and XmlDocument models by reading one through an XmlReader into
 * the other.
 */
using System.Xml;
using System.Xml.Linq;

namespace BrariVan.Toolbar.Foundation.Xml
{
    public static class DocumentExtensions
    {
        public static XmlDocument ToXmlDocument(this XDocument xDocument)
        {
            var xmlDocument = new XmlDocument();
            using (var xmlReader = xDocument.CreateReader())
            {
                xmlDocument.Load(xmlReader);
            }
            return xmlDocument;
        }

        public static XDocument ToXDocument(this XmlDocument xmlDocument)
        {
            using (var nodeReader = new XmlNodeReader(xmlDocument))
            {
                // Positions the reader on the root element, skipping leading nodes such as
                // comments and whitespace before loading.
                nodeReader.MoveToContent();
                return XDocument.Load(nodeReader);
            }
        }
    }
}
