/*
 * Bridges a preferences service, which holds live preferences under a path, and a snapshot
 * service, which stores byte content with a schema string. Snapshot content is the preferences'
 * compact JSON encoded as UTF-8 bytes, and the snapshot client carries those bytes as base64.
 * Content reverses both steps. Restoring builds an update from the stored schema and text, then
 * saves it through a preferences client created for an empty path.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess.UserPreferencesService;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using Newtonsoft.Json;

namespace BrariVan.Toolbar.DataAccess.Http.UserPreferencesService
{
    /// <summary>
    /// Snapshots of the user's preferences under a path, kept by the snapshot service with the
    /// path as their schema and the preferences' JSON as their content. Creating one reads the
    /// preferences under the path from the preferences service; restoring one writes its content
    /// back there.
    /// </summary>
    internal sealed class SharedUserPreferencesServiceClient : ISharedUserPreferencesServiceClient
    {
        private const string ClientName = "SharedPreferencesClient";

        private readonly ISnapshotServiceClient _snapshotServiceClient;
        private readonly IPreferencesServiceClientFactory _preferencesServiceClientFactory;
        private readonly IPreferenceUpdateBuilder _preferenceUpdateBuilder;
        private readonly IToolbarContext _toolbarContext;

        public SharedUserPreferencesServiceClient(ISnapshotServiceClient snapshotServiceClient, IPreferencesServiceClientFactory preferencesServiceClientFactory,
            IPreferenceUpdateBuilder preferenceUpdateBuilder, IToolbarContext toolbarContext)
        {
            _snapshotServiceClient = snapshotServiceClient;
            _preferencesServiceClientFactory = preferencesServiceClientFactory;
            _preferenceUpdateBuilder = preferenceUpdateBuilder;
            _toolbarContext = toolbarContext;
        }

        public async Task<string> GetSnapshot(long id)
        {
            // Returns the decoded JSON text, not the snapshot record.
            return Content(await _snapshotServiceClient.GetSnapshot(id).ConfigureAwait(false));
        }

        public Task DeleteSnapshot(long id)
        {
            return _snapshotServiceClient.DeleteSnapshot(id);
        }

        public async Task UpdateSnapshot(long id, string newName, bool shareWithOthers)
        {
            var snapshot = await _snapshotServiceClient.GetSnapshot(id).ConfigureAwait(false);
            // Changes only the name and sharing: the stored content and schema are sent back
            // unchanged, decoded from base64 here and re-encoded by the snapshot client.
            await _snapshotServiceClient.UpdateSnapshot(id, Convert.FromBase64String(snapshot.ContentBase64), snapshot.Schema, newName, shareWithOthers).ConfigureAwait(false);
        }

        public async Task<long> CreateSnapshot(string path, string name, bool shared)
        {
            var preferences = await _preferencesServiceClientFactory.Create(path, ClientName).LoadData(true).ConfigureAwait(false);
            // Formatting.None writes the preferences as compact JSON with no indentation.
            var content = preferences.Data.ToString(Formatting.None);
            return await _snapshotServiceClient.CreateSnapshot(Encoding.UTF8.GetBytes(content), path, name, shared).ConfigureAwait(false);
        }

        public async Task RestoreSnapshot(long id)
        {
            var snapshot = await _snapshotServiceClient.GetSnapshot(id).ConfigureAwait(false);
            // The update is stamped with the current time.
            var update = _preferenceUpdateBuilder.Build(snapshot.Schema, Content(snapshot), DateTimeOffset.UtcNow);
            var result = await _preferencesServiceClientFactory.Create(string.Empty, ClientName).SaveData(update, null, null).ConfigureAwait(false);
            // Any status other than Success becomes an InvalidOperationException naming the
            // snapshot, its schema and the status.
            if (result.Status != SaveOperationStatus.Success)
            {
                throw new InvalidOperationException($"Snapshot {id} was not restored to '{snapshot.Schema}': {result.Status}");
            }
        }

        public async Task<IPreferenceSnapshot[]> GetSnapshots(string path, bool onlyMine)
        {
            var snapshots = await _snapshotServiceClient.GetAllSnapshots(path).ConfigureAwait(false);
            var userLogin = _toolbarContext.Session?.UserLogin;
            return snapshots
                .Where(s => !onlyMine || string.Equals(s.Owner, userLogin, StringComparison.OrdinalIgnoreCase))
                .Select(s => (IPreferenceSnapshot)new PreferenceSnapshot { Id = s.Id, Name = s.Name, Shared = s.Shared, Path = s.Schema, Owner = s.Owner })
                .ToArray();
        }

        private static string Content(ISnapshot snapshot)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(snapshot.ContentBase64));
        }
    }
}
