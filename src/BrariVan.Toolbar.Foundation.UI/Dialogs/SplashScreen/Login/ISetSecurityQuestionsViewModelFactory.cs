/*
 * Internal factory that creates the security questions view model from auth and login settings.
 */
using BrariVan.Toolbar.Foundation.Model.Authentication;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.SetSecurityQuestions;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login
{
    internal interface ISetSecurityQuestionsViewModelFactory
    {
        ISetSecurityQuestionsViewModel Create(AuthSettings authSettings, LoginSettings loginSettings);
    }
}
