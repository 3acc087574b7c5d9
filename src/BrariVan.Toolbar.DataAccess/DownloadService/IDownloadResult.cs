/*
 * Download outcome with its status, file metadata and transfer statistics.
 */
namespace BrariVan.Toolbar.DataAccess.DownloadService
{
    public interface IDownloadResult
    {
        DownloadStatus Status { get; }
        IDownloadResultMetadata Metadata { get; }
        IDownloadStatistics Statistics { get; }
    }
}
