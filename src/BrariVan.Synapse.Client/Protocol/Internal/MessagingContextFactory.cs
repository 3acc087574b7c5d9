/*
 * Builds a messaging context for a protocol channel, with a topic factory that gives every topic
 * of that context the same channel and the injected messaging channel factory.
 */
using JetBrains.Annotations;
using Common.Logging;

namespace BrariVan.Synapse.Client.Protocol.Internal
{
    internal sealed class MessagingContextFactory : IMessagingContextFactory
    {
        private static readonly ILog Log = LogManager.GetLogger<MessagingContextFactory>();
        private readonly IMessagingChannelFactory _messagingChannelFactory;

        public MessagingContextFactory([NotNull] IMessagingChannelFactory messagingChannelFactory)
        {
            _messagingChannelFactory = messagingChannelFactory;
        }

        /// <summary>
        /// A new context and topic factory are created on each call; nothing is cached.
        /// </summary>
        public IMessagingContext Create([NotNull] IProtocolChannel protocolChannel)
        {
            Log.TraceFormat("Creating messaging context");

            var context = new MessagingContext(
                new MessagingTopicFactory(protocolChannel, _messagingChannelFactory));

            Log.TraceFormat("Created messaging context");
            return context;
        }
    }
}
