/*
 * Bindable state for the browser part of the web sign-in screen: its height, the wait indicator
 * and its text, and the hosted browser. Setting Browser to a new non-null value raises BrowserSet,
 * which the web login view model uses to start the sign-in.
 */
using System;
using BrariVan.Toolbar.Foundation.InternetExplorer;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.WebLogin.BrowserLogin
{
    /// <summary>
    /// The browser area of the web sign-in screen. The view hands in the browser it hosts through
    /// Browser; BrowserSet tells the sign-in screen that the page can be loaded.
    /// </summary>
    [ManualRegistration]
    internal class BrowserLoginViewModel : ViewModelBase, IBrowserLoginViewModel
    {
        /// <summary>
        /// NaN until the sign-in sets a height. The setter compares with Equals, under which NaN
        /// equals NaN, so setting NaN again raises no change.
        /// </summary>
        private double _webControlHeight = double.NaN;
        private bool _showWaitIndicator;
        private string _waitingText;
        private IComWebBrowser _browser;

        /// <summary>
        /// Starts with an empty handler so it can be raised without a null check.
        /// </summary>
        public event Action<IComWebBrowser> BrowserSet = _ => { };

        public double WebControlHeight
        {
            get => _webControlHeight;
            set
            {
                if (value.Equals(_webControlHeight)) return;
                _webControlHeight = value;
                OnPropertyChanged();
            }
        }

        public bool ShowWaitIndicator
        {
            get => _showWaitIndicator;
            set
            {
                if (value == _showWaitIndicator) return;
                _showWaitIndicator = value;
                OnPropertyChanged();
            }
        }

        public string WaitingText
        {
            get => _waitingText;
            set
            {
                if (value == _waitingText) return;
                _waitingText = value;
                OnPropertyChanged();
            }
        }

        public IComWebBrowser Browser
        {
            get => _browser;
            set
            {
                // Handing in the same browser again raises neither the property change nor
                // BrowserSet.
                if (value == _browser) return;
                _browser = value;
                OnPropertyChanged();
                if (value != null)
                    BrowserSet(value);
            }
        }
    }
}
