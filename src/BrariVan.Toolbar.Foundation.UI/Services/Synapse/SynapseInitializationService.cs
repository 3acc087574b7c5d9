/*
 * Starts the Synapse host process and connects to it, optionally initializing multi-machine
 * interop first, then watches the process for an unexpected exit. The public Initialize reads
 * settings from a newly created settings provider, launches the host, subscribes to its exit, and
 * only then connects to the settings endpoint. On the first exit that does not happen during
 * shutdown, the user sees a crash message and InternalComponentCrashed is raised. After a
 * one-minute delay the host is restarted through the private Initialize, which installs a fresh
 * exit subscription. _exitProcessAnchor holds the current subscription and is shared by restarts
 * and Dispose.
 */
using System;
using System.IO;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.Model.AppLaunch;
using BrariVan.Toolbar.Foundation.Model.LogShipping;
using BrariVan.Toolbar.Foundation.Model.Synapse.MultiMachine;
using BrariVan.Toolbar.Foundation.Processes;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.UserMessageService;
using BrariVan.Toolbar.Synapse.Client;
using BrariVan.Toolbar.Synapse.Server;
using BrariVan.Toolbar.Foundation;
using Common.Logging;
using BrariVan.Toolbar.Foundation.Scheduler;
using LogRequestHelper = BrariVan.Toolbar.Foundation.Model.LogShipping.LogRequestHelper;

namespace BrariVan.Toolbar.Foundation.UI.Services.Synapse
{
    [ManualRegistration]
    internal sealed class SynapseInitializationService : ISynapseInitializationService, IInternalComponentCrashReporter, IDisposable
    {
        private static readonly ILog Log = LogManager.GetLogger<SynapseInitializationService>();

        /// <summary>
        /// Initialised with an empty handler so it can be raised without a null check.
        /// </summary>
        public event Action<ComponentCrashInfo> InternalComponentCrashed = _ => { };

        private readonly ISynapseServerLauncher _synapseServerLauncher;
        private readonly ISynapseConnectionInitializer _synapseConnectionInitializer;
        private readonly IToolbarContext _toolbarContext;
        private readonly IUserMessageService _userMessageService;
        private readonly ISchedulerProvider _schedulerProvider;
        private readonly IMultiMachineInteropService _multiMachineInteropService;
        private readonly Func<ISynapseServerSettingsProvider> _toolbarServerSettingsProviderFactory;
        private readonly IProcessRamWatcher _processRamWatcher;

        /// <summary>
        /// Holds the exit subscription of the host that is currently running. Each start replaces
        /// it, and both restart and Dispose clear it through Interlocked.Exchange.
        /// </summary>
        private IDisposable _exitProcessAnchor;

        public SynapseInitializationService(
            ISynapseServerLauncher synapseServerLauncher,
            ISynapseConnectionInitializer synapseConnectionInitializer,
            IToolbarContext toolbarContext,
            IUserMessageService userMessageService,
            ISchedulerProvider schedulerProvider,
            IMultiMachineInteropService multiMachineInteropService,
            Func<ISynapseServerSettingsProvider> toolbarServerSettingsProviderFactory,
            IProcessRamWatcher processRamWatcher)
        {
            _synapseServerLauncher = synapseServerLauncher;
            _toolbarContext = toolbarContext;
            _userMessageService = userMessageService;
            _schedulerProvider = schedulerProvider;
            _multiMachineInteropService = multiMachineInteropService;
            _toolbarServerSettingsProviderFactory = toolbarServerSettingsProviderFactory;
            _processRamWatcher = processRamWatcher;
            _synapseConnectionInitializer = synapseConnectionInitializer;
        }

        /// <summary>
        /// Completes only after the connection is initialized, or returns at once without launching
        /// anything if shutdown is already under way.
        /// </summary>
        public async Task Initialize()
        {
            // No host is started while the toolbar is shutting down.
            if (_toolbarContext.IsShuttingDown)
            {
                return;
            }

            // The factory is invoked on each public call, so a new settings provider is used each
            // time. The settings object read here is then reused for every later restart.
            var settings = await _toolbarServerSettingsProviderFactory.Invoke().GetSettings().ConfigureAwait(false);
            if (settings.IsMultiMachineInteropEnabled)
            {
                // A failure in multi-machine interop is logged and does not stop the host from
                // starting.
                try
                {
                    _multiMachineInteropService.Initialize();
                }
                catch (Exception e)
                {
                    Log.Error("Failed to initialize multi-machine interop", e);
                }
            }
            else
            {
                Log.Info("Skipping multi-machine interop initialization because it is disabled");
            }

            // Restarts call the private overload directly, so multi-machine interop is initialized
            // once per public Initialize call and not again on a restart.
            await Initialize(settings).ConfigureAwait(false);
        }

        private async Task Initialize(ISynapseServerSettings settings)
        {
            // An exception from launching or connecting propagates to the caller. On a restart it
            // reaches the IgnoreAwait wrapper, which logs it. If the launch itself throws, no new
            // exit subscription is installed.
            var process = await _synapseServerLauncher.Run(settings).ConfigureAwait(false);
            // Subscribed before connecting, so an exit during connection is still observed.
            _exitProcessAnchor = SubscribeSynapseExit(process, settings);
            await _synapseConnectionInitializer.Initialize(settings.Endpoint).ConfigureAwait(false);
            Log.Info("Synapse connection initialized");
        }

        private IDisposable SubscribeSynapseExit(IProcess process, ISynapseServerSettings settings)
        {
            // Exits during shutdown are filtered out and the subscription keeps waiting. Take(1)
            // then ends the stream after the first qualifying exit, so each subscription produces
            // at most one crash report and one restart.
            return Observable.FromEventPattern(x => process.Exited += x, x => process.Exited -= x)
                .Where(e => !_toolbarContext.IsShuttingDown)
                .Take(1)
                .Do(_ =>
                {
                    _userMessageService.ShowAndForget(UserMessageType.SynapseHostHasCrashed);
                    // ExitCode is read after the Exited event has fired. ProcessName is only the
                    // file name of the configured executable path, so a path of C:\x\host.exe
                    // gives host.exe.
                    InternalComponentCrashed(new ComponentCrashInfo
                    {
                        ProcessName = Path.GetFileName(settings.Executable),
                        AppKey = "Synapse",
                        ExitCode = process.ExitCode,
                        LogRequests = LogRequestHelper.SynapseLogRequest
                    });
                })
                .Delay(TimeSpan.FromMinutes(1), _schedulerProvider.ThreadPool)
                .Subscribe(_ =>
                {
                    // Runs on the thread pool and is not awaited, so the observable pipeline is
                    // not held while the host restarts; exceptions are only logged.
                    TaskHelper.IgnoreAwait(
                        TaskHelper.RunOnThreadPool(() => RestartSynapseServer(settings), CancellationToken.None),
                        Log,
                        "Exception happend during restarting synapse");
                },
                ex =>
                {
                    Log.Error("Exception during observing synapse process exit", ex);
                });
        }

        private async Task RestartSynapseServer(ISynapseServerSettings settings)
        {
            // Atomically takes the old subscription so Dispose and a restart never dispose it
            // twice.
            Interlocked.Exchange(ref _exitProcessAnchor, null)?.Dispose();
            Log.Warn("Synapse process has been exited, restarting");
            await Initialize(settings).ConfigureAwait(false);
        }

        public void Dispose()
        {
            // Stops watching for exits, which also cancels a restart still waiting out its delay.
            Interlocked.Exchange(ref _exitProcessAnchor, null)?.Dispose();
        }
    }
}
