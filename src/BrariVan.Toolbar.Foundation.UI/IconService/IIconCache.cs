/*
 * Shared, thread-safe store of app images, keyed by integer app id.
 */
using BrariVan.Toolbar.Foundation.UI.SplashScreen;
using System.Collections.Concurrent;

namespace BrariVan.Toolbar.Foundation.UI.IconService
{
    public interface IIconCache
    {
        ConcurrentDictionary<int, AppImageViewModel> Icons { get; }
    }
}
