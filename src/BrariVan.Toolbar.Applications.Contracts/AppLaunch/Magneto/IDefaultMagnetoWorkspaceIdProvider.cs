/*
 * Contract that asynchronously supplies the UiKey of the default Magneto workspace.
 */
using BrariVan.Shell.Contracts.Modularity;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto
{
    public interface IDefaultMagnetoWorkspaceIdProvider
    {
        Task<UiKey> GetDefaultWorkspaceId();
    }
}
