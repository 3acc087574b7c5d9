using System;

namespace BrariVan.Toolbar.Foundation.Model.Configuration.Locations
{
    /// <summary>
    /// Represents environment details.
    /// </summary>
    internal class EnvironmentDetails : IEnvironment
    {
        private readonly IWebSsoOperationsConfig _webSsoOperationsConfig;
        /// <summary>
        /// This is the prefix of every scheme produced by UriSchemaName.
        /// </summary>
        private const string SchemeBaseName = "autobahn";

        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="name">environment name</param>
        /// <param name="isInternal">use it for cases when only internal users can access the environment</param>
        /// <param name="webSsoOperationsConfig">url's to web sso operations</param>
        /// <param name="webSsoSamlServiceConfig">saml service base url</param>
        /// <param name="autopushPublicApiKeyConfig">autopush public api key config</param>
        /// <param name="supportChatRealmUrls">support chat realm urls associated with environment</param>
        /// <param name="setupEnvironmentName">setup environment name</param>
        /// <param name="appMarketMarker">special marker name is used by Propagator to determine if the app was downloaded from App Market</param>
        /// <param name="registryFolderName">registry folder name</param>
        public EnvironmentDetails(string name, bool isInternal, IWebSsoOperationsConfig webSsoOperationsConfig, IWebSsoSamlServiceConfig webSsoSamlServiceConfig, IAutopushPublicApiKeyConfig autopushPublicApiKeyConfig, String[] supportChatRealmUrls, string setupEnvironmentName, string appMarketMarker, string registryFolderName)
        {
            // The field is assigned before the argument checks, but a null config is rejected just
            // below, so no instance ever holds a null field. The five password and security link
            // properties read through it on every access instead of copying the values here.
            _webSsoOperationsConfig = webSsoOperationsConfig;
            // Name must be non-empty, while the other strings only have to be non-null. An empty
            // AppMarketMarker or RegistryFolderName is accepted.
            Argument.RequireNotNullOrEmpty(name, "name");
            Argument.RequireNotNull(webSsoOperationsConfig, "webSsoOperationsConfig");
            Argument.RequireNotNull(webSsoSamlServiceConfig, "webSsoSamlServiceConfig");
            // The array is stored as given, so later changes to its elements by the caller show
            // through SupportChatRealms.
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
            // AutopushPublicApiKeyConfig is not checked and may be null. Callers must allow for
            // that.
            AutopushPublicApiKeyConfig = autopushPublicApiKeyConfig;
        }

        /// <summary>
        /// Name
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// IsInternal
        /// </summary>
        public bool IsInternal { get; }

        /// <summary>
        /// The reset Uri.
        /// </summary>
        public Uri ResetPasswordUri => _webSsoOperationsConfig.ResetUri;

        /// <summary>
        /// The change Uri.
        /// </summary>
        public Uri ChangePasswordUri => _webSsoOperationsConfig.ChangeUri;

        /// <summary>
        /// The change expired Uri.
        /// </summary>
        public Uri ChangeExpiredPasswordUri => _webSsoOperationsConfig.ChangeExpiredUri;

        /// <summary>
        /// The set security question Uri.
        /// </summary>
        public Uri SetSecurityQuestionUrl => _webSsoOperationsConfig.SetSecurityQuestionUri;

        /// <summary>
        /// The security awareness Uri.
        /// </summary>
        public Uri SecurityAwarenessUri => _webSsoOperationsConfig.SecurityAwarenessUri;

        /// <summary>
        /// WebSsoSamlServiceConfig
        /// </summary>
        public IWebSsoSamlServiceConfig WebSsoSamlServiceConfig { get; private set; }

        /// <summary>
        /// AutopushPublicApiKeyConfig
        /// </summary>
        public IAutopushPublicApiKeyConfig AutopushPublicApiKeyConfig { get; private set; }

        /// <summary>
        /// Path to where special marker is located that is used by Propagator to determine if application was downloaded from App Market.
        /// </summary>
        public string AppMarketMarker { get; private set; }

        /// <summary>
        /// Registry folder name
        /// </summary>
        public string RegistryFolderName { get; }

        /// <summary>
        /// Returns <see cref="Name" /> without 'Ext' and 'Int' suffix.
        /// </summary>
        public string NameWithoutExtIntSuffix => ToolbarLocations.GetNameWithoutExtIntSuffix(Name);

        /// <summary>
        /// Name of environment for setup purposes
        /// </summary>
        public String SetupEnvironmentName { get; }

        /// <summary>
        /// The URI scheme name that is passed to Autobahn on launch ('autobahn', 'autobahn-test', 'autobahn-win', 'autobahn-env', 'autobahn-uat')
        /// </summary>
        public string UriSchemaName
        {
            get
            {
                // The scheme comes from SetupEnvironmentName, not Name. "PROD" yields the bare
                // "autobahn"; any other value is lowercased and appended, so "UAT" gives
                // "autobahn-uat". The match is ordinal and case-sensitive, so "Prod" gives
                // "autobahn-prod".
                var environmentName = SetupEnvironmentName;
                var scheme = SchemeBaseName;
                // SetupEnvironmentName is not checked in the constructor. A null value is not
                // equal to "PROD", so the next line throws a NullReferenceException on every read
                // of this property.
                if (!String.Equals(environmentName, "PROD"))
                    scheme += "-" + environmentName.ToLowerInvariant();

                return scheme;
            }
        }

        /// <summary>
        /// Contains List of environment for support chat realm
        /// </summary>
        public string[] SupportChatRealms { get; }
    }
}
