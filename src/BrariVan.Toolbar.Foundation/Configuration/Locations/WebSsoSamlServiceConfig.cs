/*
 * Reads per-environment SAML service settings (address, user name and key) once, when the type is
 * first used, and exposes each environment as a static instance. The key is held in a SecureString
 * and converted back to plain text on each read.
 */
using System.Collections.Generic;
using System.Security;
using BrariVan.Toolbar.Foundation.Security;
using Newtonsoft.Json;
using YAXLib;

namespace BrariVan.Toolbar.Foundation.Configuration.Locations
{
    internal sealed class WebSsoSamlServiceConfig : IWebSsoSamlServiceConfig
    {
        /// <summary>
        /// The nameof parts yield "Configuration.Locations.WebSsoSamlServiceConfig.bin".
        /// </summary>
        private const string FileName = nameof(Configuration) + "." + nameof(Locations) + "." + nameof(WebSsoSamlServiceConfig) + ".bin";
        private static readonly byte[] Bytes = {0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00};

        /// <summary>
        /// Static initializers run in textual order, so Configs must stay above the instances that
        /// index it. A name missing from the dictionary throws KeyNotFoundException, which surfaces
        /// as TypeInitializationException on first use of the type.
        /// </summary>
        private static readonly Dictionary<string, WebSsoSamlServiceConfig> Configs = ConfigReader.ReadConfigs<WebSsoSamlServiceConfig>(FileName, Bytes);

        // config instances
        public static readonly WebSsoSamlServiceConfig UatInt = Configs["UatInt"];

        public static readonly WebSsoSamlServiceConfig UatExt = Configs["UatExt"];

        public static readonly WebSsoSamlServiceConfig PreprodInt = Configs["PreprodInt"];

        public static readonly WebSsoSamlServiceConfig PreprodExt = Configs["PreprodExt"];

        public static readonly WebSsoSamlServiceConfig ProdInt = Configs["ProdInt"];

        public static readonly WebSsoSamlServiceConfig ProdExt = Configs["ProdExt"];

        public static readonly WebSsoSamlServiceConfig SitInt = Configs["SitInt"];

        public static readonly WebSsoSamlServiceConfig SitExt = Configs["SitExt"];

        private SecureString _key;

        /// <summary>
        /// Json.NET builds instances through this private constructor, matching JSON property names
        /// to url, userName and key.
        /// </summary>
        [JsonConstructor]
        private WebSsoSamlServiceConfig(string url, string userName, string key)
        {
            Url = url;
            UserName = userName;
            Key = key;
        }

        public string Url { get; private set; }
        public string UserName { get; private set; }

        public string Key
        {
            // Each read converts _key back with ToPlainString; the private setter is used only by
            // the constructor.
            get { return _key.ToPlainString(); }
            private set { _key = value.ToSecureString(); }
        }
    }
}
