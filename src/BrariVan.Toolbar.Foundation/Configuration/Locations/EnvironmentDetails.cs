/*
 * Describes one environment by combining the WebSso password-page addresses, the two CIDP address
 * sets, the SAML and push-key settings and naming values. The five password and security URIs are
 * forwarded to the WebSso config on each read rather than copied. The URI scheme name is derived
 * from the setup environment name.
 */
using System;

namespace BrariVan.Toolbar.Foundation.Configuration.Locations
{
    /// <summary>
    /// Properties for an environment.
    /// </summary>
    class EnvironmentDetails : IEnvironment
    {
        /// <summary>
        /// Scheme used as is for PROD; other environments append a suffix to it.
        /// </summary>
        private const string SchemeBaseName = "autobahn";
        private readonly IWebSsoOperationsConfig _webSsoOperationsConfig;

        /// <summary>
        /// The three config fields are assigned before the argument checks run. The two CIDP
        /// configs, the push-key config and setupEnvironmentName are not checked and may be stored
        /// as null.
        /// </summary>
        public EnvironmentDetails(string name, bool isInternal, IWebSsoOperationsConfig webSsoOperationsConfig, ICidpOperationsConfig cidpCidpOperationsConfig, ICidpOperationsConfig cidpCidpOperationsConfig_WebSsoDeviceManagement, IWebSsoSamlServiceConfig webSsoSamlServiceConfig, IAutopushPublicApiKeyConfig autopushPublicApiKeyConfig, string[] supportChatRealmUrls, string setupEnvironmentName, string appMarketMarker, string registryFolderName)
        {
            _webSsoOperationsConfig = webSsoOperationsConfig;
            CidpOperationsConfig = cidpCidpOperationsConfig;
            CidpOperationsConfig_WebSsoDeviceManagement = cidpCidpOperationsConfig_WebSsoDeviceManagement;

            Argument.RequireNotNullOrEmpty(name, "name");
            Argument.RequireNotNull(webSsoOperationsConfig, "webSsoOperationsConfig");
            Argument.RequireNotNull(webSsoSamlServiceConfig, "webSsoSamlServiceConfig");
            Argument.RequireNotNull(supportChatRealmUrls, "supportChatRealmUrls");
            Argument.RequireNotNull(appMarketMarker, "appMarketMarker");
            Argument.RequireNotNull(registryFolderName, "registryFolderName");

            Name = name;
            IsInternal = isInternal;
            WebSsoSamlServiceConfig = webSsoSamlServiceConfig;
            SupportChatRealms = supportChatRealmUrls;
            SetupEnvironmentName = setupEnvironmentName;
            AppMarketMarker = appMarketMarker;
            RegistryFolderName = registryFolderName;
            AutopushPublicApiKeyConfig = autopushPublicApiKeyConfig;
        }

        public string Name { get; }
        public bool IsInternal { get; }

        /// <summary>
        /// Read through on every access, so these always match what the WebSso config currently
        /// returns.
        /// </summary>
        public Uri ResetPasswordUri => _webSsoOperationsConfig.ResetUri;
        public Uri ChangePasswordUri => _webSsoOperationsConfig.ChangeUri;
        public Uri ChangeExpiredPasswordUri => _webSsoOperationsConfig.ChangeExpiredUri;
        public Uri SetSecurityQuestionUrl => _webSsoOperationsConfig.SetSecurityQuestionUri;
        public Uri SecurityAwarenessUri => _webSsoOperationsConfig.SecurityAwarenessUri;
        public ICidpOperationsConfig CidpOperationsConfig { get; }
        public ICidpOperationsConfig CidpOperationsConfig_WebSsoDeviceManagement { get; }
        public IWebSsoSamlServiceConfig WebSsoSamlServiceConfig { get; }
        public IAutopushPublicApiKeyConfig AutopushPublicApiKeyConfig { get; }

        public string AppMarketMarker { get; }
        public string RegistryFolderName { get; }

        /// <summary>
        /// Suffix stripping is done by ToolbarLocations, based on the full Name.
        /// </summary>
        public string NameWithoutExtIntSuffix => ToolbarLocations.GetNameWithoutExtIntSuffix(Name);

        public string SetupEnvironmentName { get; }

        /// <summary>
        /// string.Equals is ordinal and case-sensitive, so only exactly "PROD" gives "autobahn";
        /// for example "UAT" gives "autobahn-uat" and "prod" gives "autobahn-prod".
        /// </summary>
        public string UriSchemaName {
            get
            {
                var envName = SetupEnvironmentName;

                var uriSchemaName = SchemeBaseName;
                if (!string.Equals(envName, "PROD"))
                {
                    uriSchemaName += "-" + envName.ToLowerInvariant();
                }
                return uriSchemaName;
            }
        }

        public string[] SupportChatRealms { get; }
    }
}
