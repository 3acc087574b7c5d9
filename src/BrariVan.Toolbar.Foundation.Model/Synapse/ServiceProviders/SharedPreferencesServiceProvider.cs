/*
 * Exposes shared preference snapshots to Synapse: each method logs, awaits the matching call on
 * the shared preferences service client and returns its result. Only RestoreSnapshot also touches
 * local state, refreshing the preferences manager cache after the server restore. No method
 * catches exceptions, so service failures reach the caller unchanged.
 */
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.UserPreferencesService;
using BrariVan.Toolbar.Foundation.Model.PreferencesService;
using BrariVan.Toolbar.Synapse.Client;
using BrariVan.Toolbar.Synapse.Client.Provide;

namespace BrariVan.Toolbar.Foundation.Model.Synapse.ServiceProviders
{
    /// <summary>
    ///     Built on sync preferences mechanism. DataAccess.UserPreferencesService is interface for backend API, do not use to expose functionality to synapse.
    ///     SynapseBridge.Scaffolding has interface for synapse app side.
    /// </summary>
    internal sealed class SharedPreferencesServiceProvider : ISharedPreferencesServiceProvider
    {
        private static readonly ILog Log = LogManager.GetLogger<SharedPreferencesServiceProvider>();
        private readonly IPreferencesManager _preferencesManager;
        private readonly ISharedUserPreferencesServiceClient _serviceClient;

        public SharedPreferencesServiceProvider(
            IPreferencesManager preferencesManager,
            ISharedUserPreferencesServiceClient serviceClient
        )
        {
            _preferencesManager = preferencesManager;
            _serviceClient = serviceClient;
        }

        public async Task<string> GetSnapshot(long id)
        {
            Log.DebugFormat("Loading snapshot by id {0}", id);
            var data = await _serviceClient.GetSnapshot(id);
            // The body goes through TruncateLongString with a limit of 50 before logging, while
            // the full string is returned.
            Log.DebugFormat("Loaded snapshot by id {0} with content:\n{1}", id, StringHelper.TruncateLongString(data, 50));
            return data;
        }

        public async Task DeleteSnapshot(long id)
        {
            Log.DebugFormat("Deleting snapshot by id {0}", id);
            await _serviceClient.DeleteSnapshot(id);
            Log.DebugFormat("Deleted snapshot by id {0}", id);
        }

        public async Task UpdateSnapshot(long id, string newName, bool shareWithOthers)
        {
            Log.DebugFormat("Updating snapshot by id {0}", id);
            await _serviceClient.UpdateSnapshot(id, newName, shareWithOthers);
            // The completion log runs only after the update succeeds; a failure skips it.
            Log.DebugFormat("Updated snapshot by id {0} with new name '{1}' and sharing '{2}'", id, newName, shareWithOthers);
        }

        public async Task<long> CreateSnapshot(string path, string name, bool shareWithOthers)
        {
            Log.DebugFormat("Creating snapshot with path '{0}', name '{1}' and sharing '{2}'", path, name, shareWithOthers);
            // The id assigned by the service is returned, so the caller can later get, update,
            // restore or delete this snapshot.
            var id = await _serviceClient.CreateSnapshot(path, name, shareWithOthers);
            Log.DebugFormat("Created snapshot {0} with path '{1}' and name '{2}'", id, path, name);
            return id;
        }

        public async Task RestoreSnapshot(long id)
        {
            Log.DebugFormat("Restoring snapshot {0}", id);
            await _serviceClient.RestoreSnapshot(id);
            // The cache refresh must follow the restore: refreshing first would reload the old
            // values, and skipping it leaves local reads stale until another refresh.
            await _preferencesManager.UpdateCache();
            Log.DebugFormat("Restored snapshot {0}", id);
        }

        public async Task<SnapshotDto[]> GetAvailableSnapshots(string path, bool onlyCurrentUsers)
        {
            Log.DebugFormat("Getting available snapshots by path '{0}' and onlyCurrentUsers '{1}", path, onlyCurrentUsers);
            var snapshots = await _serviceClient.GetSnapshots(path, onlyCurrentUsers);
            // Maps each service record field by field into a SnapshotDto; an empty result gives an
            // empty array and a count of 0 in the log.
            var snapshotDtos = snapshots.Select(x => new SnapshotDto(x.Id, x.Path, x.Owner, x.Name, x.Shared)).ToArray();
            Log.DebugFormat("{0} snapshots has been found by path '{1}' and onlyCurrentUsers '{2}'",
                snapshotDtos.Length, path, onlyCurrentUsers);
            return snapshotDtos;
        }
    }
}
