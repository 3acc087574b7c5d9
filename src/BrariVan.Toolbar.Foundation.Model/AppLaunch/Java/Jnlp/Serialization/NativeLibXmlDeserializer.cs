/*
 * Reads a nativelib element's href into a NativeLibResourceDto. Unlike the jar reader it keeps
 * leading slashes, and a missing href makes it throw.
 */
namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Java.Jnlp.Serialization
{
    using System.Xml.Linq;
    using BrariVan.Toolbar.Foundation.Model.AppLaunch.Java.Jnlp.Dto;

    internal class NativeLibXmlDeserializer : IXmlDeserializer<NativeLibResourceDto>
    {
        public NativeLibResourceDto Deserialize(XElement root)
        {
            return new NativeLibResourceDto
                   {
                       Href = root.Attribute("href").Value
                   };
        }
    }
}
