/*
 * Holds the general section of an application record, read from JSON by Newtonsoft.Json and
 * exposed through IAppGeneralDto. Enum fields are read from their string names by
 * StringEnumConverter. Most flags are nullable, so a missing value stays apart from false. Nested
 * sections are deserialized into *Impl properties, and the interface getters wrap them so callers
 * get an empty object or empty array instead of null when the JSON leaves a section out.
 */
namespace BrariVan.Toolbar.DataAccess.Http.MyAppsService
{
    using BrariVan.Toolbar.DataAccess.MyAppsService;
    using BrariVan.Toolbar.Foundation;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    internal class AppGeneralDto : IAppGeneralDto
    {
        [JsonProperty(PropertyName = "technology")]
        [JsonConverter(typeof(StringEnumConverter))]
        public AppTechnology? AppTechnology { get; set; }

        [JsonProperty(PropertyName = "launch")]
        [JsonConverter(typeof(StringEnumConverter))]
        public ExclusiveLaunch? ExclusiveLaunch { get; set; }

        [JsonProperty(PropertyName = "displayName")]
        public string DisplayName { get; set; }

        [JsonProperty(PropertyName = "isDetachFromToolbar")]
        public bool? IsDetachedFromToolbar { get; set; }

        [JsonProperty(PropertyName = "isNonWebSSOApp")]
        public bool? IsNonWebSsoApp { get; set; }

        [JsonProperty(PropertyName = "startupTokenTypeId")]
        public string StartupTokenType { get; set; }

        [JsonProperty(PropertyName = "samlAssertionStartupTokenEnabled")]
        public bool? SamlAssertionInStartupTokenEnabled { get; set; }

        [JsonProperty(PropertyName = "ctSessionCookieStartupTokenEnabled")]
        public bool? CtSessionCookieInStartupTokenEnabled { get; set; }

        [JsonProperty(PropertyName = "entitlementsStartupTokenEnabled")]
        public bool? EntitlementsInStartupTokenEnabled { get; set; }

        [JsonProperty(PropertyName = "pluginsStartupTokenEnabled")]
        public bool? PluginsInStartupTokenEnabled { get; set; }

        /// <summary>
        /// Required.Always makes deserialization throw when applicationKey is missing or null, so
        /// every parsed record has a key; ApplicationDetailsDto.ToString reads it.
        /// </summary>
        [JsonProperty(PropertyName = "applicationKey", Required = Required.Always)]
        public string AppKey { get; set; }

        /// <summary>
        /// Non-nullable, so a missing skipSplashScreen reads as false.
        /// </summary>
        [JsonProperty(PropertyName = "skipSplashScreen")]
        public bool SkipSplashScreen { get; set; }

        [JsonProperty(PropertyName = "requiredAuthenticationType")]
        [JsonConverter(typeof(StringEnumConverter))]
        public RequiredAuthentication RequiredAuthentication { get; set; }

        /// <summary>
        /// Only an explicit "Open" status counts; a missing or unknown status yields false.
        /// </summary>
        public bool IsBrowsable => StatusImpl == StatusDtoEnum.Open;

        /// <summary>
        /// The private setter is still filled during deserialization because the property carries
        /// JsonProperty.
        /// </summary>
        [JsonProperty(PropertyName = "logsRetrievalEnabled")]
        public bool? IsLogsRetrievalEnabled { get; private set; }

        [JsonProperty(PropertyName = "hostedInPublishPortal")]
        public bool HostedInPublishPortal { get; private set; }

        /// <summary>
        /// When userInactivityTimeout is absent, each read builds a fresh UserInactivityDto, so
        /// changes made to the returned object are not kept.
        /// </summary>
        public IUserInactivityDto UserInactivityDto => UserInactivityDtoImpl ?? new UserInactivityDto();

        [JsonProperty("defaultWorkspaceKey")]
        public string DefaultWorkspaceKey { get; set; }

        [JsonProperty(PropertyName = "userInactivityTimeout")]
        internal UserInactivityDto UserInactivityDtoImpl { get; set; }

        /// <summary>
        /// Internal and nullable, so a missing status becomes null; IsBrowsable is the public view
        /// of it.
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        [JsonConverter(typeof(StringEnumConverter))]
        internal StatusDtoEnum? StatusImpl { get; set; }

        /// <summary>
        /// With no rawLocations this returns a new empty array; otherwise it returns the
        /// deserialized RawLocationDto array itself, typed as IRawLocationDto[], so storing any
        /// other implementation into it throws ArrayTypeMismatchException.
        /// </summary>
        public IRawLocationDto[] RawLocations => RawLocationsImpl ?? new IRawLocationDto[0];

        [JsonProperty(PropertyName = "rawLocations")]
        public RawLocationDto[] RawLocationsImpl { get; set; }

        public IAppRestrictionsDto AppRestrictions => AppRestrictionsImpl ?? new AppRestrictionsDto();

        [JsonProperty(PropertyName = "appRestrictions")]
        public AppRestrictionsDto AppRestrictionsImpl { get; set; }
    }
}
