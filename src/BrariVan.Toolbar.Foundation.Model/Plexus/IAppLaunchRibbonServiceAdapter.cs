/*
 * Declares showing the ribbon window at given window and button rectangles, optionally for a given
 * tab, and an awaitable wait for initialization.
 */
using System.Drawing;
using System.Threading.Tasks;
using BrariVan.Shell.Contracts.Modularity;

namespace BrariVan.Toolbar.Foundation.Model.Plexus;

public interface IAppLaunchRibbonServiceAdapter
{
    Task ShowRibbonWindowAsync(Rectangle windowRectanglePosition, Rectangle buttonRectanglePosition);
    Task WaitTillInitializedAsync();
    Task ShowRibbonWindowForTabAsync(Rectangle windowRectanglePosition, Rectangle buttonRectanglePosition, UiKey activeTabId);
}
