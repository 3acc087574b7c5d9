using System;
using JetBrains.Annotations;
using System.Collections.Immutable;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Web;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Web;
using BrariVan.Toolbar.Foundation.Model.ContactSupport;
using BrariVan.Toolbar.Foundation.UI.Services.BrowserService;
using BrariVan.Toolbar.WebApps.Analytic;
using BrariVan.Toolbar.WebApps.Download;
using BrariVan.Toolbar.WebBrowsers.Contracts;

namespace BrariVan.Toolbar.WebApps
{
    /// <summary>
    /// Creates instances of <see cref="IWebBrowserServiceCallback"/>.
    /// </summary>
    internal class WebBrowserServiceCallbackHandlerFactory : IWebBrowserServiceCallbackHandlerFactory
    {
        private readonly IWebBrowserHostCallbackHandlerFactory _hostCallbackHandlerFactory;
        private readonly IMagnetoWebHostAddresses _magnetoWebHostAddresses;
        private readonly IAppMarketParameterAppender _appMarketParameterAppender;
        private readonly IAppsCache _appsCache;
        private readonly ISupportService _supportService;
        private readonly WebAnalyticTracker _webAnalyticTracker;
        /// <summary>
        /// Held as a factory rather than an instance so that every created callback handler gets
        /// its own download manager. It is invoked once per Create call.
        /// </summary>
        private readonly Func<IToolbarDownloadManager> _toolbarDownloadManagerFactory;

        /// <summary>
        /// Initializes a new instance of the <see cref="WebBrowserServiceCallbackHandlerFactory"/> class.
        /// </summary>
        /// <param name="hostCallbackHandlerFactory">Allows to inject host related callbacks.</param>
        /// <param name="magnetoWebHostAddresses">Allows to map Magneto related addresses.</param>
        /// <param name="appMarketParameterAppender">Allows to appender magneto related parameters to app market URLs.</param>
        /// <param name="appsCache">Allow to access a collection of cached apps.</param>
        /// <param name="supportService">
        /// Allows to access the PureConnect support functionality.
        /// </param>
        /// <param name="webAnalyticTracker">
        /// <see cref="WebAnalyticTracker"/> for analytic tracking.
        /// </param>
        /// <param name="toolbarDownloadManagerFactory">
        /// A factory function used to create an instance of <see cref="IToolbarDownloadManager"/> for managing web browser downloads.</param>
        public WebBrowserServiceCallbackHandlerFactory(
            [NotNull] IWebBrowserHostCallbackHandlerFactory hostCallbackHandlerFactory,
            [NotNull] IMagnetoWebHostAddresses magnetoWebHostAddresses,
            [NotNull] IAppMarketParameterAppender appMarketParameterAppender,
            [NotNull] IAppsCache appsCache,
            [NotNull] ISupportService supportService,
            [NotNull] WebAnalyticTracker webAnalyticTracker,
            [NotNull] Func<IToolbarDownloadManager> toolbarDownloadManagerFactory)
        {
            _hostCallbackHandlerFactory = hostCallbackHandlerFactory;
            _magnetoWebHostAddresses = magnetoWebHostAddresses;
            _appMarketParameterAppender = appMarketParameterAppender;
            _appsCache = appsCache;
            _supportService = supportService;
            _webAnalyticTracker = webAnalyticTracker;
            _toolbarDownloadManagerFactory = toolbarDownloadManagerFactory;
        }

        /// <see cref="IWebBrowserServiceCallbackHandlerFactory.Create"/>
        public async Task<IWebBrowserServiceCallback> Create(
            BrowserEngineDescriptor browserEngineDescriptor,
            IWebBrowserHostAdapter browserHost,
            IWebBrowserCache webBrowserCache)
        {
            // The host callback handler is awaited before any later argument is evaluated, so if
            // that creation fails, no download manager is created. Apart from the browser cache
            // and the download manager, every handler shares the dependency instances held by this
            // factory.
            return new WebBrowserServiceCallbackHandler(
                await _hostCallbackHandlerFactory.Create(browserEngineDescriptor),
                webBrowserCache,
                _magnetoWebHostAddresses,
                _appMarketParameterAppender,
                _appsCache,
                _supportService,
                _toolbarDownloadManagerFactory(),
                _webAnalyticTracker);
        }
    }
}
