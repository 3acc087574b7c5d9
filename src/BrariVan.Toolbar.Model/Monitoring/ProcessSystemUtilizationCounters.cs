/*
 * Bundles the processor-time and private-bytes SystemUtilizationCounter instances of one named
 * process, and forwards Initialize, Update, Reset and Dispose to both. Because Dispose disposes
 * each counter, this wrapper owns the two counters it is given.
 */
using System;

namespace BrariVan.Toolbar.Model.Monitoring
{
    public class ProcessSystemUtilizationCounters : IDisposable
    {
        public ProcessSystemUtilizationCounters(
            SystemUtilizationCounter processorTime,
            SystemUtilizationCounter privateBytes,
            string processName)
        {
            PrivateBytes = privateBytes;
            ProcessorTime = processorTime;
            ProcessName = processName;
        }

        public SystemUtilizationCounter PrivateBytes { get; }
        public SystemUtilizationCounter ProcessorTime { get; }
        public string ProcessName { get; }

        /// <summary>
        /// The process counts as dead as soon as either counter reports dead.
        /// </summary>
        public bool IsDead => PrivateBytes.IsDead || ProcessorTime.IsDead;

        public void Dispose()
        {
            PrivateBytes.Dispose();
            ProcessorTime.Dispose();
        }

        public void Update()
        {
            ProcessorTime.Update();
            PrivateBytes.Update();
        }

        public void Initialize()
        {
            ProcessorTime.Initialize();
            PrivateBytes.Initialize();
        }

        public void Reset()
        {
            ProcessorTime.Reset();
            PrivateBytes.Reset();
        }
    }
}
