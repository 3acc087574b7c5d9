/*
 * Internal factory that wraps a model-layer IConnectivityAddress in an address view model for the
 * diagnostics dialog.
 */
using BrariVan.Toolbar.Foundation.Model.ClientDiagnostics;
using BrariVan.Toolbar.Foundation.UI.Dialogs.ClientDiagnostics;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.ClientDiagnostics {
  interface IConnectivityAddressViewModelFactory {
    IConnectivityAddressViewModel Create(IConnectivityAddress address);
  }
}
