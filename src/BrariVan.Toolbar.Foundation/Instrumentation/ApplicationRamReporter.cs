using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace BrariVan.Toolbar.Foundation.Instrumentation
{
    /// <summary>
    /// Samples one process's private memory (in MB) and hands the percentiles (50, 70, 90, 95, 99,
    /// 100) of each gathering period to the report callback: the launch report, of the samples taken
    /// in the first LaunchGatheringPeriod, once LaunchReportTimeout (or, if longer, the gathering
    /// period) has passed since start; then a regular report every RegularGatheringPeriod.
    /// Accuracy is the number of samples a period takes. ReportClosed reports what the open period
    /// has gathered and stops sampling; null settings (RAM watching off) sample nothing.
    /// </summary>
    public sealed class ApplicationRamReporter : IDisposable
    {
        private static readonly int[] ReportedPercentiles = { 50, 70, 90, 95, 99, 100 };

        private readonly int _processId;
        private readonly RamWatchingSettings _settings;
        private readonly Action<ReportType, Dictionary<int, int>> _report;
        private readonly Stopwatch _stopwatch = Stopwatch.StartNew();
        private readonly List<int> _samples = new List<int>();
        private readonly object _sync = new object();
        private readonly Timer _timer;
        private bool _launchReported;
        private TimeSpan _periodStart;
        private bool _stopped;

        public ApplicationRamReporter(int processId, RamWatchingSettings settings, Action<ReportType, Dictionary<int, int>> report)
        {
            _processId = processId;
            _settings = settings;
            _report = report;
            if (settings == null)
            {
                _stopped = true;
                return;
            }

            var interval = SampleInterval(settings.LaunchGatheringPeriod);
            _timer = new Timer(_ => Tick());
            _timer.Change(TimeSpan.Zero, interval);
        }

        public void ReportClosed()
        {
            Dictionary<int, int> percentiles;
            ReportType reportType;
            lock (_sync)
            {
                if (_stopped)
                {
                    return;
                }

                Stop();
                reportType = _launchReported ? ReportType.Regular : ReportType.Launch;
                percentiles = TakePercentiles();
            }

            if (percentiles != null)
            {
                _report(reportType, percentiles);
            }
        }

        public void Dispose()
        {
            lock (_sync)
            {
                Stop();
            }
        }

        private void Tick()
        {
            Dictionary<int, int> percentiles = null;
            ReportType reportType = ReportType.Regular;
            lock (_sync)
            {
                if (_stopped)
                {
                    return;
                }

                var elapsed = _stopwatch.Elapsed;
                var gathering = _launchReported || elapsed <= _settings.LaunchGatheringPeriod;
                if (gathering && !TrySample())
                {
                    // The process is gone or can't be read: its exit reports what was gathered.
                    return;
                }

                if (!_launchReported)
                {
                    var launchReportAt = _settings.LaunchReportTimeout > _settings.LaunchGatheringPeriod
                        ? _settings.LaunchReportTimeout
                        : _settings.LaunchGatheringPeriod;
                    if (elapsed >= launchReportAt)
                    {
                        reportType = ReportType.Launch;
                        percentiles = TakePercentiles();
                        _launchReported = true;
                        _periodStart = elapsed;
                        var interval = SampleInterval(_settings.RegularGatheringPeriod);
                        _timer.Change(interval, interval);
                    }
                }
                else if (elapsed - _periodStart >= _settings.RegularGatheringPeriod)
                {
                    percentiles = TakePercentiles();
                    _periodStart = elapsed;
                }
            }

            if (percentiles != null)
            {
                _report(reportType, percentiles);
            }
        }

        private bool TrySample()
        {
            try
            {
                using (var process = Process.GetProcessById(_processId))
                {
                    if (process.HasExited)
                    {
                        return false;
                    }

                    _samples.Add((int)(process.PrivateMemorySize64 / (1024 * 1024)));
                    return true;
                }
            }
            catch (Exception)
            {
                // Gone (ArgumentException, InvalidOperationException) or not ours to read (Win32Exception).
                return false;
            }
        }

        /// <summary>
        /// Nearest-rank percentiles of the samples gathered so far, which are then cleared; null
        /// when there are none.
        /// </summary>
        private Dictionary<int, int> TakePercentiles()
        {
            if (_samples.Count == 0)
            {
                return null;
            }

            var sorted = _samples.OrderBy(sample => sample).ToList();
            _samples.Clear();
            return ReportedPercentiles.ToDictionary(
                percentile => percentile,
                percentile => sorted[Math.Max(0, (int)Math.Ceiling(percentile / 100.0 * sorted.Count) - 1)]);
        }

        private TimeSpan SampleInterval(TimeSpan period)
        {
            var interval = TimeSpan.FromTicks(period.Ticks / Math.Max(1, _settings.Accuracy));
            return interval < TimeSpan.FromSeconds(1) ? TimeSpan.FromSeconds(1) : interval;
        }

        private void Stop()
        {
            _stopped = true;
            _timer?.Dispose();
        }
    }
}
