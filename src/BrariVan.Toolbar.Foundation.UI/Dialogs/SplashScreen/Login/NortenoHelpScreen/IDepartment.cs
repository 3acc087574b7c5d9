/*
 * Department entry with grid row and column indexes and a selection command.
 */
using System.Windows.Input;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login.NortenoHelpScreen {
  public interface IDepartment {
    ICommand DepartmentSelectedCommand { get; }
    int RowIndex { get; }
    int ColumnIndex { get; }
  }
}
