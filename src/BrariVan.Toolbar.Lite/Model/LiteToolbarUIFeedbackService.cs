/*
 * Implements the toolbar UI feedback service so that nearly every action only logs a warning and
 * then returns a completed task, false, null or an empty rectangle, giving callers a neutral
 * result instead of an exception. All four event streams are empty, so subscribers get completion
 * and never a value. GetLastLoginInfo is the one member that does real work: it reads the current
 * session and location from the toolbar context. That context is resolved lazily, on first use
 * rather than at construction.
 */
using System;
using System.Drawing;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Authentication;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.ToolbarContext;

namespace BrariVan.Toolbar.Lite.Model;

internal class LiteToolbarUIFeedbackService : IToolbarUIFeedbackService
{
    private static readonly ILog Log = LogManager.GetLogger<LiteToolbarUIFeedbackService>();

    /// <summary>
    /// Lazy, so the context is resolved only when GetLastLoginInfo first reads it; no other member
    /// touches it.
    /// </summary>
    private readonly Lazy<IToolbarContext> _toolbarContext;

    public LiteToolbarUIFeedbackService(Lazy<IToolbarContext> toolbarContext)
    {
        _toolbarContext = toolbarContext;
    }

    /// <summary>
    /// Observable.Empty completes as soon as it is subscribed to and emits nothing, so subscribers
    /// to this stream and the three below never see a restart, shutdown, state or login event.
    /// </summary>
    public IObservable<string> ToolbarRestartRequired { get; } = Observable.Empty<string>();

    public IObservable<string> ShutdownRequestedEventStream { get; } = Observable.Empty<string>();

    public IObservable<ToolbarState> ToolbarStateStream { get; } = Observable.Empty<ToolbarState>();

    public IObservable<AppLastLoginInfo> AppLastLoginStream { get; } = Observable.Empty<AppLastLoginInfo>();

    public Task SendLogs()
    {
        Log.Warn("Send logs should not be executed from NG Lite");
        return TaskHelper.CompletedTask;
    }

    public Task<bool> RestartToolbar()
    {
        Log.Warn("Restart can't be executed from NG Lite");
        // False tells callers the restart was not performed.
        return Task.FromResult(false);
    }

    public Task OpenContactInformation()
    {
        Log.Warn("Contact information can't be opened from NG Lite");
        return TaskHelper.CompletedTask;
    }

    public void OpenLogsFolder()
    {
        Log.Warn("Logs folder can't be opened from NG Lite");
    }

    public Task OpenSupportMaterials()
    {
        Log.Warn("Support material can't opened from NG Lite");
        return TaskHelper.CompletedTask;
    }

    public Task OpenSupportChat()
    {
        Log.Warn("Support chat can't opened from NG Lite");
        return TaskHelper.CompletedTask;
    }

    public void OpenConnectivitySettings()
    {
        Log.Warn("Connectivity settings can't opened from NG Lite");
    }

    public Task SetAutostartMode(bool enabled)
    {
        Log.Warn("Autostart mode can't be changed from NG Lite");
        return TaskHelper.CompletedTask;
    }

    public Task<bool> IsAutostartEnabled()
    {
        Log.Warn("LanriTia autostart mode is not accessible from NG Lite");
        return Task.FromResult(false);
    }

    public Task<bool> TryOpenChangePasswordSite()
    {
        Log.Warn("LanriTia can't open change password site from NG Lite");
        return Task.FromResult(false);
    }

    public Task<bool> TryOpenSetSecurityQuestionSite()
    {
        Log.Warn("LanriTia can't open set security question site from NG Lite");
        return Task.FromResult(false);
    }

    public Task ShowMainWindow()
    {
        Log.Warn("LanriTia can't show main window from NG Lite");
        return TaskHelper.CompletedTask;
    }

    public Task<bool> ExitToolbar()
    {
        Log.Warn("LanriTia can't exit from NG Lite");
        return Task.FromResult(false);
    }

    public Task<string> SendLogsWithoutUi(CancellationToken cancellationToken)
    {
        Log.Warn("LanriTia can't send logs from NG Lite'");
        // Returns a null string instead of a result from sending logs, so callers must handle
        // null.
        return Task.FromResult<string>(null);
    }

    public Task ExpireSession()
    {
        Log.Warn("LanriTia can't expire session from NG Lite");
        return TaskHelper.CompletedTask;
    }

    public Task PerformSessionCutOff()
    {
        Log.Warn("LanriTia can't perform CutOff from NG Lite");
        return TaskHelper.CompletedTask;
    }

    /// <summary>
    /// Login and last-login time are both null when the context has no session; the location name
    /// is read straight from the context's Location.
    /// </summary>
    public Task<LastLoginInfoDto> GetLastLoginInfo()
    {
        var toolbarContext = _toolbarContext.Value;
        var lastLoginTime = toolbarContext.Session?.LastLoginTimeUtc;
        var login = toolbarContext.Session?.UserLogin;
        var location = toolbarContext.Location.Name;

        return Task.FromResult(new LastLoginInfoDto(login, lastLoginTime, location));
    }

    public Task<Rectangle> ShowToolbarRestartStateDialog(Rectangle controlRectangle, Rectangle windowRectangle)
    {
        Log.Warn("LanriTia change position of restart state dialog from NG Lite");
        // Rectangle.Empty has zero position and size; it is returned in place of a computed dialog
        // rectangle.
        return Task.FromResult(Rectangle.Empty);
    }
}
