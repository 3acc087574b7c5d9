/*
 * Creates a fresh handler on each call and picks the concrete class by request kind: remote
 * invocation returning bytes or a byte stream, discovery returning candidates, and local handlers
 * returning Unit. It holds no state, so each call only forwards its arguments to a constructor.
 */
using System;
using System.Reactive;
using Common.Logging;
using BrariVan.Synapse.Messaging;
using BrariVan.Synapse.Model;
using BrariVan.Synapse.Model.Contracts;
using JetBrains.Annotations;

namespace BrariVan.Synapse.Client.Protocol.Internal
{
	internal sealed class MessagingHandlerFactory : IMessagingHandlerFactory
	{
		/// <summary>
		/// The handler's result is a single byte array; the streaming variant below yields an
		/// observable of byte arrays instead.
		/// </summary>
		public IMessagingHandler<Byte[]> CreateRemoteActionInvocationHandler ([NotNull] RemoteActionMetadata remoteActionMetadata, [NotNull] Byte[] inputMessage)
		{
			return new RemoteActionInvocationHandler(remoteActionMetadata, inputMessage);
		}

		public IMessagingHandler<IObservable<Byte[]>> CreateRemoteStreamingInvocationHandler([NotNull] RemoteActionMetadata remoteActionMetadata, [NotNull] Byte[] inputMessage)
		{
			return new RemoteStreamingActionInvocationHandler(remoteActionMetadata, inputMessage);
		}

		/// <summary>
		/// The three discovery overloads differ only in what identifies the target: an application,
		/// an action, or message references.
		/// </summary>
		public IMessagingHandler<IDiscoveryCandidate[]> GetDiscoveryHandler(
			[NotNull] ApplicationReference applicationReference,
			[NotNull] DiscoveryLocation location)
		{
			return new DiscoveryByApplicationHandler(applicationReference, location);
		}

		public IMessagingHandler<IDiscoveryCandidate[]> GetDiscoveryHandler(
			[NotNull] ActionReference actionReference,
			[NotNull] DiscoveryLocation location)
		{
			return new DiscoveryByActionHandler(actionReference, location);
		}

		public IMessagingHandler<IDiscoveryCandidate[]> GetDiscoveryHandler(
			[NotNull] MessageReference inputMessageReference,
			[NotNull] DiscoveryLocation location)
		{
			// Passes null for the output reference, unlike the overload below that takes both.
			return new DiscoveryByParametersHandler(inputMessageReference, null, location);
		}

		public IMessagingHandler<IDiscoveryCandidate[]> GetDiscoveryHandler(
			[NotNull] MessageReference inputMessageReference,
			[NotNull] MessageReference outputMessageReference,
			[NotNull] DiscoveryLocation location)
		{
			return new DiscoveryByParametersHandler(inputMessageReference, outputMessageReference, location);
		}

		/// <summary>
		/// Local handlers are built around an actionHost and complete with Unit, carrying no
		/// payload.
		/// </summary>
		public IMessagingHandler<Unit> CreateLocalActionInvocationHandler(IActionHost actionHost)
		{
			return new LocalActionInvocationHandler(actionHost);
		}

		public IMessagingHandler<Unit> CreateLocalStreamingInvocationHandler(IActionHost actionHost)
		{
			return new LocalStreamingInvocationHandler(actionHost);
		}
	}
}
