/*
 * Finds actions offered over the messaging connection and turns each discovery candidate into a
 * callable proxy. The query, or the type mapped from T, picks which DiscoveryBy call is made.
 * TransformDiscoveryResult then expands every candidate into a service-level proxy, per-instance
 * proxies or both, as the mode flags say. CreateActionProxy picks a plain or streaming proxy by
 * action kind. Any failure reaches the caller as a MessagingException, including a query with no
 * usable filter.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.Client.Protocol;
using JetBrains.Annotations;

namespace BrariVan.Synapse.Client.Internal
{
	internal sealed class DiscoveryService : IDiscoveryService
	{
		private readonly IMessagingConnection _messagingConnection;
		private readonly IActionProxyFactory _actionProxyFactory;
		private readonly IActionTypeMapper _actionTypeMapper;

		private static readonly ILog Log = LogManager.GetLogger<DiscoveryService>();

		public DiscoveryService(IMessagingConnection messagingConnection,
			IActionProxyFactory actionProxyFactory,
			IActionTypeMapper actionTypeMapper)
		{
			_messagingConnection = messagingConnection;
			_actionProxyFactory = actionProxyFactory;
			_actionTypeMapper = actionTypeMapper;
		}

		/// <summary>
		/// This shorthand always searches the local location, and only the mode can be chosen.
		/// </summary>
		public Task<IActionProxyBase[]> Discover(DiscoveryQuery query, DiscoveryMode discoveryMode = DiscoveryMode.Service)
		{
			return Discover(query, new DiscoveryOptions(discoveryMode, DiscoveryLocation.Local));
		}

		public async Task<IActionProxyBase[]> Discover(DiscoveryQuery query, DiscoveryOptions discoveryOptions)
		{
			// A null options argument falls back to DiscoveryOptions.Default, so Mode and Location
			// can always be read below.
			discoveryOptions = discoveryOptions ?? DiscoveryOptions.Default;
			try
			{
				Log.InfoFormat("Discovering actions by query {{{0}}}", query);

				IDiscoveryCandidate[] discoveryResult;
				// Only the first filter that is set is used, in this order: action, application,
				// input plus output message, input message alone. A query with only an output
				// message falls to the else branch.
				if (query.ActionReference != null)
				{
					discoveryResult = await _messagingConnection.DiscoveryByAction(query.ActionReference, discoveryOptions.Location);
				}
				else if (query.ApplicationReference != null)
				{
					discoveryResult = await _messagingConnection.DiscoveryByApplication(query.ApplicationReference, discoveryOptions.Location);
				}
				else if (query.InputMessageReference != null && query.OutputMessageReference != null)
				{
					discoveryResult = await _messagingConnection.DiscoveryByMessage(query.InputMessageReference,
						query.OutputMessageReference, discoveryOptions.Location);
				}
				else if (query.InputMessageReference != null)
				{
					discoveryResult = await _messagingConnection.DiscoveryByMessage(query.InputMessageReference,
						discoveryOptions.Location);
				}
				else
				{
					// This is thrown inside the try, so callers get it wrapped in a
					// MessagingException rather than as an ArgumentException.
					throw new System.ArgumentException("Query should contain at least one filter defined", nameof(query));
				}

				// TransformDiscoveryResult is a lazy iterator. ToArray runs it here, inside the
				// try, so errors from proxy creation are wrapped as well.
				var result = discoveryResult
					.SelectMany((x) => TransformDiscoveryResult(x, discoveryOptions.Mode))
					.ToArray();

				Log.InfoFormat("Successfully discovered {0} actions by query {{{1}}}", result.Length, query);
				return result;
			}
			catch (System.Exception exception)
			{
				var messagingException = new MessagingException(
					string.Format("Exception while discovering actions by query {{{0}}}", query),
					exception);
				Log.ErrorFormat("Rethrowing exception to the client", messagingException);
				throw messagingException;
			}
		}

		public Task<T[]> Discover<T>(DiscoveryMode discoveryMode = DiscoveryMode.Service) where T : class, IActionProxyBase, IStrongTypedActionProxy
		{
			return Discover<T>(new DiscoveryOptions(discoveryMode, DiscoveryLocation.Local));
		}

		public async Task<T[]> Discover<T>(DiscoveryOptions discoveryOptions) where T : class, IActionProxyBase, IStrongTypedActionProxy
		{
			discoveryOptions = discoveryOptions ?? DiscoveryOptions.Default;
			try
			{
				// The proxy type is mapped to an action. When that mapping gives no action
				// reference, discovery goes by its input and output messages instead.
				var actionInfo = _actionTypeMapper.Map(typeof(T));
				IDiscoveryCandidate[] discoveryResult;
				if (actionInfo.Reference != null)
				{
					discoveryResult = await _messagingConnection.DiscoveryByAction(actionInfo.Reference, discoveryOptions.Location);
				}
				else
				{
					discoveryResult = await _messagingConnection.DiscoveryByMessage(actionInfo.InputMessageReference,
						actionInfo.OutputMessageReference, discoveryOptions.Location);
				}

				return
					discoveryResult
						.Where((x) => x.IsStream == (actionInfo.Kind == ActionKind.Stream))
						.SelectMany((x) => TransformDiscoveryResult(x, discoveryOptions.Mode))
						.Select((x) => _actionProxyFactory.CreateActionProxy<T>(_messagingConnection, x.Host, x.Action.Reference, x.DefaultTimeout))
						.ToArray();
			}
			catch (System.Exception exception)
			{
				var messagingException = new MessagingException($"Exception while discovering services of type {typeof(T)}", exception);
				Log.ErrorFormat("Rethrowing exception to the client", messagingException);
				throw messagingException;
			}
		}

		private IEnumerable<IActionProxyBase> TransformDiscoveryResult(IDiscoveryCandidate discoveryCandidate, DiscoveryMode mode)
		{
			var action = new ActionMetadata(
				discoveryCandidate.Action,
				discoveryCandidate.InputMessage,
				discoveryCandidate.OutputMessage,
				discoveryCandidate.IsStream ? ActionKind.Stream : ActionKind.Action);

			// TimeoutMs is in milliseconds; for example, 30000 becomes a 30 second timeout.
			var timeout = System.TimeSpan.FromMilliseconds(discoveryCandidate.TimeoutMs);

			if (mode.HasFlag(DiscoveryMode.Service))
			{
				yield return CreateActionProxy(action, new ApplicationInstanceReference(discoveryCandidate.Application, 0, discoveryCandidate.Broker), timeout);
			}

			if (!mode.HasFlag(DiscoveryMode.ServiceInstances))
			{
				yield break;
			}

			// The service-level proxy above already uses instance 0, so 0 is filtered out here and
			// the rest come in ascending order. For example, with both flags set and instances {3,
			// 0, 1}, proxies are made for 0, 1 and 3.
			foreach (var instance
				in discoveryCandidate.Instances.Where(x => x != 0).OrderBy(x => x))
			{
				yield return CreateActionProxy(action, new ApplicationInstanceReference(discoveryCandidate.Application, instance, discoveryCandidate.Broker), timeout);
			}
		}

		private IActionProxyBase CreateActionProxy(ActionMetadata action, ApplicationInstanceReference host, System.TimeSpan timeout)
		{
			switch (action.Kind)
			{
				case ActionKind.Action:
					return _actionProxyFactory.CreateActionProxy(_messagingConnection, host, action, timeout);
				case ActionKind.Stream:
					return _actionProxyFactory.CreateStreamingActionProxy(_messagingConnection, host, action, timeout);
			}
			// Reached for any kind other than Action or Stream.
			throw new System.NotSupportedException($"Unknown action kind: {action.Kind}");
		}
	}
}
