using System.Threading.Tasks;
using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts
{
    /// <summary>
    /// Closes one window without saving it.
    /// </summary>
    internal interface IDiscardAndCloseWindowCommand : IWindowCloseOperationCommand
    {
        Task Execute(IWorkspaceManagerState state, UiKey windowId);
    }
}
