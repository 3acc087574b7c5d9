/*
 * Per-user settings for one app: its position, whether it launches on startup, default location
 * and package location names, and any custom locations.
 */
namespace BrariVan.Toolbar.DataAccess.MyAppsService
{
    public interface IAppSettingsDto
    {
        string AppKey { get; }

        /// <summary>
        /// 0 if not set
        /// </summary>
        int Position { get; }

        bool LaunchOnStartup { get; }

        string DefaultLocationName { get; }

        string DefaultPackageLocationName { get; }

        ILocationDto[] CustomLocations { get; }
    }
}
