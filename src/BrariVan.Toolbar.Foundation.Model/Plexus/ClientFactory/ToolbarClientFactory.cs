/*
 * Builds toolbar interop clients for the repository's reconnect loop. The constructor only stores
 * fifteen service delegates and creates nothing. Create calls each delegate once and passes the
 * results to the generated ToolbarClient by position. The setup callback goes through unchanged,
 * so the caller decides the app instance id and broker directory. ClientAppId is a fixed string
 * that the repository uses as the key in its map of app ids to instance ids.
 */
using Generated.BrariVan;
using Plexus.Interop;
using System;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.ClientFactory
{
    /// <summary>
    /// Builds the main toolbar client, which hosts fifteen services. Every Create calls each
    /// delegate again, so each reconnected client gets a full new set of service instances.
    /// </summary>
    [ManualRegistration]
    internal class ToolbarClientFactory : IToolbarClientFactory
    {
        /// <summary>
        /// Each delegate is assigned once in the constructor and called only inside Create. Any
        /// service resolution therefore happens when a client is built, not when the factory is
        /// built.
        /// </summary>
        private readonly Func<Generated.BrariVan.ToolbarClient.IAppLaunchServiceImpl> _appLaunchServiceFactory;
        private readonly Func<Generated.BrariVan.ToolbarClient.IPreferenceServiceImpl> _preferenceServiceFactory;
        private readonly Func<Generated.BrariVan.ToolbarClient.IAuthServiceImpl> _authServiceFactory;
        private readonly Func<Generated.BrariVan.ToolbarClient.IWorkspaceServiceImpl> _workspaceServiceFactory;
        private readonly Func<Generated.BrariVan.ToolbarClient.IPopupServiceImpl> _popupServiceFactory;
        private readonly Func<Generated.BrariVan.ToolbarClient.IEntitlementServiceImpl> _entitlementServiceFactory;
        private readonly Func<Generated.BrariVan.ToolbarClient.IAppManagementServiceImpl> _appManagementServiceFactory;
        private readonly Func<Generated.BrariVan.ToolbarClient.ISecondaryLoginServiceImpl> _secondaryLoginServiceFactory;
        private readonly Func<Generated.BrariVan.ToolbarClient.IWebAppAuthenticationServiceImpl> _webAppAuthenticationServiceFactory;
        /// <summary>
        /// This field is declared before the feedback field, but Create passes it one position
        /// later, as the eleventh argument.
        /// </summary>
        private readonly Func<Generated.BrariVan.ToolbarClient.IAppTaggingServiceImpl> _appTaggingServiceFactory;
        private readonly Func<Generated.BrariVan.ToolbarClient.IToolbarUIFeedbackServiceImpl> _toolbarUIFeedbackServiceFactory;
        private readonly Func<Generated.BrariVan.ToolbarClient.IUtilitiesServiceImpl> _utilitiesServiceFactory;
        private readonly Func<Generated.BrariVan.ToolbarClient.IDebuggingServiceImpl> _debuggingServiceFactory;
        private readonly Func<Generated.BrariVan.ToolbarClient.IAnalyticServiceImpl> _analyticServiceFactory;
        /// <summary>
        /// The last service delegate, matching the last service argument in Create, which comes
        /// just before setup.
        /// </summary>
        private readonly Func<Generated.BrariVan.ToolbarClient.ICitrixServiceImpl> _citrixServiceFactory;

        /// <summary>
        /// No argument is checked here. A null delegate is stored as is and only fails with a
        /// NullReferenceException when Create invokes it.
        /// </summary>
        public ToolbarClientFactory(
            Func<Generated.BrariVan.ToolbarClient.IAppLaunchServiceImpl> appLaunchServiceFactory,
            Func<Generated.BrariVan.ToolbarClient.IPreferenceServiceImpl> preferenceServiceFactory,
            Func<Generated.BrariVan.ToolbarClient.IAuthServiceImpl> authServiceFactory,
            Func<Generated.BrariVan.ToolbarClient.IWorkspaceServiceImpl> workspaceServiceFactory,
            Func<Generated.BrariVan.ToolbarClient.IPopupServiceImpl> popupServiceFactory,
            Func<Generated.BrariVan.ToolbarClient.IEntitlementServiceImpl> entitlementServiceFactory,
            Func<Generated.BrariVan.ToolbarClient.IAppManagementServiceImpl> appManagementServiceFactory,
            Func<Generated.BrariVan.ToolbarClient.ISecondaryLoginServiceImpl> secondaryLoginServiceFactory,
            Func<Generated.BrariVan.ToolbarClient.IWebAppAuthenticationServiceImpl> webAppAuthenticationServiceFactory,
            Func<Generated.BrariVan.ToolbarClient.IAppTaggingServiceImpl> appTaggingServiceFactory,
            Func<Generated.BrariVan.ToolbarClient.IToolbarUIFeedbackServiceImpl> toolbarUIFeedbackServiceFactory,
            Func<Generated.BrariVan.ToolbarClient.IUtilitiesServiceImpl> utilitiesServiceFactory,
            Func<Generated.BrariVan.ToolbarClient.IDebuggingServiceImpl> debuggingServiceFactory,
            Func<Generated.BrariVan.ToolbarClient.IAnalyticServiceImpl> analyticServiceFactory,
            Func<Generated.BrariVan.ToolbarClient.ICitrixServiceImpl> citrixServiceFactory)
        {
            // Each parameter goes to the field with the matching name. Order does not matter in
            // these assignments, unlike the positional arguments in Create.
            _appLaunchServiceFactory = appLaunchServiceFactory;
            _preferenceServiceFactory = preferenceServiceFactory;
            _authServiceFactory = authServiceFactory;
            _workspaceServiceFactory = workspaceServiceFactory;
            _popupServiceFactory = popupServiceFactory;
            _entitlementServiceFactory = entitlementServiceFactory;
            _appManagementServiceFactory = appManagementServiceFactory;
            _secondaryLoginServiceFactory = secondaryLoginServiceFactory;
            _webAppAuthenticationServiceFactory = webAppAuthenticationServiceFactory;
            _appTaggingServiceFactory = appTaggingServiceFactory;
            _toolbarUIFeedbackServiceFactory = toolbarUIFeedbackServiceFactory;
            _utilitiesServiceFactory = utilitiesServiceFactory;
            _debuggingServiceFactory = debuggingServiceFactory;
            _analyticServiceFactory = analyticServiceFactory;
            _citrixServiceFactory = citrixServiceFactory;
        }

        /// <summary>
        /// The arguments are positional. Feedback comes before tagging here, which is the reverse
        /// of the field order, so the ToolbarClient constructor's parameter order decides which
        /// delegate goes where. Check that order before moving any argument.
        /// </summary>
        public IToolbarClient Create(Func<ClientOptionsBuilder, ClientOptionsBuilder> setup)
        {
            // C# evaluates arguments left to right, so services are created in the order written
            // here: app launch first and Citrix fifteenth. Feedback is created tenth and tagging
            // eleventh. If any delegate throws, the services already created are dropped and no
            // client is built. In RunClient the call to Create sits outside the connect try block,
            // so that exception ends the client's loop and faults Run.
            return new ToolbarClient(
                _appLaunchServiceFactory(),
                _preferenceServiceFactory(),
                _authServiceFactory(),
                _workspaceServiceFactory(),
                _popupServiceFactory(),
                _entitlementServiceFactory(),
                _appManagementServiceFactory(),
                _secondaryLoginServiceFactory(),
                _webAppAuthenticationServiceFactory(),
                _toolbarUIFeedbackServiceFactory(),
                _appTaggingServiceFactory(),
                _utilitiesServiceFactory(),
                _debuggingServiceFactory(),
                _analyticServiceFactory(),
                _citrixServiceFactory(),
                setup);
        }

        /// <summary>
        /// This id is the key used by IsToolbarInternalClient and is logged against the shared
        /// instance id.
        /// </summary>
        public string ClientAppId => "brarivan.Toolbar";
    }
}
