/*
 * Contract that turns layout window data into a shared-layout response. The layout key is optional
 * and may be null.
 */
using System.Threading.Tasks;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Magneto.RemoteTabs.Contracts;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts
{
    public interface ICreateSharedLayoutUrlCommand
    {
        Task<ShareLayoutResponse> Execute(WindowLayoutData[] windowsData, UiKey? layoutId);
    }
}
