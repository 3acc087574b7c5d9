/*
 * Watches crash reports from every injected crash reporter and acts only when the crashed
 * component's app key is "Pandora". Initialize merges the reporters' events into one stream, and
 * each matching crash goes to HandlePandoraCrash. That handler first checks the two well-known
 * exit codes, which lead to a shutdown or a restart. Otherwise, if that component serves as main
 * UI, it shows a crash dialog once per instance. The dialog path either locks the main window
 * strategy context or disables the main window. A cutoff event cancels the dialog through a shared
 * CompositeDisposable, and Dispose ends the crash subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.AppLaunch;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using BrariVan.Toolbar.Foundation.UI.Dialogs.PandoraCrashDialog;
using BrariVan.Toolbar.Foundation.UserSettings;
using BrariVan.Toolbar.Model.RestartService;
using BrariVan.Toolbar.Model.ToolbarUpdater;
using BrariVan.Toolbar.UI.Services.SessionExpiry;

namespace BrariVan.Toolbar.UI.Framework.MainWindow
{
    /// <summary>
    /// Exit codes that bypass the crash dialog; HandleBySpecificExitCode compares
    /// ComponentCrashInfo.ExitCode against them.
    /// </summary>
    internal static class WellKnownPandoraExitCodes
    {
        public static int ExitWithoutConfirmation = 30001;
        public static int RestartWithoutConfirmation = 30002;
    }

    /// <summary>
    /// This service is intended to detect if member's Pandora causes a restart of Toolbar
    /// </summary>
    internal sealed class DesktopPandoraRestartService : IToolbarApplicationService, IDisposable
    {
        private static readonly ILog Log = LogManager.GetLogger<DesktopPandoraRestartService>();

        private readonly IBackgroundUpdateNotifications _toolbarUpdateNotifications;
        private readonly IRestartToolbarService _restartToolbarService;
        private readonly IPandoraAvailabilityChecker _mainUiTypeChecker;
        private readonly IEnumerable<IInternalComponentCrashReporter> _componentCrashReporters;
        private readonly IShutdownService _shutdownService;
        private readonly IDialogService _dialogService;
        private readonly IMainWindowStrategyFactory _mainWindowStrategyFactory;
        private readonly IMainWindowStrategyContext _mainWindowStrategyContext;
        private readonly IMainWindowService _mainWindowService;
        private readonly IToolbarCutOffService _toolbarCutOffService;
        /// <summary>
        /// Set when the dialog path starts and never reset, so later crashes in this instance skip
        /// the dialog, though the well-known exit codes are still honoured for them.
        /// </summary>
        private bool _mainUiCrashHandled;
        /// <summary>
        /// Crash subscription created in Initialize; Dispose takes it atomically, so only the first
        /// Dispose call disposes it.
        /// </summary>
        private System.IDisposable _disposable;

        public DesktopPandoraRestartService(IBackgroundUpdateNotifications toolbarUpdateNotifications,
            IRestartToolbarService restartToolbarService, IEnumerable<IInternalComponentCrashReporter> componentCrashReporters,
            IMainWindowStrategyFactory mainWindowStrategyFactory, IMainWindowStrategyContext mainWindowStrategyContext,
            IPandoraAvailabilityChecker mainUiTypeChecker, IMainWindowService mainWindowService,
            IShutdownService shutdownService, IToolbarCutOffService toolbarCutOffService, IDialogService dialogService)
        {
            _toolbarUpdateNotifications = toolbarUpdateNotifications;
            _restartToolbarService = restartToolbarService;
            _mainUiTypeChecker = mainUiTypeChecker;
            _componentCrashReporters = componentCrashReporters;
            _mainWindowStrategyFactory = mainWindowStrategyFactory;
            _mainWindowStrategyContext = mainWindowStrategyContext;
            _mainWindowService = mainWindowService;
            _shutdownService = shutdownService;
            _dialogService = dialogService;
            _toolbarCutOffService = toolbarCutOffService;
        }

        public System.Threading.Tasks.Task Initialize()
        {
            // FromEvent attaches a handler to a reporter only while subscribed, so disposing
            // _disposable detaches from every reporter; Merge forwards crashes from all of them
            // into one stream.
            var componentCrashedEvents = Observable.Merge(_componentCrashReporters
                .Select(@event =>
                    Observable.FromEvent<ComponentCrashInfo>(
                        action => @event.InternalComponentCrashed += action,
                        action => @event.InternalComponentCrashed -= action)));

            _disposable = componentCrashedEvents
                .Where(info => info.AppKey == "Pandora")
                .Subscribe(HandlePandoraCrash);

            // The subscription is made synchronously, so there is nothing to await.
            return TaskHelper.CompletedTask;
        }

        /// <summary>
        /// async void because it is the synchronous Subscribe callback; the stream does not wait
        /// for it, so another crash can arrive while an earlier one is still being handled.
        /// </summary>
        private async void HandlePandoraCrash(ComponentCrashInfo componentCrashInfo)
        {
            Log.Info("Pandora unexpectedly closed. Checking exit codes.");
            // useNewFolder is true only when a restart is pending and its settings ask for a new
            // folder; restartSettings is passed on as returned, and later uses read it through ?.,
            // so a null value is tolerated.
            var useNewFolder = _toolbarUpdateNotifications.IsRestartRequired(out var restartSettings) && restartSettings.UseNewFolder;

            var isHandled = await HandleBySpecificExitCode(componentCrashInfo, useNewFolder, restartSettings);
            if (isHandled)
                return;

            Log.Info("Ask user to choose.");
            var isPandoraMainUi = await _mainUiTypeChecker.UsePandoraAsMainUi();
            // A dialog makes sense only when the crashed component is the main UI, and the flag
            // limits the dialog to the first such crash.
            if (!isPandoraMainUi || _mainUiCrashHandled)
                return;
            _mainUiCrashHandled = true;
            await HandleByPandoraCrashDialog(useNewFolder, restartSettings);
        }

        /// <summary>
        /// Returns true once the matching shutdown or restart has been awaited, and false for any
        /// other exit code, so the caller falls through to the dialog path.
        /// </summary>
        private async Task<bool> HandleBySpecificExitCode(ComponentCrashInfo componentCrashInfo,
            bool useNewFolder, ToolbarRestartSettings restartSettings)
        {
            if (componentCrashInfo.ExitCode == WellKnownPandoraExitCodes.ExitWithoutConfirmation)
            {
                Log.Warn("Exit code well known and handled as exit of Toolbar");
                await _shutdownService.ShutdownWithConfirmationAsync(
                    ShutdownReason.ShutdownByExitCodePandoraAsMainUiCrashed, ShutdownMethod.System);
                return true;
            }

            if (componentCrashInfo.ExitCode == WellKnownPandoraExitCodes.RestartWithoutConfirmation)
            {
                Log.Info("Exit code well known and handled as restart of Toolbar");
                await _restartToolbarService.RestartAsync(ShutdownReason.RestartByExitCodePandoraAsMainUiCrashed,
                    useNewFolder, restartSettings?.TargetToolbarPackageVersion, ShutdownMethod.System);
                return true;
            }

            return false;
        }

        private async Task HandleByPandoraCrashDialog(bool useNewFolder, ToolbarRestartSettings restartSettings)
        {
            // Collects every cleanup step for this dialog: cancelling the cutoff token,
            // unsubscribing from the cutoff event and unlocking the strategy context. It is
            // disposed at the end of the using block, or earlier by a cutoff.
            var handlingCancellation = new System.Reactive.Disposables.CompositeDisposable();
            using (handlingCancellation)
            {
                System.Threading.CancellationTokenSource cutoffHappenedCancellationTokenSource = null;
                Func<Task> fallbackMainUiStrategy = null;
                var isMainWindowDisabled = false;

                try
                {
                    // Done first so the catch block can tell whether a cutoff caused the failure;
                    // if this call throws, the source stays null and the failure is logged.
                    cutoffHappenedCancellationTokenSource = SubscribeCancellationOnCutoff(handlingCancellation);

                    // CompositeDisposable disposes items in insertion order, so on a cutoff the
                    // token is cancelled and the event unsubscribed before the context is
                    // unlocked.
                    handlingCancellation
                        .Add(new ActionDisposable(_mainWindowStrategyContext.UnlockContext));

                    // With the strategy context locked, the fallback switches to the toolbar
                    // strategy. Otherwise the main window is disabled while the dialog is open,
                    // and the fallback only enables it again.
                    if (TryLockPandoraStrategy())
                    {
                        fallbackMainUiStrategy = SetToolbarAsMainUI;
                    }
                    else
                    {
                        _mainWindowService.IsMainWindowEnabled = false;
                        isMainWindowDisabled = true;
                        fallbackMainUiStrategy = () =>
                        {
                            _mainWindowService.IsMainWindowEnabled = true;
                            return TaskHelper.CompletedTask;
                        };
                    }

                    // Cancelling this token on a cutoff closes the dialog and yields a null
                    // result.
                    PandoraCrashDialogResult? result = await ShowPandoraCrashDialog(
                        cutoffHappenedCancellationTokenSource.Token);

                    // A null result means the dialog was cancelled, either by a cutoff or by a
                    // non-OK close. Unless a cutoff happened, a main window disabled above is
                    // enabled again. The context is still unlocked when the using block ends.
                    if (!result.HasValue)
                    {
                        if (isMainWindowDisabled && !cutoffHappenedCancellationTokenSource.IsCancellationRequested)
                            await fallbackMainUiStrategy();
                        return;
                    }

                    // Any result other than the three handled here does nothing; the using block
                    // still unlocks the context.
                    if (result == PandoraCrashDialogResult.Restart)
                    {
                        Log.Info("User confirmed restart of Toolbar");
                        await _restartToolbarService.RestartAsync(
                            ShutdownReason.RestartUserChooseOnPandoraAsMainUiCrashed,
                            useNewFolder, restartSettings?.TargetToolbarPackageVersion, ShutdownMethod.System);
                    }
                    else if (result == PandoraCrashDialogResult.Exit)
                    {
                        Log.Info("User declined restart of Toolbar");
                        await _shutdownService.ShutdownWithConfirmationAsync(
                            ShutdownReason.ShutdownUserChooseOnPandoraAsMainUiCrashed, ShutdownMethod.System);
                    }
                    else if (result == PandoraCrashDialogResult.RestartWithFallBackUI)
                    {
                        Log.Info("User confirmed run fallback to Toolbar as main UI");
                        await fallbackMainUiStrategy();
                    }
                }
                catch (Exception exception)
                {
                    // Failures during a cutoff are dropped silently. Otherwise the fallback runs
                    // if it was already chosen; it is still null when the failure happens before
                    // the strategy decision.
                    if (cutoffHappenedCancellationTokenSource == null ||
                        !cutoffHappenedCancellationTokenSource.IsCancellationRequested)
                    {
                        Log.Error("Failed to handle pandora crash. Start fallback UI", exception);
                        if (fallbackMainUiStrategy != null)
                            await fallbackMainUiStrategy();
                    }
                }
            }
        }

        /// <summary>
        /// Installs the toolbar strategy and runs its two initialization steps in order before
        /// showing the main window. It then unlocks the context, which the using block in the
        /// caller unlocks again afterwards.
        /// </summary>
        private async System.Threading.Tasks.Task SetToolbarAsMainUI()
        {
            var mainWindowStrategy = _mainWindowStrategyFactory.CreateToolbarStrategy();
            _mainWindowStrategyContext.TrySetStrategy(mainWindowStrategy, true);
            await mainWindowStrategy.InitializeDeactivated();
            await mainWindowStrategy.Initialize();
            await mainWindowStrategy.ShowMainWindow(false);
            _mainWindowStrategyContext.UnlockContext();
        }

        /// <summary>
        /// The cutoff event disposes the whole composite. The logging-and-cancel action was added
        /// before the token source, so Cancel runs before the source is disposed. Rx's
        /// CompositeDisposable disposes its items only once, so a later dispose at the end of the
        /// using block does nothing more.
        /// </summary>
        private System.Threading.CancellationTokenSource SubscribeCancellationOnCutoff(CompositeDisposable handlingCancellation)
        {
            var cutoffHappenedCancel = new System.Threading.CancellationTokenSource();
            handlingCancellation.Add(new ActionDisposable(() =>
            {
                Log.Info("Pandora crash handling cancelled by cutoff");
                cutoffHappenedCancel.Cancel();
            }));
            handlingCancellation.Add(cutoffHappenedCancel);
            var cancelHandlingAction = new Action(handlingCancellation.Dispose);
            handlingCancellation.Add(new ActionDisposable(() => _toolbarCutOffService.CutOffHappened -= cancelHandlingAction));
            _toolbarCutOffService.CutOffHappened += cancelHandlingAction;
            return cutoffHappenedCancel;
        }

        private bool TryLockPandoraStrategy()
        {
            var strategy = _mainWindowStrategyContext.GetCurrentStrategy();
            // The && short-circuits, so a lock is attempted only when the current strategy is a
            // PandoraMainWindowStrategy.
            var isPandoraStrategy = strategy is PandoraMainWindowStrategy &&
                                    _mainWindowStrategyContext.TryLockContext(strategy);

            Log.Info($"Try to lock context result is {isPandoraStrategy}");
            return isPandoraStrategy;
        }

        private async Task<PandoraCrashDialogResult?> ShowPandoraCrashDialog(
            System.Threading.CancellationToken cancellationToken)
        {
            var viewModel = new PandoraCrashDialogViewModel();
            var isOk = await _dialogService.ShowMainDialog(viewModel, cancellationToken);
            // A false or null dialog outcome counts as cancelled, for example a close by the
            // cancellation token; only an OK outcome exposes the view model's choice.
            if (!isOk.GetValueOrDefault())
                return null;

            return viewModel.DialogResult;
        }

        public void Dispose()
        {
            // Interlocked.Exchange leaves null behind, so concurrent or repeated calls dispose the
            // subscription at most once.
            System.Threading.Interlocked.Exchange(ref _disposable, null)?.Dispose();
        }
    }
}
