/*
 * Builds app tile view models, creating a new AppIconViewModel on each call from a shared set of
 * services injected once into the factory. The constructor stores its dependencies and reads the
 * help center feature flag a single time. Create then passes every stored dependency, the flag
 * value and the optional category straight into the view model's constructor. Many dependencies
 * arrive as Func delegates and are handed on without being invoked, so the view model decides when
 * to resolve them.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.DataAccess.FeatureFlags;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.LaunchAs;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Web.IntegratedApps;
using BrariVan.Toolbar.Foundation.Model.MyApps;
using BrariVan.Toolbar.Foundation.Model.Plexus;
using BrariVan.Toolbar.Foundation.Model.SecondaryLogins;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using BrariVan.Toolbar.Foundation.UI.IconService;
using BrariVan.Toolbar.Foundation.UI.MyApps.CustomLocation;
using BrariVan.Toolbar.Foundation.UI.MyApps.Location;
using BrariVan.Toolbar.Foundation.UI.MyApps.SecondaryLogin;
using BrariVan.Toolbar.Foundation.UI.Services;
using BrariVan.Toolbar.Foundation.UI.Services.Analytic;
using BrariVan.Toolbar.Foundation.UI.UserMessageService;

namespace BrariVan.Toolbar.Foundation.UI.MyApps.App
{
    /// <summary>
    /// The class is internal, so code outside this assembly reaches it only through
    /// IAppIconViewModelFactory.
    /// </summary>
    internal class AppIconViewModelFactory : IAppIconViewModelFactory
    {
        /// <summary>
        /// These delegates are kept rather than resolved services. None of them is invoked in this
        /// class; each one is only forwarded.
        /// </summary>
        private readonly Func<IIconService> _iconServiceFactory;
        private readonly Func<IUserMessageService> _userMessageServiceFactory;
        private readonly Func<ILaunchService> _launchServiceFactory;
        private readonly Func<ILaunchAsService> _launchAsServiceFactory;
        private readonly Func<IRepairService> _appRepairServiceFactory;
        private readonly IAppsCache _appsCache;
        private readonly ISecondaryLoginCache _secondaryLoginCache;
        private readonly IDialogService _dialogService;
        private readonly IToolbarContext _toolbarContext;
        private readonly ILocationDialogViewModelFactory _locationDialogViewModelFactory;
        private readonly ILoginItemViewModelFactory _loginItemViewModelFactory;
        private readonly ILocationViewModelFactory _locationViewModelFactory;
        private readonly Func<ISecondaryLoginService> _secondaryLoginProviderFactory;
        private readonly ICommandLineArguments _arguments;
        private readonly Func<IIntegratedAppLaunchService> _integratedAppLauncherFactory;
        private readonly ILayoutController _layoutController;
        private readonly IAutopushAnalyticServiceClient _autopushAnalyticServiceClient;
        private readonly IActionWithAnalyticFactory _actionWithAnalyticFactory;
        private readonly IMyAppsService _myAppsService;
        private readonly IHelpServiceAdapter _helpServiceAdapter;
        private readonly IWorkspaceManager _workspaceManager;
        /// <summary>
        /// This value is captured once at construction. Every tile this factory builds later gets
        /// this same value, even if the flag changes afterwards.
        /// </summary>
        private readonly bool _helpCenterEnabled;
        /// <summary>
        /// Apart from the one flag lookup, the constructor only assigns fields. The
        /// featureFlagManager parameter is used here and not kept, so no tile can query flags
        /// through this factory.
        /// </summary>
        public AppIconViewModelFactory(
            Func<IUserMessageService> userMessageServiceFactory,
            Func<IIconService> iconServiceFactory,
            Func<ILaunchService> launchServiceFactory,
            Func<ILaunchAsService> launchAsServiceFactory,
            Func<IRepairService> appRepairServiceFactory,
            IAppsCache appsCache,
            ISecondaryLoginCache secondaryLoginCache,            IDialogService dialogService,
            IToolbarContext toolbarContext,            ILocationDialogViewModelFactory locationDialogViewModelFactory,
            ILoginItemViewModelFactory loginItemViewModelFactory,
            ILocationViewModelFactory locationViewModelFactory,
            Func<ISecondaryLoginService> secondaryLoginProviderFactory,
            ICommandLineArguments arguments,
            Func<IIntegratedAppLaunchService> integratedAppLauncherFactory,
            ILayoutController layoutController,
            IAutopushAnalyticServiceClient autopushAnalyticServiceClient,
            IActionWithAnalyticFactory actionWithAnalyticFactory,
            IMyAppsService myAppsService,
            IHelpServiceAdapter helpServiceAdapter,
            IWorkspaceManager workspaceManager,
            IFeatureFlagManager featureFlagManager)
        {
            _userMessageServiceFactory = userMessageServiceFactory;
            _iconServiceFactory = iconServiceFactory;
            _launchServiceFactory = launchServiceFactory;
            _launchAsServiceFactory = launchAsServiceFactory;
            _appRepairServiceFactory = appRepairServiceFactory;
            _appsCache = appsCache;
            _secondaryLoginCache = secondaryLoginCache;
            _dialogService = dialogService;
            _toolbarContext = toolbarContext;
            _locationDialogViewModelFactory = locationDialogViewModelFactory;
            _loginItemViewModelFactory = loginItemViewModelFactory;
            _locationViewModelFactory = locationViewModelFactory;
            _secondaryLoginProviderFactory = secondaryLoginProviderFactory;
            _arguments = arguments;
            _integratedAppLauncherFactory = integratedAppLauncherFactory;
            _layoutController = layoutController;
            _autopushAnalyticServiceClient = autopushAnalyticServiceClient;
            _actionWithAnalyticFactory = actionWithAnalyticFactory;
            _myAppsService = myAppsService;
            _helpServiceAdapter = helpServiceAdapter;
            _workspaceManager = workspaceManager;
            // The lookup is given false as its default, so the help center stays disabled unless
            // the flag manager supplies true.
            _helpCenterEnabled = featureFlagManager.GetFlagValueIfInitializedOrDefault("toolbar.ui.enable_help_center", false);
        }

        /// <summary>
        /// Category defaults to null and is forwarded unchanged, so a caller that omits it gets a
        /// view model built with a null category.
        /// </summary>
        public IAppIconViewModel Create(IToolbarApp toolbarApp, IAppIconContext appIconContext, AppCategory category = null)
        {
            return CreateInstance
            (
                toolbarApp,
                appIconContext,
                category
            );
        }

        /// <summary>
        /// Each call returns a fresh instance with nothing cached. Two calls for the same app give
        /// two separate view models that share only the injected services.
        /// </summary>
        private IAppIconViewModel CreateInstance(IToolbarApp toolbarApp, IAppIconContext appIconContext, AppCategory category = null)
        {
            // Arguments are positional, and the compiler checks each one's type. Their order
            // follows AppIconViewModel's constructor, not this factory's: for example, the icon
            // delegate here comes after the launch delegates, and the login item factory comes
            // before the location dialog factory.
            return new AppIconViewModel
            (
                toolbarApp,
                appIconContext,
                _userMessageServiceFactory,
                _launchServiceFactory,
                _launchAsServiceFactory,
                _iconServiceFactory,
                _appRepairServiceFactory,
                _appsCache,
                _secondaryLoginCache,
                _dialogService,
                _toolbarContext,
                _loginItemViewModelFactory,
                _locationDialogViewModelFactory,
                _locationViewModelFactory,
                _secondaryLoginProviderFactory,
                _arguments,
                _integratedAppLauncherFactory,
                _layoutController,
                _autopushAnalyticServiceClient,
                _actionWithAnalyticFactory,
                _myAppsService,
                _helpServiceAdapter,
                _workspaceManager,
                _helpCenterEnabled,
                category
            );
        }
    }
}
