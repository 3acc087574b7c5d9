/*
 * Builds authenticators that combine per-run inputs with shared services. The context,
 * required-authentication provider and linked-account authenticator are injected once and passed
 * to every authenticator it creates, while Create takes the login workflow and settings for each
 * run.
 */
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.Foundation.ToolbarContext;

namespace BrariVan.Toolbar.Foundation.Model.Authentication
{
    internal class AuthenticatorFactory : IAuthenticatorFactory
    {
        private readonly IToolbarContext _toolbarContext;
        private readonly DataAccess.AuthenticationService.IRequiredAuthenticationProvider _requiredAuthenticationProvider;
        private readonly ILinkedAccountAuthenticator _linkedAccountAuthenticator;

        public AuthenticatorFactory(IToolbarContext toolbarContext, DataAccess.AuthenticationService.IRequiredAuthenticationProvider requiredAuthenticationProvider, ILinkedAccountAuthenticator linkedAccountAuthenticator)
        {
            _toolbarContext = toolbarContext;
            _requiredAuthenticationProvider = requiredAuthenticationProvider;
            _linkedAccountAuthenticator = linkedAccountAuthenticator;
        }

        /// <summary>
        /// Returns a new instance on every call; nothing is cached, so settings from one run never
        /// carry into another.
        /// </summary>
        public IAuthenticator Create(ILoginWorkflow loginWorkflow, AuthSettings authSettings)
        {
            return new Authenticator(_toolbarContext, loginWorkflow, authSettings, _requiredAuthenticationProvider, _linkedAccountAuthenticator);
        }
    }
}
