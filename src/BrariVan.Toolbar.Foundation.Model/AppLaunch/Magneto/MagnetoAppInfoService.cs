using System.IO;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.Foundation.Model.AppIcons;
using GarlaTro.Magneto.RemoteTabs.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto
{
    /// <summary>
    /// Describes an app to Magneto from the apps cache and the icon file cache: its type, display
    /// name and 32-pixel icon. Null for an app the cache doesn't hold; no icon when none is cached.
    /// </summary>
    public class MagnetoAppInfoService : IMagnetoAppInfoService
    {
        private readonly IAppsCache _appsCache;
        private readonly IAppIconFileCache _appIconFileCache;

        public MagnetoAppInfoService(IAppsCache appsCache, IAppIconFileCache appIconFileCache)
        {
            _appsCache = appsCache;
            _appIconFileCache = appIconFileCache;
        }

        public AppInfo GetAppInfo(string appKey)
        {
            var app = _appsCache.GetAppOrNull(appKey);
            if (app == null)
            {
                return null;
            }

            var iconPath = _appIconFileCache.GetIconCacheFilePathForApp(appKey, AppIconSize.Icon32);
            return new AppInfo
            {
                AppType = app.Type.ToString(),
                DisplayName = app.DisplayName,
                Icon = iconPath != null && File.Exists(iconPath) ? File.ReadAllBytes(iconPath) : null
            };
        }
    }
}
