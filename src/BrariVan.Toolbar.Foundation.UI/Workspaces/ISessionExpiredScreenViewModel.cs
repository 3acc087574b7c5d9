/*
 * Disposable view model contract exposing a user name and a restart command; Initialize supplies
 * both the name and the restart action.
 */
using System;
using System.Windows.Input;

namespace BrariVan.Toolbar.Foundation.UI.Workspaces
{
    public interface ISessionExpiredScreenViewModel : IDisposable
    {
        string UserName { get; }

        ICommand RestartCommand { get; }
   
        void Initialize(string userName, Action restart);
    }
}
