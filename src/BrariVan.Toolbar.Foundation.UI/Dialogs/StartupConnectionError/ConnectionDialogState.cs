/*
 * Progress of the startup connection error dialog's connection test.
 */
namespace BrariVan.Toolbar.Foundation.UI.Dialogs.StartupConnectionError {
  public enum ConnectionDialogState {
    Initial,
    Testing,
    TestComplete
  }
}
