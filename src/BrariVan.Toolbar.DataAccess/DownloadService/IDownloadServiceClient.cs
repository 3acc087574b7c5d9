/*
 * Runs a download described by a DownloadContext, and can be cancelled through the token.
 */
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.DataAccess.DownloadService
{
    public interface IDownloadServiceClient
    {
        Task<IDownloadResult> DownloadAsync( DownloadContext downloadContext, CancellationToken cancellationToken );
    }
}
