/*
 * Creates the new PIN view model from auth and login settings.
 */
using BrariVan.Toolbar.Foundation.Model.Authentication;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.NewPin
{
    public interface INewPinViewModelFactory
    {
        INewPinViewModel Create(AuthSettings authSettings, LoginSettings loginSettings);
    }
}
