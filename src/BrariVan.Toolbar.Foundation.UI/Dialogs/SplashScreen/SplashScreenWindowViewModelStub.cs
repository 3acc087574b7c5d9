/*
 * Stands in for the splash view model with fixed environment text, theme and footer. Its Close,
 * Hide and Unhide do nothing, its three commands stay null, it never raises PropertyChanged, and
 * only BringToFront raises an event.
 */
using System;
using System.Windows.Input;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using BrariVan.Toolbar.Foundation.UI.SplashScreen;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen
{
    internal class SplashScreenWindowViewModelStub : ISplashScreenWindowViewModel
    {
        public event Action OnBringToFront = () => { };

        public SplashScreenWindowViewModelStub()
        {
            EnvironmentInfo = "2015.6.0.2555 | SITINTUK";
            Theme = Theme.Night;
            Footer = "Please login to launch Autobahn FX Admin, Autobahn FO Admin, Autobahn FI Admin, App Market Admin";
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        public Theme Theme { get; set; }
        public ISplashScreenContent CurrentContent { get; set; }
        public event Action ClosePopup;

        public void Close()
        {
        }

        public void Dispose()
        {
        }

        public ISplashScreenWorkflow StartSplashScreenWorkflow()
        {
            // No workflow is started, so callers receive null.
            return null;
        }

        public string EnvironmentInfo { get; private set; }
        public ICommand CloseCommand { get; private set; }
        public ICommand HideCommand { get; }
        public ICommand UnhideCommand { get; }
        public string Footer { get; set; }
        public IWindowContext WindowContext { get; set; }

        public void BringToFront()
        {
           OnBringToFront();
        }

        public event Action HidePopup;

        public void Hide()
        {
        }

        public event Action UnhidePopup;

        public void Unhide()
        {
        }
    }
}
