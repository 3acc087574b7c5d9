/*
 * Dialog contract for browsing the saved versions of one layout and restoring a chosen one, with
 * loading, restoring and empty flags.
 */
using System.Collections.Generic;
using System.Windows.Input;
using BrariVan.Shell.Contracts.Modularity;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.LayoutHistory {
  public interface ILayoutHistoryDialogViewModel: IDialogViewModel {
    /// <summary>
    /// Sets which layout, identified by its UiKey, the dialog shows versions for.
    /// </summary>
    void Initialize(UiKey layoutId);

    bool IsLoading { get; }
    bool IsRestoring { get; }
    bool HasNoVersions { get; }
    bool HideBrokenVersions { get; set; }
    IEnumerable<ILayoutVersionItemViewModel> Versions { get; }
    ICommand RestoreCommand { get; }
    ICommand CancelCommand { get; }
  }
}
