/*
 * Describes one environment: its name forms, whether it is internal, and its password and security
 * URIs. It also carries the WebSSO SAML and autopush key settings, the URI scheme name, support
 * chat realms, the app market marker, the registry folder and two Cidp operations settings.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace BrariVan.Toolbar.Foundation.Configuration.Locations
{
    public interface IEnvironment
    {
        string Name { get; }
        bool IsInternal { get; }
        Uri ResetPasswordUri { get; }
        Uri ChangePasswordUri { get; }
        Uri ChangeExpiredPasswordUri { get; }
        Uri SetSecurityQuestionUrl { get; }
        Uri SecurityAwarenessUri { get; }
        IWebSsoSamlServiceConfig WebSsoSamlServiceConfig { get; }
        IAutopushPublicApiKeyConfig AutopushPublicApiKeyConfig { get; }
        string NameWithoutExtIntSuffix { get; }
        string SetupEnvironmentName { get; }
        string UriSchemaName { get; } // used when registering (and validate on startup) the uri scheme handler
        [SuppressMessage("Microsoft.Design", "CA1819:PropertiesShouldNotReturnArrays", Justification = "This is a known design choice here and we will need to live with an array.")]
        string[] SupportChatRealms { get; }
        string AppMarketMarker { get; }
        string RegistryFolderName { get; }
        ICidpOperationsConfig CidpOperationsConfig { get; }
        /// <summary>
        /// This is a second ICidpOperationsConfig, kept separate from CidpOperationsConfig above
        /// and named for WebSso device management.
        /// </summary>
        ICidpOperationsConfig CidpOperationsConfig_WebSsoDeviceManagement { get; }
    }
}
