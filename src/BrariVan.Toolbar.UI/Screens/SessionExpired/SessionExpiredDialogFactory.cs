/*
 * Shows the session-expiry dialog and turns the user's choice into a restart or a close. A restart
 * message from the lite manager can also end the dialog early. Each call builds a fresh view model
 * and records it under a lock as the active dialog, so GetActiveDialog can read it from other
 * threads. The dialog then races a restart signal raised by a temporary OnMessage subscription. If
 * the signal wins, the dialog is cancelled through a token linked to the caller's, and the
 * signal's true value becomes the result.
 */
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model.Lite;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.UI.Screens.SessionExpired
{
    [ManualRegistration]
    internal class SessionExpiredDialogFactory : ISessionExpiredDialogFactory
    {
        private readonly IDialogService _dialogService;
        private readonly ISessionExpiryViewModelFactory _sessionExpiryViewModelFactory;
        private readonly IToolbarLiteManager _toolbarLiteManager;
        private readonly IToolbarContext _context;
        /// <summary>
        /// Holds the view model of the dialog now on screen, or null; it is read and written only
        /// inside _activeDialogViewModelLock.
        /// </summary>
        private ISessionExpiryViewModel _activeDialogViewModel;
        //using Common.Logging here on purpose, even though the rest of Toolbar NG is using Tracer. This makes
        //the remaining code-path lighter, instead of bringing in the entire Toolbar and DataAccess. Also refrain
        //from injecting via constructor, to make this class easier to work with for legacy reason.
        private readonly ILog Log = LogManager.GetLogger<ISessionExpiredDialogFactory>();
        private readonly object _activeDialogViewModelLock = new object();

        public SessionExpiredDialogFactory(
            IDialogService dialogService,
            ISessionExpiryViewModelFactory sessionExpiryViewModelFactory,
            IToolbarLiteManager toolbarLiteManager,
            IToolbarContext context)
        {
            _dialogService = dialogService;
            _sessionExpiryViewModelFactory = sessionExpiryViewModelFactory;
            _toolbarLiteManager = toolbarLiteManager;
            _context = context;
        }

        public async Task<SessionExpiryDialogResult> ShowSessionExpiredDialog(CancellationToken cancellationToken)
        {
            var sessionExpiryViewModel = _sessionExpiryViewModelFactory.Create();
            Log.Info($"Showing dialog {sessionExpiryViewModel.Title}");
            // Set before the dialog is shown, so GetActiveDialog already sees it while the dialog
            // is open.
            lock (_activeDialogViewModelLock)
            {
                _activeDialogViewModel = sessionExpiryViewModel;
            }

            bool? result;
            // Linked to the caller's token, so either caller cancellation or a restart signal can
            // close the popup.
            using (var closePopupCTS = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
            {
                var tbliteRestartTCS = new TaskCompletionSource<bool?>();
                using (CreateTbliteRestartMessageSubscription(tbliteRestartTCS))
                {
                    var firstTaskDone = await TaskHelper.WhenAny(new[]
                    {
                        _dialogService.ShowMainDialog(sessionExpiryViewModel, closePopupCTS.Token),
                        tbliteRestartTCS.Task
                    }).ConfigureAwait(false);

                    //tblite restart triggered
                    if (firstTaskDone == tbliteRestartTCS.Task)
                    {
                        //close the popup and wait for the result
                        closePopupCTS.Cancel();
                    }

                    // Awaits whichever task finished first; after a restart this is the completed
                    // signal holding true, so RestartSession follows.
                    result = await firstTaskDone;
                    if (result.HasValue && result.Value)
                    {
                        Log.Info($"User chose restart from {sessionExpiryViewModel.Title} dialog");
                    }
                    else
                    {
                        Log.Info($"User chose close from {sessionExpiryViewModel.Title} dialog");
                    }
                }
            }

            lock (_activeDialogViewModelLock)
            {
                _activeDialogViewModel = null;
            }

            // Only true restarts; false and null both map to CloseToolbar.
            if (result.HasValue && result.Value)
            {
                return SessionExpiryDialogResult.RestartSession;
            }

            return SessionExpiryDialogResult.CloseToolbar;
        }

        /// <summary>
        /// Returns the dialog being shown right now, or null when none is.
        /// </summary>
        public ISessionExpiryViewModel GetActiveDialog()
        {
            lock (_activeDialogViewModelLock)
            {
                return _activeDialogViewModel;
            }
        }

        /// <summary>
        /// Completes tcs with true on the first Restart message; TrySetResult turns later Restart
        /// messages into no-ops, and other message types are ignored. Disposing the returned object
        /// unsubscribes, so the handler lives only as long as the using block.
        /// </summary>
        private IDisposable CreateTbliteRestartMessageSubscription(TaskCompletionSource<bool?> tcs)
        {
            Action<LiteMessage> handler = (LiteMessage message) =>
            {
                if (message.MessageType == LiteMessageType.Restart)
                {
                    tcs.TrySetResult(true);
                }
            };

            _toolbarLiteManager.OnMessage += handler;
            return System.Reactive.Disposables.Disposable.Create(
                () => _toolbarLiteManager.OnMessage -= handler);
        }
    }
}
