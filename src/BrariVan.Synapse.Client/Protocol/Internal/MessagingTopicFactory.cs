/*
 * Creates topics that share one protocol channel and messaging channel factory, so every request
 * of a context writes through the same connection while having its own inbox and handler.
 */
using System;
using JetBrains.Annotations;

namespace BrariVan.Synapse.Client.Protocol.Internal
{
    internal sealed class MessagingTopicFactory : IMessagingTopicFactory
    {
        private readonly IProtocolChannel _protocolChannel;
        private readonly IMessagingChannelFactory _messagingChannelFactory;

        public MessagingTopicFactory(
            [NotNull] IProtocolChannel protocolChannel,
            [NotNull] IMessagingChannelFactory messagingChannelFactory)
        {
            _protocolChannel = protocolChannel;
            _messagingChannelFactory = messagingChannelFactory;
        }

        public IMessagingTopic<T> Create<T>(Guid id, [NotNull] IMessagingHandler<T> handler) 
            => new MessagingTopic<T>(id, _protocolChannel, handler, _messagingChannelFactory);
    }
}
