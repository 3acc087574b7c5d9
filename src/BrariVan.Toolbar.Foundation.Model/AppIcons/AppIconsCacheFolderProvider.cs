using System.IO;

namespace BrariVan.Toolbar.Foundation.Model.AppIcons
{
    /// <summary>
    /// Keeps the icons of each size in its own folder under the toolbar's app icon cache, for
    /// example IconCache\Icon24.
    /// </summary>
    [ManualRegistration]
    internal sealed class AppIconsCacheFolderProvider : IAppIconsCacheFolderProvider
    {
        private readonly IToolbarDirectoriesProvider _toolbarDirectoriesProvider;

        public AppIconsCacheFolderProvider(IToolbarDirectoriesProvider toolbarDirectoriesProvider)
        {
            _toolbarDirectoriesProvider = toolbarDirectoriesProvider;
        }

        public string BaseAppIconsFolder => _toolbarDirectoriesProvider.AppIconCache;

        public string GetFolderForAppIconsCache(AppIconSize appIconSize)
        {
            return Path.Combine(BaseAppIconsFolder, appIconSize.ToString());
        }
    }
}
