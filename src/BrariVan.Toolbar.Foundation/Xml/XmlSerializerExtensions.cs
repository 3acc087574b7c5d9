/*
 * Serializes an object through an XmlSerializer into an in-memory string, then parses that text
 * into an XDocument.
 */
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace BrariVan.Toolbar.Foundation.Xml
{
    public static class XmlSerializerExtensions
    {
        public static XDocument Serialize(this XmlSerializer serializer, object obj)
        {
            var sb = new StringBuilder();
            using (XmlWriter xw = XmlWriter.Create(sb))
            {
                serializer.Serialize(xw, obj);
            }
            // Reached only after the using block has disposed the writer, which flushes all output
            // into the builder.
            return XDocument.Parse(sb.ToString());
        }
    }
}
