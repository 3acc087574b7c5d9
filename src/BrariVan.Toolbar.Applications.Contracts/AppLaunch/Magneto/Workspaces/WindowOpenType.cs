/*
 * How a window is opened: as running, as saved, or as both.
 */
namespace BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces
{
    public enum WindowOpenType
    {
        RunningAndSaved,
        Running,
        Saved
    }
}
