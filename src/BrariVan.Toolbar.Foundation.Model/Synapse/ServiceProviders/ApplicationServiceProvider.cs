/*
 * Answers interop requests about applications: whether one is running, launching one, listing the
 * keys that may be launched, and relaying version updates. A launch goes through the ordered
 * launch manager. In-area requests are keyed by area id and run the in-area launcher; other
 * requests are keyed by app key and run the launch service. In both cases the launch itself is
 * handed over as a delegate. Running-state queries read the running application repository. The
 * long-poll overload also subscribes to its state-changed event for at most 30 seconds and always
 * unsubscribes before returning.
 */
namespace BrariVan.Toolbar.Foundation.Model.Synapse.ServiceProviders
{
    using System;
    using System.Linq;
    using System.Reactive.Concurrency;
    using System.Reactive.Linq;
    using System.Threading.Tasks;
    using BrariVan.Toolbar.Applications.Contracts;
    using BrariVan.Toolbar.Applications.Contracts.MyApps;
    using BrariVan.Toolbar.DataAccess.Analytic;
    using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces;
    using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.LaunchStrategy;
    using BrariVan.Toolbar.Foundation.Model.MyApps;
    using BrariVan.Toolbar.Foundation.Model.RunningApplication;
    using BrariVan.Toolbar.Foundation.Threading;
    using BrariVan.Toolbar.Synapse.Client;
    using BrariVan.Toolbar.Synapse.Client.Provide;
    using global::Common.Logging;

    internal sealed class ApplicationServiceProvider : IApplicationServiceProvider
    {
        private static readonly ILog Log = LogManager.GetLogger<ApplicationServiceProvider>();
        private readonly ILaunchService _launchService;
        private readonly IAppsCache _appsCache;
        private readonly IRunningApplicationRepository _runningApplicationRepository;
        private readonly ITimedTaskFactory _timedTaskFactory;
        private readonly IApplicationVersionProvider _applicationVersionProvider;
        private readonly IInAreaAppLauncher _inAreaAppLauncher;
        private readonly IOrderedAppLaunchManager _orderedAppLaunchManager;

        public ApplicationServiceProvider(
            ILaunchService launchService,
            IAppsCache appsCache,
            IRunningApplicationRepository runningApplicationRepository,
            ITimedTaskFactory timedTaskFactory,
            IApplicationVersionProvider applicationVersionProvider,
            IInAreaAppLauncher inAreaAppLauncher,
            IOrderedAppLaunchManager orderedAppLaunchManager)
        {
            Argument.RequireNotNull(launchService, nameof(launchService));
            Argument.RequireNotNull(appsCache, nameof(appsCache));
            Argument.RequireNotNull(runningApplicationRepository, nameof(runningApplicationRepository));
            Argument.RequireNotNull(timedTaskFactory, nameof(timedTaskFactory));
            Argument.RequireNotNull(applicationVersionProvider, nameof(applicationVersionProvider));
            Argument.RequireNotNull(applicationVersionProvider, nameof(inAreaAppLauncher));
            Argument.RequireNotNull(orderedAppLaunchManager, nameof(orderedAppLaunchManager));

            _launchService = launchService;
            _appsCache = appsCache;
            _runningApplicationRepository = runningApplicationRepository;
            _timedTaskFactory = timedTaskFactory;
            _applicationVersionProvider = applicationVersionProvider;
            _inAreaAppLauncher = inAreaAppLauncher;
            _orderedAppLaunchManager = orderedAppLaunchManager;
        }

        /// <summary>
        /// Case-sensitive ordinal match of the key against every running application; used by the
        /// long poll both before waiting and after a timeout.
        /// </summary>
        private bool IsAppRunning(string appKey)
        {
            return _runningApplicationRepository.GetRunningApplications().Any(x => x.ApplicationKey == appKey);
        }

        /// <summary>
        /// Resolves in three steps. An unknown key gives false, and a known but stopped app gives
        /// false. For a running app, a null instance id means any instance counts; otherwise the
        /// result is true only if one instance's launch message carries an equal id.
        /// </summary>
        public bool IsApplicationRunning(IsApplicationRunningRequestDto request)
        {
            Log.TraceFormat("Processing is application running request: {0}", request);

            bool isApplicationRunningResult;
            IApplicationRunningState applicationRunningState;
            if (!_runningApplicationRepository.TryGetApplicationRunningState(request.ApplicationKey, out applicationRunningState))
            {
                isApplicationRunningResult = false;
            }
            else
            {
                if (!applicationRunningState.IsRunning)
                {
                    isApplicationRunningResult = false;
                }
                else
                {
                    if (request.ApplicationInstanceId == null)
                    {
                        isApplicationRunningResult = true;
                    }
                    else
                    {
                        // Static object.Equals lets either id be null without throwing and
                        // compares by value when the id type overrides Equals.
                        isApplicationRunningResult = applicationRunningState.Instances.Any(x => Equals(x.LaunchMessage.AppInstanceId, request.ApplicationInstanceId));
                    }
                }
            }

            Log.TraceFormat("Processed is application running request: {0}. Result: {1}.", request, isApplicationRunningResult);
            return isApplicationRunningResult;
        }

        public async Task<ApplicationLaunchResponseDto> LaunchApplication(ApplicationLaunchRequestDto request, InteropRequestSource interopReferer)
        {
            Log.InfoFormat("Processing launch request: {0}", request);

            // Whether the request carries an area id decides everything else: the instance id, the
            // launchInPreparedArea flag, and which launcher runs.
            var isInAreaRequest = request.AreaId.HasValue;

            // For an in-area launch the area id doubles as the instance id; for example, AreaId 7
            // gives "7". Any other launch gets a fresh GUID string.
            var newInstanceId = isInAreaRequest
                ? request.AreaId.Value.ToString()
                : Guid.NewGuid().ToString();

            // Maps the interop source to the referrer recorded with the launch; sources it does
            // not recognise become Synapse.
            LaunchReferrer referrer = GetReferer(interopReferer);

            // Working directory and extra launch progress are never supplied from a request; the
            // mode is translated so that Default becomes null.
            var parameters = new LaunchParameters(
                referrer: referrer,
                referrerAppKey: request.ReferrerAppKey,
                locationName: request.ApplicationLocation,
                workingDir: null,
                directLinkParameters: request.ApplicationParameters,
                launchMode: ConvertLaunchMode(request.Mode),
                appInstanceId: newInstanceId,
                environmentVariables: request.EnvironmentVariables,
                additionalLaunchProgress: null,
                isTopmost: request.IsTopmost,
                backwardCompatibleReferrerAppKey: GetBackwardCompatibleAppKey(interopReferer, request.ReferrerAppKey),
                width: request.Width,
                height: request.Height,
                launchInPreparedArea: isInAreaRequest);

            IRunningApplication runningApp;
            if (isInAreaRequest)
            {
                // Launches for the same area are passed to the ordered manager under the area id.
                // An unsuccessful result is surfaced by throwing the exception it carries rather
                // than by returning a response.
                InAreaLaunchResult inAreaLaunchResult = await _orderedAppLaunchManager.LaunchApp(
                    request.AreaId.Value,
                    () => _inAreaAppLauncher.LaunchAppInArea(request.ApplicationKey, parameters));

                if (!inAreaLaunchResult.Successfully)
                {
                    throw inAreaLaunchResult.Exception;
                }

                runningApp = inAreaLaunchResult.RunningApplication;
            }
            else
            {
                runningApp = await _orderedAppLaunchManager.LaunchApp(
                    request.ApplicationKey,
                    () => _launchService.LaunchApp(request.ApplicationKey, parameters));
            }

            // The flag is true only when the running app reports the id generated above. If the
            // launcher hands back an instance with a different id, the caller learns through this
            // flag that its chosen id was not used.
            var hasPredefinedAppInstanceId = Equals(runningApp.LaunchMessage.AppInstanceId, newInstanceId);

            var applicationLaunchResponseDto = new ApplicationLaunchResponseDto(
                runningApp.LaunchMessage.AppInstanceId,
                hasPredefinedAppInstanceId,
                runningApp.LaunchMessage.EnvironmentVariables);

            Log.InfoFormat("Launch request processed: {0}. Result: {1}", request, applicationLaunchResponseDto);
            return applicationLaunchResponseDto;
        }

        /// <summary>
        /// Requests coming from Plexus report the fixed key "PlexusBroker". Every other source,
        /// ToolbarPlexusApi included, passes the request's own referrer key through unchanged.
        /// </summary>
        private string GetBackwardCompatibleAppKey(InteropRequestSource interopReferer, string actuallAppKey)
        {
            if (interopReferer == InteropRequestSource.Plexus)
            {
                return "PlexusBroker";
            }

            return actuallAppKey;
        }

        /// <summary>
        /// ToolbarPlexusApi and Plexus both count as Plexus. Any other value logs a warning and
        /// falls back to Synapse instead of throwing.
        /// </summary>
        private LaunchReferrer GetReferer(InteropRequestSource interopReferer)
        {
            switch (interopReferer)
            {
                case InteropRequestSource.ToolbarPlexusApi:
                case InteropRequestSource.Plexus:
                    return LaunchReferrer.Plexus;

                case InteropRequestSource.Synapse:
                    return LaunchReferrer.Synapse;
            }

            Log.Warn($"Unknown interop type {interopReferer}");
            return LaunchReferrer.Synapse;
        }

        /// <summary>
        /// Long poll. It completes with false as soon as the app is found not running, or when a
        /// state change for this key reports anything other than Running. If neither happens within
        /// 30 seconds, it completes with the app's state at that moment. The handler is attached
        /// before the first check, so a stop that occurs between the check and the wait still
        /// completes the task.
        /// </summary>
        public async Task<bool> IsApplicationRunning(string appKey)
        {
            Log.DebugFormat("Long polling state of app '{0}'.", appKey);
            var completion = new TaskCompletionSource<bool>();
            // Only changes away from Running are acted on here; a change to Running is picked up
            // by the check made after the timeout.
            Action<IApplicationRunningState, ApplicationStateChangedArgs> handler = (sender, args) =>
            {
                if (sender.ApplicationKey == appKey && args.NewState != ApplicationState.Running)
                {
                    // TrySetResult lets the event, the initial check and the timeout race: the
                    // first value set wins and later attempts are ignored.
                    completion.TrySetResult(false);
                }
            };
            _runningApplicationRepository.RunningApplicationStateChanged += handler;
            try
            {
                if (!IsAppRunning(appKey))
                {
                    completion.TrySetResult(false);
                }

                // A false result is treated as the timeout case; the completion task itself is
                // then still awaited below.
                var timedTask = await _timedTaskFactory.TimeoutAfter(completion.Task, TimeSpan.FromSeconds(30)).ConfigureAwait(false);
                if (!timedTask)
                {
                    // After 30 quiet seconds the live running check becomes the answer. If the
                    // handler fired in the meantime, its earlier false is kept.
                    completion.TrySetResult(IsAppRunning(appKey));
                }

                var result = await completion.Task.ConfigureAwait(false);
                Log.DebugFormat("Application '{0}' is {1}.", appKey, result ? "available" : "not available");
                return result;
            }
            catch (Exception e)
            {
                // The error is logged and rethrown unchanged; the finally block still detaches the
                // handler.
                Log.ErrorFormat("Exception while checking state of application {0}", e, appKey);
                throw;
            }
            finally
            {
                // Detaching here, on every exit path, stops the repository from holding this
                // handler and its completion source once the call is over.
                _runningApplicationRepository.RunningApplicationStateChanged -= handler;
            }
        }

        /// <summary>
        /// The list is computed synchronously from the cache and contains only apps with
        /// AllowLaunch set; it is returned as an already-completed task.
        /// </summary>
        public Task<string[]> GetAvailableApplications()
        {
            Log.Info("Received GetAvailableApplications request");
            return Task.FromResult(
                _appsCache
                    .AllApps
                    .Where(x => x.AllowLaunch)
                    .Select(x => x.AppKey)
                    .ToArray());
        }

        /// <summary>
        /// Passes the version-update stream from the version provider straight through, without
        /// filtering.
        /// </summary>
        public IObservable<string> GetApplicationVersionUpdates(string appKey)
        {
            return _applicationVersionProvider.GetVersionUpdates(appKey);
        }

        private static LaunchMode? ConvertLaunchMode(ApplicationLaunchModeDto requestMode)
        {
            // Default maps to null, which leaves the mode choice to the launcher. An undefined enum
            // value throws.
            switch (requestMode)
            {
                case ApplicationLaunchModeDto.Default:
                    return null;
                case ApplicationLaunchModeDto.SingleInstance:
                    return LaunchMode.SingleInstance;
                case ApplicationLaunchModeDto.MultiInstance:
                    return LaunchMode.MultiInstance;
                default:
                    throw new ArgumentOutOfRangeException(nameof(requestMode), requestMode, null);
            }
        }
    }
}
