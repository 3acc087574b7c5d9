/*
 * One endpoint to test, given by title, host, optional port and URL. Checking it with proxy
 * settings returns a ConnectionResult. Events signal start, cancellation and completion, and the
 * last completed result stays readable.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess.TestConnection;
using BrariVan.Toolbar.Foundation.Proxy;

namespace BrariVan.Toolbar.Foundation.Model.ClientDiagnostics
{
    public interface IConnectivityAddress
    {
        string Title { get; }
        string Host { get; }
        int? Port { get; }
        string Url { get; }

        event Action CheckStarted;
        event Action CheckCancelled;
        event Action<ConnectionResult> CheckComplete;
        ConnectionResult LastCompletedCheckResult { get; }

        Task<ConnectionResult> CheckConnectivity(ProxySettings proxySettings, CancellationToken cancellationToken);
    }
}
