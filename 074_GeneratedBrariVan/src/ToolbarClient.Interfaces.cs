// The toolbar Plexus client's service interfaces, which IToolbarClient (BrariVan.Toolbar.PlexusApi.cs),
// ToolbarClient's binders and proxies and the service implementations in 093 name and no part declares;
// written in the Plexus generated style, each one the per-method Impl or Proxy interfaces of its service
// (the Impl ones as ToolbarClient's XxxServiceImpl<T> constraints list them). Services whose descriptor
// and messages no part holds yet have no interface here (secondary login, web app authentication, UI
// feedback, tagging, utilities, debugging, analytics, Citrix); a consumed one (Pandora, app
// lifecycle/metadata, context linkage, app registration, alerts display, help) declares no method yet.
using Plexus.Interop;

namespace Generated.BrariVan
{
    public sealed partial class ToolbarClient
    {
        public interface IAppLaunchServiceImpl :
            AppLaunchService.ILaunchAppImpl,
            AppLaunchService.IGetAvailableAppsImpl
        {
        }

        public interface IPreferenceServiceImpl :
            PreferenceService.ILoadPreferenceImpl,
            PreferenceService.ISavePreferenceImpl,
            PreferenceService.IOnPreferenceChangedImpl
        {
        }

        public interface IAuthServiceImpl :
            AuthService.IGetAuthTokenStreamImpl
        {
        }

        public interface IWorkspaceServiceImpl :
            WorkspaceService.IOpenWorkspaceImpl,
            WorkspaceService.IGetWorkspaceStatusImpl,
            WorkspaceService.IGetWorkspaceStatusStreamImpl,
            WorkspaceService.IBringWorkspaceToFrontImpl,
            WorkspaceService.ISaveWorkspaceImpl,
            WorkspaceService.IActivateWindowImpl,
            WorkspaceService.IGetDesktopLayoutStreamImpl,
            WorkspaceService.IAddWindowsImpl,
            WorkspaceService.IGetPerWindowLayoutImpl,
            WorkspaceService.IGetPerWindowLayoutStreamImpl,
            WorkspaceService.IGetWindowEventsStreamImpl,
            WorkspaceService.IPinWindowImpl,
            WorkspaceService.IUnpinWindowImpl,
            WorkspaceService.IChangeWindowPinnedOrderImpl,
            WorkspaceService.IDeleteWindowImpl,
            WorkspaceService.ISaveWindowsImpl,
            WorkspaceService.IForceDeleteWindowsImpl,
            WorkspaceService.ICloseWindowImpl
        {
        }

        public interface IPopupServiceImpl :
            PopupService.IOpenLinkImpl
        {
        }

        public interface IEntitlementServiceImpl :
            EntitlementService.IGetPermissionsImpl
        {
        }

        public interface IAppManagementServiceImpl :
            AppManagementService.IGetAppListImpl,
            AppManagementService.IGetAppInfoImpl,
            AppManagementService.IChangeAppLocationImpl,
            AppManagementService.IAddCustomLocationImpl,
            AppManagementService.IModifyCustomLocationImpl,
            AppManagementService.IDeleteCustomLocationImpl,
            AppManagementService.ISetLaunchOnStartupImpl,
            AppManagementService.ISetIsInMyAppsImpl,
            AppManagementService.ISetFavoriteImpl,
            AppManagementService.IRepairAppImpl,
            AppManagementService.IDeleteAppImpl,
            AppManagementService.IOpenAppInfoImpl,
            AppManagementService.ITryRepairAppImpl,
            AppManagementService.ITryDeleteAppImpl,
            AppManagementService.IGetDefaultCustomLocationValueImpl
        {
        }

        public interface IPandoraServiceProxy
        {
        }

        public interface IAppLifecycleServiceProxy
        {
        }

        public interface IAppMetadataServiceProxy
        {
        }

        public interface IContextLinkageServiceProxy
        {
        }

        public interface IAppRegistrationServiceProxy
        {
        }

        public interface IAlertsDisplayServiceProxy
        {
        }

        public interface IGracefulShutdownServiceProxy : GracefulShutdownService.IPrepareToShutdownProxy
        {
        }

        public interface IAutobahnHelpServiceProxy
        {
        }
    }
}
