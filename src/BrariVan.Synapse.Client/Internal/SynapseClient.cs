/*
 * Implements the client a caller holds after connecting. It creates proxies for remote actions,
 * runs discovery, relays connection loss to Disconnected handlers and owns disposal. Initialize
 * must finish before anything else, because it creates the messaging connection that every proxy,
 * Disconnected handler and the discovery service use. The connection and a logging subscription go
 * to a Disposer, and when that disposer's Disposed task completes, a continuation disposes the
 * remaining Disconnected subscriptions.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.Client.Protocol;
using JetBrains.Annotations;

namespace BrariVan.Synapse.Client.Internal
{
    internal sealed class SynapseClient : ISynapseClient
    {
        #region Constructors

        /// <summary>
        /// Only stores dependencies and wires cleanup; _messagingConnection and _discoveryService
        /// stay null until Initialize runs.
        /// </summary>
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

            // The continuation asks to run synchronously on the thread that completes the Disposed
            // task. Any error while releasing handler subscriptions is caught and logged, so the
            // continuation itself does not fault.
            _disposer.Disposed
                .ContinueWith(t =>
                    {
                        try
                        {
                            DisposeDisconnectSubscribers();
                        }
                        catch (Exception ex)
                        {
                            Log.ErrorFormat("Exception while disposing Disconnected event subscribers",
                                ex);
                        }

                        Log.DebugFormat("Client {0} disposed", ApplicationReference);
                    },
                    CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default)
                .IgnoreContinuation();
        }

        #endregion

        #region IDisconnectable Members

        [NotNull]
        public event Action<Exception> Disconnected
        {
            add
            {
                // Handlers can only be added after Initialize, since before it there is no stream
                // to subscribe to.
                if (_messagingConnection == null)
                {
                    throw new InvalidOperationException("Connection is not initialized");
                }

                var subscriber = _messagingConnection.Disconnected
                    .Subscribe(_ => {},
                        value,
                        () => value(null));

                // If recording the subscription throws, the subscription is disposed before
                // rethrowing, so none stays alive without an entry to remove it by.
                try
                {
                    _disconnectSubscribers.TryAdd(value, subscriber);
                }
                catch
                {
                    subscriber.Dispose();
                    throw;
                }
            }
            remove
            {
                // The delegate itself is the key, so removal needs the same delegate that was
                // added; a handler that was never added is ignored.
                if (_disconnectSubscribers.TryRemove(value, out var subscriber))
                {
                    subscriber.Dispose();
                }
            }
        }

        #endregion

        #region ISynapseClient Members

        public ApplicationReference ApplicationReference => _clientIdentity.ApplicationReference;

        /// <summary>
        /// Each overload captures the current connection when the proxy is created, so it must run
        /// after Initialize; without defaultTimeout the factory receives null.
        /// </summary>
        public IActionProxy<TInputMessage, TOutputMessage> CreateActionProxy<TInputMessage, TOutputMessage>(
            ApplicationInstanceReference targetApp,
            ActionReference targetAction)
        {
            Log.DebugFormat("Creating action proxy: taget app = {0}, target action = {1}, input message type = {2}, output message type = {3}",
                targetApp, targetAction, typeof(TInputMessage), typeof(TOutputMessage));

            var actionProxy = _actionProxyFactory.CreateActionProxy<TInputMessage, TOutputMessage>(_messagingConnection, targetApp, targetAction);
            Log.TraceFormat("Created action proxy: {0}", actionProxy);

            return actionProxy;
        }

        public IActionProxy<TInputMessage, TOutputMessage> CreateActionProxy<TInputMessage, TOutputMessage>(
            ApplicationInstanceReference targetApp,
            ActionReference targetAction,
            TimeSpan defaultTimeout)
        {
            Log.DebugFormat("Creating action proxy: taget app = {0}, target action = {1}, input message type = {2}, output message type = {3}, default timeout = {4}",
                targetApp, targetAction, typeof(TInputMessage), typeof(TOutputMessage), defaultTimeout);

            var actionProxy = _actionProxyFactory.CreateActionProxy<TInputMessage, TOutputMessage>(_messagingConnection, targetApp, targetAction, defaultTimeout);
            Log.TraceFormat("Created action proxy: {0}", actionProxy);

            return actionProxy;
        }

        public IStreamingActionProxy<TInputMessage, TOutputMessage> CreateStreamingActionProxy<TInputMessage, TOutputMessage>(
            ApplicationInstanceReference targetApp,
            ActionReference targetAction)
        {
            Log.DebugFormat("Creating streaming action proxy: taget app = {0}, target action = {1}, input message type = {2}, output message type = {3}",
                targetApp, targetAction, typeof(TInputMessage), typeof(TOutputMessage));

            var actionProxy = _actionProxyFactory.CreateStreamingActionProxy<TInputMessage, TOutputMessage>(_messagingConnection, targetApp, targetAction);
            Log.TraceFormat("Created streaming action proxy: {0}", actionProxy);

            return actionProxy;
        }

        public IStreamingActionProxy<TInputMessage, TOutputMessage> CreateStreamingActionProxy<TInputMessage, TOutputMessage>(
            ApplicationInstanceReference targetApp,
            ActionReference targetAction,
            TimeSpan defaultTimeout)
        {
            Log.DebugFormat("Creating streaming action proxy: taget app = {0}, target action = {1}, input message type = {2}, output message type = {3}, default timeout = {4}",
                targetApp, targetAction, typeof(TInputMessage), typeof(TOutputMessage), defaultTimeout);

            var actionProxy = _actionProxyFactory.CreateStreamingActionProxy<TInputMessage, TOutputMessage>(_messagingConnection, targetApp, targetAction, defaultTimeout);
            Log.TraceFormat("Created streaming action proxy: {0}", actionProxy);

            return actionProxy;
        }

        /// <summary>
        /// The action reference and timeout come from the type's mapping rather than from
        /// arguments. Example: if Map returns a null Reference, this throws
        /// InvalidOperationException. Every exception is logged and rethrown by the bare throw,
        /// which keeps its stack.
        /// </summary>
        public T CreateActionProxy<T>(ApplicationInstanceReference targetApp)
            where T : class, IActionProxyBase, IConcreteActionProxy
        {
            Log.DebugFormat("Creating dynamic action proxy: proxy type = {0}, target app = {1}", typeof(T), targetApp);

            try
            {
                var actionInfo = _actionTypeMapper.Map(typeof(T));

                if (actionInfo.Reference == null)
                {
                    throw new InvalidOperationException($"Cannot map type {typeof(T)} to concrete Synapse action. Probably the type is not marked by {typeof(ActionAttribute)}.");
                }

                var proxy = _actionProxyFactory.CreateActionProxy<T>(_messagingConnection, targetApp, actionInfo.Reference, actionInfo.Timeout);
                Log.DebugFormat("Created dynamic action proxy: {0}", proxy);

                return proxy;
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("Exception while creating dynamic action proxy. Re-throwing it to the client.", ex);
                throw;
            }
        }

        /// <summary>
        /// Each Discover overload hands the call to RunOnThreadPool and returns its task; the
        /// discovery service exists only after Initialize.
        /// </summary>
        public Task<T[]> Discover<T>(DiscoveryMode discoveryMode = DiscoveryMode.SingleServerSingleInstance)
            where T : class, IActionProxyBase, IStrongTypedActionProxy
        {
            return Task.Factory
                .RunOnThreadPool(() => _discoveryService.Discover<T>(discoveryMode));
        }

        public Task<T[]> Discover<T>(DiscoveryOptions discoveryOptions)
            where T : class, IActionProxyBase, IStrongTypedActionProxy
        {
            return Task.Factory
                .RunOnThreadPool(() => _discoveryService.Discover<T>(discoveryOptions));
        }

        public Task<IActionProxyBase[]> Discover(
            DiscoveryQuery query,
            DiscoveryMode discoveryMode = DiscoveryMode.SingleServerSingleInstance)
        {
            return Task.Factory
                .RunOnThreadPool(() => _discoveryService.Discover(query, discoveryMode));
        }

        public Task<IActionProxyBase[]> Discover(
            DiscoveryQuery query,
            DiscoveryOptions discoveryOptions)
        {
            return Task.Factory
                .RunOnThreadPool(() => _discoveryService.Discover(query, discoveryOptions));
        }

        #endregion

        #region IDisposable & IAsyncDisposable Members

        /// <summary>
        /// Both disposal paths use the same Disposer, whose completion triggers the constructor's
        /// cleanup continuation.
        /// </summary>
        public void Dispose()
        {
            _disposer.Dispose();
        }

        public async Task DisposeAsync()
        {
            // DisposeAsync is started through RunOnThreadPool and awaited without resuming on the
            // caller's context.
            await Task.Factory.RunOnThreadPool(() => _disposer.DisposeAsync()).ConfigureAwait(false);
        }

        #endregion

        #region Internal API

        /// <summary>
        /// The order matters. The field is set first, then the logging subscription and the
        /// connection are registered with the disposer, then discovery is built on the connection.
        /// A failing or cancelled Create leaves the client uninitialized, with nothing registered.
        /// </summary>
        internal async Task Initialize(IMessagingConnectionFactory messagingConnectionFactory, CancellationToken cancellationToken)
        {
            Log.DebugFormat("Initializing Synapse client {0}.", _clientIdentity);

            var messagingConnection = await messagingConnectionFactory
                .Create(_clientIdentity, _actionHost, cancellationToken)
                .ConfigureAwait(false);

            _messagingConnection = messagingConnection;

            // This subscription only logs: an error means an unexpected close, completion a normal
            // one.
            _disposer.AddResource(_messagingConnection.Disconnected.Subscribe(_ => {},
                ex => Log.WarnFormat("Messaging connection unexpectedly closed", ex),
                () => Log.InfoFormat("Messaging connection closed")));

            _disposer.AddResource(_messagingConnection);

            _discoveryService = new DiscoveryService(_messagingConnection, _actionProxyFactory, _actionTypeMapper);
            
            Log.DebugFormat("Initialized Synapse client. Login = {0}", ApplicationReference);
        }
        #endregion
        
        #region Private Methods


        /// <summary>
        /// Disposes each handler subscription, then Clear empties the map, so a later remove finds
        /// no entry and disposes nothing twice.
        /// </summary>
        private void DisposeDisconnectSubscribers()
        {
            foreach (var subscriber in _disconnectSubscribers)
            {
                subscriber.Value.Dispose();
            }

            _disconnectSubscribers.Clear();
        }

        #endregion

        #region Fields

        private static readonly ILog Log = LogManager.GetLogger<SynapseClient>();

        /// <summary>
        /// Maps each Disconnected handler to its own subscription, so remove disposes exactly that
        /// one.
        /// </summary>
        private readonly ConcurrentDictionary<Action<Exception>, IDisposable> _disconnectSubscribers 
            = new ConcurrentDictionary<Action<Exception>, IDisposable>();

        private readonly ClientIdentity _clientIdentity;
        private readonly IActionHost _actionHost;
        private readonly IActionProxyFactory _actionProxyFactory;
        private readonly IActionTypeMapper _actionTypeMapper;
        private readonly Disposer _disposer;

        /// <summary>
        /// Set by Initialize and null before it, as is _discoveryService.
        /// </summary>
        private IMessagingConnection _messagingConnection;
        private IDiscoveryService _discoveryService;

        #endregion
    }
}
