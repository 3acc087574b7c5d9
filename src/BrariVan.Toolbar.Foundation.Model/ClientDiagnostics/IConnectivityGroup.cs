/*
 * A titled, possibly hidden, list of addresses that are checked together under one proxy setting
 * and cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.Collections;
using BrariVan.Toolbar.Foundation.Proxy;

namespace BrariVan.Toolbar.Foundation.Model.ClientDiagnostics
{
    public interface IConnectivityGroup
    {
        string Title { get; }

        bool Hidden { get; }
        IReadOnlyArray<IConnectivityAddress> ConnectivityItems { get; }

        Task CheckConnectivity(ProxySettings proxySettings, CancellationToken cancellationToken);
    }
}
