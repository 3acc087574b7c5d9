/*
 * Creates an ISynapseJsContext from the outbox transport it is given.
 */
using BrariVan.Synapse.WebBrowser.Internal;

namespace BrariVan.Synapse.WebBrowser.Transport.EventSource
{
    internal interface ISynapseJsContextFactory
    {
        ISynapseJsContext Create(IOutboxTransport outbox);
    }

}
