/*
 * Builds one of two main-window strategies from a shared set of injected services: a toolbar
 * strategy backed by MainWindowService, and a Pandora strategy backed by
 * PandoraMainWindowStrategy. The factory only holds dependencies and gives each strategy the
 * subset it needs. The Pandora strategy also takes a StartupContext passed per call. Each call
 * creates a new strategy instance, so flags such as initialization state are not shared between
 * strategies from separate calls.
 */
using System;
using BrariVan.Toolbar.DataAccess.Analytic.MISService;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Model.AppLaunch;
using BrariVan.Toolbar.Foundation.Model.Plexus;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using BrariVan.Toolbar.Foundation.UI.Threading;
using BrariVan.Toolbar.Foundation.UI.Windows;
using BrariVan.Toolbar.UI.Screens.MainWindow;
using BrariVan.Toolbar.UI.Services.AutomationLogging;
using BrariVan.Toolbar.UI.Services.ToolbarStartupService;
using BrariVan.Toolbar.UI.Services.TrayIcon;

namespace BrariVan.Toolbar.UI.Framework.MainWindow
{
    [ManualRegistration]
    internal class MainWindowStrategyFactory : IMainWindowStrategyFactory
    {
        private readonly IMainThreadScheduler _mainThreadScheduler;
        /// <summary>
        /// Held as delegates and passed on without being called; this factory never creates a view
        /// model or dialog service itself.
        /// </summary>
        private readonly Func<IMainWindowViewModel> _mainWindowViewModelFactory;
        private readonly Func<IDialogService> _dialogServiceFactory;
        private readonly IMainWindowFactory _mainWindowFactory;
        private readonly IToolbarContext _toolbarContext;
        private readonly IMISServiceClient _misServiceClient;
        /// <summary>
        /// Passed on without reading Value, so this factory never triggers creation of the settings
        /// service.
        /// </summary>
        private readonly Lazy<IWindowSettingsService> _windowSettingsService;
        private readonly IPandoraLauncher _pandoraLauncher;
        private readonly IToolbarTrayIconService _toolbarTrayIconService;
        private readonly IPandoraServiceAdapter _pandoraServiceAdapter;
        private readonly IAutomationLogger _automationLogger;
        private readonly ICommandLineArguments _commandLineArguments;
        private readonly IPandoraAvailabilityChecker _pandoraAvailabilityChecker;

        /// <summary>
        /// Every dependency is stored as given; the constructor does no checks or work, so building
        /// the factory has no side effects beyond holding references.
        /// </summary>
        public MainWindowStrategyFactory(IMainThreadScheduler mainThreadScheduler,
            Func<IMainWindowViewModel> mainWindowViewModelFactory, Func<IDialogService> dialogServiceFactory,
            IMainWindowFactory mainWindowFactory, IToolbarContext toolbarContext, IMISServiceClient misServiceClient,
            Lazy<IWindowSettingsService> windowSettingsService, IPandoraLauncher pandoraLauncher,
            IToolbarTrayIconService toolbarTrayIconService, IPandoraServiceAdapter pandoraServiceAdapter,
            IAutomationLogger automationLogger, ICommandLineArguments commandLineArguments,
            IPandoraAvailabilityChecker pandoraAvailabilityChecker)
        {
            _mainThreadScheduler = mainThreadScheduler;
            _mainWindowViewModelFactory = mainWindowViewModelFactory;
            _dialogServiceFactory = dialogServiceFactory;
            _mainWindowFactory = mainWindowFactory;
            _toolbarContext = toolbarContext;
            _misServiceClient = misServiceClient;
            _windowSettingsService = windowSettingsService;
            _pandoraLauncher = pandoraLauncher;
            _toolbarTrayIconService = toolbarTrayIconService;
            _pandoraServiceAdapter = pandoraServiceAdapter;
            _automationLogger = automationLogger;
            _commandLineArguments = commandLineArguments;
            _pandoraAvailabilityChecker = pandoraAvailabilityChecker;
        }

        /// <summary>
        /// The toolbar path uses the dialog, view model, window, scheduler, context, MIS client,
        /// window settings, tray icon, automation logging and command-line services, and none of
        /// the Pandora services.
        /// </summary>
        public IMainWindowStrategy CreateToolbarStrategy()
        {
            return new MainWindowService(_dialogServiceFactory, _mainWindowViewModelFactory, _mainWindowFactory,
                _mainThreadScheduler, _toolbarContext, _misServiceClient, _windowSettingsService,
                _toolbarTrayIconService, _automationLogger, _commandLineArguments);
        }

        /// <summary>
        /// The Pandora path uses only the launcher, the context, the service adapter and the
        /// availability checker, plus the startup context supplied by the caller.
        /// </summary>
        public IMainWindowStrategy CreatePandoraStrategy(StartupContext startupContext)
        {
            return new PandoraMainWindowStrategy(_pandoraLauncher,
                _toolbarContext, _pandoraServiceAdapter, _pandoraAvailabilityChecker,
                startupContext);
        }
    }
}
