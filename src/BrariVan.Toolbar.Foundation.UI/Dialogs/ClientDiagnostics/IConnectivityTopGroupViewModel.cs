/*
 * Top-level section of the diagnostics dialog. It wraps an IConnectivityTopGroup model and lists
 * its child items together with an aggregated status and status text.
 */
using System.ComponentModel;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.Collections;
using BrariVan.Toolbar.Foundation.Model.ClientDiagnostics;
using BrariVan.Toolbar.Foundation.Proxy;
using JetBrains.Annotations;
using System.Threading;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.ClientDiagnostics {
  public interface IConnectivityTopGroupViewModel: INotifyPropertyChanged {
    string Title { get; }
    IReadOnlyArray<IConnectivityItemViewModel> ConnectivityItems { get; }
    AggregatedConnectivityStatus Status { get; }
    string StatusText { get; }
    IConnectivityTopGroup Model { get; }
    /// <summary>
    /// Runs this group's checks with the given proxy settings; the token lets the caller stop a
    /// check that is still running.
    /// </summary>
    Task CheckConnectivity(ProxySettings proxySettings, CancellationToken cancellationToken);
  }
}
