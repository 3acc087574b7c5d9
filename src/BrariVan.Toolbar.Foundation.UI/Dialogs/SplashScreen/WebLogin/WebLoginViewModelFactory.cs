/*
 * Creates a web login view model on each call. Each one gets a new browser controller from the
 * controller factory, while the support-service factory and the Norteno help factory are shared by
 * all of them. The view model made by the latest Create is remembered and returned by GetCurrent,
 * replacing any earlier one.
 */
using System;
using BrariVan.Toolbar.Foundation.Model.Authentication;
using BrariVan.Toolbar.Foundation.Model.ContactSupport;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login.NortenoHelpScreen;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.WebLogin
{
    /// <summary>
    /// Builds one web sign-in screen per attempt, each with its own browser controller, and keeps
    /// the latest for GetCurrent (null until the first Create).
    /// </summary>
    internal class WebLoginViewModelFactory : IWebLoginViewModelFactory
    {
        private readonly Func<IWebLoginBrowserController> _browserControllerFactory;
        private readonly Func<ISupportService> _supportServiceFactory;
        private readonly INortenoHelpFactory _nortenoHelpFactory;
        private IWebLoginViewModel _current;

        public WebLoginViewModelFactory(Func<IWebLoginBrowserController> browserControllerFactory,
            Func<ISupportService> supportServiceFactory, INortenoHelpFactory nortenoHelpFactory)
        {
            _browserControllerFactory = browserControllerFactory;
            _supportServiceFactory = supportServiceFactory;
            _nortenoHelpFactory = nortenoHelpFactory;
        }

        public IWebLoginViewModel Create(AuthSettings authSettings, LoginSettings loginSettings)
        {
            // The support-service factory itself is passed, so each view model resolves a service
            // only when contacts are opened.
            return _current = new WebLoginViewModel(_browserControllerFactory(), _supportServiceFactory, _nortenoHelpFactory, authSettings, loginSettings);
        }

        public IWebLoginViewModel GetCurrent() => _current;
    }
}
