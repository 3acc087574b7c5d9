/*
 * Creates typed messaging handlers for three kinds of work: invoking remote actions or streams
 * with a serialized input message, discovering candidates by application, action or message
 * references within a DiscoveryLocation, and serving local invocations through an action host. The
 * result type of each handler fixes what its Perform yields: raw bytes for a remote action, an
 * observable of bytes for a remote stream, an array of discovery candidates, or Unit for the local
 * handlers.
 */
using BrariVan.Synapse.Messaging.ProtocolV1;
using System;
using System.Reactive;

namespace BrariVan.Synapse.Client.Protocol.Internal
{
    internal interface IMessagingHandlerFactory
    {
        IMessagingHandler<byte[]> CreateRemoteActionInvocationHandler(RemoteActionMetadata remoteActionMetadata, byte[] inputMessage);
        IMessagingHandler<IObservable<byte[]>> CreateRemoteStreamingInvocationHandler(RemoteActionMetadata remoteActionMetadata, byte[] inputMessage);

        IMessagingHandler<IDiscoveryCandidate[]> GetDiscoveryHandler(ApplicationReference applicationReference, DiscoveryLocation location);

        IMessagingHandler<IDiscoveryCandidate[]> GetDiscoveryHandler(ActionReference actionReference, DiscoveryLocation location);
        IMessagingHandler<IDiscoveryCandidate[]> GetDiscoveryHandler(MessageReference inputMessageReference, DiscoveryLocation location);
        IMessagingHandler<IDiscoveryCandidate[]> GetDiscoveryHandler(MessageReference inputMessageReference, MessageReference outputMessageReference, DiscoveryLocation location);

        IMessagingHandler<Unit> CreateLocalActionInvocationHandler(IActionHost actionHost);
        IMessagingHandler<Unit> CreateLocalStreamingInvocationHandler(IActionHost actionHost);
    }
}
