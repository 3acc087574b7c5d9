/*
 * Builds an IMessagingContext bound to a single protocol channel.
 */
namespace BrariVan.Synapse.Client.Protocol.Internal
{
    internal interface IMessagingContextFactory
    {
        IMessagingContext Create(IProtocolChannel protocolChannel);
    }
}
