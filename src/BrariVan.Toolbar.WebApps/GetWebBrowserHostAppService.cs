/*
 * Finds the .NET app that hosts a given browser engine. WebBrowserHostAppKeyMapper turns the
 * engine type into an app key, and that key is then looked up in the shared apps cache.
 */
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DotNet;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.Foundation.Configuration.AppLaunch.Web;

namespace BrariVan.Toolbar.WebApps
{
    internal sealed class GetWebBrowserHostAppService : IGetWebBrowserHostAppService
    {
        private readonly IAppsCache _appsCache;

        public GetWebBrowserHostAppService(IAppsCache appsCache)
        {
            _appsCache = appsCache;
        }

        public IDotNetApp GetEngineHostApp(BrowserEngineType browserEngineType)
        {
            var hostAppKey = WebBrowserHostAppKeyMapper.GetHostAppKey(browserEngineType, true);

            return _appsCache.GetApp<IDotNetApp>(hostAppKey);
        }
    }     
}
