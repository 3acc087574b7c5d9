/*
 * Transfer figures for a download; every value except Duration is nullable.
 */
using System;

namespace BrariVan.Toolbar.DataAccess.DownloadService
{
    public interface IDownloadStatistics
    {
        long? FileSizeBytes { get; }
        DateTimeOffset? StartTime { get; }
        TimeSpan Duration { get; }
        double? BandwidthKBytesPerSecond { get; }
    }
}
