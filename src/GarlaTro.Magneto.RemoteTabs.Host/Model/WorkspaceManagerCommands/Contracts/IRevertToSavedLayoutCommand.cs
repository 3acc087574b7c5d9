/*
 * Contract that reverts the workspace to its saved layout, with a parent window given.
 */
using System.Threading.Tasks;
using GarlaTro.UI.Windows;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts
{
    internal interface IRevertToSavedLayoutCommand
    {
        Task Execute(IWindow parentWindow, IWorkspaceManagerState state);
    }
}
