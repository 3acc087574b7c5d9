/*
 * Turns a service response of app records, workspaces and attributes into an array of IAppDetails
 * models. The public Convert first builds lookups keyed by app key, workspace key and attribute
 * id. It then passes the package locations of the ChromiumHost and AutobahnElectron records to the
 * browser-engine factory and the Electron version provider, and only after that maps each record
 * through the private Convert overload. That order matters because the per-app mapping asks those
 * two services for engine descriptors and Electron versions. Package locations take an
 * enforced-version path when the provider marks an app key as enforced. Command-line arguments can
 * swap in local packages, force a browser container or decide CIDP support.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Logging;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess;
using BrariVan.Toolbar.DataAccess.MyAppsService;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Configuration.AppLaunch.Web;
using BrariVan.Toolbar.Foundation.Model.Packages;
using BrariVan.Toolbar.Foundation.Time;

namespace BrariVan.Toolbar.Foundation.Model.MyApps
{
    /// <summary>
    /// Each Convert call writes host versions into the injected browser-engine factory and Electron
    /// version provider, and the per-app mapping in the same call reads them back.
    /// </summary>
    [ManualRegistration]
    internal sealed class AppDetailsConverter : IAppDetailsConverter
    {
        private static readonly ILog Log = LogManager.GetLogger<AppDetailsConverter>();

        /// <summary>
        /// Fallback width used when the record's window properties carry no width.
        /// </summary>
        private const int DefaultWindowWidth = 500;

        /// <summary>
        /// Fallback height used when the record's window properties carry no height.
        /// </summary>
        private const int DefaultWindowHeight = 300;

        /// <summary>
        /// Icon bytes used for any app record whose image data is null. This stays null if the
        /// embedded resource fails to load, so ImageData can still end up null.
        /// </summary>
        private static readonly byte[] DefaultImageData;

        /// <summary>
        /// Runs once, before the type is first used. The catch keeps a failed resource load from
        /// escaping the static constructor, which would otherwise surface as a
        /// TypeInitializationException on every later use of the class.
        /// </summary>
        static AppDetailsConverter()
        {
            try
            {
                DefaultImageData = EmbeddedResourceHelper.GetFileBytes("Resources.Application_NoIcon.png", true);
            }
            catch (Exception e)
            {
                Log.ErrorFormat("Exception while loading default image", e);
                DefaultImageData = null;
            }
        }

        /// <summary>
        /// These flags change the mapping: ForceBrowserContainer, the UseLocal switches and the
        /// ConsiderAllApps switches.
        /// </summary>
        private readonly ICommandLineArguments _commandLineArguments;
        private readonly IEnforcedPackageVersionProvider _enforcedPackageVersionProvider;
        private readonly IBrowserEngineDescriptorsFactory _browserEngineDescriptorsFactory;
        private readonly IElectronEngineVersionProvider _electronEngineVersionProvider;

        public AppDetailsConverter(
            ICommandLineArguments commandLineArguments,
            IEnforcedPackageVersionProvider enforcedPackageVersionProvider,
            IBrowserEngineDescriptorsFactory browserEngineDescriptorsFactory,
            IElectronEngineVersionProvider electronEngineVersionProvider
        )
        {
            _commandLineArguments = commandLineArguments;
            _enforcedPackageVersionProvider = enforcedPackageVersionProvider;
            _browserEngineDescriptorsFactory = browserEngineDescriptorsFactory;
            _electronEngineVersionProvider = electronEngineVersionProvider;
        }

        /// <summary>
        /// The result has one entry per dto.AppDetails record, in input order. App keys must be
        /// unique, because ToDictionary throws ArgumentException on a duplicate key and the whole
        /// call fails.
        /// </summary>
        public IAppDetails[] Convert(IAppsDto dto)
        {
            var appByKey = dto.AppDetails.ToDictionary(x => x.Application.GeneralDetails.AppKey, x => x);
            // Duplicate workspace keys are tolerated. Take(2) only checks whether a second entry
            // exists, without walking the whole group. For keys A, A, B, key A maps to the first A
            // and a single warning is logged.
            var workspacesByKey = dto.Workspaces.GroupBy(x => x.Key).ToDictionary(
                x => x.Key,
                x =>
                {
                    var throwAway = x.Take(2).ToArray();
                    if (throwAway.Length > 1)
                    {
                        Log.Warn($"Duplicated workspace id {x.Key} found, using first in the list");
                    }

                    return throwAway[0];
                });

            // For attributes the first entry per id wins, with no warning. An attribute without a
            // Type maps to null, and GetAttributes skips null entries, so such an attribute never
            // reaches any app.
            var attributes = dto.Attributes.GroupBy(x => x.Id)
                .ToDictionary(
                    x => x.Key,
                    g =>
                    {
                        var attr = g.First();
                        if (attr.Type != null)
                        {
                            return new AppAttribute(attr.Id, new AppAttributeType(attr.Type.Id, attr.Type.Name), attr.Value, attr.Order);
                        }

                        return null;
                    });

            // The hosts are seeded before the per-app mapping, which calls GetEngineDescriptor and
            // ClarifyVersion. If a host record is absent, its service is not updated in this call.
            if (appByKey.ContainsKey("ChromiumHost"))
            {
                InitializeBrowserEngineFactory(appByKey["ChromiumHost"]);
            }

            if (appByKey.ContainsKey("AutobahnElectron"))
            {
                InitializeElectronEngineProvider(appByKey["AutobahnElectron"]);
            }

            // Every record gets the full lookups, so an entry point can read its bundle record and
            // a default workspace can be resolved by key.
            return dto.AppDetails.Select(x => Convert(x, appByKey, workspacesByKey, attributes)).ToArray();
        }

        /// <summary>
        /// Uses the same package-location conversion as ordinary app records, so enforced versions
        /// configured for the host's app key apply here too.
        /// </summary>
        private void InitializeBrowserEngineFactory(IApplicationDetailsDto defaultHost)
        {
            _browserEngineDescriptorsFactory.SetChromiumHostVersions(GetPackageLocations(defaultHost));
        }

        private void InitializeElectronEngineProvider(IApplicationDetailsDto electronHost)
        {
            _electronEngineVersionProvider.SetAvailableVersions(GetPackageLocations(electronHost));
        }

        /// <summary>
        /// Builds AppDetails in one initializer and then adjusts it in this order: the
        /// local-package override, the bundle's workspace support for entry points, then the CIDP
        /// and brand bar flags. Most nested DTO sections, such as Appearance, GeneralDetails,
        /// WebDetails, JavaDetails and DotNetDetails, are read without null checks, so each record
        /// must carry them.
        /// </summary>
        private IAppDetails Convert(IApplicationDetailsDto source, IDictionary<string, IApplicationDetailsDto> apps, Dictionary<string, IWorkspaceDto> workspacesByKey,
            Dictionary<int, AppAttribute> appAttributesById)
        {
            IApplicationDto application = source.Application;
            // The app type is computed once and drives the runtime fields, ShowLastLoginTime,
            // IsMultiConfigApp and the entry-point step below.
            var appType = GetAppType(application);
            // Defaults for missing values: LaunchOnStartup is false, Position is 0, every
            // startup-token flag is true, and the window is 500 by 300. IsLogsRetrievalEnabled is
            // false only when the record explicitly says false. InactivityTimeout is set only when
            // Required is true and a value is present, so Required true with 30 gives 30 minutes,
            // while Required null gives null. ShowLastLoginTime is suppressed for Web apps with
            // the brand bar enabled. MultiConfigJava apps get fixed runtime strings instead of
            // JavaDetails. ForceBrowserContainer from the command line wins over the record's
            // container type.
            var by = new AppDetails
            {
                AppKey = application.GeneralDetails.AppKey,
                AppId = source.Id,
                AppType = appType,
                Description = application.Appearance.Description,
                Keywords = application.Appearance.Keywords,
                Rank = application.Appearance.Rank,
                DisplayName = application.GeneralDetails.DisplayName,
                LaunchOnStartup = source.LaunchOnStartup ?? false,
                Attributes = GetAttributes(application.Appearance.AppAttributeIds, appAttributesById),
                Locations = GetLocations(source),
                AppRestrictions = ConvertAppRestrictions(application.GeneralDetails.AppRestrictions),
                PackageLocations = GetPackageLocations(source),
                DefaultLocationName = source.DefaultLocationName,
                MoreInfoUrl = application.MoreInfoUrl,
                Name = application.Appearance.Name,
                LongName = application.Appearance.LongName,
                Position = source.Position ?? 0,
                Version = application.Appearance.Version,
                IsBrowsable = application.GeneralDetails.IsBrowsable,
                IsFeatured = source.IsFeatured,
                IsDetachedFromToolbar = application.GeneralDetails.IsDetachedFromToolbar ?? false,
                CanRunWithoutWebSso = application.GeneralDetails.IsNonWebSsoApp ?? false,
                StartupTokenDetails = new StartupTokenDetails(
                    StartupTokenKindConverter.Convert(application.GeneralDetails.StartupTokenType),
                    application.GeneralDetails.SamlAssertionInStartupTokenEnabled ?? true,
                    application.GeneralDetails.CtSessionCookieInStartupTokenEnabled ?? true,
                    application.GeneralDetails.PluginsInStartupTokenEnabled ?? true,
                    application.GeneralDetails.EntitlementsInStartupTokenEnabled ?? true
                ),
                HideFromMyApps = source.HideFromMyApps,
                // web
                OneWindowPerApp = application.WebDetails.OneWindowPerApp,
                RuntimeVersion = appType == AppType.MultiConfigJava ? "JRE 1.8u51-x86" : application.JavaDetails.JavaVersion.Version,
                RuntimePath = appType == AppType.MultiConfigJava ? "https://runtime.example/1.8u51-x86-uat.zip" : application.JavaDetails.JavaVersion.Path,
                Resizeable = application.WebDetails.Resizable,
                IsPopup = application.WebDetails.IsPopup,
                ScrollBarMode = ConvertToScrollBarMode(application.WebDetails.ScrollBarMode),
                WebAuthenticationType = ConvertToWebAuthenticationType(application.WebDetails.StartupAuthenticationType),
                ExpiredSsoCookieStrategy = ConvertExpiredSsoCookieStrategy(application.WebDetails.ExpiredSsoCookieStrategy),
                WebAppPreloadEnabled = application.WebDetails.WarmUpStatus == WarmUpStatusDto.Enabled,
                EnableCloseConfirmation = IsCloseConfirmationEnabled(application),
                OmitAppmarketUrlParameter = application.WebDetails.OmitAppmarketUrlParameter,
                SamlCookieDomains = application.WebDetails.SamlCookieDomains,
                UseADKWrapper = application.UseADKWrapper,
                WindowWidth = application.WebDetails.WindowProperties.Width ?? DefaultWindowWidth,
                WindowHeight = application.WebDetails.WindowProperties.Height ?? DefaultWindowHeight,
                InitialWindowState = application.WebDetails.InitialWindowState,
                InteropDetails = new AppInteropDetails(application.InteropDetails.PlexusInteropEnabled, application.InteropDetails.PlexusIds),
                ElectronDetails = new AppElectronDetails(application.ElectronDetails?.ElectronVersionAlias == null
                    ? null
                    : _electronEngineVersionProvider.ClarifyVersion(application.ElectronDetails?.ElectronVersionAlias)),
                ApplyDefaultLayoutOnLaunch = application.WebDetails.ApplyDefaultLayout,
                ApplyDefaultSizeOnLaunch = application.WebDetails.ApplyDefaultSize,
                BrowserTechnology = new BrowserTechnology(
                    _browserEngineDescriptorsFactory.GetEngineDescriptor(Convert(application.WebDetails.BrowserEngineType),
                        application.WebDetails.BrowserEnginePackageAlias),
                    _commandLineArguments.ForceBrowserContainer ?? Convert(application.WebDetails.ContainerType)),
                // brand bar
                TrackTimeout = application.BrandBarDetails.TrackTimeout,
                AnalyticInjection = application.BrandBarDetails.MisInjectionEnabled,
                SessionTimeout = application.BrandBarDetails.AppSessionTimeout,
                RelatedAppsKeys = application.BrandBarDetails.RelatedAppsKeys,
                AllowView = source.AllowView,
                AllowLaunch = source.AllowLaunch,
                SkipSplashScreen = application.GeneralDetails.SkipSplashScreen,
                RequiredAuthentication = application.GeneralDetails.RequiredAuthentication,
                InactivityTimeout = application.GeneralDetails.UserInactivityDto is var inactivity
                                    && inactivity.Required == true && inactivity.ValueMinutes.HasValue
                    ? TimeSpan.FromMinutes(inactivity.ValueMinutes.Value)
                    : null,
                LastLoginTime = source.LastLoginTime is long lastLoginMillis ? UnixTimeConverter.DateTimeFromUnixTimestampMillis(lastLoginMillis) : null,
                ShowLastLoginTime = application.BrandBarDetails.ShowLastLoginTime &&
                                    !(appType == AppType.Web && application.BrandBarDetails.Enabled),
                ImageData = application.Image.Data ?? DefaultImageData,
                PluginAppKeys = application.DotNetDetails.Plugins.Select(x => x.AppKey).ToArray(),
                LastUpdated = application.LastUpdated,
                // desktopshell
                DesktopShellBundleAppKey = application.DesktopShellEntryPoint.BundleAppKey,
                DesktopShellEntryPointKey = application.DesktopShellEntryPoint.EntryPointKey,
                DesktopShellEntryPointParameters = application.DesktopShellEntryPoint.Properties,
                SupportsWorkspaces = application.DesktopShellBundleDetails.SupportsWorkspaces,
                // mag
                WorkspaceDetails = GetWorkspaceDetails(),
                IsLogsRetrievalEnabled = application.GeneralDetails.IsLogsRetrievalEnabled != false,
                SystemRequirements = application.SystemRequirements,
                IsMultiConfigApp = IsMultiConfigApp(appType, application),
                LaunchExclusively = application.GeneralDetails.ExclusiveLaunch == ExclusiveLaunch.AccessPoint
                                    || application.GeneralDetails.ExclusiveLaunch == ExclusiveLaunch.Toolbar,
                IsChecksumVerificationNecessary = source.Application.IsChecksumVerificationNecessary
            };

            // Four fixed app keys can each be switched to a local package by their own
            // command-line flag. Because && binds tighter than ||, each key is paired only with
            // its own flag.
            if (application.GeneralDetails.AppKey == "MagnetoWeb" && _commandLineArguments.UseLocalMagnetoWeb
                || application.GeneralDetails.AppKey == "PlexusBroker" && _commandLineArguments.UseLocalPlexusBroker
                || application.GeneralDetails.AppKey == "TBNG-MAGNETO-AUTOMATION" && _commandLineArguments.UseLocalMagnetoAutomation
                || application.GeneralDetails.AppKey == "FLASK" && _commandLineArguments.UseLocalFlaskNet)
            {
                UseLocalPackage(by);
            }

            // An entry point takes SupportsWorkspaces from the bundle record named by
            // DesktopShellBundleAppKey, replacing its own value. If the key is null or has no
            // matching record, the entry point keeps its own value and a warning is logged.
            if (appType == AppType.DesktopShellEntryPoint)
            {
                var bundleAppKey = by.DesktopShellBundleAppKey;
                if (bundleAppKey != null && apps.TryGetValue(bundleAppKey, out var bundleApp))
                {
                    by.SupportsWorkspaces = bundleApp.Application.DesktopShellBundleDetails.SupportsWorkspaces;
                }
                else
                {
                    Log.WarnFormat("Cannot find bundle '{0}' of entry point {1}", bundleAppKey, by.AppKey);
                }
            }

            by.CidpSupported = ConvertCidpSupported(application.WebDetails.CidpSupported);
            by.UsesBrandbar = application.BrandBarDetails?.Enabled ?? false;

            return by;

            // A local function that captures application and workspacesByKey. It returns null when
            // no default workspace key is set, and also when the key is not in the lookup; the
            // second case is logged.
            MagnetoWorkspaceDetails GetWorkspaceDetails()
            {
                if (string.IsNullOrEmpty(application.GeneralDetails.DefaultWorkspaceKey))
                {
                    return null;
                }

                if (workspacesByKey.TryGetValue(application.GeneralDetails.DefaultWorkspaceKey, out var workspace))
                {
                    return new MagnetoWorkspaceDetails(UiKey.Create(workspace.Key), workspace.Name);
                }

                Log.WarnFormat("Cannot find workspace by id {0} specified for {1}", application.GeneralDetails.DefaultWorkspaceKey, application.GeneralDetails.AppKey);

                return null;
            }
        }

        /// <summary>
        /// Only an explicit Disabled turns close confirmation off. Enabled and every other status
        /// value turn it on.
        /// </summary>
        private bool IsCloseConfirmationEnabled(IApplicationDto appDto)
        {
            switch (appDto.WebDetails.CloseConfirmationStatus)
            {
                case CloseConfirmationStatus.Enabled:
                    return true;
                case CloseConfirmationStatus.Disabled:
                    return false;
                default:
                    return true;
            }
            
        }

        /// <summary>
        /// Returns attributes in the order of the app's id list. Ids with no lookup entry, or whose
        /// entry mapped to null, are skipped, and a repeated id adds the attribute twice. For ids
        /// [3, 7, 9] with 7 missing, the result is [attribute 3, attribute 9]. A null or empty id
        /// list gives an empty list, never null.
        /// </summary>
        private List<AppAttribute> GetAttributes(int[] appearanceAppAttributeIds, Dictionary<int, AppAttribute> appAttributesById)
        {
            var attributes = new List<AppAttribute>(appearanceAppAttributeIds?.Length ?? 0);
            if (appearanceAppAttributeIds == null || appearanceAppAttributeIds.Length == 0)
            {
                return attributes;
            }

            foreach (var id in appearanceAppAttributeIds)
            {
                if (appAttributesById.TryGetValue(id, out var attribute) && attribute != null)
                {
                    attributes.Add(attribute);
                }
            }
            return attributes;
        }

        /// <summary>
        /// Replaces all package locations with a single "LOCAL" location at version "1.0.0", built
        /// from the first existing location, with no verification info and checksum checking turned
        /// off. The app must have at least one package location, or indexing element 0 throws.
        /// </summary>
        private static void UseLocalPackage(AppDetails appDetails)
        {
            var originalLocation = appDetails.PackageLocations[0];
            var executableName = originalLocation.ExecutableName;
            if (appDetails.AppKey == "MagnetoWeb")
            {
                executableName = "BrariVan.Magneto.Web.Host.exe";
            }

            var packageLocation = new PackageLocation(
                "LOCAL",
                originalLocation.Url,
                "1.0.0",
                originalLocation.CustomParameters,
                executableName,
                originalLocation.Metadata,
                originalLocation.SkipCommandLineParameters,

                originalLocation.Versions,
                null,
                originalLocation.Aliases);

            appDetails.PackageLocations = new[] { packageLocation };
            appDetails.IsChecksumVerificationNecessary = false;
        }

        /// <summary>
        /// A Web app counts as multi-config unless it is hosted in the publish portal. The three
        /// MultiConfig types always count, and every other type never does.
        /// </summary>
        private static bool IsMultiConfigApp(AppType appType, IApplicationDto appDto)
        {
            switch (appType)
            {
                case AppType.Web:
                    return !appDto.GeneralDetails.HostedInPublishPortal;
                case AppType.MultiConfigNet:
                case AppType.MultiConfigJava:
                case AppType.MultiConfigDesktopShell:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Each location is matched by name to the raw location with the same display name, and
        /// that raw location's LinkedAppVersion becomes the location's app version; among raw
        /// duplicates, the first is used. The result is sorted with AppLocation's default ordering.
        /// If anything throws, the error is logged and the locations are rebuilt without app
        /// versions.
        /// </summary>
        private static AppLocation[] GetLocations(IApplicationDetailsDto source)
        {
            try
            {
                var rawLocations = source.Application.GeneralDetails.RawLocations.GroupBy(rawLoc => rawLoc.DisplayName)
                    .ToDictionary(x => x.Key, bag => bag.FirstOrDefault());
                return source.Locations.Select(x =>
                    {
                        string appVersion = null;
                        if (rawLocations.TryGetValue(x.Name, out IRawLocationDto rawLoc))
                        {
                            appVersion = rawLoc.LinkedAppVersion;
                        }

                        return new AppLocation(x.Name, x.Url, x.Order, x.IsEditable, appVersion);
                    }).OrderBy(x => x)
                    .ToArray();
            }
            catch (Exception e)
            {
                Log.Error("Error during parsing locations of an " + source.Application.GeneralDetails.AppKey + " application", e);

                return source.Locations.Select(x => new AppLocation(x.Name, x.Url, x.Order, x.IsEditable)).OrderBy(x => x)
                    .ToArray();
            }
        }

        /// <summary>
        /// Null DTO entries are dropped before conversion, and null results after it. The rest are
        /// sorted by Order ascending; OrderBy is stable, so equal orders keep their input order.
        /// </summary>
        private PackageLocation[] GetPackageLocations(IApplicationDetailsDto source)
        {
            return source.Application.PackageLocations
                .Where(x => x != null)
                .Select(x => ConvertPackageLocation(source, x))
                .Where(x => x != null)
                .OrderBy(x => x.Order)
                .ToArray();
        }

        /// <summary>
        /// A missing technology maps to Undefined, and so does Plugin. A DotNet app whose first
        /// package executable ends in ".jnlp", in any letter case, is treated as MultiConfigJava.
        /// An unlisted enum value throws, which aborts the whole public Convert call.
        /// </summary>
        private static AppType GetAppType(IApplicationDto appDetailsDto)
        {
            if (!appDetailsDto.GeneralDetails.AppTechnology.HasValue)
            {
                return AppType.Undefined;
            }

            switch (appDetailsDto.GeneralDetails.AppTechnology.Value)
            {
                case AppTechnology.DotNet:
                    if (appDetailsDto.PackageLocations.Length > 0
                        && appDetailsDto.PackageLocations[0]?.ExecutableName != null
                        && appDetailsDto.PackageLocations[0].ExecutableName.ToLower().EndsWith(".jnlp"))
                    {
                        return AppType.MultiConfigJava;
                    }

                    return AppType.DotNet;
                case AppTechnology.Web:
                    return AppType.Web;
                case AppTechnology.Java:
                    return AppType.Java;
                case AppTechnology.Native:
                    return AppType.Exe;
                case AppTechnology.Electron:
                    return AppType.Electron;
                case AppTechnology.Plugin:
                    return AppType.Undefined;
                case AppTechnology.DesktopShellBundle:
                    return AppType.DesktopShellBundle;
                case AppTechnology.MultiConfigNet:
                    return AppType.MultiConfigNet;
                case AppTechnology.DesktopShellEntryPoint:
                    return AppType.DesktopShellEntryPoint;
                case AppTechnology.MultiConfigDesktopShell:
                    return AppType.MultiConfigDesktopShell;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Only the Default and DesktopShell values map; any other value throws.
        /// </summary>
        private static BrowserContainerType Convert(BrowserContainerTypeDto dto)
        {
            switch (dto)
            {
                case BrowserContainerTypeDto.Default:
                    return BrowserContainerType.Default;
                case BrowserContainerTypeDto.DesktopShell:
                    return BrowserContainerType.DesktopShell;
                default:
                    throw new ArgumentOutOfRangeException(nameof(dto), dto, null);
            }
        }

        /// <summary>
        /// Maps one to one, except that EdgeWebView2 becomes WebView2. Unknown values throw.
        /// </summary>
        private static BrowserEngineType Convert(BrowserEngineTypeDto browserEngineTypeDto)
        {
            switch (browserEngineTypeDto)
            {
                case BrowserEngineTypeDto.Undefined:
                    return BrowserEngineType.Undefined;
                case BrowserEngineTypeDto.Default:
                    return BrowserEngineType.Default;
                case BrowserEngineTypeDto.Electron:
                    return BrowserEngineType.Electron;
                case BrowserEngineTypeDto.Chromium:
                    return BrowserEngineType.Chromium;
                case BrowserEngineTypeDto.InternetExplorer:
                    return BrowserEngineType.InternetExplorer;
                case BrowserEngineTypeDto.InternetExplorerCompatible:
                    return BrowserEngineType.InternetExplorerCompatible;
                case BrowserEngineTypeDto.EdgeWebView2:
                    return BrowserEngineType.WebView2;
                default:
                    throw new ArgumentOutOfRangeException(nameof(browserEngineTypeDto), browserEngineTypeDto, null);
            }
        }

        /// <summary>
        /// Null is treated as Default. The same null-means-default rule is used by the
        /// authentication and expired-cookie converters below, and each of them throws on an
        /// unknown value.
        /// </summary>
        private static ScrollBarMode ConvertToScrollBarMode(ScrollBarModeDto? scrollBarMode)
        {
            switch (scrollBarMode)
            {
                case ScrollBarModeDto.Default:
                case null:
                    return ScrollBarMode.Default;
                case ScrollBarModeDto.Forced:
                    return ScrollBarMode.Forced;
                case ScrollBarModeDto.Hidden:
                    return ScrollBarMode.Hidden;
            }

            throw new ArgumentOutOfRangeException(nameof(scrollBarMode), scrollBarMode, null);
        }

        private static WebAuthenticationType ConvertToWebAuthenticationType(StartupAuthenticationTypeDto? startupAuthenticationType)
        {
            switch (startupAuthenticationType)
            {
                case StartupAuthenticationTypeDto.ProvideWebSSOCookies:
                case null:
                    return WebAuthenticationType.ProvideWebSSOCookies;
                case StartupAuthenticationTypeDto.None:
                    return WebAuthenticationType.None;
                default:
                    throw new ArgumentOutOfRangeException(nameof(startupAuthenticationType), startupAuthenticationType, null);
            }
        }

        private static ExpiredSsoCookieStrategy ConvertExpiredSsoCookieStrategy(ExpiredSsoCookieStrategyDto? expiredSsoCookieStrategyDto)
        {
            switch (expiredSsoCookieStrategyDto)
            {
                case ExpiredSsoCookieStrategyDto.DoNothing:
                case null:
                    return ExpiredSsoCookieStrategy.DoNothing;
                case ExpiredSsoCookieStrategyDto.RestartApp:
                    return ExpiredSsoCookieStrategy.RestartApp;
                default:
                    throw new ArgumentOutOfRangeException(nameof(expiredSsoCookieStrategyDto), expiredSsoCookieStrategyDto, null);
            }
        }

        /// <summary>
        /// The precedence is ConsiderAllAppsCidp first, then ConsiderAllAppsWebSso, then the
        /// record. The record counts only when it equals "YES" exactly, so "yes" or null gives
        /// false.
        /// </summary>
        private bool ConvertCidpSupported(string cidpSupported)
        {
            if (_commandLineArguments.ConsiderAllAppsCidp)
            {
                return true;
            }

            if (_commandLineArguments.ConsiderAllAppsWebSso)
            {
                return false;
            }

            return cidpSupported == "YES";
        }

        /// <summary>
        /// For a key that is not enforced, the active DTO becomes the location and each of its
        /// Versions is nested inside it. For an enforced key, one entry is produced per enforced
        /// version, plus every other known version with the enforced aliases removed from it. The
        /// active location is then rebuilt at GetEnforcedVersion with its enforced aliases,
        /// carrying that list. For example, with versions 1.0 and 2.0, active 2.0 aliased "stable",
        /// and 1.0 enforced with "stable" (and returned by GetEnforcedVersion), the list is [1.0
        /// with "stable", 2.0 without "stable"] and the active location becomes 1.0.
        /// </summary>
        private PackageLocation ConvertPackageLocation(IApplicationDetailsDto appDto, IPackageLocationDto activePackageVersionInfoDto)
        {
            var appKey = appDto.Application.GeneralDetails.AppKey;

            if (!_enforcedPackageVersionProvider.Enforced(appKey))
            {
                var versions = activePackageVersionInfoDto.Versions
                    .Select(x => ConvertPackageLocationVersion(x, appDto));

                return ConvertPackageLocationVersion(activePackageVersionInfoDto, appDto, versions);
            }

            // ToDictionary throws if two entries in Versions share a version string. The indexer
            // assignment on the next line lets the active DTO replace an entry with the same
            // version instead of throwing.
            var versionsByName = activePackageVersionInfoDto.Versions.ToDictionary(x => x.Version, x => x);
            versionsByName[activePackageVersionInfoDto.Version] = activePackageVersionInfoDto;

            var enforcedPackageVersionAndAliases = new List<PackageLocation>();

            var enforcedVersions = _enforcedPackageVersionProvider.GetEnforcedVersions(appKey).ToList();
            var enforcedAliases = new List<string>();
            foreach (var version in enforcedVersions)
            {
                var aliases = _enforcedPackageVersionProvider.GetEnforcedAliases(appKey, version).ToList();

                enforcedPackageVersionAndAliases.Add(GetLocationOrOverride(appDto, activePackageVersionInfoDto, versionsByName, version, aliases, false));
                enforcedAliases.AddRange(aliases);
            }

            // This query is lazy and is only walked in the loop below, after enforcedVersions is
            // complete.
            var notEnforcedVersions = versionsByName.Where(pair => !enforcedVersions.Contains(pair.Key));
            var notEnforcedPackageDtos = notEnforcedVersions.Select(pair => pair.Value);

            foreach (var notEnforcedPackageDto in notEnforcedPackageDtos)
            {
                // Except also removes repeated aliases. enforcedAliases is no longer changed after
                // the first loop, so evaluating this lazily is consistent.
                var aliases = notEnforcedPackageDto.Aliases.Select(dto => dto.Alias).Except(enforcedAliases);
                enforcedPackageVersionAndAliases.Add(ConvertPackageLocationVersion(notEnforcedPackageDto, appDto, aliases: aliases));
            }

            var enforcedPackageVersion = _enforcedPackageVersionProvider.GetEnforcedVersion(appKey);
            var enforcedPackageAliases = _enforcedPackageVersionProvider.GetEnforcedAliases(appKey, enforcedPackageVersion).ToList();

            var packageLocation =
                GetLocationOrOverride(appDto, activePackageVersionInfoDto, versionsByName, enforcedPackageVersion, enforcedPackageAliases,
                    isActivePackage: true);

            return ConvertPackageLocationVersionOverride(packageLocation, appDto, enforcedPackageVersionAndAliases);
        }

        /// <summary>
        /// If the requested version is known, that DTO is converted with the given aliases.
        /// Otherwise a warning is logged and a location is synthesized at that version. It
        /// downloads from the id-style path built from app key, package name and version, and has
        /// no verification info and no nested versions. The version must be non-null, because
        /// Dictionary.TryGetValue throws on a null key.
        /// </summary>
        private PackageLocation GetLocationOrOverride(IApplicationDetailsDto appDto, IPackageLocationDto activePackage,
            Dictionary<string, IPackageLocationDto> pinnedVersions, string enforcedVersion, List<string> enforcedAliases, bool isActivePackage)
        {
            var appKey = appDto.Application.GeneralDetails.AppKey;

            if (pinnedVersions.TryGetValue(enforcedVersion, out var packageAtVersion))
            {
                return ConvertPackageLocationVersion(packageAtVersion, appDto, aliases: enforcedAliases);
            }

            var versionType = isActivePackage ? "alias" : "active";
            Log.Warn($"Changing {versionType} version for app \"{appKey}\" from \"{activePackage.Version}\" to \"{enforcedVersion}\" specified in manifest for aliases {string.Join(", ", enforcedAliases ?? Enumerable.Empty<string>())}");
            return CreatePackageLocationOverride(activePackage, appDto, enforcedVersion, enforcedAliases);
        }

        /// <summary>
        /// Copies the DTO's fields. The URL is rewritten by GeneratePackageUrl. When no aliases are
        /// passed, the DTO's own aliases are used, and when no versions are passed, an empty
        /// sequence is used. Plugin metadata is projected lazily from the DTO.
        /// </summary>
        private PackageLocation ConvertPackageLocationVersion(IPackageLocationDto activePackage, IApplicationDetailsDto appDto, IEnumerable<PackageLocation> versions = null,
            IEnumerable<string> aliases = null)
        {
            var pluginsMetadata = activePackage.PluginsMetadata.Select(p => new AppPluginMetadata(p.Id, p.Type, p.Data));

            var name = activePackage.Name;
            var url = GeneratePackageUrl(appDto, activePackage);
            var packageVersion = activePackage.Version;
            var customParameters = activePackage.CustomParameters;
            var executableName = activePackage.ExecutableName;
            var metadata = activePackage.Metadata;
            var skipCommandLineParameters = activePackage.SkipCommandLineParameters;
            var packageVerificationInfo =
                new PackageVerificationInfo(activePackage.HashAlgorithm, activePackage.Hash, activePackage.PackageSizeBytes);
            var aliasesEnumerable = aliases ?? activePackage.Aliases.Select(x => x.Alias);

            return new PackageLocation(name, url, packageVersion, customParameters, executableName, metadata, skipCommandLineParameters,
                versions ?? Enumerable.Empty<PackageLocation>(),
                packageVerificationInfo, aliasesEnumerable, pluginsMetadata);
        }

        /// <summary>
        /// Rebuilds a converted location unchanged except for its nested versions, which become the
        /// supplied list, or an empty one if null.
        /// </summary>
        private PackageLocation ConvertPackageLocationVersionOverride(PackageLocation activePackageLocation, IApplicationDetailsDto appDto,
            IEnumerable<PackageLocation> versions)
        {
            var name = activePackageLocation.Name;
            var url = activePackageLocation.Url;
            var version = activePackageLocation.PackageVersion;
            var customParameters = activePackageLocation.CustomParameters;
            var executableName = activePackageLocation.ExecutableName;
            var metadata = activePackageLocation.Metadata;
            var skipCommandLineParameters = activePackageLocation.SkipCommandLineParameters;
            var packageVerificationInfo = activePackageLocation.PackageVerificationInfo;
            var aliases = activePackageLocation.Aliases;

            return new PackageLocation(name, url, version, customParameters, executableName, metadata, skipCommandLineParameters,
                versions ?? Enumerable.Empty<PackageLocation>(),
                packageVerificationInfo, aliases);
        }

        private PackageLocation CreatePackageLocationOverride(IPackageLocationDto activePackage, IApplicationDetailsDto appDto,
            string version, IEnumerable<string> aliases)
        {
            var name = activePackage.Name;
            var url = GeneratePackageIdDownloadUrl(new PackageIdentifier(appDto.Application.GeneralDetails.AppKey, activePackage.Name, version));
            var customParameters = activePackage.CustomParameters;
            var executableName = activePackage.ExecutableName;
            var metadata = activePackage.Metadata;
            var skipCommandLineParameters = activePackage.SkipCommandLineParameters;

            return new PackageLocation(name, url, version, customParameters, executableName, metadata, skipCommandLineParameters,
                Enumerable.Empty<PackageLocation>(),
                null, aliases);
        }

        /// <summary>
        /// Copies the restriction flags field by field, in the same order as the DTO.
        /// </summary>
        private AppRestrictions ConvertAppRestrictions(IAppRestrictionsDto appRestrictionsDto)
        {
            return new AppRestrictions(appRestrictionsDto.DesktopSupported,
                appRestrictionsDto.BrowserSupported,
                appRestrictionsDto.MobileSupported,
                appRestrictionsDto.RestrictedToClients,
                appRestrictionsDto.RestrictedToDesktopSystems,
                appRestrictionsDto.RestrictedToMobileSystems,
                appRestrictionsDto.RestrictedToMobileScreens);
        }

        /// <summary>
        /// Keeps only the path and query of the DTO URL and swaps the app-key segment for the
        /// record id. For example, "/tbws/api/download/APP/main/1.zip" with id 42 becomes
        /// "/tbws/api/download/42/main/1.zip". For a relative URL, Uri.PathAndQuery throws, so the
        /// catch branch builds the path from app key, location name and version instead.
        /// </summary>
        private static string GeneratePackageUrl(IApplicationDetailsDto appDetails, IPackageLocationDto packageLocation)
        {
            try
            {
                return new Uri(packageLocation.Url, UriKind.RelativeOrAbsolute).PathAndQuery.Replace(
                    $"/tbws/api/download/{appDetails.Application.GeneralDetails.AppKey}/",
                    string.Format("/tbws/api/download/{0}/", appDetails.Id));
            }
            catch (Exception e)
            {
                Log.Error(
                    $"Exception while converting url {packageLocation.Url} for app {appDetails.Application.GeneralDetails.AppKey} location {packageLocation.Name}",
                    e);
                return GeneratePackageIdDownloadUrl(new PackageIdentifier(
                    appDetails.Application.GeneralDetails.AppKey, packageLocation.Name, packageLocation.Version));
            }
        }

        #region toolbarWebService V12 functions

        /// <summary>
        /// Embed unencoded version in the url to make it more manually verifiable.
        /// </summary>
        private static string GeneratePackageIdDownloadUrl(PackageIdentifier identifier)
        {
            // For app key APP, location main and version 2.1, this gives
            // "/tbws/api/download/APP/main/2.1.zip".
            return $"/tbws/api/download/{identifier.AppKey}/{identifier.LocationName}/{identifier.Version}.zip";
        }

        #endregion
    }
}
