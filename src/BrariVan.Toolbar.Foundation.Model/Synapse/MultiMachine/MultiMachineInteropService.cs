/*
 * Keeps one receive subscription to the interop channel open only while the service is
 * initialized, the toolbar is SAML-authenticated and it is not shutting down. Initialize hooks the
 * shutdown, authentication and session-invalidation events, both foreground and background, so
 * that each one re-evaluates that condition. TryChangeReceivingState subscribes or disposes under
 * a lock on the SerialDisposable. Received messages go to the service consumer on the thread pool.
 * When the channel completes or errors, the subscription is cleared and the state re-evaluated,
 * which resubscribes if listening still applies.
 */
using BrariVan.Toolbar.Foundation.ToolbarContext;
namespace BrariVan.Toolbar.Foundation.Model.Synapse.MultiMachine
{
    using System;
    using System.Reactive;
    using System.Reactive.Disposables;

    using global::Common.Logging;
    using BrariVan.Toolbar.Synapse.Client.Consume;
    using Foundation.ToolbarContext;

    [ManualRegistration]
    internal sealed class MultiMachineInteropService : IMultiMachineInteropService
    {
        private static readonly ILog Log = LogManager.GetLogger<MultiMachineInteropService>();

        /// <summary>
        /// Holds the live subscription, or null when not listening, and doubles as the lock object
        /// for every state change; assigning a new value disposes the previous one.
        /// </summary>
        private readonly SerialDisposable _channelSubscription = new SerialDisposable();

        private readonly IMultiMachineInteropChannel _multiMachineInteropChannel;

        private readonly IMultiMachineServiceConsumer _multiMachineServiceConsumer;

        private readonly IToolbarContext _toolbarContext;

        private bool _initialized;

        public MultiMachineInteropService(
            IToolbarContext toolbarContext,
            IMultiMachineServiceConsumer multiMachineServiceConsumer,
            IMultiMachineInteropChannel multiMachineInteropChannel)
        {
            _toolbarContext = toolbarContext;
            _multiMachineServiceConsumer = multiMachineServiceConsumer;
            _multiMachineInteropChannel = multiMachineInteropChannel;
        }

        public void Initialize()
        {
            lock (_channelSubscription)
            {
                Log.InfoFormat("Initializing multi-machine interop service");
                // The handlers ignore their event arguments; the condition is re-read from the
                // context each time.
                _toolbarContext.ToolbarShuttingDown += _ => TryChangeReceivingState();
                _toolbarContext.Authenticated += s => TryChangeReceivingState();
                _toolbarContext.AuthenticatedInBackground += s => TryChangeReceivingState();
                _toolbarContext.SessionInvalidated += (s, r) => TryChangeReceivingState();
                _toolbarContext.BackgroundSessionInvalidated += (s, r) => TryChangeReceivingState();
                // Set before the first evaluation because ShouldListenMessages requires it.
                _initialized = true;
                TryChangeReceivingState();
                Log.InfoFormat("Multi-machine interop service initialized");
            }
        }

        public async System.Threading.Tasks.Task<bool> TrySendMessage(
            string currentBrokerId,
            string remoteBrokerId,
            byte[] bytes)
        {
            // Checked first, so an unauthenticated call returns false even before Initialize; only
            // an authenticated call made before Initialize throws.
            if (!_toolbarContext.AuthenticatedWithSaml)
            {
                Log.TraceFormat("Toolbar is not authenticated, skipping sending multi-machine message");
                return false;
            }

            if (!_initialized)
            {
                throw new InvalidOperationException("Cannot send message because multi-machine interop is currently disabled");
            }

            Log.TraceFormat("Sending multi-machine message from {0} to {1}", currentBrokerId, remoteBrokerId);
            return await
                   _multiMachineInteropChannel.TrySendMessage(currentBrokerId, remoteBrokerId, bytes)
                                              .ConfigureAwait(false);
        }

        private bool ShouldListenMessages()
        {
            return _initialized && _toolbarContext.AuthenticatedWithSaml && !_toolbarContext.IsShuttingDown;
        }

        private void TryChangeReceivingState()
        {
            Log.DebugFormat("Trying to change receiving state");
            lock (_channelSubscription)
            {
                if (ShouldListenMessages())
                {
                    Log.DebugFormat("Listening for multi-machine interop messages should be enabled");
                    // A non-null Disposable means a subscription is already live.
                    if (_channelSubscription.Disposable != null)
                    {
                        return; // Already running, nothing to do
                    }

                    Log.InfoFormat("Subscribing to multi-machine interop messages");
                    // Both an error and completion of the channel lead to OnChannelClosed, so a
                    // failed channel is retried the same way as a closed one.
                    _channelSubscription.Disposable = _multiMachineInteropChannel.ReceiveMessages()
                                                                                 .SubscribeSafe(Observer.Create<byte[]>(
                                                                                     OnMessageReceived,
                                                                                     ex => OnChannelClosed(),
                                                                                     OnChannelClosed));
                    Log.InfoFormat("Subscribed to multi-machine interop messages");
                }
                else
                {
                    Log.DebugFormat("Listening for multi-machine interop messages should be disabled");
                    if (_channelSubscription.Disposable == null)
                    {
                        return; // already stopped, nothing to do
                    }

                    Log.InfoFormat("Unsubscribing from multi-machine interop messages");
                    // Assigning null disposes the current subscription, which cancels the
                    // channel's receive loop.
                    _channelSubscription.Disposable = null;
                    Log.InfoFormat("Unsubscribed from multi-machine interop messages");
                }
            }
        }

        private void OnMessageReceived(byte[] message)
        {
            lock (_channelSubscription)
            {
                Log.TraceFormat(
                    "Handling received multi-machine interop message ({0} bytes)",
                    message.Length);
                // Handling runs on the thread pool outside the lock, so a slow handler does not
                // hold up the receive loop; failures are only logged.
                TaskHelper.IgnoreAwait(
                    TaskHelper.ScheduleOnThreadPool(() => _multiMachineServiceConsumer.HandleMultiMachineCall(message)),
                    Log,
                    "Exception while handling received message");
            }
        }

        private void OnChannelClosed()
        {
            lock (_channelSubscription)
            {
                Log.InfoFormat("Multi-machine interop channel closed");
                // Cleared first so the re-evaluation sees no subscription and can subscribe anew;
                // that re-evaluation runs later on the thread pool, after this observer callback
                // has returned.
                _channelSubscription.Disposable = null;
                TaskHelper.IgnoreAwait(
                    TaskHelper.ScheduleOnThreadPool(() => TryChangeReceivingState()),
                    Log,
                    "Exception while handling close channel");
            }
        }
    }
}
