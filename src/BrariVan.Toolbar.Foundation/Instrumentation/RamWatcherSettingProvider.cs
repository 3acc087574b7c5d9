using System;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.Settings;
using BrariVan.Toolbar.WebBrowsers.Contracts;

namespace BrariVan.Toolbar.Foundation.Instrumentation
{
    /// <summary>
    /// Reads the RAM watching settings of Chromium-based apps from the stored settings; a missing or
    /// disabled entry gives null (RAM watching off).
    /// </summary>
    public class RamWatcherSettingProvider : IRamWatcherSettingProvider
    {
        private readonly ISettingsProvider _settingsProvider;

        public RamWatcherSettingProvider(ISettingsProvider settingsProvider)
        {
            _settingsProvider = settingsProvider;
        }

        public async Task<RamWatchingSettings> ReadChromiumBasedAppsSetting()
        {
            return RamWatchingSettings.FromDto(await _settingsProvider.GetSettingsAsync<RamWatchingSettingsDto>());
        }

        /// <summary>
        /// Other apps are watched by the same stored settings.
        /// </summary>
        public Task<RamWatchingSettings> ReadDefaultBasedAppsSetting()
        {
            return ReadChromiumBasedAppsSetting();
        }

        public RamWatchingSettings GetDefaultRamWatchingSettings()
        {
            return new RamWatchingSettings(TimeSpan.FromMinutes(5), TimeSpan.FromMinutes(5), TimeSpan.FromMinutes(30), 30);
        }
    }
}
