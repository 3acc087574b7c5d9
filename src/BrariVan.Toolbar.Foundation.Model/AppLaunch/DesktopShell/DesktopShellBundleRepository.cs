/*
 * Launches desktop shell bundles and tracks them, keeping one running bundle per application
 * instance id in `_runningBundlesCache`. A launch request goes to `_bundleLaunchTasksCache` under
 * the instance id, and the work then runs on the thread pool. `LaunchBundleInternal` returns an
 * already cached bundle if there is one. Otherwise it builds a launch message, starts the bundle
 * through the app launcher, caches it and subscribes a one-shot close handler. That handler
 * removes the cache entry and tells mission control the instance closed. `CloseInstance` and
 * `CloseAllInstances` take entries out of the cache before closing the applications.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Foundation.Progress;
using BrariVan.Toolbar.Foundation.Threading;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DesktopShellApp;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using GarlaTro.Magneto.MissionControl.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell
{
    /// <summary>
    /// The loader for desktop shell bundles
    /// </summary>
    [ManualRegistration]
    internal sealed class DesktopShellBundleRepository : IDesktopShellBundleRepository
    {
        private static readonly ILog Log = LogManager.GetLogger<DesktopShellBundleRepository>();

        /// <summary>
        /// Key under which `GetLaunchMessage` writes the application instance id into the launch
        /// message parameters.
        /// </summary>
        public const string AmbassadorInstanceParamName = "ambassadorInstanceId";

        /// <summary>
        /// Invoked once for every launch in `LaunchBundleAppInstance` rather than being resolved
        /// once in the constructor.
        /// </summary>
        private readonly Func<IAppLauncher> _appLauncherFactory;

        /// <summary>
        /// Invoked at each close notification, both for an unknown id in `CloseInstance` and in the
        /// close handler.
        /// </summary>
        private readonly Func<IMissionControlForToolbar>
            _desktopShellServiceConsumerFactory;

        private readonly ILaunchMessageFactory _launchMessageFactory;

        private readonly IDesktopShellAppsCache _desktopShellAppsCache;

        private readonly IToolbarContext _toolbarContext;

        /// <summary>
        /// Launch tasks keyed by application instance id, carrying `IProgressStatus` progress for
        /// the launch.
        /// </summary>
        private readonly TaskCache<IRunningApplication, IProgressStatus> _bundleLaunchTasksCache =
            new TaskCache<IRunningApplication, IProgressStatus>();

        /// <summary>
        /// Running bundles by application instance id. An entry is added after a successful launch
        /// and removed by the close handler, `CloseInstance` or `CloseAllInstances`, whichever
        /// comes first.
        /// </summary>
        private readonly System.Collections.Concurrent.ConcurrentDictionary<string, IRunningApplication>
            _runningBundlesCache =
                new System.Collections.Concurrent.ConcurrentDictionary<string, IRunningApplication>();

        public DesktopShellBundleRepository(Func<IAppLauncher> appLauncherFactory,
            Func<IMissionControlForToolbar> desktopShellServiceConsumerFactory,
            ILaunchMessageFactory launchMessageFactory, IDesktopShellAppsCache desktopShellAppsCache,
            IToolbarContext toolbarContext)
        {
            _appLauncherFactory = appLauncherFactory;
            _desktopShellServiceConsumerFactory = desktopShellServiceConsumerFactory;
            _launchMessageFactory = launchMessageFactory;
            _desktopShellAppsCache = desktopShellAppsCache;
            _toolbarContext = toolbarContext;
        }

        public Task<IRunningApplication>
            GetOrStartInstance(DesktopShellApplicationInstanceDto bundleInstanceDto,
                IProgress<IProgressStatus> progress, CancellationToken cancellationToken)
        {
            // With no launch message, `GetLaunchMessage` builds parameters with the `AutoLaunch`
            // referrer.
            return GetOrStartInstanceInternal(bundleInstanceDto, null, progress, cancellationToken);
        }

        public Task<IRunningApplication>
            GetOrStartInstance(IDesktopShellAppLaunchMessage launchMessage,
                IProgress<IProgressStatus> progress, CancellationToken cancellationToken)
        {
            // Fails through `Argument.RequireNotNull` when the message has no `LaunchState`,
            // before anything is queued.
            var bundleInstanceDto = GetShellApplicationInstanceDto(launchMessage);

            return GetOrStartInstanceInternal(bundleInstanceDto, launchMessage, progress, cancellationToken);
        }

        private async Task<IRunningApplication> GetOrStartInstanceInternal(
            DesktopShellApplicationInstanceDto bundleInstanceDto,
            IDesktopShellAppLaunchMessage launchMessage,
            IProgress<IProgressStatus> progress, CancellationToken cancellationToken)
        {
            Log.DebugFormat("Requested launch of bundle {0}", bundleInstanceDto);

            // The launch delegate uses the token and progress (`ct`, `p`) handed in by
            // `GetOrStart`, not the caller's arguments directly.
            return await _bundleLaunchTasksCache
                .GetOrStart(bundleInstanceDto.ApplicationInstanceId,
                    (ct, p) => TaskHelper.ScheduleOnThreadPool(() => LaunchBundleInternal(
                        bundleInstanceDto,
                        launchMessage,
                        p, ct), ct), cancellationToken, progress)
                .ConfigureAwait(false);
        }

        public async Task CloseInstance(DesktopShellApplicationInstanceDto bundleInstance)
        {
            var appInstanceId = bundleInstance.ApplicationInstanceId;
            // Removing the entry first means the close handler's own `TryRemove` later finds
            // nothing and logs its warning. The handler still sends the closed notification unless
            // the toolbar is shutting down.
            if (!_runningBundlesCache.TryRemove(appInstanceId, out var runningApplication))
            {
                Log.WarnFormat("Requested to be killed bundle instance '{0}' not found",
                    appInstanceId);
                // Even for an untracked id, mission control is still told the instance closed
                // before returning.
                _desktopShellServiceConsumerFactory().OnBundleInstanceClosed(bundleInstance);
                return;
            }
            else
            {
                Log.DebugFormat("Closing bundle instance {0}", appInstanceId);
                // The closed notification for a tracked bundle comes from the handler attached in
                // `LaunchBundleInternal` when the application raises `ApplicationClosed`.
                await runningApplication
                    .CloseApplication(AppClosingReason.No)
                    .ConfigureAwait(false);
            }
        }

        public async Task CloseAllInstances()
        {
            Log.Info("Killing all the running bundle instances");
            // `ToArray` snapshots the cache, so removals inside the lambdas do not disturb the
            // enumeration. Each close runs on the thread pool, and the method completes when all
            // of them have finished.
            await TaskHelper.WhenAll(_runningBundlesCache.ToArray().Select(x =>
                    TaskHelper.ScheduleOnThreadPool(async () =>
                    {
                        Log.DebugFormat("Closing bundle instance {0}", x.Key);
                        _runningBundlesCache.TryRemove(x.Key, out _);

                        await x.Value.CloseApplication(AppClosingReason.No)
                            .ConfigureAwait(false);
                    })))
                .ConfigureAwait(false);
        }

        private async Task<IRunningApplication> LaunchBundleInternal(
            DesktopShellApplicationInstanceDto bundleInstanceDto,
            IDesktopShellAppLaunchMessage launchMessage,
            IProgress<IProgressStatus> progress, CancellationToken cancellationToken)
        {
            // A request for an id that is already running returns the existing application without
            // launching again.
            if (_runningBundlesCache.TryGetValue(bundleInstanceDto.ApplicationInstanceId,
                    out var runningApplication))
                return runningApplication;

            Log.InfoFormat(
                "Launching new bundle instance {0}",
                bundleInstanceDto);

            runningApplication = await LaunchBundleAppInstance(bundleInstanceDto,
                    launchMessage, progress, cancellationToken)
                .ConfigureAwait(false);

            // If `TryAdd` fails, the existing entry stays in place. The newly launched application
            // is still returned and still receives its own close handler.
            if (!_runningBundlesCache.TryAdd(bundleInstanceDto.ApplicationInstanceId, runningApplication))
            {
                Log.WarnFormat("Failed to add starting bundle instance to cache, because it is already added: {0}",
                    bundleInstanceDto);
            }

            // Declared as null first so the lambda can refer to itself when unsubscribing.
            Action<IRunningApplication, ApplicationClosedEventArgs> onClosed = null;

            onClosed = (application, args) =>
            {
                // Unsubscribes on the first call, so each application runs this handler at most
                // once.
                application.ApplicationClosed -= onClosed;
                Log.InfoFormat("Bundle instance {0} closed with code {1}", bundleInstanceDto, args.ExitCode);


                if (!_runningBundlesCache.TryRemove(bundleInstanceDto.ApplicationInstanceId,
                        out _))
                {
                    Log.WarnFormat(
                        "Failed to remove closed bundle instance from cache, because it is already removed: {0}",
                        bundleInstanceDto);
                }

                //Report only while the toolbar process itself is alive.
                if (!_toolbarContext.IsShuttingDown)
                    _desktopShellServiceConsumerFactory().OnBundleInstanceClosed(bundleInstanceDto);
            };

            runningApplication.ApplicationClosed += onClosed;

            Log.InfoFormat("Successfully launched new bundle instance: {0}", bundleInstanceDto);

            return runningApplication;
        }

        private async Task<IRunningApplication> LaunchBundleAppInstance(DesktopShellApplicationInstanceDto bundleInstanceDto,
            IDesktopShellAppLaunchMessage additionalParameters,
            IProgress<IProgressStatus> progress,
            CancellationToken cancellationToken)
        {
            var message = GetLaunchMessage(bundleInstanceDto, additionalParameters, progress);

            var appLauncher = _appLauncherFactory();

            return await appLauncher
                .LaunchAsync(message, cancellationToken)
                .ConfigureAwait(false);
        }

        private ILaunchMessage GetLaunchMessage(DesktopShellApplicationInstanceDto bundleInstanceDto,
            IDesktopShellAppLaunchMessage additionalParameters,
            IProgress<IProgressStatus> progress)
        {
            // The bundle is looked up by `ApplicationId`, so all instances of one application
            // share the same bundle definition.
            var bundleApp = _desktopShellAppsCache.GetBundleForApp(bundleInstanceDto.ApplicationId);

            // A null `additionalParameters` (a launch started from a DTO) gives `AutoLaunch`.
            // Otherwise the referrer and direct-link parameters are copied from the message.
            var parameters = null == additionalParameters ? new LaunchParameters(LaunchReferrer.AutoLaunch)
                : new LaunchParameters(additionalParameters.Referer, directLinkParameters: additionalParameters.DirectLinkAppParams);

            var message = _launchMessageFactory.Create(bundleApp, parameters);

            // The indexer assignment replaces any value the factory may already have put under
            // this key.
            message.Parameters[AmbassadorInstanceParamName] = bundleInstanceDto.ApplicationInstanceId;
            // Launcher progress then flows into `p` from the task cache, and from there to the
            // caller's progress.
            message.AdditionalLaunchProgress = progress;

            return message;
        }

        private static DesktopShellApplicationInstanceDto GetShellApplicationInstanceDto(IDesktopShellAppLaunchMessage from)
        {
            // Only `LaunchState` is checked. A null `from` fails on this line when it is
            // dereferenced.
            Argument.RequireNotNull(from.LaunchState, nameof(from.LaunchState));

            return from.LaunchState.ApplicationEntryPointInstance.Application;
        }
    }
}
