/*
 * Builds an IMessagingChannel with a given Guid over a protocol channel.
 */
using System;

namespace BrariVan.Synapse.Client.Protocol.Internal
{
    internal interface IMessagingChannelFactory
    {
        IMessagingChannel Create(Guid id, IProtocolChannel protocolChannel);
    }
}
