/*
 * Reads the name and value attributes of a property element into a PropertyResourceDto. Neither
 * uses the empty-value option, so each holds whatever GetAttributeValueOrDefault returns for a
 * missing or empty attribute.
 */
namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Java.Jnlp.Serialization
{
    using System.Xml.Linq;
    using BrariVan.Toolbar.Foundation.Model.AppLaunch.Java.Jnlp.Dto;
    using Xml;

    internal class PropertyXmlDeserializer : IXmlDeserializer<PropertyResourceDto>
    {
        public PropertyResourceDto Deserialize(XElement root)
        {
            var result = new PropertyResourceDto
                         {
                             Name = root.GetAttributeValueOrDefault("name"),
                             Value = root.GetAttributeValueOrDefault("value"),
                         };

            return result;
        }
    }
}
