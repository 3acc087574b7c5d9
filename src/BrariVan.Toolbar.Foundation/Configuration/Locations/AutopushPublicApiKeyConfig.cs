/*
 * Loads pairs of a primary and a backup key for each environment from a config file when the type
 * is initialized, and exposes one instance each for Sit, Uat and Prod. Each key is held as a
 * SecureString and turned back into a plain string on every read.
 */
using System.Collections.Generic;
using BrariVan.Toolbar.Foundation.Security;
using Newtonsoft.Json;
using System.Security;

namespace BrariVan.Toolbar.Foundation.Configuration.Locations
{
    internal sealed class AutopushPublicApiKeyConfig : IAutopushPublicApiKeyConfig
    {
        private const string FileName = "Configuration.Locations.AutopushPublicApiKeyConfig.bin";

        private SecureString _apiKey;
        private SecureString _apiKeyBackup;

        /// <summary>
        /// The constructor is private, so instances come only from ConfigReader.ReadConfigs through
        /// Json.NET. Its parameter names must match the JSON property names.
        /// </summary>
        [JsonConstructor]
        private AutopushPublicApiKeyConfig(string apiKey, string apiKeyBackup)
        {
            ApiKey = apiKey;
            ApiKeyBackup = apiKeyBackup;
        }

        public string ApiKey
        {
            get
            {
                // Converted anew on each get, so every caller receives its own plain string.
                return _apiKey.ToPlainString();
            }

            private set
            {
                _apiKey = value.ToSecureString();
            }
        }

        public string ApiKeyBackup
        {
            get
            {
                return _apiKeyBackup.ToPlainString();
            }

            private set
            {
                _apiKeyBackup = value.ToSecureString();
            }
        }

        private static readonly byte[] Bytes = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        /// <summary>
        /// Static initializers run in textual order, so Bytes must be set before this line and this
        /// line must run before Sit, Uat and Prod. A missing "Sit", "Uat" or "Prod" key throws
        /// during type initialization.
        /// </summary>
        private static readonly Dictionary<string, AutopushPublicApiKeyConfig> Configs =
            ConfigReader.ReadConfigs<AutopushPublicApiKeyConfig>(FileName, Bytes);

		public static readonly AutopushPublicApiKeyConfig Sit = Configs["Sit"];

        public static readonly AutopushPublicApiKeyConfig Uat = Configs["Uat"];

        public static readonly AutopushPublicApiKeyConfig Prod = Configs["Prod"];
	}
}
