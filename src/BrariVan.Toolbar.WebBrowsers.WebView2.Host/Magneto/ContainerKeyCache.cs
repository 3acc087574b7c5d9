/*
 * Keeps container keys per browser id in an awaitable dictionary. Callers fill it through
 * SetWebBrowserContainerKey and read it through GetWebBrowserContainerKey, which awaits the
 * dictionary's asynchronous lookup instead of reading a value directly.
 */
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation.Collections;
using BrariVan.Toolbar.WebBrowsers.Contracts;

namespace BrariVan.Toolbar.WebBrowsers.WebView2.Host.Magneto
{
    internal class ContainerKeyCache : IContainerKeyCache
    {
        private static readonly ILog Log = LogManager.GetLogger<ContainerKeyCache>();
        private readonly AwaitableDictionary<int, WebBrowserContainerKeyDto> _containerKeys = new AwaitableDictionary<int, WebBrowserContainerKeyDto>();

        public async Task<WebBrowserContainerKeyDto> GetWebBrowserContainerKey(int browserId)
        {
            Log.Info($"GetWebBrowserContainerKey({browserId})");
            // The result comes from awaiting the lookup for this id, so the returned task finishes
            // only when that lookup does.
            var result = await _containerKeys.GetValue(browserId);
            Log.Debug($"Completed GetWebBrowserContainerKey({browserId}), result = {result}");
            return result;
        }

        public void SetWebBrowserContainerKey(int browserId, WebBrowserContainerKeyDto containerKey)
        {
            Log.Info($"SetWebBrowserHostAreaId({browserId}, {containerKey})");
            _containerKeys.SetValue(browserId, containerKey);
        }
    }
}
