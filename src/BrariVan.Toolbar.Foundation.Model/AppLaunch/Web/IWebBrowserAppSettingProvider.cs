/*
 * Reads and stores a zoom scale for each app, keyed by the app key string.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Web
{
    public interface IWebBrowserAppSettingProvider
    {
        Task<int> GetZoomScale(string appKey);

        Task SetZoomScale(string appKey, int zoomScale);

    }
}
