/*
 * Help step that lists the departments the user can choose from.
 */
using System.Collections.Generic;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login.NortenoHelpScreen {
  public interface ISelectDepartmentStep:
    INortenoHelpStep {
    IEnumerable<IDepartment> Departments { get; }
  }
}
