/*
 * Creates a typed topic for a Guid that runs the given handler.
 */
using System;

namespace BrariVan.Synapse.Client.Protocol.Internal
{
    internal interface IMessagingTopicFactory
    {
        IMessagingTopic<T> Create<T>(Guid id, IMessagingHandler<T> handler);
    }
}
