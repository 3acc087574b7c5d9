/*
 * Disk cache for the apps payload; it writes raw string content but loads back a parsed IAppsDto
 * asynchronously.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.DataAccess.MyAppsService
{
    public interface IMyAppsDiskCache
    {
        bool IsLocalCacheAvailable();
        Task<IAppsDto> LoadAppsFromLocalStorage();
        void UpdateMyAppsCache(string content);
    }
}
