/*
 * Startup connection error dialog with a settable visibility flag.
 */
namespace BrariVan.Toolbar.Foundation.UI.Dialogs.StartupConnectionError {
  public interface IStartupConnectionErrorViewModel: IDialogViewModel {
    bool IsVisible { get; set; }
  }
}
