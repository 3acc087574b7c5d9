/*
 * Department with a name, its list of app names and a support email address.
 */
using System.Collections.Generic;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login.NortenoHelpScreen {
  public interface IRealDepartment:
    IDepartment {
    string Name { get; }
    IEnumerable<string> Apps { get; }
    string SupportEmail { get; }
  }
}
