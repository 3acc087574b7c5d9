/*
 * Gives a base icon folder and one cache folder for each AppIconSize value.
 */
namespace BrariVan.Toolbar.Foundation.Model.AppIcons
{
    public interface IAppIconsCacheFolderProvider
    {
        string BaseAppIconsFolder { get; }
        string GetFolderForAppIconsCache(AppIconSize appIconSize);
    }
}
