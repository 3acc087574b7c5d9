/*
 * Read-only view of a logged-in session: SAML assertions, user identity flags, login type, timing
 * and expiry values, and linked secondary logins. Several values are nullable, so callers must
 * handle their absence. RememberUsername is the only member with a setter.
 */
using System;
using System.Collections.Generic;
using System.Security;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation.Authentication;
using BrariVan.Toolbar.Foundation.MISService;

namespace BrariVan.Toolbar.Foundation
{
    public interface ISession
    {
        IdentityProviderType? IdentityProvider { get; }

        /// <summary>
        /// The four assertions are SecureString, so reading them as text needs an explicit
        /// conversion through unmanaged memory; ISessionForSamlStreaming exposes a plain string
        /// instead.
        /// </summary>
        SecureString SamlAssertion { get; }

        SecureString FullSamlAssertion { get; }

        SecureString WebSsoSamlAssertion { get; }
        /// <summary>
        /// SAML assertion retrieved via the CIDP PKCE OIDC authorization code flow.
        /// Used for obtaining PKCE authslips via the authorization profile.
        /// </summary>
        SecureString CidpSamlAssertion { get; }

        string UserLogin { get; }

        bool IsUserInternal { get; }

        bool IsRbasUser { get; }

        bool IsDigipassMigration { get; }

        bool HasSecurityQuestions { get; }

        LoginType LoginType { get; }

        TimeSpan RemainingTime { get; }

        int? PasswordRemainingDays { get; }

        DateTimeOffset SessionCreatedUtc { get; }

        DateTimeOffset? LastLoginTimeUtc { get; }

        DateTimeOffset ExpiryDateUtc { get; }

        WebSsoConnectionType? ConnectionType { get; }

        IReadOnlyList<string> LinkedSecondaryLogins { get; }

        DateTimeOffset? PasswordExpiryDate { get; }

        bool RememberUsername { get; set; }
    }
}
