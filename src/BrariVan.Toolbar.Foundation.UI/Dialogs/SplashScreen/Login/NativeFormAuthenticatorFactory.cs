/*
 * Builds a NativeFormAuthenticator for one login dialog. The authentication and analytics clients
 * come from injected factory delegates, while the toolbar context and command-line arguments are
 * shared by every authenticator the factory creates.
 */
using System;
using BrariVan.Toolbar.DataAccess.Analytic.MISService;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Model.Authentication;
using BrariVan.Toolbar.Foundation.ToolbarContext;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login
{
    internal class NativeFormAuthenticatorFactory : INativeFormAuthenticatorFactory
    {
        private readonly Func<IAuthenticationServiceClient> _authenticationServiceClientFactory;
        private readonly Func<IMISPublicServiceClient> _misPublicServiceClientFactory;
        private readonly IToolbarContext _toolbarContext;
        private readonly ICommandLineArguments _commandLineArguments;

        public NativeFormAuthenticatorFactory(Func<IAuthenticationServiceClient> authenticationServiceClientFactory, Func<IMISPublicServiceClient> misPublicServiceClientFactory, IToolbarContext toolbarContext, ICommandLineArguments commandLineArguments)
        {
            _authenticationServiceClientFactory = authenticationServiceClientFactory;
            _misPublicServiceClientFactory = misPublicServiceClientFactory;
            _toolbarContext = toolbarContext;
            _commandLineArguments = commandLineArguments;
        }

        public INativeFormAuthenticator Create(IBasicLoginController controller, AuthSettings authSettings, LoginSettings loginSettings)
        {
            // Both delegates are invoked on each Create, so each authenticator gets whatever
            // client instances they return. The controller and settings come from the caller for
            // this one dialog.
            return new NativeFormAuthenticator(_authenticationServiceClientFactory(), _misPublicServiceClientFactory(), _toolbarContext, controller, authSettings, loginSettings, _commandLineArguments);
        }
    }
}
