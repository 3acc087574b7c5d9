using System.Xml.Serialization;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge.Metadata.Xml
{
    public sealed partial class ApplicationDto
    {
        /// <summary>
        /// An absent attribute gives 0: XmlSerializer cannot read a nullable type from an attribute.
        /// </summary>
        [XmlAttribute("InstanceId")]
        public int InstanceId { get; set; }

        [XmlAttribute("Description")]
        public string Description { get; set; }

        [XmlAttribute("Name")]
        public string Name { get; set; }

        /// <summary>
        /// ApplicationMap skips entries where this is null or empty.
        /// </summary>
        [XmlAttribute("PlexusName")]
        public string PlexusName { get; set; }

        [XmlAttribute("SynapseName")]
        public string SynapseName { get; set; }
    }
}
