using System;
using System.Collections.Generic;
using System.Security;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.MISService;
using BrariVan.Toolbar.Foundation.Security;

namespace BrariVan.Toolbar.DataAccess.Http.AuthenticationService
{
    /// <summary>
    ///     Value object for a user session.
    /// </summary>
    public class Session : ISession
    {
        private DateTimeOffset? _passwordExpiryDate;

        public Session(SecureString saml, string username, LoginType loginType, bool isRbasUser, bool isDigipassMigration, bool hasSecurityQuestions, WebSsoConnectionType webSsoConnectionType,
             DateTimeOffset sessionExpiryDate, DateTimeOffset? lastLoginTimeUtc, DateTimeOffset? passwordExpiryDate = null, SecureString fullSaml = null, IReadOnlyList<string> linkedSecondaryLogins = null)
        {
            Argument.RequireNotNull(saml, nameof(saml));
            Argument.RequireNotNullOrEmpty(username, nameof(username));

            SamlAssertion = saml;
            // With no separate full SAML, both properties refer to the same SecureString instance.
            FullSamlAssertion = fullSaml ?? saml;
            UserLogin = username;
            // Internal status is derived from the username once, at construction, and never
            // recomputed.
            IsUserInternal = UserChecker.IsUserInternal(username);
            IsRbasUser = isRbasUser;
            IsDigipassMigration = isDigipassMigration;
            HasSecurityQuestions = hasSecurityQuestions;
            LoginType = loginType;
            ConnectionType = webSsoConnectionType;
            _passwordExpiryDate = passwordExpiryDate;
            
            ExpiryDateUtc = sessionExpiryDate;
            LastLoginTimeUtc = lastLoginTimeUtc;
            // Creation time is taken from the local clock at construction, not from the server.
            SessionCreatedUtc = DateTimeOffset.UtcNow;

            LinkedSecondaryLogins = linkedSecondaryLogins;
        }

        /// <summary>
        ///     This holds the SAML XML directly from MIS that is currently used throughout the code base.
        /// </summary>
        public SecureString SamlAssertion { get; private set; }

        /// <summary>
        ///     The SAML XML directly from MIS, but this can be a different SAML than <see cref="SamlAssertion" />. The
        ///     <see cref="SamlAssertion" /> can be a TLS SAML while this one is DS's original login SAML. This is helpful for
        ///     things like the e-doc generator, that does need to run on TLS. Not the <see cref="SamlAssertion" />, in fact, having
        ///     two SAMLs will cause problems throughout the code base as
        ///     there are two programmatic paths: <see cref="PrimaryWindowViewModel.ProceedLogInAsync(Session)" /> where the app
        ///     changes windows and the session is carried through,
        ///     and <see cref="ILogInService.GetSessionAsync(string, string)" /> where a previous session is fetched from disk. AND
        ///     no one should be using the <see cref="SamlAssertion" />
        ///     again to change it, as it can cause a mismatch on that hash that occurs when the <see cref="Session" /> is
        ///     initially created.
        /// </summary>
        public SecureString FullSamlAssertion { get; private set; }

        public string UserLogin { get; private set; }

        public bool IsUserInternal { get; private set; }

        public bool IsRbasUser { get; private set; }

        public bool IsDigipassMigration { get; private set; }

        public bool HasSecurityQuestions { get; private set; }

        /// <summary>
        ///     Login type that was used in the web SSO request. NOT the authentication type.
        /// </summary>
        public LoginType LoginType { get; private set; }

        public DateTimeOffset SessionCreatedUtc { get; private set; }

        /// <summary>
        ///     Last login time returned by web SSO.
        /// </summary>
        public DateTimeOffset? LastLoginTimeUtc { get; private set; }

        public DateTimeOffset ExpiryDateUtc { get; private set; }

        /// <summary>
        /// The connection type, i.e. CITRIX, TLS, Epsilon
        /// </summary>
        public WebSsoConnectionType? ConnectionType { get; private set; }

        /// <summary>
        /// Contains any secondary Login Id's parsed from the original SAML.
        /// </summary>
        /// <remarks>This is a list of logins the user can use as alternatives to the login under which they authenticated</remarks>
        public IReadOnlyList<string> LinkedSecondaryLogins { get; }

        /// <summary>
        /// Whole days until password expiry, rounded to the nearest day, so 2.4 days gives 2 and
        /// 2.6 gives 3. The value is negative once the date has passed, and null when no expiry
        /// date was supplied.
        /// </summary>
        public int? PasswordRemainingDays
        {
            get
            {
                if (_passwordExpiryDate == null)
                {
                    return null;
                }

                var remainingDays = _passwordExpiryDate.Value.Subtract(DateTimeOffset.UtcNow);
                return (int) Math.Round(remainingDays.TotalDays);
            }
        }

        /// <summary>
        /// Time left before the session should be treated as expired. Example: expiry at 12:00 with
        /// the clock at 11:50 gives 5 minutes. The value is never negative.
        /// </summary>
        public TimeSpan RemainingTime
        {
            get
            {
                // subtracting 5 minutes so that session times out earlier than server session time (safety timeout)
                var remaining = ExpiryDateUtc - DateTime.UtcNow - TimeSpan.FromMinutes(5);
                // Clamping at zero lets callers use the result directly as a delay or timer value.
                return remaining < TimeSpan.Zero ? TimeSpan.Zero : remaining;
            }
        }

        public override string ToString()
        {
            // Only the SAML length is logged, never its content.
            return $"SamlAssertionLength: {SamlAssertion.Length}, UserLogin: {UserLogin}, SessionExpiryDateUtc: {ExpiryDateUtc}, LastLoginTimeUtc: {LastLoginTimeUtc}";
        }
    }
}
