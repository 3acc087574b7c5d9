/*
 * Contract that reads the running workspace and returns one layout record per collected window.
 */
using System.Threading.Tasks;
using GarlaTro.Magneto.RemoteTabs.Contracts;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts
{
    internal interface ICollectRunningLayoutCommand
    {
        Task<WindowLayoutData[]> Execute(IWorkspaceManagerState state);
    }
}
