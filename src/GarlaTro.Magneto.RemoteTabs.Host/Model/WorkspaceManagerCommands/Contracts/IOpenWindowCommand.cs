/*
 * Contract that opens a window from its DTO and returns the created UI component. Two flags decide
 * positioning strategy and focus.
 */
using System.Threading.Tasks;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts
{
    internal interface IOpenWindowCommand
    {
        Task<IUiComponent> Execute(IWorkspaceManagerState state,
            WindowDto windowDto,
            bool useDefaultPositionStrategy,
            bool stealFocus);
    }
}
