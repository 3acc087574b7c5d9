/*
 * Builds a fresh WebBrowserHostSettingsDto for one browser engine on each GetSettings call, from
 * Synapse, interop, proxy, RAM-watching, directory, port, location and analytics data plus feature
 * flags. GetSettings is the entry point and fills the DTO by calling the private helpers. The
 * engine descriptor's type and version alias decide the cache folder, user data folder and
 * automation port. All fields are readonly injected providers, so nothing is kept between calls
 * and each call reflects the current providers and flags. IsBrowserUiEventPropagationEnabled is a
 * separate query derived from the multi-process tabs setting.
 */
using BrariVan.Toolbar.WebBrowsers.Contracts;
using System;
using System.Linq;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess.FeatureFlags;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Configuration.Locations;
using BrariVan.Toolbar.Foundation.Instrumentation;
using BrariVan.Toolbar.Foundation.Model.MyApps;
using BrariVan.Toolbar.Foundation.Model.Plexus;
using BrariVan.Toolbar.Foundation.Model.Proxy;
using BrariVan.Toolbar.Foundation.Model.Synapse;
using BrariVan.Toolbar.Foundation.Security;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using IMagnetoSettingsProvider = BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.IMagnetoSettingsProvider;
using BrowserEngineDescriptor = BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web.BrowserEngineDescriptor;
using WebBrowserHostAppKeyMapper = BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web.WebBrowserHostAppKeyMapper;
using ProxySetting = BrariVan.Toolbar.Foundation.Proxy;
using BrariVan.Toolbar.Foundation.Configuration.AppLaunch.Web;
using System.IO;
using System.Net;

namespace BrariVan.Toolbar.Foundation.UI.Services.BrowserService
{
    /// <summary>
    /// Builds the settings snapshot sent to a browser host. Feature flags are read only if
    /// initialised and otherwise fall back to their defaults.
    /// </summary>
    [ManualRegistration]
    internal class WebBrowserHostSettingsProvider : IWebBrowserHostSettingsProvider
    {
        /// <summary>
        /// Used only by GetTrackerSource, to record a failed tracker lookup before it returns null.
        /// </summary>
        private static readonly global::Common.Logging.ILog Log = global::Common.Logging.LogManager.GetLogger<WebBrowserHostSettingsProvider>();

        private readonly ISynapseSettings _synapseSettings;
        private readonly IToolbarDirectoriesProvider _toolbarDirectoriesProvider;
        private readonly IBrowserProxySettingsProvider _proxySettingsProvider;
        private readonly IToolbarContext _toolbarContext;
        private readonly IInteropConnectionSettingsProvider _interopSettingsProvider;
        private readonly IMagnetoSettingsProvider _magnetoSettingsProvider;
        /// <summary>
        /// Shared by GetFeatureFlag and the popup-priority lambda. Flags that are not yet
        /// initialised give the default passed in, which is false for every flag in this class.
        /// </summary>
        private readonly IFeatureFlagManager _featureFlagManager;
        private readonly ILocationProvider _locationProvider;
        private readonly IBrowserEngineDescriptorsFactory _browserEngineDescriptorsFactory;
        private readonly IRamWatcherSettingProvider _ramWatcherSettingProvider;
        private readonly IAppsCache _appsCache;
        /// <summary>
        /// A delegate rather than a stored bool, so each GetSettings call reads the current
        /// command-line value and flag state.
        /// </summary>
        private readonly Func<bool> _changeProcessPriorityOnPopupOpeningProvider;

        /// <summary>
        /// commandLineArguments is not kept as a field. It lives on only inside the priority lambda
        /// built below.
        /// </summary>
        public WebBrowserHostSettingsProvider(
            ISynapseSettings synapseSettings,
            IToolbarDirectoriesProvider toolbarDirectoriesProvider,
            IBrowserProxySettingsProvider proxySettingsProvider,
            IToolbarContext toolbarContext,
            IInteropConnectionSettingsProvider interopSettingsProvider,
            IMagnetoSettingsProvider magnetoSettingsProvider,
            IFeatureFlagManager featureFlagManager,
            ICommandLineArguments commandLineArguments,
            ILocationProvider locationProvider,
            IBrowserEngineDescriptorsFactory browserEngineDescriptorsFactory,
            IRamWatcherSettingProvider ramWatcherSettingProvider,
            IAppsCache appsCache)
        {
            _synapseSettings = synapseSettings;
            _toolbarDirectoriesProvider = toolbarDirectoriesProvider;
            _proxySettingsProvider = proxySettingsProvider;
            _toolbarContext = toolbarContext;
            _interopSettingsProvider = interopSettingsProvider;
            _magnetoSettingsProvider = magnetoSettingsProvider;
            _featureFlagManager = featureFlagManager;
            _locationProvider = locationProvider;
            _browserEngineDescriptorsFactory = browserEngineDescriptorsFactory;
            _ramWatcherSettingProvider = ramWatcherSettingProvider;
            _appsCache = appsCache;
            // A command-line value, when present, takes priority over the feature flag. The lambda
            // is only evaluated when settings are built.
            _changeProcessPriorityOnPopupOpeningProvider = () =>
                commandLineArguments.ChangeBrowserProcessPriorityOnPopupOpening
                ?? _featureFlagManager.GetFlagValueIfInitializedOrDefault("toolbar.browsers.change_process_priority_on_popup_opening", false);
        }

        /// <summary>
        /// The initializer assigns members in order, so the Synapse and interop values are read
        /// before the RAM-watching await and every later member after it. An unknown proxy type
        /// (NotSupportedException) or an unknown engine type (ArgumentOutOfRangeException)
        /// propagates out of this method. DisableIWA is the inverse of
        /// UseTransparentAuthentication, and UserDataPath is null when no session exists.
        /// </summary>
        public async Task<WebBrowserHostSettingsDto> GetSettings(BrowserEngineDescriptor browserEngineDescriptor)
        {
            ProxySetting.ProxySettings proxySettings = _proxySettingsProvider.ProxySettings;
            WebBrowserProxySettingsDto manualProxySettings;
            // The return value is the proxy kind. The out parameter carries the manual address and
            // credentials, which are null unless the kind is Manual.
            WebBrowserProxyType proxyType = ConvertToolbarProxySettingsToWebBrowserProxySettings(proxySettings, out manualProxySettings);
            // IsInteropEnabled is true once WebSocketServerAddressTask has finished, including
            // when it faulted. The port falls back to 0 when no address is available.
            var d = new WebBrowserHostSettingsDto
            {
                SynapseSettings = new WebBrowserSynapseSettingsDto
                {
                    Enable = _synapseSettings.EnableSynapse,
                    EnableEventSource = _synapseSettings.UseEventSource,
                    ActionTimeoutMs = _synapseSettings.SynapseActionTimeoutMs,
                    Endpoint = _synapseSettings.SynapseEndpoint,
                    MetadataDirectory = _synapseSettings.SynapseMetadataDirectory,
                },
                InteropSettings = new WebBrowserInteropSettingsDto
                {
                    IsInteropEnabled = _interopSettingsProvider.WebSocketServerAddressTask.IsCompleted,
                    WebSocketServerPort = _interopSettingsProvider.WebSocketServerAddress?.Port ?? 0,
                },
                RamWatchingSettingsDto = await GetRamWatchingSettingsDto(),
                CacheDirectory = GetCacheDirectory(browserEngineDescriptor),
                ProxyType = proxyType,
                ProxySettings = manualProxySettings,
                DisableIWA = !_toolbarContext.Configuration.UseTransparentAuthentication,
                AutomationPort = GetAutomationPort(browserEngineDescriptor),
                LocationAddresses = GetLocationAddresses(),
                ChangeProcessPriorityOnPopupOpening = _changeProcessPriorityOnPopupOpeningProvider(),
                UserDataPath = GetUserDataDirectory(browserEngineDescriptor),
                DisableSpellCheck = GetFeatureFlag("toolbar.browsers.disable_spellcheck", false),
                WebAnalyticTrackerSource = GetTrackerSource(),
                JsApiAnalyticsEnabled = GetFeatureFlag("toolbar.enable_js_api_analytics", false),
                DisableEcoMode = GetFeatureFlag("toolbar.browsers.disable_eco_mode", false),
                IsCidpAvailable = _toolbarContext.IsCidpAvailable,
                IsWebSsoAvailable = _toolbarContext.IsWebSsoAvailable,
            };

            return d;
        }

        /// <summary>
        /// Example: A (default, uri X), B (uri Y), C (uri X) in the current environment yields [X,
        /// Y]. OrderByDescending on a bool puts true first, and its stable sort keeps provider
        /// order among equal entries.
        /// </summary>
        private string[] GetLocationAddresses()
        {
            IEnvironment currentEnvironment = _toolbarContext.Location.Environment;
            // Addresses come from the current environment only, with the default location first.
            // Distinct keeps the first copy of a repeated URI, so the default's address stays
            // first.
            ILocation[] locations = _locationProvider.Locations.Where(location => location.Environment == currentEnvironment).OrderByDescending(location => location.IsDefaultForEnvironment).ToArray();
            // Duplicates are compared as the AbsoluteUri strings, so two Uri values that normalise
            // to the same text count as one.
            return locations.Select(location => location.ToolbarServerUri.AbsoluteUri).Distinct().ToArray();
        }

        /// <summary>
        /// ConfigureAwait(false) means the continuation does not need the caller's synchronization
        /// context. A caller that blocks on Result on that context, as an APM End method may, does
        /// not end up waiting on itself.
        /// </summary>
        public async Task<bool> IsBrowserUiEventPropagationEnabled()
        {
            bool multiProcessTabsDisabled = await _magnetoSettingsProvider.AreMultiProcessTabsDisabled().ConfigureAwait(false);

            return !multiProcessTabsDisabled;
        }

        /// <summary>
        /// Example: WebView2 with separated_per_user_storage on and a session returns the user data
        /// folder combined with "WebView2Cache". With the flag off, the shared application folder
        /// is used whether or not a session exists.
        /// </summary>
        private string GetCacheDirectory(BrowserEngineDescriptor browserEngineDescriptor)
        {
            switch (browserEngineDescriptor.Type)
            {
                case BrowserEngineType.InternetExplorer:
                case BrowserEngineType.InternetExplorerCompatible:
                    // With per-user storage on, the cache sits under the user's data folder. With
                    // no session there is no user folder, so it falls back to the shared
                    // application folder.
                    if (GetFeatureFlag("toolbar.browsers.separated_per_user_storage", false))
                    {
                        string userDataDirectory = GetUserDataDirectory(browserEngineDescriptor);
                        return !string.IsNullOrWhiteSpace(userDataDirectory)
                            ? Path.Combine(userDataDirectory, "IECache")
                            : _toolbarDirectoriesProvider.GetApplicationDirectory(@"IECache");
                    }
                    return _toolbarDirectoriesProvider.GetApplicationDirectory(@"IECache");
                case BrowserEngineType.WebView2:
                    if (GetFeatureFlag("toolbar.browsers.separated_per_user_storage", false))
                    {
                        // Same rule as the Internet Explorer branch: a null or blank user data
                        // folder, meaning no session, falls back to the shared folder.
                        string userDataDirectory = GetUserDataDirectory(browserEngineDescriptor);
                        return !string.IsNullOrWhiteSpace(userDataDirectory)
                            ? Path.Combine(userDataDirectory, "WebView2Cache")
                            : _toolbarDirectoriesProvider.GetApplicationDirectory(@"WebView2Cache");  
                    }
                    return _toolbarDirectoriesProvider.GetApplicationDirectory(@"WebView2Cache");
                case BrowserEngineType.Chromium:
                    // With per-user storage on, the login is passed through. With no session that
                    // login is null, which makes the call identical to the shared one below.
                    if (GetFeatureFlag("toolbar.browsers.separated_per_user_storage", false))
                        return _toolbarDirectoriesProvider.GetChromiumCacheFolder(browserEngineDescriptor.Id,
                            _toolbarContext.Session?.UserLogin);
                    return _toolbarDirectoriesProvider.GetChromiumCacheFolder(browserEngineDescriptor.Id, null);
                default:
                    // Any other engine type is rejected, so a new engine type needs a case here.
                    throw new ArgumentOutOfRangeException(nameof(browserEngineDescriptor), browserEngineDescriptor, null);
            }
        }

        /// <summary>
        /// Also feeds UserDataPath in GetSettings, so the host receives a null user data path
        /// whenever no session exists.
        /// </summary>
        private string GetUserDataDirectory(BrowserEngineDescriptor browserEngineDescriptor)
        {
            // Returns null when nobody is signed in. Callers must handle that.
            return _toolbarContext.Session != null
                    ? _toolbarDirectoriesProvider.GetAppDataDirectory(_toolbarContext.Session?.UserLogin, WebBrowserHostAppKeyMapper.GetHostAppKey(browserEngineDescriptor.Type, true))
                    : null;
        }

        /// <summary>
        /// Static and free of side effects except for the out value. The returned proxy kind and
        /// manualSettings always agree: Manual is the only kind that comes with a non-null DTO.
        /// </summary>
        private static WebBrowserProxyType ConvertToolbarProxySettingsToWebBrowserProxySettings(ProxySetting.ProxySettings toolbarProxySettings, out WebBrowserProxySettingsDto manualSettings)
        {
            // The out value stays null for every type except Manual.
            manualSettings = null;

            switch (toolbarProxySettings.Type)
            {
                case ProxySetting.ProxySettingsType.None:
                    return WebBrowserProxyType.None;
                case ProxySetting.ProxySettingsType.System:
                    return WebBrowserProxyType.System;
                case ProxySetting.ProxySettingsType.Manual:
                    // For Manual, Details is dereferenced without a null check. A null Credential
                    // leaves UserName, Domain and EncryptedPassword null, while Address is still
                    // copied if present.
                    NetworkCredential credential = toolbarProxySettings.Details.Credential;
                    // The DTO holds no plain password. The password goes only through
                    // StringEncryptor.Encrypt, with the user name as its second argument.
                    manualSettings = new WebBrowserProxySettingsDto()
                    {
                        Address = toolbarProxySettings.Details.Address?.ToString(),
                        UserName = credential?.UserName,
                        Domain = credential?.Domain,
                        EncryptedPassword = credential != null
                            ? StringEncryptor.Encrypt(
                                credential.Password,
                                credential.UserName)
                            : null
                    };
                    return WebBrowserProxyType.Manual;
                default:
                    // An unrecognised proxy type stops the whole settings build rather than
                    // falling back to a default proxy kind.
                    throw new NotSupportedException(
                        $"Cannot convert toolbar proxy settings to web browser proxy settings: {toolbarProxySettings}");
            }
        }

        /// <summary>
        /// Returns Enabled = false in two cases: the flag is set, or the provider returns null.
        /// Only a non-null provider setting produces an enabled DTO.
        /// </summary>
        private async Task<RamWatchingSettingsDto> GetRamWatchingSettingsDto()
        {
            // When this flag is set, RAM watching is turned off. A set flag means disabled, not
            // enabled.
            if (GetFeatureFlag("toolbar.browsers.ram_watcher_feature", false))
            {
                return new RamWatchingSettingsDto() { Enabled = false };
            }
            // The only awaited step in GetSettings. Its failure faults GetSettings, since nothing
            // here catches it.
            RamWatchingSettings settings = await _ramWatcherSettingProvider.ReadChromiumBasedAppsSetting();

            // A null setting from the provider also means RAM watching stays off.
            if (settings != null)
            {
                // The four timing and accuracy values are copied unchanged from the provider's
                // setting.
                return new RamWatchingSettingsDto()
                {
                    Enabled = true,
                    LaunchGatheringPeriod = settings.LaunchGatheringPeriod,
                    LaunchReportTimeout = settings.LaunchReportTimeout,
                    RegularGatheringPeriod = settings.RegularGatheringPeriod,
                    Accuracy = settings.Accuracy
                };
            }

            return new RamWatchingSettingsDto() { Enabled = false };
        }

        /// <summary>
        /// Thin wrapper, so every flag read in this class goes through the manager's
        /// initialised-or-default check.
        /// </summary>
        private bool GetFeatureFlag(string flagName, bool defaultValue)
        {
            return _featureFlagManager.GetFlagValueIfInitializedOrDefault(
                flagName,
                defaultValue);
        }

        private int GetAutomationPort(BrowserEngineDescriptor engineDescriptor)
        {
            // Each engine and version has a fixed port so several hosts can run side by side.
            // Chromium has 20479–20484, WebView2 has 20490, and other engines get 0.
            if (engineDescriptor.Type == BrowserEngineType.WebView2)
            {
                return 20490;
            }
            else if (engineDescriptor.Type == BrowserEngineType.Chromium)
            {
                // The aliases are checked in this order and the first match wins. For example, if
                // the previous and default aliases are equal, the engine gets 20479, not 20480.
                if (engineDescriptor.VersionAlias == _browserEngineDescriptorsFactory.PreviousVersionAlias)
                {
                    return 20479;
                }
                else if (engineDescriptor.VersionAlias == _browserEngineDescriptorsFactory.DefaultVersionAlias)
                {
                    return 20480;
                }
                else if (engineDescriptor.VersionAlias == _browserEngineDescriptorsFactory.LatestVersionAlias)
                {
                    return 20481;
                }
                else if (engineDescriptor.VersionAlias == _browserEngineDescriptorsFactory.PreviousX64BitVersionAlias)
                {
                    return 20482;
                }
                else if (engineDescriptor.VersionAlias == _browserEngineDescriptorsFactory.DefaultX64BitVersionAlias)
                {
                    return 20483;
                }
                else if (engineDescriptor.VersionAlias == _browserEngineDescriptorsFactory.LatestX64BitVersionAlias)
                {
                    return 20484;
                }
                // A Chromium version alias that is not recognised shares the port of the default
                // version, 20480.
                return 20480;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Example: a server root URI and a package location Url of "apps/tracker" combine to a
        /// path of "/apps/tracker", and the result ends with "/apps/tracker/aba.js". Any query in
        /// the location Url is kept by UriBuilder.
        /// </summary>
        private string GetTrackerSource()
        {
            try
            {
                // The cast uses "as", so a cached entry that is not a ToolbarApp gives no tracker,
                // just like a missing entry.
                var aTab = _appsCache.GetAppOrNull("ABA_WEB_TRACKER") as ToolbarApp;
                if (aTab != null)
                {
                    IAppDetails appDetails = aTab.AppDetails;

                    // The app's default location is used when it is a PackageLocation. Otherwise
                    // the first package location is used. With neither, the result is null.
                    var toolbarAppLocation = aTab.DefaultLocation as PackageLocation ??
                                        appDetails.PackageLocations.FirstOrDefault();

                    if (toolbarAppLocation != null)
                    {
                        // The location Url is resolved against the current toolbar server URI. An
                        // absolute Url replaces the server URI entirely.
                        Uri uri = new Uri(_toolbarContext.Location.ToolbarServerUri, toolbarAppLocation.Url);
                        var uriBuilder = new UriBuilder(uri)
                        {
                            Path = uri.AbsolutePath + "/aba.js"
                        };

                        return uriBuilder.Uri.AbsoluteUri;
                    }
                }
            }
            catch (Exception exception)
            {
                // Any failure is logged and the tracker is left unset (null) rather than failing
                // the whole settings build.
                Log.Error("Failed to retrieve wab analytic tracker source path", exception);
            }

            // Reached when the app or its location is missing, or after a logged exception. The
            // tracker source is then null.
            return null;
        }
    }
}
