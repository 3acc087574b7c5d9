/*
 * Creates the set-security-questions view model from the shared toolbar context and
 * browser-service factory plus the caller's auth and login settings.
 */
using System;
using BrariVan.Toolbar.Foundation.Model.Authentication;
using BrariVan.Toolbar.Foundation.Model.DefaultBrowser;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.SetSecurityQuestions;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login
{
    internal class SetSecurityQuestionsViewModelFactory : ISetSecurityQuestionsViewModelFactory
    {
        private readonly IToolbarContext _toolbarContext;
        private readonly Func<IDefaultBrowserService> _defaultBrowserServiceFactory;

        public SetSecurityQuestionsViewModelFactory(IToolbarContext toolbarContext, Func<IDefaultBrowserService> defaultBrowserServiceFactory)
        {
            _toolbarContext = toolbarContext;
            _defaultBrowserServiceFactory = defaultBrowserServiceFactory;
        }

        public ISetSecurityQuestionsViewModel Create(AuthSettings authSettings, LoginSettings loginSettings)
        {
            // A new instance on every call; unlike the password-expiring factory, nothing is kept
            // for later retrieval.
            return new SetSecurityQuestionsViewModel(_toolbarContext, _defaultBrowserServiceFactory, authSettings, loginSettings);
        }
    }
}
