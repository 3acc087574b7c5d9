using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces
{
    /// <summary>
    /// This service is a service to provide default visual state (like a default layout)
    /// </summary>
    public interface IDefaultAppStateConsumer
    {
        /// <summary>
        /// Register the default visual state
        /// </summary>
        void RegisterDefaultLayout(UiKey areaId, string defaultLayout);
    }
}
