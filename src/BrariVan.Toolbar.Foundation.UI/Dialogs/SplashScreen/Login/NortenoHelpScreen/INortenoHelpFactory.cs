/*
 * Builds the Norteno help view model and its steps. Each step factory takes the previous step and
 * the shared close request holder.
 */
using System.Windows.Input;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login.NortenoHelpScreen {
  public interface INortenoHelpFactory {
    INortenoHelpViewModel CreateHelpVm(
      ICommand goBackCommand, 
      ICommand registerSecurityDeviceCommand,
      ICloseRequestHandlerHolder closeRequestHandler);
    
    INortenoHelpStep CreateSelectDepartmentStep(INortenoHelpStep previousStep, ICloseRequestHandlerHolder closeRequestHandler);

    /// <summary>
    /// The contact support step is built for one chosen IRealDepartment.
    /// </summary>
    INortenoHelpStep CreateContactSupportStep(
      IRealDepartment realDepartment, 
      INortenoHelpStep previousStep, 
      ICloseRequestHandlerHolder closeRequestHandler);
  }
}
