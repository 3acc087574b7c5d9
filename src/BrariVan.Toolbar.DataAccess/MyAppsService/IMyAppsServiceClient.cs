/*
 * Client calls on the apps list: fetch with app settings, fetch only if modified, and add or
 * remove one app by key.
 */
using System;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.DataAccess.MyAppsService
{
    public interface IMyAppsServiceClient
    {
        Task<IAppsDto> UpdateAndGetApps(IAppSettingsDto[] appSettings, TimeSpan contentReadTimeout);
        /// <summary>
        /// The date is nullable; the date and tag have the same types as IAppsDto's LastSyncDate
        /// and EntityTag.
        /// </summary>
        Task<IAppsDto> GetAppsIfModified(DateTimeOffset? ifModifiedSinceDate, string entityTag, TimeSpan contentReadTimeout);
        Task AddToMyApps(string key);
        Task RemoveFromMyApps(string key);
    }
}
