/*
 * Decides how a shutdown request is carried out and hands it to the internal shutdown service.
 * Silent methods skip any dialog, prompt methods show a confirmation dialog first, and NoDialog
 * goes straight to shutdown. Silent methods, and prompts that go ahead, also preselect a layout
 * for the next launch; this runs as the internal service's pre-step action. Everything runs inside
 * a correlation-id logging context named after the reason.
 */
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.Logging;

namespace BrariVan.Toolbar.Foundation.UI.Shutdown
{
    using System;

    using global::Common.Logging;
    using Model;
    using UserSettings;

    public class ShutdownService : IShutdownService
    {
        private static readonly ILog Log = LogManager.GetLogger<ShutdownService>();
        private readonly IConfirmationOnToolbarShutdownDialogFactory _confirmationOnToolbarShutdownDialogFactory;
        private readonly IApplicationLaunchSettingProvider _nextApplicationLaunchSettingProvider;
        private readonly IInternalShutdownService _internalShutdownService;

        public ShutdownService(IInternalShutdownService internalShutdownService
            , IConfirmationOnToolbarShutdownDialogFactory confirmationOnToolbarShutdownDialogFactory
            , IApplicationLaunchSettingProvider nextApplicationLaunchSettingProvider)
        {
            _internalShutdownService = internalShutdownService;
            _confirmationOnToolbarShutdownDialogFactory = confirmationOnToolbarShutdownDialogFactory;
            _nextApplicationLaunchSettingProvider = nextApplicationLaunchSettingProvider;
        }

        public async Task ShutdownWithConfirmationAsync(ShutdownReason reason, ShutdownMethod shutdownMethod, Func<Task> actionBeforeExit = null, Action<bool> shutdownConfirmedAction = null)
        {
            using (LogContextExtensions.CreateCorrelationIdContext($"Shutdown - {reason}", null))
            {
                switch (shutdownMethod)
                {
                    case ShutdownMethod.SilentPassive:
                    case ShutdownMethod.SilentActive:
                        // SilentPassive keeps the saved layout; SilentActive uses the running one.
                        LayoutSelection layoutSelection = shutdownMethod == ShutdownMethod.SilentPassive ? LayoutSelection.Saved : LayoutSelection.Running;
                        await ShutdownWithPreselectLayout(reason, layoutSelection, actionBeforeExit);
                        return;

                    case ShutdownMethod.PromptPassive:
                    case ShutdownMethod.PromptActive:
                    // Default sits with the prompt cases, so any value not listed elsewhere shows
                    // the dialog and is then treated like PromptPassive.
                    default:
                        bool confirmed = false;
                        try
                        {
                            // Exceptions from the dialog and from the caller's callback both land
                            // in the catch below. The callback receives the answer before any
                            // shutdown starts.
                            confirmed = await _confirmationOnToolbarShutdownDialogFactory.ShowCloseConfirmationDialog();
                            shutdownConfirmedAction?.Invoke(confirmed);
                        }
                        catch (Exception e)
                        {
                            Log.Error("Exception caught during asking for toolbar shutdown confirmation", e);
                            // If asking fails, the toolbar still shuts down, but without
                            // preselecting a layout.
                            await _internalShutdownService.ShutdownAsync(reason, null, actionBeforeExit);
                            return;
                        }

                        // PromptActive shuts down whatever the answer; PromptPassive shuts down
                        // only when confirmed, and both preselect the running layout. Example:
                        // PromptPassive with a declined dialog logs a cancel and returns, leaving
                        // the toolbar running.
                        if (confirmed || shutdownMethod == ShutdownMethod.PromptActive)
                        {
                            Log.Info("User confirmed shutdown of toolbar");
                            await ShutdownWithPreselectLayout(reason, LayoutSelection.Running, actionBeforeExit);
                        }
                        else
                        {
                            Log.Info("User canceled shutdown of toolbar");
                        }
                        return;

                    case ShutdownMethod.NoDialog:
                        await _internalShutdownService.ShutdownAsync(reason, null, actionBeforeExit);
                        return;
                }
            }
        }

        /// <summary>
        /// The preselection is wrapped in the pre-step action. It runs only if this call passes the
        /// internal service's shutdown guard, and it runs before any shutdown step. A throw from it
        /// ends the shutdown call before the steps.
        /// </summary>
        private async Task ShutdownWithPreselectLayout(ShutdownReason reason, LayoutSelection layoutSelection, Func<Task> actionBeforeExit)
        {
            Func<Task> actionBeforeShutdownSteps = async () =>
            {
                Log.Debug($"ShutdownWithPreselectLayout: {layoutSelection}");
                await _nextApplicationLaunchSettingProvider.PreselectLayoutForNextLaunch(layoutSelection);
            };
            await _internalShutdownService.ShutdownAsync(reason, actionBeforeShutdownSteps, actionBeforeExit);
        }
    }
}
