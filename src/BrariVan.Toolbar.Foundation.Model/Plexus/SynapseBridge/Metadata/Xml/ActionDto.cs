/*
 * XML attributes of one Action element, pairing a Synapse action name with the Plexus service and
 * method it maps to.
 */
using System.Xml.Serialization;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge.Metadata.Xml
{
    public sealed class ActionDto
    {
        [XmlAttribute("SynapseName")]
        public string SynapseName { get; set; }

        [XmlAttribute("PlexusServiceName")]
        public string PlexusServiceName { get; set; }

        [XmlAttribute("PlexusMethodName")]
        public string PlexusMethodName { get; set; }
    }
}
