// The toolbar Plexus client's service interfaces, which IToolbarClient (BrariVan.Toolbar.PlexusApi.cs),
// ToolbarClient's binders and proxies and the service implementations in 093 name; in the Plexus
// generated style, each one the per-method Impl or Proxy interfaces of its service
// (the Impl ones as ToolbarClient's XxxServiceImpl<T> constraints list them, the Proxy ones as its
// XxxServiceProxy classes call them).
using Plexus.Interop;

namespace Generated.BrariVan
{
    public sealed partial class ToolbarClient
    {
        /// <summary>
        /// Joins the LaunchApp and GetAvailableApps Impl interfaces into one, so a single object
        /// given as this type implements both.
        /// </summary>
        public interface IAppLaunchServiceImpl :
            AppLaunchService.ILaunchAppImpl,
            AppLaunchService.IGetAvailableAppsImpl
        {
        }

        /// <summary>
        /// Lists all three PreferenceService methods, so an implementation supplies the two unary
        /// ones and also OnPreferenceChanged, which writes to a channel instead of returning a
        /// response.
        /// </summary>
        public interface IPreferenceServiceImpl :
            PreferenceService.ILoadPreferenceImpl,
            PreferenceService.ISavePreferenceImpl,
            PreferenceService.IOnPreferenceChangedImpl
        {
        }

        /// <summary>
        /// Carries only GetAuthTokenStream, so an implementation of this interface has nothing else
        /// to provide.
        /// </summary>
        public interface IAuthServiceImpl :
            AuthService.IGetAuthTokenStreamImpl
        {
        }

        /// <summary>
        /// Joins eighteen WorkspaceService Impl interfaces; adding one here obliges every
        /// implementing class to add that method before it compiles.
        /// </summary>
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

        /// <summary>
        /// Joins fifteen AppManagementService methods; each remains a separate interface, so code
        /// that needs a single method can still refer to that one alone.
        /// </summary>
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

        /// <summary>
        /// Lists all four SecondaryLoginService methods: GetSecondaryLogins, EditSecondaryLogin,
        /// DeleteSecondaryLogin and LaunchAppAs.
        /// </summary>
        public interface ISecondaryLoginServiceImpl :
            SecondaryLoginService.IGetSecondaryLoginsImpl,
            SecondaryLoginService.IEditSecondaryLoginImpl,
            SecondaryLoginService.IDeleteSecondaryLoginImpl,
            SecondaryLoginService.ILaunchAppAsImpl
        {
        }

        public interface IWebAppAuthenticationServiceImpl :
            WebAppAuthenticationService.IGetAuthenticatedUriImpl
        {
        }

        /// <summary>
        /// Joins twenty-five ToolbarUIFeedbackService Impl interfaces, the largest set here; each
        /// one added or removed changes what every implementer must provide.
        /// </summary>
        public interface IToolbarUIFeedbackServiceImpl :
            ToolbarUIFeedbackService.ISendLogsImpl,
            ToolbarUIFeedbackService.IOpenLogsFolderImpl,
            ToolbarUIFeedbackService.IOpenContactInformationImpl,
            ToolbarUIFeedbackService.IOpenSupportMaterialImpl,
            ToolbarUIFeedbackService.IOpenSupportChatImpl,
            ToolbarUIFeedbackService.IOpenConnectivitySettingsImpl,
            ToolbarUIFeedbackService.IRestartToolbarImpl,
            ToolbarUIFeedbackService.ISetAutoStartModeImpl,
            ToolbarUIFeedbackService.IGetAutoStartModeImpl,
            ToolbarUIFeedbackService.ITryOpenChangePasswordSiteImpl,
            ToolbarUIFeedbackService.ITryOpenSetSecurityQuestionSiteImpl,
            ToolbarUIFeedbackService.IShowMainWindowImpl,
            ToolbarUIFeedbackService.IExitToolbarImpl,
            ToolbarUIFeedbackService.ISendLogsWithoutUiImpl,
            ToolbarUIFeedbackService.IToolbarRestartRequiredStreamImpl,
            ToolbarUIFeedbackService.IToolbarShutdownStreamImpl,
            ToolbarUIFeedbackService.IGetLastLoginInfoImpl,
            ToolbarUIFeedbackService.IExpireSessionImpl,
            ToolbarUIFeedbackService.IPerformSessionCutOffImpl,
            ToolbarUIFeedbackService.IToolbarStateStreamImpl,
            ToolbarUIFeedbackService.IAppLastLoginStreamImpl,
            ToolbarUIFeedbackService.IBeginExitToolbarImpl,
            ToolbarUIFeedbackService.IBeginRestartToolbarImpl,
            ToolbarUIFeedbackService.IGetOperationsAvailabilityStatusImpl,
            ToolbarUIFeedbackService.IShowToolbarRestartStateDialogImpl
        {
        }

        public interface IAppTaggingServiceImpl :
            AppTaggingService.IGetAppTagsImpl,
            AppTaggingService.IChangeAppTagImpl,
            AppTaggingService.IGetCurrentAppTagsImpl,
            AppTaggingService.IChangeCurrentAppTagImpl,
            AppTaggingService.IGetAllAppsWithTagImpl,
            AppTaggingService.IGetAllAppTagsImpl,
            AppTaggingService.ITaggingEventStreamImpl
        {
        }

        public interface IUtilitiesServiceImpl :
            UtilitiesService.IMaskEmailImpl
        {
        }

        /// <summary>
        /// Lists all three DebuggingService methods; GetTimeStream is the streaming one and writes
        /// TimeStreamResponse items to a channel.
        /// </summary>
        public interface IDebuggingServiceImpl :
            DebuggingService.IGetTimeStreamImpl,
            DebuggingService.IBreakConnectionImpl,
            DebuggingService.ISyncAppsImpl
        {
        }

        public interface IAnalyticServiceImpl :
            AnalyticService.IReportCustomEventsImpl,
            AnalyticService.IReportFeatureUsageEventImpl
        {
        }

        /// <summary>
        /// Lists all three CitrixService methods, each of which returns or streams BoolValue.
        /// </summary>
        public interface ICitrixServiceImpl :
            CitrixService.IIsCitrixSessionImpl,
            CitrixService.IIsConnectedImpl,
            CitrixService.IIsConnectedStreamImpl
        {
        }

        /// <summary>
        /// From here on the interfaces are Proxy ones for services this client calls rather than
        /// serves, so their methods return call objects and take no MethodCallContext;
        /// Pandora.PandoraService resolves within Generated.BrariVan to
        /// Generated.BrariVan.Pandora.PandoraService.
        /// </summary>
        public interface IPandoraServiceProxy :
            Pandora.PandoraService.IBringToFrontProxy
        {
        }

        /// <summary>
        /// These names are written in full as Generated.Interop, a namespace outside
        /// Generated.BrariVan.
        /// </summary>
        public interface IAppLifecycleServiceProxy :
            Generated.Interop.AppLifecycleService.IGetLifecycleEventStreamProxy,
            Generated.Interop.AppLifecycleService.IGetInvocationEventStreamProxy
        {
        }

        public interface IAppMetadataServiceProxy :
            Generated.Interop.AppMetadataService.IGetAppMetadataChangedEventStreamProxy,
            Generated.Interop.AppMetadataService.IGetMetamodelChangedEventStreamProxy
        {
        }

        public interface IContextLinkageServiceProxy :
            Generated.Interop.ContextLinkageService.IAppJoinedContextStreamProxy,
            Generated.Interop.ContextLinkageService.IRestoreContextsLinkageProxy
        {
        }

        public interface IAppRegistrationServiceProxy :
            Generated.Interop.AppRegistrationService.IRequestInstanceIdProxy,
            Generated.Interop.AppRegistrationService.IRegisterInstanceIdProxy
        {
        }

        public interface IAlertsDisplayServiceProxy :
            Alerts.AlertsDisplayService.IGetUnreadAlertsCountStreamProxy,
            Alerts.AlertsDisplayService.IShowAllAlertsProxy
        {
        }

        /// <summary>
        /// Holds only PrepareToShutdown; it is written on one line, unlike the rest, with the same
        /// meaning.
        /// </summary>
        public interface IGracefulShutdownServiceProxy : GracefulShutdownService.IPrepareToShutdownProxy
        {
        }

        /// <summary>
        /// Help.AutobahnHelpService resolves to Generated.BrariVan.Help.AutobahnHelpService, whose
        /// only method is OpenArticle, so this interface has one method, which returns an
        /// IUnaryMethodCall of Empty.
        /// </summary>
        public interface IAutobahnHelpServiceProxy :
            Help.AutobahnHelpService.IOpenArticleProxy
        {
        }
    }
}
