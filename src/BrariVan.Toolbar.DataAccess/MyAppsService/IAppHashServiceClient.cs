/*
 * Gets the package hash for an app key, location and version.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.DataAccess.MyAppsService
{
    public interface IAppHashServiceClient
    {
        Task<IPackageHashDto> GetAppHash( string appKey, string location, string version );
    }
}
