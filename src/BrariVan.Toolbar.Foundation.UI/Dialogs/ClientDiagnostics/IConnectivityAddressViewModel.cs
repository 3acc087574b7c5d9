/*
 * One host and port entry in the diagnostics tree, with its check status, result text and details.
 * As an IConnectivityItemViewModel it can sit in a top group's item list.
 */
using System.ComponentModel;
using BrariVan.Toolbar.Foundation.Model.ClientDiagnostics;
using JetBrains.Annotations;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.ClientDiagnostics {
  public interface IConnectivityAddressViewModel: IConnectivityItemViewModel, INotifyPropertyChanged {
    /// <summary>
    /// Annotated NotNull, so Host and Port are never null.
    /// </summary>
    [NotNull]
    string Host { get; }

    [NotNull]
    string Port { get; }

    ConnectivityAddressStatus Status { get; }
    string CheckResult { get; }
    string CheckDetails { get; }
  }
}
