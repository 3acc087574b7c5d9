/*
 * Two client kinds, written to XML under the names given in XmlEnum.
 */
using System.Collections.Concurrent;
using System.Xml.Serialization;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge.Metadata;

public enum ApplicationClientType
{
	[XmlEnum("Synapse")]Synapse,
    [XmlEnum("Plexus")]Plexus
}
