/*
 * Keeps one pair of performance counters for the current process and reports them on demand.
 * Initialize builds the pair, disposing any earlier one. GetData updates the pair, copies the
 * averages and maxima into a dictionary keyed by process name, then resets it, so each call covers
 * the interval since the previous one. All access to the pair goes through one lock.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Model.Monitoring
{
    /// <summary>
    /// Samples the processor time and private bytes of the toolbar's own process; GetData gives,
    /// per process name, the average and maximum of each counter since the previous call.
    /// </summary>
    internal class SystemUtilizationMonitor : ISystemUtilizationMonitor
    {
        private readonly object _sync = new object();
        private ProcessSystemUtilizationCounters _counters;

        public void Initialize()
        {
            var name = Process.GetCurrentProcess().ProcessName;
            lock (_sync)
            {
                _counters?.Dispose();
                _counters = new ProcessSystemUtilizationCounters(
                    new SystemUtilizationCounter(() => new PerformanceCounter("Process", "% Processor Time", name, true)),
                    new SystemUtilizationCounter(() => new PerformanceCounter("Process", "Private Bytes", name, true)),
                    name);
                _counters.Initialize();
            }
        }

        public Task<Dictionary<string, Dictionary<string, object>>> GetData()
        {
            var data = new Dictionary<string, Dictionary<string, object>>();
            lock (_sync)
            {
                // Before Initialize, or once the pair reports itself dead, the result is an empty
                // dictionary rather than null.
                if (_counters != null && !_counters.IsDead)
                {
                    _counters.Update();
                    data[_counters.ProcessName] = new Dictionary<string, object>
                    {
                        { "ProcessorTimeAverage", _counters.ProcessorTime.Average },
                        { "ProcessorTimeMaximum", _counters.ProcessorTime.Maximum },
                        { "PrivateBytesAverage", _counters.PrivateBytes.Average },
                        { "PrivateBytesMaximum", _counters.PrivateBytes.Maximum },
                    };
                    // Reset runs under the same lock as the read, so no other GetData or
                    // Initialize can run between them.
                    _counters.Reset();
                }
            }

            return Task.FromResult(data);
        }
    }
}
