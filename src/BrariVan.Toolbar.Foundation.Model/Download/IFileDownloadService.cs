/*
 * Downloads one file or a batch of files. Optional flags request a WebSso token or force the
 * download. Progress is reported as an int, optional for a single file but required for the whole
 * batch.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess.DownloadService;

namespace BrariVan.Toolbar.Foundation.Model.Download
{
    public interface IFileDownloadService
    {
        Task<IDownloadResult> DownloadAsync(FileDownloadInfo fileDownloadInfo, CancellationToken cancellationToken, IProgress<int> progressPercentage = null, bool provideWebSsoToken = false, bool force = false);
        Task<IDownloadResult[]> DownloadAsync(FileDownloadInfo[] filesToDownload, CancellationToken cancellationToken, IProgress<int> totalProgress, bool provideWebSsoToken = false, bool force = false);
    }
}
