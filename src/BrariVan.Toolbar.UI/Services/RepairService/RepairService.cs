/*
 * Runs app repair and removal behind a progress message box. It turns exceptions from the app
 * repair service into a RepairResult, a user message and a log entry, and sends an analytic
 * failure event for errors other than a running app. Both ShowProgress methods loop: if the app
 * was running and the user pressed the dialog's primary button, they retry with force close set to
 * true; any other outcome ends the loop. Removal starts before the dialog and races a half-second
 * delay, so quick removals show no dialog; the task already running is then handed to RemoveImpl
 * to await. Remove runs without progress and without closing the app.
 */
using System;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model.AppRepair;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using BrariVan.Toolbar.Foundation.UI.Dialogs.MessageBox;
using BrariVan.Toolbar.Foundation.UI.Services;
using BrariVan.Toolbar.Foundation.UI.UserMessageService;
using static BrariVan.Toolbar.Foundation.UI.UserMessageService.UserMessageType;
using BrariVan.Toolbar.DataAccess.Analytic;
using GenericFeatureEvents = BrariVan.Toolbar.DataAccess.Analytic.Autopush.GenericFeatureEvents;

namespace BrariVan.Toolbar.UI.Services.RepairService
{
    internal sealed class RepairService : IRepairService
    {
        private static readonly ILog Log = LogManager.GetLogger<RepairService>();
        private readonly IAppRepairService _appRepairService;
        private readonly IUserMessageService _userMessageService;
        private readonly IMessageBoxService _messageBoxService;
        private readonly ILaunchService _launchService;
        private readonly IAutopushAnalyticServiceClient _autopushAnalyticServiceClient;
        public RepairService
        (
            IAppRepairService appRepairService,
            IUserMessageService userMessageService,
            IMessageBoxService messageBoxService,
            ILaunchService launchService,
            IAutopushAnalyticServiceClient autopushAnalyticServiceClient
        )
        {
            _appRepairService = appRepairService;
            _userMessageService = userMessageService;
            _messageBoxService = messageBoxService;
            _launchService = launchService;
            _autopushAnalyticServiceClient = autopushAnalyticServiceClient;
        }

        public async Task RepairAndShowProgress(IToolbarApp app)
        {
            var closeAppBeforeRepair = false;
            PopupResult popupResult;
            do
            {
                Log.InfoFormat("Repairing app '{0}', closeAppBeforeRepair={1}", app.Name, closeAppBeforeRepair);

                // Starts as TechnicalError, so the loop ends unless the dialog callback finishes
                // and stores FailedAppIsRunning.
                var repairResult = RepairResult.TechnicalError;

                // The message box runs the callback with its view model, and the callback writes
                // its outcome into the captured repairResult, which is read after Show returns.
                popupResult = await _messageBoxService.Show(
                    _userMessageService.GetMessage(RepairingApp, app.DisplayName),
                    async vm => repairResult = await this.RepairImpl(vm, app, closeAppBeforeRepair));

                // Example: the first pass runs with closeAppBeforeRepair false, Repair throws
                // AppIsRunningException and the user presses the primary button; the second pass
                // repairs with true and, on success, RepairImpl relaunches the app.
                if (repairResult == RepairResult.FailedAppIsRunning && popupResult == PopupResult.PrimaryButton)
                {
                    Log.InfoFormat("User decided to force close the running app '{0}' and try repairing again", app.Name);
                    closeAppBeforeRepair = true;
                }
                else
                {
                    break;
                }
            }
            while (true);
        }

        public async Task Remove(IToolbarApp app)
        {
            // Passes false, so a running app is not closed first, and any exception reaches the
            // caller because there is no catch here.
            await _appRepairService.Remove(app, false);
        }

        public async Task RemoveAndShowProgress(IToolbarApp app)
        {
            var closeAppBeforeRemove = false;
            do
            {
                Log.InfoFormat("Removing app '{0}', closeAppBeforeRemove={1}", app.Name, closeAppBeforeRemove);

                // Removals finishing within half a second skip the dialog entirely.
                var halfSecondDelay = Task.Delay(TimeSpan.FromSeconds(0.5));
                var appRemoveTask =
                    TaskHelper.ScheduleOnThreadPool(() => _appRepairService.Remove(app, closeAppBeforeRemove));
                // The removal task is compared by reference to see which task finished first, and
                // its status must be RanToCompletion. Example: a removal done in 0.2 s returns
                // with no dialog. A removal that takes 2 s, or fails within the half second, goes
                // to the dialog, where RemoveImpl awaits the same task and reports its outcome, so
                // the removal is not started twice.
                if (ReferenceEquals(await TaskHelper.WhenAny(halfSecondDelay, appRemoveTask), appRemoveTask) &&
                    appRemoveTask.Status == System.Threading.Tasks.TaskStatus.RanToCompletion)
                {
                    Log.InfoFormat("App '{0}' has been deleted before showing dialog", app.Name);
                    return;
                }

                var repairResult = RepairResult.TechnicalError;

                var popupResult = await _messageBoxService.Show(
                    _userMessageService.GetMessage(RemovingApp, app.DisplayName),
                    async vm => repairResult = await this.RemoveImpl(vm, app, appRemoveTask));

                if (repairResult == RepairResult.FailedAppIsRunning && popupResult == PopupResult.PrimaryButton)
                {
                    Log.InfoFormat("User decided to force close the running app '{0}' and try repairing again", app.Name);
                    closeAppBeforeRemove = true;
                    appRemoveTask = null;
                }
                else
                {
                    break;
                }
            }
            while (true);
        }

        /// <summary>
        /// Does not start the removal; it awaits the task the caller already started, so that
        /// task's exception surfaces here and is mapped to a RepairResult.
        /// </summary>
        private async Task<RepairResult> RemoveImpl(IFeedbackViewModel viewModel, IToolbarApp app, Task externalRemoveTask)
        {
            viewModel.ApplyUserMessage(_userMessageService.GetMessage(RemovingApp));

            try
            {
                // Awaiting a faulted task rethrows its exception, which lets the typed catch
                // blocks below tell a running app apart from other failures.
                await externalRemoveTask;
            }
            catch (AppIsRunningException)
            {
                viewModel.ApplyUserMessage(_userMessageService.GetMessage(RemoveAppIsRunning, app.DisplayName));
                Log.WarnFormat("Cannot remove application {0} because it is running.", app);
                return RepairResult.FailedAppIsRunning;
            }
            catch (Exception e)
            {
                viewModel.ApplyUserMessage(_userMessageService.GetMessage(ErrorOnRemoveApp, app.DisplayName));
                Log.ErrorFormat("An error occurred while removing application {0}.", e, app);
                _autopushAnalyticServiceClient.EnqueueEventPublish(GenericFeatureEvents.FeatureFailureEvent.Create(GenericFeatureEvents.FeatureCategories.ApplicationManagement, "Remove", app.AppKey, e.ToString()));
                return RepairResult.TechnicalError;
            }

            // The dialog is closed only on success; after a failure it stays open showing the
            // error message, and the button the user presses there drives the retry decision.
            viewModel.Close(true);

            return RepairResult.Success;
        }

        private async Task<RepairResult> RepairImpl(IFeedbackViewModel viewModel, IToolbarApp app, bool closeAppBeforeRepair)
        {
            viewModel.ApplyUserMessage(_userMessageService.GetMessage(RepairingApp));
            Log.InfoFormat("User is repairing app {0}, forceKill={1}.", app.DisplayName, closeAppBeforeRepair);

            try
            {
                // Exceptions from Repair are expected to come back through this awaited task,
                // where the catch blocks map them.
                await TaskHelper.RunOnThreadPool(() => _appRepairService.Repair(app, closeAppBeforeRepair));
            }
            catch (AppIsRunningException)
            {
                viewModel.ApplyUserMessage(_userMessageService.GetMessage(RepairAppIsRunning, app.DisplayName));
                Log.WarnFormat("Cannot repair application {0} because it is running.", app);
                return RepairResult.FailedAppIsRunning;
            }
            catch (Exception e)
            {
                viewModel.ApplyUserMessage(_userMessageService.GetMessage(ErrorOnRepairApp, app.DisplayName));
                Log.ErrorFormat("An error occurred while repairing application {0}.", e, app);
                _autopushAnalyticServiceClient.EnqueueEventPublish(GenericFeatureEvents.FeatureFailureEvent.Create(GenericFeatureEvents.FeatureCategories.ApplicationManagement, "Repair", app.AppKey, e.ToString()));
                return RepairResult.TechnicalError;
            }

            // With a forced close the app was shut down for the repair, so the dialog is closed
            // and the app is launched again with the Repair referrer. Otherwise the dialog stays
            // open showing the success message.
            if (closeAppBeforeRepair)
            {
                Log.InfoFormat("Restarting app {0} after repair", app);
                viewModel.Close(true);
                await _launchService.LaunchAppWithErrorHandling(app, new LaunchParameters(LaunchReferrer.Repair, null, null, null, null, null, null, null, null, false, false, null, true, false, null, null, false, false, false, null, null, null, null));
            }
            else
            {
                var appRepairedMessage = _userMessageService.GetMessage(SuccessOnAppRepair, app.DisplayName);
                viewModel.ApplyUserMessage(appRepairedMessage);
            }

            return RepairResult.Success;
        }
    }
}
