/*
 * Gathers the UI assembly's service registrations into an Autofac ContainerBuilder when Autofac
 * calls Load. The migrations provider given to the constructor is kept in a field and passed on to
 * MigrationRegistration together with this module's own assembly. Every type registered here is
 * SingleInstance except the feature branch selector view model, and several are exposed under more
 * than one interface so those interfaces reach one shared object. Several types also join the
 * IToolbarApplicationService set. The base module's Load runs at the very end.
 */
using System.Reflection;
using Autofac;
using BrariVan.Magneto.Automation.Contracts.Services;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.Authentication;
using BrariVan.Toolbar.Foundation.Model.AppLaunch;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces;
using BrariVan.Toolbar.Foundation.Model.SessionExpiry;
using BrariVan.Toolbar.Foundation.UI;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using BrariVan.Toolbar.Foundation.UI.Dialogs.LayoutSelection;
using BrariVan.Toolbar.Foundation.UI.Shutdown;
using BrariVan.Toolbar.Model.SessionExpiry;
using BrariVan.Toolbar.UI.Framework.MainWindow;
using BrariVan.Toolbar.UI.Screens;
using BrariVan.Toolbar.UI.Screens.AcceptLayoutSharing;
using BrariVan.Toolbar.UI.Screens.ConfirmationOnCloseToolbar;
using BrariVan.Toolbar.UI.Screens.LayoutSelection;
using BrariVan.Toolbar.UI.Screens.MainWindow;
using BrariVan.Toolbar.UI.Screens.MainWindow.FavoriteApps;
using BrariVan.Toolbar.UI.Screens.MainWindow.HelpCentre;
using BrariVan.Toolbar.UI.Screens.MainWindow.Layouts;
using BrariVan.Toolbar.UI.Screens.MainWindow.MyApps2;
using BrariVan.Toolbar.UI.Screens.MainWindow.MyWindows.ViewModel;
using BrariVan.Toolbar.UI.Screens.MainWindow.SearchAutoComplete;
using BrariVan.Toolbar.UI.Screens.MainWindow.Settings;
using BrariVan.Toolbar.UI.Screens.SessionExpired;
using BrariVan.Toolbar.UI.Services;
using BrariVan.Toolbar.UI.Services.AuthenticationService;
using BrariVan.Toolbar.UI.Services.AutomationLogging;
using BrariVan.Toolbar.UI.Services.SessionExpiry;
using BrariVan.Toolbar.UI.Services.ToolbarMigrationService;
using BrariVan.Toolbar.UI.Services.ToolbarStartupService;
using BrariVan.Toolbar.UI.Services.ToolbarStartupService.StartupSteps;
using BrariVan.Toolbar.UI.Services.TrayIcon;
using BrariVan.Toolbar.UI.Services.UriHandling;

namespace BrariVan.Toolbar.UI
{
	/// <summary>
	/// Registers the UI assembly's services; the base Load runs last so explicit registrations here
	/// come first for each service.
	/// </summary>
	public class UIAutofacModule : ToolbarUIAssemblyAutofacModule
	{
		/// <summary>
		/// Set once by the constructor and read only in Load, where it goes to
		/// MigrationRegistration; nothing here checks it for null.
		/// </summary>
		private readonly IMigrationsProvider _migrationsProvider;

		/// <summary>
		/// Only stores the provider; no registration is made until Autofac invokes Load on this
		/// module.
		/// </summary>
		public UIAutofacModule(IMigrationsProvider migrationsProvider)
		{
			_migrationsProvider = migrationsProvider;
		}

		/// <summary>
		/// Line order here matters only for services registered more than once, such as
		/// IToolbarApplicationService; for an interface registered a single time the order has no
		/// effect.
		/// </summary>
		protected override void Load(ContainerBuilder builder)
		{
			// GetType() gives the runtime type, so a subclass of this module would pass its own
			// assembly to MigrationRegistration rather than this one.
			var assembly = GetType().Assembly;

			// One proxy instance backs both the main window service and the strategy context,
			// keeping them in step.
			builder.RegisterType<MainWindowServiceProxy>().As<IMainWindowService>().As<IMainWindowStrategyContext>().SingleInstance();
			builder.RegisterType<MainWindowStrategyFactory>().As<IMainWindowStrategyFactory>().SingleInstance();
			// Each scheduler is a singleton, so whatever state it keeps is shared by every
			// consumer that resolves it.
			builder.RegisterType<ReloginScheduler>().As<IReloginScheduler>().SingleInstance();
			builder.RegisterType<ReloginInBackgroundScheduler>().As<IReloginInBackgroundScheduler>().SingleInstance();
			builder.RegisterType<RestoreWebSsoScheduler>().As<IRestoreWebSsoScheduler>().SingleInstance();
			builder.RegisterType<PersistRunningAppListService>().As<IPersistRunningAppListService>().SingleInstance();
			builder.RegisterType<UpgradeAuthenticationService>().As<IUpgradeAuthenticationService>().SingleInstance();
			// A single provider answers session expiry, launch and remembered layout settings, so
			// all three read the same state.
			builder.RegisterType<NextApplicationLaunchSettingProvider>()
				.As<ISessionExpirationSettingProvider>().As<IApplicationLaunchSettingProvider>().As<IRememberedLayoutSettingProvider>()
				.SingleInstance();

			// Migrations come from both this assembly and the supplied provider.
			builder.RegisterModule(new MigrationRegistration(assembly, _migrationsProvider));
			builder.RegisterType<PandoraLauncher>().As<IPandoraLauncher>().SingleInstance();
			// AsSelf lets consumers ask for the concrete ToolbarCrashReporter as well as the
			// interface, and both resolve to the same singleton.
			builder.RegisterType<ToolbarCrashReporter>().AsSelf().As<IInternalComponentCrashReporter>().SingleInstance();
			// Startup step registrations are delegated to their own module, added by type so
			// Autofac builds it through its parameterless constructor.
			builder.RegisterModule<StartupStepRegistrationModule>();

			// The same singleton serves as expiry state and restart confirmation, so a
			// confirmation updates the state others read.
			builder.RegisterType<SessionExpiryState>().As<ISessionExpiryState>().As<ISessionRestartConfirmationService>().SingleInstance();
			// These two services are separate singletons from the SessionExpiryState registered
			// above, each with one instance per container.
			builder.RegisterType<ReloginOnUnlockService>().As<IReloginOnUnlockService>().SingleInstance();
			builder.RegisterType<SessionExpiryService>().As<ISessionExpiryService>().SingleInstance();

			builder.RegisterType<AppSearch>().As<IAppSearch>().SingleInstance();
			// Several types register as IToolbarApplicationService; resolving IEnumerable of that
			// service returns all of them, while resolving one alone gives the last registered.
			builder.RegisterType<ToolbarUIFeedbackService>().As<IToolbarUIFeedbackService>().As<IToolbarApplicationService>().SingleInstance();
			builder.RegisterType<SessionExpiredDialogFactory>().As<ISessionExpiredDialogFactory>().SingleInstance();
			builder.RegisterType<DesktopLayoutSelector>().As<IDesktopLayoutSelector>().SingleInstance();
			builder.RegisterType<LayoutSelectionDialogFactory>().As<ILayoutSelectionDialogFactory>().SingleInstance();
			builder.RegisterType<ConfirmationOnToolbarShutdownDialogFactory>().As<IConfirmationOnToolbarShutdownDialogFactory>().SingleInstance();
			builder.RegisterType<ToolbarCutOffService>().As<IToolbarCutOffService>().SingleInstance();
			builder.RegisterType<AcceptSharedLayoutDialogService>().As<IAcceptSharedLayoutDialogService>().SingleInstance();
			builder.RegisterType<PandoraAvailabilityChecker>().As<IPandoraAvailabilityChecker>().SingleInstance();
			// Each cog menu item has its own interface so it can be injected on its own; as a
			// singleton, one view model per item serves the whole process.
			builder.RegisterType<SendLogsCogMenuItemViewModel>().As<ISendLogsCogMenuItemViewModel>().SingleInstance();
			builder.RegisterType<ContactsCogMenuItemViewModel>().As<IContactsCogMenuItemViewModel>().SingleInstance();
			builder.RegisterType<HelpCenterCogMenuItemViewModel>().As<IHelpCenterCogMenuItemViewModel>().SingleInstance();
			builder.RegisterType<ChatCogMenuItemViewModel>().As<IChatCogMenuItemViewModel>().SingleInstance();
			builder.RegisterType<ProxySettingsCogMenuItemViewModel>().As<IProxySettingsCogMenuItemViewModel>().SingleInstance();
			builder.RegisterType<ChangePasswordCogMenuItemViewModel>().As<IChangePasswordCogMenuItemViewModel>().SingleInstance();
			builder.RegisterType<SetSecurityQuestionCogMenuItemViewModel>().As<ISetSecurityQuestionCogMenuItemViewModel>().SingleInstance();
			builder.RegisterType<AutostartToolbarCogMenuItemViewModel>().As<IAutostartToolbarCogMenuItemViewModel>().SingleInstance();
			builder.RegisterType<RestartCogMenuItemViewModel>().As<IRestartCogMenuItemViewModel>().SingleInstance();
			builder.RegisterType<DownloadsCogMenuItemViewModel>().As<IDownloadsCogMenuItemViewModel>().SingleInstance();
			builder.RegisterType<TopmostCogMenuItemViewModel>().As<ITopmostCogMenuItemViewModel>().SingleInstance();
			builder.RegisterType<BringWindowsToFrontCogMenuItemViewModel>().As<IBringWindowsToFrontCogMenuItemViewModel>().SingleInstance();
			builder.RegisterType<HelpCentreViewModel>().As<IHelpCentreViewModel>().SingleInstance();
			// A single main window view model is shared by everything that resolves it.
			builder.RegisterType<MainWindowViewModel>().As<IMainWindowViewModel>().SingleInstance();
			builder.RegisterType<AlertsIndicatorViewModel>().As<IAlertsIndicatorViewModel>().SingleInstance();
			builder.RegisterType<MyApps2ViewModel>().As<IMyApps2ViewModel>().SingleInstance();
			builder.RegisterType<LayoutsViewModel>().As<ILayoutsViewModel>().SingleInstance();
			// The layouts view stream provider and the actions controller are singletons, so every
			// consumer shares one provider and one controller.
			builder.RegisterType<LayoutsViewStreamProvider>().As<ILayoutsViewStreamProvider>().SingleInstance();
			builder.RegisterType<LayoutActionsController>().As<ILayoutActionsController>().SingleInstance();
			builder.RegisterType<FavoriteAppsViewModel>().As<IFavoriteAppsViewModel>().SingleInstance();
			builder.RegisterType<SearchBoxViewModel>().As<ISearchBoxViewModel>().SingleInstance();
			builder.RegisterType<MyWindowsViewModelFactory>().As<IMyWindowsViewModelFactory>().SingleInstance();
			// Like the feedback service above, this type also joins the IToolbarApplicationService
			// set, and the same instance is reached through either interface.
			builder.RegisterType<TopmostToolbarService>().As<ITopmostToolbarService>().As<IToolbarApplicationService>().SingleInstance();

			builder.RegisterType<ToolbarTrayIconService>().As<IToolbarTrayIconService>().SingleInstance();
			// UriHandler, ShutdownNotificationsService and SecondaryLoginMagnetoUiStateManager are
			// exposed only as IToolbarApplicationService, so they are reachable only through that
			// service, for example by resolving an IEnumerable of it, and not under an interface
			// of their own.
			builder.RegisterType<UriHandler>().As<IToolbarApplicationService>().SingleInstance();
			builder.RegisterType<ShutdownNotificationsService>().As<IToolbarApplicationService>().SingleInstance();
			builder.RegisterType<AutomationLogger>().As<IAutomationLogger>().SingleInstance();
			builder.RegisterType<MagnetoAppInfoService>().As<IMagnetoAppInfoService>().SingleInstance();
			// The secondary login service and the state manager on the next line are distinct
			// singletons; only the service can be injected under its own interface.
			builder.RegisterType<SecondaryLoginService>().As<ISecondaryLoginService>().SingleInstance();
			builder.RegisterType<SecondaryLoginMagnetoUiStateManager>().As<IToolbarApplicationService>().SingleInstance();
			// Externally owned and not a singleton: each resolve gives a new view model that the
			// container never disposes, so the caller must.
			builder.RegisterType<FeatureBranchSelectorViewModel>().As<IFeatureBranchSelectorVewModel>().ExternallyOwned();
			// Registered under both interfaces as one instance so the application-service
			// initialisation and direct flush callers share it.
			builder.RegisterType<EventsFlushService>().As<IEventsFlushService>().As<IToolbarApplicationService>().SingleInstance();
			// The message box bridge is a singleton, so every consumer shows message boxes through
			// the same instance.
			builder.RegisterType<MessageBoxBridge>().As<IMessageBoxBridge>().SingleInstance();

			// Must stay last so the base scan does not take precedence over the explicit
			// registrations above.
			base.Load(builder);
		}
	}
}
