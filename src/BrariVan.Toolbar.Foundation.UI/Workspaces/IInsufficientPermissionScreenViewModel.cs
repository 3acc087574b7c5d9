/*
 * Disposable view model contract keyed by an app key given through Initialize, with a settable
 * command that opens contacts.
 */
using System;
using System.Windows.Input;

namespace BrariVan.Toolbar.Foundation.UI.Workspaces
{
    public interface IInsufficientPermissionScreenViewModel : IDisposable
    {
        string AppKey { get; }

        /// <summary>
        /// Opens contacts view
        /// </summary>
        ICommand OpenContactsCommand { get; set; }

        void Initialize(string appKey);
    }
}
