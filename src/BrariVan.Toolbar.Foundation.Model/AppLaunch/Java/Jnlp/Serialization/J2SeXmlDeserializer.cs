/*
 * Maps the version, initial-heap-size, max-heap-size and java-vm-args attributes of a java or j2se
 * element onto a J2SeResourceDto.
 */
namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Java.Jnlp.Serialization
{
    using System.Xml.Linq;
    using BrariVan.Toolbar.Foundation.Model.AppLaunch.Java.Jnlp.Dto;
    using Xml;

    internal class J2SeXmlDeserializer : IXmlDeserializer<J2SeResourceDto>
    {
        public J2SeResourceDto Deserialize(XElement root)
        {
            var result = new J2SeResourceDto
            {
                Version = root.GetAttributeValueOrDefault("version"),
                InitialHeapSize = root.GetAttributeValueOrDefault("initial-heap-size"),
                MaxHeapSize = root.GetAttributeValueOrDefault("max-heap-size"),
                JavaVmArgs = root.GetAttributeValueOrDefault("java-vm-args", useDefaultForEmptyValue: true)
            };

            return result;
        }
    }
}
