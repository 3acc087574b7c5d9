/*
 * A single read-only flag named for preventing close and minimize of the main window.
 */
namespace BrariVan.Toolbar.UI.Screens.MainWindow
{
    public interface IMainWindowCloseStrategy
    {
        bool PreventCloseAndMinimize { get; }
    }
}
