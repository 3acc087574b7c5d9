/*
 * Runs the toolbar's main window lifetime on the main thread. InitializeDeactivated builds the
 * view model and window, shows them minimized and disabled, and hooks the toolbar context, tray
 * icon and automation logger. Initialize then enables the window once and restores its saved size
 * and position. ShowMainWindow restores or minimizes the window, but only for an authenticated
 * session that is not shutting down. Window-state changes and the window's closing are reported to
 * the MIS client on the thread pool. The window and view-model fields are set by
 * InitializeDeactivated and cleared when the window closes; Initialize uses them without a null
 * check, so InitializeDeactivated must complete before it.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using System.Windows;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.DataAccess.Analytic.MISService;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Threading;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using BrariVan.Toolbar.Foundation.UI.Threading;
using BrariVan.Toolbar.Foundation.UI.Windows;
using BrariVan.Toolbar.UI.Screens.MainWindow;
using BrariVan.Toolbar.UI.Services.AutomationLogging;
using BrariVan.Toolbar.UI.Services.TrayIcon;

namespace BrariVan.Toolbar.UI.Framework.MainWindow
{
    [ManualRegistration]
    internal class MainWindowService : IMainWindowStrategy, IMainWindowService, IMainWindowEventsService
    {
        private static readonly ILog Log = LogManager.GetLogger<MainWindowService>();

        private readonly IMainThreadScheduler                                           _mainThreadScheduler;
        private readonly Func<IMainWindowViewModel>                                     _mainWindowViewModelFactory;
        private readonly Func<IDialogService>                                           _dialogServiceFactory;
        private readonly IMainWindowFactory                                             _mainWindowFactory;
        private readonly IToolbarContext                                                _toolbarContext;
        private readonly IMISServiceClient                                              _misServiceClient;
        private readonly Lazy<IWindowSettingsService>                                   _windowSettingsService;
        /// <summary>
        /// Holds the subscription to the view model's WindowState stream. Assigning a new
        /// Disposable disposes the previous one, and setting null in OnMainWindowClosed ends it.
        /// </summary>
        private readonly SerialDisposable                                               _windowStateSubscription = new SerialDisposable();
        private readonly IToolbarTrayIconService                                        _toolbarTrayIconService;
        private readonly IAutomationLogger                                              _automationLogger;
        private readonly ICommandLineArguments                                          _commandLineArguments;

        private IMainWindowViewModel                                                    _currentMainWindowViewModel;
        private IMainWindow                                                             _currentMainWindow;

        private bool                                                                    _initialized;
        /// <summary>
        /// Enabled value requested while no window exists. Initialize applies it, and falls back to
        /// true when nothing was requested.
        /// </summary>
        private bool?                                                                   _initialEnabledValue;

        /// <summary>
        /// The events start with empty handlers, so raising them without subscribers does not throw
        /// a NullReferenceException.
        /// </summary>
        public event Action MainWindowInitialized = () => { };
        private event Action MainWindowOpened = () => { };
        public event Action MainWindowCloseRequired = () => { };

        public MainWindowService(
            Func<IDialogService>                    dialogServiceFactory,
            Func<IMainWindowViewModel>              mainWindowViewModelFactory,
            IMainWindowFactory                      mainWindowFactory,
            IMainThreadScheduler                    mainThreadScheduler,
            IToolbarContext                         toolbarContext,
            IMISServiceClient                       misServiceClient,
            Lazy<IWindowSettingsService>            windowSettingsService,
            IToolbarTrayIconService                 toolbarTrayIconService,
            IAutomationLogger                       automationLogger,
            ICommandLineArguments                   commandLineArguments)
        {
            _dialogServiceFactory                   = dialogServiceFactory;
            _mainWindowFactory                      = mainWindowFactory;
            _mainWindowViewModelFactory             = mainWindowViewModelFactory;
            _mainThreadScheduler                    = mainThreadScheduler;
            _toolbarContext                         = toolbarContext;
            _misServiceClient                       = misServiceClient;
            _windowSettingsService                  = windowSettingsService;
            _toolbarTrayIconService                 = toolbarTrayIconService;
            _automationLogger                       = automationLogger;
            _commandLineArguments                   = commandLineArguments;
        }

        public bool IsMainWindowEnabled
        {
            get
            {
                // The field is copied to a local so the null check and the marshalled lambda use
                // the same instance, even if OnMainWindowClosed clears the field meanwhile.
                var mainWindow = _currentMainWindow;
                // Returns false when there is no window; otherwise reads IsEnabled synchronously
                // on the main thread.
                return    mainWindow != null
                       && _mainThreadScheduler.Invoke(() => mainWindow.IsEnabled);
            }

            set
            {
                var mainWindow = _currentMainWindow;

                if (mainWindow != null)
                {
                    _mainThreadScheduler.Invoke(() =>
                                                {
                                                    Log.Info($"MainWindow.IsEnabled={value}");
                                                    mainWindow.IsEnabled = value;
                                                });
                }
                else
                {
                    // For example, setting false before InitializeDeactivated runs makes
                    // Initialize leave the window disabled.
                    _initialEnabledValue = value;
                }
            }
        }

        public async Task InitializeDeactivated()
        {
            await _mainThreadScheduler.InvokeAsync(
                async () =>
                {
                    _toolbarContext.NextInstanceStartup += ToolbarContextOnNextInstanceStartup;
                    // On shutdown, CloseMainWindow is passed to the registration callback that the
                    // context supplies.
                    _toolbarContext.ToolbarShuttingDown += registerOperation => registerOperation(CloseMainWindow);

                    _currentMainWindowViewModel         = _mainWindowViewModelFactory();
                    _currentMainWindow                  = _mainWindowFactory.CreateMainWindow(_currentMainWindowViewModel);
                    _currentMainWindow.Closed          += OnMainWindowClosed;
                    // The window starts minimized and disabled. Initialize later enables it and
                    // picks its final state.
                    _currentMainWindow.WindowState      = WindowState.Minimized;
                    _currentMainWindow.IsEnabled        = false;

                    Log.Debug("Initializing view model");
                    // The view model is initialized before its ClosePopup and WindowState are
                    // subscribed and before the window is shown.
                    await _currentMainWindowViewModel.Initialize();

                    _currentMainWindowViewModel.ClosePopup += OnMainWindowCloseRequired;
                    _windowStateSubscription.Disposable     = _currentMainWindowViewModel.WindowState
                                                                                   .Subscribe(MainWindowStateChanged);

                    var dialogService                       = _dialogServiceFactory();

                    Log.Debug("Showing Toolbar UI in inactive state");
                    dialogService.ShowMainWindowInactive(_currentMainWindowViewModel, _currentMainWindow);

                    MainWindowOpened();

                    // The tray icon service and the automation logger receive this service only
                    // after the window has been shown.
                    _toolbarTrayIconService.Initialize(this);
                    _automationLogger      .Initialize(this);

                    Log.InfoFormat("Main window opened in inactive state");
                }).ConfigureAwait(false);
        }

        public Task Initialize()
        {
            return _mainThreadScheduler.InvokeAsync(
                async () =>
                {
                    // Initialize is a no-op after one full run. The flag is checked and set on the
                    // main thread.
                    if (_initialized)
                    {
                        return;
                    }

                    Log.Info("Enabling MainWindow");

                    _currentMainWindow.IsEnabled = _initialEnabledValue ?? true;

                    Log.Info("Attaching WindowSettingsService to MainWindow");
                    // Attach returns a flag that decides below whether the state is forced to
                    // Normal; the key is the view model's full type name.
                    var maximized = await _windowSettingsService.Value.Attach(_currentMainWindow,
                                                                              _currentMainWindowViewModel.GetType().FullName,
                                                                              WindowSaveOptions.Size | WindowSaveOptions.Position);

                    // The minimized-to-tray argument wins. Otherwise the window becomes Normal
                    // unless Attach returned true, in which case the state is left unchanged here.
                    if (_commandLineArguments.MinimizedToTray)
                    {
                        _currentMainWindow.WindowState = WindowState.Minimized;
                    }
                    else if (!maximized)
                    {
                        _currentMainWindow.WindowState = WindowState.Normal;
                    }

                    MainWindowInitialized();
                    Log.Info("MainWindow successfully initialized");
                    // The flag is set last, so ShowMainWindow does nothing until initialization
                    // has finished.
                    _initialized = true;
                });
        }

        public Task ShowMainWindow(bool minimized = false)
        {
            return _mainThreadScheduler.InvokeAsync(
                () =>
                {
                    // Requests are dropped silently before initialization, without authentication,
                    // or during shutdown.
                    if (!_initialized || !_toolbarContext.IsAuthenticated || _toolbarContext.IsShuttingDown)
                    {
                        return;
                    }

                    // A minimize request only changes the state if the window is not already
                    // minimized, and it never activates the window.
                    if (minimized)
                    {
                        if (_currentMainWindow.WindowState == WindowState.Minimized)
                        {
                            return;
                        }

                        _currentMainWindow.WindowState = WindowState.Minimized;
                        return;
                    }

                    // A full show always sets Normal, not Maximized, before activating.
                    _currentMainWindow.WindowState = WindowState.Normal;
                    _currentMainWindow.Activate();
                });
        }

        public Task CloseMainWindow()
        {
            Log.Debug("Invoke of CloseMainWindow. Will schedule closing on main thread");
            return _mainThreadScheduler.InvokeAsync(
                () =>
                {
                    // After the window has closed the view model is null, so repeated calls only
                    // log and return.
                    if (_currentMainWindowViewModel == null)
                    {
                        Log.Info("There is no main window for closing");
                        return;
                    }

                    Log.Info("Closing main window");
                    _currentMainWindowViewModel.Close();
                });
        }

        /// <summary>
        /// Handles a second launch of the toolbar. The window is activated only when the event asks
        /// for the foreground and the new arguments do not request minimized-to-tray. Any parsing
        /// exception falls back to minimizing.
        /// </summary>
        private void ToolbarContextOnNextInstanceStartup(NextInstanceStartupEventArgs nextInstanceStartupEventArgs)
        {
            bool activateWindow;

            try
            {
                var commandLine           = new CommandLineArguments(nextInstanceStartupEventArgs.Args);
                activateWindow            = nextInstanceStartupEventArgs.BringToForeground && !commandLine.MinimizedToTray;
            }
            catch (Exception e)
            {
                Log.Error("Exception while handling next instance opening", e);
                activateWindow            = false;
            }

            // The returned task is not awaited; ShowMainWindow's own checks still apply.
            ShowMainWindow(minimized: !activateWindow);

            nextInstanceStartupEventArgs.BringToForeground = false;
        }

        private void MainWindowStateChanged(WindowState state)
        {
            // Ignores state notifications that arrive after the window has closed.
            if (_currentMainWindowViewModel == null)
            {
                return;
            }

            switch (state)
            {
                // Normal and Maximized both count as Maximized for analytics.
                case WindowState.Normal:
                case WindowState.Maximized:
                    SendToolbarStateMisEventSafe(ToolbarWindowState.Maximized);
                    break;
                case WindowState.Minimized:
                    SendToolbarStateMisEventSafe(ToolbarWindowState.Minimized);
                    break;
            }
        }

        /// <summary>
        /// Forwards the view model's ClosePopup to MainWindowCloseRequired subscribers, unless the
        /// window has already closed.
        /// </summary>
        private void OnMainWindowCloseRequired()
        {
            if (_currentMainWindowViewModel == null)
            {
                return;
            }

            MainWindowCloseRequired();
        }

        /// <summary>
        /// Unhooks both handlers, clears the window and view-model references and ends the state
        /// subscription, then reports MinimizedToTray. After this, IsMainWindowEnabled returns
        /// false and its setter stores into _initialEnabledValue.
        /// </summary>
        private void OnMainWindowClosed(object sender, EventArgs eventArgs)
        {
            _currentMainWindowViewModel.ClosePopup -= OnMainWindowCloseRequired;
            _currentMainWindowViewModel             = null;

            _currentMainWindow.Closed              -= OnMainWindowClosed;
            _currentMainWindow                      = null;

            _windowStateSubscription.Disposable     = null;

            SendToolbarStateMisEventSafe(ToolbarWindowState.MinimizedToTray);
        }

        private void SendToolbarStateMisEventSafe(ToolbarWindowState state)
        {
            // Fire-and-forget: the MIS call runs on the thread pool, and the task goes to
            // IgnoreAwait with the log and a message naming the state; callers never wait on it.
            TaskHelper
                .ScheduleOnThreadPool(() => _misServiceClient.RegisterToolbarWindowStateEvent(state))
                .IgnoreAwait(Log, "Exception during sending toolbar state MIS event with state {0}", state);
        }
    }
}
