using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces
{
    /// <summary>
    /// Reports window layouts in three groups: running windows, saved windows and windows from a
    /// saved layout.
    /// </summary>
    public interface IWindowsReporter
    {
        /// <summary>
        /// Reports all the window layout items containing running windows, window layout items
        /// containing a default layout and items
        /// containing windows that go to the new persona for some reason (like an offline application)
        /// </summary>
        void ReportAllWindows(WindowLayoutItem[] runningWindows, WindowLayoutItem[] savedWindows, WindowLayoutItem[] savedLayoutWindows);
    }
}
