/*
 * Holds the mutable state that every login step shares: who is logging in, which login type and
 * requirements apply, which follow-up actions are still pending, and the session and SAML
 * assertion once authentication succeeds. The step factory hands the same instance from step to
 * step, and the state machine returns it when the run ends.
 */
using System.Security;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.DataAccess.MyAppsService;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Login.Core.Backend;

namespace BrariVan.Toolbar.Login.Core
{
    public class AuthenticationContext
    {
        /// <summary>
        /// Username and login type start out editable; a caller that pre-fills them can switch
        /// these flags off.
        /// </summary>
        public AuthenticationContext()
        {
            CanChangeUsername = true;
            CanChangeLoginType = true;
        }

        public AuthenticationContext(string username) : this()
        {
            Username = username;
        }

        public string Username { get; set; }
        public string Password { get; set; }
        public bool MustActivateDigipass { get; set; }
        public bool MustActivateNorteno { get; set; }
        public bool MustSetSecurityQuestions { get; set; }
        public bool MustChangePassword { get; set; }
        public SecureString Saml { get; set; }
        public ISession Session { get; set; }
        public LoginType? LoginType { get; set; }
        public bool CanChangeLoginType { get; set; }
        public RequiredAuthentication? RequiredAuthentication { get; set; }
        public bool CanChangeUsername { get; set; }
        public bool UseTransparentAuthentication { get; set; }
        public bool RememberUsername { get; set; }
        public LoginScope LoginScope { get; set; }

        /// <summary>
        /// Copies the session, its user login and its SAML assertion into the context, then carries
        /// the user's remember-username choice onto the session.
        /// </summary>
        public void SetAuthenticationResult(LoginAttemptResult result)
        {
            Session = result.Session;
            Username = result.Session?.UserLogin;
            Saml = result.Session?.SamlAssertion;
            Session.RememberUsername = RememberUsername;
        }
    }
}
