/*
 * Keeps one running-state object per application key in a concurrent dictionary. Each state is
 * created lazily on first request and its state-change, instance-started and instance-closed
 * events are forwarded to repository-level events. An entry is removed and its handlers detached
 * when its state becomes Stopped, or when an instance starts for an app marked to skip tracking,
 * so the next request for that key creates a fresh state. The query methods evaluate every stored
 * entry and filter on running or starting flags. The narrow-session query also includes two-factor
 * apps when a personal feature flag is on.
 */
using Autofac.Features.OwnedInstances;
using Common.Logging;
using System;
using System.Collections.Concurrent;
using System.Linq;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.DataAccess;
using BrariVan.Toolbar.DataAccess.FeatureFlags;
using BrariVan.Toolbar.Foundation.Extensions;

namespace BrariVan.Toolbar.Foundation.Model.RunningApplication
{
    internal sealed class RunningApplicationRepository : IRunningApplicationRepository
    {
        private readonly IApplicationRunningStateFactory _appStateFactory;
        private readonly IPersonalFeatureFlagManager _personalFeatureFlagManager;
        /// <summary>
        /// Values are Lazy so that concurrent GetOrAdd calls for one key, which may each build a
        /// wrapper, all read the single stored wrapper. As a result, the state and its event
        /// subscriptions are created only once per key.
        /// </summary>
        private readonly ConcurrentDictionary<string, Lazy<IApplicationRunningState>> _runningApplications = new ConcurrentDictionary<string, Lazy<IApplicationRunningState>>();

        private static readonly ILog Log = LogManager.GetLogger<RunningApplicationRepository>();

        /// <summary>
        /// Empty default handlers let the forwarding methods invoke these events without null
        /// checks.
        /// </summary>
        public event Action<IApplicationRunningState, ApplicationStateChangedArgs> RunningApplicationStateChanged = (state, args) => { };
        
        public event Action<IApplicationRunningState, IRunningApplication> ApplicationInstanceStarted = (a,b) => { };

        public event Action<IApplicationRunningState, IRunningApplication, ApplicationClosedEventArgs> ApplicationInstanceClosed = (a,b,c) => { };

        public RunningApplicationRepository(
            IApplicationRunningStateFactory appStateFactory,
            IPersonalFeatureFlagManager personalFeatureFlagManager)
        {
            _appStateFactory = appStateFactory;
            _personalFeatureFlagManager = personalFeatureFlagManager;
        }

        public IApplicationRunningState GetOrCreateApplicationRunningState(ILaunchable launchable)
        {
            // Two racing callers for the same key both receive the stored Lazy, so
            // CreateApplicationRunningState runs once for that key.
            return _runningApplications.GetOrAdd(launchable.AppKey, (key) => 
                new Lazy<IApplicationRunningState>(() => 
                    CreateApplicationRunningState(launchable))).Value;
        }

        public bool TryGetApplicationRunningState(string appKey, out IApplicationRunningState state)
        {
            // Reading Value creates the state if the entry exists but has not been evaluated yet;
            // an absent key yields null and false.
            state = _runningApplications.TryGetValue(appKey, out var lazyState)
                ? lazyState.Value 
                : null;
            return state != null;
        }

        private IApplicationRunningState CreateApplicationRunningState(ILaunchable launchable)
        {
            var appName = launchable.Name;
            Log.InfoFormat("Creating application running state for {0}", appName);
            var appRunningState = _appStateFactory.Create(launchable);

            appRunningState.ApplicationStateChanged += OnApplicationStateChanged;
            appRunningState.ApplicationInstanceStarted += OnApplicationInstanceStarted;
            appRunningState.ApplicationInstanceClosed += OnApplicationInstanceClosed;

            return appRunningState;
        }

        private void OnApplicationInstanceStarted(IApplicationRunningState applicationRunningState, IRunningApplication runningApplication)
        {
            // An app that skips tracking is dropped from the cache on its first started instance,
            // and that start is not forwarded to repository subscribers.
            if (applicationRunningState.Launchable.SkipAppTracking)
            {
                StopTrackingApp(applicationRunningState);
                return;
            }
            
            ApplicationInstanceStarted.Invoke(applicationRunningState, runningApplication);
        }

        private void OnApplicationInstanceClosed(IApplicationRunningState state, IRunningApplication app, ApplicationClosedEventArgs args)
        {
            ApplicationInstanceClosed.Invoke(state, app, args);
        }

        private void OnApplicationStateChanged(IApplicationRunningState applicationRunningState, ApplicationStateChangedArgs applicationState)
        {
            Log.InfoFormat("{0} changed application state from {1} to {2}", applicationRunningState.ApplicationName, applicationState.OldState, applicationState.NewState);

            // A stopped app leaves the cache so a later launch builds a new state; the change is
            // still forwarded after removal.
            if (applicationState.NewState == ApplicationState.Stopped)
            {
                StopTrackingApp(applicationRunningState);
            }

            RunningApplicationStateChanged(applicationRunningState, applicationState);
        }

        private void StopTrackingApp(IApplicationRunningState applicationRunningState)
        {
            // Detaching the handlers means a removed state no longer raises repository events even
            // if other code keeps using it.
            applicationRunningState.ApplicationStateChanged -= OnApplicationStateChanged;
            applicationRunningState.ApplicationInstanceStarted -= OnApplicationInstanceStarted;
            applicationRunningState.ApplicationInstanceClosed -= OnApplicationInstanceClosed;

            var appState = applicationRunningState.Launchable.SkipAppTracking ? "Non-trackable" : "Stopped";
            var appKey = applicationRunningState.ApplicationKey;
            // Removal is by key. If the key is already absent, nothing changes and only a warning
            // is logged.
            if (_runningApplications.TryRemove(appKey, out _))
            {
                Log.InfoFormat("{0} app {1} removed from cache", appState, appKey);
            }
            else
            {
                Log.WarnFormat("Failed to remove {0} app {1} from cache", appState, appKey);
            }

        }

        public IApplicationRunningState[] GetRunningApplications()
        {
            Log.Debug("Retrieving list of running applications");

            // The Values snapshot is taken at call time, and reading each Lazy creates any state
            // not yet evaluated before the IsRunning filter is applied.
            var running = _runningApplications.Values
                .Select(x => x.Value)
                .Where(r => r.IsRunning)
                .ToArray();

            Log.DebugFormat("Retrieved {0} running applications", running.Length);

            return running;
        }

        public IApplicationRunningState[] GetNarrowSessionApplications()
        {
            // Keep this flag read outside of feature scope as it is to be removed in future, so cluttering DI is not worth it.
            var consider2FaAppsAsNarrowSession = _personalFeatureFlagManager
                .GetFlagValue("toolbar.consider_2fa_apps_as_narrow_session", false);

            // The flag is read with false as the value passed in case it is unset.
            Log.Debug($"Retrieving list of narrow session applications. toolbar.consider_2fa_apps_as_narrow_session: {consider2FaAppsAsNarrowSession}.");

            // With the flag on, a running app counts as narrow-session when it restarts on session
            // timeout or requires two-factor authentication. With the flag off, only the restart
            // condition counts.
            var narrow = consider2FaAppsAsNarrowSession
                ? GetRunningApplications().Where(x => x.Launchable.ShouldRestartOnSessionTimeout() || x.Launchable.RequiredAuthentication == DataAccess.MyAppsService.RequiredAuthentication.TwoFA).ToArray()
                : GetRunningApplications().Where(x => x.Launchable.ShouldRestartOnSessionTimeout()).ToArray();
            
            Log.DebugFormat("Retrieved {0} narrow session applications", narrow.Length);

            return narrow;
        }

        public IApplicationRunningState[] GetStartingApplications()
        {
            // Same snapshot-and-evaluate approach as GetRunningApplications, filtered on
            // IsStarting instead.
            return _runningApplications.Values
                .Select(x => x.Value)
                .Where(r => r.IsStarting)
                .ToArray();
        }

        public IApplicationRunningState[] GetRunningOrStartingApplications()
        {
            return _runningApplications.Values
                .Select(x => x.Value)
                .Where(r => r.IsStarting || r.IsRunning)
                .ToArray();
        }

        public bool TryGetRunningApplication(string appKey, string appInstanceId, out IRunningApplication instance)
        {
            instance = null;
            // Returns false when the key is unknown or when no instance of that app has a matching
            // AppInstanceId. The ordinal string.Equals matches two null ids with each other.
            if (_runningApplications.TryGetValue(appKey, out Lazy<IApplicationRunningState> lazyState))
            {
                instance = lazyState.Value.Instances
                    .FirstOrDefault(x => string.Equals(appInstanceId, x.LaunchMessage.AppInstanceId));
            }

            return instance != null;
        }
    }
}
