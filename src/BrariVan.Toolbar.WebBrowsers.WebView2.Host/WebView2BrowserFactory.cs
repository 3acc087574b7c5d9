/*
 * Builds the three kinds of WebView2Browser the host uses: ordinary, authentication and popup.
 * Each is wired with the same callback adaptor, timed-task factory, events-listener factory,
 * dialog service, console loggers and host-area cache. Ordinary and popup browsers also get a
 * WebView2NewWindowHandler that is handed this factory, so windows opened from them can be built
 * here too. Authentication browsers get no such handler. The lazy dependencies are first resolved
 * when Create or CreatePopupBrowser runs, not when the factory is constructed.
 */
using System;
using Common.Logging;
using BrariVan.Toolbar.Foundation.Threading;
using BrariVan.Toolbar.WebBrowsers.Common;
using BrariVan.Toolbar.WebBrowsers.WebView2.Host.Dialogs;
using BrariVan.Toolbar.WebBrowsers.WebView2.Host.Loggers;
using BrariVan.Toolbar.WebBrowsers.WebView2.Host.Magneto;

namespace BrariVan.Toolbar.WebBrowsers.WebView2.Host
{
  internal sealed class WebView2BrowserFactory : IWebView2BrowserFactory
  {
    private static readonly ILog Log = LogManager.GetLogger<WebView2BrowserFactory>();

    private readonly IWebBrowserHostCallbackAdaptor _callbackAdaptor;
    private readonly IWebBrowserEventsListenerFactory _webBrowserEventsListenerFactory;
    private readonly ITimedTaskFactory _timedTaskFactory;
    private readonly Lazy<WebBrowserHostSettings> _webBrowserHostSettings;
    private readonly IWebView2DialogService _webView2DialogService;
    private readonly IConsoleLoggerRegistry _consoleLoggerRegistry;
    private readonly IWebView2ConsoleLogger _consoleLogger;
    /// <summary>
    /// These three are Lazy, so the popup host, browser service and direct-link handler are only
    /// resolved when a new-window handler is built, at the first Create or CreatePopupBrowser call.
    /// </summary>
    private readonly Lazy<LightweightPopup.WebView2LightweightPopupHost> _lightweightPopupHost;
    private readonly Lazy<WebView2WebBrowserService> _webBrowserService;
    private readonly Lazy<IDirectLinkHandler> _directLinkHandler;
    private readonly IHostAreaIdCache _hostAreaIdCache;

    public WebView2BrowserFactory(
      IWebBrowserHostCallbackAdaptor callbackAdaptor,
      IWebBrowserEventsListenerFactory webBrowserEventsListenerFactory,
      ITimedTaskFactory timedTaskFactory,
      IWebView2DialogService webView2DialogService,
      IConsoleLoggerRegistry consoleLoggerRegistry,
      IWebView2ConsoleLogger consoleLogger,
      Lazy<WebBrowserHostSettings> webBrowserHostSettings,
      Lazy<LightweightPopup.WebView2LightweightPopupHost> lightweightPopupHost,
      Lazy<WebView2WebBrowserService> webBrowserService,
      Lazy<IDirectLinkHandler> directLinkHandler,
      IHostAreaIdCache hostAreaIdCache)
    {
      _callbackAdaptor = callbackAdaptor;
      _webBrowserEventsListenerFactory = webBrowserEventsListenerFactory;
      _timedTaskFactory = timedTaskFactory;
      _webView2DialogService = webView2DialogService;
      _consoleLoggerRegistry = consoleLoggerRegistry;
      _consoleLogger = consoleLogger;
      _hostAreaIdCache = hostAreaIdCache;
      _webBrowserHostSettings = webBrowserHostSettings;
      _lightweightPopupHost = lightweightPopupHost;
      _webBrowserService = webBrowserService;
      _directLinkHandler = directLinkHandler;
    }

    public WebView2Browser Create(int id)
    {
      var browser = new WebView2Browser(id, _callbackAdaptor,
        _timedTaskFactory, _webBrowserEventsListenerFactory,
        WebView2BrowserType.Ordinary, _webView2DialogService,
        _consoleLoggerRegistry, _consoleLogger, _hostAreaIdCache, disableOnBeforeUnloadDialogs: false);
      // The handler uses the same id as the browser it serves, with IntPtr.Zero as the window
      // handle. It also gets this factory, so further browsers opened from this one come from the
      // same factory.
      var handler = new EventHandlers.WebView2NewWindowHandler(
        id, IntPtr.Zero, _callbackAdaptor, _directLinkHandler.Value, this,
        _lightweightPopupHost.Value, _webBrowserService.Value);
      browser.SetNewWindowHandler(handler);
      return browser;
    }

    /// <summary>
    /// Unlike the other two kinds, the authentication browser has no new-window handler attached.
    /// </summary>
    public WebView2Browser CreateAuthenticationBrowser(int id)
    {
      return new WebView2Browser(id, _callbackAdaptor,
        _timedTaskFactory, _webBrowserEventsListenerFactory,
        WebView2BrowserType.Authentication, _webView2DialogService,
        _consoleLoggerRegistry, _consoleLogger, _hostAreaIdCache, disableOnBeforeUnloadDialogs: false);
    }

    public WebView2Browser CreatePopupBrowser(
      int id, int? parentBrowserId = null)
    {
      // Only popups get the parent id and a browserLookup delegate. The delegate asks the browser
      // service for a browser by id each time it is called, rather than capturing a browser now.
      var popup = new WebView2Browser(
        id, _callbackAdaptor, _timedTaskFactory,
        _webBrowserEventsListenerFactory, WebView2BrowserType.Popup,
        _webView2DialogService, _consoleLoggerRegistry, _consoleLogger,
        _hostAreaIdCache, disableOnBeforeUnloadDialogs: false, parentBrowserId,
        browserLookup: browserId
          => _webBrowserService.Value.GetBrowser(browserId));
      // Popups get their own new-window handler as well, so a popup can open further windows
      // through this factory.
      var handler = new EventHandlers.WebView2NewWindowHandler(
        id, IntPtr.Zero, _callbackAdaptor, _directLinkHandler.Value, this,
        _lightweightPopupHost.Value, _webBrowserService.Value);
      popup.SetNewWindowHandler(handler);
      return popup;
    }
  }
}
