/*
 * One way to perform a download, yielding an IDownloadResult; the cancellation token has no
 * default here.
 */
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess.DownloadService;

namespace BrariVan.Toolbar.DataAccess.Http.DownloadService
{
    internal interface IDownloadStrategy
    {
        Task<IDownloadResult> DownloadAsync(CancellationToken cancellationToken);
    }
}
