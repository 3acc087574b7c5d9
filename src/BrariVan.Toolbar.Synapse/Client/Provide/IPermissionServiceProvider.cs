namespace BrariVan.Toolbar.Synapse.Client.Provide
{
    using System.Threading.Tasks;

    /// <summary>
    /// Provider interface for the permission service
    /// </summary>
    public interface IPermissionServiceProvider
    {
        /// <summary>
        /// Gets the permissions for the given domain.
        /// </summary>
        /// <param name="domain">name of the domain for which permissions should be returned</param>
        /// <returns>array that contains all permissions</returns>
        Task<string[]> GetPermissions(string domain);
    }
}
