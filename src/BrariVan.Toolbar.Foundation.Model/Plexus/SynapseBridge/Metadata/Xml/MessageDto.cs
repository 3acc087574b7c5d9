/*
 * Attributes of one Message element: the dotted Synapse message name and its Plexus counterpart.
 */
using System.Xml.Serialization;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge.Metadata.Xml
{
    public class MessageDto
    {
        [XmlAttribute("SynapseName")]
        public string SynapseName { get; set; }

        [XmlAttribute("PlexusName")]
        public string PlexusName { get; set; }
    }
}
