using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.ApplicationMigration
{
    /// <summary>
    /// Decides whether a named app migration may run.
    /// </summary>
    public interface IApplicationMigrationPermissionProvider
    {
        /// <summary>
        /// Checks whether the migration is permitted.
        /// </summary>
        /// <param name="migration">Migration identifier.</param>
        Task<bool> IsMigrationPermitted(string migration);
    }
}
