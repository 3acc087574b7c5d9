/*
 * Declares a read-only view of command-line settings, grouped by concern: location and login,
 * update and maintenance, diagnostics, browser and window behaviour, proxy, Plexus interop,
 * layouts and identity providers. Every member is a getter. Nullable members can return null,
 * which a plain bool or int member cannot. DockManagerMode, declared alongside, is the type of one
 * of these settings.
 */
using System;
using BrariVan.Toolbar.Foundation.Authentication;
using BrariVan.Toolbar.Foundation.Configuration.AppLaunch;
using BrariVan.Toolbar.Foundation.Configuration.AppLaunch.Web;
using BrariVan.Toolbar.Foundation.Proxy;

namespace BrariVan.Toolbar.Foundation.Configuration
{
    /// <summary>
    /// NotSpecified is the first member and so the zero value; default(DockManagerMode) therefore
    /// reads as NotSpecified.
    /// </summary>
    public enum DockManagerMode
    {
        NotSpecified,
        Disabled,
        TabbingOnly,
        TabbingAndDocking,
        Docking
    }

    public interface ICommandLineArguments
    {
        // specify location
        string Location { get; }
        // New Launch Flow
        string ForceWebSSOConfiguration { get; }
        bool DisableIWA { get; }
        bool EnableBotIWA { get; }
        string UseSecondaryMsaLoginId { get; }
        bool DisableAuthFallback { get; }
        bool EmulateCtSessionFailure { get; }
        TimeSpan? SessionExpirationTime { get; }
        TimeSpan? CutOffAfter { get; }
        /// <summary>
        /// CutOffSchedule stays as raw text, while CutOffAfter above it is already a nullable
        /// TimeSpan.
        /// </summary>
        string CutOffSchedule{ get; }

        // update / maintenance
        bool DisableUpdate { get; }
        bool DisableUpdateStep { get; }
        bool DisableBackgroundUpdate { get; }
        string SpecificVersion { get; }
        
        bool ProxySetup { get; }

        bool Uninstall { get; }

        // advanced usage
        string PrivateTrustStorePath { get; }
        string ToolbarServerUri { get; }
        string SearchServerUri { get; }
        bool LaunchedFromClassic { get; }
        bool EnableSimulator { get; }

        string AppsLocationOverride { get; }

        bool EnableMagnetoAutomation { get; }
        bool EnableMagnetoLegacyAppDebug { get; }

        int? MinimumDiskSpaceInGb { get; }
        int? MagnetoAutomationPort { get; }

        bool DisableFaultTolerance { get; }

        /// <summary>
        /// CommandLineArgumentNames has a DisableSynapse constant but no EnableSynapse one, so the
        /// property and that name point in opposite directions. Check the implementation before
        /// assuming either polarity.
        /// </summary>
        bool EnableSynapse { get; }
        bool UseSynapseEventSource { get; }
        bool UseLocalSynapseMetadata { get; }
        string SynapseEndpoint { get; }
        string EnableApplicationsMigrationName { get; }
        /// <summary>
        /// Unlike most numeric settings here, this is a plain int, so it always yields a number and
        /// has no null state.
        /// </summary>
        int SynapseDefaultActionTimeout { get; }

        bool UseWebLogin { get; }
        TimeSpan? UpdateDuration { get; }

        TimeSpan? OverrideJobTimer { get; }
        TimeSpan? OverrideForceJobInterval { get; }
        TimeSpan? PrefCacheSyncInterval { get; }
        TimeSpan? OverrideInactivityTimeout { get; }
        string UriAction { get; }
        bool ForceRegisterUriHandler { get; }
        /// <summary>
        /// Null here is distinct from the Undefined and Default members of BrowserEngineType and
        /// the Default member of BrowserContainerType.
        /// </summary>
        BrowserEngineType? ForceBrowserType { get; }
        BrowserContainerType? ForceBrowserContainer { get; }
        string ForceBrowserVersionAlias { get; }
        bool DisableWebSsoCookiePrefetch { get; }
        string JSessionId { get; }
        bool MinimizedToTray { get; }
        bool UseLocalChromiumHost { get; }
        bool UseLocalMagnetoWeb { get; }
        bool UseLocalMagnetoAutomation { get; }
        bool UseLocalToolbar { get; }
        bool UseLocalPlexusBroker { get; }

        bool UseLocalFlaskNet { get; }

        bool ExtAppsOnly { get; }

        // Suppresses the automatic launching of apps when Toolbar is started or Layout is loaded
        bool SuppressAutoLaunch { get; }

        // for tuning purposes
        string MagnetoHostId { get; }
        bool MagnetoHideRunningWindowsGroup { get; }
        TimeSpan? MagnetoIPCSendTimeout { get; }
        /// <summary>
        /// This property is not nullable, so the NotSpecified member is the value left to express
        /// that no mode was chosen.
        /// </summary>
        DockManagerMode MagnetoDockManagerMode { get; }
        bool Disable64BitChromiumApps { get; }

        /// <summary>
        /// ProxySettingsType is nullable, and the proxy URL, domain, user name and password below
        /// are strings that may also be null.
        /// </summary>
        ProxySettingsType? ProxyType { get; }
        string ProxyUrl { get; }
        string ProxyDomain { get; }
        string ProxyUserName { get; }
        string ProxyPassword { get; }

        string TargetVersion { get; }

        bool DisablePlexusInterop { get; }
        bool UseLocalPlexusMetadata { get; }
        bool DisablePlexusIdValidation { get; }
        bool PlexusWss { get; }
        bool PlexusTls12 { get; }

        bool EnableWADKMetadataValidation { get; }

        bool EnableElectronNotifier { get; }

        bool SkipDotNetCheck { get; }

        string MachineName { get; }

        bool IgnoreCertificateErrors { get; }

        /// <summary>
        /// A nullable bool has three states, true, false and null, so an explicit false stays
        /// distinguishable from no value.
        /// </summary>
        bool? ChangeBrowserProcessPriorityOnPopupOpening { get; }

        bool DisableBrokenLayoutHandling { get; }

        bool FailDockingAsserts { get; }

        bool DisablePackageVerification { get; }

        #region Teams Integration

        string AppUserModelId { get; }

        // This enables the main ui type to be overriden
        MainUiType? ForceMainUiTypeOverride { get; }

        #endregion

        // Toolbar initial login
        string InitialLogin { get; }

        // Toolbar initial password
        string InitialPasswordBase64 { get; }

        /// <summary>
        /// This is a three-state nullable bool, like ChangeBrowserProcessPriorityOnPopupOpening.
        /// </summary>
        bool? UseSmartLaunchOrder { get; }

        int? MaxParallelAppsLaunch { get; }

        // toolbar accepted the general terms button
        bool AcceptGeneralTerms { get; }

        bool RejectGeneralTerms { get; }

        bool DisableChromiumAutoBitness { get; }

        bool DisableElectronAutoBitness { get; }

        bool HideFromTaskbar { get; }

        bool NoLayout { get; }
        bool ForceDirectAuthentication { get; }

        bool DisableAN { get; }

        bool DisablePandora { get; }

        /// <summary>
        /// The property says Forced, while the CommandLineArgumentNames constant is
        /// ForceWebLoginStatusCode.
        /// </summary>
        int? ForcedWebLoginStatusCode { get; }

        TimeSpan? MyAppsLoadTimeout { get; }

        bool EmulatePasswordExpiringSoon { get; }
        
        #region Layouts

        string SuggestedLayout { get; }

        /// <summary>
        /// Load layout by name.
        /// </summary>
        string LoadLayout { get; }
        #endregion

        /// <summary>
        /// This is the nullable form of IdentityProviderType, the same enum that
        /// IIdentityProviderSelector.GetIdentityProvider returns.
        /// </summary>
        IdentityProviderType? IdentityProvider { get; }

        /// <summary>
        /// if used will consider all apps as CIDP enabled
        /// </summary>
        bool ConsiderAllAppsCidp { get; }

        /// <summary>
        /// if used will consider all apps as WebSSO enabled
        /// </summary>
        bool ConsiderAllAppsWebSso { get; }
        bool EmulateWebLoginFailure { get; }

        bool DebugLoginWebPage { get; }

        /// <summary>
        /// This is a nullable int rather than the TimeSpan? used by MyAppsLoadTimeout and the other
        /// timeouts, so the seconds unit is carried only by the name.
        /// </summary>
        int? IwaTimeoutSec { get; }

        /// <summary>
        /// How long user inactivity holds its input hooks before releasing them.
        /// </summary>
        int SubscriptionRefreshTimeoutInSeconds { get; }

        /// <summary>
        /// Whether user inactivity keeps pushing back the release of its input hooks.
        /// </summary>
        bool EnableSubscriptionProlongCancellation { get; }
    }
}
