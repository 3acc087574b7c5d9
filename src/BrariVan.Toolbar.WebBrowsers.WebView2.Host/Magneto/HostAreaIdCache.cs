/*
 * Holds the host area UiKey for each browser id in an AwaitableDictionary. SetWebBrowserHostAreaId
 * stores the key, and GetHostAreaId awaits GetValue for it, logging both steps.
 */
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Foundation.Collections;

namespace BrariVan.Toolbar.WebBrowsers.WebView2.Host.Magneto
{
    internal class HostAreaIdCache : IHostAreaIdCache
    {
        private readonly AwaitableDictionary<int, UiKey> _hostAreaIdsKeys = new AwaitableDictionary<int, UiKey>();

        public async Task<UiKey> GetHostAreaId(int browserId)
        {
            Log.Info($"GetHostAreaId({browserId})");

            var result = await _hostAreaIdsKeys.GetValue(browserId);

            Log.Debug($"GetHostAreaId GetWebBrowserContainerKey({browserId}), result = {result}");

            return result;
        }

        public void SetWebBrowserHostAreaId(int browserId, UiKey hostAreaKey)
        {
            Log.Info($"SetWebBrowserHostAreaId({browserId}, {hostAreaKey})");

            _hostAreaIdsKeys.SetValue(browserId, hostAreaKey);
        }

        /// <summary>
        /// A static field is initialized before any instance is created, so declaring it after the
        /// methods changes nothing.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger<HostAreaIdCache>();
    }
}
