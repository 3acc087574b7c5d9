/*
 * Shows the proxy settings dialog in two ways. It can show it modally, through the dialog service
 * or an owner dialog's window, or as a single non-modal instance that is tracked while open. Each
 * showing gets a new view model from the factory, with RestartRequired set before display. While
 * the non-modal dialog is open, GetCurrent returns it and further ShowProxySettings calls only
 * activate it.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using Autofac;
using Common.Logging;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using BrariVan.Toolbar.Foundation.UI.Dialogs.Proxy;
namespace BrariVan.Toolbar.Foundation.UI.Services.Proxy
{
    [ManualRegistration]
    class ProxySettingsService : IProxySettingsService
    {
        private static readonly ILog Log = LogManager.GetLogger<ProxySettingsService>();
        private readonly Func<IProxySettingsDialogViewModel> _proxySettingsDialogViewModelFactory;
        private readonly IDialogService _dialogService;
        private IProxySettingsDialogViewModel _currentlyOpenNonModalDialog;
        public ProxySettingsService(Func<IProxySettingsDialogViewModel> proxySettingsDialogViewModelFactory, IDialogService dialogService) {
            _proxySettingsDialogViewModelFactory = proxySettingsDialogViewModelFactory;
            _dialogService = dialogService;
        }
        public async Task<bool> ShowProxySettingsDialog(bool restartRequired) {
            var dialogViewModel = CreateDialogViewModel(restartRequired);
            var dialogResult = await _dialogService.ShowDialog(dialogViewModel);
            // Comparing with true turns both a false result and a missing result into false.
            return dialogResult == true;
        }
        public async Task<bool> ShowProxySettingsDialog(IDialogViewModel ownerDialog) {
            // When opened from another dialog, it is shown in that dialog's window context and
            // never requires a restart.
            var dialogViewModel = CreateDialogViewModel(false);
            var dialogResult = await ownerDialog.WindowContext.ShowDialog(dialogViewModel);
            return dialogResult == true;
        }
        private IProxySettingsDialogViewModel CreateDialogViewModel(bool restartRequired)
        {
            Log.DebugFormat("Showing proxy settings dialog: restartRequired={0}.", restartRequired);
            var viewModel = _proxySettingsDialogViewModelFactory();
            viewModel.RestartRequired = restartRequired;
            return viewModel;
        }

        public async void ShowProxySettings()
        {
            if (_currentlyOpenNonModalDialog != null)
            {
                _currentlyOpenNonModalDialog.Activate();
            }
            else
            {
                // The field is set before the dialog is shown, so a repeat call during display
                // activates this instance instead of creating another.
                _currentlyOpenNonModalDialog = CreateDialogViewModel( true );
                await TaskHelper.LogAndIgnoreExceptions(
                    _dialogService.Show(_currentlyOpenNonModalDialog, windowStartupLocation: WindowStartupLocation.CenterScreen),
                    Log,
                    "Error on showing proxy settings dialog" );

                // Clearing the field after the awaited Show task completes, including after a
                // logged failure, lets the next call create a fresh dialog.
                _currentlyOpenNonModalDialog = null;
            }
        }

        public IProxySettingsDialogViewModel GetCurrent()
        {
            return _currentlyOpenNonModalDialog;
        }
    }
}
