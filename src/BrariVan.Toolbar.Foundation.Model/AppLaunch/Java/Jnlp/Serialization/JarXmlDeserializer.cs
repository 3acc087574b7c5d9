/*
 * Reads a jar element into a JarResourceDto with its href and version.
 */
namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Java.Jnlp.Serialization
{
    using System.Xml.Linq;
    using BrariVan.Toolbar.Foundation.Model.AppLaunch.Java.Jnlp.Dto;
    using Xml;

    internal class JarXmlDeserializer : IXmlDeserializer<JarResourceDto>
    {
        public JarResourceDto Deserialize(XElement root)
        {
            var result = new JarResourceDto();
            // Leading slashes and backslashes are trimmed, so "/lib/app.jar" becomes
            // "lib/app.jar". A missing href makes Attribute return null, and this line then
            // throws.
            result.Href = root.Attribute("href").Value.TrimStart('/', '\\');
            result.Version = root.GetAttributeValueOrDefault("version", useDefaultForEmptyValue: true);
            return result;
        }
    }
}
