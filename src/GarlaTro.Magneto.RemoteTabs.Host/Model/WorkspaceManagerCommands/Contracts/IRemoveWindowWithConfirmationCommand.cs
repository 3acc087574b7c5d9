/*
 * Contract that removes the given window after confirmation, using the manager state.
 */
using System.Threading.Tasks;
using GarlaTro.UI.Windows;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts
{
    internal interface IRemoveWindowWithConfirmationCommand
    {
        Task Execute(IWindow window, IWorkspaceManagerState state);
    }
}
