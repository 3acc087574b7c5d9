using System.Threading.Tasks;
using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts
{
    /// <summary>
    /// Saves one window, then closes it.
    /// </summary>
    internal interface ISaveAndCloseWindowCommand : IWindowCloseOperationCommand
    {
        Task Execute(IWorkspaceManagerState state, UiKey windowId);
    }
}
