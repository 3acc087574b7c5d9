/*
 * Root PlexusMessageMap element whose Message children fill Messages directly, without a wrapper
 * element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge.Metadata.Xml
{
    [XmlRoot("PlexusMessageMap")]
    public class MessageMapDto
    {
        [XmlElement("Message")]
        public List<MessageDto> Messages = new List<MessageDto>();
    }
}
