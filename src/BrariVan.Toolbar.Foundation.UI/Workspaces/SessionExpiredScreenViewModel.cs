/*
 * Supplies a session-expired screen with the user name and a restart command; Initialize sets
 * both, and each setter raises a change notice only when the value actually changes.
 */
using System;
using System.Windows.Input;
using Autofac;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;

namespace BrariVan.Toolbar.Foundation.UI.Workspaces
{
    [ManualRegistration]
    public class SessionExpiredScreenViewModel : ViewModelBase, ISessionExpiredScreenViewModel
    {
        private ICommand _restartCommand;
        private string _userName;

        public string UserName
        {
            get { return _userName; }
            private set
            {
                if (value == _userName) return;
                _userName = value;
                OnPropertyChanged(nameof(UserName));
            }
        }

        public ICommand RestartCommand
        {
            get { return _restartCommand; }
            set
            {
                // Compared by reference, so a new command instance always notifies, even if it
                // wraps the same action.
                if (ReferenceEquals(_restartCommand, value)) return;
                _restartCommand = value;
                OnPropertyChanged(nameof(RestartCommand));
            }
        }

        public void Initialize(string userName, Action restart)
        {
            UserName = userName;
            // Each call builds a new ActionCommand, so calling Initialize again replaces the
            // command and notifies bound views.
            RestartCommand = new ActionCommand(restart);
        }

        public void Dispose()
        {
        }
    }
}
