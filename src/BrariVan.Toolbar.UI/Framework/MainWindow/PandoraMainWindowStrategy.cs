/*
 * Runs the main window as the external Pandora application in place of a toolbar window.
 * InitializeDeactivated checks that Pandora is available, launches it, waits for it to finish
 * initializing, then subscribes to second-instance startups. Initialize later marks the strategy
 * ready, enables it and brings Pandora to the front. ShowMainWindow does nothing until Initialize
 * has run, while the user is not authenticated, or while the toolbar is shutting down. Update
 * notifications and the enabled flag are only logged and kept in this object.
 */
using System;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Model.AppLaunch;
using BrariVan.Toolbar.Foundation.Model.Plexus;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Model.ToolbarUpdater;
using BrariVan.Toolbar.UI.Services.ToolbarStartupService;

namespace BrariVan.Toolbar.UI.Framework.MainWindow
{
    [ManualRegistration]
    internal class PandoraMainWindowStrategy : IMainWindowStrategy, IMainWindowService
    {
        private static readonly ILog Log = LogManager.GetLogger<PandoraMainWindowStrategy>();

        private readonly IPandoraLauncher _pandoraLauncher;
        private readonly IToolbarContext _toolbarContext;
        private readonly IPandoraServiceAdapter _pandoraServiceAdapter;
        private readonly IPandoraAvailabilityChecker _pandoraAvailabilityChecker;
        private readonly StartupContext _startupContext;

        private bool _initialized;
        private bool _isMainWindowEnabled;

        public PandoraMainWindowStrategy(IPandoraLauncher pandoraLauncher, IToolbarContext toolbarContext,
            IPandoraServiceAdapter pandoraServiceAdapter, IPandoraAvailabilityChecker pandoraAvailabilityChecker,
            StartupContext startupContext)
        {
            _pandoraLauncher = pandoraLauncher;
            _toolbarContext = toolbarContext;
            _pandoraServiceAdapter = pandoraServiceAdapter;
            _pandoraAvailabilityChecker = pandoraAvailabilityChecker;
            _startupContext = startupContext;
        }

        public async Task InitializeDeactivated()
        {
            // Checked before the try block, so unavailability surfaces as this exception and not
            // as a logged launch failure.
            var isPandoraAvailable = await _pandoraAvailabilityChecker.IsPandoraAvailable();
            if (!isPandoraAvailable)
                throw new InvalidOperationException("Trying to start Pandora but it is not available for user");

            try
            {
                Log.Info("Initialize Pandora as MainWindow");

                await _pandoraLauncher.LaunchPandora();
                await _pandoraLauncher.WaitTillPandoraInitialized();

                Log.Info("Pandora has initialized successfully");
            }
            catch (AppLaunchCancelledException)
            {
                Log.Info("Start-up was cancelled by user");

                _startupContext.SplashScreen.Close();
            }
            catch (Exception ex)
            {
                Log.Warn("Error during checking connection with Pandora", ex);
                // Any other launch or wait failure is logged and rethrown unchanged, which skips
                // the subscription below.
                throw;
            }

            // Reached only after a successful launch or a user cancel.
            _toolbarContext.NextInstanceStartup += ToolbarContextOnNextInstanceStartup;
        }

        public async Task Initialize()
        {
            Log.Info("Enabling PandoraMainWindow");

            // Set before showing, so the gate in ShowMainWindow lets the call through.
            _initialized = true;
            IsMainWindowEnabled = true;

            await ShowMainWindow();
        }

        public async Task ShowMainWindow(bool minimized = false)
        {
            Log.Info("ShowMainWindow in Pandora MainWindow strategy Called");

            if (!_initialized || !_toolbarContext.IsAuthenticated || _toolbarContext.IsShuttingDown)
            {
                return;
            }

            // With minimized true the method returns without contacting Pandora.
            if (!minimized)
            {
                await _pandoraServiceAdapter.BringToFront();
            }
        }

        public Task ShowUpdateNotification(ToolbarRestartSettings restartSettings)
        {
            Log.Info("Show update notification received. It should be handled on Pandora side");

            return TaskHelper.CompletedTask;
        }

        public bool IsMainWindowEnabled
        {
            get
            {
                Log.Info("Get IsMainWindowEnabled received. It should be handled on Pandora side but not implemented yet");
                return _isMainWindowEnabled;
            }
            set
            {
                Log.Info($"Set IsMainWindowEnabled({value}) received. It should be handled on Pandora side but not implemented yet");
                _isMainWindowEnabled = value;
            }
        }

        /// <summary>
        /// Runs when another instance of the application starts; the args of that instance decide
        /// whether Pandora is raised.
        /// </summary>
        private void ToolbarContextOnNextInstanceStartup(NextInstanceStartupEventArgs nextInstanceStartupEventArgs)
        {
            bool shouldTryBringToForeground;
            try
            {
                // Parsing the other instance's args may throw; any exception counts as not
                // bringing to front.
                var commandLineArguments = new CommandLineArguments(nextInstanceStartupEventArgs.Args);

                // Example: BringToForeground true but the args request minimized-to-tray gives
                // false, so Pandora stays where it is.
                shouldTryBringToForeground = nextInstanceStartupEventArgs.BringToForeground && !commandLineArguments.MinimizedToTray;
            }
            catch (Exception ex)
            {
                Log.Error("Exception while handling next instance opening", ex);
                shouldTryBringToForeground = false;
            }

            if (shouldTryBringToForeground)
            {
                // The handler is synchronous, so the show task is started without awaiting it.
                TaskHelper.IgnoreAwait(ShowMainWindow(false));
            }

            // Reset on every path, including after a failed parse, once this handler has acted on
            // the request.
            nextInstanceStartupEventArgs.BringToForeground = false;
        }
    }
}
