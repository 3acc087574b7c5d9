/*
 * Launches an app into a workspace area and, when the launch fails or lands in a different area,
 * fills that area with a placeholder screen instead. Both public LaunchAppInArea overloads end in
 * LaunchAppOrApplyPlaceHolder, which calls the launch service and sorts each failure into a
 * placeholder screen plus a failure analytics event. The outcome is always returned as an
 * InAreaLaunchResult rather than thrown. The area key serves as the app instance id, so the area
 * to decorate after a failure is rebuilt from LaunchParameters.AppInstanceId.
 */
using System;
using System.Threading.Tasks;
using Autofac;
using Common.Logging;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush.GenericFeatureEvents;
using BrariVan.Toolbar.Foundation.Model.RunningApplication.AppTagging;
using BrariVan.Toolbar.Foundation.Workspaces;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces
{
    [ManualRegistration]
    internal class InAreaAppLauncher : IInAreaAppLauncher
    {
        private static readonly ILog Log = LogManager.GetLogger<InAreaAppLauncher>();

        private readonly ILaunchService _launchService;
        private readonly IPlaceHolderService _placeHolderService;
        private readonly IAppInstanceIdsMap _appInstanceIdsMap;
        private readonly IAutopushAnalyticServiceClient _autopushAnalyticServiceClient;

        public InAreaAppLauncher(ILaunchService launchService, IPlaceHolderService placeHolderService,
            IAppInstanceIdsMap appInstanceIdsMap, IAutopushAnalyticServiceClient autopushAnalyticServiceClient)
        {
            _launchService = launchService;
            _placeHolderService = placeHolderService;
            _appInstanceIdsMap = appInstanceIdsMap;
            _autopushAnalyticServiceClient = autopushAnalyticServiceClient;
        }

        /// <summary>
        /// The area key string becomes the app instance id, and the interop id is looked up or
        /// created per area, so relaunching into the same area reuses it. Without a descriptor, the
        /// area gets an inactive navigation screen and the caller receives a failure result, not an
        /// exception.
        /// </summary>
        public async Task<InAreaLaunchResult> LaunchAppInArea(UiKey areaKey, AppAreaDescriptor appAreaDescriptor, LaunchReferrer referrer, bool needsActivation)
        {
            if (appAreaDescriptor != null)
            {
                var launchParameters = new LaunchParameters(referrer, appInstanceId: areaKey.ToString(), providedInnerLayout: appAreaDescriptor.InnerLayout, interopAppInstanceId: _appInstanceIdsMap.GetOrCreateInteropAppInstanceId(areaKey).ToString(), needsActivation: needsActivation, launchInPreparedArea: true);
                return await LaunchAppOrApplyPlaceHolder(appAreaDescriptor.AppKey, launchParameters);
            }
            Log.Info($"AppKey not found for area: [AreaKey: {areaKey}]. Loading in-app navigation");
            await ShowNavigationScreen(areaKey, activate: false);

            return InAreaLaunchResult.FromException(new ArgumentNullException($"AppKey not found for area: [AreaKey: {areaKey}]."));
        }

        /// <summary>
        /// A null launchParameters gives a failure result, since LaunchAppOrApplyPlaceHolder reads
        /// AppInstanceId from it right away; appKey is passed on unchecked.
        /// </summary>
        public async Task<InAreaLaunchResult> LaunchAppInArea(string appKey, LaunchParameters launchParameters)
        {
            if (launchParameters == null)
            {
                return InAreaLaunchResult.FromException(new ArgumentNullException("Failed to launch app in area, launchParameters is null"));
            }
            return await LaunchAppOrApplyPlaceHolder(appKey, launchParameters);
        }

        public async Task ShowNavigationScreen(UiKey newTabAreaId, bool activate, bool showOnlyIfAreaPrepared = false)
        {
            await _placeHolderService.ShowNavigationScreen(newTabAreaId, activate, showOnlyIfAreaPrepared);
        }

        /// <summary>
        /// The catch blocks run from most to least specific, so permission and cancellation
        /// failures never reach the general handler.
        /// </summary>
        private async Task<InAreaLaunchResult> LaunchAppOrApplyPlaceHolder(string appKey, LaunchParameters launchParameters)
        {
            var areaId = launchParameters.AppInstanceId;
            Log.Info("Starting app '" + appKey + "' in workspace area '" + areaId + "'");

            IRunningApplication runningApp = null;
            try
            {
                runningApp = await _launchService.LaunchApp(appKey, launchParameters);
            }
            catch (InsufficientPermissionsException e)
            {
                Log.Warn("Failed to launch app '" + appKey + "' in area '" + areaId + "' cause of insufficient permission");
                _autopushAnalyticServiceClient.EnqueueEventPublish(FeatureFailureEvent.Create(FeatureCategories.LayoutManagement, "Show Placeholder", "Insufficient Permission", appKey));
                // The placeholder context carries the area's provided inner layout, so the
                // requested layout stays attached to the area while the permission screen is
                // shown.
                await _placeHolderService.ShowInsufficientPermissionScreen(UiKey.Create(areaId), appKey, launchParameters.NeedsActivation, new PlaceHolderContext(UiKey.Create(areaId), launchParameters.ProvidedInnerLayout));

                return InAreaLaunchResult.FromException(e);
            }
            catch (AppLaunchCancelledException e)
            {
                // A cancelled launch shows no placeholder and sends no analytics event, so the
                // area is left exactly as it was.
                Log.Info("App launch for " + appKey + " in area " + areaId + " is cancelled", e);
                return InAreaLaunchResult.FromException(e);
            }
            catch (Exception e)
            {
                Log.Error("Failed to launch app '" + appKey + "' in area '" + areaId + "'", e);
                _autopushAnalyticServiceClient.EnqueueEventPublish(FeatureFailureEvent.Create(FeatureCategories.LayoutManagement, "Show Placeholder", "Navigation Screen", appKey));
                // With showOnlyIfAreaPrepared set, the navigation screen only replaces an area
                // that was already prepared.
                await ShowNavigationScreen(UiKey.Create(areaId), launchParameters.NeedsActivation, showOnlyIfAreaPrepared: true);

                return InAreaLaunchResult.FromException(e);
            }

            // A launch that reports a different instance id, for example area "A1" but app "B2",
            // means the app kept its existing window elsewhere. The comparison is case-sensitive,
            // and a null app skips this check.
            if (runningApp != null && !string.Equals(runningApp.LaunchMessage.AppInstanceId, areaId, StringComparison.InvariantCulture))
            {
                Log.Warn("Launch requested for single window app " + appKey + " in area " + areaId + " when this app is already running in another area");
                _autopushAnalyticServiceClient.EnqueueEventPublish(FeatureFailureEvent.Create(FeatureCategories.LayoutManagement, "Show Placeholder", "App Already Launched", appKey));
                await _placeHolderService.ShowAppAlreadyLaunchedScreen(UiKey.Create(areaId), appKey, launchParameters.NeedsActivation, false);
            }
            // Even in the already-launched case the running app is returned as a success.
            return InAreaLaunchResult.FromApplication(runningApp);
        }
    }
}
