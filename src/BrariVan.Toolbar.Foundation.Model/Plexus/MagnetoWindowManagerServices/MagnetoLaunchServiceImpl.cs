/*
 * Serves Plexus interop requests that launch an app either next to an existing area or as a
 * sibling tab. Each entry point may first ask the workspace provider to open a new tab or area,
 * taking its ready area key. It then hands off to LaunchAppInPreparedArea, which resolves the
 * calling app's key and builds and runs the launch request. That helper also fires the launched
 * event and maps the result back to the generated response type. Failures are logged with the app
 * key and target and then rethrown to the caller.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.Foundation.Model.AppLaunch;
using BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge;
using BrariVan.Toolbar.Foundation.Model.Plexus.ToolbarPlexusApi;
using BrariVan.Toolbar.Synapse.Client;
using BrariVan.Toolbar.Synapse.Client.Provide;
using static Generated.BrariVan.MagnetoLaunchService;
using static Generated.BrariVan.MagnetoWindowManagerClient;
using Plexus;
using Plexus.Interop;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;
using AppLaunchMode = Generated.BrariVan.AppLaunchMode;
using LaunchAppRequest = Generated.BrariVan.LaunchAppRequest;
using LaunchAppResponse = Generated.BrariVan.LaunchAppResponse;
using RelativeLaunchAppRequest = Generated.BrariVan.RelativeLaunchAppRequest;
using RelativeLaunchTarget = Generated.BrariVan.RelativeLaunchTarget;
using SiblingLaunchAppRequest = Generated.BrariVan.SiblingLaunchAppRequest;
using UniqueId = Generated.Interop.UniqueId;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.MagnetoWindowManagerServices
{
    internal sealed class MagnetoLaunchServiceImpl : IMagnetoLaunchServiceImpl, IRelativeLaunchAppImpl, ILaunchAppAsSiblingImpl
    {
        private static readonly ILogger Log = LogManager.GetLogger<AppLaunchServiceImpl>();

        /// <summary>
        /// Dependencies are held as factories and invoked at each use rather than resolved once in
        /// the constructor.
        /// </summary>
        private readonly Func<IApplicationServiceProvider> _applicationServiceProviderFactory;
        private readonly Func<IWorkspaceServiceProvider> _workspaceServiceProviderFactory;
        private readonly Func<IAppsCache> _applicationCacheFactory;
        private readonly Func<IInteropAppLaunchedEventListener> _interopAppLaunchedEventListenerFactory;
        private readonly Func<IInteropAppInstancesRepository> _interopAppInstancesRepositoryFactory;

        public MagnetoLaunchServiceImpl(
            Func<IApplicationServiceProvider> applicationServiceProviderFactory,
            Func<IWorkspaceServiceProvider> workspaceServiceProviderFactory,
            Func<IAppsCache> applicationCacheFactory,
            Func<IInteropAppLaunchedEventListener> interopAppLaunchedEventListenerFactory,
            Func<IInteropAppInstancesRepository> interopAppInstancesRepositoryFactory)
        {
            _applicationServiceProviderFactory = applicationServiceProviderFactory;
            _workspaceServiceProviderFactory = workspaceServiceProviderFactory;
            _applicationCacheFactory = applicationCacheFactory;
            _interopAppLaunchedEventListenerFactory = interopAppLaunchedEventListenerFactory;
            _interopAppInstancesRepositoryFactory = interopAppInstancesRepositoryFactory;
        }

        public async Task<LaunchAppResponse> RelativeLaunchApp(RelativeLaunchAppRequest request, MethodCallContext context)
        {
            Log.Info("Handling RelativeLaunchApp request {0} from {{{1}}}", request, context);
            try
            {
                // The lookup may return null; the app is used only for the tab title, with "New
                // Tab" as the fallback.
                var firstApp = _applicationCacheFactory().GetAppOrNull<IMagnetoApp>(request.Request.AppKey);
                // The new tab gets a fresh area id and is made both active and selected, so it
                // receives focus when opened.
                var newTab = new TabDto
                {
                    AreaId = UiKey.Create(),
                    IsActive = true,
                    IsSelected = true,
                    Title = firstApp == null ? "New Tab" : firstApp.DisplayName
                };


                var workspaceProvider = _workspaceServiceProviderFactory();
                // Opens the area beside the one identified by RelativeTo, on the side chosen by
                // Target, passing the size options through unchanged.
                var windowReady = await workspaceProvider.OpenNewArea(newTab, UiKey.Create(request.RelativeTo), request.KeepHostSize, request.RelativePercentage,
                    ConvertTarget(request.Target), request.Request.AppKey);
                // First throws if no ready area key is reported; that exception is logged and
                // rethrown by the catch below.
                var preparedAreaKey = windowReady.ReadyAreasKeys.First();
                return await LaunchAppInPreparedArea(request.Request, context, preparedAreaKey);
            }
            catch (Exception e)
            {
                Log.Warn(e, $"Exception on relative launch app: [appKey: {request.Request.AppKey}; relativeTo: {request.RelativeTo}]");
                // A bare throw keeps the original stack trace for the caller.
                throw;
            }
        }

        public async Task<LaunchAppResponse> LaunchAppAsSibling(SiblingLaunchAppRequest request, MethodCallContext context)
        {
            Log.Info("Handling LaunchAppAsSibling request {0} from {{{1}}}", request, context);
            try
            {
                var firstApp = _applicationCacheFactory().GetAppOrNull<IMagnetoApp>(request.Request.AppKey);

                UiKey? preparedAreaIdOrNull = null;
                // A sibling tab is opened only for a known app that is not a popup. Unknown or
                // popup apps are launched with a null area.
                if (firstApp != null && !firstApp.MagnetoAppLaunchDetails.IsPopup)
                {
                    var newTab = new TabDto
                    {
                        AreaId = UiKey.Create(),
                        IsActive = true,
                        IsSelected = true,
                        Title = firstApp.DisplayName ?? "New Tab"
                    };
                    var workspaceProvider = _workspaceServiceProviderFactory();
                    var windowReady = await workspaceProvider.OpenNewTab(newTab, request.SiblingOf, request.Request.AppKey);
                    // FirstOrDefault does not throw when the ready list is empty, unlike First in
                    // RelativeLaunchApp.
                    preparedAreaIdOrNull = windowReady.ReadyAreasKeys.FirstOrDefault();
                }
                return await LaunchAppInPreparedArea(request.Request, context, preparedAreaIdOrNull);
            }
            catch (Exception e)
            {
                Log.Warn(e, $"Exception on launching app as sibling: [appKey: {request.Request.AppKey}; nextTo: {request.SiblingOf}]");
                throw;
            }
        }

        private async Task<LaunchAppResponse> LaunchAppInPreparedArea(LaunchAppRequest request, MethodCallContext context, UiKey? areaId)
        {
            // The caller's app key is looked up from the Plexus consumer instance and app ids;
            // "PlexusBroker" is used when no match exists.
            var launchingInteropAppKey = _interopAppInstancesRepositoryFactory().GetAppKeyForPlexusInteropId(
                context.ConsumerApplicationInstanceId, context.ConsumerApplicationId) ?? "PlexusBroker";

            // Empty location and parameter strings are passed as null so they are treated as
            // absent.
            var launchRequest = new ApplicationLaunchRequestDto(request.AppKey, launchingInteropAppKey, Convert(request.AppLaunchMode),
                string.IsNullOrEmpty(request.AppLocationName) ? null : request.AppLocationName,
                string.IsNullOrEmpty(request.AppParameters) ? null : request.AppParameters, request.AppEnvironmentVariables,
                areaId: areaId);

            // ConfigureAwait(false) lets the event firing and response building run without
            // returning to the captured context.
            var response = await _applicationServiceProviderFactory().LaunchApplication(launchRequest, InteropRequestSource.Plexus).ConfigureAwait(false);

            // The launched event fires after the launch completes and before the response is
            // returned.
            _interopAppLaunchedEventListenerFactory().FireEvent(request.AppKey, response, context);

            var launchAppResponse = new LaunchAppResponse
            {
                AppInstanceId = response.ApplicationInstanceId,
                IsNewAppInstanceLaunched = response.IsNewInstanceLaunched,
                PlexusAppInstanceId = GetPlexusAppInstanceId(response)
            };
            // All environment variables from the launch result are copied into the response map.
            launchAppResponse.AppInstanceEnvironmentVariables.Add(response.EnvironmentVariables);
            Log.Info("Handled LaunchAppAsSibling request {0} from {{{1}}}: {2}", request, context, launchAppResponse);
            return launchAppResponse;
        }

        private static UniqueId GetPlexusAppInstanceId(ApplicationLaunchResponseDto responseMsg)
        {
            // The Plexus instance id is read from the launch result's environment variables and
            // copied by its Hi and Lo parts into the generated UniqueId.
            var appInstanceId = InteropApplicationLauncherHelper.GetPlexusAppInstanceId(responseMsg.EnvironmentVariables);
            return new UniqueId()
            {
                Hi = appInstanceId.Hi,
                Lo = appInstanceId.Lo
            };
        }

        private static ApplicationLaunchModeDto Convert(AppLaunchMode requestAppLaunchMode)
        {
            // Maps the three launch modes one to one; any other value throws
            // ArgumentOutOfRangeException.
            switch (requestAppLaunchMode)
            {
                case AppLaunchMode.MultiInstance:
                    return ApplicationLaunchModeDto.MultiInstance;
                case AppLaunchMode.SingleInstance:
                    return ApplicationLaunchModeDto.SingleInstance;
                case AppLaunchMode.Default:
                    return ApplicationLaunchModeDto.Default;
            }
            throw new ArgumentOutOfRangeException("requestAppLaunchMode", requestAppLaunchMode, null);
        }

        private NewAreaTarget ConvertTarget(RelativeLaunchTarget requestTarget)
        {
            // Only the four sides are accepted; any other value throws ArgumentException naming
            // the value.
            switch (requestTarget)
            {
                case RelativeLaunchTarget.Left:
                    return NewAreaTarget.Left;
                case RelativeLaunchTarget.Right:
                    return NewAreaTarget.Right;
                case RelativeLaunchTarget.Top:
                    return NewAreaTarget.Top;
                case RelativeLaunchTarget.Bottom:
                    return NewAreaTarget.Bottom;
                default:
                    throw new ArgumentException($"Unknown value of RelativeLaunchTarget: {requestTarget}", "requestTarget");
            }
        }
    }
}
