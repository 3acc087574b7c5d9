/*
 * Local storage for preferences: it loads the cached data as a diff, saves snapshots, and loads or
 * saves pending updates.
 */
using System;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.DataAccess.UserPreferencesService
{
    using Newtonsoft.Json.Linq;

    public interface IPreferencesCacheRepository
    {
        Task<IPreferencesDiff> LoadFromLocalStorage();

        /// <summary>
        /// The timestamp may be null; suffix defaults to null and dropToArchiveDir to false.
        /// </summary>
        Task SaveSnapshotToLocalStorage(JToken objectToSave, DateTimeOffset? timestamp, string entityTag, string suffix = null, bool dropToArchiveDir = false);

        Task<IPreferenceUpdate[]> LoadUpdatesFromStorageSafe();

        Task SaveUpdateToStorage(IPreferenceUpdate[] updates);
    }
}
