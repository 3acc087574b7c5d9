using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using BrariVan.Shell.Contracts.Modularity;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.ApplicationMigration
{
    /// <summary>
    /// Migrates apps stored in window layout items to their new keys.
    /// </summary>
    public interface IWindowApplicationsMigrator
    {
        /// <summary>
        /// Encapsulates logic for migration of the applications within per window layout items.
        /// </summary>
        /// <returns>Returned collection of new keys of affected areas.</returns>
        Task<UiKey[]> MigrateApplications(WindowLayoutItem[] windows);
    }
}
