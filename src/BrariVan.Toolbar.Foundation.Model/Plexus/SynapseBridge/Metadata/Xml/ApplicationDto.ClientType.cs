/*
 * Adds the client type to ApplicationDto, carried in the ClientType XML attribute.
 */
using System.Xml.Serialization;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge.Metadata.Xml
{
    public sealed partial class ApplicationDto
    {
        [XmlAttribute("ClientType")]
        public ApplicationClientType ClientType { get; set; }
    }
}
