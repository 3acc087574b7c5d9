/*
 * Sends a log archive with text and its source; cancellation defaults to none.
 */
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.LogShipping
{
    internal interface ILogSendingService
    {
        Task SendLogArchive(string text, LogSource source, ILogArchive logArchive, CancellationToken cancellationToken = default);
    }
}
