/*
 * A Guid-identified topic with an inbox for envelope messages and a Completion task; the generic
 * form produces a result through Perform.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Synapse.Messaging.ProtocolV1;

namespace BrariVan.Synapse.Client.Protocol.Internal
{
    internal interface IMessagingTopic : IAsyncDisposable
    {
        Guid Id { get; }

        Task Completion { get; }

        Task PutToInbox(EnvelopeMessage message);
    }

    internal interface IMessagingTopic<T> : IMessagingTopic
    {
        Task<T> Perform(CancellationToken cancellationToken);
    }
}
