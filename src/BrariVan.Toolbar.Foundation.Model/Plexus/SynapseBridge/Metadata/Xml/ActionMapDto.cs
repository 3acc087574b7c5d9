/*
 * Root PlexusActionMap element; its repeated Action children fill Actions directly, with no
 * wrapper element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge.Metadata.Xml
{
    [XmlRoot("PlexusActionMap")]
    public sealed class ActionMapDto
    {
        [XmlElement("Action")]
        public List<ActionDto> Actions = new List<ActionDto>();
    }
}
