/*
 * Holds an authenticated user's session: the SAML assertions received at login, the user's login
 * details, and the session and password expiry times. Instances come only from the two static
 * factories, because the constructor is private. The factories decide where an assertion is stored
 * according to the identity provider: for CIDP it goes into the CIDP slot, otherwise into the
 * WebSSO slot. SamlAssertion reads back whichever slot matches the provider. CreateComplemented
 * copies an existing session and fills the other slot. Apart from RememberUsername, every property
 * is fixed at construction.
 */
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Authentication;
using BrariVan.Toolbar.Foundation.MISService;
using System;
using System.Collections.Generic;
using System.Security;

namespace BrariVan.Toolbar.DataAccess.Http.AuthenticationService
{
    public class Session : ISession
    {
        /// <summary>
        /// Routes the given assertion by provider. With CIDP, saml becomes both the CIDP assertion
        /// and the full assertion, the WebSSO slot stays null, and the fullSaml argument is
        /// ignored. With any other provider, including null, saml is the WebSSO assertion and the
        /// CIDP slot is null; fullSaml is kept, and the constructor falls back to saml when it is
        /// null.
        /// </summary>
        public static Session CreateNew(
            IdentityProviderType? identityProvider,
            SecureString saml,
            string username,
            LoginType loginType,
            bool isRbasUser,
            bool isDigipassMigration,
            bool hasSecurityQuestions,
            WebSsoConnectionType webSsoConnectionType,
            DateTimeOffset sessionExpiryDate,
            DateTimeOffset? lastLoginTimeUtc,
            DateTimeOffset? passwordExpiryDate = null,
            SecureString fullSaml = null,
            IReadOnlyList<string> linkedSecondaryLogins = null)
        {
            return new Session(
                identityProvider,
                identityProvider == IdentityProviderType.CIDP ? null : saml,
                username,
                loginType,
                isRbasUser,
                isDigipassMigration,
                hasSecurityQuestions,
                webSsoConnectionType,
                sessionExpiryDate,
                lastLoginTimeUtc,
                passwordExpiryDate,
                identityProvider == IdentityProviderType.CIDP ? saml: fullSaml,
                identityProvider == IdentityProviderType.CIDP ? saml : null,
                linkedSecondaryLogins);
        }

        /// <summary>
        /// Builds a new session from an existing one and puts complementarySaml into the slot the
        /// original left empty: the WebSSO slot for a CIDP session, the CIDP slot otherwise.
        /// SessionCreatedUtc is reset to now and IsUserInternal is recomputed. RememberUsername is
        /// not carried over, so it starts as false.
        /// </summary>
        public static Session CreateComplemented(
            ISession session,
            SecureString complementarySaml)
        {
            return new Session(
                session.IdentityProvider,
                session.IdentityProvider == IdentityProviderType.CIDP ? complementarySaml : session.WebSsoSamlAssertion,
                session.UserLogin,
                session.LoginType,
                session.IsRbasUser,
                session.IsDigipassMigration,
                session.HasSecurityQuestions,
                session.ConnectionType.GetValueOrDefault(),
                session.ExpiryDateUtc,
                session.LastLoginTimeUtc,
                session.PasswordExpiryDate,
                session.FullSamlAssertion,
                session.IdentityProvider == IdentityProviderType.CIDP ? session.CidpSamlAssertion : complementarySaml,
                session.LinkedSecondaryLogins);
        }

        private Session(
            IdentityProviderType? identityProvider,
            SecureString webSsoSaml,
            string username,
            LoginType loginType,
            bool isRbasUser,
            bool isDigipassMigration,
            bool hasSecurityQuestions,
            WebSsoConnectionType webSsoConnectionType,
            DateTimeOffset sessionExpiryDate,
            DateTimeOffset? lastLoginTimeUtc,
            DateTimeOffset? passwordExpiryDate = null,
            SecureString fullSaml = null,
            SecureString cidpSamlAssertion = null,
            IReadOnlyList<string> linkedSecondaryLogins = null)
        {
            // The username is validated first because IsUserInternal below is derived from it.
            Argument.RequireNotNullOrEmpty(username, nameof(username));

            IdentityProvider = identityProvider;
            WebSsoSamlAssertion = webSsoSaml;
            // Falls back to the WebSSO assertion when no full assertion is given. For CIDP
            // sessions, whose WebSSO slot is null, CreateNew passes the CIDP assertion here
            // instead.
            FullSamlAssertion = fullSaml ?? webSsoSaml;
            CidpSamlAssertion = cidpSamlAssertion;
            UserLogin = username;
            IsUserInternal = UserChecker.IsUserInternal(username);
            IsRbasUser = isRbasUser;
            IsDigipassMigration = isDigipassMigration;
            HasSecurityQuestions = hasSecurityQuestions;
            LoginType = loginType;
            ConnectionType = webSsoConnectionType;
            PasswordExpiryDate = passwordExpiryDate;
            ExpiryDateUtc = sessionExpiryDate;
            LastLoginTimeUtc = lastLoginTimeUtc;
            // Stamped at construction, so a complemented session gets a new creation time rather
            // than the original's.
            SessionCreatedUtc = DateTimeOffset.UtcNow;
            LinkedSecondaryLogins = linkedSecondaryLogins;
        }

        public IdentityProviderType? IdentityProvider { get; }

        /// <summary>
        /// A CIDP session reads the CIDP slot; any other provider value, including null, reads the
        /// WebSSO slot.
        /// </summary>
        public SecureString SamlAssertion => IdentityProvider == IdentityProviderType.CIDP ? CidpSamlAssertion : WebSsoSamlAssertion;
        public SecureString FullSamlAssertion { get; }
        public SecureString WebSsoSamlAssertion { get; }
        public SecureString CidpSamlAssertion { get; }
        public string UserLogin { get; }
        public bool IsUserInternal { get; }
        public bool IsRbasUser { get; }
        public bool IsDigipassMigration { get; }
        public bool HasSecurityQuestions { get; }
        public LoginType LoginType { get; }
        public DateTimeOffset SessionCreatedUtc { get; }
        public DateTimeOffset? LastLoginTimeUtc { get; }
        public DateTimeOffset ExpiryDateUtc { get; }
        public WebSsoConnectionType? ConnectionType { get; }
        public IReadOnlyList<string> LinkedSecondaryLogins { get; }
        /// <summary>
        /// The only mutable property. The factories never set it, so every new session starts with
        /// false.
        /// </summary>
        public bool RememberUsername { get; set; }

        /// <summary>
        /// The expiry date of the current password.
        /// The information is set in the SAML token and extracted here.
        /// It can be null if it's not set in the SAML token.
        /// </summary>
        public DateTimeOffset? PasswordExpiryDate { get; }

        /// <summary>
        /// The number of days until/after the password expires.
        /// </summary>
        public int? PasswordRemainingDays
        {
            get
            {
                if (!PasswordExpiryDate.HasValue)
                {
                    return null;
                }

                var timeLeft = PasswordExpiryDate.Value.Subtract(DateTimeOffset.UtcNow);

                // Math.Round uses banker's rounding here, so 2.5 days left gives 2 and 3.5 gives
                // 4. An expiry 1.4 days in the past gives -1.
                return (int)Math.Round(timeLeft.TotalDays);
            }
        }

        public TimeSpan RemainingTime
        {
            get
            {
                // Gives the time to session expiry minus a five-minute margin, clamped at zero.
                // Expiry in 12 minutes yields 7 minutes; expiry in 3 minutes, or already past,
                // yields zero.
                var diff = ExpiryDateUtc - DateTime.UtcNow - TimeSpan.FromMinutes(5);

                return diff >= TimeSpan.Zero ? diff : TimeSpan.Zero;
            }
        }

        public override string ToString()
        {
            return $"SamlAssertionLength: {SamlAssertion.Length}, UserLogin: {UserLogin}, SessionExpiryDateUtc: {ExpiryDateUtc}, LastLoginTimeUtc: {LastLoginTimeUtc}";
        }
    }
}
