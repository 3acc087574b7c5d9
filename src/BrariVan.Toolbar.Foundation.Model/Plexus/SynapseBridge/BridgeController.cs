/*
 * Opens the combined Plexus and Synapse interop connection and hands it to other components
 * through a completion source. ListenAsync must run for GetInteropConnectionAsync to complete. It
 * sets the source to the opened connection, or to a wrapped failure. It then keeps the connection
 * open until both its closed task and the lifecycle listener finish, and disposes it when leaving.
 * ActiveInteropConnection is a synchronous view of the same source and succeeds only after a
 * successful open.
 */
namespace BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge
{
    using System;
    using System.Threading.Tasks;

    using BrariVan.Toolbar.Foundation.Model.RunningApplication;
    using BrariVan.Toolbar.Synapse.Client;
    using BrariVan.Toolbar.Synapse.Client.Provide;

    using BrariVan.Synapse.Client;
    using BrariVan.Toolbar.Plexus;

    using global::Plexus;

    internal sealed class BridgeController : IBridgeController
    {
        private readonly IInteropLifecycleEventListener _interopLifecycleEventListener;
        private readonly IInteropConnectionFactory _interopConnectionFactory;

        /// <summary>
        /// Only the first TrySet call on this source takes effect, so every waiter sees the same
        /// single outcome.
        /// </summary>
        private readonly TaskCompletionSource<IInteropConnection> _bridgeInitializedCompletion =
            new TaskCompletionSource<IInteropConnection>();

        public BridgeController(
            IInteropLifecycleEventListener interopLifecycleEventListener,
            IInteropConnectionFactory interopConnectionFactory)
        {
            _interopLifecycleEventListener = interopLifecycleEventListener;
            _interopConnectionFactory = interopConnectionFactory;
        }

        public async Task ListenAsync()
        {
            IInteropConnection interopConnection;
            try
            {
                Log.Info("Establishing Plexus and Synapse connections.");
                interopConnection = await _interopConnectionFactory.OpenConnectionAsync();
                Log.Info("Plexus and Synapse connections established");
            }
            catch (Exception ex)
            {
                // Waiters on GetInteropConnectionAsync receive this ApplicationException, while
                // the bare rethrow below gives the ListenAsync caller the original exception.
                var wrappedEx = new ApplicationException("Failed to initialize Synapse-Plexus bridge", ex);
                _bridgeInitializedCompletion.TrySetException(wrappedEx);
                throw;
            }

            using (interopConnection)
            {
                // The result is published inside the using block, so consumers get the connection
                // before it is disposed.
                _bridgeInitializedCompletion.TrySetResult(interopConnection);

                var plexusConnectionCompletion = interopConnection.ConnectionClosedTask;
                var interopListenCompletion = _interopLifecycleEventListener.Listen(interopConnection);
                // WhenAll waits for both tasks to finish and surfaces a fault from either; only
                // then does the using block dispose the connection.
                await Task.WhenAll(plexusConnectionCompletion, interopListenCompletion).ConfigureAwait(false);
            }
        }

        public Task<IInteropConnection> GetInteropConnectionAsync()
        {
            return _bridgeInitializedCompletion.Task;
        }

        public IInteropConnection ActiveInteropConnection
        {
            get
            {
                var activeInteropConnection = GetInteropConnectionAsync();
                // A pending or faulted open falls through to the throw, so reading Result here
                // never blocks.
                if (activeInteropConnection.Status == TaskStatus.RanToCompletion)
                {
                    return activeInteropConnection.Result;
                }

                throw new Exception("Attempt to access not initialized interop connection");
            }
        }

        private static readonly ILogger Log = LogManager.GetLogger<BridgeController>();
    }
}
