/*
 * Measures round-trip latency by timing one ping to the latency service and passing the elapsed
 * milliseconds to the statistics recorder. GetFrequency reports a fixed three-minute interval.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.MeasureLatencyService;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Scheduler;

namespace BrariVan.Toolbar.Model.Monitoring
{
    internal class LatencyMonitoringJob : IJob
    {
        private readonly IMeasureLatencyServiceClient _measureLatencyServiceClient;
        private readonly IToolbarStatisticsRecorder _toolbarStatistics;

        private static readonly ILog Log = LogManager.GetLogger<LatencyMonitoringJob>();

        public LatencyMonitoringJob(
            IMeasureLatencyServiceClient measureLatencyServiceClient,
            IToolbarStatisticsRecorder toolbarStatistics)
        {
            _measureLatencyServiceClient = measureLatencyServiceClient;
            _toolbarStatistics = toolbarStatistics;
        }

        public async Task Job()
        {
            try
            {
                // The elapsed time covers the whole awaited PingAsync call, from start to
                // completion.
                var stopwatch = Stopwatch.StartNew();
                await _measureLatencyServiceClient.PingAsync();
                _toolbarStatistics.AddLatencyMeasure(stopwatch.ElapsedMilliseconds);
            }
            catch (Exception ex)
            {
                // Any failure is logged as a warning and swallowed. No latency measure is recorded
                // for that run, and the returned task still completes normally.
                Log.WarnFormat("An error occurred while trying to send a ping request to measure RTT latency.", ex);
            }
        }

        public async Task<TimeSpan> GetFrequency()
        {
            return await Task.FromResult(TimeSpan.FromMinutes(3));
        }
    }
}
