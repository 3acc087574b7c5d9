using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Instrumentation
{
    /// <summary>
    /// Reads how the RAM of Chromium-based apps is watched; null means RAM watching is off.
    /// </summary>
    public interface IRamWatcherSettingProvider
    {
        Task<RamWatchingSettings> ReadChromiumBasedAppsSetting();
    }
}
