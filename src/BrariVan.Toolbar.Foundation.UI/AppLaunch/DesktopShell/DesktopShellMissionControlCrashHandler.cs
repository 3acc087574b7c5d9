/*
 * Subscribes on Initialize to crashes of mission control's internal components. On a crash it logs
 * the process name and exit code, then asks the user in the background whether to restart. The
 * toolbar restarts only when the user confirms. The same prompt is open to others through
 * IDesktopShellMissionControlRestartService.
 */
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.Model.AppLaunch;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using BrariVan.Toolbar.Foundation.UI.UserMessageService;
using BrariVan.Toolbar.Foundation.UserSettings;
using BrariVan.Toolbar.Model.RestartService;
using Common.Logging;

namespace BrariVan.Toolbar.Foundation.UI.AppLaunch.DesktopShell
{
    /// <summary>
    /// When mission control crashes, asks the user to restart the toolbar and restarts it on
    /// agreement.
    /// </summary>
    internal sealed class DesktopShellMissionControlCrashHandler : IToolbarApplicationService, IDesktopShellMissionControlRestartService
    {
        private static readonly ILog Log = LogManager.GetLogger<DesktopShellMissionControlCrashHandler>();

        private readonly IDesktopShellMissionControl _missionControl;
        private readonly IUserMessageService _userMessageService;
        private readonly IRestartToolbarService _restartToolbarService;

        public DesktopShellMissionControlCrashHandler(IDesktopShellMissionControl missionControl,
            IUserMessageService userMessageService,
            IRestartToolbarService restartToolbarService)
        {
            _missionControl = missionControl;
            _userMessageService = userMessageService;
            _restartToolbarService = restartToolbarService;
        }

        public Task Initialize()
        {
            _missionControl.InternalComponentCrashed += OnCrashed;
            return Task.FromResult(0);
        }

        /// <summary>
        /// True only for the primary button; closing or any other choice counts as a refusal.
        /// </summary>
        public async Task<bool> AskUserToRestart()
        {
            return await _userMessageService.Show(UserMessageType.RestartMissionControlConfirmation).ConfigureAwait(false)
                   == PopupResult.PrimaryButton;
        }

        private void OnCrashed(ComponentCrashInfo crashInfo)
        {
            Log.WarnFormat("{0} crashed with exit code {1}", crashInfo.ProcessName, crashInfo.ExitCode);
            // Fire-and-forget, so the crash event handler returns at once; TaskHelper logs a
            // failure of the prompt or the restart with this message.
            TaskHelper.IgnoreAwait(RestartOnUserConsent(), Log, "Failed to restart after mission control crash");
        }

        private async Task RestartOnUserConsent()
        {
            if (await AskUserToRestart().ConfigureAwait(false))
                await _restartToolbarService.RestartAsync(ShutdownReason.RestartUserConfirmedAfterMissionControlCrashed, false).ConfigureAwait(false);
        }
    }
}
