/*
 * Acts as both writer and reader of toolbar statistics: recorders add bandwidth and latency
 * samples and the update duration, and readers take the averages. One lock guards all three
 * values. Reading an average resets its counter, so the next read covers only the samples added
 * after it.
 */
using System;
using BrariVan.Toolbar.Foundation.Model;

namespace BrariVan.Toolbar.Model.Monitoring
{
    /// <summary>
    /// Collects the bandwidth and latency samples of the running toolbar and the duration of its
    /// last update; each average read starts a new measuring window.
    /// </summary>
    internal class ToolbarStatistics : IToolbarStatisticsReader, IToolbarStatisticsRecorder
    {
        private readonly object _sync = new object();
        private readonly AverageCounter _bandwidth = new AverageCounter();
        private readonly AverageCounter _latency = new AverageCounter();
        /// <summary>
        /// Unlike the averages, the update duration is kept until it is overwritten: reading it
        /// does not clear it, and Initialize leaves it unchanged.
        /// </summary>
        private TimeSpan _toolbarUpdateDuration;

        public void Initialize()
        {
            lock (_sync)
            {
                _bandwidth.Reset();
                _latency.Reset();
            }
        }

        public void AddBandwidthMeasure(double bandwidthKBytesPerSecond)
        {
            lock (_sync)
                _bandwidth.AddSample(bandwidthKBytesPerSecond);
        }

        public void AddLatencyMeasure(double latency)
        {
            lock (_sync)
                _latency.AddSample(latency);
        }

        public void RecordToolbarUpdateDuration(TimeSpan duration)
        {
            lock (_sync)
                _toolbarUpdateDuration = duration;
        }

        public double ReadBandwidthAverageAndReset() => ReadAndReset(_bandwidth);

        public double ReadLatencyAverageAndReset() => ReadAndReset(_latency);

        public TimeSpan ReadToolbarUpdateDuration()
        {
            lock (_sync)
                return _toolbarUpdateDuration;
        }

        private double ReadAndReset(AverageCounter counter)
        {
            lock (_sync)
            {
                // The read and the reset happen under one lock, which AddSample also takes, so a
                // concurrent sample falls into either this average or the next one.
                var average = counter.Average;
                counter.Reset();
                return average;
            }
        }
    }
}
