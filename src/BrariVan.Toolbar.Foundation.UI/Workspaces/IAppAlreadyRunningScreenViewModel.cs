/*
 * Disposable view model contract giving an app name and an activation command, set up from an app
 * key.
 */
using System;
using System.Windows.Input;

namespace BrariVan.Toolbar.Foundation.UI.Workspaces
{
    internal interface IAppAlreadyRunningScreenViewModel : IDisposable
    {
        ICommand ActivateApp { get; }

        string AppName { get; }

        void Initialize(string appKey);
    }
}
