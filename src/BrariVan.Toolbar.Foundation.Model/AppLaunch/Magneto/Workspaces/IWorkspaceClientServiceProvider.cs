using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces
{
    /// <summary>
    /// This service provides business logic actions for new persona.
    /// </summary>
    public interface IWorkspaceClientServiceProvider
    {
        /// <summary>
        /// Wraps for client provider only
        /// </summary>
        void Initialize();
    }

}
