/*
 * XML shape of the Plexus message map: a PlexusMessageMap root holding Message elements, each
 * pairing a Synapse name with a Plexus name through two attributes.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge.Metadata.Xml
{
    [XmlRoot("PlexusMessageMap")]
    public sealed class MessageMapDto
    {
        [XmlElement("Message")]
        public List<MessageDto> Messages { get; set; } =
            new List<MessageDto>();
    }

    public sealed class MessageDto
    {
        [XmlAttribute("SynapseName")]
        public string SynapseName { get; set; } = null!;

        [XmlAttribute("PlexusName")]
        public string PlexusName { get; set; }= null!;
    }
}
