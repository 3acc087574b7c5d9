/*
 * Builds a MessagingContext for a given protocol channel, backed by a new MessagingTopicFactory
 * made from that channel and the channel factory supplied at construction.
 */
using Common.Logging;
using JetBrains.Annotations;

namespace BrariVan.Synapse.Client.Protocol.Internal
{
    internal sealed class MessagingContextFactory : IMessagingContextFactory
    {
        public MessagingContextFactory([NotNull] IMessagingChannelFactory messagingChannelFactory)
        {
            _messagingChannelFactory = messagingChannelFactory;
        }

        public IMessagingContext Create([NotNull] IProtocolChannel protocolChannel)
        {
            Log.TraceFormat("Creating messaging context");

            // Each call returns an independent context with its own topic registry. The channel
            // factory is the only state shared across calls.
            var context = new MessagingContext(
                new MessagingTopicFactory(protocolChannel, _messagingChannelFactory));

            Log.TraceFormat("Created messaging context");

            return context;
        }

        private static readonly ILog Log = LogManager.GetCurrentClassLogger();
        private readonly IMessagingChannelFactory _messagingChannelFactory;
    }
}
