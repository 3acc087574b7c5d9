using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Instrumentation
{
    /// <summary>
    /// Reads how the RAM of Chromium-based apps is watched; null means RAM watching is off.
    /// </summary>
    public interface IRamWatcherSettingProvider
    {
        Task<RamWatchingSettings> ReadChromiumBasedAppsSetting();

        /// <summary>
        /// How the RAM of other launched apps is watched; null means RAM watching is off.
        /// </summary>
        Task<RamWatchingSettings> ReadDefaultBasedAppsSetting();

        /// <summary>
        /// The built-in settings, used for the toolbar's own process before the stored ones are read.
        /// </summary>
        RamWatchingSettings GetDefaultRamWatchingSettings();
    }
}
