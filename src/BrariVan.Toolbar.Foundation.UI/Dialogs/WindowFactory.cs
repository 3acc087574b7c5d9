/*
 * Creates the windows for dialogs and splash screens and binds each one to its view model through
 * DataContext.
 */
using System.ComponentModel;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen;
using BrariVan.Toolbar.Foundation.UI.Windows;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs
{
    internal class WindowFactory : IWindowFactory
    {
        public IWindow CreateDialogWindow(IDialogViewModel viewModel)
        {
            return new DialogWindow { DataContext = viewModel };
        }

        public IWindow CreateSplashScreenWindow(INotifyPropertyChanged viewModel, SplashScreenType screenType)
        {
            IWindow window;
            // Only DialogLike gets a SplashScreenWindow; every other splash screen type gets a
            // SplashScreenRectWindow.
            if (screenType == SplashScreenType.DialogLike)
            {
                window = new SplashScreenWindow();
            }
            else
            {
                window = new SplashScreenRectWindow();
            }
            window.DataContext = viewModel;
            return window;
        }
    }
}
