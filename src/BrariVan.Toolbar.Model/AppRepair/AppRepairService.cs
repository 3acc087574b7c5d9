/*
 * Removes and repairs installed apps. Each operation first makes sure the app is not running,
 * throwing AppIsRunningException unless killing was allowed. For Java apps it then deletes the
 * shared JRE version directory, and for Electron apps it asks the runtime remove service to drop
 * the runtime. After that it either removes the app through the apps cache (Remove) or deletes all
 * of its installation directories transactionally into the root temp directory (Repair). Apps with
 * SkipAppTracking are detected and stopped by scanning OS processes. Other apps go through the
 * running application repository's state object. Desktop shell entry points follow their own
 * sequence around shutting down and restarting mission control.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DesktopShellApp;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Electron;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Java;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.IO;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Electron;
using BrariVan.Toolbar.Foundation.Model.AppRepair;
using BrariVan.Toolbar.Foundation.Model.RunningApplication;
using BrariVan.Toolbar.Foundation.Processes;
using BrariVan.Toolbar.Foundation.Progress;
using BrariVan.Toolbar.Foundation.Threading;


namespace BrariVan.Toolbar.Model.AppRepair
{
    public sealed class AppRepairService : IAppRepairService
    {
        private static readonly ILog Log = LogManager.GetLogger<AppRepairService>();

        private readonly IToolbarDirectoriesProvider _toolbarDirectoriesProvider;
        private readonly IRunningApplicationRepository _runningApplicationRepository;
        private readonly IDesktopShellMissionControl _desktopShellMissionControl;
        private readonly IAppsCache _appsCache;
        private readonly IFileSystem _fileSystem;
        private readonly IProcessFactory _processFactory;
        private readonly IIoRetryService _ioRetryService;
        private readonly IElectronRuntimeRemoveService _electronRuntimeRemoveService;


        public AppRepairService(
            IToolbarDirectoriesProvider toolbarDirectoriesProvider,
            IRunningApplicationRepository runningApplicationRepository,
            IDesktopShellMissionControl desktopShellMissionControl,
            IAppsCache appsCache,
            IFileSystem fileSystem,
            IProcessFactory processFactory,
            IIoRetryService ioRetryService,
            IElectronRuntimeRemoveService electronRuntimeRemoveService)
        {
            _toolbarDirectoriesProvider = toolbarDirectoriesProvider;
            _runningApplicationRepository = runningApplicationRepository;
            _desktopShellMissionControl = desktopShellMissionControl;
            _appsCache = appsCache;
            _fileSystem = fileSystem;
            _processFactory = processFactory;
            _ioRetryService = ioRetryService;
            _electronRuntimeRemoveService = electronRuntimeRemoveService;
        }

        /// <summary>
        /// Java and MultiConfigJava apps are stopped and lose their JRE version directory; Electron
        /// and Exe apps are only stopped, with no runtime removal unlike Repair. Any other type
        /// goes straight to cache removal without a running check.
        /// </summary>
        public async Task Remove(IToolbarApp app, bool killIfRunning)
        {
            Log.InfoFormat("Removing app {0}", app.AppKey);

            switch (app.Type)
            {
                case AppType.Java:
                case AppType.MultiConfigJava:
                    await KillApplicationIfRequired(app, killIfRunning, AppClosingReason.RemovingApp).ConfigureAwait(false);
                    RemoveJreSafely((IJavaApp) app);
                    break;

                case AppType.Electron:
                    await KillApplicationIfRequired(app, killIfRunning, AppClosingReason.RemovingApp).ConfigureAwait(false);
                    break;

                case AppType.Exe:
                    await KillApplicationIfRequired(app, killIfRunning, AppClosingReason.RemovingApp).ConfigureAwait(false);
                    break;
            }

            // Reached only if stopping succeeded; an AppIsRunningException from
            // KillApplicationIfRequired leaves the app in the cache untouched.
            _appsCache.RemoveAndUninstallApp(app.AppKey);

            Log.InfoFormat("App {0} has been removed", app.AppKey);
        }

        /// <summary>
        /// Every supported branch stops the app before touching files, so deletions never run while
        /// the app's own processes are still alive, except in the desktop shell branch, which does
        /// not consult killIfRunning and always closes the bundle.
        /// </summary>
        public async Task Repair(IToolbarApp app, bool killIfRunning)
        {
            Log.InfoFormat("Repairing app {0}", app.AppKey);

            switch (app.Type)
            {
                case AppType.Electron:
                case AppType.Exe:
                    await KillApplicationIfRequired(app, killIfRunning, AppClosingReason.RepairingApp).ConfigureAwait(false);

                    // Exe apps share this branch but are not Electron apps unless they implement
                    // IElectronApp, so the runtime step is skipped for them.
                    if (app is IElectronApp electronApp)
                    {
                        RemoveElectronRuntimeSafely(electronApp);
                    }

                    await RepairApp(app.AppKey);
                    break;

                case AppType.Java:
                case AppType.MultiConfigJava:
                    await KillApplicationIfRequired(app, killIfRunning, AppClosingReason.RepairingApp).ConfigureAwait(false);
                    // The JRE is removed after the kill and before the app directories; a failure
                    // to remove it is only logged, so the repair still continues.
                    RemoveJreSafely((IJavaApp) app);
                    await RepairApp(app.AppKey);
                    break;

                case AppType.DesktopShellEntryPoint:
                    await RepairDesktopShellApp(app).ConfigureAwait(false);
                    break;

                default:
                    // Only Electron, Exe, Java, MultiConfigJava and DesktopShellEntryPoint apps can be repaired; any
                    // other type is rejected before anything is changed.
                    throw new InvalidOperationException("Repair is not supported for application type " + app.Type);
            }

            Log.InfoFormat("App {0} has been repaired", app.AppKey);
        }

        /// <summary>
        /// Deletes the base application directory and every versioned sibling one after another,
        /// each through the IO retry service, with the root temp directory as the backup location
        /// for the transactional delete.
        /// </summary>
        private async Task RepairApp(string appKey)
        {
            var appDirs = GetAllAppDirs(appKey);
            var backupDir = _toolbarDirectoriesProvider.RootTempDirectory;

            foreach (var appDir in appDirs)
            {
                await _ioRetryService.TryPerformIoOperationAsync(
                    fileSystem => fileSystem.DeleteDirectoryAsTransaction(appDir, backupDir)
                );
            }

            Log.DebugFormat("App {0} installation directory successfully deleted", appKey);
        }

        /// <summary>
        /// Example: for appKey "myapp", the result is the provider's directory for "myapp" plus any
        /// sibling named like "myapp-2" or "myapp-1.4"; a sibling named "myapp2" is not included
        /// because the prefix requires the dash. The sibling query is deferred, so it runs each
        /// time the returned sequence is enumerated.
        /// </summary>
        private IEnumerable<String> GetAllAppDirs(String appKey)
        {
            var appDir = _toolbarDirectoriesProvider.GetApplicationDirectory(appKey);

            var appVersionedDirs = _fileSystem.GetDirectorySiblings(appDir)
                .Where(x => x.Name.StartsWith(appKey + "-"))
                .Select(x => x.FullName);

            return new[] { appDir }.Concat(appVersionedDirs);
        }

        /// <summary>
        /// Returns without doing anything when the app is neither running nor starting. When it is
        /// running and killing is not allowed, it throws before any state changes.
        /// </summary>
        private async Task KillApplicationIfRequired(IToolbarApp app, Boolean killIfRunning, AppClosingReason reason)
        {
            if (IsApplicationRunningOrStarting(app, out var appRunningState, out var processes))
            {
                if (!killIfRunning)
                {
                    Log.InfoFormat("App {0} is running, can not proceed", app.Name);
                    throw new AppIsRunningException();
                }

                Log.InfoFormat("Killing app {0} because forceKill flag specified", app.Name);

                // Untracked apps have no running state object, so their processes found by
                // GetAppProcesses are killed directly.
                if (app.SkipAppTracking)
                {
                    foreach (var process in processes)
                    {
                        Log.InfoFormat("Killing process {0}", process);
                        process.Kill();
                    }

                    // Fixed one-second pause so killed processes can exit and release files before
                    // deletion; it does not check that they actually did.
                    await Task.Delay(1 * 1000);
                }
                else
                {
                    // A starting app is cancelled first, then closed, so a launch in progress
                    // cannot finish after the close.
                    if (appRunningState.IsStarting)
                        appRunningState.CancelApplicationStart();

                    await appRunningState.Close(reason);
                }
            }

            Log.DebugFormat("App {0} is not running, we can proceed...", app);
        }


        /// <summary>
        /// Only one out value is filled, depending on SkipAppTracking: the untracked path leaves
        /// appRunningState null, and the tracked path leaves processes null, which is why
        /// KillApplicationIfRequired branches on the same flag.
        /// </summary>
        private Boolean IsApplicationRunningOrStarting(IToolbarApp app, out IApplicationRunningState appRunningState, out IProcess[] processes)
        {
            appRunningState = null;
            processes = null;

            if (app.SkipAppTracking)
            {
                processes = GetAppProcesses(app);
                // An empty process array means not running.
                return processes.Any();
            }

            // A state that exists but is neither running nor starting counts as not running.
            return _runningApplicationRepository.TryGetApplicationRunningState(app.AppKey, out appRunningState)
                && (appRunningState.IsRunning || appRunningState.IsStarting);
        }

        /// <summary>
        /// Types other than Electron, Exe, Java and MultiConfigJava yield an empty array, so an
        /// untracked app of such a type is always treated as not running.
        /// </summary>
        private IProcess[] GetAppProcesses(IToolbarApp app)
        {
            Log.InfoFormat("Looking for app processes - {0}", app.AppKey);

            switch (app.Type)
            {
                case AppType.Electron:
                case AppType.Exe:
                    return GetExeAppProcesses(app);

                case AppType.Java:
                case AppType.MultiConfigJava:
                    return GetJavaAppProcesses(((IJavaApp) app).JavaAppLaunchDetails.RuntimeVersion, app.AppKey);

                default:
                    Log.InfoFormat("Repair by process is not supported for application type {0}", app.Type);
                    return new IProcess[0];
            }
        }

        /// <summary>
        /// All Java apps on the same runtime version share one javaw.exe path, so the path alone
        /// cannot tell apps apart. The command-line check keeps only processes whose command line
        /// contains this app's log directory, compared in lower case. Processes with no command
        /// line are excluded.
        /// </summary>
        private IProcess[] GetJavaAppProcesses(String runtimeVersion, String appKey)
        {
            var jreDir = _toolbarDirectoriesProvider.GetApplicationDirectory(
                WellKnownAppStorageAlias.GetAppPackageStorageAlias("tb_java_runtime")
            );

            // Example: runtimeVersion "8u202" gives <JRE storage dir>\GLOBAL\8u202\bin\javaw.exe,
            // matched case-insensitively against each process path.
            var javaPath = System.IO.Path.Combine(jreDir, "GLOBAL", runtimeVersion, @"bin\javaw.exe");
            var appLogDir = _toolbarDirectoriesProvider.GetAppLogDirectory(appKey);

            return _processFactory.FindProcesses(
                processPath => String.Equals(processPath, javaPath, StringComparison.InvariantCultureIgnoreCase),
                cmdLine => cmdLine != null && cmdLine.ToLowerInvariant().Contains(appLogDir.ToLowerInvariant()),  // safety: в логах должен быть appKey
                true
            );
        }

        /// <summary>
        /// A process belongs to the app if its executable path starts, case-insensitively, with the
        /// base directory or any versioned directory of the app; processes with no path never
        /// match.
        /// </summary>
        private IProcess[] GetExeAppProcesses(IToolbarApp app)
        {
            var appDirs = GetAllAppDirs(app.AppKey);

            return _processFactory.FindProcesses(
                processPath => appDirs.Any(dir => processPath != null && processPath.StartsWith(dir, StringComparison.InvariantCultureIgnoreCase)),
                null,
                false
            );
        }

        /// <summary>
        /// Deletes GLOBAL\&lt;runtime version&gt; under the JRE storage directory and under each of
        /// that directory's versioned siblings. Only IOException is caught here; any other
        /// exception reaches the caller.
        /// </summary>
        private void RemoveJreSafely(IJavaApp app)
        {
            try
            {
                var jreVersion = app.JavaAppLaunchDetails.RuntimeVersion;
                var appDirs = GetAllAppDirs(WellKnownAppStorageAlias.GetAppPackageStorageAlias("tb_java_runtime"));    // GLOBAL AppDir naming convention
                var backupDir = _toolbarDirectoriesProvider.RootTempDirectory ;

                foreach (var appDir in appDirs)
                {
                    var jreDirPath = System.IO.Path.Combine(appDir, "GLOBAL", jreVersion);  // GLOBAL AppDir naming convention

                    // Called directly, without the IO retry service used by RepairApp, so the
                    // first IOException ends the loop and the remaining directories are not
                    // attempted.
                    _fileSystem.DeleteDirectoryAsTransaction(jreDirPath, backupDir);
                }
            }
            catch (System.IO.IOException ex)
            {
                Log.WarnFormat("Unable to remove JRE", ex);
            }
        }

        /// <summary>
        /// Electron Runtime is global shared component installed once and for all electron applications
        /// </summary>
        private void RemoveElectronRuntimeSafely(IElectronApp electronApp)
        {
            var runtimeAppKey = electronApp.ElectronRuntimeAlias;

            try
            {
                _electronRuntimeRemoveService.TryToRemoveRuntime(runtimeAppKey);
            }
            catch (Exception ex)
            {
                Log.WarnFormat("Unable to remove Electron Runtime \"" + runtimeAppKey + "\"", ex);
            }
        }

        /// <summary>
        /// Спец обработка для DesktopShell, так как при обычном repair процессы mission control блокируют доступ к файлам
        /// </summary>
        private async Task RepairDesktopShellApp(IToolbarApp toolbarApp)
        {
            var app = (IDesktopShellApp) toolbarApp;
            Log.InfoFormat("1. Shutting down Mission Control. If alive it will close all desktop shell application");

            await _desktopShellMissionControl.Shutdown().ConfigureAwait(false);

            Log.InfoFormat("2. Killing desktop shell bundle, if it's not closed yet");

            // First gives the bundle up to one second to stop after mission control's shutdown,
            // then closes it through its running state if one still exists.
            await WaitForAppClosed(app.BundleAppKey, TimeSpan.FromSeconds(1)).ConfigureAwait(false);
            await ForciblyCloseApplication(app.BundleAppKey).ConfigureAwait(false);

            Log.InfoFormat("3. Repair bundle for desktop shell application in a regular way");

            await RepairApp(app.BundleAppKey);

            Log.InfoFormat("4. Re-starting Mission Control after repair");

            // Restarted with a no-op progress reporter and no cancellation, so this call cannot be
            // cancelled from here.
            await _desktopShellMissionControl.Initialize(InlineProgress<IProgressStatus>.NoOp, CancellationToken.None, true).ConfigureAwait(false);

            Log.InfoFormat("Desktop Shell Mission Control successfully launched after repair");
        }

        /// <summary>
        /// Completes on whichever comes first: a transition to Stopped or the timeout. With no
        /// running state it returns at once. If the app had already stopped before the handler was
        /// attached, no event arrives and the full timeout elapses. The handler is detached
        /// afterwards, so later state changes do not touch the finished completion source.
        /// </summary>
        private async Task WaitForAppClosed(String appKey, TimeSpan timeout)
        {
            if (_runningApplicationRepository.TryGetApplicationRunningState(appKey, out var state))
            {
                var taskCompletionSource = new TaskCompletionSource();

                void OnStateChanged(IApplicationRunningState st, ApplicationStateChangedArgs args)
                {
                    if (args.NewState == ApplicationState.Stopped)
                        taskCompletionSource.TryComplete();
                }

                state.ApplicationStateChanged += OnStateChanged;

                await TaskHelper.WhenAny(taskCompletionSource.Task, Task.Delay(timeout)).ConfigureAwait(false);  // не дожидаемся result, исключение pass thru

                state.ApplicationStateChanged -= OnStateChanged;
            }
        }

        /// <summary>
        /// Closes the app whenever a running state exists, even if it has already stopped, and does
        /// nothing when the repository has no state for the key.
        /// </summary>
        private async Task ForciblyCloseApplication(String appKey)
        {
            if (_runningApplicationRepository.TryGetApplicationRunningState(appKey, out var state))
            {
                await state.Close(AppClosingReason.RepairingApp).ConfigureAwait(false);  // kill all process tree correctly
            }
        }
    }
}
