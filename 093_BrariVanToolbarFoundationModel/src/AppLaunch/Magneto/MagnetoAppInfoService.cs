using BrariVan.Toolbar.Applications.Contracts.MyApps;
using GarlaTro.Magneto.RemoteTabs.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto
{
    /// <summary>
    /// Looks up Magneto application information by app key in the apps cache; an unknown key gives null.
    /// </summary>
    public class MagnetoAppInfoService : IMagnetoAppInfoService
    {
        private readonly IAppsCache _appsCache;

        public MagnetoAppInfoService(IAppsCache appsCache)
        {
            _appsCache = appsCache;
        }

        public AppInfo GetAppInfo(string appKey)
        {
            var app = _appsCache.GetAppOrNull(appKey);
            return app == null ? null : new AppInfo { AppType = app.Type.ToString(), DisplayName = app.DisplayName };
        }
    }
}
