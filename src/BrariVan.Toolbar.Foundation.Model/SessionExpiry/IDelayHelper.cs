/*
 * Contract for an awaitable wait of a given length that takes a cancellation token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.SessionExpiry
{
    public interface IDelayHelper
    {
        Task Delay(TimeSpan timeSpan, CancellationToken token);
    }
}
