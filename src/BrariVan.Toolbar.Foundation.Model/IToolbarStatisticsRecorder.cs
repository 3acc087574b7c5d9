/*
 * Collects bandwidth in kilobytes per second, latency and update durations. Initialize is a
 * separate parameterless call.
 */
using System;

namespace BrariVan.Toolbar.Foundation.Model
{
    public interface IToolbarStatisticsRecorder
    {
        void Initialize();
        void AddBandwidthMeasure(double bandwidthKBytesPerSecond);
        void AddLatencyMeasure(double latency);
        void RecordToolbarUpdateDuration(TimeSpan duration);
    }
}
