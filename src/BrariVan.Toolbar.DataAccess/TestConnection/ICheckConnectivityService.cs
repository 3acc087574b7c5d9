/*
 * Two connectivity checks against a URL, each returning a ConnectionResult; the proxy settings,
 * check method and cancellation token are all optional.
 */
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess.ClientDiagnostics;
using BrariVan.Toolbar.Foundation.Proxy;

namespace BrariVan.Toolbar.DataAccess.TestConnection
{
    public interface ICheckConnectivityService
    {
        /// <summary>
        /// Defaults are no proxy settings, the Get method, and a token that never cancels; the
        /// accessibility check takes the same defaults.
        /// </summary>
        Task<ConnectionResult> CheckConnectivitySafe(string url, ProxySettings proxySettings = null, CheckConnectivityMethod checkMethod = CheckConnectivityMethod.Get, CancellationToken cancellationToken = default(CancellationToken));
        Task<ConnectionResult> CheckAccessibilitySafe(string url, ProxySettings proxySettings = null, CheckConnectivityMethod checkMethod = CheckConnectivityMethod.Get, CancellationToken cancellationToken = default(CancellationToken));
    }
}
