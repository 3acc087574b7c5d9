/*
 * Publishes an event when a known interop-enabled application is launched. Both public FireEvent
 * overloads look up the app key in the lazily resolved apps cache. If the app or its interop
 * details are missing, they log a warning and drop the event. Otherwise they build an
 * AppLaunchedEvent carrying the launched instance id, the referrer and the app's interop ids. The
 * second overload takes the instance id from the launch response's environment variables and the
 * referrer from the calling consumer's context. Events pass through a subject and reach
 * subscribers on the thread pool scheduler.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.Synapse.Client;
using BrariVan.Toolbar.Foundation.Scheduler;
using BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge;
using Generated.Interop;
using Plexus;
using Plexus.Interop;
using UniqueId = Generated.Interop.UniqueId;

namespace BrariVan.Toolbar.Foundation.Model.Plexus {
    [ManualRegistration]
    internal class InteropAppLaunchedEventProvider : IInteropAppLaunchedEventProvider, IInteropAppLaunchedEventListener {
        static readonly ILogger Log = LogManager.GetLogger<InteropAppLaunchedEventProvider>();

        /// <summary>
        /// Every FireEvent path publishes through this subject, and subscribers see it only through
        /// AppLaunchedEventStream.
        /// </summary>
        readonly Subject<AppLaunchedEvent> _launchEventsSubject = new Subject<AppLaunchedEvent>();
        /// <summary>
        /// Lazy, so the cache is resolved at the first launch lookup rather than at construction.
        /// </summary>
        readonly Lazy<IAppsCache> _appCache;
        readonly ISchedulerProvider _schedulerProvider;

        public IObservable<AppLaunchedEvent> AppLaunchedEventStream { get; }

        public InteropAppLaunchedEventProvider(Lazy<IAppsCache> appCache, ISchedulerProvider schedulerProvider) {
            _appCache = appCache;
            _schedulerProvider = schedulerProvider;
            // ObserveOn queues delivery onto the thread pool, so OnNext returns without running
            // subscriber code on the thread that called FireEvent.
            AppLaunchedEventStream = _launchEventsSubject.ObserveOn(_schedulerProvider.ThreadPool);
        }

        public void FireEvent(string appKey, UniqueId appInstanceId, AppLaunchReferrer appLaunchReferrer) {
            if (TryGetAppInteropDetails(appKey, out var interopDetails)) {
                FireEvent(appInstanceId, appLaunchReferrer, interopDetails.PlexusIds);
            }
        }

        public void FireEvent(string appKey, ApplicationLaunchResponseDto launchResponseDto, MethodCallContext methodCallContext) {
            if (TryGetAppInteropDetails(appKey, out var interopDetails)) {
                global::Plexus.UniqueId interopAppInstanceId;
                try {
                    // If no usable instance id can be read, the error is logged with every
                    // variable as "key = value" pairs, and no event is fired.
                    interopAppInstanceId = InteropApplicationLauncherHelper.GetPlexusAppInstanceId(launchResponseDto.EnvironmentVariables);
                } catch (Exception exception) {
                    var environmentVariables = string.Join(", ", launchResponseDto.EnvironmentVariables.Select(pair => $"{ pair.Key } = { pair.Value }"));
                    Log.Error($"Application { appKey } is launched without interopAppInstanceId in environment variables: { environmentVariables }", exception);
                    return;
                }
                FireEvent(
                    interopAppInstanceId.AsLauncherProto(),
                    new AppLaunchReferrer {
                        AppId = methodCallContext.ConsumerApplicationId,
                        ConnectionId = methodCallContext.ConsumerConnectionId.AsLauncherProto(),
                        AppInstanceId = methodCallContext.ConsumerApplicationInstanceId.AsLauncherProto()
                    },
                    interopDetails.PlexusIds
                );
            }
        }

        void FireEvent(UniqueId appInstanceId, AppLaunchReferrer appLaunchReferrer, params string[] appIds) {
            Log.Info($"Firing AppLaunchedEvent with {nameof(appInstanceId)}={appInstanceId}, {nameof(appLaunchReferrer)}={appLaunchReferrer}, {nameof(appIds)}={{ {string.Join(", ", appIds)} }}");
            _launchEventsSubject.OnNext(new AppLaunchedEvent {
                AppInstanceId = appInstanceId,
                Referrer = appLaunchReferrer,
                AppIds = {appIds}
            });
        }

        /// <summary>
        /// Returns false, with interopDetails null and a warning logged, when the key is unknown or
        /// the app has no interop details; callers then fire nothing.
        /// </summary>
        bool TryGetAppInteropDetails(string appKey, out AppInteropDetails interopDetails) {
            var appOrNull = _appCache.Value.GetAppOrNull(appKey);
            if (appOrNull == null) {
                Log.Warn($"No application with { appKey } appKey is found. Launched event will not be fired");
                interopDetails = null;
                return false;
            }
            if (appOrNull.InteropDetails == null) {
                Log.Warn($"Application with { appKey } appKey is found but it don't have interop details. Launched event will not be fired");
                interopDetails = null;
                return false;
            }
            interopDetails = appOrNull.InteropDetails;
            return true;
        }
    }
}
