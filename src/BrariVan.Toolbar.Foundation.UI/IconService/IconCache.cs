/*
 * Holds one image view model per app id in a thread-safe dictionary that starts empty and is
 * shared by its users.
 */
using System.Collections.Concurrent;
using BrariVan.Toolbar.Foundation.UI.SplashScreen;

namespace BrariVan.Toolbar.Foundation.UI.IconService
{
    internal class IconCache : IIconCache
    {
        public IconCache()
        {
            Icons = new ConcurrentDictionary<int, AppImageViewModel>();
        }

        public ConcurrentDictionary<int, AppImageViewModel> Icons { get; set; }
    }
}
