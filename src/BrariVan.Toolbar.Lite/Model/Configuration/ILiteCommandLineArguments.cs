/*
 * Declares a read-only view of parsed Lite launch arguments. It covers app keys and locations,
 * login and identity provider choices, SAML data, proxy and credential settings, pipe handles and
 * optional overrides.
 */
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation.Authentication;
using BrariVan.Toolbar.Foundation.Model.Lite;
using System;

namespace BrariVan.Toolbar.Lite.Model.Configuration
{
    public interface ILiteCommandLineArguments
    {
        /// <summary>
        /// This is the only member with a setter, so consumers can replace the identity provider
        /// after parsing.
        /// </summary>
        IdentityProviderType? IdentityProvider { set; get; }
        SamlCollection SamlCollection { get; }
        LoginType? ParentLoginType { get; }
        LoginType LoginType { get; }
        string[] AppKeys { get; }
        string AppName { get; }
        string NgLiteLocation { get; }
        string NgLiteConnectedLocation { get; }
        ICommandLineProxySettings ProxySettings { get; }
        IUserCredentials UserCredentials { get; }
        string PackageArguments { get; }
        string PackageLocation { get; }
        string AppLocationName { get; }
        string AppLocationUrl { get; }
        bool UseTransparentAuthentication { get; }
        string SynapseEndpoint { get; }
        /// <summary>
        /// These are nullable, so an argument set can leave both overrides unset.
        /// </summary>
        TimeSpan? OverrideSamlDuration { get; }
        TimeSpan? OverrideSamlExpirationShift { get; }
        DateTimeOffset? LastLoginDateTime { get; }
        int? UserNumber { get; }
        string PipeInHandle { get; }
        string PipeOutHandle { get; }
        bool IsWebSsoAvailable { get; }
        bool IsCidpAvailable { get; }
    }
}
