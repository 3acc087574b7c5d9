/*
 * Builds the main window object around a given main window view model; visible only inside this
 * assembly.
 */
using BrariVan.Toolbar.Foundation.UI.Windows;
using BrariVan.Toolbar.UI.Screens.MainWindow;

namespace BrariVan.Toolbar.UI.Framework.MainWindow
{
    internal interface IMainWindowFactory
    {
        IMainWindow CreateMainWindow(IMainWindowViewModel mainWindowViewModel);
    }
}
