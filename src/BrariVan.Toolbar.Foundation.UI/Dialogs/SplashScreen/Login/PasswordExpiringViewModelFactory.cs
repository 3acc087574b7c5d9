/*
 * Creates the password-expiring view model and remembers the most recent one. Create combines the
 * login mode from the login settings, the primary app from the auth settings and the remaining-day
 * count with the shared context and browser-service factory.
 */
using System;
using BrariVan.Toolbar.Foundation.Model.Authentication;
using BrariVan.Toolbar.Foundation.Model.DefaultBrowser;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.PasswordExpiring;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login
{
    internal class PasswordExpiringViewModelFactory : IPasswordExpiringViewModelFactory
    {
        private readonly IToolbarContext _toolbarContext;
        private readonly Func<IDefaultBrowserService> _defaultBrowserServiceFactory;
        private IPasswordExpiringViewModel _passwordExpiringViewModel;

        public PasswordExpiringViewModelFactory(IToolbarContext toolbarContext, Func<IDefaultBrowserService> defaultBrowserServiceFactory)
        {
            _toolbarContext = toolbarContext;
            _defaultBrowserServiceFactory = defaultBrowserServiceFactory;
        }

        public IPasswordExpiringViewModel Create(AuthSettings authSettings, LoginSettings loginSettings, int passwordRemainingDays)
        {
            return _passwordExpiringViewModel = new PasswordExpiringViewModel(_toolbarContext, _defaultBrowserServiceFactory, loginSettings.LoginMode, authSettings.GetPrimaryApp(), passwordRemainingDays);
        }

        public IPasswordExpiringViewModel GetCurrent()
        {
            // Returns null before the first Create; each Create replaces the remembered instance.
            return _passwordExpiringViewModel;
        }
    }
}
