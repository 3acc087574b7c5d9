/*
 * Contract that saves the current workspace described by the manager state.
 */
using System.Threading.Tasks;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts
{
    internal interface ISaveCommand
    {
        Task Execute(IWorkspaceManagerState state);
    }
}
