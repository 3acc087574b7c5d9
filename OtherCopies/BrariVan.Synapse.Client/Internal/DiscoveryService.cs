/*
 * Finds remote actions through the messaging connection and turns each discovery result into
 * action proxies. Callers either pass a query, which goes to one of the connection's discovery
 * calls depending on which filter is set, or a proxy type, whose mapped action info picks the
 * call. TransformDiscoveryResult expands each candidate according to the discovery mode flags. The
 * proxy factory builds the resulting proxies, and every proxy shares the one messaging connection.
 * Any failure is logged and rethrown wrapped in a MessagingException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.Client.Protocol;
#region Using static

using static BrariVan.Synapse.Client.ActionKind;
using static BrariVan.Synapse.Client.DiscoveryMode;
#endregion

namespace BrariVan.Synapse.Client.Internal
{
    /// <summary>
    /// Holds no per-call state; its three collaborators are set once in the constructor and reused
    /// by every discovery.
    /// </summary>
    internal sealed class DiscoveryService : IDiscoveryService
    {
        private static readonly ILog Log = LogManager.GetCurrentClassLogger();
        
        private readonly IMessagingConnection _messagingConnection;
        private readonly IActionProxyFactory _actionProxyFactory;
        private readonly IActionTypeMapper _actionTypeMapper;

        public DiscoveryService(IMessagingConnection messagingConnection, IActionProxyFactory actionProxyFactory, IActionTypeMapper actionTypeMapper)
        {
            _messagingConnection = messagingConnection;
            _actionProxyFactory = actionProxyFactory;
            _actionTypeMapper = actionTypeMapper;
        }

        
        /// <inheritdoc />
        public Task<IActionProxyBase[]> Discover(DiscoveryQuery query, DiscoveryMode discoveryMode = Default)
        {
            // The overloads that take only a mode always search the local location.
            return Discover(query, new DiscoveryOptions(discoveryMode, DiscoveryLocation.Local));
        }

        /// <inheritdoc />
        public async Task<IActionProxyBase[]> Discover(DiscoveryQuery query, DiscoveryOptions discoveryOptions)
        {
            Log.InfoFormat("Discovering actions by query {{{0}}}", query);

            // A null options argument falls back to DiscoveryOptions.Default, so later reads of
            // Location and Mode need no null check.
            discoveryOptions = discoveryOptions ?? DiscoveryOptions.Default;

            try
            {
                // Filters are checked in a fixed priority: action, then application, then input
                // and output message together, then input message alone. An output message without
                // an input message is not enough and leads to the ArgumentException, which the
                // catch below wraps like any other error.
                var discoveryCandidates =
                    query.ActionReference != null
                        ? await _messagingConnection.DiscoveryByAction(query.ActionReference, discoveryOptions.Location)
                        : query.ApplicationReference != null
                            ? await _messagingConnection.DiscoveryByApplication(query.ApplicationReference, discoveryOptions.Location)
                            : query.InputMessageReference != null && query.OutputMessageReference != null
                                ? await _messagingConnection.DiscoveryByMessage(query.InputMessageReference, query.OutputMessageReference, discoveryOptions.Location)
                                : query.InputMessageReference != null
                                    ? await _messagingConnection.DiscoveryByMessage(query.InputMessageReference, discoveryOptions.Location)
                                    : throw new ArgumentException("Query should contain at least one filter defined", nameof(query));

                // One candidate can yield zero, one or several proxies depending on the mode, so
                // the logged count can differ from the number of candidates.
                var actionProxies = discoveryCandidates.SelectMany(x => TransformDiscoveryResult(x, discoveryOptions.Mode)).ToArray();
            
                Log.InfoFormat("Successfully discovered {0} actions by query {{{1}}}", actionProxies.Length, query);

                return actionProxies;
            }
            catch (Exception e)
            {
                // The original exception is kept as the inner exception of the wrapper.
                var me = new MessagingException(string.Format("Exception while discovering actions by query {{{0}}}", query), e);
                Log.ErrorFormat("Rethrowing exception to the client", me);
                throw me;
            }
        }
        
        /// <inheritdoc />
        public Task<T[]> Discover<T>(DiscoveryMode discoveryMode = DiscoveryMode.Default) where T : class, IActionProxyBase, IStrongTypedActionProxy
        {
            return Discover<T>(new DiscoveryOptions(discoveryMode, DiscoveryLocation.Local));
        }
        
        /// <inheritdoc />
        public async Task<T[]> Discover<T>(DiscoveryOptions discoveryOptions) where T : class, IActionProxyBase, IStrongTypedActionProxy
        {
            discoveryOptions = discoveryOptions ?? DiscoveryOptions.Default;

            try
            {
                // The type mapper supplies the action reference, the message references and the
                // kind for T.
                var actionInfo = _actionTypeMapper.Map(typeof(T));
                
                // Without an action reference, the search falls back to the pair of message
                // references.
                var discoveryCandidates =
                    actionInfo.Reference != null
                        ? await _messagingConnection.DiscoveryByAction(actionInfo.Reference, discoveryOptions.Location)
                        : await _messagingConnection.DiscoveryByMessage(actionInfo.InputMessageReference, actionInfo.OutputMessageReference, discoveryOptions.Location);

                // A candidate is kept only if its streaming flag matches T: a RequestStreaming
                // proxy type accepts streaming candidates, and any other kind accepts only
                // non-streaming ones.
                return discoveryCandidates
                    .Where(x => x.IsStream == (actionInfo.Kind == RequestStreaming))
                    .SelectMany(x => TransformDiscoveryResult(x, discoveryOptions.Mode))
                    .Select(CreateActionProxy<T>)
                    .ToArray();
            }
            catch (Exception e)
            {
                var me = new MessagingException(string.Format("Exception while discovering services of type {0}", typeof(T)), e);
                Log.ErrorFormat("Rethrowing exception to the client", me);
                throw me;
            }
        }

        /// <summary>
        /// Lazily yields proxies for one candidate. The mode is tested as flags, so a mode that has
        /// both Default and Online yields the instance-0 proxy first and then one proxy per listed
        /// instance.
        /// </summary>
        private IEnumerable<IActionProxyBase> TransformDiscoveryResult(IDiscoveryCandidate discoveryCandidate, DiscoveryMode mode)
        {
            // The candidate's IsStream flag decides the kind, which later selects the factory
            // method.
            var action = new ActionMetadata(discoveryCandidate.Action, discoveryCandidate.InputMessage, discoveryCandidate.OutputMessage, discoveryCandidate.IsStream ? RequestStreaming : RequestResponse);
            // TimeoutMs is read as milliseconds; for example, 30000 gives a 30-second default
            // timeout.
            var timeout = TimeSpan.FromMilliseconds(discoveryCandidate.TimeoutMs);

            if (mode.HasFlag(Default))
            {
                yield return CreateActionProxy(action,
                    new ApplicationInstanceReference(discoveryCandidate.Application, 0, discoveryCandidate.Broker), timeout);
            }

            if (mode.HasFlag(Online))
            {
                // Zero entries are dropped, so the Online branch never repeats the host made
                // above. The rest are sorted ascending, so {7, 0, 3} yields proxies for 3 then 7.
                // Duplicates are not removed.
                var instances = from instance in discoveryCandidate.Instances where instance != 0 select instance;
                foreach (var instance in instances.OrderBy(x => x))
                {
                    yield return CreateActionProxy(action,
                        new ApplicationInstanceReference(discoveryCandidate.Application, instance, discoveryCandidate.Broker), timeout);
                }
            }
        }

        private T CreateActionProxy<T>(IActionProxyBase x) where T : class, IActionProxyBase, IStrongTypedActionProxy
        {
            return _actionProxyFactory.CreateActionProxy<T>(_messagingConnection, x.Host, x.Action.Reference, x.DefaultTimeout);
        }

        /// <summary>
        /// Only RequestResponse and RequestStreaming are handled; any other kind throws
        /// NotSupportedException.
        /// </summary>
        private IActionProxyBase CreateActionProxy(ActionMetadata action, ApplicationInstanceReference host, TimeSpan timeout)
        {
            switch (action.Kind)
            {
                case RequestResponse:
                    return _actionProxyFactory.CreateActionProxy(_messagingConnection, host, action, timeout);
                case RequestStreaming:
                    return _actionProxyFactory.CreateStreamingActionProxy(_messagingConnection, host, action, timeout);
                default:
                    throw new NotSupportedException($"Unknown action kind: {action.Kind}");
            }
        }
    }
}
