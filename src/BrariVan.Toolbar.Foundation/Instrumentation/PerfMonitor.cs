using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Common.Logging;

namespace BrariVan.Toolbar.Foundation.Instrumentation
{
    /// <summary>
    /// Stopwatch-based performance monitor: each step lasts from the previous step (or the timer's
    /// start) to its recording, less the time spent in ExtractWaiting scopes meanwhile.
    /// </summary>
    public class PerfMonitor : IPerformanceMonitor
    {
        private static readonly ILog Log = LogManager.GetLogger<PerfMonitor>();

        private readonly object _sync = new object();
        private readonly List<PerformanceStep> _steps = new List<PerformanceStep>();
        private readonly Stopwatch _stopwatch = new Stopwatch();
        private TimeSpan _lastStepEnd;
        private TimeSpan _extracted;

        public static PerfMonitor RecordInitialStepAndStartTimer(string description, TimeSpan duration)
        {
            var monitor = new PerfMonitor();
            monitor._steps.Add(new PerformanceStep(description, StepReference.Start, duration, duration));
            monitor.StartTimer();
            return monitor;
        }

        public void StartTimer()
        {
            lock (_sync)
            {
                _lastStepEnd = TimeSpan.Zero;
                _extracted = TimeSpan.Zero;
                _stopwatch.Restart();
            }
        }

        public void RecordStep(string description, StepReference reference = StepReference.None)
        {
            AddStep(description, reference, false);
        }

        public void RecordWaitingStep(string description)
        {
            AddStep(description, StepReference.None, true);
        }

        public IDisposable ExtractWaiting()
        {
            var start = _stopwatch.Elapsed;
            return new WaitingScope(() =>
            {
                lock (_sync)
                {
                    _extracted += _stopwatch.Elapsed - start;
                }
            });
        }

        public IReadOnlyList<PerformanceStep> GetSteps()
        {
            lock (_sync)
            {
                return _steps.ToList();
            }
        }

        public void LogStartupInstrumentationReport(string name)
        {
            var steps = GetSteps();
            var report = new StringBuilder();
            report.AppendFormat("{0} took {1:0} ms (UI {2:0} ms)", name,
                steps.Sum(s => s.NonUIDuration.TotalMilliseconds), steps.Sum(s => s.UIDuration.TotalMilliseconds));
            foreach (var step in steps)
            {
                report.AppendLine().AppendFormat("  {0}: {1:0} ms", step.Description, step.UIDuration.TotalMilliseconds);
            }

            Log.Info(report.ToString());
        }

        private void AddStep(string description, StepReference reference, bool waiting)
        {
            lock (_sync)
            {
                var now = _stopwatch.Elapsed;
                var duration = now - _lastStepEnd - _extracted;
                if (duration < TimeSpan.Zero)
                {
                    duration = TimeSpan.Zero;
                }

                _steps.Add(new PerformanceStep(description, reference, duration, waiting ? TimeSpan.Zero : duration));
                _lastStepEnd = now;
                _extracted = TimeSpan.Zero;
            }
        }

        private sealed class WaitingScope : IDisposable
        {
            private Action _onDispose;

            public WaitingScope(Action onDispose)
            {
                _onDispose = onDispose;
            }

            public void Dispose()
            {
                _onDispose?.Invoke();
                _onDispose = null;
            }
        }
    }
}
