/*
 * Chooses a launch strategy for a browser host process and delegates Start to it with the same
 * descriptor, progress and token. Internet Explorer, its compatible mode and WebView2 always use
 * the local strategy. Chromium uses the local strategy only when the toolbar configuration sets
 * UseLocalChromiumHost, and the package strategy otherwise.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Configuration.AppLaunch.Web;
using BrariVan.Toolbar.Foundation.Processes;
using BrariVan.Toolbar.Foundation.ToolbarContext;

namespace BrariVan.Toolbar.WebApps
{
    internal class WebBrowserHostProcessFactory : IWebBrowserHostProcessFactory
    {
        private readonly IToolbarContext _toolbarContext;
        /// <summary>
        /// Invoked on every GetStrategy call rather than once at construction.
        /// </summary>
        private readonly Func<IWebBrowserHostLocalLaunchStrategy> _localLaunchStrategyFactory;
        private readonly Func<IWebBrowserHostPackageLaunchStrategy> _packageLaunchStrategyFactory;

        public WebBrowserHostProcessFactory(IToolbarContext toolbarContext,
                                            Func<IWebBrowserHostLocalLaunchStrategy> localLaunchStrategyFactory,
                                            Func<IWebBrowserHostPackageLaunchStrategy> packageLaunchStrategyFactory)
        {
            _toolbarContext = toolbarContext;
            _localLaunchStrategyFactory = localLaunchStrategyFactory;
            _packageLaunchStrategyFactory = packageLaunchStrategyFactory;
        }

        public async Task<IProcess> Start(BrowserEngineDescriptor engineDescriptor, IProgress<IProgressStatus> progress, CancellationToken cancellationToken)
        {
            return await GetStrategy(engineDescriptor).Start(engineDescriptor, progress, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Both strategy interfaces are returned as IWebBrowserHostProcessFactory, so each exposes
        /// the same Start signature that the public Start forwards to.
        /// </summary>
        private IWebBrowserHostProcessFactory GetStrategy(BrowserEngineDescriptor engineDescriptor)
        {
            switch (engineDescriptor.Type)
            {
                case BrowserEngineType.InternetExplorer:
                case BrowserEngineType.InternetExplorerCompatible:
                case BrowserEngineType.WebView2:
                    return _localLaunchStrategyFactory();
                case BrowserEngineType.Chromium:
                    // The configuration flag is read on each call, not cached in this class.
                    return _toolbarContext.Configuration.UseLocalChromiumHost ? _localLaunchStrategyFactory() : _packageLaunchStrategyFactory();
            }
            // Engine types not listed above fall through to this exception.
            throw new ArgumentOutOfRangeException();
        }
    }
}
