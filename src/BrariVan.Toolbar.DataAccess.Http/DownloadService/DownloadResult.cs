/*
 * Holds the outcome of one download: its status, its required metadata and its statistics, with a
 * fresh statistics object when the caller passes none. The properties are set only in the
 * constructor.
 */
namespace BrariVan.Toolbar.DataAccess.Http.DownloadService
{
    using BrariVan.Toolbar.DataAccess.DownloadService;
    using BrariVan.Toolbar.Foundation;

    internal class DownloadResult
        : IDownloadResult
    {
        public DownloadResult(DownloadStatus status, IDownloadResultMetadata metadata,
            IDownloadStatistics statistics = null)
        {
            // Metadata is checked before any property is set.
            Argument.RequireNotNull(metadata, "metadata");

            // Statistics is optional, so it falls back to a new instance rather than null.
            Statistics = statistics ?? new DownloadStatistics();
            Status = status;
            Metadata = metadata;
        }

        public DownloadStatus Status { get; private set; }

        public IDownloadStatistics Statistics { get; private set; }

        public IDownloadResultMetadata Metadata { get; private set; }

        public override string ToString()
        {
            return $"[Status: {Status}, Statistics: {Statistics}, Metadata: {Metadata}]";
        }
    }
}
