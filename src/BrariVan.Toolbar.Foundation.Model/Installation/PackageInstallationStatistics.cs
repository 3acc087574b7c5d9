/*
 * Times an installation with three stopwatches: overall, decompression and patching. Each is
 * created fresh by its Start method and frozen by its Stop method. The installers start and stop
 * them around their steps, then read the elapsed values or the ToString summary for logging.
 */
using System;
using System.Diagnostics;
using BrariVan.Toolbar.Foundation.Extensions;

namespace BrariVan.Toolbar.Foundation.Model.Installation
{
    public class PackageInstallationStatistics : IPackageInstallationStatistics
    {
        private Stopwatch _swOverallInstallDuration;
        private Stopwatch _swDecompressionDuraction;
        private Stopwatch _swPatchingDuration;

        /// <summary>
        /// Records the wall-clock start as well as starting the stopwatch. StartTime keeps its
        /// default value until this runs.
        /// </summary>
        public void StartMeasureOverallInstallDuration()
        {
            StartTime = DateTimeOffset.Now;
            _swOverallInstallDuration = Stopwatch.StartNew();
        }

        public void StopMeasureOverallInstallDuration()
        {
            _swOverallInstallDuration.Stop();
        }

        public void StartMeasureDecompressionTime()
        {
            _swDecompressionDuraction = Stopwatch.StartNew();
        }

        public void StopMeasureDecompressionTime()
        {
            _swDecompressionDuraction.Stop();
        }

        public void StartMeasurePatchingTime()
        {
            _swPatchingDuration = Stopwatch.StartNew();
        }

        public void StopMeasurePatchingTime()
        {
            _swPatchingDuration.Stop();
        }

        /// <summary>
        /// Each getter here needs its Start method to have run first, because the stopwatch field
        /// is only assigned there. Only ElapsedTimePatching tolerates a missing stopwatch and
        /// yields zero.
        /// </summary>
        public long TotalInstallationDuration => _swOverallInstallDuration.ElapsedMilliseconds;

        public DateTimeOffset StartTime { get; private set; }

        public TimeSpan TotalInstallationTime => _swOverallInstallDuration.Elapsed;

        public TimeSpan ElapsedTimeDecompressing => _swDecompressionDuraction.Elapsed;

        public TimeSpan ElapsedTimePatching => _swPatchingDuration?.Elapsed ?? TimeSpan.Zero;

        public override string ToString()
        {
            return $"StartTime: {StartTime.DateTime.ToLogFormat()}, " +
                   $"TotalInstallationTime: {TotalInstallationTime.ToMillisecondsString()}ms, " +
                   $"ElapsedTimeDecompressing: {ElapsedTimeDecompressing.ToMillisecondsString()}ms, " +
                   $"ElapsedTimePatching: {ElapsedTimePatching.ToMillisecondsString()}ms";
        }
    }
}
