/*
 * Lists the screens, finds the screen under the mouse cursor, and centres a WPF window on a given
 * screen.
 */
using BrariVan.Toolbar.Foundation.UI.Windows;
using System.Collections.Generic;

namespace BrariVan.Toolbar.Foundation.UI.ScreenManagement
{
    public interface IScreenService
    {
        void CentreWpfWindowOnScreen(IWindow window, IScreen screen);
        IScreen GetScreenWithMouseCursor();
        IEnumerable<IScreen> GetScreens();
    }
}
