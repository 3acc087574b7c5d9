/*
 * Creates new-PIN view models, passing each one the injected ISecureIdHelpService, the login mode
 * from LoginSettings and the primary app from AuthSettings, so callers supply only the two
 * settings objects.
 */
using NewPinUiService = BrariVan.Toolbar.Foundation.UI.Services;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.NewPin
{
    internal class NewPinViewModelFactory : INewPinViewModelFactory
    {
        private readonly NewPinUiService.ISecureIdHelpService _secureIdHelpService;

        public NewPinViewModelFactory(NewPinUiService.ISecureIdHelpService secureIdHelpService)
        {
            _secureIdHelpService = secureIdHelpService;
        }

        public INewPinViewModel Create(BrariVan.Toolbar.Foundation.Model.Authentication.AuthSettings authSettings, LoginSettings loginSettings)
        {
            return new NewPinViewModel(_secureIdHelpService, loginSettings.LoginMode, authSettings.GetPrimaryApp());
        }
    }
}
