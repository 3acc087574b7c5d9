/*
 * Shared host for a WebView2 login page. On load it starts runtime initialization, navigates to
 * the view model's starting URL and subscribes to navigation events. Completed navigations are
 * judged here first: a failed load or an exception sets the view model's failure state. Reaching
 * the token-to-saml address hands all WebView cookies, plus the subclass's LoginType, to the view
 * model. The bool result tells an overriding subclass whether the navigation was already dealt
 * with, and IsBusy raises PropertyChanged so bound UI can show progress.
 */
using Common.Logging;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model.WebView2;
using BrariVan.Toolbar.Login.UI.ViewModels.Common;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace BrariVan.Toolbar.Login.UI.UserControls
{
    public abstract class WebViewWrapperBase : UserControl, INotifyPropertyChanged
    {
        private bool _isBusy;

        protected abstract ILog Log { get; }
        /// <summary>
        /// Resolved on first use of ViewModel. Lazy caches that first result for the control's
        /// lifetime, null included.
        /// </summary>
        private readonly Lazy<WebBasedStepViewModelBase> _viewModelLazy;

        public WebBasedStepViewModelBase ViewModel => _viewModelLazy.Value;

        public bool IsBusy
        {
            get => _isBusy;
            protected set
            {
                // PropertyChanged is raised only on an actual change.
                if (value == _isBusy) return;
                _isBusy = value;
                OnPropertyChanged();
            }
        }

        protected abstract WebView2 WebView { get; }
        protected abstract LoginType LoginType { get; }

        protected WebViewWrapperBase()
        {
            _viewModelLazy = new Lazy<WebBasedStepViewModelBase>(GetViewModel);

            Loaded += (sender, args) =>
            {
                // Runtime initialization is started without being awaited, and Source is set
                // straight from DataContext rather than through ViewModel.
                TaskHelper.IgnoreAwait(WebView2RuntimeUtil.InitializeWebView(WebView));

                WebView.Source = ((WebBasedStepViewModelBase)DataContext).GetStartingUrl();
                WebView.NavigationStarting += WebViewOnNavigationStarting;
                WebView.NavigationCompleted += WebViewOnNavigationCompleted;

                IsBusy = true;
            };
        }

        private WebBasedStepViewModelBase GetViewModel()
        {
            WebBasedStepViewModelBase vm = null;
            // Dispatcher.Invoke lets the first ViewModel read happen from a non-UI thread, such as
            // a task continuation, while DataContext is still read on the UI thread.
            Dispatcher.Invoke(() => vm = (WebBasedStepViewModelBase)DataContext);

            return vm;
        }

        private void WebViewOnNavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
        {
            // This handler only logs; any navigation kind outside the three listed throws
            // ArgumentOutOfRangeException.
            switch (e.NavigationKind)
            {
                case CoreWebView2NavigationKind.Reload:
                    Log.Info($"Page refresh starting. IsUserInitiated: {e.IsUserInitiated}. Url: {e.Uri}");
                    break;
                case CoreWebView2NavigationKind.BackOrForward:
                    Log.Info(
                        $"History navigation starting. IsUserInitiated: {e.IsUserInitiated}. Url: {e.Uri}");
                    break;
                case CoreWebView2NavigationKind.NewDocument:
                    if (e.IsRedirected)
                    {
                        Log.Info($"Redirect starting. IsUserInitiated: {e.IsUserInitiated}. Url: {e.Uri}");
                    }
                    else
                    {
                        Log.Info($"Navigation starting. IsUserInitiated: {e.IsUserInitiated}. Url: {e.Uri}");
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void WebViewOnNavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            TaskHelper.IgnoreAwait(WebViewOnNavigationCompletedHandler(e));
        }

        /// <summary>
        /// Returns true when this navigation was dealt with, so overrides stop. False means the
        /// page is neither an error nor the final address.
        /// </summary>
        protected virtual async Task<bool> WebViewOnNavigationCompletedHandler(CoreWebView2NavigationCompletedEventArgs e)
        {
            // A null view model means DataContext was absent at the first read, so handling is
            // skipped without marking the navigation handled.
            if (ViewModel == null)
            {
                Log.Warn($"WebView.NavigationCompleted has been raised, but ViewModel is null. Most likely, the login state machine has moved to the next step already. This navigation event will not be handled.");
                return false;
            }

            try
            {
                if (ViewModel.EmulateWebLoginFailure)
                {
                    Log.Warn($"EmulateWebLoginFailure is specified. Throwing a test exception.");
                    // Thrown on purpose so the catch below takes the normal failure path.
                    throw new Exception("Test error. EmulateWebLoginFailure is specified.");
                }

                // Any unsuccessful load, or a status of 400 or more such as 404, counts as a
                // failure even if a page rendered.
                if (!e.IsSuccess || e.HttpStatusCode >= 400)
                {
                    Log.Error(
                        $"Navigation failed. HTTP Status: {e.HttpStatusCode}, WebErrorStatus {e.WebErrorStatus}, Url: {WebView.Source}");
                    ViewModel.NavigationFailed();
                    IsBusy = false;

                    return true;
                }

                Log.Info($"Navigation completed. HTTP Status: {e.HttpStatusCode}, Url: {WebView.Source}");

                if (WebView.Source.PathAndQuery.Contains(@"/tbws/api/sso/token-to-saml"))
                {
                    // A null URI asks the cookie manager for every cookie, not only those for this
                    // page.
                    var cookies = await WebView.CoreWebView2.CookieManager.GetCookiesAsync(null);
                    ViewModel.NavigationCompleted(cookies, LoginType);

                    IsBusy = false;

                    return true;
                }
            }
            catch (Exception ex)
            {
                Log.Error($"Error when handling navigation.", ex);

                ViewModel.NavigationFailed();
                IsBusy = false;

                return true;
            }

            return false;
        }

        public virtual event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void ShowCidpPageBtnClick(object sender, RoutedEventArgs e)
        {
            // Toggles between 0 and 300. An unset Height is NaN, which is not equal to 0, so the
            // first click on an auto-sized view collapses it.
            WebView.Height = WebView.Height == 0 ? 300 : 0;

        }
    }
}
