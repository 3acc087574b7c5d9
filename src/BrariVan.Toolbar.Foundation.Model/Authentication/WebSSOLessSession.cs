/*
 * Models a session for a login made without WebSSO. The constructor records the user name, whether
 * the user is internal, the creation time and an expiry fixed from that time. RemainingTime is
 * derived from that expiry on each read. The SAML, identity-provider, password and linked-login
 * members return fixed nulls or constants.
 */
using System;
using System.Collections.Generic;
using System.Security;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Authentication;
using BrariVan.Toolbar.Foundation.MISService;

namespace BrariVan.Toolbar.Foundation.Model.Authentication
{
    /// <summary>
    /// Session for logins without WebSSO: every SAML assertion is null, so SamlCompletenessWatcher
    /// always sees it as incomplete.
    /// </summary>
    public class WebSSOLessSession : ISession
    {
        public string UserLogin { get; private set; }

        public WebSSOLessSession(string userName)
        {
            UserLogin = userName;
            // Computed once at construction, so a later change in how the user name is classified
            // does not affect an existing session.
            IsUserInternal = UserChecker.IsUserInternal(userName);
            SessionCreatedUtc = DateTime.UtcNow;
            // Expiry is fixed at creation, 15 hours on; created at 08:00 UTC it expires at 23:00
            // UTC.
            ExpiryDateUtc = this.SessionCreatedUtc.AddHours(15);
        }

        public bool IsUserInternal { get; private set; }

        /// <summary>
        /// Assigned from DateTime.UtcNow, whose Utc kind converts to a zero offset.
        /// </summary>
        public DateTimeOffset SessionCreatedUtc { get; private set; }

        public DateTimeOffset ExpiryDateUtc { get; private set; }

        public WebSsoConnectionType? ConnectionType => null;
        public IdentityProviderType? IdentityProvider => null;

        public SecureString SamlAssertion => null;
        public SecureString WebSsoSamlAssertion => null;
        public SecureString CidpSamlAssertion => null;
        public SecureString FullSamlAssertion => null;

        public LoginType LoginType => LoginType.WebSsoLess;
        public bool IsRbasUser => false;
        public bool IsDigipassMigration => false;
        public bool HasSecurityQuestions => true;
        public TimeSpan RemainingTime
        {
            // Recomputed from the clock on every read; with expiry at 23:00 UTC and now 20:30 UTC,
            // this returns 02:30:00.
            get
            {
                var remaining = ExpiryDateUtc - DateTime.UtcNow;
                // Clamped so an expired session reports zero rather than a negative time.
                return remaining < TimeSpan.Zero ? TimeSpan.Zero : remaining;
            }
        }
        public int? PasswordRemainingDays => null;
        public DateTimeOffset? LastLoginTimeUtc => null;
        public IReadOnlyList<string> LinkedSecondaryLogins => null;
        public DateTimeOffset? PasswordExpiryDate => null;
        /// <summary>
        /// RememberUsername is the only member with a public setter, and it defaults to false.
        /// </summary>
        public bool RememberUsername { get; set; }

        public override string ToString()
        {
            return $"WebSSO-less login, User: {UserLogin}, Session expiry: {ExpiryDateUtc}";
        }
    }
}
