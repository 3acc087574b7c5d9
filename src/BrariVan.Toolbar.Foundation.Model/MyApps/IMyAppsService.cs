using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.MyApps
{
    public interface IMyAppsService
    {
        /// <summary>
        /// If add is true, app is added to My Apps.
        /// if add is false, app is removed from My Apps. Be aware that there are apps
        /// that belong to MY_APPS location, and removing them from My Apps changes
        /// their locationKey from MY_APPS to COMMON_ZONE.
        /// </summary>
        Task<IToolbarApp> AddOrRemoveFromMyApps(string appKey, bool add);
    }
}
