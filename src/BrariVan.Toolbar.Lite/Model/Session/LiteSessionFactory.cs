/*
 * Builds LiteSession instances through three overloads, and the two shorter ones both delegate to
 * the full-parameter one. Both shorter overloads take the last-login time from the Lite
 * command-line arguments provider, not from the source session or the caller, so those arguments
 * must be available whenever a session is created.
 */
using System;
using System.Security;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation.Authentication;
using BrariVan.Toolbar.Lite.Services.StartupParametersProvider;

namespace BrariVan.Toolbar.Lite.Model.Session;

internal class LiteSessionFactory : ILiteSessionFactory
{
    private readonly ILiteCommandLineArgumentsProvider _argumentsProvider;

    public LiteSessionFactory(ILiteCommandLineArgumentsProvider argumentsProvider)
    {
        _argumentsProvider = argumentsProvider;
    }

    /// <summary>
    /// Copies an existing session into a new LiteSession. The source's SamlAssertion, already
    /// chosen by provider, becomes the new Web SSO assertion. Password expiry is not carried over,
    /// so the copy's PasswordRemainingDays is null.
    /// </summary>
    public LiteSession Create(Foundation.ISession session)
    {
        return Create(session.IdentityProvider, session.SamlAssertion, session.CidpSamlAssertion, session.UserLogin, session.ExpiryDateUtc, session.LoginType, _argumentsProvider.LiteCommandLineArguments.LastLoginDateTime, session.IsRbasUser, session.IsDigipassMigration, session.HasSecurityQuestions);
    }

    /// <summary>
    /// A session without SAML assertions, of SSO-less login type, that expires 15 hours after it is
    /// created.
    /// </summary>
    public LiteSession Create(IdentityProviderType? identityProvider, string username)
    {
        return Create(identityProvider, null, null, username, DateTimeOffset.UtcNow.AddHours(15), LoginType.WebSsoLess, _argumentsProvider.LiteCommandLineArguments.LastLoginDateTime);
    }

    /// <summary>
    /// Passes every argument unchanged to the LiteSession constructor, and its defaults match the
    /// constructor's.
    /// </summary>
    public LiteSession Create(IdentityProviderType? identityProvider, SecureString saml, SecureString cidpSaml, string username, DateTimeOffset sessionExpiryDate, LoginType loginType, DateTimeOffset? lastLoginTime, bool isRbasUser = false, bool isDigipassMigration = false, bool hasSecurityQuestions = true, DateTimeOffset? passwordExpiryDate = default)
    {
        return new LiteSession(identityProvider, saml, cidpSaml, username, sessionExpiryDate, loginType, lastLoginTime, isRbasUser, isDigipassMigration, hasSecurityQuestions, passwordExpiryDate);
    }
}
