/*
 * Serves as the WPF view model for the toolbar's main window. It holds the child view models the
 * window binds to and exposes commands for logs, the install directory, relogin, cut-off and
 * closing. It also derives display flags (limited mode, no authentication, topmost, strip width)
 * from the toolbar context and its children. Initialize must be called after construction: it
 * starts the children, subscribes to context and topmost events and computes the limited-mode
 * flags once, so until then IsLimitedModeOn and NoAuthentication stay false. Close turns the held
 * keyboard modifiers into a shutdown method, and Dispose disposes MyWindows and detaches the
 * alerts handler.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Extensions;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using BrariVan.Toolbar.Foundation.UI.Services.KeyboardService;
using BrariVan.Toolbar.Model.LogViewer;
using BrariVan.Toolbar.Model.SessionExpiry;
using BrariVan.Toolbar.UI.Screens.MainWindow.FavoriteApps;
using BrariVan.Toolbar.UI.Screens.MainWindow.HelpCentre;
using BrariVan.Toolbar.UI.Screens.MainWindow.Layouts;
using BrariVan.Toolbar.UI.Screens.MainWindow.MyApps2;
using BrariVan.Toolbar.UI.Screens.MainWindow.MyWindows.ViewModel;
using BrariVan.Toolbar.UI.Screens.MainWindow.SearchAutoComplete;
using BrariVan.Toolbar.UI.Screens.MainWindow.Settings;
using BrariVan.Toolbar.UI.Services.SessionExpiry;
using Common.Logging;

namespace BrariVan.Toolbar.UI.Screens.MainWindow
{
    [ManualRegistration]
    class MainWindowViewModel : ViewModelBase, IMainWindowViewModel, IClosePopup, IMainWindowCloseStrategy, IDisposable
    {
        /// <summary>
        /// The Func fields are invoked where they are used (in commands, EnvironmentInfo and
        /// Close), not once at construction, and their results are not kept in fields.
        /// </summary>
        private readonly Func<ILogViewerService> _logViewerServiceFactory;
        private readonly Func<IInstallDirectoryBrowser> _directoryBrowserFactory;
        private readonly Func<IReloginScheduler> _reloginSchedulerFactory;
        private readonly Func<IToolbarVersionProvider> _versionProviderFactory;
        private readonly Func<Foundation.Model.IShutdownService> _shutdownServiceFactory;
        private readonly IKeyboardService _keyboardService;
        private readonly IToolbarContext _toolbarContext;
        private readonly IToolbarCutOffService _toolbarCutOffService;
        private readonly IApplicationDebug _applicationDebug;
        private readonly ITopmostToolbarService _topmostToolbarService;
        private bool _isLimitedModeOn;
        private bool _noAuthentication;
        private bool _forceShutdown;

        /// <summary>
        /// Starting with an empty delegate lets Close invoke ClosePopup without a null check, even
        /// when nothing has subscribed.
        /// </summary>
        public event Action ClosePopup = () => { };

        /// <summary>
        /// Each run of WindowStateCommand pushes the bound window's current state here, and
        /// subscribers read it through the WindowState property.
        /// </summary>
        private readonly Subject<WindowState> _windowStateSubject = new Subject<WindowState>();

        public MainWindowViewModel(
            Func<ILogViewerService> logViewerServiceFactory,
            Func<IInstallDirectoryBrowser> directoryBrowserFactory,
            Func<IReloginScheduler> reloginSchedulerFactory,
            IMyApps2ViewModel myApps2,
            IFavoriteAppsViewModel favoriteApps,
            ISearchBoxViewModel searchBox,
            ICogMenuViewModel cogMenuViewModel,
            IAlertsIndicatorViewModel electronAlertsIndicatorViewModel,
            Func<IToolbarVersionProvider> versionProviderFactory,
            IToolbarContext toolbarContext,
            Func<Foundation.Model.IShutdownService> shutdownServiceFactory,
            IKeyboardService keyboardService,
            IToolbarCutOffService toolbarCutOffService,
            IApplicationDebug applicationDebug,
            MyWindows.ViewModel.IMyWindowsViewModelFactory myWindowsViewModelFactory,
            ITopmostToolbarService topmostToolbarService,
            IFeatureBranchSelectorVewModel featureBranchSelectorVewModel,
            IHelpCentreViewModel helpCentreViewModel,
            ILayoutsViewModel layoutsViewModel,
            INoLayoutFlagProvider noLayoutFlagProvider
            )
        {
            _logViewerServiceFactory = logViewerServiceFactory;
            _directoryBrowserFactory = directoryBrowserFactory;
            _reloginSchedulerFactory = reloginSchedulerFactory;
            _versionProviderFactory = versionProviderFactory;
            _toolbarContext = toolbarContext;
            _shutdownServiceFactory = shutdownServiceFactory;
            _keyboardService = keyboardService;
            _toolbarCutOffService = toolbarCutOffService;
            _applicationDebug = applicationDebug;
            _topmostToolbarService = topmostToolbarService;
            MyApps2 = myApps2;
            // MyWindows is built by a factory here rather than injected, and this class disposes
            // it in Dispose.
            MyWindows = myWindowsViewModelFactory.Create();
            Layouts = layoutsViewModel;
            FavoriteApps = favoriteApps;
            SearchBox = searchBox;
            ElectronAlertsIndicator = electronAlertsIndicatorViewModel;
            CogMenuViewModel = cogMenuViewModel;
            HelpCentreViewModel = helpCentreViewModel;
            FeatureBranchSelectorVewModel = featureBranchSelectorVewModel;

            // Read once into a get-only property, so NoLayout keeps the value the provider had at
            // construction.
            NoLayout = noLayoutFlagProvider.NoLayout;

            OpenLogsCommand = new ActionCommand(OpenLogs);
            OpenInstallDirectoryCommand = new ActionCommand(OpenInstallDirectory);
            WindowStateCommand = new ActionCommand<Window>(w => _windowStateSubject.OnNext(w.WindowState));
            CloseCommand = new ActionCommand(Close);
            ReloginCommand = new ActionCommand(Relogin);
            PerformCutOff = new ActionCommand(CutOff);
            BringAllViewsToFrontCommand = new ActionCommand(BringAllViewsToFront);
        }

        private void BringAllViewsToFront()
        {
            // The cog item is matched on its exact display text. If no item matches,
            // FirstOrDefault returns null, the ?. skips the call and the command does nothing. It
            // runs with ModifierKeys.None.
            var bringAllViewsToFrontCogMenuItem = CogMenuViewModel.CogMenuItems.FirstOrDefault(item => item.Text == "Bring all Views to Front");
            bringAllViewsToFrontCogMenuItem?.Command.Execute(ModifierKeys.None);
        }

        public IMyApps2ViewModel MyApps2 { get; }
        public IMyWindowsViewModel MyWindows { get; }
        public ILayoutsViewModel Layouts { get; }
        public IFavoriteAppsViewModel FavoriteApps { get; }
        public ICogMenuViewModel CogMenuViewModel { get; }
        public IHelpCentreViewModel HelpCentreViewModel { get; }
        public ISearchBoxViewModel SearchBox { get; }
        public IAlertsIndicatorViewModel ElectronAlertsIndicator { get; }
        public IFeatureBranchSelectorVewModel FeatureBranchSelectorVewModel { get; }

        /// <summary>
        /// A selected feature branch name takes the place of the version, and the version provider
        /// is resolved on every read. For example, with no branch, version "1.2" and location
        /// "UAT", the result is "v1.2 | UAT".
        /// </summary>
        public string EnvironmentInfo => "v" + (FeatureBranchSelectorVewModel.CurrentFeatureBranchName ?? _versionProviderFactory().Version) + " | " + _toolbarContext.Location.Name;

        public bool ShowEnvironmentalInfo => !_toolbarContext.Location.IsProduction;

        /// <summary>
        /// Only UpdateLimitedModeProperties sets this, and the equality check stops PropertyChanged
        /// when the value is unchanged.
        /// </summary>
        public bool IsLimitedModeOn
        {
            get => _isLimitedModeOn;
            private set
            {
                if (value == _isLimitedModeOn) return;
                _isLimitedModeOn = value;
                OnPropertyChanged(nameof(IsLimitedModeOn));
            }
        }

        /// <summary>
        /// When true, Close skips the modifier-key checks and requests a force shutdown, unless
        /// shutdown is already in progress.
        /// </summary>
        public bool ForceShutdown
        {
            get => _forceShutdown;
            set
            {
                if (value == _forceShutdown) return;
                _forceShutdown = value;
                OnPropertyChanged(nameof(ForceShutdown));
            }
        }

        public bool NoAuthentication
        {
            get => _noAuthentication;
            private set
            {
                if (value == _noAuthentication) return;
                _noAuthentication = value;
                OnPropertyChanged(nameof(NoAuthentication));
            }
        }

        /// <summary>
        /// Not stored here; the TopMostChanged subscription added in Initialize raises the change
        /// notification.
        /// </summary>
        public bool IsTopmost => _topmostToolbarService.IsTopmost;

        public ICommand OpenLogsCommand { get; }
        public ICommand OpenInstallDirectoryCommand { get; }
        public ICommand WindowStateCommand { get; }
        public ICommand CloseCommand { get; }
        public ICommand ReloginCommand { get; }
        public ICommand PerformCutOff { get; }
        public ICommand BringAllViewsToFrontCommand { get; }
        public IObservable<WindowState> WindowState => _windowStateSubject;
        public bool NoLayout { get; }

        /// <summary>
        /// HelpCentre is awaited before FavoriteApps and the alerts indicator start, and the event
        /// subscriptions are attached only after that await. Each call adds its handlers again.
        /// </summary>
        public async Task Initialize()
        {
            MyApps2.Initialize();
            await HelpCentreViewModel.Initialize();
            FavoriteApps.Initialize();
            ElectronAlertsIndicator.Initialize();
            // Any property change on the alerts indicator re-notifies StripWidth, because the
            // width depends on its Enabled flag.
            ElectronAlertsIndicator.PropertyChanged += HandlePropertyChanged;

            _toolbarContext.ToolbarSafeModeChanged += _ => UpdateLimitedModeProperties();
            _toolbarContext.Authenticated += _ => UpdateLimitedModeProperties();
            _toolbarContext.ComplementarySamlUpdated += _ => UpdateLimitedModeProperties();

            _topmostToolbarService.TopMostChanged += () => OnPropertyChanged(nameof(IsTopmost));

            // The flags are computed once here so they are correct before any context event fires.
            UpdateLimitedModeProperties();
        }

        void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(nameof(StripWidth));
        }

        /// <summary>
        /// NoAuthentication is true whenever SAML authentication is missing. In production-like
        /// locations only that turns limited mode on; elsewhere safe mode also does. For example,
        /// when authenticated with safe mode on, limited mode is on in a non-production-like
        /// location but off in a production-like one.
        /// </summary>
        void UpdateLimitedModeProperties()
        {
            NoAuthentication = !_toolbarContext.AuthenticatedWithSaml;
            if (_toolbarContext.Location.IsProductionLike)
            {
                IsLimitedModeOn = NoAuthentication;
            }
            else
            {
                IsLimitedModeOn = _toolbarContext.IsToolbarSafeModeOn || NoAuthentication;
            }
        }

        void Relogin()
        {
            // The relogin is scheduled five seconds ahead rather than run at once.
            _reloginSchedulerFactory().ScheduleRelogin(TimeSpan.FromSeconds(5));
        }

        void CutOff()
        {
            _toolbarCutOffService.PerformCutOff();
        }

        /// <summary>
        /// The checks run in order. If shutdown is already under way, only the popup closes. Next,
        /// ForceShutdown overrides the keys. Then the exact modifier combination is matched: Ctrl
        /// gives RestartWithoutLayout, Ctrl+Shift gives CleanRestart, Ctrl+Alt gives ForceShutdown,
        /// and Shift+Alt raises a log-off with no shutdown. Any other combination, including none
        /// or Ctrl+Shift+Alt, gives Restart, or ForceShutdown when NoLayout is set.
        /// </summary>
        public void Close()
        {
            if (_toolbarContext.IsShuttingDown)
            {
                Log.Info("Toolbar already is shutting down. Closing main window view");
                ClosePopup();
                return;
            }
            if (ForceShutdown)
            {
                // The returned task is not awaited, so Close returns as soon as the request has
                // started.
                _shutdownServiceFactory().ShutdownWithConfirmationAsync(Foundation.UserSettings.ShutdownReason.ShutdownFromToolbarMainWindowWithKeyModifiers, ShutdownMethod.ForceShutdown);
                return;
            }
            var modifiers = _keyboardService.Modifiers;
            Log.Debug($"{nameof(Close)} method invoked with {modifiers} key modifiers");
            switch (modifiers)
            {
                case ModifierKeys.Control:
                    _shutdownServiceFactory().ShutdownWithConfirmationAsync(Foundation.UserSettings.ShutdownReason.ShutdownFromToolbarMainWindowWithKeyModifiers, ShutdownMethod.RestartWithoutLayout);
                    break;
                case ModifierKeys.Control | ModifierKeys.Shift:
                    _shutdownServiceFactory().ShutdownWithConfirmationAsync(Foundation.UserSettings.ShutdownReason.ShutdownFromToolbarMainWindowWithKeyModifiers, ShutdownMethod.CleanRestart);
                    break;
                case ModifierKeys.Control | ModifierKeys.Alt:
                    _shutdownServiceFactory().ShutdownWithConfirmationAsync(Foundation.UserSettings.ShutdownReason.ShutdownFromToolbarMainWindowWithKeyModifiers, ShutdownMethod.ForceShutdown);
                    break;
                case ModifierKeys.Shift | ModifierKeys.Alt:
                    _applicationDebug.RaiseLogOff();
                    break;
                default:
                    _shutdownServiceFactory().ShutdownWithConfirmationAsync(Foundation.UserSettings.ShutdownReason.ShutdownFromToolbarMainWindowWithKeyModifiers, NoLayout ? ShutdownMethod.ForceShutdown : ShutdownMethod.Restart);
                    break;
            }
        }

        private static readonly ILog Log = LogManager.GetLogger<MainWindowViewModel>();

        /// <summary>
        /// This is recomputed on each read: 591 + 114 + 104 + 100 + 32 = 941, or 973 when the
        /// alerts indicator is enabled.
        /// </summary>
        public int StripWidth
        {
            get
            {
                var stripWidth = 591;
                stripWidth += 114; //help button width
                stripWidth += 104; //cog button width
                stripWidth += 100; //windows button width
                stripWidth += 32; //left buttons margin
                if (ElectronAlertsIndicator.Enabled)
                {
                    stripWidth += 32; //alert indicator width
                }

                return stripWidth;
            }
        }

        void OpenInstallDirectory()
        {
            // Failures are logged and swallowed so that a failed command does not throw into the
            // UI.
            try
            {
                _directoryBrowserFactory().OpenInExplorer();
            }
            catch (Exception e)
            {
                Log.Error($"An error occurred while opening log install directory in windows explorer.", e);
            }
        }

        void OpenLogs()
        {
            // Failures are logged and swallowed in the same way as OpenInstallDirectory.
            try
            {
                _logViewerServiceFactory().OpenLogs();
            }
            catch (Exception e)
            {
                Log.Error($"An error occurred while opening log viewer", e);
            }
        }

        public bool PreventCloseAndMinimize
        {
            get
            {
                // Stays true until the toolbar context reports that it is shutting down, and each
                // read is logged at debug level.
                var result = !_toolbarContext.IsShuttingDown;
                Log.Debug($"Invoke of property {nameof(PreventCloseAndMinimize)}={result}");
                return result;
            }
        }

        /// <summary>
        /// Only MyWindows and the alerts handler are released here.
        /// </summary>
        public void Dispose()
        {
            MyWindows.Dispose();
            ElectronAlertsIndicator.PropertyChanged -= HandlePropertyChanged;
        }
    }
}
