/*
 * Decides, at toolbar start and at session cut-off, whether to ask the user which layout to open,
 * and shows the layout selection dialog when needed. Both public show methods gather the saved
 * layouts ordered by recent use, the running windows and the suggested layout id. They skip the
 * dialog when the suggested layout's saved windows match what is running. Otherwise a view model
 * is built and shown through ShowDialog, which publishes it as the active dialog until it closes
 * so GetActiveDialog can return it. Each outcome is queued as an analytics event, and the cut-off
 * path can also store and reuse the user's choice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Common.Logging;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush.Layout;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.LayoutComparer;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using BrariVan.Toolbar.Foundation.UI.Dialogs.LayoutSelection;
using BrariVan.Toolbar.Foundation.UI.UserMessageService;
using BrariVan.Toolbar.UI.Services.SessionExpiry;
using Newtonsoft.Json;


namespace BrariVan.Toolbar.UI.Screens.LayoutSelection
{
    [ManualRegistration]
    public class LayoutSelectionDialogFactory : ILayoutSelectionDialogFactory
    {
        private readonly Lazy<IDialogService> _dialogService;
        private readonly Lazy<ILayoutAppsListViewModelFactory> _savedAndRecoveredLayoutListViewModel;
        private readonly Lazy<ISessionExpirationSettingProvider> _sessionExpirationSettingProvider;
        private readonly Lazy<ILayoutController> _layoutController;
        private readonly ILayoutComparerFactory _layoutComparerFactory;
        private readonly IAutopushAnalyticServiceClient _autopushAnalyticServiceClient;
        private readonly ILayoutProvider _layoutProvider;
        private readonly IWindowsLayoutController _windowsLayoutController;
        private readonly IUserMessageService _userMessageService;
        private readonly Lazy<IShutdownService> _shutdownService;

        private static readonly ILog Log = LogManager.GetLogger<LayoutSelectionDialogFactory>();

        /// <summary>
        /// Holds the dialog currently on screen, or null when none. Only ShowDialog writes it and
        /// GetActiveDialog reads it, always under _activeDialogViewModelLock, so callers on other
        /// threads see a consistent value.
        /// </summary>
        private ILayoutSelectionViewModel _activeDialogViewModel;
        private readonly object _activeDialogViewModelLock = new object();

        public LayoutSelectionDialogFactory(
            Lazy<IDialogService> dialogServiceFactory,
            Lazy<ILayoutAppsListViewModelFactory> savedAndRecoveredLayoutListViewModelFactoryFactory,
            Lazy<ISessionExpirationSettingProvider> sessionExpirationSettingProvider,
            Lazy<ILayoutController> layoutController,
            ILayoutComparerFactory layoutComparerFactory,
            IAutopushAnalyticServiceClient autopushAnalyticServiceClient,
            ILayoutProvider layoutProvider,
            IWindowsLayoutController windowsLayoutController,
            IUserMessageService userMessageService,
            Lazy<IShutdownService> shutdownService
        )
        {
            _layoutComparerFactory = layoutComparerFactory;
            _dialogService = dialogServiceFactory;
            _savedAndRecoveredLayoutListViewModel = savedAndRecoveredLayoutListViewModelFactoryFactory;
            _sessionExpirationSettingProvider = sessionExpirationSettingProvider;
            _layoutController = layoutController;
            _autopushAnalyticServiceClient = autopushAnalyticServiceClient;
            _layoutProvider = layoutProvider;
            _windowsLayoutController = windowsLayoutController;
            _userMessageService = userMessageService;
            _shutdownService = shutdownService;
        }

        /// <summary>
        /// Used at toolbar start. Returns SelectRunningLayout without showing anything when the
        /// running windows already match the suggested saved layout; otherwise returns the action
        /// the user picked in the dialog.
        /// </summary>
        public async Task<LayoutSelectionDialogResult> ShowRestoreSessionDialog()
        {
            var savedLayouts = await GetSavedLayouts();
            var runningWindows = await _windowsLayoutController.GetRunningWindows();

            UiKey suggestedLayoutId = await _layoutController.Value.GetSuggestedLayoutId();
            string currentLayoutName = _layoutProvider.GetCurrentLayout().Name;

            // The suggested id may name no saved layout; FirstOrDefault then yields null, which
            // forces the dialog to be shown.
            var savedSuggestedLayout = savedLayouts.FirstOrDefault(l => l.Id == suggestedLayoutId);
            if (!IsLayoutSelectingDialogShouldBeShown(runningWindows,
                savedSuggestedLayout
                ))
            {
                // Records that no selection was needed because the running and saved layouts were
                // equal.
                _autopushAnalyticServiceClient.EnqueueEventPublish(LayoutSelectionEvent.Create(LayoutSelectionEventType.OnToolbarStart, LayoutSelectionType.None,
                    SelectionSourceType.EqualsLayouts));
                return new LayoutSelectionDialogResult(LayoutSelectionDialogAction.SelectRunningLayout);
            }


            var restoreSessionViewModel = new OnRestoreLayoutSelectionViewModel(
                savedLayouts,
                runningWindows,
                suggestedLayoutId,
                currentLayoutName,
                _savedAndRecoveredLayoutListViewModel.Value,
                _userMessageService,
                _shutdownService
            );


            // Waits until the dialog closes; the returned action comes from the view model's
            // Result.
            var result = await ShowDialog(restoreSessionViewModel);

            // A closed dialog is recorded as a cancelled selection, while other
            // actions map through ToSelectionResult.
            if (result.Action != LayoutSelectionDialogAction.CloseWindow)
            {
                _autopushAnalyticServiceClient.EnqueueEventPublish(LayoutSelectionEvent.Create(LayoutSelectionEventType.OnToolbarStart,
                    result.Action.ToSelectionResult(),
                    SelectionSourceType.DialogIsShown));
            }
            else
            {
                _autopushAnalyticServiceClient.EnqueueEventPublish(LayoutSelectionEvent.Create(LayoutSelectionEventType.OnToolbarStart,
                    LayoutSelectionType.Cancelled,
                    SelectionSourceType.DialogIsShown));
            }

            return result;
        }


        /// <summary>
        /// Used at session cut-off. Unlike the start path, the running windows come from the layout
        /// controller's full window list, and a remembered choice can answer without a dialog. The
        /// equal-layout shortcut returns before any analytics event is queued.
        /// </summary>
        public async Task<LayoutSelectionDialogResult> ShowCutOffDialog()
        {
            var savedLayouts = await GetSavedLayouts();
            var runningWindows = (await _layoutController.Value.GetAllWindows()).Running;
            UiKey suggestedLayoutId = await _layoutController.Value.GetSuggestedLayoutId();
            string currentLayoutName = _layoutProvider.GetCurrentLayout().Name;
            var savedSuggestedLayout = savedLayouts.FirstOrDefault(l => l.Id == suggestedLayoutId);

            if (!IsLayoutSelectingDialogShouldBeShown(
                runningWindows,
                savedSuggestedLayout
            ))
            {
                return new LayoutSelectionDialogResult(LayoutSelectionDialogAction.SelectRunningLayout);
            }

            // The remembered choice is consulted only after the comparison found a difference, so
            // matching layouts take precedence over it.
            var rememberedChoice = await _sessionExpirationSettingProvider.Value.GetRememberedLayoutChoice();
            if (rememberedChoice != null)
            {
                // The stored selection type is turned back into a dialog action by
                // ToSelectionResult. It is returned together with the suggested layout id as text.
                var rememberedAction = rememberedChoice.Value.ToSelectionResult();
                _autopushAnalyticServiceClient.EnqueueEventPublish(LayoutSelectionEvent.Create(LayoutSelectionEventType.OnCutOff, rememberedChoice.Value,
                    SelectionSourceType.LayoutPreselectedForLaunch));
                return new LayoutSelectionDialogResult(rememberedAction, suggestedLayoutId.ToString());
            }

            var cutOffViewModel = new OnExpiredLayoutSelectionViewModel(
                savedLayouts,
                runningWindows,
                suggestedLayoutId,
                currentLayoutName,
                _savedAndRecoveredLayoutListViewModel.Value,
                _userMessageService,
                _shutdownService
            );


            var result = await ShowDialog(cutOffViewModel);
            
            // Any real choice becomes the highlighted layout. It is also saved as the remembered
            // choice when RememberMyChoice is set, which makes the next cut-off return through the
            // remembered branch above without a dialog.
            if (result.Action != LayoutSelectionDialogAction.CloseWindow)
            {
                var selectionResult = result.Action.ToSelectionResult();
                await _sessionExpirationSettingProvider.Value.SetHighlightedLayout(selectionResult);
                if (cutOffViewModel.RememberMyChoice)
                {
                    await _sessionExpirationSettingProvider.Value.SetRememberedLayoutChoice(selectionResult);
                }

                _autopushAnalyticServiceClient.EnqueueEventPublish(LayoutSelectionEvent.Create(LayoutSelectionEventType.OnCutOff, selectionResult,
                    SelectionSourceType.DialogIsShown));
            }
            else
            {
                // Closing the window records Cancelled and stores nothing, so the next cut-off
                // asks again unless a choice was remembered earlier.
                _autopushAnalyticServiceClient.EnqueueEventPublish(LayoutSelectionEvent.Create(LayoutSelectionEventType.OnCutOff, LayoutSelectionType.Cancelled,
                    SelectionSourceType.DialogIsShown));
            }
            
            return result;
        }

        /// <summary>
        /// Orders all layouts by last use, newest first, using the usage history keyed by the
        /// layout id as a string. Layouts missing from the history get DateTime.MinValue and fall
        /// after every used one; ties are ordered by OpenedOn, newest first. For example, A used at
        /// 10:00 and B at 09:00, with C and D unused but D opened later than C, give A, B, D, C.
        /// </summary>
        private async Task<LayoutDto[]> GetSavedLayouts()
        {
            var layoutHistory = await _layoutController.Value.GetLayoutUsageHistory();

            return _layoutProvider.GetAllLayouts()
                .OrderByDescending(dto => 
                        layoutHistory.ContainsKey(dto.Id.ToString())
                            ? layoutHistory[dto.Id.ToString()]
                            : DateTime.MinValue)
                .ThenByDescending(dto =>dto.OpenedOn)
                .ToArray();
        }

        /// <summary>
        /// Returns the dialog shown right now, or null between dialogs.
        /// </summary>
        public ILayoutSelectionViewModel GetActiveDialog()
        {
            lock (_activeDialogViewModelLock)
            {
                return _activeDialogViewModel;
            }
        }

        

        /// <summary>
        /// Returns true when there is no saved suggested layout, or when the comparer from the
        /// factory finds its saved windows unequal to the running ones.
        /// </summary>
        private bool IsLayoutSelectingDialogShouldBeShown(IEnumerable<WindowLayoutItem> runningWindows, LayoutDto suggestedLayout)
        {
            if (suggestedLayout == null)
            {
                return true;
            }

            var layoutsSetComparer = _layoutComparerFactory.CreateWindowsSetComparer();
            // Only windows that have saved data and whose window id is listed in the layout's
            // WindowKeys take part; other entries in Windows are ignored.
            var savedWindows = suggestedLayout.Windows
                    .Where(w => w.Saved != null)
                    .Where(w => suggestedLayout.WindowKeys.Contains(w.Saved.Dto.WindowId))
                    .Select(sw => sw.Saved).ToList();
            var isLayoutsSetsEqual = layoutsSetComparer.Equals(runningWindows, savedWindows);

            if (isLayoutsSetsEqual)
            {
                Log.Info("Running and saved layout pair are equal. Layout selection dialog will not be shown");
            }
            else
            {
                // On a mismatch both window lists are written to the log as JSON so the difference
                // can be inspected.
                Log.Info(
                    String.Join(Environment.NewLine,
                        "Running and saved layout pair have been compared and they are not equal. Layout selection dialog will be shown",
                        $"Running: {JsonConvert.SerializeObject(runningWindows)}",
                        $"Saved: {JsonConvert.SerializeObject(savedWindows)}")
                );
            }

            return !isLayoutsSetsEqual;
        }

        /// <summary>
        /// Publishes the view model as the active dialog while the dialog is open and clears it
        /// once the awaited ShowDialog completes; the lock is taken only around each assignment,
        /// not across the await.
        /// </summary>
        private async Task<LayoutSelectionDialogResult> ShowDialog(BaseLayoutSelectionViewModel restoreSessionViewModel)
        {
            lock (_activeDialogViewModelLock)
            {
                _activeDialogViewModel = restoreSessionViewModel;
            }

            // The default token is never cancelled, so this waits for the user to close the
            // dialog; the window opens centred on the screen.
            await _dialogService.Value.ShowDialog(
                restoreSessionViewModel,
                null,
                default(System.Threading.CancellationToken),
                WindowStartupLocation.CenterScreen
            );

            lock (_activeDialogViewModelLock)
            {
                _activeDialogViewModel = null;
            }

            // The view model carries the outcome, so the result is read from it after the dialog
            // has closed.
            return restoreSessionViewModel.Result;
        }
    }
}
