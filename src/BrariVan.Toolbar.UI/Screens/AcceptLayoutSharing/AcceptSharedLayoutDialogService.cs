/*
 * Shows the dialog for accepting a layout someone shared, then saves and, if asked, opens its
 * windows. ShowDialog turns the shuffled id into a layout id and starts loading the layout while
 * the dialog is up. It keeps the dialog's view model in a locked field so that GetActiveDialog and
 * the automation entry point can reach it from other threads. After the user chooses, the layout's
 * windows are cleaned up, given new ids, registered, bulk-saved and handed to the workspace
 * manager. Failures while opening are logged, reported and shown to the user rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Magneto.Automation.Contracts.Interaction;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.LayoutSharing;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush.Layout;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.LayoutSharing;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using BrariVan.Toolbar.Foundation.UI.Dialogs.AcceptSharedLayout;
using BrariVan.Toolbar.Foundation.UI.UserMessageService;
using BrariVan.Toolbar.UI.Screens.AcceptLayoutSharing;
using GarlaTro.Contracts;
using GarlaTro.Magneto.RemoteTabs.Contracts;

namespace BrariVan.Toolbar.UI.Screens.AcceptLayoutSharing
{
    [ManualRegistration]
    public class AcceptSharedLayoutDialogService : IAcceptSharedLayoutDialogService
    {
        private static readonly ILog Log = LogManager.GetLogger<AcceptSharedLayoutDialogService>();

        private readonly IDialogService _dialogService;
        private readonly ILayoutSharingService _layoutSharingService;
        private readonly IWorkspaceManager _workspaceManager;
        private readonly IUserMessageService _userMessageService;
        private readonly IWindowsLayoutController _windowsLayoutController;
        private readonly IAppsMetadataRestorer _appsMetadataRestorer;
        private readonly IAutopushAnalyticServiceClient _autopushAnalyticServiceClient;
        private readonly ILayoutDeduplicator _layoutDeduplicator;
        /// <summary>
        /// Set only while ShowDialog is awaiting the dialog, and null otherwise; every read and
        /// write goes through _activeDialogViewModelLock because automation reads it from the
        /// thread pool.
        /// </summary>
        private AcceptSharedLayoutViewModel _activeDialogViewModel;
        private readonly object _activeDialogViewModelLock = new object();

        public AcceptSharedLayoutDialogService(IDialogService dialogService, ILayoutSharingService layoutSharingService,
            IWorkspaceManager workspaceManager, IUserMessageService userMessageService,
            IWindowsLayoutController windowsLayoutController, IAppsMetadataRestorer appsMetadataRestorer, IAutopushAnalyticServiceClient autopushAnalyticServiceClient, ILayoutDeduplicator layoutDeduplicator)
        {
            _dialogService = dialogService;
            _layoutSharingService = layoutSharingService;
            _workspaceManager = workspaceManager;
            _userMessageService = userMessageService;
            _windowsLayoutController = windowsLayoutController;
            _appsMetadataRestorer = appsMetadataRestorer;
            _autopushAnalyticServiceClient = autopushAnalyticServiceClient;
            _layoutDeduplicator = layoutDeduplicator;
        }

        /// <summary>
        /// Returns the button the user chose. With CloseWindow it returns before the fetched layout
        /// is awaited, so nothing is saved or opened.
        /// </summary>
        public async Task<AcceptSharedLayoutDialogAction> ShowDialog(string shuffledId)
        {
            using(Foundation.Logging.LogContextExtensions.CreateCorrelationIdContext($"AcceptSharedLayoutDialogService.ShowDialog, shuffledId={shuffledId}"))
            {
                long layoutId;
                try
                {
                    // A decode failure is rethrown as InvalidOperationException wrapping the
                    // original exception, before any fetch starts or any dialog is shown.
                    layoutId = SimpleLongObfuscator.DecodeLong(shuffledId);
                }
                catch (Exception e)
                {
                    throw new InvalidOperationException("Invalid 'layoutId' parameter in 'shareLayout' uri command", e);
                }

                var dialogViewModel = new AcceptSharedLayoutViewModel();
                // The fetch starts before the dialog opens so the text can fill in while the user
                // looks at it. The continuation sets the text, for example a layout with 3 windows
                // gives "{Name} shared 3 views with you." and 1 gives "1 view", then clears
                // IsLoading. If the fetch fails, t.Result throws inside the continuation, and the
                // later await rethrows that.
                var getSharedLayoutTask = _layoutSharingService.GetSharedLayout(layoutId)
                    .ContinueWith(t =>
                    {
                        var sharedLayoutWindows = t.Result;
                        var viewCount = sharedLayoutWindows.Content.Length;
                        dialogViewModel.SharingDetailsText = $"{sharedLayoutWindows.Name} shared {viewCount} {Foundation.StringHelper.Pluralize(viewCount, "view", "views")} with you.";
                        dialogViewModel.IsLoading = false;
                        return sharedLayoutWindows;
                    });

                // Published before the dialog is shown, so automation can act on it for the whole
                // time it is open.
                lock (_activeDialogViewModelLock)
                {
                    _activeDialogViewModel = dialogViewModel;
                }

                await _dialogService.ShowDialog(dialogViewModel, windowStartupLocation: System.Windows.WindowStartupLocation.CenterScreen);

                var dialogResult = dialogViewModel.DialogResult;

                // Cleared as soon as the dialog closes, so from here on GetActiveDialog returns
                // null.
                lock (_activeDialogViewModelLock)
                {
                    _activeDialogViewModel = null;
                }

                if (dialogResult == AcceptSharedLayoutDialogAction.CloseWindow)
                {
                    Log.Info("Close accept shared layout selected");
                    return dialogResult;
                }

                // Any result other than CloseWindow is handled below as either Accept or
                // AcceptAndOpen.
                Log.Info(dialogResult == AcceptSharedLayoutDialogAction.Accept
                    ? "Accept shared layout selected"
                    : "Accept & Open shared layout selected");

                // Awaited only after the user has chosen, so the dialog never waits on the fetch;
                // if the fetch hasn't finished yet, the method waits here instead.
                var saveSharedLayoutDto = await getSharedLayoutTask;

                Log.Info("Coercing shared layout ids");
                var windowsToAccept = saveSharedLayoutDto.Content;
                // Each call returns the array used from here on: missing areas are cleaned up
                // first, then ids are regenerated on the cleaned result.
                windowsToAccept = _windowsLayoutController.CleanupMissingAreas(windowsToAccept);
                windowsToAccept = _layoutDeduplicator.RegenerateIds(windowsToAccept);

                var savedWindowsAccumulator = new List<WindowLayoutItem>(windowsToAccept.Length);
                // One timestamp is taken for the whole loop, so every window carries the same
                // opened or unloaded time.
                var unixNow = DateTimeUnixTime.GetCurrentUnixTime();
                // The analytics event is queued before any window is touched, so it goes out even
                // if saving or opening fails later.
                _autopushAnalyticServiceClient.EnqueueEventPublish(LayoutActionEvent.Create(
                    dialogResult == AcceptSharedLayoutDialogAction.Accept ? LayoutAction.Accept : LayoutAction.AcceptAndOpen, LayoutActionSource.LayoutMenuItem, LayoutSelectionType.SavedLayout));
                foreach (var win in windowsToAccept)
                {
                    win.Dto.Pinned = null; // We're pinning in the app store (in app launcher) and we don't want that to show in Toolbar's

                    // Pinned is cleared before the copy is made, so the copy comes from the
                    // already-cleared item. From here, win stands for the running window and
                    // savedWindow for what is stored.
                    var savedWindow = win.MakeCopy();
                    // With AcceptAndOpen the running window is marked loaded and opened at
                    // unixNow, its window state is restored, and both items are registered. With
                    // Accept, only the saved copy is registered, with no running window, and it is
                    // marked unloaded at unixNow.
                    if (dialogResult == AcceptSharedLayoutDialogAction.AcceptAndOpen)
                    {
                        win.Dto.IsUnloaded = false;
                        win.Dto.UnloadedOnEpochTimestamp = null;
                        win.Dto.OpenedOnEpochTimestamp = unixNow;
                        win.Dto.RestoreWindowState();

                        savedWindow.Dto.OpenedOnEpochTimestamp = unixNow;
                        _windowsLayoutController.RegisterWindow(win, savedWindow);
                    }
                    else
                    {
                        savedWindow.Dto.IsUnloaded = true;
                        savedWindow.Dto.UnloadedOnEpochTimestamp = unixNow;
                        savedWindow.Dto.OpenedOnEpochTimestamp = null;
                        _windowsLayoutController.RegisterWindow(null, savedWindow);
                    }

                    savedWindowsAccumulator.Add(savedWindow);
                }

                Log.Info("Saving windows to user's storage");
                // Saving finishes before opening starts, so the accepted windows are stored even
                // when OpenLayout fails.
                await _windowsLayoutController.BulkSaveWindows(savedWindowsAccumulator.Select(w => w.Dto.WindowId).ToHashSet());
                Log.Info("Windows saved to user's storage");
                Log.Info("Opening shared layout");
                // OpenLayout catches and reports its own exceptions, so reaching the return does
                // not mean the windows actually opened.
                await OpenLayout(layoutId, windowsToAccept, savedWindowsAccumulator, dialogResult)
                    .ConfigureAwait(false);

                return dialogResult;
            }
        }

        /// <summary>
        /// Prepares app metadata for the windows, passing a 10-second span, then asks the workspace
        /// manager to open them with default positioning. Any exception is logged with the layout
        /// id, queued as a feature-failure analytics event and shown to the user as a message. It
        /// is not rethrown.
        /// </summary>
        private async Task OpenLayout(long layoutId, WindowLayoutItem[] restoringWindows, IEnumerable<WindowLayoutItem> savedWindowsAccumulator, AcceptSharedLayoutDialogAction result)
        {
            try
            {
                await _appsMetadataRestorer.PrepareToRestoration(restoringWindows, TimeSpan.FromSeconds(10));
                var openWindowsRequest = new OpenWindowsRequest
                {
                    UseDefaultPositionStrategy = true
                };
                // Running windows are sent only for AcceptAndOpen, while saved windows are always
                // sent, so a plain Accept passes only stored, unloaded windows.
                if (result == AcceptSharedLayoutDialogAction.AcceptAndOpen)
                    openWindowsRequest.RunningWindows = restoringWindows.Select(w => w.Dto).ToArray();
                openWindowsRequest.SavedWindows = savedWindowsAccumulator.Select(w => w.Dto).ToArray();
                await _workspaceManager.OpenWindows(openWindowsRequest,
                        LaunchReferrer.ShareLayout)
                    .ConfigureAwait(false);
            }
            catch (Exception e)
            {
                Log.Error($"Error while accepting shared layout. SnapshotId: {layoutId}", e);
                _autopushAnalyticServiceClient.EnqueueEventPublish(DataAccess.Analytic.Autopush.GenericFeatureEvents.FeatureFailureEvent.Create(DataAccess.Analytic.Autopush.GenericFeatureEvents.FeatureCategories.LayoutManagement, "Accept", "SharedLayout", e.ToString()));
                _userMessageService.ShowAndForget(UserMessageType.ErrorOnAcceptSharedLayout);
            }
        }

        /// <summary>
        /// Lets automation press one of the dialog's buttons. The active dialog is read on the
        /// thread pool, then the matching command runs on the main context. Action values outside
        /// the three cases do nothing.
        /// </summary>
        public Task ExecuteAcceptSharedLayoutDialogAction(
            AcceptSharedLayoutDialogActionAutomationDto actionAutomationDto)
        {
            using(Foundation.Logging.LogContextExtensions.CreateCorrelationIdContext($"AcceptSharedLayoutDialogService.ExecuteAcceptSharedLayoutDialogAction, action={actionAutomationDto.Action}"))
            {
                var action = actionAutomationDto.Action;

                return Foundation.TaskHelper.RunOnThreadPool(async () =>
                {
                    var activeDialog = GetActiveDialog();
                    await Foundation.TaskHelper.RunInMainContext(() =>
                    {
                        switch (action)
                        {
                            case AcceptSharedLayoutDialogAction.AcceptAndOpen:
                                activeDialog.AcceptAndOpen.Execute(action);
                                break;
                            case AcceptSharedLayoutDialogAction.Accept:
                                activeDialog.Accept.Execute(action);
                                break;
                            case AcceptSharedLayoutDialogAction.CloseWindow:
                                activeDialog.CloseWindow.Execute(action);
                                break;
                        }
                    });
                });
            }
        }

        /// <summary>
        /// Returns the view model of the dialog now showing, or null when none is showing.
        /// </summary>
        public AcceptSharedLayoutViewModel GetActiveDialog()
        {
            lock (_activeDialogViewModelLock)
            {
                return _activeDialogViewModel;
            }
        }
    }
}
