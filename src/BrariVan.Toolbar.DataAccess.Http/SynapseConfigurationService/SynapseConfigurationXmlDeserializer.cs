/*
 * Turns the configuration XML into file DTOs: each direct child element of the root becomes one
 * file.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using BrariVan.Toolbar.DataAccess.SynapseConfigurationService;

namespace BrariVan.Toolbar.DataAccess.Http.SynapseConfigurationService
{
    internal class SynapseConfigurationXmlDeserializer : ISynapseConfigurationXmlDeserializer
    {
        public ISynapseConfigurationDto Deserialize(string xml, DateTimeOffset? timestamp)
        {
            var synapse = XDocument.Parse(xml);
            if (synapse.Root == null)
                throw new ApplicationException("Cannot find root element in synapse configuration xml");

            return new SynapseConfigurationDto(
                synapse.Root.Elements()
                    .Select(configurationElement =>
                            new {configurationElement, name = configurationElement.Name.LocalName + ".xml"})
                    .Select(x => new {x.configurationElement, x.name, content = x.configurationElement.ToString()})
                    .Select(x => new SynapseConfigurationFileDto(x.name, x.content))
                    .ToList(), timestamp);
        }
    }
}
