/*
 * Holds the user's app list in two lookups, one by lowercased key and one by numeric id, guarded
 * by one lock, and replaces both whenever Merge accepts server data. PerformLocalAppUpdate applies
 * an edit by building a new instance from the app's details, applying every edit recorded for it,
 * and swapping that instance into both lookups. While any recorded edit is not yet synchronized,
 * Merge refuses server data; LocalUpdatesSynchronized removes records once they are sent. Changes
 * are announced through UpdatedApp for single apps and through Updated or OnUpdated, which push a
 * snapshot into the AppListUpdated subject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.Foundation.Extensions;
using BrariVan.Toolbar.Foundation.Model.AppLaunch;
using BrariVan.Toolbar.Foundation.Threading;

namespace BrariVan.Toolbar.Foundation.Model.MyApps
{
    /// <summary>
    /// AppsCache is the central unit that can be used to operate with apps. It provides methods for
    /// position changing, deleting, adding, uninstalling apps. All these operations are performed locally and synchronized
    /// with server using client/server communication interface.
    /// Also it holds app data - so it provides different sets of applications that can be used for performing different
    /// tasks.
    /// </summary>
    [ManualRegistration]
    internal sealed class AppsCache : IAppsCache
    {
        private static readonly ILog Log = LogManager.GetLogger<AppsCache>();
        private readonly Func<IToolbarAppFactory> _appFactoryFactory;
        private readonly Func<IAppUninstaller> _appUninstallerFactory;
        private readonly object _appCacheLock = new object();
        /// <summary>
        /// Edit records per app instance, keyed by the instance PerformLocalAppUpdate put into
        /// _allApps. Any record that is not fully synchronized makes Merge refuse server data.
        /// </summary>
        private readonly IDictionary<IToolbarApp, AppUpdates> _appsWithLocalUpdates = new Dictionary<IToolbarApp, AppUpdates>();
        /// <summary>
        /// Completed by the first Merge that gets past the pending-edit check; once completed,
        /// later merges also log added and removed keys.
        /// </summary>
        private readonly TaskCompletionSource _initialized = new TaskCompletionSource();
        /// <summary>
        /// Starts with an empty array, so a subscriber that arrives before the first merge receives
        /// an empty list, then each list pushed by OnUpdated.
        /// </summary>
        private readonly BehaviorSubject<IToolbarApp[]> _appListUpdatedSubject = new BehaviorSubject<IToolbarApp[]>(new IToolbarApp[0]);
        private DateTimeOffset? _lastSyncDate;
        private string _entityTag;
        /// <summary>
        /// Keyed by AppKey lowercased, which makes key lookups case-insensitive.
        /// </summary>
        private IDictionary<string, IModifiableToolbarApp> _allApps = new Dictionary<string, IModifiableToolbarApp>();
        /// <summary>
        /// Secondary index by AppId, used when a key is not found but parses as an integer.
        /// </summary>
        private IDictionary<int, IModifiableToolbarApp> _allAppsById = new Dictionary<int, IModifiableToolbarApp>();

        /// <summary>
        /// Initialized with an empty handler so it can be raised without a null check.
        /// </summary>
        public event Action Updated = () => { };
        public event Action<IToolbarApp> UpdatedApp = app => { };

        public AppsCache(
            Func<IToolbarAppFactory> appFactoryFactory,
            Func<IAppUninstaller> appUninstallerFactory)
        {
            // Every Updated() call therefore republishes AllApps through the subject.
            Updated += OnUpdated;
            _appFactoryFactory = appFactoryFactory;
            _appUninstallerFactory = appUninstallerFactory;
        }

        public DateTimeOffset? LastSyncDate
        {
            get
            {
                lock (_appCacheLock)
                {
                    return _lastSyncDate;
                }
            }
        }

        public string EntityTag
        {
            get
            {
                lock (_appCacheLock)
                {
                    return _entityTag;
                }
            }
        }

        public Task Initialized => _initialized.Task;

        public IToolbarApp[] AllApps
        {
            get
            {
                lock (_appCacheLock)
                {
                    // Returns a new array taken under the lock, so callers can enumerate it while
                    // the cache changes.
                    return _allApps.Values.ToArray();
                }
            }
        }

        public IToolbarApp[] MyApps
        {
            get
            {
                lock (_appCacheLock)
                {
                    // Filters a fresh AllApps snapshot; AllApps re-enters the same lock, which
                    // Monitor allows on the owning thread.
                    return AllApps.Where(x => x.IsVisibleInMyApps).ToArray();
                }
            }
        }

        public IToolbarApp[] FavoriteApps
        {
            get
            {
                lock (_appCacheLock)
                {
                    return AllApps.Where(x => x.IsShortcut).ToArray();
                }
            }
        }

        public IToolbarApp FeaturedApp
        {
            get
            {
                lock (_appCacheLock)
                {
                    // Returns the first featured app in dictionary enumeration order, or null when
                    // none is featured.
                    return AllApps.FirstOrDefault(x => x.IsFeatured);
                }
            }
        }

        private void OnUpdated()
        {
            // Pushes a new snapshot, so subscribers see the list as it was when notified, not a
            // live view.
            _appListUpdatedSubject.OnNext(AllApps);
            Log.Debug("Apps cache updated");
        }

        public IObservable<IToolbarApp[]> AppListUpdated => _appListUpdatedSubject;

        /// <summary>
        /// This app was deleted online, update the cache and notify listeners.
        /// </summary>
        /// <param name="appKey"></param>
        public void AppDeleted(string appKey)
        {
            // Sets position -1 as an edit already synchronized with the server, so it does not
            // block Merge; an unknown key is ignored, but Updated still fires.
            UpdateAppIfExists(appKey, app => app.SetPosition(-1), true);
            Updated();
        }

        /// <summary>
        /// This app was added online, update the cache and notify listeners.
        /// </summary>
        /// <param name="appKey"></param>
        public void AppAdded(string appKey)
        {
            bool updateNeeded = false;
            lock (_appCacheLock)
            {
                var app = GetAppOrNullInternal(appKey);

                // Acts only for a known app that is currently hidden from My Apps. An unknown key
                // or an already visible app leaves the cache unchanged and raises no event.
                if (app != null &&
                    !app.IsVisibleInMyApps) // Edge case: Remove action is still waiting to be synchronized with server...
                {
                    // Recorded as synchronized because the server reported the addition, so Merge
                    // is not held off by it.
                    PerformLocalAppUpdate(app, application => application.SetVisibleInMyApps(), true);
                    updateNeeded = true;
                }
            }

            if (updateNeeded)
            {
                Updated();
            }
        }

        public T GetAppOrNull<T>(string appKey) where T : class, IToolbarApp
        {
            // Returns null both for an unknown key and for an app that is not of type T.
            return GetAppOrNullInternal(appKey) as T;
        }

        /// <summary>
        /// Returns existing app by provided key or null if app was not found.
        /// </summary>
        /// <remarks>This method should only be used in scenarios when it's possible to receive non-existing app key.
        /// This method should NOT be used in scenarios when app is already known as existing (for example, when enumerating app list retrieved with AllApps / MyApps / FavoriteApps).
        /// In this case method GetApp(string appKey) should be used.</remarks>
        /// <param name="appKey">App key</param>
        /// <returns>App info or null if app is not found.</returns>
        public IToolbarApp GetAppOrNull(string appKey)
        {
            return GetAppOrNull<IToolbarApp>(appKey);
        }

        /// <summary>
        /// Returns existing app by provided key. Throws <see cref="InsufficientPermissionsException"/> if no app is found.
        /// Use <see cref="GetAppOrNull(string)"/> method to make sure app exists or to distinguish between unknown and known as nonexisting apps.
        /// </summary>
        /// <param name="appKey">App key</param>
        /// <returns>App info</returns>
        public T GetApp<T>(string appKey) where T : class, IToolbarApp
        {
            // Throws when the key is unknown and also when the app exists but is not a T, since
            // GetAppOrNull<T> returns null in both cases.
            var app = GetAppOrNull<T>(appKey);
            if (app == null)
                throw new InsufficientPermissionsException(
                    $"Application with key '{appKey}' of type {typeof (T)} was not found in user's app list. Usually this means user has no launch permission for the app with this key and type or such app does not exist.");
            return app;
        }

        public IToolbarApp GetApp(string appKey)
        {
            var app = GetAppOrNull(appKey);
            if (app == null)
                throw new InsufficientPermissionsException(
                    "Application with key '" + appKey +
                    "' was not found in user's app list. Usually this means user has no launch permission for the app with this key or such app does not exist.");
            return app;
        }

        public void FavoritesChanged(int?[] appIdsOfFavoriteApps)
        {
            // The clearing step calls SetPosition directly on the stored instances instead of
            // going through PerformLocalAppUpdate, so it leaves no edit record.
            lock (_appCacheLock)
            {
                // clear the positions of current favorites
                _allApps.Values
                    .Where(app => app.IsShortcut)
                    .ForEach(favoriteApp => favoriteApp.SetPosition(0));

                // Index i maps to shortcut position i + 1. For example, [5, null, 12] puts the app
                // found for "5" at position 1, leaves position 2 empty and puts "12" at position
                // 3.
                for (int i = 0; i < appIdsOfFavoriteApps.Length; i++)
                {
                    var id = (appIdsOfFavoriteApps[i]);
                    if (id != null)
                    {
                        var position = i+1;
                        // The id is looked up as a string, first as a key and then as a numeric
                        // id. Each update is recorded as synchronized, and each found app raises
                        // UpdatedApp and a snapshot while this lock is still held.
                        UpdateAppIfExists(id.Value.ToString(), app => app.SetPosition(position), true);
                    }
                }
            }
            Updated();
        }

        /// <summary>
        /// Merge the new app definitions from the server into the cache, and notify listeners.
        /// </summary>
        /// <param name="newDetails"></param>
        /// <param name="lastSyncDate"></param>
        /// <param name="entityTag"></param>
        public bool Merge(IAppDetails[] newDetails, DateTimeOffset? lastSyncDate, string entityTag)
        {
            // Collected here so that UpdatedApp can be raised for each new app after the lock is
            // released.
            var newApps = new List<IModifiableToolbarApp>();
            lock (_appCacheLock)
            {
                // Server data is dropped while any local edit is unsynchronized, so it cannot
                // replace edits the server has not seen; the caller learns this from the false
                // result.
                if (GetLocalUpdates().Any())
                {
                    Log.DebugFormat("Updating apps from server skipped - apps have been updated locally");
                    return false;
                }

                Log.DebugFormat("Updating apps cache: sync date: {0}, apps count: {1}.", lastSyncDate, newDetails.Length);

                // One factory serves the whole batch.
                var appFactory = _appFactoryFactory();
                foreach (var newDetail in newDetails)
                {
                    IModifiableToolbarApp newApp = null;
                    // A detail the factory cannot turn into an app is logged and skipped, so one
                    // bad entry does not abort the merge; a null result is skipped as well.
                    try
                    {
                        Log.TraceFormat("Creating new app from details: '{0}'", newDetail);
                        newApp = appFactory.Create(newDetail);
                    }
                    catch (Exception exception)
                    {
                        Log.ErrorFormat("An error occurred while creating Toolbar App instance for application {0}.", exception, newDetail.Name);
                    }

                    if (newApp != null)
                    {
                        newApps.Add(newApp);
                    }
                }

                // Keys are lowercased to match lookups in GetAppOrNullInternal. Two details whose
                // keys differ only by case make ToDictionary throw ArgumentException.
                var newAppDictionary = newApps.ToDictionary(app => app.AppKey.ToLowerInvariant());

                if (Initialized.IsCompleted)
                {
                    // check only if apps cache was already initialized to avoid false positive when restoring state from latest removed apps
                    var removedAppKeys = _allApps.Keys.Where(appKey => !newAppDictionary.ContainsKey(appKey)).ToList();
                    var addedAppKeys = newAppDictionary.Keys.Where(appKey => !_allApps.ContainsKey(appKey)).ToList();
                    // The diff is only logged; it does not change what is stored.
                    if (removedAppKeys.Any() || addedAppKeys.Any())
                    {
                        Log.Warn("User applications changes:" + Environment.NewLine
                            + "\tremoved: " + string.Join(", ", removedAppKeys.Select(removedKey => $"{{{removedKey}|{_allApps[removedKey].AppId}}}")) + Environment.NewLine
                            + "\tadded: " + string.Join(", ", addedAppKeys.Select(newlyAddedAppKey => $"{{{newlyAddedAppKey}|{newAppDictionary[newlyAddedAppKey].AppId}}}")));
                    }
                }

                // The cache is replaced, not patched: apps absent from newDetails disappear. The
                // edit records are cleared, and the check above let Merge proceed only when all of
                // them were synchronized.
                _allApps = newAppDictionary;
                // Apps sharing an AppId are reduced to one before indexing, because ToDictionary
                // throws on a duplicate key.
                _allAppsById = newApps.DistinctBy(x=>x.AppId).ToDictionary(
                    app => app.AppId);
                _appsWithLocalUpdates.Clear();
                _lastSyncDate = lastSyncDate;
                _entityTag = entityTag;
                Log.DebugFormat("Updating apps cache... sync date={0}, ETag={1} app count={2}", lastSyncDate, entityTag, newApps.Count);
            }

            // Completes Initialized on the first successful merge; later calls leave it unchanged.
            _initialized.TryComplete();

            // Events are raised after the lock is released, so it is not held while handlers run.
            foreach (IToolbarApp updatedApp in newApps)
            {
                UpdatedApp(updatedApp);
            }

            Updated();
            return true;
        }

        public void LocalUpdatesSynchronized(IToolbarApp[] synchronizedApps)
        {
            lock (_appCacheLock)
            {
                // Removes the records for the given instances, which lets the next Merge through
                // once no unsynchronized record remains; instances without a record are ignored.
                synchronizedApps.ForEach(x => _appsWithLocalUpdates.Remove(x));
            }
        }

        private IModifiableToolbarApp GetAppOrNullInternal(string appKey)
        {
            lock (_appCacheLock)
            {
                IModifiableToolbarApp app;
                // A null key throws here, at ToLowerInvariant.
                if (_allApps.TryGetValue(appKey.ToLowerInvariant(), out app))
                {
                    return app;
                }
                else
                {
                    int id;
                    // Fallback for numeric keys: "42" finds the app whose AppId is 42 when no app
                    // has the key "42".
                    if (int.TryParse(appKey, out id) && _allAppsById.TryGetValue(id, out app))
                    {
                        return app;
                    }
                    else
                    {
                        return null;
                    }
                }
            }
        }

        public void ChangePosition(string appKey, int position)
        {
            // Accepts positions 0 to 5: 0 is the value FavoritesChanged uses to clear a favorite,
            // and 1 to 5 are the slots AddToShortcuts fills.
            Argument.Require(position >= 0 && position <= 5 , nameof(position));
            // Receives the new instance of the moved app; updatedApp receives the instance of the
            // app it displaced.
            IModifiableToolbarApp updatedSwappedApp;
            IModifiableToolbarApp updatedApp = null;

            lock (_appCacheLock)
            {
                var app = GetAppOrNullInternal(appKey);
                if (app == null)
                {
                    Log.InfoFormat("App {0} position not changed - app not found", appKey);
                    return;
                }

                int oldPosition = app.Position;
                if (oldPosition == position)
                    return;

                if (position > 0)
                {
                    // Swap: the first app found in the target slot takes the moved app's old
                    // position. For example, moving A from 2 to 4 while B is at 4 leaves B at 2
                    // and A at 4. With no app in the target slot, PerformLocalAppUpdate gets null
                    // and returns null.
                    var swappedApp = _allApps.Values.FirstOrDefault(x => x.Position == position);
                    updatedApp = PerformLocalAppUpdate(swappedApp, x => x.SetPosition(oldPosition));
                }

                Log.InfoFormat("App {0} position changing from {1} to {2}", app, oldPosition, position);
                // Both updates are recorded as unsynchronized, so Merge skips server data until
                // LocalUpdatesSynchronized is called for these instances.
                updatedSwappedApp = PerformLocalAppUpdate(app, x => x.SetPosition(position));
            }

            // Each replaced instance is announced after the lock is released, then Updated
            // publishes the new list.
            if (updatedApp != null)
            {
                UpdatedApp(updatedApp);
            }

            if (updatedSwappedApp != null)
            {
                UpdatedApp(updatedSwappedApp);
            }

            Updated();
        }

        public void AddToShortcuts(string appKey)
        {
            // check if the app is already in the shortcuts
            if (FavoriteApps.Contains(GetApp(appKey)))
            {
                // Reached when the app is already a favorite. An unknown key never gets here,
                // because GetApp in the check throws InsufficientPermissionsException.
                return;
            }

            // check that the list isn't full (limited to 5 now)
            if (FavoriteApps.Length >= 5)
            {
                // Five favorites fill slots 1 to 5, so nothing is changed.
                return;
            }

            // find the empty spot
            var occupiedSpots = new bool[6];
            // Marks the slots taken by current favorites, using Position as the array index; index
            // 0 is never read by the search below.
            foreach (IToolbarApp toolbarApp in FavoriteApps)
            {
                occupiedSpots[toolbarApp.Position] = true;
            }

            // Takes the lowest free slot. For favorites at 1, 2 and 4, the app goes to 3 through
            // ChangePosition, which records an unsynchronized edit.
            for (int i = 1; i < 6; i++)
            {
                if (!occupiedSpots[i])
                {
                    ChangePosition(appKey, i);
                    return;
                }
            }
        }

        public void RemoveAndUninstallApp(string appKey)
        {
            IModifiableToolbarApp app;
            lock (_appCacheLock)
            {
                // Position -1 is recorded as an unsynchronized local edit, which holds off Merge
                // until it is synchronized.
                app = GetAppOrNullInternal(appKey);
                if (app != null)
                    PerformLocalAppUpdate(app, x => x.SetPosition(-1));
            }
            // Listeners are notified before uninstalling starts, even when the key was unknown.
            Updated();

            // Uninstalling runs only for a found app and uses a new uninstaller from the factory.
            if (app != null)
                UninstallApp(_appUninstallerFactory(), app);
        }

        public void ChangeDefaultLocationName(string appKey, string defaultLocationName)
        {
            // Each location or startup edit goes through PerformSingleAppUpdate as an
            // unsynchronized change that replaces and announces the app; an unknown key is only
            // logged.
            PerformSingleAppUpdate(appKey, x => x.SetDefaultLocationName(defaultLocationName));
        }

        public void AddCustomLocation(string appKey, string locationName, string locationUrl)
        {
            PerformSingleAppUpdate(appKey, x => x.AddCustomLocation(locationName, locationUrl));
        }

        public void ModifyCustomLocation(string appKey, AppLocation location, string locationName, string locationUrl)
        {
            PerformSingleAppUpdate(appKey, x => x.ModifyCustomLocation(location, locationName, locationUrl));
        }

        public void DeleteCustomLocation(string appKey, AppLocation location)
        {
            PerformSingleAppUpdate(appKey, x => x.DeleteCustomLocation(location));
        }

        public void SetLaunchOnStartup(string appKey, bool appLaunchesOnStartup)
        {
            PerformSingleAppUpdate(appKey, x => x.SetLaunchOnStartup(appLaunchesOnStartup));
        }

        private void UninstallApp(IAppUninstaller appUninstaller, IToolbarApp app)
        {
            async Task UninstallAction()
            {
                await appUninstaller.Uninstall(app);
                Log.DebugFormat("Application is uninstalled: {0}.", app);
            }

            // Schedules the uninstall on the thread pool and returns without waiting; IgnoreAwait
            // is given the log and a message naming the app for failures.
            TaskHelper.ScheduleOnThreadPool(UninstallAction).IgnoreAwait(Log, "Exception while uninstalling app {0}.", app);
        }

        /// <summary>
        /// Updates the app if it exists
        /// </summary>
        /// <param name="appKey">Application key</param>
        /// <param name="writeAction"></param>
        /// <param name="synchronizedWithServer"></param>
        private void UpdateAppIfExists(string appKey, Action<IModifiableToolbarApp> writeAction, bool synchronizedWithServer)
        {
            // Looks the app up by key or numeric id, then passes on its real key, so
            // PerformSingleAppUpdate finds the same app by key.
            var app = GetAppOrNullInternal(appKey);
            if (app == null)
            {
                // not found, but not a problem
                return;
            }

            PerformSingleAppUpdate(app.AppKey, writeAction, synchronizedWithServer);
        }

        /// <summary>
        /// Update the provided app instance.
        /// </summary>
        /// <param name="appKey">Application key.</param>
        /// <param name="writeAction">Write action to perform on the application.</param>
        /// <param name="synchronizedWithServer"> </param>
        private void PerformSingleAppUpdate(string appKey, Action<IModifiableToolbarApp> writeAction, bool synchronizedWithServer = false)
        {
            IModifiableToolbarApp updatedApp;
            lock (_appCacheLock)
            {
                var app = GetAppOrNullInternal(appKey);
                // Lookup and replacement happen in one locked block, so no other update can
                // replace the instance in between.
                updatedApp = app != null
                    ? PerformLocalAppUpdate(app, writeAction, synchronizedWithServer)
                    : null;
            }

            if (updatedApp != null)
            {
                // Calls OnUpdated directly instead of raising Updated, so the AppListUpdated
                // snapshot and the log see the change, but other Updated handlers do not.
                UpdatedApp(updatedApp);
                OnUpdated();
            }
            else
            {
                Log.WarnFormat("Skipped app update because app was not found: {0}", appKey);
            }
        }

        /// <summary>
        /// This implementation makes shallow copy of provided app except for the changes done by <paramref name="writeAction"/>.
        /// </summary>
        /// <param name="app">App to perform shallow copy of.</param>
        /// <param name="writeAction">Performs changes to <paramref name="app"/>.</param>
        /// <param name="synchronizedWithServer">True if changes to the new app instance already synchronized with the server. False if changes exist only on the client.</param>
        /// <returns>Updated app or null if no app was updated.</returns>
        private IModifiableToolbarApp PerformLocalAppUpdate(
            IModifiableToolbarApp app,
            Action<IModifiableToolbarApp> writeAction,
            bool synchronizedWithServer = false)
        {
            IModifiableToolbarApp updatedApp = null;
            if (app != null)
            {
                // A new instance is built from the stored details instead of editing the existing
                // one, so code holding the old instance is not changed by this method.
                updatedApp = _appFactoryFactory().Create(app.AppDetails);

                if (updatedApp != null)
                {
                    AppUpdates appUpdates;

                    // Edit records accumulate per app: this edit is added to any earlier ones, and
                    // ApplyTo applies the whole record to the new instance, which starts from the
                    // details alone.
                    if (!_appsWithLocalUpdates.TryGetValue(app, out appUpdates))
                        appUpdates = new AppUpdates();

                    appUpdates.AddUpdate(writeAction, synchronizedWithServer);
                    appUpdates.ApplyTo(updatedApp);
                    // Both lookups now point at the new instance. The record is then moved from
                    // the old key to the new one so that it stays reachable from the stored app.
                    _allApps[app.AppKey.ToLowerInvariant()] = updatedApp;
                    _allAppsById[app.AppId] = updatedApp;

                    _appsWithLocalUpdates.Remove(app);
                    _appsWithLocalUpdates.Add(updatedApp, appUpdates);
                }
            }

            return updatedApp;
        }

        public IToolbarApp[] GetLocalUpdates()
        {
            lock (_appCacheLock)
            {
                // An app is listed only while its record is not fully synchronized; apps with
                // fully synchronized records are left out.
                return _appsWithLocalUpdates.Where(x => !x.Value.IsFullySynchronized).Select(x => x.Key).ToArray();
            }
        }

        public ILaunchable[] GetRelatedApplications(ILaunchable launchable)
        {
            lock (_appCacheLock)
            {
                // Keeps the order of RealtedApplicationKeys and returns only apps allowed to
                // launch; unknown keys are logged as warnings and skipped.
                var relatedApps = new List<ILaunchable>(launchable.RealtedApplicationKeys.Length);
                var unavailableApps = new List<IModifiableToolbarApp>();
                foreach (var appKey in launchable.RealtedApplicationKeys)
                {
                    var relatedApp = GetAppOrNullInternal(appKey);
                    if (relatedApp != null)
                    {
                        if (relatedApp.AllowLaunch)
                        {
                            relatedApps.Add(relatedApp);
                        }
                        else
                        {
                            unavailableApps.Add(relatedApp);
                        }
                    }
                    else
                    {
                        Log.WarnFormat(
                            "Application with key {0} is set up in the list of related apps for {1} application, but was not found in the app dictionary.",
                            appKey, launchable);
                    }
                }

                // Apps that may not launch are reported together in one log entry, with the reason
                // for each, instead of one entry per key.
                if (unavailableApps.Count > 0)
                {
                    Log.InfoFormat("Following applications are set up in the list of related apps for {0} application, but are not allowed for launch:{1}", launchable, string.Concat(unavailableApps.Select(app => $"\t{Environment.NewLine}{app.DisplayName}, key {app.AppKey}, reason: {app.LaunchRestrictionReason}")));
                }

                return relatedApps.ToArray();
            }
        }
    }
}
