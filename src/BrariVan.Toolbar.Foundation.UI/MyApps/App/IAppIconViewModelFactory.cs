using BrariVan.Toolbar.Applications.Contracts;

namespace BrariVan.Toolbar.Foundation.UI.MyApps.App
{
    /// <summary>
    /// Used for creating app icons for My Apps and other parts (i.e. Application details dialog)
    /// </summary>
    public interface IAppIconViewModelFactory
    {
        /// <summary>
        /// Creates the IAppIconViewModel for specified app IToolbarApp.
        /// </summary>
        /// <param name="toolbarApp"></param>
        /// <param name="appIconContext"></param>
        /// <param name="category"></param>
        /// <returns></returns>
        IAppIconViewModel Create(IToolbarApp toolbarApp, IAppIconContext appIconContext, AppCategory? category = null);
    }
}
