/*
 * Maps the web section of an application record: window behaviour, browser engine, scroll bars,
 * startup authentication and cookie settings. Enums are read from their string names through
 * StringEnumConverter. NullValueHandling.Ignore skips a JSON null, so the property keeps its
 * default: the zero value for non-nullable enums and null for nullable ones. Window properties sit
 * in an internal property behind a getter that supplies an empty object.
 */
namespace BrariVan.Toolbar.DataAccess.Http.MyAppsService
{
    using BrariVan.Toolbar.DataAccess.MyAppsService;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    internal class AppWebDto : IAppWebDto
    {
        [JsonProperty(PropertyName = "resizeable")]
        public bool Resizable { get; set; }

        [JsonProperty(PropertyName = "onewindowperapp")]
        public bool OneWindowPerApp { get; set; }

        /// <summary>
        /// Non-nullable, so when appBrowser is null or missing, BrowserEngineType keeps the enum's
        /// default value rather than null.
        /// </summary>
        [JsonProperty(PropertyName = "appBrowser", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(StringEnumConverter))]
        public BrowserEngineTypeDto BrowserEngineType { get; set; }

        [JsonProperty(PropertyName = "appBrowserPackageAlias")]
        public string BrowserEnginePackageAlias { get; set; }

        [JsonProperty(PropertyName = "scrollBarsMode", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(StringEnumConverter))]
        public ScrollBarModeDto? ScrollBarMode { get; set; }

        [JsonProperty(PropertyName = "startupAuthenticationType", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(StringEnumConverter))]
        public StartupAuthenticationTypeDto? StartupAuthenticationType { get; set; }

        [JsonProperty(PropertyName = "expiredSsoCookieStrategy", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(StringEnumConverter))]
        public ExpiredSsoCookieStrategyDto? ExpiredSsoCookieStrategy { get; set; }

        [JsonProperty(PropertyName = "warmUpStatus", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(StringEnumConverter))]
        public WarmUpStatusDto WarmUpStatus { get; set; }

        /// <summary>
        /// Builds a new WindowPropertiesDto on every read when windowProperties is absent, so edits
        /// to the returned object are lost.
        /// </summary>
        public IWindowPropertiesDto WindowProperties => WindowPropertiesImpl ?? new WindowPropertiesDto();

        [JsonProperty(PropertyName = "windowContainer", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(StringEnumConverter))]
        public BrowserContainerTypeDto ContainerType { get; set; }

        [JsonProperty(PropertyName = "windowProperties")]
        internal WindowPropertiesDto WindowPropertiesImpl { get; set; }

        /// <summary>
        /// Unlike the other enum properties this has no StringEnumConverter attribute; a JSON null
        /// is skipped and the default value stays.
        /// </summary>
        [JsonProperty(PropertyName = "initialWindowState", NullValueHandling = NullValueHandling.Ignore)]
        public AppInitialWindowState InitialWindowState { get; set; }

        [JsonProperty(PropertyName = "popUpWindow")]
        public bool IsPopup { get; set; }

        [JsonProperty(PropertyName = "applyDefaultLayoutOnLaunch")]
        public bool ApplyDefaultLayout { get; set; }

        [JsonProperty(PropertyName = "applyDefaultSizeOnLaunch")]
        public bool ApplyDefaultSize { get; set; }

        [JsonProperty(PropertyName = "closeConfirmationStatus", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(StringEnumConverter))]
        public CloseConfirmationStatus CloseConfirmationStatus { get; set; }

        [JsonProperty(PropertyName = "omitAppmarketUrlParameter")]
        public bool OmitAppmarketUrlParameter { get; set; }

        /// <summary>
        /// Stays null when samlCookieDomains is absent; no empty-array fallback is applied.
        /// </summary>
        [JsonProperty(PropertyName = "samlCookieDomains")]
        public string[] SamlCookieDomains { get; set; }

        /// <summary>
        /// Read as a raw string, not as a bool or an enum.
        /// </summary>
        [JsonProperty(PropertyName = "cidpSupported")]
        public string CidpSupported { get; set; }
    }
}
