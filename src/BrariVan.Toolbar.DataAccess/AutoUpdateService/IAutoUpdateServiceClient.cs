/*
 * Gets toolbar update info for a location, optionally saved locally or pinned to specificVersion
 * (null by default), and reloads saved info.
 */
using BrariVan.Toolbar.Foundation.Configuration.Locations;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.DataAccess.AutoUpdateService
{
    public interface IAutoUpdateServiceClient
    {
        Task<IAutoUpdateResult> TryGetToolbarUpdateInfo( ILocation location, bool saveToLocalStorage, string lastLoginName, string specificVersion = null );
        Task<IToolbarAutoUpdateDetailsDto> TryLoadingToolbarUpdateInfoFromLocalStorage();
    }
}
