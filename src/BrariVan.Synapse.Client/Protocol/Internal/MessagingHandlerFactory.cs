/*
 * Maps each kind of request to its handler type. Remote one-shot and streaming invocations carry
 * the action metadata and input bytes. The discovery overloads look up by application, action or
 * message references. Local invocation handlers receive the action host that executes incoming
 * requests. Each call returns a new handler instance.
 */
using System;
using System.Reactive;
using JetBrains.Annotations;

namespace BrariVan.Synapse.Client.Protocol.Internal
{
    internal sealed class MessagingHandlerFactory : IMessagingHandlerFactory
    {
        public IMessagingHandler<byte[]> CreateRemoteActionInvocationHandler(
            RemoteActionMetadata remoteActionMetadata,
            [NotNull] byte[] inputMessage)
            => new RemoteActionInvocationHandler(remoteActionMetadata, inputMessage);

        public IMessagingHandler<IObservable<byte[]>> CreateRemoteStreamingInvocationHandler(
            RemoteActionMetadata remoteActionMetadata,
            [NotNull] byte[] inputMessage
        )
          => new RemoteStreamingActionInvocationHandler(remoteActionMetadata, inputMessage);

        public IMessagingHandler<IDiscoveryCandidate[]> GetDiscoveryHandler(
            ApplicationReference applicationReference,
            DiscoveryLocation location )
            =>  new DiscoveryByApplicationHandler(applicationReference, location);

        public IMessagingHandler<IDiscoveryCandidate[]>
            GetDiscoveryHandler(ActionReference actionReference, DiscoveryLocation location)
            => new DiscoveryByActionHandler(actionReference, location);

        /// <summary>
        /// Input-only lookup reuses the parameter handler with a null output reference.
        /// </summary>
        public IMessagingHandler<IDiscoveryCandidate[]> GetDiscoveryHandler(
            MessageReference inputMessageReference,
            DiscoveryLocation location )
            => new DiscoveryByParametersHandler(inputMessageReference, null, location);

        public IMessagingHandler<IDiscoveryCandidate[]> GetDiscoveryHandler(
            MessageReference inputMessageReference,
            MessageReference outputMessageReference,
            DiscoveryLocation location
            ) => new DiscoveryByParametersHandler(inputMessageReference, outputMessageReference, location);

        public IMessagingHandler<Unit> CreateLocalActionInvocationHandler(
            IActionHost actionHost
            ) => new LocalActionInvocationHandler(actionHost);

        public IMessagingHandler<Unit> CreateLocalStreamingInvocationHandler(
            IActionHost actionHost
            ) => new LocalStreamingInvocationHandler(actionHost);
    }
}
