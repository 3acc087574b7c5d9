/*
 * Creates web browser apps on a given browser host and keeps the live ones in a map keyed by
 * browser id. Create checks the WebView2 runtime when that engine is requested, asks the host for
 * a browser, wraps it in a WebBrowserApp with the injected services, runs its startup script, and
 * only then registers it. An entry leaves the map when its app raises Closed, and Create also
 * removes by id when creation fails after the browser exists; either path raises AppRemoved.
 * GetSafe reads the map without throwing.
 */
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.DataAccess.Analytic.MISService;
using BrariVan.Toolbar.Foundation.Configuration.AppLaunch.Web;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Instrumentation;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Web;
using BrariVan.Toolbar.Foundation.Model.Authentication;
using BrariVan.Toolbar.Foundation.Model.Packages;
using BrariVan.Toolbar.Foundation.Model.PreferencesService;
using BrariVan.Toolbar.Foundation.Model.RunningApplication;
using BrariVan.Toolbar.Foundation.Model.RunningApplication.AppTagging;
using BrariVan.Toolbar.Foundation.Model.WebView2;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.WebApps
{
    [ManualRegistration]
    internal sealed class WebBrowserAppRepository : IWebBrowserAppFactory, IWebBrowserAppCache
    {
        private static readonly ILog Log = LogManager.GetLogger<WebBrowserAppRepository>();

        private readonly IAppsCache _appsCache;
        private readonly Func<IWebAppReauthenticationService> _webAppReauthenticationServiceFactory;
        private readonly IToolbarContext _toolbarContext;
        private readonly IWebBrowserHostCache _webBrowserHostCache;
        private readonly IBespokeMISServiceClient _bespokeMisServiceClient;
        private readonly IWebBrowserAppSettingProvider _webBrowserAppSettingProvider;
        private readonly IAutopushAnalyticServiceClient _autopushAnalyticServiceClient;
        private readonly IAppTaggingService _appTaggingService;
        private readonly IPreferencesManager _preferencesManager;
        private readonly IBespokeMISServiceClient _bespokeMISServiceClient;
        private readonly IPackageManager _packageManager;

        /// <summary>
        /// Create writes this map and Remove deletes from it, possibly on different threads, so it
        /// is a concurrent dictionary; entries are keyed by the browser's Id.
        /// </summary>
        private readonly ConcurrentDictionary<int, IWebBrowserApp> _browserApps = new ConcurrentDictionary<int, IWebBrowserApp>();
        /// <summary>
        /// Starting with an empty handler lets Remove raise the event without a null check.
        /// </summary>
        public event Action<int> AppRemoved = i => { };

        public WebBrowserAppRepository(
            IAppsCache appsCache,
            Func<IWebAppReauthenticationService> webAppReauthenticationServiceFactory,
            IToolbarContext toolbarContext,
            IWebBrowserHostCache webBrowserHostCache,
            IBespokeMISServiceClient bespokeMisServiceClient,
            IWebBrowserAppSettingProvider webBrowserAppSettingProvider,
            IAppTaggingService appTaggingService,
            IAutopushAnalyticServiceClient autopushAnalyticServiceClient,
            IPackageManager packageManager,
            IPreferencesManager preferencesManager,
            IBespokeMISServiceClient bespokeMISServiceClient)
        {
            _appsCache = appsCache;
            _webAppReauthenticationServiceFactory = webAppReauthenticationServiceFactory;
            _toolbarContext = toolbarContext;
            _webBrowserHostCache = webBrowserHostCache;
            _bespokeMisServiceClient = bespokeMisServiceClient;
            _webBrowserAppSettingProvider = webBrowserAppSettingProvider;
            _appTaggingService = appTaggingService;
            _autopushAnalyticServiceClient = autopushAnalyticServiceClient;
            _packageManager = packageManager;
            _preferencesManager = preferencesManager;
            _bespokeMISServiceClient = bespokeMISServiceClient;
        }

        public async Task<IWebBrowserApp> Create(
            WebBrowserAppProperties properties,
            IWebBrowserHost host,
            AppLaunchContext launchContext,
            IProgress<IProgressStatus> progress = null,
            IPerformanceMonitor perfMonitor = null,
            CancellationToken cancellationToken = default)
        {
	        Log.InfoFormat("Creating web browser app: {0}", properties);

            IWebBrowser webBrowser = null;
            try
            {
                // The runtime check runs only for WebView2; other engine types go straight to
                // browser creation.
                if (properties.BrowserEngine.Type == BrowserEngineType.WebView2)
                {
	                await WebView2RuntimeUtil.CheckWebView2RuntimeInstalled(_packageManager)
		                .ConfigureAwait(false);
                }

                // Once this returns, webBrowser is non-null, so any later failure, such as in
                // initialization or through cancellation, reaches the catch block's cleanup.
                webBrowser = await host.CreateWebBrowser(
	                WebBrowserProperties.CreateFrom(properties),
	                progress,
	                perfMonitor,
	                cancellationToken)
                    .ConfigureAwait(false);
                var webBrowserApp = new WebBrowserApp(
	                _appsCache,
	                webBrowser,
	                properties,
	                _webAppReauthenticationServiceFactory,
	                _toolbarContext,
	                _webBrowserHostCache,
	                _bespokeMisServiceClient,
	                _webBrowserAppSettingProvider,
	                _appTaggingService,
	                _autopushAnalyticServiceClient,
	                launchContext,
                    _preferencesManager);

                // Initialization completes before registration, so GetSafe never returns an app
                // whose startup script has not finished; the wait honours cancellationToken.
                await webBrowserApp.Initialize(properties.CustomStartupScript)
	                .WithWaitCancellation(cancellationToken)
	                .ConfigureAwait(false);

                Log.InfoFormat("Web browser app {0} successfully created", properties.AppKey);

                // Indexer assignment overwrites any entry already stored under the same id instead
                // of failing.
                _browserApps[webBrowser.Id] = webBrowserApp;
                // The handler is declared before it is assigned so the lambda can refer to itself
                // and unsubscribe after the first Closed, and so runs at most once.
                Action onClosed = null;
                onClosed = () =>
                    {
	                    // Remove drops the map entry and raises AppRemoved for listeners.
	                    Remove(webBrowserApp.BrowserAppId);

                        webBrowserApp.Closed -= onClosed;
                    };
                webBrowserApp.Closed += onClosed;
                return webBrowserApp;
            }
            catch
            {
	            // A null webBrowser means the host call itself failed, so there is nothing to
	            // remove or close.
	            if (webBrowser != null)
	            {
		            // Remove raises AppRemoved even when no entry was added, for example when
		            // Initialize threw.
		            Remove(webBrowser.Id);
		            // The close is started without being awaited, so the original exception is
		            // rethrown at once.
		            webBrowser.ForceClose().IgnoreAwait();
	            }
                throw;
            }
        }

        /// <summary>
        /// Returns null instead of throwing for an unknown id, for example after the app's Closed
        /// handler has removed it.
        /// </summary>
        public IWebBrowserApp GetSafe(int id)
        {
	        if (!_browserApps.TryGetValue(id, out var app))
	        {
		        return null;
	        }

	        return app;
        }

        private void Remove(int id)
        {
            // TryRemove tolerates a missing id, and AppRemoved fires whether or not anything was
            // removed.
            _browserApps.TryRemove(id, out _);
            AppRemoved(id);
        }
    }
}
