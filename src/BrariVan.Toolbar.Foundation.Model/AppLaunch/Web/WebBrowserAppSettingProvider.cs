using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.Model.PreferencesService;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Web
{
    /// <summary>
    /// Keeps each web app's zoom, in percent, in the user's preferences under its app key; an app
    /// with no stored zoom opens at 100.
    /// </summary>
    internal sealed class WebBrowserAppSettingProvider : IWebBrowserAppSettingProvider
    {
        private const int DefaultZoomScale = 100;

        private readonly IPreferencesManager _preferencesManager;

        public WebBrowserAppSettingProvider(IPreferencesManager preferencesManager)
        {
            _preferencesManager = preferencesManager;
        }

        public Task<int> GetZoomScale(string appKey)
        {
            return _preferencesManager.GetValueAsync(ZoomScaleKey(appKey), DefaultZoomScale);
        }

        public Task SetZoomScale(string appKey, int zoomScale)
        {
            return _preferencesManager.WriteValueAsync(ZoomScaleKey(appKey), zoomScale);
        }

        private static string ZoomScaleKey(string appKey) => "Toolbar/WebApps/" + appKey + "/ZoomScale";
    }
}
