/*
 * Creates the handlers behind each kind of exchange. Remote invocation handlers take the target
 * metadata and the raw input bytes, and return either a single byte array or an observable stream.
 * The four discovery overloads match the discovery calls on IMessagingConnection and return
 * candidate arrays. The local invocation handlers serve calls through an IActionHost and have no
 * result, so they yield Rx Unit.
 */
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
