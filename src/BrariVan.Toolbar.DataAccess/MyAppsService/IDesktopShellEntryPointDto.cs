/*
 * Names a desktop shell entry point, with its properties string and the key of its bundle app.
 */
namespace BrariVan.Toolbar.DataAccess.MyAppsService
{
    public interface IDesktopShellEntryPointDto
    {
        string EntryPointKey { get; }
        string Properties { get; }
        string BundleAppKey { get; }
    }
}
