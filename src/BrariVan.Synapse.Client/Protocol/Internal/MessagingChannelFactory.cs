/*
 * Creates a MessagingChannel for a given id and protocol channel, using the single protocol
 * serializer passed to the constructor. Every channel this factory creates therefore shares that
 * serializer instance.
 */
using System;
using JetBrains.Annotations;

namespace BrariVan.Synapse.Client.Protocol.Internal
{
    internal sealed class MessagingChannelFactory : IMessagingChannelFactory
    {
        #region Fields

        private readonly IProtocolSerializer _protocolSerializer;

        #endregion


        #region Constructors

        public MessagingChannelFactory(IProtocolSerializer protocolSerializer)
        {
            _protocolSerializer = protocolSerializer;
        }

        #endregion


        #region Implementation of IMessagingChannelFactory

        public IMessagingChannel Create(Guid id, IProtocolChannel protocolChannel)
        {
            return new MessagingChannel(id, protocolChannel, _protocolSerializer);
        }

        #endregion
    }
}
