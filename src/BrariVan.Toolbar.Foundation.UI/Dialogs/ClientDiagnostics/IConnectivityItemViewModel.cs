/*
 * Common base for diagnostics tree entries: a title plus change notification.
 */
using System.ComponentModel;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.ClientDiagnostics{
  public interface IConnectivityItemViewModel: INotifyPropertyChanged{
    string Title { get; }
  }
}
