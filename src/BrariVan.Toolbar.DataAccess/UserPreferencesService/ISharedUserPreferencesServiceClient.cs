/*
 * Manages shared preference snapshots by id: read, delete, rename and reshare, create under a
 * path, restore, and list by path.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.DataAccess.UserPreferencesService
{
    public interface ISharedUserPreferencesServiceClient
    {
        Task<string> GetSnapshot(long id);
        Task DeleteSnapshot(long id);
        Task UpdateSnapshot(long id, string newName, bool shareWithOthers);
        /// <summary>
        /// Returns the new snapshot's id as a long.
        /// </summary>
        Task<long> CreateSnapshot(string path, string name, bool shared);
        Task RestoreSnapshot(long id);
        Task<IPreferenceSnapshot[]> GetSnapshots(string path, bool onlyMine);
    }
}
