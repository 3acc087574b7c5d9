/*
 * Snapshot storage keyed by schema and id: list by schema, create from bytes, fetch, update or
 * delete by id.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.DataAccess.UserPreferencesService
{
    public interface ISnapshotServiceClient
    {
        Task<ISnapshot[]> GetAllSnapshots(string schema);

        /// <summary>
        /// Content is sent as bytes, while ISnapshot returns it as a Base64 string; the call
        /// returns the new id.
        /// </summary>
        Task<long> CreateSnapshot(byte[] content, string schema, string snapshotName, bool shared);

        Task DeleteSnapshot(long id);

        Task<ISnapshot> GetSnapshot(long id);

        Task UpdateSnapshot(long id, byte[] content, string schema, string snapshotName, bool shared);
    }
}
