/*
 * Builds the main window view, with the given main window view model set as its DataContext.
 */
namespace BrariVan.Toolbar.UI.Framework.MainWindow
{
    internal class MainWindowFactory : IMainWindowFactory
    {
        public Foundation.UI.Windows.IMainWindow CreateMainWindow(Screens.MainWindow.IMainWindowViewModel mainWindowViewModel)
        {
            return new BrariVan.Toolbar.UI.Screens.MainWindow.MainWindow
            { 
                DataContext=mainWindowViewModel
            };
        }
    }
}
