using BrariVan.Toolbar.Applications.Contracts;

namespace BrariVan.Toolbar.Foundation.UI.MyApps.Location
{
    /// <summary>
    ///  Creates view model for the row in 'Location Settings' dialog datagrid
    /// </summary>
    public interface ILocationViewModelFactory
    {
        /// <summary>
        /// Builds the row view model for one location of the app.
        /// </summary>
        ILocationViewModel Create(IToolbarApp app, AppLocation location);
    }
}
