/*
 * States an address view model reports; Unknown is the zero default.
 */
namespace BrariVan.Toolbar.Foundation.UI.Dialogs.ClientDiagnostics {
  public enum ConnectivityAddressStatus {
    Unknown,

    Checking,
    Fail,
    Success
  }
}
