/*
 * Internal factory that turns a model IConnectivityGroup into its group view model.
 */
using BrariVan.Toolbar.Foundation.Model.ClientDiagnostics;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.ClientDiagnostics {
  interface IConnectivityGroupViewModelFactory
  {
    IConnectivityGroupViewModel Create(IConnectivityGroup group);
  }
}
