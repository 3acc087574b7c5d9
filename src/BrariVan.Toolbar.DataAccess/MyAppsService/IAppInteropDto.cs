/*
 * Whether an app uses Plexus interop, and its Plexus ids.
 */
namespace BrariVan.Toolbar.DataAccess.MyAppsService
{
    public interface IAppInteropDto
    {
        bool PlexusInteropEnabled { get; }

        string[] PlexusIds { get; }
    }
}
