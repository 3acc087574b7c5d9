/*
 * Holds the command-line argument names as string constants, so code that reads arguments and code
 * that builds them can share one spelling. Most values equal their identifier. Several do not, and
 * on a command line it is the string value that must match, not the identifier. Related switches
 * sit together, and the proxy and layout names have their own regions.
 */
namespace BrariVan.Toolbar.Foundation.Configuration
{
    /// <summary>
    /// Every member is a public const string, so its value is copied into calling assemblies at
    /// compile time. Changing a value therefore means rebuilding those assemblies too.
    /// </summary>
    public static class CommandLineArgumentNames
    {
        public const string Simulator = "Simulator";
        /// <summary>
        /// The value ends in an upper-case GB while the identifier ends in Gb. Whether lookups
        /// ignore case is decided by the parser that uses these names, not here.
        /// </summary>
        public const string MinimumDiskSpaceInGb = "MinimumDiskSpaceInGB";
        public const string AppsLocationOverride = "AppsLocationOverride";
        public const string MagnetoAutomationEnabled = "MagnetoAutomationEnabled";
        public const string MagnetoAutomationPort = "MagnetoAutomationPort";
        /// <summary>
        /// The value is DisableSynapse, while ICommandLineArguments exposes EnableSynapse, so the
        /// two names are worded with opposite senses.
        /// </summary>
        public const string DisableSynapse = "DisableSynapse";
        public const string SynapseEventSource = "SynapseEventSource";
        public const string UseLocalSynapseMetadata = "UseLocalSynapseMetadata";
        public const string DisableFaultTolerance = "DisableFaultTolerance";
        public const string SynapseEndpoint = "SynapseEndpoint";
        /// <summary>
        /// The value is SynapseActionTimeout, without the Default that appears in the identifier.
        /// </summary>
        public const string SynapseDefaultActionTimeout = "SynapseActionTimeout";

        /// <summary>
        /// The value is ExpireSession. No ICommandLineArguments member has that name; the closest
        /// is the nullable TimeSpan SessionExpirationTime.
        /// </summary>
        public const string ExpireSession = "ExpireSession";
        public const string CutOffAfter = "CutOffAfter";
        public const string CutOffSchedule = "CutOffSchedule";

        /// <summary>
        /// ICommandLineArguments spells the nearest property ForcedWebLoginStatusCode, with a d,
        /// while this constant and its value use Force.
        /// </summary>
        public const string ForceWebLoginStatusCode = "ForceWebLoginStatusCode";
        public const string DisableIWA = "DisableIWA";
        public const string EnableBotIWA = "EnableBotIWA";
        /// <summary>
        /// The value is the short form SecondaryMSA, not the identifier UseSecondaryMsaLoginId.
        /// </summary>
        public const string UseSecondaryMsaLoginId = "SecondaryMSA";
        public const string DisableAuthFallback = "DisableAuthFallback";
        public const string EmulateCtSessionFailure = "EmulateCtSessionFailure";
        public const string DisableUpdate = "DisableUpdate";
        public const string DisableUpdateStep = "DisableUpdateStep";
        public const string DisableBackgroundUpdate = "DisableBackgroundUpdate";
        public const string SpecificVersion = "SpecificVersion";
        public const string ProxySetup = "ProxySetup";
        public const string LaunchedFromClassic = "LaunchedFromClassic";
        public const string PrivateTrustStorePath = "PrivateTrustStorePath";
        public const string ToolbarServerUri = "ToolbarServerUri";
        public const string SearchServerUri = "SearchServerUri";
        public const string WebLogin = "WebLogin";
        public const string Uninstall = "Uninstall";
        public const string Location = "Location";
        public const string ForceWebSSOConfiguration = "ForceWebSSOConfiguration";
        public const string JobTimerInSeconds = "JobTimerInSeconds";
        public const string ForceJobInterval = "ForceJobInterval";
        public const string PrefCacheSyncInterval = "PrefCacheSyncInterval";
        public const string InactivityTimeout = "InactivityTimeout";
        public const string UriAction = "UriAction";
        public const string ForceRegisterUriHandler = "ForceRegisterUriHandler";
        public const string ForceBrowserType = "ForceBrowserType";
        public const string ForceBrowserContainer = "ForceBrowserContainer";
        /// <summary>
        /// The value drops the Alias suffix, so the argument is written ForceBrowserVersion.
        /// </summary>
        public const string ForceBrowserVersionAlias = "ForceBrowserVersion";
        public const string DisableWebSsoCookiePrefetch = "DisableWebSsoCookiePrefetch";
        /// <summary>
        /// The value is the upper-case JSESSIONID, which differs from the identifier's casing.
        /// </summary>
        public const string JSessionId = "JSESSIONID";
        public const string MinimizedToTray = "MinimizedToTray";
        public const string UseLocalChromiumHost = "UseLocalChromiumHost";
        public const string UseLocalMagnetoWeb = "UseLocalMagnetoWeb";
        public const string UseLocalMagnetoAutomation = "UseLocalMagnetoAutomation";
        public const string UseLocalToolbar = "UseLocalToolbar";
        public const string UseLocalPlexusBroker = "UseLocalPlexusBroker";
        public const string UseLocalFlaskNet = "UseLocalFlaskNet";
        public const string MagnetoHostId = "MagnetoHostId";
        /// <summary>
        /// The value reorders the words to MagnetoEnableLegacyAppDebug; the identifier instead ends
        /// in Enabled.
        /// </summary>
        public const string MagnetoLegacyAppsDebugEnabled = "MagnetoEnableLegacyAppDebug";
        public const string MagnetoIPCSendTimeout = "MagnetoIPCSendTimeout";
        public const string MagnetoDockManagerMode = "MagnetoDockManagerMode";
        public const string MagnetoHideRunningWindowsGroup = "MagnetoHideRunningWindowsGroup";
        public const string Disable64BitChromiumApps = "Disable64BitChromiumApps";
        public const string DisableChromiumAutoBitness = "DisableChromiumAutoBitness";
        public const string DisableElectronAutoBitness = "DisableElectronAutoBitness";
        public const string EnableWADKMetadataValidation = "EnableWADKMetadataValidation";

        public const string EnableElectronNotifier = "EnableElectronNotifier";
        public const string SkipDotNetCheck = "SkipDotNetCheck";
        public const string IgnoreCertificateErrors = "IgnoreCertificateErrors";
        public const string PopupProcessPriorityElevation = "PopupProcessPriorityElevation";
        public const string DisableBrokenLayoutHandling = "DisableBrokenLayoutHandling";
        public const string FailDockingAsserts = "FailDockingAsserts";
        public const string DisablePackageVerification = "DisablePackageVerification";
        public const string AppUserModelId = "AppUserModelId";
        public const string ForceMainUiTypeOverride = "ForceMainUiTypeOverride";
        public const string UseSmartLaunchOrder = "UseSmartLaunchOrder";
        public const string MaxParallelAppsLaunch = "MaxParallelAppsLaunch";
        public const string HideFromTaskbar = "HideFromTaskbar";
        public const string NoLayout = "NoLayout";
        public const string DisableAN = "DisableAN";
        public const string DisablePandora = "DisablePandora";
        public const string ExtAppsOnly = "ExtAppsOnly";
        public const string SuppressAutoLaunch = "SuppressAutoLaunch";
        public const string DisablePlexusInterop = "DisablePlexusInterop";
        public const string UseLocalPlexusMetadata = "UseLocalPlexusMetadata";
        public const string DisablePlexusIdValidation = "DisablePlexusIdValidation";
        public const string PlexusWss = "PlexusWss";
        public const string PlexusTls12 = "PlexusTls12";
        public const string MachineName = "MachineName";
        /// <summary>
        /// The value omits the Name suffix and reads EnableApplicationsMigration. The interface
        /// property keeps the suffix, as EnableApplicationsMigrationName.
        /// </summary>
        public const string EnableApplicationsMigrationName = "EnableApplicationsMigration";
        public const string EmulatePasswordExpiringSoon = "EmulatePasswordExpiringSoon";

        #region Proxy
        public const string ProxyType = "ProxyType";
        public const string ProxyDomain = "ProxyDomain";
        public const string ProxyUrl = "ProxyUrl";
        public const string ProxyUserName = "ProxyUserName";
        public const string ProxyPassword = "ProxyPassword";
        #endregion

        /// <summary>
        /// The value RecordedUpdateDuration differs from the nearest ICommandLineArguments member,
        /// the nullable TimeSpan UpdateDuration.
        /// </summary>
        public const string RecordedUpdateDuration = "RecordedUpdateDuration";
        public const string TargetVersion = "TargetVersion";

        public const string InitialLogin = "InitialLogin";
        public const string InitialPasswordBase64 = "InitialPasswordBase64";

        public const string AcceptGeneralTerms = "AcceptGeneralTerms";
        public const string RejectGeneralTerms = "RejectGeneralTerms";

        public const string ForceDirectAuthentication = "ForceDirectAuthentication";

        #region Layouts
        public const string MyAppsLoadTimeout = "MyAppsLoadTimeout";
        public const string SuggestedLayout = "SuggestedLayout";
        public const string LoadLayout = "LoadLayout";
        #endregion

        /// <summary>
        /// The value matches the ICommandLineArguments property IdentityProvider, which is a
        /// nullable IdentityProviderType.
        /// </summary>
        public const string IdentityProvider = "IdentityProvider";

        public const string ConsiderAllAppsCidp = "ConsiderAllAppsCidp";
        public const string ConsiderAllAppsWebSso = "ConsiderAllAppsWebSso";
        public const string EmulateWebLoginFailure = "EmulateWebLoginFailure";

        public const string DebugLoginWebPage = "DebugLoginWebPage";
        public const string IwaTimeoutSec = "IwaTimeoutSec";
    }
}
