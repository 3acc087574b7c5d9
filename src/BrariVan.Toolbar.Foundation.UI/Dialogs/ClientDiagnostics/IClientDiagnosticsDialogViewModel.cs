/*
 * Contract for the client diagnostics dialog. CheckConnectivity runs the checks with the given
 * proxy settings and returns a Task. The top groups, the busy flag and the aggregated status
 * expose the results to the view.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using BrariVan.Toolbar.Foundation.Collections;
using BrariVan.Toolbar.Foundation.Proxy;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.ClientDiagnostics{
  public interface IClientDiagnosticsDialogViewModel{
    Task CheckConnectivity(ProxySettings proxySettings);
    IReadOnlyArray<IConnectivityTopGroupViewModel> ConnectivityDiagnosticItems { get; }
    void Close ();
    ICommand ShowReportCommand { get; }
    ICommand CopyForEmailCommand { get; }
    bool IsBusy { get; }
    AggregatedConnectivityStatus Status { get; }
  }
}
