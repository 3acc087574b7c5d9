/*
 * Internal factory that builds a limited-login workflow bound to one splash screen workflow, its
 * auth settings and a login mode of Primary or Secondary.
 */
using BrariVan.Toolbar.Foundation.Model.Authentication;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login;
using BrariVan.Toolbar.Foundation.UI.SplashScreen;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.LimitedLogin {
  internal interface ILimitedLoginWorkflowFactory{
    ILimitedLoginWorkflow Create(ISplashScreenWorkflow splashScreenWorkflow, AuthSettings authSettings, LoginMode loginMode);
  }
}
