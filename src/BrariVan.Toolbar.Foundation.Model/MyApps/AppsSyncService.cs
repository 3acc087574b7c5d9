/*
 * Keeps the in-memory apps cache in step with the MyApps server. Each path reads the cache's
 * pending local updates. If there are any, they are posted with UpdateAndGetApps. If there are
 * none, or if the post throws, a conditional GetAppsIfModified request is sent using the cache's
 * last sync date and entity tag. LoadAndMerge wraps either request: it drops the response if the
 * cache raised Updated in the meantime, and merges it otherwise. Init is the startup path and
 * falls back to the disk cache and safe mode when it fails. SyncApps and
 * SaveLocalUpdatesToServerAsync log errors and swallow them.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess.MyAppsService;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Model.RunningApplication;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.Logging;

namespace BrariVan.Toolbar.Foundation.Model.MyApps
{
    [ManualRegistration]
	internal class AppsSyncService : IAppsSyncService
	{
		private static readonly ILog Log = LogManager.GetLogger<AppsSyncService>();

		private readonly IAppsCache _appsCache;
		private readonly IToolbarContextWriter _toolbarContextWriter;
		private readonly Lazy<IMyAppsServiceClient> _myAppsServiceClient;
		private readonly IRunningApplicationRepository _runningApplicationRepository;
		private readonly IMyAppsDiskCache _myAppsDiskCache;
		private readonly IAppDetailsConverter _appDetailsConverter;
		private readonly ICommandLineArguments _commandLineArguments;

		public AppsSyncService(
			IAppsCache appsCache,
			IToolbarContextWriter toolbarContextWriter,
			Lazy<IMyAppsServiceClient> myAppsServiceClient,
			IRunningApplicationRepository runningApplicationRepository,
			IMyAppsDiskCache myAppsDiskCache,
			IAppDetailsConverter appDetailsConverter,
			ICommandLineArguments commandLineArguments)
		{
			_appsCache = appsCache;
			_toolbarContextWriter = toolbarContextWriter;
			_myAppsServiceClient = myAppsServiceClient;
			_runningApplicationRepository = runningApplicationRepository;
			_myAppsDiskCache = myAppsDiskCache;
			_appDetailsConverter = appDetailsConverter;
            _commandLineArguments = commandLineArguments;
        }

		public async Task Init()
		{
			TimeSpan initedTimeout;

			// Without a disk cache, the first load waits with no limit. With one, the wait is
			// capped at the command-line value, or 40 seconds when none is given.
			if (!_myAppsDiskCache.IsLocalCacheAvailable())
			{
				initedTimeout = TimeSpan.MaxValue;
			}
			else
			{
				initedTimeout = _commandLineArguments.MyAppsLoadTimeout ?? TimeSpan.FromSeconds(40);
			}

			try
			{
				// forceUpdate true makes the server be contacted even when nothing changed
				// locally.
				await SendLocalUpdatesAndGetAppsFromServerAsync(forceUpdate: true, contentReadTimeout: initedTimeout);
			}
			catch (Exception exception)
			{
				// Any exception, including one thrown by the merge, leads to safe mode. If loading
				// from disk also throws, that exception leaves Init.
				await LoadAppsFromStorageAndSetSafeMode(exception);
			}
		}

		/// <summary>
		/// Unlike Init, this path has no read timeout and only logs a warning on failure.
		/// </summary>
		public async Task SyncApps(bool force)
		{
			try
			{
				await SendLocalUpdatesAndGetAppsFromServerAsync(force, TimeSpan.MaxValue);
			}
			catch (Exception exception)
			{
				Log.Warn("MyApps sync failed", exception);
			}
		}

		/// <summary>
		/// Posts pending updates when there are any. The app list the server returns is not merged
		/// into the cache here.
		/// </summary>
		public async Task SaveLocalUpdatesToServerAsync()
		{
			var locallyUpdatedToolbarApps = _appsCache.GetLocalUpdates();

			if (locallyUpdatedToolbarApps.Any())
			{
				try
				{
					await SaveLocalUpdatesToServer(locallyUpdatedToolbarApps, TimeSpan.MaxValue);
				}
				catch (Exception exception)
				{
					var appsUpdated = string.Join(", ", locallyUpdatedToolbarApps.Select(a => a.ToString()));

					Log.ErrorFormat("Exception while saving local updates to server: [{0}].", exception, appsUpdated);
				}
			}
		}

		private async Task SendLocalUpdatesAndGetAppsFromServerAsync(bool forceUpdate, TimeSpan contentReadTimeout)
		{
			var locallyUpdatedToolbarApps = _appsCache.GetLocalUpdates();

			// With no local updates and no force, nothing would be sent, so no request is made.
			if (!locallyUpdatedToolbarApps.Any() && !forceUpdate)
			{
				return;
			}

			var appsDto = await SyncApps(locallyUpdatedToolbarApps, contentReadTimeout);

			// LoadAndMerge returns null for an unchanged server list, for a dropped response, and
			// for a merge that changed nothing.
			if (appsDto == null)
			{
				Log.InfoFormat("Server responded the application list is not changed.");
				return;
			}

			Log.InfoFormat($"Server responded the changed application list: {appsDto.AppDetails.Length} apps changed  - details in Routine.log");
			using (LogContextExtensions.CreateRoutineScope())
			{
				// Each entry prints as {key|id|position}. A null Application gives an empty key.
				string changedApps = string.Join(", ",
					appsDto.AppDetails.Select(dto => $"{{{dto.Application?.GeneralDetails.AppKey}|{dto.Id}|{dto.Position}}}"));
				Log.Info("Server responded the changed application list {AppKey|ID|position}: " + changedApps + ".");
			}

			// Both steps run only after a merge that reported changes.
			RefreshConnectedLocation(appsDto.ConnectedLocationName);
			ReloadAppMarketApp();
		}

		/// <summary>
		/// Local updates are posted first. If the post throws, the error is logged and a plain
		/// conditional fetch still gets the server list. Both requests go through LoadAndMerge so
		/// that races are detected.
		/// </summary>
		private async Task<IAppsDto> SyncApps(IToolbarApp[] locallyUpdatedToolbarApps, TimeSpan contentReadTimeout)
		{
			Func<Task<IAppsDto>> sendLocalUpdatesRequest;

            sendLocalUpdatesRequest = () => SaveLocalUpdatesToServer(locallyUpdatedToolbarApps, contentReadTimeout);

			Func<Task<IAppsDto>> getAppsRequest = () =>
			{
				return _myAppsServiceClient.Value.GetAppsIfModified(_appsCache.LastSyncDate, _appsCache.EntityTag, contentReadTimeout);
			};

			if (locallyUpdatedToolbarApps.Any())
			{
				try
				{
					return await LoadAndMerge(sendLocalUpdatesRequest);
				}
				catch (Exception exception)
				{
					var appsUpdated = string.Join(", ", locallyUpdatedToolbarApps.Select(a => a.ToString()));

					Log.ErrorFormat("Exception while saving local updates to server: [{0}].", exception, appsUpdated);

					return await LoadAndMerge(getAppsRequest);
				}
			}

			return await LoadAndMerge(getAppsRequest);
		}

		private void RefreshConnectedLocation(string connectedLocation)
		{
			// A null or empty name is not written, so this call leaves the connected location
			// unchanged.
			if (!string.IsNullOrEmpty(connectedLocation))
			{
				_toolbarContextWriter.UpdateConnectedLocationName(connectedLocation, ConnectedLocationUpdateSource.SyncWithSever);
			}
			else
			{
				Log.Warn("Connected location missed in My apps");
			}
		}

		/// <summary>
		/// Merges the disk copy using its own sync date and entity tag, ignores the merge result,
		/// then switches the toolbar into safe mode.
		/// </summary>
		private async Task LoadAppsFromStorageAndSetSafeMode(Exception ex)
		{
			Log.Warn("SAFE MODE: An error occurred while downloading list of apps, Toolbar will attempt to load apps from local storage...",
				ex);

			var appsDto = await _myAppsDiskCache.LoadAppsFromLocalStorage();
			var myApps = _appDetailsConverter.Convert(appsDto);
			_appsCache.Merge(myApps, appsDto.LastSyncDate, appsDto.EntityTag);

			Log.InfoFormat("SAFE MODE: {0} apps successfully loaded from local storage", appsDto.AppDetails.Length);

			_toolbarContextWriter.NotifyToolbarSafeModeOn();
		}

		private async Task<IAppsDto> SaveLocalUpdatesToServer(IToolbarApp[] locallyUpdatedToolbarApps, TimeSpan contentReadTimeout)
		{
			var apps = string.Join(", ", locallyUpdatedToolbarApps.Select(a => a.ToString()));
			Log.Info("Syncing the local apps list with the server apps list. Local updates: [" + apps + "].");

			var localUpdatesArguments = locallyUpdatedToolbarApps
				.Select(x => x.GetServerRepresentation())
				.ToArray();

			var appsDto = await _myAppsServiceClient.Value.UpdateAndGetApps(localUpdatesArguments, contentReadTimeout);

            // This runs only after UpdateAndGetApps returns without throwing, so the cache is not
            // told that a failed post was synchronized.
            _appsCache.LocalUpdatesSynchronized(locallyUpdatedToolbarApps);

            return appsDto;
		}

		private void ReloadAppMarketApp()
		{
			// Refreshes the running application with key "APP0" if there is one. Otherwise nothing
			// happens.
			var appMarket = _runningApplicationRepository.GetRunningApplications().FirstOrDefault(app => app.ApplicationKey == "APP0");
			if (appMarket != null)
				appMarket.Refresh();
		}


		private async Task<IAppsDto> LoadAndMerge(Func<Task<IAppsDto>> appsRequest)
		{
			// The Updated handler captures this flag. Any Updated event raised between subscribing
			// and the end of the request sets it to true.
			bool isUpdatesRace = false;

			Func<IDisposable> registerForAsyncCheck = () =>
			{
				Action onUpdated = () =>
				{
					isUpdatesRace = true;
				};

				_appsCache.Updated += onUpdated;

				return new ActionDisposable(() => { _appsCache.Updated -= onUpdated; });
			};

			IAppsDto appsDto = null;

			// Disposing removes the handler even if the request throws.
			using (registerForAsyncCheck())
			{
				appsDto = await appsRequest();
			}

			bool hasChanges = false;

			// A response that arrived during a local cache update is dropped without being
			// converted or merged.
			if (!isUpdatesRace && appsDto != null)
			{
				IAppDetails[] myApps = _appDetailsConverter.Convert(appsDto);

				hasChanges = _appsCache.Merge(myApps, appsDto.LastSyncDate, appsDto.EntityTag);
			}

			// All three null cases make the caller skip both the location refresh and the app
			// market reload.
			if (isUpdatesRace || !hasChanges)
			{
				Log.Warn("Updates race: cache was locally updated while proceeding synchronization request to server");
				return null;
			}

			return appsDto;
		}
    }
}
