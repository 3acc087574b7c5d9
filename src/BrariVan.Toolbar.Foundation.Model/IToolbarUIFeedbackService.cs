/*
 * Gathers the toolbar's user-facing actions: logs, support pages, autostart, the password and
 * security-question sites, restart and exit, and session expiry and cutoff. Restart, exit, the
 * autostart check and both Try methods return a bool task. SendLogsWithoutUi is the only method
 * that takes a cancellation token, and it returns a string. Four observable streams report restart
 * needs, shutdown requests, toolbar state and last-login info.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model
{
    public interface IToolbarUIFeedbackService
    {
        Task SendLogs();
        Task<bool> RestartToolbar();
        Task OpenContactInformation();
        void OpenLogsFolder();
        Task OpenSupportMaterials();
        Task OpenSupportChat();
        void OpenConnectivitySettings();
        Task SetAutostartMode(bool enabled);
        Task<bool> IsAutostartEnabled();
        Task<bool> TryOpenChangePasswordSite();
        Task<bool> TryOpenSetSecurityQuestionSite();
        Task ShowMainWindow();
        Task<bool> ExitToolbar();
        Task<string> SendLogsWithoutUi(CancellationToken cancellationToken);

        IObservable<string> ToolbarRestartRequired { get; }
        IObservable<string> ShutdownRequestedEventStream { get; }
        IObservable<ToolbarState> ToolbarStateStream { get; }
        IObservable<AppLastLoginInfo> AppLastLoginStream { get; }
        Task ExpireSession();
        Task PerformSessionCutOff();
        Task<LastLoginInfoDto> GetLastLoginInfo();
        Task<Rectangle> ShowToolbarRestartStateDialog(Rectangle controlRectangle, Rectangle windowRectangle);
    }

    /// <summary>
    /// The explicit values 0 to 2 keep each state's number fixed even if the members are reordered.
    /// </summary>
    public enum ToolbarState
    {
        Normal = 0,
        SessionExpired = 1,
        PerformingSaturdayCutoff = 2
    }
}
