/*
 * List entry for one archived layout version, pairing its DTO with a validity flag and error text.
 */
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.LayoutHistory {
  public interface ILayoutVersionItemViewModel: ILayoutItemViewModel {
    LayoutArchiveVersionDto LayoutVersion { get; }
    bool IsValid { get; }
    string ErrorText { get; }
  }
}
