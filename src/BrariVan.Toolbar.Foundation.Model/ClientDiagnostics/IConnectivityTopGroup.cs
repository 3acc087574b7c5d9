/*
 * Top of the diagnostics tree: it holds connectivity groups, which in turn hold addresses. It
 * checks them all with shared proxy settings and raises events on start, cancellation and
 * completion. Hidden flags the group.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.Collections;
using BrariVan.Toolbar.Foundation.Proxy;

namespace BrariVan.Toolbar.Foundation.Model.ClientDiagnostics
{
    public interface IConnectivityTopGroup
    {
        string Title { get; }

        bool Hidden { get; }
        IReadOnlyArray<IConnectivityGroup> ConnectivityGroups { get; }

        event Action CheckStarted;
        event Action CheckCancelled;
        event Action CheckComplete;

        Task CheckConnectivity(ProxySettings proxySettings, CancellationToken cancellationToken);
    }
}
