using System;
using System.Diagnostics;

namespace BrariVan.Toolbar.Model.Monitoring
{
    /// <summary>
    /// One performance counter of a process, sampled with Update; keeps the average and maximum of
    /// its samples since the last Reset, and turns dead once the counter can no longer be read
    /// (for example when its process has exited).
    /// </summary>
    public class SystemUtilizationCounter : IDisposable
    {
        private readonly Func<PerformanceCounter> _counterFactory;
        private readonly AverageCounter _average = new AverageCounter();
        private PerformanceCounter _counter;

        public SystemUtilizationCounter(Func<PerformanceCounter> counterFactory)
        {
            _counterFactory = counterFactory;
        }

        public bool IsDead { get; private set; }
        public double Average => _average.Average;
        public double Maximum { get; private set; }

        public void Initialize()
        {
            Sample(() =>
            {
                _counter = _counterFactory();
                // The first read of a rate counter only sets its starting point.
                _counter.NextValue();
            });
        }

        public void Update()
        {
            if (_counter == null)
                return;
            Sample(() =>
            {
                var value = _counter.NextValue();
                _average.AddSample(value);
                Maximum = Math.Max(Maximum, value);
            });
        }

        public void Reset()
        {
            _average.Reset();
            Maximum = 0;
        }

        public void Dispose()
        {
            _counter?.Dispose();
            _counter = null;
        }

        private void Sample(Action read)
        {
            if (IsDead)
                return;
            try
            {
                read();
            }
            catch (Exception e) when (e is InvalidOperationException || e is UnauthorizedAccessException || e is PlatformNotSupportedException || e is System.ComponentModel.Win32Exception)
            {
                IsDead = true;
                Dispose();
            }
        }
    }
}
