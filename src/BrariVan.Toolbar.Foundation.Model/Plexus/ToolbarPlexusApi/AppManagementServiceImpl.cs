/*
 * Exposes the toolbar's app list and per-app operations as a Plexus interop service. Each request
 * handler looks up the app in the lazily resolved apps cache by key and validates the request. It
 * then changes the cache or hands off to the repair, launch or MyApps service, re-reads the app,
 * and converts it into a generated AppInfo message. GetAppList is a stream rather than a single
 * reply. One shared BehaviorSubject merges app-list and icon-cache updates, converts each snapshot
 * on the thread pool, skips repeated equal responses, and gives the latest list to every new
 * subscriber. Most handlers throw a plain Exception carrying a formatted message when the app key
 * is unknown or validation fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Autofac.Features.OwnedInstances;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Web.IntegratedApps;
using BrariVan.Toolbar.Foundation.Model.AppRepair;
using BrariVan.Toolbar.Foundation.Model.AppIcons;
using BrariVan.Toolbar.Foundation.Model.MyApps;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using Generated.BrariVan;
using static Generated.BrariVan.AppManagementService;
using static Generated.BrariVan.ToolbarClient;
using Google.Protobuf.WellKnownTypes;
using Plexus;
using Plexus.Channels;
using Plexus.Interop;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.ToolbarPlexusApi
{
    /// <summary>
    /// One class implements every request interface of the generated service, so all handlers share
    /// the same injected dependencies and message templates.
    /// </summary>
    internal class AppManagementServiceImpl : IAppManagementServiceImpl,

        IGetAppListImpl,
        IGetAppInfoImpl,// Requests
        IChangeAppLocationImpl,                                                     // Requests for custom locations
        IAddCustomLocationImpl,                                                       // Requests for custom locations
        IModifyCustomLocationImpl,                                                  // Requests for custom locations
        IDeleteCustomLocationImpl,                                                  // Requests for custom locations
        ISetLaunchOnStartupImpl,                                               // Requests for launch on startup
        ISetIsInMyAppsImpl,                                                             // Requests for MyApps
        ISetFavoriteImpl,                                                       // Requests for setting favorite
        IRepairAppImpl,                                                                 // Requests for App Repair
        IDeleteAppImpl,                                               // Requests for App Delete
        IOpenAppInfoImpl, // App Info
        ITryRepairAppImpl,                                       // Requests for TryRepairApp
        ITryDeleteAppImpl, // Requests for try uninstall/delete/remove
        IGetDefaultCustomLocationValueImpl
    {
        /// <summary>
        /// Upper bound on location name length, checked by AddCustomLocation and
        /// ModifyCustomLocation against string.Length in UTF-16 chars: a 32-char name passes, a
        /// 33-char name throws.
        /// </summary>
        private const int MaximumAllowedLocationName = 32;
        /// <summary>
        /// Message templates for the exceptions thrown below; {0} receives the app key, the
        /// location name or the length limit depending on the template.
        /// </summary>
        private const string Application0WasNotFound = "Application with key '{0}' was not found in user's app list";

        private const string App0DoNotSupportCustomLocations = "Application {0} don't support custom locations";
        private const string LocationNameShouldBeUnique = "Location name should be unique";
        private const string LocationNameShouldNotBeEmpty = "Location name should not be empty";
        private const string LocationNameExceedsMaximumLengthOf0 = "Location name exceeds maximum length of {0}";
        private const string ThereIsNoLocationWith0Name = "There is no location with {0} name";
        private const string Location0IsNotEditable = "Location {0} isn't editable";
        private const string LocationURLShouldNotBeEmpty = "Location url should not be empty";
        private const string LocationURLIsIncorrect = "Location url is incorrect";
        private const string Application0DoNotSupportRepairOperation = "Application {0} don't support repair operation";
        private const string Application0DoNotSupportLaunchOnStartup = "Application {0} don't support launch on startup";
        private static readonly ILogger Log = LogManager.GetLogger<AppManagementServiceImpl>();

        /// <summary>
        /// Most dependencies are wrapped in Lazy and resolved through .Value only when a handler or
        /// the list stream first needs them; the MyApps service is injected directly.
        /// </summary>
        private readonly Lazy<IAppsCache> _appsCache;
        private readonly Lazy<IAppRepairService> _appRepairService;
        private readonly Lazy<IIntegratedAppLaunchService> _integratedAppLauncher;
        private readonly Lazy<IAppIconFileCache> _appIconCache;
        private readonly Lazy<IToolbarContext> _toolbarContextLazy;
        private readonly IMyAppsService _myAppsService;
        /// <summary>
        /// Built once, on the first GetAppList call, and shared by every later GetAppList stream.
        /// </summary>
        private readonly Lazy<IObservable<GetAppListResponse>> _appListUpdatedObservableLazy;

        public AppManagementServiceImpl(Lazy<IAppsCache> appsCache,
            Lazy<IAppRepairService> appRepairService,
            Lazy<IIntegratedAppLaunchService> integratedAppLauncher,
            Lazy<IAppIconFileCache> appIconCache,
            Lazy<IToolbarContext> toolbarContextLazy,
            IMyAppsService myAppsService)
        {
            _appsCache = appsCache;
            _appRepairService = appRepairService;
            _integratedAppLauncher = integratedAppLauncher;
            _appIconCache = appIconCache;
            _toolbarContextLazy = toolbarContextLazy;
            _myAppsService = myAppsService;
            // The pipeline is wired inside the Lazy factory, so no cache or icon subscription
            // exists until some client first asks for the app list.
            _appListUpdatedObservableLazy = new Lazy<IObservable<GetAppListResponse>>(() =>
            {
                // Seeded with an empty response, so a subscriber arriving before the first cache
                // event gets an empty list at once. Every later subscriber immediately receives
                // the most recent list.
                var result = new System.Reactive.Subjects.BehaviorSubject<GetAppListResponse>(new GetAppListResponse());

                // Icon updates carry no app list, so each one is mapped to the cache's current
                // AllApps snapshot and rebuilt, letting new icon paths reach clients. ObserveOn
                // moves the conversion off the publishing thread. DistinctUntilChanged relies on
                // the value equality of generated protobuf messages, so a rebuild with identical
                // content is not re-sent. Because Subscribe forwards OnError as well, an exception
                // thrown in GenerateResponse ends the subject, and every GetAppList stream then
                // receives that error.
                _appsCache.Value.AppListUpdated
                    .Merge(_appIconCache.Value.CachedIconsUpdatedStream.Select(unit => _appsCache.Value.AllApps))
                    .ObserveOn(System.Reactive.Concurrency.ThreadPoolScheduler.Instance)
                    .Select(GenerateResponse)
                    .DistinctUntilChanged()
                    .Do(appList =>
                    {
                        global::Plexus.LoggerExtensions.Debug(Log,
                            String.Format("Publishing update app list with {0} apps", appList.Apps.Count));
                    })
                    .Subscribe(result);

                return result;
            });
        }

        //---------------------- GetAppList ----------------------//

        public async Task GetAppList(Empty request, IWritableChannel<GetAppListResponse> responseStream,
            MethodCallContext context)
        {
            // Each call connects the shared observable to its own response channel through
            // PipeAsync, passing the call's cancellation token. Since the source is a
            // BehaviorSubject, the first message written is the current list.
            await _appListUpdatedObservableLazy.Value.PipeAsync(responseStream, context.CancellationToken);
        }


        /// <summary>
        /// Converts a whole snapshot into one response, keeping the cache's order. For example,
        /// three apps produce three AppInfo entries. The icon cache is resolved once and passed to
        /// every ConvertToAppInfo call instead of being fetched per app.
        /// </summary>
        GetAppListResponse GenerateResponse(IToolbarApp[] updatedAppList)
        {
            global::Plexus.LoggerExtensions.Debug(Log,
                String.Format("Generating {0} for {1} with length={2}", nameof(GetAppListResponse),
                    nameof(updatedAppList), updatedAppList.Length));

            var generateResponse = new GetAppListResponse();

            var appIconFileCache = _appIconCache.Value;
            generateResponse.Apps.AddRange(
                updatedAppList
                    .Select(app => ConvertToAppInfo(app, appIconFileCache))
            );

            global::Plexus.LoggerExtensions.Debug(Log,
                String.Format("Generated {0} for {1} with length={2}", nameof(GetAppListResponse),
                    nameof(updatedAppList), updatedAppList.Length));

            return generateResponse;
        }

        //---------------------- GetAppInfo ----------------------//

        public Task<AppOperationResponse> GetAppInfo(GetAppInfoRequest request, MethodCallContext context)
        {
            // Read-only lookup: an unknown key throws instead of returning an empty AppInfo.
            var appsCache = _appsCache.Value;
            var appKey = request.AppKey;
            var app = appsCache.GetAppOrNull(appKey);

            if (app == null)
            {
                throw new Exception(String.Format(Application0WasNotFound, appKey));
            }

            return Task.FromResult(new AppOperationResponse
            {
                UpdatedAppInfo = ConvertToAppInfo(app)
            });
        }

        //---------------------- ChangeAppLocation ----------------------//

        public Task<AppOperationResponse> ChangeAppLocation(ChangeAppLocationRequest request,
            MethodCallContext context)
        {
            var appsCache = _appsCache.Value;
            var appKey = request.AppKey;
            var app = appsCache.GetAppOrNull(appKey);

            if (app == null)
            {
                throw new Exception(String.Format(Application0WasNotFound, appKey));
            }

            // A missing or empty name means "clear the default location". That is allowed only for
            // multi-config apps, which ConvertToAppInfo reports to clients as SupportNoneLocation.
            // Passing null to the cache is how the reset is expressed.
            var locationName = request.NewDefaultLocationName;
            if (String.IsNullOrEmpty(locationName))
            {
                if (!app.IsMultiConfigApp)
                {
                    throw new Exception("Reset of default location is available only for multi-config apps");
                }

                appsCache.ChangeDefaultLocationName(appKey, null);
            }
            else
            {
                // Names are compared ordinally, so "Prod" and "prod" count as different locations.
                // The default can only be switched to a location the app already has.
                var location = app.Locations.FirstOrDefault(l =>
                    l.Name.Equals(locationName, StringComparison.Ordinal));
                if (location == null)
                {
                    throw new Exception(String.Format(ThereIsNoLocationWith0Name, locationName));
                }

                appsCache.ChangeDefaultLocationName(appKey, request.NewDefaultLocationName);
            }

            // The app is read again after the change so the response shows the cache's new state,
            // not the object fetched before the update.
            var updatedApp = appsCache.GetApp(app.AppKey);
            return Task.FromResult(new AppOperationResponse
            {
                UpdatedAppInfo = ConvertToAppInfo(updatedApp)
            });
        }

        //---------------------- AddCustomLocation ----------------------//

        public Task<AppOperationResponse> AddCustomLocation(AddCustomLocationRequest request, MethodCallContext context)
        {
            var appsCache = _appsCache.Value;
            var appKey = request.AppKey;
            var app = appsCache.GetAppOrNull(appKey);

            if (app == null)
            {
                throw new Exception(String.Format(Application0WasNotFound, appKey));
            }
            
            // Only apps that declare custom-location support may gain new locations. This check
            // comes before any validation of the name or URL.
            if (!app.SupportCustomLocations)
            {
                throw new Exception(String.Format(App0DoNotSupportCustomLocations, appKey));
            }

            var locationName = request.LocationName;
            // The uniqueness check runs before the empty check, using the same ordinal comparison
            // as the other handlers. An empty name therefore passes uniqueness unless a location
            // with an empty name exists, and is then rejected by the next check.
            if (app.Locations.FirstOrDefault(location => location.Name.Equals(locationName, StringComparison.Ordinal)) !=
                null)
            {
                throw new Exception(String.Format(LocationNameShouldBeUnique));
            }

            if (String.IsNullOrEmpty(locationName))
            {
                throw new Exception(String.Format(LocationNameShouldNotBeEmpty));
            }

            if (locationName.Length > MaximumAllowedLocationName)
            {
                throw new Exception(String.Format(LocationNameExceedsMaximumLengthOf0, MaximumAllowedLocationName));
            }

            var locationUrl = request.LocationUrl;
            if (String.IsNullOrEmpty(locationUrl))
            {
                throw new Exception(String.Format(LocationURLShouldNotBeEmpty));
            }

            if (!IsValidUrl(locationUrl))
            {
                throw new Exception(String.Format(LocationURLIsIncorrect));
            }

            // The location is added before the optional switch, so ChangeDefaultLocationName can
            // already find the new name.
            appsCache.AddCustomLocation(request.AppKey, locationName, locationUrl);

            if (request.SwitchToThisLocation)
            {
                appsCache.ChangeDefaultLocationName(appKey, request.LocationName);
            }

            var updatedApp = appsCache.GetApp(app.AppKey);
            return Task.FromResult(new AppOperationResponse
            {
                UpdatedAppInfo = ConvertToAppInfo(updatedApp)
            });
        }

        //---------------------- ModifyCustomLocation ----------------------//

        public Task<AppOperationResponse> ModifyCustomLocation(ModifyCustomLocationRequest request,
            MethodCallContext context)
        {
            var appsCache = _appsCache.Value;
            var appKey = request.AppKey;
            var app = appsCache.GetAppOrNull(appKey);

            if (app == null)
            {
                throw new Exception(String.Format(Application0WasNotFound, appKey));
            }

            var oldLocationName = request.OldLocationName;
            // The location to change is found by its current name and must be editable. Locations
            // that are not editable can be neither renamed nor given a new URL.
            var oldLocation = app.Locations.FirstOrDefault(location =>
                location.Name.Equals(oldLocationName, StringComparison.Ordinal));
            if (oldLocation == null)
            {
                throw new Exception(String.Format(ThereIsNoLocationWith0Name, oldLocationName));
            }

            if (!oldLocation.IsEditable)
            {
                throw new Exception(String.Format(Location0IsNotEditable, oldLocationName));
            }

            var newLocationName = request.NewLocationName;
            //Name of location shold not be changed
            if (String.IsNullOrEmpty(newLocationName))
            {
                // An empty new name keeps the old one, so a request can change only the URL. As a
                // result, the empty-name check below can fire only when the old name is itself
                // empty.
                newLocationName = oldLocationName;
            }

            // Uniqueness is checked only when the name actually changes. Keeping the same name
            // would otherwise collide with the location being modified.
            if (!oldLocationName.Equals(newLocationName, StringComparison.Ordinal) &&
                app.Locations.FirstOrDefault(location =>
                    location.Name.Equals(newLocationName, StringComparison.Ordinal)) != null)
            {
                throw new Exception(String.Format(LocationNameShouldBeUnique));
            }

            if (String.IsNullOrEmpty(newLocationName))
            {
                throw new Exception(String.Format(LocationNameShouldNotBeEmpty));
            }

            if (newLocationName.Length > MaximumAllowedLocationName)
            {
                throw new Exception(String.Format(LocationNameExceedsMaximumLengthOf0, MaximumAllowedLocationName));
            }

            var locationUrl = request.LocationUrl;
            if (String.IsNullOrEmpty(locationUrl))
            {
                throw new Exception(String.Format(LocationURLShouldNotBeEmpty));
            }

            if (!IsValidUrl(locationUrl))
            {
                throw new Exception(String.Format(LocationURLIsIncorrect));
            }

            // The cache receives the location object found above rather than its name, together
            // with the validated new name and URL.
            appsCache.ModifyCustomLocation(request.AppKey, oldLocation, newLocationName, locationUrl);

            if (request.SwitchToThisLocation)
            {
                // The default is switched using the new name, because after a rename the old name
                // no longer identifies the location.
                appsCache.ChangeDefaultLocationName(appKey, newLocationName);
            }

            var updatedApp = appsCache.GetApp(app.AppKey);
            return Task.FromResult(new AppOperationResponse
            {
                UpdatedAppInfo = ConvertToAppInfo(updatedApp)
            });
        }

        //---------------------- DeleteCustomLocation ----------------------//

        public Task<AppOperationResponse> DeleteCustomLocation(DeleteCustomLocationRequest request,
            MethodCallContext context)
        {
            var appsCache = _appsCache.Value;
            var appKey = request.AppKey;
            var app = appsCache.GetAppOrNull(appKey);

            if (app == null)
            {
                throw new Exception(String.Format(Application0WasNotFound, appKey));
            }

            var locationName = request.LocationName;
            var locationToDelete = app.Locations.FirstOrDefault(location =>
                location.Name.Equals(locationName, StringComparison.Ordinal));
            if (locationToDelete == null)
            {
                throw new Exception(String.Format(ThereIsNoLocationWith0Name, locationName));
            }

            // Only editable locations can be deleted; a location that is not editable throws
            // before the cache is touched.
            if (!locationToDelete.IsEditable)
            {
                throw new Exception(String.Format(Location0IsNotEditable, locationName));
            }

            appsCache.DeleteCustomLocation(request.AppKey, locationToDelete);

            var updatedApp = appsCache.GetApp(app.AppKey);
            return Task.FromResult(new AppOperationResponse
            {
                UpdatedAppInfo = ConvertToAppInfo(updatedApp)
            });
        }

        //---------------------- Launch on Startup ----------------------//

        public Task<AppOperationResponse> SetLaunchOnStartup(SetLaunchOnStartupRequest request,
            MethodCallContext context)
        {
            var appsCache = _appsCache.Value;
            var appKey = request.AppKey;
            var app = appsCache.GetAppOrNull(appKey);
            if (app == null)
            {
                throw new Exception(String.Format(Application0WasNotFound, appKey));
            }

            // The flag can be set only on apps that support launch on startup. The requested value
            // is then passed straight to the cache.
            if (!app.SupportsLaunchOnStartup)
            {
                throw new Exception(String.Format(Application0DoNotSupportLaunchOnStartup, appKey));
            }

            appsCache.SetLaunchOnStartup(request.AppKey, request.AppLaunchesOnStartup);

            var updatedApp = appsCache.GetApp(app.AppKey);
            return Task.FromResult(new AppOperationResponse
            {
                UpdatedAppInfo = ConvertToAppInfo(updatedApp)
            });
        }
        //------------------ Set Is In MyApps ------------------//
        public async Task<AppOperationResponse> SetIsInMyApps(SetIsInMyAppsRequest request, MethodCallContext context)
        {
            // The cache is not consulted here. The MyApps service adds or removes the app and
            // returns the updated app, and a null return is reported as an unknown app key.
            var appKey = request.AppKey;
            var consumer = context.ConsumerApplicationId;
            global::Plexus.LoggerExtensions.Info(Log,
                "Handling request from " + consumer + " to " + (request.IsInMyApps ? "add" : "remove") + " " + appKey +
                " application to MyApps ");
            var updatedApp = await _myAppsService.AddOrRemoveFromMyApps(appKey, request.IsInMyApps);
            if (updatedApp == null)
            {
                throw new Exception(String.Format(Application0WasNotFound, appKey));
            }

            return new AppOperationResponse
            {
                UpdatedAppInfo = ConvertToAppInfo(updatedApp)
            };
        }

        //---------------------- Favorites ----------------------//

        public Task<AppOperationResponse> SetFavorite(SetFavoriteRequest request, MethodCallContext context)
        {
            var appKey = request.AppKey;
            var appCache = _appsCache.Value;
            var app = appCache.GetAppOrNull(appKey);
            if (app == null)
            {
                throw new Exception(String.Format(Application0WasNotFound, appKey));
            }

            var consumer = context.ConsumerApplicationId;

            // The request's oneof decides the operation: remove from favorites, or place the app
            // at a favorite slot.
            switch (request.OperationCase)
            {
                case SetFavoriteRequest.OperationOneofCase.RemoveFromFavorite:
                    // Position 0 means "not a favorite". The cache is written only when the app
                    // currently has a positive position, so removing a non-favorite does nothing
                    // and still returns the app.
                    int prevFavPosition = app.Position;
                    if (prevFavPosition > 0)
                    {
                        global::Plexus.LoggerExtensions.Info(Log,
                            String.Format(
                                "Handling request from {0} to remove {1} application from Favorites (previous position was {2})",
                                consumer, appKey, prevFavPosition));
                        appCache.ChangePosition(appKey, 0);
                    }

                    break;

                case SetFavoriteRequest.OperationOneofCase.SetFavoritePosition:
                    int newPosition = request.SetFavoritePosition;
                    // Favorite slots run from 1 to 5 inclusive. For example, 0 or 6 throws
                    // ArgumentOutOfRangeException before the app's MyApps state is checked.
                    if (newPosition < 1 ||
                        newPosition > 5)
                    {
                        throw new ArgumentOutOfRangeException("newPosition", newPosition,
                            "Favorite app position should be in range [1, 5]");
                    }

                    // An app must already be in MyApps before it can take a favorite slot.
                    // Removal, by contrast, has no such requirement.
                    if (!app.IsVisibleInMyApps)
                    {
                        throw new ArgumentException("Application should be added to MyApps before setting favorite position");
                    }

                    global::Plexus.LoggerExtensions.Info(Log,
                        String.Format("Handling request from {0} to add {1} application to Favorites at position {2}",
                            consumer, appKey, newPosition));
                    appCache.ChangePosition(appKey, newPosition);

                    break;

                // Reached when neither oneof field is set (OperationCase None), or on any case
                // this code does not handle.
                default:
                    throw new ArgumentOutOfRangeException("OperationCase", request.OperationCase,
                        "Set or remove operation should be specified");
            }

            var updatedApp = appCache.GetApp(app.AppKey);
            return Task.FromResult(new AppOperationResponse
            {
                UpdatedAppInfo = ConvertToAppInfo(updatedApp)
            });
        }

        //---------------------- TryRepairApp ----------------------//

        public async Task<TryRepairOrDeleteAppResponse> TryRepairApp(TryRepairOrDeleteAppRequest request,
            MethodCallContext context)
        {
            var appsCache = _appsCache.Value;
            var appKey = request.AppKey;
            var app = appsCache.GetAppOrNull(appKey);

            if (app == null)
            {
                throw new Exception(String.Format(Application0WasNotFound, appKey));
            }

            // Only apps that report CanRepairApp may be repaired; the same check guards RepairApp.
            if (!app.CanRepairApp)
            {
                throw new Exception(String.Format(Application0DoNotSupportRepairOperation, appKey));
            }

            var service = _appRepairService.Value;

            // Repair is called with false where RepairApp passes the caller's CloseAppBeforeRepair
            // flag. An AppIsRunningException becomes an ApplicationIsRunning result instead of an
            // error, while any other exception still propagates to the caller.
            try
            {
                await service.Repair(app, false);
                return new TryRepairOrDeleteAppResponse
                {
                    Result = TryRepairOrDeleteAppResponse.Types.TryRepairOrDeleteAppResult.Success
                };
            }
            catch (AppIsRunningException)
            {
                return new TryRepairOrDeleteAppResponse
                {
                    Result = TryRepairOrDeleteAppResponse.Types.TryRepairOrDeleteAppResult.ApplicationIsRunning
                };
            }
        }

        //---------------------- RepairApp ----------------------//

        public async Task<Empty> RepairApp(RepairAppRequest request, MethodCallContext context)
        {
            var appsCache = _appsCache.Value;
            var appKey = request.AppKey;
            var app = appsCache.GetAppOrNull(appKey);

            if (app == null)
            {
                throw new Exception(String.Format(Application0WasNotFound, appKey));
            }

            if (!app.CanRepairApp)
            {
                throw new Exception(String.Format(Application0DoNotSupportRepairOperation, appKey));
            }

            var service = _appRepairService.Value;

            // The caller's close flag is forwarded as given. Unlike TryRepairApp, nothing is
            // caught here, so AppIsRunningException reaches the caller as a failed call.
            await service.Repair(app, request.CloseAppBeforeRepair);

            return new Empty();
        }

        //---------------------- TryDeleteApp ----------------------//

        public async Task<TryRepairOrDeleteAppResponse> TryDeleteApp(TryRepairOrDeleteAppRequest request,
            MethodCallContext context)
        {
            var appsCache = _appsCache.Value;
            var appKey = request.AppKey;
            var app = appsCache.GetAppOrNull(appKey);

            if (app == null)
            {
                throw new Exception(String.Format(Application0WasNotFound, appKey));
            }

            // Unlike the repair handlers, removal has no capability check: any app found in the
            // cache is passed to Remove.
            var service = _appRepairService.Value;

            try
            {
                // Called with false in place of DeleteApp's CloseAppBeforeDelete flag; a running
                // app yields an ApplicationIsRunning result instead of an exception.
                await service.Remove(app, false);
                return new TryRepairOrDeleteAppResponse
                {
                    Result = TryRepairOrDeleteAppResponse.Types.TryRepairOrDeleteAppResult.Success
                };
            }
            catch (AppIsRunningException)
            {
                return new TryRepairOrDeleteAppResponse
                {
                    Result = TryRepairOrDeleteAppResponse.Types.TryRepairOrDeleteAppResult.ApplicationIsRunning
                };
            }
        }

        //---------------------- DeleteApp ----------------------//

        public async Task<Empty> DeleteApp(DeleteAppRequest request, MethodCallContext context)
        {
            var appsCache = _appsCache.Value;
            var appKey = request.AppKey;
            var app = appsCache.GetAppOrNull(appKey);

            if (app == null)
            {
                throw new Exception(String.Format(Application0WasNotFound, appKey));
            }

            var service = _appRepairService.Value;

            // The caller's close flag is forwarded, and every exception from Remove propagates.
            await service.Remove(app, request.CloseAppBeforeDelete);

            return new Empty();
        }

        //---------------------- OpenAppInfo ----------------------//

        public async Task<Empty> OpenAppInfo(OpenAppInfoRequest request, MethodCallContext context)
        {
            var appsCache = _appsCache.Value;
            var appKey = request.AppKey;
            var app = appsCache.GetAppOrNull(appKey);

            if (app == null)
            {
                throw new Exception(String.Format(Application0WasNotFound, appKey));
            }

            var launcher = _integratedAppLauncher.Value;

            // The app-info launch is tagged with LaunchReferrer.Plexus as its referrer.
            await launcher.LaunchAppInfo(LaunchReferrer.Plexus, app);

            return new Empty();
        }

        //---------------------- Helpers ----------------------//

        private AppInfo ConvertToAppInfo(IToolbarApp app)
        {
            // Single-app overload used by the request handlers; it resolves the icon cache itself
            // before converting.
            var appIconFileCache = _appIconCache.Value;
            return ConvertToAppInfo(app, appIconFileCache);
        }

        /// <summary>
        /// Missing values are replaced before reaching the generated setters. Null icon paths,
        /// version and keywords become empty strings, and a missing default location becomes
        /// "None". A null LastLoginTime becomes DateTimeOffset.MinValue, so clients see a timestamp
        /// in year 1 rather than an absent one. IsIconHidden is the inverse of IsBrowsable.
        /// </summary>
        private AppInfo ConvertToAppInfo(IToolbarApp app, IAppIconFileCache appIconFileCache)
        {
            var direct = new AppInfo()
            {
                Name = app.Name,
                DisplayName = app.DisplayName,
                AppKey = app.AppKey,
                Description = app.Description,
                Icon32FilePath = appIconFileCache.GetIconCacheFilePathForApp(app.AppKey, AppIconSize.Icon32) ?? string.Empty,
                Icon24FilePath = appIconFileCache.GetIconCacheFilePathForApp(app.AppKey, AppIconSize.Icon24) ?? string.Empty,
                Icon64FilePath = appIconFileCache.GetIconCacheFilePathForApp(app.AppKey, AppIconSize.Icon64) ?? string.Empty,
                AppVersion = app.Version ?? string.Empty,
                DefaultLocationName = app.DefaultLocation?.Name ?? "None",
                LaunchOnStartup = app.LaunchOnStartup,
                SupportAutoLaunch = app.SupportsLaunchOnStartup,
                SupportCustomLocations = app.SupportCustomLocations,
                SupportNoneLocation = app.IsMultiConfigApp,
                SupportRepair = app.CanRepairApp,
                SupportSecondaryLogin = app.SupportsSecondaryLogin,
                IsIconHidden = !app.IsBrowsable,
                LastLoginTime = Timestamp.FromDateTimeOffset(app.LastLoginTime ?? DateTimeOffset.MinValue),
                Keywords = app.Keywords ?? string.Empty,
                AppRestrictions = ConvertToAppRestrictions(app.AppRestrictions),
                Rank = app.Rank,
                ScreenshotUrl = GenerateScreenshotUrl(app.AppKey),
                IsInMyApps = app.IsVisibleInMyApps
            };

            // Position is copied only for shortcut apps. For every other app the field keeps its
            // default of 0, which clients read as "not a favorite".
            if (app.IsShortcut)
            {
                direct.Position = app.Position;
            }

            // PluginAppKeys may be null and is guarded here. Locations and Attributes are passed
            // to Select without a guard, so both must be non-null.
            if (app.PluginAppKeys != null)
            {
                direct.PluginAppKeys.AddRange(app.PluginAppKeys);
            }

            direct.Locations.AddRange(
                app.Locations.Select(location => new Generated.BrariVan.AppLocation()
                {
                    Name = location.Name,
                    IsEditable = location.IsEditable,
                    Url = location.Url,
                    CustomLocationUrl = location.CustomLocationUrl
                })
            );

            // Each attribute's AttributeType is dereferenced, so every attribute needs a non-null
            // type.
            direct.Attributes.AddRange(
                app.Attributes.Select(t => new Generated.BrariVan.AppAttribute()
                {
                    Id = t.Id,
                    Order = t.Order,
                    Value = t.Value,
                    Type = new Generated.BrariVan.AppAttributeType()
                    {
                        Id = t.AttributeType.Id,
                        Name = t.AttributeType.Name
                    }
                })
            );

            // Only apps that are IModifiableToolbarApp contribute package locations; any other app
            // gets an empty sequence through the null-conditional and ??. For a modifiable app,
            // AppDetails and its PackageLocations are dereferenced without a null check.
            direct.PackageLocations.Add((app as IModifiableToolbarApp)?.AppDetails.PackageLocations
                .Select(ConvertToPackageLocation) ?? Enumerable.Empty<Generated.BrariVan.PackageLocation>());

            return direct;
        }

        private string GenerateScreenshotUrl(string appKey)
        {
            var toolbarContext = _toolbarContextLazy.Value;
            return toolbarContext.Location.ToolbarServerUri.AbsoluteUri.TrimEnd('/') +
                   "/tbws/api/appmarket/apps/" + appKey + "/screenshot";
        }

        /// <summary>
        /// The three support flags are copied directly. Each restriction list is copied only when
        /// non-null, so a null list becomes an empty repeated field, while source itself must be
        /// non-null.
        /// </summary>
        private Generated.BrariVan.AppRestrictions ConvertToAppRestrictions(
            BrariVan.Toolbar.Applications.Contracts.MyApps.AppRestrictions source)
        {
            var target = new Generated.BrariVan.AppRestrictions()
            {
                DesktopSupported = source.DesktopSupported,
                BrowserSupported = source.BrowserSupported,
                MobileSupported = source.MobileSupported
            };
            if (source.RestrictedToDesktopSystems != null)
            {
                target.RestrictedToDesktopSystems.AddRange(source.RestrictedToDesktopSystems);
            }

            if (source.RestrictedToClients != null)
            {
                target.RestrictedToClients.AddRange(source.RestrictedToClients);
            }

            if (source.RestrictedToMobileSystems != null)
            {
                target.RestrictedToMobileSystems.AddRange(source.RestrictedToMobileSystems);
            }

            if (source.RestrictedToMobileScreens != null)
            {
                target.RestrictedToMobileScreens.AddRange(source.RestrictedToMobileScreens);
            }

            return target;
        }


        /// <summary>
        /// Maps a package location's Url to DownloadUrl and converts its plugin metadata entries
        /// one by one, keeping their order. PluginsMetadata must be non-null.
        /// </summary>
        private Generated.BrariVan.PackageLocation ConvertToPackageLocation(
            BrariVan.Toolbar.Applications.Contracts.PackageLocation source)
        {
            return new Generated.BrariVan.PackageLocation()
            {
                DownloadUrl = source.Url,
                PluginsMetadata = {source.PluginsMetadata.Select(ConvertToPluginMetadata),}
            };
        }

        /// <summary>
        /// A field-for-field copy of one plugin metadata entry into its generated message.
        /// </summary>
        private Generated.BrariVan.PluginMetadata ConvertToPluginMetadata(AppPluginMetadata source)
        {
            return new Generated.BrariVan.PluginMetadata()
            {
                Id = source.Id,
                Type = source.Type,
                Data = source.Data
            };
        }

        /// <summary>
        /// Only the success of parsing matters here; the parsed Uri is discarded. Relative strings
        /// fail because UriKind.Absolute is required.
        /// </summary>
        private static bool IsValidUrl(string url)
        {
            Uri urlResult;
            bool urlIsValid = Uri.TryCreate(url, UriKind.Absolute, out urlResult);
            
            return urlIsValid;
        }

        /// <summary>
        /// Uses GetAppInfoRequest as its input and returns the app's default custom-location URL as
        /// computed by the app itself. An unknown key throws like the other handlers.
        /// </summary>
        public Task<DefaultCustomLocationValueResponse> GetDefaultCustomLocationValue(GetAppInfoRequest request,
            MethodCallContext context)
        {
            var appsCache = _appsCache.Value;
            var app = appsCache.GetAppOrNull(request.AppKey);
            if (app == null)
            {
                throw new Exception(String.Format(Application0WasNotFound, request.AppKey));
            }

            var value = app.GetDefaultUrlForCustomLocation();
            return Task.FromResult(new DefaultCustomLocationValueResponse()
            {
                DefaultCustomLocationValue =
                    value
            });
        }
    }
}
