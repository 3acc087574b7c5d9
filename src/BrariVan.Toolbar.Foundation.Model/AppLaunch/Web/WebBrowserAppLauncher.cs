/*
 * Opens a web app's browser app in two awaited steps: the host cache returns a host for the app's
 * browser engine, and then the app factory creates the browser app on that host. The properties
 * come from the launch message and its web app details, with the zoom scale read from the per-app
 * settings provider. A launch context records which app and referrer launched it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.Foundation.Instrumentation;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Web
{
    /// <summary>
    /// Opens a web app in a browser: gets the host of the app's browser engine, then creates the
    /// browser app on it from the launch message.
    /// </summary>
    internal sealed class WebBrowserAppLauncher : IWebBrowserAppLauncher
    {
        private static readonly ILog Log = LogManager.GetLogger<WebBrowserAppLauncher>();

        private readonly IWebBrowserHostCache _webBrowserHostCache;
        private readonly IWebBrowserAppFactory _webBrowserAppFactory;
        private readonly IWebBrowserAppSettingProvider _webBrowserAppSettingProvider;

        public WebBrowserAppLauncher(
            IWebBrowserHostCache webBrowserHostCache,
            IWebBrowserAppFactory webBrowserAppFactory,
            IWebBrowserAppSettingProvider webBrowserAppSettingProvider)
        {
            _webBrowserHostCache = webBrowserHostCache;
            _webBrowserAppFactory = webBrowserAppFactory;
            _webBrowserAppSettingProvider = webBrowserAppSettingProvider;
        }

        public async Task<IWebBrowserApp> LaunchWebBrowserApp(IWebAppLaunchMessage webAppLaunchMessage, IProgress<IProgressStatus> progress,
                                                              IPerformanceMonitor perfMonitor, CancellationToken cancellationToken)
        {
            var details = webAppLaunchMessage.WebAppDetails;
            var engine = details.BrowserTechnology.Engine;
            Log.InfoFormat("Opening web app {0} at '{1}' on {2}", webAppLaunchMessage.AppKey, webAppLaunchMessage.LocationUrl, engine);

            // Awaited first, so if getting the host fails or is cancelled, no properties are built
            // and nothing is created.
            var host = await _webBrowserHostCache.GetHost(engine, progress, cancellationToken).ConfigureAwait(false);
            perfMonitor.RecordStep("Get web browser host " + engine.Type);

            // Initializers run in order, so the zoom scale lookup is awaited partway through,
            // after the host is ready and before Create. Any authentication type other than None
            // sets NeedAuthentication, and LaunchExlusively takes the LaunchExclusively flag from
            // the details.
            var properties = new WebBrowserAppProperties
            {
                AppId = webAppLaunchMessage.AppId,
                AppKey = webAppLaunchMessage.AppKey,
                AppName = webAppLaunchMessage.Name,
                AppInstanceId = webAppLaunchMessage.AppInstanceId,
                LocationName = webAppLaunchMessage.LocationName,
                Url = webAppLaunchMessage.LocationUrl,
                BrowserEngine = engine,
                NeedAuthentication = details.StartupAuthenticationType != WebAuthenticationType.None,
                SessionTimeout = details.SessionTimeout,
                TrackTimeout = details.TrackTimeout,
                LaunchExlusively = details.LaunchExclusively,
                EnvironmentVariables = webAppLaunchMessage.EnvironmentVariables,
                ZoomScale = await _webBrowserAppSettingProvider.GetZoomScale(webAppLaunchMessage.AppKey).ConfigureAwait(false),
                AnalyticInjection = details.AnalyticInjection,
                ScrollBarMode = details.ScrollBarMode,
                CustomStartupScript = details.CustomStartupScript,
            };
            // Takes the referrer app key, the referrer and the backward compatible referrer key
            // from the message unchanged.
            var launchContext = new AppLaunchContext(webAppLaunchMessage.RefererAppKey, webAppLaunchMessage.Referer, webAppLaunchMessage.BackwardCompatibleRefererAppKey);

            // The factory gets the same progress, monitor and token, so cancellation still applies
            // while the browser app is created.
            return await _webBrowserAppFactory.Create(properties, host, launchContext, progress, perfMonitor, cancellationToken).ConfigureAwait(false);
        }
    }
}
