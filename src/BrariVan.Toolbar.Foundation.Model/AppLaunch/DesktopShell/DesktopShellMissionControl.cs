/*
 * Starts and tears down the Mission Control service and the multi-process host, and exposes
 * whether the host is running plus a task that completes once startup succeeds. Initialize goes
 * through a keyed task cache. The cached run launches Mission Control only if no handle is held,
 * then launches the host, watches its exit, completes Initialized, migrates layout storage and
 * initializes the layout controller. A non-zero host exit or a MagnetoWeb crash report disables
 * restart, raises InternalComponentCrashed and calls Kill. Kill kills the host, closes bundle
 * instances and clears the launch repository in parallel. Shutdown asks the service to shut down
 * and waits for the host to exit before killing.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Logging;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.AppLaunch;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PersonaToPerWindowMigration;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using BrariVan.Toolbar.Foundation.Model.LogShipping;
using BrariVan.Toolbar.Foundation.Processes;
using BrariVan.Toolbar.Foundation.Threading;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Synapse.Client;
using GarlaTro.Magneto;
using GarlaTro.Magneto.MissionControl.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell
{
    internal sealed class DesktopShellMissionControl : IDesktopShellMissionControl, IInternalComponentCrashReporter, BrariVan.Toolbar.Synapse.Client.ILegacyMissionControlForAmbassadorActionHostProvider, System.IDisposable
    {
        /// <summary>
        /// Cache key shared by every public Initialize call, so they all look up the same cached
        /// startup task.
        /// </summary>
        private const string InitializeTaskCacheKey = "InitializeMissionControl";

        private static readonly ILog Log = LogManager.GetLogger<DesktopShellMissionControl>();

        private readonly IDesktopShellBundleRepository _bundleRepository;

        private readonly IDesktopShellAppLaunchRepository _launchRepository;

        private readonly IMissionControlProcessLauncher _missionControlProcessLauncher;

        private readonly IMultiProcessHostProcessLauncher _multiProcessHostProcessLauncher;

        private readonly IMagnetoCrashMonitor _magnetoCrashMonitor;

        private readonly BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.ILayoutController _layoutController;

        private readonly IToolbarContext _toolbarContext;

        private readonly IProcessRamWatcher _processRamWatcher;

        private readonly IMigratorToNamedLayouts _migratorToNamedLayouts;

        private readonly INoLayoutFlagProvider _noLayoutFlagProvider;

        /// <summary>
        /// 0 until Dispose first runs, then 1; swapped atomically so the unsubscription body runs
        /// once.
        /// </summary>
        private int _disposed;

        /// <summary>
        /// Holds the startup task under InitializeTaskCacheKey; its result is the launched host
        /// process.
        /// </summary>
        private readonly TaskCache<IProcess, IProgressStatus> _initializeTaskCache = new TaskCache<IProcess, IProgressStatus>();

        /// <summary>
        /// Completed after the host launches, faulted when public Initialize fails, cancelled by
        /// Kill; once it has settled, the later TrySetException and TrySetCanceled calls have no
        /// effect.
        /// </summary>
        private readonly TaskCompletionSource _initializedTaskCompletionSource = new TaskCompletionSource();

        /// <summary>
        /// Non-null while a launched host is held; set by the startup run, cleared by OnClosed or
        /// atomically by KillInternal. These run on exit-event and thread-pool threads, hence
        /// volatile.
        /// </summary>
        private volatile IProcess _runningMultiProcessHost;

        /// <summary>
        /// Set on the first launch and never cleared here, so later startup runs reuse it and
        /// relaunch only the host.
        /// </summary>
        private volatile IMissionControlForToolbarServiceFacade _missionControlHandle;

        /// <summary>
        /// Starts with an empty handler so raising it needs no null check.
        /// </summary>
        public event System.Action<ComponentCrashInfo> InternalComponentCrashed = (crashInfo => { });
        
        public DesktopShellMissionControl(IDesktopShellBundleRepository bundleRepository, 
            IDesktopShellAppLaunchRepository launchRepository, 
            IMissionControlProcessLauncher missionControlProcessLauncher,
            IMultiProcessHostProcessLauncher multiProcessHostProcessLauncher,
            IMagnetoCrashMonitor magnetoCrashMonitor,
            BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.ILayoutController layoutController,
            IToolbarContext toolbarContext,
            IProcessRamWatcher processRamWatcher,
            IMigratorToNamedLayouts migratorToNamedLayouts,
            INoLayoutFlagProvider noLayoutFlagProvider)
        {
            _bundleRepository = bundleRepository;
            _launchRepository = launchRepository;
            _missionControlProcessLauncher = missionControlProcessLauncher;
            _multiProcessHostProcessLauncher = multiProcessHostProcessLauncher;
            _magnetoCrashMonitor = magnetoCrashMonitor;
            _layoutController = layoutController;
            _toolbarContext = toolbarContext;
            _processRamWatcher = processRamWatcher;
            _migratorToNamedLayouts = migratorToNamedLayouts;
            _noLayoutFlagProvider = noLayoutFlagProvider;
        }

        /// <summary>
        /// Runs once per subscription because it unsubscribes itself first. It stops layout saving
        /// and blocks restart before any killing starts, then reports the host as crashed with exit
        /// code 1 and kills everything.
        /// </summary>
        private void MagnetoWebCrashMonitorOnMagnetoWebCrashed(ComponentCrashInfo crashInfo)
        {
            _magnetoCrashMonitor.InternalComponentCrashed -= MagnetoWebCrashMonitorOnMagnetoWebCrashed;
            Log.Info("MagnetoWeb bundle crashed, killing magneto host and forcing restart to preserve layouts");
            _layoutController.CancelSavingLayout();
            CanBeRestarted = false;
            // Moved to the thread pool so the crash monitor's callback does not wait on Kill;
            // exceptions are logged, not rethrown.
            TaskHelper.IgnoreAwait(TaskHelper.ScheduleOnThreadPool(async () =>
            {
                this.InternalComponentCrashed(new ComponentCrashInfo()
                {
                    ProcessName = "Magneto.MultiProcessHost.exe",
                    AppKey = "MPHOST",
                    ExitCode = 1,
                    LogRequests = LogRequestHelper.MultiProcessHostLogRequest
                });
                await this.Kill().ConfigureAwait(false);
            }), Log, "Exception while killing all bundles on MagnetoWeb bundle crash");
        }

        public bool IsRunning
        {
            // Reflects only whether a host process is held, not whether Mission Control is up.
            get { return _runningMultiProcessHost != null; }
        }

        /// <summary>
        /// Set true after a successful launch and false on a crash or non-zero exit; Kill and
        /// Shutdown leave it unchanged.
        /// </summary>
        public bool CanBeRestarted { get; private set; }

        public Task Initialized { get { return _initializedTaskCompletionSource.Task; } }

        public IMissionControlForToolbarServiceFacade MissionControlHandle
        {
            get { return _missionControlHandle; }
        }

        public IMissionControlForAmbassador1ActionHost MissionControlForAmbassadorActionHost
        {
            get
            {
                // Null until Mission Control has been launched.
                return _missionControlHandle?.SynapseActionHost;
            }
        }
        
        public async Task Initialize(IProgress<IProgressStatus> progress, CancellationToken cancellationToken, bool restoreLayout = true)
        {
            try
            {
                // The NoLayout startup flag overrides whatever restoreLayout the caller passed.
                if (_noLayoutFlagProvider.NoLayout)
                {
                    Log.Info("Layout disabled by \\NoLayout startup parameter.");
                    restoreLayout = false;
                }
                await _initializeTaskCache
                    .GetOrStart(InitializeTaskCacheKey, (ct, p) => Initialize(ct, p, restoreLayout), cancellationToken, progress)
                    .ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                // Faults Initialized so waiters see the error, while the exception still reaches
                // this caller.
                _initializedTaskCompletionSource.TrySetException(exception);
                throw;
            }
        }

        /// <summary>
        /// Cancels Initialized at once, which does nothing if it already completed. Exceptions from
        /// the three parallel cleanups are logged and swallowed, so Kill does not throw them.
        /// </summary>
        public async Task Kill()
        {
            Log.Info("Killing Mission Control and bundles");
            var killTask = TaskHelper.ScheduleOnThreadPool(() => KillInternal());
            var closeBundlesTask = TaskHelper.ScheduleOnThreadPool(() => _bundleRepository.CloseAllInstances());
            var clearLaunchRepositoryTask = TaskHelper.ScheduleOnThreadPool(() => _launchRepository.Clear());
            _initializedTaskCompletionSource.TrySetCanceled();
            await TaskHelper.LogAndIgnoreExceptions(Task.WhenAll(killTask, closeBundlesTask, clearLaunchRepositoryTask), Log, "Exception while killing Mission Control and bundles").ConfigureAwait(false);
        }

        private void KillInternal()
        {
            // Takes and clears the reference in one step, so with concurrent Kill calls only one
            // kills the process.
            var runningMultiProcessHost = Interlocked.Exchange(ref _runningMultiProcessHost, null);
            if (runningMultiProcessHost != null)
            {
                Log.Info("Killing running Multi process host instance");
                // Detaching first keeps OnClosed from treating this deliberate kill as a crash.
                runningMultiProcessHost.Exited -= OnClosed;
                runningMultiProcessHost.Kill();
            }
        }

        public async Task Shutdown()
        {
            Log.Info("Shutting down Mission Control");
            var runningMultiProcessHost = _runningMultiProcessHost;

            // No held host means nothing to shut down; Kill is not called in this case.
            if (runningMultiProcessHost == null)
            {
                return;
            }

            var shutdownCompletion = new TaskCompletionSource();
            
            // Declared before assignment so the lambda can refer to itself to unsubscribe.
            EventHandler onClosed = null;
            onClosed = (application, args) =>
            {
                runningMultiProcessHost.Exited -= onClosed;
                Log.Info("Multi process host exited");
                TaskHelper.TryCompleteOnThreadPool(shutdownCompletion);
            };
            // Subscribed before requesting shutdown so an early exit cannot be missed.
            runningMultiProcessHost.Exited += onClosed;

            var missionControlHandle = _missionControlHandle;
            // Without a Mission Control handle there is no graceful path, and the method goes
            // straight to Kill.
            if (missionControlHandle != null)
            {
                await missionControlHandle.ShutDownService.Shutdown();

                Log.Info("Shut down Mission Control and Waiting multi process host to exit");
                await shutdownCompletion.Task.ConfigureAwait(false);
            }

            // Still needed after a graceful exit to close bundles, clear the launch repository and
            // cancel Initialized; KillInternal finds no host if OnClosed already cleared it.
            await Kill().ConfigureAwait(false);
        }
        
        private async Task<IProcess> Initialize(CancellationToken cancellationToken, IProgress<IProgressStatus> progress, bool restoreLayout)
        {
            using (LogContextExtensions.CreateCorrelationIdContext("Mission Control Initialization"))
            {
                // Subscribed before the early return, so it happens on every cached run.
                _magnetoCrashMonitor.InternalComponentCrashed += MagnetoWebCrashMonitorOnMagnetoWebCrashed;
                var processToAttach = _runningMultiProcessHost;
                // A host that is already held is returned as the result without launching
                // anything.
                if (processToAttach != null)
                {
                    Log.Trace("Multi process host has been already initialized");
                    return processToAttach;
                }

                Log.InfoFormat("Initializing Mission Control");
                progress.Report(ProgressStatus.InitializingDesktopShell);

                // After a host crash only the host is relaunched; an existing Mission Control
                // handle is kept.
                if (_missionControlHandle == null)
                {
                    var missionControlHandle = await _missionControlProcessLauncher.Run();
                    _missionControlHandle = missionControlHandle;
                }
                else
                {
                    Log.Info("Mission control is already up and running");
                }

                var multiProcessKernelAndHost = await _multiProcessHostProcessLauncher.Run();

                Log.InfoFormat("Mission Control successfully initialized");

                // The host is stored and watched before Initialized completes, so code awaiting
                // Initialized sees IsRunning as true.
                _runningMultiProcessHost = multiProcessKernelAndHost;
                multiProcessKernelAndHost.Exited += OnClosed;
                CanBeRestarted = true;
                // Completes before layout migration and layout initialization, so an exception
                // from those reaches the caller but can no longer fault Initialized.
                _initializedTaskCompletionSource.TryComplete();

                await _migratorToNamedLayouts.MigrateLayoutStorage();
                await _layoutController.Initialize(restoreLayout);
                return multiProcessKernelAndHost;
            }
        }

        /// <summary>
        /// Exit handler for the host. Exit code 0 counts as a normal close: the host is cleared,
        /// with no crash report or Kill, and CanBeRestarted stays unchanged.
        /// </summary>
        private void OnClosed(object sender, EventArgs args)
        {
            var multiProcessHost = (IProcess)sender;
            multiProcessHost.Exited -= OnClosed;
            _runningMultiProcessHost = null;

            int exitCode = multiProcessHost.ExitCode;
            if (exitCode == 0)
            {
                Log.Info("Multi process host closed");
                return;
            }

            Log.WarnFormat("Multi process host exited with non-zero exit code {0}", exitCode);

            CanBeRestarted = false;
            TaskHelper.IgnoreAwait(TaskHelper.ScheduleOnThreadPool(async () =>
            {
                // While the toolbar is shutting down, exit codes 1 and -1 are not reported. For
                // example, exit code 1 during shutdown raises no event but still kills, while exit
                // code 1 otherwise raises an event with ExitCode 1.
                if (!(_toolbarContext.IsShuttingDown && 
                    (exitCode == 1 || exitCode == -1))) 
                {
                    InternalComponentCrashed(new ComponentCrashInfo()
                    {
                        ProcessName = "Magneto.MultiProcessHost.exe",
                        AppKey = "MPHOST",
                        ExitCode = exitCode,
                        LogRequests = LogRequestHelper.MultiProcessHostLogRequest
                    });
                }
                await Kill().ConfigureAwait(false);
            }),
            Log,
            "Exception while killing all bundles on Mission Control crash");
        }

        /// <summary>
        /// Only detaches the event handlers; it neither kills the host nor shuts down Mission
        /// Control, and repeated calls do nothing.
        /// </summary>
        public void Dispose()
        {
            if (Interlocked.Exchange(ref _disposed, 1) == 0)
            {
                _magnetoCrashMonitor.InternalComponentCrashed -= MagnetoWebCrashMonitorOnMagnetoWebCrashed;
                if (_runningMultiProcessHost != null)
                {
                    _runningMultiProcessHost.Exited -= OnClosed;
                }
            }
        }
    }
}
