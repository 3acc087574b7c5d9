/*
 * Creates the next token view model from auth and login settings.
 */
using BrariVan.Toolbar.Foundation.Model.Authentication;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.NextToken
{
    public interface INextTokenViewModelFactory
    {
        INextTokenViewModel Create(AuthSettings authSettings, LoginSettings loginSettings);
    }
}
