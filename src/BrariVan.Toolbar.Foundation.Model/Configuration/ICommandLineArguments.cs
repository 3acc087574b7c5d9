using System;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.Applications.Contracts.Configuration;
using BrariVan.Toolbar.Foundation.Proxy;

namespace BrariVan.Toolbar.Foundation.Model.Configuration
{
    /// <summary>
    /// Defines various launch arguments passed on application lanch.
    /// </summary>
    public interface ICommandLineArguments
    {
        /// <summary>
        /// Gets the application deployment location.
        /// </summary>
        string Location
        {
            // Read-only contract: every option is fixed once parsed at launch, so consumers cannot
            // change it later.
            get;
        }

        /// <summary>
        /// Determines if web SSO configuration should be enforced (used for testing).
        /// </summary>
        string ForceWebSSOConfiguration
        {
            get;
        }

        /// <summary>
        /// When true, disables IWA.
        /// </summary>
        bool DisableIWA
        {
            get;
        }

        /// <summary>
        /// Undocumented switch; it stands apart from DisableIWA, so both can be set at the same
        /// time.
        /// </summary>
        bool EnableBotIWA
        {
            get;
        }

        /// <summary>
        /// A string rather than a flag, so null or empty means no secondary login id was supplied.
        /// </summary>
        string UseSecondaryMsaLoginId
        {
            get;
        }

        /// <summary>
        /// When true, disables the fallback for when username and password authentication against the AAD API fails.
        /// </summary>
        bool DisableAuthFallback
        {
            get;
        }

        /// <summary>
        /// Emulate CT session failure
        /// </summary>
        bool EmulateCtSessionFailure
        {
            get;
        }

        /// <summary>
        /// Test parameter to override offline mode session expiration duration.
        /// </summary>
        TimeSpan? SessionExpirationTime
        {
            // Null means no override was given and the normal offline session expiration applies.
            get;
        }

        /// <summary>
        /// Override the duration for the Finish Working feature.
        /// </summary>
        TimeSpan? CutOffAfter
        {
            // Null keeps the normal Finish Working duration; a value replaces it.
            get;
        }

        /// <summary>
        /// Gets the cut off schedule in local time 'dayofweek hours' pattern as specified in the INI file.
        /// </summary>
        string CutOffSchedule
        {
            // Kept as the raw text in the 'dayofweek hours' form, so whoever reads it must parse
            // it and handle bad input.
            get;
        }
        
        /// <summary>
        /// Disable the update.
        /// </summary>
        bool DisableUpdate
        {
            get;
        }

        /// <summary>
        /// Disable only the update step of the update process, not the download/prepare steps.
        /// </summary>
        bool DisableUpdateStep
        {
            // Narrower than DisableUpdate: download and prepare still run, only the final update
            // step is skipped.
            get;
        }

        /// <summary>
        /// Disable background update.
        /// </summary>
        bool DisableBackgroundUpdate
        {
            get;
        }

        /// <summary>
        /// Gets the specific update version requested by the user.
        /// </summary>
        string SpecificVersion
        {
            // Null or empty means no specific version was requested.
            get;
        }

        /// <summary>
        /// Gets a value indicating if we should ask Mozilla or Chrome for its config and process it.
        /// </summary>
        bool ProxySetup
        {
            get;
        }

        /// <summary>
        /// Gets a value indicating if we the uninstall process should be executed during a stub install.
        /// </summary>
        bool Uninstall
        {
            get;
        }

        /// <summary>
        /// Gets the path to a private trust store, relative or full.
        /// </summary>
        string PrivateTrustStorePath
        {
            // A relative path is resolved by the consumer, so the base directory it is taken
            // against matters.
            get;
        }
        
        /// <summary>
        /// Overrides the toolbar server address (for testing only).
        /// </summary>
        string ToolbarServerUri
        {
            // Null means the location's own toolbar server address is used; it matches the
            // override parameter of ILocationProvider.GetLocation.
            get;
        }

        /// <summary>
        /// Overrides the search server address (for testing only).
        /// </summary>
        string SearchServerUri
        {
            // Null means the location's own search server address is used.
            get;
        }

        /// <summary>
        /// Should we skip the first time experience after magneto responds that it's up and running?
        /// </summary>
        bool LaunchedFromClassic
        {
            get;
        }

        /// <summary>
        /// Overrides the option to turn the simulator on (for testing only).
        /// </summary>
        bool EnableSimulator
        {
            get;
        }

        /// <summary>
        /// Overrides the option to set the app path config location (for testing only).
        /// </summary>
        string AppsLocationOverride
        {
            get;
        }

        /// <summary>
        /// Overrides the option to enable Magneto automation marker (for testing only).
        /// </summary>
        bool EnableMagnetoAutomation
        {
            get;
        }

        /// <summary>
        /// Overrides the option to enable old legacy apps debug mode for Mangeto (for testing and investigative purpose).
        /// </summary>
        bool EnableMagnetoLegacyAppDebug
        {
            get;
        }

        /// <summary>
        /// Overrides the minimum disk space requirement for the startup warning.
        /// </summary>
        int? MinimumDiskSpaceInGb
        {
            // Null keeps the built-in minimum disk space; the unit is gigabytes.
            get;
        }

        /// <summary>
        /// Overrides the Magneto automation marker port.
        /// </summary>
        int? MagnetoAutomationPort
        {
            // Null keeps the default automation marker port.
            get;
        }

        /// <summary>
        /// Overrides the option to enable shell fault tolerance. 
        /// </summary>
        bool DisableFaultTolerance
        {
            get;
        }

        /// <summary>
        /// Overrides the enable synapse flag.
        /// </summary>
        bool EnableSynapse
        {
            get;
        }

        /// <summary>
        /// Specifies whether to use SynapseEventSource.
        /// </summary>
        bool UseSynapseEventSource
        {
            get;
        }

        /// <summary>
        /// Specifies whether to get Synapse metadata from local fs, readonly. 
        /// </summary>
        bool UseLocalSynapseMetadata { get; }

        /// <summary>
        /// [Optional] Specifies synapse endpoint channel id to connect to.
        /// </summary>
        string SynapseEndpoint
        {
            get;
        }

        /// <summary>
        /// Undocumented string switch; null or empty means it was not supplied.
        /// </summary>
        string EnableApplicationsMigrationName { get; }

        /// <summary>
        /// Time in seconds for synapse action to be executed
        /// </summary>
        int SynapseDefaultActionTimeout { get; }

        /// <summary>
        /// Undocumented switch; ForceDirectAuthentication below is also about web login.
        /// </summary>
        bool UseWebLogin { get; }

        /// <summary>
        /// Each nullable TimeSpan in this group is null when not supplied, so the built-in timing
        /// applies.
        /// </summary>
        TimeSpan? UpdateDuration { get; }
        TimeSpan? OverrideJobTimer { get; }
        TimeSpan? OverrideForceJobInterval { get; }
        TimeSpan? PrefCacheSyncInterval { get; }
        TimeSpan? OverrideInactivityTimeout { get; }

        /// <summary>
        /// Null when the launch did not come with a URI action.
        /// </summary>
        string UriAction { get; }
        bool ForceRegisterUriHandler { get; }

        /// <summary>
        /// Null means no forced engine; a value overrides the normal choice.
        /// </summary>
        BrowserEngineType? ForceBrowserType { get; }
        BrowserContainerType? ForceBrowserContainer { get; }
        string ForceBrowserVersionAlias { get; }
        bool DisableWebSsoCookiePrefetch { get; }
        /// <summary>
        /// A session id taken from the command line; null when not supplied.
        /// </summary>
        string JSessionId { get; }

        bool MinimizedToTray { get; }

        /// <summary>
        /// The UseLocal switches each pick a local copy of one component instead of the usual one.
        /// </summary>
        bool UseLocalChromiumHost { get; }
        bool UseLocalMagnetoWeb { get; }
        bool UseLocalMagnetoAutomation { get; }
        bool UseLocalToolbar { get; }
        bool UseLocalPlexusBroker { get; }
        bool UseLocalFlaskNet { get; }

        bool ExtAppsOnly { get; }

        bool SuppressAutoLaunch { get; }

        string MagnetoHostId { get; }

        bool MagnetoHideRunningWindowsGroup { get; }

        /// <summary>
        /// Null keeps the default send timeout.
        /// </summary>
        TimeSpan? MagnetoIPCSendTimeout { get; }
        /// <summary>
        /// Not nullable, so a value is always present even when the switch is absent.
        /// </summary>
        DockManagerMode MagnetoDockManagerMode { get; }

        bool Disable64BitChromiumApps { get; }

        /// <summary>
        /// Null means no proxy type was given on the command line.
        /// </summary>
        ProxySettingsType? ProxyType { get; }
        string ProxyUrl { get; }
        string ProxyDomain { get; }
        string ProxyUserName { get; }
        /// <summary>
        /// Carried in plain text as received from the command line.
        /// </summary>
        string ProxyPassword { get; }

        /// <summary>
        /// Undocumented; SpecificVersion above is also a requested version string.
        /// </summary>
        string TargetVersion { get; }

        bool DisablePlexusInterop { get; }

        bool UseLocalPlexusMetadata { get; }

        bool DisablePlexusIdValidation { get; }

        /// <summary>
        /// Undocumented switches; each is false when absent.
        /// </summary>
        bool PlexusWss { get; }

        bool PlexusTls12 { get; }

        bool EnableWADKMetadataValidation { get; }

        bool EnableElectronNotifier { get; }

        /// <summary>
        /// Allow to skip .Net check during startup
        /// Role: TestFramework
        /// </summary>
        bool SkipDotNetCheck { get; }

        /// <summary>
        /// Emulate machine name
        /// </summary>
        string MachineName { get; }

        /// <summary>
        /// SSL certificate errors BlackList in addition to default errors
        /// Role: Internal. Don't use, and be prepared that supporting functionality will be removed with no notification.
        /// </summary>
        bool IgnoreCertificateErrors { get; }

        /// <summary>
        /// Explicitly change browser process priority when we open some browser popups  
        /// Related WI's: PI-9906, B-197697
        /// </summary>
        bool? ChangeBrowserProcessPriorityOnPopupOpening { get; }

        /// <summary>
        /// Disable broken layout handling to test that feature
        /// </summary>
        bool DisableBrokenLayoutHandling { get; }

        /// <summary>
        /// If enabled, in case of any docking assertion on rare app relaunch, the app will fail explicitly.
        /// Otherwise it'll ignore that as assertion might give false positive.
        /// </summary>
        bool FailDockingAsserts { get; }

        /// <summary>
        /// Disables toolbar downloaded package signature verification (downloaded in Package Management)
        /// </summary>
        bool DisablePackageVerification { get; }

        /// <summary>
        /// Override AppUserModelId value 
        /// </summary>
        string AppUserModelId { get; }

        /// <summary>
        /// Force the handling of the MainUi type (primarily for testing and debugging).
        /// Please do NOT add new references to this flag, as it will make any future removal of MainUi much more complicated.
        /// </summary>
        MainUiType? ForceMainUiTypeOverride { get; }

        /// <summary>
        /// Test.Framework only - to specify initial username in login dialog
        /// </summary>
        string InitialLogin { get; }

        /// <summary>
        /// Test.Framework only - to specify initial password in login dialog
        /// </summary>
        string InitialPasswordBase64 { get; }

        /// <summary>
        /// Use the smart launch order (dependencies and overridden position).
        /// Issue: PI-13597
        /// </summary>
        bool? UseSmartLaunchOrder { get; }

        /// <summary>
        /// Limit maximum number of apps to launch in parallel.
        /// This is useful for low resource machines, where the launch of many apps at the same time took too long.
        /// Issue: B-320751, B-319765
        /// </summary>
        int? MaxParallelAppsLaunch { get; }

        /// <summary>
        /// Accept current version general terms and conditions. Design Request: 127547
        /// </summary>
        bool AcceptGeneralTerms { get; }

        /// <summary>
        /// Reject current version general terms and conditions. Design Request: 127547
        /// </summary>
        bool RejectGeneralTerms { get; }

        /// <summary>
        /// Disables the Chromium auto detection preparation
        /// Related PI: 19527
        /// </summary>
        bool DisableChromiumAutoBitness { get; }

        /// <summary>
        /// Disables the Electron auto detection preparation
        /// Related PI: 19527
        /// </summary>
        bool DisableElectronAutoBitness { get; }


        /// <summary>
        /// Splash screen cannot be minimized by user
        /// </summary>
        bool HideFromTaskbar { get; }

        /// <summary>
        /// Show splash screen
        /// </summary>
        bool NoLayout { get; }

        /// <summary>
        /// Force login auto detection to skip web login and go straight to authentication through our own UI
        /// </summary>
        bool ForceDirectAuthentication { get; }

        /// <summary>
        /// Disables Electron app relaunch by AppNavigator
        /// Issue: b/401173385
        /// </summary>
        bool DisableAN { get; }

        /// <summary>
        /// Disables Pandora client
        /// Issue: b/401173385
        /// </summary>
        bool DisablePandora { get; }

        /// <summary>
        /// Go to Web login via Silent all the time. Auth status code return.
        /// </summary>
        int? ForcedWebLoginStatusCode { get; }

        /// <summary>
        /// Overrides default timeout for loading/refreshing My Apps list from Ambassador (in milliseconds, default 1 minute)
        /// </summary>
        TimeSpan? MyAppsLoadTimeout { get; }

        /// <summary>
        /// Allows to emulate 'Password Expiring Soon'107 code in auth
        /// </summary>
        bool EmulatePasswordExpiringSoon { get; }

        /// <summary>
        /// Suggests that a layout should be used if it is available
        /// </summary>
        string SuggestedLayout { get; }

        /// <summary>
        /// Uses a specific layout. If it doesn't exist, the default layout will be used
        /// </summary>
        string LoadLayout { get; }
    }
}
