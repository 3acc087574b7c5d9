/*
 * Contract that opens a new area from a request and returns the resulting response asynchronously.
 */
using System.Threading.Tasks;
using GarlaTro.Magneto.RemoteTabs.Contracts;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts
{
    internal interface IOpenAreaCommand
    {
        Task<OpenNewAreaResponse> Execute(OpenNewAreaRequest request, IWorkspaceManagerState state);
    }
}
