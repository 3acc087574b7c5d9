/*
 * Runs the Chromium host package update at most once at a time and hands every caller the same
 * task. The lock guards the single stored task: a running or completed task is reused, and a
 * faulted or cancelled one is replaced by a new update. The update looks up the Chromium host app
 * and installs each version alias in turn through the package manager.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.Foundation.Configuration.AppLaunch.Web;
using BrariVan.Toolbar.Foundation.Model.MyApps;
using BrariVan.Toolbar.Foundation.Model.Packages;
using BrariVan.Toolbar.WebApps;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Web
{
    /// <summary>
    /// Installs or updates the Chromium host packages of the default and latest engine versions
    /// once, so that browsers started later share the one installed copy. Callers share the running
    /// update; a failed update is tried again on the next call.
    /// </summary>
    internal sealed class WebEngineResourcesCache : IWebEngineResourcesCache
    {
        private static readonly ILog Log = LogManager.GetLogger<WebEngineResourcesCache>();

        private readonly Func<IGetWebBrowserHostAppService> _getWebBrowserHostAppServiceFactory;
        private readonly IBrowserEngineDescriptorsFactory _browserEngineDescriptorsFactory;
        private readonly IPackageLocationService _packageLocationService;
        private readonly IPackageManager _packageManager;
        private readonly object _lock = new object();
        private Task _initialization;

        public WebEngineResourcesCache(
            Func<IGetWebBrowserHostAppService> getWebBrowserHostAppServiceFactory,
            IBrowserEngineDescriptorsFactory browserEngineDescriptorsFactory,
            IPackageLocationService packageLocationService,
            IPackageManager packageManager)
        {
            _getWebBrowserHostAppServiceFactory = getWebBrowserHostAppServiceFactory;
            _browserEngineDescriptorsFactory = browserEngineDescriptorsFactory;
            _packageLocationService = packageLocationService;
            _packageManager = packageManager;
        }

        public Task Initialize()
        {
            lock (_lock)
            {
                // Example: the first call stores task A. Calls made while A runs, or after it
                // succeeds, get A. After A faults, the next call starts task B.
                if (_initialization == null || _initialization.IsFaulted || _initialization.IsCanceled)
                {
                    // The async method runs up to its first await inside the lock. An exception
                    // thrown there becomes a faulted task rather than escaping Initialize.
                    _initialization = UpdateChromiumHosts();
                }

                return _initialization;
            }
        }

        private async Task UpdateChromiumHosts()
        {
            var hostApp = _getWebBrowserHostAppServiceFactory().GetEngineHostApp(BrowserEngineType.Chromium);
            // Null aliases are skipped and duplicates are kept once, so when default and latest
            // name the same version it installs once. With neither set, nothing is installed.
            var aliases = new[] { _browserEngineDescriptorsFactory.DefaultVersionAlias, _browserEngineDescriptorsFactory.LatestVersionAlias }
                .Where(alias => alias != null)
                .Distinct();
            foreach (var alias in aliases)
            {
                Log.InfoFormat("Updating Chromium host {0}", alias);
                var packageLocation = _packageLocationService.GetPackageLocation(hostApp, alias);
                // Versions install one after another, and a failure stops the rest, so a retry
                // starts again from the first. Progress is discarded, and the token cannot cancel
                // the update.
                await _packageManager.InstallOrUpdatePackage(hostApp, packageLocation, new Progress<IProgressStatus>(), CancellationToken.None).ConfigureAwait(false);
            }
        }
    }
}
