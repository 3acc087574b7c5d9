/*
 * Gives access to the layout history dialog view model that is currently active.
 */
namespace BrariVan.Toolbar.Foundation.UI.Dialogs.LayoutHistory {
  public interface ILayoutHistoryDialogFactory {
    ILayoutHistoryDialogViewModel GetActiveDialog();
  }
}
