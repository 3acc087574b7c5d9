/*
 * Contract that removes several windows, identified by key, without asking the user.
 */
using System.Threading.Tasks;
using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts
{
    internal interface IRemoveWindowsWithoutConfirmationCommand
    {
        Task Execute(IWorkspaceManagerState state, UiKey[] windowIds);
    }
}
