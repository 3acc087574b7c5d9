/*
 * Contract that removes a saved layout after confirmation. A parent window is passed in to own the
 * dialog.
 */
using System.Threading.Tasks;
using GarlaTro.UI.Windows;
using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts
{
    internal interface IRemoveLayoutWithConfirmationCommand
    {
        Task Execute(UiKey layoutId, IWindow parentWindow, IWorkspaceManagerState state);
    }
}
