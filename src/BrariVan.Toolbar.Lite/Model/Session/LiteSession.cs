/*
 * Holds an authenticated user session: identity provider, SAML assertions, login name, login type,
 * several flags, and the session and password expiry times. Almost every value is fixed at
 * construction; only ExpiryDateUtc (through SimulateExpiration) and RememberUsername change
 * afterwards. RemainingTime and PasswordRemainingDays are computed from the current UTC time on
 * every read and are clamped to zero once their deadline has passed.
 */
using System;
using System.Collections.Generic;
using System.Security;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.MISService;

namespace BrariVan.Toolbar.Lite.Model.Session;

internal class LiteSession : ISession
{
    private static readonly ILog Log = LogManager.GetLogger<LiteSession>();

    /// <summary>
    /// Optional; when it is null, PasswordRemainingDays is null as well.
    /// </summary>
    private DateTimeOffset? _passwordExpiryDate;

    public LiteSession(
        Foundation.Authentication.IdentityProviderType? identityProvider,
        SecureString webSsoSaml,
        SecureString cidpSaml,
        string username,
        DateTimeOffset sessionExpiryDate,
        LoginType loginType,
        DateTimeOffset? lastLoginTime,
        bool isRbasUser = false,
        bool isDigipassMigration = false,
        bool hasSecurityQuestions = true,
        DateTimeOffset? passwordExpiryDate = null)
    {
        IdentityProvider = identityProvider;
        WebSsoSamlAssertion = webSsoSaml;
        CidpSamlAssertion = cidpSaml;
        UserLogin = username;
        // Computed once here from the username, not on each read.
        IsUserInternal = UserChecker.IsUserInternal(username);
        LoginType = loginType;
        IsRbasUser = isRbasUser;
        IsDigipassMigration = isDigipassMigration;
        HasSecurityQuestions = hasSecurityQuestions;
        _passwordExpiryDate = passwordExpiryDate;
        ExpiryDateUtc = sessionExpiryDate;
        LastLoginTimeUtc = lastLoginTime;
        // Set at construction and used by SimulateExpiration as the base for the new expiry.
        SessionCreatedUtc = DateTimeOffset.UtcNow;
    }

    /// <summary>
    /// Moves the expiry to creation time plus afterTime. For example, a session created at 10:00
    /// UTC with a 5-minute span expires at 10:05 UTC, and RemainingTime then counts down to that
    /// moment; a zero or negative span makes the session already expired.
    /// </summary>
    internal void SimulateExpiration(TimeSpan afterTime)
    {
        Log.WarnFormat(
            "Scheduling simulation of session expiration for the session from '{0}'",
            SessionCreatedUtc);
        ExpiryDateUtc = SessionCreatedUtc.Add(afterTime).UtcDateTime;
    }

    public Foundation.Authentication.IdentityProviderType? IdentityProvider { get; }

    /// <summary>
    /// Returns the CIDP assertion only when the provider is CIDP; for any other provider, including
    /// null, it returns the Web SSO assertion.
    /// </summary>
    public SecureString SamlAssertion
        => IdentityProvider == Foundation.Authentication.IdentityProviderType.CIDP
            ? CidpSamlAssertion
            : WebSsoSamlAssertion;

    /// <summary>
    /// Always the Web SSO assertion, whatever the identity provider.
    /// </summary>
    public SecureString FullSamlAssertion => WebSsoSamlAssertion;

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

    public DateTimeOffset ExpiryDateUtc { get; private set; }

    /// <summary>
    /// This session type has no connection type and no linked secondary logins, so both report
    /// null.
    /// </summary>
    public WebSsoConnectionType? ConnectionType => null;

    public IReadOnlyList<string> LinkedSecondaryLogins => null;

    public DateTimeOffset? PasswordExpiryDate => _passwordExpiryDate;

    public bool RememberUsername { get; set; }

    /// <summary>
    /// Whole days until password expiry, truncated toward zero and floored at 0. With 2.9 days left
    /// it returns 2, and once expired it returns 0 instead of a negative number.
    /// </summary>
    public int? PasswordRemainingDays
    {
        get
        {
            if (!_passwordExpiryDate.HasValue)
            {
                return null;
            }

            var timeRemaining = _passwordExpiryDate.Value.Subtract(DateTime.UtcNow);
            return Math.Max((int)timeRemaining.TotalDays, 0);
        }
    }

    /// <summary>
    /// Time until ExpiryDateUtc, never negative: a session past its expiry reports TimeSpan.Zero.
    /// </summary>
    public TimeSpan RemainingTime
    {
        get
        {
            var timeRemaining = ExpiryDateUtc - DateTime.UtcNow;
            if (timeRemaining < TimeSpan.Zero)
            {
                return TimeSpan.Zero;
            }

            return timeRemaining;
        }
    }

    public override string ToString()
    {
        // Only the assertion's length goes into the text (0 when absent), never its content.
        return $"SamlAssertionLength: {SamlAssertion?.Length ?? 0}, UserLogin: {UserLogin}, SessionExpiryDateUtc: {ExpiryDateUtc}";
    }
}
