/*
 * Base for steps that receive a SAML assertion string. SetSaml parses it, builds a WebSSO session
 * whose credential is the raw assertion, and hands the session to Step's shared result handling.
 * That handling moves on to the authenticated step when the session is non-null. The parser comes
 * from the constructor.
 */
using System;
using System.Security;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.DataAccess.Http.AuthenticationService;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation.Security;
using BrariVan.Toolbar.Login.Core.Backend;
using Common.Logging;

namespace BrariVan.Toolbar.Login.Core.Steps.Base
{
    public abstract class WebBasedStep : Step
    {
        private static readonly ILog Log = LogManager.GetLogger<WebBasedStep>();

        protected ISamlAssertionParser _samlAssertionParser;

        protected WebBasedStep(
            IStepFactory stepFactory,
            AuthenticationContext authenticationContext,
            ISamlAssertionParser samlAssertionParser)
            : base(stepFactory, authenticationContext)
        {
            _samlAssertionParser = samlAssertionParser;
        }

        public void SetSaml(
            string saml,
            LoginType loginType,
            DateTime lastLoginTime)
        {
            // The raw assertion becomes the session's credential.
            var samlSecureString = SecureStringHelper.ToSecureString(saml);

            // The plain string goes to the parser, not the SecureString. The parsed token supplies
            // the login ID, expiry and secondary logins.
            SamlAssertionToken parsedSaml = _samlAssertionParser.Parse(saml);

            Log.Info(
                $"Set SAML. Username: {parsedSaml.LoginId}, Toolbar login type: {loginType}, SAML auth type: {parsedSaml.AuthenticationType}, valid until: {parsedSaml.ValidUntil}");

            // isRbasUser, isDigipassMigration and hasSecurityQuestions are fixed to false for
            // every web-based session. lastLoginTime is passed through as the caller gave it.
            var session = Session.CreateNew(
                Foundation.Authentication.IdentityProviderType.WebSSO,
                samlSecureString,
                parsedSaml.LoginId,
                loginType,
                isRbasUser: false,
                isDigipassMigration: false,
                hasSecurityQuestions: false,
                Foundation.MISService.WebSsoConnectionType.WebSSO,
                parsedSaml.ValidUntil,
                lastLoginTime,
                linkedSecondaryLogins: parsedSaml.SecondaryLogins);

            // With Session set, IsSuccessful is true whenever CreateNew returns a session, and
            // HandleLoginResult takes the success branch.
            var loginAttemptResult = new LoginAttemptResult {Session = session};

            HandleLoginResult(loginAttemptResult);
        }
    }
}
