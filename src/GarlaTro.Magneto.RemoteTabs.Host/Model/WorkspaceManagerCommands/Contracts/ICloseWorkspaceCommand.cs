/*
 * Asynchronous contract that closes the workspace described by the manager state.
 */
using System.Threading.Tasks;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts
{
    internal interface ICloseWorkspaceCommand
    {
        Task Execute(IWorkspaceManagerState state);
    }
}
