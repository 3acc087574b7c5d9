namespace BrariVan.Toolbar.DataAccess.Http.DownloadService
{
    using System;
    using BrariVan.Toolbar.DataAccess.DownloadService;

    /// <summary>
    /// Size, start and duration of one download; empty when nothing was measured.
    /// </summary>
    internal class DownloadStatistics : IDownloadStatistics
    {
        public DownloadStatistics()
        {
        }

        public DownloadStatistics(long? fileSizeBytes, DateTimeOffset startTime, TimeSpan duration)
        {
            FileSizeBytes = fileSizeBytes;
            StartTime = startTime;
            Duration = duration;
        }

        public long? FileSizeBytes { get; }

        public DateTimeOffset? StartTime { get; }

        public TimeSpan Duration { get; }

        /// <summary>
        /// Null when the size is unknown or no time was measured.
        /// </summary>
        public double? BandwidthKBytesPerSecond =>
            FileSizeBytes.HasValue && Duration > TimeSpan.Zero ? FileSizeBytes.Value / 1024.0 / Duration.TotalSeconds : (double?)null;

        public override string ToString()
        {
            return $"[FileSizeBytes: {FileSizeBytes}, StartTime: {StartTime}, Duration: {Duration}, BandwidthKBytesPerSecond: {BandwidthKBytesPerSecond}]";
        }
    }
}
