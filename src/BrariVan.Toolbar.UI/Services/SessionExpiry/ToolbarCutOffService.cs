/*
 * Runs the cut-off sequence once per process. The first PerformCutOff call fires the one-shot
 * event, which also backs CutOffHappened, so subscribers such as SessionExpiryService are
 * notified. It then locks the main window and running windows, invalidates the session in cut-off
 * mode and asks for a layout. The chosen layout is stored, and shutdown or restart is started
 * without awaiting it. The UI is unlocked in a finally block, so it is re-enabled even if
 * invalidation or the dialog throws.
 */
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Events;
using BrariVan.Toolbar.Foundation.UI.Dialogs.LayoutSelection;
using BrariVan.Toolbar.Foundation.UI.Shutdown;
using BrariVan.Toolbar.Foundation.UI.UserMessageService;
using BrariVan.Toolbar.Foundation.UserSettings;
using BrariVan.Toolbar.Model.RestartService;
using System;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.UI.Framework.MainWindow;
using BrariVan.Toolbar.Model;

namespace BrariVan.Toolbar.UI.Services.SessionExpiry
{
    /// <summary>
    /// Performs the weekly cut-off once per process: it ends the session, asks for a layout, then
    /// restarts with that layout or closes.
    /// </summary>
    [ManualRegistration]
    internal class ToolbarCutOffService : IToolbarCutOffService
    {
        /// <summary>
        /// The two outcomes that ShowCutOffDialog reduces the layout dialog to; PerformShutdown
        /// branches only on this value.
        /// </summary>
        private enum CutOffDialogResult
        {
            Close,
            Restart
        }

        private static readonly ILog Log = LogManager.GetLogger<ToolbarCutOffService>();

        private readonly IRestartToolbarService _restartToolbarService;
        private readonly ILayoutSelectionDialogFactory _layoutSelectionDialogFactory;
        private readonly IApplicationLaunchSettingProvider _applicationLaunchSettingProvider;
        private readonly IUserMessageService _userMessageService;
        private readonly IShutdownService _shutdownService;
        private readonly IToolbarContextWriter _toolbarContextWriter;
        /// <summary>
        /// The main window and workspace services are used only by LockUi and UnlockUi.
        /// </summary>
        private readonly IMainWindowService _mainWindowService;
        private readonly IWorkspaceManager _workspaceManager;
        /// <summary>
        /// A one-shot event, so CutOffHappened fires at most once and guards PerformCutOff against
        /// reentry.
        /// </summary>
        private readonly OneShotEvent _cutOffHappened = new OneShotEvent();

        /// <summary>
        /// Only stores its dependencies; no event subscriptions or other work happen at
        /// construction.
        /// </summary>
        public ToolbarCutOffService(
            IRestartToolbarService restartToolbarService,
            ILayoutSelectionDialogFactory layoutSelectionDialogFactory,
            IApplicationLaunchSettingProvider applicationLaunchSettingProvider,
            IUserMessageService userMessageService,
            IShutdownService shutdownService,
            IToolbarContextWriter toolbarContextWriter,
            IMainWindowService mainWindowService,
            IWorkspaceManager workspaceManager)
        {
            _restartToolbarService = restartToolbarService;
            _layoutSelectionDialogFactory = layoutSelectionDialogFactory;
            _applicationLaunchSettingProvider = applicationLaunchSettingProvider;
            _userMessageService = userMessageService;
            _shutdownService = shutdownService;
            _toolbarContextWriter = toolbarContextWriter;
            _mainWindowService = mainWindowService;
            _workspaceManager = workspaceManager;
        }

        /// <summary>
        /// Handlers are kept on the one-shot event, not in a field here. SessionExpiryService adds
        /// one handler for its whole lifetime and another for each open expiry dialog.
        /// </summary>
        public event Action CutOffHappened
        {
            add { _cutOffHappened.Fired += value; }
            remove { _cutOffHappened.Fired -= value; }
        }

        public async Task PerformCutOff()
        {
            Log.InfoFormat("Performing cut off...");
            // Only the first call proceeds. A later call logs a warning and returns without
            // locking the UI.
            if (!_cutOffHappened.TryFire())
            {
                Log.Warn("Trying to Perform CutOff more than one time");
                return;
            }

            LockUi();
            
            try
            {
                // Passing cutoff: true separates this invalidation from the session-expiry path,
                // which passes false.
                await InvalidateSession();

                // If invalidation or the dialog throws, no shutdown or restart is started. TryFire
                // has already been consumed, so a later PerformCutOff call will not retry.
                CutOffDialogResult dialogResult = await ShowCutOffDialog();

                // Shutdown is fire-and-forget, so the finally block unlocks the UI without waiting
                // for it. Its exceptions are logged rather than lost.
                TaskHelper.IgnoreAwait(TaskHelper.LogAndIgnoreExceptions(
                    PerformShutdown(dialogResult),
                    Log,
                    "Exception while shutting down on saturday cut-off"));
            }
            finally
            {
                // This runs while the fire-and-forget shutdown or restart may still be in
                // progress.
                UnlockUi();
            }
        }

        /// <summary>
        /// Failures are logged and swallowed, so a window that cannot be disabled does not stop the
        /// cut-off.
        /// </summary>
        private void LockUi()
        {
            try
            {
                _mainWindowService.IsMainWindowEnabled = false;
                _workspaceManager.SetRunningWindowsEnabledState(false);
            }
            catch (Exception ex)
            {
                Log.Error("Failed to LockUi", ex);
            }
        }

        /// <summary>
        /// Swallowing errors here keeps the finally block from replacing an exception that is
        /// already propagating from the try block.
        /// </summary>
        private void UnlockUi()
        {
            try
            {
                _mainWindowService.IsMainWindowEnabled = true;
                _workspaceManager.SetRunningWindowsEnabledState(true);
            }
            catch (Exception ex)
            {
                Log.Error("Failed to UnlockUi", ex);
            }
        }

        private async Task InvalidateSession()
        {
            Log.Debug("Invalidating session");
            await _toolbarContextWriter.InvalidateSession(cutoff: true);
            Log.Debug("Session invalidated");
        }

        private async Task<CutOffDialogResult> ShowCutOffDialog()
        {
            //we should show a message dialog
            LayoutSelectionDialogResult result = await _layoutSelectionDialogFactory.ShowCutOffDialog();

            // just to be safe
            result = result ?? new LayoutSelectionDialogResult(LayoutSelectionDialogAction.SelectSavedLayout);

            // Any non-cancel choice is saved as the layout for the next launch and causes a
            // restart. A null dialog result is treated as restoring the default layout, so it also
            // restarts. Only Cancel closes.
            if (result.Action != LayoutSelectionDialogAction.CloseWindow)
            {
                // The action and the layout id are awaited in turn, so both writes finish before
                // Restart is returned and PerformShutdown can begin.
                await _applicationLaunchSettingProvider.PreselectLayoutForNextLaunch(result.Action.ToSelectionResult());
                await _applicationLaunchSettingProvider.PreselectLayoutIdForNextLaunch(result.LayoutId);

                return CutOffDialogResult.Restart;
            }

            return CutOffDialogResult.Close;
        }

        private async Task PerformShutdown(CutOffDialogResult dialogResult)
        {
            // Only Close takes the confirmed standard shutdown; Restart goes to the else branch.
            if (dialogResult == CutOffDialogResult.Close)
            {
                Log.Debug("User chose to close Toolbar. Shutting down...");
                await _shutdownService.ShutdownWithConfirmationAsync(ShutdownReason.ShutdownUserChooseOnCutOff, ShutdownMethod.Standard);
            }
            else
            {
                Log.Info("User chose to restart Toolbar. Restarting...");
                // Restart carries its own cut-off reason and uses ShutdownMethod.Execute rather
                // than Standard.
                await _restartToolbarService.RestartAsync(ShutdownReason.RestartUserChooseOnCutOff, false, null, ShutdownMethod.Execute);
            }
        }
    }
}
