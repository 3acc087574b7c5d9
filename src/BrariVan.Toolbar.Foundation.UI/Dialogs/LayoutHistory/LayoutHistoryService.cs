/*
 * Opens the layout history dialog or brings back the one already open. ShowLayoutHistory activates
 * the tracked view model if one exists; otherwise it creates a new one from the factory, records
 * it, subscribes to its close notification and initializes it before handing it to the dialog
 * service. The close handler clears the record so the next call builds a fresh dialog, and
 * GetActiveDialog reads the same record under the shared lock.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.Model.LayoutService.History;
using BrariVan.Shell.Contracts.Modularity;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.LayoutHistory
{
    [ManualRegistration]
    internal class LayoutHistoryService : ILayoutHistoryService, ILayoutHistoryDialogFactory
    {
        private readonly Func<ILayoutHistoryDialogViewModel> _layoutHistoryDialogViewModelFactory;
        private readonly IDialogService _dialogService;
        private ILayoutHistoryDialogViewModel _currentlyOpenViewModel;

        /// <summary>
        /// Guards _currentlyOpenViewModel, which is read and written from the show, query and close
        /// paths.
        /// </summary>
        private readonly object _activeDialogViewModelLock = new object();

        private static readonly global::Common.Logging.ILog Log =
            global::Common.Logging.LogManager.GetLogger<LayoutHistoryService>();

        public LayoutHistoryService(
            Func<ILayoutHistoryDialogViewModel> layoutHistoryDialogViewModelFactory, IDialogService dialogService)
        {
            _layoutHistoryDialogViewModelFactory = layoutHistoryDialogViewModelFactory;
            _dialogService = dialogService;
        }

        public async Task ShowLayoutHistory(UiKey layoutId)
        {
            ILayoutHistoryDialogViewModel openDialog;
            lock (_activeDialogViewModelLock)
            {
                openDialog = _currentlyOpenViewModel;
            }

            if (openDialog != null)
            {
                Log.DebugFormat("Layout history window is already open, activating it.");
                openDialog.Activate();
                return;
            }

            var viewModel = _layoutHistoryDialogViewModelFactory();
            lock (_activeDialogViewModelLock)
            {
                // The view model is recorded before it is shown, so a repeat call made while the
                // dialog is open activates it instead of opening a second one.
                _currentlyOpenViewModel = viewModel;
            }
            viewModel.CloseObservable.Subscribe(OnClose);
            // Initialize runs before Show, so the title is set and loading has begun by the time
            // the window appears.
            viewModel.Initialize(layoutId);

            // Errors from showing the window are logged and not rethrown; the record is cleared
            // only through OnClose.
            await TaskHelper.LogAndIgnoreExceptions(_dialogService.Show(viewModel), Log,
                $"Error showing layout history window for layout '{layoutId}'");
        }

        public ILayoutHistoryDialogViewModel GetActiveDialog()
        {
            lock (_activeDialogViewModelLock)
            {
                return _currentlyOpenViewModel;
            }
        }

        /// <summary>
        /// The dialog result is ignored, so any close, whether restore or cancel, frees the slot.
        /// </summary>
        private void OnClose(bool? result)
        {
            lock (_activeDialogViewModelLock)
            {
                _currentlyOpenViewModel = null;
            }
        }
    }
}
