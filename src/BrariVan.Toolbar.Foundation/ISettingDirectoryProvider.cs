/*
 * Supplies the user settings directory path; IToolbarDirectoriesProvider extends it.
 */
namespace BrariVan.Toolbar.Foundation
{
    public interface ISettingDirectoryProvider
    {
        string UserSettingsDirectory { get; }
    }
}
