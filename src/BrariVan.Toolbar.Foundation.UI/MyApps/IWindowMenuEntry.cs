/*
 * Menu entry for one app window: its UI key, its title, and whether it is running.
 */
using BrariVan.Shell.Contracts.Modularity;

namespace BrariVan.Toolbar.Foundation.UI.MyApps
{
    public interface IWindowMenuEntry
    {
        UiKey WindowId { get; }
        string Title { get; }
        bool IsRunning { get; }
    }
}
