/*
 * Implements the statistics recorder contract with empty methods, so the initialization call and
 * every bandwidth, latency and update-duration measure passed in are discarded.
 */
namespace BrariVan.Toolbar.Lite.Services
{
    using System;

    using BrariVan.Toolbar.Foundation.Model;

    internal class NoOpStatisticsService : IToolbarStatisticsRecorder
    {
        public void Initialize()
        {
        }

        public void AddBandwidthMeasure(double bandwidthKBytesPerSecond)
        {
        }

        public void AddLatencyMeasure(double latency)
        {
        }

        public void RecordToolbarUpdateDuration(TimeSpan duration)
        {
        }
    }
}
