/*
 * Uploads one log archive; the optional token defaults to one that never cancels.
 */
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.DataAccess.SendLogService
{
    public interface ISendLogServiceClient
    {
        Task Upload(LogArchiveDto logArchiveDto, CancellationToken cancellationToken = default(CancellationToken));
    }
}
