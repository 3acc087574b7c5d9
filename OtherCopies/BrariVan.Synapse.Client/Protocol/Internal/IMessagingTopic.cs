/*
 * A topic identified by a Guid that receives envelope messages through PutToInbox and exposes a
 * Completion task.
 */
using BrariVan.Synapse.Messaging.ProtocolV1;
using System;
using System.Threading.Tasks;

namespace BrariVan.Synapse.Client.Protocol.Internal
{
    internal interface IMessagingTopic : IAsyncDisposable, IDisposable
    {
        Guid Id { get; }
        Task Completion { get; }
        Task PutToInbox(EnvelopeMessage message);
    }
}
