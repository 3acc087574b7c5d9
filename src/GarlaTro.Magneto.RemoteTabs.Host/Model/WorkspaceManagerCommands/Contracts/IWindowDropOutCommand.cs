/*
 * Contract for tabs dragged out of a window. It takes a version number, both window keys and the
 * moved tab keys.
 */
using System.Threading.Tasks;
using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts
{
    internal interface IWindowDropOutCommand
    {
        Task Execute(long version, UiKey windowKey, UiKey droppedOutWindowKey, UiKey[] movedTabIds);
    }
}
