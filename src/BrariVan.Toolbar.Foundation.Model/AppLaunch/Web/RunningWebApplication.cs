using System;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.DataAccess.Analytic;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Web
{
    /// <summary>
    /// A web app open in its own toolbar window: the browser app shows the page, the window holds
    /// it. The app ends when its window has closed; closing either side closes the other.
    /// </summary>
    internal sealed class RunningWebApplication : RunningApplicationBase, IRunningWebApplication
    {
        private readonly IWebBrowserApp _webBrowserApp;
        private readonly IWebBrowserWindow _window;
        private AppClosingReason _closingReason = AppClosingReason.No;
        private int _closed;

        public RunningWebApplication(ILaunchMessage launchMessage, IWebBrowserApp webBrowserApp, IWebBrowserWindow window)
            : base(launchMessage)
        {
            _webBrowserApp = webBrowserApp;
            _window = window;
            _window.Closed += OnWindowClosed;
        }

        public override event Action<IRunningApplication, ApplicationClosedEventArgs> ApplicationClosed = delegate { };

        public override int? ProcessId => _webBrowserApp.ProcessId;

        public override void BringToFront()
        {
            _window.BringToFront();
        }

        protected override Task DoCloseApplication(AppClosingReason reason)
        {
            _closingReason = reason;
            return _window.ForceClose();
        }

        /// <summary>
        /// Only a launch that carries direct link parameters changes the open page's query string.
        /// </summary>
        public override void TryReload(ILaunchMessage launchMessage)
        {
            if (launchMessage.DirectLinkAppParams != null)
            {
                _webBrowserApp.ChangeQueryString(launchMessage.DirectLinkAppParams);
            }
        }

        public void Refresh()
        {
            _webBrowserApp.Refresh();
        }

        public Task Reauthenticate()
        {
            return _webBrowserApp.Reauthenticate();
        }

        public Task OnSessionExpired()
        {
            _window.OnSessionExpired();
            return _webBrowserApp.OnSessionExpired();
        }

        public Task OnSessionRestoring()
        {
            _window.OnSessionRestoring();
            return TaskHelper.CompletedTask;
        }

        public Task OnSessionRestored()
        {
            return _webBrowserApp.OnSessionRestored();
        }

        private void OnWindowClosed()
        {
            if (Interlocked.Exchange(ref _closed, 1) == 0)
            {
                _window.Closed -= OnWindowClosed;
                ApplicationClosed(this, new ApplicationClosedEventArgs(0, _closingReason));
            }
        }
    }
}
