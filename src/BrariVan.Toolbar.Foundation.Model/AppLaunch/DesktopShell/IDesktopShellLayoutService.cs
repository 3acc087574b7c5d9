/*
 * Takes one parameterless notification that the layout windows have changed.
 */
namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell
{
    internal interface IDesktopShellLayoutService
    {
        void NotifyLayoutWindowsChanged();
    }
}
