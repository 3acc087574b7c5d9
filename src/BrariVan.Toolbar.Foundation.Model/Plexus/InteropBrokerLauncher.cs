/*
 * Starts the interop broker process and waits until its connection settings are ready before
 * bringing up the bridge. Launch wraps the progress so statuses pass through the converter, then
 * races connection settings initialization against the process exiting. If the process closes
 * first or any step fails, the broker is closed and the exception rethrown. The running process is
 * kept in a field that is cleared when it exits and closed on toolbar shutdown.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge;
using BrariVan.Toolbar.Foundation.Progress;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using Plexus;

namespace BrariVan.Toolbar.Foundation.Model.Plexus {
    [ManualRegistration]
    internal sealed class InteropBrokerLauncher : IInteropBrokerLauncher {
        static readonly ILog Log = global::Common.Logging.LogManager.GetLogger<InteropBrokerLauncher>();

        readonly IInteropConnectionSettingsInitializer _interopConnectionSettingsInitializer;
        readonly IPlexusBrokerLauncher _plexusBrokerLauncher;
        readonly Func<IBridgeController> _bridgeControllerFactory;

        /// <summary>
        /// Null before a launch and cleared by GetClosedTask once the process reports closing;
        /// IsBrokerRunning reads only this field.
        /// </summary>
        IRunningApplication _plexusBrokerProcess;

        public InteropBrokerLauncher(IToolbarContext toolbarContext,
            IInteropConnectionSettingsInitializer interopConnectionSettingsInitializer,
            IPlexusBrokerLauncher plexusBrokerLauncher,
            Func<IBridgeController> bridgeControllerFactory) {
            _interopConnectionSettingsInitializer = interopConnectionSettingsInitializer;
            _plexusBrokerLauncher = plexusBrokerLauncher;
            _bridgeControllerFactory = bridgeControllerFactory;
            // Registers Shutdown, so the broker process is closed with reason ToolbarClosing when the
            // toolbar exits.
            toolbarContext.ToolbarShutdown += reg => reg(Shutdown);
        }

        public bool IsBrokerRunning => _plexusBrokerProcess != null;

        public async Task Launch(IProgress<IProgressStatus> progress) {
            Log.Info("Launching Interop Broker");
            var rawProgress = progress;
            progress = new InlineProgress<IProgressStatus>(status => rawProgress.Report(InteropBrokerLaunchStatusConverter.Convert(status)));
            await LaunchInteropBrokerAndWaitForInitialization(progress).ConfigureAwait(false);
            Log.Info("Interop Broker successfully launched");
        }

        async Task LaunchInteropBrokerAndWaitForInitialization(IProgress<IProgressStatus> progress) {
            _plexusBrokerProcess = null;
            var processId = global::Plexus.UniqueId.Generate();
            var initializationCancellation = new CancellationTokenSource();
            // Initialization starts before the launch and gets the same generated processId that
            // the launcher receives.
            var connectionSettingsInitializationTask = _interopConnectionSettingsInitializer.InitializeAsync(processId, initializationCancellation.Token).SuppressNonAwaitedExceptions();
            try {
                _plexusBrokerProcess = await _plexusBrokerLauncher.Launch(progress, processId);
                _interopConnectionSettingsInitializer.BrokerLaunched();
                Log.Info("Broker process launched. Waiting for initialization.");
                var closedTask = GetClosedTask(_plexusBrokerProcess);
                // Whichever finishes first decides: if initialization wins, it is awaited again to
                // surface its exception; if the process closes first, initialization is cancelled
                // and allowed to wind down, then the exit code is thrown.
                if (await Task.WhenAny(closedTask, connectionSettingsInitializationTask).ConfigureAwait(false) == connectionSettingsInitializationTask) {
                    await connectionSettingsInitializationTask.ConfigureAwait(false);
                } else {
                    initializationCancellation.Cancel();
                    await connectionSettingsInitializationTask.IgnoreCancellation().ConfigureAwait(false);
                    // closedTask has already completed here, so GetResult returns the exit code
                    // without blocking.
                    var exitCode = closedTask.GetAwaiter().GetResult();
                    throw new InvalidOperationException($"Broker process was closed with code {exitCode} while waiting for its initialization");
                }
                Log.Info("Broker process initialized");
                // InitializeBridge logs and swallows its own failures, so a bridge problem neither
                // fails the launch nor closes the broker.
                await InitializeBridge().ConfigureAwait(false);
            } catch {
                // If the launch itself threw, the field is still null and nothing is closed; later
                // failures close the started process with reason No.
                _plexusBrokerProcess?.CloseApplication(AppClosingReason.No);
                throw;
            }
        }

        async Task InitializeBridge() {
            try {
                Log.Info("Initializing Plexus-Synapse bridge");
                var bridgeController = _bridgeControllerFactory();
                // Listening runs on the thread pool without being awaited, and its faults are only
                // logged; the method waits just for the interop connection.
                TaskHelper.RunOnThreadPool(bridgeController.ListenAsync, CancellationToken.None).IgnoreAwait(Log, "Bridge listening completed with exception");
                await bridgeController.GetInteropConnectionAsync().ConfigureAwait(false);
                Log.Info("Plexus-Synapse bridge initialized");
            } catch (Exception e) {
                Log.ErrorFormat("Failed to initialize Plexus-Synapse bridge", e);
            }
        }

        async Task<int> GetClosedTask(IRunningApplication plexusBrokerProcess) {
            var closed = new TaskCompletionSource<int>();
            // The handler unsubscribes itself and completes the source with the exit code; TrySet
            // makes a repeated event harmless.
            void OnClosed(IRunningApplication application, ApplicationClosedEventArgs args) {
                plexusBrokerProcess.ApplicationClosed -= OnClosed;
                closed.TrySetResultOnThreadPool(args.ExitCode);
            }
            try {
                plexusBrokerProcess.ApplicationClosed += OnClosed;
                return await closed.Task;
            } finally {
                plexusBrokerProcess.ApplicationClosed -= OnClosed;
                Interlocked.Exchange(ref _plexusBrokerProcess, null);
            }
        }

        Task Shutdown() {
            _plexusBrokerProcess?.CloseApplication(AppClosingReason.ToolbarClosing);
            return TaskHelper.CompletedTask;
        }
    }
}
