/*
 * Holds the host, action metadata and optional default timeout shared by action proxies, and
 * rejects a negative timeout at construction. It answers whether the action can be invoked by
 * asking the messaging connection to discover providers of the action anywhere.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.Client.Protocol;
using JetBrains.Annotations;

namespace BrariVan.Synapse.Client.Internal
{
	internal abstract class ActionProxyBase : IActionProxyBase
	{
		private static readonly ILog Log = LogManager.GetLogger<ActionProxyBase>();

		private readonly IMessagingConnection _messagingConnection;

		protected ActionProxyBase([NotNull] IMessagingConnection messagingConnection, [NotNull] ApplicationInstanceReference host, [NotNull] ActionMetadata action, [CanBeNull] TimeSpan? defaultTimeout) {
			// Null and zero are both accepted; only a negative value such as -1 second is refused.
			if (defaultTimeout.HasValue && defaultTimeout.Value < TimeSpan.Zero) {
				throw new ArgumentException(@"Non-negative value expected", @"defaultTimeout");
			}

			_messagingConnection = messagingConnection;
			Host = host;
			DefaultTimeout = defaultTimeout;
			Action = action;
		}

		public ApplicationInstanceReference Host { get; private set; }

		public ActionMetadata Action { get; private set; }

		[CanBeNull]
		public TimeSpan? DefaultTimeout { get; private set; }

		public Task<bool> CanInvoke() {
			return Task.Factory.RunOnThreadPool(async () => {
				try {
					Log.InfoFormat(@"Checking if action {0} hosted in {1} can be invoked", Action.Reference, Host);
					var candidates = await _messagingConnection.DiscoveryByAction(Action.Reference, DiscoveryLocation.Anywhere);
					// A candidate matches when its application equals the host's, and the host is
					// the default instance or the candidate lists the host's instance. The broker
					// must also agree: the same broker for a remote host, no broker for a local
					// one.
					return candidates.Any(x => (x.Application == Host.Application) && (Host.IsDefaultInstance || x.Instances.Contains(Host.Instance))
						&& (Host.IsRemoteInstance && Equals(Host.Broker, x.Broker) || !Host.IsRemoteInstance && x.Broker == null));
				} catch (Exception ex) {
					var e = new MessagingException(string.Format(@"Exception while checking if action {0} hosted by {1} can be invoked", Action.Reference, Host), ex);
					Log.Error(@"Rethrowing exception to the client", e);
					throw e;
				}
			});
		}
	}
}
