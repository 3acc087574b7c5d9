/*
 * Immutable pairing of a parsed Synapse message reference with its Plexus name, shared by both
 * dictionaries of the message map.
 */
using BrariVan.Synapse.Model.References;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge.Metadata
{
    internal sealed class MessageMapItem
    {
        public MessageMapItem(
            IMessageReference synapseName,
            string plexusName)
        {
            SynapseName = synapseName;
            PlexusName = plexusName;
        }

        public IMessageReference SynapseName { get; }
        public string PlexusName { get; }
    }
}
