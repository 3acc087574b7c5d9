/*
 * Backs the insufficient-permission screen with the app key to display and a command that opens
 * support contact details through the injected support service. OpenContactsCommand stays null
 * until Initialize runs, so the view has no working command before then. Both properties raise
 * change notifications, which lets bindings pick up the values Initialize sets after the view is
 * bound.
 */
using System;
using System.Windows.Input;
using Common.Logging;
using BrariVan.Toolbar.Foundation.Model.ContactSupport;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;

namespace BrariVan.Toolbar.Foundation.UI.Workspaces
{
    [ManualRegistration]
    public class InsufficientPermissionScreenViewModel : ViewModelBase, IInsufficientPermissionScreenViewModel
    {
        private static readonly ILog Log = LogManager.GetLogger<InsufficientPermissionScreenViewModel>();

        private readonly ISupportService _supportService;
        private string _appKey;
        private ICommand _openContactsCommand;

        public InsufficientPermissionScreenViewModel(ISupportService supportService)
        {
            _supportService = supportService;
        }

        public ICommand OpenContactsCommand
        {
            get => _openContactsCommand;
            set
            {
                if (_openContactsCommand == value)
                    return;
                _openContactsCommand = value;
                OnPropertyChanged();
            }
        }

        public string AppKey
        {
            get => _appKey;

            private set
            {
                if (_appKey == value)
                    return;
                _appKey = value;
                OnPropertyChanged();
            }
        }

        public void Initialize(string appKey)
        {
            AppKey = appKey;
            // The command awaits OpenContactDetailsAsync through LogAndIgnoreExceptions, so a
            // failure to open contacts is logged and does not escape the command.
            OpenContactsCommand = new ActionCommand(async () =>
                await TaskHelper.LogAndIgnoreExceptions(_supportService.OpenContactDetailsAsync(), Log,
                    $"Failed to open contacts"));
        }

        public void Dispose()
        {
        }
    }
}
