/*
 * Builds a typed topic with a given Guid around a handler of the same result type.
 */
using System;

namespace BrariVan.Synapse.Client.Protocol.Internal
{
    internal interface IMessagingTopicFactory
    {
        IMessagingTopic<T> Create<T>(Guid id, IMessagingHandler<T> handler);
    }
}
