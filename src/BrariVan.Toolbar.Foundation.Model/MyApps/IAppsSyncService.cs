/*
 * Initializes app sync, syncs apps with an optional force, and pushes local updates to the server.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.MyApps
{
    public interface IAppsSyncService
    {
        Task SaveLocalUpdatesToServerAsync();

        Task Init();

        Task SyncApps(bool force);
    }
}
