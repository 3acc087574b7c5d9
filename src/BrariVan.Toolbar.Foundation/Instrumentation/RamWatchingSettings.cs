using System;
using BrariVan.Toolbar.WebBrowsers.Contracts;

namespace BrariVan.Toolbar.Foundation.Instrumentation
{
    /// <summary>
    /// How an application's RAM use is gathered and reported. Null stands for "RAM watching off".
    /// </summary>
    public sealed class RamWatchingSettings
    {
        public RamWatchingSettings(TimeSpan launchGatheringPeriod, TimeSpan launchReportTimeout, TimeSpan regularGatheringPeriod, int accuracy)
        {
            LaunchGatheringPeriod = launchGatheringPeriod;
            LaunchReportTimeout = launchReportTimeout;
            RegularGatheringPeriod = regularGatheringPeriod;
            Accuracy = accuracy;
        }

        public TimeSpan LaunchGatheringPeriod { get; }

        public TimeSpan LaunchReportTimeout { get; }

        public TimeSpan RegularGatheringPeriod { get; }

        public int Accuracy { get; }

        /// <summary>
        /// A missing or disabled DTO gives null, the same "off" that the settings provider hands on.
        /// </summary>
        public static RamWatchingSettings FromDto(RamWatchingSettingsDto dto)
        {
            return dto == null || !dto.Enabled
                ? null
                : new RamWatchingSettings(dto.LaunchGatheringPeriod, dto.LaunchReportTimeout, dto.RegularGatheringPeriod, dto.Accuracy);
        }
    }
}
