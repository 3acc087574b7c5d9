using System.Threading.Tasks;

namespace BrariVan.Toolbar.Synapse.Client.Provide
{
    /// <summary>
    /// Provides a bridge between Synapse remote calls and the Toolbar SharedPreferences API.
    /// </summary>
    public interface ISharedPreferencesServiceProvider
    {
        /// <summary>
        /// Gets the serialized state of the snapshot with the given ID.
        /// </summary>
        Task<string?> GetSnapshot(long id);

        /// <summary>
        /// Deletes shared preferences snapshot.
        /// </summary>
        Task DeleteSnapshot(long id);

        /// <summary>
        /// Updates shared preferences snapshot name.
        /// </summary>
        Task UpdateSnapshot(long id, string newName, bool shareWithOthers);

        /// <summary>
        /// Creates shared preferences snapshot.
        /// </summary>
        Task<long> CreateSnapshot(string path, string name, bool shareWithOthers);

        /// <summary>
        /// Switches to specific profile
        /// </summary>
        Task RestoreSnapshot(long id);

        /// <summary>
        /// Gets all available snapshots matching the specified path.
        /// </summary>
        /// <param name="path">filter by path</param>
        /// <param name="onlyCurrentUsers">filter by current user</param>
        /// <returns>a task that will retrieve all snapshots matching the provided filters.</returns>
        Task<SnapshotDto[]> GetAvailableSnapshots(string path, bool onlyCurrentUsers);
    }
}
