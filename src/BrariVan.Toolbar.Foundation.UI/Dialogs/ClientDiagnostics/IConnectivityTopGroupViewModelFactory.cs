/*
 * Internal factory that builds the view model for one model-layer top group.
 */
using BrariVan.Toolbar.Foundation.Model.ClientDiagnostics;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.ClientDiagnostics {
  internal interface IConnectivityTopGroupViewModelFactory {
    IConnectivityTopGroupViewModel Create(IConnectivityTopGroup topGroup);
  }
}
