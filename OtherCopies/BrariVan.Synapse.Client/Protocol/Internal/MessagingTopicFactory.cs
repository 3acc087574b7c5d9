/*
 * Creates topics that all share the one protocol channel and messaging channel factory given to
 * its constructor. Each Create call returns a new MessagingTopic carrying the caller's id and
 * handler, with no check for an id that is already in use.
 */
using System;
using BrariVan.Synapse.Client.Protocol.Internal;

namespace BrariVan.Synapse.Client.Protocol.Internal
{
    internal sealed class MessagingTopicFactory : IMessagingTopicFactory
    {
        private readonly IProtocolChannel _protocolChannel;
        private readonly IMessagingChannelFactory _messagingChannelFactory;

        public MessagingTopicFactory(IProtocolChannel protocolChannel, IMessagingChannelFactory messagingChannelFactory)
        {
            _protocolChannel = protocolChannel;
            _messagingChannelFactory = messagingChannelFactory;
        }
        public IMessagingTopic<T> Create<T>(Guid id, IMessagingHandler<T> handler)
        {
            return new MessagingTopic<T>(id, _protocolChannel, handler, _messagingChannelFactory);
        }
    }
}
