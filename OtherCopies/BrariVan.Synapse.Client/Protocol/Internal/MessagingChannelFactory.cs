using System;

namespace BrariVan.Synapse.Client.Protocol.Internal
{
    /// <summary>
    /// This class represents a provider class for client messaging topics.
    /// </summary>
    internal sealed class MessagingChannelFactory : IMessagingChannelFactory
    {
        /// <summary>
        /// One serializer is shared by every channel this factory creates.
        /// </summary>
        private readonly IProtocolSerializer _protocolSerializer;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="protocolSerializer">Protocol serializer.</param>
        public MessagingChannelFactory(IProtocolSerializer protocolSerializer)
        {
            _protocolSerializer = protocolSerializer;
        }

        /// <summary>
        /// Method that creates a messaging channel.
        /// </summary>
        /// <param name="id">Messaging channel unique identifier.</param>
        /// <param name="protocolChannel">Protocol channel.</param>
        /// <returns>Messaging channel.</returns>
        public IMessagingChannel Create(Guid id, IProtocolChannel protocolChannel)
        {
            return new MessagingChannel(id, protocolChannel, _protocolSerializer);
        }
    }
}
