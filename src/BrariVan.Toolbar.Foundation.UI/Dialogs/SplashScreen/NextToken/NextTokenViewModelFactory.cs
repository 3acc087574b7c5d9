/*
 * Creates a new next-token view model on each call. It resolves a fresh SecurID help service
 * through the injected factory every time, takes the login mode from the login settings and takes
 * the app from the auth settings' primary app.
 */
using System;
using BrariVan.Toolbar.Foundation.Model.Authentication;
using BrariVan.Toolbar.Foundation.UI.Services;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.NextToken
{
    /// <summary>
    /// Builds a fresh next-token screen for each request, like the new-PIN factory beside it.
    /// </summary>
    internal class NextTokenViewModelFactory : INextTokenViewModelFactory
    {
        private readonly Func<ISecureIdHelpService> _secureIdHelpServiceFactory;

        public NextTokenViewModelFactory(Func<ISecureIdHelpService> secureIdHelpServiceFactory)
        {
            _secureIdHelpServiceFactory = secureIdHelpServiceFactory;
        }

        public INextTokenViewModel Create(AuthSettings authSettings, LoginSettings loginSettings)
        {
            return new NextTokenViewModel(_secureIdHelpServiceFactory(), loginSettings.LoginMode, authSettings.GetPrimaryApp());
        }
    }
}
