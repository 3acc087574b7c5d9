/*
 * Keeps the tray icon in step with the toolbar's life cycle. It creates the icon once the main
 * window is initialized and updates the tooltip on authentication. It also shows toasts when the
 * window is closed while signed in, for last-login times, on leaving safe mode and for downloaded
 * updates. Initialize must be called first: it subscribes every handler and stores the matching
 * unsubscriptions in a disposable that Dispose runs once. Handlers return silently while TrayIcon
 * is null, which covers the time before creation and after ClearTrayIcon.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.ContactSupport;
using BrariVan.Toolbar.Foundation.Model.RunningApplication;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.Common;
using BrariVan.Toolbar.Model.ToolbarUpdater;
using BrariVan.Toolbar.UI.Framework.MainWindow;

namespace BrariVan.Toolbar.UI.Services.TrayIcon;

[ManualRegistration]
public class ToolbarTrayIconService : IToolbarTrayIconService, IDisposable
{
    private readonly IToolbarTrayIconFactory _toolbarTrayIconFactory;
    private readonly Func<ISupportService> _supportServiceFactory;
    private readonly IToolbarContext _toolbarContext;
    private readonly IRunningApplicationRepository _runningApplicationRepository;
    private readonly IBackgroundUpdateNotifications _toolbarUpdateNotifications;

    /// <summary>
    /// Set by ToolbarMainWindowInitialized and cleared by ClearTrayIcon; handlers check it, or copy
    /// it to a local, before use.
    /// </summary>
    private ITrayIconController? TrayIcon { get; set; }
    private IDisposable? _disposable;
    /// <summary>
    /// True once the still-running toast has been shown; reset when the session is invalidated, so
    /// each session gets that toast at most once.
    /// </summary>
    private bool _shownInThisSession;

    public ToolbarTrayIconService(IToolbarContext toolbarContext,
                                  IToolbarTrayIconFactory toolbarTrayIconFactory,
                                  Func<ISupportService> supportServiceFactory,
                                  IRunningApplicationRepository runningApplicationRepository,
                                  IBackgroundUpdateNotifications toolbarUpdateNotifications)
    {
        _toolbarContext = toolbarContext;
        _toolbarTrayIconFactory = toolbarTrayIconFactory;
        _supportServiceFactory = supportServiceFactory;
        _runningApplicationRepository = runningApplicationRepository;
        _toolbarUpdateNotifications = toolbarUpdateNotifications;
    }

    public void Initialize(IMainWindowEventsService mainWindowEvents)
    {
        mainWindowEvents.MainWindowInitialized += ToolbarMainWindowInitialized;
        mainWindowEvents.MainWindowCloseRequired += ToolbarMainWindowCloseRequired;
        // The lambdas are kept in locals so that the same delegate instances can be removed in the
        // disposable below; a new lambda there would not match the subscribed one.
        Action<RegisterAsyncOperation> shutdownHandler = _ => ClearTrayIcon();
        _toolbarContext.ToolbarShuttingDown += shutdownHandler;
        _toolbarContext.SessionInvalidated += SessionInvalidated;
        _toolbarContext.ToolbarSafeModeChanged += ToolbarContextOnSafeModeChanged;
        // Interactive authentication updates the tooltip and shows a toast, while background
        // authentication only updates the tooltip.
        Action<ISession?> updateTrayTooltipWithToast = session => UpdateTrayIcon(session, true);
        _toolbarContext.Authenticated += updateTrayTooltipWithToast;
        Action<ISession?> updateTrayTooltipWithoutToast = session => UpdateTrayIcon(session, false);
        _toolbarContext.AuthenticatedInBackground += updateTrayTooltipWithoutToast;
        _runningApplicationRepository.RunningApplicationStateChanged += OnRunningApplicationStateChanged;
        _toolbarUpdateNotifications.RestartRequired += OnBackgroundUpdateDownloaded;
        _disposable = new ActionDisposable(() =>
        {
            mainWindowEvents.MainWindowInitialized -= ToolbarMainWindowInitialized;
            mainWindowEvents.MainWindowCloseRequired -= ToolbarMainWindowCloseRequired;
            _toolbarContext.ToolbarShuttingDown -= shutdownHandler;
            _toolbarContext.SessionInvalidated -= SessionInvalidated;
            _toolbarContext.ToolbarSafeModeChanged -= ToolbarContextOnSafeModeChanged;
            _toolbarContext.Authenticated -= updateTrayTooltipWithToast;
            _toolbarContext.AuthenticatedInBackground -= updateTrayTooltipWithoutToast;
            _runningApplicationRepository.RunningApplicationStateChanged -= OnRunningApplicationStateChanged;
            _toolbarUpdateNotifications.RestartRequired -= OnBackgroundUpdateDownloaded;
            // Disposing also closes the icon, the same cleanup the shutdown handler performs.
            ClearTrayIcon();
        });
    }

    private void OnBackgroundUpdateDownloaded(ToolbarRestartSettings toolbarRestartSettings)
    {
        if (TrayIcon == null)
        {
            return;
        }

        // The toast task is not awaited; the handler returns as soon as the toast is queued.
        TrayIcon.Toast(
            "Toolbar is ready for update",
            $"Toolbar version {toolbarRestartSettings.NewManifestVersion} is downloaded successfully. After restart Toolbar will update automatically.");
    }

    private async void ToolbarMainWindowCloseRequired()
    {
        // Nothing is shown when closing during shutdown or session invalidation, or while signed
        // out.
        if (_toolbarContext.IsShuttingDown || _toolbarContext.IsSessionInvalidating)
        {
            return;
        }

        if (!_toolbarContext.IsAuthenticated)
        {
            return;
        }

        if (_shownInThisSession)
        {
            return;
        }

        // TrayIcon is only set after the main window is initialized; nothing is shown before that.
        var trayIcon = TrayIcon;
        if (trayIcon == null)
        {
            return;
        }

        // The flag is set before awaiting, so a second close request during the toast does not
        // queue another one.
        _shownInThisSession = true;

        await trayIcon.Toast("LanriTia is still running",
                             $"Double click the tray icon to open the LanriTia");
    }

    /// <summary>
    /// Runs as async void, so the catch below is where failures from the tooltip and toast calls
    /// are logged.
    /// </summary>
    private async void UpdateTrayIcon(ISession? session, bool showToast)
    {
        if (TrayIcon == null)
        {
            return;
        }

        try
        {
            // Non-production locations add their name to the header, for example "LanriTia
            // (UAT)" for a location named UAT.
            string toolTipHeader = _toolbarContext.Location.IsProductionLike
                ? "LanriTia"
                : $"LanriTia ({_toolbarContext.Location.Name})";

            // The tooltip has three shapes: the header alone without a session, the header plus
            // the masked login when there is no last-login time, and the header, login and
            // last-login line otherwise.
            if (session == null)
            {
                await TrayIcon.SetToolTip(toolTipHeader);
                return;
            }

            if (session.LastLoginTimeUtc == null)
            {
                await TrayIcon.SetToolTip(
                    $"{toolTipHeader}\r\n\r\nLogged in as {WebssoIdMasker.MaskWebSsoId(session.UserLogin)}");
                if (showToast)
                {
                    // This overload uses the controller's default title.
                    await TrayIcon.Toast($"Logged in as {WebssoIdMasker.MaskWebSsoId(session.UserLogin)}");
                }
            }
            else
            {
                string lastLoginTime = LastLoginTimeFormatter.FormatDateTime(session.LastLoginTimeUtc.Value);
                string bodyText =
                    $"{toolTipHeader}\r\n\r\nLogged in as {WebssoIdMasker.MaskWebSsoId(session.UserLogin)}\r\nLast login was {lastLoginTime}";
                await TrayIcon.SetToolTip(bodyText);
                if (showToast)
                {
                    // With a last-login time, the toast is the last-login toast under a fixed
                    // application name, and clicking it can open contact details.
                    await ShowLastLoginToast("Autobahn", session.LastLoginTimeUtc.Value);
                }
            }
        }
        catch (Exception ex)
        {
            Log.Error("Toast for login failed", ex);
        }
    }

    private void OnRunningApplicationStateChanged(IApplicationRunningState appState, ApplicationStateChangedArgs args)
    {
        DateTimeOffset? lastLoginTime = appState.Launchable.LastLoginTime;
        // A toast is shown only when the application has just entered Running, has a last-login
        // time and asks for it to be shown; a transition to any other state shows nothing.
        bool shouldShowLastLogin = args.NewState == ApplicationState.Running &&
                                   lastLoginTime.HasValue &&
                                   appState.Launchable.ShowLastLoginTime;

        if (shouldShowLastLogin)
        {
            // Display the last login time as a tray icon notification
            string displayName = appState.Launchable.DisplayName;
            // The toast is started without awaiting and handed to IgnoreAwait with the logger and
            // a message, so the event handler returns at once.
            TaskHelper.IgnoreAwait(ShowLastLoginToast(displayName, lastLoginTime!.Value),
                                   Log, "Cannot show last login toast");
        }
    }

    private async Task ShowLastLoginToast(string app, DateTimeOffset lastLoginTimeUtc)
    {
        // The login shown in the body comes from the current session, not from the running
        // application.
        ISession? session = _toolbarContext.Session;
        if (session == null)
        {
            Log.Warn("Cannot show last login - session in null");
            return;
        }

        Log.InfoFormat("Showing tray icon for {0}", app);
        string bodyText = $"{LastLoginTimeFormatter.FormatDateTime(lastLoginTimeUtc)}\r\n" +
                          $"{WebssoIdMasker.MaskWebSsoId(session.UserLogin)}\r\n\r\n" +
                          "If it is not the time of your last login to Autobahn, please \r\n" +
                          "contact a DB Support Representative in your region.";

        // TrayIcon is copied to a local so a concurrent ClearTrayIcon cannot null it between the
        // check and the call.
        var trayIcon = TrayIcon;
        if (trayIcon != null)
        {
            ToastResult toastResult = await trayIcon.Toast($"Last Login to {app}", bodyText);
            Log.InfoFormat("User {0} on the {1} tray icon", toastResult, app);
            // Clicking the toast opens contact details, using a support service obtained from the
            // factory on each click.
            if (toastResult == ToastResult.Clicked)
            {
                await _supportServiceFactory().OpenContactDetailsAsync();
            }
        }
        else
        {
            Log.Warn("Cannot show last login - tray icon in null");
        }
    }

    private void ToolbarMainWindowInitialized()
    {
        // Creation is scheduled on the main context, and the continuation checks the task's status
        // itself, so it handles success, cancellation and faulted creation.
        TaskHelper.ContinueWithOnThreadPool(TaskHelper.ScheduleInMainContext(async () =>
        {
            TrayIcon = await _toolbarTrayIconFactory.GetOrCreate();
            Log.InfoFormat("Tray icon created");
        }), task =>
        {
            if (task.Status != TaskStatus.RanToCompletion)
            {
                // It is completed but not sucess. Let's see what happened
                if (task.IsCanceled)
                {
                    Log.Error("Initialization cancelled");
                }

                if (task.IsFaulted)
                {
                    TaskHelper.IgnoreAwait(
                        TaskHelper.LogAndIgnoreExceptions(task, Log, "Failed to initialize"));
                }
            }

            // The current session is applied even after a failure; UpdateTrayIcon then returns
            // early if no icon was set.
            if (_toolbarContext?.Session != null)
            {
                UpdateTrayIcon(_toolbarContext.Session, true);
            }
        });
    }

    private void ClearTrayIcon()
    {
        // The null check and reset make repeated calls, such as shutdown followed by Dispose, do
        // nothing after the first.
        if (TrayIcon != null)
        {
            Log.InfoFormat("Clearing tray icon");
            TrayIcon.Close();
            TrayIcon = null;
        }
    }

    private void SessionInvalidated(ISession session, RegisterAsyncOperation shutdownOperation)
    {
        // Only the once-per-session flag is reset; the icon stays.
        _shownInThisSession = false;
    }

    private void ToolbarContextOnSafeModeChanged(bool isToolbarSafeModeOn)
    {
        // Only the switch out of safe mode is announced; entering it shows nothing.
        if (!isToolbarSafeModeOn && TrayIcon != null)
        {
            TrayIcon.Toast("LanriTia entered full mode",
                           $"Authentication service has been restored. LanriTia has switched back to full featured mode");
        }
    }

    #region IDisposable

    public void Dispose()
    {
        // Exchange takes the disposable out atomically, so a second or concurrent Dispose finds
        // null and does nothing; without Initialize there is nothing to dispose.
        Interlocked.Exchange(ref _disposable, null)?.Dispose();
    }

    #endregion

    private static readonly global::Common.Logging.ILog Log = global::Common.Logging.LogManager.GetLogger<ToolbarTrayIconService>();
}
