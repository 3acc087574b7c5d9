/*
 * Adds an app to My Apps or removes it. It calls the server and updates the local apps cache. An
 * unknown key returns null. A request that already matches IsVisibleInMyApps returns the app
 * unchanged. Afterwards the app is read again from the cache, and a mismatch with the requested
 * state is only logged.
 */
using System;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess.MyAppsService;

namespace BrariVan.Toolbar.Foundation.Model.MyApps
{
    [ManualRegistration]
	internal class MyAppsService : IMyAppsService
	{
		private static readonly ILog Log = LogManager.GetLogger<MyAppsService>();

		/// <summary>
		/// Both dependencies are lazy and are first resolved inside AddOrRemoveFromMyApps.
		/// </summary>
		private readonly Lazy<IAppsCache> _appsCache;
		private readonly Lazy<IMyAppsServiceClient> _myAppsServiceClient;

		public MyAppsService(Lazy<IAppsCache> appsCache, Lazy<IMyAppsServiceClient> myAppsServiceClient)
		{
			_appsCache = appsCache;
			_myAppsServiceClient = myAppsServiceClient;
		}

		public async Task<Applications.Contracts.IToolbarApp> AddOrRemoveFromMyApps(string appKey, bool add)
		{
			var app = _appsCache.Value.GetAppOrNull(appKey);

			if (app == null)
			{
				return null;
			}

			if (add == app.IsVisibleInMyApps)
			{
				Log.Info("AddOrRemoveFromMyApps request will be ignored because " + appKey 
					+ " application is already in desired state " + $"(requested state: {add}; app.IsVisibleInMyApps: {app.IsVisibleInMyApps})");
				return app;
			}

			if (add)
			{
				// If the server call throws, the cache is not touched and the exception reaches
				// the caller. ConfigureAwait(false) means the cache updates that follow may run
				// off the caller's context.
				await _myAppsServiceClient.Value.AddToMyApps(appKey).ConfigureAwait(false);

				_appsCache.Value.AppAdded(appKey);
				_appsCache.Value.AddToShortcuts(appKey);
			}
			else
			{
				// The position is set to 0 before the server call and is not restored if
				// RemoveFromMyApps throws.
				_appsCache.Value.ChangePosition(appKey, 0);
				await _myAppsServiceClient.Value.RemoveFromMyApps(appKey).ConfigureAwait(false);
				_appsCache.Value.AppDeleted(appKey);
			}

			// The app is read again because the cache calls above change its state. GetAppOrNull
			// was used for the first lookup.
			var updatedApp = _appsCache.Value.GetApp(appKey);

			if (updatedApp.IsVisibleInMyApps == add)
			{
				Log.Info($"AddOrRemoveFromMyApps request for {appKey} app successfully completed. IsInMyApps: {updatedApp.IsVisibleInMyApps}");
			}
			else
			{
				Log.Info("AddOrRemoveFromMyApps request for " + appKey
					+ " app is failed, current and desired state don't match: " + $"(requested state: {add}; updatedApp.IsVisibleInMyApps: {updatedApp.IsVisibleInMyApps})");
			}

			return updatedApp;
		}
	}
}
