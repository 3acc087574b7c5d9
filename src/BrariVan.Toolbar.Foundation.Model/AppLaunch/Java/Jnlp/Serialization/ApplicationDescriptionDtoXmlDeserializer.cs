/*
 * Builds an application description from an XML element: the required main-class attribute becomes
 * MainClass, and the text of every descendant argument element, in document order, becomes
 * Arguments.
 */
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Java.Jnlp.Dto;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Java.Jnlp.Serialization
{
    using System.Linq;
    using System.Xml.Linq;

    internal class ApplicationDescriptionDtoXmlDeserializer : IXmlDeserializer<ApplicationDescriptionDto>
    {
        public ApplicationDescriptionDto Deserialize(XElement root)
        {
            var applicationDescription = new ApplicationDescriptionDto()
            {
                MainClass = root.Attribute("main-class").Value,
                Arguments = root.Descendants("argument").Select(element => element.Value).ToArray()
            };
            return applicationDescription;
        }
    }
}
