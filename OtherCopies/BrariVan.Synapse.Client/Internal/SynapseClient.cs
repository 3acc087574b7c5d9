/*
 * Implements ISynapseClient as a thin coordinator over one messaging connection. The constructor
 * stores the collaborators and registers cleanup on the Disposer. The internal Initialize must run
 * before other members are used: it creates the connection, registers it and a logging
 * subscription with the Disposer, and builds the DiscoveryService. Proxy-creation methods log and
 * then delegate to the action proxy factory with the stored connection, and the discovery methods
 * pass their call to the DiscoveryService. Disconnected handlers are kept in
 * _disconnectSubscribers next to their connection subscriptions, so both remove and disposal can
 * release them.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Synapse.Client.Protocol;
using Common.Logging;
using JetBrains.Annotations;

namespace BrariVan.Synapse.Client.Internal
{
    internal sealed class SynapseClient : ISynapseClient
    {
        private static readonly ILog Log = LogManager.GetCurrentClassLogger();

        private readonly ClientIdentity _clientIdentity;
        private readonly IActionHost _actionHost;
        private readonly IActionProxyFactory _actionProxyFactory;
        private readonly IActionTypeMapper _actionTypeMapper;

        private readonly Disposer _disposer;
        /// <summary>
        /// Maps each Disconnected handler to the subscription made for it on the connection's
        /// Disconnected stream, so the remove accessor can find and release it.
        /// ConcurrentDictionary lets handlers be added and removed from different threads.
        /// </summary>
        private readonly ConcurrentDictionary<Action<Exception>, IDisposable> _disconnectSubscribers = new ConcurrentDictionary<Action<Exception>, IDisposable>();

        /// <summary>
        /// Null until Initialize completes. The proxy methods and the Disconnected add accessor
        /// read it, and add throws while it is still null.
        /// </summary>
        private IMessagingConnection _messagingConnection;
        /// <summary>
        /// Built in Initialize from the same connection, factory and mapper. Every Discover
        /// overload calls into it.
        /// </summary>
        private IDiscoveryService _discoveryService;

        public SynapseClient(
            ClientIdentity clientIdentity,
            IActionHost actionHost,
            IActionProxyFactory actionProxyFactory,
            IActionTypeMapper actionTypeMapper)
        {
            _clientIdentity = clientIdentity;
            _actionHost = actionHost;
            _actionProxyFactory = actionProxyFactory;
            _actionTypeMapper = actionTypeMapper;
            _disposer = new Disposer(this);

            // When the Disposer reports disposal, this releases all Disconnected subscriptions and
            // logs. ExecuteSynchronously with CancellationToken.None runs it on the completing
            // thread, and the try/catch keeps a failing subscription from skipping the final debug
            // log.
            _disposer.Disposed.ContinueWith(
                t =>
                {
                    try
                    {
                        DisposeDisconnectSubscribers();
                    }
                    catch (Exception ex)
                    {
                        Log.ErrorFormat("Exception while disposing Disconnected event subscribers", ex);
                    }

                    Log.DebugFormat("Client {0} disposed", ApplicationReference);
                },
                CancellationToken.None,
                TaskContinuationOptions.ExecuteSynchronously,
                TaskScheduler.Default).IgnoreContinuation();
        }

        /// <summary>
        /// Uses custom accessors instead of a delegate field. Each handler becomes its own
        /// subscription on _messagingConnection.Disconnected, and handlers can only be added after
        /// Initialize.
        /// </summary>
        [NotNull]
        public event Action<Exception> Disconnected
        {
            add
            {
                if (_messagingConnection == null)
                {
                    throw new InvalidOperationException("Connection is not initialized");
                }

                // The handler is passed as the error callback, so it receives the exception when
                // the close faults. Completion calls it with null, and ordinary items are ignored.
                IDisposable messagingConnectionDisconnectedSubsription = _messagingConnection.Disconnected.Subscribe(
                    _ => { },
                    value,
                    () => value(null));

                // If storing the pair throws, the new subscription is disposed before the
                // exception is rethrown, so it is not left attached to the connection.
                try
                {
                    _disconnectSubscribers.TryAdd(value, messagingConnectionDisconnectedSubsription);
                }
                catch
                {
                    messagingConnectionDisconnectedSubsription.Dispose();
                    throw;
                }
            }
            remove
            {
                IDisposable subscription;
                // Removing a handler that was never added, or was already removed, finds nothing
                // and does nothing.
                if (_disconnectSubscribers.TryRemove(value, out subscription))
                {
                    subscription.Dispose();
                }
            }
        }

        public ApplicationReference ApplicationReference => _clientIdentity.ApplicationReference;

        /// <summary>
        /// Passes null as the timeout, unlike the next overload, which forwards defaultTimeout.
        /// Both read _messagingConnection, so Initialize must have finished first.
        /// </summary>
        public IActionProxy<TInputMessage, TOutputMessage> CreateActionProxy<TInputMessage, TOutputMessage>(ApplicationInstanceReference targetApp, ActionReference targetAction)
        {
            Log.DebugFormat("Creating action proxy: taget app = {0}, target action = {1}, input message type = {2}, output message type = {3}", targetApp, targetAction, typeof(TInputMessage), typeof(TOutputMessage));

            var result = _actionProxyFactory.CreateActionProxy<TInputMessage, TOutputMessage>(_messagingConnection, targetApp, targetAction, null);

            Log.TraceFormat("Created action proxy: {0}", result);
            return result;
        }

        public IActionProxy<TInputMessage, TOutputMessage> CreateActionProxy<TInputMessage, TOutputMessage>(ApplicationInstanceReference targetApp, ActionReference targetAction, TimeSpan defaultTimeout)
        {
            Log.DebugFormat("Creating action proxy: taget app = {0}, target action = {1}, input message type = {2}, output message type = {3}, default timeout = {4}", targetApp, targetAction, typeof(TInputMessage), typeof(TOutputMessage), defaultTimeout);

            var result = _actionProxyFactory.CreateActionProxy<TInputMessage, TOutputMessage>(_messagingConnection, targetApp, targetAction, defaultTimeout);

            Log.TraceFormat("Created action proxy: {0}", result);
            return result;
        }

        /// <summary>
        /// Streaming counterpart of the pair above. It logs the same way and makes the same
        /// null-versus-given timeout split, but calls CreateStreamingActionProxy.
        /// </summary>
        public IStreamingActionProxy<TInputMessage, TOutputMessage> CreateStreamingActionProxy<TInputMessage, TOutputMessage>(ApplicationInstanceReference targetApp, ActionReference targetAction)
        {
            Log.DebugFormat("Creating streaming action proxy: taget app = {0}, target action = {1}, input message type = {2}, output message type = {3}", targetApp, targetAction, typeof(TInputMessage), typeof(TOutputMessage));

            var result = _actionProxyFactory.CreateStreamingActionProxy<TInputMessage, TOutputMessage>(_messagingConnection, targetApp, targetAction, null);

            Log.TraceFormat("Created streaming action proxy: {0}", result);
            return result;
        }

        public IStreamingActionProxy<TInputMessage, TOutputMessage> CreateStreamingActionProxy<TInputMessage, TOutputMessage>(ApplicationInstanceReference targetApp, ActionReference targetAction, TimeSpan defaultTimeout)
        {
            Log.DebugFormat("Creating streaming action proxy: taget app = {0}, target action = {1}, input message type = {2}, output message type = {3}, default timeout = {4}", targetApp, targetAction, typeof(TInputMessage), typeof(TOutputMessage), defaultTimeout);

            var result = _actionProxyFactory.CreateStreamingActionProxy<TInputMessage, TOutputMessage>(_messagingConnection, targetApp, targetAction, defaultTimeout);

            Log.TraceFormat("Created streaming action proxy: {0}", result);
            return result;
        }

        /// <summary>
        /// Resolves the target action from T itself. The mapper supplies both the action reference
        /// and the timeout, so the caller gives only the target app.
        /// </summary>
        public T CreateActionProxy<T>(ApplicationInstanceReference targetApp)
            where T : class, IActionProxyBase, IConcreteActionProxy
        {
            Log.DebugFormat("Creating dynamic action proxy: proxy type = {0}, target app = {1}", typeof(T), targetApp);

            try
            {
                var targetActionInfo = _actionTypeMapper.Map(typeof(T));

                // A mapping with a null Reference means T carries no usable action description.
                // This throws InvalidOperationException at once instead of building a proxy with
                // no target.
                if (targetActionInfo.Reference == null)
                {
                    throw new InvalidOperationException($"Cannot map type {typeof(T)} to concrete Synapse action. Probably the type is not marked by {typeof(ActionAttribute)}.");
                }

                var result = _actionProxyFactory.CreateActionProxy<T>(
                    _messagingConnection,
                    targetApp,
                    targetActionInfo.Reference,
                    targetActionInfo.Timeout);

                Log.DebugFormat("Created dynamic action proxy: {0}", result);
                return result;
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("Exception while creating dynamic action proxy. Re-throwing it to the client.", ex);
                throw;
            }
        }

        /// <summary>
        /// The four Discover overloads differ only in whether they filter by proxy type T or by a
        /// DiscoveryQuery, and in whether they take a DiscoveryMode or full DiscoveryOptions. Each
        /// wraps the matching DiscoveryService call in Task.Factory.RunOnThreadPool and returns
        /// that task.
        /// </summary>
        public Task<T[]> Discover<T>(DiscoveryMode discoveryMode = DiscoveryMode.Default)
            where T : class, IActionProxyBase, IStrongTypedActionProxy
        {
            return Task.Factory.RunOnThreadPool(() => _discoveryService.Discover<T>(discoveryMode));
        }

        public Task<T[]> Discover<T>(DiscoveryOptions discoveryOptions)
            where T : class, IActionProxyBase, IStrongTypedActionProxy
        {
            return Task.Factory.RunOnThreadPool(() => _discoveryService.Discover<T>(discoveryOptions));
        }

        public Task<IActionProxyBase[]> Discover(DiscoveryQuery query, DiscoveryMode discoveryMode = DiscoveryMode.Default)
        {
            return Task.Factory.RunOnThreadPool(() => _discoveryService.Discover(query, discoveryMode));
        }

        public Task<IActionProxyBase[]> Discover(DiscoveryQuery query, DiscoveryOptions discoveryOptions)
        {
            return Task.Factory.RunOnThreadPool(() => _discoveryService.Discover(query, discoveryOptions));
        }

        /// <summary>
        /// Both disposal paths go through the same Disposer, whose Disposed task triggers the
        /// cleanup registered in the constructor.
        /// </summary>
        public void Dispose()
        {
            _disposer.Dispose();
        }

        public async Task DisposeAsync()
        {
            await Task.Factory.RunOnThreadPool(() => _disposer.DisposeAsync()).ConfigureAwait(false);
        }

        /// <summary>
        /// If Create throws or the token cancels it, the method ends before any field is assigned.
        /// The client then keeps a null connection and has no DiscoveryService.
        /// </summary>
        internal async Task Initialize(IMessagingConnectionFactory messagingConnectionFactory, CancellationToken cancellationToken)
        {
            Log.DebugFormat("Initializing Synapse client {0}.", _clientIdentity);

            var messagingConnectionCreatingTask = messagingConnectionFactory.Create(_clientIdentity, _actionHost, cancellationToken);
            var messagingConnection = await messagingConnectionCreatingTask.ConfigureAwait(false);

            _messagingConnection = messagingConnection;

            // Registers a subscription that only logs: an unexpected close as a warning and a
            // normal close as info. It then registers the connection itself, so disposing the
            // client releases both.
            _disposer.AddResource(_messagingConnection.Disconnected.Subscribe(
                _ => { },
                ex => Log.WarnFormat("Messaging connection unexpectedly closed", ex),
                () => Log.InfoFormat("Messaging connection closed")));
            _disposer.AddResource((IAsyncDisposable)_messagingConnection);

            // Created last, after the connection is stored and registered for disposal.
            _discoveryService = new DiscoveryService(_messagingConnection, _actionProxyFactory, _actionTypeMapper);

            Log.DebugFormat("Initialized Synapse client. Login = {0}", ApplicationReference);
        }

        /// <summary>
        /// Disposes each stored connection subscription and then empties the map. It is called from
        /// the Disposed continuation set up in the constructor.
        /// </summary>
        private void DisposeDisconnectSubscribers()
        {
            foreach (var subscription in _disconnectSubscribers)
            {
                subscription.Value.Dispose();
            }

            _disconnectSubscribers.Clear();
        }
    }
}
