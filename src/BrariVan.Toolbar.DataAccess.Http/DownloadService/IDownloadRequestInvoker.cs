using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.DataAccess.Http.DownloadService
{
    /// <summary>
    /// Describes an object that is capable of executing a download request.
    /// </summary>
    internal interface IDownloadRequestInvoker
    {
        /// <summary>
        /// Executes this download request.
        /// </summary>
        /// <param name="downloadRequestArgs">The arguments with which to initialize the request.</param>
        /// <param name="cancellationToken">The cancellation token with which this operation can be cancelled.</param>
        /// <returns>The result of the download request.</returns>
        Task<IDownloadResponse> ExecuteRequestAsync(DownloadRequestArgs downloadRequestArgs, CancellationToken cancellationToken = default(CancellationToken));
    }
}
