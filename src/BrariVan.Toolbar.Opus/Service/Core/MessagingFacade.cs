/*
 * Invokes remote actions and discovers their providers over Synapse messaging connections. Each
 * call opens its own connection for the given user through Connect and disposes it when finished.
 * Connect, InvokeAction and Discover each bound their wait with their own CancellationTokenSource.
 * When that timer caused the cancellation, they turn it into a TimeoutException naming the action
 * or user. Any other cancellation is rethrown unchanged. The connection and discovery timeouts are
 * fixed at construction, while the invocation timeout comes with each call.
 */
namespace BrariVan.Toolbar.Opus.Service.Core
{
	using System;
	using System.Threading;
	using System.Threading.Tasks;

	using global::Common.Logging;

	using BrariVan.Synapse.Client;
	using BrariVan.Synapse.Client.Protocol;
	using BrariVan.Synapse.Model.References;
	using BrariVan.Toolbar.Opus.Service.Contracts;
	using ApplicationInstanceReference = BrariVan.Synapse.Client.ApplicationInstanceReference;

	internal class MessagingFacade : IMessagingFacade
	{
		public MessagingFacade(IMessagingConnectionFactory messagingConnectionFactory, TimeSpan connectionTimeout, TimeSpan discoveryTimeout)
		{
			_messagingConnectionFactory = messagingConnectionFactory;
			_connectionTimeout = connectionTimeout;
			_discoveryTimeout = discoveryTimeout;
		}

		public async Task<byte[]> InvokeAction(IApplicationReference applicationReference, IActionReference actionReference, IMessageReference inputMessageReference, IMessageReference outputMessageReference, byte[] message, IApplicationReference user, TimeSpan timeout)
		{
			Logger.InfoFormat("InvokeAction {0}::{1}({2})", applicationReference, actionReference, inputMessageReference);
			using (var connection = await Connect(user))
			{
				// The target instance is always 0 and the action kind is left at its default, so
				// only the references and the payload come from the caller.
				var remoteAction = new RemoteActionMetadata(
					new ApplicationInstanceReference(applicationReference.ToClientModel(), 0),
					new ActionMetadata(
						actionReference.ToClientModel(),
						inputMessageReference.ToClientModel(),
						outputMessageReference.ToClientModel(),
						default(ActionKind)
					)
				);
				// Disposing the source at the end of the block also drops its pending timer when
				// Invoke finishes before the timeout.
				using (var invocationTimeoutCancellation = new CancellationTokenSource())
				{
					invocationTimeoutCancellation.CancelAfter(timeout);
					try
					{
						return await connection.Invoke(remoteAction, message, invocationTimeoutCancellation.Token);
					}
					catch (OperationCanceledException)
					{
						// Checking the local source tells this timer apart from a cancellation
						// raised inside the connection.
						if (invocationTimeoutCancellation.IsCancellationRequested)
							throw new TimeoutException($"Timeout during invocation of action {actionReference} as {user}");

						throw;
					}
				}
			}
		}

		public async Task<IDiscoveryCandidate[]> Discover(IActionReference actionReference, IApplicationReference user)
		{
			Logger.InfoFormat("Discover by action reference {0}", actionReference);
			using (var connection = await Connect(user))
			{
				using (var discoveryTimeoutCancellation = new CancellationTokenSource())
				{
					discoveryTimeoutCancellation.CancelAfter(_discoveryTimeout);
					try
					{
						// DiscoveryByAction takes no token, so it races a delay on the timeout
						// token; a discovery that never completes ends in a TimeoutException.
						var discovery = connection.DiscoveryByAction(actionReference.ToClientModel(), DiscoveryLocation.Global);
						// The outer await rethrows whatever ended the task that finished first.
						// For example, with a 5 s timeout and discovery done at 2 s, the delay is
						// ignored, while a discovery still pending at 5 s leaves the cancelled
						// delay to throw here.
						await await Task.WhenAny(discovery, Task.Delay(Timeout.Infinite, discoveryTimeoutCancellation.Token));
						return await discovery;
					}
					catch (OperationCanceledException)
					{
						if (discoveryTimeoutCancellation.IsCancellationRequested)
							throw new TimeoutException($"Timeout during discovery action {actionReference} as {user}");

						throw;
					}
				}
			}
		}

		async Task<IMessagingConnection> Connect(IApplicationReference user)
		{
			using (var connectionTimeoutCancellation = new CancellationTokenSource())
			{
				connectionTimeoutCancellation.CancelAfter(_connectionTimeout);
				try
				{
					// The identity's second part is null. ConfigureAwait(false) lets the
					// continuation run on any thread, which is harmless here because only the
					// result is returned.
					return await _messagingConnectionFactory.Create(new ClientIdentity(user.ToClientModel(), null), new EmptyActionHost(), connectionTimeoutCancellation.Token).ConfigureAwait(false);
				}
				catch (OperationCanceledException)
				{
					if (connectionTimeoutCancellation.IsCancellationRequested)
						throw new TimeoutException($"Timeout during connecting to Synapse as {user}");

					throw;
				}
			}
		}

		readonly IMessagingConnectionFactory _messagingConnectionFactory;
		readonly TimeSpan _connectionTimeout;
		readonly TimeSpan _discoveryTimeout;

		static readonly ILog Logger = LogManager.GetLogger<MessagingFacade>();
	}
}
