/*
 * Bridges one web browser app to the Magneto web adapter. Browser events (window actions, title,
 * size, window handle, flashing, load status, badge and tab colour) and the session calls are
 * passed to the adapter under the browser's BrowserAppId. Most adapter failures are logged rather
 * than rethrown. Initialize must run before any other member, because nearly every member reads
 * _webBrowserApp. Closing works in both directions: when the browser closes, its handlers are
 * detached and the adapter is asked to close the window, and when the base class raises
 * ApplicationClosed, the browser is force-closed.
 */
using System;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Web;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Bundle;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Web;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.WebBrowsers.Contracts;
using GarlaTro.UI.Contracts.Modularity.Controllers.TabStatusColor;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Web
{
    /// <summary>
    /// Besides the running-app contract, the class acts as the browser's dialog, menu and layout
    /// handler, registering itself for these roles in Initialize.
    /// </summary>
    internal sealed class MagnetoWebRunningApp : MagnetoRunningApplication, IMagnetoWebRunningApp, IWebBrowserDialogHandler, IWebBrowserApplicationMenuHandler, IWebBrowserLayoutHandler
    {
        private static readonly ILog Log = LogManager.GetLogger<MagnetoWebRunningApp>();
        /// <summary>
        /// Null until Initialize assigns it, and never replaced afterwards.
        /// </summary>
        private IWebBrowserApp _webBrowserApp;
        /// <summary>
        /// One adapter per running app, created by MagnetoWebRunningAppFactory with the current
        /// Magneto host address.
        /// </summary>
        private readonly IMagnetoWebAdapter _browserWindowServiceConsumer;
        private readonly IToolbarContext _toolbarContext;

        public MagnetoWebRunningApp(IMagnetoWebAdapter browserWindowServiceConsumer, IMagnetoWebAppLaunchMessage launchMessage, IMagnetoBundleRunningApplication runningWebBundle, IToolbarContext toolbarContext) :
            base(launchMessage, runningWebBundle)
        {
            _browserWindowServiceConsumer = browserWindowServiceConsumer;
            _toolbarContext = toolbarContext;
        }

        /// <summary>
        /// Subscribes to the browser's events, registers this object as its handlers, and hooks the
        /// base ApplicationClosed event. It has no guard against a second call, which would attach
        /// every handler again.
        /// </summary>
        public void Initialize(IWebBrowserApp webBrowserApp)
        {
            Log.Debug($"Initialize {EntryPointInstanceId}");
            _webBrowserApp = webBrowserApp;
            _webBrowserApp.Closed += OnBrowserClosed;
            _webBrowserApp.WindowActionRequested += OnWindowActionRequested;
            _webBrowserApp.TitleChanged += OnTitleChangeRequested;
            _webBrowserApp.SizeChanged += OnResizeRequested;
            _webBrowserApp.BrowserWindowChanged += OnBrowserWindowChanged;
            _webBrowserApp.WindowFlashingChanged += OnBrowserWindowFlashingChanged;
            _webBrowserApp.LoadStatusChanged += OnLoadStatusChanged;
            _webBrowserApp.BadgeChanged += OnBadgeChanged;
            _webBrowserApp.TabStatusColorChanged += OnTabStatusColorChanged;
            _webBrowserApp.BadgeRequested += OnBadgeRequested;
            // After these three calls the browser routes ShowDialog,
            // CreateMenuItem/RemoveMenuItems and OnLayoutUpdated into this object, which forwards
            // them to the adapter.
            _webBrowserApp.SetDialogHandler(this);
            _webBrowserApp.SetMenuHandler(this);
            _webBrowserApp.SetLayoutHandler(this);
            // Hooks the base class's close notification so that closing the application from the
            // toolbar side also tears down the browser.
            ApplicationClosed += OnEntryPointClosed;
        }

        public IWebBrowserApp WebBrowserApp => _webBrowserApp;
        /// <summary>
        /// Read straight from the browser app, so it is only meaningful after Initialize.
        /// </summary>
        public override int? ProcessId => _webBrowserApp.ProcessId;

        public void Refresh()
        {
            _webBrowserApp.Refresh();
        }

        public async Task Reauthenticate()
        {
            await _webBrowserApp.Reauthenticate().ConfigureAwait(false);
        }

        /// <summary>
        /// The adapter is told first, and a failure there is only logged, so the browser's own
        /// OnSessionExpired still runs. A failure in the browser call propagates to the caller.
        /// </summary>
        public async Task OnSessionExpired()
        {
            try
            {
                await _browserWindowServiceConsumer.OnSessionExpired(_webBrowserApp.BrowserAppId);
            }
            catch (Exception e)
            {
                Log.Error("Failed to notify MagnetoWeb about session expiration", e);
            }

            await _webBrowserApp.OnSessionExpired();
        }

        /// <summary>
        /// The adapter call is not awaited, so only exceptions thrown synchronously are caught. The
        /// method returns an already completed task.
        /// </summary>
        public Task OnSessionRestoring()
        {
            try
            {
                _browserWindowServiceConsumer.OnSessionRestoring(_webBrowserApp.BrowserAppId);
            }
            catch (Exception e)
            {
                Log.Error("Failed to notify MagnetoWeb about session restoring", e);
            }

            return TaskHelper.CompletedTask;
        }

        private void OnLoadStatusChanged(WebBrowserLoadStatusChangedDto loadStatusDescription)
        {
            try
            {
                _browserWindowServiceConsumer.LoadStatusChanged(_webBrowserApp.BrowserAppId, loadStatusDescription);
            }
            catch (Exception e)
            {
                Log.Error("Failed to notify MagnetoWeb about load status changed", e);
            }
        }

        public async Task OnSessionRestored()
        {
            await _webBrowserApp.OnSessionRestored();
        }

        /// <summary>
        /// Runs when the browser's native window handle changes, passing the new handle and the
        /// browser id to the adapter.
        /// </summary>
        private void OnBrowserWindowChanged(nint browserHandle)
        {
            try
            {
                _browserWindowServiceConsumer.OnBrowserHandleChanged(_webBrowserApp.BrowserAppId, browserHandle, _webBrowserApp.BrowserId);
            }
            catch when (_toolbarContext.IsShuttingDown)
            {
                Log.Warn($"Failed to notify MagnetoWeb about BrowserHandleChanged on shutdown");
            }
            catch (Exception e)
            {
                Log.Error("Failed to notify MagnetoWeb about BrowserHandleChanged", e);
            }
        }

        /// <summary>
        /// Without direct-link parameters nothing happens. Otherwise only the query string of the
        /// loaded page is changed, not the whole app.
        /// </summary>
        public override void TryReload(ILaunchMessage launchMessage)
        {
            if (launchMessage.DirectLinkAppParams == null)
            {
                return;
            }

            var queryString = launchMessage.DirectLinkAppParams;
            _webBrowserApp.ChangeQueryString(queryString);
        }

        /// <summary>
        /// Uses the same path as an Activate request raised by the browser, so the adapter
        /// activates the Magneto window.
        /// </summary>
        public override void BringToFront()
        {
            OnWindowActionRequested(WebBrowserWindowAction.Activate);
        }

        private void OnBrowserWindowFlashingChanged(WebBrowserWindowFlashingDescriptorDto descriptor)
        {
            try
            {
                _browserWindowServiceConsumer.ChangeFlashing(_webBrowserApp.BrowserAppId, descriptor);
            }
            catch (Exception e)
            {
                Log.Error("Failed to notify MagnetoWeb about window flashing change", e);
            }
        }

        private void OnBadgeChanged(BrowserBadgeDto badge)
        {
            try
            {
                _browserWindowServiceConsumer.SetBadge(_webBrowserApp.BrowserAppId, badge);
            }
            catch (Exception e)
            {
                Log.Error("Failed to notify MagnetoWeb about window badge change", e);
            }
        }

        private void OnTabStatusColorChanged(TabStatusColor tabStatusColor)
        {
            try
            {
                _browserWindowServiceConsumer.SetTabStatusColor(_webBrowserApp.BrowserAppId, tabStatusColor);
            }
            catch (Exception e)
            {
                Log.Error("Failed to notify MagnetoWeb about window tab status color change", e);
            }
        }

        /// <summary>
        /// Answers the browser's badge query from the adapter. If the adapter throws, the browser
        /// gets null, which it treats as no badge.
        /// </summary>
        private BrowserBadgeDto? OnBadgeRequested()
        {
            try
            {
                return _browserWindowServiceConsumer.GetBadge(_webBrowserApp.BrowserAppId);
            }
            catch (Exception e)
            {
                Log.Error("Failed to notify MagnetoWeb about window badge request", e);
                return null;
            }
        }

        /// <summary>
        /// Detaches the handlers first so that no late event is forwarded for a closed browser.
        /// Then it asks the adapter to close the matching Magneto window, logging a failure as a
        /// warning.
        /// </summary>
        private void OnBrowserClosed()
        {
            _webBrowserApp.Closed -= OnBrowserClosed;
            _webBrowserApp.WindowActionRequested -= OnWindowActionRequested;
            _webBrowserApp.TitleChanged -= OnTitleChangeRequested;
            _webBrowserApp.SizeChanged -= OnResizeRequested;
            _webBrowserApp.BrowserWindowChanged -= OnBrowserWindowChanged;
            _webBrowserApp.WindowFlashingChanged -= OnBrowserWindowFlashingChanged;
            _webBrowserApp.BadgeChanged -= OnBadgeChanged;
            _webBrowserApp.TabStatusColorChanged -= OnTabStatusColorChanged;
            _webBrowserApp.BadgeRequested -= OnBadgeRequested;

            // Captured once so the log and the close request use the same id.
            var browserAppId = _webBrowserApp.BrowserAppId;

            Log.DebugFormat("Browser app {0} closed. Sending request to close Magneto window.", browserAppId);
            try
            {
                _browserWindowServiceConsumer.Close(browserAppId);
            }
            catch (Exception e)
            {
                Log.Warn($"Exception on closing web browser app {browserAppId}", e);
            }
        }

        /// <summary>
        /// Unsubscribes before acting so that the force-close is started only once. ForceClose is
        /// not awaited: IgnoreAwait logs any failure together with the browser app id.
        /// </summary>
        private void OnEntryPointClosed(IRunningApplication app, ApplicationClosedEventArgs args)
        {
            ApplicationClosed -= OnEntryPointClosed;
            _webBrowserApp.ForceClose().IgnoreAwait(Log, "Exception on closing web browser app {0}", _webBrowserApp.BrowserAppId);
        }

        private void OnWindowActionRequested(WebBrowserWindowAction windowAction)
        {
            var browserAppId = _webBrowserApp.BrowserAppId;
            Log.InfoFormat($"Browser app {browserAppId} OnWindowActionRequested {windowAction}");
            try
            {
                _browserWindowServiceConsumer.ApplyWindowAction(browserAppId, windowAction);
            }
            catch (Exception e)
            {
                Log.Error($"Exception while handling {windowAction} request by web browser app {browserAppId}", e);
            }
        }

        private void OnResizeRequested(BrowserSize browserSize)
        {
            var browserAppId = _webBrowserApp.BrowserAppId;
            Log.InfoFormat($"Browser app {browserAppId} OnResizeRequested {browserSize}");
            try
            {
                _browserWindowServiceConsumer.Resize(browserAppId, browserSize.Width, browserSize.Height);
            }
            catch (Exception e)
            {
                Log.Error($"Exception while handling resize request by web browser app {browserAppId}", e);
            }
        }

        private void OnTitleChangeRequested(string title)
        {
            var browserAppId = _webBrowserApp.BrowserAppId;
            Log.InfoFormat($"Browser app {browserAppId} OnTitleChangeRequested {title}");
            try
            {
                _browserWindowServiceConsumer.ChangeTitle(browserAppId, title);
            }
            catch (Exception e)
            {
                Log.Error($"Exception while change title request by web browser app {browserAppId}", e);
            }
        }

        /// <summary>
        /// Passes the dialog to the adapter and returns a completed task with a null status, so the
        /// caller gets no dialog result from here. Exceptions from TryShowDialog are not caught.
        /// </summary>
        public Task<WebBrowserDialogResultStatus?> ShowDialog(WebBrowserDialogDescriptorDto dialogDescriptor)
        {
            _browserWindowServiceConsumer.TryShowDialog(_webBrowserApp.BrowserAppId, dialogDescriptor);
            return System.Threading.Tasks.Task.FromResult<WebBrowserDialogResultStatus?>(null);
        }

        /// <summary>
        /// Called by the base class when the application is closed; it waits for the browser's
        /// force-close to finish.
        /// </summary>
        protected override async Task DoCloseApplication(AppClosingReason reason)
        {
            await _webBrowserApp.ForceClose();
        }

        public void CreateMenuItem(WebBrowserMenuItemCreateMessageDto itemDescriptor)
        {
            _browserWindowServiceConsumer.CreateMenuItem(_webBrowserApp.BrowserAppId, itemDescriptor);
        }

        public void RemoveMenuItems(WebBrowserMenuItemKeyMessageDto[] items)
        {
            _browserWindowServiceConsumer.RemoveMenuItems(_webBrowserApp.BrowserAppId, items);
        }

        /// <summary>
        /// Unlike the event forwarders, the adapter's task is awaited and its exceptions reach the
        /// caller.
        /// </summary>
        public async Task OnLayoutUpdated()
        {
            await _browserWindowServiceConsumer.OnLayoutUpdated(_webBrowserApp.BrowserAppId);
        }
    }
}
